/*
 * Side a dialogue character stands on: left or right.
 */
namespace Game.Systems.DialogueSystem
{
    public enum ECharacter
    {
        Left,
        Right
    }
}
