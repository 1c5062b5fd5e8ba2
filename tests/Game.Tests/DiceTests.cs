using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Xoc Dia (8013) and Mini Dice (8027), whose doors are named 1..n and whose rounds the
    // stand-in server starts on joining and ends when the result is pushed, and Tai Xiu, loaded
    // over the lobby from the login screen.
    public class DiceTests : ProgramTest
    {
        public DiceTests(StandInServer server) : base(server) { }

        private static long Balance => GameBootstrap.PrefsStore.ChipBalance;

        // The round's countdown runs once the bowl is shaken and the bets are open.
        private static bool BettingOpen() => Object.FindObjectOfType<TimeCountDown>()?.DisplayedSeconds > 0;

        private static bool Lit(string door) => GameObject.Find(door).transform.GetChild(0).gameObject.activeSelf;

        private bool SentBet(string fields) => ServerSaw("{\"evt\":\"bet\"," + fields + "}");

        // Lets the last round's countdown run out, then starts the next round.
        private void NextRound()
        {
            Run(20f);
            Server.Push("game {\"evt\":\"startgame\"}");
            Assert.True(Until(BettingOpen));
        }

        [Fact]
        public void AtXocDiaBetsAreSentRepeatedAndCancelledAndTheDiceResultPaysTheWinningDoor()
        {
            EnterTable("8013");
            Assert.True(Until(BettingOpen));
            // The four stakes below the first level reaching the balance of 500.000.
            Assert.Equal(new long[] { 5000, 10000, 50000, 100000 }, new[] { "5000", "10000", "50000", "100000" }.Select(n => GameObject.Find(n).GetComponent<IconChip>().ChipId));

            Device.Click("10000");
            Device.Click("2");
            Assert.True(Until(() => SentBet("\"M\":10000,\"N\":2") && Balance == 490000));
            Assert.Equal("10.000", Shown("txt_money_dat_cuoc"));
            Device.Click("OnClickDatX2");
            Assert.True(Until(() => SentBet("\"M\":\"10000\",\"N\":\"2\"") && Balance == 480000));
            Run(0.5f);
            Device.Click("OnClickHuyCuoc");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"unbet\",\"N\":0}") && Balance == 500000));

            Device.Click("ClickLamCai");
            Assert.True(Until(() => GameObject.Find("2") == null && GameObject.Find("10000") == null));
            Device.Click("ClickHuyCai");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"canceldealer\"}") && GameObject.Find("2") != null));

            Device.Click("1");
            Assert.True(Until(() => Balance == 490000));
            Server.Push("game {\"evt\":\"bet\",\"N\":\"Lan\",\"M\":\"10000\",\"Num\":\"2\"}");
            Server.Push("game {\"evt\":\"finish\",\"data\":[{\"N\":\"alice01\",\"AG\":510000,\"M\":10000,\"NW\":\"1\",\"MW\":\"10000\"},"
                + "{\"N\":\"Lan\",\"AG\":190000,\"M\":-10000,\"NW\":\"\",\"MW\":\"\"}],\"result\":\"1\"}");
            // Result 1 is two white dice: the even door 1 wins, and its chip gets a twin of its value.
            Assert.True(Until(() => Lit("1") && GameObject.Find("1").transform.GetChild(2).childCount == 2));
            Assert.False(Lit("2"));
            Assert.True(Until(() => Balance == 510000 && Shown("chanTextHis") == "Chẵn \n1"));
            Assert.NotNull(GameObject.Find("Item_Lich_Su_XD"));

            NextRound();
            Device.Click("OnClickDatLai");
            Assert.True(Until(() => SentBet("\"M\":\"10000\",\"N\":\"1\"") && Balance == 500000));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void AtMiniDiceFacesAndSmallOrBigAreBetAndTheDiceLightTheirDoorsAndTheHistory()
        {
            EnterTable("8027");
            Assert.True(Until(() => Shown("idTableTxt") == "ID 102" && BettingOpen()));

            Device.Click("3");
            Assert.True(Until(() => SentBet("\"M\":5000,\"N\":3") && Balance == 495000));
            Device.Click("10000");
            Device.Click("7");
            Assert.True(Until(() => Balance == 485000));
            Device.Click("OnClickDatX2");
            Assert.True(Until(() => SentBet("\"M\":\"5000;10000\",\"N\":\"3;7\"") && Balance == 470000));
            Device.Click("OnClickHuyCuoc");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"unbet\",\"N\":0}") && Balance == 500000));

            Device.Click("1");
            Device.Click("8");
            Assert.True(Until(() => Balance == 480000));
            // Lan's cancel leaves alice01's bets, which the next round bets again.
            Server.Push("game {\"evt\":\"unbet\",\"N\":\"Lan\"}");
            Run(1f);
            Server.Push("game {\"evt\":\"finish\",\"data\":[{\"N\":\"alice01\",\"AG\":510000,\"M\":10000}],\"result\":\"1;5;6\"}");
            // 1+5+6 = 12: the faces 1, 5 and 6 and big (door 8) win.
            Assert.True(Until(() => new[] { "1", "5", "6", "8" }.All(Lit) && Shown("Text_LichSu_MiniDice") == "12"));
            Assert.False(Lit("3") || Lit("7"));
            Assert.Equal("12", Shown("txt_value"));
            Assert.Equal(510000, Balance);

            NextRound();
            Device.Click("OnClickDatLai");
            Assert.True(Until(() => SentBet("\"M\":\"10000;10000\",\"N\":\"1;8\"") && Balance == 490000));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void TaiXiuOverTheLobbySendsABetAndShowsItTheRankListAndTheHistory()
        {
            LogIn();
            Assert.True(Until(() => Loaded("lobby") && Loaded("taixiu")));

            Device.Click("OnClickBet", "1");
            Assert.True(Until(() => Shown("txt_me_tai") == "1.000"));
            Assert.True(ServerSaw("service {\"N\":1,\"M\":1000,\"evt\":\"bethighlow1\"}"));
            Assert.Equal("2.500.000", Shown("txt_tai"));
            Assert.Equal("499.000", Shown("chipTxt"));

            Device.Click("OnClickRank");
            Assert.True(Until(() => TaiXiuViewScript.instance.GetComponentsInChildren<ItemRankTXUI>().Length == 4));
            Assert.Equal("Tuan", Shown("txt_acc"));

            Device.Click("OnClickHistory");
            Assert.True(Until(() => TaiXiuViewScript.instance.GetComponentsInChildren<ItemHistoryTXUI>().Length == 2));
            Assert.Equal(GameBootstrap.Localization.Translate("tai_xiu_tai") + " 6-4-3", Shown("txt_ket_qua"));

            // With the stake standing, a game on another server is refused, and one on this server
            // still opens.
            Device.Click("ConnectToGame", "8005", "other-server");
            Assert.Equal(GameBootstrap.Localization.Translate("popup_msg_chuyen_game_tx"), Shown("txt_message"));
            Device.Click("0", "ClickItemGame");
            Assert.True(Until(() => Loaded("room")), "the room");
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void XocDiaDrawsItsStakesFromTheBalanceSendsNoBetAboveItNorACancelOfNothingAndOpensInvites()
        {
            EnterRoom("8013");
            Server.Push("service {\"evt\":\"uag\",\"ag\":3000,\"vip\":1}");
            Assert.True(Until(() => Balance == 3000));
            Device.Click("ItemBet(Clone)#1", "ClickItemMC");
            Assert.True(Until(() => Loaded("xocdia") && BettingOpen()));
            // No level below 5000 reaches 3000 at index 4 or more: the four smallest are offered.
            Assert.Equal(new long[] { 100, 500, 1000, 5000 }, new[] { "100", "500", "1000", "5000" }.Select(n => GameObject.Find(n).GetComponent<IconChip>().ChipId));

            Device.Click("OnClickHuyCuoc");
            Device.Click("5000");
            Device.Click("2");
            // Tai Xiu inside a game sends its bet on the game channel.
            Device.Click("OnClickBet", "0");
            Assert.True(Until(() => ServerSaw("game tableid=101 {\"N\":0,\"M\":1000,\"evt\":\"bethighlow\"}")));
            Run(1f);
            Assert.False(ServerSaw("\"evt\":\"unbet\"") || ServerSaw("{\"evt\":\"bet\""));
            // The refused bet leaves the view free: a bet the balance covers and its cancel are sent
            // (the echo carries the stand-in's own balance of 500.000).
            Device.Click("500");
            Device.Click("4");
            Assert.True(Until(() => SentBet("\"M\":500,\"N\":4") && Balance == 499500));
            Run(0.5f);
            Device.Click("OnClickHuyCuoc");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"unbet\",\"N\":0}")));

            Server.Push("service {\"evt\":\"ivp\",\"data\":[{\"Id\":7,\"N\":\"Minh\",\"AG\":90000,\"V\":1}]}");
            Assert.True(Until(() => Loaded("invite_friend") && InviteFriendViewScript.instance.list.Single().Name == "Minh"));
        }
    }
}
