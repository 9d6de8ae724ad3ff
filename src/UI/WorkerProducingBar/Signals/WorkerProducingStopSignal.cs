/*
 * A worker-specific subtype of the producing stop signal, with no added members.
 */
using Game.UI.ProducingBar.Signals;
using Zenject;

namespace Game.UI.WorkerProducingBar.Signals
{
	public class WorkerProducingStopSignal : ProducingStopSignal
	{
	}
}
