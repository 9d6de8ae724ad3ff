/*
 * Swaps the button image between EnabledSprite and DisabledSprite to match whether music is on.
 * The first sprite comes from AudioSettings at injection, and later ones come from the MusicFlag
 * carried by AudioSettingsUpdatedSignal.
 */
using Game.Systems.AudioSettings;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Systems.AudioSettings.Signals;

namespace Game.UI.Buttons {
	public class UIMusicButton : MonoBehaviour {
		Game.Systems.AudioSettings.AudioSettings _audioSettings;
		SignalBus _signalBus;
		Image _image;

		public Sprite DisabledSprite;
		public Sprite EnabledSprite;

		[Inject]
		public void Construct(Game.Systems.AudioSettings.AudioSettings audioSettings, SignalBus signalBus, Image image) {
			_image = image;
			_signalBus = signalBus;
			_audioSettings = audioSettings;
			_signalBus?.Subscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
			// The sprites are serialized inspector fields, so they are already assigned when
			// Zenject calls Construct.
			_image.sprite = _audioSettings.MusicEnabled ? EnabledSprite : DisabledSprite;
		}

		void OnAudioSettingsUpdated(AudioSettingsUpdatedSignal signal) {
			_image.sprite = signal.MusicFlag ? EnabledSprite : DisabledSprite;
		}

		void OnDestroy() {
			_signalBus?.Unsubscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
		}
	}
}
