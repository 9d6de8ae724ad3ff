/*
 * Registers the first SpriteRenderer found on this GameObject or below it, visible only to
 * PortalZone. It also registers this GameObject's PortalZone component as one shared instance
 * bound to its type and its interfaces.
 */
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    [DisallowMultipleComponent]
    public class PortalZoneInstaller : MonoInstaller<PortalZoneInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveRenderer()).WhenInjectedInto<PortalZone>();
            Container.BindInterfacesAndSelfTo<PortalZone>().FromMethod(x => gameObject.GetComponent<PortalZone>()).AsSingle();
        }

        public SpriteRenderer ResolveRenderer()
        {
            return GetComponentInChildren<SpriteRenderer>();
        }
    }
}
