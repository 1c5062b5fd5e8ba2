/*
 * Runs a profile screen. At start it shows the obj_doiten panel when PrefsStore.LoginType is
 * positive, and otherwise the password and avatar panels. One frame later it loads an avatar item
 * prefab and fills tf_parent_avta with one copy per avatar number. Button handlers check the input
 * fields locally and, once every check passes, pass named UI events with the typed values to the
 * ProfileController built in CreateController. The password handler also shows a loading indicator
 * before dispatching, as the rename handler does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System;

public class InfoPlayerViewScript : Us.Mobile.CoreBase.BaseAppScript
{
    /// <summary>
    /// Assigned in InitGameScriptInAwake, so it refers to the most recently awakened instance and
    /// stays null until some Awake has run.
    /// </summary>
    public static InfoPlayerViewScript instance;
    public int Id_Avata_Select = 0;
    [SerializeField]
    private GameObject obj_doiten;
    [SerializeField]
    private GameObject obj_doimk;
    [SerializeField]
    private GameObject obj_avata;
    [SerializeField]
    private InputField ip_phone;
    [SerializeField]
    private InputField ip_name;
    [SerializeField]
    private InputField ip_old_pass;
    [SerializeField]
    private InputField ip_new_pass;
    [SerializeField]
    private InputField ip_again_pass;
    /// <summary>
    /// OnClickUpdateAccount fills these from the input fields before any check, so they keep the
    /// last typed values even when a check rejects them.
    /// </summary>
    public string old_pass;
    public string new_pass;
    [SerializeField]
    private Transform tf_parent_avta;
    [SerializeField]
    private InputField ip_change_ten;

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override global::Interface.IController CreateController()
    {
        return new ProfileController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        // The coroutine runs only up to its first yield, which waits for the end of the frame, so
        // the panel visibility below is set before any avatar loading starts.
        StartCoroutine(Cor_Start());
        //doi ten
        obj_doiten.SetActive((GameBootstrap.PrefsStore.LoginType > 0));
        //doi mat khau
        obj_doimk.SetActive((GameBootstrap.PrefsStore.LoginType <= 0));
        //doi avata
        obj_avata.SetActive((GameBootstrap.PrefsStore.LoginType <= 0));
    }

    public void OnClickUpdateInfo()
    {
        string sodienthoai = ip_phone.text;
        string tentk = ip_name.text;
        // Only the phone field is required; an empty name is still sent as the second argument.
        if (sodienthoai.Equals(string.Empty))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_khong_de_trong"));
            return;
        }
        Controller.OnHandleUIEvent("SendUpdateInfoRequest", sodienthoai, tentk);
        PopupAndLoadingScript.instance.messageSytem.ShowMessage("Cập nhật thành công!");
    }
    public void OnClickUpdateAccount()
    {
        old_pass = ip_old_pass.text; 
        new_pass = ip_new_pass.text;
        string again_pass = ip_again_pass.text;
        if (String.IsNullOrEmpty(old_pass))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_oldpassnull"));
            return;
        }
        if (String.IsNullOrEmpty(new_pass))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_newpassnull")); 
            return;
        }
        if (String.IsNullOrEmpty(again_pass))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_renewpassnull")); 
            return;
        }

        // The old password is checked locally against the stored Password value, so a mismatch
        // never reaches the server.
        if (!old_pass.Equals(GameBootstrap.PrefsStore.Password))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_oldpasserr"));
            return;
        }

        if (!new_pass.Equals(again_pass))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_matkhau_khonggiongnhau")); 
            return;
        }
        // The pattern needs one or more ASCII letters or digits and nothing else, so abc123 passes
        // while abc-123, an accented letter or an embedded space fails.
        if (!Regex.IsMatch(new_pass, @"^([a-zA-Z0-9])+$") || !Regex.IsMatch(again_pass, @"^([a-zA-Z0-9])+$"))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_matkhauyeu"));

            return;
        }

        // The loading indicator is not hidden in this method. The password fields are cleared
        // right after dispatch, so the next attempt starts from empty fields.
        PopupAndLoadingScript.instance.ShowLoading();
        Controller.OnHandleUIEvent("SendUpdateAccountRequest", old_pass, new_pass);
        ip_old_pass.text = String.Empty;
        ip_new_pass.text = String.Empty;
        ip_again_pass.text = String.Empty;
    }

    IEnumerator Cor_Start()
    {
        yield return new WaitForEndOfFrame();
        // The loaded prefab is used only as a template: Cor_SetAvata copies it and then destroys
        // it.
        LoadAssetBundle.LoadPrefab("prefabs", "ItemAvata", (newObj) =>
        {
            StartCoroutine(Cor_SetAvata(newObj));
        }
        );
    }
    IEnumerator Cor_SetAvata(GameObject go)
    {
        // Avatars are numbered from 1 up to GameConfig.avatarCount inclusive, so a limit of 0
        // adds no items.
        for (int i = 1; i <= GameConfig.avatarCount; i++)
        {
            GameObject itemAvata = Instantiate(go);
            // SetParent keeps world position by default and rescales the child to match, so the
            // next line resets the local scale to one.
            itemAvata.transform.SetParent(tf_parent_avta);
            itemAvata.transform.localScale = Vector3.one;
            itemAvata.GetComponent<ItemAvata>().SetAvatar(i);
            // One item is added every 0.1 seconds, so with avatarCount 10 the list fills over
            // about one second.
            yield return new WaitForSeconds(0.1f);
        }
        // The template is destroyed only after the loop ends, so it must stay alive while copies
        // are still being made.
        Destroy(go);
    }
    public void OnClickChangeName()
    {
        // Trimming makes a name made only of spaces count as empty, so it shows the warning and
        // sends nothing.
        string newname = ip_change_ten.text.Trim();
        if (string.IsNullOrEmpty(newname))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_warning"));
            return;
        }
        PopupAndLoadingScript.instance.ShowLoading();
        Controller.OnHandleUIEvent("SendChangeNameRequest", newname);
    }
    public void OnClickBack()
    {
        // Only hides this object; no event is sent to the controller.
        gameObject.SetActive(false);
    }
}
