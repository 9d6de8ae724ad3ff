/*
 * Stand looks of a bonus level button, from Question to three stars.
 */
namespace Game.UI.BonusLevelButton
{
    internal enum StandType
    {
        Question,
        BonusStand,
        BonusStar1,
        BonusStar2,
        BonusStar3
    }
}
