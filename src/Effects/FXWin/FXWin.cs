/*
 * Converts every resource the player holds into time. Each unit flies as a coin from its resource
 * icon to the progress bar's predicted position. When a coin arrives, time is added for that
 * resource type and the prediction marker advances. One unit is popped from the resource manager
 * as each coin starts, so the stock drains during the animation. Spawns are spaced so all coins
 * start within about a third of the configured animation time.
 */
using System;
using System.Collections;
using DG.Tweening;
using Game.Effects.FXDropResources;
using Game.Entities;
using Game.Managers.InteractableManager;
using Game.Managers.ResourceManager;
using Game.Managers.TimeManager;
using Game.UI.ResourceDisplay;
using Game.UI.TimeDisplay;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXWin
{
    public class FXWin
    {
        private readonly FXDroppableResource.Pool _resourcePool;
        private readonly UITimeDisplay _progressBar;
        private readonly UIResourceDisplay _resourceDisplay;
        private readonly ResourceManager _resourceManager;
        private readonly float _animationTime;
        private readonly TimeManager _timeManager;
        private readonly InteractableManager _interactableManager;

        public FXWin(UITimeDisplay progressBar, UIResourceDisplay resourceDisplay,
            ResourceManager resourceManager, TimeManager timeManager, InteractableManager interactableManager,
            FXDroppableResource.Pool resourcePool, float animationTime)
        {
            _animationTime = animationTime;
            _progressBar = progressBar;
            _resourcePool = resourcePool;
            _resourceDisplay = resourceDisplay;
            _resourceManager = resourceManager;
            _timeManager = timeManager;
            _interactableManager = interactableManager;
        }

        public IEnumerator Show()
        {
            // The total unit count across all stacks, used to spread spawns. With no resources the
            // loops never run, so the division below is never reached.
            float countResources = 0;

            var list = _resourceManager.GetStack();
            foreach (var e in list)
            {
                countResources += e.ResourceCount;
            }

            // Each coin flies for a third of the animation time. For example, 3 s gives a 1 s
            // flight. With 10 units, coins start 0.1 s apart.
            var time = _animationTime / 3f;

            foreach (var resource in list)
            {
                for (int i = 0; i < resource.ResourceCount; i++)
                {
                    var startPosition = _resourceDisplay.GetResourceIconPosition(resource.ResourceType);
                    var resourceCoin2 =
                        _resourcePool.Spawn(startPosition, resource, FXDroppableResource.EType.Mixed);
                    var sequence = DOTween.Sequence();
                    // A stack carrying only the resource type. It is passed to Pop and captured by
                    // the completion callback, so arrival credits the right type.
                    var rowResource = new ResourceStack()
                    {
                        ResourceType = resource.ResourceType
                    };
                    _resourceManager.Pop(new []{rowResource});
                    // Timeline per coin: instant scale to 2.2, a path lasting `time`, a shrink to
                    // 1.4 starting at 0.2 s over half of `time`, and a ±90° spin around z whose
                    // direction is chosen at random.
                    sequence
                        .Insert(0,
                            resourceCoin2.transform.DOScale(Vector3.one * 2.2f, 0f))
                        .Append(
                            resourceCoin2.transform.DOPath(
                                         new[]
                                         {
                                             startPosition,
                                             (_progressBar.GetPredictionProgressBarPosition(rowResource.ResourceType) +
                                              startPosition) / 2f + Vector3.down * 3f + UnityEngine.Random.insideUnitSphere * 3f,
                                             _progressBar
                                                 .GetPredictionProgressBarPosition(rowResource.ResourceType)
                                         }, time,
                                         PathType.CatmullRom,
                                         PathMode.Full3D, 10))
                        .Insert(.2f, resourceCoin2.transform.DOScale(Vector3.one * 1.4f, .5f * time))
                        .Insert(0, resourceCoin2.transform.DORotate(
                            Vector3.forward * 90f * (UnityEngine.Random.value > .5 ? 1 : -1),
                            time))
                        .OnComplete(() =>
                        {
                            _resourcePool.Despawn(resourceCoin2);
                            _timeManager.IncreaseTime(rowResource.ResourceType);
                            _progressBar.IncreasePredictionProgressBarPosition(rowResource.ResourceType);
                        });
                    // Spaces spawns so that the whole sequence of starts spans `time`, whatever
                    // the number of units.
                    yield return new WaitForSeconds(time / countResources);
                }
            }

            // A short pause after the last spawn. Coins still in flight finish on their own
            // tweens.
            yield return new WaitForSeconds(.4f);
        }

        /// <summary>
        /// Spawns a simple coin at the time display, raises it by 2 units over 0.5 s, then returns
        /// it to the pool.
        /// </summary>
        private void DropCoin()
        {
            var dropPosition = _progressBar.GetTimeDisplayPosition();
            var timeCoin =
                _resourcePool.Spawn(dropPosition, new ResourceStack(), FXDroppableResource.EType.Simple);
            timeCoin.Spawned(dropPosition, "Coin0");

            DOTween.Sequence()
                .Append(timeCoin.transform
                    .DOMove(dropPosition + Vector3.up * 2f, .5f))
                .OnComplete(() => { _resourcePool.Despawn(timeCoin); });
        }
    }
}
