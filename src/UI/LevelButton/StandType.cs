/*
 * Stand looks of a level button: plain, lit and star variants, most with a puzzle counterpart.
 * Values come from declaration order.
 */
namespace Game.UI.LevelButton
{
    internal enum StandType
    {
        Question,
        Stand,
        Stand_Light_Puzzle,
        Stand_Light,
        Star1,
        Star2,
        Star3,
        Stand_puzzle,
        Star1_puzzle,
        Star2_puzzle,
        Star3_puzzle
    }
}
