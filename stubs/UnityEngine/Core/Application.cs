// Stand-in for Unity's Application, PlayerPrefs, Debug, Screen, Random and SystemInfo (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        static string Sub(string name)
        {
            var p = Path.Combine(Engine.DataFolder ?? Path.GetFullPath("rundata"), name).Replace('\\', '/');
            Directory.CreateDirectory(p);
            return p;
        }
        public static string persistentDataPath { get { return Sub("persistent"); } }
        public static string dataPath { get { return Sub("Data"); } }
        public static string streamingAssetsPath { get { return Sub("StreamingAssets"); } }
        public static string temporaryCachePath { get { return Sub("cache"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string productName = "WELLELOR";
        public static string companyName = "WELLELOR";
        public static string version = "1.0";
        public static string identifier = "com.wellelor.frontend";
        public static string unityVersion { get { return "2019.4"; } }
        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.Broadcast("OnApplicationQuit", null);
            Engine.QuitRequested = true;
        }
        public static void Quit(int exitCode) { Quit(); }
    }

    // Kept in PlayerPrefs.json in the data folder, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs = new Dictionary<string, string[]>();
        static string FilePath { get { return Engine.DataFolder == null ? null : Path.Combine(Engine.DataFolder, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            prefs = new Dictionary<string, string[]>();
            var f = FilePath;
            if (f != null && File.Exists(f)) prefs = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(f)) ?? prefs;
        }
        public static void Save() { var f = FilePath; if (f != null) File.WriteAllText(f, JsonSerializer.Serialize(prefs)); }

        static void Set(string key, string type, string value) { prefs[key] = new[] { type, value }; Save(); }
        static string Get(string key, string type) { return prefs.TryGetValue(key, out var v) && v[0] == type ? v[1] : null; }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v); }
        public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { if (prefs.Remove(key)) Save(); }
        public static void DeleteAll() { prefs.Clear(); Save(); }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(object message);
    }
    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public void Log(object message) { Log(LogType.Log, message); }
        public void Log(LogType type, object message)
        {
            if (!logEnabled || type > filterLogType && type != LogType.Exception) return;
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        static void Write(LogType t, object m) { ((Logger)unityLogger).Log(t, m); }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int seed { set { InitState(value); } }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                var h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static bool supportsGyroscope { get { return false; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }
}
