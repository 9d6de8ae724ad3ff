// Boots the game with its server URL settings pointed at a server of its own on a free port (started and stopped at will).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Game.Managers.GameManager;
using Game.Managers.PackManager;
using Game.Managers.PromoSeviceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Menu;
using Game.Tests.Support;
using Game.UI.Buttons;
using Player;
using UnityEngine.SceneManagement;

namespace Game.Tests.Services
{
    internal sealed class ServiceHost : IDisposable
    {
        private Process _server;

        public int Port { get; }

        public GameHost Game { get; }

        /// <summary>
        /// up: the server answers from the start, else the network is down until ServerUp(). configure runs after the
        /// URLs are set, before each boot. port: a fixed port (the promo feed names the asset's one) instead of a free one.
        /// </summary>
        public ServiceHost(bool up = true, Action configure = null, int port = 0)
        {
            Port = port != 0 ? port : FreePort();
            if (up) ServerUp();
            Game = new GameHost(() =>
            {
                PackServer.Installer<PackManagerInstaller>().UrlPackServer = $"http://127.0.0.1:{Port}/levelpacks/";
                PackServer.Installer<PromoServiceManagerInstaller>().UrlPromo = $"http://127.0.0.1:{Port}/promo/promo2.xml";
                configure?.Invoke();
            });
        }

        public T Resolve<T>() => Game.Resolve<T>();

        public bool RunUntil(Func<bool> condition, int maxFrames = 3600) => Game.RunUntil(condition, maxFrames);

        /// <summary>Every message the game logged, in order.</summary>
        public List<string> Log => Game.Log;

        public bool Logged(string text) => Game.Logged(text);

        public List<T> Signals<T>() => Game.Signals<T>();

        public bool RunUntilFired<T>() => Game.RunUntilFired<T>();

        /// <summary>
        /// Past the first launch's profile window, with the menu scene's objects of the menu tests (the previous-level
        /// button...) and more of them if given, runs to the menu; the player's current level is set first.
        /// </summary>
        public UIPreviousLevelButton MenuWithButtons(int currentLevel, Action<TestScene> more = null)
        {
            Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(currentLevel);
            MenuScene.On(Game, more);
            UIPreviousLevelButton button = null;
            RunUntil(() => Game.State == GameState.Menu && !SceneManager.GetSceneByName("splash").isLoaded
                && (button = UnityEngine.Object.FindObjectOfType<UIPreviousLevelButton>()) != null);
            return button;
        }

        public void ServerUp() => _server = PackServer.Start(Port);

        public void ServerDown() => PackServer.Stop(_server);

        public void Dispose()
        {
            Game.Dispose();
            ServerDown();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
