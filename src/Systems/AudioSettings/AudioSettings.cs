/*
 * Holds the sound and music on/off flags and volumes. Initialize loads them from the save
 * manager's active storage. Each property set writes the changed value to that storage, saves, and
 * broadcasts all four values in an AudioSettingsUpdatedSignal. Listeners therefore always get a
 * full snapshot rather than only the changed setting, and the getters show saved data only after
 * Initialize has run.
 */
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AudioSettings.Signals;
using Zenject;

namespace Game.Systems.AudioSettings
{
	public class AudioSettings : IInitializable
	{
		private readonly SignalBus _signalBus;
		private readonly ISaveManager _saveManager;
		
		private bool _musicEnabled;
		private bool _soundEnabled;

		private float _musicVolume;
		private float _soundVolume;

		public AudioSettings(ISaveManager saveManager, SignalBus signalBus)
		{
			_saveManager = saveManager;
			_signalBus = signalBus;
		}

		public void Initialize()
		{
			// Each value falls back to its default (enabled, volume 80) when GetActiveStorage
			// returns null.
			_soundEnabled = _saveManager.GetActiveStorage()?.GetSoundEnabled() ?? true;
			_musicEnabled = _saveManager.GetActiveStorage()?.GetMusicEnabled() ?? true;
			_soundVolume = _saveManager.GetActiveStorage()?.GetSoundVolume() ?? 80;
			_musicVolume =  _saveManager.GetActiveStorage()?.GetMusicVolume() ?? 80;
			
			// Fired once after loading, so listeners can apply the saved state at startup.
			_signalBus.Fire(new AudioSettingsUpdatedSignal()
			{
				SoundFlag = _soundEnabled,
				MusicFlag =  _musicEnabled,
				SoundVolume = _soundVolume,
				MusicVolume =  _musicVolume
			});
		}
		
		public float SoundVolume
		{
			get => _soundVolume;
			set
			{
				// The field is assigned before the signal is built, so the snapshot carries the
				// new volume together with the other three values.
				_soundVolume = value;
				_saveManager.GetActiveStorage().SetSoundVolume(_soundVolume);
				_saveManager.Save();
				
				_signalBus.Fire(new AudioSettingsUpdatedSignal()
				{
					SoundFlag = _soundEnabled,
					MusicFlag =  _musicEnabled,
					SoundVolume = _soundVolume,
					MusicVolume =  _musicVolume
				});
			}
		}
		
		
		public float  MusicVolume
		{
			get => _musicVolume;
			set
			{
				_musicVolume = value;
				_saveManager.GetActiveStorage().SetMusicVolume(_musicVolume);
				_saveManager.Save();
				
				_signalBus.Fire(new AudioSettingsUpdatedSignal()
				{
					SoundFlag = _soundEnabled,
					MusicFlag =  _musicEnabled,
					SoundVolume = _soundVolume,
					MusicVolume =  _musicVolume
				});
			}
		}

		public bool SoundEnabled
		{
			get => _soundEnabled;
			set
			{
				// Same sequence as the volume setters: store in the field, write to storage, save,
				// then notify with the full snapshot.
				_soundEnabled = value;
				_saveManager.GetActiveStorage().SetSoundEnabled(value);
				_saveManager.Save();
				
				_signalBus.Fire(new AudioSettingsUpdatedSignal()
				{
					SoundFlag = _soundEnabled,
					MusicFlag =  _musicEnabled,
					SoundVolume = _soundVolume,
					MusicVolume =  _musicVolume
				});
			}
		}

		public bool MusicEnabled
		{
			get => _musicEnabled;
			set
			{
				_musicEnabled = value;
				_saveManager.GetActiveStorage().SetMusicEnabled( value);
				_saveManager.Save();
				
				_signalBus.Fire(new AudioSettingsUpdatedSignal()
				{
					SoundFlag = _soundEnabled,
					MusicFlag =  _musicEnabled,
					SoundVolume = _soundVolume,
					MusicVolume =  _musicVolume
				});
			}
		}
	}
}
