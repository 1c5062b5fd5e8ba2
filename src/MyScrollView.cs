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
    private GameObject prefab;
    // How many items the list holds now; the items are made again when totalCount differs.
    private int shownCount;

    public void resetContent()
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        totalCount = 0;
        shownCount = 0;
    }

    /// <summary>
    /// Makes the list hold count items of the prefab. They are made and filled in the next frame,
    /// so UpdateInfo may be set after this call; a later change of totalCount makes them again.
    /// </summary>
    public void InitScrollView(GameObject prefab, int count)
    {
        resetContent();
        this.prefab = prefab;
        totalCount = count;
    }

    private void Update()
    {
        if (prefab == null || UpdateInfo == null || shownCount == totalCount)
        {
            return;
        }
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < totalCount; i++)
        {
            GameObject item = Instantiate(prefab, content);
            item.SetActive(true);
            UpdateInfo(item, i);
        }
        shownCount = totalCount;
    }
}
