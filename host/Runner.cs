// The example that does the Unity player's part: sets the player up (data folder, resources, scene
// builder) and runs frames in real time, about 60 a second.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    internal static class Runner
    {
        internal const float FRAME_TIME = 1f / 60f;

        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame = -1;
        private static bool ready;

        /// <summary>
        /// Once per process: the data folder ($DATA_PATH, else host/Assets), the resources, and
        /// SceneManager's builder hook.
        /// </summary>
        internal static void Setup()
        {
            if (ready)
                return;
            ready = true;
            Application.dataPath = DataPath();
            // The map editor saves into Resources/Maps and moves the old file into Backups.
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "Maps", "Backups"));
            Art.Register();
            SceneManager.SceneBuilder = Scenes.Build;
        }

        /// <summary>
        /// Loads a scene the way the game does, through SceneManager, and runs its first frame.
        /// </summary>
        internal static void Load(string scene)
        {
            Setup();
            SceneManager.LoadScene(scene);
            RunFrame();
        }

        private static string DataPath()
        {
            string path = Environment.GetEnvironmentVariable("DATA_PATH");
            if (!string.IsNullOrEmpty(path))
                return Path.GetFullPath(path);
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Host.csproj")))
                    return Path.Combine(dir.FullName, "Assets");
                if (File.Exists(Path.Combine(dir.FullName, "host", "Host.csproj")))
                    return Path.Combine(dir.FullName, "host", "Assets");
            }
            return Path.Combine(AppContext.BaseDirectory, "Assets");
        }

        /// <summary>
        /// One frame, waiting first so that frames come about 60 a second in real time.
        /// </summary>
        internal static void RunFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            if (lastFrame >= 0 && now - lastFrame < FRAME_TIME)
            {
                Thread.Sleep(TimeSpan.FromSeconds(FRAME_TIME - (now - lastFrame)));
                now = clock.Elapsed.TotalSeconds;
            }
            float delta = lastFrame < 0 ? FRAME_TIME : (float)Math.Min(now - lastFrame, 0.1);
            lastFrame = now;
            PlayerLoop.RunFrame(delta);
        }

        internal static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                RunFrame();
        }

        internal static void RunFor(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
                RunFrame();
            while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>
        /// Runs frames until the condition holds or the time is up; tells which.
        /// </summary>
        internal static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= end)
                    return false;
                RunFrame();
            }
            return true;
        }
    }
}
