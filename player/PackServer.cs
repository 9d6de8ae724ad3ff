// The servers' stand-in: python3's static file server over stubs/server on 127.0.0.1 (level packs, patches, min version, promo) and its NTP responder.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Game.Managers.NetworkTimeManager;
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

        /// <summary>The port of the NTP server setting (Assets/Installers/NetworkTimeManagerInstaller).</summary>
        public static int NtpPort => Installer<NetworkTimeManagerInstaller>().NtpPort;

        /// <summary>Serves stubs/server on the port and waits until it answers; null if something answers there already. The server ends with this process.</summary>
        public static Process Start(int port) =>
            Run(() => Answers(port), (s, e) => { }, "-m", "http.server", "--bind", "127.0.0.1", port.ToString(), "--directory", Folder);

        /// <summary>Runs the NTP responder of stubs/server on the UDP port and waits until it listens; null if the port is taken already. Its lines (one per answer) are printed.</summary>
        public static Process StartNtp(int port)
        {
            bool listening = false;
            return Bound(port) ? null : Run(() => listening, (s, e) =>
            {
                listening = true;
                if (e.Data != null) Console.WriteLine(e.Data);
            }, Path.Combine(Folder, "ntp.py"), port.ToString());
        }

        private static string Folder => Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "..", "..", "stubs", "server"));

        private static Process Run(Func<bool> answers, DataReceivedEventHandler output, params string[] arguments)
        {
            if (answers()) return null;
            var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in arguments) start.ArgumentList.Add(arg);
            Process server = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop(server);
            server.OutputDataReceived += output;
            // Standard error (the file server's request log) is dropped.
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            for (int i = 0; i < 100 && !server.HasExited && !answers(); i++) Thread.Sleep(50);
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

        // Whether the UDP port of this machine is taken (by a responder already running).
        private static bool Bound(int port)
        {
            try
            {
                new UdpClient(new IPEndPoint(IPAddress.Loopback, port)).Dispose();
                return false;
            }
            catch (SocketException)
            {
                return true;
            }
        }
    }
}
