/*
 * Maps each GameState value to a newly built GameStateEntity. The constructor takes one injected
 * factory per state class and keeps each in a readonly field. CreateState switches on the
 * requested value and calls the matching factory's parameterless Create. The class keeps nothing
 * between calls except those factories, and the order of the switch cases has no effect.
 */
using System;
using Game.Managers.GameManager.States;

namespace Game.Managers.GameManager
{
    /// <summary>
    /// Builds a new state object for each GameState through the factories that
    /// GameManagerInstaller binds for this class only. MenuTutorial has no state object, so asking
    /// for it throws, as does any value without a case here.
    /// </summary>
    public class GameStateFactory
    {
        /// <summary>
        /// One factory per state class, each read by exactly one case of CreateState. None is
        /// checked for null, so a null factory shows up as a NullReferenceException only when its
        /// state is first requested.
        /// </summary>
        private readonly EmptyState.Factory _emptyStateFactory;
        private readonly SplashScreenState.Factory _splashScreenStateFactory;
        private readonly MenuState.Factory _menuStateFactory;
        private readonly LevelLoadingState.Factory _levelLoadingStateFactory;
        private readonly MapState.Factory _mapStateFactory;
        private readonly PuzzleState.Factory _puzzleStateFactory;
        private readonly InitLoadingState.Factory _initLoadingStateFactory;
        private readonly CabinetState.Factory _cabinetStateFactory;
        private readonly BoosterApplyingState.Factory _boosterApplyingStateFactory;
        private readonly TitleState.Factory _titleStateFactory;
        private readonly PreGameplayState.Factory _preGameplayStateFactory;
        private readonly GameplayState.Factory _gameplayStateFactory;
        private readonly GameOverState.Factory _gameOverStateFactory;
        private readonly VictoryState.Factory _victoryStateFactory;
        private readonly ComicsState.Factory _comicsStateFactory;

        /// <summary>
        /// A direct call must pass the factories in exactly this order. Each parameter is stored
        /// unchanged in the field of the same type.
        /// </summary>
        public GameStateFactory(EmptyState.Factory emptyStateFactory,
            SplashScreenState.Factory splashScreenStateFactory,
            MenuState.Factory menuStateFactory,
            LevelLoadingState.Factory levelLoadingStateFactory,
            MapState.Factory mapStateFactory,
            PuzzleState.Factory puzzleStateFactory,
            InitLoadingState.Factory initLoadingStateFactory,
            CabinetState.Factory cabinetStateFactory,
            BoosterApplyingState.Factory boosterApplyingStateFactory,
            TitleState.Factory titleStateFactory,
            PreGameplayState.Factory preGameplayStateFactory,
            GameplayState.Factory gameplayStateFactory,
            GameOverState.Factory gameOverStateFactory,
            VictoryState.Factory victoryStateFactory,
            ComicsState.Factory comicsStateFactory)
        {
            _emptyStateFactory = emptyStateFactory;
            _splashScreenStateFactory = splashScreenStateFactory;
            _menuStateFactory = menuStateFactory;
            _levelLoadingStateFactory = levelLoadingStateFactory;
            _mapStateFactory = mapStateFactory;
            _puzzleStateFactory = puzzleStateFactory;
            _initLoadingStateFactory = initLoadingStateFactory;
            _cabinetStateFactory = cabinetStateFactory;
            _boosterApplyingStateFactory = boosterApplyingStateFactory;
            _titleStateFactory = titleStateFactory;
            _preGameplayStateFactory = preGameplayStateFactory;
            _gameplayStateFactory = gameplayStateFactory;
            _gameOverStateFactory = gameOverStateFactory;
            _victoryStateFactory = victoryStateFactory;
            _comicsStateFactory = comicsStateFactory;
        }

        /// <summary>
        /// Every call creates a fresh state, so nothing carries over from an earlier visit.
        /// </summary>
        public GameStateEntity CreateState(GameState gameState)
        {
            // Every value is matched one to one, with no fallthrough. Names do not always line up:
            // Splash uses the SplashScreenState factory. A new GameState needs its own field,
            // constructor parameter and case here; without them it reaches the default and throws.
            switch (gameState)
            {
                case GameState.Empty:
                    return _emptyStateFactory.Create();
                case GameState.Splash:
                    return _splashScreenStateFactory.Create();
                case GameState.InitLoading:
                    return _initLoadingStateFactory.Create();
                case GameState.Menu:
                    return _menuStateFactory.Create();
                case GameState.LevelLoading:
                    return _levelLoadingStateFactory.Create();
                case GameState.Map:
                    return _mapStateFactory.Create();
                case GameState.BoosterApplying:
                    return _boosterApplyingStateFactory.Create();
                case GameState.PreGameplay:
                    return _preGameplayStateFactory.Create();
                case GameState.Gameplay:
                    return _gameplayStateFactory.Create();
                case GameState.GameOver:
                    return _gameOverStateFactory.Create();
                case GameState.Victory:
                    return _victoryStateFactory.Create();
                case GameState.Comics:
                    return _comicsStateFactory.Create();
                case GameState.Cabinet:
                    return _cabinetStateFactory.Create();
                case GameState.Puzzle:
                    return _puzzleStateFactory.Create();
                case GameState.Title:
                    return _titleStateFactory.Create();
                default:
                    // The requested value is passed as ActualValue, so the exception message names
                    // it, for example MenuTutorial.
                    throw new ArgumentOutOfRangeException(nameof(gameState), gameState, null);
            }
        }
    }
}
