// Stand-in for UnityEngine.Application (Unity engine): data paths found on disk, quitting and the log event.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13, OSXEditor = 0, WindowsEditor = 7, LinuxEditor = 16 }

    public static class Application
    {
        /// <summary>Environment variable that moves persistentDataPath (tests point it at a temp folder).</summary>
        public const string PersistentDataPathVariable = "GAME_PERSISTENT_DATA_PATH";

        static string s_FoundFor, s_Found;

        /// <summary>"&lt;repo&gt;/Assets": StandIn.AssetsPath if set, else the nearest ancestor of the current directory holding Assets/StreamingAssets.</summary>
        public static string dataPath
        {
            get
            {
                if (!string.IsNullOrEmpty(StandIn.AssetsPath)) return Path.GetFullPath(StandIn.AssetsPath);
                string cwd = Directory.GetCurrentDirectory();
                if (s_FoundFor == cwd) return s_Found;
                for (DirectoryInfo d = new DirectoryInfo(cwd); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets")))
                    {
                        s_FoundFor = cwd;
                        return s_Found = Path.Combine(d.FullName, "Assets");
                    }
                return Path.Combine(cwd, "Assets");
            }
        }

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MartialSchool");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>True once Quit was called (then the quitting event fires): the player stops its frame loop on it.</summary>
        public static bool isQuitRequested { get; private set; }
        public static event Action quitting;

        public static void Quit()
        {
            if (isQuitRequested) return;
            isQuitRequested = true;
            quitting?.Invoke();
        }

        internal static void ResetQuit() { isQuitRequested = false; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }
}
