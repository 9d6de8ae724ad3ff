/*
 * Tests pack loading end to end, against a game booted by ServiceHost and a local pack server: the
 * shipped pack 1 offline, fetching the current level's pack, downloads shown in the loading
 * window, network and disk-space failures, the md5 check of packs from an older version, and the
 * dev button that loads every pack. Each test drives the game by running frames until a condition
 * holds, then checks the loaded scenes, the fired LoadedLevelPackSignal numbers and the files on
 * disk. DiskUtils.StandInAvailableSpaceOverride is static and shared across tests, so a test that
 * sets it clears it again before it expects a download.
 */
using System;
using System.IO;
using System.Linq;
using Game.Helpers.Signals;
using Game.Managers.LevelSettingsManager;
using Game.Managers.NetworkManager;
using Game.Managers.PackManager;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.PackManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Buttons;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.LoadingPackWindow;
using Game.UI.Windows.NetworkErrorWindow;
using Game.UI.Windows.ProfileWindow;
using Player;
using SimpleDiskUtils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Services
{
    public class PackTests
    {
        /// <summary>
        /// Where the game stores a downloaded pack file: the "Windows" folder under the host's save
        /// folder, which is fresh for each host, so every test starts with no downloads.
        /// </summary>
        private static string Downloaded(ServiceHost host, string file) => Path.Combine(host.Game.DataPath, "Windows", file);

        /// <summary>
        /// The server's copy of a pack file, under levelpack version 1.0.0; tests compare its bytes
        /// with the downloaded copy to show the download arrived whole.
        /// </summary>
        private static string OnServer(string file) => Path.Combine(Application.streamingAssetsPath, "..", "..", "stubs", "server", "levelpacks", "1.0.0", "Windows", file);

        private static LevelSettings Settings(ServiceHost host, int level)
        {
            LevelSettings settings = null;
            // GetLevelSettings answers through a callback, possibly frames later, so settings
            // stays null until it fires.
            host.Resolve<PackManager>().GetLevelSettings(level, s => settings = s);
            // If no settings arrive within 10 frames the result is null, which is how the offline
            // test shows level 30 is missing.
            host.RunUntil(() => settings != null, 10);
            return settings;
        }

        /// <summary>Runs to the menu (the first launch's profile window) with pack 1 loaded and the network checked.</summary>
        private static PackManager Menu(ServiceHost host, bool up = true)
        {
            var packs = host.Resolve<PackManager>();
            var network = host.Resolve<NetworkManager>();
            // The log line keeps the wait going until a network check has run, so up is compared
            // with a checked status.
            Assert.True(host.RunUntil(() => host.Game.IsShown<CreateProfileWindow>() && packs.ContainsScene("level_0")
                && host.Logged("Current network aviability status") && network.IsNetworkAviability() == up));
            return packs;
        }

        /// <summary>
        /// Done means the scene is in a loaded pack and no pack load is still running; 3600 frames
        /// is one game minute at 60 frames a second.
        /// </summary>
        private static bool Loaded(ServiceHost host, PackManager packs, string scene, int maxFrames = 3600) =>
            host.RunUntil(() => packs.ContainsScene(scene) && !packs.IsLoadingLevelPack(), maxFrames);

        /// <summary>
        /// The menu with the current level 31 and the previous-level button, the network checked: entering the menu fetches
        /// pack 2, the current level's, which a full disk holds back here, so the button finds it missing.
        /// </summary>
        private static GameObject PreviousLevelButton(ServiceHost host)
        {
            // The override is static and stays set after this returns; tests that want pack 2
            // downloaded set it back to null before the click.
            DiskUtils.StandInAvailableSpaceOverride = 5;
            GameObject previous = host.MenuWithButtons(31).gameObject;
            // With the network up, the click meets the missing pack instead of the network error.
            Assert.True(host.RunUntil(host.Resolve<NetworkManager>().IsNetworkAviability));
            return previous;
        }

        [Fact]
        public void ShippedPackLoadsOffline_AndGivesItsScenesAndLevelSettings()
        {
            using var host = new ServiceHost(up: false);
            // Offline, only the shipped pack 1 is present: its scenes end at level_29, and level
            // 30 belongs to pack 2.
            var packs = Menu(host, up: false);

            Assert.True(packs.ContainsScene("level_29"));
            Assert.False(packs.ContainsScene("level_30"));
            Assert.True(packs.IsLoadedCurrentLevelPack());
            Assert.Equal(29, Settings(host, 29).Level);
            Assert.Null(Settings(host, 30));
        }

        [Fact]
        public void EnteringTheMenu_FetchesThePackOfTheCurrentLevel_KeepingTheShippedOne_ChoosingALevelInTheNextPackFetchesThatOne_AndDropsTheOneBefore()
        {
            using var host = new ServiceHost();
            // Level 31 lies in pack 2, so the boot is expected to load pack 1 and then fetch pack
            // 2.
            host.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(31);
            var packs = host.Resolve<PackManager>();
            // The subscription is made before any frame runs, so it still catches pack 1, which
            // loads during the frames RunUntil drives.
            var loaded = host.Signals<LoadedLevelPackSignal>();

            Assert.True(Loaded(host, packs, "level_30"));
            Assert.Equal(new[] { 1, 2 }, loaded.Select(s => s.Number));
            Assert.True(File.Exists(Downloaded(host, "levelpack2")));
            Assert.True(packs.ContainsScene("level_0"));

            // Level 65 is in pack 3; selecting it loads pack 3 and drops pack 2, the one before
            // it.
            host.Game.SelectLevel(65);
            Assert.True(Loaded(host, packs, "level_65"));
            Assert.Equal(new[] { 1, 2, 3 }, loaded.Select(s => s.Number));
            Assert.False(packs.ContainsScene("level_30"));

            // A level past the last pack fetches no pack.
            host.Game.SelectLevel(95);
            // A condition that never holds simply runs 60 frames, one game second, so any fetch
            // has had time to start before the check.
            host.RunUntil(() => false, 60);
            Assert.False(packs.IsLoadingLevelPack());
        }

        [Fact]
        public void MissingPackDownloads_WithProgressInTheLoadingWindow_AndItsLevelsBecomePlayable()
        {
            using var host = new ServiceHost();
            GameObject previous = PreviousLevelButton(host);
            var loaded = host.Signals<LoadedLevelPackSignal>();

            // The previous level, 30, is in pack 2, which is not on the device.
            DiskUtils.StandInAvailableSpaceOverride = null;
            Program.Click(previous);
            Assert.True(host.Game.IsShown<LoadingPackWindow>());
            Image bar = host.Game.Find<LoadingPackWindow>("Progress").GetComponent<Image>();
            float progress = 0;
            Assert.True(host.RunUntil(() =>
            {
                // The fill amount is sampled every frame and its maximum kept, because the window
                // closes once the download ends and the last value could be missed; the maximum
                // must reach exactly 1.
                progress = Math.Max(progress, bar.fillAmount);
                return !host.Game.IsShown<LoadingPackWindow>();
            }));

            Assert.Equal(1f, progress);
            Assert.Equal(new[] { 2 }, loaded.Select(s => s.Number));
            Assert.Equal(File.ReadAllBytes(OnServer("levelpack2_settings")), File.ReadAllBytes(Downloaded(host, "levelpack2_settings")));
            Assert.Equal(30, Settings(host, 30).Level);
            // Now that pack 2 is on the device, the same button opens the level's briefing.
            Program.Click(previous);
            Assert.True(host.Game.IsShown<BriefingWindow>());
        }

        [Fact]
        public void WithoutNetwork_ThePreviousLevelButtonShowsTheNetworkError_AndThePackFollowsOnceTheNetworkIsBack()
        {
            using var host = new ServiceHost(up: false);
            GameObject previous = host.MenuWithButtons(31).gameObject;
            var packs = host.Resolve<PackManager>();

            Program.Click(previous);
            Assert.True(host.Game.IsShown<NetworkErrorWindow>());
            // The load stays marked as in progress behind the error window, so it can finish once
            // the server answers.
            Assert.True(packs.IsLoadingLevelPack());

            host.ServerUp();
            // Allows up to 31 game seconds for the error window to close after the server comes
            // up.
            Assert.True(host.RunUntil(() => !host.Game.IsShown<NetworkErrorWindow>(), 31 * 60));
            Assert.True(Loaded(host, packs, "level_30"));
        }

        [Fact]
        public void WithoutFreeSpace_ThePreviousLevelButtonShowsTheSpaceError_AndThePackWaitsForSpace()
        {
            using var host = new ServiceHost();
            GameObject previous = PreviousLevelButton(host);
            var packs = host.Resolve<PackManager>();

            Program.Click(previous);
            Assert.True(host.Game.IsShown<GenericErrorWindow>());
            Assert.Equal("ui.window.spaceerror.header", host.Game.Find<GenericErrorWindow>("Error").GetComponent<Text>().text);
            // After two game seconds the load is still pending and no pack file has been written.
            host.Game.RunUntil(() => false, 120);
            Assert.True(packs.IsLoadingLevelPack());
            Assert.False(File.Exists(Downloaded(host, "levelpack2")));

            // Freeing space is enough, with no further click, for the waiting load to finish.
            DiskUtils.StandInAvailableSpaceOverride = null;
            Assert.True(Loaded(host, packs, "level_30"));
        }

        [Fact]
        public void APackSavedByAnOlderVersion_IsCheckedAgainstItsMd5List_KeptWhenEqual_DownloadedAgainWhenNot()
        {
            using var host = new ServiceHost();
            var packs = Menu(host);
            packs.TryLoadLevelPack(35);
            Assert.True(Loaded(host, packs, "level_35"));
            // Marking pack 2's saved record as version 0.9.0 makes the next boot check its file
            // against the server's md5 list.
            host.Resolve<ISaveManager>().GetActiveStorage().GetPackCollectorSettings().PackSettings.Single(p => p.Number == 2).Version = "0.9.0";

            foreach (bool changed in new[] { false, true })
            {
                // The first pass keeps the downloaded file, expecting Complete; the second
                // overwrites it with a pack that lists no scenes, so its hash differs and
                // TryLoadLevelPack answers Load and downloads it again.
                if (changed) File.WriteAllText(Downloaded(host, "levelpack2"), "{\"scenes\": []}");
                // Clearing the log means Logged only sees this boot's "Loaded verification data".
                host.Log.Clear();
                host.Game.Restart();
                packs = host.Resolve<PackManager>();
                Assert.True(host.RunUntil(() => packs.ContainsScene("level_35") && host.Logged("Loaded verification data")));

                Assert.Equal(changed ? ECheckingPackState.Load : ECheckingPackState.Complete, packs.TryLoadLevelPack(35));
                Assert.True(Loaded(host, packs, "level_35"));
                Assert.Equal(File.ReadAllBytes(OnServer("levelpack2")), File.ReadAllBytes(Downloaded(host, "levelpack2")));
            }
            // The log was cleared at the start of the second pass, so this removal comes from the
            // changed file.
            Assert.True(host.Logged("Remove #2 pack from device"));
        }

        [Fact]
        public void TheDevButtonLoadsAllPacks_AndARestartResumesWhatWasLeft()
        {
            using var host = new ServiceHost();
            GameObject loadAll = null;
            host.MenuWithButtons(0, s => loadAll = s.Add<UIAllPackLoadButton>("MenuCanvas/AllPacks", "_loadButton", s.Add<Button>("MenuCanvas/AllPacks"),
                "_text", s.Add<Text>("MenuCanvas/AllPacks/Text")).gameObject);
            var packs = host.Resolve<PackManager>();
            // The button is hidden until the dev mode signal below is fired.
            Assert.False(loadAll.activeSelf);
            host.Resolve<SignalBus>().Fire(new DevModeChangedSignal { Flag = true });
            Assert.True(host.RunUntil(() => host.Resolve<NetworkManager>().IsNetworkAviability()));

            // Entering the menu fetched pack 2 ahead; pack 3 is left.
            Program.Click(loadAll);
            Assert.True(packs.IsLoadingAllLevelPacks());
            // Once it is clicked, the button hides again while the packs load.
            Assert.False(loadAll.activeSelf);
            host.Game.Restart();
            packs = host.Resolve<PackManager>();

            // The first frame initializes the collector (the menu, at level 0, drops pack 3 again later).
            EngineLoop.Frame();
            // IsLoadingAllLevelPacks holding after one frame of the new boot shows that the
            // load-all request survived the restart.
            Assert.True(packs.IsLoadingAllLevelPacks());
        }

        [Fact]
        public void ANetworkFailureDuringADownload_ClosesTheLoadingWindowForTheNetworkErrorWindow_AndTheDownloadEndsOnceTheNetworkIsBack()
        {
            using var host = new ServiceHost();
            GameObject previous = PreviousLevelButton(host);
            var packs = host.Resolve<PackManager>();

            // With the server down, the download starts, and the loading window shows, before it
            // fails.
            host.ServerDown();
            DiskUtils.StandInAvailableSpaceOverride = null;
            Program.Click(previous);
            Assert.True(host.Game.IsShown<LoadingPackWindow>());
            Assert.True(host.RunUntil(() => host.Game.IsShown<NetworkErrorWindow>() && !host.Game.IsShown<LoadingPackWindow>()));
            // The window's own check finds the network down.
            Assert.True(host.RunUntil(() => host.Logged("Current network aviability status: False")));
            Assert.True(packs.IsLoadingLevelPack());

            host.ServerUp();
            // Allows up to 40 game seconds for the download to finish once the server is back.
            Assert.True(host.RunUntil(packs.IsLoadedCurrentLevelPack, 40 * 60));
            Assert.False(host.Game.IsShown<NetworkErrorWindow>());
        }

        [Fact]
        public void AFullDiskDuringADownload_ShowsTheSpaceError_AndTheDownloadIsTriedAgain()
        {
            using var host = new ServiceHost();
            var packs = Menu(host);
            // Writing the pack fails as on a full disk.
            Directory.CreateDirectory(Path.GetDirectoryName(Downloaded(host, "levelpack3")));
            // Writes to /dev/full fail with no space left on the device, so the pack written
            // through this link fails as it would on a full disk.
            File.CreateSymbolicLink(Downloaded(host, "levelpack3"), "/dev/full");

            packs.TryLoadLevelPack(65);
            Assert.True(host.RunUntil(() => host.Game.IsShown<GenericErrorWindow>()));
            Assert.True(host.Logged("Need free space on device"));

            // Deleting the link lets the retried download write a normal file.
            File.Delete(Downloaded(host, "levelpack3"));
            Assert.True(Loaded(host, packs, "level_65"));
        }
    }
}
