/*
 * Shows one slot per visible resource type of the current level. Slots are created through the
 * injected factory once the level settings are ready, either right away in Initialize or when
 * LevelSettingsInitializedSignal arrives. Icons load asynchronously, so the slot list fills only
 * as each icon callback arrives. Until then the lookup methods return Vector3.zero or null for
 * that type. The display also tells the resources label how many types are shown.
 */
using System.Collections.Generic;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.UI.Interfaces;
using Game.UI.ResourcesLabel.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ResourceDisplay
{
    public class UIResourceDisplay : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Filled from the icon callbacks in the order they arrive; both lookup methods search it.
        /// </summary>
        private readonly List<UIResourceDisplaySlot> _resourceDisplaySlots = new();
        /// <summary>
        /// Set by Initialize so that OnDestroy unsubscribes only when the subscription was actually
        /// made.
        /// </summary>
        private bool _isInitialized;
        private LevelSettingsManager _levelSettingsManager;
        private UIResourceDisplaySlot.Factory _resourceDisplaySlotFactory;
        private IUIIconLocator _uiIconLocator;
        private Image _background;
        private SignalBus _signalBus;

        public void Initialize()
        {
            _isInitialized = true;
            
            _signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            // The settings may already be ready before this component initializes; calling the
            // handler directly covers a signal that has already fired.
            if(_levelSettingsManager.IsInitialized())
            {
                OnLevelSettingsInitialized();
            }
        }
        
        [Inject]
        public void Construct(UIResourceDisplaySlot.Factory resourceDisplaySlotFactory, LevelSettingsManager levelSettingsManager, SignalBus signalBus, IUIIconLocator iconLocator)
        {
            _signalBus = signalBus;
            _uiIconLocator = iconLocator;
            _levelSettingsManager = levelSettingsManager;
            _resourceDisplaySlotFactory = resourceDisplaySlotFactory;
            _background = GetComponent<Image>();
        }

        private void OnLevelSettingsInitialized()
        {
            var levelSettings = _levelSettingsManager.GetLevelSettings();
            foreach (var resource in levelSettings.VisibleResourceTypes)
            {
                _uiIconLocator.GetResourceIconAsync(resource,
                    sprite =>
                    {
                        // Each callback captures its own foreach variable, so it creates the slot
                        // for its own resource type.
                        _resourceDisplaySlots.Add(_resourceDisplaySlotFactory.Create(resource, sprite));
                    });

            }

            // The alternative background is used only when exactly three types are visible; the
            // Unity bool check skips it when the GameObject has no Image.
            if(levelSettings.VisibleResourceTypes.Length == 3 && _background)
            {
                _uiIconLocator.GetIconToStringAsync("ResourcesBackground3",
                    x =>
                    {
                        _background.sprite = x;
                    });
            }
            
            // Fired at once with the type count, without waiting for the icon callbacks.
            var signal = new UIResourcesLabelPositionUpdatedSignal
            {
                Count = levelSettings.VisibleResourceTypes.Length
            };
            
            _signalBus.Fire(signal);
        }

        public Vector3 GetResourceIconPosition(Entities.Enums.EResourceType resourceType)
        {
            foreach (var slot in _resourceDisplaySlots)
            {
                if (slot.GetResourceType() == resourceType)
                {
                    return slot.transform.position;
                }
            }
            
            return Vector3.zero;
        }

        public UIResourceDisplaySlot GetResourceIcon(Entities.Enums.EResourceType resourceType)
        {
            foreach (var slot in _resourceDisplaySlots)
            {
                if (slot.GetResourceType() == resourceType)
                {
                    return slot;
                }
            }

            return null;
        }

        private void OnDestroy()
        {
            if (_isInitialized)
            {
                _signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            }
        }
    }
}
