/*
 * Builds one achievement slot inside a subcontainer. The injected achievement ID is rebound so the
 * slot's Construct can receive it as a plain string. The slot component comes from a fresh copy of
 * the injected prefab, placed under the achievements window's slot list.
 */
using Game.UI.Windows.AchievementDisplay;
using UnityEngine;
using Zenject;

namespace Game.UI.AchievementDisplay
{
    /// <summary>
    /// Installer for instantiating and configuring the achievement display slot object in the scene.
    /// </summary>
    public class UIAchievementsDisplaySlotInstaller : Installer<UIAchievementsDisplaySlotInstaller>
    {
        [Inject]
        public string AchievementID;

        [Inject(Id = "AchievementInst")]
        public GameObject AchievementPrefab;

        public override void InstallBindings()
        {
            Container.BindInstance(AchievementID); 
            Container.BindInterfacesAndSelfTo<UIAchivementDisplaySlot>()
                .FromComponentInNewPrefab(AchievementPrefab)
                .UnderTransform(x => 
                    x.Container.Resolve<UiAchievementsWindow>().transform.Find("AchievementsWindow/Window/ScrollView/Viewport/AchievementSlots")).AsCached();;
        }

    }
}
