/*
 * Finds card combinations in a hand of integer-coded cards and orders the hand so those
 * combinations come first. Cards are decoded with GetRank and GetSuit. A meld is three or more
 * cards of one rank, or three or more cards of one suit whose ranks climb by one. Melds are found
 * by grouping on rank, then grouping on suit and passing each rank-ordered suit to
 * SequenceSplitter.GroupConsecutive. FindMelds, GetMeldCards and IsMeld share this two-pass scan,
 * while GetPlayableCards and the public FindCombinableCards use the private FindMelds overload to
 * decide which melds a batch of new cards breaks up. ArrangeHand puts meld cards first and sorts
 * the rest by a mode that it advances on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MeldFinder  {
    /// <summary>
    /// Cards 1 to 52 map to ranks 1 to 13: card 13 gives 13, and card 27 gives (26 % 13) + 1 = 1.
    /// Card 0 gives rank 0, because C# keeps the sign of the dividend in %.
    /// </summary>
    public static int GetRank(int card)
    {
        int rank = (card - 1) % 13 + 1;
        return rank;
    }
    /// <summary>
    /// Cards 1 to 52 map to suits 1 to 4 in blocks of 13: card 13 is suit 1, and card 40 is (39 /
    /// 13) + 1 = 4.
    /// </summary>
    public static int GetSuit(int card)
    {
        int suit = (card - 1) / 13 + 1;
        return suit;
    }

    /// <summary>
    /// Rank and suit of a card, for the log: card 14 gives "1-2".
    /// </summary>
    public static string GetCardName(int card)
    {
        return GetRank(card) + "-" + GetSuit(card);
    }

    //开始寻找牌型
    public static List<int[]> FindMelds(int[] cards)
    {
        //四条和顺子
        List<int[]> melds = new List<int[]>(); ;
        // Returns every set and every run as separate arrays, so one card can sit in both a set
        // and a run. Ranks do not wrap: 13 followed by 1 fails the rank-plus-one test.
        List<int> group = new List<int>();

        //开始寻找四条牌型
        var rankGroups = cards.GroupBy(card => {return GetRank(card);});
        foreach (var rankGroup in rankGroups)
        {
            // Clearing the shared list is safe because each kept group was already copied out by
            // ToArray.
            group.Clear();
            foreach (var card in rankGroup)
                group.Add(card);
            //三张及以上相同的制成四条
            if (group.Count > 2)
                melds.Add(group.ToArray());
        }

        //开始寻找顺子
        var suitRuns = cards.GroupBy(card => { return GetSuit(card); })
            .Select(suitGroup => SequenceSplitter.GroupConsecutive(suitGroup.OrderBy(GetRank), (previous, next) => GetRank(previous) + 1 == GetRank(next)));
        foreach (var runs in suitRuns)
        {
            foreach (var run in runs)
            {
                //三张及以上连续的组成顺子
                var runCards = run.ToList();

                if (runCards.Count > 2)
                    melds.Add(runCards.ToArray());
            }
        }
        return melds;
    }
    /// <summary>
    /// Runs the same scan as the public overload, but every card in a rank group or run that is too
    /// small goes to leftovers. A card lands there once for each pass that rejects it, and a card
    /// used in a set can still be a leftover from the suit pass, so callers apply Distinct where
    /// repeats matter.
    /// </summary>
    private static List<int[]> FindMelds(int[] cards, out List<int> leftovers)
    {
        //四条和顺子
        List<int[]> melds = new List<int[]>();
        List<int> group = new List<int>();
        List<int> remaining = new List<int>();

        //开始寻找四条牌型
        var rankGroups = cards.GroupBy(card => { return GetRank(card); });
        foreach (var rankGroup in rankGroups)
        {
            group.Clear();
            foreach (var card in rankGroup)
                group.Add(card);
            //三张及以上相同的制成四条
            if (group.Count > 2)
                melds.Add(group.ToArray());
            else
                remaining.AddRange(group);
        }

        //开始寻找顺子
        var suitRuns = cards.GroupBy(card => { return GetSuit(card); })
            .Select(suitGroup => SequenceSplitter.GroupConsecutive(suitGroup.OrderBy(GetRank), (previous, next) => GetRank(previous) + 1 == GetRank(next)));
        foreach (var runs in suitRuns)
        {
            foreach (var run in runs)
            {
                //三张及以上连续的组成顺子
                var runCards = run.ToList();

                if (runCards.Count > 2)
                    melds.Add(runCards.ToArray());
                else
                    remaining.AddRange(runCards);
            }
        }
        leftovers = remaining;
        return melds;
    }
    //获取所有组成牌型的牌
    public static int[] GetMeldCards(int[] cards)
    {
        // Returns the cards of all melds without repeats: set cards first, in rank-group order,
        // then run cards not already taken. The Contains checks keep a card that is in both a set
        // and a run from being listed twice.
        List<int> meldCards = new List<int>();
        List<int> group = new List<int>();

        //开始寻找四条牌型
        var rankGroups = cards.GroupBy(card => { return GetRank(card); });
        foreach (var rankGroup in rankGroups)
        {
            group.Clear();
            group.AddRange(rankGroup.ToList());
            //三张及以上相同的制成四条
            if (group.Count > 2)
            {
                for (int i = 0; i < group.Count; i++)
                {
                    if (!meldCards.Contains(group[i]))
                        meldCards.Add(group[i]);
                }
            }
        }

        //开始寻找顺子
        var suitRuns = cards.GroupBy(card => { return GetSuit(card); })
            .Select(suitGroup => SequenceSplitter.GroupConsecutive(suitGroup.OrderBy(GetRank), (previous, next) => GetRank(previous) + 1 == GetRank(next)));
        foreach (var runs in suitRuns)
        {
            foreach (var run in runs)
            {
                group.Clear();
                group.AddRange(run.ToList());
                //三张及以上连续的组成顺子
                if (group.Count > 2)
                {
                    for (int i = 0; i < group.Count; i++)
                    {
                        if (!meldCards.Contains(group[i]))
                            meldCards.Add(group[i]);
                    }
                }
            }
        }
        return meldCards.ToArray();
    }
    //查找针对玩家打牌要不起的时候其中的牌型
    private static int[] FindCombinableCards(int[] cards, int playedCard)
    {
        // Gathers hand cards that could combine with playedCard, and returns them, or null when
        // fewer than two are found.
        int playedRank = GetRank(playedCard);
        int playedSuit = GetSuit(playedCard);
        List<int> result = new List<int>();
        List<int> sameSuit = new List<int>();

        List<int> candidates = new List<int>();
        for (int i = 0; i < cards.Length; i++)
        {
            // The scan stops once three same-rank cards are found, which also stops the collection
            // of same-suit cards from the rest of the hand.
            if (candidates.Count >= 3)
                break;
            if (GetRank(cards[i]) == playedRank)
            {
                candidates.Add(cards[i]);
            }
            if (GetSuit(cards[i]) == playedSuit)
            {
                sameSuit.Add(cards[i]);
            }
        }

        // Two same-rank cards plus the played card make a set of three.
        if (candidates.Count >= 2)
        {
            result.AddRange(candidates);
        }

        // The played card is added so the rank-ordered suit list can link across it, and Distinct
        // drops the extra copy if the hand already held it. Example: played card 5 with cards 4
        // and 6 in hand gives the run 4, 5, 6, and 4 and 6 go into the result.
        sameSuit.Add(playedCard);
        var runs = SequenceSplitter.GroupConsecutive(sameSuit.Distinct().OrderBy(GetRank), (previous, next) => GetRank(previous) + 1 == GetRank(next)).Distinct();
        foreach (var run in runs)
        {
            candidates.Clear();
            candidates.AddRange(run.ToList());
            // Only the first run holding the played card is used; once the played card is taken
            // out, that run needs at least two cards left.
            if (candidates.Contains(playedCard))
            {
                candidates.Remove(playedCard);
                if (candidates.Count > 1)
                    result.AddRange(candidates);
                break;
            }
        }

        if (result.Count > 1)
            return result.ToArray();
        return null;
    }

    /// <summary>
    /// When newCards is empty, the whole hand is searched. Otherwise melds are found first, and
    /// those that a new card breaks up are held out of the search.
    /// </summary>
    public static int[] FindCombinableCards(int[] cards, int playedCard,int[] newCards)
    {
        //当前玩家要不起的时候，是否有炸弹可以拆分出来（先考虑顺子），判断要不要拆出来

        if (newCards.Length > 0)
        {
            List<int> leftovers;
            //先找会影响簇的四条
            List<int[]> melds = FindMelds(cards, out leftovers);

            //玩家那张牌会不会影响机器人自身的簇,如果组成了簇，就做判定，打掉其中的牌
            for (int i = 0; i < melds.Count; i++)
            {
                List<int> meld = melds[i].ToList();
                for (int j = 0; j < newCards.Length; j++)
                {
                    if (meld.Contains(newCards[j]))
                    {
                        // A meld holding a new card is removed when it has fewer than five cards,
                        // or when that new card sits in one of the last two slots of newCards;
                        // with four new cards, slots 2 and 3 qualify. IndexOf returns the first
                        // match, so for a repeated value the earliest slot is the one tested.
                        if (meld.Count < 5)
                        {
                            melds.RemoveAt(i);
                            i--;
                            break;
                        }
                        int position = IndexOf(newCards, newCards[j]);
                        if (position >= newCards.Length - 2)
                        {
                            melds.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
            }

            // The melds still listed go back into the pool, so only the removed melds' cards stay
            // out of the search, apart from any that also reached leftovers through the other
            // pass.
            for (int i = 0; i < melds.Count; i++)
            {
                leftovers.AddRange(melds[i]);
            }
            int[] combinable = FindCombinableCards(leftovers.Distinct().ToArray(), playedCard);
            return combinable;
        }
        return FindCombinableCards(cards, playedCard);
    }

    //获取机器人能打过的牌
    public static int[] GetPlayableCards(int[] cards,int[] newCards)
    {
        // Returns the melds broken up by newCards, followed by the cards of untouched melds.
        // newCards is overwritten in place, which ArrangeHand absorbs by passing a fresh array.
        List<int> leftovers;
        List<int> playable = new List<int>();
        List<int[]> melds = FindMelds(cards, out leftovers);

        //玩家那张牌会不会影响机器人自身的簇,如果组成了簇，就做判定，打掉其中的牌
        for (int i = 0; i < melds.Count; i++)
        {
            List<int> meld = melds[i].ToList();
            for (int j = 0; j < newCards.Length; j++)
            {
                if (meld.Contains(newCards[j]))
                {
                    // Uses the same removal rule as FindCombinableCards, but here the removed
                    // meld's cards are collected into playable.
                    if (meld.Count < 5)
                    {
                        playable.AddRange(melds[i]);
                        melds.RemoveAt(i);
                        i--;
                        // The entry no longer equals that card, so a later meld sharing it is not
                        // pulled out through it.
                        newCards[j] = 53;
                        break;
                    }
                    int position = IndexOf(newCards, newCards[j]);
                    if (position >= newCards.Length - 2)
                    {
                        playable.AddRange(melds[i]);
                        melds.RemoveAt(i);
                        i--;
                        newCards[j] = 53;
                        break;
                    }
                }
            }
        }

        // A kept meld that shares a card with any pulled-out meld, such as a run crossing a set,
        // is dropped so that the card is not claimed twice.
        for (int i = 0; i < melds.Count; i++)
        {
            for (int j= 0; j < playable.Count; j++)
            {
                List<int> meld = melds[i].ToList();
                if (meld.Contains(playable[j]))
                {
                    melds.RemoveAt(i);
                    i--;
                    break;
                }
            }
        }

        // The remaining melds add their cards once each, after the pulled-out cards.
        for (int i = 0; i < melds.Count; i++)
        {
            for (int j = 0; j < melds[i].Length; j++)
            {
                if (!playable.Contains(melds[i][j]))
                {
                    playable.Add(melds[i][j]);
                }
            }
        }

        return playable.ToArray();
    }

    //按花色整理牌
    private static int[] SortBySuit(int[] cards)
    {
        // Builds the result in fixed suit order 1 to 4, drops repeats and orders each suit with
        // CardHandEvaluator.SortByRank. Cards whose suit falls outside 1 to 4 are left out, and
        // null is returned rather than an empty array when nothing is collected.
        List<int> sorted = new List<int>();
        for (int suit = 0; suit < 4; suit++)
        {
            List<int> suitCards = new List<int>();
            for (int i = 0; i < cards.Length; i++)
            {
                int cardSuit = GetSuit(cards[i]);
                if (suit + 1 == cardSuit)
                {
                    if (!suitCards.Contains(cards[i]))
                        suitCards.Add(cards[i]);
                }
            }
            var evaluated = CardHandEvaluator.SortByRank(suitCards.ToArray());
            suitCards = new List<int>(evaluated);

            if (suitCards.Count > 0)
            {
                sorted.AddRange(suitCards);
            }
        }
        if (sorted.Count > 0)
            return sorted.ToArray();
        return null;
    }

    public static int[] ArrangeHand(int[] cards,List<int> newCards, ref int sortMode)
    {
        // With new cards, the front of the result comes from GetPlayableCards on an array copy, so
        // the caller's list is not changed; without them, every meld card is kept whole.
        List<int> arranged = new List<int>();
        List<int> newCardsCopy = new List<int>();
        newCardsCopy.AddRange(newCards);
        if (newCardsCopy != null&&newCardsCopy.Count>0)
        {
            arranged.AddRange(GetPlayableCards(cards, newCardsCopy.ToArray()));
        }
        else
            arranged.AddRange(GetMeldCards(cards));            //不拆炸弹，发牌自由组合

        // Except also removes repeated values, so a card held twice appears at most once among the
        // leftovers.
        var leftovers = cards.Except(arranged).ToArray();
        List<int> sortedLeftovers = new List<int>();
        // sortMode moves from 1 to 2 to 3 and back to 1, so repeated calls rotate the order of the
        // leftovers. Mode 2 orders suits by their first appearance, each ascending by rank; mode 3
        // uses the fixed suit order of SortBySuit.
        switch (sortMode)
        {
            case 1:
                sortedLeftovers.AddRange(CardHandEvaluator.SortByRank(leftovers));
                sortMode = 2;
                break;
            case 2:
                var suitGroups= leftovers.GroupBy(card => { return GetSuit(card); }).Select(suitGroup => suitGroup.OrderBy(GetRank));
                foreach (var suitGroup in suitGroups)
                {
                    sortedLeftovers.AddRange(suitGroup.ToList());
                }
                sortMode = 3;
                break;
            case 3:
                var suitSorted = SortBySuit(leftovers);
                // A null from SortBySuit means there are no leftovers to add.
                if (suitSorted != null)
                    sortedLeftovers.AddRange(suitSorted);
                sortMode = 1;
                break;
        }
        arranged.AddRange(sortedLeftovers);
        return arranged.ToArray();
    }
    /// <summary>
    /// Linear search that returns the first index of value, or -1 when it is absent.
    /// </summary>
    private static int IndexOf(int[] values, int value)
    {
        for (int i = 0; i < values.Length; i++)
        {
            if (value == values[i])
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// True when all cards share a rank, or when one run from the suit split covers them all. An
    /// empty array yields no groups and gives false; a single card forms a rank group of its own
    /// and gives true, since no minimum size is checked. Example: cards 1, 2 and 3 are suit 1 with
    /// ranks 1 to 3, so they form one run.
    /// </summary>
    public static bool IsMeld(int[] cards)
    {
        //刚好为炸弹牌型
        var rankGroups = cards.GroupBy(card => { return GetRank(card); });
        foreach (var rankGroup in rankGroups)
        {
            if (rankGroup.ToList().Count == cards.Length)
                return true;
        }

        var suitRuns = cards.GroupBy(card => { return GetSuit(card); })
            .Select(suitGroup => SequenceSplitter.GroupConsecutive(suitGroup.OrderBy(GetRank), (previous, next) => GetRank(previous) + 1 == GetRank(next)));
        foreach (var runs in suitRuns)
        {
            foreach (var run in runs)
            {
                //所有牌连成一个顺子
                if (run.ToList().Count == cards.Length)
                    return true;
            }
        }

        return false;
    }
}
