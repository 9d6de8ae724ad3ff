/*
 * Draws a four-corner frame around the game object named by a GameobjectAvailableSignal. It fades
 * in when a gamepad attaches, and fades out on disconnect or when the game leaves gameplay.
 * ChooseTarget moves the frame to the new target, then SetCornersPosition places the corners from
 * that target state's GamepadTargetSettings. FadeIn and FadeOut drive the CanvasGroup alpha and
 * also start or stop flashing on the current target's state.
 */
using System;
using DG.Tweening;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.Experimental.UIElements;
using Zenject;
using Image = UnityEngine.Experimental.UIElements.Image;

namespace Game.Entities.Interactable.Handlers
{
    public class GamepadTargetHandler : MonoBehaviour, IDisposable
    {
        [SerializeField]
        private CanvasGroup _canvasGroup;
        private Image _bodyImage;
        private SignalBus _signalBus;
#pragma warning disable CS0649
        [SerializeField]
        RectTransform _rectTransform;
        [SerializeField]
        RectTransform _rightUpCorner;
        [SerializeField]
        RectTransform _leftUpCorner;
        [SerializeField]
        RectTransform _rightDownCorner;
        [SerializeField]
        RectTransform _leftDownCorner;
#pragma warning restore CS0649
        Settings.GamepadTargetSettings _gamepadTargetSettings;
        private Sequence _shineSequence;
        private Sequence _bordersSequence;
        /// <summary>
        /// Target currently framed, or null when there is none. Its StateController's CurrentState
        /// must be a BaseState or null, because the explicit casts below would throw on any other
        /// type.
        /// </summary>
        private GameObject _currentGameObject;
        private BaseState _currentGameObjectState;
        private bool _isActive;

        /// <summary>
        /// Removes the four subscriptions made in Construct, so it relies on Construct having
        /// already set _signalBus.
        /// </summary>
        public void Dispose()
        {
            _signalBus.Unsubscribe<GameobjectAvailableSignal>(ChooseTarget);
            _signalBus.Unsubscribe<GamepadIsAtachedSignal>(OnGamepadAttached);
            _signalBus.Unsubscribe<GamepadDisconnectSignal>(OnGamepadDosconnected);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        [Inject]
        public void Construct(SignalBus signalBus,
            ISaveManager saveManager,
            GameManager gameManager)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<GameobjectAvailableSignal>(ChooseTarget);
            _signalBus.Subscribe<GamepadIsAtachedSignal>(OnGamepadAttached);
            _signalBus.Subscribe<GamepadDisconnectSignal>(OnGamepadDosconnected);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            // Starts hidden, and asks for the gamepad state only after every handler is
            // subscribed, so an attach signal fired in reply reaches OnGamepadAttached.
            FadeOut();
            _signalBus.Fire(new CheckGamepadSignal());
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Only leaving gameplay hides the frame; entering gameplay does nothing here.
            if (signal.OldGameState == GameState.Gameplay)
            {
                FadeOut();
            }
        }

        private void OnGamepadAttached()
        {
            FadeIn();
        }

        private void OnGamepadDosconnected()
        {
            FadeOut();
        }

        public void FadeIn()
        {
            if(_currentGameObject!=null)
                ((BaseState)_currentGameObject.GetComponent<StateController>()?.CurrentState)?.StartFlashig();
            // Alpha is set to 0 before DOComplete(true), which jumps any running fade to its end
            // value and fires its callbacks. The 0.3 s fade to 1 then starts after 0.1 s plus the
            // last frame's deltaTime.
            _canvasGroup.alpha = 0;
            _canvasGroup.DOComplete(true);
            _canvasGroup.DOFade(1, 0.3f).SetDelay(0.1f+Time.deltaTime);
        }

        public void FadeOut()
        {
            if(_currentGameObject!=null)
                ((BaseState)_currentGameObject.GetComponent<StateController>()?.CurrentState)?.StopFlashig();
            _canvasGroup.DOComplete(true);
            _canvasGroup.DOFade(0, 0.3f);
        }

        private void SetCornersPosition()
        {
            // Resets the pulse to its base scale of 0.5 whenever the corners are placed.
            transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            if (_currentGameObject == null)
            {
                FadeOut();
                return;
            }
            _currentGameObjectState = (BaseState)_currentGameObject.GetComponent<StateController>()?.CurrentState;
            _gamepadTargetSettings = _currentGameObjectState?.GamepadTargetSetting;
            FadeIn();
            if (_gamepadTargetSettings != null)
            {
                // When both lower corners are zero, the settings give no frame, so it is hidden
                // right after FadeIn, though the corners are still moved.
                if (_gamepadTargetSettings.DownLeftPosition == Vector3.zero &&
                    _gamepadTargetSettings.DownRightPosition == Vector3.zero)
                {
                    FadeOut();
                }
                
                _rightUpCorner.position = _gamepadTargetSettings.UpRightPosition + _currentGameObject.transform.position;
                    _leftUpCorner.position = _gamepadTargetSettings.UpLeftPosition + _currentGameObject.transform.position;
                    _rightDownCorner.position =
                        _gamepadTargetSettings.DownRightPosition + _currentGameObject.transform.position;
                    _leftDownCorner.position = _gamepadTargetSettings.DownLeftPosition + _currentGameObject.transform.position;
            }
            else
            {
                    // The default frame is a 1.2-unit square: a target at (2, 3, 0) gets its
                    // right-up corner at (2.6, 3.6, 0) and its left-down corner at (1.4, 2.4, 0).
                    _rightUpCorner.position = new Vector3(0.6f, 0.6f) + _currentGameObject.transform.position;
                    _leftUpCorner.position = new Vector3(-0.6f, 0.6f) + _currentGameObject.transform.position;
                    _rightDownCorner.position = new Vector3(0.6f, -0.6f) + _currentGameObject.transform.position;
                    _leftDownCorner.position = new Vector3(-0.6f, -0.6f) + _currentGameObject.transform.position;
            }
        }

        public void ChooseTarget(GameobjectAvailableSignal signal)
        {
            // Reselecting the same object returns early, so its flashing and the fade are not
            // restarted.
            if (_currentGameObject != null && _currentGameObject == signal.GameObject)
            {
                return;
            }

            if (_currentGameObject != null)
            {
                ((BaseState)_currentGameObject.GetComponent<StateController>()?.CurrentState)?.StopFlashig();
            }

            _currentGameObject = signal.GameObject;

            // With no new target, FadeOut finds nothing to stop, because the old target already
            // stopped flashing above.
            if (_currentGameObject == null)
            {
                FadeOut();
                return;
            }

            transform.position = signal.GameObject.transform.position;
            
            SetCornersPosition();
            
            ((BaseState)_currentGameObject.GetComponent<StateController>()?.CurrentState)?.StartFlashig();
            
            // The pulse is built once and loops forever, scaling 0.5 to 0.55 and back in one
            // second; later targets reuse it.
            if (_bordersSequence == null)
            {
                _bordersSequence = DOTween.Sequence();
                _bordersSequence.Append(transform.DOScale(0.55f, 0.5f)).Append(transform.DOScale(0.5f, 0.5f));
                _bordersSequence.SetLoops(-1);
            }
        }
    }
}
