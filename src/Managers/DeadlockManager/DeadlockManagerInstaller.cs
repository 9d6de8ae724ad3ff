/*
 * Declares DeadlockSignal and registers DeadlockManager at startup. DeadlockHandler, which reacts
 * to that signal, is registered only when the inspector flag is on.
 */
using Game.Managers.DeadlockManager.Handlers;
using Game.Managers.DeadlockManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.DeadlockManager
{
    [CreateAssetMenu(fileName = "DeadlockManagerInstaller", menuName = "Installers/DeadlockManagerInstaller")]
    public class DeadlockManagerInstaller : ScriptableObjectInstaller<DeadlockManagerInstaller>
    {
        public bool EnableDeadlockHandler;

        public override void InstallBindings()
        {
            Container.DeclareSignal<DeadlockSignal>();

            Container.BindInterfacesAndSelfTo<DeadlockManager>()
                .AsSingle()
                .NonLazy();
            
            // With the flag off the signal is still fired, but no DeadlockHandler exists to
            // receive it.
            if (EnableDeadlockHandler)
            {
                Container.BindInterfacesAndSelfTo<DeadlockHandler>()
                    .AsSingle()
                    .NonLazy();
            }
        }
    }
}
