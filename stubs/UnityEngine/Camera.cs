// Stand-in for UnityEngine.Camera (Unity is not on this machine): orthographic maths only; the screen is
// Screen.width x Screen.height pixels and the camera looks along its transform's forward.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.tag == "MainCamera")
                        return cam;
                }
                return null;
            }
        }

        public float aspect
        {
            // Here aspect is read-only and is always Screen.width / Screen.height, or 1 when the
            // height is 0. Unity's aspect can be set and otherwise follows the camera's viewport
            // rect.
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        // Viewport (0..1, z = distance along forward) to world.
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Transform t = transform;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return t.position + t.right * ((viewport.x - 0.5f) * 2f * halfW)
                + t.up * ((viewport.y - 0.5f) * 2f * halfH) + t.forward * viewport.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3(Vector3.Dot(d, t.right) / (2f * halfW) + 0.5f,
                Vector3.Dot(d, t.up) / (2f * halfH) + 0.5f, Vector3.Dot(d, t.forward));
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(screen));
        }

        public Vector3 ScreenToViewportPoint(Vector3 screen)
        {
            return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
        }
    }
}
