using Game.Managers.GameManager;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Sdk
{
    internal static class MenuBoot
    {
        /// <summary>A booted game that has reached the menu (the SDKs are started on the way).</summary>
        public static GameHost Start()
        {
            var game = new GameHost();
            Assert.True(game.RunUntil(() => game.State == GameState.Menu));
            return game;
        }
    }
}
