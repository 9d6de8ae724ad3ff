// The menu scene's objects for the tests: the menu canvas with its widgets and the menu buttons, with the installers and ids the scripts look up.
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Buttons;
using Game.UI.ChapterContainer;
using Game.UI.CoinDisplay;
using Game.UI.CounterLife;
using Game.UI.LevelChest;
using Game.UI.LifeTimer;
using Game.UI.LogoLoader;
using Game.UI.MainMenu;
using Game.UI.RestoreLifeButton;
using Game.UI.StarChest;
using Game.UI.SubCanvas;
using Game.UI.Wallpapers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Menu
{
    /// <summary>
    /// Start and On register Build for every later load of the scene named menu, and Complete
    /// writes progress through LevelCompletedManager.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>The chapter button of the player's table (Assets/Resources/Scenes/MenuChapter).</summary>
        public const string Chapter = "MenuChapter(Clone)/Chapter";

        /// <summary>A blank sprite standing in for missing art.</summary>
        public static Sprite Sprite(string name)
        {
            // A 1x1 texture is enough for components that only need a sprite; the name lets tests
            // tell the sprites apart, as the background check does with Desert.
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>Boots the game with the menu scene built, past the first-launch profile window, and runs it until the menu scene is up; prepare runs once the managers are up, before the menu loads; configure as GameHost's.</summary>
        public static GameHost Start(System.Action<GameHost> prepare = null, System.Action configure = null)
        {
            var game = new GameHost(configure);
            // One frame brings the managers up before prepare uses them, and On registers the
            // builder before the menu loads; the assertion fails if the canvas never appears
            // within RunUntil's limit.
            EngineLoop.Frame();
            prepare?.Invoke(game);
            On(game);
            Xunit.Assert.True(game.RunUntil(() => GameObject.Find("MenuCanvas") != null));
            return game;
        }

        /// <summary>Past the first launch's profile window, the menu scenes loaded from now on get the menu tests' objects, and more if given.</summary>
        public static void On(GameHost game, System.Action<TestScene> more = null)
        {
            // The first_start_app flag in common storage is what keeps the first-launch profile
            // window away.
            game.Resolve<ISaveManager>().GetCommonStorage().Set("first_start_app", true);
            TestScene.On("menu", s =>
            {
                // Build runs first, so more can add or bind objects on top of the standard menu.
                Build(s);
                more?.Invoke(s);
            });
        }

        /// <summary>Levels from up to to completed by the first launch's profile, with that many stars each.</summary>
        public static void Complete(GameHost game, int from, int to, int stars = 2)
        {
            // from is inclusive and to is exclusive: (0, 2) completes levels 0 and 1. Every level
            // gets the same star count and the same fixed remaining arguments.
            for (int level = from; level < to; level++) game.Resolve<LevelCompletedManager>().LevelCompleted(level, stars, 100, "Player", 60);
        }

        public static void Build(TestScene s)
        {
            // The canvas is bound so scripts can inject it, and the sub canvas is bound under the
            // id MenuCanvas.
            s.Bind(s.Add<Canvas>("MenuCanvas"));
            s.Bind(s.Add<UISubCanvas>("MenuCanvas"), "MenuCanvas");

            s.Installer<MenuBackgroundInstaller>();
            // Two pairs of 15 levels each, Meadow then Desert; the map tests expect Desert after
            // 20 completed levels.
            s.Add<MenuBackground>("MenuCanvas/MenuBackground", "_image", s.Add<Image>("MenuCanvas/MenuBackground"),
                "_settings", new MenuBackground.Settings { PairList = new List<MenuBackground.Pair>
                {
                    new MenuBackground.Pair { Image = Sprite("Meadow"), Count = 15 },
                    new MenuBackground.Pair { Image = Sprite("Desert"), Count = 15 }
                } });

            s.Installer<UICoinDisplayInstaller>();
            s.Add<UICoinDisplay>("MenuCanvas/Safe/CoinDisplay", "_coinsTextField", s.Add<Text>("MenuCanvas/Safe/CoinDisplay/Count"),
                "_coinsAddButton", s.Add<Button>("MenuCanvas/Safe/CoinDisplay/Add"), "_coinsBuyButton", s.Add<Button>("MenuCanvas/Safe/CoinDisplay/Buy"));

            s.Installer<UILevelChestInstaller>();
            // Both chests get the same field set from Chest; the star chest also gets its Fill
            // image.
            Chest<UILevelChest>(s, "MenuCanvas/Safe/LevelChest");
            s.Installer<UIStarChestInstaller>();
            Chest<UIStarChest>(s, "MenuCanvas/Safe/StarChest", "Fill", s.Add<Image>("MenuCanvas/Safe/StarChest/Fill"));

            // Counter and timer share the LifeCounter object; the two restore buttons are bound
            // under the ids RestoreButton and RestoreButton2.
            s.Add<UICounterLife>("MenuCanvas/Safe/LifeCounter", "_countLifeText", s.Add<Text>("MenuCanvas/Safe/LifeCounter/Count"),
                "_infinityIcon", s.At("MenuCanvas/Safe/LifeCounter/Infinity"));
            s.Add<UILifeTimer>("MenuCanvas/Safe/LifeCounter", "_timer", s.Add<Text>("MenuCanvas/Safe/LifeCounter/Timer"),
                "_full", s.Add<Text>("MenuCanvas/Safe/LifeCounter/Full"));
            s.Bind(s.Add<Button>("MenuCanvas/Safe/LifeCounter/Restore"), "RestoreButton");
            s.Bind(s.Add<Button>("MenuCanvas/Safe/LifeCounter/Plus"), "RestoreButton2");
            s.Add<UIRestoreLifeButton>("MenuCanvas/Safe/LifeCounter");

            // The ids under which the previous-level button's button, number text and star rects
            // are bound.
            s.Bind(s.Add<Button>("MenuCanvas/PreviousLevel"), "PreviousLevel");
            s.Bind(s.Add<Text>("MenuCanvas/PreviousLevel/Number"), "PreviousLevelNumber");
            s.Bind((RectTransform)s.At("MenuCanvas/PreviousLevel/Star").transform, "PreviousStar");
            s.Bind((RectTransform)s.At("MenuCanvas/PreviousLevel/StarBack").transform, "PreviousStarBack");
            s.Bind(s.Add<UIPreviousLevelButton>("MenuCanvas/PreviousLevel"));

            Carousel(s);

            // The player's table gives the menu its Chapter, Profile and Settings buttons.
            s.Add<Button>("MenuCanvas/Achievements");
            s.Add<UiAchievementsButton>("MenuCanvas/Achievements");
            s.Add<Button>("MenuCanvas/LeaderBoard");
            s.Add<UILeaderBoardButton>("MenuCanvas/LeaderBoard");
            s.Add<Button>("MenuCanvas/Wallpapers");
            s.Add<UIBonusButton>("MenuCanvas/Wallpapers", "BonusText", s.Add<Text>("MenuCanvas/Wallpapers/Text"));
            s.Bind(s.Add<Button>("MenuCanvas/Exit"), "ExitButton");
            // interfaces: true also binds the exit button under its interfaces.
            s.Bind(s.Add<UIExitButton>("MenuCanvas/Exit"), interfaces: true);
            s.Bind(s.Add<Button>("MenuCanvas/Difficulty"), "DifficultyButton");
            s.Bind(s.Add<Image>("MenuCanvas/Difficulty/Icon"), "DifficultyImage");
            s.Add<UIDifficultyButton>("MenuCanvas/Difficulty", "Hard", Sprite("Hard"), "Challenge", Sprite("Challenge"), "Relax", Sprite("Relax"));
            s.Bind(s.Add<Button>("MenuCanvas/Market"));
            s.Add<UIMarketButton>("MenuCanvas/Market");
            // Field names are passed exactly as the component declares them.
            s.Add<UICabinetButton>("MenuCanvas/Cabinet", "_сabinetButton", s.Add<Button>("MenuCanvas/Cabinet"), "_сabinetText", s.Add<Text>("MenuCanvas/Cabinet/Text"));

            // RandomLevel and the Dev buttons are always built; the tests find them only while dev
            // mode is on.
            s.Add<UIRandomLevelButton>("MenuCanvas/RandomLevel", "_playButton", s.Add<Button>("MenuCanvas/RandomLevel"), "_text", s.Add<Text>("MenuCanvas/RandomLevel/Text"));
            s.Add<UIGetGemsButton>("MenuCanvas/Dev/Gems", "_button", s.Add<Button>("MenuCanvas/Dev/Gems"), "_text", s.Add<Text>("MenuCanvas/Dev/Gems/Text"));
            s.Add<UIDevStarsButton>("MenuCanvas/Dev/Stars", "_button", s.Add<Button>("MenuCanvas/Dev/Stars"), "_text", s.Add<Text>("MenuCanvas/Dev/Stars/Text"));
            s.Add<UISwitchLanguageButton>("MenuCanvas/Dev/Language", "_button", s.Add<Button>("MenuCanvas/Dev/Language"), "_text", s.Add<Text>("MenuCanvas/Dev/Language/Text"));
            s.Add<UiGameLogo>("MenuCanvas/Logo", "MainLogoImage", s.Add<Image>("MenuCanvas/Logo"), "LogoRibbonImage", s.Add<Image>("MenuCanvas/Logo/Ribbon"));
        }

        /// <summary>The chapter carousel: a cover per chapter with its clips, and the forward and backward buttons.</summary>
        private static void Carousel(TestScene s)
        {
            // Five covers, numbered 0 to 4, each with its own Animation.
            for (int chapter = 0; chapter < 5; chapter++)
            {
                string path = "MenuCanvas/Chapters/Chapter" + chapter;
                // Three named clips with their serialized length set to 0.5, so the carousel can
                // play them by name.
                var clips = new[] { "RightDownloadChapters", "LeftUploadChapters", "FloatChapter" }.Select(name =>
                {
                    var clip = TestScene.Set(new AnimationClip(), "m_Length", 0.5f);
                    clip.name = name;
                    return clip;
                }).ToArray();
                // Clips go in through the serialized fields, with autoplay off.
                s.Add<Animation>(path, "m_Clips", clips, "m_PlayAutomatically", false);
                s.Bind(s.Add<ChapterCover>(path, "Number", chapter, "Cover", s.Add<Image>(path + "/Cover"), "Lock", s.Add<Image>(path + "/Lock")));
            }
            Button forward = s.Add<Button>("MenuCanvas/Chapters/Forward");
            Button backward = s.Add<Button>("MenuCanvas/Chapters/Backward");
            s.Bind(s.Add<UISwitchChapterButton>("MenuCanvas/Chapters/Forward", "Button", forward, "Mode", UISwitchChapterButton.eMode.Forward));
            s.Bind(s.Add<UISwitchChapterButton>("MenuCanvas/Chapters/Backward", "Button", backward, "Mode", UISwitchChapterButton.eMode.Backward));
            // The container gets both switch buttons and is bound with its interfaces.
            s.Bind(s.Add<ChapterContainer>("MenuCanvas/Chapters", "ChapterButtons", new[] { forward, backward }), interfaces: true);
        }

        /// <summary>
        /// Adds T with the seven fields every chest has, each backed by a child object, then
        /// applies any extra name and value pairs from more before returning the chest.
        /// </summary>
        private static T Chest<T>(TestScene s, string path, params object[] more) where T : Component
        {
            T chest = s.Add<T>(path, "Close", s.Add<Image>(path + "/Close"), "Count", s.Add<Text>(path + "/Count"), "Light", s.At(path + "/Light"),
                "Open", s.At(path + "/Open"), "OpenButton", s.Add<Button>(path + "/OpenButton"), "PopupButton", s.Add<Button>(path + "/PopupButton"),
                "Raycast", s.Add<Image>(path + "/Raycast"));
            return TestScene.Set(chest, more);
        }
    }
}
