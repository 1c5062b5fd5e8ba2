using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Card ids run 1..52, 13 to a suit. Tien Len and Sam rank them 3..15 (id 13 is the 2 of the
    // first suit), Mau Binh 2..14, Ta La 1..13, Lieng 1..13 with the ace as 1.
    public class RulesTests : PlayerTest
    {
        [Fact]
        public void TienLenClassifiesASetAndSuggestsWhatBeatsTheTable()
        {
            Assert.Equal(HandKind.Xam, DeckPlayRules.ClassifyHand(new[] { 1, 14, 27 }));
            Assert.Equal(HandKind.TuQuy, DeckPlayRules.ClassifyHand(new[] { 5, 18, 31, 44 }));
            Assert.Equal(HandKind.BaDoiThong, DeckPlayRules.ClassifyHand(new[] { 1, 14, 2, 15, 3, 16 }));

            DeckPlayRules.tableCards = new System.Collections.Generic.List<int> { 5 };   // a 7
            int[] answer = DeckPlayRules.ComputeResponse(new[] { 2, 6, 18 });        // a 4, an 8, a 7 of a higher suit
            Assert.Equal(new[] { 6, 18 }, answer.OrderBy(x => x));
        }

        [Fact]
        public void TienLenATwoFallsOnlyToAHigherTwoOrABomb()
        {
            DeckPlayRules.tableCards = new System.Collections.Generic.List<int> { 13 };
            Assert.Empty(DeckPlayRules.ComputeResponse(new[] { 12, 25 }));             // aces
            Assert.Equal(new[] { 26 }, DeckPlayRules.ComputeResponse(new[] { 12, 26 }));
            int[] pairs = { 1, 14, 2, 15, 3, 16 };
            DeckPlayRules.tableCards = new System.Collections.Generic.List<int> { 13 };
            Assert.Equal(pairs.OrderBy(x => x), DeckPlayRules.ComputeResponse(pairs.Concat(new[] { 9 }).ToArray()).OrderBy(x => x));
        }

        [Fact]
        public void TienLenFourOfAKindBeatsThreeConsecutivePairs()
        {
            DeckPlayRules.tableCards = new System.Collections.Generic.List<int> { 7, 20, 8, 21, 9, 22 };
            int[] answer = DeckPlayRules.ComputeResponse(new[] { 5, 18, 31, 44, 11 });
            Assert.Equal(new[] { 5, 18, 31, 44 }, answer.OrderBy(x => x));

            // Pairs of 4s, 5s and 6s, the 4s of the highest suits: the pairs of 3s, 4s and 5s
            // are lower, whatever their suits.
            DeckPlayRules.tableCards = new System.Collections.Generic.List<int> { 28, 41, 3, 16, 4, 17 };
            Assert.Empty(DeckPlayRules.ComputeResponse(new[] { 1, 14, 2, 15, 29, 42 }));
            // Trips in a lower run don't lift it over the table's pairs of 8s, 9s and 10s.
            DeckPlayRules.tableCards = new System.Collections.Generic.List<int> { 6, 19, 7, 20, 8, 21 };
            Assert.Empty(DeckPlayRules.ComputeResponse(new[] { 1, 14, 27, 2, 15, 28, 3, 16 }));
        }

        [Fact]
        public void TienLenTapOnALeadSelectsOnlyThatCard()
        {
            var hand = new[] { NewCard(2), NewCard(15), NewCard(6) };
            DeckPlayRules.tableCards.Clear();
            DeckPlayRules.SelectCard(hand[0], hand);
            Assert.Equal(new[] { true, false, false }, hand.Select(c => c.isSelectCard));
        }

        [Fact]
        public void SamSuggestsOnlyHigherRanksWhateverTheSuit()
        {
            CardHintEngine.TablePlayedValues = new System.Collections.Generic.List<int> { 5 };
            Assert.Equal(new[] { 6 }, CardHintEngine.GetSuggestedResponse(new[] { 2, 6, 18 }));
            CardHintEngine.TablePlayedValues.Clear();
            Assert.Null(CardHintEngine.GetSuggestedResponse(new[] { 2, 6 }));

            // Against three 3s, tapping the first of four 5s selects it and the next two.
            CardHintEngine.TablePlayedValues = new System.Collections.Generic.List<int> { 1, 14, 27 };
            var hand = new[] { NewCard(7), NewCard(8), NewCard(3), NewCard(16), NewCard(29), NewCard(42) };
            CardHintEngine.SelectSameValue(hand[2], hand);
            Assert.Equal(new[] { false, false, true, true, true, false }, hand.Select(c => c.isSelectCard));

            // Trips in a lower run don't lift it over pairs of 8s, 9s and 10s.
            CardHintEngine.TablePlayedValues = new System.Collections.Generic.List<int> { 6, 19, 7, 20, 8, 21 };
            Assert.Empty(CardHintEngine.GetSuggestedResponse(new[] { 1, 14, 27, 2, 15, 28, 3, 16 }));
            CardHintEngine.TablePlayedValues.Clear();
        }

        [Fact]
        public void MauBinhNamesAndComparesRows()
        {
            int[] fullHouse = { 1, 14, 27, 2, 15 };     // three 2s and two 3s
            int[] flush = { 3, 5, 7, 9, 11 };
            Assert.Equal(HandRank2.CU_LU, CardHandEvaluator.EvaluateHand(fullHouse));
            Assert.Equal(HandRank2.THUNG, CardHandEvaluator.EvaluateHand(flush));
            Assert.True(CardHandEvaluator.CompareHands(fullHouse, flush));
            Assert.False(CardHandEvaluator.CompareHands(flush, fullHouse));
        }

        [Fact]
        public void MauBinhFindsTheSpecialHandsAndAFoulSplit()
        {
            int[] dragon = { 1, 15, 29, 43, 5, 19, 33, 47, 9, 23, 37, 51, 13 };   // one of every rank
            Assert.Equal(4, CardHandEvaluator.EvaluateSpecialHand(dragon));
            int[] sixPairs = { 1, 14, 2, 15, 3, 16, 4, 17, 5, 18, 6, 19, 33 };
            Assert.Equal(2, CardHandEvaluator.EvaluateSpecialHand(sixPairs));

            // Front row a pair of aces, middle a high card, back a pair of 2s: the back is weakest.
            int[] foul = { 13, 26, 3, 1, 5, 7, 9, 24, 2, 15, 30, 32, 47 };
            Assert.True(CardHandEvaluator.IsInvalidSplit(foul));
            int[] fair = { 3, 5, 7, 2, 15, 30, 32, 47, 1, 14, 27, 40, 9 };
            Assert.False(CardHandEvaluator.IsInvalidSplit(fair));

            // Three flushes, the middle row a straight flush.
            int[] threeFlushes = { 1, 3, 5, 14, 15, 16, 17, 18, 28, 30, 32, 34, 36 };
            Assert.Equal(1, CardHandEvaluator.EvaluateSpecialHand(threeFlushes));
            // Arranged from the pairs down, a hand without a pair puts its highest cards at the back.
            int priority = 7;
            Assert.False(CardHandEvaluator.IsInvalidSplit(CardHandEvaluator.ArrangeHandByPriority(dragon, ref priority)));
        }

        [Fact]
        public void XiToNamesAFiveCardHand()
        {
            var evaluator = new PokerHandEvaluator();
            Assert.Equal(GameBootstrap.Localization.Translate("poker_cu_lu"), evaluator.Evaluate(new[] { 1, 9, 17, 2, 10 }));
            Assert.Equal(string.Empty, evaluator.Evaluate(new[] { 1, 9, 17, 2 }));
        }

        [Fact]
        public void HoldemMeterRatesHoleAndBoardCards()
        {
            var meter = Engine.AddSceneComponent<HandStrength>(new GameObject("meter"));
            meter.AddPlayerCard(13);
            meter.AddPlayerCard(26);                                  // two aces
            Assert.Equal(8, meter.EvaluateHoleStrength());
            meter.AddCommunityCard(39);
            meter.AddCommunityCard(2);
            meter.AddCommunityCard(15);                               // a third ace and a pair of 3s
            Assert.Equal(6, meter.EvaluateMadeHandStrength());
            Assert.Equal(GameBootstrap.Localization.Translate("poker_cu_lu"), meter.GetComponentInChildren<UnityEngine.UI.Text>().text);

            // Six ranks in a row make a straight; a flush beside another run stays a flush; a run
            // within the flush is a straight flush.
            Assert.Equal((GameBootstrap.Localization.Translate("poker_sanh"), 5), MadeHand(1, 15, 29, 43, 5, 19, 35));
            Assert.Equal((GameBootstrap.Localization.Translate("poker_thung"), 5), MadeHand(1, 4, 6, 8, 10, 20, 22));
            Assert.Equal((GameBootstrap.Localization.Translate("poker_sanh_dong_chat"), 7), MadeHand(2, 3, 4, 5, 6, 20, 40));

            // Four 2s beside a pair stay four of a kind; two trips, or trips and two pairs, are a
            // full house; a hole 4 that pairs the board's 4 inside 3-4-5-6-7 still makes the straight.
            Assert.Equal((GameBootstrap.Localization.Translate("poker_tu_quy"), 7), MadeHand(1, 14, 27, 40, 5, 18, 33));
            Assert.Equal((GameBootstrap.Localization.Translate("poker_cu_lu"), 6), MadeHand(1, 14, 27, 5, 18, 31, 33));
            Assert.Equal((GameBootstrap.Localization.Translate("poker_cu_lu"), 6), MadeHand(1, 14, 27, 5, 18, 7, 20));
            Assert.Equal((GameBootstrap.Localization.Translate("poker_sanh"), 5), MadeHand(29, 22, 2, 16, 4, 5, 6));
        }

        private static (string, int) MadeHand(params int[] holeThenBoard)
        {
            var meter = Engine.AddSceneComponent<HandStrength>(new GameObject("meter"));
            meter.AddPlayerCard(holeThenBoard[0]);
            meter.AddPlayerCard(holeThenBoard[1]);
            foreach (int card in holeThenBoard.Skip(2))
                meter.AddCommunityCard(card);
            int strength = meter.EvaluateMadeHandStrength();
            return (meter.GetComponentInChildren<UnityEngine.UI.Text>().text, strength);
        }

        [Fact]
        public void LiengNamesAHand()
        {
            Assert.Equal(GameBootstrap.Localization.Translate("lieng_sap"), TypeCardLieng.EvaluateHand(new[] { 11, 24, 37 }));
            Assert.Equal(GameBootstrap.Localization.Translate("lieng_lieng"), TypeCardLieng.EvaluateHand(new[] { 11, 12, 13 }));
            Assert.Equal(GameBootstrap.Localization.Translate("lieng_lieng"), TypeCardLieng.EvaluateHand(new[] { 10, 24, 12 }));   // J-Q-K
            Assert.Equal(GameBootstrap.Localization.Translate("lieng_di"), TypeCardLieng.EvaluateHand(new[] { 10, 23, 12 }));      // J-J-K
            Assert.Equal("5" + GameBootstrap.Localization.Translate("lieng_diem"), TypeCardLieng.EvaluateHand(new[] { 6, 20, 12 }));
        }

        [Fact]
        public void TaLaFindsMeldsAndTheCardsThatTakeADiscard()
        {
            var melds = MeldFinder.FindMelds(new[] { 1, 14, 27, 5, 6, 7, 40 + 10 });
            Assert.Contains(melds, m => m.OrderBy(x => x).SequenceEqual(new[] { 1, 14, 27 }));
            Assert.Contains(melds, m => m.SequenceEqual(new[] { 5, 6, 7 }));
            Assert.True(MeldFinder.IsMeld(new[] { 5, 6, 7 }));

            int[] takers = MeldFinder.FindCombinableCards(new[] { 2, 15, 30, 9 }, 28, new int[0]);
            Assert.Equal(new[] { 2, 15 }, takers.OrderBy(x => x));
            Assert.Null(MeldFinder.FindCombinableCards(new[] { 9, 22, 12 }, 28, new int[0]));
        }

        private static Card NewCard(int id)
        {
            var card = new GameObject("card").AddComponent<Card>();
            card.id_Card = id;
            return card;
        }
    }
}
