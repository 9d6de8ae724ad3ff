/*
 * Spell audio clips: four click sounds and a spell-ready cue.
 */
namespace Game.Managers.AudioManager.Handlers {
    public enum ESpellAudioClips {
        AccelerationClick,
        AdditionalResourcesClick,
        AdditionalWorkerClick,
        BonusResourcesClick,
        SpellReady
    }
}
