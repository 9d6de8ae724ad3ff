/*
 * Receives a float totem multiplier.
 */
namespace Game.Entities.Worker.Interfaces {
    public interface ITotemEffectProvider {

         void SetTotemMultiplier (float multiplier);
    }
}
