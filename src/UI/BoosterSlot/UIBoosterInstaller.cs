/*
 * Binds one UIBooster, created at startup on the Content/BoostersSlots child of the resolved
 * BriefingWindow. Each Factory call builds SlotPrefab through UIBoosterSlotInstaller, parented
 * under that UIBooster. If either child is missing, Find returns null and the chained lookup
 * throws.
 */
using Game.UI.Windows.BriefingWindow;
using UnityEngine;
using Zenject;

namespace Game.UI.BoosterSlot
{
    public class UIBoosterInstaller : Installer<UIBoosterInstaller>
    {
        [Inject]
        public GameObject SlotPrefab;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIBooster>()
                .FromNewComponentOn((x) => (x.Container.Resolve<BriefingWindow>()).transform.Find("Content").Find("BoostersSlots").gameObject)
                .AsSingle()
                .NonLazy();

            Container.BindFactory<Managers.BoosterManager.Interfaces.IBooster, UIBoosterSlot, UIBoosterSlot.Factory>()
                .FromSubContainerResolve()
                .ByNewPrefabInstaller<UIBoosterSlotInstaller>(SlotPrefab)
                .UnderTransform(ctx => ctx.Container.Resolve<UIBooster>().transform);
        }
    }
}
