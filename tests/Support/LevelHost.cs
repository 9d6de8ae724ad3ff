// Runs a level as the project's own test utilities (src/Tests/Utils) expect: an "InitTest" scene holds the level.
using System;
using System.Linq;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SceneManager.Signals;
using Game.Tests.Utils;
using Player;
using UnityEngine;
using Xunit;
using Zenject;
using PathServiceInstaller = Game.Managers.PathFinding.PathServiceInstaller;
using WayPoint = Game.Managers.PathFinding.WayPoint;

namespace Game.Tests.Support
{
    /// <summary>
    /// A level played in the game's test mode: the scene "InitTestLevel" is active when the project context boots,
    /// so the game binds TestInputManager and its SceneManager switches no scenes; the scene's SceneContext installs
    /// the "GameSceneContext" resource through TestContextInstaller, with TestLevelSettingsProvider (the named
    /// LevelSettings resource) as the ILevelSettingsProvider of the level's LevelSettingsManager.
    ///
    ///   new LevelHost(settings, build)  fresh save folder; build(wayPoints) makes the map before anything wakes:
    ///                                   WayPoint children go under wayPoints (the level's PathServiceInstaller)
    ///   Project, Scene, Resolve&lt;T&gt;()   the containers; Resolve asks the scene container (then the project)
    ///   State, IsShown&lt;T&gt;(), Click&lt;T&gt;(path), RunUntil(cond, frames), ChangeState(state), Signals&lt;T&gt;()   as in GameHost (Host)
    ///   Load(), Play()                  the play button's LevelLoading up to PreGameplay, with the unload of the scene
    ///                                   left (the test mode switches no scene); the loading window's and the briefing's
    ///                                   buttons and a tap, up to Gameplay
    ///   Start(), Playing(settings, build)   Load and Play asserted; a new LevelHost started
    ///   Tap(target)                     a TestInputManager click on the object's place, and a frame
    ///   AutoPlay(frames)                the game's GameSimulationController, ticked each frame until it is done
    /// Map helpers, also for a GameHost level (a "level_N" scene of the player's scene table):
    ///   OnLevelScene(build)             chains build(wayPoints) to the scene table for the level scenes loaded next;
    ///   LoadedLevel()                   the container of the loaded "level_N" scene
    ///   Result(game, n)                 the saved result of level n for the active profile
    ///   Installer&lt;T&gt;()                 an installer asset of the level scenes' context, to change before a level installs
    ///   Point(wayPoints, x, y, links)   a WayPoint linked both ways; Place(resource, x, y) a prefab from Resources
    ///   SmallLevel(wayPoints)           a worker house with one worker, two wood piles (5 wood each) on a path, an exit
    ///   LeftOfTheDoor(wayPoints)        the small level and a way left of the house's door: a fork and an end
    ///   Piles()                         the map's wood piles, nearest to the house first
    /// </summary>
    public sealed class LevelHost : Host
    {
        public const string SceneName = "InitTestLevel";

        public const string Level1 = "LevelSettings/Level1Settings";

        public DiContainer Project { get; }

        public DiContainer Scene { get; }

        public LevelHost(string levelSettings = Level1, Action<Transform> build = null)
        {
            EngineLoop.Reset();
            Application.SetPersistentDataPath(DataPath);
            // The resource's own (empty) waypoint graph is left out: the test's scene holds the level's one.
            SceneContext.ExtraBindingsInstallMethod = container =>
            {
                TestContextInstaller.InstallContext(container, new[] {typeof(PathServiceInstaller)});
                TestContextInstaller.RebindLevelSettingsTo(container, levelSettings);
            };
            SceneContext level = null;
            UnityEngine.SceneManagement.SceneManager.Populate = GameScenes.Populate;
            GameHost.OnScene(name => name == SceneName, scene =>
            {
                level = GameScenes.Context(scene);
                level.ParentNewObjectsUnderSceneContext = true;
                var wayPoints = new GameObject("WayPoints").AddComponent<PathServiceInstaller>();
                level.Installers = level.Installers.Append(wayPoints);
                build?.Invoke(wayPoints.transform);
            });
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneName);
            EngineLoop.Frame();
            Project = ProjectContext.Instance.Container;
            Scene = level.Container;
        }

        public override T Resolve<T>() => Scene.Resolve<T>();

        public bool Load()
        {
            ChangeState(GameState.LevelLoading);
            // Loading a level switches scenes, and the unload makes the window manager forget the windows open at that point
            // (the loading window, which closes itself; left open, it keeps the game paused after any window closes in play).
            Resolve<SignalBus>().Fire(new SceneUnloadSignal());
            return RunUntil(() => State == GameState.PreGameplay, 600);
        }

