// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are builds registered by the host).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        public string name { get { return m_Name ?? ""; } }
    }

    public static class SceneManager
    {
        internal static Scene s_Active = new Scene("");
        public static Scene GetActiveScene() { return s_Active; }
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
    }
}
