/*
 * Shows ranking lists in tabs, one list per toggle, and fills in each player's avatar. Selecting a
 * tab runs LoadRank, which resets that tab's state and starts a coroutine that fetches a JSON
 * array from the tab's URL, turns each element into a RankEntry and instantiates one row per
 * entry. Update then works through the current tab's entries one at a time, using start_index as a
 * cursor and isPlaySound as the busy flag: a cached numbered avatar is reused, otherwise a texture
 * is downloaded, made circular and appended to texture_avatas. Init must run before either, since
 * it creates the per-tab lists.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Us.Mobile.CoreBase;

public class CaoThuViewScript : BaseAppScript
{
    /// <summary>
    /// Set in InitGameScriptInAwake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static CaoThuViewScript instance;
    [SerializeField] Toggle[] tg_tab;
    [SerializeField] MyScrollView my_scroll_view;
    [SerializeField] Transform tfParent;
    /// <summary>
    /// One flag per tab, set to true when LoadRank starts loading that tab.
    /// </summary>
    bool[] isTabDoned;

    /// <summary>
    /// Outer index is the tab; each inner list gets avatars appended in the order Update resolves
    /// them.
    /// </summary>
    public List<List<Texture2D>> texture_avatas = new List<List<Texture2D>>();
    /// <summary>
    /// Outer index is the tab; inner lists hold entries in server order and are cleared on each tab
    /// selection.
    /// </summary>
    List<List<RankEntry>> list_rank_users = new List<List<RankEntry>>();

    /// <summary>
    /// The avatar request in flight, the entry it is for (pPlayer), the cursor into the current
    /// tab's entries (start_index) and the busy flag (isPlaySound) are the state Update steps
    /// through; LoadRank resets all of them.
    /// </summary>
    WWW www;
    RankEntry pPlayer;
    int start_index, curIndexTab;
    bool isPlaySound;
    GameObject obPrefabItem;
    /// <summary>
    /// Handle of the running list coroutine, kept so a new tab selection can stop it first.
    /// </summary>
    Coroutine rankLoading;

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

        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        // Until this frame ends the per-tab lists don't exist; the Count check in Update covers
        // that gap.
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < tg_tab.Length; i++)
        {
            List<RankEntry> playerList = new List<RankEntry>();
            list_rank_users.Add(playerList);

            List<Texture2D> avt = new List<Texture2D>();
            texture_avatas.Add(avt);
        }

        isTabDoned = new bool[tg_tab.Length];
        for (int i = 0; i < tg_tab.Length; i++)
        {
            // Each toggle is named by its index so LoadRank can recover the tab with int.Parse.
            // The listener fires for both on and off changes, and LoadRank ignores the off one.
            int value = i;
            Toggle toggle = tg_tab[i];
            isTabDoned[i] = false;
            toggle.name = value + "";
            toggle.onValueChanged.AddListener((bo) => {  LoadRank(toggle);  } );
        }

        yield return new WaitForEndOfFrame();
        // Loads the first tab only if its toggle is on, since LoadRank checks isOn.
        LoadRank(tg_tab[0]);
    }

    void LoadRank(Toggle toggle)
    {
        if (toggle.isOn)
        {
            curIndexTab = int.Parse(toggle.name);
            // Clearing both lists and zeroing the cursor means reselecting a tab downloads its
            // list again. The pending avatar request is dropped so its result can't land in the
            // new list.
            list_rank_users[curIndexTab].Clear();
            texture_avatas[curIndexTab].Clear();

            start_index = 0;
            pPlayer = null;
            if (www != null)
            {
                www.Dispose();
                www = null;
            }

            isPlaySound = false;

            my_scroll_view.resetContent();
            PopupAndLoadingScript.instance.ShowLoading();

            // Stopping the previous coroutine keeps a slow response for the old tab from adding
            // rows after the switch.
            if (rankLoading != null)
                StopCoroutine(rankLoading);
            rankLoading = StartCoroutine(LoadRank());
            isTabDoned[curIndexTab] = true;
        }
    }
    void Update()
    {
        // Count > 0 guards the frames before Init creates the lists; the second check waits until
        // LoadRank has added an entry at the cursor.
        if (list_rank_users.Count > 0 && list_rank_users[curIndexTab].Count > start_index)
        {
            if (!isPlaySound)
            {
                isPlaySound = true;

                pPlayer = list_rank_users[curIndexTab][start_index];
                // An AvatarId of zero or less means the picture comes from the Facebook id;
                // positive ids index the shared cache one-based, so id 1 uses slot 0.
                if (pPlayer.AvatarId <= 0)
                    www = new WWW(UrlBuilder.GetImageUrl(pPlayer.FacebookId));
                else
                {
                    Texture2D texture = GameConfig.avatarTextures[pPlayer.AvatarId - 1];
                    if (texture != null)
                    {
                        // A numbered avatar that is already cached is reused without a request. The
                        // entry is marked done in this same frame, and the next entry is handled
                        // on the next frame.
                        texture_avatas[pPlayer.CategoryIndex].Add(texture);
                        pPlayer.IsMe = true;
                        www = null;
                        start_index++;
                        isPlaySound = false;
                    }
                    else
                        www = new WWW(UrlBuilder.GetAvatarUrl(pPlayer.AvatarId + string.Empty));

                }
            }
        }

        if (www != null)
        {
            // A failed download advances the cursor without adding a texture for that entry.
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                www = null;
                start_index++;
                isPlaySound = false;
                return;
            }
            else if (www.isDone)
            {
                Texture2D _avt = GameControl.instance.MakeCircularTexture(www.texture, 180, 180, 90, 90, 90);

                if (pPlayer != null)
                {
                    // The texture goes to the list of the entry's own tab (CategoryIndex), not
                    // curIndexTab.
                    texture_avatas[pPlayer.CategoryIndex].Add(_avt);
                    // Numbered avatars are stored in the shared GameConfig cache, so later rows and
                    // later tabs with the same avatar id skip the download.
                    if (pPlayer.AvatarId > 0)
                        GameConfig.avatarTextures[pPlayer.AvatarId - 1] = _avt;
                    // IsMe, which LoadRank sets to false, is switched to true once the entry's
                    // avatar is in place, here and in the cached path.
                    pPlayer.IsMe = true;
                    www = null;
                    start_index++;
                    isPlaySound = false;
                }
            }
        }
    }

    IEnumerator LoadRank()
    {
        string URL = ServerConfig.caoThuRankUrls[curIndexTab] + GameBootstrap.PrefsStore.CurrentGameId;
        WWW request = new WWW(URL);
        yield return request;
        // On a request error the loading indicator is hidden and no rows are built.
        if (!string.IsNullOrEmpty(request.error))
        {
            PopupAndLoadingScript.instance.HideLoading();
            yield break;
        }
        // The response body must be a JSON array; each element is one ranked player.
        JArray resultArr = JArray.Parse(request.text.Trim());
        Logger.LogMessage("-=-=-=-=-=    " + resultArr.ToString(), null);

        if (resultArr.Count <= 0)
            PopupAndLoadingScript.instance.HideLoading();
        else
        {
            // The row prefab is loaded from the asset bundle only while obPrefabItem is null;
            // after that the same building code runs inline.
            if (obPrefabItem == null)
                LoadAssetBundle.LoadPrefab("prefabs", "ItemRank", (go) =>
                {
                    obPrefabItem = go;
                    for (int i = 0; i < resultArr.Count; i++)
                    {
                        RankEntry player = new RankEntry();
                        // Rank comes from array position, so the server's order is the ranking:
                        // element 0 is rank 1.
                        player.Rank = i + 1;
                        player.Name = resultArr[i]["N"].ToString();
                        // Score uses "M" when present and falls back to "A".
                        if (resultArr[i]["M"] != null)
                            player.Score = int.Parse(resultArr[i]["M"].ToString());
                        else
                            player.Score = int.Parse(resultArr[i]["A"].ToString());

                        // A missing "Av" gets a random avatar id, so that player shows a random stock
                        // avatar.
                        if (resultArr[i]["Av"] != null)
                            player.AvatarId = int.Parse(resultArr[i]["Av"].ToString());
                        else
                            player.AvatarId = UnityEngine.Random.Range(1, 30);

                        // A "Faid" field wins; otherwise a "Url" containing "fb." has its first
                        // two characters dropped and the rest kept as the Facebook id.
                        if (resultArr[i]["Faid"] != null)
                        {
                            player.FacebookId = resultArr[i]["Faid"].ToString();
                        }
                        else if (resultArr[i]["Url"] != null)
                        {
                            string stUrl = resultArr[i]["Url"].ToString();
                            if (stUrl.Contains("fb."))
                                player.FacebookId = stUrl.Substring(2);
                        }

                        player.IsExpert = true;
                        player.IsMe = false;
                        player.CategoryIndex = curIndexTab;
                        list_rank_users[curIndexTab].Add(player);

                    }
                    for (int i = 0; i < list_rank_users[curIndexTab].Count; i++)
                    {
                        // Each row is parented under tfParent with its position reset to zero and
                        // its scale to one before it is bound to its entry.
                        GameObject prefabRank = Instantiate(obPrefabItem);
                        prefabRank.transform.SetParent(tfParent);
                        prefabRank.transform.localPosition = Vector3.zero;
                        prefabRank.transform.localScale = Vector3.one;

                        prefabRank.GetComponent<ItemRankUI>().SetEntry(list_rank_users[curIndexTab][i]);
                    }
                }, null);
            else
            {
                for (int i = 0; i < resultArr.Count; i++)
                {
                    RankEntry player = new RankEntry();
                    player.Rank = i + 1;
                    player.Name = resultArr[i]["N"].ToString();
                    if (resultArr[i]["M"] != null)
                        player.Score = int.Parse(resultArr[i]["M"].ToString());
                    else
                        player.Score = int.Parse(resultArr[i]["A"].ToString());

                    // Random.Range with ints excludes its upper bound, so a missing "Av" gives 1
                    // to avatarCount - 1 here, while the callback branch gives 1 to 29.
                    if (resultArr[i]["Av"] != null)
                        player.AvatarId = int.Parse(resultArr[i]["Av"].ToString());
                    else
                        player.AvatarId = UnityEngine.Random.Range(1, GameConfig.avatarCount);

                    if (resultArr[i]["Faid"] != null)
                    {
                        player.FacebookId = resultArr[i]["Faid"].ToString();
                    }
                    else if (resultArr[i]["Url"] != null)
                    {
                        string stUrl = resultArr[i]["Url"].ToString();
                        if (stUrl.Contains("fb."))
                            player.FacebookId = stUrl.Substring(2);
                    }

                    player.IsExpert = true;
                    player.IsMe = false;
                    player.CategoryIndex = curIndexTab;
                    list_rank_users[curIndexTab].Add(player);

                }
                for (int i = 0; i < list_rank_users[curIndexTab].Count; i++)
                {
                    GameObject prefabRank = Instantiate(obPrefabItem);
                    prefabRank.transform.SetParent(tfParent);
                    prefabRank.transform.localPosition = Vector3.zero;
                    prefabRank.transform.localScale = Vector3.one;

                    prefabRank.GetComponent<ItemRankUI>().SetEntry(list_rank_users[curIndexTab][i]);
                }
            }

            PopupAndLoadingScript.instance.HideLoading();
            yield return null;
        }
    }

    /// <summary>
    /// Binds a row object to the entry at index in the current tab, names the row by that index and
    /// tweens its scale to 1 over 0.1 seconds with DOTween.
    /// </summary>
    void UpdateItemRank(GameObject item, int index)
    {
        item.name = index + "";
        ItemRankUI itemRank = item.GetComponent<ItemRankUI>();
        itemRank.SetEntry(list_rank_users[curIndexTab][index]);
        itemRank.transform.transform.DOScale(1, 0.1f);
    }

    public void ClickBack()
    {
        // Back only hides the object; the per-tab lists and textures stay as they are.
        gameObject.SetActive(false);
    }
}
