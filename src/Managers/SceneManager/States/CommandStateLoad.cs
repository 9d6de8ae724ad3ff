/*
 * Load step of a scene switch. Start asks Unity to unload unused assets. Once that finishes, Tick
 * calls SceneManager.SetCurrentScene a single time and fires LoadingLevelStartedSignal with the
 * resulting operation. The state completes when that load operation is done.
 */
using System;
using Game.Helpers;
using Game.Managers.SceneManager.States;
using Game.UI.Windows.LoadingLevelWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.SceneManager.States
{
	public class CommandStateLoad : ISceneLoaderCommandState
	{
		private AsyncOperation _asyncOperation;
		private AsyncOperation _cleanupOperation;
		private Action<AsyncOperation> _callback;
		private readonly SceneManager _sceneManager;
		private readonly SignalBus _signalBus;
		private readonly string _sceneName;

		public CommandStateLoad(string sceneName, Action<AsyncOperation> callback, SceneManager sceneManager, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_sceneName = sceneName;
			_sceneManager = sceneManager;
			_asyncOperation = null;
			_cleanupOperation = null;
			_callback = callback;
		}

		public void Tick()
		{
			// The null check on _asyncOperation stops the load from being requested again on later
			// ticks.
			if (_cleanupOperation != null && _cleanupOperation.isDone && _asyncOperation == null)
			{
				_asyncOperation = _sceneManager.SetCurrentScene(_sceneName, _callback);

				_signalBus.Fire(new LoadingLevelStartedSignal
				{
					AsyncOperation = _asyncOperation
				});
			}
		}

		public void Start()
		{
			_asyncOperation = null;
			_cleanupOperation = Resources.UnloadUnusedAssets();
		}

		public bool IsComplete()
		{
			// Stays false until the load operation exists and reports done.
			return _asyncOperation?.isDone ?? false;
		}

		public class Factory : PlaceholderFactory<string, Action<AsyncOperation>, CommandStateLoad>
		{
		}
	}
}
