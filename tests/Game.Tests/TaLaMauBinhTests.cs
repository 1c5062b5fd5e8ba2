/*
 * Plays rounds of two table games through their views and controllers. Each test seats the player
 * with EnterTable and taps and drags cards by id through Device. The other players' moves come as
 * "game" lines pushed to the server's standard input, and the server's scenario supplies the
 * deals. Checks read the player's card rows, shown texts and toasts, and the JSON the server
 * logged as received. Each push or click is followed by an Until on its visible result, so the
 * next step never runs against a view still catching up.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // A round of Ta La (8006) and of Mau Binh (8004) through each table's view and
    // controller, against the stand-in server's scenario, and what the rules refuse. Ta La ranks
    // the ids 1..13 in each suit (id 17 is the 4 of the second suit), Mau Binh 2..14.
    public class TaLaMauBinhTests : ProgramTest
    {
        public TaLaMauBinhTests(StandInServer server) : base(server) { }

        // Another player's move, as the server pushes it (' stands for ").
        private void Push(string json) => Server.Push("game " + json.Replace('\'', '"'));

        /// <summary>
        /// Card objects are named by their ids, so Tap("52") clicks the card with id 52. With
        /// several names, the clicks go in the given order.
        /// </summary>
        private static void Tap(params string[] cards)
        {
            foreach (string card in cards) Device.Click(card);
        }

        // Whether the object is on screen (not only its placeholder's holder).
        private static bool Showing(string name) => Device.Tree(name).Contains("  " + name);

        /// <summary>
        /// Inactive children are searched too, so the toast's last text can still be read after it
        /// has hidden.
        /// </summary>
        private static string Toast() => PopupAndLoadingScript.instance.toast.GetComponentInChildren<Text>(true).text;

        private static PlayerViewTaLa TaLaSeat(string name) => TaLaView.instance.listPlayersView.First(p => p.GetPlayerName() == name);

        /// <summary>
        /// Only entries whose isBatHayChua is set count, kept in row order. Hand sorts the result,
        /// while the drag test reads Cards directly to see positions.
        /// </summary>
        private static int[] Cards(ArrayCard row) => row.listCardHand.Where(c => c.isBatHayChua).Select(c => c.id_Card).ToArray();

        private static int[] Hand() => Cards(TaLaSeat("alice01").cardTaLaManager.ArrayCardHand).OrderBy(x => x).ToArray();

        // The cards of the hand the rules leave playable (not greyed out).
        private static int[] Offered() => TaLaSeat("alice01").cardTaLaManager.ArrayCardHand.listCardHand
            .Where(c => c.isBatHayChua && !c.isDark).Select(c => c.id_Card).OrderBy(x => x).ToArray();

        /// <summary>
        /// The deal is asked for only once both seats are filled, and the wait ends when ten cards
        /// are held.
        /// </summary>
        private void StartTaLa()
        {
            EnterTable("8006");
            Assert.True(Until(() => TaLaView.instance.listPlayersView.Count == 2));
            Device.Click("ClickBatDau");
            Assert.True(Until(() => Hand().Length == 10), "the dealt hand");
        }

        [Fact]
        public void ATaLaRoundIsDealtThenDiscardedEatenDrawnLaidDownAndSent()
        {
            StartTaLa();
            Assert.Equal(new[] { 1, 9, 10, 15, 16, 31, 34, 44, 46, 52 }, Hand());

            Tap("52");
            Device.Click("ClickDanh");
            // The discard moves 52 into the player's fire row and goes out as a dc event with C
            // 52.
            Assert.True(Until(() => Cards(TaLaSeat("alice01").cardTaLaManager.ArrayCardFire).SequenceEqual(new[] { 52 })));
            Assert.True(ServerSaw("{\"evt\":\"dc\",\"C\":52}"));

            // Lan throws the 4 of the second suit: only its 2 and 3, which run with it, are offered.
            Push("{'evt':'bc','N':'Lan','C':53}");
            Push("{'evt':'dc','N':'Lan','NN':'alice01','C':17,'A':1}");
            // Ids 15 and 16 are the 2 and 3 of the second suit, so they run with the thrown 17.
            // Every other card is greyed out.
            Assert.True(Until(() => Offered().SequenceEqual(new[] { 15, 16 })));
            Device.Click("ClickAnBai");
            Assert.True(Until(() => Hand().Contains(17)));
            Assert.True(ServerSaw("{\"evt\":\"ac\",\"C\":17}"));
            // Once eaten, 17 joins the hand, the ac event carries it, and the card is flagged
            // isCardAnnnnn.
            Assert.True(Until(() => TaLaSeat("alice01").cardTaLaManager.ArrayCardHand.FindCardById(17).isCardAnnnnn));

            // An eaten card stays in the hand.
            Tap("17");
            Device.Click("ClickDanh");
            Assert.Equal(GameBootstrap.Localization.Translate("phom_ko_danh_bai_an"), Toast());
            Tap("17", "34");
            // With 17 and 34 chosen, 34 is the card that leaves the hand, and no discard of 17
            // reaches the server.
            Device.Click("ClickDanh");
            Assert.True(Until(() => !Hand().Contains(34)));
            Assert.False(ServerSaw("{\"evt\":\"dc\",\"C\":17}"));

            Push("{'evt':'bc','N':'Lan','C':53}");
            Push("{'evt':'dc','N':'Lan','NN':'alice01','C':39,'A':0}");
            // With nothing to eat, the draw button shows instead. The scenario's draw brings 11,
            // and then the discard button returns.
            Assert.True(Until(() => Showing("objBocBai")));
            Device.Click("ClickBocBai");
            Assert.True(Until(() => Hand().Contains(11) && Showing("objDanh")));
            Tap("46");
            Device.Click("ClickDanh");
            Assert.True(Until(() => Cards(TaLaSeat("alice01").cardTaLaManager.ArrayCardFire).Length == 3));

            // Lan lays a run of the first suit down, then throws a 5 that makes three 5s of the hand:
            // eaten on the fourth turn, the hand is to be laid down.
            Push("{'evt':'bc','N':'Lan','C':53}");
            Push("{'evt':'hc','N':'Lan','Arr':[2,3,4]}");
            Push("{'evt':'dc','N':'Lan','NN':'alice01','C':5,'A':1}");
            // Ids 31 and 44 are the 5s of the third and fourth suits: the only cards that make a
            // set with the thrown 5.
            Assert.True(Until(() => Offered().SequenceEqual(new[] { 31, 44 })));
            Device.Click("ClickAnBai");
            Assert.True(Until(() => Showing("objHaBai") && Hand().Contains(5)));

            // Only the melds among the chosen cards are laid down: the lone ace stays.
            Tap("31", "44", "5", "15", "16", "17", "9", "10", "11", "1");
            Device.Click("ClickHaBaiTuDong");
            Assert.True(Until(() => ServerSaw("<- game tableid=101 {\"evt\":\"hc\"")));
            string laid = Server.Since(ServerMark).First(l => l.Contains("<- game tableid=101 {\"evt\":\"hc\""));
            // The logged line's JSON starts at its first brace, and its Arr holds one id array per
            // meld.
            var sent = Newtonsoft.Json.Linq.JObject.Parse(laid.Substring(laid.IndexOf('{')))["Arr"].ToObject<int[][]>();
            // Sorting the joined melds ignores meld order but not card order within a meld, which
            // stays as chosen.
            Assert.Equal(new[] { "15,16,17", "31,44,5", "9,10,11" }, sent.Select(m => string.Join(",", m)).OrderBy(m => m));
            var melds = TaLaSeat("alice01").cardTaLaManager.ArrayCardPhom;
            // Waiting on the third meld row means all three are in place before the first two are
            // read.
            Assert.True(Until(() => Hand().SequenceEqual(new[] { 1 }) && Cards(melds[2]).Length == 3));
            Assert.Equal(new[] { 31, 44, 5 }, Cards(melds[0]));
            Assert.Equal(new[] { 15, 16, 17 }, Cards(melds[1]));
            Assert.True(Showing("objGuiBai"));

            Device.Click("ClickGuiBaiTuDong");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"gc1\",\"Arr\":[1]}")));
            // The ace goes onto the other player's run of 2, 3, 4 laid down earlier. That run then
            // reads 1 to 4, and the player's hand is left empty.
            Assert.True(Until(() => Cards(TaLaSeat("Lan").cardTaLaManager.ArrayCardPhom[0]).SequenceEqual(new[] { 1, 2, 3, 4 })));
            Assert.Empty(Hand());

            Push("{'evt':'finish','data':[{'N':'alice01','M':400,'AG':500400,'ArrCard':[],'V':1},{'N':'Lan','M':-400,'AG':199600,'ArrCard':[12,25,38],'V':5}]}");
            // The finish push's AG for the player becomes the stored chip balance, and the other
            // player's ArrCard turns up in their hand row.
            Assert.True(Until(() => GameBootstrap.PrefsStore.ChipBalance == 500400));
            Assert.Equal(new[] { 12, 25, 38 }, Cards(TaLaSeat("Lan").cardTaLaManager.ArrayCardHand));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void TaLaRefusesTwoDiscardsAndOffersNothingForADiscardThatCannotBeEaten()
        {
            StartTaLa();
            Tap("52", "34");
            Device.Click("ClickDanh");
            // Two chosen cards draw a toast, and half a second later no dc event of any card has
            // reached the server.
            Assert.Equal(GameBootstrap.Localization.Translate("phom_chi_danh_1bai"), Toast());
            Run(0.5f);
            Assert.False(ServerSaw("{\"evt\":\"dc\""));

            Tap("34");
            Device.Click("ClickDanh");
            // A second tap on 34 leaves only 52 chosen, so 52 is discarded.
            Assert.True(Until(() => !Hand().Contains(52)));
            // The king of the third suit makes no set or run with the hand.
            Push("{'evt':'dc','N':'Lan','NN':'alice01','C':39,'A':1}");
            Assert.True(Until(() => Cards(TaLaSeat("Lan").cardTaLaManager.ArrayCardFire).Contains(39)));
            // Id 39 is the king of the third suit. With nothing in the hand to build on it, no
            // card is greyed out, so the offered cards equal the hand.
            Assert.Equal(Hand(), Offered());

            // A deal that Lan leads gives the player nine cards, and Lan's seat shows nine backs.
            Run(3f);
            // The lc push names the other player as leader with nine ids, and their seat then
            // holds nine cards.
            Push("{'evt':'lc','Arr':[52,34,46,31,44,15,16,9,10],'NName':'Lan'}");
            Run(3f);
            Assert.Equal(9, Cards(TaLaSeat("Lan").cardTaLaManager.ArrayCardHand).Length);

            // Lan's arrival sent again keeps Lan in one seat.
            Push("{'evt':'jtable','data':{'N':'Lan','Av':'2','FId':'','AG':200000,'VIP':0,'isStart':false}}");
            Push("{'evt':'jtable','data':{'N':'Minh','Av':'3','FId':'','AG':300000,'VIP':0,'isStart':false}}");
            Assert.True(Until(() => TaLaView.instance.listPlayersView.Any(p => p.GetPlayerName() == "Minh")));
            // Three seats means the repeated arrival added none: the player, the other player and
            // the newcomer.
            Assert.Equal(3, TaLaView.instance.listPlayersView.Count);
        }

        [Fact]
        public void ATaLaCardDraggedOntoTheFourthMovesBesideIt()
        {
            StartTaLa();
            Assert.Equal(new[] { 1, 15, 16, 31, 44, 46, 34, 9, 10, 52 }, Cards(TaLaSeat("alice01").cardTaLaManager.ArrayCardHand));
            // The dragged ace lands just before 31, so 15 and 16 shift one place left, and the
            // cards after 31 keep their places.
            Device.Drag("1", "31");
            Assert.Equal(new[] { 15, 16, 1, 31, 44, 46, 34, 9, 10, 52 }, Cards(TaLaSeat("alice01").cardTaLaManager.ArrayCardHand));
            Assert.Empty(Exceptions());
        }

        private static PlayersViewScriptMauBinh MauBinhSeat(string name) => MauBinhViewScript.instance.listPlayersView.First(p => p.GetPlayerName() == name);

        /// <summary>
        /// Index 0 is the three-card front row; 1 and 2 are the five-card middle and back rows.
        /// </summary>
        private static int[] Row(int index) => MauBinhSeat("alice01").cardMauBinh.GetHandCardIds(index);

        /// <summary>
        /// Returns the texts of every Text component with that name under the component, in
        /// hierarchy order. The base class's Shown finds only one object by name.
        /// </summary>
        private static string[] Shown(Component under, string name) =>
            under.GetComponentsInChildren<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();

        private void StartMauBinh()
        {
            EnterTable("8004");
            Assert.True(Until(() => MauBinhViewScript.instance.listPlayersView.Count == 2));
            Device.Click("ClickBatDau");
            // A first back-row id other than 53, which lies outside the 1..52 card ids, marks the
            // real deal as arrived.
            Assert.True(Until(() => Row(2).Length == 5 && Row(2)[0] != 53), "the dealt rows");
        }

        [Fact]
        public void AMauBinhRoundIsArrangedSubmittedAndScoredRowByRowWithTheTank()
        {
            StartMauBinh();
            Assert.Equal(new[] { 13, 26, 2 }, Row(0));

            Device.Click("ClickXepBai");
            // Mau Binh ranks id 1 as a 2, so 18, 19 and 33 are a 6, 7 and 8 with no pair. Ids 13
            // and 26 are aces, making the middle row's pair. All five back cards are of the first
            // suit, a flush.
            Assert.True(Until(() => Row(0).SequenceEqual(new[] { 18, 19, 33 })));
            Assert.Equal(new[] { 34, 48, 49, 13, 26 }, Row(1));
            Assert.Equal(new[] { 7, 5, 10, 4, 2 }, Row(2));
            Assert.Equal(new[] { "1. Mậu Thầu", "2. Đôi", "3. Thùng" }, Shown(MauBinhViewScript.instance, "txt_typecards"));

            Device.Click("ClickSoBai");
            Assert.True(Until(() => Shown(MauBinhSeat("alice01"), "effect_txt").Contains("Xếp Xong")));
            // The submit sends all thirteen ids, front to back, each row in its shown order.
            Assert.True(ServerSaw("{\"evt\":\"fsc\",\"Arr\":[18,19,33,34,48,49,13,26,7,5,10,4,2]}"));
            Assert.True(Showing("objXepLai"));
            Device.Click("ClickXepLai");
            // Rearranging withdraws the submit with ufsc and brings the submit button back, so the
            // hand is submitted a second time.
            Assert.True(Until(() => Showing("objSoBai") && ServerSaw("{\"evt\":\"ufsc\"}")));
            Device.Click("ClickSoBai");
            Assert.True(Until(() => Showing("objXepLai")));

            // Lan loses all three rows: each scores +1, and the sweep fires the tank at Lan's seat.
            Push("{'evt':'fsc','Name':'Lan'}");
            Push("{'evt':'finish','data':[" +
                "{'N':'alice01','M':300,'AG':500300,'ArrCard':[18,19,33,34,48,49,13,26,7,5,10,4,2],'BL':false,'MB':0,'hesochi1':1,'hesochi2':1,'hesochi3':1,'bonuschi1':0,'bonuschi2':0,'bonuschi3':0,'ArrWin':[{'Name':'Lan','Score':3}]}," +
                "{'N':'Lan','M':-300,'AG':199700,'ArrCard':[14,28,42,15,41,20,35,51,3,16,9,22,36],'BL':false,'MB':0,'hesochi1':-1,'hesochi2':-1,'hesochi3':-1,'bonuschi1':0,'bonuschi2':0,'bonuschi3':0,'ArrWin':[]}]}");
            // The player's hesochi values are each 1, so all three non-empty row scores read +1 in
            // yellow.
            Assert.True(Until(() => Shown(MauBinhViewScript.instance, "txt_score_chi").Count(s => s.Length > 0) == 3));
            Assert.All(Shown(MauBinhViewScript.instance, "txt_score_chi").Where(s => s.Length > 0), s => Assert.Equal("<color=yellow>+1</color>", s));
            Assert.Equal("THÚ", Shown(MauBinhSeat("Lan"), "txt_type_card").Single());

            Assert.True(Until(() => GameObject.Find("obj_sap_ham(Clone)") != null));
            // The tank effect is placed at the losing seat's local position, and the player's own
            // seat shows no Spine animation.
            Assert.Equal(MauBinhSeat("Lan").transform.localPosition, GameObject.Find("obj_sap_ham(Clone)").transform.localPosition);
            Assert.False(MauBinhSeat("alice01").GetComponentInChildren<TankViewScript>().GetComponentsInChildren<Spine.Unity.SkeletonGraphic>().Any());
            // The AG of 500300 reaches the seat's money text with dots grouping thousands.
            Assert.True(Until(() => Shown(MauBinhSeat("alice01"), "moneyTxt").Single() == "500.300"));
            // The two submits by hand were all: the round's end submits nothing by itself.
            Assert.Equal(2, Server.Since(ServerMark).Count(l => l.Contains("{\"evt\":\"fsc\",\"Arr\"")));
            Assert.False(Showing("objXepLai"));

            // Arrivals as the hand ends wait for it; Lan's sent again still keeps Lan in one seat.
            Push("{'evt':'jtable','data':{'N':'Lan','Av':'2','FId':'','AG':199700,'VIP':0,'isStart':false}}");
            Push("{'evt':'jtable','data':{'N':'Minh','Av':'3','FId':'','AG':300000,'VIP':0,'isStart':false}}");
            Assert.True(Until(() => MauBinhViewScript.instance.listPlayersView.Any(p => p.GetPlayerName() == "Minh")));
            Assert.Equal(3, MauBinhViewScript.instance.listPlayersView.Count);
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void MauBinhNamesAFoulSplitAndASpecialHand()
        {
            // The deal puts a pair of aces in front of two weaker rows.
            StartMauBinh();
            // A single label for the whole hand marks the dealt split as foul, with its points.
            Assert.Equal(new[] { "Binh Lủng (-5)" }, Shown(MauBinhViewScript.instance, "txt_typecards"));
            Device.Click("ClickXepBai");
            Assert.True(Until(() => Shown(MauBinhViewScript.instance, "txt_typecards").Length == 3));
            // The flush moved to the middle, above the pair now at the back.
            Device.Click("ClickDoiChi");
            Assert.Equal(new[] { "Binh Lủng (-5)" }, Shown(MauBinhViewScript.instance, "txt_typecards"));

            Push("{'evt':'lc','data':[1,14,2,15,3,16,4,17,5,18,6,19,33],'T':60}");
            // A new deal pushed with lc is named on its own as a special hand, with its points in
            // yellow.
            Assert.True(Until(() => Shown(MauBinhViewScript.instance, "txt_typecards").SequenceEqual(new[] { "6 Đôi <color=yellow>(+12)</color>" })));
        }

        [Fact]
        public void AMauBinhFrontCardDraggedOntoABackCardTradesPlacesAndIsSubmitted()
        {
            StartMauBinh();
            Device.Click("ClickXepBai");
            Assert.True(Until(() => Row(0).SequenceEqual(new[] { 18, 19, 33 })));
            // The 6 taken to the back makes it a pair of sixes, under the aces in the middle: a foul.
            Device.Drag("18", "7");
            // The two cards trade places: 7 takes 18's front slot, and 18 takes the first back
            // slot.
            Assert.Equal(new[] { 7, 19, 33 }, Row(0));
            Assert.Equal(new[] { 18, 5, 10, 4, 2 }, Row(2));
            // Ids 18 and 5 are both 6s under Mau Binh's ranking, which gives the back row its
            // pair.
            Assert.Equal(new[] { "Binh Lủng (-5)" }, Shown(MauBinhViewScript.instance, "txt_typecards"));
            Device.Click("ClickSoBai");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"fsc\",\"Arr\":[7,19,33,34,48,49,13,26,18,5,10,4,2]}")));
        }

        [Fact]
        public void MauBinhShowsTheJackpotItsWinnerAndTheHelpPopups()
        {
            EnterTable("8004");
            Assert.True(Until(() => MauBinhViewScript.instance.listPlayersView.Count == 2 && Shown(MauBinhViewScript.instance, "Txt_Jackpot").Single() == "2.500.000"));
            Device.Click("ClickHu");
            Assert.True(Until(() => Showing("img_tick")));
            Assert.True(ServerSaw("{\"evt\":\"jackpot\"}"));

            // Requests with D 0 sent so far are counted, so the later wait sees one sent after the
            // win push.
            int asked = Server.Since(ServerMark).Count(l => l.Contains("{\"evt\":\"jackpot\",\"D\":0}"));
            Push("{'evt':'jackpotwin','N':'Lan','M':2500000}");
            Assert.True(Until(() => Shown(MauBinhSeat("Lan"), "effect_txt").Contains("+ 2.500.000")));
            Assert.True(Until(() => Server.Since(ServerMark).Count(l => l.Contains("{\"evt\":\"jackpot\",\"D\":0}")) > asked));

            // Between hands too, Lan's arrival sent again keeps Lan in one seat.
            Push("{'evt':'jtable','data':{'N':'Lan','Av':'2','FId':'','AG':200000,'VIP':0,'isStart':false}}");
            Push("{'evt':'jtable','data':{'N':'Minh','Av':'3','FId':'','AG':300000,'VIP':0,'isStart':false}}");
            Assert.True(Until(() => MauBinhViewScript.instance.listPlayersView.Any(p => p.GetPlayerName() == "Minh")));
            Assert.Equal(3, MauBinhViewScript.instance.listPlayersView.Count);

            Device.Click("Click_HU_Help");
            // The help popup lists three stake items, with bets shown as 100, 500 and 1 K.
            Assert.True(Until(() => Loaded("hu_help") && GameObject.Find("hu_help").GetComponentsInChildren<ItemHelpHuUI>().Length == 3));
            Assert.Equal(new[] { "100", "500", "1 K" }, Shown(GameObject.Find("hu_help").transform, "txt_bet"));
            Device.Click("Click_Rule_Help");
            Assert.True(Until(() => Loaded("rule_help")));
        }

        [Fact]
        public void LeavingTheMauBinhTableWhileDisconnectedConnectsAgainAndLeaves()
        {
            EnterTable("8004");
            Assert.True(Until(() => MauBinhViewScript.instance.listPlayersView.Count == 2));
            // With the game socket closed, confirming Back still gets a LeaveRequest to the server
            // and a return to the room, so leaving first connects again.
            GameControl.instance.cubeia.CloseSocket();
            Device.Click("Back");
            Device.Click("btn_ok");
            Assert.True(Until(() => ServerSaw("LeaveRequest") && Loaded("room")));
        }
    }
}
