/*
 * Manages a persistent kernel scene, one current scene and a list of additive sub-scenes.
 * SwitchScene queues SceneLoaderCommand objects. Tick runs them one at a time: it ticks the head
 * of the queue until it is complete, then dequeues it and starts the next. In test mode the queue
 * is skipped and the scene loads directly. SetCurrentScene, called by the load state, unloads the
 * old current scene and loads the new one additively, through Unity or through the pack manager.
 * When Unity reports a sub-scene loaded, it is shifted back along Z by its list position.
 */
using System;
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.PackManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Object = System.Object;

namespace Game.Managers.SceneManager
{
	public class SceneManager : ITickable, IInitializable, IDisposable
	{
		private readonly Queue<SceneLoaderCommand> _cmdQueue = new Queue<SceneLoaderCommand>();
		private readonly List<string> _currentSubSceneList = new List<string>();

		private readonly string _kernelScene;
		private readonly SceneLoaderCommand.Factory _sceneLoaderCommandFactory;
		private readonly AsyncManager.AsyncManager _asyncManager;
		private readonly PackManager.PackManager _packManager;

		private string _currentScene;
		private bool _isInitialized;

		public SceneManager(string kernelScene, SceneLoaderCommand.Factory sceneLoaderCommandFactory, AsyncManager.AsyncManager asyncManager, PackManager.PackManager packManager)
		{
			_kernelScene = kernelScene;
			// The active scene name is stored before IsNeedToInitialize is called, because that
			// check reads _currentScene to detect InitTest scenes.
			_currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			_sceneLoaderCommandFactory = sceneLoaderCommandFactory;
			_asyncManager = asyncManager;
			_packManager = packManager;

			// The sceneLoaded hook is attached only outside InitTest scenes and scenes whose path
			// contains "Zenject".
			if (IsNeedToInitialize())
			{
				UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
			}

			_isInitialized = false;
		}

		public void Dispose()
		{
			// On disposal, asynchronously unloads every sub-scene, then the current scene if set,
			// then the kernel scene.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;

			foreach (var subScene in _currentSubSceneList)
			{
				UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(subScene);
			}
			if (_currentScene != null)
			{
				UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(_currentScene);
			}

			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(_kernelScene);
		}

		public void Initialize()
		{
			// Normally the kernel scene replaces everything through a single-mode load, unless it
			// is already active. In Zenject or InitTest scenes it is added additively instead, and
			// the instance is never marked initialized.
			if (IsNeedToInitialize())
			{
				if (_currentScene != _kernelScene)
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene(_kernelScene);
					// _currentScene is cleared on every path, so the first SetCurrentScene has
					// nothing to unload.
					_currentScene = null;
				}
				else
				{
					_currentScene = null;
				}
				_isInitialized = true;
				return;
			}

			UnityEngine.SceneManagement.SceneManager.LoadScene(_kernelScene, LoadSceneMode.Additive);
			_currentScene = null;
		}

		public void Tick()
		{
			if (_cmdQueue.Count > 0)
			{
				var cmd = _cmdQueue.Peek();
				if (cmd.IsComplete())
				{
					_cmdQueue.Dequeue();
					// A command that reaches the head by being enqueued into an empty queue is
					// ticked without Start; its initial state needs no start.
					if (_cmdQueue.Count > 0)
						_cmdQueue.Peek().Start();
				}
				else
				{
					cmd.Tick();
				}
			}
		}

