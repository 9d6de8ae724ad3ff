/*
 * Checks how NetworkManager decides whether the network is available. Each test runs a ServiceHost
 * whose server can be set up or down. A check is counted by its log line; a failed check is
 * repeated every 30 seconds, and the network error window in the menu closes once a check succeeds
 * again.
 */
using System.Linq;
using Game.Managers.NetworkManager;
using Game.UI.Windows.NetworkErrorWindow;
using Game.UI.Windows.ProfileWindow;
using Xunit;
using Zenject;

namespace Game.Tests.Services
{
    public class NetworkTests
    {
        /// <summary>
        /// Prefix of the log line written at the start of every check.
        /// </summary>
        private const string Check = "Start check network on url";

        /// <summary>
        /// Counts the checks logged so far.
        /// </summary>
        private static int Checks(ServiceHost host) => host.Log.Count(line => line.StartsWith(Check));

        [Fact]
        public void NetworkIsDownOnAConnectionError_AndCheckedAgainEvery30Seconds()
        {
            using var host = new ServiceHost(up: false);
            var network = host.Resolve<NetworkManager>();
            Assert.True(host.RunUntil(() => host.Logged("Current network aviability status: False")));
            Assert.False(network.IsNetworkAviability());

            host.ServerUp();
            // 29 * 60 frames stays short of the 30-second interval, so there is no second check
            // yet.
            host.Game.RunUntil(() => false, 29 * 60);
            Assert.Equal(1, Checks(host));
            Assert.False(network.IsNetworkAviability());

            // The next check comes within two more minutes and finds the server up.
            Assert.True(host.RunUntil(network.IsNetworkAviability, 2 * 60));
            Assert.Equal(2, Checks(host));
        }

        [Fact]
        public void AnHttpErrorAnswer_StillCountsAsNetwork()
        {
            // Sends checks to a missing path on the pack server, so the server answers with an
            // HTTP error.
            using var host = new ServiceHost(configure: () =>
                Player.PackServer.Installer<Game.Managers.PackManager.PackManagerInstaller>().UrlPackServer += "missing/");

            Assert.True(host.RunUntil(host.Resolve<NetworkManager>().IsNetworkAviability));
        }

        [Fact]
        public void ANetworkErrorInTheMenu_ShowsTheWindow_WhoseCheckClosesItOnceTheNetworkIsBack()
        {
            using var host = new ServiceHost();
            var network = host.Resolve<NetworkManager>();
            var signals = host.Resolve<SignalBus>();
            // An error fired before the menu is shown marks the network down but opens no window.
            signals.Fire(new NetworkErrorSignal());
            Assert.False(network.IsNetworkAviability());
            Assert.False(host.Game.IsShown<NetworkErrorWindow>());
            // A later check brings the network back by the time the profile window is shown.
            Assert.True(host.RunUntil(() => host.Game.IsShown<CreateProfileWindow>() && network.IsNetworkAviability()));

            host.ServerDown();
            signals.Fire(new NetworkErrorSignal());
            // In the menu the same signal opens NetworkErrorWindow.
            Assert.True(host.Game.IsShown<NetworkErrorWindow>());
            int checks = Checks(host);
            // The window starts a check within 10 frames, and the down server makes it fail.
            Assert.True(host.RunUntil(() => host.Logged("Current network aviability status: False") && Checks(host) > checks, 10));

            host.ServerUp();
            // Once the server is up, a later check closes the window within 31 seconds of frames.
            Assert.True(host.RunUntil(() => !host.Game.IsShown<NetworkErrorWindow>(), 31 * 60));
            Assert.True(network.IsNetworkAviability());
        }
    }
}
