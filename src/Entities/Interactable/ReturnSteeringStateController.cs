/*
 * A steering controller with two positions. A click moves it to state 1 and a button's cancel
 * returns it to state 0. Either one fires a bonus update for the multifunctional hammer, and on
 * victory it goes to state 1.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.GameManager;

namespace Game.Entities.Interactable
{
	public class ReturnSteeringStateController : SteeringStateController
	{
		public override void Initialize()
		{
			base.Initialize();
			if (Buttons.Length != 0)
			{
				// Only ClampedButtonController buttons get the cancel hook; other buttons are
				// skipped.
				Buttons.ForEach(x =>
				{
					(x as ClampedButtonController)?.SubscrubeCancel(Cancel);
				});
			}
			_signalBus.Subscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_signalBus.Unsubscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
		}

		public void Cancel(IButton button)
		{
			// Resets the button itself before the controller goes back to state 0.
			button.Return();
			SetState(0);
			_signalBus.Fire(new UpdateBonusSignal() { BonusType = BonusType.MultifunctionalHammer });
		}

		public override void Click(IButton button)
		{
			// The clicked button is not used; any click selects state 1.
			SetState(1);
			_signalBus.Fire(new UpdateBonusSignal() { BonusType = BonusType.MultifunctionalHammer });
		}
		
		public void OnGameStateChanged(Managers.GameManager.Signals.GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.Victory)
            {
				SetState(1);
            }
        }
	}
}
