// Stand-in for the engine's Camera and TransparencySortMode (UnityEngine): perspective/orthographic projection math between world, viewport and screen; renders nothing.
namespace UnityEngine
{
    /// <summary>
    /// Unity's TransparencySortMode also has Perspective = 1 and CustomAxis = 3. This stub defines
    /// only Default and Orthographic.
    /// </summary>
    public enum TransparencySortMode
    {
        Default = 0,
        Orthographic = 2
    }

    // Looks along its transform's forward (+Z); position and rotation only, scale is ignored.
    // Screen points are in pixels from the bottom left, z is the distance along forward.
    public class Camera : Behaviour
    {
        static Camera cachedMain;

        bool hasCustomAspect;
        float customAspect;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public TransparencySortMode transparencySortMode { get; set; }

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                if (IsMain(cachedMain))
                {
                    return cachedMain;
                }
                cachedMain = null;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (IsMain(camera))
                    {
                        cachedMain = camera;
                        break;
                    }
                }
                return cachedMain;
            }
        }

        static bool IsMain(Camera camera)
        {
            return camera != null && camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera");
        }

        internal static void ResetInternal()
        {
            cachedMain = null;
        }

        public int pixelWidth => Mathf.RoundToInt(Screen.width * rect.width);
        public int pixelHeight => Mathf.RoundToInt(Screen.height * rect.height);

        public float aspect
        {
            get { return hasCustomAspect ? customAspect : pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight; }
            // Unity's Camera has ResetAspect to return to the screen's ratio. This stub has no
            // such method, so once aspect is set, the custom value is kept for the rest of the
            // camera's life.
            set
            {
                customAspect = value;
                hasCustomAspect = true;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = PhysicsMath.InverseRotate(transform.rotation, position - transform.position);
            float halfWidth, halfHeight;
            HalfExtents(local.z, out halfWidth, out halfHeight);
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfWidth, halfHeight;
            HalfExtents(position.z, out halfWidth, out halfHeight);
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + PhysicsMath.Rotate(transform.rotation, local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(rect.xMin * Screen.width + v.x * pixelWidth, rect.yMin * Screen.height + v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewport(position));
        }

        // Starts on the near plane.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 direction = orthographic
                ? PhysicsMath.Rotate(transform.rotation, Vector3.forward)
                : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        Vector3 ScreenToViewport(Vector3 position)
        {
            return new Vector3((position.x - rect.xMin * Screen.width) / pixelWidth, (position.y - rect.yMin * Screen.height) / pixelHeight, position.z);
        }

        // Half the size of the view at the given distance along forward.
        void HalfExtents(float depth, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : depth * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }
    }
}