        public bool Play() => Play(() => ((TestInputManager) Resolve<IInputManager>()).Click(0.1f, new Vector3(-100, -100, 0)));

        public void Start()
        {
            Assert.True(Load());
            Assert.True(Play());
        }

        /// <summary>A new level, as the constructor makes it, started up to Gameplay.</summary>
        public static LevelHost Playing(string levelSettings = Level1, Action<Transform> build = null)
        {
            var level = new LevelHost(levelSettings, build);
            level.Start();
            return level;
        }

        public void Tap(GameObject target)
        {
            ((TestInputManager) Resolve<IInputManager>()).Click(0f, target.transform.position);
            EngineLoop.Frame();
        }

        public bool AutoPlay(int maxFrames)
        {
            var player = Scene.Instantiate<GameSimulationController>();
            player.InjectSceneContext(Scene);
            try
            {
                return RunUntil(() =>
                {
                    player.Tick();
                    return player.IsSimulationFinished();
                }, maxFrames);
            }
            finally
            {
                player.Dispose();
            }
        }

        public static void OnLevelScene(Action<Transform> build)
        {
            GameHost.OnScene(name => name.StartsWith("level_"), scene => build(UnityEngine.Object.FindObjectsOfType<PathServiceInstaller>().First(p => p.gameObject.scene == scene).transform));
        }

        /// <summary>An installer asset of the level scenes' context (Resources/GameSceneContext) as loaded: a change made before a level installs is what it installs.</summary>
        public static T Installer<T>() where T : ScriptableObjectInstaller
        {
            return Resources.Load<GameObject>("GameSceneContext").GetComponent<SceneContext>().ScriptableObjectInstallers.OfType<T>().Single();
        }

        /// <summary>The saved result of level n for the active profile (null before any).</summary>
        public static LevelCompletedManager.LevelInfo Result(Host game, int n)
        {
            var profile = game.Resolve<ISaveManager>().GetActiveStorageReference().DisplayName;
            return game.Resolve<LevelCompletedManager>().GetProfileInfo(profile)?.ProfileData[n];
        }

        public static DiContainer LoadedLevel()
        {
            return UnityEngine.Object.FindObjectsOfType<SceneContext>().Single(c => c.gameObject.scene.name.StartsWith("level_")).Container;
        }

        public static WayPoint Point(Transform wayPoints, float x, float y, params WayPoint[] links)
        {
            var point = new GameObject("WayPoint" + wayPoints.childCount).AddComponent<WayPoint>();
            point.transform.SetParent(wayPoints, false);
            point.transform.position = new Vector3(x, y, 0);
            foreach (WayPoint link in links)
            {
                point.ConnectedWayPoints = point.ConnectedWayPoints.Append(link).ToArray();
                link.ConnectedWayPoints = link.ConnectedWayPoints.Append(point).ToArray();
            }
            return point;
        }

        public static GameObject Place(string resource, float x, float y)
        {
            return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(resource), new Vector3(x, y, 0), Quaternion.identity);
        }

        /// <summary>The small level and a way left of the worker house's door: a fork at (-1.5,-1) and an end at (-3,-1).</summary>
        public static (WayPoint fork, WayPoint end) LeftOfTheDoor(Transform wayPoints)
        {
            SmallLevel(wayPoints);
            WayPoint fork = Point(wayPoints, -1.5f, -1, wayPoints.GetChild(0).GetComponent<WayPoint>());
            return (fork, Point(wayPoints, -3, -1, fork));
        }

        /// <summary>The wood piles of the map, nearest to the worker house first.</summary>
        public static ForwardStateController[] Piles() => UnityEngine.Object.FindObjectsOfType<ForwardStateController>()
            .Where(p => p.GetComponentInChildren<BaseState>(true).name == "Pile").OrderBy(p => p.transform.position.x).ToArray();

        public static void SmallLevel(Transform wayPoints)
        {
            WayPoint door = Point(wayPoints, 0, -1);
            WayPoint second = Point(wayPoints, 4, -1, Point(wayPoints, 2, -1, door));
            Point(wayPoints, 6, -1, second);
            Place("Level/WorkerHouse", 0, 0);
            // The first pile stands on the path to the second one until it is cleared.
            Place("Level/WoodPile", 4, -0.5f);
            Place("Level/WoodPile", 6, -0.5f);
            new GameObject("Exit") {tag = "Finish"}.transform.position = new Vector3(8, -1, 0);
        }
    }
}
