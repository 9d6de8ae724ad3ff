/*
 * Scriptable installer that declares both dev-mode signals and binds DevModeManager and
 * DevModeBonusesHandler as non-lazy singletons.
 */
using Game.Helpers.Signals;
using UnityEngine;
using Zenject;

namespace Game.Helpers.DevModeManager
{
    [CreateAssetMenu(fileName = "DevModeManagerInstaller", menuName = "Installers/DevModeManagerInstaller")]
    public class DevModeManagerInstaller : ScriptableObjectInstaller<DevModeManagerInstaller>
    {
        public bool ShowDevModeSwitcher = true;
        public override void InstallBindings()
        {
            Container.DeclareSignal<DevModeChangedSignal>();
            Container.DeclareSignal<DevModeCommandSignal>();
            // The bool is scoped to DevModeManager, so only its showDevModeSwitcher parameter
            // receives ShowDevModeSwitcher.
            Container.BindInstance(ShowDevModeSwitcher).WhenInjectedInto<DevModeManager>();
            Container.BindInterfacesAndSelfTo<DevModeManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<DevModeBonusesHandler>().AsSingle().NonLazy();
        }
    }
}
