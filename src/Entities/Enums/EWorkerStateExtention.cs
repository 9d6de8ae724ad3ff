/*
 * Counts every state declared at or after Busy as busy, so it depends on the enum's value order.
 */
namespace Game.Entities.Enums
{
    public static class EWorkerStateExtention
    {
        public static bool IsBusy(this EWorkerState state)
        {
            return state >= EWorkerState.Busy;
        }
    }
}
