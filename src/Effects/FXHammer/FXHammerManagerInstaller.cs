/*
 * Registers a pool of five SpriteRenderers, each taken from a new copy of the injected hammer
 * prefab and created right away under the game canvas child named FXHammer. Also registers the
 * hammer manager that uses them. The pool is the generic MonoMemoryPool, with no custom reset
 * step.
 */
namespace Game.Effects.FXHammer
{
    using Game.Effects.FXArrow;
    using UnityEngine;
    using Zenject;

    public class FXHammerManagerInstaller : Installer<FXHammerManagerInstaller>
    {
        [Inject]
        public GameObject HammerPrefab;

        public override void InstallBindings()
        {
            this.Container
                .BindMemoryPool<SpriteRenderer, MonoMemoryPool<SpriteRenderer>>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(this.HammerPrefab)
                .UnderTransform(x => x.Container.Resolve<UI.GameCanvas.UIGameCanvas>().transform.Find("FXHammer"))
                .NonLazy();
            
            this.Container
                .BindInterfacesAndSelfTo<FXHammerManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
