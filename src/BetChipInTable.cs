/*
 * Keeps a pool of poker chip objects, flies players' bet chips onto a grid of stacks on the table,
 * later sends them to winner positions, and animates the table's total bet label. Chips join the
 * active list when created, go back to the inactive list after a delay, and are reused by
 * TakeInactiveChip. Bets are grouped by value with AddChipToGroup, then GatherBetsRoutine moves
 * them into the grid and records them in chipTableDropped. DistributeChips resets the stack
 * position and, after totalWaitTime, sends each recorded chip to the given transforms and empties
 * the grid.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BetChipInTable : MonoBehaviour
{
    /// <summary>
    /// Shared instance set in Awake; chips reach the pool through it from their own Start and
    /// OnDestroy.
    /// </summary>
    public static BetChipInTable instance;
    [SerializeField]

    private Image img;
    [SerializeField]
    private Text chipTxt;

    private int chipValue;
    private int lastChipValue;
    /// <summary>
    /// PosX picks the stack (times offsetX horizontally, 0 to row-1) and PosY the height in it
    /// (times offsetY vertically, 0 to col-1); both keep growing across gathers until
    /// DistributeChips sets them back to zero.
    /// </summary>
    private int PosX;
    private int PosY;
    private float offsetX = 40;
    private float offsetY = 4;
    private int col = 9;
    private int row = 3;
    /// <summary>
    /// Set by GatherBetsRoutine and used by HandlerCollectChip as its starting delay.
    /// </summary>
    public float totalWaitTime;
    /// <summary>
    /// Chips of the current bet grouped by chip value; filled by AddChipToGroup and emptied at the
    /// end of GatherBetsRoutine.
    /// </summary>
    private Dictionary<int, List<ChipPoker>> ChipInHandRevertDict = new Dictionary<int, List<ChipPoker>>();
    public List<ChipPoker> listChipActive = new List<ChipPoker>();
    public List<ChipPoker> listChipInActive = new List<ChipPoker>();

    /// <summary>
    /// Chips resting on the table, indexed [height, stack], so the first dimension has col (9)
    /// entries and the second row (3).
    /// </summary>
    ChipPoker[,] chipTableDropped;


    private void Awake()
    {
        chipTableDropped = new ChipPoker[col, row];
        instance = this;
        Array.Clear(chipTableDropped, 0, chipTableDropped.Length);
    }

    private void Start()
    {
        EventExtensions.Subscribe(this, ChatEventType.CREATE_CHIP, (component, _obj) =>
        {
            RegisterActiveChip((ChipPoker)_obj);
        });

        // The bet sprite stays hidden until a non-zero value is shown.
        img.enabled = false;
    }

    /// <summary>
    /// Call after create chip
    /// </summary>
    /// <param name="chip"></param>
    public void RegisterActiveChip(ChipPoker chip)
    {
        listChipActive.Add(chip);
    }

    /// <summary>
    /// Takes the first pooled chip; destroyed entries compare equal to null in Unity, so they are
    /// dropped and the search repeats. Returns null when the pool is empty.
    /// </summary>
    public GameObject TakeInactiveChip()
    {
        ChipPoker returnchip = null;
        if (listChipInActive.Count > 0)
        {
            returnchip = listChipInActive[0];
            if (returnchip == null)
            {
                listChipInActive.RemoveAt(0);
                return TakeInactiveChip();
            }

            listChipActive.Add(listChipInActive[0] as ChipPoker);
            listChipInActive.RemoveAt(0);

            returnchip.gameObject.SetActive(true);
            returnchip.GetComponent<ChipPoker>().inHand = true;
        }
        return returnchip != null ? returnchip.gameObject : null;
    }

    /// <summary>
    /// Add chip to play have same chip value
    /// </summary>
    /// <param name="chipValue"></param>
    /// <param name="chip"></param>
    public void AddChipToGroup(int chipValue, ChipPoker chip)
    {
        if (ChipInHandRevertDict.ContainsKey(chipValue))
        {
            ChipInHandRevertDict[chipValue].Add(chip);
        }
        else
        {
            List<ChipPoker> chips = new List<ChipPoker> { chip };
            ChipInHandRevertDict.Add(chipValue, chips);
        }
    }

    public void RemoveChipFromGroup(int chipValue, ChipPoker chip)
    {
        // Lists left empty stay in the dictionary; they add no rounds to the gather.
        if (ChipInHandRevertDict.ContainsKey(chipValue) && ChipInHandRevertDict[chipValue].Contains(chip))
        {
            ChipInHandRevertDict[chipValue].Remove(chip);
        }
    }

    public void ReturnChipAfterDelay(ChipPoker chip, float waittime = 0f)
    {
        StartCoroutine(HiddenAfterFly(chip, waittime));
    }

    /// <summary>
    /// After the wait the chip moves from the active to the inactive list and is switched off,
    /// ready for TakeInactiveChip.
    /// </summary>
    IEnumerator HiddenAfterFly(ChipPoker chip, float waittime)
    {
        yield return new WaitForSeconds(waittime);
        listChipInActive.Add(chip);
        listChipActive.Remove(chip);
        chip.gameObject.SetActive(false);
    }

    public void UnregisterChip(ChipPoker chip)
    {
        if (listChipActive.Contains(chip))
        {
            listChipActive.Remove(chip);
        }
        if (listChipInActive.Contains(chip))
        {
            listChipInActive.Remove(chip);
        }

    }

    public IEnumerator GatherBetsRoutine(int chipvalue)
    {

        yield return new WaitForSeconds(0.5f);

        EventExtensions.Publish(this, ChatEventType.HIDE_BET_PANEL);
        int count = 0;

        //Find total time move
        foreach (var item in ChipInHandRevertDict)
        {
            if (item.Value.Count > count)
                count = item.Value.Count;
        }

        // The largest group sets the number of rounds: groups of 3 and 5 chips give 5 rounds and 1
        // + 5 * 0.05 = 1.25 s, the 1 s tween plus the stagger.
        totalWaitTime = 1 + count * 0.05f;

        // Each round moves the i-th chip of every group, so chips of different values interleave
        // on the stacks.
        for (int i = 0; i < count; i++)
        {
            List<int> listKeys = new List<int>(ChipInHandRevertDict.Keys);

            foreach (var key in listKeys)
            {
                List<ChipPoker> listchips = ChipInHandRevertDict[key];
                // Chips already placed have inHand false and are skipped.
                if (i < listchips.Count && listchips[i].inHand)
                {
                    listchips[i].transform.SetParent(transform);
                    bool toWaiting = true;

                    listchips[i].transform.DOLocalMove(new Vector2(PosX * offsetX, PosY * offsetY), 1f);
                    listchips[i].inHand = false;
                    PosY++;
                    // A stack holds col (9) chips, then the next stack starts; once all row (3)
                    // stacks are full, the height is pulled back to 8 and the chip goes to the
                    // pool instead of being recorded.
                    if (PosY >= col)
                    {
                        if (PosX < row - 1)
                        {
                            PosX++;
                            PosY = 0;
                        }
                        else
                        {
                            PosY--;
                            listchips[i].ReturnToPoolAfter(1.1f);
                            toWaiting = false;
                        }
                    }
                    if (toWaiting)
                    {
                        try
                        {
                            if (PosX < row)
                                chipTableDropped[PosY, PosX] = listchips[i];

                        }
                        catch (IndexOutOfRangeException)
                        {

                            Logger.LogErrorMessage("Out of range /n col:" + PosX + " row:" + PosY, null);

                        }
                    }


                }
            }
            yield return new WaitForSeconds(0.05f);
        }

        // Counts the label up to chipvalue, drops the groups, then tells listeners the chips have
        // left the players' hands.
        UpdateChipDisplay(chipvalue);
        ChipInHandRevertDict.Clear();
        EventExtensions.Publish(this, ChatEventType.REMOVE_CHIP_FROM_HAND);
    }

    public void DistributeChips(List<Transform> finalPos)
    {
        PosX = 0;
        PosY = 0;
        StartCoroutine(HandlerCollectChip(finalPos));
    }

    IEnumerator HandlerCollectChip(List<Transform> finalPos)
    {
        // Waits for the last gather's tweens to finish before moving chips out.
        yield return new WaitForSeconds(0f + totalWaitTime);
        int winIndex = 0;
        // Walks the grid from the last index down, handing chips to finalPos in turn, so with 2
        // targets chips alternate between them. finalPos needs at least one transform whenever a
        // chip is recorded.
        for (int i = col - 1; i > -1; i--)
        {
            for (int j = row - 1; j > -1; j--)
            {
                if (chipTableDropped[i, j] != null)
                {
                    chipTableDropped[i, j].transform.SetParent(finalPos[winIndex]);
                    chipTableDropped[i, j].transform.DOLocalMove(new Vector2(0, 0), 1f);
                    chipTableDropped[i, j].ReturnToPoolAfter(1.1f);
                    winIndex = winIndex + 1;
                    if (winIndex > finalPos.Count - 1)
                        winIndex = 0;
                }
            }
            yield return new WaitForSeconds(0.02f);
        }

        UpdateChipDisplay(0, false);

        // 1 + 0.02 * 9 + 0.5 = 1.68 s, longer than the 1.1 s return delay, before the grid is
        // emptied for the next round.
        yield return new WaitForSeconds(1f + 0.02f * col + 0.5f);

        Array.Clear(chipTableDropped, 0, chipTableDropped.Length);
    }


    public void UpdateChipDisplay(int value, bool toAnim = true)
    {
        chipValue = Convert.ToInt32(GameConfig.tableBet);
        StartCoroutine(IHandleSetChipValueToOwner(value, toAnim));
    }

    IEnumerator IHandleSetChipValueToOwner(int value, bool toAnim)
    {
        if (value == 0)
            img.enabled = false;
        else
            img.enabled = true;

        // The step is a tenth of the change and at least 1: from 0 to 250 it is 25, so ten ticks
        // of 0.05 s.
        float seg = Mathf.Abs(lastChipValue - value);

        float amountChange = seg / 10f;

        int currentValue = lastChipValue;

        // Animated calls only count up and others only count down; in the other direction the loop
        // is skipped and the label jumps straight to value.
        if (toAnim)
        {
            while (currentValue < value)
            {
                yield return new WaitForSeconds(0.05f);
                currentValue += Mathf.Max(1, Mathf.RoundToInt(amountChange));
                chipTxt.text = "$" + MoneyFormatter.FormatAbbreviated(currentValue);
            }
        }
        else
        {
            while (currentValue > value)
            {
                yield return new WaitForSeconds(0.05f);
                currentValue -= Mathf.Max(1, Mathf.RoundToInt(amountChange));
                chipTxt.text = "$" + MoneyFormatter.FormatAbbreviated(currentValue);
            }
        }

        chipTxt.text = "$ " + MoneyFormatter.FormatAbbreviated(value);
        // Zero clears the label, matching the hidden sprite above.
        if (value == 0)
        {
            chipTxt.text = string.Empty;
        }

        // The next change counts from here.
        lastChipValue = value;
    }
}
