/*
 * Unit of AI behavior, started and stopped against a facade, advanced by Tick returning a bool,
 * and able to receive string events.
 */
namespace Game.Systems.AISystem.Interfaces
{
    public interface IAITask
    {
        void Start(IAIFacade aiFacade);
        void Stop(IAIFacade aiFacade);
        bool Tick(IAIFacade aiFacade);
        float LastTime();
        bool IsRunning();
        void SendEvent(string ev);
    }
}
