/*
 * Sets a speed multiplier outright, or tries to and reports the outcome as a bool.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IRecoveryBonusProvider {

        void SetSpeedMultiplier (float i);
        
        bool TrySetSpeedMultiplier (float i);
    }
}
