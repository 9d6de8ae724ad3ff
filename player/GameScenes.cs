// The scene table: what each scene the game loads by name holds that the code needs (no scene files exist).
using System.Linq;
using Game.Managers.ComicsManager;
using Game.UI.ComicsSwitcher;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Player
{
    public static class GameScenes
    {
        /// <summary>Hooked to SceneManager.Populate: every scene gets a SceneContext, and a few get the scripts that move the game on.</summary>
        public static void Populate(Scene scene)
        {
            // A level's SceneContext comes with the level installers (Assets/Resources/GameSceneContext); no map objects are written.
            if (scene.name.StartsWith("level_")) Object.Instantiate(Resources.Load<GameObject>("GameSceneContext"));
            else new GameObject("SceneContext").AddComponent<SceneContext>();
            switch (scene.name)
            {
                case "splash":
                    new GameObject("splash").AddComponent<Image>();
                    new GameObject("SplashPlayer").AddComponent<SplashPlayer>();
                    break;
                case "menu":
                    var menu = new GameObject("MainMenu");
                    var animation = menu.AddComponent<MainMenuAnimation>();
                    animation._MenuCanvasGroup = menu.AddComponent<CanvasGroup>();
                    animation.MenuAnimator = menu.AddComponent<Animator>();
                    animation.MenuAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("MainMenuAnimator");
                    Add(scene, "MainMenuButtons");
                    Add(scene, "Scenes/MenuChapter");
                    break;
            }
            // A chapter's map; a comic (no pictures: it goes straight on to what follows it in the game's comics settings).
            if (scene.name.StartsWith("map_")) Add(scene, "Scenes/Map");
            if (scene.name.StartsWith("comics_"))
            {
                var comics = Add(scene, "Scenes/Comics").GetComponent<ComicsSwitcher>();
                comics.ComicsKey = scene.name;
                comics.NextLevel = ProjectContext.Instance.Container.Resolve<ComicsManager>().GetComicsForChapter(int.Parse(scene.name.Substring(7)))?.LevelAfterPlay ?? -1;
            }
        }

        /// <summary>A scene prefab of Assets/Resources/Scenes; its SceneBindings join the installers of the scene's context.</summary>
        private static GameObject Add(Scene scene, string prefab)
        {
            GameObject instance = Object.Instantiate(Resources.Load<GameObject>(prefab));
            SceneContext context = Context(scene);
            context.Installers = context.Installers.Concat(instance.GetComponents<MonoInstaller>());
            return instance;
        }

        /// <summary>The scene's SceneContext, which the table gives every scene.</summary>
        public static SceneContext Context(Scene scene) => Object.FindObjectsOfType<SceneContext>().First(c => c.gameObject.scene == scene);

        /// <summary>Hooks the table in and creates the project context from Assets/Resources/ProjectContext.json.</summary>
        public static ProjectContext Boot()
        {
            UnityEngine.SceneManagement.SceneManager.Populate = Populate;
            return ProjectContext.Instance;
        }
    }
}
