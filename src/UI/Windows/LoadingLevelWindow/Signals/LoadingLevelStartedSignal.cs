/*
 * Carries the AsyncOperation whose progress LoadingLevelWindow shows on its bar.
 */
using UnityEngine;

namespace Game.UI.Windows.LoadingLevelWindow.Signals
{
	public class LoadingLevelStartedSignal
	{
		public AsyncOperation AsyncOperation;
	}
}
