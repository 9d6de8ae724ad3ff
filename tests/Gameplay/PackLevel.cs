// Plays a level of the shipped pack as the program does: the menu, the map's level button, loading, briefing and a tap.
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.LoadingLevelWindow;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Gameplay
{
    internal static class PackLevel
    {
        /// <summary>Boots the game to the menu; selecting level n on the map and play load it with the small map, up to PreGameplay.</summary>
        public static GameHost Load(int n)
        {
            var game = new GameHost();
            LevelHost.OnLevelScene(LevelHost.SmallLevel);
            Assert.True(game.RunUntil(() => game.State == GameState.Menu));
            var storage = game.Resolve<ISaveManager>().GetActiveStorage();
            storage.SetCurrentLevel(n);
            game.Resolve<SignalBus>().Fire(new LevelSettingsUpdatedSignal {Level = n});
            storage.SetTypeLevel(ELevelType.Current);
            game.ChangeState(GameState.LevelLoading);
            Assert.True(game.RunUntil(() => game.State == GameState.PreGameplay));
            return game;
        }

        /// <summary>The loading window's and the briefing's buttons, then a tap, up to Gameplay.</summary>
        public static void Start(GameHost game)
        {
            game.Click<LoadingLevelWindow>("Continue");
            game.Click<BriefingWindow>("Play");
            game.RunUntil(() => !game.Resolve<Game.UI.Windows.WindowManager>().GetWindow<LoadingLevelWindow>().IsShowing(), 120);
            Input.PressMouse(0);
            Assert.True(game.RunUntil(() => game.State == GameState.Gameplay, 60 * 10));
            Input.ReleaseMouse(0);
            EngineLoop.Frame();
        }

        /// <summary>A mouse click on the object's place on the screen, and a frame.</summary>
        public static void Tap(GameObject target)
        {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position));
            Input.PressMouse(0);
            EngineLoop.Frame();
            Input.ReleaseMouse(0);
            EngineLoop.Frame();
        }

        public static GameHost Play(int n)
        {
            var game = Load(n);
            Start(game);
            return game;
        }
    }
}
