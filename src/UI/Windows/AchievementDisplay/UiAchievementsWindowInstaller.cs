/*
 * Sets up dependency injection for the achievements window. The window is created eagerly as a
 * single instance from its prefab under the global canvas's "Windows" child. A factory builds each
 * achievement slot from a string key in its own subcontainer. The slot prefab is handed to that
 * subcontainer's installer under the id "AchievementInst".
 */
using Game.Managers.AchievementManager;
using Game.UI.AchievementDisplay;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.AchievementDisplay
{
    public class UiAchievementsWindowInstaller : Installer<UiAchievementsWindowInstaller>
    {
        [Inject(Id = "AchievementPrefab")]
        public GameObject achievementPrefab;
        [Inject]
        public GameObject AchievWindowPrefab;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UiAchievementsWindow>().FromComponentInNewPrefab(AchievWindowPrefab).UnderTransform(x => x.Container.Resolve<Game.UI.GlobalCanvas.UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
            // Restricted to UIAchievementsDisplaySlotInstaller, so this prefab binding cannot be
            // picked up by other injections of GameObject.
            Container.BindInstance(achievementPrefab).WithId("AchievementInst").WhenInjectedInto<UIAchievementsDisplaySlotInstaller>();
            Container.BindFactory<string, UIAchivementDisplaySlot, UIAchivementDisplaySlot.Factory>().FromSubContainerResolve().ByInstaller<UIAchievementsDisplaySlotInstaller>();
        }
    }
}
