/*
 * Drives a store screen that offers chip top-ups in three ways: prepaid card codes sent to a
 * payment URL, SMS messages sent from the device, and in-app purchases handled by MuaHang. On
 * start, a coroutine loads a JSON config into per-carrier card and SMS lists and an in-app list,
 * then wires the tab and carrier toggles and opens the first tab that GameConfig enables. Toggle
 * handlers pass a list to AddTabs, which loads the item prefab once and animates items in one
 * every 0.1 seconds. Card-tab builds carry a version number, so a newer carrier choice cancels an
 * older build. Item clicks either send an SMS for a resolved carrier or start a store purchase,
 * and the name, avatar and chip balance are refreshed on enable and whenever chips are credited.
 */
using UnityEngine;
using Interface;
using Us.Mobile.CoreBase;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using System;
using CompleteProject;

/// <summary>
/// Store view script.
/// </summary>
public class PoaymoenotoViewScript : BaseAppScript
{
    /// <summary>
    /// The instance.
    /// </summary>
    public static PoaymoenotoViewScript instance; 

    /// <summary>
    /// The txt_name.
    /// </summary>
    [SerializeField]
    private Text txt_name;     

    /// <summary>
    /// The chip text.
    /// </summary>
    [SerializeField]
    private Text chipTxt;

    /// <summary>
    /// The img_avata.
    /// </summary>
    [SerializeField]
    private RawImage img_avata;

    /// <summary>
    /// The in-app purchase panel.
    /// </summary>
    [SerializeField]
    private GameObject obj_panel_inape;

    /// <summary>
    /// The sms panel.
    /// </summary>
    [SerializeField]
    private GameObject obj_panel_somoso;

    /// <summary>
    /// The card panel.
    /// </summary>
    [SerializeField]
    private GameObject obj_panel_card;

    /// <summary>
    /// The tf_coarode.
    /// </summary>
    [SerializeField]
    private Transform tf_coarode;

    /// <summary>
    /// The tf_somoso.
    /// </summary>
    [SerializeField]
    private Transform tf_somoso;

    /// <summary>
    /// The tf_inape.
    /// </summary>
    [SerializeField]
    private Transform tf_inape;

    /// <summary>
    /// The tg_coarode_viel
    /// </summary>
    [SerializeField]
    private Toggle tg_coarode_viel;

    /// <summary>
    /// The tg_coarode_mbi
    /// </summary>
    [SerializeField]
    private Toggle tg_coarode_mbi;

    /// <summary>
    /// The tg_coarode_vna
    /// </summary>
    [SerializeField]
    private Toggle tg_coarode_vna;

    /// <summary>
    /// The tg_somoso
    /// </summary>
    [SerializeField]
    private Toggle tg_somoso;

    /// <summary>
    /// The tg_inape_gg
    /// </summary>
    [SerializeField]
    private Toggle tg_inape_gg;

    /// <summary>
    /// The tg_inape_ios
    /// </summary>
    [SerializeField]
    private Toggle tg_inape_ios;

    /// <summary>
    /// The tg_coarode
    /// </summary>
    [SerializeField]
    private Toggle tg_coarode;

    /// <summary>
    /// The ip_seri
    /// </summary>
    [SerializeField]
    private InputField ip_seri;

    /// <summary>
    /// ip_mathe 
    /// </summary>
    [SerializeField]
    private InputField ip_mathe;

    /// <summary>
    /// The carrier select panel.
    /// </summary>
    [SerializeField]
    private GameObject obj_select_net;

    /// <summary>
    /// The card items by carrier.
    /// </summary>
    private Dictionary<string, List<DetailedRecord>> dic_napthe = new Dictionary<string, List<DetailedRecord>>();

    /// <summary>
    /// The in-app purchase items.
    /// </summary>
    private List<DetailedRecord> list_napthe = new List<DetailedRecord>();

    /// <summary>
    /// The total.
    /// </summary>
    private long total;

    /// <summary>
    /// The sms items by carrier.
    /// </summary>
    private Dictionary<string, List<DetailedRecord>> get_shop = new Dictionary<string, List<DetailedRecord>>();

    /// <summary>
    /// The Viettel carrier.
    /// </summary>
    internal const string CarrierViettel = "VIETTEL";

    /// <summary>
    /// The Mobifone carrier.
    /// </summary>
    internal const string CarrierMobifone = "MOBIFONE";

