/*
 * Binds one UIBoosterFail, created at startup on the Content/BoostersSlots child of the resolved
 * RestartWindow. It also binds a FactoryFail that builds each slot from SlotPrefab in a
 * subcontainer run by UIBoosterSlotInstaller, parented under that UIBoosterFail.
 */
using Game.UI.Windows.RestartWindow;
using UnityEngine;
using Zenject;

namespace Game.UI.BoosterSlot
{
    public class UIBoosterFailInstaller : Installer<UIBoosterFailInstaller>
    {
        [Inject]
        public GameObject SlotPrefab;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIBoosterFail>()
                .FromNewComponentOn((x) => (x.Container.Resolve<RestartWindow>()).transform.Find("Content").Find("BoostersSlots").gameObject)
                .AsSingle()
                .NonLazy();

            Container.BindFactory<Managers.BoosterManager.Interfaces.IBooster, UIBoosterSlot, UIBoosterSlot.FactoryFail>()
                .FromSubContainerResolve()
                .ByNewPrefabInstaller<UIBoosterSlotInstaller>(SlotPrefab)
                .UnderTransform(ctx => ctx.Container.Resolve<UIBoosterFail>().transform);
        }
    }
}
