/*
 * Reports the current progress as a single float value.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IProgressProvider {
        float GetCurrentProgress();
    }
}
