/*
 * Sets the canvas scaler's reference height from the screen aspect ratio, once in Awake, and keeps
 * the reference width unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.GameCanvas
{
    public class CanvasAligner : MonoBehaviour
    {
        private CanvasScaler _canvasScaler;
        private float _y4_3 = 1080f;
        private float _y16_9 = 940f;
        private float _4_3 = 4f / 3f;
        private float _16_9 = 16f / 9f;

        public void Awake()
        {
            var aspect = (float) Screen.width / Screen.height;
            _canvasScaler = GetComponent<CanvasScaler>();
            if (_canvasScaler == null)
                return;

            float referenceHeight;
            if (aspect > _16_9)
            {
                referenceHeight = _y16_9;
            }
            else
            {
                // The height is linear between 1080 at 4:3 and 940 at 16:9. For example, aspect
                // 1.5 gives 1080 - 140 × 0.375 = 1027.5. Below 4:3 it is not clamped and rises
                // above 1080.
                referenceHeight = _y4_3 - (_y4_3 - _y16_9) * (aspect - _4_3) / (_16_9 - _4_3);
            }

            var resolution = _canvasScaler.referenceResolution;
            _canvasScaler.referenceResolution = new Vector2(resolution.x, referenceHeight);
        }
    }
}
