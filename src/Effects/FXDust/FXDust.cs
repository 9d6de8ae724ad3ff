/*
 * A pooled dust particle effect. The pool calls Spawned to activate the object, start the
 * particles and place them, and calls Despawned to stop and hide it; FXDustManager decides when
 * each happens.
 */
namespace Game.Effects.FXDust
{
    using UnityEngine;
    using Zenject;

    public class FXDust : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<Vector3, FXDust>
        {
            protected override void Reinitialize(Vector3 p1, FXDust item)
            {
                item.Spawned(p1);
            }

            protected override void OnDespawned(FXDust item)
            {
                item.Despawned();
            }
        }


        private ParticleSystem _particleSystem;

        [Inject]
        public void Construct(ParticleSystem particleSystem)
        {
            this._particleSystem = particleSystem;
        }

        public void Despawned()
        {
            // Passing true also stops child particle systems, so nested emitters don't keep
            // running while the object is hidden.
            this._particleSystem.Stop(true);
            this.gameObject.SetActive(false);
        }

        public void Spawned(Vector3 position)
        {
            this.gameObject.SetActive(true);
            this._particleSystem.Play();
            this.transform.position = position;
            this.transform.localScale = Vector3.one;
        }
    }
}
