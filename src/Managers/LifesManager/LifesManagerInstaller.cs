/*
 * Declares the two life signals and binds LifesManager as a non-lazy singleton under its
 * interfaces, so Zenject drives its Tick, Initialize and Dispose.
 */
using Game.Managers.LifesManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.LifesManager
{
    [CreateAssetMenu(fileName = "LifesManagerInstaller", menuName = "Installers/LifesManagerInstaller")]
    public class LifesManagerInstaller : ScriptableObjectInstaller<LifesManagerInstaller>
    {
        /// <summary>
        /// Serialized on the installer asset and bound as an instance for LifesManager's
        /// constructor.
        /// </summary>
        public LifesManager.Settings Settings = default;

        public override void InstallBindings()
        {
            InstallLifesManager();
        }

        public void InstallLifesManager()
        {
            Container.DeclareSignal<LifesChangedSignal>();
            Container.DeclareSignal<LifesCallbackSignal>();

            Container.BindInterfacesAndSelfTo<LifesManager>()
                     .AsSingle()
                     .NonLazy();

            Container.BindInstance(Settings);
        }
    }
}
