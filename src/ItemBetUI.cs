/*
 * Shows one bet level from a RewardData: the abbreviated amount, the player count, a background
 * chosen from the amount, and a looping blink on nhapNhay when IsSuggested is set. BetInfo must be
 * set before UpdateView. A click hands this GameObject to RoomViewScripts when that instance
 * exists.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemBetUI : MonoBehaviour
{
    [SerializeField]
    Image img_bkg;

    [SerializeField]
    Text txt_bet;
    [SerializeField]
    Text txt_nUser;

    public RewardData BetInfo { get; set; }

    [SerializeField]
    Image nhapNhay;

    public void UpdateView()
    {
        // Upper bounds are inclusive. Up to 100 gives 1, 101 to 500 gives 2, and so on, up to 8
        // for anything over 100000. For example, 2000 gives chonmuccuoc_4.
        int idxBkg = 1;
        if (BetInfo.Mark <= 100)
        {
            idxBkg = 1;
        }
        else if (BetInfo.Mark <= 500)
        {
            idxBkg = 2;
        }
        else if (BetInfo.Mark <= 1000)
        {
            idxBkg = 3;
        }
        else if (BetInfo.Mark <= 5000)
        {
            idxBkg = 4;
        }
        else if (BetInfo.Mark <= 10000)
        {
            idxBkg = 5;
        }
        else if (BetInfo.Mark <= 50000)
        {
            idxBkg = 6;
        }
        else if (BetInfo.Mark <= 100000)
        {
            idxBkg = 7;
        }
        else
        {
            idxBkg = 8;
        }
        txt_bet.text = MoneyFormatter.FormatAbbreviated(BetInfo.Mark);
        txt_nUser.text = "" + BetInfo.CurrentPlayers;
        showNhapNhay(BetInfo.IsSuggested);
        LoadAssetBundle.LoadSpriteToImage(img_bkg, "ui", "chonmuccuoc_" + idxBkg);
    }

    public void ClickItemMC()
    {
        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.ClickBetItem(this.gameObject);
        }

    }
    void showNhapNhay(bool isShow)
    {
        this.nhapNhay.gameObject.SetActive(isShow);
        if (isShow)
        {
            // DOKill stops an earlier blink first so repeated UpdateView calls do not stack
            // sequences. The sequence targets nhapNhay so a later DOKill reaches it too. Each loop
            // waits 0.8 s, fades out over 0.6 s, then fades back in over 0.6 s, and it repeats
            // without end.
            this.nhapNhay.DOKill();
            Tween t1 = this.nhapNhay.DOFade(0, 0.6f).SetDelay(0.8f);
            Tween t2 = this.nhapNhay.DOFade(1, 0.6f);
            Sequence mySequence = DOTween.Sequence();
            mySequence.SetTarget(this.nhapNhay);
            mySequence.Append(t1);
            mySequence.Append(t2);
            mySequence.SetLoops(-1);
            mySequence.Play();
        }
    }
}
