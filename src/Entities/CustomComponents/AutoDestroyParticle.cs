/*
 * Polls the ParticleSystems gathered from itself and its children in Awake, and destroys the
 * GameObject once all of them have stopped.
 */
using System.Linq;
using UnityEngine;

namespace Game.Entities.CustomComponents
{
    public class AutoDestroyParticle : MonoBehaviour
    {
        private ParticleSystem[] _particleSystems;
        private bool _isDestroyed;

        private void Awake()
        {
            _particleSystems = GetComponentsInChildren<ParticleSystem>();
        }

        private void Update()
        {
            if (_isDestroyed)
                return;
            // An empty array passes All, so with no systems the object is destroyed on its first
            // Update.
            if (_particleSystems.All(x => x.isStopped))
            {
                Destroy(gameObject);
                _isDestroyed = true;
            }
        }
    }
}
