/*
 * Kinds of tutorial record: task, puzzle or bonus. Task is the default.
 */
namespace Game.Managers.TutorialRecordManager
{
    public enum ERecordType
    {
        Task,
        Puzzle,
        Bonus
    }
}
