/*
 * Gold star icon on the time bar, unlit by GoldTimeoutSignal and lit again by
 * GoldTimeRestoreSignal. Subscriptions start only after Create has found the children, and
 * OnDestroy removes them with the same delegates.
 */
using Game.Managers.TimeManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.TimeDisplay.Star
{
    public class UITimeGoldStarIcon : UITimeStarIcon
    {
        private SignalBus _signalBus;
        
        [Inject]
        public void Construct(SignalBus signalBus)
        {
            this.Create();
            this._signalBus = signalBus;
            this._signalBus?.Subscribe<GoldTimeoutSignal>(base.Disable);
            this._signalBus?.Subscribe<GoldTimeRestoreSignal>(base.Enable);
        }
        
        private void OnDestroy()
        {
            this._signalBus?.Unsubscribe<GoldTimeoutSignal>(base.Disable);
            this._signalBus?.Unsubscribe<GoldTimeRestoreSignal>(base.Enable);
        }
    }
}
