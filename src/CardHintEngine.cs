/*
 * Suggests which hand values can beat the cards on the table, and picks which hand cards to select
 * when the player taps one. Cards are integers: RankOf and SuitOf turn values 1–52 into a rank
 * from 3 to 15 and a suit from 1 to 4. The caller fills the static TablePlayedValues first.
 * GetSuggestedResponse then classifies that set with ClassifyHand and sends it to one Get*Beats
 * routine, gathering results in the shared suggestions list. SelectSameValue goes through
 * SelectHintForCard, which toggles the tapped card or runs Select* routines that set isSelectCard
 * on Card objects; both paths share the grouping helpers GroupByRank, FindConsecutiveGroups,
 * FindSequences and SortByRank.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Every member is static, so the table state and the suggestion buffer are shared by all callers
/// of the class.
/// </summary>
public class CardHintEngine
{
    /// <summary>
    /// Returns every hand value that belongs to some combination able to beat the table, as one
    /// flat array rather than separate combinations. The table must be non-empty; the result is
    /// null in that case and otherwise never null, though it may be empty.
    /// </summary>
    public static Int32[] GetSuggestedResponse(Int32[] handValues)
    {
        try
        {
            // With nothing on the table there is nothing to beat, so the result is null, not an
            // empty array.
            if (TablePlayedValues.Count <= 0)
            {
                TablePlayedValues.Clear();
                return null;
            }

            // suggestions is reused across calls, so it must be emptied before this call's results
            // are added.
            suggestions.Clear();
            // The caller's own array is reordered here, because Array.Sort works in place.
            Array.Sort(handValues);
            // The table is sorted by numeric value, not by rank; cards of one rank still end up
            // ordered by suit, and value 13 (rank 15) sorts before value 14 (rank 3).
            TablePlayedValues.Sort();
            var loaiboritrenbanTay = HandKind.None;
            // Only the table cards decide which kind of combination is needed; the hand is matched
            // against that kind.
            loaiboritrenbanTay = ClassifyHand(TablePlayedValues.ToArray());
            // HandKind.None and any kind without a case leave suggestions empty, so the caller
            // gets an empty array.
            switch (loaiboritrenbanTay)
            {
                case HandKind.Le:
                    var cache = GetSingleBeats(TablePlayedValues.ToArray(), handValues);
                    if (cache != null)
                    {
                        suggestions.AddRange(cache);
                    }

                    break;
                case HandKind.Doi:
                    var cache1 = GetPairBeats(TablePlayedValues.ToArray(), handValues);
                    if (cache1 != null)
                    {
                        suggestions.AddRange(cache1);
                    }

                    break;
                case HandKind.Sanh:
                    var cache2 = GetSequenceBeats(TablePlayedValues.ToArray(), handValues);
                    if (cache2 != null)
                    {
                        suggestions.AddRange(cache2);
                    }

                    break;
                case HandKind.Xam:
                    var cache3 = GetTripleBeats(TablePlayedValues.ToArray(), handValues);
                    if (cache3 != null)
                    {
                        suggestions.AddRange(cache3);
                    }

                    break;
                case HandKind.BaDoiThong:
                    var cache4 = GetThreePairsBeats(TablePlayedValues.ToArray(), handValues);
                    if (cache4 != null)
                    {
                        suggestions.AddRange(cache4);
                    }

                    break;
                case HandKind.TuQuy:
                    var cache5 = GetQuadBeats(TablePlayedValues.ToArray(), handValues);
                    if (cache5 != null)
                    {
                        suggestions.AddRange(cache5);
                    }

                    break;
                case HandKind.BonDoiThong:
                    var cache6 = GetFourPairsBeats(TablePlayedValues.ToArray(), handValues);
                    if (cache6 != null)
                    {
                        suggestions.AddRange(cache6);
                    }

                    break;
            }
        }
        catch (Exception ex)
        {
            // A failure in any matcher is logged, and the method still returns whatever was added
            // before the exception.
            Logger.LogException(ex, null);
        }

        // ToArray gives the caller a separate array, so the next call clearing suggestions does
        // not change it.
        return suggestions.ToArray();
    }

    /// <summary>
    /// Updates isSelectCard on cards after the card with value cardValue is tapped, choosing a
    /// combination of the kind that is on the table. Every path either returns early or runs
    /// exactly one matching branch of the switch.
    /// </summary>
    private static void SelectHintForCard(Int32 cardValue, Card[] cards)
    {
        try
        {
            if (TablePlayedValues.Count <= 0) // Khong có cai nào tren ban ca
            {
                // With nothing on the table, a tap just flips that one card's selection and runs
                // no matcher.
                var reactCard = FindCard(cardValue, cards);
                reactCard.isSelectCard = !reactCard.isSelectCard;
                return;
            }

            //Đánh rồi thì bỏ do
            for (int i = 0; i < cards.Length; i++)
            {
                var card = cards[i];

                // A second tap on a card that is already selected and playable only deselects it.
                if (card.isSelectCard && card.id_Card == cardValue && card.isBatHayChua)
                {
                    card.isSelectCard = false;
                    return;
                }
            }

            //đánh bằng quân bài lên để gợi ý 
            for (int i = 0; i < cards.Length; i++)
            {
                var card = cards[i];

                // When another selected playable card already has the tapped card's rank, the
                // tapped card is simply added, so the player can grow a same-rank group by hand
                // without the matchers replacing the selection.
                if (card.isSelectCard && RankOf(card.id_Card) == RankOf(cardValue) && card.isBatHayChua)
                {
                    var reactCard = FindCard(cardValue, cards);
                    reactCard.isSelectCard = true;
                    return;
                }
            }

            // Only cards that are not isDark and have isBatHayChua set can be picked by the
            // matchers below.
            var arrayCard = new List<Card>();

            for (int i = 0; i < cards.Length; i++)
            {
                if (!cards[i].isDark && cards[i].isBatHayChua)
                {
                    arrayCard.Add(cards[i]);
                }
            }
            var loaiboritrenbanTay = HandKind.None;
            if (TablePlayedValues.Count > 0)
            {
                loaiboritrenbanTay = ClassifyHand(TablePlayedValues.ToArray());
            }

            switch (loaiboritrenbanTay)
            {
                case HandKind.Le:
                    // A single of rank 15 on the table may be answered by another rank-15 single
                    // or by a four-of-a-kind or run of consecutive pairs that contains the tapped
                    // card.
                    if (RankOf(TablePlayedValues[0]) == 15)
                    {
                        if (RankOf(cardValue) == 15) //heo
                        {
                            SelectSingle(cardValue, arrayCard.ToArray());
                            return;
                        }
                        else
                        {
                            // Tries four-of-a-kind first, then four consecutive pairs, then three
                            // consecutive pairs; each later try runs only when the one before
                            // returns false.
                            var checkAllIsTheSame = SelectFourOfAKind(cardValue, arrayCard.ToArray());

                            if (!checkAllIsTheSame)
                            {
                                checkAllIsTheSame = SelectFourConsecutivePairs(cardValue, arrayCard.ToArray());
                                if (!checkAllIsTheSame)
                                {
                                    SelectThreeConsecutivePairs(cardValue, arrayCard.ToArray());
                                }
                            }
                        }
                    }
                    else
                    {
                        SelectSingle(cardValue, arrayCard.ToArray());
                    }

                    break;
                case HandKind.Doi:
                    // Against a rank-15 pair, a tapped rank-15 card first tries to form a pair; if
                    // that fails, or the tapped card has another rank, four-of-a-kind and then
                    // four consecutive pairs are tried.
                    if (RankOf(TablePlayedValues[0]) == 15)
                    {
                        var check = false;
                        if (RankOf(cardValue) == 15) //heo
                        {
                            check = SelectPair(cardValue, arrayCard.ToArray());
                        }

                        if (!check)
                        {
                            if (!SelectFourOfAKind(cardValue, arrayCard.ToArray()))
                            {
                                SelectFourConsecutivePairs(cardValue, arrayCard.ToArray());
                            }
                        }
                    }
                    else
                    {
                        SelectPair(cardValue, arrayCard.ToArray());
                    }

                    break;
                case HandKind.Sanh:
                    // The sequence is built to the same number of cards as the table holds.
                    SelectSequence(cardValue, arrayCard.ToArray(), TablePlayedValues.Count);
                    break;
                case HandKind.Xam:
                    SelectTriple(cardValue, arrayCard.ToArray());
                    break;
                // Against three consecutive pairs, four-of-a-kind is tried before a longer or
                // higher run of pairs.
                case HandKind.BaDoiThong:
                    if (!SelectFourOfAKind(cardValue, arrayCard.ToArray()))
                    {
                        SelectThreeConsecutivePairs(cardValue, arrayCard.ToArray());
                    }

                    break;
                case HandKind.TuQuy:
                    if (!SelectFourOfAKind(cardValue, arrayCard.ToArray()))
                    {
                        SelectFourConsecutivePairs(cardValue, arrayCard.ToArray());
                    }

                    break;
                case HandKind.BonDoiThong:
                    SelectFourConsecutivePairs(cardValue, arrayCard.ToArray());
                    break;
                // HandKind.None leaves the selection unchanged.
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }

    /// <summary>
    /// Picks a combination around the tapped card when there is no table constraint. It tries the
    /// largest kinds first and stops at the first success. Each Select* routine resets selections
    /// as it works, so the selection that remains comes from the last routine tried, with a single
    /// card as the final fallback.
    /// </summary>
    private static void SelectBestCombination(Int32 cardValue, Card[] cards)
    {
        try
        {
            var check = SelectFourOfAKind(cardValue, cards);
            if (!check)
            {
                check = SelectFourConsecutivePairs(cardValue, cards);
                if (!check)
                {
                    check = SelectThreeConsecutivePairs(cardValue, cards);
                    if (!check)
                    {
                        check = SelectTriple(cardValue, cards);
                        if (!check)
                        {
                            check = SelectPair(cardValue, cards);
                            if (!check)
                            {
                                check = SelectSequenceAround(cardValue, cards);
                                if (!check)
                                {
                                    SelectSingle(cardValue, cards);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    /// <summary>
    /// Deselects every card in the given array; an exception such as a null entry is logged instead
    /// of thrown.
    /// </summary>
    private static void ClearSelection(Card[] cards)
    {
        try
        {
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].isSelectCard = false;
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    /// <summary>
    /// Rank cycles through 3..15 once per 13 values: value 1 gives 3, value 13 gives 15, value 14
    /// gives 3 again and value 26 gives 15.
    /// </summary>
    public static Int32 RankOf(Int32 value)
    {
        Int32 ret = (value - 1) % 13 + 3;
        return ret;
    }

    /// <summary>
    /// Kiểm tra giá trị thứ tự chất bài.
    /// </summary>
    public static Int32 SuitOf(Int32 value)
    {
        // Suit advances every 13 values: values 1–13 give 1, 14–26 give 2 and 40–52 give 4.
        return (value - 1) / 13 + 1;
    }

    /// <summary>
    /// Classifies mostly by card count. Two cards always count as Doi and any 5, 7, 9 or 11 cards
    /// as Sanh without checking their ranks; counts of 0 or more than 12 give None.
    /// </summary>
    public static HandKind ClassifyHand(Int32[] values)
    {
        if (values.Length == 1)
        {
            return HandKind.Le;
        }

        if (values.Length == 2)
        {
            return HandKind.Doi;
        }

        if (values.Length == 3)
        {
            // Only the first two entries are compared: when their ranks match the three cards
            // count as Xam, otherwise as Sanh.
            return ClassifyThreeCards(values);
        }

        if (values.Length == 4)
        {
            // Four cards count as TuQuy when the first three share a rank, otherwise as Sanh.
            return ClassifyFourCards(values);
        }

        if (values.Length == 5 || values.Length == 7 || values.Length == 9 || values.Length == 11)
        {
            return HandKind.Sanh;
        }

        if (values.Length == 6)
        {
            return ClassifySixCards(values);
        }

        if (values.Length == 8)
        {
            return ClassifyEightCards(values);
        }

        if (values.Length == 10)
        {
            return ClassifyTenCards(values);
        }

        if (values.Length == 12)
        {
            return ClassifyTwelveCards(values);
        }

        return HandKind.None;
    }

    private static HandKind ClassifyThreeCards(Int32[] values)
    {
        if (RankOf(values[0]) == RankOf(values[1]))
        {
            return HandKind.Xam;
        }

        return HandKind.Sanh;
    }

    private static HandKind ClassifyFourCards(Int32[] values)
    {
        if (
            RankOf(values[0]) == RankOf(values[1]) && RankOf(values[1]) == RankOf(values[2]))
        {
            return HandKind.TuQuy;
        }

        return HandKind.Sanh;
    }

    private static HandKind ClassifySixCards(Int32[] values)
    {
        // The entries are first reduced to ranks and sorted; the test below applies RankOf again
        // to those sorted entries.
        Int32[] cache = new Int32[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            cache[i] = RankOf(values[i]);
        }

        List<Int32> cache1 = cache.ToList();
        cache1.Sort();

        // BaDoiThong needs entries 0 and 1 to match, entries 2 and 3 to match, and the second pair
        // to be one step above the first; entries 4 and 5 are not looked at.
        if (RankOf(cache1[0]) == RankOf(cache1[1]) &&
            RankOf(cache1[2]) == RankOf(cache1[3]) && RankOf(cache1[0]) + 1 == RankOf(cache1[2]))
        {
            return HandKind.BaDoiThong;
        }

        return HandKind.Sanh;
    }

    private static HandKind ClassifyEightCards(Int32[] values)
    {
        // The six-card test runs on the same array and reads only its first four entries, so eight
        // cards count as BonDoiThong whenever those entries pass.
        if (ClassifySixCards(values) == HandKind.BaDoiThong)
        {
            return HandKind.BonDoiThong;
        }

        return HandKind.Sanh;
    }

    private static HandKind ClassifyTenCards(Int32[] values)
    {
        // Ten cards give None when the eight-card test passes, and Sanh otherwise.
        if (ClassifyEightCards(values) == HandKind.BonDoiThong)
        {
            return HandKind.None;
        }

        return HandKind.Sanh;
    }

    /// <summary>
    /// Twelve cards give None when the ten-card test does. Otherwise each term below counts how
    /// many leading entries of the unsorted values array equal the sorted entry at index 0, 2, 4,
    /// 6, 8 or 10, and a total of exactly 6 also gives None.
    /// </summary>
    private static HandKind ClassifyTwelveCards(Int32[] values)
    {
        List<Int32> cache9;

        if (ClassifyTenCards(values) == HandKind.None)
        {
            return HandKind.None;
        }

        cache9 = values.ToList();
        cache9.Sort();

        int cache1 = 0;
        cache1 += values
            .TakeWhile((value) => { return value == cache9[0]; }).ToArray()
            .Length;
        cache1 += values
            .TakeWhile((value) => { return value == cache9[2]; }).ToArray()
            .Length;
        cache1 += values
            .TakeWhile((value) => { return value == cache9[4]; }).ToArray()
            .Length;
        cache1 += values
            .TakeWhile((value) => { return value == cache9[6]; }).ToArray()
            .Length;
        cache1 += values
            .TakeWhile((value) => { return value == cache9[8]; }).ToArray()
            .Length;
        cache1 += values
            .TakeWhile((value) => { return value == cache9[10]; }).ToArray()
            .Length;
        if (cache1 == 6)
        {
            return HandKind.None;
        }

        return HandKind.Sanh;
    }

    /// <summary>
    /// Splits values into groups of equal rank, in order of each rank's first appearance, and drops
    /// ranks that have only one card. Example: [1, 14, 27, 2] has ranks 3, 3, 3, 4 and gives one
    /// group [1, 14, 27].
    /// </summary>
    private static List<Int32[]> GroupByRank(Int32[] values)
    {
        // The work is done on a clone because TakeRankGroup overwrites entries, and the caller's
        // array must stay intact.
        Int32[] cache = (Int32[])values.Clone();
        List<Int32[]> ret = new List<Int32[]>();

        for (int i = 0; i < cache.Length; i++)
        {
            // Zero marks an entry already taken into an earlier group, so values must be non-zero
            // for the grouping to work.
            if (cache[i] != 0)
            {
                Int32[] cache2 = TakeRankGroup(cache, cache[i], i);
                if (cache2 != null)
                {
                    ret.Add(cache2);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Collects every entry from startIndex on that shares value's rank, zeroing each one in the
    /// array passed in so later scans skip it.
    /// </summary>
    private static Int32[] TakeRankGroup(Int32[] values, Int32 value, Int32 startIndex)
    {
        List<Int32> cache = new List<Int32>();

        for (int i = startIndex; i < values.Length; i++)
        {
            if (RankOf(value) == RankOf(values[i]) && values[i] != 0)
            {
                cache.Add(values[i]);
                values[i] = 0;
            }
        }

        cache.Sort();

        // A rank held by a single card gives null, and GroupByRank leaves it out.
        if (cache.Count > 1)
        {
            return cache.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Only rank is compared, so a hand card of equal rank but a different suit is never offered.
    /// Example: table value 5 (rank 7) makes every hand value of rank 8 or more a candidate.
    /// </summary>
    private static List<Int32> GetSingleBeats(Int32[] values, Int32[] handValues)
    {
        Int32 cache = RankOf(values[0]);
        List<Int32> ret = new List<Int32>();

        for (int i = 0; i < handValues.Length; i++)
        {
            Int32 cache1 = RankOf(handValues[i]);
            if (cache1 > cache)
            {
                ret.Add(handValues[i]);
            }
        }

        // Against a rank-15 single, four-of-a-kind cards are offered too, even though their rank
        // is lower; the Contains check stops a value already listed from being added twice.
        if (cache == 15)
        {
            var cache2 = GetFourOfAKinds(handValues);
            if (cache2 != null)
            {
                for (int i = 0; i < cache2.Count; i++)
                {
                    if (!ret.Contains(cache2[i]))
                    {
                        ret.Add(cache2[i]);
                    }
                }
            }
        }

        return ret;
    }

    private static List<Int32> GetPairBeats(Int32[] values, Int32[] handValues)
    {
        List<Int32> ret = new List<Int32>();
        // The rank of the last table value is used; both table cards share a rank when the pair is
        // real, so either would do.
        Int32 cache = RankOf(values[values.Length - 1]);
        var cache3 = GroupByRank(handValues);

        for (int i = 0; i < cache3.Count; i++)
        {
            Int32[] cache4 = cache3[i];
            // Each group holds one rank, so its last element gives the same rank as any other.
            Int32 cache1 = RankOf(cache4[cache4.Length - 1]);
            if (cache1 > cache)
            {
                for (int index = 0; index < cache4.Length; index++)
                {
                    ret.Add(cache4[index]);
                }
            }
        }

        // As with singles, four-of-a-kind groups are added against a rank-15 pair.
        if (cache == 15)
        {
            var cache2 = GetFourOfAKinds(handValues);
            if (cache2 != null)
            {
                for (int i = 0; i < cache2.Count; i++)
                {
                    if (!ret.Contains(cache2[i]))
                    {
                        ret.Add(cache2[i]);
                    }
                }
            }
        }

        return ret;
    }

    private static List<Int32> GetTripleBeats(Int32[] values, Int32[] handValues)
    {
        List<Int32> ret = new List<Int32>();
        Int32 cache = RankOf(values[values.Length - 1]);
        var cache3 = GroupByRank(handValues);

        for (int i = 0; i < cache3.Count; i++)
        {
            Int32[] cache4 = cache3[i];
            // Only groups of three or more count; a group of four is offered whole, so the result
            // can hold more cards than a triple needs.
            if (cache4.Length >= 3)
            {
                Int32 cache1 = RankOf(cache4[cache4.Length - 1]);
                if (cache1 > cache)
                {
                    for (int index = 0; index < cache4.Length; index++)
                    {
                        ret.Add(cache4[index]);
                    }
                }
            }
        }

        return ret;
    }

    private static List<Int32> GetQuadBeats(Int32[] values, Int32[] handValues)
    {
        List<Int32> ret = new List<Int32>();
        Int32 cache = RankOf(values[values.Length - 1]);
        var cache3 = GroupByRank(handValues);

        for (int i = 0; i < cache3.Count; i++)
        {
            Int32[] cache4 = cache3[i];
            // Only complete four-card groups qualify, and the group must be strictly higher in
            // rank than the table's four-of-a-kind.
            if (cache4.Length >= 4)
            {
                Int32 cache1 = RankOf(cache4[cache4.Length - 1]);
                if (cache1 > cache)
                {
                    for (int index = 0; index < cache4.Length; index++)
                    {
                        ret.Add(cache4[index]);
                    }
                }
            }
        }

        return ret;
    }

    private static List<Int32> GetThreePairsBeats(Int32[] values, Int32[] handValues)
    {
        List<Int32> ret = new List<Int32>();
        Int32 cache = RankOf(values[values.Length - 1]);
        // Looks for three adjacent ranks that each have at least two cards in the hand.
        var cache1 = FindConsecutiveGroups(handValues, 3);

        if (cache1 != null)
        {
            // The run is kept only when its last value's rank beats the table's highest rank.
            if (RankOf(cache1[cache1.Count - 1]) > cache)
            {
                for (int index = 0; index < cache1.Count; index++)
                {
                    if (!ret.Contains(cache1[index]))
                    {
                        ret.Add(cache1[index]);
                    }
                }
            }
        }

        // Any four-of-a-kind in the hand is added whatever the rank of the table's pairs.
        var cache2 = GetFourOfAKinds(handValues);
        if (cache2 != null)
        {
            for (int i = 0; i < cache2.Count; i++)
            {
                if (!ret.Contains(cache2[i]))
                {
                    ret.Add(cache2[i]);
                }
            }
        }

        return ret;
    }

    private static List<Int32> GetFourPairsBeats(Int32[] values, Int32[] handValues)
    {
        List<Int32> ret = new List<Int32>();
        Int32 cache = RankOf(values[values.Length - 1]);
        // Same search as for three pairs but needing four adjacent ranks; no four-of-a-kind is
        // added here.
        var cache1 = FindConsecutiveGroups(handValues, 4);

        if (cache1 != null && RankOf(cache1[cache1.Count - 1]) > cache)
        {
            for (int index = 0; index < cache1.Count; index++)
            {
                if (!ret.Contains(cache1[index]))
                {
                    ret.Add(cache1[index]);
                }
            }

        }

        return ret;
    }

    /// <summary>
    /// Finds runs of adjacent ranks in the hand and returns, for each run holding more than two
    /// values, every hand value whose rank falls in it. The results are grouped by run and ordered
    /// by rank.
    /// </summary>
    private static List<Int32[]> FindSequences(Int32[] values)
    {
        Int32[] cache = SortByRank(values);
        List<Int32> lSortValue = new List<Int32>();
        for (int i = 0; i < cache.Length; i++)
        {
            Int32 cache1 = RankOf(cache[i]);
            // Rank 15 is placed below rank 3 by renumbering it 2, so it can start a run.
            if (cache1 == 15)
            {
                cache1 = 2;
            }

            // Rank 14 is kept as 14 and also added as 1, letting it sit either above 13 or below
            // the renumbered 15. Example: ranks 14, 15 and 3 give [1, 2, 3, 14] after sorting,
            // which splits into runs [1, 2, 3] and [14].
            if (cache1 == 14)
            {
                if (!lSortValue.Contains(cache1))
                {
                    lSortValue.Add(cache1);
                }

                cache1 = 1;
            }

            if (!lSortValue.Contains(cache1))
            {
                lSortValue.Add(cache1);
            }
        }

        lSortValue.Sort();

        List<Int32[]> cache1a = new List<Int32[]>();
        int startIndex = 0;
        // TakeConsecutiveRun always returns at least one entry, so startIndex moves forward every
        // pass and the loop ends.
        while (startIndex < lSortValue.Count)
        {
            Int32[] cache3 = TakeConsecutiveRun(lSortValue.ToArray(), startIndex);
            startIndex += cache3.Length;
            cache1a.Add(cache3);
        }

        List<Int32[]> lArrIntTemp = new List<Int32[]>();

        for (int i = 0; i < cache1a.Count; i++)
        {
            List<Int32> cache3 = new List<Int32>();
            for (int index = 0; index < cache1a[i].Length; index++)
            {
                // The renumbered 2 and 1 are turned back into ranks 15 and 14 before real hand
                // values are looked up by rank.
                if (cache1a[i][index] == 2)
                {
                    cache1a[i][index] = 15;
                }

                if (cache1a[i][index] == 1)
                {
                    cache1a[i][index] = 14;
                }

                cache3.AddRange(FindByRank(cache, cache1a[i][index]));
            }

            // The threshold counts hand values, not ranks, so two cards of one rank plus one card
            // of an adjacent rank already pass.
            if (cache3.Count > 2)
            {
                lArrIntTemp.Add(cache3.ToArray());
            }
        }

        return lArrIntTemp;
    }

    /// <summary>
    /// Returns the hand values that can make a longer or higher sequence than the table's. Ranks
    /// are renumbered and split into runs as in FindSequences; runs that are long enough and reach
    /// high enough are turned back into values and cut to size by BuildSequenceBeat. The kept
    /// values are merged without duplicates.
    /// </summary>
    public static List<Int32> GetSequenceBeats(Int32[] tableValues, Int32[] handValues)
    {
        Int32[] sortedTable = SortByRank(tableValues);
        Int32[] sortedHand = SortByRank(handValues);

        Int32 requiredLength = sortedTable.Length;
        Int32 highestRank = RankOf(sortedTable[sortedTable.Length - 1]);

        // When the table sequence ends in rank 15, or in ranks 14 and 15, it is compared by the
        // next rank below them. Example: table ranks 3, 14, 15 are measured by rank 3.
        if (highestRank == 15)
        {
            highestRank = RankOf(sortedTable[sortedTable.Length - 2]);
            if (highestRank == 14)
            {
                highestRank = RankOf(sortedTable[sortedTable.Length - 3]);
            }
        }

        Int32 lowestRank = RankOf(sortedTable[0]);
        if (lowestRank == 14)
        {
            lowestRank = RankOf(sortedTable[1]);
        }

        List<Int32> lSortValue = new List<Int32>();
        // Hand ranks get the same renumbering as in FindSequences, so 15 and 14 can also sit below
        // 3.
        for (int i = 0; i < sortedHand.Length; i++)
        {
            Int32 cache1 = RankOf(sortedHand[i]);
            if (cache1 == 15)
            {
                cache1 = 2;
            }

            if (cache1 == 14)
            {
                if (!lSortValue.Contains(cache1))
                {
                    lSortValue.Add(cache1);
                }

                cache1 = 1;
            }

            if (!lSortValue.Contains(cache1))
            {
                lSortValue.Add(cache1);
            }
        }

        lSortValue.Sort();

        Logger.LogMessage("lSortValue:   " + lSortValue.Count, null);

        List<Int32[]> sanhTimSuToiDa = new List<Int32[]>();
        int runIndex = 0;
        while (runIndex < lSortValue.Count)
        {
            Int32[] cache3 = TakeConsecutiveRun(lSortValue.ToArray(), runIndex);
            runIndex += cache3.Length;
            // A run must hold at least as many distinct ranks as the table has cards.
            if (cache3.Length >= requiredLength)
            {
                var cache = cache3[cache3.Length - 1];
                // cache is a renumbered rank, so a run that ends in the renumbered 1 or 2 has a
                // top of 1 or 2 here.
                if (cache >= highestRank)
                {
                    sanhTimSuToiDa.Add(cache3);
                }
            }
        }

        List<Int32[]> lArrIntTemp = new List<Int32[]>();
        for (int i = 0; i < sanhTimSuToiDa.Count; i++)
        {
            List<Int32> cache3 = new List<Int32>();

            for (int index = 0; index < sanhTimSuToiDa[i].Length; index++)
            {
                if (sanhTimSuToiDa[i][index] == 2)
                {
                    sanhTimSuToiDa[i][index] = 15;
                }

                if (sanhTimSuToiDa[i][index] == 1)
                {
                    sanhTimSuToiDa[i][index] = 14;
                }
                // Turns the run's ranks back into all matching hand values, so one rank may add
                // several values.
                cache3.AddRange(FindByRank(sortedHand, sanhTimSuToiDa[i][index]));
            }

            if (cache3.Count > 0)
            {
                lArrIntTemp.Add(cache3.ToArray());
            }
        }

        List<Int32> ret1 = new List<Int32>();
        for (int i = 0; i < lArrIntTemp.Count; i++)
        {
            // BuildSequenceBeat cuts each candidate run down to a sequence of the table's length
            // that ends at or above the table's top rank.
            Int32[] cache3 = BuildSequenceBeat(sortedTable, SortByRank(lArrIntTemp[i]));
            Logger.LogMessage("=-=-=-=-=     " + cache3.Length, null);
            for (int index = 0; index < cache3.Length; index++)
            {
                if (!ret1.Contains(cache3[index]))
                {
                    ret1.Add(cache3[index]);
                }
            }
        }

        // The whole result is dropped when the last value collected does not rank above the
        // table's highest rank.
        if (ret1.Count > 0 && highestRank >= RankOf(ret1[ret1.Count - 1]))
        {
            ret1.Clear();
        }

        return ret1;
    }

    /// <summary>
    /// Reads a chain of adjacent numbers from startIndex, stopping at the first gap. The input must
    /// be sorted and free of duplicates. Example: [3, 4, 5, 7, 8] from index 0 gives [3, 4, 5], and
    /// from index 3 gives [7, 8].
    /// </summary>
    private static Int32[] TakeConsecutiveRun(Int32[] ranks, Int32 startIndex)
    {

        List<Int32> sanhquetn = new List<Int32>();

        Int32 ssaMax52 = ranks[startIndex];
        sanhquetn.Add(ranks[startIndex]);

        for (int i = startIndex + 1; i < ranks.Length; i++)
        {
            if (ssaMax52 == ranks[i] - 1)
            {
                sanhquetn.Add(ranks[i]);
                ssaMax52 = ranks[i];
            }
            else
            {
                break;
            }
        }

        sanhquetn.Sort();
        return sanhquetn.ToArray();
    }

    /// <summary>
    /// Returns every value of the given rank, in input order; the array is empty when none match.
    /// </summary>
    private static Int32[] FindByRank(Int32[] handValues, Int32 rank)
    {
        List<Int32> cache = new List<Int32>();
        for (int i = 0; i < handValues.Length; i++)
        {
            if (rank == RankOf(handValues[i]))
            {
                cache.Add(handValues[i]);
            }
        }

        return cache.ToArray();
    }

    /// <summary>
    /// Builds one beating sequence from candidates of a single run. It keeps every candidate at or
    /// above the table's top rank, then adds lower ranks step by step until the table's length is
    /// reached.
    /// </summary>
    private static Int32[] BuildSequenceBeat(Int32[] tableValues, Int32[] candidates)
    {
        List<Int32> cache = new List<Int32>();

        Int32 highestRank = RankOf(tableValues[tableValues.Length - 1]);
        if (highestRank == 15)
        {
            highestRank = RankOf(tableValues[tableValues.Length - 2]);
            if (highestRank == 14)
            {
                highestRank = RankOf(tableValues[tableValues.Length - 3]);
            }
        }

        // When the table's lowest card has rank 14, the next card is used as the lower bound
        // instead.
        Int32 lowestRank = RankOf(tableValues[0]);
        if (lowestRank == 14)
        {
            lowestRank = RankOf(tableValues[1]);
        }

        cache.AddRange(SortByRank(candidates).ToList());


        // Candidates ranked below the table's lowest rank are dropped, so they cannot be used to
        // extend the sequence downward.
        for (int i = 0; i < candidates.Length; i++)
        {
            if (RankOf(candidates[i]) < lowestRank)
            {
                cache.Remove(candidates[i]);
            }
        }

        Logger.LogMessage("lTemp    " + cache.Count, null);
        List<Int32> ret = new List<Int32>();

        Int32 lowestIndex = 0;
        Int32 previousRank = 0;
        int rankCount = 0;

        // Walks down from the highest candidate while ranks stay at or above the table's top rank.
        // It counts distinct ranks and remembers the index of the lowest one taken, where the
        // extension will start.
        for (int i = cache.Count - 1; i >= 0; i--)
        {
            Int32 cache1 = RankOf(cache[i]);
            Logger.LogMessage(highestRank + "   =-=-===   " + cache1, null);

            if (cache1 >= highestRank)
            {
                lowestIndex = i;
                ret.Add(cache[i]);
                if (previousRank != cache1)
                {
                    rankCount++;
                    previousRank = cache1;
                }
            }
            else
            {
                break;
            }
        }

        // When more than two ranks were taken, the count is lowered by one, because ExtendSequence
        // counts the rank at lowestIndex again when it starts.
        if (rankCount > 2)
        {
            rankCount--;
        }

        Logger.LogMessage(rankCount + " indexForced    " + lowestIndex, null);
        // Needs a non-empty cache, because ExtendSequence reads the entry at lowestIndex straight
        // away.
        Int32[] extended = ExtendSequence(rankCount, lowestIndex, cache, tableValues.Length);

        Logger.LogMessage("sanh theo do dai:   " + extended.Length, null);

        for (int i = 0; i < extended.Length; i++)
        {
            if (!ret.Contains(extended[i]))
            {
                ret.Add(extended[i]);
            }
        }

        return SortByRank(ret.ToArray());
    }

    /// <summary>
    /// Walks candidates downward from startIndex. It takes every value with the current anchor
    /// rank, and steps the anchor down whenever the next rank is exactly one lower. Entries that
    /// fit neither case are skipped. The walk stops once count reaches length. Example: ranks [5,
    /// 6, 7, 7, 8], start 4, count 1, length 3 give values of ranks 8, 7, 7, 6.
    /// </summary>
    private static Int32[] ExtendSequence(Int32 count, Int32 startIndex, List<int> candidates, Int32 length)
    {
        List<Int32> sanhquetn = new List<Int32>();

        Int32 ssaMax52 = candidates[startIndex];
        Int32 cache2 = count;
        Logger.LogMessage("do dai sanh     " + length, null);

        for (int i = startIndex; i >= 0; i--)
        {
            Int32 cache = RankOf(candidates[i]);
            Logger.LogMessage((cache2) + "   vlllll   " + (cache), null);
            // Values with the anchor's rank are all kept, so the result can hold several cards of
            // one rank while count still counts ranks.
            if (RankOf(ssaMax52) == cache)
            {
                if (!sanhquetn.Contains(candidates[i]))
                {
                    sanhquetn.Add(candidates[i]);
                }
            }
            else
            {
                if (RankOf(ssaMax52) == cache + 1)
                {
                    ssaMax52 = candidates[i];
                    cache2++;
                    if (!sanhquetn.Contains(candidates[i]))
                    {
                        sanhquetn.Add(candidates[i]);
                    }
                }
            }

            if (cache2 >= length)
            {
                break;
            }
        }

        return sanhquetn.ToArray();
    }

    /// <summary>
    /// Finds pairCount adjacent ranks that each have at least two cards and returns all values of
    /// those ranks, or null. Example: ranks 3,3,4,4,5,5 with pairCount 3 give three groups; steps
    /// 3→4 and 4→5 raise groupCount to 3, and all six values come back.
    /// </summary>
    public static List<Int32> FindConsecutiveGroups(Int32[] handValues, Int32 pairCount)
    {
        List<Int32> ret = new List<Int32>();
        Int32 groupCount = 1;

        try
        {
            // SortByRank puts the values in rank order first, so GroupByRank yields its groups in
            // ascending rank.
            var cache6 =
                GroupByRank(SortByRank(handValues));
            cache6.OrderBy((group) => { return group[0]; })
                .ThenBy((item) => { return item[0]; });

            // Fewer paired ranks than required can never make the run, so the method returns null
            // before scanning.
            if (cache6.Count < pairCount)
            {
                return null;
            }


            ret.Clear();

            for (int i = 1; i < cache6.Count; i++)
            {
                if (groupCount >= pairCount)
                {
                    break;
                }

                Int32 cache1 = RankOf(cache6[i - 1][0]);
                Int32 cache2 = RankOf(cache6[i][0]);

                // When two adjacent groups differ by exactly one rank, the lower group joins the
                // run, and the upper one too unless it is rank 15.
                if (cache1 + 1 == cache2)
                {
                    for (int j = 0; j < cache6[i - 1].Length; j++)
                    {
                        if (!ret.Contains(cache6[i - 1][j]))
                        {
                            ret.Add(cache6[i - 1][j]);
                        }
                    }

                    // A rank-15 group never extends the run or raises groupCount, so rank 15 is
                    // never part of a run of pairs.
                    if (cache2 != 15)
                    {
                        groupCount += 1;
                        for (int index = 0; index < cache6[i].Length; index++)
                        {
                            if (!ret.Contains(cache6[i][index]))
                            {
                                ret.Add(cache6[i][index]);
                            }
                        }
                    }
                }
                else
                {
                    // A gap before the target is reached restarts the run with the current group
                    // alone.
                    if (groupCount >= pairCount)
                    {
                        break;
                    }
                    else
                    {
                        groupCount = 1;
                        ret.Clear();
                        for (int index = 0; index < cache6[i].Length; index++)
                        {
                            if (!ret.Contains(cache6[i][index]))
                            {
                                ret.Add(cache6[i][index]);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogException(e, null);
        }

        // Groups can hold three or four cards, so the result may have more than two values per
        // rank; the check only needs at least two per required rank.
        if (ret.Count >= pairCount * 2 && groupCount >= pairCount)
        {
            return ret;
        }

        return null;
    }

    /// <summary>
    /// Returns all values of every rank held four times; the list is empty, never null, when there
    /// is none.
    /// </summary>
    private static List<Int32> GetFourOfAKinds(Int32[] handValues)
    {
        List<Int32> ret = new List<Int32>();

        var canel = GroupByRank(handValues);

        for (int i = 0; i < canel.Count; i++)
        {
            Int32[] cache4 = canel[i];
            if (cache4.Length >= 4)
            {
                for (int index = 0; index < cache4.Length; index++)
                {
                    ret.Add(cache4[index]);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Removes duplicate values by using them as dictionary keys, then orders the rest by rank
    /// ascending. The order within one rank is not set by this sort.
    /// </summary>
    public static Int32[] SortByRank(Int32[] values)
    {
        Dictionary<Int32, Int32> cache = new Dictionary<Int32, Int32>();
        for (int i = 0; i < values.Length; i++)
        {
            Int32 cache1 = RankOf(values[i]);
            if (!cache.ContainsKey(values[i]))
            {
                cache.Add(values[i], cache1);
            }
        }

        List<Int32> ret = new List<Int32>();

        foreach (var pair in
            cache.OrderBy((entry) => { return entry.Value; }))
        {
            ret.Add(pair.Key);
        }

        return ret.ToArray();
    }


    /// <summary>
    /// Entry point for a tapped card; only its id_Card is passed on.
    /// </summary>
    public static void SelectSameValue(Card card, Card[] cards)
    {
        SelectHintForCard(card.id_Card, cards);
    }

    /// <summary>
    /// Selects exactly the card or cards whose id_Card equals value, after clearing all others.
    /// </summary>
    private static void SelectSingle(Int32 value, Card[] cards)
    {
        ClearSelection(cards);
        for (int i = 0; i < cards.Length; i++)
        {
            var card = cards[i];
            card.isSelectCard = false;
            if (card.id_Card == value)
            {
                card.isSelectCard = true;
            }
        }
    }

    /// <summary>
    /// Selects the tapped card and the first other card of its rank met in array order, then stops
    /// at two. Example: same-rank cards A, B (tapped), C in that order leave A and B selected. The
    /// result is true only when two cards were selected.
    /// </summary>
    private static bool SelectPair(Int32 value, Card[] cards)
    {
        ClearSelection(cards);
        var hasTemp = false;
        Int32 cache = 0;
        for (int i = 0; i < cards.Length; i++)
        {
            var card = cards[i];
            card.isSelectCard = false;
            if (RankOf(card.id_Card) == RankOf(value))
            {
                if (card.id_Card == value)
                {
                    card.isSelectCard = true;
                    cache += 1;
                }
                else
                {
                    if (!hasTemp)
                    {
                        card.isSelectCard = true;
                        cache += 1;
                        hasTemp = true;
                    }
                }
            }

            if (cache == 2)
            {
                break;
            }
        }

        if (cache == 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gathers the cards that share the tapped card's rank and notes the tapped card's position
    /// among them. Exactly three are all selected. With four, the tapped position picks which end
    /// is dropped: position 0 or 1 drops the last, 2 or 3 drops the first, so the tapped card is
    /// always kept. Two cards select only one and give false.
    /// </summary>
    private static bool SelectTriple(Int32 value, Card[] cards)
    {
        ClearSelection(cards);
        var cache = 0;
        var IndexTemp = -1;
        List<Card> cache1 = new List<Card>();
        for (int i = 0; i < cards.Length; i++)
        {
            var card = cards[i];
            card.isSelectCard = false;
            if (RankOf(card.id_Card) == RankOf(value))
            {
                if (card.id_Card == value)
                {
                    IndexTemp = cache1.Count;
                }

                cache1.Add(card);
            }
        }

        if (cache1.Count == 3)
        {
            for (int i = 0; i < cache1.Count; i++)
            {
                var card = cache1[i];
                card.isSelectCard = true;
                cache += 1;
            }
        }
        else
        {
            if (IndexTemp < 2)
            {
                for (int i = 0; i < cache1.Count - 1; i++)
                {
                    var card = cache1[i];
                    card.isSelectCard = true;
                    cache += 1;
                }
            }
            else
            {
                for (int i = 1; i < cache1.Count; i++)
                {
                    var card = cache1[i];
                    card.isSelectCard = true;
                    cache += 1;
                }
            }
        }

        if (cache == 3)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Selects every non-dark card with the tapped card's rank, the tapped card included, and
    /// reports success only when there are exactly four.
    /// </summary>
    private static bool SelectFourOfAKind(Int32 value, Card[] cards)
    {
        ClearSelection(cards);
        var cache = 0;
        for (int i = 0; i < cards.Length; i++)
        {
            var card = cards[i];
            card.isSelectCard = false;
            if (!card.isDark)
            {
                if (card.id_Card == value)
                {
                    card.isSelectCard = true;
                    cache += 1;
                }

                if (RankOf(card.id_Card) == RankOf(value) && card.id_Card != value)
                {
                    card.isSelectCard = true;
                    cache += 1;
                }
            }
        }

        if (cache == 4)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Selects a sequence of length cards around the tapped card from the first run that contains
    /// it. The tapped card is always selected. The other cards are selected only when enough
    /// adjacent ranks are found, first upward, then downward from the tapped card.
    /// </summary>
    private static void SelectSequence(Int32 cardValue, Card[] cards, Int32 length)
    {
        try
        {
            ClearSelection(cards);
            List<Int32> cache = new List<Int32>();
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i].isBatHayChua)
                {
                    cache.Add(cards[i].id_Card);
                }
            }
            var cache10 = FindSequences(cache.ToArray());
            if (cache10.Count <= 0)
            {
                return;
            }

            List<Int32> lSortValue8 = new List<Int32>();
            for (int i = 0; i < cache10.Count; i++)
            {
                // Only the first run containing the tapped value is used.
                if (cache10[i].Contains(cardValue))
                {
                    lSortValue8.AddRange(cache10[i]);
                    break;
                }
            }

            Int32 cache2 = 0;
            Int32 ssaMax52 = 0;
            for (int i = 0; i < lSortValue8.Count; i++)
            {
                var reactCard = FindCard(lSortValue8[i], cards);
                if (reactCard != null && reactCard.id_Card == cardValue)
                {
                    reactCard.isSelectCard = true;
                    cache2 += 1;
                    ssaMax52 = i;
                    break;
                }
            }

            // Runs of two or fewer values cannot give a sequence, so only the tapped card stays
            // selected.
            if (lSortValue8.Count <= 2)
            {
                return;
            }

            List<Card> ret1 = new List<Card>();

            Int32 sanhquetn44 = cardValue;
            for (int i = ssaMax52 + 1; i < lSortValue8.Count; i++)
            {
                if (cache2 >= length)
                {
                    break;
                }

                // Moving upward, only a value exactly one rank above the last one taken is added,
                // so each higher rank adds its first value in run order.
                if (RankOf(sanhquetn44) == RankOf(lSortValue8[i]) - 1)
                {
                    var reactCard = FindCard(lSortValue8[i], cards);
                    if (reactCard != null)
                    {
                        ret1.Add(reactCard);
                        sanhquetn44 = lSortValue8[i];
                        cache2 += 1;
                    }
                }
            }

            // If the upward pass falls short, the scan goes below the tapped card, starting again
            // from its rank.
            if (cache2 < length)
            {
                sanhquetn44 = cardValue;

                for (int i = ssaMax52 - 1; i >= 0; i--)
                {
                    if (cache2 >= length)
                    {
                        break;
                    }

                    if (RankOf(sanhquetn44) == RankOf(lSortValue8[i]) + 1)
                    {
                        var cache1 = FindCard(lSortValue8[i], cards);
                        if (cache1 != null)
                        {
                            ret1.Add(cache1);
                            sanhquetn44 = lSortValue8[i];
                            cache2 += 1;
                        }
                    }
                }
            }

            // Cards gathered in the two passes are selected only when the full length was reached;
            // otherwise the tapped card stays selected alone.
            if (cache2 >= length)
            {
                for (int i = 0; i < ret1.Count; i++)
                {
                    ret1[i].isSelectCard = true;
                }
            }
        }
        catch (Exception c)
        {
            Logger.LogException(c, null);
        }
    }

    /// <summary>
    /// Selects the longest sequence of single cards around the tapped card, for when the table is
    /// free. It returns true when at least two other cards join the tapped one.
    /// </summary>
    public static Boolean SelectSequenceAround(Int32 value, Card[] cards)
    {
        try
        {
            ClearSelection(cards);
            List<Int32> cache = new List<Int32>();
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i].isBatHayChua)
                {
                    cache.Add(cards[i].id_Card);
                }
            }

            var cache10 = FindSequences(cache.ToArray());

            List<Int32> lSortValue8 = new List<Int32>();
            for (int i = 0; i < cache10.Count; i++)
            {
                if (cache10[i].Contains(value))
                {
                    lSortValue8.AddRange(cache10[i]);
                    break;
                }
            }

            // With no usable run, the tapped card is selected alone and false is returned, which
            // lets SelectBestCombination fall back to a single.
            if (lSortValue8.Count <= 0 || lSortValue8.Count <= 2)
            {
                var sanhquetn9 = FindCard(value, cards);
                if (sanhquetn9 != null)
                {
                    sanhquetn9.isSelectCard = true;
                }

                return false;
            }

            // Drops later entries that repeat the kept entry's rank; when the tapped value is the
            // repeat, the kept entry is removed instead, so the tapped card is more likely to stay
            // in the run.
            Int32 cache1 = lSortValue8[0];
            for (int i = 1; i < lSortValue8.Count; i++)
            {
                if (RankOf(cache1) == RankOf(lSortValue8[i]))
                {
                    if (lSortValue8[i] != value)
                    {
                        lSortValue8.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        lSortValue8.Remove(cache1);
                    }
                }
                else
                {
                    cache1 = lSortValue8[i];
                }
            }

            Int32 ssaMax52 = 0;

            for (int i = 0; i < lSortValue8.Count; i++)
            {
                var reactCard = FindCard(lSortValue8[i], cards);
                if (reactCard != null && reactCard.id_Card == value)
                {
                    reactCard.isSelectCard = true;
                    ssaMax52 = i;
                    break;
                }
            }

            if (lSortValue8.Count <= 2)
            {
                return false;
            }

            List<Card> ret1 = new List<Card>();

            // Takes every remaining run entry above the tapped position, then every one below it,
            // with no check on length.
            for (int i = ssaMax52 + 1; i < lSortValue8.Count; i++)
            {
                var reactCard = FindCard(lSortValue8[i], cards);
                if (reactCard != null)
                {
                    ret1.Add(reactCard);
                }
            }

            for (int i = ssaMax52 - 1; i >= 0; i--)
            {
                var reactCard = FindCard(lSortValue8[i], cards);
                if (reactCard != null)
                {
                    ret1.Add(reactCard);
                }
            }

            if (ret1.Count >= 2)
            {
                for (int i = 0; i < ret1.Count; i++)
                {
                    ret1[i].isSelectCard = true;
                }

                return true;
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }

        return false;
    }

    /// <summary>
    /// Linear search by id_Card; returns the first match, or null when none has that value.
    /// </summary>
    private static Card FindCard(Int32 value, Card[] cards)
    {
        for (int i = 0; i < cards.Length; i++)
        {
            if (value == cards[i].id_Card)
            {
                return cards[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Selects three consecutive pairs from the cards of one run found by FindConsecutiveGroups.
    /// Rank-15 cards are left out, and at least six cards must remain. It keeps the first two
    /// values of each rank in order, clears the given cards, then selects six of the kept values so
    /// that the tapped card or one card of its rank is included.
    /// </summary>
    private static Boolean SelectThreePairs(Int32 value, Card[] handCards)
    {
        List<Card> temp = handCards.ToList();
        for (int i = 0; i < temp.Count; i++)
        {
            if (RankOf(temp[i].id_Card) == 15)
            {
                temp.RemoveAt(i);
            }
        }

        if (temp.Count < 6)
        {
            return false;
        }

        temp.OrderBy((card) => { return RankOf(card.id_Card); })
            .ThenBy((item) => { return RankOf(item.id_Card); });

        Int32 cache4 = RankOf(handCards[0].id_Card);
        List<Int32> cache5 = new List<Int32>();
        cache5.Add(handCards[0].id_Card);
        Int32 cache1 = 0;

        // A new rank resets cache1 and keeps its first value; within one rank only the second
        // value is also kept, so each rank adds at most two.
        for (int i = 1; i < temp.Count; i++)
        {
            if (cache4 != RankOf(temp[i].id_Card))
            {
                cache4 = RankOf(temp[i].id_Card);
                cache1 = 0;
                if (!cache5.Contains(temp[i].id_Card))
                {
                    cache5.Add(temp[i].id_Card);
                }
            }
            else
            {
                if (cache1 == 0)
                {
                    if (!cache5.Contains(temp[i].id_Card))
                    {
                        cache5.Add(temp[i].id_Card);
                    }
                }

                cache1 += 1;
            }
        }

        if (cache5.Count < 6)
        {
            return false;
        }

        for (int i = 0; i < handCards.Length; i++)
        {
            handCards[i].isSelectCard = false;
        }

        // When the tapped value is among the kept pairs, six are selected as they stand; with
        // eight kept, the lowest or the highest pair is dropped so the tapped card's rank remains.
        if (cache5.Contains(value))
        {


            if (cache5.Count == 6)
            {
                for (int i = 0; i < cache5.Count; i++)
                {
                    var card = FindCard(cache5[i], handCards);
                    card.isSelectCard = true;
                }
            }

            if (cache5.Count == 8)
            {
                var temp2 = FindCard(cache5[cache5.Count - 1], handCards);

                if (RankOf(temp2.id_Card) == RankOf(value))
                {
                    for (int i = cache5.Count - 1; i >= 2; i--)
                    {
                        var card = FindCard(cache5[i], handCards);
                        card.isSelectCard = true;
                    }
                }
                else
                {
                    for (int i = 0; i < cache5.Count - 2; i++)
                    {
                        var card = FindCard(cache5[i], handCards);
                        card.isSelectCard = true;
                    }
                }
            }
        }
        else
        {
            // When the tapped card is a third or fourth card of its rank, it is selected in place
            // of one of the kept values of that rank, so its rank still shows two selected cards.
            if (cache5.Count == 6)
            {
                var HaiLot = FindCard(value, handCards);
                HaiLot.isSelectCard = true;
                Int32 cache = 0;

                for (int i = 0; i < cache5.Count; i++)
                {
                    var card = FindCard(cache5[i], handCards);

                    if (RankOf(card.id_Card) == RankOf(value))
                    {
                        if (cache == 0)
                        {
                            card.isSelectCard = true;
                        }

                        cache += 1;
                    }
                    else
                    {
                        card.isSelectCard = true;
                    }
                }
            }

            if (cache5.Count == 8)
            {
                var HaiLot = FindCard(value, handCards);
                HaiLot.isSelectCard = true;
                Int32 cache = 0;
                var temp2 = FindCard(cache5[cache5.Count - 1], handCards);

                if (RankOf(temp2.id_Card) == RankOf(value))
                {
                    for (int i = cache5.Count - 2; i >= 2; i--)
                    {
                        var card = FindCard(cache5[i], handCards);
                        card.isSelectCard = true;
                    }
                }
                else
                {
                    for (int i = 0; i < cache5.Count - 2; i++)
                    {
                        var card = FindCard(cache5[i], handCards);
                        if (RankOf(card.id_Card) == RankOf(value))
                        {
                            if (cache == 0)
                            {
                                card.isSelectCard = true;
                            }

                            cache += 1;
                        }
                        else
                        {
                            card.isSelectCard = true;
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Checks that the playable cards hold three consecutive pairs that include the tapped value,
    /// then lets SelectThreePairs pick the cards. Cards outside the run are not touched here.
    /// </summary>
    private static Boolean SelectThreeConsecutivePairs(Int32 value, Card[] cards)
    {
        List<Int32> temp = new List<Int32>();

        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i].isBatHayChua)
            {
                temp.Add(cards[i].id_Card);
            }
        }

        var temp2 = FindConsecutiveGroups(temp.ToArray(), 3);

        if (temp2 == null)
        {
            return false;
        }

        // The run found must contain the tapped value itself, not just a card of the same rank.
        if (!temp2.Contains(value))
        {
            return false;
        }

        List<Card> cache5 = new List<Card>();

        for (int i = 0; i < temp2.Count; i++)
        {
            cache5.Add(FindCard(temp2[i], cards));
        }

        return SelectThreePairs(value, cache5.ToArray());
    }

    /// <summary>
    /// Selects four consecutive pairs from the given cards, which must hold at least eight cards
    /// after rank-15 cards are removed. It keeps up to two values per rank and selects them all.
    /// When the tapped value is not among them, it is swapped in for one value of its rank.
    /// </summary>
    private static Boolean SelectFourPairs(Int32 value, Card[] handCards)
    {
        ClearSelection(handCards);
        List<Card> temp = handCards.ToList();
        for (int i = 0; i < temp.Count; i++)
        {
            if (RankOf(temp[i].id_Card) == 15)
            {
                temp.RemoveAt(i);
            }
        }

        if (temp.Count < 8)
        {
            return false;
        }

        temp.OrderBy((card) => { return RankOf(card.id_Card); })
            .ThenBy((item) => { return RankOf(item.id_Card); });
        Int32 cache1 = 0;
        Int32 cache2 = RankOf(temp[0].id_Card);
        List<Int32> cache3 = new List<Int32>();

        cache3.Add(handCards[0].id_Card);
        cache1 = 0;

        for (int i = 1; i < temp.Count; i++)
        {
            if (cache2 == RankOf(temp[i].id_Card))
            {
                if (cache1 == 0)
                {
                    if (!cache3.Contains(handCards[i].id_Card))
                    {
                        cache3.Add(handCards[i].id_Card);
                    }
                }

                cache1 += 1;
            }
            else
            {
                cache2 = RankOf(handCards[i].id_Card);
                cache1 = 0;
                if (!cache3.Contains(handCards[i].id_Card))
                {
                    cache3.Add(handCards[i].id_Card);
                }
            }
        }

        if (cache3.Count < 8)
        {
            return false;
        }

        if (cache3.Contains(value))
        {
            for (int i = 0; i < cache3.Count; i++)
            {
                var card = FindCard(cache3[i], handCards);
                card.isSelectCard = true;
            }
        }
        else
        {
            // The tapped card is selected first, and the first kept value of its rank is also
            // selected; later kept values of that rank are skipped.
            var HaiLot = FindCard(value, handCards);
            HaiLot.isSelectCard = true;
            var cache = false;

            for (int i = 0; i < cache3.Count; i++)
            {
                var card = FindCard(cache3[i], handCards);

                if (RankOf(value) == RankOf(cache3[i]))
                {
                    if (!cache)
                    {
                        card.isSelectCard = true;
                    }

                    cache = true;
                }
                else
                {
                    card.isSelectCard = true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Same checks as SelectThreeConsecutivePairs but needing four adjacent paired ranks; the run's
    /// Card objects go to SelectFourPairs.
    /// </summary>
    private static Boolean SelectFourConsecutivePairs(Int32 value, Card[] cards)
    {
        List<Int32> temp = new List<Int32>();

        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i].isBatHayChua)
            {
                temp.Add(cards[i].id_Card);
            }
        }

        var temp2 = FindConsecutiveGroups(temp.ToArray(), 4);

        if (temp2 == null)
        {
            return false;
        }

        if (!temp2.Contains(value))
        {
            return false;
        }

        List<Card> cache5 = new List<Card>();

        for (int i = 0; i < temp2.Count; i++)
        {
            cache5.Add(FindCard(temp2[i], cards));
        }

        return SelectFourPairs(value, cache5.ToArray());
    }

    /// <summary>
    /// Buffer filled by GetSuggestedResponse; it is cleared at the start of each call that finds
    /// cards on the table.
    /// </summary>
    private static List<Int32> suggestions = new List<Int32>();

    /// <summary>
    /// Values of the cards to beat, set by the caller; an empty list means a free lead.
    /// GetSuggestedResponse sorts it in place.
    /// </summary>
    public static List<Int32> TablePlayedValues = new List<int>();
}
