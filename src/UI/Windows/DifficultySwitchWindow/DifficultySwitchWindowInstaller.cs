/*
 * Creates the difficulty window from the injected prefab under the global canvas's "Windows" child
 * as an eagerly built singleton. Binding its interfaces lets the container call Dispose.
 */
using System;
using Game.UI.GlobalCanvas;
using Zenject;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.UI.Windows.DifficultySwitchWindow
{
    public class DifficultySwitchWindowInstaller : Installer<DifficultySwitchWindowInstaller>
    {
        [Inject] public GameObject DifficultySwitchWindow;

        public override void InstallBindings()
        {
            // NonLazy forces creation at startup so Construct registers the window with the
            // WindowManager early.
            Container.BindInterfacesAndSelfTo<Windows.DifficultySwitchWindow.DifficultySwitchWindow>().FromComponentInNewPrefab(DifficultySwitchWindow).UnderTransform((x) => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
        }
    }
}
