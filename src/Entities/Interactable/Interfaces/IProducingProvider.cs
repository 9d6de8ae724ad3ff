/*
 * Producer state: paired setters and queries for busy and empty.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IProducingProvider {
        bool IsBusy();

        bool IsEmpty();

        void SetBusy();

        void SetEmpty();
    }
}
