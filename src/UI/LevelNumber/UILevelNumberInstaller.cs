/*
 * Adds a new UILevelNumber component to the "Static/LevelNumber" child of the resolved
 * UIGameCanvas, bound as single and non-lazy so it is created and injected when the container
 * starts.
 */
using Game.UI.GameCanvas;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.LevelNumber
{
    public class UILevelNumberInstaller : Installer<UILevelNumberInstaller>
    {
        #region Public methods

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UILevelNumber>()
                .FromNewComponentOn(x => x.Container.Resolve<UIGameCanvas>().transform.Find("Static/LevelNumber").gameObject)
                .AsSingle().NonLazy();
        }

        #endregion
    }
}
