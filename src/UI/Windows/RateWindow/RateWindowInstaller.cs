/*
 * Instantiates the rate window prefab once under the Windows child of the global UI canvas and
 * binds it with its interfaces; NonLazy creates it as soon as the container starts rather than on
 * first request.
 */
using Game.UI.GlobalCanvas;
using Zenject;
using UnityEngine;

namespace Game.UI.Windows.RateWindow
{
    public class RateWindowInstaller : Installer<RateWindowInstaller>
    {
        [Inject] public GameObject RateWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<RateWindow>().FromComponentInNewPrefab(RateWindowPrefab).UnderTransform(x => 
                x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
        }
    }
}
