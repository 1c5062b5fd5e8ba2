using System.Collections;
using AssetBundles;
using UnityEngine;

public class InitInstancePopup : MonoBehaviour
{
	public static InitInstancePopup Instance;

    string urlAssetBundle = "http://203.0.113.10/UNITY5/AssetBundleResource/";

    void Awake(){
		Instance = this;
    }
    IEnumerator Start()
	{
		// The manifest has to be loaded before any bundle scene, so the scene load waits for
		// initialization to finish.
		yield return StartCoroutine(InitializeAssetBundles());
		yield return StartCoroutine(LoadScene("subPopup","popup-scene"));
	}

	// Sets the download URL and loads the manifest.
	protected IEnumerator InitializeAssetBundles()
	{
		// Don't destroy this gameObject as we depend on it to run the loading script.
		DontDestroyOnLoad(gameObject);

		AssetBundleManager.SetSourceAssetBundleURL(Application.dataPath + "/");
		AssetBundleManager.SetSourceAssetBundleURL(urlAssetBundle);

		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		var request = AssetBundleManager.Initialize();
		if (request != null)
		    yield return StartCoroutine(request);
	}

    protected IEnumerator LoadScene(string sceneName, string bundleName)
    {
        // Real time keeps the logged duration unaffected by Time.timeScale.
        float startTime = Time.realtimeSinceStartup;

        AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(bundleName, sceneName, true);
		// With no operation returned, nothing is awaited and no load time is logged.
		if (request != null)
		{
		    yield return StartCoroutine(request);

		    float elapsedTime = Time.realtimeSinceStartup - startTime;
		    Logger.LogMessage("Finished loading scene " + sceneName + " in " + elapsedTime + " seconds", null);
		}
    }

}
