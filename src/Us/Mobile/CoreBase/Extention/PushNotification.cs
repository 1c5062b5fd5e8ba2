/*
 * Bridges Android push notifications through Unity's Java interop. OnCreate passes the current
 * activity and a C# proxy to the Java Notification class's onCreate. The Java side then calls back
 * into that proxy when a registration id arrives and when a notification is received. A received
 * notification is displayed by calling showNotification with a fresh proxy.
 * CheckNotificationClicked reads the "notify" extra from the current activity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Us.Mobile.CoreBase.Extention
{
    public class PushNotification
    {
        /// <summary>
        /// AndroidJavaProxy for the Java interface com.library.gcmandroid.NotifyAction; Java
        /// invokes these methods by name, so they must keep the interface's method names and
        /// parameter types.
        /// </summary>
        private class NotifyActionImpl : AndroidJavaProxy
        {
            public NotifyActionImpl() : base("com.library.gcmandroid.NotifyAction") {}
            
            public void OnRegisterIdReceived(string regId)
            {
                PushNotification.SendPushDeviceIdToServer(regId);
            }

            public void OnNotifyReceived(string notify)
            {
                // The using blocks dispose the Java class handles after the call; the activity is
                // fetched from UnityPlayer.currentActivity each time rather than cached.
                using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
                    using (AndroidJavaClass gcm = new AndroidJavaClass("com.library.gcmandroid.Notification"))
                    {
                        // A new proxy is handed over so the displayed notification can report back
                        // through the same callbacks.
                        gcm.CallStatic("showNotification", activity, notify, new NotifyActionImpl());
                    }
                }
            }

            public void OnDebug(string log)
            {

            }
        }

        public static void OnCreate()
        {
            using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
                using (AndroidJavaClass gcm = new AndroidJavaClass("com.library.gcmandroid.Notification"))
                {
                    string regId = gcm.CallStatic<string>("onCreate", activity, new NotifyActionImpl());
                }
            }
        }

        private static void SendPushDeviceIdToServer(string deviceId)
        {
        }

        private static IEnumerator HandlePRX_GCMSendId_Response(string coderun, Dictionary<byte, object> param)
        {
            yield return null;
        }

        public static string CheckNotificationClicked()
        {
            using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
                using (AndroidJavaClass gcm = new AndroidJavaClass("com.library.ActivityAction"))
                {
                    // Returns whatever the Java getExtra call yields for the "notify" key.
                    string notify = gcm.CallStatic<string>("getExtra", activity, "notify");
                    return notify;
                }
            }
        }
    }
}
