/*
 * Binds the inspector-edited ComicsSettings only for ComicsManager and registers ComicsManager as
 * one instance, built when the container starts rather than on first use.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ComicsManager
{
    [CreateAssetMenu(fileName = "ComicsManagerInstaller", menuName = "Installers/ComicsManagerInstaller")]
    public class ComicsManagerInstaller : ScriptableObjectInstaller<ComicsManagerInstaller>
    {
        public ComicsSettings ComicsSettings;

        public override void InstallBindings()
        {
            Container.BindInstance(ComicsSettings)
                .WhenInjectedInto<ComicsManager>();	
            Container.BindInterfacesAndSelfTo<ComicsManager>()
                .AsSingle()
                .NonLazy();
        }   
    }
}
