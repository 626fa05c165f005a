// Stand-in for the Unity engine: cameras with real perspective projection, renderers, materials and render textures (nothing is drawn).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public RenderTexture targetTexture;

        // The first enabled camera on an active GameObject tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        public void Render()
        {
        }

        // Viewport: (0,0) bottom left, (1,1) top right; z is the distance along the view direction.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = local.z;
            // Unity divides by the depth; a point exactly on the camera plane is left unprojected.
            float d = Mathf.Abs(z) < 1e-6f ? 1e-6f : z;
            float x = local.x / (d * t * aspect);
            float y = local.y / (d * t);
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        // World direction of the ray from the camera through a screen point.
        internal Vector3 ScreenDirection(Vector3 position)
        {
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / pixelWidth * 2f - 1f) * t * aspect;
            float y = (position.y / pixelHeight * 2f - 1f) * t;
            return transform.rotation * new Vector3(x, y, 1f);
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;

        public Material()
        {
            name = "Default-Material";
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Material m_Material;

        // Unity hands out one material per renderer; here sharedMaterial and material are the same one.
        public Material sharedMaterial
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public int depth;
        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            SetSize(width, height);
            this.depth = depth;
            this.format = format;
        }
    }
}
