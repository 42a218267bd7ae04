// Stand-in for the Unity engine's Camera (main camera, perspective and orthographic projection between screen
// points and the world), written for this project's scripts; not the engine's code.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        float aspectSet = -1f;

        public float aspect
        {
            get { return aspectSet > 0f ? aspectSet : (float)Screen.width / Screen.height; }
            set { aspectSet = value; }
        }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // Half sizes of the view at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfView()
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        Vector2 Ndc(Vector3 screen)
        {
            return new Vector2(screen.x / Screen.width * 2f - 1f, screen.y / Screen.height * 2f - 1f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 n = Ndc(position), h = HalfView();
            Quaternion r = transform.rotation;
            Vector3 eye = transform.position;
            if (orthographic)
                return new Ray(eye + r * new Vector3(n.x * h.x, n.y * h.y, nearClipPlane), r * Vector3.forward);
            Vector3 local = new Vector3(n.x * h.x, n.y * h.y, 1f);
            return new Ray(eye + r * (local * nearClipPlane), r * local);
        }

        // x, y in pixels; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 h = HalfView();
            float div = orthographic ? 1f : local.z;
            if (div == 0f) div = 1e-6f;
            float nx = local.x / (div * h.x), ny = local.y / (div * h.y);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }

    }
}
