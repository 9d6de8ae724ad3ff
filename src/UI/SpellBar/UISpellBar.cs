/*
 * Shows a vertical spell progress bar with one button per created spell. Construct caches the fill
 * image, its effect child and its height, then subscribes to spell-creation and key-down signals.
 * Each SpellCreatedSignal spawns a button from one of two factories, places it along the bar at
 * its Value percentage and keys it by creation order, so the first three buttons answer the
 * Square, Triangle and Reject gamepad actions. Update polls the spell manager every frame and
 * pushes the progress to the fill, the effect and each button. The bar stays hidden until at least
 * one button exists.
 */
using System;
using System.Collections.Generic;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.CameraManager;
using Game.Managers.InputManager;
using Game.Managers.SpellManager;
using Game.Managers.SpellManager.Signals;
using Game.Managers.VersionManager;
using Game.UI.Buttons;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Game.Managers.VersionManager.VersionManagerInstaller;

namespace Game.UI.SpellBar
{
    public class UISpellBar : MonoBehaviour
    {
        private InterfaceCamera _camera;

        private RectTransform _effect;

        private Image _fill;
        private GamepadIcon _gamepadIcon;

        /// <summary>
        /// Pixel height of the fill, read once in Construct; every button position and min/max
        /// value is scaled against it.
        /// </summary>
        private float _height;
        private RectTransform _rectTransform;
        private SignalBus _signalBus;

        /// <summary>
        /// Keyed by creation order (0, 1, 2, ...); only keys 0 to 2 can be pressed from gamepad
        /// input.
        /// </summary>
        private Dictionary<int, UISpellButton> _spellButtonDictionary;
        private List<UISpellButton> _spellButtons;

        /// <summary>
        /// Next key for _spellButtonDictionary; it is incremented after each created spell and
        /// never reset, so keys stay unique.
        /// </summary>
        private int _spellCounter;

