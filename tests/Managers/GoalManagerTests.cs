/*
 * Runs the game's goal, resource, level-settings and save installers together in a hand-built
 * container and checks how count goals follow the resources pushed into ResourceManager. Each test
 * calls BuildLevel with the start wood and the goal definitions. It then initializes
 * LevelSettingsManager, ResourceManager and GoalManager in a chosen order, pushes resources and
 * compares the goal signals collected in _fired. Saves go to a temporary folder per instance that
 * Dispose removes; xUnit makes a new instance for each test, so each test has its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.GoalManager;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.PackManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.FileManager;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Managers.VersionManager;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Managers
{
    public class GoalManagerTests : IDisposable
    {
        /// <summary>
        /// WoodGoal needs 10 wood and GoldGoal 3 gold; the icon value is what Goal and TakeFired
        /// use to tell the goals apart.
        /// </summary>
        private const string WoodGoal = "type=count\nresource=Wood\ncount=10\nicon=wood\nguids=";
        private const string GoldGoal = "type=count\nresource=gold\ncount=3\nicon=gold";

        private readonly string _saveFolder = Path.Combine(Path.GetTempPath(), "goal-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<object> _fired = new List<object>();
        private DiContainer _container;

        /// <summary>
        /// Returns the same LevelSettings for every request, whatever level number is asked for,
        /// and calls back at once.
        /// </summary>
        private class LevelSettingsSource : ILevelSettingsProvider
        {
            private readonly LevelSettings _settings;

            public LevelSettingsSource(LevelSettings settings)
            {
                _settings = settings;
            }

            public void GetLevelSettings(int level, Action<LevelSettings> callback)
            {
                callback(_settings);
            }
        }

        public void Dispose()
        {
            // The persistent data path is reset so a later test does not write into the folder
            // deleted next.
            Application.SetPersistentDataPath(null);
            if (Directory.Exists(_saveFolder)) Directory.Delete(_saveFolder, true);
        }

        /// <summary>
        /// A level container built from the game's installers for goals, resources, level settings
        /// and saves, with the signals the other installers declare.
        /// </summary>
        private void BuildLevel(int woodOnStart, params string[] goalDefinitions)
        {
            EngineLoop.Reset();
            Application.SetPersistentDataPath(_saveFolder);

            _container = new DiContainer();
            // Zenject's SignalBus requires a signal to be declared before it is subscribed or
            // fired, so the signals that other installers would declare are declared here.
            SignalBusInstaller.Install(_container);
            _container.Bind<DisposableManager>().AsSingle();
            _container.DeclareSignal<GoalCreatedSignal>();
            _container.DeclareSignal<AllGoalsCompletedSignal>();
            _container.DeclareSignal<HighlightGoalsSignal>();
            _container.DeclareSignal<LevelSettingsInitializedSignal>();
            _container.DeclareSignal<LevelSettingsUpdatedSignal>();
            _container.DeclareSignal<LoadedLevelPackSignal>();
            _container.DeclareSignal<AchievementProgressedSignal>();

            var settings = ScriptableObject.CreateInstance<LevelSettings>();
            settings.GoalDefinitions = goalDefinitions;
            settings.ResourcesOnStart = new[] {new ResourceStack {ResourceType = EResourceType.Wood, ResourceCount = woodOnStart}};
            _container.BindInstance<ILevelSettingsProvider>(new LevelSettingsSource(settings));
            // GameManager is bound as null, and RemoteSettingsManager is built with null services
            // and only a version.
            _container.BindInstance<Game.Managers.GameManager.GameManager>(null);
            _container.BindInstance(new Game.Managers.RemoteSettingsManager.RemoteSettingsManager(null, null, null, null,
                new VersionManagerInstaller.GameVersion {Version = "1.0.0"}));

            // Saves go into a saves folder inside the temporary persistent data path.
            var saveInstaller = ScriptableObject.CreateInstance<SaveManagerInstaller>();
            saveInstaller.FileSettings = new FileSaveManager.Settings {FolderName = "saves"};
            Install(saveInstaller);
            Install(ScriptableObject.CreateInstance<LevelSettingsManagerInstaller>());
            Install(ScriptableObject.CreateInstance<ResourceManagerInstaller>());
            Install(ScriptableObject.CreateInstance<GoalManagerInstaller>());

            var signalBus = _container.Resolve<SignalBus>();
            signalBus.Subscribe<GoalCreatedSignal>(s => _fired.Add(s));
            signalBus.Subscribe<GoalProgressUpdated>(s => _fired.Add(s));
            signalBus.Subscribe<GoalCompleteSignal>(s => _fired.Add(s));
            signalBus.Subscribe<AllGoalsCompletedSignal>(s => _fired.Add(s));
        }

        /// <summary>
        /// Installers are ScriptableObjects, so their fields are injected from the container before
        /// InstallBindings runs.
        /// </summary>
        private void Install(ScriptableObjectInstaller installer)
        {
            _container.Inject(installer);
            installer.InstallBindings();
        }

        private void Push(EResourceType type, int count)
        {
            _container.Resolve<ResourceManager>().Push(new[] {new ResourceStack {ResourceType = type, ResourceCount = count}});
        }

        private IGoal Goal(string icon)
        {
            return _container.Resolve<GoalManager>().GetAllGoals().Single(g => g.GetGoalIcon() == icon);
        }

        /// <summary>
        /// Turns each collected signal into its type name without the word Signal, followed by the
        /// goal's icon when the signal carries a goal. It then empties the list, so each call sees
        /// only the signals since the previous call. For example, the gold goal's
        /// GoalCompleteSignal becomes "GoalComplete gold", and GoalProgressUpdated keeps its full
        /// name.
        /// </summary>
        private string[] TakeFired()
        {
            var result = _fired.Select(signal =>
            {
                var goal = (signal as GoalCreatedSignal)?.IGoal ?? (signal as GoalProgressUpdated)?.IGoal
                    ?? (signal as GoalCompleteSignal)?.IGoal;
                return signal.GetType().Name.Replace("Signal", "") + (goal == null ? "" : " " + goal.GetGoalIcon());
            }).ToArray();
            _fired.Clear();
            return result;
        }

        [Fact]
        public void CountGoals_CountCollectedResourcesUpToTheirCount_ThenAllGoalsComplete()
        {
            BuildLevel(5, WoodGoal, GoldGoal);
            // Settings, then start resources, then goals; the next test builds goals before the resources.
            _container.Resolve<LevelSettingsManager>().Initialize();
            _container.Resolve<ResourceManager>().Initialize();
            _container.Resolve<GoalManager>().Initialize();

            // Goals are created in definition order, and the five start wood do not count: the
            // wood goal begins at 0 even though resources were initialized first.
            Assert.Equal(new[] {"GoalCreated wood", "GoalCreated gold"}, TakeFired());
            var wood = Goal("wood");
            Assert.Equal(0, wood.GetCurrentCount());
            Assert.Equal(10, wood.GetTotalCount());

            // Only pushes count: pushing 4 wood and then popping 3 leaves the goal at 4, and the
            // food push reaches no goal, so only one progress signal fires.
            Push(EResourceType.Wood, 4);
            _container.Resolve<ResourceManager>().Pop(new[] {new ResourceStack {ResourceType = EResourceType.Wood, ResourceCount = 3}});
            Push(EResourceType.Food, 7);
            Assert.Equal(4, wood.GetCurrentCount());
            Assert.Equal(new[] {"GoalProgressUpdated wood"}, TakeFired());

            Push(EResourceType.Gold, 3);
            Assert.Equal(new[] {"GoalProgressUpdated gold", "GoalComplete gold"}, TakeFired());
            // The completed gold goal drops out of the current goals.
            Assert.Equal(new[] {wood}, _container.Resolve<GoalManager>().GetCurrentGoals());

            // Progress stops at the count: 4 + 8 = 12 is held at 10, and completing the last goal
            // fires AllGoalsCompleted after the goal's own complete signal.
            Push(EResourceType.Wood, 8);
            Assert.Equal(10, wood.GetCurrentCount());
            Assert.True(wood.IsComplete());
            Assert.Equal(new[] {"GoalProgressUpdated wood", "GoalComplete wood", "AllGoalsCompleted"}, TakeFired());

            // Once every goal is complete, further pushes fire nothing.
            Push(EResourceType.Wood, 5);
            Assert.Empty(TakeFired());
        }

        [Fact]
        public void StartResources_DoNotCount_WhenGoalsAreBuiltBeforeTheyArePushed()
        {
            BuildLevel(5, WoodGoal);
            _container.Resolve<LevelSettingsManager>().Initialize();
            _container.Resolve<GoalManager>().Initialize();
            _container.Resolve<ResourceManager>().Initialize();

            // Even when built before the resources, the goal starts at 0 and counts only the 2
            // wood pushed afterwards.
            Assert.Equal(0, Goal("wood").GetCurrentCount());
            Push(EResourceType.Wood, 2);
            Assert.Equal(2, Goal("wood").GetCurrentCount());
        }

        [Fact]
        public void DefinitionsWithoutOrOfAnUnknownType_AreSkipped_AndTheGoalsAfterThemStillCount()
        {
            // The first definition has an unknown type and the third has none; neither gets a
            // GoalCreated signal, yet gold and wood are still created in order.
            BuildLevel(0, "type=unknown\nicon=x", GoldGoal, "resource=Wood\ncount=2\nicon=nothing", WoodGoal);
            _container.Resolve<LevelSettingsManager>().Initialize();
            _container.Resolve<ResourceManager>().Initialize();
            _container.Resolve<GoalManager>().Initialize();

            Assert.Equal(new[] {"GoalCreated gold", "GoalCreated wood"}, TakeFired());

            // The gold goal after the skipped definition counts pushes as usual.
            Push(EResourceType.Gold, 3);
            Assert.Equal(new[] {"GoalProgressUpdated gold", "GoalComplete gold"}, TakeFired());
        }
    }
}
