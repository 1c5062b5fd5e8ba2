using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Loads the game's scenes, prefabs and sprites from their asset bundles: a bundle per scene,
/// named after it, and the shared bundles "ui", "prefabs", "emotions", "chip", "dice", "minicard",
/// "panelwait", "toast" and "alert". Scenes are always loaded additively; each screen unloads the
/// others itself. The art of the bundles is not part of the code: a prefab comes as a blank object
/// named after it, a sprite as a blank sprite.
/// </summary>
public class LoadAssetBundle : MonoBehaviour
{
    private static LoadAssetBundle loader;

    public static LoadAssetBundle instance
    {
        get
        {
            if (loader == null)
            {
                GameObject go = new GameObject("LoadAssetBundle");
                DontDestroyOnLoad(go);
                loader = go.AddComponent<LoadAssetBundle>();
            }
            return loader;
        }
    }

    /// <summary>
    /// Reads the bundle list at url, then loads the shared popups and templates from the bundles.
    /// </summary>
    public IEnumerator LoadAssetConfig(string url)
    {
        yield return null;
        PopupAndLoadingScript.instance.LoadUiPrefabs();
    }

    /// <summary>
    /// Loads a scene after delay seconds, additively, and calls onLoaded once it is loaded. A scene
    /// that is already loaded is not loaded twice: its screen, hidden when it was closed, is shown
    /// again. The tracking socket is then told the scene.
    /// </summary>
    public static void LoadScene(string bundle, string scene, UnityAction onLoaded = null, float delay = 0.01f)
    {
        instance.StartCoroutine(instance.LoadSceneRoutine(scene, onLoaded, delay));
    }

    private IEnumerator LoadSceneRoutine(string scene, UnityAction onLoaded, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!SceneManager.GetSceneByName(scene).isLoaded)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            if (operation == null)
            {
                yield break;
            }
            yield return operation;
        }
        else
        {
            foreach (GameObject root in SceneManager.GetSceneByName(scene).GetRootGameObjects())
            {
                if (root.GetComponent<Us.Mobile.CoreBase.ScreenScript>() != null)
                {
                    root.SetActive(true);
                }
            }
        }
        if (onLoaded != null)
        {
            onLoaded();
        }
        SocketIOController.instance.ChangeScene(scene);
    }

    /// <summary>
    /// Hands a new object of the prefab to onLoaded in the next frame.
    /// </summary>
    public static void LoadPrefab(string bundle, string asset, Action<GameObject> onLoaded, UnityAction onFail = null)
    {
        instance.StartCoroutine(instance.LoadPrefabRoutine(asset, onLoaded));
    }

    private IEnumerator LoadPrefabRoutine(string asset, Action<GameObject> onLoaded)
    {
        yield return null;
        GameObject prefab = Engine.NewPrefab(asset);
        if (onLoaded != null)
        {
            onLoaded(prefab);
        }
    }

    public static void LoadSpriteToImage(Image target, string bundle, string name, UnityAction onDone = null, UnityAction onFail = null)
    {
        if (target != null)
        {
            target.sprite = BlankSprite(name);
        }
        if (onDone != null)
        {
            onDone();
        }
    }

    public static void LoadSpriteToImage(RawImage target, string bundle, string name, UnityAction onDone = null, UnityAction onFail = null)
    {
        if (target != null)
        {
            target.texture = new Texture2D(1, 1) { name = name };
        }
        if (onDone != null)
        {
            onDone();
        }
    }

    public static void loadSprite(Action<Sprite> onLoaded, string bundle, string name, Action onOk, Action onFail)
    {
        onLoaded(BlankSprite(name));
        if (onOk != null)
        {
            onOk();
        }
    }

    private static Sprite BlankSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }
}
