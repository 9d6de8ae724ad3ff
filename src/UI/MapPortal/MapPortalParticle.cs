/*
 * Portal wave effect started from MapPortal's animation. Construct shrinks circle and donut
 * emitters to radius 0.01, stops all child systems and hides the GameObject. EffectStart shows the
 * object again, plays each system and tweens ring radii back to the stored radius over 1 s, then
 * stops that system and hides the object.
 */
namespace Game.UI.MapPortal
{
    using System.Linq;
    using DG.Tweening;
    using Helpers;
    using UnityEngine;
    using Zenject;

    public class MapPortalParticle : MonoBehaviour
    {
        private ParticleSystem[] _internalParticles;
        private float _initRadius;
        
        private float waveDuration = 0.8f;

        [Inject]
        public void Construct()
        {
            _internalParticles = GetComponentsInChildren<ParticleSystem>().ForEachWithReturn(x =>
            {
                if (x.shape.shapeType == ParticleSystemShapeType.Donut || x.shape.shapeType == ParticleSystemShapeType.Circle)
                {
                    var shape = x.shape;
                    _initRadius = shape.radius;
                    shape.radius = 0.01f;
                }

                x.Stop();
            }).ToArray();
            
            // The object stays hidden until EffectStart activates it.
            gameObject.SetActive(false);
        }

        public void EffectStart()
        {
            gameObject.SetActive(true);
            
            _internalParticles.ForEach(x =>
            {
                x.Play();
                if (x.shape.shapeType == ParticleSystemShapeType.Donut || x.shape.shapeType == ParticleSystemShapeType.Circle)
                {
                    var shape = x.shape;
                    
                    DOTween.To(() => x.shape.radius, value => shape.radius = value, _initRadius, 1f).OnComplete(() =>
                    {
                        x.Stop(true);
                        // Each ring tween hides the whole object when it completes, not just its
                        // own system.
                        gameObject.SetActive(false);
                    });
                }
            });
        }
    }
}
