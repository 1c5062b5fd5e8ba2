/*
 * Fills three text fields from a TimestampSet, writing Stake, Rate and Gold in the short spaced
 * money format.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemHelpHuUI : MonoBehaviour
{
    [SerializeField]
    Text txt_bet;
    [SerializeField]
    Text txt_score;
    [SerializeField]
    Text txt_gold;

    public void ShowHelpData(TimestampSet helpData)
    {
        this.txt_bet.text = MoneyFormatter.FormatShortSpaced(helpData.Stake);
        this.txt_score.text = MoneyFormatter.FormatShortSpaced(helpData.Rate);
        this.txt_gold.text = MoneyFormatter.FormatShortSpaced(helpData.Gold);
    }
}
