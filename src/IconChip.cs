/*
 * Picks and shows the sprite for a chip value on an Image, and renames the GameObject after the
 * sprite it used. SetChip records the value and the owner, and takes the owner's second child as
 * parent. SetChipSize only resizes the image.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using System;

public class IconChip : MonoBehaviour
{
    public long ChipId = 0;
    public bool tattay;
    [SerializeField]
    Image muccuocImg;
    public PlayersViewScript player;
    public Transform parent;
    public void SetChip(long chipValue, PlayersViewScript owner, long reserved = -1)
    {
        ChipId = chipValue;
        // A null owner leaves player and parent as they were. GetChild(1) needs the owner to have
        // at least two children.
        if(owner != null)
        {
            player = owner;
            parent = player.transform.GetChild(1).transform;   
        }
        // When tattay is set, the value is ignored: the sprite is always Chip_-1 and the name is
        // -1.
        if (tattay)
        {
            LoadAssetBundle.LoadSpriteToImage(muccuocImg, "chip", "Chip_-1");
            this.gameObject.name = -1 + "";
            return;
        }
        // With no bundleChip list loaded, the value is used unchecked. Otherwise a value missing
        // from the list falls back to Chip_100. For example, 250 missing shows Chip_100 and names
        // the object 100.
        if (AssetBundleManager.Instance.bundleChip == null)
        {
            LoadAssetBundle.LoadSpriteToImage(muccuocImg, "chip", "Chip_" + chipValue);
            this.gameObject.name = chipValue + "";
            return;
        }
        if (AssetBundleManager.Instance.bundleChip.Contains("Chip_" + chipValue))
        {
            LoadAssetBundle.LoadSpriteToImage(muccuocImg, "chip", "Chip_" + chipValue);
            this.gameObject.name = chipValue + "";
        }
        else
        {
            LoadAssetBundle.LoadSpriteToImage(muccuocImg, "chip", "Chip_" + 100);
            this.gameObject.name = 100 + "";
        }
    }

    public void SetChipSize(float width, float height)
    {
        muccuocImg.rectTransform.sizeDelta = new Vector2(width, height);
    }
}
