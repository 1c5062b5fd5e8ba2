/*
 * Scores and orders hands of cards stored as integers 1 to 52: GetRank maps a card to a rank from
 * 2 to 14 and GetSuit maps it to a suit from 1 to 4. EvaluateHand puts a hand into a HandRank2
 * value. It checks rank groups first, and only when there are none does it run the straight and
 * single-suit tests. CompareHands uses that value, then breaks ties by the top card or the top
 * group. For 13-card inputs, positions 0–2, 3–7 and 8–12 form three hands: EvaluateSpecialHand
 * tests the whole set and each slice, and IsInvalidSplit requires each later slice to beat the
 * earlier ones. ArrangeHandByPriority searches for a five-card combination, falling back to weaker
 * finders, and returns the cards reordered with those five last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds no state; every method is static, so no instance is needed to use it.
/// </summary>
public class CardHandEvaluator
{
    public CardHandEvaluator()
    {

    }
    public static HandRank2 EvaluateHand(int[] cards)
    {
        // Sorting is required before the straight check, because EvaluateStraightFlush walks the
        // cards in ascending rank order.
        cards = SortByRank(cards);
        HandRank2 type = HandRank2.MAU_THAU;
        type = EvaluateGroups(cards);
        // Group results take precedence, so a hand with any pair or larger group never reaches the
        // straight or single-suit tests.
        if (type == HandRank2.MAU_THAU)
        {
            //Kiểm tra xem có là sảnh, thông, hoặc thùng phá sảnh
            type = EvaluateStraightFlush(cards);
        }
        return type;
    }
    /// <summary>
    /// Counts the rank groups from GetRankGroups, which only returns groups of two or more: doi
    /// counts groups of three and tho counts groups of two. A group of four returns TU_QUY at once.
    /// Example: ranks 7,7,7,4,4 give doi 1 and tho 1, so CU_LU; ranks 9,9,5,5,2 give tho 2, so THU.
    /// </summary>
    static HandRank2 EvaluateGroups(int[] cards)
    {
        List<int[]> rankGroups = GetRankGroups(cards, HandRank2.MAU_THAU);
        int doi = 0;
        int tho = 0;
        for (int i = 0; i < rankGroups.Count; i++)
        {
            if (rankGroups[i].Length == 4)
            {
                return HandRank2.TU_QUY;
            }
            else if (rankGroups[i].Length == 3)
            {
                doi++;
            }
            else if (rankGroups[i].Length == 2)
            {
                tho++;
            }
        }
        // When doi is 2, as with two groups of three in a 13-card hand, this branch is skipped and
        // only tho decides the result.
        if (doi == 1)
        {
            if (tho == 1)
            {
                return HandRank2.CU_LU;
            }
            return HandRank2.SAM_CO;
        }
        else
        {
            if (tho == 2)
            {
                return HandRank2.THU;
            }
            else if (tho == 1)
            {
                return HandRank2.DOI;
            }
            else
            {
                return HandRank2.MAU_THAU;
            }
        }
    }
    /// <summary>
    /// Expects cards sorted ascending by rank. sanh counts steps where a card is exactly one rank
    /// above the last accepted card, and lastcard only moves on a match, so five consecutive ranks
    /// give 4. thung counts cards that share the first card's suit, so 4 means all five cards have
    /// one suit. Because both counts are compared with 4, these labels only come out for five-card
    /// inputs.
    /// </summary>
    static HandRank2 EvaluateStraightFlush(int[] cards)
    {
        // Three-card hands are scored by EvaluateThreeCardHand; here they always come out as
        // MAU_THAU.
        if (cards.Length == 3)
        {
            return HandRank2.MAU_THAU;
        }
        int lastcard = cards[0];
        int type = GetSuit(cards[0]);
        int sanh = 0;
        int thung = 0;
        for (int i = 1; i < cards.Length; i++)
        {
            if (GetRank(lastcard) == GetRank(cards[i]) - 1)
            {
                sanh++;
                lastcard = cards[i];
            }
            if (type == GetSuit(cards[i]))
            {
                thung++;
            }
        }
        // Ranks 14,2,3,4,5 sort with the 14 last, so the step count cannot see them as a run; this
        // explicit check covers that case.
        if (ContainsRank(cards, 14) && ContainsRank(cards, 2) && ContainsRank(cards, 3) && ContainsRank(cards, 4) && ContainsRank(cards, 5))
        {
            if (thung == 4)
            {
                return HandRank2.THUNG_PHA_SANH;
            }
            return HandRank2.SANH;
        }
        if (sanh == 4)
        {
            if (thung == 4)
            {
                return HandRank2.THUNG_PHA_SANH;
            }
            return HandRank2.SANH;
        }
        if (thung == 4)
        {
            return HandRank2.THUNG;
        }
        return HandRank2.MAU_THAU;
    }
    /// <summary>
    /// Returns true only when the first hand strictly beats the second; equal strength returns
    /// false. The first two checks rely on the declared numeric order of HandRank2.
    /// </summary>
    public static bool CompareHands(int[] firstHand, int[] secondHand)
    {
        HandRank2 firstType = EvaluateHand(firstHand);
        HandRank2 secondType = EvaluateHand(secondHand);
        if (firstType > secondType)
        {
            return true;
        }
        if (firstType < secondType)
        {
            return false;
        }
        //Bắt đầu so sánh 2 hand bài 
        switch (firstType)
        {
            case HandRank2.MAU_THAU:
            case HandRank2.SANH:
            case HandRank2.THUNG:
            case HandRank2.THUNG_PHA_SANH:
                // Hands without rank groups are decided card by card, starting from the top card.
                return CompareHighCards(firstHand, secondHand);
            case HandRank2.DOI:
            case HandRank2.SAM_CO:
            case HandRank2.CU_LU:
            case HandRank2.TU_QUY:
                // Grouped hands are decided by their strongest group alone.
                return CompareGroups(firstHand, secondHand, firstType);
            case HandRank2.THU:
                return CompareGroups(firstHand, secondHand, firstType);
            default:
                return false;

        }
    }
    /// <summary>
    /// Each top card scores rank*10 + suit, so rank decides first and suit breaks ties: rank 14
    /// suit 4 scores 144, rank 14 suit 1 scores 141.
    /// </summary>
    static bool CompareHighCards(int[] firstHand, int[] secondHand)
    {
        firstHand = SortByRank(firstHand);
        secondHand = SortByRank(secondHand);
        int firstRank = GetRank(firstHand[firstHand.Length - 1]);
        int secondRank = GetRank(secondHand[secondHand.Length - 1]);
        int privateCard1 = firstRank * 10 + GetSuit(firstHand[firstHand.Length - 1]);
        int privateCard2 = secondRank * 10 + GetSuit(secondHand[secondHand.Length - 1]);
        // A hand holding ranks 14,2,3,4,5 has its score set to 52 instead of the 141 or more of
        // its rank-14 card, so it scores below any top card of rank 6 or higher (61 and up).
        if (ContainsRank(firstHand, 14) && ContainsRank(firstHand, 2) && ContainsRank(firstHand, 3) && ContainsRank(firstHand, 4) && ContainsRank(firstHand, 5))
        {
            //So sánh với con A
            privateCard1 = 52;
        }
        if (ContainsRank(secondHand, 14) && ContainsRank(secondHand, 2) && ContainsRank(secondHand, 3) && ContainsRank(secondHand, 4) && ContainsRank(secondHand, 5))
        {
            //So sánh với con A
            privateCard2 = 52;
        }
        // On an exact tie, the card at index 0 (the lowest rank) is dropped from each hand and the
        // comparison repeats, while the top card stays. For example, two hands both scored 52 lose
        // their rank-2 cards and are then compared by their rank-14 cards.
        if (privateCard1 == privateCard2 && firstHand.Length > 1)
        {
            int[] firstRest = new int[firstHand.Length - 1];
            // secondRest is sized from firstHand, so both hands must have the same length.
            int[] secondRest = new int[firstHand.Length - 1];
            for (int i = 1; i < firstHand.Length; i++)
            {
                firstRest[i - 1] = firstHand[i];
                secondRest[i - 1] = secondHand[i];
            }
            return CompareHighCards(firstRest, secondRest);
        }
        else
        {
            // A tie that lasts down to a single card returns false.
            if (privateCard1 > privateCard2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Takes the last group from GetRankGroups, which its sort leaves as the largest group (or the
    /// highest pair for THU). It scores that group's last card, which has the highest card number
    /// because groups are sorted, by rank*10 + suit. Other groups and single cards are not
    /// consulted, and equal scores return false.
    /// </summary>
    static bool CompareGroups(int[] firstHand, int[] secondHand, HandRank2 handType)
    {
        List<int[]> firstGroups = GetRankGroups(firstHand, handType);
        List<int[]> secondGroups = GetRankGroups(secondHand, handType);
        int[] firstTopGroup = firstGroups[firstGroups.Count - 1];
        int firstValue = GetRank(firstTopGroup[firstTopGroup.Length - 1]) * 10 + GetSuit(firstTopGroup[firstTopGroup.Length - 1]);
        int[] secondTopGroup = secondGroups[secondGroups.Count - 1];
        int secondValue = GetRank(secondTopGroup[secondTopGroup.Length - 1]) * 10 + GetSuit(secondTopGroup[secondTopGroup.Length - 1]);
        if (firstValue > secondValue)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    static List<int[]> GetRankGroups(int[] cards, HandRank2 handType)
    {
        // Groups cards by rank and keeps only groups of two or more. Each kept group is sorted by
        // card number, so cards of equal rank end with the highest suit.
        var groups = cards.GroupBy(n => GetRank(n));
        List<int[]> retgroups = new List<int[]>();
        foreach (var item in groups)
        {
            List<int> tsgrup = new List<int>();
            foreach (var grr in item)
            {
                tsgrup.Add(grr);
            }
            if (tsgrup.Count >= 2)
            {
                //Neu nhu bo bai bằng hoặc trên 2
                tsgrup.Sort();
                retgroups.Add(tsgrup.ToArray());
            }
        }
        if (handType == HandRank2.THU)
        {
            // For THU the groups are ordered by rank ascending, so the highest pair comes last.
            retgroups.Sort(delegate (int[] firstGroup, int[] secondGroup)
            {
                return GetRank(firstGroup[0]).CompareTo(GetRank(secondGroup[0]));
            });
        }
        else
        {
            //Tu quy, cu lu, sam co
            retgroups.Sort(delegate (int[] firstGroup, int[] secondGroup)
            {
                // GetRank applied to a length still orders group sizes, since lengths 2, 3 and 4
                // map to 3, 4 and 5; the largest group ends last, e.g. the three-card group of a
                // CU_LU. Groups of equal size come out in no guaranteed order.
                return GetRank(firstGroup.Length).CompareTo(GetRank(secondGroup.Length));
            });
        }
        return retgroups;
    }
    static bool ContainsRank(int[] cards, int rank)
    {
        // Checks the four card numbers of a rank, one per suit: rank 2 gives 1, 14, 27 and 40.
        int baseCard = rank - 1;
        for (int i = 0; i < 4; i++)
        {
            if (cards.Contains(baseCard + i * 13))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 5: 13 ranks, all of one suit
    /// 4: 13 ranks
    /// 3: All of one suit
    /// 2: 6 pairs
    /// 1: 3 flushes
    /// 0: 3 straights
    /// -1: Khong phai
    /// </summary>
    /// <param name="cards"></param>
    /// <returns></returns>
    public static int EvaluateSpecialHand(int[] cards)
    {
        int type = GetSuit(cards[0]);
        // thung counts the cards after the first that share the first card's suit, so 12 means all
        // 13 cards have one suit.
        int thung = 0;
        for (int i = 1; i < cards.Length; i++)
        {
            if (type == GetSuit(cards[i]))
            {
                thung++;
            }
        }
        int xam = 0;
        // xam reaches 13 only when every rank from 2 to 14 is present. That gives the 13-rank
        // specials, which outrank a plain single-suit hand.
        for (int i = 0; i < 13; i++)
        {
            if (ContainsRank(cards, i + 2))
            {
                xam++;
            }
        }
        if (xam == 13)
        {
            if (thung == 12)
            {
                return 5;
            }
            return 4;
        }
        else if (thung == 12)
        {
            return 3;
        }
        else
        {
            List<int[]> groupCards = GetRankGroups(cards, HandRank2.MAU_THAU);
            // Six groups of two or more in 13 cards means six pairs plus a single card, or five
            // pairs plus a triple; both cases return 2.
            if (groupCards.Count == 6)
            {
                return 2;
            }
            //Bắt đầu xếp bài
            int[] firstcards = new int[3];
            // Cards are split by position only, into indexes 0–2, 3–7 and 8–12; more than 13 cards
            // would run past the end of thirdcards.
            int[] secondcards = new int[5];
            int[] thirdcards = new int[5];
            for (int i = 0; i < cards.Length; i++)
            {
                if (i < 3)
                {
                    firstcards[i] = cards[i];
                }
                else if (i < 8)
                {
                    secondcards[i - 3] = cards[i];
                }
                else
                {
                    thirdcards[i - 8] = cards[i];
                }
            }
            // Sorting is required because both evaluators walk the cards in ascending rank order.
            firstcards = SortByRank(firstcards);
            secondcards = SortByRank(secondcards);
            thirdcards = SortByRank(thirdcards);
            HandRank2 firtsType = EvaluateThreeCardHand(firstcards);
            HandRank2 secondType = EvaluateStraightFlush(secondcards);
            HandRank2 thirdType = EvaluateStraightFlush(thirdcards);
            // EvaluateThreeCardHand labels a three-card run of one suit as THUNG, so such a front
            // hand counts toward result 1 here but not toward result 0.
            if (firtsType == HandRank2.THUNG && (secondType == HandRank2.THUNG || secondType == HandRank2.THUNG_PHA_SANH) && (thirdType == HandRank2.THUNG || thirdType == HandRank2.THUNG_PHA_SANH))
            {
                return 1;
            }
            if (firtsType == HandRank2.SANH && (secondType == HandRank2.SANH || secondType == HandRank2.THUNG_PHA_SANH) && (thirdType == HandRank2.SANH || thirdType == HandRank2.THUNG_PHA_SANH))
            {
                return 0;
            }
            return -1;
        }
    }
    /// <summary>
    /// True when the back hand is not stronger than both the middle and the front hand
    /// </summary>
    /// <param name="hands"></param>
    /// <returns></returns>
    public static bool IsInvalidSplit(int [] hands)
    {
         // Splits by position like EvaluateSpecialHand, then runs three CompareHands checks: back
         // over middle, middle over front, and back over front. Any false result marks the split
         // invalid, and because CompareHands returns false on ties, equal hands also count as
         // invalid.
         int[] firstcards = new int[3];
        int[] secondcards = new int[5];
        int[] thirdcards = new int[5];
        for (int i = 0; i < hands.Length; i++)
        {
            if (i < 3)
            {
                firstcards[i] = hands[i];
            }
            else if (i < 8)
            {
                secondcards[i - 3] = hands[i];
            }
            else
            {
                thirdcards[i - 8] = hands[i];
            }
        }
        bool thirdLarger = CompareHands(thirdcards, secondcards);
        bool Firstlarger = CompareHands(secondcards, firstcards);
        bool thirdLargerThanFirst = CompareHands(thirdcards, firstcards);
        if (thirdLarger == false || Firstlarger == false || thirdLargerThanFirst == false)
        {
            return true;
        }
        return false;
    }
    static HandRank2 EvaluateThreeCardHand(int[] cards)
    {
        // Three-card version of EvaluateStraightFlush, on rank-sorted input: two steps mean a full
        // run and two matching suits mean one suit. A run that is also one suit returns THUNG
        // rather than a separate label, and ranks 14,2,3 count as a run.
        int lastcard = cards[0];
        int type = GetSuit(cards[0]);
        int sanh = 0;
        int thung = 0;
        for (int i = 1; i < cards.Length; i++)
        {
            if (GetRank(lastcard) == GetRank(cards[i]) - 1)
            {
                sanh++;
                lastcard = cards[i];
            }
            if (type == GetSuit(cards[i]))
            {
                thung++;
            }
        }
        if (ContainsRank(cards, 14) && ContainsRank(cards, 2) && ContainsRank(cards, 3))
        {
            if (thung == 2)
            {
                return HandRank2.THUNG;
            }
            return HandRank2.SANH;
        }
        if (sanh == 2)
        {
            if (thung == 2)
            {
                return HandRank2.THUNG;
            }
            return HandRank2.SANH;
        }
        if (thung == 2)
        {
            return HandRank2.THUNG;
        }
        return HandRank2.MAU_THAU;
    }
    public static int GetRank(int card)
    {
        // Cards 1–52 map to ranks 2–14 in blocks of 13: card 1 is rank 2, card 13 is rank 14, and
        // card 14 is rank 2 again.
        int rank = (card - 1) % 13 + 2;
        return rank;
    }
    public static int GetSuit(int card)
    {
        // Each block of 13 cards is one suit: cards 1–13 are suit 1 and cards 40–52 are suit 4.
        int suit = ((card - 1) / 13) + 1;
        return suit;
    }
    public static int[] SortByRank(int[] cards)
    {
        // Returns the distinct cards in ascending rank order. Keys are card numbers, so a repeated
        // card appears once and the result can be shorter than the input. Because OrderBy is
        // stable, cards of equal rank come out in the order the dictionary enumerates them.
        Dictionary<int, int> cardRanks = new Dictionary<int, int>();
        for (int i = 0; i < cards.Length; i++)
        {
            int value = GetRank(cards[i]);
            if(!cardRanks.ContainsKey(cards[i])){
                cardRanks.Add(cards[i], value);
            }
        }
        var items = from pair in cardRanks
                    orderby pair.Value ascending
                    select pair;
        List<int> tmp = new List<int>();
        foreach (KeyValuePair<int, int> pair in items)
        {
            tmp.Add(pair.Key);
        }
        return tmp.ToArray();
    }
    public static int[] SortGroupsByCountDescending(int[] cards)
    {
        // Concatenates the rank groups, largest group first and higher rank first among equal
        // sizes: ranks 5,9,5,9,9,2 become 9,9,9,5,5,2. The Find helpers rely on this order so the
        // strongest combination sits in the first five cards.
        List<int> listValue = new List<int>();
        var groups = cards.GroupBy(n => GetRank(n));
        List<int[]> groupArrays = new List<int[]>();
        foreach (var item in groups)
        {
            groupArrays.Add(item.ToArray());
        }
        var items = groupArrays.OrderByDescending(group => group.Length).ThenByDescending(group => GetRank(group[0]));
        foreach (var item in items)
        {
            listValue.AddRange(item.ToList());
        }
        return listValue.ToArray();
    }
    public static int[] SortGroupsByCountAscending(int[] cards)
    {
        // Mirror of the descending version, with the smallest group and lowest rank first: ranks
        // 5,9,5,9,9,2 become 2,5,5,9,9,9.
        List<int> listValue = new List<int>();
        var groups = cards.GroupBy(n => GetRank(n));
        List<int[]> groupArrays = new List<int[]>();
        foreach (var item in groups)
        {
            groupArrays.Add(item.ToArray());
        }
        var items = groupArrays.OrderBy(group => group.Length).ThenBy(group => GetRank(group[0]));
        foreach (var item in items)
        {
            listValue.AddRange(item.ToList());
        }
        return listValue.ToArray();
    }
    /// <summary>
    /// Find the best hand, starting the search at the given priority and falling back to weaker ones
    /// </summary>
    /// <param name="cards"></param>
    /// <param name="priority"></param>
    /// <returns></returns>
    public static int[] ArrangeHandByPriority(int[] cards, ref int priority)
    {
        // priority picks the first finder to try, from 1 for FindFourOfAKind through 7 for
        // FindPair. Each failure moves on to the next weaker finder and writes its number back
        // through the ref, so the caller learns which one matched. If even FindPair fails, all
        // cards are returned highest rank first and priority stays 7. Any value outside 1–7 leaves
        // the cards as given.
        int[] bestbid = cards;
        switch (priority)
        {
            case 1:{
                bestbid = FindFourOfAKind(cards);
                if (bestbid == null)
                {
                    priority = 2;
                    bestbid = FindFullHouse(cards);
                    if (bestbid == null)
                    {
                        priority = 3;
                        bestbid = FindFlush(cards);
                        if (bestbid == null)
                        {
                            priority = 4;
                            bestbid = FindStraight(cards);
                            if (bestbid == null)
                            {
                                priority = 5;
                                bestbid = FindThreeOfAKind(cards);
                                if(bestbid == null){
                                    priority = 6;
                                    bestbid = FindTwoPair(cards);
                                    if(bestbid == null){
                                        priority = 7;
                                        bestbid = FindPair(cards);
                                        if(bestbid == null){
                                            bestbid = SortByRank(cards).Reverse().ToArray();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }break;
            case 2:{
                 bestbid = FindFullHouse(cards);
                if (bestbid == null)
                {
                    priority = 3;
                    bestbid = FindFlush(cards);
                    if (bestbid == null)
                    {
                        priority = 4;
                        bestbid = FindStraight(cards);
                        if (bestbid == null)
                        {
                            priority = 5;
                            bestbid = FindThreeOfAKind(cards);
                            if (bestbid == null)
                            {
                                priority = 6;
                                bestbid = FindTwoPair(cards);
                                if (bestbid == null)
                                {
                                    priority = 7;
                                    bestbid = FindPair(cards);
                                    if (bestbid == null)
                                    {
                                        bestbid = SortByRank(cards).Reverse().ToArray();
                                    }
                                }
                            }
                        }
                    }
                }
            }break;
            case 3: {
                  bestbid = FindFlush(cards);
                if (bestbid == null)
                {
                    priority = 4;
                    bestbid = FindStraight(cards);
                    if (bestbid == null)
                    {
                        priority = 5;
                        bestbid = FindThreeOfAKind(cards);
                        if (bestbid == null)
                        {
                            priority = 6;
                            bestbid = FindTwoPair(cards);
                            if (bestbid == null)
                            {
                                priority = 7;
                                bestbid = FindPair(cards);
                                if (bestbid == null)
                                {
                                    bestbid = SortByRank(cards).Reverse().ToArray();
                                }
                            }
                        }
                    }
                }
            } break;
                case 4: {
                   bestbid = FindStraight(cards);
                if (bestbid == null)
                {
                    priority = 5;
                    bestbid = FindThreeOfAKind(cards);
                    if (bestbid == null)
                    {
                        priority = 6;
                        bestbid = FindTwoPair(cards);
                        if (bestbid == null)
                        {
                            priority = 7;
                            bestbid = FindPair(cards);
                            if (bestbid == null)
                            {
                                bestbid = SortByRank(cards).Reverse().ToArray();
                            }
                        }
                    }
                }
            } break;
                case 5:{
                  bestbid = FindThreeOfAKind(cards);
                if (bestbid == null)
                {
                    priority = 6;
                    bestbid = FindTwoPair(cards);
                    if (bestbid == null)
                    {
                        priority = 7;
                        bestbid = FindPair(cards);
                        if (bestbid == null)
                        {
                            bestbid = SortByRank(cards).Reverse().ToArray();
                        }
                    }
                }
            } break;
            case 6: {
                bestbid = FindTwoPair(cards);
                if (bestbid == null)
                {
                    priority = 7;
                    bestbid = FindPair(cards);
                    if (bestbid == null)
                    {
                        bestbid = SortByRank(cards).Reverse().ToArray();
                    }
                }
            } break;
            case 7:
                bestbid = FindPair(cards);
                if (bestbid == null)
                {
                    bestbid = SortByRank(cards).Reverse().ToArray();
                }
                break;
        }
        //Last sort
        List<int> wordHand = new List<int>();
        // Each finder puts its combination at the front. The first five cards are kept in that
        // order, and the rest are regrouped smallest group first and placed ahead of them. For a
        // 13-card input, the five chosen cards therefore land at indexes 8–12, the slice that
        // EvaluateSpecialHand and IsInvalidSplit treat as the third hand.
        List<int> specHand = new List<int>();
        for (int i = 0; i < bestbid.Length; i++)
        {
            if (i < 5)
            {
                specHand.Add(bestbid[i]);
            }
            else
            {
                wordHand.Add(bestbid[i]);
            }
        }
        List<int> finalHand = new List<int>();
        finalHand.AddRange(SortGroupsByCountAscending(wordHand.ToArray()));
        finalHand.AddRange(specHand);
        return finalHand.ToArray();
    }
    static int[] FindFourOfAKind(int[] cards)
    {
        // After the descending group sort, any group of four comes first, so comparing the first
        // four ranks is enough. Needs at least four cards.
        int[] arraycardSort = SortGroupsByCountDescending(cards);
        if ((GetRank(arraycardSort[0]) == GetRank(arraycardSort[1])) && (GetRank(arraycardSort[0]) == GetRank(arraycardSort[2])) && (GetRank(arraycardSort[0]) == GetRank(arraycardSort[3])))
        {
            //Neu nhu bo bai co tu quy
            return arraycardSort;
        }
        return null;
    }
    static int[] FindFullHouse(int[] cards)
    {
        // Evaluates the first five cards of the grouped order, which hold the largest group and
        // the next one: two triples of ranks 9 and 7 give 9,9,9,7,7, a CU_LU. A group of four at
        // the front gives TU_QUY, so this returns null in that case. Needs at least five cards.
        int[] arraycardSort = SortGroupsByCountDescending(cards);
        HandRank2 type = EvaluateHand(new int[] { arraycardSort[0], arraycardSort[1], arraycardSort[2], arraycardSort[3], arraycardSort[4] });
        if (type == HandRank2.CU_LU)
        {
            return arraycardSort;
        }
        return null;
    }
    static int[] FindFlush(int[] cards)
    {
        // Collects suits with five or more cards; the cards of every other suit go to freecards
        // first.
        var groups = cards.GroupBy(n => GetSuit(n));
        List<int[]> retgroups = new List<int[]>();
        List<int> freecards = new List<int>();
        foreach (var item in groups)
        {
            List<int> tsgrup = new List<int>();
            foreach (var grr in item)
            {
                tsgrup.Add(grr);
            }
            //Check so phan tu co nhieu hon 5
            if (tsgrup.Count >= 5)
            {
                retgroups.Add(tsgrup.ToArray());
            }
            else
            {
                freecards.AddRange(tsgrup);
            }
        }
        if (retgroups.Count <= 0)
        {
            return null;
        }
        //Neu tim thay thi 
        var orGroup = retgroups.OrderByDescending(group => GetRank(group[0]));
        foreach (var item in orGroup)
        {
            foreach (var item2 in item)
            {
                freecards.Add(item2);
            }
        }
        List<int> results = new List<int>();
        for (int i = freecards.Count - 1; i >= 0; i--)
        {
            results.Add(freecards[i]);
        }
        return results.ToArray();
    }
    static int[] FindStraight(int[] cards)
    {
        // Keeps one card per rank, the last card of each rank group, as a run candidate; the other
        // cards of that rank go to freecards.
        var groups = cards.GroupBy(n => GetRank(n));
        List<int> freecards = new List<int>();
        List<int> groupCards = new List<int>();
        foreach (var item in groups)
        {
            List<int> tsgrup = new List<int>();
            foreach (var grr in item)
            {
                tsgrup.Add(grr);
            }
            groupCards.Add(tsgrup[tsgrup.Count - 1]);
            tsgrup.RemoveAt(tsgrup.Count - 1);
            freecards.AddRange(tsgrup);
        }

        // The run predicate only links a card to one whose rank is exactly one higher, so rank 14
        // never joins rank 2 and ranks 14,2,3,4,5 are not found as a run here.
        var allCards = SequenceSplitter.GroupConsecutive(groupCards.Distinct().OrderBy(n => GetRank(n)), (previous, next) =>
                  GetRank(previous) + 1 == GetRank(next)).Distinct();
        List<int[]> retgroups = new List<int[]>();
        foreach (var item in allCards)
        {

            List<int> tsgrup = new List<int>();
            foreach (var grr in item)
            {
                tsgrup.Add(grr);
            }
            //Check so phan tu co nhieu hon 5
            if (tsgrup.Count >= 5)
            {
                retgroups.Add(tsgrup.ToArray());
            }
            else
            {
                freecards.AddRange(tsgrup);
            }
        }
        if (retgroups.Count <= 0)
        {
            return null;
        }
        //Neu tim thay thi 
        var orGroup = retgroups.OrderBy(group => group.Length).ThenBy(group => GetRank(group[0]));
        foreach (var item in orGroup)
        {
            foreach (var item2 in item)
            {
                freecards.Add(item2);
            }
        }
        // groupCards is reused as the output list.
        groupCards.Clear();
        for (int i = freecards.Count - 1; i >= 0; i--)
        {
            groupCards.Add(freecards[i]);
        }
        return groupCards.ToArray();
    }
    static int[] FindThreeOfAKind(int[] cards)
    {
        // The grouped order puts any pair or second triple right after a triple, which makes the
        // first five evaluate as CU_LU, so this returns null then. It only succeeds when the first
        // five are a triple and two single cards of different ranks.
        int[] arraycardSort = SortGroupsByCountDescending(cards);
        HandRank2 type = EvaluateHand(new int[] { arraycardSort[0], arraycardSort[1], arraycardSort[2], arraycardSort[3], arraycardSort[4] });
        if (type == HandRank2.SAM_CO)
        {
            return arraycardSort;
        }
        return null;
    }
    static int[] FindTwoPair(int[] cards)
    {
        // The first five hold the two highest pairs and the next card: pairs of ranks 13, 9 and 4
        // give 13,13,9,9,4, a THU. A triple at the front gives SAM_CO or CU_LU instead, so this
        // returns null.
        int[] arraycardSort = SortGroupsByCountDescending(cards);
        HandRank2 type = EvaluateHand(new int[] { arraycardSort[0], arraycardSort[1], arraycardSort[2], arraycardSort[3], arraycardSort[4] });
        if (type == HandRank2.THU)
        {
            return arraycardSort;
        }
        return null;
    }
    static int[] FindPair(int[] cards)
    {

        // Succeeds only when the first five cards contain exactly one pair and nothing larger,
        // e.g. ranks 8,8,12,6,3.
        int[] arraycardSort = SortGroupsByCountDescending(cards);
        HandRank2 type = EvaluateHand(new int[] { arraycardSort[0], arraycardSort[1], arraycardSort[2], arraycardSort[3], arraycardSort[4] });
        if (type == HandRank2.DOI)
        {
            return arraycardSort;
        }
        return null;
    }
}
