// Part of the stand-in for the Unity engine: Time, Debug, Application, Screen, SystemInfo, LayerMask, Resources, assets, attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Here this is the summed simulated step time, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * s_TimeScale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }


    public static class Debug
    {
        public static bool isDebugBuild { get { return Engine.IsDebugBuild; } }

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace("\n", " | "));
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Engine.LoggedExceptions++; Write("Exception: ", exception.GetType().Name + ": " + exception.Message + " " + FirstFrame(exception)); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        private static string FirstFrame(Exception e)
        {
            string st = e.StackTrace ?? "";
            int i = st.IndexOf('\n');
            return (i < 0 ? st : st.Substring(0, i)).Trim();
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static bool isEditor { get { return Engine.IsEditor; } }
        /// <summary>
        /// These are fixed here as if always in play mode on an Android device, while in Unity they
        /// follow the real platform and editor state.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string identifier { get; set; } = "com.company.game";
        /// <summary>
        /// Only logs the link, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Quit();
            Engine.QuitRequested = true;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct LayerMask
    {
        private static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // Unknown layer names get the next free user layer, so a scene and the code that asks agree.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = s_Names.IndexOf(layerName);
            if (i >= 0) return i;
            if (s_Names.Count >= 32) return -1;
            // Unity returns -1 for a name not defined in the project. Here the first new name gets
            // layer 8, since the list starts with 8 entries.
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            // Only TextAsset can be loaded here, and a request for any other asset type gives
            // null.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = FindFile(path);
            return file == null ? null : new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
            return null;
        }
    }
}
