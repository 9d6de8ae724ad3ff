/*
 * Sub-container installer for one goal slot. It adds UIGoalDisplaySlot to the container's default
 * parent object and binds everything the slot's Construct asks for. The goal and sprite injected
 * into this installer are passed on only to the slot, and every UI binding is limited to the slot
 * as well.
 */
using System;
using Game.Managers.GoalManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.UI.GoalDisplay
{
    public class UIGoalDisplaySlotInstaller : Installer<UIGoalDisplaySlotInstaller>
    {
        [Inject] public IGoal Goal;
        [Inject] public Sprite Sprite;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIGoalDisplaySlot>()
                .FromNewComponentOn(Container.DefaultParent.gameObject)
                .AsSingle().NonLazy();

            Container.Bind<Image>().WithId("Icon")
            .FromComponentsInHierarchy(image => image.name == "Icon", true)
                .AsCached().WhenInjectedInto<UIGoalDisplaySlot>();

            Container.Bind<Image>().WithId("MarkComplete")
                .FromComponentsInHierarchy(image => image.name == "MarkComplete", true)
                .AsCached().WhenInjectedInto<UIGoalDisplaySlot>();

            Container.Bind<Image>().WithId("MarkNoComplete")
                .FromComponentsInHierarchy(image => image.name == "MarkNoComplete", true)
                .AsCached().WhenInjectedInto<UIGoalDisplaySlot>();

            Container.Bind<Image>().WithId("CountBackground")
                .FromComponentsInHierarchy(image => image.name == "CountBackground", true)
                .AsCached().WhenInjectedInto<UIGoalDisplaySlot>();

            Container.Bind<Text>()
                .FromComponentInChildren(true).AsSingle()
                .WhenInjectedInto<UIGoalDisplaySlot>();

            Container.BindInstance(Sprite)
                .AsSingle()
                .WhenInjectedInto<UIGoalDisplaySlot>();

            Container.BindInstance(Goal)
                .AsSingle()
                .WhenInjectedInto<UIGoalDisplaySlot>();
        }
    }
}
