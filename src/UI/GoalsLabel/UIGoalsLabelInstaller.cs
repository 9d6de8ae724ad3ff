/*
 * Adds UIGoalsLabel as a single, eagerly created component on the canvas child Static/GoalsLabel;
 * its Construct resolves UIGoalDisplay, so that binding must be reachable from this container.
 */
using Game.UI.GameCanvas;
using Game.UI.GoalDisplay;
using UnityEngine;
using Zenject;

namespace Game.UI.GoalsLabel
{
    public class UIGoalsLabelInstaller : Installer<UIGoalsLabelInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIGoalsLabel>().FromNewComponentOn(x => x.Container.Resolve<UIGameCanvas>().transform.Find("Static/GoalsLabel").gameObject).AsSingle().NonLazy();
        }
    }
}
