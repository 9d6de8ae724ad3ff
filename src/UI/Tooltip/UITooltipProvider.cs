/*
 * Turns a hover or press held for half a second into one ShowTooltip call, and any pointer exit or
 * release into a HideTooltipSignal. Pointer events arm or disarm a countdown. Tick, which runs as
 * an ITickable rather than through Unity's Update, counts the countdown down and fires once.
 */
using Game.Managers.GameManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.UI.Tooltip
{
    public class UITooltipProvider : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ITickable
    {
        /// <summary>
        /// HideTooltip fires through this injected field.
        /// </summary>
        [Inject] private SignalBus _signalBus;
        public string _tooltipId;

        private Vector3 _tooltipPosition;
        private readonly float _pressDelay = 0.5f;
        private bool _isPressed;
        private float _timer = 0f;

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            this._isPressed = true;
            this._timer = this._pressDelay;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            this._isPressed = false;
            this._timer = this._pressDelay;
            this.HideTooltip();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this._isPressed = false;
            this._timer = this._pressDelay;
            this.HideTooltip();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this._isPressed = true;
            this._timer = this._pressDelay;
        }

        public void Tick()
        {
            if (this._isPressed)
            {
                // The countdown drops on each tick, and the tooltip shows only on the first tick
                // after it reaches zero. At 60 frames a second that is a little over 30 ticks.
                if (this._timer > 0)
                {
                    this._timer -= Time.deltaTime;
                    return;
                }

                this.ShowTooltip();
                // Clearing the flag means a single hold shows the tooltip only once.
                this._isPressed = false;
            }
        }
        
        public virtual string GetTooltipID()
        {
            return this._tooltipId;
        }

        public virtual Vector3 GetTooltipPosition()
        {
            return this._tooltipPosition;
        }

        /// <summary>
        /// Empty here, so the call from Tick does something only where a subclass overrides this
        /// method.
        /// </summary>
        public virtual void ShowTooltip()
        {
        }

        public void HideTooltip()
        {
            this._signalBus.Fire(new HideTooltipSignal());
        }
    }
}
