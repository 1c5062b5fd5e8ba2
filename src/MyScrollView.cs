using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items made from one prefab; UpdateInfo fills each item with the data at its index.
/// The items are filled as the list shows them, from the next frame on, so UpdateInfo may be set
/// after InitScrollView.
/// </summary>
public class MyScrollView : MonoBehaviour
{
    public delegate void UpdateItem(GameObject item, int index);

    public UpdateItem UpdateInfo;
    public int totalCount;
    [SerializeField] private Transform content;
    private readonly List<GameObject> items = new List<GameObject>();
    private int filledCount;

    public void resetContent()
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        items.Clear();
        filledCount = 0;
        totalCount = 0;
    }

    public void InitScrollView(GameObject prefab, int count)
    {
        resetContent();
        totalCount = count;
        for (int i = 0; i < count; i++)
        {
            GameObject item = Instantiate(prefab, content);
            item.SetActive(true);
            items.Add(item);
        }
    }

    private void Update()
    {
        while (UpdateInfo != null && filledCount < items.Count)
        {
            UpdateInfo(items[filledCount], filledCount);
            filledCount++;
        }
    }
}
