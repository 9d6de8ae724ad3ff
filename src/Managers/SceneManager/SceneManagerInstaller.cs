/*
 * Declares the scene-unload signal, binds Zenject factories for the loader command and each of its
 * states, registers SceneManager, and supplies the kernel scene name from the asset.
 */
using System;
using Game.Managers.SceneManager.Signals;
using Game.UI.Windows.LoadingLevelWindow.Signals;
using UnityEngine;
using Zenject;
using Game.Managers.SceneManager.States;

namespace Game.Managers.SceneManager
{
	[CreateAssetMenu(fileName = "SceneManagerInstaller", menuName = "Installers/SceneManagerInstaller")]
	public class SceneManagerInstaller : ScriptableObjectInstaller<SceneManagerInstaller>
	{
		public string KernelScene;

		public override void InstallBindings()
		{
			Container.DeclareSignal<SceneUnloadSignal>();

			// Factory parameter types must match the PlaceholderFactory signatures: the command
			// and the load state take a scene name and a callback, and the other states take
			// nothing.
			Container.BindFactory<string, Action<AsyncOperation>, SceneLoaderCommand, SceneLoaderCommand.Factory>();
			Container.BindFactory<CommandStateInitialized, CommandStateInitialized.Factory>();
			Container.BindFactory<CommandStateFadeIn, CommandStateFadeIn.Factory>();
			Container.BindFactory<CommandStateFadeOut, CommandStateFadeOut.Factory>();
			Container.BindFactory<string, Action<AsyncOperation>, CommandStateLoad, CommandStateLoad.Factory>();
			Container.BindFactory<CommandStateUnload, CommandStateUnload.Factory>();

			Container.BindInterfacesAndSelfTo<SceneManager>().AsSingle().NonLazy();
			// The kernel scene string is bound only for SceneManager, so other classes' string
			// injections don't receive it.
			Container.BindInstance(KernelScene).WhenInjectedInto<SceneManager>();
		}
	}
}
