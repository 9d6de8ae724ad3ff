/*
 * Keeps a clock based on an NTP server. Each fetch stores the server's seconds and a trust flag
 * and resets a local counter; Tick adds frame time to that counter, and GetTotalSeconds sums the
 * two. The time is fetched in Initialize and again whenever the pause signal arrives with a false
 * Flag, which also fires NetworkTimeReloadedSignal.
 */
using System;
using Game.Helpers;
using Game.Managers.GameManager.Signals;
using UnityEngine;
using Zenject;
using Time = UnityEngine.Time;

namespace Game.Managers.NetworkTimeManager
{
    public class NetworkTimeReloadedSignal
    {
    }
    
    public class NetworkTimeManager : ITickable, IInitializable
    {
        private readonly SignalBus _signalBus;
        private readonly string _ntpServer;
        private readonly int _ntpPort;
        private Tuple<bool, double> _currentServerTotalSeconds;
        /// <summary>
        /// Seconds of frame time since the last fetch; for example, 1000 fetched plus 2.5
        /// accumulated gives 1002.5.
        /// </summary>
        private double _time;

        public NetworkTimeManager(SignalBus signalBus, string ntpServer, int ntpPort)
        {
            _signalBus = signalBus;
            _ntpServer = ntpServer;
            _ntpPort = ntpPort;
            _signalBus.Subscribe<ApplicationPauseSignal>(OnApplicationPause);
        }

        public void Initialize()
        {
            UpdateTimeData();
        }

        public void Tick()
        {
            _time += Time.deltaTime;
        }

        private void UpdateTimeData()
        {
            _currentServerTotalSeconds = NtpTime.GetNtpTime(_ntpServer, _ntpPort);
            _time = 0d;
        }

        public void OnApplicationPause(ApplicationPauseSignal signal)
        {
            if (!signal.Flag)
            {
                UpdateTimeData();
                _signalBus.Fire<NetworkTimeReloadedSignal>();
            }
        }

        public bool IsTrustedTime()
        {
            return _currentServerTotalSeconds.Item1;
        }

        public double GetTotalSeconds()
        {
            return _currentServerTotalSeconds.Item2 + _time;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<ApplicationPauseSignal>(OnApplicationPause);
        }
    }
}
