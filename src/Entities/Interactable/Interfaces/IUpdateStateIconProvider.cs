/*
 * Spot-state and last-state queries with the same signatures as those on IStateController.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IUpdateStateIconProvider {
        bool IsSpotState();

        bool IsLastState();
    }
}
