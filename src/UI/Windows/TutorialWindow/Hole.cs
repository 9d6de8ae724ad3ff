/*
 * Drives a black overlay image whose material receives the viewport position and size of a hole
 * around one or two world points. Show stores the points and radii, projects them through the
 * injected interface camera, writes them to the material and fades the image in. Update repeats
 * the projection every frame while both radii are positive, so the material follows camera
 * changes. Hide fades out, zeroes the radii to stop those updates and deactivates the object.
 * Construct must run before Show, since the projection uses the camera.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TutorialWindow
{
    public class Hole : MonoBehaviour
    {
        private InterfaceCamera _interfaceCamera;

        private Material _material;
        /// <summary>
        /// Captured in Awake from the image color, so fades run between zero and the authored
        /// alpha.
        /// </summary>
        private float _originalAlpha;
        private Image _renderer;
        private float _radiusX;
        private float _radiusY;
        private float _x1;
        private float _x2;
        private float _y1;
        private float _y2;

        [Inject]
        public void Construct(InterfaceCamera interfaceCamera)
        {
            _interfaceCamera = interfaceCamera;
        }

        public void Awake()
        {
            _renderer = GetComponent<Image>();
            _material = _renderer.material;
            _originalAlpha = _renderer.color.a;
        }

        public void Update()
        {
            if (_radiusX > 0f && _radiusY > 0f)
            {
                ShowHole(_x1, _y1, _x2, _y2, _radiusX, _radiusY);
            }
        }

        /// <summary>
        /// Stores the single point as both ends, so Update, which always calls the two-point
        /// overload, reproduces the same material values.
        /// </summary>
        private void ShowHole(float x, float y, float radiusX, float radiusY)
        {
            _x1 = x;
            _x2 = x;

            _y1 = y;
            _y2 = y;

            _radiusX = radiusX;
            _radiusY = radiusY;

            var pos1 = _interfaceCamera.GetView().GetUnityView().WorldToViewportPoint(new Vector3(x, y));
            // Size is the viewport distance between the origin and (radiusX, radiusY). Its sign
            // depends on the projection, which is why Mathf.Abs is applied below.
            var size = _interfaceCamera.GetView().GetUnityView().WorldToViewportPoint(new Vector3(0, 0)) -
                       _interfaceCamera.GetView().GetUnityView().WorldToViewportPoint(new Vector3(radiusX, radiusY));

            _material.SetVector("_Hole1", new Vector4(pos1.x, pos1.x, pos1.y, pos1.y));
            _material.SetFloat("_Width", Mathf.Abs(size.x));
            _material.SetFloat("_Height", Mathf.Abs(size.y));
        }

        private void ShowHole(float x1, float y1, float x2, float y2, float radiusX, float radiusY)
        {
            _x1 = x1;
            _x2 = x2;

            _y1 = y1;
            _y2 = y2;

            _radiusX = radiusX;
            _radiusY = radiusY;

            var pos1 = _interfaceCamera.GetView().GetUnityView().WorldToViewportPoint(new Vector3(x1, y1));
            var pos2 = _interfaceCamera.GetView().GetUnityView().WorldToViewportPoint(new Vector3(x2, y2));
            var size = _interfaceCamera.GetView().GetUnityView().WorldToViewportPoint(new Vector3(0, 0)) -
                       _interfaceCamera.GetView().GetUnityView().WorldToViewportPoint(new Vector3(radiusX, radiusY));

            // The vector packs x1, x2, y1, y2 in that order, not two xy pairs.
            _material.SetVector("_Hole1", new Vector4(pos1.x, pos2.x, pos1.y, pos2.y));
            _material.SetFloat("_Width", Mathf.Abs(size.x));
            _material.SetFloat("_Height", Mathf.Abs(size.y));
        }

        private System.Collections.IEnumerator _Show()
        {
            gameObject.SetActive(true);
            var t = 0.0f;
            // t grows by twice the unscaled frame time, so the fade takes about half a second and
            // still runs while Time.timeScale is zero.
            while( t < 1.0f ) {
                _renderer.color = new Color(0.0f, 0.0f, 0.0f, Mathf.Lerp(0.0f, _originalAlpha, t));
                t += Time.unscaledDeltaTime * 2.0f;
                yield return null;
            }
        }

        private System.Collections.IEnumerator _Hide()
        {
            var t = 0.0f;
            while (t < 1.0f)
            {
                _renderer.color = new Color(0.0f, 0.0f, 0.0f, Mathf.Lerp(_originalAlpha, 0.0f, t));
                t += Time.unscaledDeltaTime * 2.0f;
                yield return null;
            }

            _radiusX = 0.0f;
            _radiusY = 0.0f;
            gameObject.SetActive(false);
        }

        public void Hide()
        {
            // Skipped when inactive, because Unity cannot start a coroutine on an inactive object.
            if (gameObject.activeSelf)
            {
                StartCoroutine(_Hide());
            }
        }

        public void Show(Vector3 pos, float radiusX, float radiusY)
        {
            // Activated before StartCoroutine for the same reason; _Show also sets it active.
            gameObject.SetActive(true);
            ShowHole(pos.x, pos.y, radiusX, radiusY);
            StartCoroutine(_Show());
        }

        public void Show(Vector3 pos1, Vector3 pos2, float radiusX, float radiusY)
        {
            gameObject.SetActive(true);
            ShowHole(pos1.x, pos1.y, pos2.x, pos2.y, radiusX, radiusY);
            StartCoroutine(_Show());
        }
    }
}
