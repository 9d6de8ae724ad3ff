/*
 * Map entity that hosts a PlayMaker FSM and feeds it the game's services. Initialize subscribes to
 * game state changes and finds the PlayMakerFSM on the same GameObject. It then hands every action
 * that implements ITutorialProvider the injected services in one fixed argument order. Each time
 * the game enters Gameplay, it sends ON_GAME_STARTED to that FSM, and OnDestroy drops the
 * subscription.
 */
using System;
using Game.Entities;
using Game.Helpers;
using Game.Managers.BonusManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.VersionManager;
using Game.Managers.WorkerManager;
using Game.UI.GoalDisplay;
using Game.UI.ResourceDisplay;
using Game.UI.SpellBar;
using Game.UI.Windows;
using HutongGames.PlayMaker;
using Zenject;

namespace Game.FSMCustom 
{
    public class FSMMap : MapEntity
    {
        [Inject] private WindowManager _windowManager;
        [Inject] private UIGoalDisplay _uiGoalDisplay;
        [Inject] private UIResourceDisplay _uiResourceDisplay;
        [Inject] private SignalBus _signalBus;
        [Inject] private WorkerManager _workerManager;
        [Inject] private TaskManager _taskManager;
        [Inject] private BonusManager _bonusManager;
        [Inject] private DiContainer _diContainer;
        [Inject] private ResourceManager _resourceManager;
        [Inject] private UISpellBar _spellBar;
        [Inject] private VersionManagerInstaller.GameVersion _gameVersion;
        [Inject] private ISaveManager _saveManager;
        
        private PlayMakerFSM _innerfsm;
        /// <summary>
        /// The indices the actions read are 0 window manager, 3 signal bus, 4 worker manager, 5
        /// task manager, 6 bonus manager, 7 container and 10 game version.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            // The null-conditional call means a missing SignalBus skips the subscription rather
            // than throwing.
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);

            // Cached so the signal handler can reach the FSM later; it stays null when the
            // GameObject has no PlayMakerFSM.
            _innerfsm = GetComponent<PlayMakerFSM>();

            // Argument order is a contract: each action casts by fixed index, so reordering breaks
            // them.
            _innerfsm?.FsmStates?.ForEach(x => x.Actions?.ForEach(y => (y as Interfaces.ITutorialProvider)?.SetOption(_windowManager,
                _uiGoalDisplay, _uiResourceDisplay, _signalBus, _workerManager, _taskManager,
                _bonusManager, _diContainer, _resourceManager, _spellBar,
                _gameVersion, _saveManager)));
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Other state changes are ignored, and the event is sent on every entry into Gameplay,
            // not only the first.
            if (signal.NewGameState == GameState.Gameplay)
            {
                if (_innerfsm != null)
                {
                    _innerfsm.SendEvent("ON_GAME_STARTED");
                }
            }
        }

        protected override void OnDestroy()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
    }
}
