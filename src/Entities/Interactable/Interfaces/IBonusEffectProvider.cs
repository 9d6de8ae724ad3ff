/*
 * Start and stop pairs for the lighting and light-restorable effects, with read-only flags that
 * report each state.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IBonusEffectProvider {
        void StartLightRestorable();

        void StopLightRestorable();

        void StartLighting();

        void StopLighting();

        bool IsLight {get;}
        bool IsLightRestorable {get;}
    }
}
