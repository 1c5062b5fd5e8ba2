/*
 * Turns arrays of card ids into card objects laid out in a row on this table, drawn from a pool
 * that this component owns. The three public deal methods share one setup loop: take a pooled
 * card, parent it to this transform at the origin with a random tilt, set its flags and id, then
 * hand the batch to a layout or animation step. Every deal path ends in setPositionCard, which
 * centres the batch horizontally. ResetAllCards and DeactivateAllCards mark pooled cards so
 * getCardFromPool can hand them out again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using DG.Tweening;

public class CardTableManager : MonoBehaviour
{
    /// <summary>
    /// Pool size past which getCardFromPool tries to reuse cards instead of always instantiating.
    /// </summary>
    private const int MAX_CARD = 20;
    /// <summary>
    /// Every card this manager has instantiated; entries are reused, not removed.
    /// </summary>
    private List<Card> lstCard = new List<Card>();

    /// <summary>
    /// Cards start at zero scale and an animation is started from the target's position, unless the
    /// card prefab is unset, in which case nothing is dealt.
    /// </summary>
    public void DealCardsFromSource(int[] arrayCard, Transform target)
    {
        if (PopupAndLoadingScript.instance.objCard != null)
        {
            Card[] arrayTmp = new Card[arrayCard.Length];
            for (int i = 0; i < arrayCard.Length; i++)
            {
                GameObject go = getCardFromPool();
                go.transform.SetParent(transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.zero;
                // Random.Range with ints excludes the upper bound, so the tilt is -10 to 9
                // degrees.
                go.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-10, 10));
                go.transform.SetAsLastSibling();

                Card card = go.GetComponent<Card>();
                card.isTinLon         = true;
                card.showUp           = true;
                card.isTeen30         = false;
                card.SetID_Card(arrayCard[i]);
                arrayTmp[i]           = card;
            }
            PhatBaiBayLen(arrayTmp, target);
        }
    }

    /// <summary>
    /// Cards named in arrayCard are matched by id against arrVongBaiNan; the coroutine animates
    /// them out of that hand and calls action when done.
    /// </summary>
    public void DealCardsToHand(int[] arrayCard, ArrayCard arrVongBaiNan, UnityAction action)
    {
        if (PopupAndLoadingScript.instance.objCard != null)
        {
            Card[] arrayTmp = new Card[arrayCard.Length];
            for (int i = 0; i < arrayCard.Length; i++)
            {
                GameObject go = getCardFromPool();
                go.transform.SetParent(transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.zero;
                go.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-10, 10));
                go.transform.SetAsLastSibling();

                Card card = go.GetComponent<Card>();
                card.isTinLon = false;
                card.isTeen30 = false;
                card.showUp = true;
                card.SetID_Card(arrayCard[i]);
                arrayTmp[i]   = card;
            }
            StartCoroutine(BayTuCardHandRaGiuaBan(arrayTmp, arrVongBaiNan, action));
        }
    }

    /// <summary>
    /// Unlike the other deal paths, cards appear at full scale with no animation.
    /// </summary>
    public void DealCardsInRow(int[] arrayCard)
    {
        if (PopupAndLoadingScript.instance.objCard != null)
        {
            Card[] arrayTmp = new Card[arrayCard.Length];
            for (int i = 0; i < arrayCard.Length; i++)
            {
                GameObject go = getCardFromPool();
                go.transform.SetParent(transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-10, 10));
                go.transform.SetAsLastSibling();

                Card card = go.GetComponent<Card>();

                card.showUp = true;
                card.isTinLon = true;
                card.isTeen30 = false;
                card.SetID_Card(arrayCard[i]);
                arrayTmp[i] = card;
            }
            setPositionCard(arrayTmp);
        }
    }
    /// <summary>
    /// Centres the cards on x = 0, 50 units apart, all sharing one random height between -30 and
    /// 30. Even count 4: start -(2 - 0.5) * 50 = -75, giving -75, -25, 25, 75. Odd count 3: integer
    /// division gives 1, start -50, giving -50, 0, 50.
    /// </summary>
    private void setPositionCard(Card[] arrayCard)
    {
        float cardWidth = 50;
        float height = UnityEngine.Random.Range(-30.0f, 30.0f);
        if (arrayCard.Length % 2 == 0)
        {
            for (int i = 0; i < arrayCard.Length; i++)
            {
                arrayCard[i].transform.localPosition = new Vector3(-(arrayCard.Length / 2 - 0.5f) * cardWidth + i * cardWidth, height, 0);
            }
        }
        else
        {
            for (int i = 0; i < arrayCard.Length; i++)
            {
                arrayCard[i].transform.localPosition = new Vector3(-((arrayCard.Length / 2) * cardWidth) + i * cardWidth, height, 0);
            }
        }
    }
    private void PhatBaiBayLen(Card[] arrayCard, Transform target)
    {
        // MoveFrom works in this table's local space, so the target's world position is converted
        // first.
        Vector3 targetLocalPos = transform.InverseTransformPoint(target.position);
        for (int i = 0; i < arrayCard.Length; i++)
        {
            StartCoroutine(arrayCard[i].MoveFrom(targetLocalPos, 0.2f));
        }
        setPositionCard(arrayCard);
    }

    IEnumerator BayTuCardHandRaGiuaBan(Card[] arrayCard, ArrayCard arrVongBaiNan, UnityEngine.Events.UnityAction action)
    {
        for (int i = 0; i < arrayCard.Length; i++)
        {
            // Cards with no match in the hand get no movement animation but are still laid out
            // below.
            Card finalCard = arrVongBaiNan.FindCardById(arrayCard[i].id_Card);
            if (finalCard != null)
            {
                Vector3 targetLocalPos = transform.InverseTransformPoint(finalCard.transform.position);
                StartCoroutine(arrayCard[i].MoveFrom(targetLocalPos, 0.2f));

                // The hand card shrinks over 0.1 s, then is hidden and restored to full scale so
                // it shows at normal size if shown again.
                finalCard.transform.DOScale(0, 0.1f).OnComplete(() => 
                {
                    finalCard.showUp = false;
                    finalCard.transform.localScale = Vector3.one;
                });
            }

        }
        setPositionCard(arrayCard);
        SoundControl.instance.PlaySound("danhbai");
        // The callback runs 0.2 s after the sound, matching the 0.2 s duration passed to MoveFrom.
        yield return new WaitForSeconds(0.2f);

        if (action != null)
        {
            action.Invoke();
        }
    }
    /// <summary>
    /// Setting id 53 makes every card eligible for the second reuse pass in getCardFromPool; any
    /// exception is logged rather than thrown.
    /// </summary>
    public void ResetAllCards()
    {
        try
        {
            for (int i = 0; i < lstCard.Count; i++)
            {
                lstCard[i].SetID_Card(53);
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
    }
    /// <summary>
    /// Inactive cards are the first choice for reuse in getCardFromPool.
    /// </summary>
    public void DeactivateAllCards()
    {
        for (int i = 0; i < lstCard.Count; i++)
        {
            lstCard[i].gameObject.SetActive(false);
            lstCard[i].transform.SetParent(null);
        }
    }

    /// <summary>
    /// Until the list holds more than MAX_CARD cards, every call instantiates. After that it
    /// returns the first inactive card, else the first card with id 53, else instantiates another.
    /// </summary>
    private GameObject getCardFromPool()
    {
        if (lstCard.Count > MAX_CARD)
        {
            for (int i = 0; i < lstCard.Count; i++)
            {
                if (!lstCard[i].gameObject.activeSelf)
                {
                    return lstCard[i].gameObject;
                }
            }

            for (int i = 0; i < lstCard.Count; i++)
			{
                if (lstCard[i].id_Card == 53)
                {
                    return lstCard[i].gameObject;
                }
			}

        }

        GameObject go = Instantiate(PopupAndLoadingScript.instance.objCard);
        // Every new card is recorded so it can be reused later.
        lstCard.Add(go.GetComponent<Card>());
        return go;
    }
}
