/*
 * Bronze star icon on the time bar: it switches to its unlit look on TimeoutSignal and back on
 * BronzeTimeRestoreSignal. Create runs before subscribing, so the handlers always find the child
 * objects.
 */
using Game.Managers.TimeManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.TimeDisplay.Star
{
    public class UITimeBronzeStarIcon : UITimeStarIcon
    {
        private SignalBus _signalBus;
        
        [Inject]
        public void Construct(SignalBus signalBus)
        {
            this.Create();
            this._signalBus = signalBus;
            this._signalBus?.Subscribe<TimeoutSignal>(base.Disable);
            this._signalBus?.Subscribe<BronzeTimeRestoreSignal>(base.Enable);
        }
        
        private void OnDestroy()
        {
            this._signalBus?.Unsubscribe<TimeoutSignal>(base.Disable);
            this._signalBus?.Unsubscribe<BronzeTimeRestoreSignal>(base.Enable);
        }
    }
}
