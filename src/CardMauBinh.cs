/*
 * Lays out and animates one seat's cards as three rows held in ArrayCard objects (three, five and
 * five cards) and plays that seat's end-of-round result. Incoming card id arrays are split by
 * position: entries 0–2 go to row 0, 3–7 to row 1 and 8–12 to row 2. ShowResult deals the rows,
 * then showSpecialResult either shows a special or IsBinhLung total at once or starts
 * CreateShowdownRoutine. That routine reveals rows 0, 1 and 2 seconds apart while building a
 * running total, and playShowResultDone then shows the money change and clears the labels. The
 * layout methods switch each row's MaxWidth and Y between a spread layout and a compact waiting
 * layout using short DOTween moves, while IsXepXong, count and IsLockPos carry state between
 * calls.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardMauBinh : MonoBehaviour
{
    /// <summary>
    /// Set by ArrangeHands(true) so a repeated arrange call returns early; DealCards and
    /// ResetHandLayout(true) clear it again.
    /// </summary>
    public bool IsXepXong;

    [SerializeField]
    ArrayCard[] arrayCard = new ArrayCard[3];
    [SerializeField]
    Text txt_sum_score;
    public PlayersViewScriptMauBinh player;
    /// <summary>
    /// Width per card in the spread layout (3 cards give 300, 5 give 500); sumScore also uses it as
    /// the Y of the total text.
    /// </summary>
    const float AOFFSET = 100f;
    /// <summary>
    /// Width per card in the compact waiting layout, so a five-card row is only 50 wide and its
    /// cards overlap heavily.
    /// </summary>
    const float AOFFSETBINHLUNG = 10f;
    /// <summary>
    /// Y of rows 0, 1 and 2 in the spread layout, with the three-card row placed highest.
    /// </summary>
    float[] positionYCard = new float[] { 270, 120, -30 };
    /// <summary>
    /// Small Y steps for the compact stacked layout, so rows sit almost on top of each other.
    /// </summary>
    float[] positionYWaitCard = new float[] { 10, 5, 0 };
    /// <summary>
    /// Gives each row its card count and spread width, builds hidden hands, then flips every card
    /// through setActiveSampleBox(true).
    /// </summary>
    public void InitializeHands()
    {
        for (int i = 0; i < arrayCard.Length; i++)
        {
            int cardCount = 3;
            if (i > 0)
            {
                cardCount = 5;
            }

            arrayCard[i].CardCount = cardCount;
            arrayCard[i].MaxWidth = cardCount * AOFFSET;
            arrayCard[i].CreateHandHidden();
        }

        setActiveSampleBox(true);

    }

    /// <summary>
    /// The row arrays always have 3, 5 and 5 slots: a shorter carr leaves the remaining slots at 0,
    /// and an entry past index 12 would fall outside s3 and throw.
    /// </summary>
    public void DealCards(int[] carr, bool arrange, UnityAction callback = null)
    {
        IsXepXong = false;
        int[] s1 = new int[3], s2 = new int[5], s3 = new int[5];
        for (int i = 0; i < carr.Length; i++)
        {
            if (i < 3)
            {
                s1[i] = carr[i];
            }
            else if (i < 8)
            {
                s2[i - 3] = carr[i];
            }
            else
            {
                s3[i - 8] = carr[i];
            }
        }

        // Arranged deals start rows at their spread Y; otherwise all three rows start stacked at Y
        // 0.
        if (arrange == true)
        {
            for (int i = 0; i < arrayCard.Length; i++)
            {
                Vector3 po = arrayCard[i].transform.localPosition;
                po.y = positionYCard[i];
                arrayCard[i].transform.localPosition = po;
            }
        }
        else
        {
            for (int i = 0; i < arrayCard.Length; i++)
            {
                Vector3 po = arrayCard[i].transform.localPosition;
                po.y = 0;
                arrayCard[i].transform.localPosition = po;
            }
        }

        // Each row deals only in the previous row's completion callback, so rows appear in order
        // 0, 1, 2 and callback runs after the last one.
        arrayCard[0].DealCards(s1, arrange, () =>
        {
            arrayCard[1].DealCards(s2, arrange, () =>
            {
                arrayCard[2].DealCards(s3, arrange, () =>
                {
                    // Resetting count restarts the RotateHandCards cycle at 1 after each new deal.
                    count = 0;
                    if (callback != null)
                    {
                        callback();
                    }
                    
                });
            });
        });

    }

    /// <summary>
    /// With arrange true, reorders each row's current ids by group size and narrows rows to 70 per
    /// card; with false, collapses rows into the compact waiting stack.
    /// </summary>
    public void ArrangeHands(bool arrange)
    {
        if (arrange)
        {
            if (IsXepXong)
            {
                return;
            }

            IsXepXong = true;

            for (int i = 0; i < arrayCard.Length; i++)
            {
                int cardCount = 3;
                if (i > 0)
                {
                    cardCount = 5;
                }
                // Uses the ids currently displayed in row i, so any earlier swaps or rotations are
                // kept.
                int[] arr = CardHandEvaluator.SortGroupsByCountDescending(GetHandCardIds(i));
                arrayCard[i].MaxWidth = cardCount * 70;
                arrayCard[i].UpdateCardIds(arr, true);
                arrayCard[i].LayoutHand(true,.05f);
                // The bottom row keeps its Y. Other rows snap to positionYCard, then tween down by
                // 120 - i*60: row 0 goes from 270 to 150 and row 1 from 120 to 60, which closes
                // the gaps between rows.
                if (i != arrayCard.Length - 1)
                {
                    Vector3 po = arrayCard[i].transform.localPosition;
                    po.y = positionYCard[i];
                    arrayCard[i].transform.localPosition = po;

                    po.y -= (120 - i * 60);
                    arrayCard[i].transform.DOLocalMoveY(po.y, 0.2f);

                }
            }
        }
        else // default align
        {
            for (int i = 0; i < arrayCard.Length; i++)
            {
                int cardCount = 3;
                if (i > 0)
                {
                    cardCount = 5;
                }

                // 3 or 5 cards times 10 gives widths of 30 or 50 for the stacked view.
                arrayCard[i].MaxWidth = cardCount * AOFFSETBINHLUNG;
                arrayCard[i].LayoutHand(true, .05f);
                arrayCard[i].transform.DOLocalMoveY(positionYWaitCard[i], 0.2f);
            }
        }


    }

    /// <summary>
    /// Undoes ArrangeHands: with true, restores full spread widths and Y values and clears
    /// IsXepXong; with false, resets card positions and moves every row to Y 0.
    /// </summary>
    public void ResetHandLayout(bool arrange)
    {
        if (arrange)
        {
            IsXepXong = false;
            for (int i = 0; i < arrayCard.Length; i++)
            {
                int cardCount = 3;
                if (i > 0)
                {
                    cardCount = 5;
                }

                arrayCard[i].MaxWidth = cardCount * AOFFSET;
                arrayCard[i].LayoutHand(true, .05f);
                arrayCard[i].transform.DOLocalMoveY(positionYCard[i], 0.2f);
            }
        }
        else // default align
        {
            for (int i = 0; i < arrayCard.Length; i++)
            {
                arrayCard[i].ResetCardPositions();
                arrayCard[i].transform.DOLocalMoveY(0, 0.2f);
            }
        }

    }

    /// <summary>
    /// isMyCard compares the result's Name with the stored player name and decides between real ids
    /// with the wide layout and placeholder ids with the narrow layout.
    /// </summary>
    public void ShowResult(TableStateData resultLog, bool skipScoring, bool skipPlayback)
    {
        bool isMyCard = resultLog.Name.Equals(GameBootstrap.PrefsStore.PlayerName);
        int[] _cards = resultLog.Cards;
        int[] cardIndexs = new int[3], cardIndexs2 = new int[5], cardIndexs3 = new int[5];
        for (int i = 0; i < _cards.Length; i++)
        {
            if (i < 3)
            {
                cardIndexs[i] = _cards[i];
            }
            else if (i < 8)
            {
                cardIndexs2[i - 3] = _cards[i];
            }
            else
            {
                cardIndexs3[i - 8] = _cards[i];
            }
        }

        // The special or showdown display starts only from dealHandsRoutine's callback, after the
        // rows have been dealt.
        StartCoroutine(dealHandsRoutine(cardIndexs, cardIndexs2, cardIndexs3, isMyCard, () =>
        {
            showSpecialResult(resultLog, cardIndexs, cardIndexs2, cardIndexs3, isMyCard, skipScoring, skipPlayback);
        }));


    }

    /// <summary>
    /// Special types 10 to 15 map to fixed totals (for example 13 gives +30). An IsBinhLung result
    /// with type 0 shows +0 and the "Binh Lủng" label.
    /// </summary>
    void showSpecialResult(TableStateData resultLog, int[] cardIndexs, int[] cardIndexs2, int[] cardIndexs3,
        bool isMyCard, bool skipScoring, bool skipPlayback)
    {
        int specialScore = 0;
        // Covers special hands (non-zero SpecialHandType) and the IsBinhLung case, which is shown with the
        // "Binh Lủng" label.
        if (resultLog.SpecialHandType != 0 || resultLog.IsBinhLung)
        {
            // SpecialHandType values outside 10-15 leave the total at 0.
            switch (resultLog.SpecialHandType)
            {
                case 10:
                    specialScore = 16;
                    break;
                case 11:
                    specialScore = 18;
                    break;
                case 12:
                    specialScore = 20;
                    break;
                case 13:
                    specialScore = 30;
                    break;
                case 14:
                    specialScore = 36;
                    break;
                case 15:
                    specialScore = 108;
                    break;
            }

            // For the local player the per-row score display is reset, because rows are not scored
            // one by one here.
            if (MauBinhViewScript.instance != null && isMyCard)
            {
                MauBinhViewScript.instance.ShowChiScore(0, 0, 0, true);
            }

            txt_sum_score.text = "Tổng: <color=orange>+" + specialScore + "</color>";
            // The name table is indexed at SpecialHandType - 10, so a non-IsBinhLung result needs SpecialHandType
            // of 10 or more to index it.
            player.ShowCardType(resultLog.IsBinhLung ? "Binh Lủng" : GameConfig.SpecialHandNames[resultLog.SpecialHandType - 10],
                arrayCard[0].transform.localPosition + new Vector3(0, 60, 0), isMyCard);

            if (isMyCard)
            {
                if (resultLog.IsBinhLung)
                {
                    SoundControl.instance.PlaySound("binhlung");
                }
                else
                {
                    SoundControl.instance.PlaySound("maubinh");
                }
            }

            // Redraws all three rows face up, sorted by group size, with the staggered pop-in.
            ShowAllHands(cardIndexs, cardIndexs2, cardIndexs3, isMyCard, null);
        }

        // If either skip flag is set, the timed showdown is skipped and the final step runs after
        // 0.6 s with isWaitText false.
        if (!skipScoring && !skipPlayback)
        {
            StartCoroutine(CreateShowdownRoutine(resultLog, cardIndexs, cardIndexs2, cardIndexs3, isMyCard));
        }
        else
        {
            StartCoroutine(playShowResultDone(resultLog, cardIndexs, cardIndexs2, cardIndexs3, isMyCard, false, 0.6f));
        }
    }

    /// <summary>
    /// The default false hides every row.
    /// </summary>
    public void SetHandsActive(bool isShow = false)
    {
        for (int i = 0; i < arrayCard.Length; i++)
        {
            arrayCard[i].SetActiveCardHand(isShow);
        }
    }

    /// <summary>
    /// Passes the flag to every card in every row; InitializeHands calls it with true.
    /// </summary>
    void setActiveSampleBox(bool isSample = false)
    {
        for (int i = 0; i < arrayCard.Length; i++)
        {
            arrayCard[i].SetCardsFlipped(isSample);
        }
    }

    /// <summary>
    /// Re-enables interaction on every row with the same two flags.
    /// </summary>
    public void ResetHands()
    {
        for (int i = 0; i < arrayCard.Length; i++)
        {
            arrayCard[i].SetCardsInteractable(true, false);
        }
    }

    /// <summary>
    /// Concatenates ids in row order, so with 3, 5, 5 cards positions 0–2, 3–7 and 8–12 match the
    /// split used by DealCards and the target offsets in RotateHandCards.
    /// </summary>
    public int[] GetAllCardIds()
    {
        List<int> cardIndexs = new List<int>();
        for (int i = 0; i < arrayCard.Length; i++)
        {
            for (int j = 0; j < arrayCard[i].listCardHand.Count; j++)
            {
                cardIndexs.Add(arrayCard[i].listCardHand[j].id_Card);
            }
        }

        return cardIndexs.ToArray();
    }


    /// <summary>
    /// Returns row index's ids in display order; an index outside 0–2 throws.
    /// </summary>
    public int[] GetHandCardIds(int index)
    {
        List<int> cardIndexs = new List<int>();
        for (int i = 0; i < arrayCard[index].listCardHand.Count; i++)
        {
            cardIndexs.Add(arrayCard[index].listCardHand[i].id_Card);
        }

        return cardIndexs.ToArray();
    }





    /// <summary>
    /// Sets the anchor on every row and snaps each row to it immediately.
    /// </summary>
    public void SetAlignAnchor(CardAlignment alignAnchor)
    {
        for (int i = 0; i < arrayCard.Length; i++)
        {
            arrayCard[i].align_Anchor = alignAnchor;
            arrayCard[i].SnapToAnchor();
        }

    }

    /// <summary>
    /// Timeline: one frame, 1 s, row 0, 2 s, row 1, 2 s, row 2, then bonus hands, 1 s, and the
    /// final step. Each reveal sits in its own try/catch, so a failure is logged and the timeline
    /// continues.
    /// </summary>
    public IEnumerator CreateShowdownRoutine(TableStateData resultLog, int[] cardIndexs, int[] cardIndexs2, int[] cardIndexs3, bool isMyCard)
    {
        int sum = 0;
        yield return new WaitForEndOfFrame();

        // show loại chi và check xem có phải là binh lủng ko
        try
        {
            // For special or IsBinhLung results the hands are simply shown face up; the three
            // scoring blocks below skip themselves.
            if (resultLog.IsBinhLung || resultLog.SpecialHandType > 0)
            {
                ShowAllHands(cardIndexs, cardIndexs2, cardIndexs3, isMyCard, null);
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }

        yield return new WaitForSeconds(1);

        try
        {
            // xét 3 chi xem thằng chiến thắng
            if (resultLog.SpecialHandType == 0 && !resultLog.IsBinhLung)
            {
                // The running total grows by each row's ChiFactors plus ChiBonuses value before it is
                // shown. For example, 2+0, then -1+1, then 3+0 gives totals 2, 2, then 5.
                sum += resultLog.ChiFactors[0] + resultLog.ChiBonuses[0];
                openCardCraftsmanship(cardIndexs, 0, isMyCard, resultLog.ChiFactors[0], sum, resultLog.ChiBonuses[0]);
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }

        yield return new WaitForSeconds(2);

        try
        {
            if (resultLog.SpecialHandType == 0 && !resultLog.IsBinhLung)
            {
                sum += resultLog.ChiFactors[1] + resultLog.ChiBonuses[1];
                openCardCraftsmanship(cardIndexs2, 1, isMyCard, resultLog.ChiFactors[1], sum, resultLog.ChiBonuses[1]);
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }
        yield return new WaitForSeconds(2);

        try
        {
            // Row 2 is revealed last, so its running total is the full three-row sum before any
            // bonus hands.
            Logger.LogMessage("So chi 3", null);
            if (resultLog.SpecialHandType == 0 && !resultLog.IsBinhLung)
            {
                sum += resultLog.ChiFactors[2] + resultLog.ChiBonuses[2];
                openCardCraftsmanship(cardIndexs3, 2, isMyCard, resultLog.ChiFactors[2], sum, resultLog.ChiBonuses[2]);
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }

        // xử lý ăn trắng

        if (resultLog.IsSapLang)
        {
            // For IsSapLang, the whole SpecialHands list is added and the total shown once, from
            // the completion callback of the single effect.
            Logger.LogMessage(resultLog.Name + "  Danh Sap Ca Lang " + resultLog.SpecialHands.Count, null);
            MauBinhViewScript.instance.PlaySapLangEffect(player, () =>
            {
                for (int i = 0; i < resultLog.SpecialHands.Count; i++)
                {
                    sum += resultLog.SpecialHands[i].ScoreEarn;
                }

                sumScore(sum, isMyCard);
            })
                ;
        }
        else if (resultLog.SpecialHands.Count > 0)
        {

            // Otherwise each bonus entry plays its own emote 1.5 s apart, and each adds its
            // ScoreEarn to sum when its callback fires, so the shown total grows step by step.
            Logger.LogMessage(resultLog.Name + "  Thang trang " + resultLog.SpecialHands.Count, null);
            for (int i = 0; i < resultLog.SpecialHands.Count; i++)
            {
                // A local copy per iteration, so each callback adds its own entry's score.
                SpecialHandEntry _endGameResult = resultLog.SpecialHands[i];
                MauBinhViewScript.instance.PlayEmoteOnPlayer(player, _endGameResult.Name, () =>
                {
                    sum += _endGameResult.ScoreEarn;
                    sumScore(sum, isMyCard);

                }
            );
                yield return new WaitForSeconds(1.5f);
            }
        }

        yield return new WaitForSeconds(1);
        Logger.LogMessage("MauBinhViewScript.instance.IsWait  " + MauBinhViewScript.instance.TableState, null);
        // TableState 0 finishes straight away; any other value polls each frame until it becomes
        // 2, and otherwise the routine never reaches the final step.
        if (MauBinhViewScript.instance.TableState == 0)
        {
            StartCoroutine(playShowResultDone(resultLog, cardIndexs, cardIndexs2, cardIndexs3, isMyCard, true, 2f));
        }
        else
        {
            Logger.LogMessage("Dang cho ==2", null);
            yield return new WaitUntil(() =>
            {
                return MauBinhViewScript.instance.TableState == 2;
            });

            Logger.LogMessage("Cho ==2 xong roi", null);
            StartCoroutine(playShowResultDone(resultLog, cardIndexs, cardIndexs2, cardIndexs3, isMyCard, true, 2f));
        }
    }

    /// <summary>
    /// Positions rows for the current layout, sets their scale to zero, fills them with
    /// group-sorted ids, then scales rows 2, 1 and 0 in turn to 1.1 and back to 1. That gives a
    /// staggered pop-in from the bottom row up.
    /// </summary>
    void ShowAllHands(int[] cardIndexs, int[] cardIndexs2, int[] cardIndexs3, bool isMyCard, UnityAction callback = null)
    {
        try
        {
            Vector3 po;
            if (isMyCard)
            {
                for (int i = 0; i < arrayCard.Length; i++)
                {
                    int cardCount = 3;
                    if (i > 0)
                    {
                        cardCount = 5;
                    }

                    arrayCard[i].MaxWidth = cardCount * AOFFSET;
                    arrayCard[i].transform.localScale = Vector3.zero;
                    po = arrayCard[i].transform.localPosition;
                    po.y = positionYCard[i];
                    arrayCard[i].transform.localPosition = po;
                }
            }
            else
            {
                for (int i = 0; i < arrayCard.Length; i++)
                {
                    int cardCount = 3;
                    if (i > 0)
                    {
                        cardCount = 5;
                    }

                    // Other seats use 40 per card, giving 120 or 200 wide rows.
                    arrayCard[i].MaxWidth = cardCount * 40f;
                    arrayCard[i].transform.localScale = Vector3.zero;
                    po = arrayCard[i].transform.localPosition;
                    // Rows 0 and 1 are raised by 60 and 30 above their waiting Y, giving 70, 35
                    // and 0, so the small rows do not overlap.
                    po.y = positionYWaitCard[i] + (i != arrayCard.Length - 1 ? 60 - i * 30 : 0);
                    arrayCard[i].transform.localPosition = po;
                }
            }

            arrayCard[0].UpdateCardsAndVisibility(CardHandEvaluator.SortGroupsByCountDescending(cardIndexs), true);
            arrayCard[1].UpdateCardsAndVisibility(CardHandEvaluator.SortGroupsByCountDescending(cardIndexs2), true);
            arrayCard[2].UpdateCardsAndVisibility(CardHandEvaluator.SortGroupsByCountDescending(cardIndexs3), true);

            // The callback runs before the pop-in tweens finish, not after them.
            if (callback != null)
            {
                callback();
            }

            showEffectCombat(arrayCard[2].transform, 1.1f, () =>
            {
                showEffectCombat(arrayCard[1].transform, 1.1f, () =>
                {
                    showEffectCombat(arrayCard[0].transform);
                });
            });
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    /// <summary>
    /// Waits waittime, redraws normal hands, shows the money change and new balance, then 2 s later
    /// hides the total text and the card-type label.
    /// </summary>
    IEnumerator playShowResultDone(TableStateData resultLog, int[] cardIndexs, int[] cardIndexs2, int[] cardIndexs3,
        bool isMyCard, bool isWaitText = true, float waittime = 2)
    {

        yield return new WaitForSeconds(waittime);


        // Normal hands are redrawn here. Special and IsBinhLung results were already drawn in
        // showSpecialResult.
        if (!resultLog.IsBinhLung && resultLog.SpecialHandType == 0)
        {
            ShowAllHands(cardIndexs, cardIndexs2, cardIndexs3, isMyCard, null);
        }

        player.ShowWinAmount(resultLog.MoneyChange);
        player.SetMoney(resultLog.Money);
        if (resultLog.Name.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            // A positive MoneyChange value plays the win sound; zero or negative plays the other
            // sound.
            if (resultLog.MoneyChange > 0)
            {
                SoundControl.instance.PlaySound("nhat");
            }
            else
            {
                SoundControl.instance.PlaySound("bet");
            }
        }

        // Clears the label early only when isWaitText is true; it is cleared again after the
        // second wait in every case.
        if (isWaitText)
        {
            player.ShowCardType(string.Empty, Vector3.zero, isMyCard);
        }

        yield return new WaitForSeconds(2f);

        txt_sum_score.gameObject.SetActive(false);
        player.ShowCardType(string.Empty, Vector3.zero, isMyCard);

        // For the local player, resets the per-row scores and calls SetActiveCardHand on the view.
        if (MauBinhViewScript.instance != null && isMyCard)
        {
            MauBinhViewScript.instance.ShowChiScore(0, 0, 0, true);
            MauBinhViewScript.instance.SetActiveCardHand();
        }
    }

    /// <summary>
    /// After 1 s, restores full scale and tweens rows into their layout positions over 0.6, 0.4 and
    /// 0.2 s for rows 0, 1 and 2. The callback is invoked right after the tweens start rather than
    /// when they end.
    /// </summary>
    IEnumerator dealHandsRoutine(int[] cardIndexs, int[] cardIndexs2, int[] cardIndexs3, bool isMyCard, UnityAction callback = null)
    {
        yield return new WaitForSeconds(1);

        try
        {
            Vector3 po;
            for (int i = 0; i < arrayCard.Length; i++)
            {
                int cardCount = 3;
                if (i > 0)
                {
                    cardCount = 5;
                }

                po = arrayCard[i].transform.localPosition;
                arrayCard[i].transform.localScale = Vector3.one;
                if (isMyCard)
                {
                    arrayCard[i].MaxWidth = cardCount * AOFFSET;
                    po.y = positionYCard[i];
                }
                else
                {
                    arrayCard[i].MaxWidth = cardCount * 40f;
                    po.y = positionYWaitCard[i] + (i != arrayCard.Length - 1 ? 60 - i * 30 : 0);
                }

                arrayCard[i].transform.DOLocalMove(po, 0.6f - i * 0.2f);
            }

            if (isMyCard)
            {
                arrayCard[0].UpdateCardsAndVisibility(cardIndexs, true);
                arrayCard[1].UpdateCardsAndVisibility(cardIndexs2, true);
                arrayCard[2].UpdateCardsAndVisibility(cardIndexs3, true);
            }
            else
            {
                // Other seats never get their real ids here; every slot is filled with id 53.
                arrayCard[0].UpdateCardsAndVisibility(new int[] { 53, 53, 53 }, true);
                arrayCard[1].UpdateCardsAndVisibility(new int[] { 53, 53, 53, 53, 53 }, true);
                arrayCard[2].UpdateCardsAndVisibility(new int[] { 53, 53, 53, 53, 53 }, true);
            }

            if (callback != null)
            {
                callback();
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    /// <summary>
    /// chr = 0==top; chr =1 ==middle;chr=2==bot
    /// </summary>
    void openCardCraftsmanship(int[] cardIndexs, int chr, bool arrange, int value1, int value2, int valueBig)
    {
        try
        {
            // The evaluator's result, cast to int, indexes GameConfig.HandRankNames for the label
            // shown below.
            int activeCardIndex = (int)CardHandEvaluator.EvaluateHand(cardIndexs);
            cardIndexs = CardHandEvaluator.SortGroupsByCountDescending(cardIndexs);

            // Every other row returns to scale 1 and to sibling index i, while the focused row
            // gets sibling index 4 so it draws on top at scale 1.2.
            for (int i = 0; i < arrayCard.Length; i++)
            {
                if (i != chr)
                {
                    arrayCard[i].transform.DOScale(1, .1f);
                    arrayCard[i].transform.SetSiblingIndex(i);
                }
            }

            arrayCard[chr].transform.SetSiblingIndex(4);
            arrayCard[chr].transform.DOScale(1.2f, .2f);
            Vector3 po = arrayCard[chr].transform.localPosition;


            // The label goes 40 above the row for the local player, who also hears the sound, and
            // 80 above for other seats.
            if (arrange)
            {
                po.y += 40;
                SoundControl.instance.PlaySound("sobai");

            }
            else
            {
                po.y += 80;
            }

            player.ShowCardType(GameConfig.HandRankNames[activeCardIndex], po, arrange);

            arrayCard[chr].UpdateCardsAndVisibility(cardIndexs, true);
            // Argument order changes here: value1 (row factor) becomes scoreSpecial, value2
            // (running sum) becomes sum, and valueBig (row bonus) becomes score.
            changeSumScore(value1, chr, value2, valueBig, arrange);
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    /// <summary>
    /// Tweens rows 1 and 2 to each other's Y and swaps their array entries, so later
    /// GetHandCardIds(1) reads the former bottom row. Row 0 is then moved to first sibling, ahead
    /// of the new row 1.
    /// </summary>
    public void SwapMiddleAndBackHands()
    {
        ArrayCard _tmp = arrayCard[1];
        float _move1 = arrayCard[1].transform.localPosition.y;
        float _move2 = arrayCard[2].transform.localPosition.y;

        arrayCard[2].transform.DOLocalMoveY(_move1, 0.2f);
        arrayCard[1].transform.DOLocalMoveY(_move2, 0.2f);
        arrayCard[1] = arrayCard[2];
        arrayCard[1].transform.SetAsFirstSibling();
        arrayCard[2] = _tmp;
        arrayCard[0].transform.SetAsFirstSibling();
    }

    /// <summary>
    /// The time argument is the peak scale, not a duration: the transform scales to it over 0.2 s,
    /// then back to 1 over 0.1 s, and only then is callback invoked, which lets ShowAllHands chain
    /// rows.
    /// </summary>
    void showEffectCombat(Transform _tm, float time = 1.1f, UnityAction callback = null)
    {
        _tm.transform.DOScale(time, 0.2f).OnComplete(() =>
        {
            _tm.transform.DOScale(1, 0.1f);
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Only the local player's per-row score display is updated, but the total text updates for
    /// every seat.
    /// </summary>
    void changeSumScore(int scoreSpecial, int chr, int sum, int score, bool isHuman)
    {
        if ((MauBinhViewScript.instance != null && isHuman))
        {
            MauBinhViewScript.instance.ShowChiScore(scoreSpecial, score, chr, false);
        }

        sumScore(sum, isHuman);
    }

    /// <summary>
    /// A negative sum keeps its own minus sign, while zero and positive values get "+" in orange,
    /// so -3 shows "-3" and 0 shows "+0".
    /// </summary>
    void sumScore(int sum, bool isHuman)
    {
        if (sum < 0)
        {
            txt_sum_score.DOText("<color=white>Tổng</color> <color=white>" + sum + "</color>", 0.2f);
        }
        else
        {
            txt_sum_score.DOText("<color=white>Tổng</color> <color=orange>+" + sum + "</color>", 0.2f);
        }

        Vector3 pos = txt_sum_score.transform.localPosition;
        // The text is placed at Y 100; other seats also get X 0 so it is centred over their rows.
        pos.y = AOFFSET;
        if (!isHuman)
        {
            pos.x = 0;
        }

        txt_sum_score.transform.localPosition = pos;
        txt_sum_score.gameObject.SetActive(true);
        showEffectCombat(txt_sum_score.transform);
    }

    /// <summary>
    /// Maps each card id to the world position it had before the current rotation.
    /// </summary>
    Dictionary<int, Vector3> CardPosList = new Dictionary<int, Vector3>();
    /// <summary>
    /// Cycles 1 to 7 across RotateHandCards calls and is passed by ref, so ArrangeHandByPriority
    /// may also change it.
    /// </summary>
    int count;
    /// <summary>
    /// Blocks new rotations until the tween of the last bottom-row card completes.
    /// </summary>
    bool IsLockPos;
    /// <summary>
    /// Xáo bài trên tay
    /// </summary>
    public void RotateHandCards()
    {
        if (IsLockPos)
        {
            return;
        }

        IsLockPos = true;
        CardPosList.Clear();
        int index=0;
        for (int i = 0; i < arrayCard.Length; i++)
        {
            index = 0;
            for (; index < arrayCard[i].listCardHand.Count; index++)
            {
                Card _card = arrayCard[i].GetCardAtIndex(index);
                Vector3 vector3 = _card.transform.position;
                // If an id appears twice, only its first position is kept.
                if (!CardPosList.ContainsKey(_card.id_Card))
                    CardPosList.Add(_card.id_Card, vector3);
            }
        }    

        // A count of 7 becomes 8 and wraps to 1, so the eighth call starts the cycle again.
        count++;
        if (count > 7)
        {
            count = 1;
        }
        int[] target = CardHandEvaluator.ArrangeHandByPriority(GetAllCardIds(),ref count);
        index = 0;
        // Each slot takes its new id, jumps to where that id was sitting, and tweens back to its
        // own slot, so cards appear to fly to their new places. Rows 1 and 2 read target from
        // offsets 3 and 8.
        for (; index < arrayCard[0].listCardHand.Count; index++)
        {
            Card _card = arrayCard[0].GetCardAtIndex(index);
            Vector3 vector3 = _card.transform.position;
            Vector3 vector4 = CardPosList[target[index]];
            _card.SetID_Card(target[index]);
            _card.transform.position = vector4;
            _card.transform.DOMove(vector3, .2f);
        }
        index = 0;
        for (; index < arrayCard[1].listCardHand.Count; index++)
        {
            Card _card = arrayCard[1].GetCardAtIndex(index);
            Vector3 vector3 = _card.transform.position;
            var p = target[3 + index];
            Vector3 vector4 = CardPosList[p];
            _card.SetID_Card(p);
            _card.transform.position = vector4;
            _card.transform.DOMove(vector3, .2f);
        }
        index = 0;
        for (; index < arrayCard[2].listCardHand.Count; index++)
        {
            Card _card = arrayCard[2].GetCardAtIndex(index);
            Vector3 vector3 = _card.transform.position;
            Vector3 vector4 = CardPosList[target[8 + index]];
            _card.SetID_Card(target[8 + index]);
            _card.transform.position = vector4;
            // Only the final bottom-row tween releases IsLockPos, after all other moves have
            // started.
            if (index >= arrayCard[2].listCardHand.Count - 1)
                _card.transform.DOMove(vector3, .2f).OnComplete(() =>
                {
                    IsLockPos = false;
                });
            else
                _card.transform.DOMove(vector3, .2f);
        }
    }
}
