// Stand-in for the Unity engine: renderers, materials, cameras, colliders and raycasts, screen
// and gizmos, as far as the project's code reads them. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// What a component shows, in the object's own units; the renderer's bounds scale it into the
    /// world. The plug-in stand-ins (sprites, text) implement it.
    /// </summary>
    public interface IShownBounds
    {
        Bounds LocalBounds { get; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 3000;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }

        /// <summary>
        /// Both properties are one object here, so changing it changes every renderer that shares
        /// it; in Unity, reading material gives this renderer its own copy of the shared one.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }

        public Bounds bounds
        {
            get
            {
                IShownBounds shown = gameObject.GetComponents<Component>().OfType<IShownBounds>().FirstOrDefault();
                if (shown == null) return new Bounds(transform.position, Vector3.zero);
                return WorldBox(transform, shown.LocalBounds);
            }
        }

        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            Bounds world = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            Vector3 e = local.extents;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                world.Encapsulate(t.TransformPoint(corner));
            }
            return world;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return Renderer.WorldBox(transform, new Bounds(center, size)); } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }

        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    float d;
                    if (c.enabled && c.bounds.IntersectRay(ray, out d) && d <= distance)
                    {
                        hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
                    }
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These fixed values stand for the window size, unlike Unity, which reports the real
        /// screen.
        /// </summary>
        public static int width = 768;
        public static int height = 1024;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                // With no enabled camera tagged MainCamera this falls back to any enabled camera,
                // unlike Unity, which returns null.
                Camera[] all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// The mapping is always orthographic, whatever the orthographic field says; Unity uses a
        /// perspective projection when it is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float x = (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
            float y = (p.y / Screen.height - 0.5f) * 2f * orthographicSize;
            return transform.position + transform.rotation * new Vector3(x, y, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                (local.y / (2f * orthographicSize) + 0.5f) * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }
}
