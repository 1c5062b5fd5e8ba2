/*
 * Shows a scrollable list of users to invite, rebuilt each time SetInviteFriends gets a new array.
 * The list field is the data source: the scroll view calls showInfo for a row, which binds the
 * entry at that index to an ItemInviteUI. Refresh goes through the controller's SendRefreshRequest
 * event. The instance is published in Awake so rows can remove their entry from list.
 */
using Us.Mobile.CoreBase;
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class InviteFriendViewScript : BaseAppScript
{
    public static InviteFriendViewScript instance;
    [SerializeField]
    MyScrollView mysScrollView;
    private GameObject itemPrefab;

    public List<UserSummary> list = new List<UserSummary>();
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override Interface.IController CreateController()
    {
        return new LobbyController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
    }
    public void SetInviteFriends(UserSummary[] lstInvite)
    {
        mysScrollView.resetContent();
        list.Clear();
        list.AddRange(lstInvite);
        // An empty array only resets the content and clears list. The first non-empty array loads
        // the row prefab asynchronously and sets up the scroll view in the callback. Later arrays
        // only update totalCount.
        if (lstInvite.Length > 0)
        {
            if (itemPrefab == null)
            {
                LoadAssetBundle.LoadPrefab("prefabs", "ItemInvite", (GameObject itemp) =>
                {
                    itemPrefab = itemp;
                    mysScrollView.InitScrollView(itemPrefab, list.Count);
                    mysScrollView.UpdateInfo = showInfo;
                });
            }
            else
            {
                mysScrollView.totalCount = list.Count;
            }
        }
    }

    void showInfo(GameObject gameObj, int idex)
    {
        // An index past the end of list is ignored. Rows scale in with a 0.05 s stagger per index,
        // so row 4 starts after 0.2 s.
        if (list.Count > idex)
        {
            ItemInviteUI item = gameObj.GetComponent<ItemInviteUI>();
            item.InviteData = list[idex];
            item.Refresh();
            item.transform.DOScale(1, 0.2f).SetDelay(idex * 0.05f);
        }
    }

    public void OnClickRefresh()
    {
        PopupAndLoadingScript.instance.ShowLoading();
        Controller.OnHandleUIEvent("SendRefreshRequest");
    }

    public bool IsViewActive()
    {
        return this.isActiveAndEnabled;
    }

    public void OnHide()
    {
        this.GetComponent<UIPopUp>().HideDialog();
    }
}
