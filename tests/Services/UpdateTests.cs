/*
 * Tests UpdateManager's minimum-version check. The version is set through VersionManagerInstaller
 * before start, and the server's minimum is found or not depending on the pack server address.
 */
using Game.Managers.NetworkManager;
using Game.Managers.PackManager;
using Game.Managers.UpdateManager;
using Game.Managers.VersionManager;
using Game.UI.Buttons;
using Game.UI.Windows.UpdateWindow;
using Player;
using Xunit;

namespace Game.Tests.Services
{
    public class UpdateTests
    {
        private static ServiceHost Host(string version, string packPath = "levelpacks/")
        {
            return new ServiceHost(configure: () =>
            {
                PackServer.Installer<VersionManagerInstaller>().Version.Version = version;
                var packs = PackServer.Installer<PackManagerInstaller>();
                // An empty packPath drops the levelpacks/ segment from the pack server address, so
                // the minimum version cannot be found on the server.
                packs.UrlPackServer = packs.UrlPackServer.Replace("levelpacks/", packPath);
            });
        }

        [Fact]
        public void AVersionOlderThanTheServerMinimum_NeedsAnUpdate_WhichThePreviousLevelButtonAsksFor()
        {
            using var host = Host("0.9.0");
            UIPreviousLevelButton previous = host.MenuWithButtons(5);

            Assert.True(host.RunUntil(host.Resolve<UpdateManager>().IsNeedToUpdate));
            Program.Click(previous.gameObject);
            Assert.True(host.Game.IsShown<UpdateWindow>());
        }

        [Theory]
        [InlineData("1.0.0", "levelpacks/")]
        [InlineData("0.9", "levelpacks/")]
        [InlineData("0.9.0", "")]
        public void TheSameVersion_OneOfAnotherShape_OrNoMinimumOnTheServer_NeedsNoUpdate(string version, string packPath)
        {
            using var host = Host(version, packPath);
            Assert.True(host.RunUntil(host.Resolve<NetworkManager>().IsNetworkAviability));

            // 120 more frames give the check time to run, so a false result below is not just an
            // unfinished check.
            host.Game.RunUntil(() => false, 120);

            Assert.False(host.Resolve<UpdateManager>().IsNeedToUpdate());
            // The missing-minimum log line appears exactly when the address was altered.
            Assert.Equal(packPath == "", host.Logged("Minimum version info not found on server."));
        }
    }
}
