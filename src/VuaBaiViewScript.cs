/*
 * Shows a ranking screen with one toggle tab per ranking list and an intro toggle that swaps the
 * ranking panel for a web view. Selecting a tab clears the rows and downloads that tab's JSON list
 * in LoadRank. It then builds one row per entry from a prefab that is loaded once and kept. Update
 * then fetches avatars one entry at a time, tracking progress in the shared fields index,
 * indexItem, item1, _www1 and isLoadingAvatar. loadRankId lets only the newest download fill the
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Us.Mobile.CoreBase;

public class VuaBaiViewScript : BaseAppScript
{
    public static VuaBaiViewScript instance;
    [SerializeField]
    private Toggle[] tg_tab;
    [SerializeField]
    private Toggle tg_gioi_thieu;
    [SerializeField]
    private Transform tfParent;
    [SerializeField]
    private GameObject Header_Rank;

    [SerializeField]
    private UniWebView uniWebView;
    /// <summary>
    /// Holds one texture list per tab, filled in ranking order as avatars arrive; an entry whose
    /// download fails adds nothing.
    /// </summary>
    public List<List<Texture2D>> texture_avatas = new List<List<Texture2D>>();
    private List<List<RankEntry>> listRank = new List<List<RankEntry>>();
    private bool[] tab_load;
    /// <summary>
    /// Keeps the web view's y and z; IsShowWebView moves x to 0 to show it and to -1000 to push it
    /// aside. Until Init stores the real position, this vector is zero.
    /// </summary>
    private Vector3 vtPosUniWeb;
    private WWW _www1;
    /// <summary>
    /// Position in listRank[index] of the next entry waiting for its avatar.
    /// </summary>
    private int indexItem;
    /// <summary>
    /// True while one avatar is in progress, so Update starts only one fetch at a time.
    /// </summary>
    private bool isLoadingAvatar = false;
    private RankEntry item1;
    private GameObject objPreRank;
    private int index = 0;
    /// <summary>
    /// Counts ranking requests; only the latest one may fill the list.
    /// </summary>
    private int loadRankId = 0;

    #region init

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override Interface.IController CreateController()
    {
        return new VuaBaiController(this);
    }

    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        InitVuabai();
    }
    void OnDisable()
    {
        IsShowWebView(false);
    }
    void OnEnable()
    {
        // The web view comes back only if the intro toggle is still on.
        IsShowWebView(tg_gioi_thieu.isOn);
    }
    public void InitVuabai()
    {
        StartCoroutine(Init());
    }
    void IsShowWebView(bool isShow = true)
    {
        if (isShow)
        {
            uniWebView.Show(false);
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
    IEnumerator Init()
    {
        yield return new WaitForEndOfFrame();
        // Builds one empty rank list and one texture list per tab before any tab can be clicked.
        for (int i = 0; i < tg_tab.Length; i++)
        {
            List<RankEntry> list = new List<RankEntry>();
            listRank.Add(list);
            List<Texture2D> list1 = new List<Texture2D>();
            texture_avatas.Add(list1);
        }
        tab_load = new bool[tg_tab.Length];
        for (int i = 0; i < tg_tab.Length; i++)
        {
            Toggle tg = tg_tab[i];
            tab_load[i] = false;
            // The toggle's name stores its tab index, and OnClickTab parses it back.
            tg.name = i + "";
            // tg is declared inside the loop, so each listener captures its own toggle.
            tg.onValueChanged.AddListener((bool a) =>
            {
                OnClickTab(tg);
            });
        }
        tg_gioi_thieu.onValueChanged.AddListener(OnClickGioiThieu);
        yield return new WaitForEndOfFrame();//de tab [0] xong
        // Tab 0 is loaded directly, whatever event its toggle raised.
        OnClickTab(tg_tab[0]);
        if (uniWebView != null)
        {
            uniWebView.url = ServerConfig.VuaBaiIntroUrl;
            uniWebView.Load();
            vtPosUniWeb = uniWebView.transform.localPosition;
        }
    }
    
    /// <summary>
    /// Runs on every value change of a tab toggle, but only a toggle turning on reloads. The reload
    /// clears that tab's lists and resets the avatar state. It disposes any avatar download still
    /// running so its texture cannot land in the new list, then starts LoadRank. The intro toggle
    /// is always turned off, and its listener then shows the ranking panel.
    /// </summary>
    void OnClickTab(Toggle obj)
    {
        if (obj.isOn)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed during this
            // loop.
            for (int i = 0; i < tfParent.childCount; i++)
            {
                Destroy(tfParent.GetChild(i).gameObject);
            }
            PopupAndLoadingScript.instance.ShowLoading();
            index = int.Parse(obj.name);
            listRank[index].Clear();
            texture_avatas[index].Clear();
            indexItem = 0;
            item1 = null;
            if (_www1 != null)
            {
                _www1.Dispose();
                _www1 = null;
            }
            isLoadingAvatar = false;
            
            StartCoroutine(LoadRank());       
            tab_load[index] = true;
            
        }
        tg_gioi_thieu.isOn = false;
    }
    void OnClickGioiThieu(bool value)
    {
        // Errors from the web view are logged, so the header and list panel below still switch.
        try
        {
            if (uniWebView != null)
            {
                uniWebView.gameObject.SetActive(value);
                IsShowWebView(value);
            }
        }
        catch(Exception e)
        {
            Logger.LogException(e, null);
        }
        Header_Rank.SetActive(!value);
        tfParent.parent.gameObject.SetActive(!value);
    }
    void Update()
    {
        // The listRank.Count check keeps this idle until Init has created the per-tab lists.
        if (listRank.Count > 0 && listRank[index].Count > indexItem && !isLoadingAvatar)
        {
            isLoadingAvatar = true;
            item1 = listRank[index][indexItem];
            // An AvatarId of zero or less uses a Facebook avatar; a positive one uses a shared default
            // avatar cached at index AvatarId - 1.
            if (item1.AvatarId <= 0)
            {
                _www1 = new WWW(UrlBuilder.GetImageUrl(item1.FacebookId));
            }
            else
            {
                if (GameConfig.avatarTextures[item1.AvatarId - 1] != null)
                {
                    texture_avatas[item1.CategoryIndex].Add(GameConfig.avatarTextures[item1.AvatarId - 1]);
                    // IsMe turns true once an entry's avatar is resolved; LoadRank creates every
                    // entry with it false.
                    item1.IsMe = true;
                    _www1 = null;
                    indexItem++;
                    isLoadingAvatar = false;
                }
                else
                {
                    _www1 = new WWW(UrlBuilder.GetAvatarUrl(item1.AvatarId + ""));
                }
            }
        }
        if (_www1 != null)
        {
            // On a failed download the entry is skipped without a texture, and the next entry
            // starts on the following frame.
            if (!string.IsNullOrEmpty(_www1.error))
            {
                _www1.Dispose();
                _www1 = null;
                indexItem++;
                isLoadingAvatar = false;
            }
            else
            {
                if (_www1.isDone)
                {
                    // The download is turned into a texture by
                    // GameControl.instance.MakeCircularTexture before being stored.
                    Texture2D tex = GameControl.instance.MakeCircularTexture(_www1.texture, 180, 180, 90, 90, 90);
                    if (item1 != null)
                    {
                        texture_avatas[item1.CategoryIndex].Add(tex);
                        if (item1.AvatarId > 0)
                        {
                            // The first download for each avatar id is saved to the cache so later
                            // entries with that avatar id reuse it.
                            GameConfig.avatarTextures[item1.AvatarId - 1] = tex;
                        }
                        item1.IsMe = true;
                        _www1.Dispose();
                        _www1 = null;
                        indexItem++;
                        isLoadingAvatar = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Downloads the current tab's list and turns each JSON element into a RankEntry and a row.
    /// Each call takes a new id. If another tab is chosen before the download ends, the older call
    /// sees a newer id and stops, leaving the loading indicator to the newest call. For example,
    /// clicking tab 1 then tab 2 gives ids 1 and 2, and only request 2 fills the list.
    /// </summary>
    IEnumerator LoadRank()
    {
        int requestId = ++loadRankId;
        WWW _www = new WWW(ServerConfig.vuaBaiRankUrls[index]);
        yield return _www;
        if (requestId != loadRankId)
        {
            yield break;
        }
        JArray list_json = null;
        try
        {
            // If parsing fails, the error is logged, the loading indicator is hidden and no rows
            // are built.
            list_json = JArray.Parse(_www.text.Trim());
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }
        if (list_json == null)
        {
            PopupAndLoadingScript.instance.HideLoading();
            yield break;
        }
        if (list_json.Count > 0)
		{
            // The ItemRank prefab is loaded only the first time a non-empty list arrives; later
            // lists reuse objPreRank.
            if(objPreRank == null)
            {
                LoadAssetBundle.LoadPrefab("prefabs", "ItemRank", delegate (GameObject prefab) {
                    objPreRank = prefab;
                    // The id is checked again in case this callback runs after a newer request has
                    // started.
                    if (requestId != loadRankId)
                    {
                        return;
                    }
                    for (int i = 0; i < list_json.Count; i++)
                    {
                        RankEntry rankVuaBai = new RankEntry();
                        // Rank comes from array position, so the server order is the ranking; "A"
                        // and "Av" must parse as integers.
                        rankVuaBai.Rank = i + 1;
                        rankVuaBai.Name = list_json[i]["N"].ToString();
                        rankVuaBai.Score = int.Parse(list_json[i]["A"].ToString());
                        rankVuaBai.AvatarId = int.Parse(list_json[i]["Av"].ToString());
                        rankVuaBai.FacebookId = list_json[i]["Faid"].ToString();
                        rankVuaBai.IsExpert = false;
                        rankVuaBai.IsMe = false;
                        rankVuaBai.CategoryIndex = index;
                        // Filling listRank is what lets Update begin fetching avatars for these
                        // entries on the next frame.
                        listRank[index].Add(rankVuaBai);
                    }
                    for (int i = 0; i < listRank[index].Count; i++)
                    {
                        GameObject obj = Instantiate(objPreRank);
                        obj.transform.SetParent(tfParent);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = Vector3.one;
                        obj.GetComponent<ItemRankUI>().SetEntry(listRank[index][i]);
                    }
                });
            }
            else
            {
                for (int i = 0; i < list_json.Count; i++)
                {
                    RankEntry rankVuaBai = new RankEntry();
                    rankVuaBai.Rank = i + 1;
                    rankVuaBai.Name = list_json[i]["N"].ToString();
                    rankVuaBai.Score = int.Parse(list_json[i]["A"].ToString());
                    rankVuaBai.AvatarId = int.Parse(list_json[i]["Av"].ToString());
                    rankVuaBai.FacebookId = list_json[i]["Faid"].ToString();
                    rankVuaBai.IsExpert = false;
                    rankVuaBai.IsMe = false;
                    rankVuaBai.CategoryIndex = index;
                    listRank[index].Add(rankVuaBai);
                }
                for (int i = 0; i < listRank[index].Count; i++)
                {
                    GameObject obj = Instantiate(objPreRank);
                    obj.transform.SetParent(tfParent);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    obj.GetComponent<ItemRankUI>().SetEntry(listRank[index][i]);
                }
            }
            PopupAndLoadingScript.instance.HideLoading();
            yield return null;
        }
        else
        {
            PopupAndLoadingScript.instance.HideLoading();
        }
    }
    /// <summary>
    /// Binds entry i of the current tab to an existing row, renames the row to i and tweens its
    /// scale to 1 over 0.1 seconds.
    /// </summary>
    void UpdateItemForScroll(GameObject obj, int i)
    {
        obj.name = i + "";
        ItemRankUI item = obj.GetComponent<ItemRankUI>();
        item.SetEntry(listRank[index][i]);
        item.transform.DOScale(1, 0.1f);
    }
    /// <summary>
    /// After 0.3 seconds, tweens each row's scale to value over 0.4 seconds, one row every 0.1
    /// seconds; with three rows they start at 0.3, 0.4 and 0.5 seconds. Null rows still take their
    /// 0.1 second wait.
    /// </summary>
    IEnumerator ScaleTable(float value , List<ItemRankUI> list)
    {
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i] != null)
                list[i].transform.DOScale(value, 0.4f);
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion
    public void ClickBack()
    {
        // Deactivating also runs OnDisable, which hides the web view as well.
        this.gameObject.SetActive(false);
        IsShowWebView(false);
    }
}
