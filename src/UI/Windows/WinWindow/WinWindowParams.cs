/*
 * Data for the win window: the same fields as the fail window's data plus an EStar rating.
 */
using Game.Entities.Enums;

namespace Game.UI.Windows.WinWindow
{
    public struct WinWindowParams
    {
        public float CompliteTime;
        public int LevelScore;
        public int Resources;
        public int CurrentLevel;
        public EStar Star;
        public bool Puzzle;
    }
}
