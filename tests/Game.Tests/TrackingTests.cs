using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The stand-in tracking server (stubs/TrackingServer, `node server.js PORT`; its npm install is
    /// done beforehand, as .ci/run does), run for these tests on a free port of 127.0.0.1.
    /// </summary>
    public sealed class StandInTrackingServer : StandInProcess
    {
        public readonly string Url;

        public StandInTrackingServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "TrackingServer", "server.js"))) dir = Path.GetDirectoryName(dir);
            Run(new ProcessStartInfo("node", "server.js " + port) { WorkingDirectory = Path.Combine(dir, "stubs", "TrackingServer") },
                "tracking server on", "the stand-in tracking server did not start (npm install in stubs/TrackingServer?)");
            // The Socket.IO client waits on pool threads while it talks to a live server; with only
            // the few the pool starts with, the config download queues behind it for longer than
            // the frames a test allows it.
            ThreadPool.GetMinThreads(out int workers, out int ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 32), ports);
        }

        /// <summary>Whether the server printed a line holding every one of the texts.</summary>
        public bool Saw(params string[] texts)
        {
            lock (lines) return lines.Any(l => texts.All(l.Contains));
        }
    }

    // The tracking socket.
    public class TrackingTests : ProgramTest, IClassFixture<StandInTrackingServer>
    {
        private readonly StandInTrackingServer tracking;

        public TrackingTests(StandInServer server, StandInTrackingServer tracking) : base(server, tracking.Url)
        {
            this.tracking = tracking;
        }

        [Fact]
        public void TheTrackingEventsOfALoginReachTheTrackingServer()
        {
            LogIn();
            Assert.True(Until(() => Loaded("lobby")));
            string[][] events =
            {
                new[] { "event changeScene {", "\"scene_name\":\"LOGIN_VIEW\"" },
                new[] { "event Event {\"event\":\"load_config\",\"d\":" },
                new[] { "event reginfo {", "\"username\":\"alice01\"", "\"gameid\":8005", "\"scene_name\":\"LOGIN_VIEW\"" },
                new[] { "event changeScene {", "\"username\":\"alice01\"", "\"scene_name\":\"GAMELIST_VIEW\"" },
                new[] { "event Event {\"event\":\"login_success\",\"d1\":" },
            };
            // The socket sends on its own threads.
            SpinWait.SpinUntil(() => events.All(tracking.Saw), 30000);
            foreach (string[] texts in events)
                Assert.True(tracking.Saw(texts), string.Join(" ", texts));
        }
    }
}
