/*
 * Points up to two tutorial arrows at the next entries in a level's recorded list and moves them
 * on as the player acts. The list arrives once through a setup signal, and entering gameplay
 * places the arrows. Tapping puzzle parts, starting spells and starting tasks remove matching
 * entries by name, and each removal re-places the arrows from the first two entries left.
 * Placement depends on record type: puzzle spots use their saved position, tasks follow
 * interactables tracked as they are created, and bonuses sit beside their spell button. In release
 * builds the object deactivates itself and subscribes to nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Entities.Puzzle;
using Game.Helpers;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.GoalManager.Signals;
using Game.Managers.InteractableManager;
using Game.Managers.InteractableManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;
using Game.Managers.PuzzleManager;
using Game.Managers.SpellManager;
using Game.Managers.SpellManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.TutorialRecordManager;
using static Game.Managers.VersionManager.VersionManagerInstaller;
using Game.UI.SpellBar;
using UnityEngine.UI;
using Game.UI.Hint.Interfaces;
using UnityEngine.Serialization;

// ReSharper disable once CheckNamespace, IdentifierTypo

namespace Game.UI.RecArrows
{
    public class TutorialRecArrowManager : MonoBehaviour, IDisposable
    {
        #region Zenject
        
        /// <summary>
        /// Removes each of the nine subscriptions made in Initialize.
        /// </summary>
        public void Dispose()
        {
            _signalBus.Unsubscribe<TutorialLevelRecShowSignal>(FadeIn);
            _signalBus.Unsubscribe<TutorialLevelRecCloseSignal>(FadeOut);
            _signalBus.Unsubscribe<TutorialLevelRecArrowsSetupSignal>(OnLevelRecSetup);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Unsubscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus.Unsubscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Unsubscribe<InputPreDownSignal>(OnInputDown);
            _signalBus.Unsubscribe<InteractableCreatedSignal>(OnInteractableCreated);
            _signalBus.Unsubscribe<GoalBehindMapSignal>(OnGoalBehindMapSignal);
        }

        /// <summary>
        /// Initialize runs only after every field it uses has been assigned.
        /// </summary>
        [Inject]
        public void Construct(
            SignalBus signalBus,
            ISaveManager saveManager,
            GameManager gameManager,
            PuzzleManager puzzleManager,
            GameVersion version,
            MainCamera camera)
        {
            if (version.BuildType == GameBuildType.Release)
            {
                gameObject.SetActive(false);
                return;
            }
                
            _camera = camera.GetView();
            _saveManager = saveManager;
            _signalBus = signalBus;
            _puzzleManager = puzzleManager;
            _availableGameObjects = new List<StateController>();
            Initialize();
        }

        #endregion

        public Transform FirstRecArrow;
        public Transform SecondRecTransform;
        
        private SignalBus _signalBus;
        private Sequence _firstSequence;
        private Sequence _secondSequence;

        private CanvasGroup _firstRecArrowCanvasGroup;
        private CanvasGroup _secondRecArrowCanvasGroup;

        [SerializeField] private CanvasGroup _canvasGroup;

        private ISaveManager _saveManager;
        /// <summary>
        /// Interactables announced since construction, searched by name for live positions and
        /// arrow offsets.
        /// </summary>
        private List<StateController> _availableGameObjects;
        /// <summary>
        /// Remaining entries in order. Completed ones are removed, and the first two are shown.
        /// </summary>
        private List<ObjectRec> _currentLevelRec;
        private ObjectRec[] _currentObjectRecs;
        private PuzzleManager _puzzleManager;
        private Camera _camera;
        private UISpellBar _spellBar;

        /// <summary>
        /// Finds both arrow children by name, hides the arrows, then subscribes.
        /// </summary>
        private void Initialize()
        {
            FirstRecArrow = transform.Find("FirstRecArrow")?.transform;
            SecondRecTransform = transform.Find("SecondRecArrow")?.transform;
            _firstRecArrowCanvasGroup = FirstRecArrow?.GetComponent<CanvasGroup>();
            _secondRecArrowCanvasGroup = SecondRecTransform?.GetComponent<CanvasGroup>();
            // This fade uses the serialized _canvasGroup, which the next step replaces with the
            // component on this object.
            FadeOut();

            _canvasGroup = GetComponent<CanvasGroup>();

            _signalBus.Subscribe<TutorialLevelRecShowSignal>(FadeIn);
            _signalBus.Subscribe<TutorialLevelRecCloseSignal>(FadeOut);
            _signalBus.Subscribe<TutorialLevelRecArrowsSetupSignal>(OnLevelRecSetup);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Subscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus.Subscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Subscribe<InputPreDownSignal>(OnInputDown);
            _signalBus.Subscribe<InteractableCreatedSignal>(OnInteractableCreated);
            _signalBus.Subscribe<GoalBehindMapSignal>(OnGoalBehindMapSignal);
        }

        private void OnGoalBehindMapSignal() =>
            UpdateArrows();

        private void OnInputDown(InputPreDownSignal signal)
        {
            // Only taps on puzzle parts count, matched to entries by the game object's name.
            if(signal.GameObject == null || signal.GameObject.GetComponent<PuzzlePartEntity>() == null)
                return;
            
            if (_currentLevelRec == null || _currentLevelRec.Count == 0)
                return;

            var item = _currentLevelRec.Find(x => x.Object == signal.GameObject.name);

            if (item != null)
            {
                _currentLevelRec.Remove(item);
                UpdateArrows();
            }
        }
        
        private void OnSpellStarted(SpellStartedSignal signal)
        {
            if (_currentLevelRec == null || _currentLevelRec.Count == 0)
                return;
            
            // Spell entries match by the spell type's name. If nothing matches, nothing is
            // removed, but the arrows are still re-placed.
            var item = _currentLevelRec.Find(x => x.Object == signal.SpellType.ToString());
            _currentLevelRec.Remove(item);
            UpdateArrows();
        }

        private void OnTaskStatusChanged(TaskStatusChangedSignal signal)
        {
            // Only a task moving to Running completes an entry.
            if (signal.ETaskStatus != ETaskStatus.Running)
                return;
            
            if (_currentLevelRec == null || _currentLevelRec.Count <= 0)
                return;
            
            var item = _currentLevelRec.Find(x => x.Object == signal.Task.GetTarget().GetGameObject().transform.name);

            // A spawner target with no entry of its own name falls back to the first droppable
            // entry for the same resource. A name containing both Food and Wood ends with the Wood
            // match.
            if (signal.Task.GetTarget().GetGameObject().GetComponent<ISpawnProvider>() != null && item == null)
            {
                if(signal.Task.GetTarget().GetGameObject().name.Contains("Food"))
                {
                    item = _currentLevelRec.Find(x => x.Object.Contains("Droppable") && x.Object.Contains("Food"));
                }
                
                if(signal.Task.GetTarget().GetGameObject().name.Contains("Wood"))
                {
                    item = _currentLevelRec.Find(x => x.Object.Contains("Droppable") && x.Object.Contains("Wood"));
                }
            }
            
            if (item == null)
                return;

            _currentLevelRec.Remove(item);
            UpdateArrows();
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState != GameState.Gameplay)
            {
                FadeOut();
                return;
            }

            if (signal.NewGameState != GameState.Gameplay ||
                _currentLevelRec == null ||
                _currentLevelRec.Count <= 0)
                return;
            
            // The spell bar is looked up here, so bonus entries can be placed only after gameplay
            // has started.
            _spellBar = FindObjectOfType<UISpellBar>();

            _currentObjectRecs = _currentLevelRec?.Take(2).ToArray();
            if (_currentObjectRecs == null)
                return;

            UpdateArrows();
        }

        /// <summary>
        /// Places one arrow on objectsArray[arrowNum]. A puzzle entry whose puzzle is already
        /// collected is removed instead, and the arrows are redrawn.
        /// </summary>
        private void SetArrowPosition(ObjectRec[] objectsArray, Transform arrow, int arrowNum)
        {
            switch (objectsArray[arrowNum].RecordType)
            {
                case ERecordType.Puzzle:
                    if (_puzzleManager.CheckPuzzleCollectedOnLevel(_saveManager.GetActiveStorageReference().DisplayName,
                            _saveManager.GetActiveStorage().GetCurrentLevel()))
                    {
                        var item = _currentLevelRec.Find(x => x.Object == objectsArray[arrowNum].Object);
                        _currentLevelRec.Remove(item);
                        UpdateArrows();
                    }
                    else
                    {
                        arrow.rotation = Quaternion.Euler(0, 0, 0);
                        // Puzzle arrows sit 0.7 units above the saved position, unrotated.
                        arrow.position = objectsArray[arrowNum].Position + new Vector3(0, 0.7f, 0);
                    }

                    break;

                case ERecordType.Task:
                    arrow.rotation = Quaternion.Euler(0, 0, 0);
                    // Uses the live position of a tracked interactable, otherwise the saved one,
                    // plus an offset that may also rotate or hide the arrow.
                    arrow.position = GetObjectPosition(objectsArray[arrowNum]) + GetArrowPosition(objectsArray[arrowNum], arrow.gameObject);
                    break;

                case ERecordType.Bonus:
                    // Object must hold an ESpellType name, or Enum.Parse throws. The arrow sits
                    // 1.6 units right of the button, turned -90 degrees.
                    arrow.position = _spellBar.GetSpellButton((ESpellType)Enum.Parse(typeof(ESpellType), objectsArray[arrowNum].Object)).Button.transform.position + Vector3.right * 1.6f;
                    arrow.rotation = Quaternion.Euler(0, 0, -90);
                    break;

                // Any other record type throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void UpdateArrows()
        {
            // With entries A, B and C left, A and B are shown, and C waits until one of them is
            // removed.
            var objectsArray = _currentLevelRec?.Take(2).ToArray();
            _currentObjectRecs = objectsArray;

            if (objectsArray is null || objectsArray.Length == 0)
            {
                _firstRecArrowCanvasGroup.alpha = 0;
            }
            else
            {
                _firstRecArrowCanvasGroup.alpha = 1;
                SetArrowPosition(objectsArray, FirstRecArrow, 0);
                // SetArrowPosition may remove a collected puzzle and call UpdateArrows again,
                // which replaces _currentObjectRecs. The outer call then stops, so the newer
                // placement stands.
                if (_currentObjectRecs != objectsArray)
                    return;
            }

            if (objectsArray is null || objectsArray.Length <= 1)
            {
                _secondRecArrowCanvasGroup.alpha = 0;
            }
            else
            {
                _secondRecArrowCanvasGroup.alpha = 1;
                SetArrowPosition(objectsArray, SecondRecTransform, 1);
            }
        }

        private void OnLevelRecSetup(TutorialLevelRecArrowsSetupSignal signal)
        {
            // Only the first list is kept. Later setup signals are ignored while one is held.
            if (_currentLevelRec == null)
            {
                _currentLevelRec = signal.CurrentLevelRec;
            }
        }

        /// <summary>
        /// Completes any running tween, then fades in over 0.3 s after a delay of 0.1 s plus the
        /// last frame's time.
        /// </summary>
        private void FadeIn()
        {
            _canvasGroup.alpha = 0f;

            _canvasGroup.DOComplete(true);
            _canvasGroup.DOFade(1f, 0.3f)
                .SetDelay(0.1f + Time.deltaTime);
        }

        /// <summary>
        /// Completes any running fade first, so the 0.3 s fade out never overlaps another one.
        /// </summary>
        private void FadeOut()
        {
            _canvasGroup.DOComplete(true);
            _canvasGroup.DOFade(0f, 0.3f);
        }
        
        private void OnInteractableCreated(InteractableCreatedSignal signal)
        {
            RemoveNullObjectsFromAvailableGoList();
            // A target that is not a StateController is added as null and dropped at the next
            // prune.
            _availableGameObjects.Add(signal.InteractableTarget as StateController);
            UpdateArrows();
        }

        private Vector3 GetObjectPosition(ObjectRec objRec)
        {
            RemoveNullObjectsFromAvailableGoList();
            var go = _availableGameObjects.Find(x => x.name == objRec.Object);
            return go == null
                ? objRec.Position
                : go.transform.position;
        }

        private void RemoveNullObjectsFromAvailableGoList()
        {
            // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
            for (var i = _availableGameObjects.Count - 1; i > -1; i--)
            if(_availableGameObjects[i] == null)
                    _availableGameObjects.RemoveAt(i);
        }
        
        /// <summary>
        /// Returns an offset from the object and sets a matching rotation. An untracked object
        /// hides the arrow and gets 1.5 units up.
        /// </summary>
        private Vector3 GetArrowPosition(ObjectRec objRec, GameObject arrow)
        {
            RemoveNullObjectsFromAvailableGoList();
            var wayPointEntity = _availableGameObjects.Find(x => x.name == objRec.Object);

            if (wayPointEntity == null)
            {
                arrow.gameObject.GetComponent<CanvasGroup>().alpha = 0;
                return Vector3.up * 1.5f;
            }
            
            // The screen check uses the saved position plus the upward offset, not the live
            // position.
            var wayPointPosition = _camera.WorldToScreenPoint(objRec.Position + wayPointEntity.GetRecArrowPosition(EHintPositionType.Up));
            // Above 85% of screen height (for example 918 px of 1080), the arrow comes from the
            // side. In the rightmost 10% of the width it uses the left offset turned 90 degrees,
            // otherwise the right offset turned -90 degrees.
            if (wayPointPosition.y > Screen.height * 0.85f)
            {
                if (wayPointPosition.x >= Screen.width * 0.9)
                {
                    arrow.transform.rotation = Quaternion.Euler(0, 0, 90);
                    return wayPointEntity.GetRecArrowPosition(EHintPositionType.Left);
                }

                arrow.transform.rotation = Quaternion.Euler(0, 0, -90);
                return wayPointEntity.GetRecArrowPosition(EHintPositionType.Right);
            }

            // The rotation is left as the caller set it.
            return wayPointEntity.GetRecArrowPosition(EHintPositionType.Up);
        }
    }
}
