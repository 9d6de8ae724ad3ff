using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Tests.Support;
using Game.UI.CoinDisplay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menu
{
    public class MenuWidgetTests
    {
        private static Text TextAt(string path) => GameObject.Find(path).GetComponent<Text>();

        [Fact]
        public void CoinDisplay_ShowsTheBalanceAndFollowsIt()
        {
            using GameHost game = MenuScene.Start();

            Assert.Equal("100", TextAt("MenuCanvas/Safe/CoinDisplay/Count").text);
            game.Resolve<CoinManager>().Increase(25);
            Assert.Equal("125", TextAt("MenuCanvas/Safe/CoinDisplay/Count").text);
        }
    }
}
