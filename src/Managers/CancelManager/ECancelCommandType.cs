/*
 * Cancel command kinds, from Task through Uncancel.
 */
namespace Game.Managers.CancelManager {
    public enum ECancelCommandType {
        Task,
        Move,
        Hold,
        ManyWorker,
        AdditionalWorker,
        Uncancel
    }
}
