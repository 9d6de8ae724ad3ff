/*
 * Adds the error flash onto the game canvas's "ErrorSignal" child as a non-lazy singleton, bound
 * under its interfaces so Initialize and Dispose get called.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.ErrorSignal
{
    public class UIErrorSignalInstaller : Installer<UIErrorSignalInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIErrorSignal>().FromNewComponentOn(
                    x => x.Container.Resolve<GameCanvas.UIGameCanvas>().transform.Find("ErrorSignal").gameObject)
                .AsSingle().NonLazy();
        }
    }
}
