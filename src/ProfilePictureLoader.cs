/*
 * Downloads images by URL into a shared static cache and assigns them to RawImage targets.
 * LoadImage starts at most one download per URL, then always starts a coroutine that polls the
 * cache until the URL key appears and copies its texture. A failed download caches null, so
 * waiting targets still finish and get a null texture.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ProfilePictureLoader
{
    static Dictionary<string,Texture2D> textureCache = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Marks URLs whose download has started, so repeated requests before the cache entry exists
    /// don't download again.
    /// </summary>
    static List<string> requestedUrls = new List<string>();

    public static string ProfilePictureUrl
    {
        get
        {
            return string.Format("http://graph.facebook.com/{0}/picture?width=200&height=200", GameBootstrap.PrefsStore.FacebookAvatarId);
        }
    }

    static IEnumerator DownloadTexture(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;

            if (textureCache.ContainsKey(url))
            {
                textureCache[url] = texture;
            }
            else
            {
                textureCache.Add(url, texture);
            }
        }
        else
        {
            Logger.LogMessage("Download image error: URL: " + url + ", Message: " + www.error, null);
            // Storing null still creates the key, letting WaitAndApplyImage stop polling.
            textureCache.Add(url, null);
        }
    }

    static IEnumerator WaitAndApplyImage(RawImage targetImage, string url)
    {
        Logger.LogMessage("WaitingForApplyImage: " + url, null);
        bool isApplied = false;
        // Checks every 0.1 seconds, so a cached image is applied within about one interval.
        while (!isApplied)
        {
            if (textureCache.ContainsKey(url))
            {
                targetImage.texture = textureCache[url];
                isApplied = true;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public static void LoadImage(RawImage targetImage, string url)
    {
        Logger.LogMessage("LoadImage: " + url, null);
        if (!requestedUrls.Contains(url))
        {
            Utilities.Custom.MonoInstance.Instance.StartCoroutine(DownloadTexture(url));
            requestedUrls.Add(url);
        }
        Utilities.Custom.MonoInstance.Instance.StartCoroutine(WaitAndApplyImage(targetImage, url));
    }
}
