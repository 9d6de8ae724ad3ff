// Stand-in for UnityEngine.RectTransformUtility (Unity UI): screen point to rectangle-plane geometry.
namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        private RectTransformUtility() { }

        /// <summary>
        /// Casts the ray of the screen point through the camera (or, with no camera, straight
        /// into the screen as for an overlay canvas) onto the plane of the rectangle. False when
        /// the ray misses the plane; worldPoint is then zero.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;

            Vector3 origin;
            Vector3 direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
                direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
            }

            Vector3 normal = rect.rotation * Vector3.back;
            float denominator = Vector3.Dot(direction, normal);
            if (Mathf.Approximately(denominator, 0f))
                return false;

            float distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            if (distance < 0f)
                return false;

            worldPoint = origin + direction * distance;
            return true;
        }
    }
}
