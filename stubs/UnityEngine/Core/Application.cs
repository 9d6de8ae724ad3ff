// Stand-in for UnityEngine.Application and its enums (Unity engine): paths under settable folders, platform facts, quit and log events.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        Switch = 32
    }

    public enum SystemLanguage
    {
        Dutch = 9,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string s_PersistentDataPath;

        public static event Action quitting;

        public static event LogCallback logMessageReceived;

        // persistentDataPath = SetPersistentDataPath value, else env GAME_PERSISTENT_DATA, else ~/.local/share/Program/Game.
        public static string persistentDataPath
        {
            get
            {
                string path = s_PersistentDataPath;
                if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".local", "share", "Program", "Game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Stand-in setter: points persistentDataPath (and PlayerPrefs) at another folder; null restores the default.</summary>
        public static void SetPersistentDataPath(string path)
        {
            s_PersistentDataPath = path;
            PlayerPrefs.ClearCache();
        }

        // The repository's Assets folder (see AssetStore).
        public static string dataPath { get { return AssetStore.AssetsRoot; } }

        public static string streamingAssetsPath { get { return Path.Combine(AssetStore.AssetsRoot, "StreamingAssets"); } }

        /// <summary>
        /// Fixed here: LinuxPlayer, never the editor, always playing; Unity reports the platform
        /// and state it actually runs in.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Always "1.0" here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>
        /// Starts at 0 and ResetState restores 0; Unity's default is -1.
        /// </summary>
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Only these eight languages are recognised, from the UI culture's two-letter name, and
        /// all others give English; Unity knows many more and can return Unknown.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru": return SystemLanguage.Russian;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "nl": return SystemLanguage.Dutch;
                    case "pt": return SystemLanguage.Portuguese;
                    case "de": return SystemLanguage.German;
                    default: return SystemLanguage.English;
                }
            }
        }

        // No browser here: the URL is only logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineLoop.Quit();
        }

        internal static void RaiseQuitting()
        {
            Action handlers = quitting;
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList())
            {
                try
                {
                    h();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        [ThreadStatic] private static bool t_InLogCallback;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null || t_InLogCallback) return;
            t_InLogCallback = true;
            try
            {
                handlers(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.WriteLine("[Exception] in logMessageReceived handler: " + e);
            }
            finally
            {
                t_InLogCallback = false;
            }
        }

        internal static void ResetState()
        {
            quitting = null;
            logMessageReceived = null;
            targetFrameRate = 0;
        }
    }
}
