/*
 * Binds the goal attention manager as a non-lazy singleton reachable through its interfaces, plus
 * a pool that builds five icons up front from the prefab set on this asset. Icons are parented
 * under the "GoalAttentionIcon" child of the game canvas, which must exist when the pool is
 * created.
 */
using Game.Entities.Interactable.Interfaces;
using Game.UI.GameCanvas;
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.GoalAttentionManager
{
    [CreateAssetMenu(fileName = "GoalAttentionManagerInstaller", menuName = "Installers/GoalAttentionManagerInstaller")]
    public class GoalAttentionManagerInstaller : ScriptableObjectInstaller<GoalAttentionManagerInstaller>
    {
        public GameObject GoalAttentionIconPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<GoalAttentionManager>().AsSingle().NonLazy();

            Container.BindMemoryPool<GoalAttentionIcon, GoalAttentionIcon.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(GoalAttentionIconPrefab)
                .WithGameObjectName("GoalAttentionIcon")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("GoalAttentionIcon"))
                .NonLazy();
        }
    }
}
