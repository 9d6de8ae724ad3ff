/*
 * ScriptableObject installer that builds the in-game UI. It holds the prefab references, declares
 * four UI signals, creates the game canvas from its prefab and then runs the installer of each
 * canvas widget. Each prefab is bound with WhenInjectedInto, so only the installer that needs it
 * can receive it. Where an id is given, it must match the id that installer injects with.
 */
using Game.UI.BonusDisplay;
using Game.UI.CancelButton;
using Game.UI.ErrorSignal;
using Game.UI.GoalDisplay;
using Game.UI.GoalsLabel;
using Game.UI.GoalsLabel.Signals;
using Game.UI.Hint;
using Game.UI.PauseButton;
using Game.UI.ResourceDisplay;
using Game.UI.ResourcesLabel;
using Game.UI.ResourcesLabel.Signals;
using Game.UI.SelectableResources;
using Game.UI.SelectableResources.Signals;
using Game.UI.SpellBar;
using Game.UI.TimeDisplay;
using UnityEngine;
using Zenject;

namespace Game.UI.GameCanvas
{
    [CreateAssetMenu(fileName = "UIGameCanvasInstaller", menuName = "Installers/UIGameCanvasInstaller")]
    public class UIGameCanvasInstaller : ScriptableObjectInstaller<UIGameCanvasInstaller>
    {
        public GameObject BonusSlotPrefab;
        public GameObject CancelButtonPrefab;
        public GameObject GameCanvasPrefab;
        public GameObject GoalSlotPrefab;
        public GameObject HintPrefab;
        public GameObject RecArrow;
        public GameObject HintRowItemMixedPrefab;
        public GameObject HintRowItemNegativePrefab;
        public GameObject HintRowItemPrefab;
        public GameObject HintRowItemTextPrefab;
        public GameObject HintRowPrefab;
        public GameObject ResourceSlotPrefab;
        public GameObject SelectableResourcesButtonPrefab;
        public GameObject SelectableResourcesPrefab;
        public GameObject SpellButtonPrefab;
        public GameObject SpellEndButtonPrefab;

        public override void InstallBindings()
        {
            // Declares the label-position and resource-selection signals on this container so the
            // widgets installed below can fire and subscribe to them.
            Container.DeclareSignal<UIResourcesLabelPositionUpdatedSignal>();
            Container.DeclareSignal<UIGoalsLabelPositionUpdatedSignal>();
            Container.DeclareSignal<ResourcesSelectedSignal>();
            Container.DeclareSignal<ResourcesSelectingSignal>();

            // This Canvas binding is visible only to UIGameCanvas and resolves to the Canvas
            // component on the canvas instance, which feeds its Construct.
            Container.Bind<Canvas>().FromResolveGetter<UIGameCanvas>(x => x.GetComponent<Canvas>()).AsSingle()
                .WhenInjectedInto<UIGameCanvas>();

            // NonLazy creates the canvas during install; CancelButtonInstaller's pool resolves
            // UIGameCanvas to find its parent transform.
            Container.Bind<UIGameCanvas>().FromComponentInNewPrefab(GameCanvasPrefab).AsSingle().NonLazy();

            UITimeDisplayInstaller.Install(Container);
            UIErrorSignalInstaller.Install(Container);
            // Every prefab binding comes before its installer's Install call, because Install
            // instantiates and injects that installer right away, so the instance must already be
            // bound.
            Container.BindInstance(ResourceSlotPrefab).WhenInjectedInto<UIResourceDisplayInstaller>();
            UIResourceDisplayInstaller.Install(Container);
            Container.BindInstance(GoalSlotPrefab).WhenInjectedInto<UIGoalDisplayInstaller>();
            UIGoalDisplayInstaller.Install(Container);
            Container.BindInstance(HintPrefab).WithId("HintPrefab").WhenInjectedInto<UIHintManagerInstaller>();
            Container.BindInstance(HintRowPrefab).WithId("HintRowPrefab").WhenInjectedInto<UIHintManagerInstaller>();
            Container.BindInstance(HintRowItemPrefab).WithId("HintRowItemPrefab")
                .WhenInjectedInto<UIHintManagerInstaller>();
            Container.BindInstance(HintRowItemNegativePrefab).WithId("HintRowItemNegativePrefab")
                .WhenInjectedInto<UIHintManagerInstaller>();
            Container.BindInstance(HintRowItemMixedPrefab).WithId("HintRowItemMixedPrefab")
                .WhenInjectedInto<UIHintManagerInstaller>();
            Container.BindInstance(HintRowItemTextPrefab).WithId("HintRowItemTextPrefab")
                .WhenInjectedInto<UIHintManagerInstaller>();
            UIHintManagerInstaller.Install(Container);
            // This id must equal the Inject Id on CancelButtonInstaller.CancelButtonPrefab, or
            // that installer cannot be injected.
            Container.BindInstance(CancelButtonPrefab).WithId("CancelButtonPrefab").WhenInjectedInto<CancelButtonInstaller>();
            CancelButtonInstaller.Install(Container);
            UIGamePauseButtonInstaller.Install(Container);
            UIGoalsLabelInstaller.Install(Container);
            UIResourcesLabelInstaller.Install(Container);
           
            // The spell bar receives two button prefabs, told apart by the ids Simple and End.
            Container.BindInstance(SpellButtonPrefab).WithId("Simple")
                .WhenInjectedInto<UISpellBarInstaller>();
            Container.BindInstance(SpellEndButtonPrefab).WithId("End")
                .WhenInjectedInto<UISpellBarInstaller>();
            
            UISpellBarInstaller.Install(Container);
            Container.BindInstance(SelectableResourcesPrefab).WithId("SelectableResourcesPrefab").WhenInjectedInto<UISelectableResourcesManagerInstaller>();
            Container.BindInstance(SelectableResourcesButtonPrefab).WithId("SelectableResourcesButtonPrefab").WhenInjectedInto<UISelectableResourcesManagerInstaller>();
            UISelectableResourcesManagerInstaller.Install(Container);
            // Like the resource and goal slot prefabs, this binding has no id, so the bonus
            // display installer receives it as a plain GameObject.
            Container.BindInstance(BonusSlotPrefab).WhenInjectedInto<UIBonusDisplayInstaller>();
            UIBonusDisplayInstaller.Install(Container);
        }
    }
}
