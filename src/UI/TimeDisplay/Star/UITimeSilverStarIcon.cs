/*
 * Silver star icon on the time bar, unlit by ThirtySecondTimeoutSignal and lit again by
 * ThirtySecondTimeRestoreSignal. Create runs first so Enable and Disable have the child objects,
 * and OnDestroy removes both handlers.
 */
using Game.Managers.TimeManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.TimeDisplay.Star
{
    public class UITimeSilverStarIcon : UITimeStarIcon
    {
        private SignalBus _signalBus;
        
        [Inject]
        public void Construct(SignalBus signalBus)
        {
            this.Create();
            this._signalBus = signalBus;
            this._signalBus?.Subscribe<ThirtySecondTimeoutSignal>(base.Disable);
            this._signalBus?.Subscribe<ThirtySecondTimeRestoreSignal>(base.Enable);
        }
        
        private void OnDestroy()
        {
            this._signalBus?.Unsubscribe<ThirtySecondTimeoutSignal>(base.Disable);
            this._signalBus?.Unsubscribe<ThirtySecondTimeRestoreSignal>(base.Enable);
        }
    }
}
