/*
 * Profile creation options: two flags, false by default, and a Success callback.
 */
using System;

namespace Game.UI.Windows.ProfileWindow
{
    public struct CreateProfileWindowParams
    {
        public bool IsDeleteDefaultProfile;
        public bool IsHiddenClose;
        public Action Success;
    }
}
