// The scene table: what each scene the game loads by name holds that the code needs (no scene files exist).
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
                    Object.Instantiate(Resources.Load<GameObject>("MainMenuButtons"));
                    break;
            }
        }

        /// <summary>Hooks the table in and creates the project context from Assets/Resources/ProjectContext.json.</summary>
        public static ProjectContext Boot()
        {
            UnityEngine.SceneManagement.SceneManager.Populate = Populate;
            return ProjectContext.Instance;
        }
    }
}
