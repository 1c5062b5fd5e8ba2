/*
 * Classifies sets of card ids into hand kinds and picks cards either to answer the table or to
 * raise as a combination, all through static methods. Card ids map to a rank from 3 to 15 and a
 * suit, and cards are compared by the key rank*10+suit. The shared tableCards list holds the
 * combination on the table. ComputeResponse classifies it and gathers every hand card that could
 * take part in an answer. SelectCard reacts to a tap by setting isSelectCard on Card objects so a
 * matching combination is raised. Grouping helpers (GetRankGroups, FindConsecutiveGroups,
 * GetConsecutiveBlocks, SortByRank) feed both paths, and tableCards must be filled before either
 * entry point is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Các hàm cơ bản xác định loại bộ bài và chọn bài để đánh.
/// </summary>
public class DeckPlayRules
{
    /// <summary>
    /// Reused result buffer. ComputeResponse clears it at the start of each call and returns a copy
    /// made with ToArray, so callers never hold this list itself.
    /// </summary>
    private static List<int> responseCards = new List<int>();
    /// <summary>
    /// Cards currently on the table, shared by every entry point; an empty list means the player is
    /// leading. ComputeResponse sorts it in place, so its order can change after a call.
    /// </summary>
    public static List<int> tableCards = new List<int>();

    #region basic

    /// <summary>
    /// Gets the normal number card.
    /// </summary>
    /// <returns>The normal number card.</returns>
    /// <param name="cardId">Card id.</param>
    public static int GetRank(int cardId)
    {
        // Ids step through 13 ranks per block: id 1 gives 3, id 13 gives 15, and id 14 gives 3
        // again. Rank 15 is the highest and the one the code singles out: it is kept out of runs
        // and checked when it is on the table. Id 0, used as a taken marker elsewhere, gives rank
        // 2 (C# keeps the sign of -1 % 13), so it never matches a real card.
        int number = (cardId - 1) % 13 + 3;

        return number;
    }

    public static int GetSuit(int cardId)
    {
        // Each block of 13 consecutive ids is one suit: ids 1–13 give 1, 14–26 give 2, and 27
        // gives 3. Elsewhere it is combined as rank*10+suit, so id 26 (rank 15, suit 2) scores 152
        // and beats id 13 (rank 15, suit 1) at 151.
        return (cardId - 1) / 13 + 1;
    }

    /// <summary>
    /// Đây là hàm chính xác định ra loại.
    /// </summary>
    /// <returns>The type.</returns>
    /// <param name="cards">Cards.</param>
    public static HandKind ClassifyHand(int[] cards)
    {
        // Classification goes by card count first; only the 3, 4, 6, 8, 10 and 12 card cases look
        // at ranks at all.
        if (cards.Length == 1)
            return HandKind.Le;

        // Any two cards count as Doi; their ranks are not compared.
        if (cards.Length == 2)
            return HandKind.Doi;

        if (cards.Length == 3)
            return ClassifyThree(cards);

        if (cards.Length == 4)
            return ClassifyFour(cards);

        // Odd counts of 5 or more are taken as a straight without checking the ranks.
        if (cards.Length == 5 || cards.Length == 7 || cards.Length == 9 || cards.Length == 11)
            return HandKind.Sanh;


        if (cards.Length == 6)
            return ClassifySix(cards);

        if (cards.Length == 8)
            return ClassifyEight(cards);

        if (cards.Length == 10)
            return ClassifyTen(cards);

        if (cards.Length == 12)
            return ClassifyTwelve(cards);

        // Zero cards, or 13 or more, end here as None.
        return HandKind.None;
    }
    /// <summary>
    /// Only the first two ranks are compared. Equal means Xam; otherwise the three cards are taken
    /// as a straight.
    /// </summary>
    private static HandKind ClassifyThree(int[] cards)
    {
        if (GetRank(cards[0]) == GetRank(cards[1]))
            return HandKind.Xam;

        return HandKind.Sanh;
    }

    /// <summary>
    /// Xac dinh tu quy
    /// </summary>
    /// <returns>The type.</returns>
    /// <param name="cards">Cards.</param>
    private static HandKind ClassifyFour(int[] cards)
    {
        // Three matching ranks among the first three cards decide TuQuy; the fourth card is not
        // inspected.
        if (GetRank(cards[0]) == GetRank(cards[1]) && GetRank(cards[1]) == GetRank(cards[2]))
            return HandKind.TuQuy;

        return HandKind.Sanh;
    }

    /// <summary>
    /// Xac dinh ba doi thong
    /// </summary>
    /// <returns>The type.</returns>
    /// <param name="cards">Cards.</param>
    private static HandKind ClassifySix(int[] cards)
    {
        // The ranks are copied out and sorted so that equal ranks sit next to each other.
        int[] array = new int[cards.Length];
        for (int i = 0; i < cards.Length; i++)
        {
            array[i] = GetRank(cards[i]);
        }
        List<int> ranks = array.ToList();
        ranks.Sort();

        // Only the first four sorted entries are tested, after passing them through GetRank once
        // more. Two equal pairs one step apart give BaDoiThong; anything else is reported as Sanh.
        if (GetRank(ranks[0]) == GetRank(ranks[1]) && GetRank(ranks[2]) == GetRank(ranks[3])
            && GetRank(ranks[0]) + 1 == GetRank(ranks[2]))
            return HandKind.BaDoiThong;

        return HandKind.Sanh;
    }

    /// <summary>
    /// Eight cards reuse the six-card test, which looks only at the lowest four sorted ranks; a
    /// pass there is promoted to BonDoiThong.
    /// </summary>
    private static HandKind ClassifyEight(int[] cards)
    {
        if (ClassifySix(cards) == HandKind.BaDoiThong)
            return HandKind.BonDoiThong;
        return HandKind.Sanh;
    }

    /// <summary>
    /// Ten cards that pass the eight-card test are reported as None; anything else is a straight.
    /// </summary>
    private static HandKind ClassifyTen(int[] cards)
    {
        if (ClassifyEight(cards) == HandKind.BonDoiThong)
            return HandKind.None;

        return HandKind.Sanh;
    }

    private static HandKind ClassifyTwelve(int[] cards)
    {
        // Twelve cards are None when the ten-card test already gave None; otherwise the count
        // below decides.
        if (ClassifyTen(cards) == HandKind.None)
            return HandKind.None;

        // This sorts the raw card ids, not their ranks.
        List<int> sortedRanks = cards.ToList();
        sortedRanks.Sort();

        int allDifferentCard = 0;
        // Each TakeWhile counts how many cards at the front of the unsorted input equal the id at
        // an even index of the sorted list. It stops at the first mismatch, so each term is the
        // length of that leading run.
        allDifferentCard += cards.TakeWhile(c => c == sortedRanks[0]).ToArray().Length;
        allDifferentCard += cards.TakeWhile(c => c == sortedRanks[2]).ToArray().Length;
        allDifferentCard += cards.TakeWhile(c => c == sortedRanks[4]).ToArray().Length;
        allDifferentCard += cards.TakeWhile(c => c == sortedRanks[6]).ToArray().Length;
        allDifferentCard += cards.TakeWhile(c => c == sortedRanks[8]).ToArray().Length;
        allDifferentCard += cards.TakeWhile(c => c == sortedRanks[10]).ToArray().Length;

        // A total of exactly 6 gives None; any other total gives Sanh.
        if (allDifferentCard == 6)
            return HandKind.None;

        return HandKind.Sanh;
    }
    #endregion

    #region AI


    /// <summary>
    /// Get<see cref="int"/> array to play!
    /// </summary>
    /// <returns>The to play.</returns>
    /// <param name="hand">Hand.</param>
    public static int[] ComputeResponse(int[] hand)
    {
        try
        {
            // With nothing on the table there is nothing to answer, so null is returned rather
            // than an empty array; callers must handle both.
            if (tableCards.Count <= 0)
            {
                tableCards.Clear();
                return null;
            }

            // The shared buffer is emptied so that cards from an earlier call don't leak into this
            // result.
            responseCards.Clear();
            // Array.Sort reorders the caller's hand array in place, and tableCards.Sort reorders
            // the shared list by id. For an equal-rank table this puts the highest suit last,
            // which is the card the RespondTo helpers read.
            Array.Sort(hand);
            tableCards.Sort();

            HandKind handKind = HandKind.None;
            // The table's kind picks the answering helper. Each helper returns the union of every
            // hand card that could take part in a beating play, not one chosen play.
            handKind = ClassifyHand(tableCards.ToArray());

            switch (handKind)
            {
                case HandKind.Le:
                    List<int> singles = RespondToSingle(tableCards.ToArray(), hand);
                    if (singles != null)
                    {
                        responseCards.AddRange(singles);
                    }
                    break;
                case HandKind.Doi:
                    List<int> pairs = RespondToPair(tableCards.ToArray(), hand);
                    if (pairs != null)
                    {
                        responseCards.AddRange(pairs);
                    }
                    break;
                case HandKind.Sanh:
                    List<int> straights = RespondToStraight(tableCards.ToArray(), hand);
                    if (straights != null)
                    {
                        responseCards.AddRange(straights);
                    }
                    break;
                case HandKind.Xam:
                    List<int> triples = RespondToTriple(tableCards.ToArray(), hand);
                    if (triples != null)
                    {
                        responseCards.AddRange(triples);
                    }
                    break;
                case HandKind.BaDoiThong:
                    List<int> threePairs = RespondToThreePairs(tableCards.ToArray(), hand);
                    if (threePairs != null)
                    {
                        responseCards.AddRange(threePairs);
                    }
                    break;
                case HandKind.TuQuy:
                    List<int> fourOfAKind = RespondToFourOfAKind(tableCards.ToArray(), hand);
                    if (fourOfAKind != null)
                    {
                        responseCards.AddRange(fourOfAKind);
                    }
                    break;
                case HandKind.BonDoiThong:
                    List<int> fourPairs = RespondToFourPairs(tableCards.ToArray(), hand);
                    if (fourPairs != null)
                    {
                        responseCards.AddRange(fourPairs);
                    }
                    break;
                // None, an unrecognised table, leaves the buffer empty, so an empty array is
                // returned.
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            // A failure is logged, and whatever the buffer held at that point is still returned.
            Logger.LogException(e);
        }
        // ToArray gives a fresh array, so the caller doesn't share the static buffer.
        return responseCards.ToArray();
    }


    /// <summary>
    /// This runs when a card is tapped. It works out which cards to raise (isSelectCard) based on
    /// what is on the table. With an empty table the tap only toggles that one card.
    /// </summary>
    private static void ToggleSelection(int cardId, Card[] handCards)
    {
        try
        {
            // Nếu là lượt đi
            if (tableCards.Count <= 0)
            {
                // On a lead the tap just flips this one card's flag; no other card is touched.
                Card card = FindCard(cardId, handCards);
                card.isSelectCard = !card.isSelectCard;
                return;
            }

            //Check định đánh đôi
            for (int i = 0; i < handCards.Length; i++)
            {
                // Tapping a card that is already raised and isBatHayChua lowers it and stops, so a
                // second tap undoes the first.
                Card card = handCards[i];
                if (card.isSelectCard && card.id_Card == cardId && card.isBatHayChua)
                {
                    card.isSelectCard = false;
                    return;
                }
            }

            for (int i = 0; i < handCards.Length; i++)
            {
                Card card = handCards[i];
                // If another raised, playable card shares the tapped card's rank, the tapped card
                // joins that group instead of the selection being rebuilt. For example, with one 7
                // raised, tapping another 7 leaves both raised.
                if (card.isSelectCard && GetRank(card.id_Card) == GetRank(cardId) && card.isBatHayChua)
                {
                    Card card2 = FindCard(cardId, handCards);
                    card2.isSelectCard = true;
                    return;
                }
            }

            // Only cards that are not isDark and are isBatHayChua go to the selection helpers.
            // Combinations are built from that subset, and cards outside it keep their current
            // flags.
            List<Card> cardBlackList = new List<Card>();
            for (int i = 0; i < handCards.Length; i++)
            {
                if (!handCards[i].isDark && handCards[i].isBatHayChua)
                    cardBlackList.Add(handCards[i]);
            }
            HandKind handKind = HandKind.None;
            if (tableCards.Count > 0)
            {
                handKind = ClassifyHand(tableCards.ToArray());
            }

            switch (handKind)
            {
                case HandKind.Le:
                    // A single rank-15 card is on the table. A tapped card of another rank tries
                    // four of a kind, then four consecutive pairs, then three consecutive pairs;
                    // each later try runs only when the earlier one returned false.
                    if (GetRank(tableCards[0]) == 15)
                    {
                        // Chốt bài heo
                        if (GetRank(cardId) != 15)
                        {
                            bool danhTuQui = SelectFourOfAKind(cardId, cardBlackList.ToArray());
                            if (!danhTuQui)
                            {
                                danhTuQui = TrySelectFourPairs(cardId, cardBlackList.ToArray());
                                if (!danhTuQui)
                                {
                                    TrySelectThreePairs(cardId, cardBlackList.ToArray());
                                }
                            }
                        }
                        else
                        {
                            // Tapping another rank-15 card answers it with that single card.
                            SelectSingle(cardId, cardBlackList.ToArray());
                        }
                    }
                    else
                    {
                        SelectSingle(cardId, cardBlackList.ToArray());
                    }
                    break;
                case HandKind.Doi:
                    // A rank-15 pair is on the table. A rank-15 tap first tries a pair; if that
                    // fails, or the tap has another rank, four of a kind and then four consecutive
                    // pairs are tried.
                    if (GetRank(tableCards[0]) == 15)
                    {
                        // Chốt bài heo
                        bool danhTuQui = false;
                        if (GetRank(cardId) == 15)
                        {
                            danhTuQui = SelectPair(cardId, cardBlackList.ToArray());
                        }
                        if (!danhTuQui)
                        {
                            if (!SelectFourOfAKind(cardId, cardBlackList.ToArray()))
                            {
                                TrySelectFourPairs(cardId, cardBlackList.ToArray());
                            }
                        }
                    }
                    else
                    {
                        SelectPair(cardId, cardBlackList.ToArray());
                    }
                    break;
                case HandKind.Sanh:
                    // The table's card count is passed in so the straight built around the tap has
                    // the same length.
                    SelectStraight(cardId, cardBlackList.ToArray(), tableCards.Count);
                    break;
                case HandKind.Xam:
                    SelectTriple(cardId, cardBlackList.ToArray());
                    break;
                case HandKind.BaDoiThong:
                    // Three consecutive pairs on the table are met first with four of a kind, then
                    // with a run of three pairs.
                    if (!SelectFourOfAKind(cardId, cardBlackList.ToArray()))
                    {
                        TrySelectThreePairs(cardId, cardBlackList.ToArray());
                    }
                    break;
                case HandKind.TuQuy:
                    // Four of a kind on the table is tried with four of a kind first, then with
                    // four consecutive pairs.
                    if (!SelectFourOfAKind(cardId, cardBlackList.ToArray()))
                    {
                        TrySelectFourPairs(cardId, cardBlackList.ToArray());
                    }
                    break;
                case HandKind.BonDoiThong:
                    TrySelectFourPairs(cardId, cardBlackList.ToArray());
                    break;
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed; flags changed before the failure stay as they are.
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Nếu đánh vào lượt mình: check các tình huống ưu tiên
    /// </summary>
    /// <param name="cardId">Card id.</param>
    /// <param name="handCards">Hand cards.</param>
    private static void SelectOnOwnTurn(int cardId, Card[] handCards)
    {
        try
        {
            // Combinations are tried from strongest to weakest: four of a kind, four consecutive
            // pairs, three consecutive pairs, triple, pair and run. The first helper that returns
            // true ends the chain with its selection in place.
            bool danhTuQui = SelectFourOfAKind(cardId, handCards);
            if (!danhTuQui)
            {
                danhTuQui = TrySelectFourPairs(cardId, handCards);
                if (!danhTuQui)
                {
                    danhTuQui = TrySelectThreePairs(cardId, handCards);
                    if (!danhTuQui)
                    {
                        danhTuQui = SelectTriple(cardId, handCards);
                        if (!danhTuQui)
                        {
                            danhTuQui = SelectPair(cardId, handCards);
                            if (!danhTuQui)
                            {
                                danhTuQui = SelectConsecutiveRun(cardId, handCards);
                                if (!danhTuQui)
                                {
                                    // Reached only when every combination failed, so the tap
                                    // becomes a plain single.
                                    SelectSingle(cardId, handCards);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    private static void ClearSelection(Card[] handCards)
    {
        try
        {
            // Every card in the given array is reset. Helpers pass only the subset they work with,
            // so cards outside it are left alone.
            for (int i = 0; i < handCards.Length; i++)
            {
                handCards[i].isSelectCard = false;
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }   
    }
    #endregion

    #region Chuẩn bị
    /// <summary>
    /// Xac dinh co 5 bo bai trung nhau lien tiep
    /// </summary>
    /// <param name="hand">Hand.</param>
    public static bool HasRunOfFive(int[] hand)
    {
        // True when the hand holds five rank groups of two or more cards with consecutive ranks; a
        // step onto rank 15 doesn't count. For example, pairs of 3, 4, 5, 6 and 7 pass.
        List<int> list = FindConsecutiveGroups(hand, 5);
        if (list != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Xac dinh co dung 5 bo bai trung nhau
    /// </summary>
    /// <param name="hand">Hand.</param>
    public static bool HasFiveGroups(int[] hand)
    {
        // Counts distinct ranks held at least twice. A rank with three or four cards still counts
        // once, so four pairs plus a triple give 5.
        List<int[]> danhBaiTucQui = GetRankGroups(hand);
        if (danhBaiTucQui.Count == 5)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Xac dinh co dung 6 bo bai trung nhau
    /// </summary>
    /// <param name="hand">Hand.</param>
    public static bool HasSixGroups(int[] hand)
    {
        // The same group count as above, matched exactly against 6.
        List<int[]> danhBaiTucQui = GetRankGroups(hand);
        if (danhBaiTucQui.Count == 6)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Xac dinh la 2 doi heo
    /// </summary>
    /// <param name="cards">Cards.</param>
    public static bool StartsWithTwo(int[] cards)
    {
        // The list holds the cards of every rank held four or more times, in order of each rank's
        // first appearance in cards. Only the first such group is checked for rank 15.
        List<int> doiHeo = GetFourOfAKindCards(cards);
        if (doiHeo.Count > 0 && GetRank(doiHeo[0]) == 15)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Xac dinh co it nhat 3 bo tu ba la tro len
    /// </summary>
    /// <param name="cards">Cards.</param>
    public static bool HasThreeLongGroups(int[] cards)
    {
        List<int[]> listBoBaiTrung = GetRankGroups(cards);
        int boBaiTrungTon3 = 0;

        for (int i = 0; i < listBoBaiTrung.Count; i++)
        {
            // Ranks held three or four times are counted; three or more such ranks return true.
            if (listBoBaiTrung[i].Length >= 3)
                boBaiTrungTon3++;
        }
        if (boBaiTrungTon3 >= 3)
        {
            return true;
        }

        return false;
    }




    /// <summary>
    /// Lay ra nhung con bai trung nhau (gồm đôi trở lên)
    /// </summary>
    /// <param name="cards">Cards.</param>
    private static List<int[]> GetRankGroups(int[] cards)
    {
        // The input is cloned because TakeRankGroup zeroes out the cards it takes; the caller's
        // array stays unchanged.
        int[] cloneList = (int[])cards.Clone();

        List<int[]> groups = new List<int[]>();

        //Lấy ra bài trùng
        for (int i = 0; i < cloneList.Length; i++)
        {
            // A zero marks a card already placed in an earlier group, so each card lands in at
            // most one group. Groups appear in order of their first card's position: {1, 2, 14}
            // (ranks 3, 4, 3) yields [[1, 14]], and the lone 2 is dropped.
            if (cloneList[i] != 0)
            {
                int[] rs = TakeRankGroup(cloneList, cloneList[i], i);

                if (rs != null)
                    groups.Add(rs);
            }
        }
        return groups;
    }

    /// <summary>
    /// Lay ra cac la cung so voi la cho truoc, bat dau tu vi tri cho truoc.
    /// </summary>
    /// <param name="cards">Cards.</param>
    /// <param name="cardId">Card id.</param>
    /// <param name="startIndex">Start index.</param>
    private static int[] TakeRankGroup(int[] cards, int cardId, int startIndex)
    {
        List<int> squ = new List<int>();

        // Starting at startIndex misses nothing. Any earlier card of this rank would have started
        // the group itself and zeroed this one.
        for (int i = startIndex; i < cards.Length; i++)
        {
            if (GetRank(cardId) == GetRank(cards[i]) && cards[i] != 0)
            {
                squ.Add(cards[i]);
                // Zeroing here changes the caller's array. That is how GetRankGroups avoids
                // building the same group twice.
                cards[i] = 0;
            }
        }
        // Sorting by id puts the highest suit last within one rank. The RespondTo helpers read
        // array[array.Length - 1] for that reason.
        squ.Sort();
        // A rank held only once returns null, so singles never count as groups.
        if (squ.Count > 1)
            return squ.ToArray();

        return null;
    }
    #endregion





    #region đánh bài 

    private static List<int> RespondToSingle(int[] tableHand, int[] hand)
    {
        int number = GetRank(tableHand[0]);
        int color = GetSuit(tableHand[0]);
        // Key example: a table card of rank 10 and suit 2 scores 102. Every hand card scoring
        // above it is added, so the result lists all singles that beat it.
        int num = number * 10 + color;
        List<int> pair = new List<int>();

        //AI đánh
        for (int i = 0; i < hand.Length; i++)
        {
            int number2 = GetRank(hand[i]);
            int color2 = GetSuit(hand[i]);
            int num2 = number2 * 10 + color2;

            if (num2 > num)
            {
                pair.Add(hand[i]);
            }
        }

        // When the table card has rank 15, three consecutive pairs and four-of-a-kind groups are
        // added too, whatever their rank, skipping cards already listed.
        if (number == 15)
        {
            //Đánh ba đôi thông
            List<int> threePairs = FindConsecutiveGroups(hand, 3);
            if (threePairs != null)
            {
                for (int j = 0; j < threePairs.Count; j++)
                {
                    if (!pair.Contains(threePairs[j]))
                        pair.Add(threePairs[j]);
                }
            }

            //Đánh tứ quý
            List<int> fourOfAKind = GetFourOfAKindCards(hand);
            if (fourOfAKind != null)
            {
                for (int j = 0; j < fourOfAKind.Count; j++)
                {
                    if (!pair.Contains(fourOfAKind[j]))
                        pair.Add(fourOfAKind[j]);
                }
            }
        }
        return pair;
    }

    private static List<int> RespondToPair(int[] tableHand, int[] hand)
    {
        List<int> pair = new List<int>();
        // After the id sort in ComputeResponse, the last table card is the higher-suited card of
        // the pair, so its key is the one to beat.
        int num = GetRank(tableHand[tableHand.Length - 1]);
        int num3 = GetSuit(tableHand[tableHand.Length - 1]);
        int num4 = num * 10 + num3;

        List<int[]> groups = GetRankGroups(hand);

        //Đánh đôi
        for (int i = 0; i < groups.Count; i++)
        {
            int[] array = groups[i];
            // Each rank group is judged by its top card. A beating group is added whole, so a held
            // triple adds three cards to answer a pair.
            int num2 = GetRank(array[array.Length - 1]);
            int num5 = GetSuit(array[array.Length - 1]);
            int num6 = num2 * 10 + num5;
            if (num6 > num4)
            {
                for (int j = 0; j < array.Length; j++)
                {
                    pair.Add(array[j]);
                }
            }
        }

        // A rank-15 pair also lets in the lowest run of four consecutive pairs and every
        // four-of-a-kind, whatever their rank.
        if (num == 15)
        {
            List<int> fourPairs = FindConsecutiveGroups(hand, 4);
            List<int> fourOfAKind = GetFourOfAKindCards(hand);

            //Đánh bốn đôi thông
            if (fourPairs != null)
            {
                for (int j = 0; j < fourPairs.Count; j++)
                {
                    if (!pair.Contains(fourPairs[j]))
                        pair.Add(fourPairs[j]);
                }
            }

            //Đánh tứ quý
            if (fourOfAKind != null)
            {
                for (int j = 0; j < fourOfAKind.Count; j++)
                {
                    if (!pair.Contains(fourOfAKind[j]))
                        pair.Add(fourOfAKind[j]);
                }
            }
        }
        return pair;
    }

    private static List<int> RespondToTriple(int[] tableHand, int[] hand)
    {
        // So sánh càng to càng tốt.
        List<int> pair = new List<int>();
        int num = GetRank(tableHand[tableHand.Length - 1]);
        int num3 = GetSuit(tableHand[tableHand.Length - 1]);
        int num4 = num * 10 + num3;

        List<int[]> groups = GetRankGroups(hand);

        //Đánh 3
        for (int i = 0; i < groups.Count; i++)
        {
            int[] array = groups[i];
            // Only ranks held three or more times qualify. A four-card rank passes and adds all
            // four cards.
            if (array.Length >= 3)
            {
                int num2 = GetRank(array[array.Length - 1]);
                int num5 = GetSuit(array[array.Length - 1]);
                int num6 = num2 * 10 + num5;
                if (num6 > num4)
                {
                    for (int j = 0; j < array.Length; j++)
                    {
                        pair.Add(array[j]);
                    }
                }
            }
        }
        return pair;
    }

    private static List<int> RespondToFourOfAKind(int[] tableHand, int[] hand)
    {
        // So sánh càng to càng tốt.
        List<int> pair = new List<int>();
        int num = GetRank(tableHand[tableHand.Length - 1]);
        int num3 = GetSuit(tableHand[tableHand.Length - 1]);
        int num4 = num * 10 + num3;

        List<int[]> groups = GetRankGroups(hand);

        //Đánh tứ quý
        for (int i = 0; i < groups.Count; i++)
        {
            int[] array = groups[i];
            // Ranks held at least four times whose top card outscores the table's top card are
            // added whole.
            if (array.Length >= 4)
            {
                int num2 = GetRank(array[array.Length - 1]);
                int num5 = GetSuit(array[array.Length - 1]);
                int num6 = num2 * 10 + num5;
                if (num6 > num4)
                {
                    for (int j = 0; j < array.Length; j++)
                    {
                        pair.Add(array[j]);
                    }
                }
            }
        }
        return pair;
    }



    private static List<int> RespondToThreePairs(int[] tableHand, int[] hand)
    {
        List<int> pair = new List<int>();
        // The table is ordered by rank, so its last card belongs to the highest pair.
        int[] sortedTable = SortByRank(tableHand);
        int num = GetRank(sortedTable[sortedTable.Length - 1]);
        int num3 = GetSuit(sortedTable[sortedTable.Length - 1]);
        int num4 = num * 10 + num3;

        //Đánh ba đôi thông
        List<int> threePairs = FindConsecutiveGroups(hand, 3);
        if (threePairs != null)
        {
            // A run of three consecutive pairs whose top card beats the table is offered; trips in
            // the run don't make it stronger.
            if (GetRank(threePairs[threePairs.Count - 1]) * 10 + GetSuit(threePairs[threePairs.Count - 1]) > num4)
                for (int j = 0; j < threePairs.Count; j++)
                {
                    if (!pair.Contains(threePairs[j]))
                        pair.Add(threePairs[j]);
                }
        }

        //Đánh tứ quý
        List<int> fourOfAKind = GetFourOfAKindCards(hand);
        if (fourOfAKind != null)
        {
            for (int j = 0; j < fourOfAKind.Count; j++)
            {
                if (!pair.Contains(fourOfAKind[j]))
                    pair.Add(fourOfAKind[j]);
            }
        }
        return pair;
    }

    private static List<int> RespondToFourPairs(int[] tableHand, int[] hand)
    {
        List<int> pair = new List<int>();
        int[] sortedTable = SortByRank(tableHand);
        // The key of the table's highest card is the score to beat.
        int num = GetRank(sortedTable[sortedTable.Length - 1]) * 10 + GetSuit(sortedTable[sortedTable.Length - 1]);

        //Đánh bốn đôi thông
        List<int> fourPairs = FindConsecutiveGroups(hand, 4);
        if (fourPairs != null)
        {
            if (GetRank(fourPairs[fourPairs.Count - 1]) * 10 + GetSuit(fourPairs[fourPairs.Count - 1]) > num)
            {
                for (int j = 0; j < fourPairs.Count; j++)
                {
                    if (!pair.Contains(fourPairs[j]))
                        pair.Add(fourPairs[j]);
                }
            }
        }
        return pair;
    }

    /// <summary>
    /// Tim ra cac con bai xep con lien tiep nhau
    /// </summary>
    /// <param name="cards">Cards.</param>
    private static List<int[]> GetConsecutiveBlocks(int[] cards)
    {
        int[] array = SortByRank(cards);
        List<int> list = new List<int>();
        for (int i = 0; i < array.Length; i++)
        {
            // Distinct ranks are collected, leaving out rank 15, which never belongs to a block.
            int item = GetRank(array[i]);
            if (!list.Contains(item) && item != 15)
            {
                list.Add(item);
            }
        }
        list.Sort();

        List<int[]> list2 = new List<int[]>();
        int num = 0;
        // TakeConsecutive returns at least one rank, so num advances and the loop ends. For
        // example, ranks 3, 4 and 6 split into [3, 4] and [6].
        while (num < list.Count)
        {
            int[] array2 = TakeConsecutive(list.ToArray(), num);
            num += array2.Length;
            list2.Add(array2);
        }

        List<int[]> list3 = new List<int[]>();
        for (int j = 0; j < list2.Count; j++)
        {
            List<int> list4 = new List<int>();
            for (int k = 0; k < list2[j].Length; k++)
            {
                // Each block then gets every card of its ranks, all suits included; two 4s and one
                // 3 make a three-card block.
                list4.AddRange(GetCardsOfRank(array, list2[j][k]));
            }
            if (list4.Count > 0)
            {
                list3.Add(list4.ToArray());
            }
        }
        return list3;
    }
    private static List<int> RespondToStraight(int[] tableHand, int[] hand)
    {
        int[] array = SortByRank(tableHand);
        int[] arrayCard = SortByRank(hand);
        int num = array.Length;
        // a is the key of the table's highest card, and the table length num sets the shortest run
        // that can answer.
        int a = GetRank(array[array.Length - 1]) * 10 + GetSuit(array[array.Length - 1]);
        int num2 = GetRank(array[0]);

        List<int> duplicateRomLen = new List<int>();
        for (int i = 0; i < arrayCard.Length; i++)
        {
            int item = GetRank(arrayCard[i]);
            if (!duplicateRomLen.Contains(item) && item != 15)
            {
                duplicateRomLen.Add(item);
            }
        }
        duplicateRomLen.Sort();

        List<int[]> list2 = new List<int[]>();
        int num4 = 0;
        while (num4 < duplicateRomLen.Count)
        {
            int[] orderedRom = TakeConsecutive(duplicateRomLen.ToArray(), num4);
            num4 += orderedRom.Length;
            // Runs shorter than the table can't hold an answering straight and are dropped. Kept
            // runs must also score above a.
            if (orderedRom.Length >= num)
            {
                int num5 = orderedRom[orderedRom.Length - 1] * 10 + orderedRom[orderedRom.Length - 1];
                if (num5 > a)
                {
                    list2.Add(orderedRom);
                }
            }
        }

        List<int[]> list3 = new List<int[]>();
        for (int j = 0; j < list2.Count; j++)
        {
            List<int> list4 = new List<int>();
            for (int k = 0; k < list2[j].Length; k++)
            {
                // Each kept run is turned back into actual hand cards, all suits included.
                list4.AddRange(GetCardsOfRank(arrayCard, list2[j][k]));
            }
            if (list4.Count > 0)
            {
                list3.Add(list4.ToArray());
            }
        }

        List<int> pair = new List<int>();
        for (int l = 0; l < list3.Count; l++)
        {
            // PickBeatingStraight trims each block to the cards forming a beating straight, and
            // the results of all blocks are merged without duplicates.
            int[] array3 = PickBeatingStraight(array, SortByRank(list3[l]));
            for (int m = 0; m < array3.Length; m++)
            {
                if (!pair.Contains(array3[m]))
                {
                    pair.Add(array3[m]);
                }
            }
        }
        return pair;
    }

    /// <summary>
    /// Lay ra day so lien tiep bat dau tu vi tri cho truoc
    /// </summary>
    /// <param name="ranks">Ranks.</param>
    /// <param name="startIndex">Start index.</param>
    private static int[] TakeConsecutive(int[] ranks, int startIndex)
    {
        List<int> list = new List<int>();
        // Expects sorted, distinct ranks. Ranks [3, 4, 5, 7] from index 0 give [3, 4, 5]; the
        // caller then resumes at index 3 and gets [7].
        int num = ranks[startIndex];
        list.Add(ranks[startIndex]);
        for (int i = startIndex + 1; i < ranks.Length; i++)
        {
            if (num == ranks[i] - 1)
            {
                list.Add(ranks[i]);
                num = ranks[i];
            }
            else
            {
                break;
            }
        }

        list.Sort();
        return list.ToArray();
    }

    /// <summary>
    /// Tra ve nhung con bai trung nhau
    /// </summary>
    /// <param name="cards">Cards.</param>
    /// <param name="rank">Rank.</param>
    private static int[] GetCardsOfRank(int[] cards, int rank)
    {
        List<int> list = new List<int>();

        // Input order is kept, so cards already sorted by rank stay sorted.
        for (int i = 0; i < cards.Length; i++)
        {
            if (rank == GetRank(cards[i]))
            {
                list.Add(cards[i]);
            }
        }
        return list.ToArray();
    }
    private static int[] PickBeatingStraight(int[] tableHand, int[] candidates)
    {
        List<int> candidateList = new List<int>();
        //So sánh
        int num2 = GetRank(tableHand[tableHand.Length - 1]) * 10 + GetSuit(tableHand[tableHand.Length - 1]);
        int num3 = GetRank(tableHand[0]);

        // candidates arrive sorted by rank, so the last entry belongs to the highest rank.
        int numOfHand = candidates[candidates.Length - 1];

        candidateList.AddRange(SortByRank(candidates).ToList());

        //Xóa
        for (int i = 0; i < candidates.Length; i++)
        {
            // Top-rank cards that score below the table's top card are removed, as is any card
            // ranked below the table's lowest rank.
            if (GetRank(numOfHand) == GetRank(candidates[i]))
            {
                int tt = GetRank(candidates[i]) * 10 + GetSuit(candidates[i]);
                if (tt < num2)
                {
                    candidateList.Remove(candidates[i]);
                }
            }

            if (GetRank(candidates[i]) < num3)
            {
                candidateList.Remove(candidates[i]);
            }
        }

        List<int> result = new List<int>();
        int xx = 0;

        // Walking down from the highest card, every card that outscores the table's top card is
        // taken; xx tracks the lowest position taken so far.
        for (int i = candidateList.Count - 1; i >= 0; i--)
        {
            if (GetRank(candidateList[i]) * 10 + GetSuit(candidateList[i]) > num2)
            {
                xx = i;
                result.Add(candidateList[i]);
            }
            else
            {
                // At the first card that doesn't beat the table, the straight is filled downward
                // from position xx for the table's length, and the scan stops. Example: table
                // 3-4-5 with top key 51 and candidates 4, 5, 6 of suit 1. 61 is taken at xx=2, 51
                // stops the walk, and CollectDescending adds the 5 and the 4.
                int[] lowerCards = CollectDescending(xx, candidateList, tableHand.Length);
                for (int l = 0; l < lowerCards.Length; l++)
                {
                    if (!result.Contains(lowerCards[l]))
                    {
                        result.Add(lowerCards[l]);
                    }
                }
                break;
            }
        }

        // If every remaining card beats the table, no downward fill happens and only those cards
        // come back; if none does, xx stays 0 and the result is empty.
        return SortByRank(result.ToArray());
    }

    private static int[] CollectDescending(int startIndex, List<int> candidates, int length)
    {
        List<int> list = new List<int>();
        // The card at startIndex is the anchor and is not added itself, because the caller already
        // holds it.
        int textNum = candidates[startIndex];
        int dem = 1;
        for (int i = startIndex - 1; i >= 0; i--)
        {
            // A card of the anchor's rank is added as an extra suit. A card one rank lower becomes
            // the new anchor and counts one more step. Cards of other ranks are skipped.
            if (GetRank(textNum) == GetRank(candidates[i]))
            {
                if (!list.Contains(candidates[i]))
                {
                    list.Add(candidates[i]);
                }
            }
            else if (GetRank(textNum) == GetRank(candidates[i]) + 1)
            {
                textNum = candidates[i];
                dem++;
                if (!list.Contains(candidates[i]))
                {
                    list.Add(candidates[i]);
                }
            }
            // dem starts at 1 for the anchor, so the walk stops once the straight covers length
            // ranks, for example 3 for a three-card table.
            if (dem >= length)
            {
                break;
            }
        }
        return list.ToArray();
    }


    /// <summary>
    /// Tim so con lien tiep nhau.
    /// </summary>
    /// <param name="hand">Hand.</param>
    /// <param name="groupCount">Group count.</param>
    public static List<int> FindConsecutiveGroups(int[] hand, int groupCount)
    {
        List<int> result = new List<int>();
        int num = 1;
        try
        {
            //Lay cac bo bai trung nhau.
            List<int[]> groups = GetRankGroups(SortByRank(hand));
            groups.OrderBy(group => group[0]).ThenBy(group => group[0]);
            //Không đủ số bộ thì trả về rỗng
            if (groups.Count < groupCount)
                return null;
            result.Clear();
            for (int i = 1; i < groups.Count; i++)
            {
                if (num >= groupCount)
                    break;

                // Only the first card of each group is read, since every card in a group shares
                // its rank.
                int a = GetRank(groups[i - 1][0]);
                int b = GetRank(groups[i][0]);
                // Adjacent ranks extend the run. A step onto rank 15 adds the lower group but
                // neither counts nor adds the rank-15 group.
                if (a + 1 == b)
                {
                    for (int j = 0; j < groups[i - 1].Length; j++)
                    {
                        if (!result.Contains(groups[i - 1][j]))
                        {
                            result.Add(groups[i - 1][j]);
                        }
                    }
                    if (b != 15)
                    {
                        num++;
                        for (int j = 0; j < groups[i].Length; j++)
                        {
                            if (!result.Contains(groups[i][j]))
                            {
                                result.Add(groups[i][j]);
                            }
                        }
                    }
                }
                else if (num < groupCount)
                {
                    // A gap restarts the run at the current group.
                    num = 1;
                    result.Clear();
                    for (int j = 0; j < groups[i].Length; j++)
                    {
                        if (!result.Contains(groups[i][j]))
                        {
                            result.Add(groups[i][j]);
                        }
                    }

                }
                else
                    break;
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
        //Đủ số bộ liên tiếp thì trả về
        if (result.Count >= groupCount * 2 && num >= groupCount)
        {
            return result;
        }

        // Null, not an empty list, signals that no run was found; callers test for null.
        return null;
    }


    private static List<int> GetFourOfAKindCards(int[] hand)
    {
        List<int> pair = new List<int>();
        List<int[]> groups = GetRankGroups(hand);

        for (int i = 0; i < groups.Count; i++)
        {
            int[] array = groups[i];
            // Every rank held four or more times is included, so two quads give eight cards. When
            // there are none the list is empty rather than null.
            if (array.Length >= 4)
            {
                for (int j = 0; j < array.Length; j++)
                {
                    pair.Add(array[j]);
                }
            }
        }
        return pair;
    }

    public static int[] SortByRank(int[] cards)
    {
        // Card ids are the dictionary keys, so a repeated id appears only once in the output.
        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        for (int i = 0; i < cards.Length; i++)
        {
            int value = GetRank(cards[i]);
            if (!dictionary.ContainsKey(cards[i]))
            {
                dictionary.Add(cards[i], value);
            }
        }

        List<int> list = new List<int>();
        // Ordering is by rank only; cards of the same rank are not ordered by suit here.
        foreach (KeyValuePair<int, int> keyValuePair in from entry in dictionary
                                                        orderby entry.Value
                                                        select entry)
        {
            list.Add(keyValuePair.Key);
        }
        return list.ToArray();
    }



    #endregion




    #region AIskip 
    /// <summary>
    /// Khi người chơi chọn một lá bài thì tự chọn các lá đi kèm.
    /// </summary>
    /// <param name="selectedCard">Selected card.</param>
    /// <param name="handCards">Hand cards.</param>
    public static void SelectCard(Card selectedCard, Card[] handCards)
    {
        // Public entry point for a tap. tableCards must already hold the current table for the
        // answering rules to apply.
        ToggleSelection(selectedCard.id_Card, handCards);
    }


    /// <summary>
    /// Chọn đúng lá bài được bấm để đánh đơn.
    /// </summary>
    /// <param name="cardId">Card id.</param>
    /// <param name="handCards">Hand cards.</param>
    private static void SelectSingle(int cardId, Card[] handCards)
    {
        ClearSelection(handCards);
        for (int i = 0; i < handCards.Length; i++)
        {
            Card card = handCards[i];
            card.isSelectCard = false;

            // Only the card with the tapped id ends up raised; every other card in the array is
            // lowered.
            if (card.id_Card == cardId)
            {
                card.isSelectCard = true;
            }
        }
    }

    /// <summary>
    /// Xac dinh xem có cần đánh đôi ko!
    /// </summary>
    /// <param name="cardId">Card id.</param>
    /// <param name="handCards">Hand cards.</param>
    private static bool SelectPair(int cardId, Card[] handCards)
    {
        //Ưu tiên đánh đôi. Nếu có đôi thì hiện ra 2 lá
        ClearSelection(handCards);
        bool hasNextSelect = false; //Cái thẻ kiểm tra nếu lá số 2 rồi thì k phải đánh nó nữa
        int danhDoi = 0;
        // The scan goes in array order: the tapped card plus the first other card of its rank are
        // raised. With three 7s and the third one tapped, the first and third are raised.
        for (int i = 0; i < handCards.Length; i++)
        {
            Card card = handCards[i];
            card.isSelectCard = false;
            if (GetRank(card.id_Card) == GetRank(cardId))
            {
                if (card.id_Card == cardId)
                {
                    card.isSelectCard = true;
                    danhDoi++;
                }
                else if (!hasNextSelect)
                {
                    card.isSelectCard = true;
                    danhDoi++;
                    hasNextSelect = true;
                }
            }

            if (danhDoi == 2) //Nếu đủ 2 lá rồi thì ko xét nữa
            {
                break;
            }
        }

        if (danhDoi == 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Xac dinh xem có cần đánh xàm hay ko.
    /// </summary>
    /// <param name="cardId">Card id.</param>
    /// <param name="handCards">Hand cards.</param>
    private static bool SelectTriple(int cardId, Card[] handCards)
    {
        ClearSelection(handCards);
        int danhXam = 0;

        int curIndex = -1;

        List<Card> curCardList = new List<Card>();

        // Every card of the tapped rank is gathered in hand order. curIndex is the tapped card's
        // position in handCards, not its position in that list.
        for (int i = 0; i < handCards.Length; i++)
        {
            Card card = handCards[i];
            card.isSelectCard = false;
            if (GetRank(card.id_Card) == GetRank(cardId))
            {
                if (card.id_Card == cardId)
                {
                    curIndex = i; //Vị trí của quân curNum
                }
                curCardList.Add(card);
            }
        }

        // With exactly three cards of the rank, all of them are raised.
        if (curCardList.Count == 3) //cả 3 lá cùng số
        {
            for (int i = 0; i < curCardList.Count; i++)
            {
                Card card = curCardList[i];
                card.isSelectCard = true;
                danhXam++;
            }
        }
        else if (curIndex < 2)
        {
            // When the tapped card sits near the start of the hand, the last card of the rank is
            // left out; otherwise the first one is. Four 9s thus raise three and return true,
            // while a pair raises one and returns false.
            for (int i = 0; i < curCardList.Count - 1; i++)
            {
                Card card = curCardList[i];
                card.isSelectCard = true;
                danhXam++;
            }
        }
        else
        {
            for (int i = 1; i < curCardList.Count; i++)
            {
                Card card = curCardList[i];
                card.isSelectCard = true;
                danhXam++;
            }
        }

        if (danhXam == 3)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Xác nhận xem đánh tứ quý hay ko
    /// </summary>
    /// <param name="cardId">Card id.</param>
    /// <param name="handCards">Hand cards.</param>
    private static bool SelectFourOfAKind(int cardId, Card[] handCards)
    {
        ClearSelection(handCards);
        int danhTuQui = 0;
        for (int i = 0; i < handCards.Length; i++)
        {
            Card card = handCards[i];
            card.isSelectCard = false;

            // isDark cards are never raised or counted.
            if (!card.isDark)
            {
                if (card.id_Card == cardId)
                {
                    card.isSelectCard = true;
                    danhTuQui++;
                }

                if (GetRank(card.id_Card) == GetRank(cardId) &&
                    card.id_Card != cardId)
                {
                    card.isSelectCard = true;
                    danhTuQui++;
                }
            }
        }

        // True only when exactly four cards are raised; on false the cards raised so far stay
        // raised.
        if (danhTuQui == 4)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Xac dinh xem đánh sanh hay không sanh 
    /// </summary>
    /// <param name="cardId">Card id.</param>
    /// <param name="handCards">Hand cards.</param>
    /// <param name="length">Length.</param>
    private static void SelectStraight(int cardId, Card[] handCards, int length)
    {
        try
        {
            ClearSelection(handCards);
            List<int> danhbai = new List<int>();
            for (int i = 0; i < handCards.Length; i++)
            {
                // Only isBatHayChua cards can join the straight.
                if (handCards[i].isBatHayChua)
                {
                    danhbai.Add(handCards[i].id_Card);
                }
            }

            List<int[]> list = GetConsecutiveBlocks(danhbai.ToArray());
            if (list.Count <= 0)
                return;

            List<int> block = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                // Only the block holding the tapped card is used.
                if (list[i].Contains(cardId))
                {
                    block.AddRange(list[i]);
                    break;
                }
            }

            int dem = 0;
            int vong = 0;

            for (int i = 0; i < block.Count; i++)
            {
                Card card = FindCard(block[i], handCards);
                if (card != null)
                {
                    if (card.id_Card == cardId)
                    {
                        card.isSelectCard = true;
                        dem++;
                        // vong is the tapped card's position in the block, and dem already counts
                        // it as 1.
                        vong = i;
                        break;
                    }
                }
            }

            // In a block of two cards or fewer, just the tapped card stays raised.
            if (block.Count <= 2)
            {
                return;
            }
            List<Card> curList = new List<Card>();
            int cur = cardId;


            for (int i = vong + 1; i < block.Count; i++)
            {
                if (dem >= length) // Nếu đủ rồi thì thôi đừng lặp nữa!
                {
                    break;
                }
                // Going up, a card is taken only when its rank is exactly one above the last card
                // taken. One card per rank is chosen, and extra suits are passed over.
                if (GetRank(cur) == GetRank(block[i]) - 1)
                {
                    Card card = FindCard(block[i], handCards);
                    if (card != null)
                    {
                        curList.Add(card);
                        cur = block[i];
                        dem++;
                    }
                }
            }
            // Xong bên phía sau, thì đánh bên ngược lại!
            if (dem < length)// Nếu đủ rồi thì thôi đừng lặp nữa!
            {
                // If the upward walk fell short, the run is extended below the tapped card.
                cur = cardId;
                for (int i = vong - 1; i >= 0; i--)
                {
                    if (dem >= length) // Nếu đủ rồi thì thôi đừng lặp nữa!
                    {
                        break;
                    }
                    if (GetRank(cur) == GetRank(block[i]) + 1)
                    {
                        Card card = FindCard(block[i], handCards);
                        if (card != null)
                        {
                            curList.Add(card);
                            cur = block[i];
                            dem++;
                        }
                    }
                }
            }

            // The extra cards are raised only when the straight reached the table's length;
            // otherwise only the tapped card stays raised. Example: table length 3, block ranks 5,
            // 6, 7 and 8, tap on the 6. The upward walk picks the 7, then the 8, and stops at dem
            // 3.
            if (dem >= length)
            {
                for (int i = 0; i < curList.Count; i++)
                {
                    curList[i].isSelectCard = true;
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Unlike SelectStraight there is no target length. The run grows in both directions as far as
    /// consecutive ranks allow, and true means at least two cards joined the tapped one.
    /// </summary>
    public static bool SelectConsecutiveRun(int cardId, Card[] handCards)
    {
        try
        {
            ClearSelection(handCards);
            List<int> danhbai = new List<int>();
            for (int i = 0; i < handCards.Length; i++)
            {
                if (handCards[i].isBatHayChua)
                {
                    danhbai.Add(handCards[i].id_Card);
                }
            }

            List<int[]> list = GetConsecutiveBlocks(danhbai.ToArray());
            List<int> block = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Contains(cardId))
                {
                    block.AddRange(list[i]);
                    break;
                }
            }

            int vong = 0;

            for (int i = 0; i < block.Count; i++)
            {
                Card card = FindCard(block[i], handCards);
                if (card != null)
                {
                    if (card.id_Card == cardId)
                    {
                        card.isSelectCard = true;
                        vong = i;
                        break;
                    }
                }
            }

            // In a block of two cards or fewer, the tapped card stays raised but false is
            // returned, so callers move on to a single.
            if (block.Count <= 2)
            {
                return false;
            }
            List<Card> curList = new List<Card>();
            int cur = cardId;


            for (int i = vong + 1; i < block.Count; i++)
            {
                if (GetRank(cur) == GetRank(block[i]) - 1)
                {
                    Card card = FindCard(block[i], handCards);
                    curList.Add(card);
                    cur = block[i];
                }
            }
            // Xong bên phía sau, thì đánh bên ngược lại!
            cur = cardId;
            for (int i = vong - 1; i >= 0; i--)
            {
                if (GetRank(cur) == GetRank(block[i]) + 1)
                {
                    Card card = FindCard(block[i], handCards);
                    curList.Add(card);
                    cur = block[i];
                }
            }

            if (curList.Count >= 2)
            {
                for (int i = 0; i < curList.Count; i++)
                {
                    curList[i].isSelectCard = true;
                }
                return true;
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
        return false;
    }


    /// <summary>
    /// Linear search by id; returns null when the id is absent.
    /// </summary>
    private static Card FindCard(int cardId, Card[] cards)
    {
        for (int i = 0; i < cards.Length; i++)
        {
            if (cardId == cards[i].id_Card)
            {
                return cards[i];
            }
        }
        return null;
    }
    #region 6đôi thông 

    /// <summary>
    /// Xư lý đặc biệt sáu đôi thông
    /// </summary>
    /// <param name="cardId">Card id.</param>
    /// <param name="cards">Cards.</param>
    private static bool SelectThreePairs(int cardId, Card[] cards)
    {
        // The filtering works on a copy, so the caller's array keeps its contents.
        List<Card> clone = cards.ToList();
        for (int i = 0; i < clone.Count; i++)
        {
            if (GetRank(clone[i].id_Card) == 15)
            {
                //Bỏ con heo đi
                clone.RemoveAt(i);
            }
        }
        if (clone.Count >= 6)
        {
            //Xếp lại mảng
            clone.OrderBy(card => GetRank(card.id_Card)).ThenBy(card => GetRank(card.id_Card));
            //Lọc các mảng giống nhau.
            int num = GetRank(cards[0].id_Card);
            // picked keeps at most two cards of each rank: the first card at each rank change plus
            // the next card of that rank (findnext 0). Later cards of the same rank only raise
            // findnext.
            List<int> picked = new List<int>();
            picked.Add(cards[0].id_Card);
            int findnext = 0;
            for (int i = 1; i < clone.Count; i++)
            {
                if (num != GetRank(clone[i].id_Card))
                {
                    num = GetRank(clone[i].id_Card);
                    findnext = 0;

                    if (!picked.Contains(clone[i].id_Card))
                        picked.Add(clone[i].id_Card);
                }
                else
                {
                    if (findnext == 0)
                    {
                        if (!picked.Contains(clone[i].id_Card))
                            picked.Add(clone[i].id_Card);
                    }
                    findnext++;
                }
            }


            // Six picked cards make three pairs and eight make four. Every flag in the given
            // subset is lowered before raising.
            if (picked.Count >= 6)
            {
                {
                    for (int i = 0; i < cards.Length; i++)
                    {
                        cards[i].isSelectCard = false;
                    }

                    if (picked.Contains(cardId))
                    {
                        if (picked.Count == 6)
                        {
                            for (int i = 0; i < picked.Count; i++)
                            {
                                Card cur = FindCard(picked[i], cards);
                                cur.isSelectCard = true;
                            }
                        }
                        // With four pairs, the three pairs on the tapped card's side are chosen.
                        // If the top pair has the tapped rank, picked[2..7] are raised; otherwise
                        // picked[0..5] are.
                        if (picked.Count == 8)
                        {
                            Card card = FindCard(picked[picked.Count - 1], cards);
                            if (GetRank(card.id_Card) == GetRank(cardId))
                            {

                                for (int i = picked.Count - 1; i >= 2; i--)
                                {
                                    Card cur = FindCard(picked[i], cards);
                                    cur.isSelectCard = true;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < picked.Count - 2; i++)
                                {
                                    Card cur = FindCard(picked[i], cards);
                                    cur.isSelectCard = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The tapped card is a third card of its rank, not in picked. It is raised
                        // in place of the second picked card of that rank, together with the other
                        // pairs.
                        if (picked.Count == 6)
                        {
                            Card cur = FindCard(cardId, cards);
                            cur.isSelectCard = true;
                            int dem = 0;

                            for (int i = 0; i < picked.Count; i++)
                            {
                                Card card = FindCard(picked[i], cards);
                                if (GetRank(card.id_Card) == GetRank(cardId))
                                {
                                    if (dem == 0)
                                    {
                                        card.isSelectCard = true;
                                    }
                                    dem++;
                                }
                                else
                                {
                                    card.isSelectCard = true;
                                }
                            }
                        }
                        // The same idea with four pairs. When the top rank matches the tap, the
                        // top three pairs are raised with the tapped card replacing picked[7].
                        // Otherwise the bottom three are raised with the tapped card replacing the
                        // second card of its rank.
                        if (picked.Count == 8)
                        {
                            Card cur = FindCard(cardId, cards);
                            cur.isSelectCard = true;

                            int dem = 0;
                            Card card = FindCard(picked[picked.Count - 1], cards);
                            if (GetRank(card.id_Card) == GetRank(cardId))
                            {

                                for (int i = picked.Count - 2; i >= 2; i--)
                                {
                                    Card card2 = FindCard(picked[i], cards);
                                    card2.isSelectCard = true;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < picked.Count - 2; i++)
                                {
                                    Card card2 = FindCard(picked[i], cards);
                                    if (GetRank(card2.id_Card) == GetRank(cardId))
                                    {
                                        if (dem == 0)
                                        {
                                            card2.isSelectCard = true;
                                        }
                                        dem++;
                                    }
                                    else
                                    {
                                        card2.isSelectCard = true;
                                    }
                                }
                            }
                        }
                    }
                    // True is returned whenever at least six cards were picked.
                    return true;
                }
            }
        }
        return false;
    }

    private static bool TrySelectThreePairs(int cardId, Card[] handCards)
    {
        List<int> danhbai = new List<int>();
        for (int i = 0; i < handCards.Length; i++)
        {
            if (handCards[i].isBatHayChua)
            {
                danhbai.Add(handCards[i].id_Card);
            }
        }
        // Only the lowest run of three consecutive pairs among the playable cards is searched.
        List<int> list = FindConsecutiveGroups(danhbai.ToArray(), 3);

        if (list == null)
        {
            return false;
        }

        // A tap outside that run returns false without touching any flags.
        if (!list.Contains(cardId))
        {
            return false;
        }

        List<Card> cards = new List<Card>();
        for (int i = 0; i < list.Count; i++)
        {
            cards.Add(FindCard(list[i], handCards));
        }
        // Only the run's Card objects are passed on, so SelectThreePairs can lower and raise only
        // those cards.
        return SelectThreePairs(cardId, cards.ToArray());
    }
    #endregion

    #region Bốn đôi thông
    private static bool SelectFourPairs(int cardId, Card[] cards)
    {
        // Only the run cards handed in by TrySelectFourPairs are cleared.
        ClearSelection(cards);
        List<Card> clone = cards.ToList();
        for (int i = 0; i < clone.Count; i++)
        {
            if (GetRank(clone[i].id_Card) == 15)
            {
                //Bỏ con heo đi
                clone.RemoveAt(i);
            }
        }
        if (clone.Count < 8)
        {
            return false;
        }
        //Xếp lại mảng
        clone.OrderBy(card => GetRank(card.id_Card)).ThenBy(card => GetRank(card.id_Card));

        int num2 = 0;
        int j2 = GetRank(clone[0].id_Card);
        List<int> picked = new List<int>();
        picked.Add(cards[0].id_Card);
        num2 = 0;

        // As in SelectThreePairs, at most two cards per rank are picked: the first at each rank
        // change and the next one of that rank.
        for (int i = 1; i < clone.Count; i++)
        {
            if (j2 == GetRank(clone[i].id_Card))
            {
                if (num2 == 0)
                {
                    if (!picked.Contains(cards[i].id_Card))
                        picked.Add(cards[i].id_Card);
                }
                num2++;
            }
            else
            {
                j2 = GetRank(cards[i].id_Card);
                num2 = 0;

                if (!picked.Contains(cards[i].id_Card))
                    picked.Add(cards[i].id_Card);
            }
        }

        if (picked.Count < 8)
        {
            return false;
        }

        // A tap on a picked card raises every picked card. A tap on a third card of some rank
        // raises it in place of the second picked card of that rank.
        if (picked.Contains(cardId))
        {
            for (int i = 0; i < picked.Count; i++)
            {
                Card card = FindCard(picked[i], cards);
                card.isSelectCard = true;
            }
        }
        else
        {
            Card card = FindCard(cardId, cards);
            card.isSelectCard = true;

            bool hasNextSelect = false;

            for (int i = 0; i < picked.Count; i++)
            {
                Card card2 = FindCard(picked[i], cards);
                if (GetRank(cardId) == GetRank(picked[i]))
                {
                    if (!hasNextSelect)
                    {
                        card2.isSelectCard = true;
                    }
                    hasNextSelect = true;
                }
                else
                {
                    card2.isSelectCard = true;
                }
            }
        }
        return true;
    }

    private static bool TrySelectFourPairs(int cardId, Card[] handCards)
    {
        List<int> playable = new List<int>();
        for (int i = 0; i < handCards.Length; i++)
        {
            if (handCards[i].isBatHayChua)
            {
                playable.Add(handCards[i].id_Card);
            }
        }
        // Only the lowest run of four consecutive pairs among the playable cards is searched; a
        // tap outside it returns false with no flags changed.
        List<int> list = FindConsecutiveGroups(playable.ToArray(), 4);

        if (list == null)
        {
            return false;
        }

        if (!list.Contains(cardId))
        {
            return false;
        }

        List<Card> cards = new List<Card>();
        for (int i = 0; i < list.Count; i++)
        {
            cards.Add(FindCard(list[i], handCards));
        }
        // Only the run's Card objects are passed on, so the selection stays within that run.
        return SelectFourPairs(cardId, cards.ToArray());
    }
    #endregion
    #endregion
}

/// <summary>
/// Kinds returned by ClassifyHand. None covers counts it doesn't recognise, and it also comes back
/// for some ten- and twelve-card inputs.
/// </summary>
public enum HandKind
{
    /// <summary>
    /// Không xác định
    /// </summary>
    None,
    /// <summary>
    /// Lá lẻ
    /// </summary>
    Le,
    /// <summary>
    /// Đôi
    /// </summary>
    Doi,
    /// <summary>
    /// Sảnh
    /// </summary>
    Sanh,
    /// <summary>
    /// Sám
    /// </summary>
    Xam,
    /// <summary>
    /// Ba đôi thông
    /// </summary>
    BaDoiThong,
    /// <summary>
    /// Tứ quý
    /// </summary>
    TuQuy,
    /// <summary>
    /// Bốn đôi thông
    /// </summary>
    BonDoiThong
}
