// Stand-in for the Unity engine: Application, SystemInfo, SleepTimeout, QualitySettings, Profiler.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Application
    {
        static string s_PersistentDataPath;

        // The start sets it from its --data folder; by default a folder in the working directory.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null) persistentDataPath = "PlayerData";
                return s_PersistentDataPath;
            }
            set
            {
                s_PersistentDataPath = Path.GetFullPath(value);
                Directory.CreateDirectory(s_PersistentDataPath);
            }
        }

        /// <summary>
        /// Unity's dataPath is the game's own data folder; here it and the two paths below sit
        /// inside persistentDataPath.
        /// </summary>
        public static string dataPath { get { return Path.Combine(persistentDataPath, "Data"); } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }
        public static string streamingAssetsPath { get { return Path.Combine(persistentDataPath, "StreamingAssets"); } }

        /// <summary>
        /// These are fixed answers here, while Unity reports the real platform, system language and
        /// app version.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; }

        // There is no browser: the address is printed.
        public static void OpenURL(string url)
        {
            Console.WriteLine("open URL: " + url);
        }
    }

    public sealed class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public sealed class Profiler
    {
        public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
    }
}
