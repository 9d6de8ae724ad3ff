/*
 * Signal whose only payload is a reference to a UITimeDisplay instance.
 */
using Game.UI.TimeDisplay;

namespace Game.UI.Windows.TutorialWindow.Signals
{
	public class TimeBarRegisterSignal
	{
		public UITimeDisplay UITimeDisplay;
	}
}
