/*
 * Data passed to the fail window: time, score, resources, level number and puzzle flag.
 */
namespace Game.UI.Windows.FailWindow
{
    public struct FailWindowParams
    {
        public float CompliteTime;
        public int LevelScore;
        public int Resources;
        public int CurrentLevel;
        public bool Puzzle;
    }
}
