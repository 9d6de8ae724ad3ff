/*
 * Payload fired after each completion, carrying the level and this run's stars.
 */
namespace Game.Managers.LevelCompletedManager
{
    public class LevelCompletedSignal
    {
        public int Level;
        public int Stars;
    }
}
