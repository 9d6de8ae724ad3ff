/*
 * Binds one CabinetConfirmWindow, created non-lazily from the injected prefab under the global
 * canvas's "Windows" child and resolvable as itself and as each of its interfaces.
 */
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Signals;
using UnityEngine;
using Zenject;

public class CabinetConfirmWindowInstaller : Installer<CabinetConfirmWindowInstaller>
{
    [Inject] public GameObject CabinetConfirmWindowPrefab;

    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<CabinetConfirmWindow>().FromComponentInNewPrefab(CabinetConfirmWindowPrefab)
            .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
    }
}
