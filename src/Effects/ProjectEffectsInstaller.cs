/*
 * Installs the project-wide effects from this asset's prefabs: droppable items, coins, win stars
 * and chest items. Each prefab is bound only for its own sub-installer. It must be bound before
 * that installer's Install call, because the container injects the installer at that point.
 */
using Game.Effects.FXCoin;
using Game.Effects.FXDroppableItem;
using Game.Effects.FXChestItem;
using Game.Effects.FXWinStar;
using UnityEngine;
using Zenject;

namespace Game.Effects
{
    [CreateAssetMenu(fileName = "ProjectEffectsInstaller", menuName = "Installers/ProjectEffectsInstaller")]
    public class ProjectEffectsInstaller : ScriptableObjectInstaller<ProjectEffectsInstaller>
    {
        public GameObject FXChestPrefab;
        public GameObject FXDroppablePrefab;
        public GameObject Coin;
        public GameObject Star;

        public override void InstallBindings()
        {
            Container.BindInstance(FXDroppablePrefab).WhenInjectedInto<FXDroppableItemInstaller>();
            FXDroppableItemInstaller.Install(Container);

            Container.BindInstance(Coin).WhenInjectedInto<FXCoinManagerInstaller>();
            FXCoinManagerInstaller.Install(Container);
            
            // The Star prefab goes into the field named Coin on FXWinStarInstaller.
            Container.BindInstance(Star).WhenInjectedInto<FXWinStarInstaller>();
            FXWinStarInstaller.Install(Container);
            
            Container.BindInstance(FXChestPrefab).WhenInjectedInto<FXChestItemInstaller>();
            FXChestItemInstaller.Install(Container);
        }
    }
}
