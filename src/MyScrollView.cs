using UnityEngine;

/// <summary>
/// A list of items made from one prefab; UpdateInfo fills each item with the data at its index.
/// </summary>
public class MyScrollView : MonoBehaviour
{
    public delegate void UpdateItem(GameObject item, int index);

    public UpdateItem UpdateInfo;
    public int totalCount;
    [SerializeField] private Transform content;

    public void resetContent()
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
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
            if (UpdateInfo != null)
            {
                UpdateInfo(item, i);
            }
        }
    }
}
