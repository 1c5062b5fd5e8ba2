/*
 * BaseAppScript polls connectivity every frame and reacts to either the device reporting no
 * internet or an existing cubeia connection that reports it is disconnected. On detection it sets
 * GameControl.instance.checkDisconnected and shows a retry popup through PopupAndLoadingScript.
 * Both popup callbacks end by loading the "login" scene: one through the IEReconnect coroutine,
 * the other after clearing GameControl.instance.isDisconnect. BaseGameScript and
 * BaseChessGameScript inherit this behavior unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Us.Mobile.CoreBase.Controller;

namespace Us.Mobile.CoreBase
{
    public class BaseAppScript : ScreenScript
    {
        protected void Update()
        {
            // This branch runs when none of the three scenes is loaded. The else branch handles a
            // loaded lobby or room. Polling is therefore skipped only while "login" is loaded
            // without lobby or room.
            if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName("login").isLoaded
                && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("lobby").isLoaded
                && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("room").isLoaded)
            {
                // checkDisconnected works as a latch. It is set before the popup appears, so later
                // frames skip detection and open no second popup. Nothing in this class clears it.
                if (!GameControl.instance.checkDisconnected)
                {
                    // Reachability is checked first. The cubeia connection is tested only when the
                    // device reports some network.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        Logger.LogMessage("Mang khong xac dinh " + (Application.internetReachability == NetworkReachability.NotReachable), null);
                        GameControl.instance.checkDisconnected = true;
                        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), () =>
                        {
                            StartCoroutine(IEReconnect(true));
                        }, () =>
                        {
                            GameControl.instance.isDisconnect = false;
                            LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
                        });
                    }
                    else if (GameControl.instance.cubeia !=null && !GameControl.instance.cubeia.IsConnected())
                    {
                        Logger.LogMessage("Trong game disconnected " + GameControl.instance.cubeia.IsConnected(), null);
                        GameControl.instance.checkDisconnected = true;

                        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), () =>
                        {
                            StartCoroutine(IEReconnect(true));
                        }, () =>
                        {
                            GameControl.instance.isDisconnect = false;
                            LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
                        });
                    }
                }
            }
            else
            {
                // Same logic as the first branch, with only the log text different. Changes to one
                // branch should be mirrored in the other.
                if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("room").isLoaded || UnityEngine.SceneManagement.SceneManager.GetSceneByName("lobby").isLoaded)
                {
                    if (!GameControl.instance.checkDisconnected)
                    {
                        if (Application.internetReachability == NetworkReachability.NotReachable)
                        {
                            Logger.LogMessage("Mang ngoi game khong xac dinh " + (Application.internetReachability == NetworkReachability.NotReachable), null);
                            GameControl.instance.checkDisconnected = true;
                            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), () =>
                            {
                                StartCoroutine(IEReconnect(true));
                            }, () =>
                            {
                                GameControl.instance.isDisconnect = false;
                                LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
                            });
                        }
                        else if (GameControl.instance.cubeia != null && !GameControl.instance.cubeia.IsConnected())
                        {
                            GameControl.instance.checkDisconnected = true;
                            Logger.LogMessage("Ngoai game disconnected " + GameControl.instance.cubeia.IsConnected(), null);
                            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), () =>
                            {
                                StartCoroutine(IEReconnect(true));
                            }, () =>
                            {
                                GameControl.instance.isDisconnect = false;
                                LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
                            });

                        }
                    }
                }
            }
        }
        private bool isLostConnection = false;
        private bool isDisconnected = false;

        /// <summary>
        /// Waits until the end of the current frame before loading the login scene.
        /// </summary>
        IEnumerator IELoadSceneLogin()
        {
            yield return new WaitForEndOfFrame();
            LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
        }
        /// <summary>
        /// A no-op hook that subclasses override. The base class does nothing.
        /// </summary>
        public virtual void UpdateMoney()
        {
        }

        /// <summary>
        /// Copies the flag into GameConfig.isDebug and then loads login. The load runs during the
        /// first step, which StartCoroutine executes immediately, before the yield. Every call in
        /// this class passes true.
        /// </summary>
        IEnumerator IEReconnect(bool isKetNoiLai = false)
        {
            GameConfig.isDebug = isKetNoiLai;
            Logger.LogMessage("Reconnect", null);
            LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
            yield return null;
        }
    }
    /// <summary>
    /// Empty subclasses that exist to inherit the per-frame connectivity polling.
    /// </summary>
    public class BaseGameScript : BaseAppScript
    {
    }
    public class BaseChessGameScript : BaseGameScript
    {
    }
}
