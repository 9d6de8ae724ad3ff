/*
 * Plays flying-icon effects as coroutines. Each Show spawns a pooled FXAdditionalWorker, runs a
 * DOTween sequence and despawns the icon when the sequence completes. The coroutine waits on a
 * flag that only the completion callback clears, so a caller that yields on Show resumes only
 * after the effect ends.
 */
using System.Collections;
using DG.Tweening;
using Game.Entities.Enums;
using Game.Managers.BoosterManager.Interfaces;
using Game.UI.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXAdditionalWorker
{
    public class FXAdditionalWorkerManager
    {
        private readonly FXAdditionalWorker.Pool _workerPool;
        private readonly IUIIconLocator _iconLocator;
        public FXAdditionalWorkerManager(FXAdditionalWorker.Pool workerPool, IUIIconLocator iconLocator)
        {
            _workerPool = workerPool;
            _iconLocator = iconLocator;
        }


        public IEnumerator Show(Vector3 startPosition, Vector3 endPosition, EWorkerType worker, bool isReverse)
        {
            // Cleared only in OnComplete. WaitWhile keeps the coroutine running until then.
            var flagStop = true;
            var workerIcon = _workerPool.Spawn(startPosition, worker);
            if (isReverse)
            {
                workerIcon.ReverseImage();
            }
            // Taken after ReverseImage, so the negative x scale and the mirroring carry through
            // both scale tweens.
            var originScale = workerIcon.transform.localScale;
            DOTween.Sequence()
                .Append(workerIcon.transform.DOScale(originScale * 5f, 0.5f))
                .Append(workerIcon.transform.DOScale(originScale, 0.5f))
                .Append(workerIcon.transform.DOPath(new[] {startPosition, (startPosition + endPosition) / 2f + Random.insideUnitSphere * 2f, endPosition}, 1f, PathType.CatmullRom))
                .OnComplete(() =>
                {
                    _workerPool.Despawn(workerIcon);
                    flagStop = false;
                });
            yield return new WaitWhile(() => flagStop);
        }
        
        public IEnumerator Show(Vector3 startPosition, BoosterType type)
        {
            var flagStop = true;
            // Spawned as Player, so Spawned also requests the Player icon. Whichever asynchronous
            // sprite callback finishes last sets the image.
            var workerIcon = _workerPool.Spawn(startPosition, EWorkerType.Player);

             _iconLocator.GetIconToStringAsync($"{type}", x => workerIcon.Image.sprite = x);
            
            var originScale = workerIcon.transform.localScale;
            DOTween.Sequence()
                .Append(workerIcon.transform.DOScale(Vector3.zero, 0f))
                .Append(workerIcon.transform.DOScale(originScale, 0.125f))
                .Append(workerIcon.transform.DOShakeScale(1f, Vector3.up * 0.125f, 10, 90f))
                .Insert(0.25f, workerIcon.transform.DOPunchPosition(Vector3.up * 10f, 1f, 10, 1f))
                .Append(workerIcon.transform.DOScale(Vector3.zero, 0.125f))
                .OnComplete(() =>
                {
                    _workerPool.Despawn(workerIcon);
                    flagStop = false;
                });
            yield return new WaitWhile(() => flagStop);
        }
    }
}
