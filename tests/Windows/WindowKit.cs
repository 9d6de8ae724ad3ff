// Shared steps of the window tests: a booted game with a first profile made through the windows.
using Game.Tests.Support;
using Game.UI.Windows;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.ProfileWindow;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Windows
{
    internal static class WindowKit
    {
        /// <summary>Boots, names the first profile in the create window, accepts the difficulty, and waits until the menu has no window open or fading out.</summary>
        public static GameHost AtMenu(string profile = "Ann")
        {
            var game = new GameHost();
            Assert.True(game.RunUntil(() => game.IsShown<CreateProfileWindow>()));
            game.Find<CreateProfileWindow>("Name").GetComponent<InputField>().text = profile;
            game.Click<CreateProfileWindow>("Create");
            game.Click<DifficultySwitchWindow>("Ok");
            Assert.True(game.RunUntil(() => game.Windows().OpenedWindows.Count == 0));
            game.Settle();
            return game;
        }

        public static WindowManager Windows(this GameHost game) => game.Resolve<WindowManager>();

        /// <summary>The text of a Text child of a registered window.</summary>
        public static string Text<T>(this GameHost game, string path) where T : UnityEngine.MonoBehaviour, Game.UI.Windows.Interfaces.IWindow => game.Find<T>(path).GetComponent<Text>().text;

        /// <summary>Runs the half second that window fades take.</summary>
        public static void Settle(this GameHost game) => game.RunUntil(() => false, 60);
    }
}
