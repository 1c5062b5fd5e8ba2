/*
 * Opens each popup from the lobby (after LogIn) or from a room (after EnterRoom), works it with
 * clicks and typed input, and then checks three things: what it shows, how many list items its
 * scene holds, and which requests reached the server. Replies arrive over the socket or HTTP and
 * reach the popup through the lobby or room controller, so every check is polled with Until.
 * Assert.Single over Server.Since(ServerMark) shows that an action refused on the client sent
 * nothing extra.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The lobby's and room's popups (mail, profile, bank, top-up, cash-out, leaderboards,
    // jackpot history, news), their replies coming through the lobby or room controller.
    public class PopupTests : ProgramTest
    {
        public PopupTests(StandInServer server) : base(server) { }

        private static string T(string key) => GameBootstrap.Localization.Translate(key);

        /// <summary>
        /// Returns 0 while the scene is not loaded instead of searching for it. This lets Until
        /// poll before the popup opens without GameObject.Find giving null.
        /// </summary>
        private static int Count<TItem>(string scene) where TItem : Component =>
            Loaded(scene) ? GameObject.Find(scene).GetComponentsInChildren<TItem>().Length : 0;

        /// <summary>
        /// Turns on a leaderboard's first tab (no tab is on in a blank scene) once the screen has
        /// numbered its tabs and finished its start.
        /// </summary>
        private static void ClickFirstTab(string scene)
        {
            // Waits for a Toggle named "0", which exists only once the tabs are numbered.
            Assert.True(Until(() => GameObject.Find(scene).GetComponentsInChildren<Toggle>().Any(t => t.name == "0")), "the numbered tabs");
            // The short run lets the screen finish its start, so the click below comes after it.
            Run(0.1f);
            Device.Click("0");
        }

        /// <summary>
        /// Polls the shared message popup until its text equals the expected message.
        /// </summary>
        private bool Says(string message) => Until(() => Shown("txt_message") == message);

        private void InLobby()
        {
            LogIn();
            // Waits for both the lobby scene and its view's instance, because the lobby's menu and
            // replies go through that view.
            Assert.True(Until(() => Loaded("lobby") && LobbyViewScript.instance != null), "the lobby");
        }

        /// <summary>Logs in and opens a popup from the lobby's menu.</summary>
        private void OpenFromLobby(string menu, string scene)
        {
            InLobby();
            Device.Click(menu);
            Assert.True(Until(() => Loaded(scene)), scene);
        }

        [Fact]
        public void TheRoomsMailboxListsBothTabsReadsDeletesAndSends()
        {
            // Entering game 8005's room means the mail's replies are handled by the room
            // controller, not the lobby's.
            EnterRoom("8005");
            Device.Click("OnClickMail");
            Assert.True(Until(() => Count<ItemMailUI>("mail") == 2), "the system mail");
            Device.Click("ClickNguoiChoi");
            Assert.True(Until(() => Count<ItemMailUI>("mail") == 3), "the players' mail, through the room's 21");

            // Reading the first mail opens read_mail and sends evt 15 with T 1 and that mail's ID,
            // 3.
            Device.Click("ItemMail(Clone)", "OnClickRead");
            Assert.True(Until(() => Loaded("read_mail") && Shown("txt_content") == "Choi mot van khong?"));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"15\",\"T\":1,\"ID\":3}")));
            // Replying from the open mail fills the send form's name field with the sender.
            Device.Click("OnClick");
            Assert.Equal("Lan", MailViewScript.instance.inputName.text);

            // Deleting needs the confirm popup's OK. The list then drops back to 2, and the
            // request carries the deleted id in Arr.
            Device.Click("ItemMail(Clone)#1", "OnClickDelete");
            Device.Click("btn_ok");
            Assert.True(Until(() => Count<ItemMailUI>("mail") == 2), "the deleted mail is gone");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"15\",\"T\":3,\"Arr\":[1]}")));

            // The message goes to the name filled in by the reply above, so the request carries
            // that name as NN along with the text as D.
            Device.Type("inputContent", "Chao ban");
            Device.Click("SendMail");
            Assert.True(Says("Da gui: Chao ban"));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"15\",\"T\":7,\"NN\":\"Lan\",\"D\":\"Chao ban\"}")));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void TheProfileUpdatesChangesPasswordAndNameAndPicksAnAvatar()
        {
            OpenFromLobby("ClickCaNhan", "info_player");
            Device.Type("ip_phone", "0912345678");
            // Only the phone number is typed, so pf goes out with empty N and Id and the number in
            // M.
            Device.Click("OnClickUpdateInfo");
            Assert.True(Says("Cập nhật thành công!"));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"pf\",\"G\":1,\"N\":\"\",\"Id\":\"\",\"M\":\"0912345678\"")));

            Device.Type("ip_old_pass", "secret12");
            Device.Type("ip_new_pass", "secret34");
            Device.Type("ip_again_pass", "secret34");
            Device.Click("OnClickUpdateAccount");
            // After a successful change, PrefsStore holds the new password, even though it is not
            // written under PasswordKey.
            Assert.True(Says(T("setting_changepasssucccess")));
            Assert.Equal("secret34", GameBootstrap.PrefsStore.Password);

            Device.Type("ip_change_ten", "Alice");
            Device.Click("OnClickChangeName");
            Assert.True(Until(() => Shown("txt_name") == "Alice"));
            Assert.Equal("Alice", GameBootstrap.PrefsStore.PlayerName);

            // The avatar list holds GameConfig.avatarCount items. Clicking the item marked #3
            // saves AvatarId "3" and sends changea with A 3.
            Assert.True(Until(() => Count<ItemAvata>("info_player") == GameConfig.avatarCount), "the avatars");
            Device.Click("ItemAvata(Clone)#3", "OnClickChangeAvata");
            Assert.True(Until(() => GameBootstrap.PrefsStore.AvatarId == "3"));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"changea\",\"A\":3}")));
        }

        [Fact]
        public void TheBankListsReadsAndClaimsGiftsAndTransfersGoldButNotToYourself()
        {
            OpenFromLobby("ClickBanh", "banh");
            Assert.True(Until(() => Count<ItemReceiveGold>("banh") == 2), "the gifts of others");

            Device.Click("ItemReceiveGold(Clone)#2");
            Assert.True(Until(() => Loaded("read_mail") && Shown("txt_from") == "Lan"));
            // Claiming the open gift sends evt 15 with T 2 and its id 12. The message is
            // popup_nhan_tien filled with the formatted 50000.
            Device.Click("OnClick");
            Assert.True(Says(string.Format(T("popup_nhan_tien"), MoneyFormatter.FormatInteger(50000))));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"15\",\"T\":2,\"Arr\":[12]}")));

            Device.Click("tg_chuyengold");
            Assert.True(Until(() => Count<ItemValueGold>("banh") == 4));
            Device.Click("ItemValueGold(Clone)#2");
            // A transfer to the player's own name is refused with banh_me_send_gold_for_me. The
            // Assert.Single below shows that only the later transfer reached the server.
            Device.Type("ip_name", "alice01");
            Device.Click("OnClickChuyen");
            Assert.Equal(T("banh_me_send_gold_for_me"), Shown("txt_message"));
            Device.Type("ip_name", "Lan");
            Device.Click("OnClickChuyen");
            Assert.True(Says("Da chuyen 50000 Gold cho Lan"));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"10\",\"AG\":50000,\"Name\":\"Lan\"}")));
            Assert.Single(Server.Since(ServerMark), l => l.Contains("<- service {\"evt\":\"10\""));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void TheSafeHoldsWhatYouKeptAndGivesItBack()
        {
            OpenFromLobby("ClickBanh", "banh");
            Device.Click("tg_ketbac");
            // The safe tab totals what the player has kept, 50000 here.
            Assert.True(Until(() => Shown("txt_sum_ket") == "Tổng " + MoneyFormatter.FormatInteger(50000)));
            Device.Click("ItemSafeGold(Clone)#1", "OnClick");
            Assert.True(Until(() => Shown("txt_sum") == "Bạn có 1"));
            // The slider's value only takes effect through OnValueChangeSlider. That must run
            // before ClickOk, which then sends T 2 for id 13.
            GameObject.Find("slider").GetComponent<Slider>().value = 1;
            Device.Click("OnValueChangeSlider");
            Device.Click("ClickOk");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"15\",\"T\":2,\"Arr\":[13]}")));
            // A different safe entry's OnClick sends a gold transfer, evt 10, naming the player.
            Device.Click("ItemSafeGold(Clone)#7", "OnClick");
            Assert.True(Until(() => ServerSaw("{\"evt\":\"10\",\"AG\":50000,\"Name\":\"alice01\"}")));
        }

        [Fact]
        public void TwoSafeListsInARowCountEachEntryOnce()
        {
            OpenFromLobby("ClickBanh", "banh");
            Assert.True(Until(() => Count<ItemReceiveGold>("banh") == 2), "the first list");
            // A second evt 22 list replaces the first rather than adding to it. One gift from
            // another player remains, and the two kept entries of 200000 total 400000, not twice
            // that.
            Server.Push("service {\"evt\":\"22\",\"P\":1,\"data\":[{\"Id\":12,\"From\":\"Lan\",\"AG\":50000,\"Msg\":\"\",\"S\":false,\"Time\":0},"
                + "{\"Id\":64,\"From\":\"alice01\",\"AG\":200000,\"Msg\":\"\",\"S\":true,\"Time\":0},{\"Id\":65,\"From\":\"alice01\",\"AG\":200000,\"Msg\":\"\",\"S\":true,\"Time\":0}]}");
            Assert.True(Until(() => Count<ItemReceiveGold>("banh") == 1), "the second list");
            Device.Click("tg_ketbac");
            Assert.True(Until(() => Shown("txt_sum_ket") == "Tổng " + MoneyFormatter.FormatInteger(400000)));
            Device.Click("ItemSafeGold(Clone)#2", "OnClick");
            Assert.True(Until(() => Shown("txt_sum") == "Bạn có 2"));
            Slider slider = GameObject.Find("slider").GetComponent<Slider>();
            // Setting the slider to its maximum takes both kept entries, so ids 64 and 65 go out
            // together, each once.
            slider.value = slider.maxValue;
            Device.Click("OnValueChangeSlider");
            Device.Click("ClickOk");
            Assert.True(Until(() => ServerSaw("\"Arr\":[64,65]}")));
        }

        [Fact]
        public void ACardTopUpIsSentOverHttpAndItsAnswerShownButNotWithoutItsPin()
        {
            OpenFromLobby("ClickNapThe", "poaymoenoto");
            Assert.True(Until(() => Count<ItemTheNap>("poaymoenoto") == 2), "the Viettel cards");
            // With only the serial typed, the top-up is refused with error_seri_code. Adding the
            // pin sends a GET with the name, pin, serial and card type, followed by a uag balance
            // refresh.
            Device.Type("ip_seri", "123456789012");
            Device.Click("OnClickNapThe");
            Assert.Equal(T("error_seri_code"), Shown("txt_message"));
            Device.Type("ip_mathe", "987654321098");
            Device.Click("OnClickNapThe");
            Assert.True(Says(T("np_the_thanh_cong")));
            Assert.True(Until(() => ServerSaw("GET /payment_card.json?name=alice01&pin=987654321098&serial=123456789012&type=VIETTEL")));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"uag\"}")));
        }

        [Fact]
        public void AnSmsGoesToThePhoneAndAnInAppPurchaseEndsUnpaid()
        {
            OpenFromLobby("ClickNapThe", "poaymoenoto");
            Assert.True(Until(() => Count<ItemTheNap>("poaymoenoto") == 2), "the shop, loaded");
            Device.Click("tg_somoso");
            Assert.True(Until(() => GameObject.Find("tf_somoso").transform.childCount == 1));
            Device.Click("ItemNapThe(Clone)");
            Device.Click("OnClickSendSoMoSo_Viel");
            // The device does not send the SMS. It only writes it to Log, which the test reads.
            Assert.Contains("[device] SMS to 9029: NAP alice01 0", Log);

            // The in-app purchase ends unpaid: the failure message is shown and no iap_ios request
            // reaches the server.
            Device.Click("tg_inape_gg");
            Assert.True(Until(() => GameObject.Find("tf_inape").transform.childCount == 2));
            Device.Click("ItemNapThe(Clone)");
            Assert.True(Says("Mua vật phẩm không thành công!"));
            Assert.False(ServerSaw("iap_ios"));
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void ACashOutIsRequestedButNotAboveTheBalance()
        {
            OpenFromLobby("OnClickDoThu", "dothu");
            Assert.True(Until(() => Count<ItemDoThu>("dothu") == 4), "the cards and the item");
            // The item marked #3 costs more than the balance and is refused locally with
            // dothu_error. Item #1 needs the confirm OK, and exactly one cashout goes out.
            Device.Click("ItemDoThu(Clone)#3");
            Assert.Equal(T("dothu_error"), Shown("txt_message"));
            Device.Click("ItemDoThu(Clone)#1");
            Device.Click("btn_ok");
            Assert.True(Says("Da nhan yeu cau doi 50000 VIETTEL"));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"cashout\",\"M\":\"50000\",\"T\":\"VIETTEL\",\"D\":0}")));
            Assert.Single(Server.Since(ServerMark), l => l.Contains("\"evt\":\"cashout\""));
            Assert.True(Until(() => ServerSaw("{\"evt\":\"uag\"}")));
            // The extra second lets late replies arrive before Exceptions is checked.
            Run(1f);
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void BothLeaderboardsShowTheirListsOnTheirFirstTab()
        {
            LogIn();
            // Waits for all six game items, so that the 8005 item can be found below.
            Assert.True(Until(() => Loaded("lobby") && LobbyViewScript.instance.GetComponentsInChildren<ItemGame>().Length == 6), "the lobby's games");
            Device.Click("ClickVuaBai");
            Assert.True(Until(() => Loaded("vuabai")));
            ClickFirstTab("vuabai");
            Assert.True(Until(() => Count<ItemRankUI>("vuabai") == 2));
            // The rows keep the order in which the server listed them.
            Assert.Equal(new[] { "Minh", "Lan" }, GameObject.Find("vuabai").GetComponentsInChildren<ItemRankUI>().Select(i => i.Entry.Name));

            // Calls ClickItemGame directly on the 8005 item to enter that game's room.
            LobbyViewScript.instance.GetComponentsInChildren<ItemGame>().First(i => i.GetGameKey() == "8005").ClickItemGame();
            Assert.True(Until(() => Loaded("room") && RoomViewScripts.instance != null));
            Device.Click("ClickCaoThu");
            Assert.True(Until(() => Loaded("caothu")));
            ClickFirstTab("caothu");
            Assert.True(Until(() => Count<ItemRankUI>("caothu") == 3));
            Assert.Equal(800000, GameObject.Find("caothu").GetComponentsInChildren<ItemRankUI>()[2].Entry.Score);
            // The caothu tab fetches its list over HTTP, passing the room's game id.
            Assert.True(Until(() => ServerSaw("GET /caothu_homqua.json?gameid=8005")));

            // Keeps the first tab's rows so the switch can be shown to destroy them. Unity's ==
            // treats a destroyed component as null.
            var firstTabRows = GameObject.Find("caothu").GetComponentsInChildren<ItemRankUI>();
            Device.Click("1");
            Assert.True(Until(() => ServerSaw("GET /caothu_ngay.json") && Count<ItemRankUI>("caothu") == 3 && firstTabRows.All(r => r == null)), "the second tab's rows alone");
        }

        [Fact]
        public void TheJackpotHistoryShowsItsWinners()
        {
            InLobby();
            Device.Click("OnClickHu");
            Assert.True(Until(() => Count<ItemHistoryJackpotUI>("history_hu") == 2 && Shown("txt_tk") == "Minh"));
            Assert.Equal("Lan", GameObject.Find("history_hu").GetComponentsInChildren<ItemHistoryJackpotUI>()[0].JackpotData.UserName);
            Assert.Empty(Exceptions());
        }

        [Fact]
        public void EachNewsButtonDoesWhatItsCaseSays()
        {
            InLobby();
            // The news images and links all point at the server's HTTP port 8088.
            string http = "http://" + StandInServer.Host + ":8088";
            NotiButton Button(string type) => new NotiButton { type = type, btn = http + "/unity/btn.png" };
            // Creates one button per action type, clicked below in the same order. Items 2 to 5
            // then get the field each of those actions reads.
            var buttons = new[] { "card", "sms", "iap", "openlink", "showwebview", "suggestbet", "share" }.Select(Button).ToList();
            buttons[2].itemID = "com.game.client.goi1";
            buttons[3].urllink = http + "/promo?u=%userid%&t=%logintype%";
            buttons[4].urllink = http + "/event.html";
            buttons[5].suggestBet = 500;
            // The first item, type 20, puts its close button at (-10, -10). The second item holds
            // a single openlink button and puts its close button at (0.25, 0.25).
            GameControl.instance.ListNotiViewDataNew.Add(new NewsData { type = 20, url = http + "/unity/news.png", posButtonClose = new Vector2(-10, -10), arrButton = buttons });
            var next = new NotiButton { type = "openlink", btn = http + "/unity/btn.png", urllink = http + "/next" };
            GameControl.instance.ListNotiViewDataNew.Add(new NewsData { type = 20, url = http + "/unity/news.png", posButtonClose = new Vector2(0.25f, 0.25f), arrButton = new List<NotiButton> { next } });
            // ShowNews(0) runs as LoadScene's callback, so it runs only after noti_news has
            // loaded.
            LoadAssetBundle.LoadScene("noti_news", "noti_news", () => NotiNewsViewScript.instance.ShowNews(0));
            // share is the last of the seven buttons, so finding it means the whole row has been
            // placed.
            Assert.True(Until(() => GameObject.Find("share") != null), "the news buttons");

            Device.Click("card");
            Assert.True(Until(() => Loaded("poaymoenoto") && Count<ItemTheNap>("poaymoenoto") == 2), "the shop's card tab");
            Device.Click("sms");
            Assert.True(Until(() => GameObject.Find("obj_select_net") != null), "the SMS carrier choice");
            Device.Click("iap");
            Assert.True(Says("Mua vật phẩm không thành công!"));
            Device.Click("openlink");
            // The %userid% and %logintype% placeholders are filled in before the link opens, here
            // with 1001 and se.
            Assert.Contains("[device] open URL " + http + "/promo?u=1001&t=se", Log);
            Device.Click("showwebview");
            Assert.Contains("[device] web view loads " + http + "/event.html", Log);
            Device.Click("suggestbet");
            // suggestbet sends playnow with the suggested 500 in M.
            Assert.True(Until(() => ServerSaw("{\"evt\":\"playnow\",\"D\":\"0\",\"M\":500,\"S\":\"0\"}")));
            Device.Click("share");
            Assert.Contains("ShareLink Error: Facebook is not available on this device", Log);

            // The next item's one button takes the first pooled one alone, and its close button
            // sits a quarter of the area up and right of the centre.
            NotiNewsViewScript.instance.ShowNextNews();
            Assert.True(Until(() => GameObject.Find("share") == null && GameObject.Find("openlink") != null), "only the next item's button");
            // Screen.width * 1080 / 1280 is integer arithmetic done before multiplying by 0.25f. A
            // width of 1280 gives 1080, and then 270.
            Assert.Equal(Screen.width * 1080 / 1280 * 0.25f, GameObject.Find("btn_close").transform.localPosition.x);
            Device.Click("openlink");
            // There must be exactly one open of /next, so the reused button does not open the link
            // twice.
            Assert.Single(Log, l => l == "[device] open URL " + http + "/next");
        }
    }
}
