/*
 * Waits one frame after start, shows loading and loads the Item_Gt_hu prefab. It then creates one
 * item under tf_parent for each entry in GameControl's ListItemHelpHu and hides loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Listener;

public class PanelHelpHu : MonoBehaviour {


    [SerializeField]
    private Transform tf_parent;

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        PopupAndLoadingScript.instance.ShowLoading();
        LoadAssetBundle.LoadPrefab("prefabs", "Item_Gt_hu", SpawnHelpItems);
    }
    private void SpawnHelpItems(GameObject gObj)
    {
        for (int i = 0; i < GameControl.instance.ListItemHelpHu.Count; i++)
        {
            GameObject go = Instantiate(gObj);
            go.transform.SetParent(tf_parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            ItemHelpHuUI item_scrips = go.GetComponent<ItemHelpHuUI>();
            item_scrips.ShowHelpData(GameControl.instance.ListItemHelpHu[i]);
        }
        PopupAndLoadingScript.instance.HideLoading();

        // The loaded prefab is destroyed once all copies are made, and the copies stay in place.
        Destroy(gObj);
    }
}
