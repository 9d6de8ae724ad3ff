/*
 * Plays a scripted dialogue in a UI window, one node per step. Show copies the dialogue's nodes
 * into a queue and displays the first one. Each Next (button, text click or Accept input) dequeues
 * and shows the following node, and the window asks the WindowManager to hide it once the queue is
 * empty. SetNode reloads only the sprites that differ from the previous node and enlarges the
 * speaking side. Hide clears the queue and the previous node so the next Show starts fresh, and it
 * runs the caller's callback after the fade-out.
 */
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using Game.Systems.DialogueSystem;
using Game.UI.Buttons;
using Game.UI.Interfaces;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;

namespace Game.UI.Windows.DialogueWindow
{
    public class DialogueWindow : MonoBehaviour, IWindow, IInitializable
    {
        [SerializeField] private Button _nextButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _nextOnTextButton;

        [SerializeField] private Image _leftCharacter;
        [SerializeField] private Image _rightCharacter;

        [SerializeField] private Image _background;

        private CanvasGroup _canvasGroup;
        private SignalBus _signalBus;
        private WindowManager _windowManager;
        private IUIIconLocator _uiIconLocator;
        private DialogueSystem _dialogueSystem;
        private DialogueText _dialogueText;

        /// <summary>
        /// Set by each Show. Hide reads its Callback when the fade-out finishes.
        /// </summary>
        private DialogueWindowParams _params;

        /// <summary>
        /// Null before the first node of a dialogue, which makes SetNode load all three sprites.
        /// </summary>
        private DialogueNode _previousNode;
        private GamepadIcon _gamepadIcon;
        
        /// <summary>
        /// Shared between Show, which fills it, and OnNextClick, which drains it. Hide empties it.
        /// </summary>
        private Queue<DialogueNode> _currentDialogue = new Queue<DialogueNode>();

        public void Show(params object[] args)
        {
            // DOTween's DOComplete jumps any running fade to its end and fires its OnComplete. A
            // pending Hide therefore finishes, including the old callback, before _params is
            // replaced.
            _canvasGroup.DOComplete();
            _params = (DialogueWindowParams)args[0];
            // Nodes are appended, so this depends on Hide having cleared the queue. If the
            // dialogue has no nodes, the Dequeue below throws InvalidOperationException.
            _dialogueSystem.GetDialogue(_params.Id).Nodes.ForEach(x => _currentDialogue.Enqueue(x));
            SetNode(_currentDialogue.Dequeue());
            
            // Moves the window to the end of its parent's children, so it draws above sibling
            // windows.
            transform.SetAsLastSibling();
            
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            
            _canvasGroup.DOComplete();
            transform.DOComplete();
            
            _gamepadIcon?.GetGamepadIconImage(_nextButton, PlayerActionTypes.Accept);
            _gamepadIcon?.GetGamepadIconImage(_closeButton, PlayerActionTypes.Reject);

            // Fades to fully opaque over 0.2 s. interactable and blocksRaycasts are already on, so
            // input works during the fade.
            _canvasGroup.DOFade(1f, 0.2f).OnComplete(() => { });
            _signalBus.Fire(new InputWindowsSignal {IsWindowOpen = true});
        }

        /// <summary>
        /// Gamepad or keyboard input reaches this handler only while this object is active and some
        /// window is open. Accept advances the dialogue and Reject closes it. These paths play the
        /// click sound themselves because they bypass the button listeners.
        /// </summary>
        private void OnInputDown(InputKeyDownSignal signal)
        {
            switch (signal.ActionType)
            {
                case PlayerActionTypes.Accept:
                {
                    if (gameObject.activeSelf && signal.IsSomeWindowOpen)
                    {
                        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                        OnNextClick();
                    }
                    break;
                }
                case PlayerActionTypes.Reject:
                {
                    if (gameObject.activeSelf && signal.IsSomeWindowOpen)
                    {
                        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                        OnCloseClick();
                    }
                    break;
                }
            }
        }