    /// <summary>
    /// The Vinaphone carrier.
    /// </summary>
    internal const string CarrierVinaphone = "VINAPHONE";

    /// <summary>
    /// The opt.
    /// </summary>
    string opt = "VIETTEL";

    /// <summary>
    /// The operator.
    /// </summary>
    string operatoris = "VIETTEL";

    /// <summary>
    /// The operatorInt.
    /// </summary>
    private int operatorInt;

    /// <summary>
    /// The item list.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();

    /// <summary>
    /// The current card list build.
    /// </summary>
    private int cardListVersion;

    /// <summary>
    /// The www1.
    /// </summary>
    private WWW www1;

    /// <summary>
    /// The item prefab.
    /// </summary>
    private GameObject itemNapTheTest;

    /// <summary>
    /// The tag.
    /// </summary>
    private DetailedRecord tagNapThe;

    /// <summary>
    /// The address.
    /// </summary>
    private string add  = string.Empty;

    /// <summary>
    /// Inits the game script in awake.
    /// </summary>
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();

        // Publishes this component as the static instance after the base setup; a view that wakes
        // later replaces it.
        PoaymoenotoViewScript.instance = this;
    }

    /// <summary>
    /// Create the controller.
    /// </summary>
    /// <returns>A Controller.</returns>
    protected override IController CreateController()
    {
        return new UagController(this);
    }

    /// <summary>
    /// Inits the game script in start.
    /// </summary>
    protected override void InitGameScriptInStart()
    {
        // Start-time setup runs as a coroutine so the config download can finish before any toggle
        // is wired.
        this.StartCoroutine(this.ContinueStart());
    }

    private void OnEnable()
    {
        // Each time the store is shown, the name, chip balance and avatar are reloaded from
        // PrefsStore, so credits made while it was hidden appear.
        this.RefreshProfile();
    }

    /// <summary>
    /// Loads the shop items from the server config.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    private IEnumerator ContinueGetData()
    {
        // Waits for the end of a frame, then downloads ServerConfig.configJson; on a network error
        // it only logs, and all lists stay empty, so every tab builds nothing.
        yield return new WaitForEndOfFrame();
        WWW www = new WWW(ServerConfig.configJson);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Logger.LogWarningMessage("Error " + www.error, null);
            yield break;
        }

        try
        {
            // Any missing key or unparsable number throws and is caught below. All three arrays
            // are read before any loop, so a missing section leaves every list empty, while a bad
            // item partway through keeps the carriers already added.
            JObject wObject = JObject.Parse(www.text);
            Logger.LogWarningMessage(wObject.ToString(), null);
            JArray cardItems = JArray.Parse(wObject["card_items"].ToString());
            JArray iapItems = JArray.Parse(wObject["iap_items"].ToString());
            JArray smsItems = JArray.Parse(wObject["sms_items"].ToString());
            List<DetailedRecord> records;
            for (int i = 0; i < cardItems.Count; i++)
            {
                // Each card entry groups its items under a carrier name in op; the key is
                // upper-cased at the Add so it matches the constants, e.g. op "viettel" becomes
                // key VIETTEL. The same carrier appearing twice makes Add throw, which ends
                // loading there.
                string op = cardItems[i]["op"].ToString();
                JArray items = JArray.Parse(cardItems[i]["items"].ToString());
                records = new List<DetailedRecord>();
                for (int j = 0; j < items.Count; j++)
                {
                    DetailedRecord record = new DetailedRecord();
                    record.FirstText = op;
                    // The cost field becomes Category, which GetItemSelectNetWork later compares
                    // against SMS items to pair a clicked item with another carrier's entry.
                    record.SecondText = items[j]["old"].ToString();
                    record.ThirdText = items[j]["new"].ToString();
                    record.Amount = long.Parse(items[j]["value"].ToString());
                    record.Owner = items[j]["p"].ToString();
                    record.Category = items[j]["cost"].ToString();
                    record.Total = long.Parse(items[j]["ccost"].ToString());
                    records.Add(record);
                }

                this.dic_napthe.Add(op.ToUpper(), records);
            }

            for (int i = 0; i < smsItems.Count; i++)
            {
                string op = smsItems[i]["op"].ToString();
                JArray items = JArray.Parse(smsItems[i]["items"].ToString());
                records = new List<DetailedRecord>();
                for (int j = 0; j < items.Count; j++)
                {
                    DetailedRecord record = new DetailedRecord();
                    record.FirstText = op;
                    record.SecondText = items[j]["old"].ToString();
                    record.ThirdText = items[j]["new"].ToString();
                    record.Amount = long.Parse(items[j]["value"].ToString());
                    record.Owner = items[j]["p"].ToString();
                    record.Category = items[j]["cost"].ToString();
                    record.Total = long.Parse(items[j]["ccost"].ToString());
                    // SMS items also keep the destination number (add, in Reference) and the
                    // message template (content, in Note) that OnSendSoMoSo sends.
                    record.Reference = items[j]["add"].ToString();
                    record.Note = items[j]["content"].ToString();
                    records.Add(record);
                }

                this.get_shop.Add(op.ToUpper(), records);
            }

            List<string> productIds = new List<string>();
            for (int i = 0; i < iapItems.Count; i++)
            {
                DetailedRecord record = new DetailedRecord();
                // In-app items form one flat list; the store product id goes into Status and is
                // read back by ClickSelectIAP. ccost is parsed as int here, so a value beyond int
                // range throws and stops loading.
                record.Status = iapItems[i]["itemid"].ToString();
                record.Category = iapItems[i]["USD"].ToString();
                record.ThirdText = iapItems[i]["Chip"].ToString();
                record.SecondText = iapItems[i]["oldChip"].ToString();
                record.Owner = iapItems[i]["plus"].ToString();
                record.Amount = long.Parse(iapItems[i]["value"].ToString());
                record.Quantity = int.Parse(iapItems[i]["amount"].ToString());
                record.Total = int.Parse(iapItems[i]["ccost"].ToString());
                this.list_napthe.Add(record);
                productIds.Add(record.Status);
            }

            // Purchasing is initialized only when the config lists at least one in-app product.
            if (productIds.Count > 0)
            {
                MuaHang.instance.InitializePurchasing(productIds);
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }

    /// <summary>
    /// Continues the start.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator.</returns>
    private IEnumerator ContinueStart()
    {
        // The loading overlay covers the config wait; a yield-returned StartCoroutine suspends
        // until the inner coroutine ends, so HideLoading runs only after the lists are filled.
        PopupAndLoadingScript.instance.ShowLoading();
        yield return this.StartCoroutine(this.ContinueGetData());
        yield return new WaitForEndOfFrame();
        // Each tab toggle is shown only when its GameConfig flag is set: autoSort for SMS,
        // vibrateOn for cards, showAvatars for the Google in-app tab; the iOS toggle stays hidden.
        this.tg_somoso.gameObject.SetActive(GameConfig.autoSort);
        this.tg_coarode.gameObject.SetActive(GameConfig.vibrateOn);
        this.tg_inape_gg.gameObject.SetActive(GameConfig.showAvatars);
        this.tg_inape_ios.gameObject.SetActive(false);
        this.tg_inape_gg.onValueChanged.AddListener(this.SelectToggleInape);
        // This value decides in ClickSelectNap whether the carrier from GetMNO is used directly
        // (when it is 1) or the carrier panel is shown.
        this.operatorInt = CarrierHelper.GetOperatorInt();
        // Listeners are attached only after the data load, so no carrier handler runs against
        // empty dictionaries.
        this.tg_coarode_viel.onValueChanged.AddListener(this.SelectToggleViel);
        this.tg_coarode_mbi.onValueChanged.AddListener(this.SelectToggleMbi);
        this.tg_coarode_vna.onValueChanged.AddListener(this.SelectToggleVna);
        this.tg_somoso.onValueChanged.AddListener(this.SelectToggleSoMoSo);
        // Only one tab opens: the first enabled in the order card, SMS, in-app. Setting
        // tg_inape_gg.isOn after its listener is attached fires SelectToggleInape if the value
        // changes.
        if (GameConfig.vibrateOn)
        {
            this.ShowCardPanel();
        }
        else if (GameConfig.autoSort)
        {
            this.ShowSmsPanel();
        }
        else if(GameConfig.showAvatars)
        {
            this.tg_inape_gg.isOn = true;
            this.obj_panel_inape.SetActive(true);
        }

        PopupAndLoadingScript.instance.HideLoading();
    }

    /// <summary>
    /// Shows the card tab.
    /// </summary>
    public void ShowCardPanel()
    {
        // Opens the card tab on Viettel. SelectToggleViel is called directly because no listener
        // is attached to tg_coarode and tg_coarode_viel may already be on.
        this.tg_coarode.isOn = true;
        this.obj_panel_card.SetActive(true);
        this.SelectToggleViel(true);
    }

    /// <summary>
    /// Shows the sms tab.
    /// </summary>
    public void ShowSmsPanel()
    {
        // Unity's Toggle raises onValueChanged only when isOn actually changes, so if the toggle
        // was already on, the SMS list build is started by hand.
        bool wasOn = this.tg_somoso.isOn;
        this.tg_somoso.isOn = true;
        this.obj_panel_somoso.SetActive(true);
        if (wasOn)
        {
            this.SelectToggleSoMoSo(true);
        }
    }

    /// <summary>
    /// Shows the carrier select panel.
    /// </summary>
    public void ShowCarrierSelect()
    {
        // The panel stays open until OnSendSoMoSo deactivates it after a send.
        this.obj_select_net.SetActive(true);
    }

    /// <summary>
    /// Refreshes the profile.
    /// </summary>
    public void RefreshProfile()
    {
        // UpdateMoney runs before the avatar id is parsed, so the chip text is current even if
        // int.Parse throws.
        this.txt_name.text = GameBootstrap.PrefsStore.PlayerName;
        this.UpdateMoney();
        int platFormID = int.Parse(GameBootstrap.PrefsStore.AvatarId);
        if (platFormID != 0)
        {
            // AvatarId is parsed as a 1-based avatar index: for example, 3 reads slot 2 of
            // avatarTextures. A non-numeric value throws here, and 0 selects the default avatar.
            if (GameConfig.avatarTextures[platFormID - 1] != null)
            {
                this.img_avata.texture = GameConfig.avatarTextures[platFormID - 1];
            }
            else
            {
                // When the slot has no cached texture, the avatar is downloaded into www1, and
                // LoadAvatar stores the result in that slot once it is done.
                this.www1 = new WWW(UrlBuilder.GetAvatarUrl(GameBootstrap.PrefsStore.AvatarId));
                this.StartCoroutine(this.LoadAvatar(false, platFormID));
            }
        }
        else
        {
            if (GameConfig.defaultAvatar != null)
            {
                this.img_avata.texture = GameConfig.defaultAvatar;
            }
            else
            {
                // With id 0 and no cached default, the image is fetched by the Facebook avatar id
                // and cached as GameConfig.defaultAvatar.
                this.www1 = new WWW(UrlBuilder.GetImageUrl(GameBootstrap.PrefsStore.FacebookAvatarId));
                StartCoroutine(this.LoadAvatar(true, 0));
            }
        }
    }

    /// <summary>
    /// Loads the avatar.
    /// </summary>
    /// <returns>The avatar.</returns>
    /// <param name="isDefault">Is default.</param>
    /// <param name="idIcon">Id icon.</param>
    private IEnumerator LoadAvatar(bool isDefault, int idIcon)
    {
        // Refreshes the money before checking www1; a null www1 ends the coroutine without
        // touching the image.
        yield return new WaitForEndOfFrame();
        this.UpdateMoney();
        if (this.www1 == null)
        {
            yield break;
        }

        yield return this.www1;
        // On a download error the request is dropped, a bundled placeholder sprite is shown, and
        // this coroutine starts again. With www1 now null, the restarted run only updates money
        // and stops, so the download is not retried.
        if (!string.IsNullOrEmpty(this.www1.error))
        {
            this.www1.Dispose();
            this.www1 = null;
            LoadAssetBundle.LoadSpriteToImage(this.img_avata, "ui", "avata_normal_in_game", null, null);
            this.StartCoroutine(this.LoadAvatar(isDefault, idIcon));
            yield break;
        }

        if (this.www1.isDone)
        {
            // The texture is converted by MakeCircularTexture and then cached according to
            // isDefault. For avatar id 3 it lands in avatarTextures[2], so later RefreshProfile
            // calls skip the download.
            Texture2D newTextur = GameControl.instance.MakeCircularTexture(this.www1.texture, 180, 180, 90f, 90f, 90f);
            if (isDefault)
            {
                GameConfig.defaultAvatar = newTextur;
            }
            else
            {
                GameConfig.avatarTextures[idIcon - 1] = newTextur;
            }

            this.img_avata.texture = newTextur;
            this.www1.Dispose();
            this.www1 = null;
        }
    }

    /// <summary>
    /// Updates the money.
    /// </summary>
    public override void UpdateMoney()
    {
        // Chooses the format by the length of the balance's decimal string: 1234567890 has 10
        // characters and gets the short form, while 999999999 has 9 and is shown in full. A minus
        // sign counts toward the length.
        if (GameBootstrap.PrefsStore.ChipBalance.ToString().Length > 9)
        {
            this.chipTxt.text = MoneyFormatter.FormatShortSpaced(GameBootstrap.PrefsStore.ChipBalance);
        }
        else
        {
            this.chipTxt.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
        }
    }

    /// <summary>
    /// Adds the tabs.
    /// </summary>
    /// <param name="listNapthe">List napthe.</param>
    /// <param name="trans">Trans.</param>
    private void AddTabs(List<DetailedRecord> listNapthe, Transform trans, int add = 0)
    {
        // The item prefab is loaded once from the prefabs bundle and kept inactive as a template;
        // the first call builds only after the load callback has stored it.
        if (itemNapTheTest == null)
        {
            LoadAssetBundle.LoadPrefab("prefabs", "ItemNapThe", (sender) =>
            {
                this.itemNapTheTest = sender;
                this.itemNapTheTest.SetActive(false);
                this.StartCoroutine(this.AddListTabs(listNapthe, trans, add));
            }, null);
        }
        else
        {
            this.StartCoroutine(this.AddListTabs(listNapthe, trans, add));
        }
    }

    /// <summary>
    /// Adds the list tabs.
    /// </summary>
    /// <returns>A list.</returns>
    /// <param name="listNapthe">List napthe.</param>
    /// <param name="trans">Trans.</param>
    private IEnumerator AddListTabs(List<DetailedRecord> listNapthe, Transform trans, int add = 0)
    {
        // Only card-tab builds (add 0) take a new version; SMS (1) and in-app (2) builds read the
        // current one and are never cancelled. Example: choosing Viettel and then Mobifone within
        // one frame gives versions 1 and 2, and build 1 stops at the check below.
        int version = add == 0 ? ++this.cardListVersion : this.cardListVersion;
        yield return new WaitForEndOfFrame();
        if (add == 0 && version != this.cardListVersion)
        {
            yield break;
        }

        if (add == 0)
        {
            // A card build replaces the previous carrier's items. Only card items are kept in
            // itemList, so SMS and in-app items are never destroyed here.
            for (int i = 0; i < this.itemList.Count; i++)
            {
                Destroy(this.itemList[i]);
            }

            this.itemList.Clear();
        }

        // With Vip at 4 or more, the items are built from last to first; otherwise they are
        // built in list order.
        if (GameBootstrap.PrefsStore.Vip >= 4)
        {
            for (int i = listNapthe.Count - 1; i >= 0; i--)
            {
                var itemInstance = Instantiate(this.itemNapTheTest);
                itemInstance.SetActive(true);
                itemInstance.transform.SetParent(trans);
                itemInstance.transform.localScale = Vector3.zero;
                itemInstance.GetComponent<ItemTheNap>().Info = listNapthe[i];
                itemInstance.GetComponent<ItemTheNap>().Refresh();
                if (add == 1)
                {
                    // itemInstance is declared inside the loop, so each click handler captures its
                    // own item.
                    itemInstance.GetComponent<UIButton>()._onClick.AddListener(() =>
                    {
                        this.ClickSelectNap(itemInstance);
                    });
                }
                else if (add == 2)
                {
                    itemInstance.GetComponent<UIButton>()._onClick.AddListener(() =>
                    {
                        this.ClickSelectIAP(itemInstance);
                    });
                }
                else
                {
                    // Card items get no click handler from this method; they are only tracked so
                    // the next card build can destroy them.
                    this.itemList.Add(itemInstance);
                }

                // Each item grows from scale 0 to 1 over 0.2 seconds, and the next one appears 0.1
                // seconds later, so ten items take about one second to appear.
                itemInstance.transform.DOScale(1f, 0.2f);
                yield return new WaitForSeconds(0.1f);
                // Checked again after every wait, so a superseded card build stops adding items
                // within 0.1 seconds.
                if (add == 0 && version != this.cardListVersion)
                {
                    yield break;
                }
            }

            yield break;
        }

        // Same build as the branch above, in forward order; item setup in the two loops must match
        // when either is changed.
        for (int i = 0; i < listNapthe.Count; i++)
        {
            var itemInstance = Instantiate(this.itemNapTheTest);
            itemInstance.SetActive(true);
            itemInstance.transform.SetParent(trans);
            itemInstance.transform.localScale = Vector3.zero;
            itemInstance.GetComponent<ItemTheNap>().Info = listNapthe[i];
            itemInstance.GetComponent<ItemTheNap>().Refresh();
            if (add == 1)
            {
                itemInstance.GetComponent<UIButton>()._onClick.AddListener(() =>
                {
                    this.ClickSelectNap(itemInstance);
                });
            }
            else if (add == 2)
            {
                itemInstance.GetComponent<UIButton>()._onClick.AddListener(() =>
                {
                    this.ClickSelectIAP(itemInstance);
                });
            }
            else
            {
                this.itemList.Add(itemInstance);
            }

            itemInstance.transform.DOScale(1f, 0.2f);
            yield return new WaitForSeconds(0.1f);
            if (add == 0 && version != this.cardListVersion)
            {
                yield break;
            }
        }
    }

    /// <summary>
    /// Selects the toggle so mo so.
    /// </summary>
    /// <param name="toggle">If set to <c>true</c> toggle.</param>
    private void SelectToggleSoMoSo(bool toggle)
    {
        // The SMS list is built once, while its container has no children, and always from the
        // Vinaphone entries; the carrier actually used is resolved later by a Category match in
        // GetItemSelectNetWork.
        if (toggle && this.tf_somoso.childCount <= 0 && get_shop.ContainsKey(CarrierVinaphone))
        {
            this.AddTabs(this.get_shop[CarrierVinaphone], this.tf_somoso, 1);
        }
    }

    /// <summary>
    /// Selects the toggle inape.
    /// </summary>
    /// <param name="toggle">If set to <c>true</c> toggle.</param>
    private void SelectToggleInape(bool toggle)
    {
        // The in-app list is built once, while its container is empty; turning the toggle off does
        // nothing.
        if (toggle && this.tf_inape.childCount <= 0)
        {
            this.AddTabs(this.list_napthe, this.tf_inape, 2);
        }
    }

    /// <summary>
    /// Selects the toggle viel.
    /// </summary>
    /// <param name="toggle">If set to <c>true</c> toggle.</param>
    private void SelectToggleViel(bool toggle)
    {
        // Selecting a carrier stores it in opt, which becomes %type% in the card request, and
        // rebuilds the card list. A carrier missing from the config still changes opt but leaves
        // the previous items on screen.
        if (toggle)
        {
            this.opt = PoaymoenotoViewScript.CarrierViettel;
            if (this.dic_napthe.ContainsKey(this.opt))
            {
                this.AddTabs(this.dic_napthe[this.opt], this.tf_coarode, 0);
            }
        }
    }

    /// <summary>
    /// Selects the toggle mbi.
    /// </summary>
    /// <param name="toggle">If set to <c>true</c> toggle.</param>
    private void SelectToggleMbi(bool toggle)
    {
        if (toggle)
        {
            this.opt = PoaymoenotoViewScript.CarrierMobifone;
            if (this.dic_napthe.ContainsKey(this.opt))
            {
                this.AddTabs(this.dic_napthe[this.opt], this.tf_coarode, 0);
            }
        }
    }

    /// <summary>
    /// Selects the toggle vna.
    /// </summary>
    /// <param name="toggle">If set to <c>true</c> toggle.</param>
    private void SelectToggleVna(bool toggle)
    {
        if (toggle)
        {
            this.opt = PoaymoenotoViewScript.CarrierVinaphone;
            if (this.dic_napthe.ContainsKey(this.opt))
            {
                this.AddTabs(this.dic_napthe[this.opt], this.tf_coarode, 0);
            }
        }
    }

    /// <summary>
    /// Refreshes the money on all views.
    /// </summary>
    public void RefreshAllMoney()
    {
        // Updates the balance text on the lobby and room views when they exist, then this view's
        // profile.
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.UpdateMoney();
        }

        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.UpdateMoney();
        }

        this.RefreshProfile();
    }

    /// <summary>
    /// Handles chips credited to the player.
    /// </summary>
    /// <param name="parameter">Parameter.</param>
    public void OnChipCredited(params object[] parameter)
    {
        // parameter[0] is a decimal string of chips added to the balance, e.g. "50000" raises
        // 100000 to 150000; parameter[1] is the message shown. A non-numeric amount throws before
        // any view is refreshed.
        string value = (string)parameter[0];
        string msg = (string)parameter[1];
        GameBootstrap.PrefsStore.ChipBalance += long.Parse(value);
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.RefreshUserInfo();
        }

        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.RefreshRoom();
        }

        this.RefreshProfile();
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(msg);
    }

    /// <summary>
    /// Handles chips credited to the player with a notice.
    /// </summary>
    /// <param name="parameter">Parameter.</param>
    public void OnChipCreditedWithNotice(params object[] parameter)
    {
        // Unlike OnChipCredited, this only updates money on the other views and shows parameter[2]
        // as the message.
        string value = (string)parameter[0];
        string msg = (string)parameter[1];
        string text_doi_trang_thai = (string)parameter[2];
        GameBootstrap.PrefsStore.ChipBalance += long.Parse(value);
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.UpdateMoney();
        }

        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.UpdateMoney();
        }

        this.RefreshProfile();
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(text_doi_trang_thai);
    }

    /// <summary>
    /// Submits the card top-up.
    /// </summary>
    public void OnClickNapThe()
    {
        // pin is read from ip_seri and serial from ip_mathe; both must be non-blank after
        // trimming, otherwise a localized error is shown and nothing is sent.
        string pin = this.ip_seri.text.Trim();
        string serial = this.ip_mathe.text.Trim();
        if (string.IsNullOrEmpty(pin) || string.IsNullOrEmpty(serial))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("error_seri_code"));
            return;
        }

        // The request URL is filled from the ServerConfig.fallbackUrl template: %pin% receives the
        // ip_mathe text, %serial% the ip_seri text, and %type% the selected card carrier.
        // Replacement is plain text, so the values are not URL-encoded.
        string url = ServerConfig.fallbackUrl;
        url = url.Replace("%name%", GameBootstrap.PrefsStore.PlayerName);
        url = url.Replace("%pin%", serial);
        url = url.Replace("%serial%", pin);
        url = url.Replace("%type%", this.opt.ToUpper());
        // The logged copy replaces the ip_mathe value with asterisks.
        Logger.LogWarningMessage("URL==============>    " + url.Replace(serial, "****"), null);
        this.StartCoroutine(this.GetPayment(url));
    }

    /// <summary>
    /// Gets the payment.
    /// </summary>
    /// <returns>The payment.</returns>
    /// <param name="url">URL.</param>
    private IEnumerator GetPayment(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        // A network error is shown as its raw text, provided the message system exists.
        if (!string.IsNullOrEmpty(www.error))
        {
            if (PopupAndLoadingScript.instance.messageSytem != null)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(www.error);
            }
        }
        else
        {
            string response = www.text;
            Logger.LogWarningMessage("config " + response, null);
            // Responses containing "msg" are parsed as JSON: status "03" shows the localized
            // np_the_that_bai text, and any other status shows the server's msg. Other responses
            // are compared as whole strings, and only "00" leads to the success path.
            if (response.Contains("msg"))
            {
                JObject wObject = JObject.Parse(response);
                string msg = wObject["msg"].ToString();
                string status = wObject["status"].ToString();

                if (status.Equals("03"))
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("np_the_that_bai"));
                }
                else
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(msg);
                }

                yield break;
            }

            switch (response)
            {
                case "00":
                    // On "00" the controller is asked to send the SendUAGRequest event, a
                    // localized success message is shown and both inputs are cleared; other plain
                    // responses show nothing.
                    this.OnAppResume();
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("np_the_thanh_cong"));
                    this.ip_seri.text = string.Empty;
                    this.ip_mathe.text = string.Empty;
                    break;
            }
        }
    }

    /// <summary>
    /// Clicks the select nap.
    /// </summary>
    /// <param name="item">Item.</param>
    private void ClickSelectNap(GameObject item)
    {
        // The clicked SMS item is held in tagNapThe until a carrier is known. With operatorInt 1,
        // the carrier comes from GetMNO by substring, e.g. an upper-cased name containing VIETTEL
        // maps to VIETTEL. An unmatched name, or any other operatorInt, opens the carrier panel,
        // whose buttons complete the send.
        this.tagNapThe = null;
        this.tagNapThe = item.GetComponent<ItemTheNap>().Info;
        if (this.operatorInt == 1)
        {
            var strMNO = CarrierHelper.GetMNO().ToUpper();
            if (strMNO.Contains(PoaymoenotoViewScript.CarrierViettel))
            {
                strMNO = PoaymoenotoViewScript.CarrierViettel;
            }
            else if (strMNO.Contains(PoaymoenotoViewScript.CarrierMobifone))
            {
                strMNO = PoaymoenotoViewScript.CarrierMobifone;
            }
            else if (strMNO.Contains(PoaymoenotoViewScript.CarrierVinaphone))
            {
                strMNO = PoaymoenotoViewScript.CarrierVinaphone;
            }
            else
            {
                this.obj_select_net.SetActive(true);
                return;
            }

            this.operatoris = strMNO;
            this.OnSendSoMoSo();
        }
        else
        {
            this.obj_select_net.SetActive(true);
        }
    }

    /// <summary>
    /// Gets the item select network.
    /// </summary>
    /// <returns>The item select network.</returns>
    private DetailedRecord GetItemSelectNetWork()
    {
        // Requires operatoris to be a key of get_shop; returns the first item in that carrier's
        // SMS list whose Category equals the held item's, or null when none matches.
        var lists = this.get_shop[this.operatoris];
        for (int i = 0; i < lists.Count; i++)
        {
            if (this.tagNapThe.Category == lists[i].Category)
            {
                return lists[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Ons the click send so mo so viel.
    /// </summary>
    public void OnClickSendSoMoSo_Viel()
    {
        // The carrier panel buttons set operatoris and then send using the item held in tagNapThe.
        this.operatoris = CarrierViettel;
        this.OnSendSoMoSo();
    }

    /// <summary>
    /// Ons the click send so mo so mbi.
    /// </summary>
    public void OnClickSendSoMoSo_Mbi()
    {
        this.operatoris = CarrierMobifone;
        this.OnSendSoMoSo();
    }

    /// <summary>
    /// Ons the click send so mo so vna.
    /// </summary>
    public void OnClickSendSoMoSo_Vna()
    {
        this.operatoris = CarrierVinaphone;
        this.OnSendSoMoSo();
    }

    /// <summary>
    /// Ons the send so mo so.
    /// </summary>
    private void OnSendSoMoSo()
    {
        // Sends the matched item's template to its Reference number after replacing %user% with
        // the player name and %type% with "0", e.g. "NAP %user% %type%" becomes "NAP abc 0" for
        // player abc; then the carrier panel is closed.
        var item = this.GetItemSelectNetWork();
        var toNumber = item.Reference;
        var message = item.Note;
        Logger.LogWarningMessage(string.Empty + message, null);
        message = message.Replace("%user%", GameBootstrap.PrefsStore.PlayerName);
        message = message.Replace("%type%", "0");
        CarrierHelper.SendSmsDirect(toNumber, message);
        this.obj_select_net.SetActive(false);
    }

    /// <summary>
    /// Clicks the select iap.
    /// </summary>
    /// <param name="item">Item.</param>
    private void ClickSelectIAP(GameObject item)
    {
        // Shows the loading overlay and starts a store purchase for the product id kept in Status;
        // nothing in this method hides the overlay.
        PopupAndLoadingScript.instance.ShowLoading();
        string intemID = item.GetComponent<ItemTheNap>().Info.Status;
        MuaHang.instance.BuyProduct(intemID);
    }

    /// <summary>
    /// Ons the app resume.
    /// </summary>
    private void OnAppResume()
    {
        // Sends the SendUAGRequest event with no arguments through the controller; it is called
        // after a successful card top-up and whenever the app returns from pause.
        Controller.OnHandleUIEvent("SendUAGRequest", new object[0]);
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="pause">If set to <c>true</c> pause.</param>
    private void OnApplicationPause(bool pause)
    {
        // Only resuming (pause false) triggers the request; moving to the background does nothing.
        if (pause == false)
        {
            this.OnAppResume();
        }
    }

    /// <summary>
    /// Clicks the back.
    /// </summary>
    public void ClickBack()
    {
        // Closing only deactivates the object; OnEnable refreshes the profile when the store is
        // shown again.
        this.gameObject.SetActive(false);
    }
}
