// The example that does the Unity player's part: starts the named scene (Title by default), prints
// it, then runs frames and, between them, the commands read from standard input, one a line; it
// exits at the end of input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "Title";
            if (Array.IndexOf(Scenes.Names, scene) < 0)
            {
                Console.Error.WriteLine($"Unknown scene '{scene}'; one of: {string.Join(", ", Scenes.Names)}");
                return 2;
            }

            if (scene != "Title")
                Console.Error.WriteLine($"Note: {scene} uses the game data and account that logging in on the Title scene brings; started alone it has none.");
            Runner.Load(scene);
            Runner.RunFor(0.5f);
            Commands.Run("ui");

            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            while (!Commands.QuitRequested)
            {
                if (lines.TryTake(out string line))
                    Commands.Run(line);
                else if (lines.IsCompleted)
                    break;
                else
                    Runner.RunFrame();
            }

            Console.Out.Flush();
            // Socket and timer threads of the game must not keep the process alive.
            Environment.Exit(0);
            return 0;
        }
    }
}
