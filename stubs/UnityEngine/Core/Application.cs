// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // GAME_DATA_PATH when set, else a folder beside the program.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        // Sends OnApplicationQuit; the host sees PlayerLoop.QuitRequested and stops stepping.
        public static void Quit() { PlayerLoop.Quit(); }
    }
}
