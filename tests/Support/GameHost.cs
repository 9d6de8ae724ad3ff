// Boots the game for a test as the player does: a reset engine, a fresh save folder, the repo's Assets/ and the player's scene table.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.PackManager;
using Game.Managers.PromoSeviceManager;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using Player;
using UnityEngine;
using Xunit;
using Zenject;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests.Support
{
    public sealed class GameHost : IDisposable
    {
        /// <summary>Points the asset loader at the repo's Assets/ before any test loads one.</summary>
        [ModuleInitializer]
        internal static void UseRepoAssets()
        {
            Environment.SetEnvironmentVariable("GAME_ASSETS", Path.GetFullPath(Path.Combine(SourceDir(), "..", "..", "Assets")));
        }

        private static string SourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        /// <summary>The save folder (persistentDataPath), fresh for each host and deleted on Dispose.</summary>
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>The project container of the running game.</summary>
        public DiContainer Container { get; private set; }

        private readonly Action _configure;

        /// <summary>
        /// Resets the engine and boots the project context from Assets/Resources/ProjectContext.json;
        /// configure runs just before each boot (e.g. to change an installer asset, see PackServer.Installer).
        /// </summary>
        public GameHost(Action configure = null)
        {
            _configure = configure;
            Start();
        }

        public T Resolve<T>() => Container.Resolve<T>();

        public GameState State => Resolve<GameManager>().GetCurrentState();

        public bool IsShown<T>() where T : IWindow => Resolve<WindowManager>().OpenedWindows.OfType<T>().Any();

        /// <summary>A child of a registered window, by its path under the window (prefab names in Assets/Prefabs/Windows).</summary>
        public GameObject Find<T>(string path) where T : MonoBehaviour, IWindow => Resolve<WindowManager>().GetWindow<T>().transform.Find(path).gameObject;

        public void Click<T>(string path) where T : MonoBehaviour, IWindow => Program.Click(Find<T>(path));

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames (60 frames a game second).</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames = 3600) => EngineLoop.RunUntil(condition, maxFrames);

        /// <summary>Calls back with each GameStateChangedSignal the game fires from now on.</summary>
        public void OnStateChanged(Action<GameStateChangedSignal> listener) => Resolve<SignalBus>().Subscribe(listener);

        /// <summary>Quits as the player does (OnApplicationQuit, then everything destroyed and disposed) and boots again on the same save folder.</summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        public void Dispose()
        {
            Stop();
            Application.SetPersistentDataPath(null);
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        }

        private void Start()
        {
            EngineLoop.Reset();
            Application.SetPersistentDataPath(DataPath);
            // No server answers a test unless it serves one (tests/Services/ServiceHost): port 9 of this machine is closed.
            PackServer.Installer<PackManagerInstaller>().UrlPackServer = "http://127.0.0.1:9/levelpacks/";
            PackServer.Installer<PromoServiceManagerInstaller>().UrlPromo = "http://127.0.0.1:9/promo/promo2.xml";
            _configure?.Invoke();
            Container = GameScenes.Boot().Container;
        }

        private static void Stop()
        {
            EngineLoop.Quit();
            EngineLoop.Reset();
        }
    }
}
