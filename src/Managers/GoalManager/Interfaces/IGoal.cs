/*
 * Goal contract with total and current counts, completion, per-target checks, targets, an icon and
 * an id. IGoalTarget supplies a target's GameObject, its tag, and whether it counts.
 */
using UnityEngine;

namespace Game.Managers.GoalManager.Interfaces {
    public interface IGoal {
        int GetTotalCount();

        int GetCurrentCount();

        bool IsComplete();

        bool IsCompleteTarget(IGoalTarget target);

        bool HasTarget(IGoalTarget target);

        IGoalTarget[] GetGoalTargets();

        string GetGoalIcon ();
        
        string GetId();

    }

    public interface IGoalTarget {
        GameObject GetGameObject();

        bool IsCountGoals();

        string GetGoalTag();

    }
}
