/*
 * Enumerates why a task can fail: the workers, the resources or a blocked path.
 */
namespace Game.Effects.Handlers {
    public enum ETaskFailedReason {
        NotEnoughFreeWorkers,
        NotEnoughResources,
        NotEnoughWorkers,
        PathBlocked
    }
}
