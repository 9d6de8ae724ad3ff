/*
 * Registers a pool of UI Images from the injected arrow prefab, starting with two, under the game
 * canvas child "FXArrow". Also registers FXArrowManager as an eagerly created single instance that
 * receives this pool.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Effects.FXArrow
{
    class FXArrowInstaller : Installer<FXArrowInstaller>
    {
        [Inject]
        public GameObject ArrowPrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<Image, MonoMemoryPool<Image>>()
                .WithInitialSize(2)
                .FromComponentInNewPrefab(ArrowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("FXArrow"))
                .NonLazy();
            Container.BindInterfacesAndSelfTo<FXArrowManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
