using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A round at the Tien Len (8005) and Sam (8012) tables, as the scenario's "8005:" and
    // "8012:" entries play it (the player hosts the Tien Len table and starts it, Lan hosts the Sam
    // table; Minh joins both), and the faults the rules catch. Card ids rank as (id - 1) % 13 + 3:
    // both deals hold a pair of 7s (5, 18), a lone 3 (1) and no 2.
    public class TienLenSamTests : ProgramTest
    {
        public TienLenSamTests(StandInServer server) : base(server) { }

        private static List<PlayersViewScript> Seats => TLMNViewScript.instance != null ? TLMNViewScript.instance.listPlayersView : SamView.instance.listPlayersView;

        private static PlayersViewScript Seat(string name) => Seats.First(p => p.GetPlayerName() == name);

        private static ArrayCard MyHand => Seat("alice01").CardHand;

        private static string Text(PlayersViewScript seat, string name) => seat.GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.name == name).text;

        // A button the table shows (the placeholder of the scene's button, shown by the view).
        private static bool Offered(string button) => Device.Tree().Contains(" " + button + "\n");

        private static int[] Hand() => MyHand.listCardHand.Where(c => c.isBatHayChua).Select(c => c.id_Card).ToArray();

        private static Card Card(int id) => MyHand.FindCardById(id);

        private static int[] Table() => GameObject.Find("cardTableManager").GetComponentsInChildren<Card>().Select(c => c.id_Card).ToArray();

        /// <summary>
        /// Seats the player and waits for the dealt hand: at Tien Len the player starts once Minh is
        /// ready (the start is refused before); at Sam the player readies, the host Lan starts, and
        /// the player declares Sam.
        /// </summary>
        private void Deal(string game)
        {
            EnterTable(game);
            Assert.True(Until(() => Seats.Count == 3), "Lan and Minh seated");
            if (game == "8005")
            {
                Device.Click("ClickBatDau");
                Assert.Equal(GameBootstrap.Localization.Translate("popup_tat_ca_san_sang"), Shown("txt_message"));
                Assert.False(ServerSaw("sgame"));
                // Minh's arrival sent again keeps Minh in one seat.
                Server.Push("game {\"evt\":\"jtable\",\"data\":{\"N\":\"Minh\",\"Av\":\"3\",\"FId\":\"\",\"AG\":300000,\"VIP\":0,\"isStart\":false}}");
                Server.Push("game {\"evt\":\"rtable\",\"Name\":\"Minh\"}");
                Assert.True(Until(() => Seat("Minh").IsPassed), "Minh ready");
                Assert.Equal(3, Seats.Count);
                PopupAndLoadingScript.instance.messageSytem.HideAlert();
            }
            Device.Click(game == "8005" ? "ClickBatDau" : "ClickSanSang");
            Assert.True(Until(() => Hand().Length == (game == "8005" ? 13 : 10)), "the deal");
            if (game == "8012")
            {
                Device.Click("ClickBaoSam");
                Assert.True(Until(() => Offered("objDanh")), "my turn after the declarations");
                Assert.True(ServerSaw("{\"evt\":\"asam\",\"sam\":2}"));
                Assert.Equal(GameBootstrap.Localization.Translate("ingame_bao_sam"), Text(Seat("alice01"), "sam_action_txt"));
            }
        }

        /// <summary>I lead the 3; Lan answers with the pushed set, Minh passes the turn back to me.</summary>
        private void LeadThenLanPlays(string lanSet)
        {
            Device.Click("1");
            Assert.True(Card(1).isSelectCard);
            Device.Click("ClickDanh");
            Assert.True(Until(() => Table().Contains(1) && !Hand().Contains(1)), "my 3 on the table");
            Assert.False(Card(1).isSelectCard);
            Assert.True(ServerSaw("{\"evt\":\"dc\",\"Arr\":[1]}"));
            Run(1f);
            Server.Push("game {\"evt\":\"dc\",\"N\":\"Lan\",\"NN\":\"Minh\",\"Arr\":" + lanSet + "}");
            Server.Push("game {\"evt\":\"cc\",\"N\":\"Minh\",\"NN\":\"alice01\"}");
            Assert.True(Until(() => Offered("objBoLuot")), "my turn again");
        }

        [Theory]
        [InlineData("8005")]
        [InlineData("8012")]
        public void ARoundIsDealtPlayedAndFinished(string game)
        {
            Deal(game);
            int[] dealt = game == "8005" ? new[] { 1, 2, 29, 4, 18, 5, 32, 7, 47, 22, 10, 37, 25 } : new[] { 1, 2, 29, 4, 18, 5, 32, 7, 47, 22 };
            Assert.Equal(dealt, Hand());

            // A rejoin that lists the seats in another order, and no longer Minh, gives each listed
            // seat its own entry: Lan has one card fewer.
            string backs = "[" + string.Join(",", dealt.Skip(1).Select(_ => 53)) + "]";
            string lan = "{\"N\":\"Lan\",\"Av\":\"2\",\"AG\":200000,\"VIP\":0,\"isStart\":true,\"Arr\":" + backs + "}";
            string me = "{\"N\":\"alice01\",\"Av\":\"1\",\"AG\":500000,\"VIP\":1,\"isStart\":false,\"Arr\":[" + string.Join(",", dealt) + "]}";
            Server.Push("game {\"evt\":\"rjtable\",\"data\":{\"M\":100,\"Id\":" + (game == "8005" ? 101 : 102) + ",\"CN\":\"alice01\",\"LC\":[],\"ArrP\":[" + (game == "8005" ? lan + "," + me : me + "," + lan) + "]}}");
            Assert.True(Until(() => Seat("Lan").CardHand.listCardHand.Count(c => c.isBatHayChua && c.id_Card == 53) == dealt.Length - 1), "the rejoined hands");
            Assert.Equal(dealt.OrderBy(id => id), Hand().OrderBy(id => id));
            Assert.Empty(Exceptions());

            // Lan's pair of 5s shows on the table; the suggestion is my pair of 7s, and tapping one
            // of them raises both.
            LeadThenLanPlays("[3,16]");
            Assert.True(Until(() => GameObject.Find("16").transform.localScale == Vector3.one), "Lan's 5s grown on the table");
            Assert.Equal(new[] { 18, 5 }, Hand().Where(id => !Card(id).isDark));
            Device.Click("5");
            Assert.True(Card(18).isSelectCard && Card(5).isSelectCard && !Card(7).isSelectCard);
            Device.Click("ClickDanh");
            Assert.True(Until(() => Table().Contains(18) && !Hand().Contains(5)), "my 7s on the table");
            Assert.True(ServerSaw("{\"evt\":\"dc\",\"Arr\":[18,5]}"));

            // Lan, listed first, holds four 2s among thirteen cards: an instant win.
            Server.Push("game {\"evt\":\"finish\",\"data\":[{\"N\":\"Lan\",\"M\":2000,\"AG\":202000,\"ArrCard\":[13,26,39,52,1,2,3,4,5,6,7,8,9]},{\"N\":\"alice01\",\"M\":-1000,\"AG\":499000,\"ArrCard\":[2,29]},{\"N\":\"Minh\",\"M\":-1000,\"AG\":299000,\"ArrCard\":[6,8]}]}");
            Assert.True(Until(() => GameBootstrap.PrefsStore.ChipBalance == 499000), "the new balance");
            Assert.Equal(new[] { "202K", "499K", "299K" }, new[] { "Lan", "alice01", "Minh" }.Select(n => Text(Seat(n), "moneyTxt")));
            Assert.Equal(new[] { 6, 8 }, Seat("Minh").CardHand.listCardHand.Where(c => c.isBatHayChua).Select(c => c.id_Card));
            Assert.Equal(GameBootstrap.Localization.Translate("ingame_win_tuquy_2"), Shown("typeCardTxt"));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void TheTableShowsAChatLineANewStakeAndTheInviteList()
        {
            EnterTable("8005");
            Assert.True(Until(() => Seats.Count == 3), "Lan and Minh seated");
            Server.Push("game {\"evt\":\"chattable\",\"Name\":\"Minh\",\"NName\":\"\",\"Data\":\"xin chao\",\"T\":\"\"}");
            Server.Push("game {\"evt\":\"setting\",\"data\":{\"M\":500,\"AG\":5000}}");
            Server.Push("service {\"evt\":\"ivp\",\"data\":[{\"Id\":7,\"N\":\"Hoa\",\"AG\":90000,\"V\":1}]}");
            Assert.True(Until(() => Loaded("invite_friend")), "the invite list");
            Assert.Equal("xin chao", Text(Seat("Minh"), "txt_chat"));
            Assert.Equal("Mức cược 500", Shown("muccuocTxt"));
            Assert.Empty(Exceptions());
        }

        [Theory]
        [InlineData("8005")]
        [InlineData("8012")]
        public void TheRulesRefuseAPlayOfNothingAPassWhenLeadingAndASetThatCannotBeat(string game)
        {
            Deal(game);
            Assert.True(Offered("objDanh") && !Offered("objBoLuot"));
            Device.Click("ClickDanh");
            Assert.Equal(game == "8005" ? "Chưa chọn bài" : GameBootstrap.Localization.Translate("phom_chua_chon_bai"), PopupAndLoadingScript.instance.toast.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.False(ServerSaw("\"dc\""));

            // Lan's 2 beats all I hold: my cards are dimmed and cannot be raised, only Pass is
            // offered, and the client passes for me after 5 seconds.
            LeadThenLanPlays("[52]");
            Assert.True(Hand().All(id => Card(id).isDark));
            Device.Click("2");
            Assert.False(Card(2).isSelectCard);
            Assert.False(Offered("objDanh"));
            Run(4.5f);
            Assert.False(ServerSaw("{\"evt\":\"cc\"}"));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"cc\"}"), 1f));
        }
    }
}
