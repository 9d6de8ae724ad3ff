// A level played with the mouse: the game as the player boots it, a "level_N" scene with the test's map, and the real mouse input manager.
using System;
using Game.Managers.CameraManager;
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

namespace Game.Tests.Entities.Input
{
    internal sealed class MouseLevel : IDisposable
    {
        public GameHost Game { get; }

        /// <summary>The level scene's container.</summary>
        public DiContainer Level { get; }

        /// <summary>Loads level 3 from the map with build(wayPoints) as its map and plays it up to Gameplay.</summary>
        public MouseLevel(Action<Transform> build)
        {
            Game = new GameHost();
            LevelHost.OnLevelScene(build);
            Assert.True(Game.RunUntil(() => Game.State == GameState.Menu));
            var storage = Game.Resolve<ISaveManager>().GetActiveStorage();
            storage.SetCurrentLevel(3);
            Game.Resolve<SignalBus>().Fire(new LevelSettingsUpdatedSignal {Level = 3});
            storage.SetTypeLevel(ELevelType.Current);
            Game.ChangeState(GameState.LevelLoading);
            Assert.True(Game.RunUntil(() => Game.State == GameState.PreGameplay));
            Level = LevelHost.LoadedLevel();
            Game.Click<LoadingLevelWindow>("Continue");
            Game.Click<BriefingWindow>("Play");
            Game.RunUntil(() => false, 60);
            Press();
            Assert.True(Game.RunUntil(() => Game.State == GameState.Gameplay, 5));
            Release();
        }

        public T Resolve<T>() => Level.Resolve<T>();

        public bool RunUntil(Func<bool> condition, int maxFrames = 3600) => Game.RunUntil(condition, maxFrames);

        public void Frames(int count) => Game.RunUntil(() => false, count);

        /// <summary>Puts the mouse over a world position, and a frame.</summary>
        public void Point(Vector3 world)
        {
            UnityEngine.Input.SetMousePosition(Game.Resolve<MainCamera>().GetView().WorldToScreenPoint(world));
            Frames(1);
        }

        public void Press()
        {
            UnityEngine.Input.PressMouse(0);
            Frames(1);
        }

        public void Release()
        {
            UnityEngine.Input.ReleaseMouse(0);
            Frames(1);
        }

        /// <summary>A press and release over a world position.</summary>
        public void Click(Vector3 world)
        {
            Point(world);
            Press();
            Release();
        }

        public void Dispose() => Game.Dispose();
    }
}
