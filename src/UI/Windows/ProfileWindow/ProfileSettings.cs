/*
 * Profile limits held as enum members: MinProfile is 1 and MaxProfile is 5, with None at 0.
 */
namespace Game.UI.Windows.ProfileWindow
{
    internal enum ProfileSettings
    {
        None,

        MinProfile = 1,
        MaxProfile = 5
    }
}
