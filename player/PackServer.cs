// The servers' stand-in: python3's static file server over stubs/server on 127.0.0.1 (level packs, patches, min version, promo).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Game.Managers.PackManager;
using UnityEngine;
using Zenject;

namespace Player
{
    public static class PackServer
    {
        /// <summary>An installer asset of the project context as loaded: a change made before the boot is what the game installs.</summary>
        public static T Installer<T>() where T : ScriptableObjectInstaller
        {
            return Resources.Load<GameObject>(ProjectContext.ProjectContextResourcePath).GetComponent<ProjectContext>()
                .ScriptableObjectInstallers.OfType<T>().Single();
        }

        /// <summary>The port of the pack-server URL setting (Assets/Installers/PackManagerInstaller).</summary>
        public static int Port => new Uri(Installer<PackManagerInstaller>().UrlPackServer).Port;

        /// <summary>Serves stubs/server on the port and waits until it answers; null if something answers there already. The server ends with this process.</summary>
        public static Process Start(int port)
        {
            if (Answers(port)) return null;
            string folder = Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "..", "..", "stubs", "server"));
            var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { "-m", "http.server", "--bind", "127.0.0.1", port.ToString(), "--directory", folder }) start.ArgumentList.Add(arg);
            Process server = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop(server);
            // Its request log is dropped.
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            for (int i = 0; i < 100 && !server.HasExited && !Answers(port); i++) Thread.Sleep(50);
            return server;
        }

        public static void Stop(Process server)
        {
            if (server == null || server.HasExited) return;
            server.Kill();
            server.WaitForExit();
        }

        private static bool Answers(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
