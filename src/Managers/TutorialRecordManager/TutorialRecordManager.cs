/*
 * Records and replays tutorial hints for each level outside release builds. In recording mode each
 * PreGameplay starts a fresh list; task starts on stateful objects and spell casts are appended,
 * and a cancelled task removes its last entry. A three-star completion then adds the level's
 * puzzle piece and stores the list in the matching level records. In playback mode PreGameplay
 * copies the stored list for the current level and fires a signal so arrows can be set up from it.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Puzzle;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SpellManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using static Game.Managers.VersionManager.VersionManagerInstaller;
using Game.UI.SpellBar;
using UnityEngine;
using Zenject;

namespace Game.Managers.TutorialRecordManager
{
    public class TutorialRecordManager : System.IDisposable

    {
        private readonly GameManager.GameManager _gameManager;

        private readonly bool _isRecording;
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;
        private readonly TutorialLevelRec[] _tutorialRecs;
        private readonly List<GameObject> _allLevelGameObjects = new List<GameObject>();
        private readonly List<TutorialLevelRec> _levelRecsList = new List<TutorialLevelRec>();
        private List<ObjectRec> _currentLevelRec;
        private PuzzlePartEntity _puzzleOnLevel;
        private UISpellBar _spellBar;

        public TutorialRecordManager(SignalBus signalBus, TutorialLevelRec[] tutorialRecs, ISaveManager saveManager,
            [Inject(Id = "IsRecording")] bool isRecording, GameManager.GameManager gameManager, GameVersion version)
        {
            // Release builds return before any field is set, so nothing is subscribed; Dispose
            // relies on _signalBus being null in that case.
            if (version.BuildType == GameBuildType.Release) return;

            _signalBus = signalBus;
            _gameManager = gameManager;
            _tutorialRecs = tutorialRecs;
            _saveManager = saveManager;
            _isRecording = isRecording;
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Subscribe<LevelCompletedSignal>(StopRecord);
            _signalBus.Subscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Subscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);

            Initialize();
        }

        private void OnTaskStatusChanged(TaskStatusChangedSignal signal)
        {
            if (!_isRecording) return;

            // Targets that are droppable or enemy movers are not recorded, nor are buttons unless
            // their name contains BigCrystalMap. && binds tighter than ||, so the name test
            // applies only to the button case.
            if (signal.Task.GetTarget().GetGameObject().GetComponent<IDroppableTarget>() != null ||
                signal.Task.GetTarget().GetGameObject().GetComponent<ButtonController>() != null &&
                !signal.Task.GetTarget().GetGameObject().name.Contains("BigCrystalMap") ||
                signal.Task.GetTarget().GetGameObject().GetComponent<EnemyMovingController>() != null)
                return;

            // A running task is recorded only when its target has a StateController, and the
            // record holds the target's name and world position.
            if (signal.Task.GetStatus() == ETaskStatus.Running &&
                signal.Task.GetTarget().GetGameObject().GetComponent<StateController>() != null)
            {
                var gameObj = signal.Task.GetTarget().GetGameObject();
                var objRec = new ObjectRec
                {
                    Object = gameObj.name, RecordType = ERecordType.Task, Position = gameObj.transform.position
                };
                _currentLevelRec?.Add(objRec);
            }

            if (signal.Task.GetStatus() == ETaskStatus.Cancelled)
            {
                // Matching is by object name, so the most recent record of any object with that
                // name is dropped.
                var objectRec =
                    _currentLevelRec?.FindLast(x => x.Object == signal.Task.GetTarget().GetGameObject().name);
                if (objectRec != null)
                    _currentLevelRec?.Remove(objectRec);
            }
        }

        private void OnSpellStarted(SpellStartedSignal signal)
        {
            if (!_isRecording) return;
            var objectRec = new ObjectRec {Object = signal.SpellType.ToString(), RecordType = ERecordType.Bonus};
            _currentLevelRec.Add(objectRec);
        }

        private void StopRecord(LevelCompletedSignal signal)
        {
            // Only three-star completions made in recording mode are saved.
            if (signal.Stars != 3 || !_isRecording) return;

            var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();

            // The puzzle entry is added only for levels outside the bonus range that are not
            // CeBonusLevel.
            if (currentLevel < _gameManager.GetGameSettings().FirstBonusLevel ||
                currentLevel > _gameManager.GetGameSettings().LastBonusLevel)
                if (currentLevel != _gameManager.GetGameSettings().CeBonusLevel)
                {
                    var objRec = new ObjectRec
                    {
                        Object = _puzzleOnLevel.gameObject.name, RecordType = ERecordType.Puzzle,
                        Position = _puzzleOnLevel.gameObject.transform.position
                    };
                    // Inserted two entries before the end, so the list must already hold at least
                    // two records for Insert to accept the index; e.g. with five records it lands
                    // at index 3.
                    _currentLevelRec?.Insert(_currentLevelRec.Count - 2, objRec);
                }

            // Every level record for the current level receives a reference to the same list, not
            // a copy.
            foreach (var rec in _levelRecsList.Where(rec => rec.Level == _saveManager.GetActiveStorage().GetCurrentLevel()
            ))
                rec._RecsList = _currentLevelRec;
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.PreGameplay)
            {
                _spellBar = Object.FindObjectOfType<UISpellBar>();
                _puzzleOnLevel = Object.FindObjectOfType<PuzzlePartEntity>();
                // Recording starts a fresh list each time gameplay is about to begin.
                if (_isRecording) _currentLevelRec = new List<ObjectRec>();
                else
                {
                    // Playback copies the stored entries. If several records match, the last one
                    // wins; if none match, the previous list is kept.
                    foreach (var rec in _levelRecsList.Where(rec =>
                        rec.Level == _saveManager.GetActiveStorage().GetCurrentLevel()
                    ))
                    {
                        _currentLevelRec = new List<ObjectRec>();
                        foreach (var objectRec in rec._RecsList)
                            _currentLevelRec.Add(objectRec);
                    }

                    _signalBus.Fire(new TutorialLevelRecArrowsSetupSignal {CurrentLevelRec = _currentLevelRec});
                }
            }
        }

        public void Dispose()
        {
            if (_signalBus == null) return;
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Unsubscribe<LevelCompletedSignal>(StopRecord);
            _signalBus.Unsubscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Unsubscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
        }

        /// <summary>
        /// Copies the injected array into _levelRecsList, which both recording and playback search
        /// by level.
        /// </summary>
        private void Initialize()
        {
            foreach (var rec in _tutorialRecs)
                _levelRecsList.Add(rec);
        }
    }
}
