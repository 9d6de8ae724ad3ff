/*
 * Single boolean query, IsAviability, which takes no arguments.
 */
namespace Game.Managers.CancelManager {
    public interface ICancelAviability {
         bool IsAviability();

    }
}
