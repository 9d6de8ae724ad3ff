/*
 * One access point to an AI's movement, view and animation controllers.
 */
namespace Game.Systems.AISystem.Interfaces
{
    public interface IAIFacade
    {
        IAIMovementController GetMovementController();
        IAIViewController GetViewController();
        IAIAnimationController GetAnimationController();
    }
}
