// The stand-in game and config server: a plain stand-in for the game's servers, which are not
// rebuilt. Everything binds to one loopback address: --host (GS_HOST, default 127.0.0.1).
//   HTTP (--http-port, GS_HTTP_PORT, default 8088): serves the files of the http folder by path;
//     in .json files {{HTTP}}, {{HOST}} and {{TRACKING}} become this server's base URL, host and
//     the tracking (Socket.IO) URL. The links document is /config_links.json.
//   TCP (--tcp-port, GS_TCP_PORT, default 4123): the Firebase/Styx packets of stubs/Firebase;
//     answers login, logout, ping, join, leave and create table, and JSON requests by their evt
//     from the scenario file (--scenario, GS_SCENARIO, default scenario.json beside the program).
//   --tracking-port (GS_TRACKING_PORT, default 3000), --http-dir (GS_HTTP_DIR, default http beside
//     the program).
// Each packet, JSON and HTTP request received or sent is printed on one line. A line typed on
// standard input is pushed to every connected client: "service {json}", "game {json}", or a bare
// JSON line (service channel).
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string baseDir = AppContext.BaseDirectory;
            string host = Setting(args, "--host", "GS_HOST", "127.0.0.1");
            int httpPort = int.Parse(Setting(args, "--http-port", "GS_HTTP_PORT", "8088"));
            int tcpPort = int.Parse(Setting(args, "--tcp-port", "GS_TCP_PORT", "4123"));
            int trackingPort = int.Parse(Setting(args, "--tracking-port", "GS_TRACKING_PORT", "3000"));
            string scenarioPath = Setting(args, "--scenario", "GS_SCENARIO", Path.Combine(baseDir, "scenario.json"));
            string httpDir = Setting(args, "--http-dir", "GS_HTTP_DIR", Path.Combine(baseDir, "http"));

            JObject scenario = JObject.Parse(File.ReadAllText(scenarioPath));

            ConfigHttp http = new ConfigHttp(httpDir, host, httpPort, trackingPort);
            http.Start();
            GameTcp game = new GameTcp(host, tcpPort, scenario);
            game.Start();
            Console.WriteLine("config http://" + host + ":" + httpPort + "/config_links.json, game " + host + ":" + tcpPort + ", scenario " + scenarioPath);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                game.Push(line);
            }
            // Standard input closed (e.g. started in the background): keep serving.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        // The value after the argument name, else the environment variable, else the default.
        private static string Setting(string[] args, string name, string env, string fallback)
        {
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == name)
                {
                    return args[i + 1];
                }
            }
            string value = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
