/*
 * Sends the text typed in an input field through ChatController's SendMsgRequest event, shows a
 * loading indicator and clears the field; back hides this object.
 */
using UnityEngine;
using Us.Mobile.CoreBase;
using Interface;
using Us.Mobile.CoreBase.Controller;
using UnityEngine.UI;

public class GopYViewScript : BaseAppScript {
    [SerializeField]
    private InputField ip_text;
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
    }
    protected override IController CreateController()
    {
        return new ChatController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
    }
    public void OnClickSend()
    {
        string str = ip_text.text;
        // Empty input shows a translated message and sends nothing, but text made only of spaces
        // still passes this check.
        if (str.Equals(string.Empty))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_khong_de_trong"));
            return;
        }
        Controller.OnHandleUIEvent("SendMsgRequest", str);
        PopupAndLoadingScript.instance.ShowLoading();
        ip_text.text = string.Empty;
    }
    public void OnClickBack()
    {
        this.gameObject.SetActive(false);
    }
}
