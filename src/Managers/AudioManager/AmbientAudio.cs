/*
 * Plays an ambient clip through one AudioSource on a pooled object. The nested Pool calls
 * Reinitialize on spawn to assign and start the clip, and Despawned when the object is returned to
 * stop it. The AudioSource must exist on this object or its children by the time Zenject calls
 * Construct.
 */
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Managers.AudioManager
{
    public class AmbientAudio : MonoBehaviour
    {
        private AudioSource _audioSource;

        [Inject]
        private void Construct()
        {
            // GetComponentInChildren also checks this object itself, and the assert fails at once
            // if no source is found.
            _audioSource = GetComponentInChildren<AudioSource>();
            Assert.IsNotNull(_audioSource);
        }

        private void Reinitialize(AudioClip audioClip)
        {
            _audioSource.clip = audioClip;
            _audioSource.Play();
        }

        private void Despawned()
        {
            _audioSource.Stop();
        }

        public bool IsPlaying()
        {
            return _audioSource.isPlaying;
        }

        /// <summary>
        /// Zenject pool keyed by clip: Spawn passes the clip through to Reinitialize, and returning
        /// an item triggers OnDespawned.
        /// </summary>
        public class Pool : MonoMemoryPool<AudioClip, AmbientAudio>
        {
            protected override void Reinitialize(AudioClip p1, AmbientAudio item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(AmbientAudio item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }
    }
}
