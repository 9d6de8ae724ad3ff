using Game.Entities.Enums;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Effects.FXAdditionalWorker
{
    /// <summary>
    /// A pooled UI icon for a worker, handed out and reclaimed through the nested Zenject pool.
    /// Spawning activates it, places it, resets its tint and scale, and requests the worker's
    /// sprite. Despawning deactivates it. ReverseImage mirrors it horizontally.
    /// </summary>
    public class FXAdditionalWorker : MonoBehaviour
    {
        public Image Image;

        private IUIIconLocator _uiIconLocator;

        [Inject]
        public void Construct(IUIIconLocator uiIconLocator)
        {
            _uiIconLocator = uiIconLocator;
        }

        public void Despawned()
        {
            gameObject.SetActive(false);
        }

        public void Spawned(Vector3 position, EWorkerType worker)
        {
            gameObject.SetActive(true);
            transform.position = position;
            // Pooled instances keep earlier state, such as a mirrored -1 x scale or a faded
            // colour, so both are reset on each spawn.
            Image.color = Color.white;
            transform.localScale = Vector3.one;
            // The sprite is assigned whenever the locator's callback runs, which may be after
            // Spawned returns.
            _uiIconLocator.GetWorkerIconAsync(worker, x => Image.sprite = x);
        }

        public void ReverseImage()
        {
            var localSCale = transform.localScale;
            localSCale.x *= -1;
            transform.localScale = localSCale;
        }
        
        /// <summary>
        /// Reinitialize passes the spawn arguments to Spawned.
        /// </summary>
        public class Pool : MonoMemoryPool<Vector3, EWorkerType, FXAdditionalWorker>
        {
            protected override void Reinitialize(Vector3 p1, EWorkerType p2, FXAdditionalWorker item)
            {
                item.Spawned(p1, p2);
            }

            protected override void OnDespawned(FXAdditionalWorker item)
            {
                item.Despawned();
            }
        }
    }
}
