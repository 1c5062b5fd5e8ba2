using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh player for each test: no objects, no scenes, and prefs kept in a file of the test's own.</summary>
    public abstract class PlayerTest : IDisposable
    {
        protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs.json");
        protected readonly List<string> Log = new List<string>();

        protected PlayerTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
            PlayerPrefs.Reload();
            Engine.Reset();
            ResetStatics();
            UnityEngine.Debug.Logged += Record;
            GameBootstrap.InitializeAll();
            GameBootstrap.Localization.CurrentLanguage = GameBootstrap.Localization.FallbackLanguage;
        }

        // Each test is a new run of the program: the game's static fields start as they stood
        // before the first test ran, as a new process would have them.
        private static Dictionary<System.Reflection.FieldInfo, object> initialStatics;

        protected static void ResetStatics()
        {
            if (initialStatics == null)
            {
                initialStatics = new Dictionary<System.Reflection.FieldInfo, object>();
                foreach (Type type in typeof(GameControl).Assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral && !field.IsInitOnly)
                            initialStatics[field] = Copy(field.GetValue(null));
                }
            }
            foreach (var pair in initialStatics)
                pair.Key.SetValue(null, Copy(pair.Value));
        }

        private static object Copy(object value)
        {
            if (value is Array array) return array.Clone();
            Type type = value?.GetType();
            if (type != null && type.IsGenericType && value is System.Collections.IEnumerable && !(value is string))
                return Activator.CreateInstance(type, value);
            return value;
        }

        private void Record(string line)
        {
            lock (Log) Log.Add(line);
        }

        protected string[] Exceptions()
        {
            lock (Log) return Log.Where(l => l.StartsWith("Exception:")).ToArray();
        }

        public virtual void Dispose()
        {
            UnityEngine.Debug.Logged -= Record;
            File.Delete(PrefsFile);
        }
    }

    /// <summary>A stand-in server run as a process, the lines it prints kept.</summary>
    public abstract class StandInProcess : IDisposable
    {
        protected Process process;
        protected readonly List<string> lines = new List<string>();

        /// <summary>Starts the process and waits until it prints a line starting with ready.</summary>
        protected void Run(ProcessStartInfo info, string ready, string failure)
        {
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.UseShellExecute = false;
            process = Process.Start(info);
            var started = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (lines) lines.Add(e.Data);
                if (e.Data.StartsWith(ready)) started.Set();
            };
            process.BeginOutputReadLine();
            if (!started.Wait(30000)) throw new InvalidOperationException(failure);
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// The stand-in game and config server (stubs/GameServer), run once for the tests on its
    /// usual ports, at the loopback address GAME_TEST_HOST (default 127.0.0.1); a line written to
    /// Push reaches it as if typed on its standard input.
    /// </summary>
    public sealed class StandInServer : StandInProcess
    {
        public static readonly string Host = Environment.GetEnvironmentVariable("GAME_TEST_HOST") is string h && h.Length > 0 ? h : "127.0.0.1";
        public static readonly string ConfigUrl = "http://" + Host + ":8088/config_links.json";

        public StandInServer()
        {
            Run(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + " --host " + Host),
                "config http", "the stand-in server did not start");
        }

        public void Push(string line) => process.StandardInput.WriteLine(line);

        /// <summary>The lines the server printed since the mark.</summary>
        public string[] Since(int mark)
        {
            lock (lines) return lines.Skip(mark).ToArray();
        }

        public int Mark()
        {
            lock (lines) return lines.Count;
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<StandInServer> { }

    /// <summary>The program as start/ starts it, against the stand-in server.</summary>
    [Collection("program")]
    public abstract class ProgramTest : PlayerTest
    {
        protected readonly StandInServer Server;
        protected readonly int ServerMark;

        protected ProgramTest(StandInServer server, string trackingUrl = null)
        {
            Server = server;
            ServerMark = server.Mark();
            Program.Boot(StandInServer.ConfigUrl, trackingUrl ?? "http://" + StandInServer.Host + ":3000");
            Assert.True(Until(() => LoginViewScript.instance != null && GameConfig.serverIp == StandInServer.Host), "the login screen with the served config");
        }

        /// <summary>Starts the program again, as a new process would, on the prefs stored so far.</summary>
        protected static void Restart()
        {
            SocketIOController.instance?.CloseSocket();
            Engine.Reset();
            ResetStatics();
            PlayerPrefs.Reload();
            GameBootstrap.InitializeAll();
            Program.Boot(StandInServer.ConfigUrl, "http://" + StandInServer.Host + ":3000");
        }

        protected static bool Until(Func<bool> condition, float seconds = 10f) => Engine.RunUntil(condition, seconds);

        protected static void Run(float seconds) => Engine.RunFor(seconds);

        protected static bool Loaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;

        protected bool ServerSaw(string text) => Server.Since(ServerMark).Any(l => l.Contains(text));

        protected static string Shown(string name) => GameObject.Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;

        protected void LogIn(string user = "alice01", string password = "secret12")
        {
            Device.Type("ip_user", user);
            Device.Type("ip_pass", password);
            Device.Click("LoginRequest");
        }

        /// <summary>Logs in, then picks the game's tile in the lobby and waits for its room.</summary>
        protected void EnterRoom(string gameId)
        {
            LogIn();
            Assert.True(Until(() => Loaded("lobby") && LobbyViewScript.instance.GetComponentsInChildren<ItemGame>().Any(i => i.GetGameKey() == gameId)), "the lobby's game list");
            LobbyViewScript.instance.GetComponentsInChildren<ItemGame>().First(i => i.GetGameKey() == gameId).ClickItemGame();
            Assert.True(Until(() => Loaded("room") && GameObject.Find("ItemBet(Clone)") != null), "the room's stake list");
        }

        /// <summary>
        /// Seats the player at a table of the game: through the game's room and its first stake for
        /// the six games of the lobby; for the others, by logging in with the game stored as the
        /// last one played, at which the server seats the player again (its scenario's
        /// "GAMEID:LoginRequest").
        /// </summary>
        protected void EnterTable(string gameId)
        {
            if (new[] { "8005", "8012", "8006", "8004", "8008", "8013" }.Contains(gameId))
            {
                EnterRoom(gameId);
                Device.Click("ItemBet(Clone)#1", "ClickItemMC");
            }
            else
            {
                GameBootstrap.PrefsStore.CurrentGameId = gameId;
                LogIn();
            }
            Assert.True(Until(() => Loaded(GameConfig.gameSceneMap[gameId])), "the table's scene");
        }

        public override void Dispose()
        {
            GameControl.instance?.cubeia?.CloseSocket();
            SocketIOController.instance?.CloseSocket();
            base.Dispose();
        }
    }
}
