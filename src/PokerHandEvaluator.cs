/// <summary>
/// Names a poker hand from an array of integer card codes and returns the matching text from
/// GameBootstrap.Localization. Cards are numbered from 1, eight per suit: GetRank maps a code to a
/// rank from 7 to 14, and the suit is (card - 1) / 8. Evaluate first runs EvaluateGroups, which
/// counts repeated ranks through CountRanks. Only when that returns the translated "poker_mauthau"
/// key, meaning no rank repeats, does it run EvaluateFlushAndStraight.
/// </summary>
public class PokerHandEvaluator
{
    public string Evaluate(int[] cards)
    {
        // Fewer than five cards give an empty result, and there is no upper limit on the length.
        if (cards.Length < 5)
        {
            return string.Empty;
        }


        string result = EvaluateGroups(cards);
        // Flush and straight are only tested when no rank repeats, so a hand that EvaluateGroups
        // classes as a pair, triple or four of a kind is returned without any suit check.
        if (result.Equals(GameBootstrap.Localization.Translate("poker_mauthau")))
        {
            result = EvaluateFlushAndStraight(cards);
        }
        return result;
    }
    private int GetRank(int card)
    {
        if (card == 0)
        {

            return 0;
        }
        // Example: card 1 gives 0 % 8 + 7 = 7, card 8 gives 14, and card 9 wraps back to 7 in the
        // next suit.
        int rank = (card - 1) % 8 + 7;
        return rank;
    }
    private string EvaluateGroups(int[] cards)
    {
        System.Collections.Generic.List<int> rankList = new System.Collections.Generic.List<int>();

        foreach (int card in cards)
        {
            rankList.Add(GetRank(card));
            // A card code of 0 stops the scan and returns an empty string before any counting.
            if (GetRank(card) == 0)
            {
                return string.Empty;
            }
        }
        int[] ranks = rankList.ToArray();
        System.Collections.Generic.Dictionary<int, int> rankCounts = CountRanks(ranks);
        int pairCount = 0;
        int tripleCount = 0;
        foreach (System.Collections.Generic.KeyValuePair<int, int> rankCount in rankCounts)
        {
            if (rankCount.Value == 2)
            {
                pairCount++;
            }
            if (rankCount.Value == 3)
            {
                tripleCount++;
            }
            if (rankCount.Value == 4)
            {
                // Four equal ranks return at once, without waiting for the other counts.
                return GameBootstrap.Localization.Translate("poker_tu_quy");
            }
        }
        if (pairCount == 1)
        {
            // One pair with one triple returns the "poker_cu_lu" key, and a pair alone returns
            // "poker_doi".
            if (tripleCount == 1)
            {
                return GameBootstrap.Localization.Translate("poker_cu_lu");
            }
            return GameBootstrap.Localization.Translate("poker_doi");
        }
        else
        {
            // Two or more pairs return "poker_thu" before any triple is checked.
            if (pairCount >= 2)
            {
                return GameBootstrap.Localization.Translate("poker_thu");
            }
            if (tripleCount == 1 && pairCount == 0)
            {
                return GameBootstrap.Localization.Translate("poker_xam");
            }
            return GameBootstrap.Localization.Translate("poker_mauthau");
        }
    }
    private string EvaluateFlushAndStraight(int[] cards)
    {
        // The suit index comes from the first card, and every later card must share it for a
        // flush.
        int suit = (cards[0] - 1) / 8;
        bool isFlush = true;
        bool isStraight = true;
        bool isRoyal = false;
        for (int i = 1; i < cards.Length; i++)
        {
            if ((cards[i] - 1) / 8 != suit)
            {
                isFlush = false;
                break;
            }
        }
        System.Collections.Generic.List<int> rankList = new System.Collections.Generic.List<int>();
        int rankSum = 0;
        foreach (int card in cards)
        {
            rankList.Add(GetRank(card));
            rankSum += GetRank(card);
        }
        // 60 is 10 + 11 + 12 + 13 + 14, the top five ranks. It only matters when the hand is also
        // a flush and a straight.
        if (rankSum == 60)
        {
            isRoyal = true;
        }
        int[] ranks = rankList.ToArray();
        // Sorting the ranks means a straight only needs each rank to be exactly one more than the
        // one before, as in 7, 8, 9, 10, 11.
        System.Array.Sort<int>(ranks);
        for (int j = 0; j < ranks.Length - 1; j++)
        {
            if (ranks[j] + 1 != ranks[j + 1])
            {
                isStraight = false;
                break;
            }
        }
        if (isFlush && isStraight)
        {
            if (isRoyal)
            {
                return GameBootstrap.Localization.Translate("poker_thung_pha_sanh");
            }
            return GameBootstrap.Localization.Translate("poker_sanh_dong_chat");
        }
        else
        {
            if (isFlush)
            {
                return GameBootstrap.Localization.Translate("poker_thung");
            }
            if (isStraight)
            {
                return GameBootstrap.Localization.Translate("poker_sanh");
            }
            return GameBootstrap.Localization.Translate("poker_mauthau");
        }
    }
    /// <summary>
    /// Maps each rank to the number of times it appears, so ranks 7, 7, 9 give {7: 2, 9: 1}.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, int> CountRanks(int[] ranks)
    {
        System.Collections.Generic.Dictionary<int, int> rankCounts = new System.Collections.Generic.Dictionary<int, int>();
        foreach (int rank in ranks)
        {
            if (rankCounts.ContainsKey(rank))
            {
                rankCounts[rank]++;
            }
            else
            {
                rankCounts[rank] = 1;
            }
        }
        return rankCounts;
    }
}
