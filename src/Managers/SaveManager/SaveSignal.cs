/*
 * Signal payload that passes a common and an active ISaveStorage to subscribers.
 */
using Game.Managers.SaveManager.Interfaces;

namespace Game.Managers.SaveManager
{
	public class SaveSignal
	{
		public ISaveStorage CommonSaveStorage;
		public ISaveStorage ActiveSaveStorage;
	}
}
