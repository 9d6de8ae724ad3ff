/*
 * Binds LevelSettingsManager as a singleton under its interfaces and creates it at container
 * start, so its Initialize begins the first settings load.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.LevelSettingsManager
{
    [CreateAssetMenu(fileName = "LevelSettingsManagerInstaller", menuName = "Installers/LevelSettingsManagerInstaller")]
    public class LevelSettingsManagerInstaller : ScriptableObjectInstaller<LevelSettingsManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<LevelSettingsManager>()
                     .AsSingle()
                     .NonLazy();
        }
    }
}
