// Part of the stand-in for the Unity engine: Camera (screen = world on x, y), colliders and box ray tests (Physics, Physics2D).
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
        /// <summary>
        /// Screen x and y pass straight through to world x and y here, unlike Unity, which maps
        /// them through the camera's projection and position.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, Z + p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x, p.y, p.z - Z); }
        public Vector3 WorldToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z - Z); }
        /// <summary>
        /// The ray always points along +z from the screen point, whatever the camera's rotation,
        /// unlike Unity, where the direction follows the camera's view.
        /// </summary>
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
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    internal static class Shapes
    {
        // Box test on x, y: position + scaled offset, half of size x |lossyScale|.
        public static bool InBox(Transform t, Vector3 offset, Vector3 size, Vector2 p)
        {
            Vector3 c = t.TransformPoint(offset), s = t.lossyScale;
            return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
        public static Bounds Box(Transform t, Vector3 offset, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            return new Bounds(t.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
        }
        public static bool Usable(Component c)
        {
            return !c.m_Destroyed && c.gameObject.activeInHierarchy;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal virtual bool Contains(Vector2 p) { return false; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal virtual bool Contains(Vector2 p) { return false; }
        public bool OverlapPoint(Vector2 point) { return m_Enabled && Shapes.Usable(this) && Contains(point); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds { get { return Shapes.Box(transform, offset, size); } }
        internal override bool Contains(Vector2 p) { return Shapes.InBox(transform, offset, size, p); }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            // Only the ray's origin is tested, on x and y, and the direction is ignored, unlike
            // Unity, which casts along the ray; the base Collider contains no point, so a hit
            // needs an override of Contains.
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && Shapes.Usable(c) && c.Contains(ray.origin)) hits.Add(new RaycastHit { collider = c });
            return hits.ToArray();
        }
    }

    public static class Physics2D
    {
        // Nearest first (by z).
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && Shapes.Usable(c) && c.Contains(ray.origin)) hits.Add(new RaycastHit2D { collider = c });
            hits.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return hits.ToArray();
        }
    }
}
