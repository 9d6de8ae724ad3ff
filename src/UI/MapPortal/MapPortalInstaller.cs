/*
 * Binds the MapPortal on this installer's GameObject as single, looked up with GetComponent when
 * first resolved.
 */
using Zenject;

namespace Game.UI.MapPortal
{
    using UnityEngine;

    [DisallowMultipleComponent]
    public class MapPortalInstaller : MonoInstaller<MapPortalInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MapPortal>()
                .FromMethod(x => gameObject.GetComponent<MapPortal>()).AsSingle();
        }
    }
}
