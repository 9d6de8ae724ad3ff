/*
 * Registers the cancel system. It declares the creation signal, binds CancelManager and
 * CancelCommandFactory as non-lazy singletons, and binds one Zenject factory per cancel command
 * type. Each factory binding is restricted to CancelCommandFactory, so other classes cannot
 * resolve it and must go through that class's Create method.
 */
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.CommandSystem;
using UnityEngine;
using Zenject;

namespace Game.Managers.CancelManager
{
    [CreateAssetMenu(fileName = "CancelManagerInstaller", menuName = "Installers/CancelManagerInstaller")]
    public class CancelManagerInstaller : ScriptableObjectInstaller<CancelManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<CancelCommandCreatedSignal>();
            Container.BindInterfacesAndSelfTo<CancelManager>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<CancelCommandFactory>().AsSingle().NonLazy();

            Container.BindFactory<IWorker, MoveCancelCommand, MoveCancelCommand.Factory>()
                .WhenInjectedInto<CancelCommandFactory>();
            // The generic parameter list fixes each factory's Create signature. Task and Hold take
            // a worker then a task, matching args[0] and args[1] in CancelCommandFactory.
            Container.BindFactory<IWorker, TaskManager.Task, TaskCancelCommand, TaskCancelCommand.Factory>()
                .WhenInjectedInto<CancelCommandFactory>();
            Container.BindFactory<IWorker, TaskManager.Task, HoldCancelCommand, HoldCancelCommand.Factory>()
                .WhenInjectedInto<CancelCommandFactory>();
            Container.BindFactory<IWorker, ManyWorkerCancelCommand, ManyWorkerCancelCommand.Factory>()
                .WhenInjectedInto<CancelCommandFactory>();
            Container.BindFactory<IWorker, AdditionalWorkerCancelCommand, AdditionalWorkerCancelCommand.Factory>()
                .WhenInjectedInto<CancelCommandFactory>();

            Container.BindFactory<IWorker, UncancelCommand, UncancelCommand.Factory>()
                .WhenInjectedInto<CancelCommandFactory>();
        }
    }
}
