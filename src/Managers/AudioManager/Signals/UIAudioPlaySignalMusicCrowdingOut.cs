using Game.Managers.AudioManager.Handlers;

namespace Game.Managers.AudioManager.Signals
{
    /// <summary>
    /// Mutes the music during the clip, then lets it return.
    /// </summary>
    public class UIAudioPlaySignalMusicCrowdingOut
    {
        public AudioUIHandler.EUIAudioClip AudioClip;
        
        /// <summary>
        /// Флаг: Играть эффект не смотря на включенный режим паузы
        /// </summary>
        public bool IsIgnorePause = true;
    }
}