		public int GetSubSceneIndex(string sceneName)
		{
			return _currentSubSceneList.IndexOf(sceneName);
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			// Only scenes registered through AddSubScene are handled; any other scene gets index
			// -1 and is ignored.
			var index = _currentSubSceneList.IndexOf(scene.name);
			if (index > -1)
			{
				foreach (var pGo in scene.GetRootGameObjects())
				{
					// Each root object is pushed back 100 units per list position: index 0 moves
					// by z-100 and index 2 by z-300, relative to where it was authored.
					pGo.transform.position += Vector3.back * (index + 1) * 100;
				}

				var currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
				// The collider prefab is instantiated while the sub-scene is active so the
				// collider lands in that scene. The previous active scene is then restored.
				UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
				var prefab = Resources.Load("SubSceneCollider") as GameObject;
				var coll = UnityEngine.Object.Instantiate(prefab);
				coll.transform.position += Vector3.back * (index + 1) * 100;
				UnityEngine.SceneManagement.SceneManager.SetActiveScene(currentScene);
			}
		}


		public void SwitchScene(string sceneName, Action<AsyncOperation> callback = null)
		{
			// When TestDetector.CheckTestMode is true, the scene loads immediately, with no fades
			// and no queue.
			if (TestDetector.CheckTestMode())
			{
				SetCurrentScene(sceneName, callback);
			}
			else
			{
				_cmdQueue.Enqueue(_sceneLoaderCommandFactory.Create(sceneName, callback));
			}
		}

		internal AsyncOperation SetCurrentScene(string sceneName, Action<AsyncOperation> callback = null)
		{
			UnloadScene(_currentScene);
			_currentScene = sceneName;

			// These names and prefixes, and any run inside the editor, load through Unity's scene
			// list; every other name goes to the pack manager. For example, "map_03" uses
			// LoadSceneAsync, while "level_5" in a player build is requested from _packManager.
			if (_currentScene == _kernelScene || _currentScene == "splash" || _currentScene == "menu"
			    || _currentScene.StartsWith("map_") || _currentScene.StartsWith("comics_")
			    || _currentScene.StartsWith("puzzle_") || _currentScene == "cabinet"
			    || _currentScene == "init" || UnityEngine.Application.isEditor || _currentScene == "titles"
			    || _currentScene == "empty")
			{
				var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_currentScene, LoadSceneMode.Additive);
				// The callback is attached only when an operation exists, so a null result returns
				// null and the callback never runs.
				if (operation != null && callback != null)
					operation.completed += callback;
				return operation;
			}
			else
			{
				var operation = _packManager.GetCurrentScene(_currentScene);
				if (operation != null && callback != null)
					operation.completed += callback;
				
				return operation;
			}


		}

		private static void UnloadScene(string sceneName)
		{
			// A null name means there is nothing to unload. Otherwise the scene is unloaded only
			// if Unity reports it loaded.
			if (sceneName == null) return;
			if (UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).isLoaded)
			{
				UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);
			}

			sceneName = null;
		}

		public void AddSubScene(string sceneName)
		{
			// Adding the same name twice throws. LoadScene finishes on the next frame, so the name
			// added below is already in the list when OnSceneLoaded looks up its index.
			if (_currentSubSceneList.Contains(sceneName))
				throw new Exception("Scene has been added twice: " + sceneName);

			UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
			_currentSubSceneList.Add(sceneName);
		}

		public void RemoveSubScene(string sceneName)
		{
			// Removing a name that was never added throws. Removal shifts later list indices, but
			// offsets were applied once at load, so only sub-scenes loaded afterwards see the new
			// positions.
			if (!_currentSubSceneList.Contains(sceneName))
				throw new Exception("Scene has been removed, but doesn't loaded: " + sceneName);
			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);
			_currentSubSceneList.Remove(sceneName);
		}

		public bool IsReady()
		{
			// True when no command is queued or running.
			return (_cmdQueue.Count == 0);
		}

		public bool IsInitialized()
		{
			return _isInitialized;
		}

		public bool IsNeedToInitialize()
		{
			// Returns false for InitTest* scenes and for any active scene whose path contains
			// "Zenject".
			if (_currentScene != null && _currentScene.StartsWith("InitTest"))
				return false;

			return !UnityEngine.SceneManagement.SceneManager.GetActiveScene().path.Contains("Zenject");
		}
	}
}
