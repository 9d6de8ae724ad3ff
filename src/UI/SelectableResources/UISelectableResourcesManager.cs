/*
 * Spawns a resource selection panel over a switchable restoreable when it signals that selection
 * begins, and despawns that panel when the selection is made. A dictionary keyed by state ties
 * each panel to its state between the two signals. The installer builds the panel pool,
 * instantiating each panel from its prefab with a subcontainer set up by
 * UISelectableResourcesInstaller, and passes the button prefab on to that installer.
 */
using System.Collections.Generic;
using Game.Entities;
using Game.Entities.Interactable.States;
using Game.UI.GameCanvas;
using Game.UI.SelectableResources.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.SelectableResources
{
    public class UISelectableResourcesManager
    {
        /// <summary>
        /// Holds at most one panel per state. Dictionary.Add throws if a state starts selecting
        /// twice without being selected in between.
        /// </summary>
        private readonly Dictionary<SwitchRestoreableState, UISelectableResources> _uiSelectableResources = 
            new Dictionary<SwitchRestoreableState, UISelectableResources>();
        private UISelectableResources.Pool _selectablePool;
        private SignalBus _signalBus;
        
        [Inject]
        public void Construct(SignalBus signalBus, UISelectableResources.Pool selectablePool)
        {
            _selectablePool = selectablePool;
            _signalBus = signalBus;
            
            signalBus.Subscribe<ResourcesSelectedSignal>(OnResourcesSelected);
            signalBus.Subscribe<ResourcesSelectingSignal>(OnResourcesSelecting);
        }

        public void OnResourcesSelected(ResourcesSelectedSignal signal)
        {
            // A selected signal for a state that has no panel does nothing.
            if (_uiSelectableResources.ContainsKey(signal.State))
            {
                UISelectableResources progressBar = _uiSelectableResources[signal.State];
                _uiSelectableResources.Remove(signal.State);
                _selectablePool.Despawn(progressBar);
            }
        }
        
        public void OnResourcesSelecting(ResourcesSelectingSignal signal)
        {
            // A state without balance settings gets an empty set of choices; the state's OnClick
            // and OnCancel become the panel's handlers.
            UISelectableResources item = _selectablePool.Spawn(signal.State.GetBalanceSettings()?.Give ?? new ResourceStack[]{}, signal.State.OnClick, signal.State.OnCancel);
            item.transform.position = signal.State.GetProgressBarPosition();
            _uiSelectableResources.Add(signal.State, item);
        }

        /// <summary>
        /// Removes the two subscriptions made in Construct; the class is not a MonoBehaviour, so
        /// this method runs only when something calls it.
        /// </summary>
        public void OnDestroy()
        {
            _signalBus.Unsubscribe<ResourcesSelectedSignal>(OnResourcesSelected);
            _signalBus.Unsubscribe<ResourcesSelectingSignal>(OnResourcesSelecting);
        }
    }
    
    public class UISelectableResourcesManagerInstaller : Zenject.Installer<UISelectableResourcesManagerInstaller>
    {
        [Inject(Id = "SelectableResourcesPrefab")]
        public GameObject SelectableResourcesPrefab;
        
        [Inject(Id = "SelectableResourcesButtonPrefab")]
        public GameObject SelectableResourcesButtonPrefab;
        
        public override void InstallBindings()
        {
            Container.BindMemoryPool<UISelectableResources, UISelectableResources.Pool>()
                .WithInitialSize(2)
                .FromSubContainerResolve()
                .ByNewPrefabInstaller<UISelectableResourcesInstaller>(SelectableResourcesPrefab)
                .UnderTransform(ctx => ctx.Container.Resolve<UIGameCanvas>().transform.Find("SelectableResources")).NonLazy();
            
            // Rebinds the prefab injected as SelectableResourcesButtonPrefab under the id
            // SelectableResourcesButton, which UISelectableResourcesInstaller expects.
            Container.BindInstance(SelectableResourcesButtonPrefab).WithId("SelectableResourcesButton").WhenInjectedInto<UISelectableResourcesInstaller>();
            
            // NonLazy creates the manager during installation, so its subscriptions exist before
            // any selecting signal is fired.
            Container.BindInterfacesAndSelfTo<UISelectableResourcesManager>().AsSingle().NonLazy();
        }
    }
}
