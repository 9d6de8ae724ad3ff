/*
 * Signal carrying an AI facade and a float value as public fields.
 */
using Game.Systems.AISystem.Interfaces;

namespace Game.Entities.Worker.Signals
{
    public class SpeedInteractUpdatedSignal
    {
        public IAIFacade Facade;
        public float Value;
    }
}
