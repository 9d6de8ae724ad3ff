/*
 * Registers the droppable item pool: each item gets an Image from its own children, inactive ones
 * included. The pool starts with three items under the global canvas child "FXDroppableItems", and
 * the manager is a singleton also bound to its interfaces.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Effects.FXDroppableItem
{
    internal class FXDroppableItemInstaller : Installer<FXDroppableItemInstaller>
    {
        [Inject]
        public GameObject DroppableItemPrefab;

        public override void InstallBindings()
        {
            Container.Bind<Image>()
                .FromComponentInChildren(true)
                .WhenInjectedInto<FXDroppableItem>();

            Container
                .BindMemoryPool<FXDroppableItem, FXDroppableItem.Pool>()
                .WithInitialSize(3)
                .FromNewComponentOnNewPrefab(DroppableItemPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("FXDroppableItems"))
                .NonLazy();

            Container.BindInterfacesAndSelfTo<FXDroppableItemManager>().AsSingle().NonLazy();
        }
    }
}
