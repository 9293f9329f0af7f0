// Stand-in for the Unity engine: the camera's perspective projection (screen origin bottom left,
// z the depth along the camera's forward), viewport rect and Camera.main.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                return Host.Objects(true).Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>())
                    .FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>The viewport, as fractions of the screen.</summary>
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        float TanHalf { get { return Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad); } }
        float Aspect { get { return pixelRect.width / pixelRect.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Rect p = pixelRect;
            float x = local.x / (local.z * TanHalf * Aspect);
            float y = local.y / (local.z * TanHalf);
            return new Vector3(p.x + (x + 1) / 2 * p.width, p.y + (y + 1) / 2 * p.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            float x = (position.x - p.x) / p.width * 2 - 1;
            float y = (position.y - p.y) / p.height * 2 - 1;
            Vector3 local = new Vector3(x * position.z * TanHalf * Aspect, y * position.z * TanHalf, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
