/*
 * Wires the in-level visual effects into the Zenject container, using prefabs and values set on
 * this ScriptableObject asset. For most effects it binds a prefab with WhenInjectedInto limited to
 * one sub-installer and then runs that sub-installer. That way each sub-installer sees only its
 * own prefab, even though many of them ask for a plain GameObject. The task handlers are bound as
 * non-lazy singletons together with their interfaces, so the container calls their Initialize and
 * Dispose and they subscribe to task signals as soon as it starts.
 */
using Game.Effects.FXArrow;
using Game.Effects.FXAdditionalWorker;
using Game.Effects.FXBonusSlot;
using Game.Effects.FXDropResources;
using Game.Effects.FXFlyingGoal;
using Game.Effects.FXFloatingResources;
using Game.Effects.FXHammer;
using Game.Effects.FXOutline;
using Game.Effects.FXPlayer;
using Game.Effects.FXTaskMarkerFailed;
using Game.Effects.FXUpgradeBuilding;
using Game.Effects.FXWin;
using Game.Effects.Handlers;
using UnityEngine;
using Zenject;
using Game.Effects.FXDust;

namespace Game.Effects
{

    [CreateAssetMenu(fileName = "EffectsInstaller", menuName = "Installers/EffectsInstaller")]
    public class EffectsInstaller : ScriptableObjectInstaller<EffectsInstaller>
    {
        public GameObject ArrowPrefab;
        public GameObject DroppableResourcePrefab;
        public GameObject FloatingResourcePrefab;
        public GameObject FloatingResourceNegativePrefab;
        public GameObject FXAdditionalWorkerPrefab;
        public GameObject FXBonusSlotPrefab;
        public GameObject FXFlyingGoalPrefab;
        public GameObject[] FXPlayablePrefabs;
        public GameObject FXTaskMarkerFailedPrefab;
        public GameObject PathBlockedIconPrefab;
        public GameObject HammerPrefab;
        public GameObject DustPrefab;
        public GameObject OutlinePrefab;

        public float WinAnimationTime;
        
        public override void InstallBindings()
        {
            // The Positive and Negative ids let FXFloatingResourcesInstaller request each of its
            // two GameObject injections separately.
            Container.BindInstance(FloatingResourcePrefab).WithId("Positive").WhenInjectedInto<FXFloatingResourcesInstaller>();
            Container.BindInstance(FloatingResourceNegativePrefab).WithId("Negative").WhenInjectedInto<FXFloatingResourcesInstaller>();
            // Each Install call has to come after its bindings, because Zenject creates and
            // injects the sub-installer through the container at that moment.
            FXFloatingResourcesInstaller.Install(Container);

            Container.BindInstance(DroppableResourcePrefab).WhenInjectedInto<FXDropResourcesInstaller>();
            FXDropResourcesInstaller.Install(Container);
            
            Container.BindInstance(ArrowPrefab).WhenInjectedInto<FXArrowInstaller>();
            FXArrowInstaller.Install(Container);

            Container.BindInstance(HammerPrefab).WhenInjectedInto<FXHammerManagerInstaller>();
            FXHammerManagerInstaller.Install(Container);
            
            Container.BindInstance(FXBonusSlotPrefab).WhenInjectedInto<FXBonusSlotInstaller>();
            FXBonusSlotInstaller.Install(Container);

            Container.BindInstance(FXFlyingGoalPrefab).WhenInjectedInto<FXFlyingGoalInstaller>();
            FXFlyingGoalInstaller.Install(Container);

            // Forwards the container's DefaultParent transform as an instance binding to
            // FXPlayerInstaller, alongside the playable prefabs array.
            Container.BindInstance(Container.DefaultParent).WhenInjectedInto<FXPlayerInstaller>();
            Container.BindInstance(FXPlayablePrefabs).WhenInjectedInto<FXPlayerInstaller>();
            FXPlayerInstaller.Install(Container);
            
            Container.BindInstance(OutlinePrefab).WhenInjectedInto<FXOutlineInstaller>();
            FXOutlineInstaller.Install(Container);
            
            Container.BindInstance(WinAnimationTime).WhenInjectedInto<FXWinInstaller>();
            FXWinInstaller.Install(Container);
            
            Container.BindInterfacesAndSelfTo<TaskStartNotifyHandler>().AsSingle().NonLazy();
            // This pool of SpriteRenderers comes from new PathBlockedIconPrefab instances, so the
            // prefab must carry a SpriteRenderer. Two instances are made up front, and the pool is
            // visible only to TaskPathBlockedHandler, which spawns one per path step.
            Container.BindMemoryPool<SpriteRenderer, MonoMemoryPool<SpriteRenderer>>()
                .WithInitialSize(2).FromComponentInNewPrefab(PathBlockedIconPrefab).WhenInjectedInto<TaskPathBlockedHandler>();
            Container.BindInterfacesAndSelfTo<TaskPathBlockedHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<TaskNotEnoughResourcesHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<TaskFailedNotifyHandler>().AsSingle().NonLazy();
            
            Container.BindInstance(FXTaskMarkerFailedPrefab).WhenInjectedInto<FXTaskMarkerFailedInstaller>();
            FXTaskMarkerFailedInstaller.Install(Container);
            
            Container.BindInstance(FXAdditionalWorkerPrefab).WhenInjectedInto<FXAdditionalWorkerInstaller>();
            FXAdditionalWorkerInstaller.Install(Container);
            
            Container.BindInstance(DustPrefab).WhenInjectedInto<FXDustInstaller>();
            FXDustInstaller.Install(Container);

            // These two sub-installers receive no prefab binding from this asset.
            FXStartPackInstaller.Install(Container);
            FXUpgradeBuildingInstaller.Install(Container);
            
        }

    }
}
