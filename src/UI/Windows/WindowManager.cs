using System;
using System.Collections.Generic;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SceneManager.Signals;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows
{
    /// <summary>
    /// Manager for handling UI windows in the game. Windows are only 
    /// defined when the scene is loaded from which they are opened.
    /// </summary>
    public class WindowManager : IInitializable, IDisposable
    {
        private readonly GameManager        _gameManager;
        private readonly GamePauseManager   _gamePauseManager;
        private readonly SignalBus          _signalBus;
        
        private readonly List<IWindow>      _windowList = new List<IWindow>();

        public readonly List<IWindow>       OpenedWindows = new List<IWindow>();   
        
        public WindowManager(SignalBus signalBus, GameManager gameManager, GamePauseManager gamePauseManager)
        {
            _signalBus         = signalBus;
            _gameManager       = gameManager;
            _gamePauseManager  = gamePauseManager;
        }
        
        public void Dispose()
        {
            _signalBus?.Unsubscribe<SceneUnloadSignal>(OnSceneUnloaded);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<SceneUnloadSignal>(OnSceneUnloaded);
        }

        /// <summary>
        /// On scene unload every showing window is hidden and the open list emptied, so no window
        /// stays counted across scenes.
        /// </summary>
        private void OnSceneUnloaded()
        {
            foreach (IWindow item in _windowList)
            {
                if (item.IsShowing())
                {
                    item.Hide();
                }
            }
            OpenedWindows.Clear();
        }

        /// <summary>
        /// Register the scene window for future usage.
        /// The window should be registered on the scene that window belongs to.
        /// </summary>
        public void RegisterWindow(IWindow window)
        {
            // Duplicates are not checked; GetWindow returns the first window of a type.
            _windowList.Add(window);
        }

        /// <summary>
        /// This method is used for getting windows that were registered on scene.
        /// </summary>
        /// <returns>Window that should be registered</returns>
        public T GetWindow<T>() where T : IWindow
        {
            foreach (IWindow window in _windowList)
            {
                if (window is T)
                {
                    return (T)window;
                }
            }
            throw new Exception($"Window {typeof(T)} is not registered.");
        }
        
        /// <summary>
        /// This is the main method in the Window manager class. 
        /// It can be used when needed to open an other window.
        /// </summary>
        public void Show<T>(params object[] args) where T : IWindow
        {
            T window = GetWindow<T>();
            window.Show(args);
            // Showing the same window twice adds it twice; Hide removes all its entries.
            OpenedWindows.Add(window);

            // Any open window pauses the game, whatever the current state.
            if (!_gamePauseManager.IsPaused())
            {
                _gamePauseManager.GamePaused = true;
            }

            // Always true after the add, so every Show fires the open signal.
            if (OpenedWindows.Count>=1)
            {
                _signalBus.Fire(new InputWindowsSignal(){IsWindowOpen = true});
            }
        }

        /// <summary>
        /// This method can be used to hide any window that is registered.
        /// It can be used when needed to hide an other window.
        /// </summary>
        public void Hide<T>() where T : IWindow
        {
            T window = GetWindow<T>();
            Hide(window);
        }

        /// <summary>
        /// A window not in the registry is still removed from the open list but not hidden.
        /// </summary>
        public void Hide(IWindow window)
        {
            foreach (IWindow item in _windowList)
            {
                if (item == window)
                {
                    window.Hide();
                    break;
                }
            }
            OpenedWindows.RemoveAll(x => x == window);

            // Unpause only in Gameplay, so windows closed in other states leave the pause as it
            // was.
            if (OpenedWindows.Count==0 && _gameManager.GetCurrentState()==GameState.Gameplay)
            {
                _gamePauseManager.GamePaused=false;
            }

            // The closed signal fires only when the last open window goes away.
            if (OpenedWindows.Count==0)
            {
                _signalBus.Fire(new InputWindowsSignal(){IsWindowOpen = false});
            }
        }
    }
}
