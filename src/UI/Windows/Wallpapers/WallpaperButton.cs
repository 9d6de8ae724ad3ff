/*
 * Turns a wallpaper choice into a ChangeCurrentWallpaperSignal carrying this button and its
 * inspector-set number. The signal fires both on click and on selection, so moving gamepad focus
 * onto a button already picks it. Only a click also plays the click sound. A Button component is
 * required on the same object.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.Wallpapers
{
    public class WallpaperButton : MonoBehaviour, ISelectHandler
    {
        private SignalBus _signalBus;
        private Button _button;
        public int WallpaperNumber;
        
        [Inject]
        void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            // GetComponent requires a Button on this object; every handler below uses it.
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnButtonClick);
            _button.onClick.AddListener(() => _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal()
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            }));
        }

        private void OnButtonClick()
        {
            _signalBus.Fire(new ChangeCurrentWallpaperSignal()
            {
                Button = _button,
                WallpaperNumber = WallpaperNumber
            });
        }

        /// <summary>
        /// Fires the same signal as a click, without the sound, so navigating focus changes the
        /// chosen wallpaper.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            _signalBus.Fire(new ChangeCurrentWallpaperSignal()
            {
                Button = _button,
                WallpaperNumber = WallpaperNumber
            });
        }
    }
}