        public void Hide()
        {
            // Resetting here, before the fade, means a later Show does not mix new nodes into
            // leftover ones.
            _currentDialogue.Clear();
            _previousNode = null;
            _canvasGroup.DOComplete();
            // Input flags and deactivation wait until alpha reaches 0. Until then IsShowing still
            // reports true.
            _canvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;

                gameObject.SetActive(false);
                _params.Callback?.Invoke();
            });
        }

        /// <summary>
        /// True from Show until the fade-out in Hide completes.
        /// </summary>
        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        [Inject]
        public void Construct(WindowManager windowManager, DialogueSystem dialogueSystem, DialogueText dialogueText, SignalBus signalBus, IUIIconLocator uiIconLocator, GamepadIcon gamepadIcon)
        {
            _dialogueText = dialogueText;
            _gamepadIcon = gamepadIcon;
            _dialogueSystem = dialogueSystem;
            _windowManager = windowManager;
            _uiIconLocator = uiIconLocator;
            _signalBus = signalBus;

            // The CanvasGroup is created at runtime and starts hidden and non-blocking, so the
            // prefab needs no group of its own.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            _windowManager.RegisterWindow(this);

            // Each button gets two listeners, the action and a click sound. The null-conditional
            // skips a button that was not assigned.
            _nextButton?.onClick.AddListener(OnNextClick);
            _nextButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
            
            _nextOnTextButton?.onClick.AddListener(OnNextClick);
            _nextOnTextButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
            
            _closeButton?.onClick.AddListener(OnCloseClick);
            _closeButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));

            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        /// <summary>
        /// Sprites are fetched asynchronously by key, and each arrives later through its callback.
        /// After the first node, a sprite is requested only when its key differs from the previous
        /// node's. For example, if only Background changes, one request is made.
        /// </summary>
        private void SetNode(DialogueNode dialogueNode)
        {
            if (_previousNode == null)
            {
                _uiIconLocator.GetIconToStringAsync(dialogueNode.Background, (sprite) => _background.sprite = sprite);
                _uiIconLocator.GetIconToStringAsync(dialogueNode.RightCharacter, (sprite) => _rightCharacter.sprite = sprite);
                _uiIconLocator.GetIconToStringAsync(dialogueNode.LeftCharacter, (sprite) => _leftCharacter.sprite = sprite);
            }
            else
            {
                if (_previousNode.Background != dialogueNode.Background)
                    _uiIconLocator.GetIconToStringAsync(dialogueNode.Background, (sprite) => _background.sprite = sprite);

                if (_previousNode.RightCharacter != dialogueNode.RightCharacter)
                    _uiIconLocator.GetIconToStringAsync(dialogueNode.RightCharacter, (sprite) => _rightCharacter.sprite = sprite);

                if (_previousNode.LeftCharacter != dialogueNode.LeftCharacter)
                    _uiIconLocator.GetIconToStringAsync(dialogueNode.LeftCharacter, (sprite) => _leftCharacter.sprite = sprite);
            }

            //animate
            _rightCharacter.transform.DOComplete();
            _leftCharacter.transform.DOComplete();
            // DOComplete above snaps any unfinished scale tween to its end first. The speaker then
            // grows to 1.2 and the other side returns to 1 over 0.2 s.
            _rightCharacter.transform.DOScale(dialogueNode.Character == ECharacter.Right ? Vector3.one * 1.2f : Vector3.one, 0.2f);
            _leftCharacter.transform.DOScale(dialogueNode.Character == ECharacter.Left ? Vector3.one * 1.2f : Vector3.one, 0.2f);
            
            _dialogueText.SetText(dialogueNode.LocalKit, dialogueNode.Character);
            // Stored last so the next call compares against the node now on screen.
            _previousNode = dialogueNode;
        }

        /// <summary>
        /// Once the last node is showing, the queue is empty, so the next press closes the window
        /// instead of advancing.
        /// </summary>
        private void OnNextClick()
        {
            if (_currentDialogue.Count > 0)
                SetNode(_currentDialogue.Dequeue());
            else
                _windowManager.Hide(this);
        }

        private void OnCloseClick()
        {
            _windowManager.Hide(this);
        }

        private void OnDestroy()
        {
            _nextButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();
            _nextOnTextButton.onClick.RemoveAllListeners();
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }

        /// <summary>
        /// Zenject calls this after injection. The window stays inactive until the first Show.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }
    }
}
