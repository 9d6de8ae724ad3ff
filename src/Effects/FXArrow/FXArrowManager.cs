/*
 * Show places a pooled arrow Image, bounces it twice in place over 1.2 s while fading it in for
 * 0–0.5 s and out for 0.7–1.2 s, then returns it to the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Effects.FXArrow
{
    public class FXArrowManager
    {
        private readonly MonoMemoryPool<Image> _arrowPool;

        public FXArrowManager(MonoMemoryPool<Image> arrowPool)
        {
            _arrowPool = arrowPool;
        }

        public void Show(Vector3 position)
        {
            var arrow = _arrowPool.Spawn();
            arrow.transform.position = position;
            // Starts invisible so the fade-in begins from zero alpha.
            arrow.color = new Color(1f, 1f, 1f, 0f);

            DOTween.Sequence()
                .Append(arrow.transform.DOJump(position, 0.3f, 2, 1.2f))
                .Insert(0f, arrow.DOFade(1f, 0.5f))
                .Insert(0.7f, arrow.DOFade(0f, 0.5f))
                .OnComplete(() => _arrowPool.Despawn(arrow));
        }

    }
}
