/*
 * Shows a pooled panel of resource-choice buttons, one per given resource stack, and blocks other
 * UI input while it is up. On spawn the nested Pool calls Reinitialize, which spawns the buttons
 * from a button pool, hooks the cancel callback to the shared button, orders the buttons and
 * signals that input is blocked. On despawn the pool calls OnDespawned, which returns the buttons,
 * drops the cancel listeners, hides the panel and signals unblocking. The button list is filled on
 * spawn and emptied on despawn.
 */
using System;
using System.Collections.Generic;
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.InputManager;
using Zenject;

namespace Game.UI.SelectableResources
{
    public class UISelectableResources : UnityEngine.MonoBehaviour, Interfaces.IUIElement
    {
        /// <summary>
        /// Buttons spawned for the current showing, kept so OnDespawned can return them to the
        /// button pool.
        /// </summary>
        private readonly List<UISelectableResourcesButton> _uiSelectableResourcesButtons = new();

        private UISelectableResourcesButton.Pool _buttonPool = null;
        private SignalBus _signalBus = null;
        private UnityEngine.UI.Button _button;

        [Inject]
        public void Construct(UISelectableResourcesButton.Pool buttonPool, UnityEngine.UI.Button button, SignalBus signalBus)
        {
            _buttonPool = buttonPool;
            _signalBus = signalBus;
            _button = button;
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        void Reinitialize(ResourceStack[] stacks, Action<EResourceType> callback, UnityEngine.Events.UnityAction cancelCallback)
        {
            foreach (var stack in stacks)
            {
                _uiSelectableResourcesButtons.Add(_buttonPool.Spawn(stack.ResourceType, callback));
            }

            _button.onClick.AddListener(cancelCallback);
            // for more best resource sorting
            _uiSelectableResourcesButtons.Sort(new UISelectableResourcesButton.Comparer());
            // Moves each child button to its index in the sorted list, so the on-screen order
            // follows the comparer and not the spawn order.
            foreach (var button in gameObject.GetComponentsInChildren<UISelectableResourcesButton>())
            {
                button.transform.SetSiblingIndex(_uiSelectableResourcesButtons.FindIndex(x => button == x));
            }
            // The null-conditional lets the panel work when no SignalBus was injected.
            _signalBus?.Fire(new InputUIBlockedSignal { Element = this });
        }

        void OnDespawned()
        {
            // Buttons go back to the pool before the list is cleared, so the next spawn starts
            // from an empty list.
            _uiSelectableResourcesButtons.ForEach(x => _buttonPool.Despawn(x));
            _uiSelectableResourcesButtons.Clear();
            // Removes the cancel callback added on spawn; without this, callbacks from earlier
            // showings would also run on the next click.
            _button.onClick.RemoveAllListeners();
            gameObject.SetActive(false);
            _signalBus?.Fire(new InputUIUnblockedSignal { Element = this });
        }

        public class Pool : MonoMemoryPool<ResourceStack[], Action<EResourceType>, UnityEngine.Events.UnityAction, UISelectableResources>
        {
            protected override void Reinitialize(ResourceStack[] type, Action<EResourceType> callback, UnityEngine.Events.UnityAction cancel, UISelectableResources item)
            {
                base.Reinitialize(type, callback, cancel, item);
                item.Reinitialize(type, callback, cancel);
            }

            protected override void OnDespawned(UISelectableResources item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }
    }
}
