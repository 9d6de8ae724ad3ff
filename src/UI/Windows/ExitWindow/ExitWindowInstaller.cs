/*
 * Declares OpenWindowSignal and builds the exit window from ExitWindowPrefab under the global
 * canvas's "Windows" child as an eager singleton. It also binds the OpenAnimationComponent found
 * in that window's children.
 */
using System;
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Components;
using Zenject;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.UI.Windows.ExitWindow
{
    public class ExitWindowInstaller : Installer<ExitWindowInstaller>
    {
        [Inject] public GameObject ExitWindowPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<Signals.OpenWindowSignal>();

            Container.BindInterfacesAndSelfTo<ExitWindow>().FromComponentInNewPrefab(ExitWindowPrefab).UnderTransform((x) => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
            // The animation component is not created separately. It is taken from the already
            // bound ExitWindow, and passing true to GetComponentInChildren also finds it on
            // inactive children.
            Container.BindInterfacesAndSelfTo<OpenAnimationComponent>().FromResolveGetter<ExitWindow>((x) => x.GetComponentInChildren<OpenAnimationComponent>(true)).AsSingle().NonLazy();
        }
    }
}
