/*
 * Keeps a set of goal slots in step with the goal manager. Initialize subscribes to the
 * goal-created and highlight signals, then builds a slot for each goal that is already current,
 * and each later goal arrives through OnGoalCreated. Slots come from the injected factory once the
 * icon locator hands back a sprite. The resulting list is what the id lookups and the highlight
 * pass search.
 */
using Game.Managers.GoalManager;
using Game.Managers.GoalManager.Goals;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.UI.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.GoalDisplay
{
    public class UIGoalDisplay : MonoBehaviour, IInitializable
    {
        private SignalBus _signalBus;

        private UIGoalDisplaySlot.Factory _goalDisplaySlotFactory;

        private readonly List<UIGoalDisplaySlot> _resourceDisplaySlots = new List<UIGoalDisplaySlot>();

        private GoalManager _goalManager;

        private Image _background;

        private int _goalCount;

        private IUIIconLocator _uiIconLocator;

        public void Initialize()
        {
            _signalBus?.Subscribe<GoalCreatedSignal>(OnGoalCreated);
            _signalBus?.Subscribe<HighlightGoalsSignal>(HighlighterSlot);

            foreach (IGoal goal in _goalManager.GetCurrentGoals())
            {
                CreateUIGoal(goal);
            }
        }

        private void GoalBackgroundUpdate()
        {
        }

        private void OnGoalCreated(GoalCreatedSignal signal)
        {
            CreateUIGoal(signal.IGoal);
        }

        /// <summary>
        /// Zenject runs this before Initialize; the Image is read from the GameObject this
        /// component was added to.
        /// </summary>
        [Inject]
        public void Construct(IUIIconLocator uiIconLocator, UIGoalDisplaySlot.Factory goalDisplaySlotFactory, GoalManager goalManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _uiIconLocator = uiIconLocator;
            _goalManager = goalManager;
            _goalDisplaySlotFactory = goalDisplaySlotFactory;
            _background = GetComponent<Image>();
        }

        /// <summary>
        /// GoalCount goals fetch their sprite by the icon string the goal reports, while other goal
        /// types let the locator resolve the sprite from the goal. A slot enters the list only
        /// inside the callback, so lookups for that goal miss until the locator calls back.
        /// </summary>
        private void CreateUIGoal(IGoal goal)
        {
            if (goal is GoalCount)
            {
                _uiIconLocator.GetIconToStringAsync(goal.GetGoalIcon(), delegate (Sprite sprite) { _resourceDisplaySlots.Add(_goalDisplaySlotFactory.Create(goal, sprite)); });
            }
            else
            {
                _uiIconLocator.GetGoalIconAsync(goal, delegate (Sprite sprite) { _resourceDisplaySlots.Add(_goalDisplaySlotFactory.Create(goal, sprite)); });
            }
            _goalCount++;
            GoalBackgroundUpdate();
        }

        public Vector3 GetGoalIconPosition(string goal)
        {
            foreach (var item in _resourceDisplaySlots)
            {
                if (item.GetId() == goal)
                    return item.transform.position;
            }

            // This is also the result for a goal whose slot has not been created yet.
            return Vector3.zero;
        }

        public string GetGoalIcon(string goal)
        {
            foreach (var item in _resourceDisplaySlots)
            {
                if (item.GetId() == goal)
                    return item.GetIconName();
            }

            // With no matching slot, the id passed in is returned as it is.
            return goal;
        }

        public void HighlighterSlot()
        {
            _resourceDisplaySlots.ForEach(x => x.Highlighter());
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<GoalCreatedSignal>(OnGoalCreated);
            _signalBus?.Unsubscribe<HighlightGoalsSignal>(HighlighterSlot);
        }

    }
}
