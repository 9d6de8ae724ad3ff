/*
 * Zenject installer asset that wires the goal system for either a game scene or the menu scene,
 * chosen by `MenuSceneContext`. It declares the goal signals in both cases. For the game it binds
 * the real goal types to the three factories and creates the completion, skip, highlight and
 * dev-mode handlers at startup. The menu binds menu variants of the same factory signatures
 * instead. `GoalManager` is always bound last, with the flag injected as "InMenu".
 */
using Game.Entities.Enums;
using Game.Managers.GoalManager;
using Game.Managers.GoalManager.Goals;
using Game.Managers.GoalManager.Handlers;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using UnityEngine;
using Zenject;
using GameObject = UnityEngine.GameObject;

namespace Game.Managers.GoalManager
{
    [CreateAssetMenu(fileName = "GoalManagerInstaller", menuName = "Installers/GoalManagerInstaller")]
    public class GoalManagerInstaller : ScriptableObjectInstaller<GoalManagerInstaller>
    {
        /// <summary>
        /// Chooses the binding branch and is also injected into `GoalManager` as "InMenu".
        /// </summary>
        public bool MenuSceneContext;
        /// <summary>
        /// Injected only into `GoalHighlightHandler`, under the id "GoalsHighlightTime".
        /// </summary>
        public float GoalsHighlightTime = 25f;
        public GameObject WinEffect;

        public override void InstallBindings()
        {
            Container.DeclareSignal<GoalEventSignal>();
            Container.DeclareSignal<GoalCompleteSignal>();
            Container.DeclareSignal<GoalBehindMapSignal>();
            Container.DeclareSignal<GoalProgressUpdated>();

            if (!MenuSceneContext)
            {
                // Factory generic arguments list the `Create` parameter types in order, then the
                // product type. `GoalManager` calls `Create` with exactly these argument lists.
                Container.BindFactory<IGoalTarget[], string, IGoal, GoalTaskFactory>()
                    .To<GoalTask>();
                
                Container.BindFactory<string, string, int, IGoalTarget[], IGoal, GoalEventFactory>()
                    .To<GoalEvent>();

                Container.BindFactory<IGoalTarget[], int, EResourceType, string, IGoal, GoalCountFactory>()
                    .To<GoalCount>();


                // The "Finish"-tagged object is looked up once when bindings install, and
                // `FindGameObjectWithTag` gives null if none exists. `WhenInjectedInto` limits
                // each id binding to one handler, which is why the same instance is bound twice.
                Container.BindInstance(GameObject.FindGameObjectWithTag("Finish"))
                    .WithId("ExitTarget")
                    .WhenInjectedInto<AllGoalsCompletedHandler>();

                Container.BindInstance(WinEffect)
                    .WithId("WinEffect")
                    .WhenInjectedInto<AllGoalsCompletedHandler>();
                
                // `NonLazy` creates the handler when the container starts, rather than when
                // something first asks for it.
                Container.BindInterfacesAndSelfTo<AllGoalsCompletedHandler>()
                    .AsSingle()
                    .NonLazy();
                
                Container.BindInstance(GameObject.FindGameObjectWithTag("Finish"))
                    .WithId("ExitTarget")
                    .WhenInjectedInto<AllGoalsSkipHandler>();

                Container.BindInstance(WinEffect)
                    .WithId("WinEffect")
                    .WhenInjectedInto<AllGoalsSkipHandler>();
                
                Container.BindInterfacesAndSelfTo<AllGoalsSkipHandler>()
                    .AsSingle()
                    .NonLazy();
                
                //Highlight
                Container.BindInstance(GoalsHighlightTime)
                    .WithId("GoalsHighlightTime")
                    .WhenInjectedInto<GoalHighlightHandler>();

                Container.BindInterfacesAndSelfTo<GoalHighlightHandler>()
                    .AsSingle()
                    .NonLazy();
                
                Container.BindInterfacesAndSelfTo<DevModeWinHandler>()
                    .AsSingle()
                    .NonLazy();
            }
            else
            {
                // The menu uses the same factory signatures, so `GoalManager` builds goals the
                // same way and receives the menu goal classes.
                Container.BindFactory<IGoalTarget[], string, IGoal, GoalTaskFactory>()
                    .To<GoalTaskMenu>();

                Container.BindFactory<IGoalTarget[], int, EResourceType, string, IGoal, GoalCountFactory>()
                    .To<GoalCountMenu>();

                Container.BindFactory<string, string, int, IGoalTarget[], IGoal, GoalEventFactory>()
                    .To<GoalEventMenu>();
            }

            // The condition scopes this plain bool binding so that only `GoalManager` receives it.
            Container.BindInstance(MenuSceneContext).WithId("InMenu").WhenInjectedInto<GoalManager>();

            Container.BindInterfacesAndSelfTo<GoalManager>()
                .AsSingle()
                .NonLazy();

            
        }
    }
}
