/*
 * Opens a shader hole over an Image. It widens the material's _Width and _Height over Timer
 * seconds, keeps the hole on the object's screen position, and then destroys the GameObject.
 * Construct gives the Image its own material copy with zero width, EffectStart arms the countdown,
 * and Update drives the animation.
 */
namespace Game.UI.MapPortal
{
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    
    using Game.Managers.CameraManager;

    public class UIHolePortal : MonoBehaviour
    {
        public float Timer;
        public float Decrement = 0.45f;

        private Image _image;
        private MainCamera _mainCamera;
        private Material _material;
        
        private RectTransform _rectTransform;
        private bool _isStart;
        private float _timeout;

        [Inject]
        public void Construct(MainCamera mainCamera)
        {
            _mainCamera = mainCamera;
            
            _image = GetComponent<Image>();
            _rectTransform = GetComponent<RectTransform>();
            // A per-instance copy, so changing its values does not affect other images that share
            // the original material.
            _material = new Material(_image.material);
            _image.material = _material;
            _material.SetFloat("_Width", 0);
        }

        protected void Update()
        {
            if (_isStart)
            {
                _timeout -= Time.deltaTime;

                // Grows linearly from 0 to Decrement. With Timer 1 and Decrement 0.45, a timeout
                // of 0.5 gives width 0.225 and height 0.28125.
                var width = (1f - _timeout / Timer) * Decrement;

                _material.SetFloat("_Width", width);
                _material.SetFloat("_Height", width * 1.25f);
                // Position divided by screen size gives normalized coordinates, e.g. x 540 on a
                // 1080-pixel-wide screen is 0.5.
                _material.SetVector("_Hole1", new Vector4(_rectTransform.position.x / Screen.width, _rectTransform.position.y / Screen.height, 0, 0));
                
                // The frame that goes past zero still draws the widest hole before the object is
                // removed.
                if (_timeout < 0)
                    Destroy(gameObject);
            }


        }

        public void EffectStart()
        {
            // Resets the countdown and places the hole before the first Update frame.
            _timeout = Timer;
            _material.SetVector("_Hole1", new Vector4(_rectTransform.position.x / Screen.width, _rectTransform.position.y / Screen.height, 0, 0));
            _isStart = true;
        }
    }
}
