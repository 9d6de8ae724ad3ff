// A level tutorial as a scene holds one: a PlayMakerFSM of the game's actions on an object with FSMMap, its GameObjectContext and FSMInstaller.
using System;
using System.Linq;
using Game.FSMCustom;
using Game.Managers.TutorialRecordManager;
using Game.Tests.Support;
using Game.Managers.SaveManager.Interfaces;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Game.Tests.Tutorial
{
    internal static class TutorialKit
    {
        /// <summary>A LevelHost build step: the map, then the tutorial object whose FSM the graph step fills.</summary>
        public static Action<Transform> With(Action<Transform> map, Action<Fsm> graph)
        {
            return wayPoints =>
            {
                map?.Invoke(wayPoints);
                var tutorial = new GameObject("Tutorial");
                graph(tutorial.AddComponent<PlayMakerFSM>().Fsm);
                tutorial.AddComponent<FSMMap>();
                tutorial.AddComponent<GameObjectContext>();
                tutorial.AddComponent<FSMInstaller>();
            };
        }

        /// <summary>A build step whose install step runs on the level scene's container just before the level's installers.</summary>
        public static Action<Transform> BeforeInstall(Action<DiContainer> install, Action<Transform> build)
        {
            return wayPoints =>
            {
                Action<DiContainer> installers = SceneContext.ExtraBindingsInstallMethod;
                SceneContext.ExtraBindingsInstallMethod = container =>
                {
                    install(container);
                    installers?.Invoke(container);
                };
                build(wayPoints);
            };
        }

        /// <summary>A build step: the profile stands at level n when the level scene installs, as the map's level button leaves it.</summary>
        public static Action<Transform> AtLevel(int n, Action<Transform> build) => BeforeInstall(container => container.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(n), build);

        /// <summary>The tutorial recorder's installer asset, as the level scenes install it (its fields may be set before the level installs).</summary>
        public static TutorialRecordManagerInstaller Recorder => LevelHost.Installer<TutorialRecordManagerInstaller>();

        /// <summary>
        /// The small level with its piles named NearPile and FarPile, the level's puzzle part over the path, the guide button
        /// and the recorded-move arrows (scene objects of a level).
        /// </summary>
        public static void RecordedLevel(Transform wayPoints)
        {
            LevelHost.SmallLevel(wayPoints);
            (Piles()[0].name, Piles()[1].name) = ("NearPile", "FarPile");
            LevelHost.Place("Level/PuzzlePart", 2, 1);
            LevelHost.Place("Level/GuideButton", 0, 4);
            LevelHost.Place("Level/RecArrows", -2, 3);
        }

        /// <summary>LevelHost.LeftOfTheDoor with a second end at (-1.5,y).</summary>
        public static void LeftOfTheDoor(Transform wayPoints, float y) => LevelHost.Point(wayPoints, -1.5f, y, LevelHost.LeftOfTheDoor(wayPoints).fork);

        /// <summary>The wood piles of the map, nearest to the worker house first.</summary>
        public static GameObject[] Piles() => LevelHost.Piles().Select(p => p.gameObject).ToArray();

        /// <summary>The active state of the level's tutorial FSM.</summary>
        public static string Step => UnityEngine.Object.FindObjectOfType<PlayMakerFSM>().ActiveStateName;
    }
}
