/*
 * A producing bar manager for workers. It hands the worker bar pool to the base manager.
 * Initialize subscribes the base handlers to the worker start, stop and speed signals and to game
 * state changes, and Dispose unsubscribes them.
 */
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.UI.ProducingBar;
using Game.UI.WorkerProducingBar.Signals;
using Zenject;

namespace Game.UI.WorkerProducingBar
{
	public class WorkerProducingBarManager : ProducingBarManager
    {
		/// <summary>
		/// The SecondPool parameter type makes Zenject supply the pool bound for worker bars in the
		/// installer.
		/// </summary>
		public WorkerProducingBarManager(Game.UI.WorkerProducingBar.WorkerProducingBar.SecondPool producingBarPool, GamePauseManager gamePauseManager, GameManager gameManager, SignalBus signalBus) 
            : base(producingBarPool, gamePauseManager, gameManager, signalBus)
		{
		}
		
		/// <summary>
		/// Must unsubscribe exactly what Initialize subscribes. Neither override calls the base
		/// version, so only the subscriptions listed here are made and removed by these calls.
		/// </summary>
		public override void Dispose()
		{
			this._signalBus?.Unsubscribe<WorkerProducingStartSignal>(this.OnProducingStart);
			this._signalBus?.Unsubscribe<WorkerProducingStopSignal>(this.OnProducingStop);
			this._signalBus?.Unsubscribe<WorkerProducingSpeedChangedSignal>(this.OnProducingSpeedChanged);
			this._signalBus?.Unsubscribe<GameStateChangedSignal>(this.OnGameStateChanged);
		}

		public override void Initialize()
		{
			this._signalBus?.Subscribe<WorkerProducingStartSignal>(this.OnProducingStart);
			this._signalBus?.Subscribe<WorkerProducingStopSignal>(this.OnProducingStop);
			this._signalBus?.Subscribe<WorkerProducingSpeedChangedSignal>(this.OnProducingSpeedChanged);
			this._signalBus?.Subscribe<GameStateChangedSignal>(this.OnGameStateChanged);
		}
	}
}
