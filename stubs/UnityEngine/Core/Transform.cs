// Part of the stand-in for the Unity engine: Transform and RectTransform (hierarchy, positions; rotation kept but not applied to positions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal override void ResetClone() { base.ResetClone(); }

        public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public int GetChildCount() { return m_Children.Count; }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            SetParentNoNotify(p, worldPositionStays);
            if (was != gameObject.activeInHierarchy) gameObject.NotifyActivation(!was);
        }
        internal void SetParentNoNotify(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool kept = root.gameObject.m_DontDestroy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else gameObject.m_DontDestroy = kept;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
        }

        private List<Transform> Siblings { get { return m_Parent != null ? m_Parent.m_Children : null; } }
        public int GetSiblingIndex() { return Siblings != null ? Siblings.IndexOf(this) : Engine.RootIndex(gameObject); }
        /// <summary>
        /// A root object keeps its place here, since the method returns when there is no parent,
        /// while Unity reorders root objects within their scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100, 100);
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal void ReplaceTransform(Transform old)
        {
            m_GameObject = old.m_GameObject;
            m_Parent = old.m_Parent;
            m_Children = old.m_Children;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
            m_Awoken = true;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            foreach (Transform c in m_Children) c.m_Parent = this;
            m_GameObject.m_Components[0] = this;
            localPosition = old.m_LocalPosition;
            old.m_Destroyed = true;
        }

        private Rect ParentRect { get { return m_Parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }
        private Vector2 AnchorReference
        {
            get
            {
                Rect r = ParentRect;
                return new Vector2(r.x + r.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                    r.y + r.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
            }
        }

        // anchoredPosition is kept; localPosition follows from it and the parent's rect.
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public override Vector3 localPosition
        {
            get { Vector2 a = AnchorReference; return new Vector3(a.x + m_AnchoredPosition.x, a.y + m_AnchoredPosition.y, m_LocalPosition.z); }
            set { Vector2 a = AnchorReference; m_AnchoredPosition = new Vector2(value.x - a.x, value.y - a.y); m_LocalPosition.z = value.z; }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Keep(() => m_SizeDelta = value); } }
        public Vector2 anchorMin { get { return m_AnchorMin; } set { Keep(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Keep(() => m_AnchorMax = value); } }
        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { Keep(() => m_Pivot = value); }
        }
        /// <summary>
        /// offsetMin and offsetMax are read-only here and derived from anchoredPosition, sizeDelta
        /// and pivot, while Unity lets both be set. For example, anchoredPosition (0,0), sizeDelta
        /// (100,100) and pivot (0.5,0.5) give offsetMin (-50,-50) and offsetMax (50,50).
        /// </summary>
        public Vector2 offsetMin
        {
            get { Vector2 p = anchoredPosition; return new Vector2(p.x - m_SizeDelta.x * m_Pivot.x, p.y - m_SizeDelta.y * m_Pivot.y); }
        }
        public Vector2 offsetMax
        {
            get { Vector2 p = anchoredPosition; return new Vector2(p.x + m_SizeDelta.x * (1 - m_Pivot.x), p.y + m_SizeDelta.y * (1 - m_Pivot.y)); }
        }
        public Rect rect
        {
            get
            {
                Rect r = ParentRect;
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * r.width;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * r.height;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // Changes a layout value, then tells this object and its children when the size changed.
        private void Keep(Action change)
        {
            Rect before = rect;
            change();
            if (before.width != rect.width || before.height != rect.height) DimensionsChanged(this);
        }
        private static void DimensionsChanged(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.m_Components.ToArray()) if (c is Behaviour b && b.m_EnabledNotified) Engine.Send(c, "OnRectTransformDimensionsChange");
            foreach (Transform c in t.m_Children.ToArray()) if (c is RectTransform) DimensionsChanged(c);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect r = ParentRect;
            Vector2 s = m_SizeDelta;
            if (axis == Axis.Horizontal) s.x = size - (m_AnchorMax.x - m_AnchorMin.x) * r.width;
            else s.y = size - (m_AnchorMax.y - m_AnchorMin.y) * r.height;
            sizeDelta = s;
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
