// Stand-in for UnityEngine.Camera and Ray (Unity engine): real orthographic/perspective mapping between world, viewport and the Screen's pixels, no rendering.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }

        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    /// <summary>
    /// Depth, clear flags, background colour, culling mask and far clip are stored and copied but
    /// change nothing, since this stub renders nothing. In Unity these settings drive rendering,
    /// and only the projection settings and near clip feed the point and ray mappings below.
    /// </summary>
    public class Camera : Behaviour
    {
        // Unity's defaults for a new camera (perspective, 60 degrees).
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        // Normalized viewport rectangle on the screen (or target texture).
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private RenderTexture m_TargetTexture;
        [NonSerialized] private float m_Aspect = -1f;

        // ---- statics ----

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        // ---- settings ----

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        public Rect rect
        {
            get { return m_Rect; }
            set
            {
                float xMin = Mathf.Clamp01(value.xMin), yMin = Mathf.Clamp01(value.yMin);
                float xMax = Mathf.Clamp01(value.xMax), yMax = Mathf.Clamp01(value.yMax);
                m_Rect = new Rect(xMin, yMin, Math.Max(0f, xMax - xMin), Math.Max(0f, yMax - yMin));
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = TargetWidth, h = TargetHeight;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
            set
            {
                float w = TargetWidth, h = TargetHeight;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        // Width over height of the pixel rect, unless set explicitly.
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        private float TargetWidth { get { return m_TargetTexture ? m_TargetTexture.width : Screen.width; } }
        private float TargetHeight { get { return m_TargetTexture ? m_TargetTexture.height : Screen.height; } }

        // Copies the other camera's settings, its transform and its layer.
        public void CopyFrom(Camera other)
        {
            if (ReferenceEquals(other, null) || !other) throw new NullReferenceException("Camera.CopyFrom: other camera is null");
            m_Orthographic = other.m_Orthographic;
            m_OrthographicSize = other.m_OrthographicSize;
            m_FieldOfView = other.m_FieldOfView;
            m_NearClipPlane = other.m_NearClipPlane;
            m_FarClipPlane = other.m_FarClipPlane;
            m_Depth = other.m_Depth;
            m_CullingMask = other.m_CullingMask;
            m_BackgroundColor = other.m_BackgroundColor;
            m_ClearFlags = other.m_ClearFlags;
            m_Rect = other.m_Rect;
            m_TargetTexture = other.m_TargetTexture;
            m_Aspect = other.m_Aspect;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
            gameObject.layer = other.gameObject.layer;
        }

        // ---- mapping ----

        // Camera-local coordinates: x right, y up, z = distance along the camera's forward axis.
        private Vector3 WorldToLocal(Vector3 world)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (world - t.position);
        }

        private Vector3 LocalToWorld(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        private float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * 0.5 * Math.PI / 180.0); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = WorldToLocal(position);
            float a = aspect;
            if (m_Orthographic)
            {
                float size = m_OrthographicSize;
                return new Vector3((l.x / (size * a) + 1f) * 0.5f, (l.y / size + 1f) * 0.5f, l.z);
            }
            float tan = TanHalfFov;
            if (Math.Abs(l.z) < 1e-7f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3((l.x / (l.z * tan * a) + 1f) * 0.5f, (l.y / (l.z * tan) + 1f) * 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float a = aspect;
            float x = position.x * 2f - 1f, y = position.y * 2f - 1f, z = position.z;
            Vector3 l;
            if (m_Orthographic)
            {
                l = new Vector3(x * m_OrthographicSize * a, y * m_OrthographicSize, z);
            }
            else
            {
                float tan = TanHalfFov;
                l = new Vector3(x * z * tan * a, y * z * tan, z);
            }
            return LocalToWorld(l);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        // position.z is the distance from the camera along its forward axis.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
