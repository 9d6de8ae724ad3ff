/*
 * Hunger contract: a hunger query, feed, make hungry, and a check that all are fed.
 */
namespace Game.Entities.Worker.Interfaces {
    public interface IHungryProvider {
        bool IsHungry ();
        void Feed ();
        void Hungry ();
        bool IsAllFeed ();
    }
}
