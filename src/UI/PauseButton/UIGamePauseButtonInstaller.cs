/*
 * Declares the pause-toggle signal and adds UIGamePauseButton as a new component on
 * "VerticalScalarCanvas/Safe/PauseButton" under the resolved UIGameCanvas.
 */
using Game.UI.GameCanvas;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.PauseButton
{
    public class UIGamePauseButtonInstaller : Installer<UIGamePauseButtonInstaller>
    {
        #region Public methods

        public override void InstallBindings()
        {
            Container.DeclareSignal<UIGamePauseButtonToggleSignal>();

            Container.BindInterfacesAndSelfTo<UIGamePauseButton>()
                .FromNewComponentOn(x => x.Container.Resolve<UIGameCanvas>().transform.Find("VerticalScalarCanvas/Safe/PauseButton").gameObject)
                .AsSingle().NonLazy();

            // The Button injected into UIGamePauseButton.Construct is the first Button on that
            // component's object or its children.
            Container.Bind<Button>()
                .FromResolveGetter<UIGamePauseButton>(x => x.gameObject.GetComponentInChildren<Button>())
                .AsSingle();
        }

        #endregion
    }
}
