// Part of the stand-in for the Unity engine: Object (lifetime, ==null after Destroy, Instantiate by cloning, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{

    public class Object
    {
        private static int s_NextId = 1;
        internal bool m_Destroyed;
        internal int m_InstanceId = s_NextId++;
        private string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override int GetHashCode() { return m_InstanceId; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        private static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, so assets are destroyed too, while Unity refuses
        /// to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies this only to a root GameObject and warns for any other, while here the
            // flag goes onto the root of the target's hierarchy, so the whole tree is kept.
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindObjects(type)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, new object[] { position, rotation }); }

        private static Object Clone(Object original, Transform parent, bool worldStays, object[] posRot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceId = s_NextId++;
                copy.name = original.name + "(Clone)";
                new Cloner(new Dictionary<object, object>(ReferenceEqualityComparer.Instance)).Fix(copy);
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> gos = new List<GameObject>();
            Collect(srcGo.transform, map, gos);
            Cloner cloner = new Cloner(map);
            foreach (object o in new List<object>(map.Values)) cloner.Fix(o);
            foreach (GameObject go in gos) go.ResetClone();
            GameObject root = (GameObject)map[srcGo];
            root.name = srcGo.name + "(Clone)";
            Transform t = root.transform;
            Vector3 world = srcGo.transform.position;
            t.m_Parent = null;
            if (parent == null || worldStays) t.position = world;
            Engine.Register(gos);
            if (parent != null) t.SetParentNoNotify(parent, worldStays);
            if (posRot != null) { t.position = (Vector3)posRot[0]; t.rotation = (Quaternion)posRot[1]; }
            if (root.activeInHierarchy) root.NotifyActivation(true);
            return (Object)map[original];
        }

        private static void Collect(Transform t, Dictionary<object, object> map, List<GameObject> gos)
        {
            GameObject go = t.gameObject;
            GameObject c = (GameObject)go.MemberwiseClone();
            c.m_InstanceId = s_NextId++;
            map[go] = c;
            gos.Add(c);
            foreach (Component comp in go.m_Components)
            {
                // MemberwiseClone copies every field, private and unserialized ones included, and
                // Cloner then remaps them. Unity's Instantiate copies only serialized fields, so
                // clones can differ in fields that are not serialized.
                Component cc = (Component)comp.MemberwiseClone();
                cc.m_InstanceId = s_NextId++;
                map[comp] = cc;
            }
            foreach (Transform child in t.m_Children) Collect(child, map, gos);
        }

        // Re-points references inside a clone: Objects of the cloned hierarchy map to their clones;
        // lists, arrays, dictionaries and serializable plain classes are copied, delegates re-targeted.
        private class Cloner
        {
            private readonly Dictionary<object, object> m_Map;
            private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
            public Cloner(Dictionary<object, object> map) { m_Map = map; }

            public void Fix(object obj)
            {
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    object v = f.GetValue(obj);
                    if (v == null) continue;
                    object nv = Map(v);
                    if (!ReferenceEquals(nv, v)) f.SetValue(obj, nv);
                }
            }

            private static List<FieldInfo> Fields(Type t)
            {
                List<FieldInfo> list;
                if (s_Fields.TryGetValue(t, out list)) return list;
                list = new List<FieldInfo>();
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string)) list.Add(f);
                s_Fields[t] = list;
                return list;
            }

            private object Map(object v)
            {
                object m;
                if (m_Map.TryGetValue(v, out m)) return m;
                Type t = v.GetType();
                if (v is Object || v is string || t.IsPrimitive || t.IsEnum || v is Type || v is MemberInfo) return v;
                if (v is Delegate d)
                {
                    Delegate[] list = d.GetInvocationList();
                    Delegate result = null;
                    foreach (Delegate one in list)
                    {
                        Delegate n = one;
                        if (one.Target != null && m_Map.TryGetValue(one.Target, out m))
                            n = Delegate.CreateDelegate(one.GetType(), m, one.Method);
                        result = Delegate.Combine(result, n);
                    }
                    return result;
                }
                if (v is Array a)
                {
                    Array copy = (Array)a.Clone();
                    m_Map[v] = copy;
                    if (!t.GetElementType().IsPrimitive)
                        for (int i = 0; i < copy.Length; i++) { object e = copy.GetValue(i); if (e != null) copy.SetValue(Map(e), i); }
                    return copy;
                }
                if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                {
                    if (v is IList l)
                    {
                        IList copy = (IList)Activator.CreateInstance(t);
                        m_Map[v] = copy;
                        foreach (object e in l) copy.Add(e == null ? null : Map(e));
                        return copy;
                    }
                    IDictionary dict = (IDictionary)v;
                    IDictionary dcopy = (IDictionary)Activator.CreateInstance(t);
                    m_Map[v] = dcopy;
                    foreach (DictionaryEntry e in dict) dcopy[Map(e.Key)] = e.Value == null ? null : Map(e.Value);
                    return dcopy;
                }
                if (t.IsValueType)
                {
                    if (t.IsPrimitive || t.Namespace == "UnityEngine" || Fields(t).Count == 0) return v;
                    object boxed = v;
                    Fix(boxed);
                    return boxed;
                }
                if (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System."))
                {
                    object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                    m_Map[v] = copy;
                    Fix(copy);
                    return copy;
                }
                return v;
            }
        }
    }
}
