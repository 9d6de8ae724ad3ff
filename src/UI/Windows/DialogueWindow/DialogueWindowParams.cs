/*
 * Dialogue window arguments: an id and an Action callback, which is null in a default instance.
 */
using System;

namespace Game.UI.Windows.DialogueWindow
{
    public struct DialogueWindowParams
    {
        public string Id;
        public Action Callback;
    }
}
