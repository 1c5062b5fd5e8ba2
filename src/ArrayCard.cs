/*
 * Builds and lays out one player's row of Card objects under this transform, and keeps a separate
 * list of card ids. Hands are built from the shared card prefab held by PopupAndLoadingScript, or
 * from an asset bundle. After that, the deal, reveal and update methods mostly write ids into the
 * existing slots instead of creating new cards. Most layout goes through GetCardSpacing, which
 * narrows the step between cards when CardCount full-width cards would exceed MaxWidth.
 * align_Anchor decides whether cards run rightward from x = 0, leftward from x = 0, or
 * symmetrically around x = 0. Id 53 is the value written to slots that carry no dealt value, and
 * ReorderHand and the reveal coroutines fill or skip slots holding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The Card objects managed here are parented to this container, so every card localPosition set
/// below is relative to it.
/// </summary>
public class ArrayCard : MonoBehaviour
{
	/// <summary>
	/// Local-space width budget for the whole row, which GetCardSpacing compares with CardCount
	/// times one card's width. A value of zero makes every card stack at the anchor.
	/// </summary>
	public float MaxWidth;
	/// <summary>
	/// Slots of the hand: a Tien Len hand of 13 unless the game sets another count.
	/// </summary>
	public int CardCount = 13;

	/// <summary>
	/// Size flag passed to SetSizeSmall on each card made by the Create, Load and AddCard methods.
	/// </summary>
	public bool isSmall;

	/// <summary>
	/// Card components in slot order. The align methods derive each card's x position and sibling
	/// order from its index in this list.
	/// </summary>
	[HideInInspector]
	public List<Card> listCardHand;

	/// <summary>
	/// Ids kept apart from the Card objects. SetCardIds replaces this list, while the deal methods
	/// write ids onto the cards separately. AddCard and AddCardToHand touch only listCardHand, so
	/// the two lists can differ in length.
	/// </summary>
	public List<int> listIdCardHand;

	/// <summary>
	/// Chooses the branch taken by AlignHand, LayoutHand, the reveal methods and the
	/// container-placement methods.
	/// </summary>
	public CardAlignment align_Anchor = CardAlignment.LEFT;

	/// <summary>
	/// World point at the screen centre, stored by the Create methods through the camera found by
	/// getCameraMain. DealCards flies cards in from it, and PositionAtCenter moves the container
	/// under it.
	/// </summary>
	public Vector3 vtPosCenter;

	/// <summary>
	/// Width of the first card created, read by GetCardSpacing. It stays zero until a Create or
	/// Load method or ShowInitialCards runs; in LoadCardsFromBundle it is set only inside the
	/// prefab callback.
	/// </summary>
	private float _maxWidthCard;

	private float _lowestHeightCard;

	/// <summary>
	/// Found on the first Create call. If no camera matches, it stays null, the Create methods'
	/// ScreenToWorldPoint call throws NullReferenceException, and SnapToAnchor's CENTER branch does
	/// nothing.
	/// </summary>
	private Camera cameraView;

	/// <summary>
	/// Interactable state given to each newly created card; SetStatus(bool) on the hand updates it
	/// together with every existing card.
	/// </summary>
	public bool isTouched = true;

	/// <summary>
	/// Set by RegisterCardClicks so that click handlers are attached only once per component.
	/// </summary>
	private bool isClone;

	/// <summary>
	/// Index of the slot last filled by DealCardToPlayer, which increments it before use.
	/// DealCardsFromTransform and DealInitialCards reset it to 1, so the next dealt card lands in
	/// slot 2.
	/// </summary>
	private int idChiaBai = 1;

	/// <summary>
	/// Builds CardCount fresh inactive cards with id 53, stacked at the container origin, and
	/// leaves listIdCardHand empty. When the shared prefab is null, both lists are left empty and
	/// no card is made.
	/// </summary>
	public void CreateHandHidden()
	{
		listCardHand = new List<Card>();
		listIdCardHand = new List<int>();
		if (cameraView == null)
		{
			cameraView = getCameraMain();
		}
		// Screen.width / 2 is integer division, so an odd width rounds the centre down by half a
		// pixel.
		vtPosCenter = cameraView.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
		if (PopupAndLoadingScript.instance.objCard != null)
		{
			GameObject objCard = PopupAndLoadingScript.instance.objCard;
			for (int i = 0; i < CardCount; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(objCard);
				gameObject.transform.SetParent(base.transform);
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
				Card component = gameObject.GetComponent<Card>();
				component.SetID_Card(53);
				component.SetSizeSmall(isSmall);
				component.SetStatus(isTouched);
				component.SetFlipped(false);
				// All cards come from one prefab and share one isSmall value, so the first card's
				// size stands for the rest.
				if (i == 0)
				{
					_maxWidthCard = component.width;
					_lowestHeightCard = component.height;
				}
				component.SetActive(false);
				listCardHand.Add(component);
			}
		}
	}

	/// <summary>
	/// Builds one visible card per id from the "card" prefab of the "prefabs" bundle, places card i
	/// at x = i * 60, and records each id. Both lists are reset right away, but cards are only
	/// added inside the callback, so the hand stays empty until the loader invokes it. A null or
	/// empty array leaves the current hand untouched.
	/// </summary>
	public void LoadCardsFromBundle(int[] rs_InitLength)
	{
		if (rs_InitLength != null && rs_InitLength.Length > 0)
		{
			listCardHand = new List<Card>();
			listIdCardHand = new List<int>();
			LoadAssetBundle.LoadPrefab("prefabs", "card", delegate(GameObject objCard)
			{
				for (int i = 0; i < rs_InitLength.Length; i++)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate(objCard);
					gameObject.transform.SetParent(base.transform);
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localPosition = new Vector3(i * 60, 0f, 0f);
					Card component = gameObject.GetComponent<Card>();
					component.SetID_Card(rs_InitLength[i]);
					component.SetSizeSmall(isSmall);
					component.SetStatus(isTouched);
					if (i == 0)
					{
						_maxWidthCard = component.width;
						_lowestHeightCard = component.height;
					}
					component.SetActive(true);
					listIdCardHand.Add(rs_InitLength[i]);
					listCardHand.Add(component);
				}
				UnityEngine.Object.Destroy(objCard);
			}, null);
		}
	}

	/// <summary>
	/// Builds the hand the same way as CreateHandHidden, except each card stays active and 53 is
	/// recorded for every slot, so both lists end up holding CardCount entries.
	/// </summary>
	public void CreateHandVisible()
	{
		listCardHand = new List<Card>();
		listIdCardHand = new List<int>();
		if (cameraView == null)
		{
			cameraView = getCameraMain();
		}
		vtPosCenter = cameraView.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
		if (PopupAndLoadingScript.instance.objCard != null)
		{
			GameObject objCard = PopupAndLoadingScript.instance.objCard;
			for (int i = 0; i < CardCount; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(objCard);
				gameObject.transform.SetParent(base.transform);
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
				Card component = gameObject.GetComponent<Card>();
				component.SetID_Card(53);
				component.SetSizeSmall(isSmall);
				component.SetStatus(isTouched);
				component.SetFlipped(false);
				if (i == 0)
				{
					_maxWidthCard = component.width;
					_lowestHeightCard = component.height;
				}
				component.SetActive(true);
				listIdCardHand.Add(53);
				listCardHand.Add(component);
			}
		}
	}

	/// <summary>
	/// Appends one inactive card with id 53 to listCardHand without touching listIdCardHand or any
	/// positions; the caller lays it out afterwards, for example through AlignHand.
	/// </summary>
	public Card AddCard()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(PopupAndLoadingScript.instance.objCard);
		gameObject.transform.SetParent(base.transform);
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		Card component = gameObject.GetComponent<Card>();
		component.SetID_Card(53);
		component.SetSizeSmall(isSmall);
		component.SetStatus(isTouched);
		component.SetFlipped(false);
		component.SetActive(false);
		listCardHand.Add(component);
		return component;
	}

	/// <summary>
	/// Snaps every slot, active or hidden, into place for the current anchor with no animation.
	/// Compare LayoutHand, which moves only cards flagged isBatHayChua.
	/// </summary>
	public void AlignHand()
	{
		float maxWidthCard = GetCardSpacing();
		switch (align_Anchor)
		{
		case CardAlignment.LEFT:
			AlignLeft(maxWidthCard);
			break;
		case CardAlignment.RIGHT:
			AlignRight(maxWidthCard);
			break;
		case CardAlignment.CENTER:
			AlignCenter(maxWidthCard);
			break;
		}
	}

	/// <summary>
	/// Compacts ids toward the front. When it meets a slot holding 53, it walks the rest of the
	/// list, pulls the next real id back into each slot, and blanks and hides the slot that id came
	/// from. Only ids move; the Card objects keep their indices and positions. Example with ids [5,
	/// 53, 53, 9]: at i = 1, slot 1 takes 9 from slot 3, slot 2 finds nothing further and is
	/// hidden, and the last slot is blanked, giving [5, 9, 53, 53].
	/// </summary>
	public void ReorderHand()
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (card != null)
			{
				// For cards whose isBatHayChua flag is false, the tail from i onward is shifted
				// down only when card i is blank. Flagged cards are likewise left alone
				// unless they are blank.
				if (!card.isBatHayChua)
				{
					if (card.id_Card != 53)
					{
						continue;
					}
					for (int j = i; j < listCardHand.Count; j++)
					{
						Card card2 = listCardHand[j];
						// The last slot is recognised by reference; with nothing after it to pull
						// from, it is blanked and hidden, and this also keeps j + 1 from running
						// past the end.
						if (card2 == listCardHand[listCardHand.Count - 1])
						{
							card2.SetID_Card(53);
							card2.isHasHightlight = false;
							card2.SetActive(false);
						}
						else if (listCardHand[j + 1].id_Card != 53)
						{
							card2.SetID_Card(listCardHand[j + 1].id_Card);
							card2.SetActive(true);
							listCardHand[j + 1].SetID_Card(53);
							listCardHand[j + 1].SetOtherSelect(false);
							listCardHand[j + 1].isHasHightlight = false;
							listCardHand[j + 1].SetActive(false);
						}
						else
						{
							// The next slot is blank, so the loop scans further for the first real
							// id; if none remains, the slot keeps 53 and is hidden just below.
							for (int k = j + 1; k < listCardHand.Count; k++)
							{
								if (listCardHand[k].id_Card != 53)
								{
									card2.SetID_Card(listCardHand[k].id_Card);
									card2.SetActive(true);
									listCardHand[k].SetID_Card(53);
									listCardHand[k].SetOtherSelect(false);
									listCardHand[k].isHasHightlight = false;
									listCardHand[k].SetActive(false);
									break;
								}
							}
							if (card2.id_Card == 53)
							{
								card2.SetActive(false);
							}
						}
					}
				}
				else
				{
					if (card.id_Card != 53)
					{
						continue;
					}
					// Same shift as the branch above, except that the slot an id is taken from
					// keeps its isHasHightlight value.
					for (int l = i; l < listCardHand.Count; l++)
					{
						Card card3 = listCardHand[l];
						if (card3 == listCardHand[listCardHand.Count - 1])
						{
							card3.SetID_Card(53);
							card3.isHasHightlight = false;
							card3.SetActive(false);
						}
						else if (listCardHand[l + 1].id_Card != 53)
						{
							card3.SetID_Card(listCardHand[l + 1].id_Card);
							card3.SetActive(true);
							listCardHand[l + 1].SetID_Card(53);
							listCardHand[l + 1].SetOtherSelect(false);
							listCardHand[l + 1].SetActive(false);
						}
						else
						{
							for (int m = l + 1; m < listCardHand.Count; m++)
							{
								if (listCardHand[m].id_Card != 53)
								{
									card3.SetID_Card(listCardHand[m].id_Card);
									card3.SetActive(true);
									listCardHand[m].SetID_Card(53);
									listCardHand[m].SetOtherSelect(false);
									listCardHand[m].SetActive(false);
									break;
								}
								// Runs for each blank slot passed during the scan, hiding card3
								// until a real id turns up; a later find re-activates it.
								card3.SetActive(false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the whole container. LEFT and RIGHT set local x to 120 or -120 and keep y and z.
	/// CENTER puts it at the parent-space point under the screen's horizontal centre, keeping the
	/// current y and setting z to 0, and does nothing before a Create method has found the camera.
	/// </summary>
	public void SnapToAnchor()
	{
		switch (align_Anchor)
		{
		case CardAlignment.LEFT:
		{
			Vector3 localPosition4 = base.transform.localPosition;
			localPosition4.x = 120f;
			base.transform.localPosition = localPosition4;
			break;
		}
		case CardAlignment.RIGHT:
		{
			Vector3 localPosition3 = base.transform.localPosition;
			localPosition3.x = -120f;
			base.transform.localPosition = localPosition3;
			break;
		}
		case CardAlignment.CENTER:
		{
			float y = base.transform.localPosition.y;
			if (cameraView != null)
			{
				Vector3 vector = cameraView.ScreenToWorldPoint(new Vector3(Screen.width / 2, 0f, 0f));
				Vector3 localPosition = base.transform.parent.transform.InverseTransformPoint(vector);
				localPosition.y = y;
				localPosition.z = 0f;
				base.transform.localPosition = localPosition;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Places the container 100 units right of vtPosCenter in parent space, keeping y and zeroing
	/// z. Before a Create method stores vtPosCenter it is Vector3.zero, so the world origin is
	/// used.
	/// </summary>
	public void PositionAtCenter()
	{
		float y = base.transform.localPosition.y;
		Vector3 localPosition = base.transform.parent.transform.InverseTransformPoint(vtPosCenter);
		localPosition.y = y;
		localPosition.z = 0f;
		localPosition.x += 100f;
		base.transform.localPosition = localPosition;
	}

	/// <summary>
	/// Returns the first enabled camera (Camera.allCameras lists only enabled ones) whose object
	/// name is exactly "Camera", or null when none matches.
	/// </summary>
	private Camera getCameraMain()
	{
		Camera result = null;
		Camera[] allCameras = Camera.allCameras;
		foreach (Camera camera in allCameras)
		{
			if (camera.name.Equals("Camera"))
			{
				result = camera;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Card i goes to x = i * w_card with sibling index i, so later cards draw above earlier ones;
	/// w_card 40 gives 0, 40, 80 and so on. Hidden slots are placed too.
	/// </summary>
	private void AlignLeft(float w_card)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].transform.localPosition = new Vector3((float)i * w_card, 0f, 0f);
			listCardHand[i].transform.SetSiblingIndex(i);
			listCardHand[i].isHasHightlight = false;
		}
	}

	/// <summary>
	/// Mirrors AlignLeft: card i goes to x = -i * w_card, and the reversed sibling indices give
	/// card 0, the rightmost card, the highest index of the hand.
	/// </summary>
	private void AlignRight(float w_card)
	{
		int count = listCardHand.Count;
		for (int i = 0; i < count; i++)
		{
			listCardHand[i].transform.localPosition = new Vector3((float)(-i) * w_card, 0f, 0f);
			listCardHand[i].transform.SetSiblingIndex(count - 1 - i);
			listCardHand[i].isHasHightlight = false;
		}
	}

	/// <summary>
	/// Centres the row on x = 0. With an even count n, card i sits at (i - (n/2 - 0.5)) * w_card,
	/// so n = 4 and w = 10 give -15, -5, 5, 15. With an odd count it uses integer n/2, so n = 3
	/// gives -10, 0, 10.
	/// </summary>
	private void AlignCenter(float w_card)
	{
		if (listCardHand.Count % 2 == 0)
		{
			for (int i = 0; i < listCardHand.Count; i++)
			{
				listCardHand[i].transform.localPosition = new Vector3(-(listCardHand.Count / 2 - 0.5f) * w_card + (float)i * w_card, 0f, 0f);
				listCardHand[i].transform.SetSiblingIndex(i);
				listCardHand[i].isHasHightlight = false;
			}
		}
		else
		{
			for (int j = 0; j < listCardHand.Count; j++)
			{
				listCardHand[j].transform.localPosition = new Vector3((float)(-(listCardHand.Count / 2)) * w_card + (float)j * w_card, 0f, 0f);
				listCardHand[j].transform.SetSiblingIndex(j);
				listCardHand[j].isHasHightlight = false;
			}
		}
	}

	/// <summary>
	/// Lays out only cards with isBatHayChua set, packing them from x = 0 in list order whatever
	/// their slot index. Unflagged cards stay where they are but still lose isHasHightlight. With
	/// isMove, each card runs a MoveTo coroutine with 0.1 and a last argument that grows by 0.05
	/// per packed card.
	/// </summary>
	private void AlignLeft(bool isMove = true)
	{
		float maxWidthCard = GetCardSpacing();
		List<Card> list = new List<Card>();
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (card.isBatHayChua)
			{
				list.Add(card);
				card.transform.SetSiblingIndex(i);
			}
			card.isHasHightlight = false;
		}
		for (int j = 0; j < list.Count; j++)
		{
			if (isMove)
			{
				StartCoroutine(list[j].MoveTo(new Vector3((float)j * maxWidthCard, 0f, 0f), 0.1f, (float)j * 0.05f));
			}
			else
			{
				list[j].transform.localPosition = new Vector3((float)j * maxWidthCard, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Packs flagged cards leftward, the j-th at -j * spacing. Each flagged card is sent to first
	/// sibling in list order, so later ones end lower and the first flagged card, at x = 0, draws
	/// above the others.
	/// </summary>
	private void AlignRight(bool isMove = true)
	{
		float maxWidthCard = GetCardSpacing();
		List<Card> list = new List<Card>();
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (card.isBatHayChua)
			{
				list.Add(card);
				card.transform.SetAsFirstSibling();
			}
			card.isHasHightlight = false;
		}
		for (int j = 0; j < list.Count; j++)
		{
			if (isMove)
			{
				StartCoroutine(list[j].MoveTo(new Vector3((float)(-j) * maxWidthCard, 0f, 0f), 0.1f, (float)j * 0.05f));
			}
			else
			{
				list[j].transform.localPosition = new Vector3((float)(-j) * maxWidthCard, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Centres only the flagged cards using the even and odd formulas of the float overload, with n
	/// counting flagged cards. _moveDelay goes to MoveTo, and the per-card stagger is j * 0.01.
	/// Cards that are not flagged are never moved here, even when active.
	/// </summary>
	private void AlignCenter(bool isMove = true, float _moveDelay = 0.05f)
	{
		float maxWidthCard = GetCardSpacing();
		List<Card> list = new List<Card>();
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (card.isBatHayChua)
			{
				list.Add(card);
				card.transform.SetSiblingIndex(i);
			}
			card.isHasHightlight = false;
		}
		if (list.Count % 2 == 0)
		{
			for (int j = 0; j < list.Count; j++)
			{
				Card card2 = list[j];
				Vector3 vector = new Vector3(-(list.Count / 2 - 0.5f) * maxWidthCard + (float)j * maxWidthCard, 0f, 0f);
				if (isMove)
				{
					StartCoroutine(card2.MoveTo(vector, _moveDelay, (float)j * 0.01f));
				}
				else
				{
					card2.transform.localPosition = vector;
				}
			}
			return;
		}
		for (int k = 0; k < list.Count; k++)
		{
			Card card3 = list[k];
			Vector3 vector2 = new Vector3((float)(-(list.Count / 2)) * maxWidthCard + (float)k * maxWidthCard, 0f, 0f);
			if (isMove)
			{
				StartCoroutine(card3.MoveTo(vector2, _moveDelay, (float)k * 0.01f));
			}
			else
			{
				card3.transform.localPosition = vector2;
			}
		}
	}

	/// <summary>
	/// This count and GetCardCount come from separate lists and need not match.
	/// </summary>
	public int GetCardIdCount()
	{
		return listIdCardHand.Count;
	}

	public int GetCardCount()
	{
		return listCardHand.Count;
	}

	public void AddCardId(int id_Card)
	{
		listIdCardHand.Add(id_Card);
	}

	/// <summary>
	/// Clears listIdCardHand and refills it in array order, keeping duplicates. A null array throws
	/// after the clear and leaves the list empty.
	/// </summary>
	public void SetCardIds(int[] _listIdCardHand)
	{
		listIdCardHand.Clear();
		for (int i = 0; i < _listIdCardHand.Length; i++)
		{
			AddCardId(_listIdCardHand[i]);
		}
	}

	/// <summary>
	/// Appends the card unless that same reference is already present. The card is not reparented,
	/// positioned or given an id here.
	/// </summary>
	public void AddCardToHand(Card _objCard)
	{
		if (!listCardHand.Contains(_objCard))
		{
			listCardHand.Add(_objCard);
		}
	}

	/// <summary>
	/// Behaves exactly like AddCardId; duplicate ids are kept.
	/// </summary>
	public void RegisterCardId(int id_Card)
	{
		listIdCardHand.Add(id_Card);
	}

	/// <summary>
	/// List.Remove drops only the first matching id and does nothing when the id is absent.
	/// </summary>
	public void RemoveCardId(int id_Card)
	{
		listIdCardHand.Remove(id_Card);
	}

	/// <summary>
	/// Deals value_id_Mang into the first slots: each card is started on a MoveFrom from the screen
	/// centre with 0.5 and i * 0.1, and ShowCardKhiChiaXong reveals the cards afterwards. With
	/// isShowStart the hand is aligned, the deal sound plays and the real ids are written.
	/// Otherwise all cards are stacked at the origin and given 53 at small size. An array longer
	/// than the hand is recorded in full but shown only up to the slot count.
	/// </summary>
	public void DealCards(int[] value_id_Mang, bool isShowStart, UnityAction _onStartHide = null)
	{
		// The centre point is converted into this container's local space, the same space the
		// cards' local positions use.
		Vector3 localPosition = base.transform.InverseTransformPoint(vtPosCenter);
		if (isShowStart)
		{
			AlignHand();
			SoundControl.instance.PlaySound("chiabai2", false);
		}
		else
		{
			ResetCardPositions();
		}
		SetCardIds(value_id_Mang);
		for (int i = 0; i < listCardHand.Count; i++)
		{
			// Every slot is hidden here, and dealt slots are re-activated only by the delayed
			// reveal coroutine.
			listCardHand[i].SetActive(false);
			listCardHand[i].isHasHightlight = false;
			if (i < value_id_Mang.Length)
			{
				if (isShowStart)
				{
					// The card object's name is set to the MeldFinder rank of its id, turned into
					// text by concatenating it with an empty string.
					listCardHand[i].name = string.Empty + MeldFinder.GetRank(value_id_Mang[i]);
					listCardHand[i].SetID_Card(value_id_Mang[i]);
					listCardHand[i].SetInteractable(true, false);
				}
				else
				{
					listCardHand[i].SetID_Card(53);
					listCardHand[i].SetSizeSmall(true);
					listCardHand[i].SetInteractable(false, false);
				}
				StartCoroutine(listCardHand[i].MoveFrom(localPosition, 0.5f, (float)i * 0.1f, null));
			}
			else
			{
				listCardHand[i].SetActive(false);
			}
		}
		// The callback runs once, after all moves are started and before the reveal coroutine
		// begins.
		if (_onStartHide != null)
		{
			_onStartHide();
			_onStartHide = null;
		}
		StartCoroutine(ShowCardKhiChiaXong(isShowStart, value_id_Mang.Length));
	}

	/// <summary>
	/// Waits listCardHand.Count * 0.1 + 1 seconds before revealing; a 13-slot hand waits 2.3 s.
	/// </summary>
	private IEnumerator ShowCardKhiChiaXong(bool isShowStart, int dealtCount)
	{
		// In the show-start case, only cards holding a real id (not 53) are revealed. Face-down
		// deals reveal the dealt slots only.
		yield return new WaitForSeconds((float)listCardHand.Count * 0.1f + 1f);
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (isShowStart)
			{
				if (card.id_Card != 53)
				{
					card.SetActive(true);
				}
			}
			else if (i < dealtCount)
			{
				card.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Fills the slots like DealCards but at once: no sound, no flight, and dealt slots are
	/// activated immediately. With isShowStart it then runs LayoutHand, which animates only cards
	/// flagged isBatHayChua, after the AlignHand snap.
	/// </summary>
	public void ApplyCardIds(int[] value_id_Mang, bool isShowStart)
	{
		if (isShowStart)
		{
			AlignHand();
		}
		else
		{
			ResetCardPositions();
		}
		SetCardIds(value_id_Mang);
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetActive(false);
			listCardHand[i].isHasHightlight = false;
			if (i < value_id_Mang.Length)
			{
				listCardHand[i].SetActive(true);
				if (isShowStart)
				{
					listCardHand[i].SetID_Card(value_id_Mang[i]);
					continue;
				}
				listCardHand[i].SetID_Card(53);
				listCardHand[i].SetSizeSmall(true);
			}
		}
		if (isShowStart)
		{
			LayoutHand(true, 0.05f);
		}
	}

	/// <summary>
	/// Linear search that returns the first card holding id__, or null when none does. Any
	/// exception in the loop, such as a null entry, is logged and also gives null. Searching for 53
	/// returns the first slot holding it.
	/// </summary>
	public Card FindCardById(int id__)
	{
		try
		{
			for (int i = 0; i < GetCardCount(); i++)
			{
				if (listCardHand[i].id_Card == id__)
				{
					return listCardHand[i];
				}
			}
		}
		catch (Exception ex)
		{
			Logger.LogException(ex, null);
		}
		return null;
	}

	/// <summary>
	/// Clamps index into 0..Count-1, so 20 on a 13-card hand returns slot 12 and -3 returns slot 0.
	/// On an empty list the clamp ends at 0 and the indexer throws ArgumentOutOfRangeException.
	/// </summary>
	public Card GetCardAtIndex(int index)
	{
		if (index > listCardHand.Count - 1)
		{
			index = listCardHand.Count - 1;
		}
		if (index < 0)
		{
			index = 0;
		}
		return listCardHand[index];
	}

	/// <summary>
	/// Destroys each card GameObject and empties both lists; Unity carries out Destroy at the end
	/// of the frame, but the cards are already out of the list.
	/// </summary>
	public void ClearHand()
	{
		listIdCardHand.Clear();
		for (int i = 0; i < listCardHand.Count; i++)
		{
			UnityEngine.Object.Destroy(listCardHand[i].gameObject);
		}
		listCardHand.Clear();
	}

	/// <summary>
	/// Removes the first matching id and the first card holding it, without destroying that card.
	/// With no match, Remove(null) leaves the list unchanged unless it holds a null entry.
	/// </summary>
	public void RemoveCardById(int id__)
	{
		listIdCardHand.Remove(id__);
		listCardHand.Remove(FindCardById(id__));
	}

	/// <summary>
	/// Shows mangShow by resetting each used card to the origin and tweening its x with DOTween
	/// over scaleDelay. RIGHT fills from the last slot backward and targets x = -(CardCount - 1 -
	/// slot) * spacing, so with CardCount 13 slot 12 lands at 0 and slot 11 at -spacing. LEFT pairs
	/// id i with slot i at i * spacing. CENTER only sets ids and active state, then calls the
	/// flagged-card AlignCenter.
	/// </summary>
	public void RevealCardsTweened(int[] mangShow, float scaleDelay = 0.1f)
	{
		float maxWidthCard = GetCardSpacing();
		if (align_Anchor == CardAlignment.RIGHT)
		{
			int num = mangShow.Length - 1;
			for (int num2 = listCardHand.Count - 1; num2 >= 0; num2--)
			{
				Card card = listCardHand[num2];
				card.SetActive(false);
				if (num >= 0)
				{
					card.SetActive(true);
					card.SetDimmed(false);
					card.SetID_Card(mangShow[num]);
					card.SetSizeSmall(true);
					card.gameObject.transform.localPosition = Vector3.zero;
					card.gameObject.transform.DOLocalMoveX(-(CardCount - 1 - num2) * maxWidthCard, scaleDelay);
					num--;
					card.transform.SetSiblingIndex(num2);
				}
			}
			return;
		}
		if (align_Anchor == CardAlignment.LEFT)
		{
			for (int i = 0; i < listCardHand.Count; i++)
			{
				Card card2 = listCardHand[i];
				card2.SetActive(false);
				if (i < mangShow.Length)
				{
					card2.SetActive(true);
					card2.SetDimmed(false);
					card2.SetID_Card(mangShow[i]);
					card2.SetSizeSmall(true);
					card2.gameObject.transform.localPosition = Vector3.zero;
					card2.gameObject.transform.DOLocalMoveX((float)i * maxWidthCard, scaleDelay);
					card2.transform.SetSiblingIndex(i);
				}
			}
			return;
		}
		if (align_Anchor != CardAlignment.CENTER)
		{
			return;
		}
		for (int j = 0; j < listCardHand.Count; j++)
		{
			Card card3 = listCardHand[j];
			card3.SetActive(false);
			if (j < mangShow.Length)
			{
				card3.SetActive(true);
				card3.SetID_Card(mangShow[j]);
			}
		}
		AlignCenter(true, scaleDelay);
	}

	/// <summary>
	/// Writes ids into the first slots without changing visibility, and slots past the array keep
	/// their ids. isLowResources only decides whether AlignHand runs afterwards.
	/// </summary>
	public void UpdateCardIds(int[] mangShow, bool isLowResources = true)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (i < mangShow.Length)
			{
				card.SetID_Card(mangShow[i]);
			}
		}
		if (isLowResources)
		{
			AlignHand();
		}
	}

	/// <summary>
	/// Shows one card per id and hides the remaining slots, whose ids are left as they were, then
	/// snaps the layout if isAlign is set.
	/// </summary>
	public void UpdateCardsAndVisibility(int[] mangShow, bool isAlign = true)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (i < mangShow.Length)
			{
				card.SetActive(true);
				card.SetID_Card(mangShow[i]);
			}
			else
			{
				card.SetActive(false);
			}
		}
		if (isAlign)
		{
			AlignHand();
		}
	}

	/// <summary>
	/// Undims and enables cards whose id appears in listIdHighlight; the rest are dimmed, disabled
	/// and lose isHasHightlight. Null does nothing, while an empty array dims every card. Matching
	/// cards keep their current isHasHightlight.
	/// </summary>
	public void HighlightCards(int[] listIdHighlight)
	{
		if (listIdHighlight == null)
		{
			return;
		}
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			bool isOther = true;
			for (int j = 0; j < listIdHighlight.Length; j++)
			{
				if (card.id_Card == listIdHighlight[j])
				{
					card.SetDimmed(false);
					card.SetStatus(true);
					isOther = false;
					break;
				}
			}
			if (isOther)
			{
				card.isHasHightlight = false;
				card.SetDimmed(true);
				card.SetStatus(false);
			}
		}
	}

	/// <summary>
	/// Clears dimming and highlight on all cards and applies _isTouch. With isResetSelect it also
	/// clears isCardAnnnnn and the SetOtherSelect state.
	/// </summary>
	public void SetCardsInteractable(bool _isTouch = true, bool isResetSelect = false)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetDimmed(false);
			listCardHand[i].SetStatus(_isTouch);
			listCardHand[i].isHasHightlight = false;
			if (isResetSelect)
			{
				listCardHand[i].isCardAnnnnn = false;
				listCardHand[i].SetOtherSelect(false);
			}
		}
	}

	/// <summary>
	/// Writes 53 onto every card without hiding any of them or touching listIdCardHand.
	/// </summary>
	public void ResetAllCardIds()
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetID_Card(53);
		}
	}

	/// <summary>
	/// Stacks all cards at the container origin; DealCards and ApplyCardIds do this before
	/// face-down deals.
	/// </summary>
	public void ResetCardPositions()
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Returns every slot to an inactive card holding 53, with dimming, highlight and selection
	/// cleared. The same _isTouch goes to both SetStatus and SetFlipped.
	/// </summary>
	public void ResetCards(bool _isTouch = false)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			card.SetID_Card(53);
			card.SetDimmed(false);
			card.SetStatus(_isTouch);
			card.isHasHightlight = false;
			card.isCardAnnnnn = false;
			card.SetOtherSelect(false);
			card.SetFlipped(_isTouch);
			card.SetActive(false);
		}
	}

	/// <summary>
	/// Animated counterpart of AlignHand that calls the bool overloads, so only cards flagged
	/// isBatHayChua are repositioned; only CENTER uses _moveDelay.
	/// </summary>
	public void LayoutHand(bool isMove = true, float _moveDelay = 0.05f)
	{
		switch (align_Anchor)
		{
		case CardAlignment.LEFT:
			AlignLeft(isMove);
			break;
		case CardAlignment.RIGHT:
			AlignRight(isMove);
			break;
		case CardAlignment.CENTER:
			AlignCenter(isMove, _moveDelay);
			break;
		}
	}

	/// <summary>
	/// Works like RevealCardsTweened, except that RIGHT pairs id i with slot i from the front,
	/// places it at -i * spacing and gives it sibling index Count - 1 - i. delayMove is the tween
	/// time for LEFT and RIGHT and the MoveTo argument for CENTER.
	/// </summary>
	public void RevealCardsInOrder(int[] mangShow, float delayMove = 0.1f)
	{
		float maxWidthCard = GetCardSpacing();
		if (align_Anchor == CardAlignment.RIGHT)
		{
			for (int i = 0; i < listCardHand.Count; i++)
			{
				Card card = listCardHand[i];
				card.SetActive(false);
				if (i < mangShow.Length)
				{
					card.SetActive(true);
					card.SetDimmed(false);
					card.SetID_Card(mangShow[i]);
					card.SetSizeSmall(true);
					card.gameObject.transform.localPosition = Vector3.zero;
					card.gameObject.transform.DOLocalMoveX(-((float)i * maxWidthCard), delayMove);
					card.transform.SetSiblingIndex(listCardHand.Count - 1 - i);
				}
			}
			return;
		}
		if (align_Anchor == CardAlignment.LEFT)
		{
			for (int j = 0; j < listCardHand.Count; j++)
			{
				Card card2 = listCardHand[j];
				card2.SetActive(false);
				if (j < mangShow.Length)
				{
					card2.SetActive(true);
					card2.SetDimmed(false);
					card2.SetID_Card(mangShow[j]);
					card2.SetSizeSmall(true);
					card2.gameObject.transform.localPosition = Vector3.zero;
					card2.gameObject.transform.DOLocalMoveX((float)j * maxWidthCard, delayMove);
					card2.transform.SetSiblingIndex(j);
				}
			}
			return;
		}
		if (align_Anchor != CardAlignment.CENTER)
		{
			return;
		}
		for (int k = 0; k < listCardHand.Count; k++)
		{
			Card card3 = listCardHand[k];
			card3.SetActive(false);
			if (k < mangShow.Length)
			{
				card3.SetActive(true);
				card3.SetID_Card(mangShow[k]);
			}
		}
		AlignCenter(true, delayMove);
	}

	/// <summary>
	/// Sets the container's x from the anchor (110, -110 or 500). Its y comes from the alignment of
	/// the first ArrayChip found on the parent or its children: -90 for bottom layouts and -20 for
	/// top ones. Throws NullReferenceException when no ArrayChip is found.
	/// </summary>
	public void PositionBelowChipSmall()
	{
		switch (align_Anchor)
		{
		case CardAlignment.LEFT:
		{
			Vector3 localPosition4 = base.transform.localPosition;
			localPosition4.x = 110f;
			base.transform.localPosition = localPosition4;
			break;
		}
		case CardAlignment.RIGHT:
		{
			Vector3 localPosition3 = base.transform.localPosition;
			localPosition3.x = -110f;
			base.transform.localPosition = localPosition3;
			break;
		}
		case CardAlignment.CENTER:
		{
			Vector3 localPosition2 = base.transform.localPosition;
			localPosition2.x = 500f;
			base.transform.localPosition = localPosition2;
			break;
		}
		}
		ArrayChip componentInChildren = base.transform.parent.gameObject.GetComponentInChildren<ArrayChip>();
		switch (componentInChildren.alignment)
		{
		case ChipAlignment.BOT_LEFT:
		case ChipAlignment.BOT_RIGHT:
		{
			Vector3 localPosition5 = base.transform.localPosition;
			localPosition5.y = -90f;
			base.transform.localPosition = localPosition5;
			break;
		}
		case ChipAlignment.TOP_LEFT:
		case ChipAlignment.TOP_RIGHT:
		{
			Vector3 localPosition = base.transform.localPosition;
			localPosition.y = -20f;
			base.transform.localPosition = localPosition;
			break;
		}
		}
	}

	/// <summary>
	/// Same as PositionBelowChipSmall with other offsets: x of 150, -150 or 500, and y of -50 for
	/// bottom chip layouts or 40 for top ones.
	/// </summary>
	public void PositionBelowChipLarge()
	{
		switch (align_Anchor)
		{
		case CardAlignment.LEFT:
		{
			Vector3 localPosition4 = base.transform.localPosition;
			localPosition4.x = 150f;
			base.transform.localPosition = localPosition4;
			break;
		}
		case CardAlignment.RIGHT:
		{
			Vector3 localPosition3 = base.transform.localPosition;
			localPosition3.x = -150f;
			base.transform.localPosition = localPosition3;
			break;
		}
		case CardAlignment.CENTER:
		{
			Vector3 localPosition2 = base.transform.localPosition;
			localPosition2.x = 500f;
			base.transform.localPosition = localPosition2;
			break;
		}
		}
		ArrayChip componentInChildren = base.transform.parent.gameObject.GetComponentInChildren<ArrayChip>();
		switch (componentInChildren.alignment)
		{
		case ChipAlignment.BOT_LEFT:
		case ChipAlignment.BOT_RIGHT:
		{
			Vector3 localPosition5 = base.transform.localPosition;
			localPosition5.y = -50f;
			base.transform.localPosition = localPosition5;
			break;
		}
		case ChipAlignment.TOP_LEFT:
		case ChipAlignment.TOP_RIGHT:
		{
			Vector3 localPosition = base.transform.localPosition;
			localPosition.y = 40f;
			base.transform.localPosition = localPosition;
			break;
		}
		}
	}

	/// <summary>
	/// Resets idChiaBai, snaps the layout and records the ids. With isShowStart, each dealt card is
	/// given normal scale, reparented under posFollow at x = i * card.width, flipped to its id, and
	/// wired so that a click goes to XiToView.instance.ChooseCard. Otherwise cards get 53 at small
	/// size and fly from pos_start with delay (delayDeal * i * 0.1) + (i * 0.1), so delayDeal = 2
	/// gives 0, 0.3, 0.6.
	/// </summary>
	public void DealCardsFromTransform(int[] value_id_Mang, bool isShowStart, Transform pos_start, int delayDeal, Transform posFollow, UnityAction _onStartHide = null)
	{
		idChiaBai = 1;
		if (isShowStart)
		{
			AlignHand();
			SoundControl.instance.PlaySound("chiabai2", false);
		}
		else
		{
			AlignHand();
		}
		SetCardIds(value_id_Mang);
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetActive(false);
			listCardHand[i].isHasHightlight = false;
			if (i >= value_id_Mang.Length)
			{
				continue;
			}
			if (isShowStart)
			{
				Card card = listCardHand[i];
				card.SetOtherSelect(false);
				card.SetScaleNormal();
				// Reparenting takes the card out of this container, so it is no longer positioned
				// by this hand's layout, though it stays in listCardHand.
				card.transform.SetParent(posFollow);
				card.transform.localPosition = new Vector2((float)i * card.width, 0f);
				card.FlipCard(value_id_Mang[i], 0.5f, false);
				card.SetOnClick(delegate
				{
					XiToView.instance.ChooseCard(card);
				});
			}
			else
			{
				listCardHand[i].SetID_Card(53);
				listCardHand[i].SetSizeSmall(true);
				listCardHand[i].SetActive(false);
				listCardHand[i].SetOtherSelect(false);
				StartCoroutine(listCardHand[i].MoveFromTransform(pos_start, base.transform, 0.5f, (float)delayDeal * (float)i * 0.1f + (float)i * 0.1f, null));
			}
		}
	}

	/// <summary>
	/// Deals cards from pos_start using the same delay formula as DealCardsFromTransform, and
	/// face-up cards get a FlipCard value 0.5 above that delay. The first and last dealt cards are
	/// tilted 12 degrees in opposite directions, with the signs swapped for RIGHT. A single card
	/// gets the last card's tilt because that check runs second.
	/// </summary>
	public void DealPokerCards(int[] mangShow, bool isShowStart, Transform pos_start, int delay, UnityAction _onStartHide = null)
	{
		if (isShowStart)
		{
			AlignHand();
			SoundControl.instance.PlaySound("chiabai2", false);
		}
		else
		{
			AlignHand();
		}
		SetCardIds(mangShow);
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetActive(false);
			listCardHand[i].isHasHightlight = false;
			if (i >= mangShow.Length)
			{
				listCardHand[i].SetID_Card(53);
				listCardHand[i].SetActive(false);
				continue;
			}
			if (isShowStart)
			{
				listCardHand[i].SetOtherSelect(false);
				listCardHand[i].FlipCard(mangShow[i], 0.5f + (float)delay * (float)i * 0.1f + (float)i * 0.1f, false);
			}
			else
			{
				listCardHand[i].SetID_Card(53);
				listCardHand[i].ResetRotation();
				listCardHand[i].SetActive(false);
				listCardHand[i].SetOtherSelect(false);
			}
			// Started for face-up and face-down cards alike; slots beyond mangShow have already
			// continued above and never reach this line.
			StartCoroutine(listCardHand[i].MoveFromTransform(pos_start, base.transform, 0.5f, (float)delay * (float)i * 0.1f + (float)i * 0.1f, null));
			if (i == 0)
			{
				if (align_Anchor == CardAlignment.RIGHT)
				{
					listCardHand[i].transform.rotation = Quaternion.Euler(0f, 0f, -12f);
				}
				else
				{
					listCardHand[i].transform.rotation = Quaternion.Euler(0f, 0f, 12f);
				}
			}
			if (i == mangShow.Length - 1)
			{
				if (align_Anchor == CardAlignment.RIGHT)
				{
					listCardHand[i].transform.rotation = Quaternion.Euler(0f, 0f, 12f);
				}
				else
				{
					listCardHand[i].transform.rotation = Quaternion.Euler(0f, 0f, -12f);
				}
			}
		}
		if (_onStartHide != null)
		{
			_onStartHide();
			_onStartHide = null;
		}
		StartCoroutine(ShowCardKhiChiaXongPoker());
	}

	/// <summary>
	/// Rebuilds the hand through CreateHandHidden, then shows numberCards slots at id 53,
	/// non-interactive, with the same first and last tilt as DealPokerCards. A numberCards above
	/// CardCount throws ArgumentOutOfRangeException.
	/// </summary>
	public void ShowInitialCards(int numberCards)
	{
		CreateHandHidden();
		for (int i = 0; i < numberCards; i++)
		{
			Card card = listCardHand[i];
			card.SetID_Card(53);
			card.ResetRotation();
			_maxWidthCard = card.width;
			_lowestHeightCard = card.height;
			if (i == 0)
			{
				AlignHand();
				if (align_Anchor == CardAlignment.RIGHT)
				{
					card.transform.rotation = Quaternion.Euler(0f, 0f, -12f);
				}
				else
				{
					card.transform.rotation = Quaternion.Euler(0f, 0f, 12f);
				}
			}
			if (i == numberCards - 1)
			{
				if (align_Anchor == CardAlignment.RIGHT)
				{
					card.transform.rotation = Quaternion.Euler(0f, 0f, 12f);
				}
				else
				{
					card.transform.rotation = Quaternion.Euler(0f, 0f, -12f);
				}
			}
			card.SetStatus(false);
			card.SetActive(true);
		}
	}

	/// <summary>
	/// Sets num to the flagged-card count plus one. Returns num * spacing for LEFT and -num *
	/// spacing for RIGHT. For CENTER it adds num * spacing to AlignCenter's start point for num
	/// cards, so 2 flagged cards with spacing 10 give num 3 and -10 + 30 = 20.
	/// </summary>
	public Vector3 GetNextCardPosition()
	{
		Vector3 result = Vector3.zero;
		float maxWidthCard = GetCardSpacing();
		int num = listCardHand.Count((Card card) => card.isBatHayChua) + 1;
		switch (align_Anchor)
		{
		case CardAlignment.LEFT:
			result = new Vector3((float)num * maxWidthCard, 0f, 0f);
			break;
		case CardAlignment.RIGHT:
			result = new Vector3((float)(-num) * maxWidthCard, 0f, 0f);
			break;
		case CardAlignment.CENTER:
			if (num % 2 == 0)
			{
				result = new Vector3(-(num / 2 - 0.5f) * maxWidthCard + (float)num * maxWidthCard, 0f, 0f);
			}
			else
			{
				result = new Vector3((float)(-(num / 2)) * maxWidthCard + (float)num * maxWidthCard, 0f, 0f);
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Sets every card's active state to the flag, so the default false hides them all.
	/// </summary>
	public void SetActiveCardHand(bool _isDonate = false)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetActive(_isDonate);
		}
	}

	/// <summary>
	/// Toggles the container itself; the cards' own active states are untouched and show as before
	/// when it is re-enabled.
	/// </summary>
	public void SetHandActive(bool _isActive)
	{
		base.gameObject.SetActive(_isActive);
	}

	/// <summary>
	/// Stores the flag for cards created later and pushes it to every existing card.
	/// </summary>
	public void SetStatus(bool _isTouch = false)
	{
		isTouched = _isTouch;
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetStatus(_isTouch);
		}
	}

	/// <summary>
	/// Attaches a click handler to each current card and makes it draggable, only on the first
	/// call; cards added later get neither. Each handler takes a fresh array of listCardHand when
	/// the click happens.
	/// </summary>
	public void RegisterCardClicks()
	{
		if (!isClone)
		{
			isClone = true;
			for (int i = 0; i < listCardHand.Count; i++)
			{
				Card oldCard = listCardHand[i];
				oldCard.SetOnClick(delegate
				{
					// The game mode is chosen from the parsed PrefsStore.CurrentGameId value. Any other
					// value makes clicks do nothing, and a value that is not an integer throws a
					// FormatException when the click happens.
					switch (int.Parse(GameBootstrap.PrefsStore.CurrentGameId))
					{
					case 8005:
						DeckPlayRules.SelectCard(oldCard, listCardHand.ToArray());
						break;
					case 8012:
						CardHintEngine.SelectSameValue(oldCard, listCardHand.ToArray());
						break;
					}
				});
				oldCard.isDraggable = true;
			}
		}
	}

	public void SetCardsDraggable(bool _isDraggable)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			card.isDraggable = _isDraggable;
		}
	}

	public void SetCardsFlipped(bool _isFlipped)
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			listCardHand[i].SetFlipped(_isFlipped);
		}
	}

	/// <summary>
	/// Returns the full card width when CardCount cards fit in MaxWidth, otherwise MaxWidth /
	/// CardCount. For width 80, CardCount 13 and MaxWidth 700, 1040 &gt; 700, so the spacing is
	/// about 53.8. CardCount is used even when fewer cards are shown.
	/// </summary>
	public float GetCardSpacing()
	{
		if (MaxWidth >= (float)CardCount * _maxWidthCard)
		{
			return _maxWidthCard;
		}
		return MaxWidth / (float)CardCount;
	}

	/// <summary>
	/// Inactive cards are skipped, so hidden slots keep their current id.
	/// </summary>
	public void ShowBackOfCards()
	{
		for (int i = 0; i < listCardHand.Count - 1; i++)
		{
			Card card = listCardHand[i];
			if (card.gameObject.activeSelf)
			{
				card.FlipCard(53, 0f, false);
			}
		}
	}

	/// <summary>
	/// Tweens each card not holding 53 to x = slot * spacing over 0.5 s, keeping its slot index
	/// instead of closing gaps, and starts DoScaleWidth with 120 and 162. Cards holding 53 are
	/// neither moved nor reordered.
	/// </summary>
	public void ArrangeCardsWithTween()
	{
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (card.id_Card != 53)
			{
				card.transform.DOLocalMove(new Vector3((float)i * GetCardSpacing(), 0f, 0f), 0.5f);
				card.transform.SetSiblingIndex(i);
				StartCoroutine(card.DoScaleWidth(120f, 162f, 0.4f, 0f));
			}
		}
	}

	/// <summary>
	/// Advances idChiaBai and fills that slot with a card flying from posStart, flipped to the id
	/// passed as index and raised to the top sibling index of the hand. Once idChiaBai reaches the
	/// slot count it returns without dealing, but the increment and the parent activation have
	/// already happened. For RIGHT, ids from slot idChiaBai down to 1 are first shifted one slot
	/// up, and the new card enters at slot 0.
	/// </summary>
	public void DealCardToPlayer(int index, Transform posStart, bool isFrench)
	{
		base.transform.parent.gameObject.SetActive(true);
		idChiaBai++;
		if (idChiaBai >= listCardHand.Count)
		{
			return;
		}
		if (!isFrench)
		{
			listCardHand[idChiaBai].SetSizeSmall(true);
		}
		else
		{
			listCardHand[idChiaBai].SetSizeSmall(false);
		}
		if (align_Anchor == CardAlignment.RIGHT)
		{
			for (int num = idChiaBai; num >= 1; num--)
			{
				listCardHand[num].SetID_Card(listCardHand[num - 1].id_Card);
				listCardHand[num].SetActive(true);
				listCardHand[num].SetSizeSmall(true);
			}
			StartCoroutine(listCardHand[0].MoveFromTransform(posStart, base.transform, 0.5f, 0f, null));
			listCardHand[0].FlipCard(index, 0.5f, false);
			listCardHand[0].transform.SetSiblingIndex(listCardHand.Count - 1);
			listCardHand[0].SetDimmed(false);
		}
		else
		{
			StartCoroutine(listCardHand[idChiaBai].MoveFromTransform(posStart, base.transform, 0.5f, 0f, null));
			listCardHand[idChiaBai].FlipCard(index, 0.5f, false);
			listCardHand[idChiaBai].transform.SetSiblingIndex(listCardHand.Count - 1);
			listCardHand[idChiaBai].SetDimmed(false);
		}
	}

	/// <summary>
	/// Rebuilds a hidden hand, snaps it, plays the deal sound and writes the first two ids straight
	/// into slots 0 and 1. Each further id goes through DealCardToPlayer from this transform,
	/// landing in slot 2, then 3, and so on. For RIGHT, the ids in slots 0 and 1 are swapped at the
	/// end.
	/// </summary>
	public void DealInitialCards(int[] mangFlip)
	{
		CreateHandHidden();
		isSmall = true;
		idChiaBai = -1;
		AlignHand();
		SoundControl.instance.PlaySound("chiabai2", false);
		// Set to 1 so that the first DealCardToPlayer call fills slot 2, right after the two slots
		// written directly.
		idChiaBai = 1;
		for (int i = 0; i < listCardHand.Count; i++)
		{
			if (i >= mangFlip.Length)
			{
				continue;
			}
			if (i <= 1)
			{
				listCardHand[i].SetID_Card(mangFlip[i]);
				listCardHand[i].SetSizeSmall(true);
				listCardHand[i].SetActive(true);
				listCardHand[i].SetOtherSelect(false);
			}
			else if (mangFlip.Length >= 3)
			{
				DealCardToPlayer(mangFlip[i], base.transform, false);
			}
		}
		if (align_Anchor == CardAlignment.RIGHT)
		{
			int id_Card = listCardHand[0].id_Card;
			listCardHand[0].SetID_Card(listCardHand[1].id_Card);
			listCardHand[1].SetID_Card(id_Card);
		}
	}

	/// <summary>
	/// After the same Count * 0.1 + 1 second wait as ShowCardKhiChiaXong, it activates each slot
	/// whose id is not 53. A face-down deal writes 53 to every slot, so unless the ids change
	/// during the wait, nothing is shown by this step.
	/// </summary>
	private IEnumerator ShowCardKhiChiaXongPoker()
	{
		yield return new WaitForSeconds((float)listCardHand.Count * 0.1f + 1f);
		for (int i = 0; i < listCardHand.Count; i++)
		{
			Card card = listCardHand[i];
			if (card.id_Card != 53)
			{
				card.SetActive(true);
			}
		}
	}
}
