/*
 * Gives worker producing bars their own subtype of the speed-changed signal.
 */
using Game.UI.ProducingBar.Signals;
using Zenject;

namespace Game.UI.WorkerProducingBar.Signals
{
	public class WorkerProducingSpeedChangedSignal : ProducingSpeedChangedSignal
	{
	}
}
