/*
 * Starting state of a scene switch that does nothing and reports completion at once, so the
 * command moves to fade-in on its first tick.
 */
using Zenject;

namespace Game.Managers.SceneManager.States
{
	public class CommandStateInitialized : ISceneLoaderCommandState
	{
		public void Tick()
		{
		}

		public void Start()
		{
		}

		public bool IsComplete()
		{
			return true;
		}

		public class Factory : PlaceholderFactory<CommandStateInitialized>
		{
		}
	}
}
