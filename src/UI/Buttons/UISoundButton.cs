/*
 * Shows the enabled or disabled sprite on the injected Image to match the sound setting. The
 * setting is read once at construction and then followed through AudioSettingsUpdatedSignal until
 * the object is destroyed.
 */
using Game.Systems.AudioSettings;
using Game.Systems.AudioSettings.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
	public class UISoundButton : MonoBehaviour
	{
		public Sprite EnabledSprite;
		public Sprite DisabledSprite;
		private AudioSettings _audioSettings;
		private SignalBus _signalBus;
		private Image _image;

		[Inject]
		public void Construct(AudioSettings audioSettings, SignalBus signalBus, Image image)
		{
			_image = image;
			_signalBus = signalBus;
			_audioSettings = audioSettings;
			_signalBus?.Subscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
			_image.sprite = _audioSettings.SoundEnabled ? EnabledSprite : DisabledSprite;
		}

		private void OnAudioSettingsUpdated(AudioSettingsUpdatedSignal signal)
		{
			// Uses the flag carried by the signal rather than rereading AudioSettings.
			_image.sprite = signal.SoundFlag ? EnabledSprite : DisabledSprite;
		}

		private void OnDestroy()
		{
			_signalBus?.Unsubscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
		}
	}
}
