/*
 * Runs the on-screen card rows for one seat in a card game: a hand row, the meld rows in
 * ArrayCardPhom and a discard row in ArrayCardFire, each an ArrayCard. A card moves between rows
 * in the same way each time. A slot is taken from the target row with GetAvailableCard and given
 * the card's id. It is placed at that row's next position, then MoveFrom runs from the source
 * card's position converted into the target row's local space, and the source card is cleared.
 * Shared state links the calls: cardPhomTaken picks the meld row DistributePhomCards fills,
 * currentCardPhom counts melds for GetNextStage, listPhomTaken decides which cards get
 * AnCard(true), and listHuyCard filters the final reveal. BeginDeal clears all of this state, so
 * it starts each round.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardTaLa : MonoBehaviour
{
    public ArrayCard ArrayCardHand;
    public ArrayCard[] ArrayCardPhom;
    public ArrayCard ArrayCardFire;
    /// <summary>
    /// Duration passed to every MoveFrom call here; the small values passed to LayoutHand are
    /// separate.
    /// </summary>
    private const float moveSpeed = 0.4f;
    /// <summary>
    /// Meld rows filled so far by DistributePhomCards, and the index of the next row it fills, so
    /// it must stay below ArrayCardPhom.Length when that method runs.
    /// </summary>
    private int cardPhomTaken;
    /// <summary>
    /// Counts MeldCard calls, first raised to at least cardPhomTaken; GetNextStage reads it and the
    /// opponent branch of MeldCard uses it as a meld row index.
    /// </summary>
    private int currentCardPhom;
    /// <summary>
    /// Ids marked with AnCard(true) when meld rows are rebuilt; MeldCard appends to it for the
    /// opponent, DistributePhomCards replaces it for the local player.
    /// </summary>
    private List<int> listPhomTaken = new List<int>();
    /// <summary>
    /// Grows with every DistributePhomCards call and is emptied only by BeginDeal; ArrangeHandCards
    /// leaves these ids out of the reveal.
    /// </summary>
    private List<int> listHuyCard = new List<int>();
    /// <summary>
    /// Snapshot of hand positions keyed by id, rebuilt on each SortHandCards call before ids are
    /// reassigned.
    /// </summary>
    private Dictionary<int, Vector3> dicCardPosition = new Dictionary<int, Vector3>();
    private int indexCardHand = 1;

    /// <summary>
    /// Gives every row its slot count, width and touch setting, then builds hidden slots and aligns
    /// each row. The hand has 10 slots, 600 wide and touchable when cardBig, otherwise 400 wide and
    /// not touchable. Each meld row has 10 small slots and the discard row has 4 at width 160.
    /// </summary>
    public void ApplyLayout(bool cardBig)
    {
        ArrayCardHand.CardCount = 10;
        if (cardBig)
        {
            ArrayCardHand.MaxWidth = 600f;
            ArrayCardHand.isSmall = false;
            ArrayCardHand.isTouched = true;
        }
        else
        {
            ArrayCardHand.MaxWidth = 400f;
            ArrayCardHand.isSmall = true;
            ArrayCardHand.isTouched = false;
        }
        ArrayCardHand.CreateHandHidden();
        ArrayCardHand.AlignHand();
        for (int i = 0; i < ArrayCardPhom.Length; i++)
        {
            ArrayCardPhom[i].CardCount = 10;
            ArrayCardPhom[i].MaxWidth = 400f;
            ArrayCardPhom[i].isSmall = true;
            ArrayCardPhom[i].isTouched = false;
            ArrayCardPhom[i].CreateHandHidden();
            ArrayCardPhom[i].AlignHand();
        }
        ArrayCardFire.CardCount = 4;
        ArrayCardFire.MaxWidth = 160f;
        ArrayCardFire.isSmall = true;
        ArrayCardFire.isTouched = false;
        ArrayCardFire.CreateHandHidden();
        ArrayCardFire.AlignHand();
    }

    /// <summary>
    /// With hideCardOther true nothing happens. Otherwise the hand is shown and the discard and
    /// meld rows are filled from the saved arrays, skipping a null array. cardPhom is read row by
    /// row, so it must not have more entries than ArrayCardPhom.
    /// </summary>
    public void RestoreCardState(int[] cardPush, int[][] cardPhom, bool hideCardOther = false)
    {
        if (!hideCardOther)
        {
            ArrayCardHand.CreateHandVisible();
            if (cardPush != null)
            {
                ArrayCardFire.UpdateCardsAndVisibility(cardPush, true);
            }
            if (cardPhom != null)
            {
                for (int i = 0; i < cardPhom.Length; i++)
                {
                    ArrayCardPhom[i].UpdateCardsAndVisibility(cardPhom[i], true);
                }
            }
        }
    }

    /// <summary>
    /// The hand's reset receives cardTaLA while the three meld rows and the discard row always get
    /// false; the counters and lists go back to their start values before dealing begins.
    /// </summary>
    public void BeginDeal(int[] cardHand, bool cardTaLA, UnityAction actionCallback = null)
    {
        ArrayCardHand.ResetCards(cardTaLA);
        ArrayCardPhom[0].ResetCards(false);
        ArrayCardPhom[1].ResetCards(false);
        ArrayCardPhom[2].ResetCards(false);
        ArrayCardFire.ResetCards(false);
        listPhomTaken.Clear();
        listHuyCard.Clear();
        indexCardHand = 1;
        cardPhomTaken = 0;
        currentCardPhom = 0;
        StartCoroutine(DealCard_IEnumerator(cardHand, cardTaLA, actionCallback));
    }

    private IEnumerator DealCard_IEnumerator(int[] cardHand, bool cardTaLA, UnityAction actionCallback = null)
    {
        // DealCards is deferred to the end of the current frame instead of running in the same
        // call as the ResetCards calls above.
        yield return new WaitForEndOfFrame();
        ArrayCardHand.DealCards(cardHand, cardTaLA, actionCallback);
    }

    /// <summary>
    /// For the local player the card is found by id and the method returns quietly if it isn't in
    /// the hand. For the opponent a hand slot is taken with GetAvailableCard instead, and only its
    /// position is used as the flight start before it is cleared.
    /// </summary>
    public void PlayCardToFire(int idCardPush, bool isCardMe)
    {
        if (isCardMe)
        {
            var card = ArrayCardHand.FindCardById(idCardPush);
            if (card == null)
            {
                return;
            }
            var cardMove = GetAvailableCard(ArrayCardFire);
            cardMove.SetID_Card(idCardPush);
            cardMove.transform.localPosition = ArrayCardFire.GetNextCardPosition();
            // The hand card's world position, turned into the discard row's local space, is the
            // point MoveFrom starts from.
            var posMove = ArrayCardFire.transform.InverseTransformPoint(card.transform.position);
            StartCoroutine(cardMove.MoveFrom(posMove, moveSpeed, 0f, delegate ()
            {
                ArrayCardFire.LayoutHand(true, 0.2f);
            }));
            // posMove already holds the start point as a Vector3 value, so clearing the hand card
            // here leaves the running flight unaffected.
            card.ResetCard(false);
            ArrayCardHand.LayoutHand(true, 0.05f);
        }
        else
        {
            var cardUse = GetAvailableCard(ArrayCardHand);
            var cardMove = GetAvailableCard(ArrayCardFire);
            cardMove.SetID_Card(idCardPush);
            cardMove.transform.localPosition = ArrayCardFire.GetNextCardPosition();
            var posMove = ArrayCardFire.transform.InverseTransformPoint(cardUse.transform.position);
            StartCoroutine(cardMove.MoveFrom(posMove, moveSpeed, 0f, delegate ()
            {
                ArrayCardFire.LayoutHand(true, 0.2f);
            }));
            cardUse.ResetCard(false);
        }
    }

    public void MeldCard(int cardID, bool isCardMe, Card idex, UnityAction callback = null)
    {
        // Melds must follow rows already filled by DistributePhomCards. With cardPhomTaken 1 and
        // currentCardPhom 0, this raises it to 1, an opponent card lands in meld row 1, and the
        // increment at the end leaves currentCardPhom at 2.
        if (currentCardPhom < cardPhomTaken)
        {
            currentCardPhom = cardPhomTaken;
        }

        // The local player's card goes into the own hand row, is marked, moved and then the
        // callback runs. The opponent's card goes into a meld row and its id is logged in
        // listPhomTaken, and callback is not called on that path.
        if (isCardMe)
        {
            var cardIndex = idex;
            var cardMove = GetAvailableCard(ArrayCardHand);
            cardMove.transform.localPosition = ArrayCardHand.GetNextCardPosition();
            cardMove.ResetCard(false, true);
            cardMove.SetID_Card(cardID);
            var posMove = ArrayCardHand.transform.InverseTransformPoint(cardIndex.transform.position);
            cardIndex.ResetCard(false);
            StartCoroutine(cardMove.MoveFrom(posMove, moveSpeed, 0f, delegate ()
            {
                cardMove.isCardAnnnnn = true;
                cardMove.AnCard(true);
                var card_phom_other = new Card();
                card_phom_other = cardMove;
                // Removing and re-adding the same reference puts the card last in listCardHand
                // before the relayout.
                ArrayCardHand.listCardHand.Remove(cardMove);
                ArrayCardHand.listCardHand.Add(card_phom_other);
                ArrayCardHand.LayoutHand(true, 0.2f);
                indexCardHand = 1;
                if (callback != null)
                {
                    callback();
                }
            }));
        }
        else
        {
            var cardPhom = ArrayCardPhom[currentCardPhom];
            var cardMove = GetAvailableCard(cardPhom);
            cardMove.transform.localPosition = cardPhom.GetNextCardPosition();
            cardMove.SetID_Card(cardID);
            var posMove = cardPhom.transform.InverseTransformPoint(idex.transform.position);
            idex.ResetCard(false);
            StartCoroutine(cardMove.MoveFrom(posMove, moveSpeed, 0f, delegate ()
            {
                cardMove.isCardAnnnnn = true;
                cardMove.AnCard(true);
                cardPhom.LayoutHand(true, 0.05f);
            }));
            listPhomTaken.Add(cardID);
        }
        currentCardPhom++;
    }

    /// <summary>
    /// Three or more discards give 4 at once. Otherwise the count of melds decides: 0 gives 1, 1
    /// gives 2, more gives 4. Example: two discards and currentCardPhom 1 give 2.
    /// </summary>
    public int GetNextStage()
    {
        int cardTaLa = CountFireSelections();
        if (cardTaLa >= 3)
            return 4;

        if (currentCardPhom == 0)
            return 1;
        if (currentCardPhom == 1)
            return 2;
        return 4;
    }

    /// <summary>
    /// The local player's slot gets the real id at the hand's next position. The opponent's slot
    /// gets id 53 at local zero. Both fly from vtPosCenter. Only the local card is flagged, made
    /// interactable, moved last in the list and laid out on arrival, while actionCallback runs for
    /// both.
    /// </summary>
    public void DrawCardToHand(int cardID, bool isCardMe, UnityAction actionCallback = null)
    {
        var cardMove = GetAvailableCard(ArrayCardHand);

        if (isCardMe)
        {
            cardMove.SetID_Card(cardID);
            cardMove.transform.localPosition = ArrayCardHand.GetNextCardPosition();

        }
        else
        {
            cardMove.SetID_Card(53);
            cardMove.transform.localPosition = Vector3.zero;
        }

        // vtPosCenter is used as a world point and converted into hand-local space for the flight
        // start.
        var posMove = ArrayCardHand.transform.InverseTransformPoint(ArrayCardHand.vtPosCenter);

        StartCoroutine(cardMove.MoveFrom(posMove, moveSpeed, 0f, delegate ()
        {
            if (isCardMe)
            {
                cardMove.ResetCard(true, true);
                ArrayCardHand.SetCardsInteractable(true, false);
                var card_phom_other = new Card();
                card_phom_other = cardMove;
                ArrayCardHand.listCardHand.Remove(cardMove);
                ArrayCardHand.listCardHand.Add(card_phom_other);
                ArrayCardHand.LayoutHand(true, 0.2f);
                indexCardHand = 1;
            }
            if (actionCallback != null)
            {
                actionCallback();
            }
        }));

    }

    /// <summary>
    /// Copies a card from another seat's discard row, found through playerView, into this seat's
    /// discard row and clears the source. The source card is used without a null check, so idCard
    /// must be in that row. actionCallback is handed straight to MoveFrom.
    /// </summary>
    public void TakeFireCard(int idCard, PlayerViewTaLa playerView, UnityAction actionCallback = null)
    {
        var cardRemove = playerView.cardTaLaManager.ArrayCardFire.FindCardById(idCard);
        var cardMove = GetAvailableCard(ArrayCardFire);
        cardMove.SetID_Card(cardRemove.id_Card);
        var posMove = ArrayCardFire.transform.InverseTransformPoint(cardRemove.transform.position);
        StartCoroutine(cardMove.MoveFrom(posMove, moveSpeed, 0f, actionCallback));
        cardRemove.ResetCard(false);
    }

    /// <summary>
    /// The coroutine places one card every 0.2 seconds, so the moves continue after this call
    /// returns.
    /// </summary>
    public void ApplyOpponentMelds(int[] listCardHuy, PlayerViewTaLa playerView, bool isCardMe)
    {
        StartCoroutine(HuyCardToPlayer_IEnumerator(listCardHuy, playerView, isCardMe));
    }

    private IEnumerator HuyCardToPlayer_IEnumerator(int[] listCardHuy, PlayerViewTaLa playerView, bool isCardMe)
    {
        // Seeds the test set with ids already shown in meld row 0. Each new id is tried there, and
        // if MeldFinder.IsMeld rejects the set it is taken back out and the card goes to row 1.
        // Example: if the new id does not fit, row 0's set stays as it was for the next id.
        var listCardPhom = new List<int>();
        for (int i = 0; i < ArrayCardPhom[0].listCardHand.Count; i++)
        {
            Card card = ArrayCardPhom[0].listCardHand[i];
            if (card.isBatHayChua)
            {
                listCardPhom.Add(card.id_Card);
            }
        }
        for (int i = 0; i < listCardHuy.Length; i++)
        {
            listCardPhom.Add(listCardHuy[i]);
            Card cardUse = null;
            // The local player's source is the real card with that id in playerView's hand. For
            // the opponent any free slot is taken and cleared, and the flight starts from the hand
            // row's own position instead of that slot's.
            if (isCardMe)
            {
                cardUse = playerView.cardTaLaManager.ArrayCardHand.FindCardById(listCardHuy[i]);
            }
            else
            {
                cardUse = playerView.cardTaLaManager.GetAvailableCard(playerView.cardTaLaManager.ArrayCardHand);
            }

            cardUse.ResetCard(false, true);
            cardUse.ResetCard(false);
            int indexCardPhom = 0;
            if (!MeldFinder.IsMeld(listCardPhom.ToArray()))
            {
                listCardPhom.Remove(listCardHuy[i]);
                indexCardPhom = 1;
            }
            var cardPhom = ArrayCardPhom[indexCardPhom];
            var cardMove = GetAvailableCard(cardPhom);
            cardMove.transform.localPosition = cardPhom.GetNextCardPosition();
            // showUp is false during the flight only when isCardMe, and it is set true on arrival
            // in every case.
            cardMove.showUp = !isCardMe;
            cardMove.SetID_Card(listCardHuy[i]);
            var posMove = cardPhom.transform.InverseTransformPoint(isCardMe ? cardUse.transform.position : playerView.cardTaLaManager.ArrayCardHand.transform.position);
            StartCoroutine(cardMove.MoveFrom(posMove, moveSpeed, 0, delegate ()
            {
                cardPhom.LayoutHand(true, 0.05f);
                cardMove.showUp = true;
                // Runs after the row's relayout and re-sorts that row by rank.
                ArrangeCardTaLa(cardPhom);
            }));
            yield return new WaitForSeconds(0.2f);
        }
        // Waits another 0.2 seconds after the last card, then lays out the local player's hand
        // again.
        if (isCardMe)
        {
            yield return new WaitForSeconds(0.2F);
            playerView.cardTaLaManager.ArrayCardHand.LayoutHand(true, 0.05f);
        }
    }

    private void ArrangeCardTaLa(ArrayCard cardPhom)
    {
        // Sorts the shown ids by MeldFinder.GetRank ascending and writes them back from slot 0.
        // Example: shown slots 1 and 3 holding ranks 9 and 4 become slot 0 with rank 4 and slot 1
        // with rank 9. Ids in listPhomTaken get AnCard(true).
        List<int> arrCardPhom = new List<int>();
        for (int i = 0; i < cardPhom.listCardHand.Count; i++)
        {
            Card card = cardPhom.listCardHand[i];
            if (card.isBatHayChua)
            {
                arrCardPhom.Add(card.id_Card);
            }
        }
        // Only the occupied slots are re-filled, in rank order. The slots past the count only have
        // their marks cleared and stay empty.
        int[] arrangeCardPhom = arrCardPhom.OrderBy(MeldFinder.GetRank).ToArray();
        for (int i = 0; i < cardPhom.listCardHand.Count; i++)
        {
            Card card = cardPhom.listCardHand[i];
            card.ResetCard(false, true);
            if (i < arrangeCardPhom.Length)
            {
                card.SetID_Card(arrangeCardPhom[i]);
                if (listPhomTaken.Contains(arrangeCardPhom[i]))
                {
                    card.AnCard(true);
                }
            }
        }
    }

    public void ArrangeHandCards(int[] sellCard)
    {
        // Except also drops repeats within sellCard: {5,5,9} with listHuyCard {9} reveals only
        // {5}. The discard row is hidden afterwards.
        ArrayCardHand.SetCardsInteractable(false, true);
        int[] result = sellCard.Except(listHuyCard).ToArray<int>();
        ArrayCardHand.RevealCardsTweened(result, 0.1F);
        ArrayCardFire.SetActiveCardHand(false);
    }

    /// <summary>
    /// Rebuilds hidden slots in all five rows but, unlike BeginDeal, leaves the counters and id
    /// lists untouched.
    /// </summary>
    public void ResetCardViews()
    {
        ArrayCardHand.CreateHandHidden();
        ArrayCardFire.CreateHandHidden();
        ArrayCardPhom[0].CreateHandHidden();
        ArrayCardPhom[1].CreateHandHidden();
        ArrayCardPhom[2].CreateHandHidden();
    }

    public void DistributePhomCards(int[] idCardHuy, bool isCardMe, List<int> arrCardPhom)
    {
        // Fills meld row cardPhomTaken from slot 0 with idCardHuy and clears its other slots. Ids
        // past the row's slot count are not placed. An empty idCardHuy clears the whole row, and
        // cardPhomTaken still advances at the end.
        listHuyCard.AddRange(idCardHuy);
        if (isCardMe)
        {
            var cardPhom = ArrayCardPhom[cardPhomTaken];
            // Only the local player replaces listPhomTaken with arrCardPhom; the opponent branch
            // ignores arrCardPhom.
            listPhomTaken.Clear();
            listPhomTaken.AddRange(arrCardPhom);
            for (int i = 0; i < cardPhom.listCardHand.Count; i++)
            {
                Card card = cardPhom.listCardHand[i];
                card.ResetCard(false, true);
                if (i < idCardHuy.Length)
                {
                    // The hand card is used without a null check, so every id in idCardHuy must be
                    // in the local hand.
                    var cardHand = ArrayCardHand.FindCardById(idCardHuy[i]);
                    card.transform.localPosition = cardPhom.GetNextCardPosition();
                    card.SetID_Card(cardHand.id_Card);
                    var posMove = cardPhom.transform.InverseTransformPoint(cardHand.transform.position);
                    cardHand.ResetCard(false);
                    // Only the last card's flight gets a callback, which lays out the meld row and
                    // the hand once after it lands.
                    if (i < idCardHuy.Length - 1)
                    {
                        StartCoroutine(card.MoveFrom(posMove, moveSpeed, 0, null));
                    }
                    else
                    {
                        StartCoroutine(card.MoveFrom(posMove, moveSpeed, 0, delegate ()
                        {
                            cardPhom.LayoutHand(true, 0.05F);
                            ArrayCardHand.LayoutHand(true, 0.05F);
                        }));
                    }
                    if (listPhomTaken.Contains(card.id_Card))
                    {
                        card.AnCard(true);
                    }
                }
                else
                {
                    card.ResetCard(false);
                }
            }
        }
        else
        {
            var cardPhom = ArrayCardPhom[cardPhomTaken];
            for (int i = 0; i < cardPhom.listCardHand.Count; i++)
            {
                Card card = cardPhom.listCardHand[i];
                card.ResetCard(false, true);
                if (i < idCardHuy.Length)
                {
                    card.transform.localPosition = cardPhom.GetNextCardPosition();
                    card.SetID_Card(idCardHuy[i]);
                    // Opponent cards all start from the hand row's own position, since no matching
                    // hand card is looked up.
                    var posMove = cardPhom.transform.InverseTransformPoint(ArrayCardHand.transform.position);
                    if (i == idCardHuy.Length - 1)
                    {
                        StartCoroutine(card.MoveFrom(posMove, moveSpeed, 0, delegate ()
                        {
                            cardPhom.LayoutHand(true, 0.05F);
                        }));
                    }
                    else
                    {
                        StartCoroutine(card.MoveFrom(posMove, moveSpeed, 0, null));
                    }
                    if (listPhomTaken.Contains(card.id_Card))
                    {
                        card.AnCard(true);
                    }
                }
                else
                {
                    card.ResetCard(false);
                }
            }
        }
        cardPhomTaken++;
    }

    public void SortHandCards(List<int> listPhomTaken)
    {
        // Positions are stored for every hand slot, shown or not, and when ids repeat the first
        // slot wins.
        dicCardPosition.Clear();
        List<int> cardPhom = new List<int>();
        for (int i = 0; i < ArrayCardHand.listCardHand.Count; i++)
        {
            Card card = ArrayCardHand.listCardHand[i];
            if (card.isBatHayChua)
            {
                cardPhom.Add(card.id_Card);
            }
            Vector3 cardPos = card.transform.localPosition;
            if (!dicCardPosition.ContainsKey(card.id_Card))
            {
                dicCardPosition.Add(card.id_Card, cardPos);
            }
        }
        // ArrangeHand takes indexCardHand by ref and may change it. MeldCard and DrawCardToHand
        // set it back to 1, so the sort order starts fresh after each draw or meld.
        int[] cardSort = MeldFinder.ArrangeHand(cardPhom.ToArray(), listPhomTaken, ref indexCardHand);
        // Slot r takes the r-th sorted id, jumps to where that id sat before and slides on x back
        // to its own slot x over 0.2 seconds, so cards appear to move into order. Marks come from
        // the parameter listPhomTaken, which hides the field of the same name.
        for (int r = 0; r < ArrayCardHand.listCardHand.Count; r++)
        {
            Card card = ArrayCardHand.listCardHand[r];
            if (r < cardSort.Length)
            {
                card.ResetCard(true);
                card.ResetCard(true, true);
                Vector3 localPosHelp = card.transform.localPosition;
                // Lookup by sorted id. This needs every id returned by ArrangeHand to be among
                // the selected hand ids gathered above, or the indexer throws
                // KeyNotFoundException.
                Vector3 worldPosHelp = dicCardPosition[cardSort[r]];
                card.SetID_Card(cardSort[r]);
                if (listPhomTaken.Contains(card.id_Card))
                {
                    card.isCardAnnnnn = true;
                    card.AnCard(true);
                }
                else
                {
                    card.isCardAnnnnn = false;
                    card.AnCard(false);
                }
                card.transform.localPosition = worldPosHelp;
                card.transform.DOLocalMoveX(localPosHelp.x, 0.2f);
                // Keeps the draw order of the hand's children the same as the sorted list order.
                card.transform.SetSiblingIndex(r);
            }
            else
            {
                // Slots past the sorted count are cleared.
                card.ResetCard(false);
            }
        }
        StartCoroutine(ArrayCardHand_IEnumator());
    }

    private IEnumerator ArrayCardHand_IEnumator()
    {
        // 0.21 seconds lets the 0.2-second DOLocalMoveX slides finish before the hand is laid out
        // again.
        yield return new WaitForSeconds(0.21f);
        ArrayCardHand.LayoutHand(true, 0.05f);
    }

    /// <summary>
    /// First tries a slot without isBatHayChua, then a slot holding id 53, and only then adds a new
    /// slot, so a full row grows.
    /// </summary>
    public Card GetAvailableCard(ArrayCard cardArray)
    {
        for (int i = 0; i < cardArray.listCardHand.Count; i++)
        {
            Card card = cardArray.listCardHand[i];
            if (!card.isBatHayChua)
            {
                return card;
            }
        }

        for (int i = 0; i < cardArray.listCardHand.Count; i++)
        {
            Card card = cardArray.listCardHand[i];
            if (card.id_Card == 53)
            {
                return card;
            }
        }

        return cardArray.AddCard();
    }

    public int[] GetSelectedHandIds()
    {
        // Collects ids of hand slots with isBatHayChua in list order, or returns an empty array if
        // there are none.
        List<int> cardOder = new List<int>();
        for (int i = 0; i < ArrayCardHand.listCardHand.Count; i++)
        {
            Card card = ArrayCardHand.listCardHand[i];
            if (card.isBatHayChua)
            {
                cardOder.Add(card.id_Card);
            }
        }
        return cardOder.ToArray();
    }

    public void ExpandHand()
    {
        ArrayCardHand.SetCardsFlipped(true);
    }
    public void RefreshHandLayout()
    {
        ArrayCardHand.LayoutHand(true, 0.05f);
    }
    public void SetActiveCardHand()
    {
        // Calls SetActiveCardHand(false) on the hand, meld rows 0 to 2 and the discard row.
        ArrayCardHand.SetActiveCardHand(false);
        ArrayCardPhom[0].SetActiveCardHand(false);
        ArrayCardPhom[1].SetActiveCardHand(false);
        ArrayCardPhom[2].SetActiveCardHand(false);
        ArrayCardFire.SetActiveCardHand(false);
    }

    /// <summary>
    /// Sets the anchors and snaps the rows, centering the hand only when optInt is 0. optInt then
    /// picks a fixed offset preset that overwrites x and y set by the snap: 0 Phom, 1
    /// Left_Right(true), 2 NanCenter, 3 Left_Right(false). Any other value keeps the snapped
    /// positions.
    /// </summary>
    public void ApplyAlignment(CardAlignment anchor_Hand, CardAlignment anchor_phom, CardAlignment anchor_fire, int optInt)
    {
        ArrayCardHand.align_Anchor = anchor_Hand;
        if (optInt == 0)
        {
            ArrayCardHand.PositionAtCenter();
        }
        else
        {
            ArrayCardHand.SnapToAnchor();
        }
        for (int i = 0; i < ArrayCardPhom.Length; i++)
        {
            ArrayCardPhom[i].align_Anchor = anchor_phom;
            ArrayCardPhom[i].SnapToAnchor();
        }
        ArrayCardFire.align_Anchor = anchor_fire;
        ArrayCardFire.SnapToAnchor();
        switch (optInt)
        {
            case 0:
                Phom();
                break;
            case 1:
                Left_Right(true);
                break;
            case 2:
                NanCenter();
                break;
            case 3:
                Left_Right(false);
                break;
        }
    }

    /// <summary>
    /// Meld rows at x −230 with y −40, 0 and 40. The discard row keeps its x and moves to y 150,
    /// and z is kept throughout.
    /// </summary>
    void Phom()
    {
        Vector3 a = ArrayCardPhom[0].gameObject.transform.localPosition;
        a.x = -230f;
        a.y = -40;
        ArrayCardPhom[0].gameObject.transform.localPosition = a;
        a.y = 0;
        ArrayCardPhom[1].gameObject.transform.localPosition = a;
        a.y = 40;
        ArrayCardPhom[2].gameObject.transform.localPosition = a;

        a = ArrayCardFire.gameObject.transform.localPosition;
        a.y = 150;
        ArrayCardFire.gameObject.transform.localPosition = a;
    }
    /// <summary>
    /// Meld rows at x 70 when isPause, else −60, with y 110, 150 and 190. The discard row sits at y
    /// 0 on the opposite side, x −180 or 180.
    /// </summary>
    void Left_Right(bool isPause)
    {
        Vector3 a = ArrayCardPhom[0].gameObject.transform.localPosition;
        a.x = isPause ? 70 : -60;
        a.y = 110;
        ArrayCardPhom[0].gameObject.transform.localPosition = a;
        a.y = 150;
        ArrayCardPhom[1].gameObject.transform.localPosition = a;
        a.y = 190;
        ArrayCardPhom[2].gameObject.transform.localPosition = a;

        a = ArrayCardFire.gameObject.transform.localPosition;
        a.x = isPause ? -180 : 180;
        a.y = 0;
        ArrayCardFire.gameObject.transform.localPosition = a;
    }
    /// <summary>
    /// Meld rows at x −110 with y −40, 0 and 40; the discard row at x 0, y −150.
    /// </summary>
    void NanCenter()
    {
        Vector3 a = ArrayCardPhom[0].gameObject.transform.localPosition;
        a.x = -110;
        a.y = -40f;
        ArrayCardPhom[0].gameObject.transform.localPosition = a;
        a.y = 0;
        ArrayCardPhom[1].gameObject.transform.localPosition = a;
        a.y = 40;
        ArrayCardPhom[2].gameObject.transform.localPosition = a;

        a = ArrayCardFire.gameObject.transform.localPosition;
        a.x = 0;
        a.y = -150f;
        ArrayCardFire.gameObject.transform.localPosition = a;
    }
    /// <summary>
    /// Same scan as GetSelectedHandIds but also requires isSelectCard.
    /// </summary>
    public int[] GetHighlightedHandIds()
    {
        List<int> listCardHand = new List<int>();
        for (int i = 0; i < ArrayCardHand.listCardHand.Count; i++)
        {
            Card card = ArrayCardHand.listCardHand[i];
            if (card.isBatHayChua && card.isSelectCard)
            {
                listCardHand.Add(card.id_Card);
            }
        }
        return listCardHand.ToArray();
    }

    public int CountFireSelections()
    {
        int count = 0;
        // Scans only the first CardCount slots through GetCardAtIndex. It counts those shown with
        // an id other than 53, and GetNextStage treats a count of 3 or more as its last stage.
        for (int i = 0; i < ArrayCardFire.CardCount; i++)
        {
            Card card = ArrayCardFire.GetCardAtIndex(i);
            if (card.id_Card != 53)
            {
                if (card.isBatHayChua)
                {
                    count += 1;
                }
            }
        }
        return count;
    }

    public void ApplyRemoteState(int[] cardHand, int[] cardTaBun, int[] cardChatHeo, int[] cardChatDoi)
    {
    }
}
