/*
 * Creates one ExitSimpleWindow from the injected prefab, under the global canvas's child named
 * Windows, as soon as the container starts. Binding its interfaces lets Zenject call Initialize so
 * it starts hidden.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ExitWindow
{
    public class ExitSimpleWindowInstaller : Installer<ExitSimpleWindowInstaller>
    {
        [Inject] public GameObject ExitSimpleWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ExitSimpleWindow>()
                .FromComponentInNewPrefab(ExitSimpleWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle()
                .NonLazy();
        }
    }
}
