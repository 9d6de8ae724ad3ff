/*
 * Tracks whether a configured URL can be reached. The state starts as Error, so the first LateTick
 * launches a check. NetworkChecking runs as a coroutine on AsyncManager and marks the state
 * Checking so no second check starts. It then sends one web request, sets Aviability or Error and
 * restarts the retry timer. NetworkErrorSignal forces the Error state and shows an error window in
 * the menu, while NetworkForceCheckSignal turns an Error into an immediate recheck.
 */
using System;
using System.Collections;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.GameManager;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.NetworkManager
{
    public class NetworkErrorSignal
    {
    
    }

    public class NetworkForceCheckSignal
    {
        
    }
    
    public class NetworkManager : ILateTickable, IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly GameManager.GameManager _gameManager;
        private readonly SignalBus _signalBus;
        private readonly string _url;
        private readonly Timer _timer;
        private readonly WindowManager _windowManager;

        private enum ENetworkState
        {
            Aviability,
            Checking,
            ForceCheck,
            Error
        }

        private ENetworkState _state = ENetworkState.Error;

        /// <summary>
        /// Seconds the timer is restarted with after each finished check.
        /// </summary>
        private const float _timeout = 30f;

        public NetworkManager(AsyncManager.AsyncManager asyncManager, GameManager.GameManager gameManager, WindowManager windowManager, SignalBus signalBus, string url)
        {
            _asyncManager = asyncManager;
            _gameManager = gameManager;
            _url = url;
            _signalBus = signalBus;
            _windowManager = windowManager;
            _timer = new Timer(0f, 1);
            
            _signalBus.Subscribe<NetworkErrorSignal>(OnNetworkError);
            _signalBus.Subscribe<NetworkForceCheckSignal>(OnNetworkForceCheck);
        }

        public void OnNetworkError()
        {
            _state = ENetworkState.Error;

            if (_gameManager.GetCurrentState() == GameState.Menu)
            {
                _windowManager.Show<Game.UI.Windows.NetworkErrorWindow.NetworkErrorWindow>();
            }
        }
        
        public void OnNetworkForceCheck()
        {
            // Only an Error state is promoted, so a running check or a known-good state is left
            // alone.
            if (_state == ENetworkState.Error)
            {
                _state = ENetworkState.ForceCheck;
            }
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<NetworkErrorSignal>(OnNetworkError);
            _signalBus.Unsubscribe<NetworkForceCheckSignal>(OnNetworkForceCheck);
        }
        
        public void LateTick()
        {
            // && binds tighter than ||, so the timer is ticked only in the Error state. ForceCheck
            // starts a check at once, and Checking or Aviability start none.
            if (_state == ENetworkState.Error && _timer.Tick() || _state == ENetworkState.ForceCheck)
            {
                StartNetworkChecking();
            }
        }

        public bool IsNetworkAviability()
        {
            return _state == ENetworkState.Aviability;
        }

        private void StartNetworkChecking()
        {
            _asyncManager.StartCoroutine(NetworkChecking());
        }

        private IEnumerator NetworkChecking()
        {
            Debug.Log("Start check network on url: " + _url);
            _state = ENetworkState.Checking;

            var network = new UnityWebRequest(_url);

            yield return network.SendWebRequest();

            Debug.Log($"Current network aviability status: {!network.isNetworkError}");

            // Only isNetworkError decides the result, so a response with an HTTP error status
            // still counts as reachable.
            _state = network.isNetworkError ? ENetworkState.Error : ENetworkState.Aviability;
            _timer.Restart(_timeout);
        }
    }
}
