// Stand-in for the Unity engine's Screen, Application, Debug (stdout), Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Both sizes stay at these fixed values until SetResolution changes them, whereas Unity
        /// reports the real screen.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// The fullscreen flag is ignored and the sizes change at once, whereas Unity applies the
        /// switch only after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Application
    {
        static string Dir(string p) { Directory.CreateDirectory(p); return p; }

        // UNITY_PERSISTENT_DATA_PATH when set, else a folder of this user's.
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return Dir(env);
                var home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Dir(Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "engine-standin"));
            }
        }
        public static string temporaryCachePath => Dir(Path.Combine(Path.GetTempPath(), "engine-standin-cache-" + Environment.UserName));
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
        /// <summary>
        /// This only prints the URL, while Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        static void Write(string prefix, object message) => Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        /// <summary>
        /// Only the type, the message and the throwing method are printed, whereas Unity's log of
        /// an exception also carries its stack trace.
        /// </summary>
        public static void LogException(Exception exception) => Write("Exception: ", exception.GetType().Name + ": " + exception.Message
            + (exception.TargetSite == null ? "" : " (in " + exception.TargetSite.DeclaringType?.FullName + "." + exception.TargetSite.Name + ")"));
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        public static void Register(string path, Object obj) => registered[path] = obj;
        /// <summary>
        /// Only objects given to Register are found, and a destroyed one gives null, whereas Unity
        /// loads assets from the project's Resources folders.
        /// </summary>
        public static Object Load(string path) => registered.TryGetValue(path, out var o) && o ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        // Every live object of the type, inactive ones and registered assets included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.Live().OfType<T>().ToArray();
        internal static void Clear() => registered.Clear();
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
