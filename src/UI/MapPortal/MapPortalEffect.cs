/*
 * Particle burst that grows circle and donut emitters from a near-zero radius back to their
 * configured radius. Construct collects the child ParticleSystems, shrinks the ring-shaped ones,
 * stops them all and keeps the result. EffectStart moves the object to the given x and y while
 * keeping its z, plays every system and tweens each ring's radius, stopping that system when the
 * tween ends.
 */
using UnityEngine;
using Zenject;
using System.Linq;
using UnityEngine.Events;
using Game.Helpers;
using Game.Managers.GameManager;

namespace Game.UI.MapPortal
{
    using DG.Tweening;

    public class MapPortalEffect : MonoBehaviour
    {
        private ParticleSystem[] _internalParticles;
        
        private float _initRadius;

        private GameManager _gameManager;
        private GamePauseManager _gamePauseManager;

        [Inject]
        public void Construct(GamePauseManager gamePauseManager, GameManager gameManager)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            
            _internalParticles = GetComponentsInChildren<ParticleSystem>().ForEachWithReturn(x =>
            {
                if (x.shape.shapeType == ParticleSystemShapeType.Donut || x.shape.shapeType == ParticleSystemShapeType.Circle)
                {
                    // The shape module is a struct wrapper whose setters write through to the
                    // particle system, so changing this copy changes the emitter.
                    var shape = x.shape;
                    // A single field holds the radius, so with several ring emitters the last one
                    // visited sets the target for all of them.
                    _initRadius = shape.radius;
                    shape.radius = 0.001f;
                }

                x.Stop();
            }).ToArray();
        }
        
        public void EffectStart(Vector3 position)
        {
            transform.position = new Vector3(position.x, position.y, transform.position.z);
                
            _internalParticles.ForEach(x =>
            {
                x.Play();
                if (x.shape.shapeType == ParticleSystemShapeType.Donut || x.shape.shapeType == ParticleSystemShapeType.Circle)
                {
                    var shape = x.shape;
                    
                    // The duration scales with the radius: a radius of 2 takes 0.8 s. Stop(true)
                    // also stops child systems.
                    DOTween.To(() => x.shape.radius, value => shape.radius = value, _initRadius, 0.4f * _initRadius).OnComplete(() =>
                    {
                        x.Stop(true);
                    });

                }
            });
        }
    }
}
