/*
 * Checks the registration form and sends it, connecting first if needed. Failed checks show a
 * localized message and stop. Valid input goes to the RegisterController, shows loading and is
 * stored in PrefsStore. While disconnected, each call starts a connect and retries itself through
 * TryLinkConnect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Us.Mobile.CoreBase;
using System.Text.RegularExpressions;
using DG.Tweening;

public class RegisterViewScript : BaseAppScript {
	public static RegisterViewScript instance;
	[SerializeField]
	Transform mainTf;
	[SerializeField]
	InputField inputName;
	[SerializeField]
	InputField inputPass;
	[SerializeField]
	InputField inputConfirmPass;
	// Use this for initialization
	protected override void InitGameScriptInAwake(){
		base.InitGameScriptInAwake ();
		// Awake keeps the most recently woken instance in this static field.
		instance = this;
    }

    protected override Interface.IController  CreateController(){
		return new RegisterController(this);
	}

	protected override void InitGameScriptInStart ()
	{
		base.InitGameScriptInStart();
	}

	public void SendRegisterRequest(){
        if(GameControl.instance.cubeia.IsConnected()){
            string userName = inputName.text.Trim();
            string pass = inputPass.text.Trim();
            string confirmPass = inputConfirmPass.text.Trim();
            // Both fields need 6–20 letters or digits after trimming. For example, "abc12" (too
            // short) and "user_01" (underscore) fail, while "user01" passes.
            if (string.IsNullOrEmpty(userName) || userName.Length < 6 || userName.Length > 20 || !Regex.IsMatch(userName, "^([a-zA-Z0-9])+$"))
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_tenkhonghople"));
                return;
            }
            else if (string.IsNullOrEmpty(pass) || pass.Length < 6 || pass.Length > 20 || !Regex.IsMatch(pass, "^([a-zA-Z0-9])+$"))
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_matkhauyeu"));
                return;
            }
            else if (!pass.Equals(confirmPass))
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_matkhau_khonggiongnhau"));
                return;
            }

            Controller.OnHandleUIEvent("SendRegisterRequest", userName, pass);
            PopupAndLoadingScript.instance.ShowLoading();
            GameBootstrap.PrefsStore.PlayerName = userName.Trim();
            GameBootstrap.PrefsStore.Password = pass.Trim();
            StopCoroutine(TryLinkConnect());
		}
		else{
            // Each retry that is still disconnected calls Connect again and queues another delayed
            // attempt.
            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
            StartCoroutine(TryLinkConnect());
        }
	}

    IEnumerator TryLinkConnect(){
        // The half-second wait gives Connect time before IsConnected is checked again.
        yield return new WaitForSeconds(0.5f);
        SendRegisterRequest();
    }

    public void ResetFields(){
        inputName.text = string.Empty;
        inputPass.text = string.Empty;
        inputConfirmPass.text = string.Empty;
    }

    //public events
    public void ClickBack(){
        // The 0.2 s scale-down finishes before the login panel slides back, isLoggedIn is cleared
        // and this panel is hidden.
        mainTf.DOScale(0, 0.2f).OnComplete(() =>{
            LoginViewScript.instance.transform.DOLocalMoveX(152.3f, 0.2f);
            GameConfig.isLoggedIn = false;
            this.gameObject.SetActive(false);
        });
    }
}
