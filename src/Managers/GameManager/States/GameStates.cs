/*
 * Defines the game's states. Each state is a GameStateEntity with Start, Tick and Dispose hooks
 * and its own Zenject factory. Most states load a scene through SceneManager in Start, and the
 * scene name is fixed or built from the saved chapter or level. Some states advance by calling
 * GameManager.ChangeState from Tick once the scene is ready. In the code below, Empty moves to
 * InitLoading, which moves to Splash. LevelLoading loads the level, pauses the game and moves to
 * PreGameplay, where input leads to BoosterApplying. Gameplay unpauses the game and reports the
 * level start to analytics.
 */
using System;
using Game.Helpers;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SceneManager;
using Game.Systems.AnalyticsSystem;
using Game.UI.Windows;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.LoadingLevelWindow;
using Game.UI.Windows.PreGameplayWindow;
using Game.UI.Windows.ProfileWindow;
using InControl;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class EmptyState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly ISaveManager _saveManager;

        private readonly SceneManager.SceneManager _sceneManager;

        /// <summary>
        /// When true, Tick goes to LevelLoading instead of InitLoading. Nothing in this class sets
        /// it.
        /// </summary>
        private bool _autoLoadMode;

        public EmptyState(GameManager gameManager, SceneManager.SceneManager sceneManager,
            ISaveManager saveManager)
        {
            _gameManager = gameManager;
            _sceneManager = sceneManager;
            _saveManager = saveManager;
        }

        public override void Start()
        {
            // Resets the active save's current level to 0 and initializes its current comics.
            _saveManager.GetActiveStorage().InitializeCurrentLevel(0);
            _saveManager.GetActiveStorage().InitializeCurrentComics();
        }

        public override void Tick()
        {
            // This is checked every frame, and nothing happens until the scene manager is both
            // ready and initialized.
            if (_sceneManager.IsReady() && _sceneManager.IsInitialized())
            {
                if (_autoLoadMode)
                {
                    _gameManager.ChangeState(GameState.LevelLoading);
                }
                else
                {
                    _gameManager.ChangeState(GameState.InitLoading);
                }
            }
        }

        public override void Dispose()
        {
        }

        public class Factory : PlaceholderFactory<EmptyState>
        {
        }
    }

    /// <summary>
    /// Unpauses the game and reports the level start to analytics.
    /// </summary>
    public class GameplayState : GameStateEntity
    {
        private readonly IGameAnalyticsGroup _analytics;
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;

        private readonly GamePauseManager _gamePauseManager;
        private readonly ISaveManager _saveManager;

        public GameplayState(GamePauseManager gamePauseManager, ISaveManager saveManager,
            IGameAnalyticsGroup analytics, AnalyticsGlobalContext analyticsGlobalContext)
        {
            _analytics = analytics;
            _analyticsGlobalContext = analyticsGlobalContext;
            _gamePauseManager = gamePauseManager;
            _saveManager = saveManager;
        }

        public override void Start()
        {
            _gamePauseManager.GamePaused = false;

            // Any level type other than Current is reported as a previous level start.
            if (_saveManager.GetActiveStorage().GetTypeLevel() == LevelSettingsManager.ELevelType.Current)
            {
                _analytics.LevelStart(_analyticsGlobalContext.GetCurrentLevel());
            }
            else
            {
                _analytics.PreviousLevelStart(_analyticsGlobalContext.GetCurrentLevel());
            }
        }

        public override void Tick()
        {
        }

        public override void Dispose()
        {
        }

        public class Factory : PlaceholderFactory<GameplayState>
        {
        }
    }

    /// <summary>
    /// All hooks default to doing nothing, so each state overrides only the ones it needs.
    /// </summary>
    public abstract class GameStateEntity : ITickable, IDisposable
    {
        public virtual void Dispose()
        {
        }

        public virtual void Tick()
        {
        }

        public virtual void Start()
        {
        }
    }

    /// <summary>
    /// Moves to Splash directly from Start when the scene manager is initialized. It has no Tick
    /// override, so if it is not initialized the state stays where it is.
    /// </summary>
    public class InitLoadingState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly SceneManager.SceneManager _sceneManager;

        public InitLoadingState(SceneManager.SceneManager sceneManager, GameManager gameManager)
        {
            _sceneManager = sceneManager;
            _gameManager = gameManager;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                _gameManager.ChangeState(GameState.Splash);
            }
        }

        public class Factory : PlaceholderFactory<InitLoadingState>
        {
        }
    }

    /// <summary>
    /// Shows the loading window, starts loading the scene for the played level, and moves to
    /// PreGameplay once the scene is ready.
    /// </summary>
    public class LevelLoadingState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly ISaveManager _saveManager;
        private readonly SceneManager.SceneManager _sceneManager;

        private readonly Settings _settings;
        private readonly WindowManager _windowManager;

        public LevelLoadingState(ISaveManager saveManager, SceneManager.SceneManager sceneManager,
            GameManager gameManager, GamePauseManager gamePauseManager, WindowManager windowManager,
            Settings settings)
        {
            _saveManager = saveManager;
            _sceneManager = sceneManager;
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;
            _windowManager = windowManager;
            _settings = settings;
        }


        public override void Start()
        {
            // The int overload of Random.Range excludes the upper bound. With CountHint 5, the
            // hint index is 0 to 4, and with CountHint 0 it is always 0.
            _windowManager.Show<LoadingLevelWindow>(UnityEngine.Random.Range(0, _settings.CountHint));

            if (_sceneManager.IsInitialized())
            {
                // The scene name is built from the level that the saved level type plays, so level
                // 3 loads "level_3". A scene with that exact name must exist.
                var level = LevelSettingsManager.LevelSettingsManager.GetPlayedLevel(_saveManager.GetActiveStorage());
                _sceneManager.SwitchScene($"level_{level}");
            }
        }

        public override void Tick()
        {
            // The game stays paused after loading, and the loading window switches to its
            // tap-to-continue animation before PreGameplay begins.
            if (_sceneManager.IsReady())
            {
                _gamePauseManager.GamePaused = true;
                _windowManager.GetWindow<LoadingLevelWindow>().StartTapToContinueAnim();
                _gameManager.ChangeState(GameState.PreGameplay);
            }
        }

        public override void Dispose()
        {
        }



        public class Factory : PlaceholderFactory<LevelLoadingState>
        {
        }

        /// <summary>
        /// CountHint is the number of loading hints to choose from.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public int CountHint;
        }
    }

    public class MapState : GameStateEntity
    {
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly ISaveManager _saveManager;

        public MapState(SceneManager.SceneManager sceneManager, ISaveManager saveManager)
        {
            _saveManager = saveManager;
            _sceneManager = sceneManager;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                // The scene name is "map_" followed by the chapter, so chapter 2 loads "map_2".
                var chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
                _sceneManager.SwitchScene($"map_{chapter}");
            }
        }

        public override void Tick()
        {
        }

        public override void Dispose()
        {
        }

        public class Factory : PlaceholderFactory<MapState>
        {
        }
    }

    public class MenuState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly ISaveManager _saveManager;
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly WindowManager _windowManager;

        /// <summary>
        /// Keeps Tick from showing the profile window more than once for this state instance.
        /// </summary>
        private bool _firstLaunch;

        public MenuState(SceneManager.SceneManager sceneManager, ISaveManager saveManager,
            GameManager gameManager, WindowManager windowManager)
        {
            _sceneManager = sceneManager;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _windowManager = windowManager;
        }

        public override void Start()
        {
             // The profile window is shown after the menu scene loads, but only on the first menu
             // launch and only while common storage lacks "first_start_app". Its close button is
             // hidden, and success stores the flag.
             _sceneManager.SwitchScene("menu", operation =>
             {
                 if (operation.isDone && !_saveManager.GetCommonStorage().Has("first_start_app") && _gameManager.FirstMenuLaunch)
                 {
                     _windowManager.Show<CreateProfileWindow>(new CreateProfileWindowParams
                     {
                         IsDeleteDefaultProfile = true,
                         IsHiddenClose = true,
                         Success = () => { _saveManager.GetCommonStorage().Set("first_start_app", true); }
                     });
                 }
             });
        }

        public override void Tick()
        {
            // This repeats the first-launch check every frame, so the window can also open before
            // the scene-load callback.
            if (!_saveManager.GetCommonStorage().Has("first_start_app") && !_firstLaunch && _gameManager.FirstMenuLaunch)
            {
                _firstLaunch = true;
                _windowManager.Show<CreateProfileWindow>(new CreateProfileWindowParams
                {
                    IsDeleteDefaultProfile = true,
                    IsHiddenClose = true,
                    Success = () => { _saveManager.GetCommonStorage().Set("first_start_app", true); }
                });
                // Setting the flag right away makes the Has check fail from now on, both here and
                // in the scene-load callback.
                _saveManager.GetCommonStorage().Set("first_start_app", true);
            }
        }

        public override void Dispose()
        {
        }

        public class Factory : PlaceholderFactory<MenuState>
        {
        }
    }

    public class PreGameplayState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly Managers.InputManager.IInputManager _inputManager;
        private readonly SceneManager.SceneManager _sceneManager;

        private readonly WindowManager _windowManager;

        public PreGameplayState(GameManager gameManager, WindowManager windowManager,
            Managers.InputManager.IInputManager inputManager, SceneManager.SceneManager sceneManager)
        {
            _gameManager = gameManager;
            _windowManager = windowManager;
            _inputManager = inputManager;
            _sceneManager = sceneManager;
        }

        public override void Start()
        {
            // Tick will not advance while this briefing window is showing.
            _windowManager.Show<BriefingWindow>();
        }

        public override void Dispose()
        {
            _windowManager.Hide<PreGameplayWindow>();
        }

        /// <summary>
        /// Any pointer press or an active InControl device moves the game on to applying the chosen
        /// boosters, and from there into play. It only does so while the state is still
        /// PreGameplay, the scene is ready, and both the briefing and loading windows are closed.
        /// </summary>
        public override void Tick()
        {
            if (_inputManager.IsPointerDown() || InControl.InputManager.ActiveDevice.IsActive)
            {
                if (_gameManager.GetCurrentState() == GameState.PreGameplay && _sceneManager.IsReady())
                {
                    if (!_windowManager.GetWindow<BriefingWindow>().IsShowing() &&
                        !_windowManager.GetWindow<LoadingLevelWindow>().IsShowing())
                    {
                        ChangeState();
                    }
                }
            }
        }

        private void ChangeState()
        {
            _gameManager.ChangeState(GameState.BoosterApplying);
        }

        [Serializable]
        public class Settings
        {
        }

        public class Factory : PlaceholderFactory<PreGameplayState>
        {
        }
    }

    public class PuzzleState : GameStateEntity
    {
        private readonly ISaveManager _saveManager;
        private readonly SceneManager.SceneManager _sceneManager;

        public PuzzleState(SceneManager.SceneManager sceneManager, ISaveManager saveManager)
        {
            _saveManager = saveManager;
            _sceneManager = sceneManager;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                // The scene name is "puzzle_" followed by the chapter, so chapter 1 loads
                // "puzzle_1".
                var chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
                _sceneManager.SwitchScene($"puzzle_{chapter}");
            }
        }

        public class Factory : PlaceholderFactory<PuzzleState>
        {
        }
    }

    /// <summary>
    /// Loads the "splash" scene when the scene manager is initialized. It has no Tick override, so
    /// it never changes state by itself.
    /// </summary>
    public class SplashScreenState : GameStateEntity
    {
        private readonly SceneManager.SceneManager _sceneManager;

        public SplashScreenState(SceneManager.SceneManager sceneManager)
        {
            _sceneManager = sceneManager;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                _sceneManager.SwitchScene("splash");
            }
        }

        public class Factory : PlaceholderFactory<SplashScreenState>
        {
        }
    }

    /// <summary>
    /// Loads the "titles" scene when the scene manager is initialized. Like the splash state, it
    /// never advances by itself.
    /// </summary>
    public class TitleState : GameStateEntity
    {
        private readonly SceneManager.SceneManager _sceneManager;

        public TitleState(SceneManager.SceneManager sceneManager)
        {
            _sceneManager = sceneManager;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                _sceneManager.SwitchScene("titles");
            }
        }

        public class Factory : PlaceholderFactory<TitleState>
        {
        }
    }

    /// <summary>
    /// Every hook is empty, so this state does nothing by itself.
    /// </summary>
    public class VictoryState : GameStateEntity
    {
        public override void Start()
        {
        }

        public override void Tick()
        {
        }

        public override void Dispose()
        {
        }

        [Serializable]
        public class Settings
        {
            public float WaitingTime;
        }

        public class Factory : PlaceholderFactory<VictoryState>
        {
        }
    }
}
