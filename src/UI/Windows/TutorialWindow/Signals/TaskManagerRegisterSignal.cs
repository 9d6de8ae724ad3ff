/*
 * Signal whose only payload is a reference to a TaskManager.
 */
using Game.Managers.TaskManager;

namespace Game.UI.Windows.TutorialWindow.Signals
{
	public class TaskManagerRegisterSignal
	{
		public TaskManager TaskManager;
	}
}
