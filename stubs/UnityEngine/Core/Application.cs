// Stand-in for Unity's engine (UnityEngine.Application): the running player's settings and data folders.
using System;
using System.Globalization;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The platforms the game tests for.</summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    /// <summary>The languages a device may be set to.</summary>
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    /// <summary>Priority of background loading threads.</summary>
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    /// <summary>The running player: platform, folders, language, level loading.</summary>
    public static class Application
    {
        static string s_persistentDataPath;

        /// <summary>The headless player stands in for the Android build.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>True: the game is playing.</summary>
        public static bool isPlaying { get { return true; } }
        static string s_dataPath;
        /// <summary>The folder of the player's data: the program's folder, or the one SetDataPath chose.</summary>
        public static string dataPath { get { return s_dataPath ?? AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        /// <summary>Host hook of the stand-in: chooses dataPath (the editor's Assets folder when the start stands in for the editor).</summary>
        public static void SetDataPath(string path) { s_dataPath = path; }
        /// <summary>The writable data folder: set by SetPersistentDataPath, else $GAME_DATA_PATH, else ./GameData (created on use).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = s_persistentDataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>Host hook of the stand-in: chooses the persistent data folder (null: back to the default).</summary>
        public static void SetPersistentDataPath(string path) { s_persistentDataPath = path; }
        /// <summary>The frame rate the game asks for (kept only: the headless player runs 30 frames a second).</summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Priority of background loading (kept only).</summary>
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        /// <summary>The language of the machine's culture (English when it names none).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string n = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }
        /// <summary>Loads the scene of this build index asynchronously, replacing the loaded ones.</summary>
        public static AsyncOperation LoadLevelAsync(int index) { return SceneManager.LoadSceneAsync(index, LoadSceneMode.Single); }
        /// <summary>Loads the scene of this name asynchronously, replacing the loaded ones.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Single); }
    }
}
