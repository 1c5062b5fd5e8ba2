/*
 * Shows a popup for each news item in GameControl.instance.ListNotiViewDataNew: a downloaded
 * background image, a close button and a row of action buttons whose images are also downloaded.
 * ShowNews starts a coroutine that places the close button and loads the background, which then
 * opens the dialog. The coroutine then loads each button in turn and finally hides the web view.
 * The item on screen is kept in m_currentData, and each button carries its action type in its name
 * and its index in its tag. OnClick uses those to route to a handler that reads that button's
 * entry. ShowNextNews steps m_itemIndex through the list.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NotiNewsViewScript : Us.Mobile.CoreBase.BaseAppScript
{
    #region Singleton
    /// <summary>
    /// Set in InitGameScriptInAwake; the last instance to wake is the one reached through this
    /// field.
    /// </summary>
    public static NotiNewsViewScript instance;
    #endregion

    /// <summary>
    /// Popup area in screen pixels, scaled by 1080/1280 across and 620/720 down, and recomputed for
    /// every item shown.
    /// </summary>
    private Vector2 m_resoulution;
    [SerializeField]
    private UIPopUp uiPopup;
    /// <summary>
    /// Empty object created on the first show and cloned for each new action button.
    /// </summary>
    private GameObject m_bkObjSample;
    [SerializeField]
    private Image bkg;
    [SerializeField]
    private Image bkg_hide;
    [SerializeField]
    private UIButton btn_close;

    [SerializeField]
    private UniWebView uniWebView;
    /// <summary>
    /// Position in ListNotiViewDataNew of the item shown; ShowNextNews advances it.
    /// </summary>
    private int m_itemIndex;
    /// <summary>
    /// Item whose arrButton entries the click handlers read, indexed by the clicked button's tag.
    /// </summary>
    private NewsData m_currentData;
    #region Base Class Method

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }
    protected override Interface.IController CreateController()
    {
        return new NotiNewsController(this);
    }

    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
    }

    #endregion
    /// <summary>
    /// Pool of action buttons in row order; entry i is reused for the i-th button of every item.
    /// </summary>
    private List<UIButton> m_listBtn = new List<UIButton>();

    // Update is called once per frame
    public void Update()
    {

    }



    public void ShowNews(int index)
    {
        m_itemIndex = index;
        // The index is not checked here; ShowNextNews checks it against the list count before
        // calling.
        StartCoroutine(_ShowNotiViewProcess(GameControl.instance.ListNotiViewDataNew[index]));

    }

    IEnumerator _ShowNotiViewProcess(NewsData newsItems)
    {
        m_currentData = newsItems;
        yield return new WaitForEndOfFrame();
        if (m_bkObjSample == null)
        {
            m_bkObjSample = new GameObject();
            m_bkObjSample.name = "ObjSample";
        }

        // Both images stay hidden until the background has downloaded, after which
        // _LoadImageEnumerator reactivates bkg and its callback shows bkg_hide.
        bkg.gameObject.SetActive(false);
        bkg_hide.gameObject.SetActive(false);
        // The operands are ints, so the result is truncated before it becomes a float; for
        // example, a 1920×1080 screen gives 1620×930.
        m_resoulution = new Vector2(Screen.width * 1080 / 1280, Screen.height * 620 / 720);

        // (-10, -10) marks an item with no stored position, and the button is then placed half the
        // area from the centre, at the upper-right corner.
        if (newsItems.posButtonClose.x == -10f && newsItems.posButtonClose.y == -10f)
        {
            btn_close.transform.localPosition = m_resoulution / 2;

        }
        else
        {
            // Stored positions are offsets from the centre, so x = 0 maps to the middle and x =
            // 0.5 maps to the right edge; for example, 0.25 on a width of 1080 gives 270.
            float _x = m_resoulution.x * newsItems.posButtonClose.x;
            float _y = m_resoulution.y * newsItems.posButtonClose.y;

            btn_close.transform.localPosition = new Vector2(_x, _y);
        }

        // Waits for the background download, whose callback shows bkg_hide and opens the dialog,
        // so the popup appears before the action buttons have loaded.
        yield return StartCoroutine(_LoadImageEnumerator(bkg, newsItems.url, () =>
        {
            bkg_hide.gameObject.SetActive(true);
            uiPopup.ShowDialog();
        }));

        // Buttons are pooled in m_listBtn and reused between news items; pooled buttons beyond
        // this item's count are hidden after the loop.
        for (int itemIndex = 0; itemIndex < newsItems.arrButton.Count; itemIndex++)
        {
            UIButton itemButton;
            Image itemImage;
            if (itemIndex >= m_listBtn.Count)
            {
                // A new button is cloned from the sample object under bkg and given a UIButton and
                // a 200×100 Image.
                GameObject _itemBtn = Instantiate(m_bkObjSample);
                _itemBtn.transform.SetParent(bkg.transform);
                _itemBtn.transform.localScale = Vector3.one;
                itemButton = _itemBtn.AddComponent<UIButton>();
                itemImage = _itemBtn.AddComponent<Image>();
                itemImage.rectTransform.sizeDelta = new Vector2(200, 100);
                m_listBtn.Add(itemButton);
            }
            else
            {
                itemButton = m_listBtn[itemIndex];
                itemImage = itemButton.GetComponent<Image>();
            }

            // Buttons sit 200 apart at height 120, starting 200 left of half the width; with a
            // width of 1080, index 0 is at x 340, index 1 at 540 and index 2 at 740.
            itemImage.transform.localPosition = new Vector3((m_resoulution.x) / 2 - (200 - itemIndex * 200), 120, 0);
            // The name carries the button type for OnClick's switch, and the tag carries the index
            // back into arrButton.
            itemButton.name = newsItems.arrButton[itemIndex].type;
            itemButton.tag = itemIndex + "";
            string itemSpriteUrl = newsItems.arrButton[itemIndex].btn;
            // Each button waits for its own image before the next one starts, and its click
            // listener is attached only once that image is in. Because itemButton is declared
            // inside the loop, each closure keeps its own button.
            yield return StartCoroutine(_LoadImageEnumerator(itemImage, itemSpriteUrl, () =>
            {
                // A reused button drops the listener it got for the earlier item.
                itemButton._onClick.RemoveAllListeners();
                itemButton._onClick.AddListener(() =>
                {
                    OnClick(itemButton.gameObject);
                });
            }));
        }
        // A hidden pooled button is shown again when a later item loads an image into it, since
        // _LoadImageEnumerator activates its target.
        for (int itemIndex = newsItems.arrButton.Count; itemIndex < m_listBtn.Count; itemIndex++)
        {
            m_listBtn[itemIndex].gameObject.SetActive(false);
        }
        // A web view left open by an earlier item is hidden and its container switched off;
        // _ProccessBTNShowWebview switches the container back on.
        uniWebView.Hide(string.Empty, false, UniWebViewTransitionEdge.None, 0.4f, null);
        uniWebView.transform.parent.gameObject.SetActive(false);
    }


    /// <summary>
    /// ShowNews only starts a coroutine that first yields for a frame, so the HideDialog below runs
    /// before the next item can reopen the dialog. Past the end of the list, the popup simply
    /// closes.
    /// </summary>
    public void ShowNextNews()
    {
        m_itemIndex++;
        if (m_itemIndex < GameControl.instance.ListNotiViewDataNew.Count)
        {
            ShowNews(m_itemIndex);

        }
        uiPopup.HideDialog();
    }
    /// <summary>
    /// Downloads spriteUrl with WWW, wraps the whole texture in a centre-pivoted sprite and assigns
    /// it. It then activates the image's object and runs onLoaded.
    /// </summary>
    private IEnumerator _LoadImageEnumerator(Image targetImage, string spriteUrl, UnityEngine.Events.UnityAction onLoaded = null)
    {
        WWW www = new WWW(spriteUrl);
        yield return www;
        Texture2D downloadedTexture = www.texture as Texture2D;
        Sprite loadedSprite = Sprite.Create(downloadedTexture, new Rect(0f, 0f, downloadedTexture.width, downloadedTexture.height), new Vector2(.5f, .5f));
        targetImage.sprite = loadedSprite;
        targetImage.gameObject.SetActive(true);

        if (onLoaded != null)
        {
            onLoaded();
        }
    }


    void OnClick(GameObject btn)
    {

        // The name is the button type set in _ShowNotiViewProcess, and the tag is its index in
        // m_currentData.arrButton; a name with no matching case does nothing.
        string _name = btn.name;
        int _tag = int.Parse(btn.tag);


        switch (_name)
        {
            case "":
                OpenLink(0);
                break;
            case "card":
                OpenLink(1);
                break;
            case "openlink":
                _ProcesBTNOpenLink(_tag);
                break;
            case "showwebview":
                _ProccessBTNShowWebview(_tag);
                break;
            case "share":
                _ProcessBTNShare();
                break;
            case "bongda":
                _ProcessBinhBongda();
                break;
            case "update":
                _ProcessUpdateLink(_tag);
                break;
            case "aggift":
                _ProccessBTNAGGift(_tag);
                break;
            case "agdaily":
                _ProccessBTNShowDaily(_tag);
                break;
            // Both names go to the same suggest-bet handler.
            case "capsa":
            case "suggestbet":
                {
                    _ProccessBTNSuggestBet(_tag);
                }
                break;
            case "iap":
                {
                    _ProccessBTNAddChipViaInAppPurchase(_tag);
                }
                break;
            case "video":
                {
                    _ProccessBTNPlayAdsVideo();

                }
                break;
            case "sms":
                OpenLink(2);
                break;
        }
    }

    void OpenLink(int actionType)
    {
        // Scene "poaymoenoto" is loaded only while lobby or room is loaded, and the panel for
        // actionType is opened in the load callback. The popup closes either way, without waiting
        // for the load.
        if (SceneManager.GetSceneByName("lobby").isLoaded || SceneManager.GetSceneByName("room").isLoaded)
        {
            LoadAssetBundle.LoadScene("poaymoenoto", "poaymoenoto", () =>
            {
                if (actionType == 0)
                {

                }
                else if (actionType == 1)
                {
                    if (GameConfig.vibrateOn)
                    {
                        PoaymoenotoViewScript.instance.ShowCardPanel();
                    }
                }
                else if (actionType == 2)
                {
                    if (GameConfig.autoSort)
                    {
                        PoaymoenotoViewScript.instance.ShowSmsPanel();
                        PoaymoenotoViewScript.instance.ShowCarrierSelect();
                    }
                }

            }, 0.01f);
        }
        uiPopup.HideDialog();
    }


    private void _ProcesBTNOpenLink(int index)
    {
        string _urlOpenLink = m_currentData.arrButton[index].urllink;

        // The link may hold %logintype% and %userid% placeholders, which are replaced by the first
        // two characters of the stored password and by the user id.
        string userRegist = GameBootstrap.PrefsStore.UserId + string.Empty;
        string loginType = GameBootstrap.PrefsStore.Password.Substring(0, 2);
        _urlOpenLink = _urlOpenLink.Replace("%logintype%", loginType);
        _urlOpenLink = _urlOpenLink.Replace("%userid%", userRegist);
        Application.OpenURL(_urlOpenLink);
        uiPopup.HideDialog();
    }
    private void _ProccessBTNShowWebview(int index)
    {
        string _urlOpenLink = m_currentData.arrButton[index].urllink;
        Vector2 size = m_currentData.arrButton[index].size;
        bool isFull = m_currentData.arrButton[index].isFull;
        // The container was switched off in _ShowNotiViewProcess and must be on before the view is
        // shown. A full-screen button clears the insets; otherwise the current insets stay.
        uniWebView.transform.parent.gameObject.SetActive(true);
        if (isFull)
        {
            uniWebView.insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
        }
        uniWebView.url = _urlOpenLink;
        uniWebView.Load();
        uniWebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        uiPopup.HideDialog();
    }
    public void HideWebView()
    {
        uniWebView.Hide(string.Empty, false, UniWebViewTransitionEdge.None, 0.4f, null);
    }

    void _ProcessBTNShare()
    {
        Facebook.Unity.FB.ShareLink(
              new Uri("https://play.google.com/store/apps/details?id=" + Application.identifier),
              Application.productName,
              "52Fun - đánh bài Đổi Thưởng – cổng game bài hàng đầu Việt Nam với hàng triệu game thủ hàng ngày tham gia giải trí và đấu trí với nhau!",
              null,
              _fbShareCallBack);
        uiPopup.HideDialog();
    }
    void _fbShareCallBack(Facebook.Unity.IShareResult result)
    {
        // A cancelled share, or one with an error, is logged as an error; otherwise the post id is
        // logged when the result has one.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Logger.LogMessage("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            Logger.LogMessage(result.PostId);
        }
        else
        {
            Logger.LogMessage("ShareLink success!");
        }
    }
    void _ProcessBinhBongda()
    {
        uiPopup.HideDialog();
    }
    void _ProcessUpdateLink(int index)
    {
        string _urlOpenLink = m_currentData.arrButton[index].urllink;

        Application.OpenURL(_urlOpenLink);
        // The popup stays open unless the button's isClose flag is set.
        if (m_currentData.arrButton[index].isClose)
        {
            uiPopup.HideDialog();
        }
    }

    void _ProccessBTNAGGift(int index)
    {

    }
    void _ProccessBTNShowDaily(int index)
    {

    }

    void _ProccessBTNSuggestBet(int index)
    {
        // The button's suggestBet goes to NotiNewsController.CapsaSuggestbet, which sends
        // "playnow" for a positive stake and "searchT" otherwise, and then the loading indicator
        // is shown.
        int uBetAG = m_currentData.arrButton[index].suggestBet;

        Controller.OnHandleUIEvent("CapsaSuggestbet", uBetAG);
        PopupAndLoadingScript.instance.ShowLoading();

    }

    void _ProccessBTNAddChipViaInAppPurchase(int index)
    {

        // A purchase starts only while lobby or room is loaded; the button's itemID is the product
        // key passed to BuyProduct.
        if (!SceneManager.GetSceneByName("lobby").isLoaded && !SceneManager.GetSceneByName("room").isLoaded)
        {
            return;
        }

        string _shopItemKey = m_currentData.arrButton[index].itemID;
        string _shopItemPrice = m_currentData.arrButton[index].cost;
        CompleteProject.MuaHang.instance.BuyProduct(_shopItemKey);

    }
    void _ProccessBTNPlayAdsVideo()
    {

    }
}
