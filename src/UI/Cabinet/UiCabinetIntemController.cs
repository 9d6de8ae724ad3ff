/*
 * Controls one purchasable cabinet item: a price button placed over the item's sprites in the
 * scene, keyed by the GameObject's name for unlock state, price and purchase. For SE builds with
 * DisableObjectIfSE set, Construct hides everything. Otherwise it subscribes to unlock,
 * position-update and input signals and runs Initialize, which gathers sprite renderers, applies
 * the locked or unlocked look and aligns the button. Hover and selection preview the item by
 * fading its sprites in, while Old components fade the opposite way. A click tries the purchase
 * through the cabinet manager and opens a confirmation window when that succeeds.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.Cabinet;
using Game.Managers.CameraManager;
using Game.Managers.InputManager;
using static Game.Managers.VersionManager.VersionManagerInstaller;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Cabinet;
using Game.UI.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Cabinet
{
    /// <summary>
    /// Cabinet Item
    /// </summary>
    public class UiCabinetIntemController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDisposable, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Replaced in Construct by the Button on this GameObject.
        /// </summary>
        public Button Button;
        /// <summary>
        /// Scene objects this item reveals. The first must carry a CabinetComponent for Align, and
        /// every SpriteRenderer under them must carry one for SetAlpha.
        /// </summary>
        public GameObject[] TargetObjects;
        public Text Text;
        /// <summary>
        /// When set, SE builds deactivate the targets and this button during Construct.
        /// </summary>
        public bool DisableObjectIfSE;

        private CabinetManager _cabinetManager;
        private Camera _camera;
        private ParticleSystem.EmissionModule[] _emissionModules;
        private Camera _interfaceCamera;
        private bool _isUnlocked;
        private LocalizationSystem _localizationSystem;
        private MainCamera _maincamera;
        private ParticleSystem[] _particleSystems;
        /// <summary>
        /// Price read from the cabinet manager by name, shown in Text and passed as a string to
        /// TryBuy and to the confirm window.
        /// </summary>
        private int _price;
        private SpriteRenderer[] _renderers;
        private SignalBus _signalBus;
        private WindowManager _windowManager;


        /// <summary>
        /// Losing selection returns to the locked look: new parts fade out and Old parts fade back
        /// in.
        /// </summary>
        public void OnDeselect(BaseEventData eventData)
        {
            SetAlpha(0,true);
        }

        public void Dispose()
        {
            Button.onClick.RemoveAllListeners();
            _signalBus.Unsubscribe<CabinetSignals.CabinetObjectUnlockSignal>(UpdateButton);
            _signalBus.Unsubscribe<CabinetSignals.CabinetItemPositionUpdateSignal>(UpdateButton);
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Only locked items preview; pointer entry also moves the EventSystem selection here,
            // so keyboard or gamepad navigation continues from this item.
            if (!_isUnlocked)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
                SetAlpha(1,true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_isUnlocked)
            {
                SetAlpha(0,true);
            }
        }

        public void OnSelect(BaseEventData eventData)
        {
            SetAlpha(1,true);
        }

        [Inject]
        private void Construct(SignalBus signalBus, CabinetManager cabinetManager, LocalizationSystem localizationSystem
            , MainCamera mainCamera, InterfaceCamera interfaceCamera, WindowManager windowManager, GameVersion gameVersion)
        {
            // Returns before any field is assigned or any signal subscribed, leaving the item
            // inactive.
            if (gameVersion.BuildType == GameBuildType.SE && DisableObjectIfSE)
            {
                TargetObjects.ForEach(x=> x.gameObject.SetActive(false));
                gameObject.SetActive(false);
                return;
            }
            
            _windowManager = windowManager;
            _maincamera = mainCamera;
            // The world camera projects the item's hint point to the screen, and the interface
            // camera maps that point back onto the canvas.
            _camera = _maincamera.GetView();
            _interfaceCamera = interfaceCamera.GetView().GetUnityView();
            _cabinetManager = cabinetManager;
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            Button = GetComponent<Button>();
            _signalBus.Subscribe<CabinetSignals.CabinetObjectUnlockSignal>(UpdateButton);
            _signalBus.Subscribe<CabinetSignals.CabinetItemPositionUpdateSignal>(UpdateButton);
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            Button.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            Initialize();
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {
            // With nothing selected, a locked and active item re-announces its button through
            // CabinetItemCreatedSignal on any key press.
            if (EventSystem.current.currentSelectedGameObject == null && gameObject.activeSelf && !_isUnlocked)
            {
                _signalBus.Fire(new CabinetSignals.CabinetItemCreatedSignal {Button = Button});
            }

            // Accept only plays the click sound here; the purchase itself runs through the
            // Button's onClick.
            if (signal.ActionType == PlayerActionTypes.Accept && !signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            }
        }

        private void Initialize()
        {
            List<SpriteRenderer> rendererTmp = new List<SpriteRenderer>();

            foreach (GameObject obj in TargetObjects)
            {
                rendererTmp.AddRange(obj.GetComponentsInChildren<SpriteRenderer>());
            }

            _renderers = rendererTmp.ToArray();


            // Unlock state, price and purchase are all looked up by this GameObject's name, so the
            // name must match the key the cabinet manager uses.
            _isUnlocked = _cabinetManager.IsUnlocked(name);

            if (!_isUnlocked)
            {
                _signalBus.Fire(new CabinetSignals.CabinetItemCreatedSignal {Button = Button});
            }

            foreach (SpriteRenderer sprite in _renderers)
            {
                // SetAlpha with a transition calls SpriteFader on each renderer, so every renderer
                // needs one added here.
                sprite.gameObject.AddComponent<SpriteFader>();
            }

            // Unlocked items show their new parts fully, hide Old parts at once and hide the price
            // button. Locked items get the reverse look, and clicks start the purchase.
            if (_isUnlocked)
            {
                SetAlpha(1, false);
                gameObject.SetActive(false);
            }
            else
            {
                SetAlpha(0, false);

                Button.onClick.AddListener(OnButtonClick);
            }

            _price = _cabinetManager.GetItemPrice(name);
            Text.text = _price.ToString();

            Align();
        }

        private void Align()
        {
            // The button goes over the first target's position plus its HintPosition offset,
            // projected to screen space with the main camera, mapped into the parent
            // RectTransform's plane with the interface camera, and placed with z forced to 0.
            Vector3 posOnScreen = _camera.WorldToScreenPoint(TargetObjects[0].transform.position +
                                                             TargetObjects[0]
                                                                 .GetComponent<CabinetComponent>()
                                                                 .HintPosition);
            Vector3 worldPos = Vector3.zero;

            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(),
                posOnScreen,
                _interfaceCamera,
                out worldPos);

            transform.GetComponent<RectTransform>().position = new Vector3(worldPos.x, worldPos.y, 0);
        }

        private void UpdateButton()
        {
            // Runs on every unlock or position-update signal: an item just bought fades to its
            // unlocked look and hides, while still-locked items re-announce and realign.
            _isUnlocked = _cabinetManager.IsUnlocked(name);

            if (_isUnlocked)
            {
                SetAlpha(1, true);
                gameObject.SetActive(false);
            }
            else
            {
                _signalBus.Fire(new CabinetSignals.CabinetItemCreatedSignal {Button = Button});
            }

            Align();
        }

        private void OnButtonClick()
        {
            // The confirm window opens only when TryBuy returns true.
            if (_cabinetManager.TryBuy(name, _price.ToString()))
            {
                _windowManager.Show<CabinetConfirmWindow>(name, _price.ToString());
            }
        }

        private void SetAlpha(float alpha, bool transition = false)
        {
            foreach (SpriteRenderer renderer in _renderers)
            {
                // Old components get the inverted alpha: SetAlpha(1) shows new parts and hides Old
                // ones, and SetAlpha(0) does the opposite.
                bool isOld = renderer.GetComponent<CabinetComponent>().ComponentState == ECabinetComponent.Old;

                if (transition)
                {
                    // With a transition the fade goes through SpriteFader; without one the colour
                    // is set at once to white with the computed alpha.
                    renderer.GetComponent<SpriteFader>().Fade(isOld ? 1 - alpha : alpha);
                }
                else
                {
                    renderer.color = new Color(1, 1, 1, isOld ? 1 - alpha : alpha);
                }
            }
        }
    }
}
