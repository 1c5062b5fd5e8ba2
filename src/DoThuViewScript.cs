/*
 * Lets the player spend chip balance on phone cards and items. In Start the toggles are hooked to
 * a staggered scale-in effect, and a coroutine then fills in the name, balance and avatar. It
 * downloads the card list, then the item list, and builds one ItemDoThu entry per JSON element.
 * Cards are placed under one of three containers by their "type" field, while items all share one
 * container. Clicking an entry compares the balance with its cost, then shows either an error or a
 * confirmation whose accept sends "SendRequestDoThu" to the CashOutController.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Us.Mobile.CoreBase;

public class DoThuViewScript : BaseAppScript
{
    /// <summary>
    /// Assigned in Awake so other scripts can reach this view; if several instances wake, the last
    /// one wins.
    /// </summary>
    public static DoThuViewScript instance;

    [SerializeField]
    private Transform tf_parent_vat_pham;

    [SerializeField]
    private RawImage Raw_Avata;

    [SerializeField]
    private Text txt_name;

    [SerializeField]
    private Text txt_mony;

    /// <summary>
    /// Shared between InitData and YieldLoadAvatar; a second InitData call during a download
    /// replaces the request the running coroutine is reading.
    /// </summary>
    private WWW _wwwAvatar;

    [SerializeField]
    private Toggle tg_viel;

    [SerializeField]
    private Toggle tg_mbi;

    [SerializeField]
    private Toggle tg_vna;

    [SerializeField]
    private Transform tf_viel;

    [SerializeField]
    private Transform tf_mbi;

    [SerializeField]
    private Transform tf_vna;

    [SerializeField]
    private Toggle tg_vatpham;

    #region InitScript

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override Interface.IController CreateController()
    {
        // The controller receives this view's UI events through Controller.OnHandleUIEvent, as in
        // OnCLickDotButton and SendUagRequest.
        return new CashOutController(this);
    }

    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        // Each handler only reacts when its toggle turns on; turning a toggle off does nothing.
        tg_viel.onValueChanged.AddListener(OnClickVielTel);
        tg_mbi.onValueChanged.AddListener(OnClickMobi);
        tg_vna.onValueChanged.AddListener(OnClickVina);
        tg_vatpham.onValueChanged.AddListener(On_Click_VatPham);
        StartCoroutine(Init());
    }

    #endregion InitScript

    private IEnumerator Init()
    {
        InitData();
        // Waiting on each nested coroutine means the item request only starts after the card
        // request has finished or failed.
        yield return StartCoroutine(InitTheCao());
        yield return StartCoroutine(InitVatPham());
    }

    /// <summary>
    /// Reloads the name, balance and avatar, but not the card and item lists.
    /// </summary>
    public void RefreshAll()
    {
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.RefreshUserInfo();
        }
        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.RefreshRoom();
        }
        InitData();
    }

    private void InitData()
    {
        txt_name.text = GameBootstrap.PrefsStore.PlayerName;
        UpdateMoney();
        // AvatarId must parse as an int, or int.Parse throws and the rest of setup, including the
        // card and item loads started after InitData, never runs. Zero means the player has no
        // chosen avatar and gets the shared default.
        int id = int.Parse(GameBootstrap.PrefsStore.AvatarId);
        if (id != 0)
        {
            // Avatar ids start at 1, so id 3 reads slot 2 of the cache; an id past the array's end
            // throws.
            if (GameConfig.avatarTextures[id - 1] != null)
            {
                Raw_Avata.texture = GameConfig.avatarTextures[id - 1];
            }
            else
            {
                _wwwAvatar = new WWW(UrlBuilder.GetAvatarUrl(GameBootstrap.PrefsStore.AvatarId));
                StartCoroutine(YieldLoadAvatar(false, id));
            }
        }
        else
        {
            // A cached texture is reused; otherwise the FacebookAvatarId image is downloaded and
            // cached as the default.
            if (GameConfig.defaultAvatar != null)
            {
                Raw_Avata.texture = GameConfig.defaultAvatar;
            }
            else
            {
                _wwwAvatar = new WWW(UrlBuilder.GetImageUrl(GameBootstrap.PrefsStore.FacebookAvatarId));
                StartCoroutine(YieldLoadAvatar(true, 0));
            }
        }
    }

    public override void UpdateMoney()
    {
        // The decimal string's length picks the format: 1234567890 has 10 characters and is
        // grouped, while 999999999 has 9 and is formatted as a plain integer.
        if (GameBootstrap.PrefsStore.ChipBalance.ToString().Length > 9)
        {
            txt_mony.text = MoneyFormatter.FormatGrouped(GameBootstrap.PrefsStore.ChipBalance);
        }
        else
        {
            txt_mony.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
        }
    }

    private IEnumerator YieldLoadAvatar(bool isDefaultAvatar, int idAvatar)
    {
        yield return new WaitForEndOfFrame();
        if (_wwwAvatar != null)
        {
            yield return _wwwAvatar;
            {
                // On a failed download the request is released and a sprite from the "ui" bundle
                // is shown in its place.
                if (!string.IsNullOrEmpty(_wwwAvatar.error))
                {
                    _wwwAvatar.Dispose();
                    _wwwAvatar = null;

                    LoadAssetBundle.LoadSpriteToImage(Raw_Avata, "ui", "avata_normal_in_game", null, null);
                    StartCoroutine(YieldLoadAvatar(isDefaultAvatar, idAvatar));
                }
                else
                {
                    if (_wwwAvatar.isDone)
                    {
                        // The circular texture is stored in GameConfig, so the next InitData finds
                        // it and skips the download.
                        Texture2D _temTexture = GameControl.instance.MakeCircularTexture(_wwwAvatar.texture, 180, 180, 90, 90, 90);
                        if (isDefaultAvatar)
                        {
                            GameConfig.defaultAvatar = _temTexture;
                        }
                        else
                        {
                            GameConfig.avatarTextures[idAvatar - 1] = _temTexture;
                        }

                        Raw_Avata.texture = _temTexture;
                        _wwwAvatar.Dispose();
                        _wwwAvatar = null;
                    }
                }
            }
        }
    }

    private void OnClickVielTel(bool isOn)
    {
        if (isOn)
        {
            PlayEffect(tf_viel);
        }
    }

    private void OnClickMobi(bool isOn)
    {
        if (isOn)
        {
            PlayEffect(tf_mbi);
        }
    }

    private void OnClickVina(bool isOn)
    {
        if (isOn)
        {
            PlayEffect(tf_vna);
        }
    }

    private IEnumerator InitTheCao()
    {
        yield return new WaitForEndOfFrame();
        // Fetched on every Start with no caching; on an error the coroutine ends, leaving the card
        // containers empty and playing no effect.
        WWW theCao = new WWW(ServerConfig.DoThuCardUrl);
        yield return theCao;
        if (!string.IsNullOrEmpty(theCao.error))
        {
            yield break;
        }

        JArray jarray = JArray.Parse(theCao.text.Trim());
        // The prefab is loaded once as a template, cloned for each entry, and destroyed after the
        // loop.
        LoadAssetBundle.LoadPrefab("prefabs", "ItemDoThu", (item) =>
        {
            for (int i = 0; i < jarray.Count; i++)
            {
                PlayerInfo _dothe = new PlayerInfo();
                // PlayerInfo is reused as a card record: Title holds the type, Description the
                // image, and Score the cost. A non-numeric cost makes long.Parse throw and stops
                // the remaining entries.
                _dothe.Name = jarray[i]["name"].ToString();
                _dothe.Title = jarray[i]["type"].ToString();
                _dothe.Description = jarray[i]["img"].ToString();
                _dothe.Score = long.Parse(jarray[i]["cost"].ToString());
                GameObject go = Instantiate(item);
                // A type matching none of the three cases leaves the entry without a parent.
                switch (_dothe.Title)
                {
                    case "VIETTEL":
                        go.transform.SetParent(tf_viel);
                        break;

                    case "MOBIFONE":
                        go.transform.SetParent(tf_mbi);
                        break;

                    case "VINAPHONE":
                        go.transform.SetParent(tf_vna);
                        break;
                }
                // Entries start at zero scale and stay hidden until PlayEffect grows them.
                go.transform.localScale = Vector3.zero;
                go.GetComponent<ItemDoThu>().SetItem(_dothe, true);
                // go is declared inside the loop, so each listener captures its own entry.
                go.GetComponent<UIButton>()._onClick.AddListener(() =>
                {
                    OnCLickDotButton(go);
                });
            }
            Destroy(item);
            // Shows the first card group once its entries exist.
            OnClickVielTel(true);
        }, null);
    }

    private void On_Click_VatPham(bool isOn)
    {
        if (isOn)
        {
            PlayEffect(tf_parent_vat_pham);
        }
    }

    private IEnumerator InitVatPham()
    {
        yield return new WaitForEndOfFrame();
        WWW www = new WWW(ServerConfig.DoThuItemUrl);
        yield return www;

        JArray jarray = JArray.Parse(www.text.Trim());
        LoadAssetBundle.LoadPrefab("prefabs", "ItemDoThu", (item) =>
        {
            for (int i = 0; i < jarray.Count; i++)
            {
                PlayerInfo _dothe = new PlayerInfo();
                _dothe.Name = jarray[i]["name"].ToString();
                // Items keep their type in Description, and Title is fixed to "iphone", so
                // OnCLickDotButton takes the default case and shows only the name.
                _dothe.Description = jarray[i]["type"].ToString();
                _dothe.Title = "iphone";
                _dothe.Score = long.Parse(jarray[i]["cost"].ToString());
                GameObject go = Instantiate(item);
                go.transform.SetParent(tf_parent_vat_pham);
                go.transform.localScale = Vector3.zero;
                go.GetComponent<ItemDoThu>().SetItem(_dothe, false);
                go.GetComponent<UIButton>()._onClick.AddListener(() =>
                {
                    OnCLickDotButton(go);
                });
            }
            Destroy(item);
            On_Click_VatPham(true);
        }, null);
    }

    /// <summary>
    /// Resetting every child to zero first lets the grow sequence replay on each toggle.
    /// </summary>
    private void PlayEffect(Transform tf)
    {
        for (int i = 0; i < tf.childCount; i++)
        {
            tf.GetChild(i).transform.localScale = Vector3.zero;
        }
        StartCoroutine(RunEffect(tf));
    }

    private IEnumerator RunEffect(Transform tf)
    {
        for (int i = 0; i < tf.childCount; i++)
        {
            // Each child grows over 0.2 s and the next starts 0.1 s later; with 5 children the
            // last starts at 0.4 s and finishes at 0.6 s.
            tf.GetChild(i).transform.DOScale(1, 0.2f);
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void OnCLickDotButton(GameObject go)
    {
        PlayerInfo _dothe = go.GetComponent<ItemDoThu>().ItemData;
        // Only a balance strictly below the cost is refused, so a balance equal to the cost goes
        // on to the confirmation.
        if (GameBootstrap.PrefsStore.ChipBalance < _dothe.Score)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("dothu_error"));
        }
        else
        {
            string _nameview = string.Empty;
            switch (_dothe.Title)
            {
                case "VIETTEL":
                case "MOBIFONE":
                case "VINAPHONE":
                    // Card names get the type appended, for example name "50000" and type
                    // "VINAPHONE" give "50000 VINAPHONE".
                    _nameview = _dothe.Name + " " + _dothe.Title;
                    break;

                default:
                    _nameview = _dothe.Name;
                    break;
            }

            // The display name and formatted cost are passed as format arguments 0 and 1, and the
            // request is only sent from the confirm callback.
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(string.Format(GameBootstrap.Localization.Translate("dothu_confirm"), _nameview, MoneyFormatter.FormatInteger(_dothe.Score)), () =>
            {
                Controller.OnHandleUIEvent("SendRequestDoThu", new object[] { _dothe });
            });
        }
    }

    public void ClickBack()
    {
        // Only hides the view; the built lists stay, and reactivating the object does not run
        // Start again.
        this.gameObject.SetActive(false);
    }

    public void SendUagRequest()
    {
        // Forwards a parameterless event to the controller.
        Controller.OnHandleUIEvent("SendUAGRequest", new object[0]);
    }
}
