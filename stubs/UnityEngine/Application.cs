// Stand-in for Unity (UnityEngine): Application - the save folder and Quit. Written from what the game's scripts call.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // FLUTTER_DATA, else a "Flutter" folder in the user's local data.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("FLUTTER_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Flutter");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying => true;

        // Sets Engine.QuitRequested (play/ stops) and sends OnApplicationQuit.
        public static void Quit() => Engine.Quit();
    }
}
