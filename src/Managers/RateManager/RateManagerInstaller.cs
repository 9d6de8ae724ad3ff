/*
 * A ScriptableObject installer asset that hands its inspector-set rate levels only to RateManager
 * and binds one RateManager, created eagerly, under its interfaces and its own type.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.RateManager
{
    [CreateAssetMenu(fileName = "RateManagerInstaller", menuName = "Installers/RateManagerInstaller")]
    public class RateManagerInstaller : ScriptableObjectInstaller<RateManagerInstaller>
    {
        public RateManager.RateSettings RateSettings;

        public override void InstallBindings()
        {
            Container.BindInstance(RateSettings).WhenInjectedInto<RateManager>();
            Container.BindInterfacesAndSelfTo<RateManager>().AsSingle().NonLazy();
        }
    }
}
