/*
 * MonoBehaviour on a camera prefab. Awake caches the Camera and its starting orthographic size,
 * and zooms are relative to that size, either immediate or tweened with DOTween. Disposing
 * destroys the GameObject.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Game.Managers.CameraManager
{
    public class CameraView : MonoBehaviour, IDisposable
    {
        public void Dispose()
        {
            Destroy(gameObject);
        }

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            // This cached size is not updated when CameraScaler later sets orthographicSize
            // directly, so zooms scale the prefab's size rather than the scaled one.
            _currentOrthoSize = _camera.orthographicSize;
        }

        public void Zoom(float value, float time)
        {
            if (Mathf.Approximately(time, 0))
            {
                Debug.Log("Setup size immediate: " + value);
                // value is a multiplier of the cached size, so Zoom(1, t) returns to the starting
                // size.
                _camera.orthographicSize = value * _currentOrthoSize;
            }
            else
            {
                DOTween.To(x => _camera.orthographicSize = x, _camera.orthographicSize, _currentOrthoSize * value, time)
                    .OnComplete(() => _camera.orthographicSize = _currentOrthoSize * value);

                Debug.Log("Setup size: " + value);
            }
        }

        public Camera GetUnityView()
        {
            return _camera;
        }

        private Camera _camera;

        private float _currentOrthoSize;
    }
}
