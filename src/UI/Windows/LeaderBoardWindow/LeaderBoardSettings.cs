/*
 * Holds a constant as an enum member: RowCount is 5, with None at 0.
 */
namespace Game.UI.Windows.LeaderBoardWindow
{
    internal enum LeaderBoardSettings
    {
        None,

        RowCount = 5
    }
}
