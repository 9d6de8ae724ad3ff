/*
 * Supplies StorageCounter with its stones and its controller, and binds the StorageCounter on this
 * object or its children as a single instance.
 */
using System.Linq;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Components
{
    public class StorageCounterInstaller : MonoInstaller<StorageCounterInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveSpriteRenderers()).WhenInjectedInto<StorageCounter>();
            Container.BindInstance(ResolveParentController()).WhenInjectedInto<StorageCounter>();
            Container.BindInterfacesAndSelfTo<StorageCounter>().FromMethod(x => gameObject.GetComponentInChildren<StorageCounter>()).AsSingle();
        }

        /// <summary>
        /// Takes the SpriteRenderers of this object and its children, except those named
        /// "background". Their order in the array decides which stone lights first.
        /// </summary>
        private SpriteRenderer[] ResolveSpriteRenderers()
        {
            return gameObject.GetComponentsInChildren<SpriteRenderer>()
                .Where(x => x.name != "background")
                .ToArray();
        }

        /// <summary>
        /// Searches this object first and then its ancestors for the controller.
        /// </summary>
        private StorageStateController ResolveParentController()
        {
            return gameObject.GetComponentInParent<StorageStateController>();
        }
    }
}
