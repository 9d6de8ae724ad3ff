/*
 * Worker kinds. None is 9, the last value, so default(EWorkerType) is Worker, not None.
 */
namespace Game.Entities.Enums {
    public enum EWorkerType {
        Worker,
        MainHero,
        MainHeroOdysseus,
        DinosaurHungry,
        Player,
        DroppableWorker,
        Cloud,
        Villager,
        Odysseus,
        None,
    }
}
