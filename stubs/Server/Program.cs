// Stand-in for the game's account/game server: starts both and runs the worlds' ticks.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Networking;

namespace Server
{
    internal static class Program
    {
        internal const int TICK_MS = 200;

        /// <summary>
        /// Guards all game state: accounts, worlds and what the connections send.
        /// </summary>
        internal static readonly object Sync = new object();
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Milliseconds since the server started.
        /// </summary>
        internal static long Now => clock.ElapsedMilliseconds;

        /// <summary>
        /// The address both servers listen on: SERVER_IP, the setting the client reads, else
        /// 127.0.0.1.
        /// </summary>
        internal static readonly System.Net.IPAddress Address =
            System.Net.IPAddress.Parse(Environment.GetEnvironmentVariable("SERVER_IP") ?? "127.0.0.1");

        private static void Main()
        {
            Start();
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Loads the data, opens both ports and ticks the worlds on a background thread.
        /// </summary>
        internal static void Start()
        {
            GameData.Load(Path.Combine(AppContext.BaseDirectory, "Data"));
            if (Message.Packets.Count == 0)
                Message.InitMessagePackets();
            lock (Sync)
                World.Create();
            AccountServer.Start(3000);
            Connection.Start(2060);
            new Thread(TickWorlds) { IsBackground = true }.Start();
        }

        private static void TickWorlds()
        {
            float mspt = 0;
            while (true)
            {
                long start = Now;
                lock (Sync)
                    foreach (World world in World.All.Values)
                        world.Tick(1000f / TICK_MS, mspt);
                mspt = Now - start;
                Thread.Sleep((int)Math.Max(1, TICK_MS - mspt));
            }
        }
    }
}
