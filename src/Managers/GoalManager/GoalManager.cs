/*
 * Builds the level's goals from text definitions in the level settings and tracks how they
 * progress. Each definition is parsed as an INI section, and its "type" key picks a factory:
 * event, count or task. Each goal is registered in two lists, and creation is announced on the
 * signal bus. `GoalProgressUpdated` signals then drive the rest: completion, sounds, achievement
 * signals and a final all-goals signal. `HighlightGoalsSignal` marks every goal target.
 * `Initialize` must run before any of this, because it subscribes the handlers that `Dispose`
 * later removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Game.Entities;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Interfaces;
using Game.Managers.GoalManager.Goals;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.Managers.InteractableManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SocialPlatformManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.GoalManager
{
    public class GoalManager : IInitializable, IDisposable
    {
        /// <summary>
        /// Every goal ever registered; nothing is ever removed, so completed goals can still be
        /// highlighted.
        /// </summary>
        private readonly List<IGoal> _allGoals = new List<IGoal>();
        /// <summary>
        /// Only the goals not yet completed. When this list empties on a completion,
        /// `AllGoalsCompletedSignal` is fired.
        /// </summary>
        private readonly List<IGoal> _currentGoals = new List<IGoal>();
        private readonly GoalAudioHandler _audioHandler;
        private readonly GoalCountFactory _goalCountFactory;
        private readonly GoalEventFactory _goalEventFactory;
        private readonly GoalTaskFactory _goalTaskFactory;
        private readonly InteractableManager.InteractableManager _interactableManager;
        /// <summary>
        /// True in the menu scene. The count then only sets how many empty target slots a task goal
        /// gets.
        /// </summary>
        private readonly bool _isMenu;
        private readonly LevelSettingsManager.LevelSettingsManager _levelSettingsManager;
        private readonly SignalBus _signalBus;


        /// <summary>
        /// The audio handler and interactable manager are optional and may be null, so every use of
        /// them is null-conditional.
        /// </summary>
        public GoalManager(SignalBus signalBus,
            GoalEventFactory goalEventFactory,
            GoalTaskFactory goalTaskFactory,
            GoalCountFactory goalCountFactory,
            [Inject(Id = "InMenu")] bool inMenu,
            LevelSettingsManager.LevelSettingsManager levelSettingsManager,
            [InjectOptional] GoalAudioHandler audioHandler,
            [InjectOptional] InteractableManager.InteractableManager interactableManager)
        {
            _audioHandler = audioHandler;
            _interactableManager = interactableManager;
            _goalEventFactory = goalEventFactory;
            _goalTaskFactory = goalTaskFactory;
            _goalCountFactory = goalCountFactory;
            _levelSettingsManager = levelSettingsManager;
            _signalBus = signalBus;
            _isMenu = inMenu;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GoalProgressUpdated>(OnGoalProgressUpdated);
            _signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Unsubscribe<HighlightGoalsSignal>(HighlighterGoal);
        }

        public void Initialize()
        {
            // The subscription comes first so a later initialization is still caught. If settings
            // were initialized before this method ran, the signal has already fired, so the
            // handler is called directly.
            _signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);

            if (_levelSettingsManager.IsInitialized()) OnLevelSettingsInitialized();
            _signalBus?.Subscribe<GoalProgressUpdated>(OnGoalProgressUpdated);
            _signalBus?.Subscribe<HighlightGoalsSignal>(HighlighterGoal);
        }

        private void OnLevelSettingsInitialized()
        {
            var settings = _levelSettingsManager.GetLevelSettings();

            foreach (var iniraw in settings.GoalDefinitions)
            {
                // A definition is a bare list of key=value lines. Adding the "[tmp]" header lets
                // `IniFile` parse it as one section, read back as file["tmp"]. For example,
                // "type=task\nguids=a, b\nicon=x" becomes section tmp with three keys.
                var ini = "[tmp]\n" + iniraw;

                var file = new IniFile();
                file.Load(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(ini))));
                var section = file["tmp"];

                // A definition without a "type" key is skipped, like one of an unknown type.
                if (!section.ContainsKey("type")) continue;
                var type = section["type"].GetString();

                switch (type)
                {
                    case "event":
                    {
                        // An event goal gets the event name, icon and count, plus an empty target
                        // array.
                        var count = section["count"].ToInt();
                        var goalEvent = section["event"].GetString();
                        var icon = section["icon"].GetString();
                        var times = section["count"].ToInt();
                        var goalevent = _goalEventFactory.Create(goalEvent, icon, times, new IGoalTarget[0]);
                        RegisterGoal(goalevent);
                        break;
                    }
                    case "count":
                    {
                        // The resource name is matched case-insensitively. A name that is not an
                        // `EResourceType` member makes `Enum.Parse` throw.
                        var resourceType = (EResourceType) Enum.Parse(typeof(EResourceType), section["resource"].GetString(), true);

                        // When "count" is not an integer, an error is logged. The count is then
                        // rebuilt as the total of matching resources over all interactable
                        // targets. For example, two providers each holding 3 of the type give 6.
                        // Without an interactable manager it stays 0. Each target is cast to
                        // `IResourceProvider`.
                        if (!int.TryParse(section["count"].GetString(), out var count))
                        {
                            count = 0;
                            Debug.LogError("Can't parse count, consider to fill it with right value.");

                            foreach (var provider in _interactableManager?.GetInteractableTargets() ?? new IInteractableTarget[0])
                            foreach (var stack in ((IResourceProvider) provider).GetProvidedResources())
                                if (stack.ResourceType == resourceType)
                                    count += stack.ResourceCount;
                        }

                        // "guids" is split on commas and trimmed, and each tag is looked up among
                        // all `MapEntity` objects in the scene that implement `IGoalTarget`. A tag
                        // matching several entities adds all of them; an unmatched tag adds
                        // nothing. For example, "a, b" searches for "a" and then "b".
                        var targetPoints = section["guids"].GetString()
                            .Split(',')
                            .Select(x => x.Trim())
                            .SelectMany(x => UnityEngine.Object.FindObjectsOfType<MapEntity>()
                                .OfType<IGoalTarget>()
                                .Where(y => y.GetGoalTag() == x))
                            .ToArray();

                        var goal = _goalCountFactory.Create(targetPoints.ToArray(),
                            count,
                            resourceType,
                            section["icon"].GetString());
                        RegisterGoal(goal);
                        break;
                    }
                    case "task":
                    {
                        var targetPoints = section["guids"].GetString()
                            .Split(',')
                            .Select(x => x.Trim())
                            .SelectMany(x => UnityEngine.Object.FindObjectsOfType<MapEntity>()
                                .OfType<IGoalTarget>()
                                .Where(y => y.GetGoalTag() == x))
                            .ToArray();


                        // Outside the menu, "count" is only a check. A mismatch with the number of
                        // targets found just logs an error, and the found targets are still used.
                        int realCount;
                        if (section["count"].TryConvertInt(out realCount))
                            if (!_isMenu)
                                if (targetPoints.Length != realCount)
                                    Debug.LogError("Can't parse count, consider to fill it with right value.");

                        // In the menu, the targets become an array of realCount null entries, so
                        // the menu goal only gets a size.
                        if (_isMenu)
                            targetPoints = new IGoalTarget[realCount];
                        
                        var goal = _goalTaskFactory.Create(
                            targetPoints.ToArray(),
                            section["icon"].GetString());
                        RegisterGoal(goal);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields the same reference count times; a count of zero or less yields nothing.
        /// </summary>
        private static IEnumerable<T> CopyN<T>(T target, int count)
        {
            for (var i = 0; i < count; i++)
                yield return target;
        }


        private void OnGoalProgressUpdated(GoalProgressUpdated signal)
        {
            // A complete goal leaves the current list and fires `GoalCompleteSignal` and the
            // completion sound. `AllGoalsCompletedSignal` follows when no current goal is left. A
            // repeat signal for a goal already removed fires both signals again, since `Remove`
            // just returns false.
            if (signal.IGoal.IsComplete())
            {
                _currentGoals.Remove(signal.IGoal);
                _signalBus?.Fire(new GoalCompleteSignal {IGoal = signal.IGoal});
                _audioHandler?.GoalCompleted();

                if (_currentGoals.Count == 0)
                    _signalBus?.Fire(new AllGoalsCompletedSignal());
            }
            else
            {
                _audioHandler?.GoalUpdated();
            }

            // This runs on every progress update, not only on completion. Only the icons "statue",
            // "wizard" and "villager" send an achievement event.
            var blackIcon = signal.IGoal.GetGoalIcon();
            switch (blackIcon)
            {
                case "statue":
                    _signalBus.Fire(new AchievementProgressedSignal{Event = "save_odyssey"});
                    break;
                case "wizard":
                    _signalBus.Fire(new AchievementProgressedSignal{Event = "kill_chronos_wizard"});
                    break;
                case "villager":
                    _signalBus.Fire(new AchievementProgressedSignal{Event = "save_all_civilians"});
                    break;
            }
        }


        /// <summary>
        /// Public, so goals made elsewhere join both lists and are announced through
        /// `GoalCreatedSignal` in the same way.
        /// </summary>
        public void RegisterGoal(IGoal goal)
        {
            _currentGoals.Add(goal);
            _allGoals.Add(goal);
            _signalBus?.Fire(new GoalCreatedSignal {IGoal = goal});
        }

        /// <summary>
        /// Covers completed goals too, because it walks `_allGoals`. Only targets that are
        /// `StateController` instances are notified; any other target type is skipped.
        /// </summary>
        public void HighlighterGoal()
        {
            foreach (var iGoal in _allGoals)
            foreach (var goalTarget in iGoal.GetGoalTargets())
            {
                (goalTarget as StateController)?.NotifyCanProvideResources(true);
            }
        }

        /// <summary>
        /// Returns a snapshot copy, so callers cannot change the current list.
        /// </summary>
        public IGoal[] GetCurrentGoals()
        {
            return _currentGoals.ToArray();
        }

        /// <summary>
        /// Returns the live list itself; changes made by a caller affect what `HighlighterGoal`
        /// walks.
        /// </summary>
        public List<IGoal> GetAllGoals()
        {
            return _allGoals;
        }
    }
}
