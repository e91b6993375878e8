// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): there are no scene files; a load only changes which named scene is loaded/active, on a later frame, and fires sceneLoaded. No object is created or destroyed.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;

        public string name => SceneManager.NameOf(m_Handle);
        public int buildIndex => m_Handle - 1;
        public bool isLoaded => SceneManager.IsLoaded(m_Handle);
        public bool IsValid() => m_Handle != 0;

        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        // A scene's handle is its build index + 1, given in the order names are first used; "Main" is index 0 and loaded at start.
        static readonly List<string> s_Names = new List<string> { "Main" };
        static readonly List<int> s_Loaded = new List<int> { 1 };
        static int s_Active = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => s_Loaded.Count;

        internal static string NameOf(int handle) => handle > 0 && handle <= s_Names.Count ? s_Names[handle - 1] : null;
        internal static bool IsLoaded(int handle) => s_Loaded.Contains(handle);

        static int HandleOf(string sceneName)
        {
            int i = s_Names.IndexOf(sceneName);
            if (i < 0) { s_Names.Add(sceneName); i = s_Names.Count - 1; }
            return i + 1;
        }

        public static Scene GetActiveScene() => new Scene { m_Handle = s_Active };

        /// <summary>As in Unity, the load happens on the next frame, not during the call.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Begin(HandleOf(sceneName), mode);

        /// <summary>An operation that is done on the next frame, when the scene has loaded.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Begin(HandleOf(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Begin(HandleOf(sceneName), mode);

        static AsyncOperation Begin(int handle, LoadSceneMode mode) => new AsyncOperation(() => Load(handle, mode));

        static void Load(int handle, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) s_Loaded.Clear();
            if (!s_Loaded.Contains(handle)) s_Loaded.Add(handle);
            if (mode == LoadSceneMode.Single) s_Active = handle;
            sceneLoaded?.Invoke(new Scene { m_Handle = handle }, mode);
        }
    }
}
