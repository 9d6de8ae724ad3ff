/*
 * Checks the game clock kept by NetworkTimeManager against NtpTime.LocalTime. When no NTP server
 * answers, the clock follows the local clock and then advances with the frames. When the game
 * resumes from pause, it queries NTP again, marks the time as trusted and lets LifesManager
 * restore lives for the time that has passed. Both tests drive a GameHost frame by frame.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Game.Helpers;
using Game.Managers.GameManager;
using Game.Managers.LifesManager;
using Game.Managers.NetworkTimeManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class NetworkTimeTests
    {
        [Fact]
        public void WithoutTheNtpServer_TheLocalClockIsUsed_AndRunsOnWithTheFrames()
        {
            using var game = new GameHost();
            var time = game.Resolve<NetworkTimeManager>();
            // The first frame initializes the project's services: the NTP query fails at once here.
            var watch = Stopwatch.StartNew();
            game.RunUntil(() => false, 1);
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));

            Assert.False(time.IsTrustedTime());
            double start = time.GetTotalSeconds();
            Assert.InRange(NtpTime.LocalTime() - start, -1, 10);
            game.RunUntil(() => false, 120);
            // Here 120 frames move the clock by exactly 2 s, so the clock advances 1/60 s per
            // frame rather than by elapsed wall time.
            Assert.Equal(start + 2, time.GetTotalSeconds(), 3);
        }

        [Fact]
        public void OnResume_TheTimeIsReadAgain_FromTheNtpServerNowAnswering_AndLivesCatchUpWithIt()
        {
            int port;
            // Binding to port 0 lets the OS pick a free loopback port, which is released again
            // when the client is disposed, so nothing listens on the NTP port until the responder
            // starts.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            using var game = new GameHost(() => PackServer.Installer<NetworkTimeManagerInstaller>().NtpPort = port);
            var time = game.Resolve<NetworkTimeManager>();
            var lives = game.Resolve<LifesManager>();
            Assert.True(game.RunUntil(() => game.State == GameState.Menu));
            game.RunUntil(() => false, 600);
            Assert.Equal(5, lives.CurrentLifesCount);
            Assert.True(time.GetTotalSeconds() - NtpTime.LocalTime() > 5, "the game clock ran ahead of the wall clock");

            EngineLoop.ApplicationPause(true);
            // Paused with 2 lives, the last one restored two intervals (30 min each) and 100 s ago.
            ISaveStorage save = game.Resolve<ISaveManager>().GetActiveStorage();
            save.SetLastLifeCount(2);
            save.SetStateLifeManager(LifesManager.EState.NotFull);
            save.SetLastPlayingTime(NtpTime.LocalTime() - 3700);
            Process responder = PackServer.StartNtp(port);
            EngineLoop.ApplicationPause(false);
            // The responder is stopped straight after the resume call, so the trusted-time asserts
            // below expect the query to have been answered during that call.
            PackServer.Stop(responder);

            Assert.True(time.IsTrustedTime());
            Assert.Equal(4, lives.CurrentLifesCount);
            // 3700 s since the last life covers two 1800 s intervals (3600 s), giving 2 + 2 = 4
            // lives; 100 s of the third interval have passed, so 1800 − 100 = 1700 s remain.
            Assert.Equal(1700, lives.CurrentLastTime, 0);
            Assert.InRange(NtpTime.LocalTime() - time.GetTotalSeconds(), 0, 1);
        }
    }
}
