/*
 * Shows jackpot history entries in a scroll view and, behind a toggle, a web view that loads
 * ServerConfig.HuIntroUrl. JackPotHistory stores the entries and, once the item prefab has loaded,
 * sizes the scroll view and gives it UpdateInfo to fill each item by index. The toggle switches
 * between the web view and the list with its header. The web view is also shown or hidden and
 * moved aside when this object is enabled, disabled or closed. The most recently awoken instance
 * is kept in a static field.
 */
using UnityEngine;
using Us.Mobile.CoreBase;
using Interface;
using Us.Mobile.CoreBase.Controller;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using Styx;
using Listener;

public class HistoryHuViewScript : BaseAppScript
{
    [SerializeField]
    private MyScrollView myScrollView;
    [SerializeField]
    private GameObject Header_Rank;
    /// <summary>
    /// Set in Awake, so each newly awoken instance replaces the previous one.
    /// </summary>
    public static HistoryHuViewScript instance = null;
    private List<MetricsSnapshot> ListItems = new List<MetricsSnapshot>();
    private Texture2D[] listAvata;
    private int indexAva;
    private bool isLoadAva;
    [SerializeField]
    private UniWebView uniWebView;

    [SerializeField]
    private Toggle tg_gioi_thieu;

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }
    protected override IController CreateController()
    {
        return new JackpotHistoryController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();

        
        tg_gioi_thieu.onValueChanged.AddListener(OnClickGioiThieu);

        if (uniWebView != null)
        {
            uniWebView.url = ServerConfig.HuIntroUrl;
            uniWebView.Load();
            uniWebView.transform.localScale = Vector3.one;
        }
    }
    private void OnDisable()
    {
        IsShowWebView(false);
    }
    private void OnEnable()
    {
        IsShowWebView(tg_gioi_thieu.isOn);
    }
    public void JackPotHistory(List<MetricsSnapshot> items)
    {
        ListItems.Clear();
        ListItems.AddRange(items);
        listAvata = new Texture2D[ListItems.Count];
        LoadAssetBundle.LoadPrefab("prefabs", "ItemJackpot", (objPre) =>
        {
            myScrollView.InitScrollView(objPre, ListItems.Count);
            myScrollView.UpdateInfo = UpdateInfo;
        });
    }
    private void UpdateInfo(GameObject obj, int index)
    {
        if (obj != null)
        {
            ItemHistoryJackpotUI item = obj.GetComponent<ItemHistoryJackpotUI>();
            // The index comes from the scroll view and must stay below ListItems.Count, the count
            // given to InitScrollView.
            item.JackpotData = ListItems[index];
            item.ShowJackpot();
            obj.transform.DOScale(1, 0.2f);
        }
    }
    Vector3 vtPosUniWeb;
    private void IsShowWebView(bool isShow = true)
    {
        if (isShow)
        {
            uniWebView.Show();
            // Besides Show and Hide, the view is moved to x 0 or x -1000. Only x is changed, so y
            // and z stay at zero in vtPosUniWeb.
            vtPosUniWeb.x = 0;
            uniWebView.transform.localPosition = vtPosUniWeb;
        }
        else
        {
            uniWebView.Hide();
            vtPosUniWeb.x = -1000;
            uniWebView.transform.localPosition = vtPosUniWeb;
        }
    }
    private void OnClickGioiThieu(bool value)
    {
        try
        {
            if (uniWebView != null)
            {
                uniWebView.gameObject.SetActive(value);
                IsShowWebView(value);
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }

        // Runs even when the web view step throws, so the list and header always end opposite to
        // the toggle.
        Header_Rank.SetActive(!value);
        myScrollView.gameObject.SetActive(!value);

    }
    public void ClickBack()
    {
        this.gameObject.SetActive(false);
        IsShowWebView(false);
    }


    WWW www;
}
