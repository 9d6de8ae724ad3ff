/*
 * Registers a pool of three chest reward items built from an injected prefab with a new
 * FXChestItem component, parented under the global canvas child "FXChest", plus the singleton
 * manager that animates them.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXChestItem
{
    public class FXChestItemInstaller : Installer<FXChestItemInstaller>
    {
        [Inject] public GameObject ChestItemPrefab;

        public override void InstallBindings()
        {
            Container
                .BindMemoryPool<FXChestItem, FXChestItem.Pool>()
                .WithInitialSize(3)
                .FromNewComponentOnNewPrefab(ChestItemPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("FXChest"))
                .NonLazy();
            
            Container.BindInterfacesAndSelfTo<FXChestItemManager>().AsSingle().NonLazy();
        }
    }
}
