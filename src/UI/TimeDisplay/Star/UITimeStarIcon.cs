/*
 * Shows a star as one of two child objects, "Enable" or "Disable", and plays a short scale pop on
 * each switch. Create must run before the other methods, since they all use the children it finds.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Game.UI.TimeDisplay.Star
{
    public class UITimeStarIcon : MonoBehaviour
    {
        private GameObject _starEnable;
        private GameObject _starDisable;

        private Color _starColor;

        private Sequence _sequence;

        public void Create()
        {
            this._starEnable = this.transform.Find("Enable").gameObject;
            this._starDisable = this.transform.Find("Disable").gameObject;
            
            this.ActiveDisactive(true);
        }

        public void Enable()
        {
            this.ActiveDisactive(true);
            // Switches to the lit child first, then pops it to 1.2x and back to 1x over 0.2 s in
            // total.
            this._sequence = DOTween.Sequence();
            
            this._sequence
                .Append(this._starEnable.transform.DOScale(1.2f, 0.1f))
                .Append(this._starEnable.transform.DOScale(1f, 0.1f))
                .OnComplete(() =>
                {
                    this.ActiveDisactive(true);
                });
        }

        public void Disable()
        {
            // The pop plays on the lit child before the switch, so it stays visible. Only on
            // completion does the unlit child replace it.
            this._sequence = DOTween.Sequence();
            
            this._sequence
                .Append(this._starEnable.transform.DOScale(1.2f, 0.1f))
                .Append(this._starEnable.transform.DOScale(1f, 0.1f))
                .OnComplete(() =>
                {
                    this.ActiveDisactive(false);
                });
        }

        private void ActiveDisactive(bool flag)
        {
            this._starEnable.SetActive(flag);
            this._starDisable.SetActive(!flag);
        }

        public void Hide()
        {
            this._starEnable.SetActive(false);
            this._starDisable.SetActive(false);
        }

        /// <summary>
        /// Unity calls this when the component or its GameObject is deactivated. Neither child is
        /// then shown until Enable or Disable runs again.
        /// </summary>
        public void OnDisable()
        {
            this.Hide();
        }
    }
}
