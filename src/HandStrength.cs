/*
 * Scores a poker hand on a 0 to 8 scale and shows it on a slider and a text label. Cards come in
 * as numbers through AddPlayerCard and AddCommunityCard, which build two lazily created lists. The
 * Evaluate methods merge those lists, run checkGroupType for same-rank groups and
 * checkStraightFlush for suits and runs, and map the ranks found to a score. Each Evaluate call
 * also writes the label through ShowHandRank, while moving and recolouring the slider are separate
 * calls to AnimateStrength and UpdateStrengthSprite. Reset clears the label, the slider and both
 * lists between hands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class HandStrength : MonoBehaviour
{
    /// <summary>
    /// Hole cards, created on the first AddPlayerCard call and flagged IsHoleCard; the Evaluate
    /// methods read it without a null check, so at least one hole card must be added first.
    /// </summary>
    private List<Card2> card_hand;
    /// <summary>
    /// Board cards, created on the first AddCommunityCard call; the made and draw evaluations need
    /// it non-null, since List.AddRange throws on a null argument.
    /// </summary>
    private List<Card2> card_community;
    private List<Card2> card_tempEven;
    private List<Card2> card_tempOdd;

    public HandRank typeCommunity;

    public HandRank typeCardHand;

    public HandRank typeMadeHand;

    public HandRank typeDrawHand;

    /// <summary>
    /// Shows the numeric score; processHandSlider animates it and UpdateStrengthSprite reads it to
    /// pick a colour.
    /// </summary>
    [SerializeField]
    private Slider handStrengthLevel;
    [SerializeField]
    private Text handStrengthTxt;
    [SerializeField]
    private Sprite greenLine;
    [SerializeField]
    private Sprite redLine;
    [SerializeField]
    private Sprite orangeLine;
    /// <summary>
    /// Image whose sprite UpdateStrengthSprite swaps between redLine, orangeLine and greenLine.
    /// </summary>
    [SerializeField]
    private Image sliderSprite;

    /// <summary>
    /// The lists are cleared rather than dropped, so later Add calls reuse them; the null checks
    /// cover a Reset before any card was added.
    /// </summary>
    public void Reset()
    {
        handStrengthTxt.text = string.Empty;
        handStrengthLevel.value = 0;
        if (card_hand != null)
        {
            card_hand.Clear();
        }
        if (card_community != null)
        {
            card_community.Clear();
        }
    }

    /// <summary>
    /// Cards are appended with no duplicate or count check; EvaluateHoleStrength later scores 0
    /// unless exactly two were added.
    /// </summary>
    public void AddPlayerCard(int cardNumber)
    {
        if (card_hand == null)
        {
            card_hand = new List<Card2>();
        }

        // Stores the raw card number; rank and suit are derived later by GetCardRank and by (Value
        // - 1) / 13.
        Card2 tempCardInfo = new Card2();
        tempCardInfo.Value = cardNumber;
        // isIncludeCard_Hand and the run builder in checkStraightFlush use this flag to tell the
        // player's cards from the board's.
        tempCardInfo.IsHoleCard = true;
        card_hand.Add(tempCardInfo);

        Logger.LogMessage("add card hand:" + cardNumber, null);
    }

    /// <summary>
    /// Board cards get IsHoleCard false, so results built only from them count as board-only in the
    /// Evaluate methods.
    /// </summary>
    public void AddCommunityCard(int cardNumber)
    {
        if (card_community == null)
        {
            card_community = new List<Card2>();
        }

        Card2 tempCardInfo = new Card2();
        tempCardInfo.Value = cardNumber;
        tempCardInfo.IsHoleCard = false;

        Logger.LogMessage("add community hand:" + cardNumber, null);

        card_community.Add(tempCardInfo);
    }

    /// <summary>
    /// Scores the two hole cards alone: 0 for a wrong count or a 0 card, 2 to 8 for a pair by its
    /// rank, then suited and offsuit tables keyed on the lower and higher ranks, with 1 for
    /// anything unlisted.
    /// </summary>
    public int EvaluateHoleStrength()
    {
        HandResult result = new HandResult();
        // The label shows MAU_THAU unless a pair is found below.
        result.Rank = HandRank.MAU_THAU;

        ShowHandRank(result);
        // Any count but two, including none, scores 0; the label has already been set.
        if (card_hand.Count != 2)
        {
            return 0;
        }

        List<int> cardHandDraw = new List<int>();

        foreach (Card2 card in card_hand)
        {
            cardHandDraw.Add(GetCardRank(card.Value));
            // A card number of 0 is the only input GetCardRank maps to 0, and it makes the hand
            // score 0.
            if (GetCardRank(card.Value) == 0)
            {
                return 0;
            }
        }


        // Puts the lower rank first so the tables below list each combination one way round; ranks
        // 14 and 10 become [10, 14].
        if (cardHandDraw[0] > cardHandDraw[1])
        {
            int temp = cardHandDraw[0];
            cardHandDraw[0] = cardHandDraw[1];
            cardHandDraw[1] = temp;
        }

        if (cardHandDraw[0] == cardHandDraw[1])
        {
            result.Rank = HandRank.DOI;
            ShowHandRank(result);
            // Ranks 11 to 14 all score 8; two 9s score 6 and two 3s score 2.
            if (cardHandDraw[0] >= 11)
            {
                return 8;
            }
            else if (cardHandDraw[0] == 10)
            {
                return 7;
            }
            else if (cardHandDraw[0] == 9)
            {
                return 6;
            }
            else if (cardHandDraw[0] == 8)
            {
                return 5;
            }
            else if (cardHandDraw[0] == 7)
            {
                return 4;
            }
            else if (cardHandDraw[0] >= 5)
            {
                return 3;
            }
            else if (cardHandDraw[0] <= 4)
            {
                return 2;
            }
        }

        // Suits are tested on the raw numbers, because GetCardRank has dropped the suit from
        // cardHandDraw.
        if (checkAreSameShape(card_hand))
        {
            // With pairs already handled and the lower rank 13, the other card must be 14, so this
            // row is 13 with 14.
            if (cardHandDraw[0] == 13)
            {
                return 8;
            }
            else if (cardHandDraw[0] >= 12)
            {
                return 7;
            }
            else if (cardHandDraw[0] == 11 || (cardHandDraw[0] == 10 && cardHandDraw[1] == 11) || (cardHandDraw[0] == 10 && cardHandDraw[1] == 14))
            {
                return 6;
            }
            else if (cardHandDraw[0] == 10 && cardHandDraw[1] == 13 || (cardHandDraw[0] == 10 && cardHandDraw[1] == 12)
                || (cardHandDraw[0] == 9 && cardHandDraw[1] == 11) || (cardHandDraw[0] == 9 && cardHandDraw[1] == 10) || (cardHandDraw[0] == 8 && cardHandDraw[1] == 9))
            {
                return 5;
            }
            else if ((cardHandDraw[0] <= 9 && cardHandDraw[1] == 14) || (cardHandDraw[0] == 9 && cardHandDraw[1] == 12)
                || (cardHandDraw[0] == 9 && cardHandDraw[1] == 10) || (cardHandDraw[0] == 7 && cardHandDraw[1] == 9 || cardHandDraw[0] == 7 && cardHandDraw[1] == 9)
                || (cardHandDraw[0] == 6 && cardHandDraw[1] == 7))
            {
                return 4;
            }
            else if ((cardHandDraw[0] == 9 && cardHandDraw[1] == 13) || (cardHandDraw[0] == 8 && cardHandDraw[1] == 11) || (cardHandDraw[0] == 6 && cardHandDraw[1] == 8)
                || (cardHandDraw[0] == 5 && cardHandDraw[1] == 7) || (cardHandDraw[0] == 4 && cardHandDraw[1] == 5))
            {
                return 3;
            }
            else if ((cardHandDraw[0] <= 8 && cardHandDraw[1] == 13) || (cardHandDraw[0] == 8 && cardHandDraw[1] == 12)
                || (cardHandDraw[0] == 7 && cardHandDraw[1] == 10) || (cardHandDraw[0] == 4 && cardHandDraw[1] == 6) || (cardHandDraw[0] == 3 && cardHandDraw[1] == 5)
                || (cardHandDraw[0] == 3 && cardHandDraw[1] == 4))
            {
                return 2;
            }

        }
        else
        {
            // Offsuit table: 13 with 14 scores 7 and 12 with 14 scores 6, down to 8 with 9 at 2;
            // every other offsuit combination scores 1.
            if (cardHandDraw[0] == 13)
            {
                return 7;
            }
            else if (cardHandDraw[0] == 12 && cardHandDraw[1] == 14)
            {
                return 6;
            }
            else if ((cardHandDraw[0] == 11 && cardHandDraw[1] == 14) || (cardHandDraw[0] == 12 && cardHandDraw[1] == 13))
            {
                return 5;
            }
            else if ((cardHandDraw[0] == 11 && cardHandDraw[1] == 12) || (cardHandDraw[0] == 11 && cardHandDraw[1] == 13) || (cardHandDraw[0] == 10 && cardHandDraw[1] == 11))
            {
                return 4;
            }
            else if ((cardHandDraw[0] == 10 && cardHandDraw[1] == 12) || (cardHandDraw[0] == 10 && cardHandDraw[1] == 13) || (cardHandDraw[0] == 10 && cardHandDraw[1] == 14))
            {
                return 3;
            }
            else if ((cardHandDraw[0] == 9 && cardHandDraw[1] == 10) || (cardHandDraw[0] == 9 && cardHandDraw[1] == 11) || (cardHandDraw[0] == 8 && cardHandDraw[1] == 9))
            {
                return 2;
            }

            return 1;
        }
        // Suited hands that match none of the suited rows end here with 1.
        return 1;
    }

    /// <summary>
    /// Scores the best hand already made from hole and board cards together, from 1 to 8, with a
    /// lower table when the ranked cards all come from the board.
    /// </summary>
    public int EvaluateMadeHandStrength()
    {
        List<Card2> temp = new List<Card2>();
        temp.AddRange(card_hand);

        temp.AddRange(card_community);

        // checkGroupType works on rank copies that keep IsHoleCard, so both results can still be
        // tested for hole cards below.
        HandResult resultCheckGroup = checkGroupType(temp);
        HandResult resultCheckThungSanh = checkStraightFlush(temp, false);
        // The label shows whichever result has the greater HandRank value.
        ShowHandRank(resultCheckGroup.Rank > resultCheckThungSanh.Rank ? resultCheckGroup : resultCheckThungSanh);

        // isIncludeCard_Hand returns true when a result holds no hole card, so this flag is true
        // only when both results come from board cards alone, including results with no cards.
        // Example: hole 9 and 9 with no pair or 9 on the board gives DOI holding hole cards, flag
        // false, score 2; a board pair with nothing from the hand gives flag true and, as DOI has
        // no row there, score 1.
        bool chekcHandWillWin = isIncludeCard_Hand(resultCheckGroup) && isIncludeCard_Hand(resultCheckThungSanh);

        if (!chekcHandWillWin)
        {
            // At least one result here uses a hole card, and scores run from 8 for THUNG_PHA_SANH
            // down to 2 for DOI.
            if (resultCheckThungSanh.Rank == HandRank.THUNG_PHA_SANH)
            {
                return 8;
            }
            //4 con ca rot
            else if (resultCheckThungSanh.Rank == HandRank.SANH_DONG_CHAT || resultCheckGroup.Rank == HandRank.TU_QUY)
            {
                return 7;
            }
            else if (resultCheckGroup.Rank == HandRank.CU_LU)
            {
                return 6;
            }
            //SANH RO THUNG RO
            else if (resultCheckThungSanh.Rank == HandRank.SANH || resultCheckThungSanh.Rank == HandRank.THUNG)
            {
                return 5;
            }
            else if (resultCheckGroup.Rank == HandRank.XAM)
            {
                return 4;
            }
            else if (resultCheckGroup.Rank == HandRank.THU)
            {
                return 3;
            }
            else if (resultCheckGroup.Rank == HandRank.DOI)
            {
                return 2;
            }
        }
        else
        {
            // Board-only results score 6 at most, and DOI or no match falls through to 1.
            if (resultCheckThungSanh.Rank == HandRank.THUNG_PHA_SANH)
            {
                return 6;
            }
            else if (resultCheckThungSanh.Rank == HandRank.SANH_DONG_CHAT)
            {
                return 5;
            }
            else if (resultCheckThungSanh.Rank == HandRank.THUNG || resultCheckThungSanh.Rank == HandRank.SANH || resultCheckGroup.Rank == HandRank.CU_LU)
            {
                return 4;
            }
            else if (resultCheckGroup.Rank == HandRank.XAM)
            {
                return 3;
            }
            else if (resultCheckGroup.Rank == HandRank.THU)
            {
                return 2;
            }
        }
        return 1;
    }


    /// <summary>
    /// Like EvaluateMadeHandStrength, but also weighs draws from checkStraightFlush in draw mode,
    /// where four suited cards, or four ranks in a run with at most one missing rank inside, count.
    /// </summary>
    public int EvaluateDrawHandStrength()
    {
        List<Card2> temp = new List<Card2>();
        temp.AddRange(card_hand);

        temp.AddRange(card_community);

        HandResult resultCheckGroup = checkGroupType(temp);
        HandResult resultCheckThungSanh = checkStraightFlush(temp, false);
        // Draw mode reports THUNG for four cards of one suit, SANH for a four-card run, and
        // SANH_DONG_CHAT or THUNG_PHA_SANH when both occur, with the run searched over all cards
        // rather than only the suited ones.
        HandResult resultCheckThungSanhDraw = checkStraightFlush(temp, true);
        ShowHandRank(resultCheckGroup.Rank > resultCheckThungSanh.Rank ? resultCheckGroup : resultCheckThungSanh);

        // Board-only here needs all three results free of hole cards; if any of them uses one, the
        // wider first table applies.
        bool chekcHandWillWin = isIncludeCard_Hand(resultCheckGroup) && isIncludeCard_Hand(resultCheckThungSanh) && isIncludeCard_Hand(resultCheckThungSanhDraw);

        if (!chekcHandWillWin)
        {
            // A made straight flush of either rank scores 8 here, ahead of TU_QUY and CU_LU at 7.
            if (resultCheckThungSanh.Rank == HandRank.THUNG_PHA_SANH || resultCheckThungSanh.Rank == HandRank.SANH_DONG_CHAT)
            {
                return 8;
            }
            //4 con ca rot
            else if (resultCheckGroup.Rank == HandRank.CU_LU || resultCheckGroup.Rank == HandRank.TU_QUY)
            {
                return 7;
            }
            else if (resultCheckThungSanh.Rank == HandRank.THUNG || resultCheckThungSanh.Rank == HandRank.SANH || (resultCheckThungSanhDraw.Rank == HandRank.SANH_DONG_CHAT && (resultCheckGroup.Rank == HandRank.THU || resultCheckGroup.Rank == HandRank.XAM)))
            {
                return 6;
            }
            //SANH RO THUNG RO
            else if (resultCheckGroup.Rank == HandRank.XAM || (resultCheckThungSanhDraw.Rank == HandRank.SANH || resultCheckThungSanhDraw.Rank == HandRank.THUNG) && resultCheckGroup.Rank == HandRank.THU || (resultCheckThungSanhDraw.Rank == HandRank.SANH_DONG_CHAT && (resultCheckGroup.Rank == HandRank.XAM)))
            {
                return 5;
            }
            else if (resultCheckGroup.Rank == HandRank.THU || ((resultCheckThungSanhDraw.Rank == HandRank.THUNG || resultCheckThungSanhDraw.Rank == HandRank.SANH) && resultCheckGroup.Rank == HandRank.DOI) || (resultCheckThungSanhDraw.Rank == HandRank.SANH_DONG_CHAT))
            {
                return 4;
            }
            else if (resultCheckGroup.Rank == HandRank.DOI || resultCheckThungSanhDraw.Rank == HandRank.THUNG || resultCheckThungSanhDraw.Rank == HandRank.SANH)
            {
                return 3;
            }
        }
        else
        {
            // With only board cards involved, the group rank alone is scored: TU_QUY 4, XAM 3, THU
            // 2.
            if (resultCheckGroup.Rank == HandRank.TU_QUY)
            {
                return 4;
            }
            else if (resultCheckGroup.Rank == HandRank.XAM)
            {
                return 3;
            }
            else if (resultCheckGroup.Rank == HandRank.THU)
            {
                return 2;
            }
        }

        return 1;
    }

    /// <summary>
    /// Scores as EvaluateDrawHandStrength does but with its own table; its board-only test ignores
    /// the made straight and flush result and checks only the group and draw results.
    /// </summary>
    public int EvaluateOpenEndedDrawStrength()
    {
        List<Card2> temp = new List<Card2>();
        temp.AddRange(card_hand);

        temp.AddRange(card_community);

        HandResult resultCheckGroup = checkGroupType(temp);
        HandResult resultCheckThungSanh = checkStraightFlush(temp, false);
        HandResult resultCheckThungSanhDraw = checkStraightFlush(temp, true);
        ShowHandRank(resultCheckGroup.Rank > resultCheckThungSanh.Rank ? resultCheckGroup : resultCheckThungSanh);

        bool chekcHandWillWin = isIncludeCard_Hand(resultCheckGroup) && isIncludeCard_Hand(resultCheckThungSanhDraw);

        if (!chekcHandWillWin)
        {
            if (resultCheckThungSanh.Rank == HandRank.THUNG_PHA_SANH || resultCheckThungSanh.Rank == HandRank.SANH_DONG_CHAT)
            {
                return 8;
            }
            //4 con ca rot
            else if (resultCheckGroup.Rank == HandRank.CU_LU || resultCheckGroup.Rank == HandRank.TU_QUY)
            {
                return 7;
            }
            else if (resultCheckThungSanh.Rank == HandRank.THUNG || resultCheckThungSanh.Rank == HandRank.SANH || (resultCheckThungSanhDraw.Rank == HandRank.SANH_DONG_CHAT && resultCheckGroup.Rank == HandRank.DOI))
            {
                return 6;
            }
            //SANH RO THUNG RO
            else if (resultCheckGroup.Rank == HandRank.XAM || (resultCheckThungSanhDraw.Rank == HandRank.SANH || resultCheckThungSanhDraw.Rank == HandRank.THUNG) && resultCheckGroup.Rank == HandRank.DOI
                || (resultCheckThungSanhDraw.Rank == HandRank.SANH_DONG_CHAT))
            {
                return 5;
            }
            else if (resultCheckGroup.Rank == HandRank.THU || (resultCheckThungSanhDraw.Rank == HandRank.THUNG) || (resultCheckThungSanhDraw.Rank == HandRank.SANH))
            {
                return 4;
            }
            else if (resultCheckGroup.Rank == HandRank.DOI)
            {
                return 3;
            }
        }
        else
        {

            // The board-only table scores XAM 3 and THU 2; every other result, TU_QUY included,
            // gives 1.
            if (resultCheckGroup.Rank == HandRank.XAM)
            {
                return 3;
            }
            else if (resultCheckGroup.Rank == HandRank.THU)
            {
                return 2;
            }
        }

        return 1;
    }

    /// <summary>
    /// Maps a card number to a rank from 2 to 14 by its place within a block of 13: 1 gives 2, 13
    /// gives 14 and 14 gives 2 again. The block itself, (Value - 1) / 13, is the suit, so 1 to 13
    /// share one suit and 14 to 26 the next. 0 gives 0, which EvaluateHoleStrength scores as 0.
    /// </summary>
    public int GetCardRank(int cardIndex)
    {
        if (cardIndex == 0)
        {
            return 0;
        }
        int value = ((cardIndex - 1) % 13) + 2;
        return value;
    }


    /// <summary>
    /// Returns true when no card in the result is a hole card, which also holds for a result with
    /// an empty card list.
    /// </summary>
    private bool isIncludeCard_Hand(HandResult resultCheckHand)
    {
        foreach (Card2 card in resultCheckHand.Cards)
        {
            if (card.IsHoleCard)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Buckets cards by Value, keeping each card object; checkGroupType passes rank copies, so
    /// cards of one rank land together whatever their suit.
    /// </summary>
    private Dictionary<int, List<Card2>> checkGroup(List<Card2> cardsDraw)
    {
        Dictionary<int, List<Card2>> result = new Dictionary<int, List<Card2>>();
        foreach (Card2 card in cardsDraw)
        {
            if (result.ContainsKey(card.Value))
            {
                result[card.Value].Add(card);
            }
            else
            {
                List<Card2> groupCard = new List<Card2>();
                result.Add(card.Value, groupCard);
                result[card.Value].Add(card);
            }
        }

        return result;
    }


    /// <summary>
    /// True when every card has the same suit block, (Value - 1) / 13, as the first one; it reads
    /// cardsDraw[0], so the list must not be empty.
    /// </summary>
    private bool checkAreSameShape(List<Card2> cardsDraw)
    {
        int shape = (cardsDraw[0].Value - 1) / 13;
        for (int index = 1; index < cardsDraw.Count; index++)
        {
            if ((cardsDraw[index].Value - 1) / 13 != shape)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Finds same-rank groups in the merged cards and names the strongest group pattern; with no
    /// group of two or more, the rank stays UNKNOW_TYPE and the card list stays empty.
    /// </summary>
    private HandResult checkGroupType(List<Card2> cardsDraw)
    {
        HandResult result = new HandResult();
        List<Card2> cardsDrawConvert = new List<Card2>();
        result.Rank = HandRank.UNKNOW_TYPE;


        // Ranks go into new Card2 objects so the callers' cards keep their raw numbers, and
        // IsHoleCard is copied so the result can still be traced to the hand.
        foreach (Card2 item in cardsDraw)
        {
            Card2 drawConvert = new Card2();
            drawConvert.Value = GetCardRank(item.Value);
            drawConvert.IsHoleCard = item.IsHoleCard;
            cardsDrawConvert.Add(drawConvert);
        }

        Dictionary<int, List<Card2>> groups = checkGroup(cardsDrawConvert);
        // Count groups of exactly two and exactly three cards; a group of four sets TU_QUY
        // directly instead.
        int pair = 0;
        int three = 0;

        // Every group of two or more is kept as the hand's cards. Four of a kind keeps its rank
        // whatever else is there, and two trips, or trips with any pair, make a full house.
        foreach (KeyValuePair<int, List<Card2>> group in groups)
        {
            if (group.Value.Count >= 2)
            {
                result.Cards.AddRange(group.Value);
            }
            if (group.Value.Count == 2)
            {
                pair++;
            }
            if (group.Value.Count == 3)
            {
                three++;
            }
            if (group.Value.Count == 4)
            {
                result.Rank = HandRank.TU_QUY;
            }
        }

        // Example: ranks 5, 5, 5, 9, 9, 13, 2 give three 1 and pair 1, so CU_LU; ranks 9, 9, 13
        // alone give DOI.
        if (pair == 1 && result.Rank != HandRank.TU_QUY)
        {
            if (three >= 1)
            {
                result.Rank = HandRank.CU_LU;
            }
            else
            {
                result.Rank = HandRank.DOI;
            }
        }

        // Three or more pairs also count as THU.
        if (pair >= 2 && result.Rank != HandRank.TU_QUY)
        {
            result.Rank = three >= 1 ? HandRank.CU_LU : HandRank.THU;
        }

        // Example: ranks 5, 5, 5, 9, 9, 9 give three 2 and pair 0, so CU_LU, while a single group
        // of three gives XAM.
        if (three >= 1 && pair == 0 && result.Rank != HandRank.TU_QUY)
        {
            result.Rank = three >= 2 ? HandRank.CU_LU : HandRank.XAM;
        }
        Logger.LogMessage("check group ket qua:" + result.Rank.ToString(), null);
        return result;
    }


    //Cần 5 lá liên tục mới tính đc sảnh hoặc thùng phá sảnh
    private HandResult checkStraightFlush(List<Card2> cardsDraw, bool isCheckDraw)
    {
        // Finds suit and run patterns, made ones when isCheckDraw is false and four-card draws
        // when it is true; suits are grouped on raw numbers and runs on converted ranks. The
        // result starts as MAU_THAU with no cards and may be raised to THUNG_PHA_SANH,
        // SANH_DONG_CHAT, THUNG or SANH.
        HandResult result = new HandResult();
        List<Card2> listCardShape = new List<Card2>();
        List<Card2> cardTemp = new List<Card2>();
        // Cards needed in a run: 5 for a made hand, 4 for a draw.
        int defaultCardForThungSanh = 5;


        if (isCheckDraw)
        {
            defaultCardForThungSanh = 4;
        }

        result.Rank = HandRank.MAU_THAU;

        //Check đồng chất
        Dictionary<int, List<Card2>> groups = new Dictionary<int, List<Card2>>();

        bool isDongChat = false;
        bool isPhaSanh = false;

        //Duyệt 4 bộ và chuyển thành loại tương ứng để dễ kiểm tra và get index
        for (int index = 0; index < cardsDraw.Count; index++)
        {
            // Suit block of the raw number, 0 to 3 for numbers 1 to 52.
            int shapeType = (cardsDraw[index].Value - 1) / 13;
            if (groups.ContainsKey(shapeType))
            {
                groups[shapeType].Add(cardsDraw[index]);
            }
            else
            {
                groups.Add(shapeType, new List<Card2>());
                groups[shapeType].Add(cardsDraw[index]);
            }
        }

        //Duyệt trong tất cả 4 bộ, nếu có bộ thỏa mãn điều kiện 5 lá cùng loại => is Dongchat
        foreach (KeyValuePair<int, List<Card2>> shape in groups)
        {
            // Draw mode accepts four or more cards of one suit; made mode needs five or more.
            if (shape.Value.Count >= 4)
            {
                if (isCheckDraw)
                {
                    isDongChat = true;
                    listCardShape.AddRange(shape.Value);
                }
                else
                {
                    if (shape.Value.Count >= 5)
                    {
                        isDongChat = true;
                        listCardShape.AddRange(shape.Value);
                    }
                }

            }
        }


        // Will hold the sum of the five highest converted ranks, compared with 60 below.
        int minSum = 0;

        //Converted Cards
        List<Card2> cardsDrawConverted = new List<Card2>();

        // With a made flush, the run is looked for among the flush's own cards, so a run found
        // there is a straight flush and a flush beside another run stays a flush.
        foreach (Card2 draw in isDongChat && !isCheckDraw ? listCardShape : cardsDraw)
        {
            Card2 drawConverted = new Card2();
            drawConverted.Value = GetCardRank(draw.Value);
            drawConverted.IsHoleCard = draw.IsHoleCard;
            cardsDrawConverted.Add(drawConverted);
        }

        //Sort tăng dần rồi lấy tổng 5 lá cuối cùng
        List<Card2> sortedCardConverted = cardsDrawConverted.OrderBy(opn => opn.Value).ToList();

        foreach (Card2 card in sortedCardConverted)
        {
            Logger.LogMessage("them quan bai:" + card.Value, null);
        }

        // Adds the top five ranks. The only way to reach 60 is 10 + 11 + 12 + 13 + 14, so
        // isPhaSanh marks holding those five ranks, of one suit only where a made flush gave them. With
        // fewer than five cards the start index is negative and the access throws.
        for (int index = sortedCardConverted.Count - 5; index < sortedCardConverted.Count; index++)
        {
            minSum += sortedCardConverted[index].Value;
        }

        // isPhaSanh alone sets no rank; it only picks THUNG_PHA_SANH over SANH_DONG_CHAT when a
        // suit pattern and a long enough run are both found.
        if (minSum == 60)
        {
            isPhaSanh = true;
        }

        cardTemp = new List<Card2>();

        //Check Sanh, kiểm tra diểm liên tục
        List<List<Card2>> arrNumber = new List<List<Card2>>();
        int indexArr = 0;
        // Walks the sorted ranks from highest to lowest and splits them into runs of consecutive
        // ranks, each stored highest first in arrNumber, with indexArr pointing at the current
        // run. Example: ranks 13, 12, 12, 11, 7, 6 give [13, 12, 11] and [7, 6].
        for (int index = sortedCardConverted.Count - 1; index >= 1; index--)
        {
            if (index == sortedCardConverted.Count - 1)
            {
                List<Card2> firstCard = new List<Card2>();
                firstCard.Add(sortedCardConverted[index]);
                arrNumber.Add(firstCard);
                indexArr = 0;
                Logger.LogMessage("thang " + sortedCardConverted[index].Value + " nay la thang dau tien " + indexArr, null);
            }
            // Equal ranks keep one card per rank in the run; when the lower-index duplicate is a
            // hole card, it replaces the card already added. OrderBy is stable and the callers
            // merge the hand's cards first, so among equal ranks the hole card sits at the lower
            // index and a rank held by both hand and board is traced to the hand.
            if (sortedCardConverted[index].Value == sortedCardConverted[index - 1].Value)
            {
                //check trùng bài
                if (sortedCardConverted[index - 1].IsHoleCard)
                {
                    arrNumber[indexArr].Remove(sortedCardConverted[index]);
                    arrNumber[indexArr].Add(sortedCardConverted[index - 1]);
                }
                else
                {
                    continue;
                }
                Logger.LogMessage("trung hop r, bo qua thang" + sortedCardConverted[index - 1].Value + " nay di, mang hien tai la: " + indexArr, null);
                continue;
            }
            // A rank exactly one lower extends the current run; any larger gap starts a new run.
            if (sortedCardConverted[index].Value - 1 == sortedCardConverted[index - 1].Value)
            {
                arrNumber[indexArr].Add(sortedCardConverted[index - 1]);
                Logger.LogMessage("thang nay dung da add " + sortedCardConverted[index - 1].Value + " vao mang so: " + indexArr, null);

            }
            else
            {
                List<Card2> tempNew = new List<Card2>();
                tempNew.Add(sortedCardConverted[index - 1]);
                arrNumber.Add(tempNew);
                indexArr++;
                Logger.LogMessage("thang " + sortedCardConverted[index - 1].Value + " nay deo dung da tao them mang so: " + indexArr, null);
            }
        }

        // Takes the first, and so highest, run that is long enough. In draw mode a shorter run may
        // also join the next run when exactly one rank is missing between them and together they
        // hold four cards or more: [9, 8] and [6, 5] qualify because 8 - 2 is 6.
        for (int index = 0; index < arrNumber.Count; index++)
        {
            if (isCheckDraw)
            {
                if (arrNumber[index].Count >= 4)
                {
                    cardTemp.AddRange(arrNumber[index]);
                    break;
                }
                else
                {
                    if (index < arrNumber.Count - 1)
                    {
                        //Check qua khích xao với mảng trước để chơi gap note draw
                        if (arrNumber[index].Last().Value - 2 == arrNumber[index + 1].First().Value)
                        {

                            if (arrNumber[index].Count + arrNumber[index + 1].Count >= 4)
                            {
                                cardTemp.AddRange(arrNumber[index + 1]);
                                cardTemp.AddRange(arrNumber[index]);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (arrNumber[index].Count >= 5)
                {
                    cardTemp.AddRange(arrNumber[index]);
                    break;
                }
            }

        }

        //Bỏ cái mảng quá nếu mà có nhiều chơi quá
        if (cardTemp.Count > 4)
        {
            // Keeps the first five cards of the chosen run in made mode and the first four in draw
            // mode; made runs are stored highest first, so the top ranks stay.
            if (!isCheckDraw)
            {
                for (int index = cardTemp.Count; index > 5; index--)
                {
                    cardTemp.RemoveAt(index - 1);
                }
            }
            else
            {
                for (int index = cardTemp.Count; index > 4; index--)
                {
                    cardTemp.RemoveAt(index - 1);
                }
            }

        }

        //Nếu 5 lá đồng chất liên tục thì là thùng pha sảnh
        if (isDongChat && cardTemp.Count >= defaultCardForThungSanh)
        {
            // In draw mode the top-five sum was taken over all cards, not only the suited ones.
            if (isPhaSanh)
            {
                result.Rank = HandRank.THUNG_PHA_SANH;
            }
            else
            {
                result.Rank = HandRank.SANH_DONG_CHAT;
            }
            // Suit results hold the original suited cards with raw numbers, while SANH results
            // hold converted rank copies; isIncludeCard_Hand needs only IsHoleCard, which both
            // keep.
            result.Cards = listCardShape;
        }

        //Nếu 5 lá không liên tục giống nhau luôn là thùng
        else if (isDongChat)
        {
            result.Rank = HandRank.THUNG;
            result.Cards = listCardShape;
        }

        //Nếu 5 lá liên tục thì là sảnh
        else if (cardTemp.Count >= defaultCardForThungSanh)
        {
            result.Rank = HandRank.SANH;
            result.Cards = cardTemp;
        }

        if (isCheckDraw)
        {
            Logger.LogMessage("check draw thung sanh ket qua:" + result.Rank.ToString(), null);
        }
        else
        {
            Logger.LogMessage("check thung sanh ket qua:" + result.Rank.ToString(), null);
        }

        Logger.LogMessage("mang bai win la: ", null);
        foreach (Card2 card in result.Cards)
        {
            Logger.LogMessage(card.Value, null);
        }

        return result;
    }

    /// <summary>
    /// Writes the localized name of the rank to the label; UNKNOW_TYPE clears it, and a rank with
    /// no case leaves the previous text.
    /// </summary>
    public void ShowHandRank(HandResult resultCheckHandStrength)
    {
        switch (resultCheckHandStrength.Rank)
        {
            case HandRank.UNKNOW_TYPE:
                handStrengthTxt.text = string.Empty;
                break;
            case HandRank.MAU_THAU:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_mauthau");
                break;
            case HandRank.DOI:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_doi");
                break;
            case HandRank.THU:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_thu");
                break;
            case HandRank.XAM:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_xam");
                break;
            case HandRank.SANH:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_sanh");
                break;
            case HandRank.THUNG:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_thung");
                break;
            case HandRank.CU_LU:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_cu_lu");
                break;
            case HandRank.TU_QUY:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_tu_quy");
                break;
            case HandRank.SANH_DONG_CHAT:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_sanh_dong_chat");
                break;
            case HandRank.THUNG_PHA_SANH:
                handStrengthTxt.text = GameBootstrap.Localization.Translate("poker_thung_pha_sanh");
                break;
        }

    }

    /// <summary>
    /// Uses the rank's underlying enum value as the slider target, so this overload follows the
    /// HandRank numbering rather than the Evaluate scores.
    /// </summary>
    public void AnimateStrength(HandResult resultCheckHandStrength)
    {
        int resultCaculate = (int)resultCheckHandStrength.Rank;
        StartCoroutine(processHandSlider(resultCaculate));
    }

    /// <summary>
    /// Takes a score directly, such as those the Evaluate methods return.
    /// </summary>
    public void AnimateStrength(int resultCaculate)
    {
        StartCoroutine(processHandSlider(resultCaculate));
    }

    /// <summary>
    /// Moves the slider toward target in ten equal steps, one every 0.02 seconds, with the step
    /// fixed from the value at the start: going from 2 to 7, each step adds 0.5.
    /// </summary>
    IEnumerator processHandSlider(float target)
    {
        float currentValue = handStrengthLevel.value;
        float process = Mathf.Abs(target - currentValue) / 10;
        if (target < currentValue)
        {
            for (int index = 0; index < 10; index++)
            {
                handStrengthLevel.value -= process;
                yield return new WaitForSeconds(0.02f);
            }
        }
        else
        {
            for (int index = 0; index < 10; index++)
            {
                handStrengthLevel.value += process;
                yield return new WaitForSeconds(0.02f);
            }
        }
    }
    /// <summary>
    /// Colours the bar from the slider's value at the moment of the call: 2 or below red, above 2
    /// up to 5 orange, above 5 green; called during an animation, it uses the in-between value.
    /// </summary>
    public void UpdateStrengthSprite()
    {
        float currentValue = handStrengthLevel.value;
        if (currentValue <= 2)
        {
            sliderSprite.sprite = redLine;
        }
        else if (currentValue > 2 && currentValue <= 5)
        {
            sliderSprite.sprite = orangeLine;
        }
        else if (currentValue > 5)
        {
            sliderSprite.sprite = greenLine;
        }
    }
}
