/*
 * ScriptableObject installer that declares the time-related signals and binds TimeManager and its
 * handlers as non-lazy singletons. It hands the inspector-assigned settings and effect prefab only
 * to the classes that consume them.
 */
using Game.Managers.TimeManager.Handlers;
using Game.Managers.TimeManager.Settings;
using Game.Managers.TimeManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.TimeManager
{
    [CreateAssetMenu(fileName = "TimeManagerInstaller", menuName = "Installers/TimeManagerInstaller")]
    public class TimeManagerInstaller : ScriptableObjectInstaller<TimeManagerInstaller>
    {
        public TimeRestoreSettings TimeRestoreSettings;
        public GameObject TimeIncreaseEffect;

        public override void InstallBindings()
        {
            // Zenject requires a signal to be declared before it can be subscribed to or fired.
            Container.DeclareSignal<GoldTimeoutSignal>();
            Container.DeclareSignal<GoldTimeRestoreSignal>();
            Container.DeclareSignal<ThirtySecondTimeoutSignal>();
            Container.DeclareSignal<ThirtySecondTimeRestoreSignal>();
            Container.DeclareSignal<BronzeTimeRestoreSignal>();
            Container.DeclareSignal<TimeoutSignal>();
            Container.DeclareSignal<TimeManagerInitializedSignal>();

            // BindInterfacesAndSelfTo also registers IInitializable and IDisposable, so the
            // Initialize and Dispose hooks run. NonLazy creates the instance when the container
            // starts instead of on first request.
            Container.BindInterfacesAndSelfTo<TimeManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<TimeoutHandler>().AsSingle().NonLazy();
            // The conditional binding means only IncreaseLevelTimeHandler receives this GameObject
            // through this binding.
            Container.BindInstance(TimeIncreaseEffect).WhenInjectedInto<IncreaseLevelTimeHandler>();
            Container.BindInterfacesAndSelfTo<IncreaseLevelTimeHandler>().AsSingle().NonLazy();

            Container.BindInstance(TimeRestoreSettings).WhenInjectedInto<TimeManager>();
            Container.BindInterfacesAndSelfTo<DevModeLoseHandler>().AsSingle().NonLazy();
        }
    }
}
