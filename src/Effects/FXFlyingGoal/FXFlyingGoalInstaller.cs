/*
 * Registers a pool of two flying goal effects, created right away under the game canvas child
 * named FXFlyingGoals, along with the manager that animates them.
 */
namespace Game.Effects.FXFlyingGoal
{
    using UI.GameCanvas;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class FXFlyingGoalInstaller : Installer<FXFlyingGoalInstaller>
    {
        [Inject]
        public GameObject FlyingGoalPrefab;

        public override void InstallBindings()
        {
            this.Container
                .Bind<Image>()
                .FromComponentInChildren()
                .WhenInjectedInto<FXFlyingGoal>();
            
            // FromNewComponentOnNewPrefab adds a fresh FXFlyingGoal component to each instantiated
            // prefab instead of looking for an existing one.
            this.Container
                .BindMemoryPool<FXFlyingGoal, FXFlyingGoal.Pool>()
                .WithInitialSize(2)
                .FromNewComponentOnNewPrefab(this.FlyingGoalPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("FXFlyingGoals"))
                .NonLazy();

            this.Container
                .BindInterfacesAndSelfTo<FXFlyingGoalManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
