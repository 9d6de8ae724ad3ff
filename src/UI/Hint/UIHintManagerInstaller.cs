/*
 * Registers the hint system in the scene container: one memory pool per hint and hint-row prefab,
 * the UIHintManager that uses the hint pool, and two handlers. Each pool builds its objects by
 * instantiating a prefab with its own sub-container installer. It parents them under the Hints
 * child of the game canvas. The six prefab fields arrive by id injection and must be set before
 * InstallBindings runs.
 */
using Game.UI.GameCanvas;
using Zenject;
using UnityEngine;
using Game.Entities;
using Game.UI.Hint.Handlers;
using Game.UI.Hint.Interfaces;

namespace Game.UI.Hint
{
    public class UIHintManagerInstaller : Installer<UIHintManagerInstaller>
    {
        /// <summary>
        /// Prefab for a whole hint. Its root and Body child must hold the components
        /// UIHintInstaller looks up.
        /// </summary>
        [Inject(Id = "HintPrefab")] public GameObject HintPrefab;

        [Inject(Id = "HintRowItemPrefab")] public GameObject HintRowItemPrefab;
        
        [Inject(Id = "HintRowItemNegativePrefab")]
        public GameObject HintRowItemNegativePrefab;

        [Inject(Id = "HintRowItemMixedPrefab")]
        public GameObject HintRowItemMixedPrefab;
        
        [Inject(Id = "HintRowItemTextPrefab")] public GameObject HintRowItemTextPrefab;

        [Inject(Id = "HintRowPrefab")]
        public GameObject HintRowPrefab;

        public override void InstallBindings()
        {
            // Five hints are created up front, and NonLazy builds the pool at startup instead of
            // on the first Spawn.
            Container.BindMemoryPool<UIHint, UIHint.Pool>()
                     .WithInitialSize(5)
                     .FromSubContainerResolve()
                     .ByNewPrefabInstaller<UIHintInstaller>(HintPrefab)
                     .UnderTransform(ctx => ctx.Container.Resolve<UIGameCanvas>().transform.Find("Hints"))
                     .NonLazy();

            // Row item pools start with two objects each. Every UIHintRow shares them, spawning
            // items on fill and returning them on reset.
            Container.BindMemoryPool<UIHintRowItem, UIHintRowItem.Pool>()
                     .WithInitialSize(2)
                     .FromSubContainerResolve()
                     .ByNewPrefabInstaller<UIHintRowItemInstaller>(HintRowItemPrefab)
                     .UnderTransform(ctx => ctx.Container.Resolve<UIGameCanvas>().transform.Find("Hints"))
                     .NonLazy();
            
            Container.BindMemoryPool<UIHintRowItemNegative, UIHintRowItemNegative.Pool>()
                     .WithInitialSize(2)
                     .FromSubContainerResolve()
                     .ByNewPrefabInstaller<UIHintRowItemNegativeInstaller>(HintRowItemNegativePrefab)
                     .UnderTransform(ctx => ctx.Container.Resolve<UIGameCanvas>().transform.Find("Hints"))
                     .NonLazy();

            Container.BindMemoryPool<UIHintRowItemMixed, UIHintRowItemMixed.Pool>()
                     .WithInitialSize(2)
                     .FromSubContainerResolve()
                     .ByNewPrefabInstaller<UIHintRowItemMixedInstaller>(HintRowItemMixedPrefab)
                     .UnderTransform(ctx => ctx.Container.Resolve<UIGameCanvas>().transform.Find("Hints"))
                     .NonLazy();

            Container.BindMemoryPool<UIHintRowItemText, UIHintRowItemText.Pool>()
                     .WithInitialSize(2)
                     .FromSubContainerResolve()
                     .ByNewPrefabInstaller<UIHintRowItemTextInstaller>(HintRowItemTextPrefab)
                     .UnderTransform(ctx => ctx.Container.Resolve<UIGameCanvas>().transform.Find("Hints"))
                     .NonLazy();

            Container.BindMemoryPool<UIHintRow, UIHintRow.Pool>()
                     .WithInitialSize(2)
                     .FromSubContainerResolve()
                     .ByNewPrefabInstaller<UIHintRowInstaller>(HintRowPrefab)
                     .UnderTransform(ctx => ctx.Container.Resolve<UIGameCanvas>().transform.Find("Hints"))
                     .NonLazy();

            // BindInterfacesAndSelfTo also registers the manager as IInitializable and
            // IDisposable, so the container calls its Initialize and Dispose.
            Container.BindInterfacesAndSelfTo<UIHintManager>()
                     .AsSingle();

            // NonLazy creates these handlers at startup even when nothing asks for them.
            Container.BindInterfacesAndSelfTo<TaskCreationFailedHandler>()
                     .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<InputOverHintHandler>()
                     .AsSingle().NonLazy();
        }
    }
}
