/*
 * Plays the chest reward sequence: after a short delay, each chest entry is mapped to an icon
 * name, spawned at the chest position and tweened to a slot position, and once all are out the
 * caller's callback runs. Items then stay on screen, shaking in a loop, until Reset kills their
 * tweens and returns them to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.CameraManager;
using Game.Managers.ChestManager;
using Game.UI.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXChestItem
{
    public class FXChestItemManager
    {
        private readonly AsyncManager _asyncManager;
        private readonly FXChestItem.Pool _fxChestItemPool;
        private readonly InterfaceCamera _interfaceCamera;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Each live item with its fly-in sequence; Reset is the only place items leave it.
        /// </summary>
        private readonly Dictionary<FXChestItem, Sequence> _fxChestItems = new Dictionary<FXChestItem, Sequence>();

        public FXChestItemManager(AsyncManager asyncManager, FXChestItem.Pool pool,
            InterfaceCamera interfaceCamera, SignalBus signalBus)
        {
            _asyncManager = asyncManager;
            _fxChestItemPool = pool;
            _interfaceCamera = interfaceCamera;
            _signalBus = signalBus;
        }

        public void SpawnItem(Vector3 position, List<ChestSetItem> chestItems, Vector3[] slotPositions, Action callback)
        {
            _asyncManager.StartCoroutine(Spawn(position, chestItems, slotPositions, callback));
        }

        private IEnumerator Spawn(Vector3 position, List<ChestSetItem> chestItems, Vector3[] slotPositions, Action callback)
        {
            yield return new WaitForSeconds(0.5f);
            // A single entry lands in slot 2; otherwise entries fill 0, 1, 2 and then wrap, e.g.
            // four entries use 0, 1, 2, 0, so slotPositions needs at least three entries.
            var index = chestItems.Count == 1 ? 2 : 0;
            foreach (var chestItem in chestItems)
            {
                string type;
                switch (chestItem.ItemType)
                {
                    case ChestSetItemType.Coin:
                        type = "GemMarket";
                        break;
                    case ChestSetItemType.SpeedBooster:
                        type = "AccelerationMarket";
                        break;
                    case ChestSetItemType.ResourceBooster:
                        type = "StartPackMarket";
                        break;
                    case ChestSetItemType.Hammer:
                        type = "MultifunctionalHammerMarket";
                        break;
                    case ChestSetItemType.LifeRestore:
                        type = "LifeRestoreMarket";
                        break;
                    default:
                        type = "GemMarket";
                        break;
                }
                
                // Animate returns after one frame without waiting for its 0.5 s tween, and the
                // next 0.5 s wait spaces the items, e.g. three entries reach the callback about
                // 2.5 s after the start.
                yield return Animate(position, slotPositions[index % 3], type, chestItem.Count);
                index++;
                yield return new WaitForSeconds(0.5f);
            }

            yield return new WaitForSeconds(0.5f);
            callback.Invoke();
        }

        private IEnumerator Animate(Vector3 position, Vector3 endPosition, string type, int count)
        {
            _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ChestAwardFlying});
            var item = _fxChestItemPool.Spawn(position, type, count);
            // Scale snaps to zero and then grows to one over 0.5 s, while the linear path inserted
            // at time zero moves the item from the spawn point to the slot over the same 0.5 s.
            var sequenceItem = DOTween.Sequence()
                .Append(
                    item.transform.DOScale(Vector3.zero, 0f)
                ).Append(
                    item.transform.DOScale(Vector3.one, 0.5f)
                ).Insert(
                    0f,
                    item.transform.DOPath(new[]
                    {
                        item.transform.position,
                        endPosition
                    }, 0.5f, PathType.Linear))
                .OnComplete(() =>
                {
                    // After arrival, a 0.5 s shake plus a 0.5 s pause repeats forever; targeting
                    // the transform lets Reset's DOKill reach it.
                    DOTween.Sequence()
                        .Append(item.transform.DOShakeRotation(.5f, Vector3.back * 10, 10, 90))
                        .AppendInterval(0.5f)
                        .SetTarget(item.transform)
                        .SetLoops(-1);
                })
                ;
            _fxChestItems.Add(item, sequenceItem);
            yield return null;
        }

        public void Reset()
        {
            _fxChestItems.Keys.ForEach(x =>
            {
                // Completes and kills the tweens targeting this transform, including the endless
                // shake, before the item goes back to the pool.
                x.transform.DOKill(true);
                _fxChestItemPool.Despawn(x);
            });
            _fxChestItems.Clear();
        }
    }
}
