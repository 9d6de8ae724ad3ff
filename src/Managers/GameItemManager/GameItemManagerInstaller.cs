/*
 * Binds GameItemManager as a non-lazy singleton. It gives the manager the inspector prefab list
 * and a prefab pool, and both bindings are visible only to GameItemManager.
 */
using Game.Entities.GameItem;
using Game.Helpers;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameItemManager
{
    [CreateAssetMenu(fileName = "GameItemManagerInstaller", menuName = "Installers/GameItemManagerInstaller")]
    public class GameItemManagerInstaller : ScriptableObjectInstaller<GameItemManagerInstaller>
    {
        public GameObject[] GameItemPrefabList;

        public override void InstallBindings()
        {
            Container.BindInstance(GameItemPrefabList).WhenInjectedInto<GameItemManager>();
            // The pool receives settings with an initial size of 2 that grow one item at a time.
            // The container's default parent is passed as an extra constructor argument.
            Container
                .Bind<CustomPrefabPool<GameItemEntity.Settings, GameItemEntity>>()
                .AsSingle()
                .WithArguments(new MemoryPoolSettings
                {
                    InitialSize = 2,
                    ExpandMethod = PoolExpandMethods.OneAtATime
                }, Container.DefaultParent)
                .WhenInjectedInto<GameItemManager>();

            Container.BindInterfacesAndSelfTo<GameItemManager>().AsSingle().NonLazy();
        }
    }
}
