/*
 * Flies pooled icons from a start position to either a bonus slot or the coin display. The target
 * displays arrive through register signals, and until one arrives the matching drop does nothing
 * and never calls back. Each running flight's sequence is kept in a dictionary so the pause signal
 * can pause and resume all of them. On arrival, the caller's callback fires and the item returns
 * to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.CameraManager;
using Game.Managers.GameManager.Signals;
using Game.UI.BonusDisplay;
using Game.UI.CoinDisplay;
using Game.UI.Windows.TutorialWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXDroppableItem
{
    public class FXDroppableItemManager : IDisposable
    {
        private readonly AsyncManager _asyncManager;
        private readonly InterfaceCamera _interfaceCamera;

        private readonly FXDroppableItem.Pool _itemPool;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Set only by the register signals, and null until then.
        /// </summary>
        private UIBonusDisplay _bonusDisplay;
        private UICoinDisplay _coinDisplay;
        /// <summary>
        /// Holds only the most recently started drop, so Dispose stops just that coroutine.
        /// </summary>
        private Coroutine _coroutine;

        private readonly Dictionary<FXDroppableItem, Sequence> _dictionaryFXDroppableItem =
            new Dictionary<FXDroppableItem, Sequence>();

        public FXDroppableItemManager(AsyncManager asyncManager, SignalBus signalBus, FXDroppableItem.Pool bonusPool,
            InterfaceCamera interfaceCamera)
        {
            _itemPool = bonusPool;
            _asyncManager = asyncManager;
            _interfaceCamera = interfaceCamera;
            this._signalBus = signalBus;
            _signalBus?.Subscribe<GamePauseChangedSignal>(OnGamePauseChanged);
            _signalBus?.Subscribe<CoinDisplayRegisterSignal>(OnCoinDisplayRegister);
            _signalBus?.Subscribe<BonusDisplayRegisterSignal>(OnBonusDisplayRegister);
        }

        public void Dispose()
        {
            if (_coroutine != null && _asyncManager != null)
            {
                _asyncManager.StopCoroutine(_coroutine);
            }

            _signalBus?.Unsubscribe<GamePauseChangedSignal>(OnGamePauseChanged);
            _signalBus?.Unsubscribe<CoinDisplayRegisterSignal>(OnCoinDisplayRegister);
            _signalBus?.Unsubscribe<BonusDisplayRegisterSignal>(OnBonusDisplayRegister);
        }

        public void DropBonus(Vector3 position, BonusType bonusType, int count, Action callback)
        {
            _coroutine = _asyncManager.StartCoroutine(Show(position, bonusType, count, callback));
        }

        public void DropCoins(Vector3 position, int count, Action callback, Action completeCallback = null)
        {
            _coroutine = _asyncManager.StartCoroutine(Show(position, count, callback, completeCallback));
        }

        private IEnumerator Show(Vector3 position, BonusType bonusType, int count, Action callback)
        {
            if (_bonusDisplay == null)
            {
                yield break;
            }

            for (var i = 0; i < count; i++)
            {
                // The slot's world position is converted to screen coordinates through the
                // interface camera on each iteration.
                var bonusPoint = _interfaceCamera.GetView().GetUnityView().WorldToScreenPoint(
                    _bonusDisplay.GetBonusSlotPosition(bonusType).position);
                // The bonus type is boxed into the pool's object argument and unboxed after the
                // pool's tag check.
                var droppable = _itemPool.Spawn(position, "bonus", bonusType);

                var sequence = DOTween.Sequence();
                _dictionaryFXDroppableItem.Add(droppable, sequence);
                // Scale snaps to 2.5, then a 0.3 s curve runs through a control point and ends on
                // the slot. E.g. start (100, 200, 0) and slot (500, 800, 0) give ((500, 200, 0) +
                // (300, 500, 0)) * 0.55 = (440, 385, 0), then 100 lower, about (440, 285, 0) plus
                // jitter under one unit.
                sequence
                    .Append(droppable.transform.DOScale(Vector3.one * 2.5f, 0))
                    .Append(droppable.transform.DOPath(new[]
                    {
                        (new Vector3(bonusPoint.x, position.y) + (position + bonusPoint) * 0.5f) * 0.55f +
                        Vector3.down * 100 + UnityEngine.Random.insideUnitSphere,
                        bonusPoint
                    }, 0.3f, PathType.CatmullRom))
                    .OnComplete(() =>
                    {
                        callback();
                        _dictionaryFXDroppableItem.Remove(droppable);
                        _itemPool.Despawn(droppable);
                    });

                yield return new WaitForSeconds(0.2f);
            }
        }


        private IEnumerator Show(Vector3 position, int count, Action callback, Action completeCallback = null)
        {
            if (_coinDisplay == null)
            {
                yield break;
            }

            var seqCount = 0;
            for (var i = 0; i < count; i++)
            {
                // The coin display position is used as it is, with no camera conversion.
                var bonusPoint = _coinDisplay.GetCoinPosition();
                var droppable = _itemPool.Spawn(position + UnityEngine.Random.insideUnitSphere * 100, "coin", null);

                var sequence = DOTween.Sequence();
                // Counts coins still flying; each completion lowers it, and the loop after
                // spawning waits for it to reach zero.
                seqCount += 1;
                _dictionaryFXDroppableItem.Add(droppable, sequence);
                sequence
                    .Append(droppable.transform.DOScale(Vector3.one * 1.5f, 0.2f))
                    .Append(droppable.transform.DOPath(new[]
                    {
                        (new Vector3(bonusPoint.x, position.y) + (position + bonusPoint) * 0.5f) * 0.55f +
                        UnityEngine.Random.insideUnitSphere * 50,
                        bonusPoint
                    }, 0.6f + UnityEngine.Random.value * 0.2f,PathType.CatmullRom))
                    .OnComplete(() =>
                    {
                        callback();
                        seqCount -= 1;
                        _dictionaryFXDroppableItem.Remove(droppable);
                        _itemPool.Despawn(droppable);
                    });

                // Yields after coins 0, 5, 10 and so on, e.g. 12 coins spawn in groups of 1, 5, 5
                // and 1 across successive frames.
                if (i % 5 == 0)
                {
                    yield return new WaitForSeconds(0.001f);
                }
            }

            // Polls once per frame; with a count of zero it falls straight through and
            // completeCallback runs at once.
            while (seqCount > 0)
            {
                yield return null;
            }

            completeCallback?.Invoke();
            yield return null;
        }

        public void OnGamePauseChanged(GamePauseChangedSignal signal)
        {
            if (signal.Flag)
            {
                // Pauses or resumes every flight still running; finished flights have already left
                // the dictionary.
                _dictionaryFXDroppableItem.Values.ForEach(x => x.Pause());
            }
            else
            {
                _dictionaryFXDroppableItem.Values.ForEach(x => x.Play());
            }
        }

        public void OnBonusDisplayRegister(BonusDisplayRegisterSignal signal)
        {
            _bonusDisplay = signal.UIBonusDisplay;
        }

        public void OnCoinDisplayRegister(CoinDisplayRegisterSignal signal)
        {
            _coinDisplay = signal.CoinDisplay;
        }
    }
}
