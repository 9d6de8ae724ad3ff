/*
 * A pooled UI icon that the drop manager animates toward or away from the resource display. The
 * pool passes spawn arguments to Spawned and calls Despawned on return. Spawned resets visual
 * state and then requests the sprite and sound asynchronously, so both fill in a little after
 * activation.
 */
namespace Game.Effects.FXDropResources
{
    using Entities;
    using Entities.Enums;
    using Game.Managers.AudioManager.Interface;
    using Game.UI.Interfaces;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class FXDroppableResource : MonoBehaviour
    {
        public enum EType
        {
            Simple,
            Mixed,
            Golden
        }

        /// <summary>
        /// Reinitialize runs on every Spawn, so each reuse gets a fresh position, sprite and clip.
        /// </summary>
        public class Pool : MonoMemoryPool<Vector3, ResourceStack, EType, FXDroppableResource>
        {
            protected override void Reinitialize(Vector3 p1, ResourceStack p2, EType p3, FXDroppableResource item)
            {
                item.Spawned(p1, p2, p3);
            }

            protected override void OnDespawned(FXDroppableResource item)
            {
                item.Despawned();
            }
        }


        private Image _image;
        private AudioClip _clip;

        private IUIIconLocator _uiIconLocator;
        private IAudioLoader _audioLoader;

        [Inject]
        public void Construct(IAudioLoader audioLoader, IUIIconLocator uiIconLocator, Image image)
        {
            this._audioLoader = audioLoader;
            this._uiIconLocator = uiIconLocator;
            this._image = image;
        }

        public void Despawned()
        {
            // Deactivating keeps the instance in the scene for reuse while hiding it.
            this.gameObject.SetActive(false);
        }

        public void Spawned(Vector3 position, ResourceStack resourceStack, EType type)
        {
            this.gameObject.SetActive(true);
            this.transform.position = position;
            // Colour and scale are reset because a previous flight leaves the icon at scale 1.5;
            // the sprite keeps its old value until the async callback replaces it.
            this._image.color = Color.white;
            this.transform.localScale = Vector3.one;

            switch (type)
            {
                // Simple and Mixed take the same path through the flying-icon lookup; only Golden
                // uses the gold icon set.
                case EType.Simple:
                {
                    this._uiIconLocator.GetFlyingResourceIconAsync(resourceStack.EffectType,
                                                                   this.RandomResources(resourceStack.EffectType),
                                                                   x => { this._image.sprite = x; });
                    break;
                }

                case EType.Mixed:
                {
                    this._uiIconLocator.GetFlyingResourceIconAsync(resourceStack.EffectType,
                                                                   this.RandomResources(resourceStack.EffectType),
                                                                   x => { this._image.sprite = x; });
                    break;
                }

                case EType.Golden:
                {
                    this._uiIconLocator.GetFlyingResourceGoldIconAsync(resourceStack.EffectType,
                                                                       this.RandomResources(resourceStack.EffectType),
                                                                       x => { this._image.sprite = x; });
                    break;
                }
            }

            // The clip is stored for GetAudio, which returns null until this load completes.
            this._audioLoader.LoadResourcesAudioClipAsync(resourceStack.ResourceType, x => { this._clip = x; });
        }

        /// <summary>
        /// String-keyed variant; a null key is turned into an empty string before the lookup.
        /// </summary>
        public void Spawned(Vector3 position, string resourceStack)
        {
            this.gameObject.SetActive(true);
            this.transform.position = position;
            this._image.color = Color.white;
            this.transform.localScale = Vector3.one;

            this._uiIconLocator.GetIconToStringAsync(resourceStack ?? "", x => { this._image.sprite = x; });
        }

        /// <summary>
        /// Picks an icon variant index. Integer Random.Range excludes its upper bound, so Resource
        /// yields 0 to 4, and Gold and every other type yield 0.
        /// </summary>
        public int RandomResources(EResourceEffectType stack)
        {
            return stack switch {
                       EResourceEffectType.Resource => Random.Range(0, 5),
                       EResourceEffectType.Gold     => 0,
                       _                            => 0
                   };
        }

        public Image GetImage()
        {
            return this._image;
        }

        public AudioClip GetAudio()
        {
            return this._clip;
        }
    }
}
