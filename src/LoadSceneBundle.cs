/*
 * Loads a scene from an asset bundle through LoadAssetBundle, optionally showing a transition
 * background and its first two children first, then unloads the scene named in SceneNameToUnload
 * once loading reports done.
 */
using UnityEngine;
using Utilities;

public class LoadSceneBundle : MonoBehaviour {

	public string SceneAssetBundle;
	public string SceneName;
	public string SceneNameToUnload;
	public GameObject objBgChangeScene;
	public void LoadScene () {
		Logger.LogMessage("Scene name "+SceneAssetBundle +" "+SceneName);
		if (objBgChangeScene != null) {
			objBgChangeScene.SetActive (true);
			objBgChangeScene.transform.GetChild (0).gameObject.SetActive (true);
			objBgChangeScene.transform.GetChild (1).gameObject.SetActive (true);
		}
		LoadAssetBundle.LoadScene(SceneAssetBundle, SceneName, SceneLoadDoneCallback, 0.01f);
	}
	public void LoadSubScene(){
		LoadAssetBundle.LoadScene(SceneAssetBundle, SceneName, SceneLoadDoneCallback, 0.01f);
	}
	void SceneLoadDoneCallback(){
		// An empty or unset name skips unloading, so the current scene stays loaded.
		if(!string.IsNullOrEmpty(SceneNameToUnload)){
			Logger.LogMessage("Unload scene "+SceneNameToUnload);
			UnityEngine.SceneManagement.SceneManager.UnloadScene(SceneNameToUnload);
		}
	}
    
	
}
