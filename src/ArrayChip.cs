/*
 * Moves bet chips from a seat toward that seat's spot on the table and keeps a short stack of them
 * there. AddBetChips plays a sound, shows the parent object and starts AddChipsCoroutine. The
 * coroutine finds the seat's table anchor on whichever game view exists and places the bet bar
 * next to it. It then takes chips from the BetChipInTable pool, or creates new ones, and tweens
 * each onto the stack. Chips beyond the stack limit go back to the pool. The REMOVE_CHIP_FROM_HAND
 * event empties the local list, so later chips start again at the bottom of the stack.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ArrayChip : MonoBehaviour
{
    public ChipAlignment alignment;

    public PlayersViewScript plView;

    [SerializeField]
    private GameObject betPanelBar;

    public GameObject chipPre;

    private int w_oldPosition;

    [SerializeField]
    private Transform avaPos;

    /// <summary>
    /// Chips stacked by this seat; its count sets the height of the next chip, and it holds at most
    /// maxdeltacoinPos entries after each step.
    /// </summary>
    private List<ChipPoker> coinItems = new List<ChipPoker>();

    private Vector2 m_initPos = new Vector2(0f, 0f);

    private float deltacoinPosY = 4f;

    private int maxdeltacoinPos = 10;

    private void Start()
    {
        // Only the list is cleared here; the chip objects themselves are left where they are.
        EventExtensions.Subscribe(this, ChatEventType.REMOVE_CHIP_FROM_HAND, delegate (Component a, object b)
        {
            coinItems.Clear();
        });
        ResetChips();
    }

    public void ResetChips()
    {
    }

    public void AddBetChips(long _money, bool isAllIn = false)
    {
        SoundControl.instance.PlaySound("move_chip", false);
        base.gameObject.transform.parent.gameObject.SetActive(true);
        base.StartCoroutine(AddChipsCoroutine(_money, isAllIn));
    }

    public IEnumerator AddChipsCoroutine(long _money, bool isAllIn = false)
    {
        CardAlignment p = base.gameObject.transform.parent.gameObject.GetComponentInChildren<ArrayCard>().align_Anchor;
        if(w_oldPosition != this.plView.sitNumber)
        {
            w_oldPosition = this.plView.sitNumber;
        }

        Transform w_pos_mybet = null;

        // If more than one view instance exists, the last match wins (XiTo over Lieng over Poker).
        if (PokerView.instance != null)
        {
            w_pos_mybet = PokerView.instance.tf_pos_arraychip[w_oldPosition];
        }
        if (LiengView.instance != null)
        {
            w_pos_mybet = LiengView.instance.tf_pos_arraychip[w_oldPosition];
        }
        if (XiToView.instance != null)
        {
            w_pos_mybet = XiToView.instance.tf_pos_arraychip[w_oldPosition];
        }

        betPanelBar.SetActive(true);
        // The bar is placed relative to the seat anchor and then moved back under this transform.
        // SetParent keeps world position by default, so the bar stays beside the anchor. LEFT
        // shifts it 50 left; RIGHT and CENTER both shift it 50 right.
        betPanelBar.transform.SetParent(w_pos_mybet);
        if(p == CardAlignment.LEFT)
        {
            betPanelBar.transform.localPosition = new Vector2(m_initPos.x - 50f, m_initPos.y);
        }
        if (p == CardAlignment.RIGHT)
        {
            betPanelBar.transform.localPosition = new Vector2(m_initPos.x + 50f, m_initPos.y);
        }
        if (p == CardAlignment.CENTER)
        {
            betPanelBar.transform.localPosition = new Vector2(m_initPos.x + 50f, m_initPos.y);
        }
        betPanelBar.transform.SetParent(transform);
        // Chip count is money / tableBet / 2, kept between 1 and 5. With 2500 ticks, a bet of
        // 20000 gives 4 chips and 100000 gives 5. All-in adds no chips.
        long numberOfItems = _money / GameConfig.tableBet / 2L;
        if (isAllIn)
        {
            numberOfItems = 0L;
        }
        else if (numberOfItems < 1L)
        {
            numberOfItems = 1;
        }
        else if (numberOfItems > 5L)
        {
            numberOfItems = 5L;
        }
        for (int i = 0; i < numberOfItems; i++)
        {
            GameObject go = null;
            if (BetChipInTable.instance.listChipInActive.Count > 0)
            {
                go = BetChipInTable.instance.TakeInactiveChip();
            }
            else
            {
                go = Object.Instantiate(chipPre);
            }

            // Each chip is reset to this object's origin at unit scale and then reparented with
            // its world position kept, so the tween starts here and ends on the seat's stack.
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector2.zero;
            go.transform.localScale = new Vector2(1, 1);

            go.transform.SetParent(w_pos_mybet);
            // Each chip sits deltacoinPosY higher than the last; with 3 chips already tracked, the
            // new one targets y = 0 + 3 * 4 = 12.
            Vector2 vector = new Vector2(m_initPos.x, m_initPos.y + coinItems.Count * deltacoinPosY);
            go.transform.DOLocalMove(vector, 0.4f);
            var chip = go.GetComponent<ChipPoker>();
            if (chip != null)
            {
                chip.index = w_oldPosition;
                BetChipInTable.instance.AddChipToGroup(w_oldPosition, chip);
                coinItems.Add(chip);
            }
            // Staggers chips 0.1 s apart so they fly in one after another.
            yield return new WaitForSeconds(0.1f);

            // An 11th tracked chip is handed back to the pool after 0.5 s, so the stack never
            // grows past 10.
            if (coinItems.Count > maxdeltacoinPos)
            {
                BetChipInTable.instance.ReturnChipAfterDelay(chip, 0.5f);
                coinItems.Remove(chip);
            }
        }
    }

    public IEnumerator PrepareChipsCoroutine()
    {
        Vector2 chipPos = transform.InverseTransformPoint(avaPos.position);
        // Runs as all-in, which places the bet bar but adds no chips; it is started separately, so
        // this coroutine does not wait for it.
        StartCoroutine(AddChipsCoroutine(0L, true));
        yield return new WaitForSeconds(0.1f);
    }
}
