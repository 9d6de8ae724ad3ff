/*
 * Registers a pool of ten coins built from an injected prefab with a new FXCoin component,
 * parented under the global canvas child "FXWinItems", plus the singleton FXCoinManager.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXCoin
{
    internal class FXCoinManagerInstaller : Installer<FXCoinManagerInstaller>
    {
        [Inject]
        public GameObject Coin;

        public override void InstallBindings()
        {
            Container
                .BindMemoryPool<FXCoin, FXCoin.Pool>()
                .WithInitialSize(10)
                .FromNewComponentOnNewPrefab(Coin)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("FXWinItems"))
                .NonLazy();

            Container.BindInterfacesAndSelfTo<FXCoinManager>().AsSingle().NonLazy();
        }
    }
}
