/*
 * A producing bar subtype whose nested SecondPool gives its pool a distinct type to inject.
 */
using Zenject;

namespace Game.UI.WorkerProducingBar
{
	public class WorkerProducingBar : ProducingBar.ProducingBar
	{
		public class SecondPool : Pool
		{
		}
	}
}
