/*
 * Drives one seat's on-table display: bet total, status badge, action or hand label, dealer marker
 * and avatar tint. Start subscribes to three chat events that hide the bet panel or clear the
 * status, then resets the view. Callers push state through AddBet, SetStatus and ShowAction, and
 * both SetStatus and ShowAction run the IAniStatus pulse on the status panel's parent transform.
 * ShowAction(int) also records a level in soLa, which GetHandRankLevel reads back and Reset
 * zeroes. MyStatus, written by SetStatus, decides whether ClearStatus wipes the badge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class PlayerPokerDisplay : MonoBehaviour {
	[SerializeField]
	private Text moneyTxt;
	[SerializeField]
	private Text statusTxt;
	[SerializeField]
	private Text actionTxt;
	[SerializeField]
	private GameObject moneyPanel;
	[SerializeField]
	private Image statusIcon;
	[SerializeField]
	private Image iconDealerImage;
	[SerializeField]
	private RawImage avatar;
	[SerializeField] private Color inActiveColor;
	[SerializeField] private Sprite theoIcon;
	[SerializeField] private Sprite toIcon;
	[SerializeField] private Sprite upBaiIcon;
	[SerializeField] private Sprite blindIcon;
	[SerializeField] private Sprite dealerIcon;
	[SerializeField] private Sprite winIcon;
	[SerializeField] private Sprite noneIcon;
	[SerializeField] private Sprite roundDealerIcon;
	[SerializeField] private Sprite roundSbIcon;
	[SerializeField] private Sprite roundBbIcon;
	public GameObject bkgInfo;
	/// <summary>
	/// Each AddBet overwrites currAg rather than adding to it, while currAgInBetChip accumulates
	/// across calls and is the value shown in moneyTxt.
	/// </summary>
	public int currAg;
	public int currAgInBetChip;

	public PlayerPokerDisplay.PlayerStatus MyStatus;
	/// <summary>
	/// Only ShowAction(int) and Reset write soLa, and only GetHandRankLevel reads it.
	/// </summary>
	private int soLa;
	void Start () {
		EventExtensions.Subscribe (this, ChatEventType.RESET_BET_PANEL, (component, param) => {
			SetMoneyPanel(false);
		});
		// Unlike RESET_BET_PANEL, this path zeroes the chip total but skips Reset, so the other
		// texts and icons stay as they were.
		EventExtensions.Subscribe (this, ChatEventType.HIDE_BET_PANEL, (component, param) => {
			moneyPanel.SetActive(false);
			currAgInBetChip = 0;
		});
		EventExtensions.Subscribe (this, ChatEventType.HIDE_STATUS, (component, param) => {
			ClearStatus();
		});
		Reset ();
	}
	/// <summary>
	/// For example, AddBet(100, 900) then AddBet(50, 850) leaves currAg at 850, currAgInBetChip at
	/// 150 and moneyTxt showing 150 formatted. Only the HIDE_BET_PANEL event zeroes the total;
	/// Reset does not touch it.
	/// </summary>
	public void AddBet(int totalMoneyBet, int money){
		currAg = money;
		currAgInBetChip += totalMoneyBet;
		moneyTxt.text = MoneyFormatter.FormatInteger(currAgInBetChip);
	}

	public void SetMoneyPanel (bool SetActiveb){
		moneyPanel.SetActive (SetActiveb);
		Reset ();
	}

	/// <summary>
	/// Returns the seat to a blank view: texts cleared, both icons set to noneIcon, avatar tint
	/// back to white (undoing the UP_BAI grey), status panel hidden and soLa zeroed. It leaves
	/// moneyPanel's active state and currAgInBetChip as they are.
	/// </summary>
	public void Reset () {
		currAg = 0;
		moneyTxt.text = "0 $";
		statusTxt.text = string.Empty;
		actionTxt.text = string.Empty;
		statusIcon.sprite = noneIcon;
		avatar.color = Color.white;
		statusTxt.transform.parent.gameObject.SetActive(false);
		iconDealerImage.sprite = noneIcon;

		soLa = 0;
	}

	public void ClearStatus(){
		// UP_BAI and CUOC_ALL badges stay visible through a clear, and every other status is
		// wiped.
		if (MyStatus != PlayerStatus.UP_BAI && MyStatus != PlayerStatus.CUOC_ALL) {
			statusIcon.sprite = noneIcon;
			statusTxt.text = string.Empty;
			actionTxt.text = string.Empty;
		}
	}

	public void SetStatus (PlayerStatus myStatus) {
		MyStatus = myStatus;
		// The object is activated before StartCoroutine because Unity cannot start a coroutine on
		// an inactive GameObject.
		this.gameObject.SetActive (true);
		StartCoroutine (IAniStatus ());
		statusTxt.transform.parent.gameObject.SetActive(true);
		switch (myStatus) {
		case PlayerStatus.UP_BAI:
			statusTxt.text = GameBootstrap.Localization.Translate ("ingame_up_lower");
			statusIcon.sprite = upBaiIcon;
			avatar.color = inActiveColor;
			SoundControl.instance.PlaySound ("fold", false);
			break;
		case PlayerStatus.THEO:
			statusTxt.text = GameBootstrap.Localization.Translate ("ingame_theo_lower");
			statusIcon.sprite = theoIcon;
			SoundControl.instance.PlaySound("game_call", false);
			break;
		case PlayerStatus.CUOC_ALL:
			statusTxt.text = GameBootstrap.Localization.Translate ("ingame_tat_tay_lower");
			SoundControl.instance.PlaySound("allin", false);
			statusIcon.sprite = toIcon;
			break;
		case PlayerStatus.TO:
			statusTxt.text = GameBootstrap.Localization.Translate ("ingame_to_lower");
			SoundControl.instance.PlaySound ("game_call", false);
			statusIcon.sprite = toIcon;
			break;
		// DEALER, BBLIND and SBLIND only swap the dealer marker. statusTxt keeps whatever it
		// showed before, though the panel is still shown and pulsed.
		case PlayerStatus.DEALER:
			iconDealerImage.sprite = roundDealerIcon;
			break;
		case PlayerStatus.BBLIND:
			iconDealerImage.sprite = roundBbIcon;
			break;
		case PlayerStatus.SBLIND:
			iconDealerImage.sprite = roundSbIcon;
			break;
		// NONE lands here, which blanks the text but leaves statusIcon unchanged.
		default:
			statusTxt.text = string.Empty;
			break;
		}
	}
	/// <summary>
	/// Pulses the status panel by scaling it to 1.5 over 0.2 s, waiting 0.3 s, then scaling back to
	/// 1 over 0.2 s. Overlapping calls run separate coroutines and tweens on the same transform.
	/// </summary>
	IEnumerator IAniStatus(){
		statusTxt.transform.parent.transform.DOScale (1.5f, 0.2f);
		yield return new WaitForSeconds (0.3f);
		statusTxt.transform.parent.transform.DOScale (1f, 0.2f);

	}
	public void ShowAction(string actionRow){
		StartCoroutine (IAniStatus ());
		actionTxt.text = actionRow;
	}

	public string ShowAction (int actionRow){
		// toIcon is the default for every case, and case 0 replaces it.
		statusIcon.sprite = toIcon;
		switch (actionRow) {
		// Case 0 leaves soLa unchanged, so GetHandRankLevel keeps reporting the previous value.
		case 0:
			{
				statusIcon.sprite = upBaiIcon;
				actionTxt.text = actionTxt.text = GameBootstrap.Localization.Translate ("lieng_lose");
			}
			break;
		case 1:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_mauthau");
			soLa = 0;
			break;
		case 2:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_doi");
			soLa = 2;
			break;
		case 3:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_thu");
			soLa = 4;
			break;
		case 4:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_xam");
			soLa = 3;
			break;
		case 5:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_sanh");
			soLa = 5;
			break;
		case 6:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_thung");
			soLa = 5;
			break;
		case 7:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_cu_lu");
			soLa = 5;
			break;
		case 8:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_tu_quy");
			soLa = 4;
			break;
		case 9:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_sanh_dong_chat");
			soLa = 5;
			break;
		case 10:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_thung_pha_sanh");
			soLa = 5;
			break;
		// Any value outside 0–10, negatives included, ends up here with soLa set to 0.
		default:
			actionTxt.text = GameBootstrap.Localization.Translate ("poker_hoa_bai");
			soLa = 0;
			break;
		}
		StartCoroutine (IAniStatus ());
		return actionTxt.text;
	}

	/// <summary>
	/// Returns the level from the last ShowAction(int) call that hit cases 1–10 or the default. For
	/// example, ShowAction(3) makes this return 4, and ShowAction(4) makes it return 3.
	/// </summary>
	public int GetHandRankLevel () {
		return soLa;
	}

	public enum PlayerStatus {
		UP_BAI,
		THEO,
		CUOC_ALL,
		DEALER,
		TO,
		BBLIND,
		SBLIND,
		NONE
	}
}
