/*
 * Drives the mail screen: a compose tab and two list tabs (admin items under tf_parent_admin,
 * player items under tf_parent_player) share one highlighted button image. A list tab asks the
 * controller for data only when its container is empty. ShowMailList fills a container from a
 * loaded ItemMail prefab and wires each item's read and delete callbacks into ReadMail and
 * DeleteMail. Both of those forward to MailController, lower GameConfig.unreadMailCount and
 * refresh the lobby and room badges when those views exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Us.Mobile.CoreBase;
using DG.Tweening;

public class MailViewScript : BaseAppScript
{
    public static MailViewScript instance;
    
    public GameObject soanthuImg;
    public GameObject hethongImg;
    public GameObject nguoichoiImg;
    
    /// <summary>
    /// Set to soanthuImg in InitGameScriptInStart, so Swap_Selected_Button_Image needs Start to
    /// have run before it is called.
    /// </summary>
    private GameObject current_selected_image;
    
    public GameObject objSoanThu;
    public GameObject objHeThong;
    public GameObject objNguoiChoi;    

    public InputField inputName;
    public InputField inputContent;
    
    /// <summary>
    /// Stays false until IEwaitLoading has opened the admin tab. As a result, OnEnable, which first
    /// runs before Start, skips its refresh on that first activation.
    /// </summary>
    bool isFirst;
    [SerializeField]
    private Transform tf_parent_admin;
    [SerializeField]
    private Transform tf_parent_player;

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override Interface.IController CreateController()
    {
        return new MailController(this);
    }

    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();            
        current_selected_image = soanthuImg;

        StartCoroutine(IEwaitLoading());
    }

    void OnEnable()
    {
        if (!isFirst)
        {
            return;
        }

        // When the screen is enabled again, this re-runs whichever list tab was open. That replays
        // its animation, or requests data if its list is empty.
        if (objHeThong.activeSelf)
        {
            ClickHeThong();
        }

        if (objNguoiChoi.activeSelf)
        {
            ClickNguoiChoi();
        }

        objSoanThu.SetActive(false);
    }

    IEnumerator IEwaitLoading()
    {
        yield return new WaitForEndOfFrame();
        ClickHeThong();
        isFirst = true;
    }

    /// <summary>
    /// Switches to compose and keeps any content already typed.
    /// </summary>
    public void SetRecipient(string nameFriend)
    {
        inputName.text = nameFriend;
        ClickSoanThu();
    }

    void Swap_Selected_Button_Image(GameObject selected_image)
    {
        // Re-clicking the current tab leaves its image shown rather than toggling it off.
        if (current_selected_image != selected_image)
        {
            current_selected_image.SetActive(false);
            current_selected_image = selected_image;
            current_selected_image.SetActive(true);
        }
    }

    public void ShowMailList(List<GoldTransaction> ListMailData, bool isAdmin)
    {
        Logger.LogMessage("-------->ListMailData   " + ListMailData.Count, null);

        ClearMailList(isAdmin);

        // Items are created only once the prefab load calls back, after the container was cleared
        // above. The loaded object is destroyed once every clone exists.
        LoadAssetBundle.LoadPrefab("prefabs", "ItemMail", (mailUIObject) =>
        {
            
            Logger.LogMessage(">>>>>>>>>>>>>>>>     PRE_ITEM_MAIL", null);

            for (int i = 0; i < ListMailData.Count; i++)
            {
                var data = ListMailData[i];
                var objLeaderBoardItem = Instantiate(mailUIObject);
                if (isAdmin)
                {
                    objLeaderBoardItem.transform.SetParent(tf_parent_admin);
                }
                else
                {
                    objLeaderBoardItem.transform.SetParent(tf_parent_player);
                }
                // SetParent keeps world transform by default, so scale is reset to 1 after
                // parenting.
                objLeaderBoardItem.transform.localScale = Vector3.one;

                var script = objLeaderBoardItem.GetComponent<ItemMailUI>();
                script.SetMail(data);
                // script is declared inside the loop body, so each closure captures its own item
                // and acts on that item's mail.
                script.SetDeleteHandler(() =>
                {
                    DeleteMail(script);                   
                });
                script.SetReadHandler(() =>
                {
                    ReadMail(script);

                });
            }

            if (isAdmin)
            {
                RunUiEffect(tf_parent_admin);
            }
            else
            {
                RunUiEffect(tf_parent_player);
            }
            Destroy(mailUIObject);
        }, null);
    }

    /// <summary>
    /// Unity's Destroy takes effect at frame end, so childCount stays fixed during the loop and
    /// every index from 0 stays valid.
    /// </summary>
    void ClearMailList(bool isAdmin)
    {
        if (isAdmin)
        {
            for (int i = 0; i < tf_parent_admin.childCount; i++)
            {
                Destroy(tf_parent_admin.GetChild(i).gameObject);
            }
        }
        else
        {
            for (int i = 0; i < tf_parent_player.childCount; i++)
            {
                Destroy(tf_parent_player.GetChild(i).gameObject);
            }
        }
    }

    void RunUiEffect(Transform parent)
    {
        // Every child starts at zero scale so none shows before its turn. Example: five items
        // start growing at 0, 0.1, 0.2, 0.3 and 0.4 s, taking 0.2 s each, so the last reaches full
        // size near 0.6 s.
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).transform.localScale = Vector3.zero;
        }

        StartCoroutine(RunEffect(parent));
    }

    IEnumerator RunEffect(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).transform.DOScale(Vector3.one, 0.2f);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void ReadMail(ItemMailUI script)
    {
        Controller.OnHandleUIEvent("ReadMailRequest", script.MailData);

        // The counter drops on every call. Each badge is refreshed only if that view currently has
        // an instance.
        GameConfig.unreadMailCount--;
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.RefreshMailCount();
        }
        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.UpdateMailBadge();
        }
        
        // The scene loads asynchronously, and the callback hands it this item's mail with claim
        // mode off.
        LoadAssetBundle.LoadScene("read_mail", "read_mail", () =>
        {
            ReadMailViewScript.instance.ReplyMailInfo = script.MailData;
            ReadMailViewScript.instance.SetClaimMode(false);
        }, 0.01f);
    }

    public void DeleteMail(ItemMailUI script)
    {
        // The request goes out before the shrink animation and does not wait for a reply.
        Controller.OnHandleUIEvent("DeleteMailRequest", script.MailData);

       script.transform.DOScale(0, 0.2f).OnComplete(() =>
       {
           // Detaching removes the item from its container at once, so ClickHeThong and
           // ClickNguoiChoi see the reduced childCount before the deferred Destroy completes.
           script.transform.SetParent(null);
           Destroy(script.gameObject);
       });

        GameConfig.unreadMailCount--;
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.RefreshMailCount();
        }
        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.UpdateMailBadge();
        }
    }

    public bool IsActiveInHierarchy()
    {
        return gameObject.activeInHierarchy;
    }

    #region Button Action
    public void ClickBack()
    {
        gameObject.SetActive(false);
    }

    public void SendMail()
    {
        string senName = inputName.text;
        string content = inputContent.text;
        // Both fields must be non-empty; otherwise only a localized message is shown and nothing
        // is sent. On success the fields are cleared and the loading indicator is left showing.
        if (!string.IsNullOrEmpty(senName) && !string.IsNullOrEmpty(content))
        {
            Controller.OnHandleUIEvent("SendMail", senName, content);
            PopupAndLoadingScript.instance.ShowLoading();
            inputName.text = String.Empty;
            inputContent.text = String.Empty;
        }
        else
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_khong_de_trong"));
        }
    }

    public void ClickHeThong()
    {
        Logger.LogMessage("1. ========> ClickHeThong", null);
        Swap_Selected_Button_Image(hethongImg);
        objNguoiChoi.SetActive(false);
        objHeThong.SetActive(true);
        objSoanThu.SetActive(false);

        // Only an empty admin container triggers a request. A filled one replays its animation, so
        // revisiting the tab does not reload the list.
        if (tf_parent_admin.childCount <= 0)
        {
            Controller.OnHandleUIEvent("ClickHeThongRequest");
            PopupAndLoadingScript.instance.ShowLoading();
        }
        else
        {
            RunUiEffect(tf_parent_admin);
        }

        Logger.LogMessage("2. ========> ClickHeThong", null);
    }

    public void ClickNguoiChoi()
    {
        Logger.LogMessage("1. ========> ClickNguoiChoi", null);
        Swap_Selected_Button_Image(nguoichoiImg);
        objNguoiChoi.SetActive(true);
        objHeThong.SetActive(false);
        objSoanThu.SetActive(false);

        // Same rule as the admin tab, applied to the player container.
        if (tf_parent_player.childCount <= 0)
        {
            Controller.OnHandleUIEvent("ClickNguoiChoiRequest");
            PopupAndLoadingScript.instance.ShowLoading();
        }
        else
        {
            RunUiEffect(tf_parent_player);
        }
        Logger.LogMessage("2. ========> ClickNguoiChoi", null);
    }

    public void ClickSoanThu()
    {
        Logger.LogMessage("1. ========> ClickSoanThu", null);
        Swap_Selected_Button_Image(soanthuImg);
        objNguoiChoi.SetActive(false);
        objHeThong.SetActive(false);
        objSoanThu.SetActive(true);
        Logger.LogMessage("2. ========> ClickSoanThu", null);
    }
    #endregion
}
