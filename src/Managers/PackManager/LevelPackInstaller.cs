/*
 * Registers LevelPack with the Zenject container as one eagerly created instance shared under its
 * interfaces.
 */
using Zenject;

namespace Game.Managers.PackManager
{
    public class LevelPackInstaller : Installer<LevelPackInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<LevelPack>().AsSingle().NonLazy();
        }
    }
}
