/*
 * Runs a settings popup whose three toggles mirror the static ToggleSettings flags in both
 * directions. RefreshToggles copies the flags onto the toggles, and listeners added after the
 * first refresh copy changes back. One frame after Start, the popup also chooses which buttons to
 * show from the scenes that are loaded. Actions that leave the popup pass their next step to
 * UIPopUp.HideDialog as its callback. Logout and quit raise the SendLogout event on the
 * SettingController built in CreateController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using Newtonsoft.Json.Linq;

public class SettingViewScript : Us.Mobile.CoreBase.BaseAppScript
{
    public static SettingViewScript instance;
    [SerializeField]
    private Toggle tg_sound;
    [SerializeField]
    private Toggle tg_vibrate;
    [SerializeField]
    private Toggle tg_invite;
    [SerializeField]
    private GameObject btn_change_bet;
    [SerializeField]
    private GameObject btn_ca_nhan;

    /// <summary>
    /// This flag stays true until the first StartAfterFrame run completes, so OnEnable does not refresh
    /// toggles before setup.
    /// </summary>
    bool isFist = true;
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }
    protected override global::Interface.IController CreateController()
    {
        return new SettingController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        StartCoroutine(StartAfterFrame());
    }
    IEnumerator StartAfterFrame()
    {
        yield return new WaitForEndOfFrame();
        RefreshToggles();

        // The listeners are added after RefreshToggles, so setting isOn there does not write the
        // same values back through the handlers.
        tg_sound.onValueChanged.AddListener(OnSoundToggled);
        tg_vibrate.onValueChanged.AddListener(OnVibrateToggled);
        tg_invite.onValueChanged.AddListener(OnInviteToggled);
        //kiem tra trang thai 
        //controller o lobby hay o game
        if (SceneManager.GetSceneByName("lobby").isLoaded || SceneManager.GetSceneByName("room").isLoaded)
        {
            btn_change_bet.SetActive(false);
            btn_ca_nhan.SetActive(true);
        }
        else
        {
            btn_change_bet.SetActive(true);
            btn_ca_nhan.SetActive(false);
            if (SceneManager.GetSceneByName("tlmn").isLoaded || SceneManager.GetSceneByName("sam").isLoaded)
            {
                btn_change_bet.GetComponent<UIButton>().enabled = false;
                btn_change_bet.GetComponent<Image>().color = Color.grey;
            }
            else
            {
                btn_change_bet.GetComponent<UIButton>().enabled = true;
                btn_change_bet.GetComponent<Image>().color = Color.white;
            }
        }
        // The flag is cleared last, so an OnEnable that fires before this point skips its refresh
        // and relies on the RefreshToggles call above.
        isFist = false;
    }
    private void OnEnable()
    {
        // Each later enable re-reads the flags, so changes made while the popup was hidden appear
        // on the toggles.
        if (!isFist)
            RefreshToggles();
    }
    public void RefreshToggles()
    {
        // The sound toggle maps to SoundEnabled, the vibrate toggle to VibrateEnabled, and the
        // invite toggle to InviteEnabled. The handlers below must keep this same mapping.
        tg_sound.isOn = ToggleSettings.SoundEnabled;
        tg_vibrate.isOn = ToggleSettings.VibrateEnabled;
        tg_invite.isOn = ToggleSettings.InviteEnabled;
    }

    public void OnClickCaNhan()
    {
        DismissDialog(() =>
        {
            LoadAssetBundle.LoadScene("info_player", "info_player", null, 0.01f);
        });
    }
    public void HandleLogoutRequest()
    {
        DismissDialog(() =>
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quitacc_thoattk"), () =>
            {
                // This runs only from the message callback, and the logout event is raised before
                // the login scene starts loading.
                Controller.OnHandleUIEvent("SendLogout");
                LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
            });
        });
    }
    public void OnClickThoatGame()
    {
        DismissDialog(() =>
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quitgame_thoatgame"), () =>
            {
                Controller.OnHandleUIEvent("SendLogout");
                // The logout event is dispatched before the application quits.
                GameControl.QuitApplication();
            });

        });
    }
    public void OnClickReconnect()
    {
        PopupAndLoadingScript.instance.ShowLoading();
        // The flag is set before the login scene loads. Unlike the logout paths, no SendLogout is
        // raised here and the dialog is not dismissed first.
        GameConfig.isReconnecting = true;
        LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
    }

    public void OnClickChangeBet()
    {
        DismissDialog(() =>
        {
            // The bet screen opens only while IsTableMaster is true; otherwise a toast message is
            // shown instead.
            if (GameBootstrap.PrefsStore.IsTableMaster)
            {
                LoadAssetBundle.LoadScene("change_bet", "change_bet", null, 0.01f);
            }
            else
            {
                PopupAndLoadingScript.instance.toast.ShowToast(GameBootstrap.Localization.Translate("popup_msg_change_bet"));
            }
        });
    }

    void DismissDialog(UnityEngine.Events.UnityAction callback)
    {
        // The UIPopUp is looked up on this object on every call.
        GetComponent<UIPopUp>().HideDialog(callback);
    }

    #region set ket qua nhan vao
    /// <summary>
    /// Each handler writes its flag as soon as the toggle changes, so this script has no separate
    /// save step.
    /// </summary>
    public void OnSoundToggled(bool isOn)
    {
        ToggleSettings.SoundEnabled = isOn;
    }
    public void OnInviteToggled(bool isOn)
    {
        ToggleSettings.InviteEnabled = isOn;
    }
    public void OnVibrateToggled(bool isOn)
    {
        ToggleSettings.VibrateEnabled = isOn;
    }
    #endregion
}
