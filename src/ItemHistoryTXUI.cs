/*
 * Fills one history row from a TimestampedEntry. Side and result text turn light blue when they
 * match the translated tai_xiu_xiu string, and white otherwise. A positive Win is shown in yellow
 * with a plus sign; zero or a loss stays white with no sign.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemHistoryTXUI : MonoBehaviour
{
    [SerializeField]
    Text txt_thoi_gian;
    [SerializeField]
    Text txt_cua_dat;
    [SerializeField]
    Text txt_tien_dat;
    [SerializeField]
    Text txt_tra_lai;
    [SerializeField]
    Text txt_ket_qua;
    [SerializeField]
    Text txt_win_lose;

    public void SetHistory(TimestampedEntry entry)
    {
        txt_thoi_gian.text = entry.LocalDate;
        txt_cua_dat.text = entry.Side;

        // Side must equal the translation exactly, while Result only has to contain it.
        if (entry.Side.Equals(GameBootstrap.Localization.Translate("tai_xiu_xiu")))
        {
            txt_cua_dat.color = new Color32(0, 213, 255, 255);
        }
        else
        {
            txt_cua_dat.color = Color.white;
        }
        txt_tien_dat.text = MoneyFormatter.FormatShortSpaced(entry.Bet);
        txt_tra_lai.text = MoneyFormatter.FormatShortSpaced(entry.Refund);
        txt_ket_qua.text = entry.Result;
        if (entry.Result.Contains(GameBootstrap.Localization.Translate("tai_xiu_xiu")))
        {
            txt_ket_qua.color = new Color32(0, 213, 255, 255);
        }
        else
        {
            txt_ket_qua.color = Color.white;
        }
        if (entry.Win > 0)
        {
            txt_win_lose.color = Color.yellow;
            txt_win_lose.text = "+" + MoneyFormatter.FormatShortSpaced(entry.Win);
        }else
        {
            txt_win_lose.color = Color.white;
            txt_win_lose.text = MoneyFormatter.FormatShortSpaced(entry.Win);
        }
    }
}
