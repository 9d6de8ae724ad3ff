/*
 * Unload step of a scene switch. On start it fires SceneUnloadSignal so subscribers can react
 * before the new scene loads, and it completes immediately.
 */
using Game.Managers.SceneManager.Signals;
using Zenject;

namespace Game.Managers.SceneManager.States
{
	public class CommandStateUnload : ISceneLoaderCommandState
	{

		private readonly SignalBus _signalBus;

		public CommandStateUnload(SignalBus signalBus)
		{
			_signalBus = signalBus;
		}

		public void Tick()
		{
		}

		public void Start()
		{
			_signalBus.Fire(new SceneUnloadSignal());
		}

		public bool IsComplete()
		{
			// Completes at once; the old scene itself is unloaded later, inside
			// SceneManager.SetCurrentScene.
			return true;
		}

		public class Factory : PlaceholderFactory<CommandStateUnload>
		{
		}
	}
}
