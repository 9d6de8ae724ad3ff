/*
 * Tracks at most one pooled hammer sprite per provider. Show spawns and pops in a hammer unless
 * one exists. Hide resets its rotation and returns it to the pool. Apply plays a swing, then hides
 * the hammer and calls back. Hide and Apply do nothing for an unknown provider, and in that case
 * Apply never invokes its callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXArrow
{
    public class FXHammerManager
    {
        private readonly MonoMemoryPool<SpriteRenderer> _hammerPool;
        /// <summary>
        /// Keyed by provider, so a repeated Show is a no-op until Hide removes the entry.
        /// </summary>
        private readonly Dictionary<IHammerBonusProvider, SpriteRenderer> _hammers = new Dictionary<IHammerBonusProvider, SpriteRenderer>();

        public FXHammerManager(MonoMemoryPool<SpriteRenderer> hammerPool)
        {
            _hammerPool = hammerPool;
        }

        public void Show(IHammerBonusProvider provider)
        {
            if (!_hammers.ContainsKey(provider))
            {
                var hammer = _hammerPool.Spawn();
                hammer.transform.position = provider.GetHammerBonusIconPosition();
                _hammers.Add(provider, hammer);
                
                
                DOTween.Sequence()
                    .Append(hammer.transform.DOJump(hammer.transform.position, 0.5f, 2, 0.3f))
                    .Insert(0f, hammer.DOFade(1f, 0.2f));
            }
        }

        public void Hide(IHammerBonusProvider provider)
        {
            if (_hammers.ContainsKey(provider))
            {
                // Apply leaves the hammer rotated, so the rotation is reset before the instance
                // goes back to the pool.
                _hammers[provider].transform.rotation = Quaternion.identity;
                _hammerPool.Despawn(_hammers[provider]);
                _hammers.Remove(provider);
            }
        }

        public void Apply(IHammerBonusProvider provider, Action callback)
        {
            if (_hammers.ContainsKey(provider))
            {
                var hammer = _hammers[provider];

                // From 0 to 0.4 s it tilts +45° about z and moves to 1 up and 0.5 left of the
                // icon. From 0.4 to 0.6 s it swings −90° and strikes back down to the icon, ending
                // at −45° net.
                DOTween.Sequence()
                    .Append(hammer.transform.DOLocalRotate(Vector3.forward * 45f, 0.4f, RotateMode.WorldAxisAdd))
                    .Insert(0f, hammer.transform.DOPath(new[] {provider.GetHammerBonusIconPosition() + Vector3.up + Vector3.left * 0.5f}, 0.4f, PathType.CatmullRom))
                    .Append(hammer.transform.DOLocalRotate(Vector3.back * 90f, 0.2f, RotateMode.WorldAxisAdd))
                    .Insert(0.4f, hammer.transform.DOMove(provider.GetHammerBonusIconPosition(), 0.2f))
                    .AppendCallback(() =>
                    {
                        // Hide runs first, so the callback can Show a new hammer for the same
                        // provider.
                        Hide(provider);
                        callback();
                    });
            }
        }
    }
}
