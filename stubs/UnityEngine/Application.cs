// Stands in for Unity's engine core: Application, Debug and the script attributes the game uses.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown, Hungarian = Hugarian
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>
        /// Unlike Unity, which gives a fixed per-platform folder, this path is
        /// UNITY_PERSISTENT_DATA_PATH when set, else .run/data under the folder that holds
        /// Game.csproj (or under the current directory if none does); the folder is created on each
        /// read.
        /// </summary>
        public static string persistentDataPath => Folder(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "data");
        public static string dataPath => Folder(null, "app");
        /// <summary>
        /// Fixed values: Unity reports the build's own product name, version, running platform and
        /// the device language. Here these never change.
        /// </summary>
        public static string productName => "JigsawPuzzle";
        public static string version => "1.0";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only stored here, unlike Unity, which paces frames by it. Engine.Frame always steps by
        /// Engine.DeltaTime.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        // The device's advertising id: the setting UNITY_ADVERTISING_ID, else one made once and kept in the data folder.
        // The answer (the id, tracking on, no error) comes on the next frame.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            string id = Environment.GetEnvironmentVariable("UNITY_ADVERTISING_ID");
            if (string.IsNullOrEmpty(id))
            {
                string file = Path.Combine(persistentDataPath, "AdvertisingId.txt");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString());
                id = File.ReadAllText(file);
            }
            Engine.Post(() => delegateMethod(id, true, ""));
            return true;
        }

        static string Folder(string setting, string name)
        {
            string dir = string.IsNullOrEmpty(setting) ? Path.Combine(RepoRoot(), ".run", name) : setting;
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static string RepoRoot() => Up("Game.csproj") ?? Directory.GetCurrentDirectory();

        // The first folder holding `relative`, walking up from the current dir, then from the app base dir.
        internal static string Up(string relative)
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, relative)) || Directory.Exists(Path.Combine(d.FullName, relative))) return d.FullName;
            return null;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here, unlike Unity, which gives true in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order = 0) { }
    }
}
