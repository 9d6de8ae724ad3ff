/*
 * Registers the start-pack effect as a non-lazy singleton bound to itself and its interfaces.
 */
using Zenject;

namespace Game.Effects.FXWin
{
    public class FXStartPackInstaller : Installer<FXStartPackInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<FXStartPack>().AsSingle().NonLazy();
        }
    }
}
