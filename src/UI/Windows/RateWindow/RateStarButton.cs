/*
 * A rating star whose highlight image is switched on or off by its caller. It starts off when
 * injected, and it exposes its button so the caller can attach clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.RateWindow
{
    public class RateStarButton : MonoBehaviour
    {
        [SerializeField]
        private Button _starButton;

        [SerializeField]
        private Image _activeImage;

        [Inject]
        public void Construct()
        {
            Deactivate();
        }

        public void Activate()
        {
            _activeImage.enabled = true;
        }

        public void Deactivate()
        {
            _activeImage.enabled = false;
        }

        public Button GetButton()
        {
            return _starButton;
        }
    }
}
