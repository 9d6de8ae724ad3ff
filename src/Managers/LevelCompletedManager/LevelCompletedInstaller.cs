/*
 * Declares LevelCompletedSignal and binds LevelCompletedManager as a singleton under its
 * interfaces. It is created at container start, so it is constructed and initialized without
 * anyone requesting it.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.LevelCompletedManager
{
    [CreateAssetMenu(fileName = "LevelCompletedInstaller", menuName = "Installers/LevelCompletedInstaller")]
    public class LevelCompletedInstaller : ScriptableObjectInstaller<LevelCompletedInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<LevelCompletedSignal>();
            Container.BindInterfacesAndSelfTo<LevelCompletedManager>()
                     .AsSingle()
                     .NonLazy();

        }
    }
}
