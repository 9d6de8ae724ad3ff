/*
 * Holds the game's single active state object and the settings chosen for the current build.
 * Zenject calls Construct first, which picks the settings and stores the services. Start then
 * enters the Empty state. Each ChangeState disposes the old entity, gets the new one from the
 * factory, starts it, saves, and fires GameStateChangedSignal with the old and new states. Update
 * ticks whichever entity is current.
 */
using System;
using UnityEngine;
using Zenject;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.VersionManager;

namespace Game.Managers.GameManager
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Serialized so it can be inspected in the editor; ChangeState is the only code here that
        /// writes it.
        /// </summary>
        [SerializeField]
        private GameState _currentGameState;

        private SignalBus _signalBus;
        /// <summary>
        /// Null until the first ChangeState; after that it is the live instance for
        /// _currentGameState.
        /// </summary>
        private States.GameStateEntity _gameStateEntity;
        private GameStateFactory _gameStateFactory;
        private ISaveManager _saveManager;
        private GameSettings _gameSettings;

        [Serializable]
        public class GameSettings
        {
            public int MaxLevel;
            public int ChapterCount;
            public int ChapterLength;
            public int FirstBonusLevel;
            public int LastBonusLevel;
            public int CeBonusLevel;
            public int AppsellWindowGameLockLevel;
        }

        public bool FirstMenuLaunch;

        [Inject]
        public void Construct(GameStateFactory gameStateFactory, SignalBus signalBus,
            ISaveManager saveManager, GameSettings gameSettings, VersionManagerInstaller.GameVersion version)
        {
            Application.targetFrameRate = 60;
            _gameSettings = gameSettings;
            // Only MaxLevel and ChapterCount vary: SE gets 64 and 4, while CE, PE and ST get 78
            // and 5. Every other field is copied from the injected settings into a new object, so
            // the injected instance is left unchanged. All keeps the injected settings as they
            // are, and any other value throws.
            switch (version.BuildType)
            {
                case VersionManagerInstaller.GameBuildType.SE:
                    _gameSettings = new GameSettings
                    {
                        MaxLevel = 64, ChapterCount = 4, ChapterLength = gameSettings.ChapterLength,
                        FirstBonusLevel = gameSettings.FirstBonusLevel,
                        LastBonusLevel = gameSettings.LastBonusLevel, CeBonusLevel = gameSettings.CeBonusLevel,
                        AppsellWindowGameLockLevel = gameSettings.AppsellWindowGameLockLevel
                    };
                    break;

                case VersionManagerInstaller.GameBuildType.CE:
                case VersionManagerInstaller.GameBuildType.PE:
                case VersionManagerInstaller.GameBuildType.ST:
                    _gameSettings = new GameSettings
                    {
                        MaxLevel = 78, ChapterCount = 5, ChapterLength = gameSettings.ChapterLength,
                        FirstBonusLevel = gameSettings.FirstBonusLevel,
                        LastBonusLevel = gameSettings.LastBonusLevel, CeBonusLevel = gameSettings.CeBonusLevel,
                        AppsellWindowGameLockLevel = gameSettings.AppsellWindowGameLockLevel
                    };
                    break;

                case VersionManagerInstaller.GameBuildType.All:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            _gameStateFactory = gameStateFactory;
            _signalBus = signalBus;
            _saveManager = saveManager;
        }
        
        public GameSettings GetGameSettings()
        {
            return _gameSettings;
        }

        public GameState GetCurrentState()
        {
            return _currentGameState;
        }

        public States.GameStateEntity GetCurrentStateEntity()
        {
            return _gameStateEntity;
        }

        private void Start()
        {
            // Runs after Construct; since _gameStateEntity is still null, this call goes through
            // even if _currentGameState already equals Empty.
            ChangeState(GameState.Empty);
        }

        private void Update()
        {
            _gameStateEntity?.Tick();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Fires on both pause and resume with the flag, but saves only when pausing.
            _signalBus?.Fire(new ApplicationPauseSignal{Flag = pauseStatus});

            if (pauseStatus)
            {
                _saveManager.Save();
            }
        }

        internal void ChangeState(GameState gameState)
        {
            // A repeat request for the state already running only logs a warning. The null check
            // lets the first call proceed whatever the stored state is.
            if (_currentGameState != gameState || _gameStateEntity == null)
            {
                if (_gameStateEntity != null)
                {
                    _gameStateEntity.Dispose();
                    _gameStateEntity = null;
                }

                GameState oldGameState = _currentGameState;
                _currentGameState = gameState;
                _gameStateEntity = _gameStateFactory.CreateState(gameState);
                // The new state is started and progress is saved before listeners hear of the
                // change. The signal carries the previous state captured above.
                _gameStateEntity.Start();
                _saveManager.Save();
                _signalBus.Fire(new GameStateChangedSignal{NewGameState = _currentGameState, OldGameState = oldGameState});
            }
            else
            {
                Debug.LogWarning($"Try to set state: {gameState}, but it's already setted.");
            }
        }
    }
}
