/*
 * Drives the coin burst for the win window. Show spawns coins at a converted screen point and
 * flies each one to a fixed gathering point, leaving them on screen. Continue later waits for the
 * win window, scales each gathered coin and returns it to the pool. Both call endAction once per
 * coin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Helpers;
using Game.Managers.GameManager.Signals;
using Game.UI.GlobalCanvas;
using Game.UI.Windows;
using Game.UI.Windows.WinWindow;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXCoin
{
    public class FXCoinManager : IDisposable
    {
        private readonly FXCoin.Pool _coinPool;
        private readonly SignalBus _signalBus;

        private readonly Vector3 _point;
        /// <summary>
        /// Coins spawned by Show that Continue has not yet despawned.
        /// </summary>
        private readonly List<FXCoin> _droppables = new List<FXCoin>();
        private readonly UIGlobalCanvas _uiGlobalCanvas;
        private readonly WindowManager _windowManager;
        private readonly List<Sequence> _sequences = new List<Sequence>();

        public FXCoinManager(FXCoin.Pool coinPool, WindowManager windowManager,
            UIGlobalCanvas uiGlobalCanvas, SignalBus signalBus)
        {
            _coinPool = coinPool;
            _uiGlobalCanvas = uiGlobalCanvas;
            _windowManager = windowManager;
            _signalBus = signalBus;
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            // The gathering point in screen pixels, 20% across and 70% up, fixed at construction,
            // e.g. 1920x1080 gives (384, 756, 0).
            _point = Vector3.right * Screen.width * 0.2f + Vector3.up * Screen.height * 0.7f;
        }

        public IEnumerator Show(Vector3 startPosition, int count, Action endAction, Action startAction = null)
        {
            // The world position becomes screen pixels through the global canvas camera, the same
            // space as _point.
            startPosition = _uiGlobalCanvas.GetCamera().WorldToScreenPoint(startPosition);
            for (var i = 0; i < count; i++)
            {
                var droppable = _coinPool.Spawn(startPosition);

                var sequence = DOTween.Sequence();
                _sequences.Add(sequence);
                var rand = (Vector3) UnityEngine.Random.insideUnitCircle * 10;

                // Called once for each coin spawned, not once per Show.
                startAction?.Invoke();
                // The path curves through a point near the midpoint, raised by 2, and a random
                // offset of up to 10 shifts both that point and the end. Duration grows by 0.1 s
                // per coin, e.g. the fourth coin takes 1.1 s, while scale grows to 3 from 0.2 s
                // over 0.5 s.
                sequence
                    .Append(droppable.transform.DOScale(Vector3.one, 0f))
                    .Append(droppable.transform.DOPath(new[]
                    {
                        startPosition,
                        (startPosition + _point) / 2f + Vector3.up * 2 + rand,
                        _point + rand
                    }, 0.8f + i * 0.1f, PathType.CatmullRom))
                    .Insert(0.2f,droppable.transform.DOScale(Vector3.one * 3, 0.5f))
                    .OnComplete(() =>
                    {
                        _sequences.Remove(sequence);
                        endAction.Invoke();
                    });

                _droppables.Add(droppable);

                yield return new WaitForSeconds(0.12f);
            }
        }

        public IEnumerator Continue(Action endAction)
        {
            var win = _windowManager.GetWindow<WinWindow>();
            yield return new WaitWhile(() => !win.IsShowing());
            yield return new WaitForSeconds(0.1f);
            // Iterates over a copy because each completion removes its coin from _droppables.
            foreach (var droppable in _droppables.ToArray())
            {
                var sequence = DOTween.Sequence();
                _sequences.Add(sequence);
                var rand = (Vector3) UnityEngine.Random.insideUnitCircle * 10;
                // The only waypoint is the coin's current position, so over 0.8 s the coin mainly
                // scales to 2.5 before endAction runs and it is despawned.
                sequence
                    .Append(droppable.transform.DOPath(new[]
                    {
                        droppable.transform.position
                    }, 0.8f, PathType.CatmullRom))
                    .Insert(0,droppable.transform.DOScale(Vector3.one * 2.5f, 0.8f))
                    .OnComplete(() =>
                    {
                        endAction.Invoke();
                        _sequences.Remove(sequence);
                        _coinPool.Despawn(droppable);
                        _droppables.Remove(droppable);
                    });

                yield return new WaitForSeconds(0.05f);
            }
        }

        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
    }
}
