/*
 * Wraps the main camera's CameraView. It forwards zooms, exposes the Unity Camera, and shakes the
 * view when a CameraShakedSignal arrives. A countdown, set to the shake duration and reduced in
 * Tick by frame time, blocks new shakes until the current one runs out.
 */
using System;
using DG.Tweening;
using Game.Managers.CameraManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class MainCamera : IInitializable, IDisposable, ITickable
    {
        private readonly CameraView _cameraView;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Starts at -1 so the first signal shakes at once. Any value at or below zero means no
        /// shake is running.
        /// </summary>
        private float _timeoutShake = -1f;

        public MainCamera(CameraView cameraView, SignalBus signalBus)
        {
            _cameraView = cameraView;

            _signalBus = signalBus;
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<CameraShakedSignal>(OnCameraShaked);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<CameraShakedSignal>(OnCameraShaked);
        }

        internal void OnScreenSizeChanged()
        {
        }

        public void Zoom(float value, float time)
        {
            _cameraView.Zoom(value, time);
        }

        public Camera GetView()
        {
            return _cameraView.GetUnityView();
        }

        public void OnCameraShaked(CameraShakedSignal signal)
        {
            // Signals that arrive during a running shake are dropped, not queued. A signal with
            // Time of zero or less still shakes but leaves the gate open.
            if (_timeoutShake <= 0)
            {
                _cameraView.transform.DOShakePosition(signal.Time, Vector3.up * signal.Force);
                _timeoutShake = signal.Time;
            }
        }

        public void Tick()
        {
            if (_timeoutShake > 0)
            {
                _timeoutShake -= Time.deltaTime;
            }
        }
    }
}
