// Part of the stand-in for the Unity engine: the player loop, object registry, messages, coroutines and the host-facing facade.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Step advances time by exactly this, about 33 ms, where Unity measures each frame's
        /// real duration.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        public static event Action Tweens;
        public static bool IsDebugBuild { get; set; }
        public static bool IsEditor { get; set; }
        public static bool QuitRequested { get; internal set; }
        // How many exceptions Debug.LogException has logged (host's commands and the tests check it).
        public static int LoggedExceptions { get; internal set; }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Behaviour> s_PendingStarts = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly List<string> s_SceneOrder = new List<string>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int s_Deferring;
        private static readonly Queue<Action> s_InputEvents = new Queue<Action>();
        private static string s_PendingScene;
        private static AsyncOperation s_PendingOp;

        // ---- registry ----
        internal static void Register(List<GameObject> gos) { s_Objects.AddRange(gos); }
        internal static List<GameObject> AllObjects() { return new List<GameObject>(s_Objects); }
        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject o in s_Objects) { if (o == go) return i; if (o.transform.m_Parent == null) i++; }
            return -1;
        }
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in AllObjects())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- messages ----
        private static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsAbstract) { m = mi; break; }
            s_Methods[key] = m;
            return m;
        }

        internal static object Call(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (ArgumentException e) { Debug.LogException(e, target); }
            return null;
        }

        // Sends a message to one component; with an argument it falls back to the method without parameters.
        internal static bool Send(Object c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour) || c.m_Destroyed) return false;
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null && args.Length > 0) { m = FindMethod(c.GetType(), name, 0); args = new object[0]; }
            if (m == null) return false;
            object r = Call(c, m, args);
            // Any message here, Update included, that returns an IEnumerator starts a coroutine;
            // Unity allows that only for Start and certain event messages.
            if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
            return true;
        }

        internal static IEnumerator CallRoutine(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = value != null ? FindMethod(mb.GetType(), name, 1) : null;
            object[] args = m != null ? new[] { value } : new object[0];
            m = m ?? FindMethod(mb.GetType(), name, 0);
            return m == null ? null : Call(mb, m, args) as IEnumerator;
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (GameObject go in AllObjects())
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is Behaviour b && b.m_Enabled) Send(c, message, args);
        }

        internal static void QueueStart(Behaviour b) { if (!s_PendingStarts.Contains(b)) s_PendingStarts.Add(b); }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float time)
        {
            foreach (var d in s_Destroys) if (ReferenceEquals(d.Key, obj)) return;
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        // Due to go at the end of this frame (Unity's layout, run after the delayed destroys, no longer sees it).
        internal static bool IsDestroying(Object obj) { return s_Destroys.Exists(d => ReferenceEquals(d.Key, obj) && d.Value <= Time.time + 1e-5f); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go, true);
            else if (obj is Transform t) Debug.LogError("Destroying the transform component is not allowed: " + t.name);
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.m_EnabledNotified) b.NotifyEnable(false);
                if (c is MonoBehaviour mb) { StopCoroutines(mb, null); }
                if (c.m_Awoken) Send(c, "OnDestroy");
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go, bool top)
        {
            if (go.m_Destroyed) return;
            if (top && go.activeInHierarchy) go.NotifyActivation(false);
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyGameObject(child.gameObject, false);
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) { StopCoroutines(mb, null); }
                if (c.m_Awoken) Send(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            if (top && go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            s_PendingStarts.RemoveAll(b => b.m_GameObject == go);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Owner == (object)owner && (which == null || which == co || which == co.m_Routine || (which is string s && s == co.m_Name)))
                    Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        // Runs the coroutine until it yields something that must wait.
        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { Finish(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_Frame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            // Resumes after LateUpdate in the same frame, because nothing is rendered; Unity
            // resumes it after rendering the frame.
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount == co.m_Frame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_Until - 1e-5f;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            // Null and every other yielded value, WaitForFixedUpdate included, resume on the next
            // frame after Update, because there is no fixed step; Unity resumes WaitForFixedUpdate
            // after FixedUpdate.
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && Ready(co, endOfFrame)) Advance(co);
        }

        // ---- scenes ----
        public static void RegisterScene(string name, Action build)
        {
            if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
            s_Scenes[name] = build;
        }
        internal static int SceneIndex(string name) { return s_SceneOrder.IndexOf(name); }

        internal static AsyncOperation RequestScene(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            s_PendingScene = name;
            s_PendingOp = new AsyncOperation();
            return s_PendingOp;
        }

        private static void LoadPendingScene()
        {
            if (s_PendingScene == null) return;
            string name = s_PendingScene;
            AsyncOperation op = s_PendingOp;
            s_PendingScene = null;
            s_PendingOp = null;
            foreach (GameObject go in AllObjects())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroy && !go.m_Asset) DestroyGameObject(go, true);
            s_Destroys.RemoveAll(d => d.Key.m_Destroyed);
            SceneManager.s_Active = new Scene(name);
            Build(s_Scenes[name]);
            SendToAll("OnLevelWasLoaded", SceneIndex(name));
            op?.Complete();
        }

        // Runs a build of objects as a scene load does: Awake and OnEnable come after the whole build, once its fields are set.
        private static void Build(Action build)
        {
            int before = s_Objects.Count;
            s_Deferring++;
            try { build(); }
            finally { s_Deferring--; }
            if (s_Deferring > 0) return;
            foreach (GameObject go in AllObjects())
                if (go.transform.m_Parent == null && go.activeInHierarchy) go.NotifyActivation(true);
        }

        // ---- the frame ----
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            // Input comes only from the host's queued events, at most one per frame, so a press
            // and a release sent together land on two frames; Unity reads the device each frame.
            if (s_InputEvents.Count > 0) s_InputEvents.Dequeue()();
            for (int guard = 0; s_PendingStarts.Count > 0 && guard < 100; guard++)
            {
                foreach (Behaviour b in s_PendingStarts.ToArray())
                {
                    if (b.m_Destroyed || !b.m_EnabledNotified) { if (b.m_Destroyed) s_PendingStarts.Remove(b); continue; }
                    s_PendingStarts.Remove(b);
                    b.m_Started = true;
                    Send(b, "Start");
                }
                if (s_PendingStarts.TrueForAll(b => !b.m_EnabledNotified)) break;
            }
            // No FixedUpdate or physics step runs in this loop, unlike Unity's, which calls
            // FixedUpdate before Update.
            SendStarted("Update");
            RunCoroutines(false);
            // Not a Unity hook: Tweens handlers run after the Update coroutines and before
            // LateUpdate, and an exception from them is logged so that the rest of the frame goes
            // on.
            try { Tweens?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            SendStarted("LateUpdate");
            RunCoroutines(true);
            foreach (var d in s_Destroys.ToArray())
                if (d.Value <= Time.time + 1e-5f) { s_Destroys.Remove(d); DestroyNow(d.Key); }
            LoadPendingScene();
        }

        private static void SendStarted(string message)
        {
            foreach (GameObject go in AllObjects())
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is Behaviour b && b.m_Started && b.m_EnabledNotified && !b.m_Destroyed) Send(c, message);
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void Reset()
        {
            foreach (GameObject go in AllObjects())
                if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyGameObject(go, true);
            s_Objects.Clear();
            s_PendingStarts.Clear();
            s_Destroys.Clear();
            s_Coroutines.Clear();
            s_InputEvents.Clear();
            s_PendingScene = null;
            s_PendingOp = null;
            QuitRequested = false;
            SceneManager.s_Active = new Scene("");
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Load();
        }

        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---- input for the next frames ----
        public static void PointerDown(Vector2 pos) { s_InputEvents.Enqueue(() => Input.SetButton(0, pos, true)); }
        public static void PointerUp(Vector2 pos) { s_InputEvents.Enqueue(() => Input.SetButton(0, pos, false)); }
        public static void KeyDown(KeyCode key) { s_InputEvents.Enqueue(() => Input.SetKey(key, true)); }
        public static void KeyUp(KeyCode key) { s_InputEvents.Enqueue(() => Input.SetKey(key, false)); }
        // A touch held down with this pressure (0 to 1) until it is lifted (null).
        public static void Touch(float? pressure) { Input.SetTouch(pressure); }

        // Makes a root object a prefab asset (with what is under it): it gets no messages, Find, FindObjectsOfType and the
        // screen dump do not see it, a scene load keeps it, and lookups inside it go by activeSelf; Instantiate makes live copies.
        public static void MakeAsset(GameObject root) { root.m_Asset = true; }

        // ---- host queries ----
        // The active object at a hierarchy path "Root/Child/Grandchild" (inactive objects are not found).
        public static GameObject Find(string path)
        {
            // Unlike GameObject.Find, which takes a bare name anywhere in the hierarchy, the first
            // part must name an active root; for example, "Canvas/Menu" does not find a Menu under
            // any other root.
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in AllObjects())
                if (go.transform.m_Parent == null && go.activeInHierarchy && go.name == parts[0])
                {
                    Transform t = FindActive(go.transform, parts, 1);
                    if (t != null) return t.gameObject;
                }
            return null;
        }
        private static Transform FindActive(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (Transform c in t.m_Children)
                if (c.name == parts[i] && c.gameObject.m_ActiveSelf)
                {
                    Transform r = FindActive(c, parts, i + 1);
                    if (r != null) return r;
                }
            return null;
        }

        // The screen dump: every active object's path, with what its components show.
        public static string Dump()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in AllObjects())
                if (go.transform.m_Parent == null && go.activeInHierarchy) Dump(go.transform, go.name, sb);
            return sb.ToString();
        }
        private static void Dump(Transform t, string path, StringBuilder sb)
        {
            sb.Append(path);
            foreach (Component c in t.gameObject.m_Components)
            {
                string info = c is Behaviour b && !b.m_Enabled ? null : c.DumpInfo();
                if (info != null) sb.Append(" | ").Append(info);
            }
            sb.Append('\n');
            foreach (Transform c in t.m_Children)
                if (c.gameObject.m_ActiveSelf) Dump(c, path + "/" + c.name, sb);
        }
    }
}
