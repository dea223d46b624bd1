// Stand-in for Unity's engine: UnityEngine.Camera, converts between world, viewport and screen for orthographic and
// perspective cameras from the camera's transform (nothing is drawn; Render clears a target texture to the background).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Whether the camera is orthographic (else perspective).</summary>
        public bool orthographic { get; set; }
        /// <summary>Half the view height in world units, for an orthographic camera.</summary>
        public float orthographicSize { get; set; } = 5f;
        /// <summary>Vertical field of view in degrees, for a perspective camera.</summary>
        public float fieldOfView { get; set; } = 60f;
        /// <summary>Distance of the near plane.</summary>
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>Colour a render starts from.</summary>
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        /// <summary>Texture to render into; null renders to the screen.</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera; null when there is none.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        /// <summary>The pixel rectangle the camera draws to (its target texture, else the whole screen).</summary>
        public Rect pixelRect { get { return targetTexture != null ? new Rect(0, 0, targetTexture.width, targetTexture.height) : new Rect(0, 0, Screen.width, Screen.height); } }

        /// <summary>Width over height of the view.</summary>
        public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        // Half extents of the view at distance z in front of the camera.
        private Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        /// <summary>World point to viewport (0..1 across the view; z is the distance in front of the camera).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfSize(local.z);
            if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
        }

        /// <summary>Viewport point (z = distance in front of the camera) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfSize(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>World point to screen pixels (z is the distance in front of the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        /// <summary>Screen point in pixels (z = distance in front of the camera) to world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z));
        }

        /// <summary>The ray from the near plane through the screen point: along the camera's forward for an orthographic camera, from the camera's position otherwise.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return orthographic ? new Ray(near, transform.forward) : new Ray(near, near - transform.position);
        }

        /// <summary>Renders into the target texture: with no scene drawing here, the target is cleared to the background colour.</summary>
        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }
    }
}
