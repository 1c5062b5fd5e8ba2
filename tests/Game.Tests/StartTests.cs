/*
 * Drives the program from its start through logging in and registering. The base constructor boots
 * against the config URL and waits for the login screen, so every test begins there. Each test
 * then types and clicks through Device, advances engine time with Run or Until, and checks loaded
 * scenes, shown texts, stored prefs and what the server printed. All tests share one server
 * process, so server-log checks look only at lines printed after ServerMark.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The screen framework on the engine stand-in, the start against the config
    // server, and logging in and registering on the game server.
    public class StartTests : ProgramTest
    {
        public StartTests(StandInServer server) : base(server) { }

        [Fact]
        public void TheStartAppliesTheServedConfigAndShowsTheLoginScreen()
        {
            // The config's game list, IP map and loaded flag come from what the server served, and
            // the update_info.json request shows in its log. No logged line since the test began
            // starts with "Exception:".
            Assert.True(Loaded("login"));
            Assert.Equal("8005", GameConfig.gameIds[0]);
            Assert.Equal(StandInServer.Host, GameConfig.gameIpMap["8005"]);
            Assert.Equal(1, GameBootstrap.PrefsStore.IsLoadedConfig);
            Assert.True(ServerSaw("GET /update_info.json"));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void AStoredConfigThatFailsToParseIsDownloadedAgainAtTheNextStart()
        {
            // The start's second download, which refreshes the stored copy, is let through first.
            Assert.True(Until(() => Server.Since(ServerMark).Count(l => l.Contains("GET /update_info.json")) >= 2));
            // Half a second more lets the refreshed copy be stored, so that refresh cannot
            // overwrite the edit below.
            Run(0.5f);
            // Renaming the key leaves the stored JSON without "hotline". Restart boots again on
            // the prefs stored so far, and the hotline is expected back from the server.
            GameBootstrap.PrefsStore.ConfigJson = GameBootstrap.PrefsStore.ConfigJson.Replace("\"hotline\"", "\"no_hotline\"");
            Restart();
            Assert.True(Until(() => GameControl.instance.isLoadedConfig && GameConfig.hotline == "0123456789"), "the downloaded config");
        }

        [Fact]
        public void AShortUserNameIsRefusedOnTheLoginScreenAndNothingIsSent()
        {
            // "bob" has three letters and the login screen refuses it itself. The second of
            // running gives any request time to reach the server's log before the check.
            LogIn("bob");
            Run(1f);
            Assert.Equal(GameBootstrap.Localization.Translate("register_tenkhonghople"), Shown("txt_message"));
            Assert.False(ServerSaw("LoginRequest"));
        }

        [Fact]
        public void AnActionReachesTheControllerAndTheAnswerReachesTheView()
        {
            // The view's LoginRequest reaches GameLoginController's SendLoginRequest, which finds no
            // network and answers through the message box.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                LogIn();
                Assert.Equal(GameBootstrap.Localization.Translate("reconect_disconnect"), Shown("txt_message"));
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            ((Interface.IView)LoginViewScript.instance).OnUpdateView("HanelMessageError", "refused");
            // Calling the view's OnUpdateView directly with the HanelMessageError key routes the
            // text into txt_message with no controller involved.
            Assert.Equal("refused", Shown("txt_message"));
        }

        [Fact]
        public void ACoroutineWaitsItsSecondsAndATweenEndsOnTheFrames()
        {
            // With a config stored, GameControl applies the stored copy after the wait; first the
            // start's second download, which refreshes the stored copy, is let through.
            Assert.True(Until(() => Server.Since(ServerMark).Count(l => l.Contains("GET /update_info.json")) >= 2));
            Run(0.5f);
            GameBootstrap.PrefsStore.ConfigJson = GameBootstrap.PrefsStore.ConfigJson.Replace("0123456789", "0999");
            GameControl.instance.StartCoroutine(GameControl.instance.WaitThenLoadConfig(2f));
            // The coroutine waits two seconds of engine time. At 1.9 the served hotline still
            // stands; by 2.1 the stored "0999" is applied.
            Run(1.9f);
            Assert.Equal("0123456789", GameConfig.hotline);
            Run(0.2f);
            Assert.Equal("0999", GameConfig.hotline);

            // The register screen opens when the login screen's slide-out tween completes.
            Device.Click("ClickRegister");
            // The scene is not loaded 0.9 seconds after the click but is within a further second,
            // so the tween ends between 0.9 and 1.9 seconds.
            Run(0.9f);
            Assert.False(Loaded("register"));
            Assert.True(Until(() => Loaded("register"), 1f));
        }

        [Fact]
        public void LoggingInReachesTheLobbyWithTheServersProfile()
        {
            LogIn();
            Assert.True(Until(() => Loaded("lobby") && !Loaded("login")));
            Assert.True(ServerSaw("LoginRequest user={\"Userid\":1,\"Username\":\"alice01\""));
            Assert.Equal(500000, GameBootstrap.PrefsStore.ChipBalance);
            Assert.Equal(1001, GameBootstrap.PrefsStore.UserId);
            Run(0.5f);
            Assert.Equal("alice01", Shown("txt_name"));
            // The balance 500000 is shown with dots grouping thousands, once half a second has let
            // the lobby fill.
            Assert.Equal("500.000", Shown("chipTxt"));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void AFrameWhoseHeaderArrivesInTwoPiecesIsReadWhole()
        {
            LogIn();
            Assert.True(Until(() => Loaded("lobby")));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A listener on port 0 gets a free loopback port, and the game socket is pointed at
            // it, so the test plays the server's side byte by byte.
            GameControl.instance.cubeia.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using Socket peer = listener.AcceptSocket();
            listener.Stop();
            // A ping (class 7, id 42), its length's four bytes sent first; the game answers it.
            byte[] ping = { 0, 0, 0, 9, 7, 0, 0, 0, 42 };
            // The length 9 counts all nine bytes, its own four included. The 200 ms pause lets the
            // reader get the header alone before the rest arrives.
            peer.Send(ping, 0, 4, SocketFlags.None);
            Thread.Sleep(200);
            peer.Send(ping, 4, 5, SocketFlags.None);
            var received = new List<byte>();
            Assert.True(Until(() =>
            {
                // Each poll drains what has arrived. The answer counts as found when the received
                // bytes, joined by commas, contain the ping's nine bytes.
                while (peer.Available > 0) { var b = new byte[peer.Available]; received.AddRange(b.Take(peer.Receive(b))); }
                return string.Join(",", received).Contains(string.Join(",", ping));
            }), "the ping's answer");
        }

        [Fact]
        public void ARefusedPasswordShowsTheServersMessage()
        {
            LogIn("alice01", "wrongpass1");
            Assert.True(Until(() => Shown("txt_message") == "Sai mat khau"));
            Assert.False(Loaded("lobby"));
        }

        [Fact]
        public void RegisteringSendsARegistrationLoginAndHandlesTheAnswer()
        {
            Device.Click("ClickRegister");
            Assert.True(Until(() => RegisterViewScript.instance != null && Loaded("register")));
            Device.Type("inputName", "newbie01");
            Device.Type("inputPass", "secret12");
            Device.Type("inputConfirmPass", "secret12");
            Device.Click("SendRegisterRequest");
            // The registration goes out as a login whose JSON has the new name and Reg set to 1.
            // Confirming the shown answer leads to the lobby with the name stored.
            Assert.True(Until(() => ServerSaw("\"Username\":\"newbie01\"") && ServerSaw("\"Reg\":1")));
            Assert.True(Until(() => Shown("txt_message") == "Dang ky thanh cong"));
            Device.Click("btn_ok");
            Assert.True(Until(() => Loaded("lobby")));
            Assert.Equal("newbie01", GameBootstrap.PrefsStore.PlayerName);
        }
    }
}
