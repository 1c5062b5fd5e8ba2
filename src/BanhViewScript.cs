/*
 * Drives a gold panel with three toggle tabs: one for receiving gold from mail items, one for
 * sending gold to another player by name, and one for a safe with two columns of amount slots. UI
 * actions go as named events to a GoldController through Controller.OnHandleUIEvent, and replies
 * come back through public callbacks such as OnReceiveGoldListUpdated and OnSafeGoldDataReceived.
 * The transfer and safe tabs build their items from asset-bundle prefabs only the first time their
 * toggle turns on, guarded by the is_first flags. Safe data is applied only after SetDataItemRight
 * has set up every slot, through the is_fist_send_uag flag that UpdateInfomationKet waits on.
 * PanelRut lets the player choose with a slider how many amounts to send to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Interface;
using System;
using UnityEngine.SceneManagement;
using Us.Mobile.CoreBase;
using Newtonsoft.Json.Linq;

public class BanhViewScript : BaseAppScript
{
    /// <summary>
    /// Set in InitGameScriptInAwake, so it refers to the most recently awoken instance.
    /// </summary>
    public static BanhViewScript instance;
    [SerializeField]
    Toggle tg_nhangold, tg_chuyengold, tg_ketbac;
    // Danh mục nhận gold
    [SerializeField]
    Transform tf_parent_nhan_gold, tf_parent_value_gold;
    [SerializeField]
    GameObject btn_chuyen_vang, btn_ket_bac, obj_msg;
    [HideInInspector]
    public int idNhanGold = 0;

    [SerializeField]
    Text txt_chip;
    [SerializeField]
    Text txt_msg_using_tool;
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }
    protected override IController CreateController()
    {
        return new GoldController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        tg_nhangold.onValueChanged.AddListener(tg_nhangold_onValueChanged);
        tg_chuyengold.onValueChanged.AddListener(tg_chuyengold_onValueChanged);
        tg_ketbac.onValueChanged.AddListener(tg_ketbac_onValueChanged);
        // The localized format string receives PlayerState.vipMin as its {0} argument.
        txt_msg_using_tool.text = string.Format(GameBootstrap.Localization.Translate("banh_vip_min_su_dung"), PlayerState.vipMin);
    }
    bool is_first_1 = false;
    /// <summary>
    /// Waits until the end of the frame. Only on its first run does it call the receive tab handler
    /// directly, which requests the list, and hide panelRut. Later runs do nothing.
    /// </summary>
    public IEnumerator ShowPanelRutCoroutine()
    {
        yield return new WaitForEndOfFrame();
        if (!is_first_1)
        {
            is_first_1 = true;
            tg_nhangold_onValueChanged(true);
            panelRut.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        txt_chip.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
        // While Vip is below vipMin, the transfer and safe toggles are disabled and
        // their overlay buttons are shown in their place. This check runs on every enable.
        if (GameBootstrap.PrefsStore.Vip < PlayerState.vipMin)
        {
            tg_chuyengold.enabled = false;
            btn_chuyen_vang.SetActive(true);
            tg_ketbac.enabled = false;
            btn_ket_bac.SetActive(true);
        }
        else
        {
            btn_chuyen_vang.SetActive(false);
            tg_chuyengold.enabled = true;
            tg_ketbac.enabled = true;
            btn_ket_bac.SetActive(false);
        }
    }
    /// <summary>
    /// Only the switch-on edge acts. Each time the tab is selected again, the message object is
    /// hidden and the list is fetched again.
    /// </summary>
    void tg_nhangold_onValueChanged(bool isOn)
    {
        if (isOn)
        {
            obj_msg.SetActive(false);
            RequestReceiveGold();
        }
    }

    /// <summary>
    /// Shows the loading overlay. OnReceiveGoldListUpdated hides it, either on its empty-list
    /// return or after the item prefab has loaded.
    /// </summary>
    public void RequestReceiveGold()
    {
        PopupAndLoadingScript.instance.ShowLoading();
        Controller.OnHandleUIEvent("SendReceiveGoldRequest");
    }
    /// <summary>
    /// Mail nhận vàng có reset dữ liệu
    /// </summary>
    /// <param name="objects"></param>
    public void OnReceiveGoldListUpdated(object[] objects)
    {
        // objects[0] must be a List<GoldMessage>, or the cast throws. An empty list sets
        // numberMailInBanh to 0 and refreshes the mail badge in whichever lobby or room view
        // exists.
        List<GoldMessage> list = (List<GoldMessage>)objects[0];
        if (list.Count<=0)
        {
            GameControl.instance.numberMailInBanh = 0;
            if (LobbyViewScript.instance!=null)
            {
                LobbyViewScript.instance.UpdateMailButton();
            }
            if (RoomViewScripts.instance!=null)
            {
                RoomViewScripts.instance.RefreshMailBadge();
            }
        }
        // Every non-empty list is rebuilt.
        // An empty list keeps whatever items are currently shown.
        if (list.Count <= 0)
        {
            PopupAndLoadingScript.instance.HideLoading();
            return;
        }

        // Destroy is deferred to the end of the frame, so childCount and GetChild stay stable
        // while this loop runs.
        for (int i = 0; i < tf_parent_nhan_gold.childCount; i++)
        {
            GameObject ob = tf_parent_nhan_gold.GetChild(i).gameObject;
            Destroy(ob);
        }

        // The loaded ob serves as a template for every item and is destroyed after the loop. Items
        // grow from zero scale with a 0.1 s stagger per index, so the third item (i = 2) starts
        // growing at 0.2 s.
        LoadAssetBundle.LoadPrefab("prefabs", "ItemReceiveGold", delegate (GameObject ob) {

            for (int i = 0; i < list.Count; i++)
            {
                int count = i;
                GameObject item = Instantiate(ob);
                item.transform.SetParent(tf_parent_nhan_gold);
                item.transform.localScale = Vector3.zero;
                item.transform.DOScale(1, 0.2f).SetDelay(count * 0.1f);
                ItemReceiveGold itemAdd = item.GetComponent<ItemReceiveGold>();
                itemAdd.item = list[count];
                itemAdd.ShowInfo();
                // Each item gets two listeners: its own click listener claims it, and its UIButton
                // click opens it for reading.
                itemAdd.AddClickListener(delegate () {
                    ReceiveGoldItem(itemAdd);
                });
                itemAdd.GetComponent<UIButton>()._onClick.AddListener(delegate () {
                    ReadReceiveGoldItem(itemAdd);
                });
            }
            PopupAndLoadingScript.instance.HideLoading();
            Destroy(ob);
        }, null);
    }
    /// <summary>
    /// Holds the items whose claim request has been sent. They stay here until RemoveReceivedItems
    /// destroys them.
    /// </summary>
    List<ItemReceiveGold> listItemReceiveGold = new List<ItemReceiveGold>();
    public void ReceiveGoldItem(ItemReceiveGold item)
    {
        Controller.OnHandleUIEvent("ReceiveGoldRequest", item.item);
        listItemReceiveGold.Add(item);
    }

    public void ReadReceiveGoldItem(ItemReceiveGold itemAdd)
    {
        Controller.OnHandleUIEvent("ReadReceiveGoldRequest", itemAdd.item);
        // Loads the read_mail scene. Its callback hands the item to ReadMailViewScript and puts
        // that view in claim mode.
        LoadAssetBundle.LoadScene("read_mail", "read_mail", delegate ()
        {
            ReadMailViewScript.instance.GoldMailItem = itemAdd;
            ReadMailViewScript.instance.SetClaimMode(true);
        }, 0.01f);
    }

    public void RemoveReceivedItems()
    {
        // RemoveAt(i) followed by i-- keeps the index at 0, so every entry is removed. The badge
        // refresh runs once for each removed item.
        for (int i = 0; i < listItemReceiveGold.Count; i++)
        {
            ItemReceiveGold item = listItemReceiveGold[i];
            item.transform.SetParent(null);
            Destroy(item.gameObject);
            listItemReceiveGold.RemoveAt(i);
            i--;

            // SetParent(null) has already detached the item, so childCount drops at once even
            // though Destroy is deferred. When the last child leaves, numberMailInBanh is reset.
            int childCount = tf_parent_nhan_gold.childCount;
            if (childCount <= 0)
            {
                 GameControl.instance.numberMailInBanh = 0;
            }

            // These checks test whether the scene is loaded, not whether the instance is non-null
            // as OnReceiveGoldListUpdated does.
            if (SceneManager.GetSceneByName("lobby").isLoaded)
            {
                LobbyViewScript.instance.UpdateMailButton();
            }
            if (SceneManager.GetSceneByName("room").isLoaded)
            {
                RoomViewScripts.instance.RefreshMailBadge();
            }
        }
        UpdateMoney();
    }

    void UpdateItemChuyenTien()
    {
        // Clamps Vip to the last index of safeFees so the fee lookup cannot go out of
        // range. For example, with a Vip of 9 and 4 entries, type becomes 3.
        int type = GameBootstrap.PrefsStore.Vip;
        if (type > PlayerState.safeFees.Count - 1)
        {
            type = PlayerState.safeFees.Count - 1;
        }
        txt_rate.text = string.Format(GameBootstrap.Localization.Translate("banh_phi_chuyen_gold"), PlayerState.safeFees[type]);
        // Creates one ItemValueGold for each entry of PlayerState.safeValues and records it in
        // list_itemValueGold, which OnValueGoldClick uses to clear the checks. is_first_2 limits
        // this to a single run.
        LoadAssetBundle.LoadPrefab("prefabs", "ItemValueGold", delegate (GameObject ob)
        {
            for (int i = 0; i < PlayerState.safeValues.Count; i++)
            {
                GameObject item = Instantiate(ob);
                item.transform.SetParent(tf_parent_value_gold);
                item.transform.localScale = Vector3.one;
                item.GetComponent<ItemValueGold>().SetValue(PlayerState.safeValues[i]);
                list_itemValueGold.Add(item.GetComponent<ItemValueGold>());
                item.GetComponent<UIButton>()._onClick.AddListener(delegate ()
                {
                    OnValueGoldClick(item);
                });
            }
            Destroy(ob);
        }, null);
    }
    /// <summary>
    /// Works as single selection: it unchecks every item, then checks the clicked one and stores
    /// its Value in valueGold for OnClickChuyen.
    /// </summary>
    void OnValueGoldClick(GameObject ob)
    {
        for (int i = 0; i < list_itemValueGold.Count; i++)
        {
            list_itemValueGold[i].SetChecked(false);
        }
        ItemValueGold gold = ob.GetComponent<ItemValueGold>();
        valueGold = gold.Value;
        gold.SetChecked(true);
    }

    private void tg_chuyengold_onValueChanged(bool isOn)
    {
        if (isOn)
        {
            if (!is_first_2)
            {
                is_first_2 = true;
                UpdateItemChuyenTien();
            }
            // Every switch-on clears the chosen amount and the name. The check mark on a
            // previously chosen item stays until Reset or another click.
            valueGold = 0;
            ip_name.text = string.Empty;
        }
    }
    [SerializeField]
    InputField ip_name;
    [SerializeField]
    Text txt_rate;
    bool is_first_2 = false;
    public long valueGold = 0;

    List<ItemValueGold> list_itemValueGold = new List<ItemValueGold>();

    /// <summary>
    /// Checks run in order: an amount must be chosen, the trimmed name must be non-empty, and the
    /// name must not exactly equal the player's own name (case-sensitive Equals). Each failure
    /// shows a localized message and returns before any request is sent.
    /// </summary>
    public void OnClickChuyen()
    {
        if (valueGold <= 0)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("banh_chua_chon_tien"));
            return;
        }
        string nickName = ip_name.text.Trim();
        if (string.IsNullOrEmpty(nickName))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("banh_chua_nhap_ten_nn"));
            return;
        }
        if (nickName.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("banh_me_send_gold_for_me"));
            return;
        }
        // The request carries valueGold and the trimmed name as a two-element array.
        Controller.OnHandleUIEvent("SendGoldRequest", new object[] { valueGold, nickName });
    }

    [SerializeField]
    Transform tf_parent_rut, tf_parent_dut;
    /// <summary>
    /// GenItemLeftRight creates twice this many slots. The first six go under tf_parent_rut and the
    /// rest under tf_parent_dut.
    /// </summary>
    const int ALL_SLOT_LEFT = 6;
    /// <summary>
    /// Both columns share this table: slot i and slot i + 6 both use intArray[i].
    /// </summary>
    int[] intArray = { 50000, 200000, 500000, 1000000, 2000000, 5000000 };
    List<ItemSafeGold> list_item_safe = new List<ItemSafeGold>();
    void GenItemLeftRight()
    {
        LoadAssetBundle.LoadPrefab("prefabs", "ItemSafeGold", delegate (GameObject ob)
        {
            for (int i = 0; i < ALL_SLOT_LEFT*2; i++)
            {
                GameObject gotem = Instantiate(ob);
                if (i < ALL_SLOT_LEFT)
                {
                    gotem.transform.SetParent(tf_parent_rut);
                }
                else
                {
                    gotem.transform.SetParent(tf_parent_dut);
                }
                gotem.transform.localScale = Vector3.one;
                ItemSafeGold item_s = gotem.GetComponent<ItemSafeGold>();
                list_item_safe.Add(item_s);
            }
            Destroy(ob);
            // The slot data is filled in only after all twelve slots exist.
            StartCoroutine(SetDataItemRight());
        }, null);
    }
    /// <summary>
    /// Sets up one slot every 0.05 s. For example, index 7 gets intArray[1] and false as its third
    /// argument. After the wait on the last slot, is_fist_send_uag becomes true, which releases
    /// UpdateInfomationKet.
    /// </summary>
    IEnumerator SetDataItemRight()
    {
        for (int i = 0; i < list_item_safe.Count; i++)
        {
            ItemSafeGold item_s = list_item_safe[i];
            item_s.Setup(intArray[i < ALL_SLOT_LEFT ? i : i - ALL_SLOT_LEFT], 0, i < ALL_SLOT_LEFT, i);
            yield return new WaitForSeconds(0.05f);
            if (i == list_item_safe.Count - 1)
            {
                is_fist_send_uag = true;
            }
        }
    }
    bool is_first_3 = false;
    void tg_ketbac_onValueChanged(bool isOn)
    {
        // The safe slots are built only on the first switch-on.
        if (isOn && !is_first_3)
        {
            is_first_3 = true;
            GenItemLeftRight();
        }
    }
    // select rút ket sắt
    [SerializeField]
    PanelRut panelRut;
    /// <summary>
    /// Passes sum and count to panelRut.Setup in the order received, so sum arrives as Setup's
    /// money and count as its totalMoney.
    /// </summary>
    public void ShowPanelRut(long sum, int count, int[] list)
    {
        panelRut.Setup(sum, count, list);
        panelRut.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds the id to the first slot in list order whose Amount is at least money. Right-column
    /// slots are reached only when no left slot qualifies. If no slot qualifies, the id is dropped.
    /// </summary>
    void OnClickRutKetSat(long money, int add)
    {
        for (int i = 0; i < list_item_safe.Count; i++)
        {
            ItemSafeGold item_s = list_item_safe[i];
            if (money <= item_s.Amount)
            {
                item_s.AddId(add);
                break;
            }
        }
    }
    bool is_fist_send_uag = false;
    List<GoldMessage> list_item_rut_ve = new List<GoldMessage>();
    [SerializeField]
    Text txt_sum_ket;
    /// <summary>
    /// Zeroes every slot count and replaces the pending list. The string-based StopCoroutine
    /// cancels an earlier run that is still waiting, which works only because StartCoroutine also
    /// uses the string form.
    /// </summary>
    public void OnSafeGoldDataReceived(object[] objects)
    {
        PopupAndLoadingScript.instance.HideLoading();
        // clear
        for (int i = 0; i < list_item_safe.Count; i++)
        {
            list_item_safe[i].SetCount(0);
        }
        list_item_rut_ve.Clear();
        list_item_rut_ve.AddRange((List<GoldMessage>)objects[0]);
        StopCoroutine("UpdateInfomationKet");
        StartCoroutine("UpdateInfomationKet");
    }
    IEnumerator UpdateInfomationKet()
    {
        // Blocks until SetDataItemRight has set up every slot, so ids are not placed into slots
        // that still lack their amount.
        yield return new WaitUntil(() =>
        {
            bool b = true;
            return is_fist_send_uag == b;
        });
        long sum = 0;
        // Each message's gold is added to the total, and its id is placed through
        // OnClickRutKetSat.
        for (int i = 0; i < list_item_rut_ve.Count; i++)
        {
            GoldMessage item = list_item_rut_ve[i];
            OnClickRutKetSat(item.Gold, item.Id);
            sum += item.Gold;
        }
        txt_sum_ket.text = "Tổng " + MoneyFormatter.FormatInteger(sum);
        // Finishes by sending SendUAGRequest through RequestSafeGoldUpdate.
        RequestSafeGoldUpdate();
    }

    /// <summary>
    /// Clears the transfer name, the chosen amount and every value check, then refreshes the money
    /// displays. The null checks let it run even if the field or an item no longer exists.
    /// </summary>
    public void Reset()
    {
        if (ip_name != null)
        {
            ip_name.text = string.Empty;
        }
        valueGold = 0;
        for (int i = 0; i < list_itemValueGold.Count; i++)
        {
            if (list_itemValueGold[i] != null)
            {
                list_itemValueGold[i].SetChecked(false);
            }
        }
        UpdateMoney();
    }

    public void ClickBack()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Refreshes the lobby and room money displays when those views exist, then the local chip
    /// text.
    /// </summary>
    public override void UpdateMoney()
    {
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.UpdateMoney();
        }
        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.UpdateMoney();
        }
        txt_chip.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
    }
    
    public void RequestSafeGoldUpdate()
    {
       Controller.OnHandleUIEvent("SendUAGRequest");
    }

    public bool IsBankToggleOn()
    {
        return tg_ketbac.isOn;
    }
    public bool IsTransferToggleOn()
    {
        return tg_chuyengold.isOn;
    }
}

/// <summary>
/// Popup where a slider picks how many leading entries of arr_money are sent back to the server.
/// </summary>
public class PanelRut : MonoBehaviour
{
    [SerializeField]
    Image img_value;
    [SerializeField]
    Text txt_sum, txt_count;
    [SerializeField]
    Slider slider;
    int[] arr_money;
    int count_rut_ve;
    /// <summary>
    /// money only chooses the icon, and any amount outside the six cases keeps icon_50k. totalMoney
    /// becomes the slider maximum, so the slider picks a count from 0 to totalMoney.
    /// </summary>
    public void Setup(long money, int totalMoney, int[] arr_money)
    {
        this.arr_money = arr_money;
        slider.maxValue = totalMoney;
        slider.value = 0;
        txt_sum.text = "Bạn có " + totalMoney;
        count_rut_ve = 0;
        txt_count.text = string.Empty + count_rut_ve;
        string icon = "icon_50k";
        switch (money)
        {
            case 50000:
                icon = "icon_50k";
                break;
            case 200000:
                icon = "icon_200k";
                break;
            case 500000:
                icon = "icon_500k";
                break;
            case 1000000:
                icon = "icon_1m";
                break;
            case 2000000:
                icon = "icon_2m";
                break;
            case 5000000:
                icon = "icon_5m";
                break;
        }
        LoadAssetBundle.LoadSpriteToImage(img_value, "ui", icon, null, null);
    }
    public void OnValueChangeSlider()
    {
        // The slider value is truncated to an int.
        count_rut_ve = (int)slider.value;
        txt_count.text = count_rut_ve + string.Empty;
    }
    /// <summary>
    /// With a count n above zero, sends evt "15", T 2 and an Arr holding the first n entries of
    /// arr_money, so arr_money must hold at least n entries. The dialog is hidden whether or not
    /// anything was sent.
    /// </summary>
    public void ClickOk()
    {
        Logger.LogMessage("=======   " + count_rut_ve, null);
        if (count_rut_ve > 0)
        {
            JObject data = new JObject();
            data["evt"] = "15";
            data["T"] = 2;
            int[] arr = new int[count_rut_ve];
            for (int i = 0; i < count_rut_ve; i++)
            {
                arr[i] = arr_money[i];
            }
            JArray arr_money_send = JArray.FromObject(arr);
            data["Arr"] = arr_money_send;
            Logger.LogMessage(data.ToString(), null);
            GameControl.instance.cubeia.SendServiceTransport(data);
        }
        GetComponent<UIPopUp>().HideDialog();
    }
}
