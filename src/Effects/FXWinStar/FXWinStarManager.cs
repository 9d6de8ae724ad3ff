/*
 * Animates a star in screen space in two stages. Show converts a world position to the screen,
 * spawns a pooled star there and flies it to a fixed point. Continue waits for the WinWindow to
 * show, then scales and tilts the star before running the end callback and despawning it. Only the
 * star from the latest Show is kept in _droppable, so Continue must follow Show. Running sequences
 * are tracked so that leaving the Victory state can kill them and clean up a still-active star.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Effects.FXDropResources;
using Game.Entities;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.UI.GlobalCanvas;
using Game.UI.ResourceDisplay;
using Game.UI.Windows;
using Game.UI.Windows.WinWindow;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXWinStar
{
    public class FXWinStarManager : IDisposable
    {
        /// <summary>
        /// A fixed target at 20% of screen width and 30% of screen height, computed once. For
        /// example, 1920×1080 gives (384, 324, 0).
        /// </summary>
        private readonly Vector3 _point;
        private readonly SignalBus _signalBus;

        private readonly FXWinStar.Pool _winStarPool;
        private readonly UIGlobalCanvas _uiGlobalCanvas;
        private readonly WindowManager _windowManager;

        private readonly List<Sequence> _sequences = new List<Sequence>();
        private FXWinStar _droppable;

        public FXWinStarManager(FXWinStar.Pool winStarPool, WindowManager windowManager, UIGlobalCanvas uiGlobalCanvas,
            SignalBus signalBus)
        {
            _winStarPool = winStarPool;
            _uiGlobalCanvas = uiGlobalCanvas;
            _windowManager = windowManager;
            _signalBus = signalBus;

            _point = Vector3.right * Screen.width * .2f + Vector3.up * Screen.height * .3f;

            // Subscribed here in the constructor and unsubscribed in Dispose.
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public FXWinStar SpawnCustom(Vector3 startPosition)
        {
            return _winStarPool.Spawn(startPosition);
        }

        public void CustomDespawn(FXWinStar fxWinStar)
        {
            _winStarPool.Despawn(fxWinStar);
        }

        public IEnumerator Show(Vector3 startPosition, Action startAction)
        {
            // Stars live in screen space, so the world position is projected through the global
            // canvas camera.
            startPosition = _uiGlobalCanvas.GetCamera().WorldToScreenPoint(startPosition);
            
            var spawnStar = _winStarPool.Spawn(startPosition);
            // Runs right after the star spawns, before any of its motion.
            startAction.Invoke();

            var sequence = DOTween.Sequence();
            _sequences.Add(sequence);

            // Timeline: instant scale to 1, then a 0.9 s curve whose midpoint dips 10 units. From
            // 0.2 s it grows to 3 over 0.7 s, so both finish together.
            sequence.Append(spawnStar.transform.DOScale(Vector3.one * 1f, 0.0f))
                .Append(spawnStar.transform.DOPath(
                    new Vector3[]
                    {
                        startPosition, (startPosition + _point) / 2f + Vector3.down * 10f, _point
                    }, .9f, PathType.CatmullRom, PathMode.Full3D, 10))
                .Insert(.2f, spawnStar.transform.DOScale(Vector3.one * 3f, 0.7f))
                .OnComplete(() => { _sequences.Remove(sequence); });
            _droppable = spawnStar;
                
            // Returns after 0.12 s while the flight continues, so the caller does not wait the
            // full 0.9 s.
            yield return new WaitForSeconds(0.12f);
        }

        public IEnumerator Continue(Action endAction)
        {
            var win = _windowManager.GetWindow<WinWindow>();
            yield return new WaitWhile(() => !win.IsShowing());
            yield return new WaitForSeconds(0.1f);
            
            var sequence = DOTween.Sequence();
            _sequences.Add(sequence);
            
            var random = UnityEngine.Random.insideUnitCircle * 10f;
            sequence
                .Append(_droppable.transform.DOPath(
                    new[] {_droppable.transform.position}, .8f, PathType.CatmullRom, PathMode.Full3D, 10))
                .Insert(.0f, _droppable.transform.DOScale(Vector3.one * 2.5f, .6f))
                .Insert(.2f, _droppable.transform.DORotate(Vector3.back * 15f, .3f))
                .OnComplete(() =>
                {
                    endAction.Invoke();
                    _sequences.Remove(sequence);
                    CustomDespawn(_droppable);
                });
        }

        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.OldGameState == Game.Managers.GameManager.GameState.Victory)
            {
                // Only a star that is still active needs cleanup.
                if (_droppable != null && _droppable.gameObject.activeSelf)
                {
                    // DOKill returns how many tweens targeting the star were killed (and
                    // completed). When it returns zero, the star is despawned directly here.
                    if (_droppable?.DOKill(true) == 0)
                    {
                        CustomDespawn(_droppable);
                    }
                }

                // Kill does not complete sequences, so their OnComplete callbacks do not run. This
                // means endAction and the despawn in Continue are skipped, and the list is not
                // changed during this loop.
                foreach (var sequence in _sequences)
                {
                    sequence.Kill();
                }

                _sequences.Clear();
            }
        }
    }
}
