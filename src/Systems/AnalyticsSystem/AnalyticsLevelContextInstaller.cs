/*
 * Binds the per-level analytics context and two quit handlers as non-lazy singletons. The context
 * starts listening to signals as soon as this container is built, and it is disposed along with
 * the container.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.AnalyticsSystem
{
    [CreateAssetMenu(
        fileName = "AnalyticsLevelContextInstaller",
        menuName = "Installers/AnalyticsLevelContextInstaller")]
    public class AnalyticsLevelContextInstaller : ScriptableObjectInstaller<AnalyticsLevelContextInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<AnalyticsLevelContext>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Handlers.ApplicationLevelContextQuitHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Handlers.LevelQuitToMenuHandler>().AsSingle().NonLazy();
        }
    }
}
