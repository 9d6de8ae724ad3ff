// What GameHost and LevelHost share: a fresh save folder, the game state, windows and signals of the running game, frames, and the teardown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game.Managers.GameManager;
using Game.UI.Windows;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.LoadingLevelWindow;
using Player;
using UnityEngine;
using Zenject;

namespace Game.Tests.Support
{
    public abstract class Host : IDisposable
    {
        /// <summary>The save folder (persistentDataPath), fresh for each host and deleted on Dispose.</summary>
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        public abstract T Resolve<T>();

        public GameState State => Resolve<GameManager>().GetCurrentState();

        public bool IsShown<T>() where T : IWindow => Resolve<WindowManager>().OpenedWindows.OfType<T>().Any();

        /// <summary>A child of a registered window, by its path under the window (prefab names in Assets/Prefabs/Windows).</summary>
        public GameObject Find<T>(string path) where T : MonoBehaviour, IWindow => Resolve<WindowManager>().GetWindow<T>().transform.Find(path).gameObject;

        public void Click<T>(string path) where T : MonoBehaviour, IWindow => Program.Click(Find<T>(path));

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames (60 frames a game second).</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames = 3600) => EngineLoop.RunUntil(condition, maxFrames);

        /// <summary>Changes the game state as the game's buttons and handlers do (GameManager.ChangeState is internal).</summary>
        public void ChangeState(GameState state)
        {
            typeof(GameManager).GetMethod("ChangeState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Resolve<GameManager>(), new object[] {state});
        }

        /// <summary>The signals of that type the game fires from now on.</summary>
        public List<T> Signals<T>()
        {
            var fired = new List<T>();
            Resolve<SignalBus>().Subscribe<T>(fired.Add);
            return fired;
        }

        /// <summary>Runs frames until the game fires a signal of that type.</summary>
        public bool RunUntilFired<T>()
        {
            List<T> fired = Signals<T>();
            return RunUntil(() => fired.Count > 0);
        }

        /// <summary>From the briefing: the loading window's and the briefing's buttons, then, once the loading window is gone, the tap that starts play; true once in Gameplay.</summary>
        protected bool Play(Action tap)
        {
            Click<LoadingLevelWindow>("Continue");
            Click<BriefingWindow>("Play");
            RunUntil(() => !Resolve<WindowManager>().GetWindow<LoadingLevelWindow>().IsShowing(), 120);
            tap();
            return RunUntil(() => State == GameState.Gameplay, 600);
        }

        public void Dispose()
        {
            Stop();
            Application.SetPersistentDataPath(null);
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        }

        /// <summary>Quits as the player does (OnApplicationQuit, then everything destroyed and disposed).</summary>
        protected static void Stop()
        {
            EngineLoop.Quit();
            EngineLoop.Reset();
        }
    }
}
