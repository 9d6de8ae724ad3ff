/*
 * Final step of a scene switch. On start it asks the fade manager for alpha 0, then completes once
 * the fade manager reports the fade done.
 */
using Game.Managers.FadeManager;
using Zenject;

namespace Game.Managers.SceneManager.States
{
	public class CommandStateFadeOut : ISceneLoaderCommandState
	{
		private readonly FadeManager.FadeManager _fadeManager;

		public CommandStateFadeOut(FadeManager.FadeManager fadeManager)
		{
			_fadeManager = fadeManager;
		}

		/// <summary>
		/// No per-frame work here; progress is polled from the fade manager in IsComplete.
		/// </summary>
		public void Tick()
		{
		}

		public void Start()
		{
			_fadeManager.SetAlpha(0.0f);
		}

		public bool IsComplete()
		{
			return _fadeManager.IsFadeCompleted();
		}

		public class Factory : PlaceholderFactory<CommandStateFadeOut>
		{
		}
	}
}
