/*
 * Binds the MapPortalParticle on this installer's GameObject as single, looked up with
 * GetComponent when first resolved.
 */
using Zenject;

namespace Game.UI.MapPortal
{
    using UnityEngine;

    [DisallowMultipleComponent]
    public class FxPortalInstaller : MonoInstaller<FxPortalInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MapPortalParticle>()
                .FromMethod(x => gameObject.GetComponent<MapPortalParticle>()).AsSingle();
        }
    }
}
