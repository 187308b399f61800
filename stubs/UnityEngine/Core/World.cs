// Part of the stand-in for the Unity engine: Camera (screen = world on x, y), colliders and box/circle ray tests (Physics, Physics2D).
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        private float m_Aspect;
        public float aspect { get { return m_Aspect > 0 ? m_Aspect : (float)Screen.width / Screen.height; } set { m_Aspect = value; } }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public float farClipPlane { get; set; } = 1000f;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in allCameras) { if (c.CompareTag("MainCamera")) return c; if (first == null) first = c; }
                return first;
            }
        }
        public static Camera[] allCameras { get { return Array.FindAll(Object.FindObjectsOfType<Camera>(), c => c.enabled); } }

        private float Z { get { return transform.position.z; } }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, Z + p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x, p.y, p.z - Z); }
        public Vector3 WorldToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z - Z); }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(new Vector3(p.x, p.y, Z), Vector3.forward); }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    internal static class Shapes
    {
        // Box test on x, y: position + scaled offset, half of size x |lossyScale|.
        public static bool InBox(Transform t, Vector3 offset, Vector3 size, Vector2 p)
        {
            Vector3 c = t.TransformPoint(offset), s = t.lossyScale;
            return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
        public static bool InCircle(Transform t, Vector3 offset, float radius, Vector2 p)
        {
            Vector3 c = t.TransformPoint(offset), s = t.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), dx = p.x - c.x, dy = p.y - c.y;
            return dx * dx + dy * dy <= r * r;
        }
        public static Bounds Box(Transform t, Vector3 offset, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            return new Bounds(t.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
        }
        public static bool Usable(Component c, int mask)
        {
            return !c.m_Destroyed && c.gameObject.activeInHierarchy && (mask & (1 << c.gameObject.layer)) != 0;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal virtual bool Contains(Vector2 p) { return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return Shapes.Box(transform, center, size); } }
        internal override bool Contains(Vector2 p) { return Shapes.InBox(transform, center, size, p); }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal virtual bool Contains(Vector2 p) { return false; }
        public bool OverlapPoint(Vector2 point) { return m_Enabled && Shapes.Usable(this, -1) && Contains(point); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds { get { return Shapes.Box(transform, offset, size); } }
        internal override bool Contains(Vector2 p) { return Shapes.InBox(transform, offset, size, p); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { return Shapes.Box(transform, offset, Vector3.one * (2 * radius)); } }
        internal override bool Contains(Vector2 p) { return Shapes.InCircle(transform, offset, radius, p); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && Shapes.Usable(c, layerMask) && c.Contains(ray.origin))
                {
                    Vector3 at = c.transform.position;
                    float d = Math.Abs(at.z - ray.origin.z);
                    if (d <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = d, point = new Vector3(ray.origin.x, ray.origin.y, at.z) });
                }
            return hits.ToArray();
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;

        private static List<Collider2D> At(Vector2 p, int mask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && Shapes.Usable(c, mask) && c.Contains(p)) list.Add(c);
            list.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return list;
        }
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray) { return GetRayIntersectionAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in At(ray.origin, layerMask))
            {
                float d = Math.Abs(c.transform.position.z - ray.origin.z);
                if (d <= distance) hits.Add(new RaycastHit2D { collider = c, distance = d, point = ray.origin });
            }
            return hits.ToArray();
        }
    }
}
