// Part of the stand-in for the Unity engine: a 2D rectangle (x, y is its minimum corner).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
        /// <summary>
        /// This takes the smaller edge, so a negative width still works. Unity's xMin is plain x,
        /// and with a negative width its Contains rejects every point.
        /// </summary>
        public float xMin { get { return Math.Min(x, x + width); } }
        public float yMin { get { return Math.Min(y, y + height); } }
        public float xMax { get { return Math.Max(x, x + width); } }
        public float yMax { get { return Math.Max(y, y + height); } }

        public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }

        public bool Equals(Rect o) { return x.Equals(o.x) && y.Equals(o.y) && width.Equals(o.width) && height.Equals(o.height); }
        public override bool Equals(object obj) { return obj is Rect r && Equals(r); }
        public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
        public override string ToString() { return string.Format(Mathf.Invariant, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }
}
