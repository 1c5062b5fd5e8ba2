/*
 * Plays Poker (8008), Xi To (8003) and Lieng (8010) tables through the server's scripted rounds by
 * clicking the table's buttons. It then checks the seats' printed trees, the shown texts, the
 * hand-strength bar and the requests the server saw. Seat balances are shown abbreviated, so
 * 499900 appears as "499,9K". Every wait allows 60 seconds because the replies arrive over the
 * socket. Raise and AllIn both open the bet panel with ClickTo before doing anything else.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The Poker, Xi To and Lieng tables, each played through a round of the stand-in
    // server's scenario (the "8008:", "8003:" and "8010:" entries): Lan sits with alice01, the
    // server deals, answers each bet with both players' moves and ends the round.
    public class PokerXiToLiengTests : ProgramTest
    {
        public PokerXiToLiengTests(StandInServer server) : base(server) { }

        // The server's answers come over the socket, in real time.
        private static bool Wait(Func<bool> condition) => Until(condition, 60f);

        // A seat, or any panel, as `tree NAME` prints it.
        private static string Tree(string name) => Device.Tree(name);

        /// <summary>
        /// Looks the key up in the current language, so the expected texts match whichever language
        /// the test runs in.
        /// </summary>
        private static string T(string key) => GameBootstrap.Localization.Translate(key);

        // The hand-strength bar's level and colour.
        private static string Meter() => Math.Round(GameObject.Find("handStrengthLevel").GetComponentInChildren<UnityEngine.UI.Slider>().value) + " " + GameObject.Find("sliderSprite").GetComponentInChildren<UnityEngine.UI.Image>().sprite?.name;

        /// <summary>
        /// Opens the raise panel and clicks each step in order. A step list without ClickXacNhan
        /// leaves the raise unconfirmed, so the panel can still be read.
        /// </summary>
        private static void Raise(params string[] steps)
        {
            Device.Click("ClickTo");
            foreach (string step in steps) Device.Click(step);
        }

        // The slider pushed past the stack, as a preset button sets it: it stops at the stack.
        private static void AllIn()
        {
            Device.Click("ClickTo");
            // 600000 is more than the player's starting 500000, so the slider ends at the stack
            // and the confirm goes out as an all-in.
            Device.Click("betSlider", "set_value", "600000");
            Device.Click("ClickXacNhan");
        }

        [Fact]
        public void PokerDealsCallsRaisesAndFoldsWithTheStrengthMeterFollowingTheCards()
        {
            EnterTable("8008");
            Assert.True(Wait(() => Tree("alice01").Contains("10 {Card}")), "the hole cards");
            Assert.Contains("9 {Card}", Tree("alice01"));
            Assert.Contains("53 {Card}", Tree("Lan"));
            // After the blinds, the player has put in 100 of 500000 and the opponent 200 of
            // 200000, shown as 499,9K and 199,8K. The call owed is the difference of 100.
            Assert.Contains("\"499,9K\"", Tree("alice01"));
            Assert.Contains("\"199,8K\"", Tree("Lan"));
            Assert.Equal("Theo $100", Shown("theoTxt"));
            Assert.Equal(T("poker_mauthau"), Shown("handStrengthTxt"));
            Assert.True(Wait(() => Meter() == "6 greenLine"), "the bar at the hole cards' level");

            Device.Click("ClickTheo");
            // Calling adds 100, which brings the pot to 400, two blinds of 200. The call is sent
            // as bt, and the server answers with the flop.
            Assert.True(Wait(() => Shown("chipTxt") == "$ 400"), "the pot after the call");
            Assert.True(ServerSaw("{\"evt\":\"bt\"}"));
            Assert.Contains("\"499,8K\"", Tree("alice01"));
            Assert.Contains("28 {Card}", Tree("centerTable"));
            Assert.Equal(T("poker_doi"), Shown("handStrengthTxt"));
            Assert.True(Wait(() => Meter() == "3 orangeLine"), "the bar at the flop's level");
            Assert.Equal(T("ingame_theo_hay_to"), Shown("message"));

            // The presets are shares of the stack; + and - step by the small blind.
            Raise("ClickAddBetBtn", "ClickAddBetBtn", "ClickAddBetBtn", "ClickAddBetBtn", "ClickSubBetBtn", "UpdateTextSlider");
            // Half of the 499800 stack is 249900, which is what one preset shows.
            Assert.Contains("moneyBetTexts \"$ 249900\"", Tree("poker"));
            // Four plus steps and one minus step, each of the small blind 100, leave a raise of
            // 300.
            Assert.Equal("$ 300", Shown("betSliderText"));
            Assert.Equal("$ 500", Shown("currAgBetText"));
            Device.Click("ClickXacNhan");
            Assert.True(Wait(() => Shown("chipTxt") == "$ 1K"), "the pot after the raise");
            // The confirmed raise goes out as bm with its amount. The opponent calls, both stacks
            // drop by 300 to 499,5K and 199,5K, and the pot grows from 400 to 1K.
            Assert.True(ServerSaw("{\"evt\":\"bm\",\"M\":300}"));
            Assert.Contains("\"499,5K\"", Tree("alice01"));
            Assert.Contains("\"199,5K\"", Tree("Lan"));
            Assert.Contains("12 {Card}", Tree("centerTable"));

            // Folding sends bd. The opponent collects the pot, 199500 + 1000 = 200,5K, and the
            // player's saved balance stays at 499500.
            Device.Click("ClickUpBai");
            Assert.True(Wait(() => Shown("message") == T("lieng_lose")), "the fold's result");
            Assert.True(ServerSaw("{\"evt\":\"bd\"}"));
            Assert.True(Wait(() => Tree("Lan").Contains("\"200,5K\"")), "Lan's winnings");
            Assert.Equal(499500, GameBootstrap.PrefsStore.ChipBalance);
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void ARaiseOfNothingIsNotSentAndOneOfTheWholeStackGoesAllIn()
        {
            EnterTable("8008");
            Assert.True(Wait(() => Tree("alice01").Contains("10 {Card}")), "the hole cards");
            // Stepping down from zero leaves the slider at 0. Confirming it must send no bm, which
            // is checked after a second's run.
            Raise("ClickSubBetBtn", "ClickXacNhan");
            Run(1f);
            Assert.Contains("betSlider [slider 0]", Tree("betSlider"));
            Assert.False(ServerSaw("\"evt\":\"bm\",\"M\""));

            // A raise of the whole stack is sent as ba, never as bm with an amount.
            AllIn();
            Assert.True(Wait(() => ServerSaw("{\"evt\":\"ba\"}")), "the all-in request");
            Assert.False(ServerSaw("\"evt\":\"bm\",\"M\""));
            Assert.True(Wait(() => Shown("message") == T("poker_sanh")), "the showdown");
            Assert.Contains(T("poker_doi"), Tree("Lan"));
            Assert.Contains("39 {Card}", Tree("centerTable"));
            // Winning the all-in takes both stacks, 500000 + 200000 = 700K, and ChipBalance is
            // updated to match.
            Assert.True(Wait(() => Tree("alice01").Contains("\"700K\"")), "the new balance");
            Assert.Equal(700000, GameBootstrap.PrefsStore.ChipBalance);
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void AHandEndsWhenItsResultListsAPlayerWithoutASeat()
        {
            EnterTable("8008");
            Assert.True(Wait(() => Tree("alice01").Contains("10 {Card}")), "the hole cards");
            // The result lists a name with no seat at the table first. The round must still settle
            // the seated winner at 500,1K without throwing.
            Server.Push("game {\"evt\":\"finish\",\"data\":[{\"N\":\"Minh\",\"M\":0,\"AG\":90000,\"ArrCard\":[],\"S\":0,\"ArrWin\":[]},"
                + "{\"N\":\"alice01\",\"M\":200,\"AG\":500100,\"ArrCard\":[9,10],\"S\":2,\"ArrWin\":[9,10,11,12,28]},"
                + "{\"N\":\"Lan\",\"M\":-200,\"AG\":199800,\"ArrCard\":[1,14],\"S\":0,\"ArrWin\":[]}]}");
            Assert.True(Wait(() => Tree("alice01").Contains("\"500,1K\"")), "the winner's new balance");
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void XiToGoesOnPastAPlayerWithoutASeatAndAddsMoneyReturnedAfterTheHand()
        {
            EnterTable("8003");
            Assert.True(Wait(() => Shown("idTableTxt") == "ID 103"), "the table");
            Device.Click("ClickSanSang");
            Assert.True(Wait(() => Tree("centerTable").Contains("15 {Card}")), "the two cards to choose from");
            // A move made by a seatless player, with NN naming the local player, still passes the
            // turn on.
            Server.Push("game {\"evt\":\"bm\",\"N\":\"Minh\",\"NN\":\"alice01\",\"AG\":100,\"TotalAG\":300}");
            Assert.True(Wait(() => Shown("message") == T("ingame_theo_hay_to")), "alice01's turn");
            Server.Push("game {\"evt\":\"finish\",\"data\":[{\"N\":\"Minh\",\"M\":0,\"AG\":90000,\"ArrCard\":[]},"
                + "{\"N\":\"alice01\",\"M\":200,\"AG\":500100,\"ArrCard\":[7,15]},{\"N\":\"Lan\",\"M\":-200,\"AG\":1000,\"ArrCard\":[8,16]}]}");
            Assert.True(Wait(() => Tree("alice01").Contains("\"500,1K\"")), "the winner's new balance");
            // Each am adds its amount to a balance after the hand: the 1000 left by the result
            // plus two pushes of 1000 shows 3K.
            Server.Push("game {\"evt\":\"am\",\"N\":\"Lan\",\"M\":1000}");
            Server.Push("game {\"evt\":\"am\",\"N\":\"Lan\",\"M\":1000}");
            Assert.True(Wait(() => Tree("Lan").Contains("moneyTxt \"3K\"")), "Lan's returned money");
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void XiToSendsTheChosenCardAndNamesEachHandAtTheEnd()
        {
            EnterTable("8003");
            Assert.True(Wait(() => Shown("idTableTxt") == "ID 103"), "the table");
            Device.Click("ClickSanSang");
            Assert.True(Wait(() => Tree("centerTable").Contains("15 {Card}")), "the two cards to choose from");
            Assert.Contains("7 {Card}", Tree("centerTable"));
            Assert.Equal(T("xito_chon"), Shown("message"));

            // Choosing card 15 sends fc with C 15 and moves that card to the player's seat.
            Device.Click("15");
            Assert.True(Wait(() => Tree("Lan").Contains("16 {Card}")), "Lan's shown card");
            Assert.True(ServerSaw("{\"evt\":\"fc\",\"C\":15}"));
            Assert.Contains("15 {Card}", Tree("alice01"));
            Assert.True(Wait(() => Shown("message") == T("ingame_theo_hay_to")), "alice01's turn");

            Device.Click("ClickTheo");
            Assert.True(Wait(() => Tree("alice01").Contains("23 {Card}")), "the third card");
            Assert.Contains("3 {Card}", Tree("Lan"));
            // Three steps of the small blind make a raise of 300.
            Raise("ClickAddBetBtn", "ClickAddBetBtn", "ClickAddBetBtn", "ClickXacNhan");
            Assert.True(Wait(() => Shown("chipTxt") == "$ 800"), "the pot after the raise");
            Assert.Contains("\"499,6K\"", Tree("alice01"));
            Assert.Contains("\"199,6K\"", Tree("Lan"));

            AllIn();
            Assert.True(Wait(() => Shown("message") == T("poker_cu_lu")), "alice01's hand");
            Assert.Contains(T("poker_doi"), Tree("Lan"));
            Assert.True(Wait(() => Tree("alice01").Contains("\"700K\"")), "the new balance");
            // The all-in empties the opponent's stack, which is then shown as "0".
            Assert.Contains("moneyTxt \"0\"", Tree("Lan"));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void LiengCallsRaisesGoesAllInAndNamesEachHandAtTheEnd()
        {
            EnterTable("8010");
            Assert.True(Wait(() => Tree("alice01").Contains("30 {Card}")), "the dealt cards");
            Assert.Contains("\"499,9K\"", Tree("alice01"));
            Assert.Equal(T("ingame_theo_hay_to"), Shown("message"));

            Device.Click("ClickTheo");
            // After the call, the call button shows the server's raise to 400.
            Assert.True(Wait(() => Shown("theoTxt") == "Theo $400"), "Lan's raise");
            Assert.True(ServerSaw("{\"evt\":\"bt\"}"));
            Assert.Contains("\"199,5K\"", Tree("Lan"));

            // UpdateBetTexts refreshes the labels before they are read. Only the 300 added by the
            // three steps goes out in bm.
            Raise("ClickAddBetBtn", "ClickAddBetBtn", "ClickAddBetBtn", "UpdateBetTexts");
            Assert.Equal("$ 800", Shown("currAgBetText"));
            Device.Click("ClickXacNhan");
            Assert.True(Wait(() => Tree("Lan").Contains("\"199,2K\"")), "Lan's call");
            Assert.True(ServerSaw("{\"evt\":\"bm\",\"M\":300}"));
            Assert.Contains("\"499,2K\"", Tree("alice01"));

            AllIn();
            Assert.True(Wait(() => Shown("message") == T("lieng_lieng")), "alice01's hand");
            // The opponent's hand is named by its points: the number followed by the lieng_diem
            // text.
            Assert.Contains("5" + T("lieng_diem"), Tree("Lan"));
            Assert.True(Wait(() => Tree("alice01").Contains("\"700K\"")), "the new balance");
            Assert.Equal(700000, GameBootstrap.PrefsStore.ChipBalance);
            // At the end, the pot gathers both stacks, 700K.
            Assert.True(Wait(() => Shown("chipTxt") == "$ 700K"), "the pot gathered");
            Assert.Empty(Exceptions());
        }
    }
}
