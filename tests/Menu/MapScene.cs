// The map scenes' objects for the tests (map_0, map_1...), beside the table's play and menu buttons: the first stands of the chapter, the comic stand, the chapter and puzzle buttons.
using Game.Managers.GameManager;
using Game.UI.Buttons;
using Game.UI.LevelButton;
using Game.UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Menu
{
    public static class MapScene
    {
        /// <summary>The play and menu buttons of the player's table (Assets/Resources/Scenes/Map).</summary>
        public const string Play = "Map(Clone)/Play", Menu = "Map(Clone)/Menu";

        /// <summary>Builds map_{chapter} each time the game loads it, with stands for the first levels of the chapter.</summary>
        public static void On(int chapter, int stands = 4)
        {
            TestScene.On("map_" + chapter, s => Build(s, chapter, stands));
        }

        public static void Build(TestScene s, int chapter, int stands)
        {
            RectTransform content = (RectTransform)s.At("MapCanvas/Scroll/Content").transform;
            content.sizeDelta = new Vector2(4000, 800);
            s.Bind(s.Add<UIScrollContent>("MapCanvas/Scroll", "Content", content, "ScrollRect", s.Add<ScrollRect>("MapCanvas/Scroll")));
            for (int i = 0; i < stands; i++)
            {
                int level = chapter * 15 + i;
                string path = "MapCanvas/Scroll/Content/Level" + level;
                ((RectTransform)s.At(path).transform).anchoredPosition = new Vector2(300 * i, 0);
                s.Bind(s.Add<UILevelButton>(path, "Button", s.Add<Button>(path), "Current", s.Add<Image>(path + "/Current"), "Enable", s.Add<Image>(path + "/Enable"),
                    "Hero", s.Add<Image>(path + "/Hero"), "Number", s.Add<Text>(path + "/Number"), "Level", level), interfaces: true);
            }
            string comics = "MapCanvas/Scroll/Content/Comics" + chapter;
            s.Add<Image>(comics + "/Button");
            s.Bind(s.Add<UIComicsButton>(comics, "_button", s.Add<Button>(comics + "/Button"), "_current", s.Add<Image>(comics + "/Current"),
                "_hero", s.Add<Image>(comics + "/Hero"), "_image", s.Add<Image>(comics + "/Image"), "_lockImage", s.Add<Image>(comics + "/Lock"),
                "_number", s.Add<Text>(comics + "/Number"), "Comics", chapter), interfaces: true);

            s.Add<UILevelSwitch>("MapCanvas/LevelSwitch");
            Switch(s, "MapCanvas/NextChapter", UIChapterMapSwitchButton.eMode.Forward);
            Switch(s, "MapCanvas/PreviousChapter", UIChapterMapSwitchButton.eMode.Backward);
            s.Add<Button>("MapCanvas/Puzzle");
            s.Bind(s.Add<UIPuzzleButton>("MapCanvas/Puzzle"), interfaces: true);
        }

        private static void Switch(TestScene s, string path, UIChapterMapSwitchButton.eMode mode)
        {
            s.Bind(s.Add<UIChapterMapSwitchButton>(path, "Button", s.Add<Button>(path), "ChapterText", s.Add<Text>(path + "/Text"), "Mode", mode));
        }

        /// <summary>The first chapter's map, reached as the chapter button reaches it (first launch, comic seen).</summary>
        public static Support.GameHost Start(int chapter = 0, System.Action<Support.GameHost> prepare = null)
        {
            Support.GameHost game = MenuScene.Start(prepare);
            On(chapter);
            var saves = game.Resolve<Game.Managers.SaveManager.Interfaces.ISaveManager>();
            saves.GetCommonStorage().SetFirstEvent();
            saves.GetActiveStorage().SetFirstEvent();
            saves.GetActiveStorage().SetCurrentChapter(chapter);
            saves.GetActiveStorage().SetCurrentComics(-1);
            Player.Program.Click(GameObject.Find(MenuScene.Chapter));
            Xunit.Assert.True(game.RunUntil(() => GameObject.Find(MapScene.Play) != null));
            return game;
        }
    }
}
