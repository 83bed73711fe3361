using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Player;
using Xunit;

// The engine stand-in is one per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>The server stand-in on a free loopback port and the Player started against it, as a player runs them.</summary>
    public sealed class GameRun : IDisposable
    {
        public WebApplication Server;
        public PlayerHost Player;
        public readonly string Url;
        /// <summary>
        /// One data folder per run, kept across Restart and deleted on Dispose.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        GameRun(int port) { Url = "http://127.0.0.1:" + port + "/"; }

        /// <summary>Server up, Player booted (a new user registered), the Title scene showing.</summary>
        public static GameRun Start(bool server = true, string referrer = null)
        {
            var run = new GameRun(FreePort());
            if (server) run.StartServer();
            // The referrer goes only to this first start; Restart passes none.
            run.Player = PlayerHost.Start(run.Url, run.Data, referrer);
            return run;
        }

        /// <summary>Started, the tutorial done on the server, then (after before) the Home scene loaded.</summary>
        public static GameRun Home(Action<GameRun> before = null)
        {
            var run = Start();
            run.User.Data.tutorial_progress = 4;
            before?.Invoke(run);
            run.Run("scene Home");
            return run;
        }

        public void StartServer() => Server = GameServerHost.Start(Url);

        /// <summary>The app started again on the same phone (same data folder).</summary>
        public void Restart()
        {
            Player.Dispose();
            Player = PlayerHost.Start(Url, Data);
        }

        /// <summary>
        /// The server's user matching the Player's current GenerateId; Single throws on none or
        /// several.
        /// </summary>
        public GameServer.User User => GameServerHost.State.Users.Single(u => u.GenerateId == MainManager.User.GenerateId);

        /// <summary>Runs the commands, one a line; returns what they printed.</summary>
        public string Run(params string[] commands) => string.Concat(commands.Select(c => Player.Run(c)));

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and released for the server.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            // The Player stops before the server; a folder still in use is left behind without
            // failing the test.
            Player?.Dispose();
            Server?.StopAsync().Wait();
            Server?.DisposeAsync().AsTask().Wait();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
