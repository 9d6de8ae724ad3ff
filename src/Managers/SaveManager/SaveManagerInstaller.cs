/*
 * Zenject installer asset that declares the save signal and registers the file-based save manager
 * as one shared instance, created eagerly. The manager gets its settings from the asset's
 * serialized fields.
 */
using Game.Managers.SaveManager.Interfaces;
using Game.Helpers;
using Zenject;
using UnityEngine;
using Game.Managers.SaveManager.FileManager;
using Game.Managers.SaveManager.GooglePlayManager;
using Game.Managers.SaveManager.PlayerPrefsManager;
using UnityEngine.Assertions;

namespace Game.Managers.SaveManager
{
	[CreateAssetMenu(fileName = "SaveManagerInstaller", menuName = "Installers/SaveManagerInstaller")]
	public class SaveManagerInstaller : ScriptableObjectInstaller<SaveManagerInstaller>
	{
		public FileSaveManager.Settings FileSettings;
		public PlayerPrefsSaveManager.Settings PlayerPrefsSettings;
		public GooglePlaySaveManager.Settings GooglePlaySettings;

		public override void InstallBindings()
		{
			// The signal has to be declared here before anything can fire or subscribe to
			// SaveSignal through the SignalBus.
			Container.DeclareSignal<SaveSignal>();

			// Binds the file settings object so FileSaveManager can receive it by injection.
			Container.BindInstances(FileSettings);
			// NonLazy creates the manager when the container starts, even if nothing requests it.
			Container.BindInterfacesAndSelfTo<FileSaveManager>().AsSingle().NonLazy();
		}
	}
}
