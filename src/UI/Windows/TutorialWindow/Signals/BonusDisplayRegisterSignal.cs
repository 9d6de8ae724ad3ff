/*
 * Signal whose only payload is a reference to a UIBonusDisplay instance.
 */
using Game.UI.BonusDisplay;

namespace Game.UI.Windows.TutorialWindow.Signals
{
	public class BonusDisplayRegisterSignal
	{
		public UIBonusDisplay UIBonusDisplay;
	}
}
