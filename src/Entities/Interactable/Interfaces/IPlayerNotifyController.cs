/*
 * Player notifications for task start, a blocked path, resource availability with a soft-mode
 * flag, a failed task with its ETaskFailedReason, and goal highlighting, plus the
 * HighlightSettings.
 */
using Game.Effects.Handlers;
using Game.Entities.Settings;

namespace Game.Entities.Interactable.Interfaces {
    public interface IPlayerNotifyController {
        void NotifyStartTask();

        void NotifyPathBlocked();

        void NotifyCanProvideResources(bool softMode);

        void NotifyFailedTask(ETaskFailedReason reason);

        void NotifyHighlightGoal();

        HighlightSettings GetHighlightSettings();

    }

}
