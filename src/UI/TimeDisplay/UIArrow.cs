/*
 * Moves the time bar's arrow sideways by setting its anchored x and keeping its y. The
 * RectTransform is cached at injection, so SetPosition needs Construct to have run.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.TimeDisplay
{
    public class UIArrow : MonoBehaviour
    {
        private RectTransform _rectTransform;

        [Inject]
        public void Construct()
        {
            this._rectTransform = this.GetComponent<RectTransform>();
        }
        
        public void SetPosition(float position)
        {
            this._rectTransform.anchoredPosition = new Vector2(position, this._rectTransform.anchoredPosition.y);
        }
    }
}
