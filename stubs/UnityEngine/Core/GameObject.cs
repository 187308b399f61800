// Part of the stand-in for the Unity engine: GameObject (components, activation, tags, layers, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        internal bool m_Asset;
        internal string m_Tag = "Untagged";
        internal int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Components.Add(new Transform { m_GameObject = this });
            Engine.Register(new List<GameObject> { this });
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return m_ActiveSelf && !m_Destroyed && (transform.m_Parent == null ? !m_Asset : transform.m_Parent.gameObject.activeInHierarchy); } }
        // Active as component lookups see it: inside a prefab asset, by activeSelf up to the asset's root.
        internal bool activeForLookup { get { return m_ActiveSelf && !m_Destroyed && (transform.m_Parent == null || transform.m_Parent.gameObject.activeForLookup); } }
        /// <summary>
        /// Any string is stored as the tag here, while Unity throws a UnityException when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any int is stored as the layer here, while Unity rejects values outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) NotifyActivation(!was);
        }

        internal void NotifyActivation(bool on)
        {
            if (on && Engine.s_Deferring > 0) return;
            if (on)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    if (!activeInHierarchy) return;
                    if (c.m_Destroyed) continue;
                    if (!c.m_Awoken) { c.m_Awoken = true; Engine.Send(c, "Awake"); }
                    if (c is Behaviour b && b.m_Enabled && !b.m_EnabledNotified && activeInHierarchy) b.NotifyEnable(true);
                }
            }
            foreach (Transform t in transform.m_Children.ToArray())
                if (t.gameObject.m_ActiveSelf && t.m_Parent == transform) t.gameObject.NotifyActivation(on);
            if (!on)
            {
                foreach (Component c in m_Components.ToArray())
                    if (c is Behaviour b && b.m_EnabledNotified) b.NotifyEnable(false);
                foreach (Component c in m_Components)
                    if (c is MonoBehaviour mb) Engine.StopCoroutines(mb, null);
            }
        }

        internal void ResetClone()
        {
            m_DontDestroy = false;
            m_Asset = false;
            foreach (Component c in m_Components) c.ResetClone();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c;
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt) return rt;
                RectTransform r = new RectTransform();
                r.ReplaceTransform(transform);
                return r;
            }
            c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy && Engine.s_Deferring == 0)
            {
                c.m_Awoken = true;
                Engine.Send(c, "Awake");
                if (c is Behaviour b && b.m_Enabled && !c.m_Destroyed && activeInHierarchy) b.NotifyEnable(true);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Collect<T>(false, false, true); }
        
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { T[] all = Collect<T>(true, includeInactive, false); return all.Length > 0 ? all[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false, true); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, true); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
                if (t.gameObject.activeForLookup) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }

        private T[] Collect<T>(bool children, bool includeInactive, bool all)
        {
            List<T> list = new List<T>();
            Collect(this, typeof(T), children, includeInactive, all, list);
            return list.ToArray();
        }
        private static void Collect<T>(GameObject go, Type type, bool children, bool includeInactive, bool all, List<T> list)
        {
            if (children && !includeInactive && !go.activeForLookup) return;
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { list.Add((T)(object)c); if (!all) return; }
            if (!children) return;
            foreach (Transform t in go.transform.m_Children)
            {
                Collect(t.gameObject, type, true, includeInactive, all, list);
                if (!all && list.Count > 0) return;
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                foreach (GameObject go in Engine.AllObjects())
                    if (go.transform.m_Parent == null && go.activeInHierarchy)
                    {
                        string path = name.TrimStart('/');
                        int i = path.IndexOf('/');
                        if (go.name == path.Substring(0, i)) { Transform t = go.transform.Find(path.Substring(i + 1)); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                    }
                return null;
            }
            foreach (GameObject go in Engine.AllObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that nothing carries gives null here, while Unity throws when the tag is not
        /// defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.AllObjects()) if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.AllObjects()) if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
