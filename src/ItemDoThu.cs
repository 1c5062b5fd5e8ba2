/*
 * Shows one catalogue entry from a PlayerInfo: Score as the cost, Name as the value text, and an
 * image downloaded from the URL in Description. Update polls the download each frame and assigns
 * the texture once it is done. On error it only logs.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ItemDoThu : MonoBehaviour
{
    [SerializeField]
    RawImage raw_item;

    [SerializeField]
    Text txt_cost;
    [SerializeField]
    Text txt_value_card;

    WWW wwwAvata;

    public PlayerInfo ItemData { get; set; }

    private void Update()
    {
        if (wwwAvata != null)
        {
            if (!string.IsNullOrEmpty(wwwAvata.error))
            {
                Logger.LogMessage(wwwAvata.error, null);
                wwwAvata.Dispose();
                wwwAvata = null;
                return;
            }
            if (wwwAvata.isDone)
            {
                raw_item.texture = wwwAvata.texture;
                wwwAvata.Dispose();
                wwwAvata = null;
            }
        }
    }
    public void SetItem(PlayerInfo itemData, bool isMoneyValue)
    {
        this.ItemData = itemData;
        txt_cost.text = MoneyFormatter.FormatAbbreviated(itemData.Score);
        if (isMoneyValue)
        {
            // With isMoneyValue set, Name must hold a whole number, or long.Parse throws. For
            // example, "50000" is shown in the short spaced money format.
            long money = long.Parse(itemData.Name);
            txt_value_card.text = MoneyFormatter.FormatShortSpaced(money);
        }
        else
        {
            txt_value_card.text = itemData.Name;
        }
        wwwAvata = new WWW(itemData.Description);
    }
}
