/*
 * Installs the scene booster handler. It declares the upgrade FX signal, binds the inspector
 * settings and a scene WorkerBuilding for BoosterSceneHandler alone, and creates the handler
 * non-lazily so it subscribes at startup.
 */
using Game.Entities.Interactable;
using Game.Managers.BoosterManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.BoosterManager.Handlers
{
    #pragma warning disable 649
    [CreateAssetMenu(fileName = "BoosterSceneHandlerInstaller", menuName = "Installers/BoosterSceneHandlerInstaller")]
    public class BoosterSceneHandlerInstaller: ScriptableObjectInstaller<BoosterSceneHandlerInstaller>
    {
        public BoosterSceneHandler.Settings BoosterSettings;
        
        public override void InstallBindings()
        {
            Container.DeclareSignal<FXUpgradeBuildingSignal>();
            Container.BindInstance(GetWorkerBuilding()).WhenInjectedInto<BoosterSceneHandler>();
            Container.BindInstance(BoosterSettings).WhenInjectedInto<BoosterSceneHandler>();
            Container.BindInterfacesAndSelfTo<BoosterSceneHandler>().AsSingle().NonLazy();
        }
        
        private WorkerBuilding GetWorkerBuilding()
        {
            // Returns the first active WorkerBuilding in the loaded scenes, or null if there is
            // none.
            return Object.FindObjectOfType<WorkerBuilding>();
        }
    }
    #pragma warning restore  649
}
