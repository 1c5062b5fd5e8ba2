using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The room, create table, change stake, settings, invite, chat and feedback screens.
    public class LobbyTests : ProgramTest
    {
        public LobbyTests(StandInServer server) : base(server) { }

        /// <summary>
        /// Compares against the current translation instead of fixed text, so these assertions
        /// follow whatever the localization table holds.
        /// </summary>
        private static string T(string key) => GameBootstrap.Localization.Translate(key);

        /// <summary>
        /// Needs both the scene loaded and an object of the same name found, so a scene that is
        /// loaded but whose root cannot be found does not count as open.
        /// </summary>
        private static bool Opened(string scene) => Loaded(scene) && GameObject.Find(scene) != null;

        /// <summary>
        /// Searches only under the named screen, so a text with the same name elsewhere, such as
        /// txt_bet in another dialog, is not picked. It throws and fails the test if the screen or
        /// the text is absent.
        /// </summary>
        private static string ShownIn(string screen, string name) => GameObject.Find(screen).GetComponentsInChildren<Text>().First(t => t.name == name).text;

        private static bool Toggled(string name) => GameObject.Find(name).GetComponent<Toggle>().isOn;

        /// <summary>
        /// Counts only the rows under invite_friend, so rows left in other screens do not affect
        /// the assertions on the list.
        /// </summary>
        private static ItemInviteUI[] InviteRows() => GameObject.Find("invite_friend").GetComponentsInChildren<ItemInviteUI>();

        [Fact]
        public void TheRoomListsTheServersStakesAndPickingOneTheBalanceCoversJoinsItsTable()
        {
            EnterRoom("8005");
            // Waits for five stake rows before reading their labels, which show thousands
            // shortened as K.
            Assert.True(Until(() => RoomViewScripts.instance.GetComponentsInChildren<ItemBetUI>().Length == 5));
            Assert.Equal(new[] { "100", "500", "1K", "5K", "10K" }, RoomViewScripts.instance.GetComponentsInChildren<ItemBetUI>().Select(i => i.GetComponentInChildren<Text>().text));

            // Joining needs ten times the stake.
            GameBootstrap.PrefsStore.ChipBalance = 5000;
            // Row 5 is the 10K stake, which needs 100.000 against the balance of 5000 and is
            // refused. Row 2, 500, needs exactly 5000 and joins, which tests the boundary.
            Device.Click("ItemBet(Clone)#5", "ClickItemMC");
            Assert.Equal(T("popup_msg_emty_money"), Shown("txt_message"));
            // The popup is dismissed before the second pick.
            Device.Click("btn_ok");
            Device.Click("ItemBet(Clone)#2", "ClickItemMC");
            Assert.True(Until(() => Loaded("tlmn") && Shown("muccuocTxt") == "Mức cược 500"));
            Assert.True(ServerSaw("{\"evt\":\"playnow\",\"D\":0,\"M\":500,\"S\":0}"));
            // Exactly one playnow since the mark shows that the refused first pick sent none.
            Assert.Single(Server.Since(ServerMark), l => l.Contains("playnow"));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void ARoomOfElevenStakesKeepsEachOnce()
        {
            EnterRoom("8005");
            // Builds an ltv list with marks 100, 200 … 1100 (i * 100 for i from 1 to 11), so all
            // eleven are distinct and any duplicate or dropped entry shows in the count below.
            Server.Push("service {\"evt\":\"ltv\",\"data\":[" + string.Join(",", Enumerable.Range(1, 11).Select(i => "{\"mark\":" + i * 100 + "}")) + "]}");
            Assert.True(Until(() => GameControl.instance.lItemBet.Count == 11));
            Assert.Equal(11, GameControl.instance.lItemBet.Select(b => b.Mark).Distinct().Count());
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void PlayNowJoinsATable()
        {
            EnterRoom("8005");
            Device.Click("OnClickPlayNow");
            Assert.True(Until(() => Loaded("tlmn") && Shown("idTableTxt") == "ID 101"));
            Assert.True(ServerSaw("{\"evt\":\"searchT\",\"gameid\":\"8005\"}"));
        }

        [Fact]
        public void ATableIsJoinedByItsIdAndAnEmptyIdSendsNothing()
        {
            EnterRoom("8005");
            Device.Click("ClickOpenSearchTableTheoId");
            // The search is clicked while the id field is still empty, and half a second passes
            // before checking that no JoinRequest went out.
            Device.Click("ClickSearchTableTheoId");
            Run(0.5f);
            Assert.False(ServerSaw("JoinRequest"));
            Device.Type("inputIdTable", "205");
            Device.Click("ClickSearchTableTheoId");
            Assert.True(Until(() => Loaded("tlmn") && Shown("idTableTxt") == "ID 205"));
            Assert.True(ServerSaw("JoinRequest tableid=205 seat=255"));
        }

        [Fact]
        public void AnInvitationReachesTheRoomOnlyWithInvitesOnAndAcceptingItJoinsTheTable()
        {
            EnterRoom("8005");
            const string invitation = "service {\"evt\":\"ivp\",\"N\":\"Lan\",\"AG\":100,\"T\":\"\",\"TID\":107,\"AGU\":100}";
            // With invites off, the pushed invitation must leave no popup, which is why
            // txt_message is expected to be null.
            ToggleSettings.InviteEnabled = false;
            Server.Push(invitation);
            Run(1f);
            Assert.Null(Shown("txt_message"));

            ToggleSettings.InviteEnabled = true;
            Server.Push(invitation);
            // The same line with invites on shows the popup, formatted with the sender's name and
            // the AG of 100.
            Assert.True(Until(() => Shown("txt_message") == string.Format(T("popup_msg_invire"), "Lan", 100)));
            // Accepting joins the table named by TID, 107.
            Device.Click("btn_ok");
            Assert.True(Until(() => Loaded("tlmn") && Shown("idTableTxt") == "ID 107"));
        }

        [Fact]
        public void ATableIsCreatedWithTheChosenStakeAndSeats()
        {
            EnterRoom("8005");
            Device.Click("OnClickCreateTable");
            Assert.True(Until(() => Opened("create_table")));
            Run(0.5f);
            // Two steps up from the first stake go 100 → 500 → 1000, and one step on the seats
            // goes from 2 to 3.
            Device.Click("OnClickAddBet");
            Device.Click("OnClickAddBet");
            Device.Click("OnClickAddUser");
            Assert.Equal("1.000", ShownIn("create_table", "txt_bet"));
            Assert.Equal("3", ShownIn("create_table", "txt_nuser"));
            Device.Click("OnClickOk");
            Assert.True(Until(() => Loaded("tlmn") && Shown("muccuocTxt") == "Mức cược 1000"));
            // AG is ten times the mark: 1000 × 10 = 10000. Seats and Player both carry the chosen
            // 3.
            Assert.True(ServerSaw("CreateTableRequest gameid=8005 seats=3 seq=1 gameId=8005 Name=zo zo Mark=1000 AG=10000 Vip=0 Player=3"));
            Assert.Equal(3, GameConfig.maxPlayers);
            // Both the dialog and the room must be unloaded once the table is joined.
            Assert.True(Until(() => !Loaded("create_table") && !Loaded("room")));
        }

        [Fact]
        public void OkAtOnceCreatesATableAtTheFirstStakeAndTheFewestSeats()
        {
            EnterRoom("8005");
            Device.Click("OnClickCreateTable");
            Assert.True(Until(() => Opened("create_table") && ShownIn("create_table", "txt_bet") == "100"));
            Assert.Equal("2", ShownIn("create_table", "txt_nuser"));
            Device.Click("OnClickOk");
            Assert.True(Until(() => Loaded("tlmn") && Shown("muccuocTxt") == "Mức cược 100"));
            // With nothing changed, the request carries the first stake, 100, with AG 1000, and
            // the fewest seats, 2.
            Assert.True(ServerSaw("CreateTableRequest gameid=8005 seats=2 seq=1 gameId=8005 Name=zo zo Mark=100 AG=1000 Vip=0 Player=2"));
        }

        [Fact]
        public void TheTableOwnerChangesTheStake()
        {
            EnterTable("8005");
            // OK at once sends the first stake, which the dialog shows; one step up sends the next.
            foreach (int stake in new[] { 100, 500 })
            {
                Device.Click("ClickSetting");
                Assert.True(Until(() => Opened("setting")));
                Device.Click("OnClickChangeBet");
                // Opening the stake dialog must also close the settings screen.
                Assert.True(Until(() => Opened("change_bet") && !Opened("setting")));
                if (stake == 500) Device.Click("OnClickAddBet");
                Assert.Equal(stake.ToString(), ShownIn("change_bet", "txt_bet"));
                Device.Click("OnClickOk");
                Assert.True(Until(() => Shown("muccuocTxt") == "Mức cược " + stake && !Loaded("change_bet")));
                // AG follows the same tenfold rule, for example 500 → 5000.
                Assert.True(ServerSaw("{\"evt\":\"setting\",\"M\":" + stake + ",\"AG\":" + stake * 10 + ",\"Vip\":0,\"T\":0}"));
            }
        }

        [Fact]
        public void SettingsTogglesAreStoredAndSurviveARestart()
        {
            LogIn();
            Assert.True(Until(() => Loaded("lobby")));
            Device.Click("OnClickMenu");
            Assert.True(Until(() => Opened("setting")));
            Assert.True(Until(() => Toggled("tg_sound") && Toggled("tg_invite")));
            Device.Click("tg_sound");
            Device.Click("tg_invite");

            // Reloading the prefs and initializing again stands in for a restart. The values read
            // back prove that the two clicks were stored, while vibrate, left untouched, stays on.
            PlayerPrefs.Reload();
            GameBootstrap.InitializeAll();
            Assert.False(ToggleSettings.SoundEnabled);
            Assert.True(ToggleSettings.VibrateEnabled);
            Assert.False(ToggleSettings.InviteEnabled);

            // The screen opened again shows the stored settings.
            SettingViewScript.instance.GetComponent<UIPopUp>().HideDialog();
            Device.Click("OnClickMenu");
            Assert.True(Until(() => Opened("setting")));
            Assert.False(Toggled("tg_sound"));
            Assert.True(Toggled("tg_vibrate"));
            Assert.False(Toggled("tg_invite"));
        }

        [Fact]
        public void TheInviteListShowsAndAnInviteIsSent()
        {
            EnterTable("8005");
            Device.Click("ClickInvite");
            Assert.True(Until(() => Opened("invite_friend") && InviteRows().Length == 2));
            Assert.Equal(new[] { "Hoa", "Mai" }, InviteRows().Select(i => i.GetComponentInChildren<Text>().text));
            // Opening the screen asks for the list with T 0. Clicking a row sends T 1 with that
            // row's OID and removes the row, leaving Mai alone.
            Assert.True(ServerSaw("{\"evt\":\"ivp\",\"T\":\"0\""));
            Device.Click("ItemInvite(Clone)#1", "OnClick");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"ivp\",\"T\":\"1\",\"OID\":1004")));
            Assert.True(Until(() => InviteRows().Length == 1 && InviteRows()[0].GetComponentInChildren<Text>().text == "Mai"));

            Device.Click("OnClickRefresh");
            // Refresh fetches the list again and brings back both rows.
            Assert.True(Until(() => InviteRows().Length == 2));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void AChatLineAndAnEmoteAreSentAndTheEchoedLineIsShownButAnEmptyLineIsNot()
        {
            EnterTable("8005");
            Device.Click("ClickChat");
            Assert.True(Until(() => Opened("chat")));
            // A line of spaces only must send nothing and leave the chat screen open.
            Device.Type("ip_chat", "   ");
            Device.Click("OnClickSendText");
            Run(0.5f);
            Assert.False(ServerSaw("chattable"));
            Assert.True(Opened("chat"));

            Device.Type("ip_chat", "xin chao");
            Device.Click("OnClickSendText");
            // The echoed line appears under the alice01 object, and sending closes the chat
            // screen.
            Assert.True(Until(() => GameObject.Find("alice01").GetComponentsInChildren<Text>().Any(t => t.text == "xin chao")));
            Assert.True(Until(() => !Opened("chat")));

            Device.Click("ClickChat");
            Assert.True(Until(() => Opened("chat")));
            Device.Click("e3");
            // An emote goes out with empty Data and its name, prefixed by an asterisk, in T.
            Assert.True(Until(() => ServerSaw("{\"evt\":\"chattable\",\"Name\":\"alice01\",\"NName\":\"\",\"Data\":\"\",\"T\":\"*e3\"}")));
            Assert.True(Until(() => !Opened("chat")));

            // The chat history shows both lines.
            Device.Click("ClickChat");
            Assert.True(Until(() => Opened("chat")));
            ChatHistoryEntity[] lines = GameObject.Find("HistoryMessage").GetComponentsInChildren<ChatHistoryEntity>();
            Assert.Equal(2, lines.Length);
            // Only the end of the first entry is fixed: the text before the closing bracket is not
            // checked.
            Assert.EndsWith("] alice01: xin chao", lines[0].GetComponentInChildren<Text>().text);
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void FeedbackIsSentAndAnEmptyOneIsRefused()
        {
            LogIn();
            Assert.True(Until(() => Loaded("lobby")));
            Device.Click("ClickGopY");
            Assert.True(Until(() => Opened("gopy")));
            Device.Click("OnClickSend");
            // Sending with the field empty shows the refusal popup, which is dismissed before
            // typing.
            Assert.Equal(T("popup_khong_de_trong"), Shown("txt_message"));
            Device.Click("btn_ok");
            Device.Type("ip_text", "Game hay lam");
            Device.Click("OnClickSend");
            Assert.True(Until(() => Shown("txt_message") == "Da gui: Game hay lam"));
            Assert.True(ServerSaw("{\"evt\":\"15\",\"T\":7,\"NN\":\"<API_SALT>\",\"D\":\"Game hay lam\"}"));
            // One evt 15 since the mark shows that the empty attempt sent nothing.
            Assert.Equal(1, Server.Since(ServerMark).Count(l => l.Contains("\"evt\":\"15\"")));
        }
    }
}
