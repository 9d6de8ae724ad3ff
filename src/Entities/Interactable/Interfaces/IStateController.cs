/*
 * Exposes the current IState and all states, and answers spot, last and pre-last state queries.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IStateController {


        IState GetCurrentState();

        IState[] GetStates();

        bool IsSpotState();

        bool IsLastState();
        
        bool IsPreLastState();

    }
}
