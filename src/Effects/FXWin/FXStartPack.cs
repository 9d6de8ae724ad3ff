/*
 * A coroutine that shows a start-pack chest icon at a given position, scales it to 7 and then down
 * to 3 over one second, and returns it to the pool. It finishes once that tween completes.
 */
using System;
using System.Collections;
using DG.Tweening;
using Game.Effects.FXDropResources;
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.InteractableManager;
using Game.Managers.ResourceManager;
using Game.Managers.TimeManager;
using Game.UI.Interfaces;
using Game.UI.ResourceDisplay;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXWin
{
    public class FXStartPack
    {
        private readonly FXDroppableResource.Pool _resourcePool;
        private readonly UIResourceDisplay _resourceDisplay;
        private readonly IUIIconLocator _uiIconLocator;

        public FXStartPack(UIResourceDisplay resourceDisplay, FXDroppableResource.Pool resourcePool,
            IUIIconLocator uiIconLocator)
        {
            _resourcePool = resourcePool;
            _resourceDisplay = resourceDisplay;
            _uiIconLocator = uiIconLocator;
        }
        
        public IEnumerator Show(ResourceStack[] startPack, EResourceType[] resourceTypes, Vector3 startPosition,
            Action<EResourceType> callbackAction)
        {
            var chest = _resourcePool.Spawn(startPosition, new ResourceStack(), FXDroppableResource.EType.Mixed);
            // The icon is looked up by the StartPack booster type name. It loads asynchronously
            // and may appear after scaling has begun.
            _uiIconLocator.GetIconToStringAsync(BoosterType.StartPack.ToString(), x => chest.GetImage().sprite = x);

            // Stays true while the tween runs. OnComplete clears it so the WaitWhile below
            // releases the coroutine.
            bool flagStop = true;

            DOTween.Sequence()
                .Append(chest.transform.DOScale(7f, .5f))
                .Append(chest.transform.DOScale(3f, .5f))
                .OnComplete(() =>
                {
                    flagStop = false;
                    _resourcePool.Despawn(chest);
                });

            yield return new WaitWhile(() => flagStop);
        }
    }
}
