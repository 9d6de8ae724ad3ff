/*
 * Payload-free signal; on receiving it, CloudInputHandler clears its drag flag and switches the
 * worker to the Staying animation.
 */
namespace Game.Entities.Worker.Signals
{
    public class WorkerDropedSignal
    {
        public WorkerDropedSignal()
        {
        }
    }
}
