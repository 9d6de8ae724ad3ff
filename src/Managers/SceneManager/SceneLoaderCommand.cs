/*
 * Runs one scene switch as a fixed chain of states driven by per-frame Tick calls: initialized,
 * fade in, unload, load, fade out, then finished. Each state object is created from its factory
 * only when the previous one reports completion. It is started at once and then ticked until it
 * completes. Start only starts the current state, and the initial state's start does nothing. Only
 * the load state receives the scene name and callback passed to this command's factory.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

using Game.Managers.SceneManager.States;

namespace Game.Managers.SceneManager
{
	public class SceneLoaderCommand
	{
		private enum EState
		{
			Initialized,
			FadeIn,
			Unload,
			Load,
			FadeOut,
			Finished
		}

		private readonly string _sceneName;
		private readonly CommandStateFadeIn.Factory _stateFadeInFactory;
		private readonly CommandStateFadeOut.Factory _stateFadeOutFactory;
		private readonly CommandStateLoad.Factory _stateLoadFactory;
		private readonly CommandStateUnload.Factory _stateUnloadFactory;
		private readonly Action<AsyncOperation> _callback;

		private EState _state;

		private ISceneLoaderCommandState _stateEntity;

		/// <summary>
		/// Only the initial state is built here; every later state is created lazily in
		/// SetupNextState.
		/// </summary>
		public SceneLoaderCommand(string sceneName, Action<AsyncOperation> callback,
			CommandStateInitialized.Factory stateInitializedFactory,
			CommandStateFadeIn.Factory stateFadeInFactory,
			CommandStateUnload.Factory stateUnloadFactory,
			CommandStateLoad.Factory stateLoadFactory,
			CommandStateFadeOut.Factory stateFadeOutFactory)
		{
			_callback = callback;
			_sceneName = sceneName;
			_stateFadeInFactory = stateFadeInFactory;
			_stateUnloadFactory = stateUnloadFactory;
			_stateLoadFactory = stateLoadFactory;
			_stateFadeOutFactory = stateFadeOutFactory;

			_state = EState.Initialized;
			_stateEntity = stateInitializedFactory.Create();
		}

		public void Start()
		{
			_stateEntity.Start();
		}

		public void Tick()
		{
			// After the fade-out state completes, the entity is null, so any further ticks do
			// nothing.
			if (_stateEntity == null) return;

			_stateEntity.Tick();
			// The command advances at most one state per Tick. Initialized reports complete at
			// once, so the first Tick moves to FadeIn and starts it.
			if (_stateEntity.IsComplete())
				SetupNextState();
		}

		private void SetupNextState()
		{
			// Each case swaps in the next state and starts it in the same call. Leaving FadeOut
			// clears the entity, which makes IsComplete true.
			switch (_state)
			{
				case EState.Initialized:
					_state = EState.FadeIn;
					_stateEntity = _stateFadeInFactory.Create();
					_stateEntity.Start();
					break;
				case EState.FadeIn:
					_state = EState.Unload;
					_stateEntity = _stateUnloadFactory.Create();
					_stateEntity.Start();
					break;
				case EState.Unload:
					_state = EState.Load;
					_stateEntity = _stateLoadFactory.Create(_sceneName, _callback);
					_stateEntity.Start();
					break;
				case EState.Load:
					_state = EState.FadeOut;
					_stateEntity = _stateFadeOutFactory.Create();
					_stateEntity.Start();
					break;
				case EState.FadeOut:
					_state = EState.Finished;
					_stateEntity = null;
					break;
			}
		}

		public bool IsComplete()
		{
			return _state == EState.Finished;
		}

		/// <summary>
		/// Zenject factory that takes the scene name and completion callback; the state factories
		/// are injected.
		/// </summary>
		public class Factory : PlaceholderFactory<string, Action<AsyncOperation>, SceneLoaderCommand>
		{
		}
	}
}
