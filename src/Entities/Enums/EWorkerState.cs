/*
 * Worker states: in a building, free, busy or waiting.
 */
namespace Game.Entities.Enums {
    public enum EWorkerState {
        InBuilding,
        Free,
        Busy,
        Waiting,
    }
}
