/*
 * Fills one top-up list row from a DetailedRecord. Refresh copies SecondText, Owner (with " Gold"
 * appended) and Category into the three text fields. It then uses Identifier to pick one of three
 * threshold scales, each mapping Amount to one of six icons loaded from the "ui" bundle. Info must
 * be assigned before Refresh runs, because every step reads it.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemTheNap : MonoBehaviour
{
    [SerializeField] private Image iconImg;
    [SerializeField] private Text chipTxt, bonusTxt, moneyTxt;
	private DetailedRecord info;

	/// <summary>
	/// A plain get/set with no side effects, so assigning a new record does not redraw the row
	/// until Refresh is called.
	/// </summary>
	public DetailedRecord Info
	{
		get
		{
			return this.info;
		}
		set
		{
			this.info = value;
		}
	}

    public void Refresh()
    {
        chipTxt.text = Info.SecondText;
        bonusTxt.text = Info.Owner + " Gold";
        moneyTxt.text = Info.Category;
        // Identifier values other than 0, 1 or 2 match no case, so the icon keeps whatever sprite
        // it already showed.
        switch (Info.Identifier)
        {
            case 0:
                SetIconFirstScale();
                break;
            case 1:
                SetIconSecondScale();
                break;
            case 2:
                SetIconThirdScale();
                break;
        }
    }

    /// <summary>
    /// Bounds are exclusive and checked in ascending order, so the first match wins. For example,
    /// Amount 300000 fails the 300000 test and gets icon_inapp_3, and any value of 2900000 or more
    /// gets icon_inapp_6.
    /// </summary>
    void SetIconFirstScale()
    {
        long moneyVal = Info.Amount;
        if (moneyVal < 100000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_1");
        }
        else if (moneyVal < 300000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_2");
        }
        else if (moneyVal < 600000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_3");
        }
        else if (moneyVal < 1000000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_4");
        }
        else if (moneyVal < 2900000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_5");
        }
        else
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_6");
        }
    }

    /// <summary>
    /// Same six-tier scheme with larger bounds: Amount 1200000 fails the 1200000 test and gets
    /// icon_inapp_4.
    /// </summary>
    void SetIconSecondScale()
    {
        long moneyVal = Info.Amount;
        if (moneyVal < 300000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_1");
        }
        else if (moneyVal < 600000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_2");
        }
        else if (moneyVal < 1200000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_3");
        }
        else if (moneyVal < 3000000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_4");
        }
        else if (moneyVal < 6000000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_5");
        }
        else
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_6");
        }
    }

    /// <summary>
    /// Smallest scale: Amount 45000 gets icon_inapp_3, and 200000 or more gets icon_inapp_6.
    /// </summary>
    void SetIconThirdScale()
    {
        long moneyVal = Info.Amount;
        if (moneyVal < 30000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_1");
        }
        else if (moneyVal < 45000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_2");
        }
        else if (moneyVal < 70000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_3");
        }
        else if (moneyVal < 120000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_4");
        }
        else if (moneyVal < 200000)
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_5");
        }
        else
        {
            LoadAssetBundle.LoadSpriteToImage(iconImg, "ui", "icon_inapp_6");
        }
    }
}
