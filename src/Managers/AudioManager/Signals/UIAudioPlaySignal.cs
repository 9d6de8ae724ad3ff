using Game.Managers.AudioManager.Handlers;

namespace Game.Managers.AudioManager.Signals
{
    public class UIAudioPlaySignal
    {
        public AudioUIHandler.EUIAudioClip AudioClip;

        /// <summary>
        /// Флаг: Играть эффект не смотря на включенный режим паузы
        /// </summary>
        public bool IsIgnorePause = true;
    }
}
