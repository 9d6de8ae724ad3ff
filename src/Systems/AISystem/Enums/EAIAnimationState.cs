/*
 * Animation states of an AI character, implicitly numbered from 0 with Moving as the default.
 */
namespace Game.Systems.AISystem.Enums
{
    public enum EAIAnimationState
    {
        Moving,
        Working,
        Staying,
        Dancing,
        Welcome,
        Appearing,
        Homecoming,
        Interact,
        Walking
    }
}
