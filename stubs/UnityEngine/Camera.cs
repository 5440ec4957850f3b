// Stand-in for UnityEngine.Camera (plain engine stand-in): keeps its settings, finds the main camera, and maps screen points to rays (and back) with one plain perspective projection from its transform and the Screen size; renders nothing.
namespace UnityEngine
{
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        /// <summary>Draw order among cameras (nothing is drawn; kept).</summary>
        public float depth { get; set; }
        /// <summary>Rays start on the near plane, this far in front of the camera.</summary>
        internal const float NearPlane = 0.3f;

        public RenderingPath actualRenderingPath { get { return RenderingPath.Forward; } }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.all)
                {
                    if (!IsAlive(go) || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Component c in go.components)
                        if (c is Camera cam && IsAlive(cam) && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>Nothing is drawn.</summary>
        public void Render() { }

        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        static float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>
        /// The ray from the camera through a screen point (pixels, origin bottom-left), starting on
        /// the near plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = Screen.width > 0 ? 2f * position.x / Screen.width - 1f : 0f;
            float ny = Screen.height > 0 ? 2f * position.y / Screen.height - 1f : 0f;
            float tan = TanHalfFov;
            var local = new Vector3(nx * tan * Aspect, ny * tan, 1f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * NearPlane), rotation * local);
        }

        /// <summary>
        /// The screen point (pixels, origin bottom-left) that shows a world position; z is its
        /// depth in front of the camera. The inverse of ScreenPointToRay.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0f, 0f, local.z);
            float tan = TanHalfFov;
            float nx = local.x / (local.z * tan * Aspect);
            float ny = local.y / (local.z * tan);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
