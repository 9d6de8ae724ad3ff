/*
 * Finds the first SpriteRenderer and the first SkeletonAnimation on this GameObject or its
 * children, and binds each for injection into Pterodactyl only. The Pterodactyl component here is
 * bound as one instance under its type and its interfaces.
 */
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    [DisallowMultipleComponent]
    public class PterodactylInstaller : MonoInstaller<PterodactylInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveRenderer()).WhenInjectedInto<Pterodactyl>();
            Container.BindInstance(ResolveAnimation()).WhenInjectedInto<Pterodactyl>();
            Container.BindInterfacesAndSelfTo<Pterodactyl>().FromMethod(x => gameObject.GetComponent<Pterodactyl>()).AsSingle();
        }

        public SpriteRenderer ResolveRenderer()
        {
            return GetComponentInChildren<SpriteRenderer>();
        }
        
        public SkeletonAnimation ResolveAnimation()
        {
            return GetComponentInChildren<SkeletonAnimation>();
        }
    }
}
