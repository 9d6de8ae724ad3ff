/*
 * Carries on/off flags and volume values for sound and music as a signal payload.
 */
namespace Game.Systems.AudioSettings.Signals
{
    public class AudioSettingsUpdatedSignal
    {
        public bool SoundFlag;
        public bool MusicFlag;
        public float SoundVolume;
        public float MusicVolume;
    }
}
