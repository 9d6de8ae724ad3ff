// A level of the shipped pack played as the program plays it: the game booted to the menu, the level chosen on the map and loaded with the test's map as its "level_N" scene, and the mouse through the real input manager.
using System;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Support
{
    public sealed class MouseLevel : IDisposable
    {
        public GameHost Game { get; }

        /// <summary>The container of the level scene loaded first.</summary>
        public DiContainer Level { get; }

        /// <summary>Loads level n from the map with build(wayPoints) as its map, up to the briefing, and plays it up to Gameplay unless play is false.</summary>
        public MouseLevel(Action<Transform> build, int n = 3, bool play = true)
        {
            Game = GameHost.ToMenu();
            LevelHost.OnLevelScene(build);
            Game.SelectLevel(n);
            Game.ChangeState(GameState.LevelLoading);
            Assert.True(Game.RunUntil(() => Game.State == GameState.PreGameplay));
            Level = LevelHost.LoadedLevel();
            if (play) Play();
        }

        /// <summary>From the briefing up to Gameplay, as GameHost.Play.</summary>
        public void Play() => Assert.True(Game.Play());

        public T Resolve<T>() => Level.Resolve<T>();

        public bool RunUntil(Func<bool> condition, int maxFrames = 3600) => Game.RunUntil(condition, maxFrames);

        public void Frames(int count) => Game.RunUntil(() => false, count);

        /// <summary>Puts the mouse over a world position, and a frame.</summary>
        public void Point(Vector3 world)
        {
            Input.SetMousePosition(Game.Resolve<MainCamera>().GetView().WorldToScreenPoint(world));
            Frames(1);
        }

        public void Press()
        {
            Input.PressMouse(0);
            Frames(1);
        }

        public void Release()
        {
            Input.ReleaseMouse(0);
            Frames(1);
        }

        /// <summary>A press and release over a world position.</summary>
        public void Click(Vector3 world)
        {
            Point(world);
            Press();
            Release();
        }

        /// <summary>A press at from, the mouse moved to to in ten steps (during(step) after each), and the release.</summary>
        public void Drag(Vector3 from, Vector3 to, Action<int> during = null)
        {
            Point(from);
            Press();
            for (var i = 0; i <= 10; i++)
            {
                Point(Vector3.Lerp(from, to, i / 10f));
                during?.Invoke(i);
            }
            Release();
        }

        public void Dispose() => Game.Dispose();
    }
}
