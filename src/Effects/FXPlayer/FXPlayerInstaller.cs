/*
 * Binds the injected prefab array for FXPlayer and a single custom prefab pool with initial size 2
 * that grows one at a time under the injected transform. It also binds FXPlayer through its
 * interfaces, so Zenject calls its Initialize, Tick and Dispose.
 */
namespace Game.Effects.FXPlayer
{
    using Game.Helpers;
    using UnityEngine;
    using Zenject;

    class FXPlayerInstaller : Installer<FXPlayerInstaller>
    {
        [Inject]
        public GameObject[] PrefabList;

        [Inject]
        public Transform TransformGroup;

        public override void InstallBindings()
        {
            Container.BindInstance(this.PrefabList);
            
            Container
                .Bind<CustomPrefabPool<FXPlayable.Settings, FXPlayable>>()
                .AsSingle()
                .WithArguments(new MemoryPoolSettings()
                    {
                        ExpandMethod = PoolExpandMethods.OneAtATime,
                        InitialSize  = 2
                    },
                    this.TransformGroup);

            Container
                .BindInterfacesAndSelfTo<FXPlayer>()
                .AsSingle();
        }
    }
}
