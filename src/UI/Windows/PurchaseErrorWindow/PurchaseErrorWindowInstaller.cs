/*
 * Binds one purchase error window, instantiated from the injected prefab under the global canvas's
 * "Windows" child. It is created eagerly so it registers itself with the window manager before
 * anything asks for it.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.PurchaseErrorWindow
{
	public class PurchaseErrorWindowInstaller : Installer<PurchaseErrorWindowInstaller>
    {
        [Inject] public GameObject PurchaseErrorWindowPrefab;
        
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<PurchaseErrorWindow>()
				.FromComponentInNewPrefab(PurchaseErrorWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle()
				.NonLazy();
		}
    }
}
