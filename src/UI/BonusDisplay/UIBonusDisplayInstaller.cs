/*
 * Registers the bonus display and its slot factory in the Zenject container. The display is added
 * as a new component on the canvas child at Static/SafeHorizontal/BonusDisplay and is created
 * eagerly. Each slot is built from SlotPrefab in its own subcontainer, installed by
 * UIBonusDisplaySlotInstaller and parented under the display's transform.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.BonusDisplay
{
    public class UIBonusDisplayInstaller : Installer<UIBonusDisplayInstaller>
    {
        [Inject]
        public GameObject SlotPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<ToggleBonusSlotSignal>();
            Container.BindInterfacesAndSelfTo<Managers.BonusManager.BonusAviabilityHandler>().AsSingle();
            
            Container.BindFactory<Managers.BonusManager.Interfaces.IBonus, UIBonusDisplaySlot, UIBonusDisplaySlot.Factory>()
                .FromSubContainerResolve()
                .ByNewPrefabInstaller<UIBonusDisplaySlotInstaller>(SlotPrefab)
                .UnderTransform(ctx => ctx.Container.Resolve<UIBonusDisplay>().transform)
                .NonLazy();

            // This RectTransform is the display's own component and is injected only into
            // UIBonusDisplay, where it serves as the fallback slot position.
            Container.Bind<RectTransform>()
                .FromResolveGetter<UIBonusDisplay>(x => x.GetComponent<RectTransform>())
                .WhenInjectedInto<UIBonusDisplay>();

            Container.BindInterfacesAndSelfTo<UIBonusDisplay>()
                                                    .FromNewComponentOn(x => x.Container.Resolve<UIGameCanvas>().transform.Find("Static/SafeHorizontal/BonusDisplay").gameObject)
                                                    .AsSingle()
                                                    .NonLazy();
        }
    }
}
