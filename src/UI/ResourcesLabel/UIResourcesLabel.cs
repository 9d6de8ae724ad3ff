/*
 * Keeps the resources label's background sprite in step with the current localization. It also
 * shifts the label horizontally to fit the number of visible resource types. Subscriptions are
 * made in Initialize and removed in Dispose. Construct captures the starting position, which is
 * the reference point for every shift.
 */
using Game.Systems.LocalizationSystem;
using Game.UI.Interfaces;
using Game.UI.ResourceDisplay;
using Game.UI.ResourcesLabel.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Image = UnityEngine.UI.Image;

namespace Game.UI.ResourcesLabel
{
    public class UIResourcesLabel: MonoBehaviour, IInitializable, System.IDisposable
    {
        private IUIIconLocator _uiIconLocator;
        private Image _background;
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        private Vector3 _initPos;
        private UIResourceDisplay _uiResourcesDisplay;

        [Inject]
        public void Construct(
            UIResourceDisplay uiResourcesDisplay,
            IUIIconLocator iconLocator,
            LocalizationSystem localizationSystem,
            SignalBus signalBus)
        {
            _uiIconLocator = iconLocator;
            _localizationSystem = localizationSystem;
            _uiResourcesDisplay = uiResourcesDisplay;
            _signalBus = signalBus;
            _background = GetComponent<Image>();
            _initPos = transform.position;
        }
        
        public void Initialize()
        {
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalizationChanged);
            _signalBus?.Subscribe<UIResourcesLabelPositionUpdatedSignal>(OnResourcesLabelPositionUpdated);
            // Loads the sprite for the current localization right away instead of waiting for the
            // first change.
            OnLocalizationChanged();
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalizationChanged);
            _signalBus?.Unsubscribe<UIResourcesLabelPositionUpdatedSignal>(OnResourcesLabelPositionUpdated);
        }

        private void OnLocalizationChanged()
        {
            _uiIconLocator.GetIconToStringAsync(
                "Resources_" + _localizationSystem.CurrentLocalization(), 
                sprite => 
                { 
                    // The sprite arrives asynchronously, so by then the Image may be missing or
                    // destroyed.
                    if (_background != null)
                    {
                        _background.sprite = sprite;
                    }
                });
        }
        
        private void OnResourcesLabelPositionUpdated(UIResourcesLabelPositionUpdatedSignal signal)
        {
            // Zeroes x and then sets it to a fraction of the starting x, leaving y and z
            // unchanged. Three types give (150 + 340) / 490 = 1, the original x; two give 320 /
            // 490, about 0.65; one gives about 0.31.
            transform.position -= Vector3.right * transform.position.x;
            transform.position += Vector3.right * _initPos.x * (150f + 170f * (signal.Count - 1)) / 490f;
        }
    }
}