        private SpellManager _spellManager;
        private RectTransform _transform;
        private UISpellButton.Factory _uiEndButtonFactory;
        private UISpellButton.Factory _uiSimpleButtonFactory;
        private WindowManager _windowManager;
        private GameVersion _version;
        /// <summary>
        /// Zenject injection entry point. The children named "Fill" and "Fill/Effect" are looked up
        /// by name, so the prefab must keep those names.
        /// </summary>
        [Inject]
        public void Construct(InterfaceCamera camera, SpellManager spellManager, SignalBus signalBus,
            [Inject(Id = "SimpleFactory")] UISpellButton.Factory uiSimpleButtonFactory,
            [Inject(Id = "EndFactory")] UISpellButton.Factory uiEndButtonFactory, GamepadIcon gamepadIcon,
            WindowManager windowManager, GameVersion version)
        {
            _version = version;
            _camera = camera;
            _windowManager = windowManager;
            _spellManager = spellManager;
            _signalBus = signalBus;
            _gamepadIcon = gamepadIcon;
            _uiSimpleButtonFactory = uiSimpleButtonFactory;
            _uiEndButtonFactory = uiEndButtonFactory;
            var fill = transform.Find("Fill");
            _fill = fill.GetComponent<Image>();
            _rectTransform = fill.GetComponent<RectTransform>();
            _transform = GetComponent<RectTransform>();
            _effect = _fill.transform.Find("Effect").GetComponent<RectTransform>();
            _spellButtons = new List<UISpellButton>();
            _spellButtonDictionary = new Dictionary<int, UISpellButton>();
            _height = _rectTransform.sizeDelta.y;
            // Builds other than GooglePlay raise the bar to an anchored y of 140.
            if (_version.BuildType != GameBuildType.GooglePlay)
            {
                _transform.anchoredPosition = new Vector2(_transform.anchoredPosition.x, 140);
            }

            _signalBus.Subscribe<SpellCreatedSignal>(OnSpellCreated);
            // The button list is still empty here, so this hides the bar until the first spell is
            // created.
            gameObject.SetActive(IsActive());

            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        /// <summary>
        /// Each mapped action plays a click sound and then invokes the matching button's onClick,
        /// as if it had been tapped.
        /// </summary>
        private void OnInputDown(InputKeyDownSignal signal)
        {
            switch (signal.ActionType)
            {
                case PlayerActionTypes.Square:
                    // The press goes through only if the button exists and IsAviability returns
                    // true. In addition, either no window may be open, or an opened TutorialWindow
                    // named "TutorialWindow(Clone)" must be showing.
                    if (_spellButtonDictionary.ContainsKey(0) && _spellButtonDictionary[0].IsAviability() && (!signal.IsSomeWindowOpen || _windowManager.OpenedWindows.Find(x => (x as TutorialWindow)?.name == "TutorialWindow(Clone)")?.IsShowing() == true))
                    {
                        _signalBus.Fire(new UIAudioPlaySignal
                        {
                            AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                        });
                        _spellButtonDictionary[0].Button.onClick.Invoke();
                    }

                    break;
                case PlayerActionTypes.Triangle:
                    if (_spellButtonDictionary.ContainsKey(1) && _spellButtonDictionary[1].IsAviability() && (!signal.IsSomeWindowOpen || _windowManager.OpenedWindows.Find(x => (x as TutorialWindow)?.name == "TutorialWindow(Clone)")?.IsShowing() == true))
                    {
                        _signalBus.Fire(new UIAudioPlaySignal
                        {
                            AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                        });
                        _spellButtonDictionary[1].Button.onClick.Invoke();
                    }

                    break;
                case PlayerActionTypes.Reject:
                    if (_spellButtonDictionary.ContainsKey(2) && _spellButtonDictionary[2].IsAviability() && (!signal.IsSomeWindowOpen || _windowManager.OpenedWindows.Find(x => (x as TutorialWindow)?.name == "TutorialWindow(Clone)")?.IsShowing() == true))
                    {
                        _signalBus.Fire(new UIAudioPlaySignal
                        {
                            AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                        });
                        _spellButtonDictionary[2].Button.onClick.Invoke();
                    }

                    break;
            }
        }

        /// <summary>
        /// A Value of exactly 100 selects the end-button factory and a 40 px extra offset is
        /// replaced by 50; any other value uses the simple factory.
        /// </summary>
        private void OnSpellCreated(SpellCreatedSignal signal)
        {
            var button = signal.Settings.Value == 100
                ? _uiEndButtonFactory.Create(signal.Settings.SpellType)
                : _uiSimpleButtonFactory.Create(signal.Settings.SpellType);

            var percent = signal.Settings.Value / 100f;
            var buttonOffset = signal.Settings.Value == 100 ? 50 : 40;
            // Only y is recomputed and x is kept. For example, with _height 500 and Value 40,
            // percent is 0.4 and y is 0.4 * 500 + 40 = 240.
            button.GetRectTransform().anchoredPosition = Vector2.up * (percent * _height + buttonOffset) +
                                                         button.GetRectTransform().anchoredPosition.x * Vector2.right;
            // The second argument reduces to percent minus the button fill's height as a fraction
            // of the bar. With a fill height of 50 and _height 500, it is 0.4 - (1 - 450 / 500) =
            // 0.3, so the call gets (0.4, 0.3).
            button.SetMinMaxValue(percent, percent - ((1 - (_height - button.GetFillTransform().sizeDelta.y) / _height)));
            _spellButtons.Add(button);
            _spellButtonDictionary.Add(_spellCounter, button);
            // Only the first three buttons get a gamepad icon; later ones get none and cannot be
            // triggered by input.
            switch (_spellCounter)
            {
                case 0:
                    _gamepadIcon?.GetGamepadIconImage(button.transform, PlayerActionTypes.Square);
                    break;
                case 1:
                    _gamepadIcon?.GetGamepadIconImage(button.transform, PlayerActionTypes.Triangle);
                    break;
                case 2:
                    _gamepadIcon?.GetGamepadIconImage(button.transform, PlayerActionTypes.Reject);
                    break;
            }

            _spellCounter++;
            // Shows the bar once the first button exists.
            gameObject.SetActive(IsActive());
        }

        private void Update()
        {
            var progress = _spellManager.GetCurrentSpellProgress();
            _fill.fillAmount = progress;
            _spellButtons.ForEach(x => { x.SetProgress(progress); });
            // The effect moves by a fixed 500 units of range, not _height; for example, progress
            // 0.5 puts it at y 250.
            _effect.anchoredPosition = new Vector2(0, progress * 500);
        }

        private bool IsActive()
        {
            return _spellButtons.Count > 0;
        }

        /// <summary>
        /// Returns the first button with that spell type, or null when none matches.
        /// </summary>
        public UISpellButton GetSpellButton(ESpellType spellType)
        {
            return _spellButtons.Find(x => x.GetSpellType() == spellType);
        }

        public Vector3 GetPosition()
        {
            // The anchored position is passed to ScreenToWorldPoint as if it were screen
            // coordinates; the cast to Vector2 drops z.
            return (Vector2) _camera.GetView().GetUnityView().ScreenToWorldPoint(_transform.anchoredPosition);
        }

        public Vector3 GetProgressPosition()
        {
            return _effect.position;
        }

        public Transform GetEffectTransform()
        {
            return _effect.transform;
        }

        /// <summary>
        /// Unsubscribes from both signals so a destroyed bar gets no further callbacks.
        /// </summary>
        private void OnDestroy()
        {
            _signalBus.Unsubscribe<SpellCreatedSignal>(OnSpellCreated);
            _spellButtons.Clear();
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }
    }
}
