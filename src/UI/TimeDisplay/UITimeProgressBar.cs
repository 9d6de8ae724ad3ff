/*
 * Wraps the time bar's Image: the fill amount shows the remaining share of time, and the sprite
 * can be swapped between entries of a three-slot sprite array. UITimeDisplay reads this bar's
 * RectTransform to get the width it uses when placing the stars and the arrow.
 */
using Game.Managers.GameManager;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.TimeDisplay
{
    public class UITimeProgressBar : MonoBehaviour
    {
        private Image _image;
        private RectTransform _rectTransform;
        private Sprite[] _colors;
        
        private SignalBus _signalBus;

        [Inject]
        public void Construct(Image image, SignalBus signalBus, IUIIconLocator uiIconLocator)
        {
            this._image = image;
            this._colors = new Sprite[3];
            
            this._signalBus = signalBus;
            
            this._rectTransform = this.GetComponent<RectTransform>();
        }

        public void SetProgress(float progress)
        {
            // A value of 1 shows a full bar and 0 an empty one.
            this._image.fillAmount = progress;
        }
        
        public void RedBar()
        {
            // RedBar uses slot 2 of _colors and BlueBar uses slot 0.
            this._image.sprite = this._colors[2];
        }

        public void BlueBar()
        {
            this._image.sprite = this._colors[0];
        }

        public RectTransform GetRectTransform()
        {
            return this._rectTransform;
        }

        private void OnDestroy()
        {
        }
    }
}
