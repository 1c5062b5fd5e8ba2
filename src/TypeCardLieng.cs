/*
 * Turns three card indices into a localized hand result, using CardRank to map each index to a
 * rank from 1 (ace) to 13, or 0 for index 0.
 */
using System;
using UnityEngine;

public class TypeCardLieng : MonoBehaviour {
	/// <summary>
	/// Indices from 1 up cycle through ranks 2 to 14 in blocks of 13, and 14 becomes 1 for the ace;
	/// e.g. index 13 gives 12 % 13 + 2 = 14, so 1.
	/// </summary>
	public static int CardRank(int cardIndex) {
		if (cardIndex == 0) {
			return 0;
		}

		int cardNumber = (cardIndex - 1) % 13 + 2;
		if (cardNumber == 14) {
			cardNumber = 1;
		}
		return cardNumber;
	}

	/// <summary>
	/// Needs at least three entries and reads only the first three; the checks run in order, so the
	/// first match wins.
	/// </summary>
	public static string EvaluateHand(int[] cardIndexs){

		int cardnumber_1 = CardRank (cardIndexs [0]);
		int cardnumber_2 = CardRank (cardIndexs [1]);
		int cardnumber_3 = CardRank (cardIndexs [2]);

        // special case
        if (cardnumber_1 == 0) {
			// Only the first card is tested for rank 0.
			return GameBootstrap.Localization.Translate ("lieng_win");
		}

		//ba sap
		if (cardnumber_1 == cardnumber_2 && cardnumber_2 == cardnumber_3) {
			return GameBootstrap.Localization.Translate ("lieng_sap");
		}

		//ba lieng
		int[] temp= {cardnumber_1,cardnumber_2,cardnumber_3};
		Array.Sort(temp);
		// Because the ace is rank 1, A-2-3 passes here as a run.
		if (temp [1] - temp [0] == 1 && temp [2] - temp [1] == 1) {
			Logger.LogMessage ("lieng a23", null);
			return GameBootstrap.Localization.Translate ("lieng_lieng");

		}
		//cardnumber == 1 la quan A
		if (cardnumber_1 == 1 || cardnumber_2 == 1 || cardnumber_3 == 1) {
			// With one ace the other two must sum to 25, which only Q and K (12 and 13) do.
			if (cardnumber_1 + cardnumber_2 + cardnumber_3 == 26) {//Q K A
				Logger.LogMessage ("lieng qka", null);
				return GameBootstrap.Localization.Translate ("lieng_lieng");
			}
		}

		// Checked after the runs, so J-Q-K counts as a run.
		if (cardnumber_1 > 10 && cardnumber_2 > 10 && cardnumber_3 > 10) {//ba tay bai goc
			return GameBootstrap.Localization.Translate ("lieng_di");
		}

		// Face cards score 0; a 10 keeps 10, which the modulo drops anyway.
		if (cardnumber_1 > 10) {
			cardnumber_1 = 0;
		} 
		if (cardnumber_2 > 10) {
			cardnumber_2 = 0;
		} 
		if (cardnumber_3 > 10) {
			cardnumber_3 = 0;
		}
		// E.g. 7, 8, K: 7 + 8 + 0 = 15, giving 5.
		return (cardnumber_1 + cardnumber_2 + cardnumber_3) % 10 + GameBootstrap.Localization.Translate ("lieng_diem");//số điểm tử 0 tới 9
	}
}
