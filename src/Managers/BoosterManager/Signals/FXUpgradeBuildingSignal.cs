/*
 * Carries a Task and an ETaskStatus, declared by BoosterSceneHandlerInstaller.
 */
using Game.Managers.TaskManager;

namespace Game.Managers.BoosterManager.Signals
{
	public class FXUpgradeBuildingSignal
	{
		public Task Task;
		public ETaskStatus Status;
	}
}
