/*
 * Binds the FXWinStar pool with one instance made up front. It adds the FXWinStar component to new
 * copies of the injected prefab and parents them under the FXWinItems child of the global UI
 * canvas, then binds FXWinStarManager.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXWinStar
{
    public class FXWinStarInstaller : Installer<FXWinStarInstaller>
    {
        [Inject]
        public GameObject Coin;
        
        public override void InstallBindings()
        {
            Container
                .BindMemoryPool<FXWinStar, FXWinStar.Pool>()
                .WithInitialSize(1)
                .FromNewComponentOnNewPrefab(Coin)
                .UnderTransform(c => c.Container.Resolve<UIGlobalCanvas>().transform.Find("FXWinItems"))
                .NonLazy();
            Container.BindInterfacesAndSelfTo<FXWinStarManager>().AsSingle().NonLazy();
        }
    }
}
