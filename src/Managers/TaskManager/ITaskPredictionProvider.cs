/*
 * Turns prediction on and off through two separate calls instead of a flag.
 */
namespace Game.Managers.TaskManager
{
    public interface ITaskPredictionProvider
    {
        void EnablePrediction();
        void DisablePrediction();
    }
}
