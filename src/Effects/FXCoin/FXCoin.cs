/*
 * A pooled coin sprite for the win effect: the pool forwards the spawn position to Spawned, which
 * shows the coin at full scale, and Despawned hides it.
 */
using UnityEngine;
using Zenject;

namespace Game.Effects.FXCoin
{
    public class FXCoin : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<Vector3, FXCoin>
        {
            protected override void Reinitialize(Vector3 p1, FXCoin item)
            {
                item.Spawned(p1);
            }

            protected override void OnDespawned(FXCoin item)
            {
                item.Despawned();
            }
        }

        public void Despawned()
        {
            gameObject.SetActive(false);
        }

        public void Spawned(Vector3 position)
        {
            gameObject.SetActive(true);
            transform.position = position;
            transform.localScale = Vector3.one;
        }
    }
}
