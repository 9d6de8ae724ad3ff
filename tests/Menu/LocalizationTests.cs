/*
 * Checks the localization system. The menu takes its language from the process UI culture at
 * start. The dev Language button flips between ru and en, updating a menu text live and sending
 * one change signal per press. Key lookup fills in arguments, returns unknown keys unchanged and
 * ignores a language with no asset.
 */
using System.Globalization;
using Game.Helpers.Signals;
using Game.Systems.LocalizationSystem;
using Game.Tests.Support;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Menu
{
    public class LocalizationTests
    {
        /// <summary>
        /// Read from the menu scene on every access, so it always shows the current language.
        /// </summary>
        private static string Chapters => GameObject.Find(MenuScene.Chapter + "/Text").GetComponent<Text>().text;

        [Fact]
        public void TheMenu_StartsInTheSystemLanguage_AndTheDevSwitchChangesItLive()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // Set before the host starts so the language is taken from it; the previous culture is
            // put back in finally because the setting belongs to the running thread.
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            try
            {
                using GameHost game = MenuScene.Start();
                var localization = game.Resolve<LocalizationSystem>();
                var changes = 0;
                // Counts change signals so each press can be checked to send exactly one.
                game.Resolve<SignalBus>().Subscribe<LocalizationChangedSignal>(() => changes++);
                Assert.Equal("ru", localization.CurrentLocalization());
                Assert.Equal("Главы", Chapters);
                // Dev mode brings up the Language button.
                game.Resolve<SignalBus>().Fire(new DevModeChangedSignal { Flag = true });

                Program.Click(GameObject.Find("MenuCanvas/Dev/Language"));
                // One press gives en, the English label and one change signal; the second press
                // returns to ru with two.
                Assert.Equal(("en", "Chapters", 1), (localization.CurrentLocalization(), Chapters, changes));
                Program.Click(GameObject.Find("MenuCanvas/Dev/Language"));
                Assert.Equal(("ru", "Главы", 2), (localization.CurrentLocalization(), Chapters, changes));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void Texts_AreFoundByKey_WithTheirArguments_AndAMissingKeyShowsItself()
        {
            using var game = new GameHost();
            // One frame lets the host finish starting before the system is resolved.
            EngineLoop.Frame();
            var localization = game.Resolve<LocalizationSystem>();
            Assert.Equal("en", localization.CurrentLocalization());

            // The argument 10 fills the key's placeholder.
            Assert.Equal("Level 10", localization._("ui.window.chest.needlevel", "10"));
            // A missing key comes back as the key itself.
            Assert.Equal("no.such.key", localization._("no.such.key"));
            // Selecting de leaves the language at en, while ru below does switch.
            localization.SelectAsset("de");
            Assert.Equal("en", localization.CurrentLocalization());
            localization.SelectAsset("ru");
            Assert.Equal("Уровень 10", localization._("ui.window.chest.needlevel", "10"));
        }
    }
}
