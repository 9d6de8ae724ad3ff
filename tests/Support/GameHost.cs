// Boots the game for a test as the player does: a reset engine, a fresh save folder, the repo's Assets/ and the player's scene table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.NetworkTimeManager;
using Game.Managers.PackManager;
using Game.Managers.PromoSeviceManager;
using Game.Managers.SaveManager.Interfaces;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests.Support
{
    public sealed class GameHost : Host
    {
        /// <summary>Points the asset loader at the repo's Assets/ before any test loads one.</summary>
        [ModuleInitializer]
        internal static void UseRepoAssets()
        {
            Environment.SetEnvironmentVariable("GAME_ASSETS", Path.GetFullPath(Path.Combine(SourceDir(), "..", "..", "Assets")));
        }

        private static string SourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        /// <summary>The project container of the running game.</summary>
        public DiContainer Container { get; private set; }

        /// <summary>Every message the game logged since the first boot, in order (a test clears it to listen from a point on).</summary>
        public List<string> Log { get; } = new List<string>();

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

        /// <summary>A booted game run until it is in the menu (on a first launch, with the profile window open).</summary>
        public static GameHost ToMenu(Action configure = null)
        {
            var game = new GameHost(configure);
            Assert.True(game.RunUntil(() => game.State == GameState.Menu));
            return game;
        }

        public override T Resolve<T>() => Container.Resolve<T>();

        public bool Logged(string text) => Log.Exists(line => line.Contains(text));

        /// <summary>What the map's level button does before the play button loads the level: n saved as the current level, its settings asked for.</summary>
        public void SelectLevel(int n)
        {
            var storage = Resolve<ISaveManager>().GetActiveStorage();
            storage.SetCurrentLevel(n);
            Resolve<SignalBus>().Fire(new LevelSettingsUpdatedSignal {Level = n});
            storage.SetTypeLevel(ELevelType.Current);
        }

        /// <summary>From the briefing, as the player starts a level: the loading window's and the briefing's buttons, then a mouse click; true once in Gameplay.</summary>
        public bool Play()
        {
            bool playing = Play(() => Input.PressMouse(0));
            Input.ReleaseMouse(0);
            EngineLoop.Frame();
            return playing;
        }

        /// <summary>From now on, each time the game loads a scene whose name passes which, build runs on it after the player's scene table, before its objects wake.</summary>
        public static void OnScene(Func<string, bool> which, Action<Scene> build)
        {
            Action<Scene> populate = SceneManager.Populate;
            SceneManager.Populate = scene =>
            {
                populate(scene);
                if (which(scene.name)) build(scene);
            };
        }

        /// <summary>Quits as the player does and boots again on the same save folder.</summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        private void Start()
        {
            EngineLoop.Reset();
            Application.SetPersistentDataPath(DataPath);
            // No server answers a test unless it serves one (tests/Services/ServiceHost, NetworkTimeTests): port 9 of this machine is closed.
            PackServer.Installer<PackManagerInstaller>().UrlPackServer = "http://127.0.0.1:9/levelpacks/";
            PackServer.Installer<PromoServiceManagerInstaller>().UrlPromo = "http://127.0.0.1:9/promo/promo2.xml";
            PackServer.Installer<NetworkTimeManagerInstaller>().NtpPort = 9;
            Application.logMessageReceived += (message, trace, type) => Log.Add(message);
            _configure?.Invoke();
            Container = GameScenes.Boot().Container;
        }
    }
}
