/*
 * Fills a history panel with one ItemHistoryTXUI row per TimestampedEntry under tf_parent. The
 * first call loads the row prefab and builds every row inside the load callback. Later calls reuse
 * the existing child rows, hide the surplus ones and instantiate extra rows only when the list
 * outgrows them. Both paths hide the loading indicator, and Show activates the panel after either
 * path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;


public class HistoryGroupTaiXiu : MonoBehaviour
{
	[SerializeField]
	private Transform tf_parent;
	private GameObject prefabHistoryItem;

	public void ShowHistory(List<TimestampedEntry> list)
	{
		if (this.prefabHistoryItem == null)
		{
			LoadAssetBundle.LoadPrefab("prefabs", "ItemHisTX",delegate(GameObject obj){
				this.prefabHistoryItem = obj;
				// The loaded template is kept inactive, so only clones that are explicitly
				// activated appear.
				this.prefabHistoryItem.SetActive(false);
				for(int i = 0; i<list.Count;i++)
				{
					GameObject newObj = Instantiate(prefabHistoryItem);
					newObj.transform.SetParent(tf_parent);
					newObj.transform.localScale = Vector3.one;
					newObj.SetActive(true);
					newObj.GetComponent<ItemHistoryTXUI>().SetHistory(list[i]);
				}
				PopupAndLoadingScript.instance.HideLoading();
			}, null);
		}
		else
		{
			// Example: 5 children and 3 entries fill rows 0 to 2 and hide rows 3 and 4. With 3
			// children and 5 entries, all three are refilled and the second loop adds two rows.
			int count = tf_parent.childCount;
			int j=0;
			for( j=0;j<count;j++)
			{
				Transform child = tf_parent.GetChild(j);
				child.gameObject.SetActive(j < list.Count);
				if (j < list.Count)
					child.GetComponent<ItemHistoryTXUI>().SetHistory(list[j]);
			}
			for(j=count;j<list.Count;j++)
			{
				GameObject newObj = Instantiate(prefabHistoryItem);
				newObj.transform.SetParent(tf_parent);
				newObj.transform.localScale = Vector3.one;
				newObj.SetActive(true);
				newObj.GetComponent<ItemHistoryTXUI>().SetHistory(list[j]);
			}
			PopupAndLoadingScript.instance.HideLoading();
		}
		Show();
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
	}


}
