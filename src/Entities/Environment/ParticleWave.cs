/*
 * Drives an expanding particle ring at a given point. Construct stops every child ParticleSystem
 * and collapses Circle and Donut shapes to a near-zero radius, remembering that radius.
 * EffectStart moves the effect to the point, plays all systems and tweens each ring back to the
 * stored radius with DOTween, then stops it.
 */
using System.Linq;
using DG.Tweening;
using Game.Helpers;
using Game.Interfaces;
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    public class ParticleWave : MapEntity, IEnvironmentEffect
    {
        [Inject]
        public void Construct(GamePauseManager gamePauseManager, Managers.GameManager.GameManager gameManager)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _internalParticles = GetComponentsInChildren<ParticleSystem>()
                .ForEachWithReturn(x =>
                {
                    if (x.shape.shapeType == ParticleSystemShapeType.Donut ||
                        x.shape.shapeType == ParticleSystemShapeType.Circle)
                    {
                        var shape = x.shape;
                        // Only one radius is kept, so with several ring systems the last one's
                        // radius is used for all of them.
                        _initRadius = shape.radius;
                        shape.radius = 0.001f;
                    }

                    x.Stop();
                }).ToArray();
        }

        private Managers.GameManager.GameManager _gameManager;
        private Managers.GameManager.GamePauseManager _gamePauseManager;
        private ParticleSystem[] _internalParticles;
        private float _initRadius;

        public void EffectStart(Vector3 position)
        {
            transform.position = new Vector3(position.x, position.y, transform.position.z);
            _internalParticles.ForEach(x =>
            {
                x.Play();

                if (x.shape.shapeType == ParticleSystemShapeType.Donut ||
                    x.shape.shapeType == ParticleSystemShapeType.Circle)
                {
                    var shape = x.shape;
                    // Tween length scales with the radius at 0.4 seconds per unit, so radius 5
                    // grows over 2 seconds; Stop(true) then also stops child systems.
                    DOTween.To(() => x.shape.radius, value => shape.radius = value, _initRadius, 0.4f * _initRadius)
                        .OnComplete(() => x.Stop(true));
                }
            });
        }
    }
}
