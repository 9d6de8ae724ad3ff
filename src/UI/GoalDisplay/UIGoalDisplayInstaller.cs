/*
 * Binds the goal slot factory, which builds each slot from SlotPrefab in its own subcontainer
 * under the display's transform, and binds the display itself as one component on the canvas child
 * Static/SafeHorizontal/GoalDisplay.
 */
using Game.Managers.GoalManager.Interfaces;
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.GoalDisplay
{
    public class UIGoalDisplayInstaller : Installer<UIGoalDisplayInstaller>
    {
        [Inject]
        public GameObject SlotPrefab;

        public override void InstallBindings()
        {
            Container.BindFactory<IGoal, Sprite, UIGoalDisplaySlot, UIGoalDisplaySlot.Factory>()
                   .FromSubContainerResolve()
                   .ByNewPrefabInstaller<UIGoalDisplaySlotInstaller>(SlotPrefab)
                   .UnderTransform(ctx => ctx.Container.Resolve<UIGoalDisplay>().transform);

           
            // NonLazy creates it when the container starts.
            Container.BindInterfacesAndSelfTo<UIGoalDisplay>().FromNewComponentOn(x => x.Container.Resolve<UIGameCanvas>().transform.Find("Static/SafeHorizontal/GoalDisplay").gameObject).AsSingle().NonLazy();
        }

    }
}
