/*
 * Runs a tutorial overlay that highlights one or two targets with a hole cutout, arrows and
 * pulsing strokes, limits input to those targets, and closes once the player gives the input the
 * current step expects. Show unpacks its argument array, stores the step state and targets,
 * subscribes input handlers and starts the _ShowTutorial coroutine, which lays out the visuals for
 * that state. The OnInputDown, OnInputPreDown and OnInputUp handlers ask the WindowManager to hide
 * the window when a state's condition is met. Hide returns pooled objects, drops the per-show
 * subscriptions, resets state through HideTutorial and then invokes the caller's callback.
 * Construct must run before anything else because it creates the CanvasGroup whose interactable
 * flag serves as the showing flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.GoalManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.UI.Hint.Signals;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.Signals;
using Game.UI.Windows.TutorialWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TutorialWindow
{
    /// <summary>
    /// Implements IWindow so Construct can register it with the WindowManager. IInitializable makes
    /// Initialize deactivate the object after injection.
    /// </summary>
    public class TutorialWindow : MonoBehaviour, IWindow, IInitializable
    {
        /// <summary>
        /// The step type chosen in Show picks three things: the extra argument layout, the visual
        /// branch in _ShowTutorial, and which input closes the window. States without their own
        /// case fall through to each handler's default branch.
        /// </summary>
        [Serializable]
        public enum EState
        {
            /// <summary>
            /// Closes only when the press lands on the target or one of its children. A release
            /// never closes it.
            /// </summary>
            TargetClick,

            /// <summary>
            /// A press sets _isDown, and the following release closes the window.
            /// </summary>
            AnyClick,

            Bonus,

            GuideClick,

            TimeBar,

            Goal,
            
            Resource,
            
            /// <summary>
            /// HideTutorial resets to this value, and every input handler ignores it.
            /// </summary>
            None,
            
            GoalAnyClick,
            
            TwoObjectTargetClick,
            
            TwoObjectAnyClick,
            
            DragAndDrop,
            
            EmptyClick,
            
            BonusEmptyClick,
            
            Distractions,
            
            Distractions_PreAction,
            
            PreGoal_PreAction,
            
            Complete,
            
            TargetClickEmptySpace
        }

        /// <summary>
        /// The injected TextContent in Construct replaces the serialized reference.
        /// </summary>
        [SerializeField] private TextContent _textContent;
        
        /// <summary>
        /// Points at the first target, or at the spell button or time bar.
        /// </summary>
        [SerializeField] private ArrowTutorial _arrow;   
        
        /// <summary>
        /// Points at the second target or at the goal position, and is hidden while a drag hovers
        /// the drop target.
        /// </summary>
        [SerializeField] private ArrowTutorial _arrow2;   
        
        [SerializeField] private Hole _hole;
        
        /// <summary>
        /// Its x scale is set to -1 to mirror the layout when the arrow lands on the right half of
        /// the screen. HideTutorial restores it to one.
        /// </summary>
        [SerializeField] private RectTransform _content;
        
        /// <summary>
        /// Added in Construct. Its interactable flag is the value IsShowing reports.
        /// </summary>
        private CanvasGroup _canvasGroup;

        private RectTransform _rectTransform;

        private InterfaceCamera _interfaceCamera;

        private ArrowTutorial.EArrowType _arrowType;
        
        private ArrowTutorial.EArrowType _arrow2Type;

        /// <summary>
        /// Stays null until a TaskManagerRegisterSignal arrives. It is read only in the
        /// TwoObjectTargetClick release check.
        /// </summary>
        private TaskManager _taskManager;

        private EState _state = EState.None;

        private WindowManager _windowManager;

        private GameManager _gameManager;
        private GamePauseManager _gamePauseManager;

        /// <summary>
        /// Strokes come from the pool in _ShowTutorial. Missed presses advance them, and Hide
        /// despawns them.
        /// </summary>
        private List<TutorialStroke> _tutorialStrokes = new List<TutorialStroke>();

        private ISaveManager _saveManager;

        private string _tutorial;

        private GameObject _currentGO;
        
        /// <summary>
        /// Set only by two-object states and cleared in HideTutorial. Whether it is null decides
        /// how many objects go into the input filter.
        /// </summary>
        private GameObject _currentSecondGO;

        /// <summary>
        /// Hide invokes this unconditionally after deactivation, so Show needs a non-null Action in
        /// args[4].
        /// </summary>
        private Action _callback;

        /// <summary>
        /// Read from args[5] for Goal, Resource and GoalAnyClick. It serves as the second hole
        /// centre and the anchor for the second arrow.
        /// </summary>
        private Vector3 _goalPosition;

        /// <summary>
        /// Real time at Show. Handlers measure from it to ignore presses in the first 0.3 s
        /// (default close) or 0.6 s (stroke advance).
        /// </summary>
        private float _delay;
        
        /// <summary>
        /// Exists only while in the TimeBar state, and Hide returns it to the pool.
        /// </summary>
        private TutorialTimebar _timebar;

        private TutorialTimebar.Pool _tutorialTimebarPool;
        
        private SignalBus _signalBus;
        
        private InputBlockedHandler _inputBlockedHandler;

        private TutorialStroke.Pool _tutorialStrokePool;
        
        /// <summary>
        /// Set in the Bonus branches, and Hide clears its Click for the Bonus state.
        /// </summary>
        private SpellBar.UISpellButton _spellButton;
        

        private DevModeManager _devModeManager;
        /// <summary>
        /// Expected args are [0] tutorial text, [1] EState, [2] target GameObject, [3] arrow type
        /// and [4] callback. Goal states add [5] a Vector3 goal position. Two-object states add [5]
        /// a second GameObject and [6] its arrow type. Hints are hidden even when the game state
        /// check then returns early.
        /// </summary>
        public void Show(params object[] args)
        {
            _signalBus.TryFire(new HideAllHintSignal());
            var gameState = _gameManager.GetCurrentState();

            if (gameState != GameState.Gameplay && gameState != GameState.PreGameplay)
            {
                return;
            }

            _tutorial = (string) args[0];
            _state = (EState) args[1];
            _currentGO = (GameObject) args[2];
            _arrowType = (ArrowTutorial.EArrowType) args[3];
            _callback = (Action) args[4];
            
            _delay = Time.realtimeSinceStartup;
            
            // Removing the handler first keeps a repeated Show without a Hide from registering
            // OnInputUp twice.
            _signalBus?.TryUnsubscribe<InputUpSignal>(OnInputUp);
            _signalBus?.Subscribe<InputUpSignal>(OnInputUp);

            switch (_state)
            {
                case EState.Goal:
                case EState.Resource:
                case EState.GoalAnyClick:
                    _goalPosition = (Vector3) args[5];
                    break;
                case EState.TwoObjectTargetClick:
                case EState.TwoObjectAnyClick:
                case EState.DragAndDrop:
                    _currentSecondGO = (GameObject) args[5];
                    _arrow2Type = (ArrowTutorial.EArrowType) args[6];
                    break;
                case EState.Bonus:
                    break;
                case EState.GuideClick:
                    break;
                case EState.TimeBar:
                    break;
            }

            // The input blocker receives the state and either one or both targets, so input can be
            // restricted to them.
            _inputBlockedHandler.SetFilterObjects(_currentSecondGO != null ? new[] {_currentGO, _currentSecondGO}: new[] {_currentGO}, _state);

            _textContent.NewTutorial(_tutorial);

            if (_state == EState.DragAndDrop)
            {
                // These two subscriptions exist only for DragAndDrop. Hide removes them under the
                // same state check.
                _signalBus?.Subscribe<InputOverSignal>(OnInputOver);
                _signalBus?.Subscribe<InputOutSignal>(OnInputOut);
            }

            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            
            // Finishing any running tweens first means the 0.2 s fade to full opacity starts from
            // a settled value.
            _canvasGroup.DOComplete();
            transform.DOComplete();
            
            _canvasGroup.DOFade(1f, 0.2f);

            _signalBus?.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.TutorialOpen});

            // The coroutine builds the visuals synchronously up to its first yield, so they exist
            // before Show returns.
            ShowTutorial();

            // With tutorials disabled in dev mode, the window stays invisible and is hidden one
            // frame later through the normal hide path.
            if (_devModeManager.IsTutorsAndHintsDisabled())
            {
                _canvasGroup.alpha = 0;
                gameObject.SetActive(true);
                StartCoroutine(StopTutorial());
            }

        }

        /// <summary>
        /// Waiting for end of frame lets the layout coroutine and Show finish before the window is
        /// hidden.
        /// </summary>
        private IEnumerator StopTutorial()
        {
            yield return new WaitForEndOfFrame();
            _windowManager.Hide(this);
        }
        /// <summary>
        /// Only the GuideClick state reacts, by closing the window; every other state ignores it.
        /// </summary>
        private void OnTutorialLevelRecShow()
        {
            switch (_state)
            {
                case EState.GuideClick:
                    _windowManager.Hide(this);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// When a drag reaches the second object, the game is unpaused and the arrow and hole are
        /// hidden. _isDraged then stops Update from restoring them.
        /// </summary>
        private void OnInputOver(InputOverSignal signal)
        {
            if (IsShowing() && _state == EState.DragAndDrop && signal.GameObject == _currentSecondGO)
            {
                _gamePauseManager.GamePaused = false;
                _arrow2.gameObject.SetActive(false);
                _hole.gameObject.SetActive(false);
                _isDraged = true;
            }
        }
        
        /// <summary>
        /// Runs only while active during DragAndDrop with nothing hovering the drop target. If the
        /// dragged source already reports a worker, the step counts as done and the window closes.
        /// Otherwise the second arrow and hole are shown again, which restores them after
        /// OnInputOut.
        /// </summary>
        private void Update()
        {
            if (IsShowing() && _state == EState.DragAndDrop && !_isDraged)
            {
                if ( _currentGO.GetComponent<DroppableStateController>().GetCurrentWorkerCount() > 0)
                {
                    _windowManager.Hide(this);
                    return;
                }
                _arrow2.gameObject.SetActive(true);
                _hole.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Clears the drag flag when the pointer leaves the second object, so Update brings the
        /// hints back.
        /// </summary>
        private void OnInputOut(InputOutSignal signal)
        {
            if (IsShowing() && _isDraged && signal.GameObject == _currentSecondGO)
            {
                _isDraged = false;
            }
        }

        /// <summary>
        /// The state-specific teardown here must happen before HideTutorial, because HideTutorial
        /// resets _state to None and these checks would then never match.
        /// </summary>
        public void Hide()
        {
            _tutorialStrokes.ForEach(x => _tutorialStrokePool.Despawn(x));
            _tutorialStrokes.Clear();
            
            if (_state == EState.Bonus)
            {
                _spellButton.Click = null;
            }

            if (_state == EState.TimeBar)
            {
                _tutorialTimebarPool.Despawn(_timebar);
            }

            if (_state == EState.DragAndDrop)
            {
                _signalBus?.Unsubscribe<InputOverSignal>(OnInputOver);
                _signalBus?.Unsubscribe<InputOutSignal>(OnInputOut);
            }

            HideTutorial();
            _canvasGroup.DOComplete();
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            
            gameObject.SetActive(false);

            // The callback fires after the window is inactive and before CloseWindowSignal.
            _callback.Invoke();
            _signalBus?.Fire(new CloseWindowSignal());
        }

        /// <summary>
        /// True from Show until Hide, and false after Construct. Handlers use it so that only the
        /// first of several simultaneous input signals can close the window.
        /// </summary>
        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        /// <summary>
        /// Hooked to the spell button's onClick in the Bonus branch, so pressing the spell button
        /// ends a Bonus step.
        /// </summary>
        public void OnStartBonus()
        {
            if (IsShowing() && _state == EState.Bonus)
            {
                _windowManager.Hide(this);
            }
        }

        /// <summary>
        /// A release closes the window only in states where a prior press set _isDown, namely
        /// AnyClick, Resource, GoalAnyClick and EmptyClick. For example, in AnyClick the press sets
        /// the flag and the release hides. TwoObjectTargetClick closes only when
        /// CheckTaskNotDuplicated returns false for both targets.
        /// </summary>
        public void OnInputUp(InputUpSignal signal)
        {
            if (IsShowing() && !_textContent.IsBlocked())
            {
                switch (_state)
                {
                    case EState.Bonus:
                        break; 
                    case EState.None:
                        break; 
                    case EState.TwoObjectTargetClick:
                        if (!_taskManager.CheckTaskNotDuplicated(_currentGO.GetComponent<ITaskTarget>()) &&
                            !_taskManager.CheckTaskNotDuplicated(_currentSecondGO.GetComponent<ITaskTarget>()))
                        {
                            _windowManager.Hide(this);    
                        }
                        break;
                    case EState.DragAndDrop:
                        break;
                    case EState.TargetClick:
                    case EState.BonusEmptyClick:
                        break;
                    default:
                        if (!_isDown) break;
                        _windowManager.Hide(this);
                        break;
                }
            }     
        }

        /// <summary>
        /// Subscribed permanently in Construct. After a 0.6 s grace period, a press on nothing or
        /// outside the target's hierarchy in the targeted states advances every stroke's state as a
        /// hint. In Bonus, any press does. GetComponentsInChildren includes the root, so a press on
        /// the target itself does not count as a miss.
        /// </summary>
        public void OnCheckMissClick(InputPreDownSignal signal)
        {
            if (IsShowing() && !_textContent.IsBlocked() && Time.realtimeSinceStartup - _delay > 0.6f)
            {
                if ((_state == EState.TargetClick
                || _state == EState.GuideClick
                || _state == EState.Goal
                || _state == EState.TwoObjectTargetClick
                || _state == EState.DragAndDrop)
                && (signal.GameObject == null
                || _currentGO.transform.GetComponentsInChildren<Transform>().All(x => x.gameObject != signal.GameObject))
                )
                {
                    _tutorialStrokes.ForEach(x => x.NextState());
                }
                else if (_state == EState.Bonus)
                {
                    _tutorialStrokes.ForEach(x => x.NextState());
                }
            }
        }

        /// <summary>
        /// In the targeted states, the window closes when the pressed object is the target or any
        /// descendant. Unlisted states such as TimeBar or TwoObjectAnyClick close on any press more
        /// than 0.3 s after Show. For example, a press at 0.2 s is ignored and one at 0.4 s closes.
        /// </summary>
        public void OnInputDown(InputDownSignal signal)
        {
            if (IsShowing() && !_textContent.IsBlocked())
            {
                switch (_state)
                {
                    case EState.Bonus:
                        break; 
                    case EState.None:
                        break; 
                    case EState.TargetClick:
                    case EState.GuideClick:
                    case EState.Goal:
                    case EState.DragAndDrop:
                        if (_currentGO.transform.GetComponentsInChildren<Transform>().Any(x => x.gameObject == signal.GameObject))
                        {
                            _windowManager.Hide(this);
                        }
                        break;
                    case EState.AnyClick:
                    case EState.Resource:
                    case EState.GoalAnyClick:
                    case EState.EmptyClick:
                        _isDown = true;
                        break;
                    case EState.TwoObjectTargetClick:
                        break;
                    case EState.BonusEmptyClick:
                        break;
                    default:
                        if (Time.realtimeSinceStartup - _delay > 0.3f)
                        {
                            _isDown = true;
                            _windowManager.Hide(this);
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Subscribed only by _ShowTutorial for BonusEmptyClick, TimeBar, the two-object states,
        /// and the fallback branch when the step is EmptyClick or the target is a worker or
        /// droppable target. HideTutorial removes it. The empty-click states close at once and
        /// first fire a 0.5 s input delay.
        /// </summary>
        public void OnInputPreDown(InputPreDownSignal signal)
        {
            if (IsShowing() && !_textContent.IsBlocked())
            {
                switch (_state)
                {
                    case EState.Bonus:
                        break; 
                    case EState.None:
                        break; 
                    case EState.TargetClick:
                    case EState.GuideClick:
                    case EState.Goal:
                    case EState.DragAndDrop:
                        if (_currentGO.transform.GetComponentsInChildren<Transform>().Any(x => x.gameObject == signal.GameObject))
                        {
                            _windowManager.Hide(this);
                        }
                        break;
                    case EState.AnyClick:
                    case EState.Resource:
                    case EState.GoalAnyClick:
                        _isDown = true;
                        break;
                    case EState.TwoObjectTargetClick:
                        break;
                    case EState.EmptyClick:
                    case EState.BonusEmptyClick:
                        _signalBus.Fire(new InputDelaySignal(){Timeout = 0.5f});
                        _windowManager.Hide(this);
                        break;
                    default:
                        if (Time.realtimeSinceStartup - _delay > 0.3f)
                        {
                            _isDown = true;
                            _windowManager.Hide(this);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The multiplier is screen diagonal pixels divided by the camera's visible world diagonal.
        /// Scaling world coordinates by it and adding half the screen places the world origin at
        /// the screen centre. For example, on a 1920x1080 screen showing 19.2x10.8 units, the
        /// multiplier is 100, so a bounds centre of (2, 1) maps to (1160, 640).
        /// </summary>
        private IEnumerator _ShowTutorial()
        {
            Vector3 size = new Vector3(Screen.width, Screen.height);
            Vector2 worldA = _interfaceCamera.GetView().GetUnityView().ScreenToWorldPoint(new Vector3(0, 0));
            Vector2 worldB = _interfaceCamera.GetView().GetUnityView().ScreenToWorldPoint(size);
            
            float multiplier = size.magnitude / (worldB - worldA).magnitude;
            
            if (_state == EState.Goal)
            {
                var bounds = _currentGO.GetComponent<StateController>().GetBounds();
                
                // The hole size grows with the square root of the bounds diagonal. For bounds of
                // size (3, 4, 0), the magnitude is 5 and sqrt(5) × 1.1 ≈ 2.46.
                float scale = Mathf.Sqrt(bounds.size.magnitude) * 1.1f;
                _hole.Show(_currentGO.transform.position + Vector3.up * 0.1f, scale, scale);
                _rectTransform.ForceUpdateRectTransforms();

                Vector3 worldPosition = new Vector3(bounds.center.x * multiplier,
                    (bounds.center.y + 0.1f) * multiplier) + size / 2;
                _tutorialStrokes.Add(_tutorialStrokePool.Spawn(worldPosition, Vector3.one * scale / 2));
                _arrow.Play(bounds, worldPosition, multiplier, _arrowType);
                // When the arrow ends up right of screen centre, the content is mirrored and the
                // text flipped so that the text stays readable.
                if (_arrow.GetRectTransform().position.x > Screen.width/2f)
                {
                    Vector3 position = new Vector3(-1f, 1f, 1f);
                    _content.localScale = position;
                    _textContent.Flip();
                }
                yield return new WaitForEndOfFrame();
            }
            else if (_state == EState.Resource || _state == EState.GoalAnyClick)
            {
                
                var bounds = _currentGO.GetComponent<StateController>().GetBounds();

                // In this branch the multiplier is 1.5 for Resource and 1 for GoalAnyClick.
                var scaleMultiplyer = _state == EState.Resource || _state == EState.Goal ? 1.5f : 1;
                
                float scale = Mathf.Sqrt(bounds.size.magnitude) * scaleMultiplyer;
                // The double hole opens both the target and the goal position. For Resource, the
                // target centre is raised by one unit.
                _hole.Show(_currentGO.transform.position + (_state == EState.Resource ? Vector3.up : Vector3.zero), 
                    _goalPosition, scale, scale);
                _rectTransform.ForceUpdateRectTransforms();

                Vector3 worldPosition = new Vector3(bounds.center.x * multiplier,
                    bounds.center.y * multiplier) + size / 2;

                if (_state == EState.Goal)
                {
                    _tutorialStrokes.Add(_tutorialStrokePool.Spawn(worldPosition, Vector3.one * scale / 2));
                }

                _arrow.Play(bounds, worldPosition, multiplier, _arrowType);
                // The second arrow has no bounds and sits 1.1 units right of and below the goal
                // position, pointing down-right.
                _arrow2.Play(default,
                    new Vector3(_goalPosition.x + 1.1f, _goalPosition.y - 1.1f) * multiplier + size / 2, multiplier,
                    ArrowTutorial.EArrowType.DownRight);
                if (_arrow.GetRectTransform().position.x > Screen.width/2f)
                {
                    Vector3 position = new Vector3(-1f, 1f, 1f);
                    _content.localScale = position;
                    _textContent.Flip();
                }
                yield return new WaitForEndOfFrame();
            }
            else if (_state == EState.Bonus || _state == EState.BonusEmptyClick)
            {
                // The spell button on the target supplies the anchor transform for the hole,
                // stroke and arrow. The arrow is offset 1.2 units to the right.
                _spellButton = _currentGO.GetComponent<SpellBar.UISpellButton>();
                _spellButton.Button.onClick.AddListener(OnStartBonus);
                
                Transform pos = _spellButton.GetTutorial();
                
                _hole.Show(pos.position, 1.3f, 1.3f);
                
                Vector3 worldPosition = new Vector3(pos.position.x * multiplier,
                    pos.position.y * multiplier) + size / 2;
                _tutorialStrokes.Add(_tutorialStrokePool.Spawn(worldPosition, Vector3.one * 1.4f / 2));
                _arrow.Play(default, worldPosition + new Vector3(1.2f, 0) * multiplier, 1f,
                    ArrowTutorial.EArrowType.Right);
                // BonusEmptyClick also listens to pre-down, so any press closes the step at once.
                if (_state == EState.BonusEmptyClick)
                {
                    _signalBus?.Subscribe<InputPreDownSignal>(OnInputPreDown);
                }
            }
            else if (_state == EState.TimeBar)
            {
                // The hole and time bar are fixed at the world origin, with the arrow one unit
                // above centre. Through the pre-down default case, any press after 0.3 s closes
                // the step.
                _signalBus?.Subscribe<InputPreDownSignal>(OnInputPreDown);
                
                _hole.Show(Vector3.zero, 8.5f, 2.5f);
                _timebar = _tutorialTimebarPool.Spawn(Vector3.zero);
                _arrow.Play(default, (Vector3.up) * multiplier + size / 2, 1f, ArrowTutorial.EArrowType.Up);
            }
            else if (_state == EState.TwoObjectTargetClick 
                     || _state == EState.TwoObjectAnyClick 
                     || _state == EState.DragAndDrop)
            {
                _signalBus?.Subscribe<InputPreDownSignal>(OnInputPreDown);
                
                var bounds = _currentGO.GetComponent<StateController>().GetBounds();

                float scale = Mathf.Sqrt(bounds.size.magnitude);
                
                // A second target without a StateController gets a one-unit bounds centred one
                // unit above its position.
                var bounds2 = _currentSecondGO.GetComponent<StateController>()?.GetBounds() ??
                              new Bounds(_currentSecondGO.transform.position + Vector3.up * 1, Vector3.one);
                
                _hole.Show(bounds.center, bounds2.center, scale, scale);
                _rectTransform.ForceUpdateRectTransforms();

                Vector3 worldPosition = new Vector3(bounds.center.x * multiplier,
                    bounds.center.y * multiplier) + size / 2;
                
                Vector3 worldPosition2 = new Vector3(bounds2.center.x * multiplier,
                    bounds2.center.y * multiplier) + size / 2;
                
                _arrow.Play(bounds, worldPosition, multiplier, _arrowType);
                _arrow2.Play(bounds2, worldPosition2, multiplier, _arrow2Type);
                
                // Strokes are spawned only when both targets must be clicked.
                if (_state == EState.TwoObjectTargetClick)
                {
                    _tutorialStrokes.Add(_tutorialStrokePool.Spawn(worldPosition, Vector3.one * scale / 2));
                    _tutorialStrokes.Add(_tutorialStrokePool.Spawn(worldPosition2, Vector3.one * scale / 2));
                }

                if (_arrow.GetRectTransform().position.x > Screen.width/2f)
                {
                    Vector3 position = new Vector3(-1f, 1f, 1f);
                    _content.localScale = position;
                    _textContent.Flip();
                }
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // This fallback covers TargetClick, GuideClick, AnyClick, EmptyClick and every
                // state not handled above, so the target must provide IBounds. Unsubscribing first
                // prevents a duplicate pre-down handler.
                if (_state == EState.EmptyClick 
                    || _currentGO.GetComponent<IWorker>() != null 
                    || _currentGO.GetComponent<IDroppableTarget>() != null)
                {
                    _signalBus.TryUnsubscribe<InputPreDownSignal>(OnInputPreDown);
                    _signalBus?.Subscribe<InputPreDownSignal>(OnInputPreDown);    
                }
                
                var bounds = _currentGO.GetComponent<IBounds>().GetBounds();

                float scale = Mathf.Sqrt(bounds.size.magnitude);
                _hole.Show(bounds.center, scale, scale);
                _rectTransform.ForceUpdateRectTransforms();

                Vector3 worldPosition = new Vector3(bounds.center.x * multiplier,
                    bounds.center.y * multiplier) + size / 2;
                // Only click-the-target steps get a stroke. The hole and arrow appear for every
                // state in this branch.
                if (_state == EState.TargetClick || _state == EState.GuideClick)
                {
                    _tutorialStrokes.Add(_tutorialStrokePool.Spawn(worldPosition, Vector3.one * scale / 2));
                }
                _arrow.Play(bounds, worldPosition, multiplier, _arrowType);
                if (_arrow.GetRectTransform().position.x > Screen.width/2f)
                {
                    Vector3 position = new Vector3(-1f, 1f, 1f);
                    _content.localScale = position;
                    _textContent.Flip();
                }
                yield return new WaitForEndOfFrame();
            }
        }

        public void ShowTutorial()
        {
            StartCoroutine(_ShowTutorial());
        }
        /// <summary>
        /// Resets everything set up for one show. Hide calls it after its own state checks. It
        /// clears _isDown, drops the per-show subscriptions, clears the input filter, stops target
        /// lighting and undoes the content mirroring.
        /// </summary>
        public void HideTutorial()
        {
            _isDown = false;
            _hole.Hide();
            _signalBus?.TryUnsubscribe<InputUpSignal>(OnInputUp);
            _signalBus?.TryUnsubscribe<InputPreDownSignal>(OnInputPreDown);
            
            _inputBlockedHandler.SetFilterObjects();
            
            _currentGO?.GetComponent<StateController>()?.StopLighting();
            _currentSecondGO?.GetComponent<StateController>()?.StopLighting();
            
            _currentGO = null;
            _currentSecondGO = null;
            _content.localScale = Vector3.one;
            _arrow.Stop();
            _arrow2.Stop();
            if (_state == EState.Goal)
            {
                // Goals are highlighted only when the stored current level equals the type level.
                // For example, 5 minus 5 gives 0, so the signal fires; 6 minus 5 gives 1, so it
                // does not.
                var saveDelay = _saveManager?.GetActiveStorage().GetCurrentLevel() - (int) _saveManager?.GetActiveStorage().GetTypeLevel();
                if (saveDelay == 0)
                {
                    _signalBus?.Fire(new HighlightGoalsSignal());
                }
            }
            _state = EState.None;
            
        }

        public void OnTaskManagerRegister(TaskManagerRegisterSignal signal)
        {
            _taskManager = signal.TaskManager;
        }

        /// <summary>
        /// Closes an open tutorial when gameplay ends or the menu opens.
        /// </summary>
        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.OldGameState == GameState.Gameplay ||
                signal.NewGameState == GameState.Menu)
            {
                if (IsShowing())
                {
                    _windowManager.Hide(this);
                }
            }
        }
        
        /// <summary>
        /// Must run once before Show. It creates the CanvasGroup, starts it hidden and
        /// non-interactive, registers the window and subscribes the persistent handlers that
        /// OnDestroy removes.
        /// </summary>
        [Inject]
        public void Construct(WindowManager windowManager, 
            InterfaceCamera interfaceCamera, 
            TextContent textContent,
            TutorialTimebar.Pool tutorialTimebarPool, 
            ISaveManager saveManager, 
            SignalBus signalBus,
            GamePauseManager gamePauseManager,
            GameManager gameManager,
            InputBlockedHandler inputBlockedHandler, 
            TutorialStroke.Pool tutorialStrokePool,
            DevModeManager devModeManager)
        {
            _devModeManager = devModeManager;
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;
            _windowManager = windowManager;
            _saveManager = saveManager;
            _signalBus = signalBus;
            _rectTransform = GetComponent<RectTransform>();
            _interfaceCamera = interfaceCamera;
            _inputBlockedHandler = inputBlockedHandler;
            _textContent = textContent;
            _tutorialTimebarPool = tutorialTimebarPool;
            _tutorialStrokePool = tutorialStrokePool;
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _windowManager.RegisterWindow(this);
            _signalBus?.Subscribe<InputDownSignal>(OnInputDown);
            _signalBus?.Subscribe<InputPreDownSignal>(OnCheckMissClick);
            _signalBus?.Subscribe<TaskManagerRegisterSignal>(OnTaskManagerRegister);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<InputDownSignal>(OnInputDown);
            _signalBus?.Unsubscribe<InputPreDownSignal>(OnCheckMissClick);
            _signalBus?.Unsubscribe<TaskManagerRegisterSignal>(OnTaskManagerRegister);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        /// <summary>
        /// Deactivated after injection, so Update does not run until Show activates the object.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// True while the pointer hovers the drop target during DragAndDrop. OnInputOver sets it
        /// and OnInputOut clears it.
        /// </summary>
        private bool _isDraged;
        /// <summary>
        /// Set by a press in the click-anywhere states and read by OnInputUp to close on release.
        /// HideTutorial clears it.
        /// </summary>
        private bool _isDown;
    }
}
