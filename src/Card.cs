using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One card on the table or in a hand. Card ids run from 1 to 52; 53 is the back of a card. A tap
/// runs the click set on it while the card can be touched, or else selects or unselects it; a
/// selected card is raised. A card of the player's own hand at Ta La and Mau Binh is dragged onto
/// another card of it to arrange the hand.
/// </summary>
public class Card : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IDropHandler, IEndDragHandler
{
    /// <summary>
    /// Maps a Mau Binh or Poker card id (ranks 2 to A) to the mini-card sprite id, whose ranks run
    /// from 3 to 2 as in Tien Len.
    /// </summary>
    public static readonly int[] GAME_MAU_BINH_POKER = BuildMauBinhPokerIds();
    private static int typeGame;
    private const float RaiseHeight = 20f;

    [SerializeField] private Image img_card;
    [SerializeField] private Image img_dark;
    [SerializeField] private Image img_highlight;
    [SerializeField] private GameObject obj_an;

    public int id_Card = 53;
    /// <summary>
    /// The card is shown ("bật"): in a hand, it is still held and can be played.
    /// </summary>
    public bool isBatHayChua
    {
        get { return gameObject.activeSelf; }
    }
    /// <summary>
    /// Greyed out: the rules found no play for it.
    /// </summary>
    public bool isDark;
    public bool isHasHightlight;
    /// <summary>
    /// Taken from another player's discard (Ta La).
    /// </summary>
    public bool isCardAnnnnn;
    public bool isDraggable;
    public bool isTinLon;
    public bool isTeen30;
    private bool isSelected;
    private bool isTouchable;
    private bool isFlipped;
    /// <summary>
    /// The table arranging the hand while the card is dragged.
    /// </summary>
    private IHasChanged dragTable;
    private UnityAction onClick;

    /// <summary>
    /// The art used by the current game: 0 Tien Len style, 1 Tien Len and Sam, 69 Xi To, 99 Mau
    /// Binh, Poker and Lieng.
    /// </summary>
    public static void SetTypeGame(int type)
    {
        typeGame = type;
    }

    private static int[] BuildMauBinhPokerIds()
    {
        int[] ids = new int[52];
        for (int id = 1; id <= 52; id++)
        {
            int rank = (id - 1) % 13 + 2;
            int suit = (id - 1) / 13;
            int tienLenRank = rank == 2 ? 15 : rank;
            ids[id - 1] = suit * 13 + tienLenRank - 3 + 1;
        }
        return ids;
    }

    /// <summary>
    /// Raised to be played. The rule classes set it when a card is tapped.
    /// </summary>
    public bool isSelectCard
    {
        get { return isSelected; }
        set
        {
            if (isSelected == value)
            {
                return;
            }
            isSelected = value;
            transform.localPosition += new Vector3(0f, value ? RaiseHeight : -RaiseHeight, 0f);
        }
    }

    /// <summary>
    /// Shows the card, or takes it off (a card played from the hand).
    /// </summary>
    public bool showUp
    {
        get { return gameObject.activeSelf; }
        set { SetActive(value); }
    }

    public float width
    {
        get { return ((RectTransform)transform).sizeDelta.x * transform.localScale.x; }
    }

    public float height
    {
        get { return ((RectTransform)transform).sizeDelta.y * transform.localScale.y; }
    }

    public void SetID_Card(int id)
    {
        id_Card = id;
        name = id.ToString();
        ShowSprite();
    }

    private void ShowSprite()
    {
        LoadAssetBundle.LoadSpriteToImage(img_card, "card", typeGame + "_" + id_Card);
    }

    /// <summary>
    /// Shows or takes off the card; a card taken off is no longer raised to be played.
    /// </summary>
    public void SetActive(bool active)
    {
        if (!active)
        {
            isSelectCard = false;
        }
        gameObject.SetActive(active);
    }

    public void SetSizeSmall(bool small)
    {
        transform.localScale = small ? new Vector3(0.7f, 0.7f, 1f) : Vector3.one;
    }

    public void SetScaleNormal()
    {
        transform.localScale = Vector3.one;
    }

    public void ResetRotation()
    {
        transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Whether a tap reaches the card.
    /// </summary>
    public void SetStatus(bool touchable)
    {
        isTouchable = touchable;
    }

    public void SetInteractable(bool touchable, bool draggable)
    {
        isTouchable = touchable;
        isDraggable = draggable;
    }

    public void SetFlipped(bool flipped)
    {
        isFlipped = flipped;
    }

    public void SetDimmed(bool dimmed)
    {
        isDark = dimmed;
        img_dark.gameObject.SetActive(dimmed);
    }

    /// <summary>
    /// Marks the card as one the rules suggest.
    /// </summary>
    public void SetOtherSelect(bool marked)
    {
        img_highlight.gameObject.SetActive(marked);
    }

    /// <summary>
    /// Marks a card taken from another player's discard.
    /// </summary>
    public void AnCard(bool taken)
    {
        isCardAnnnnn = taken;
        obj_an.SetActive(taken);
    }

    /// <summary>
    /// Frees the card: back to the back side, hidden unless active. With clearMarks only its
    /// selection and marks are cleared.
    /// </summary>
    public void ResetCard(bool active, bool clearMarks = false)
    {
        if (clearMarks)
        {
            isSelectCard = false;
            AnCard(false);
            SetDimmed(false);
            isHasHightlight = false;
        }
        else
        {
            SetID_Card(53);
            SetActive(active);
        }
    }

    public void SetOnClick(UnityAction action)
    {
        onClick = action;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isTouchable && onClick != null)
        {
            onClick();
        }
        else if (isTouchable)
        {
            isSelectCard = !isSelectCard;
        }
    }

    /// <summary>
    /// Shows the back, then turns the card over to id after delay seconds.
    /// </summary>
    public void FlipCard(int id, float delay, bool small)
    {
        SetActive(true);
        SetID_Card(53);
        if (small)
        {
            SetSizeSmall(true);
        }
        if (delay <= 0f || !gameObject.activeInHierarchy)
        {
            SetID_Card(id);
            return;
        }
        StartCoroutine(TurnOver(id, delay));
    }

    private IEnumerator TurnOver(int id, float delay)
    {
        yield return new WaitForSeconds(delay);
        SetID_Card(id);
    }

    /// <summary>
    /// The drag image of a hand: it shows the card being dragged, whose id is index.
    /// </summary>
    public void SetCard(int index)
    {
        SetID_Card(index);
    }

    /// <summary>
    /// The table that arranges the hand, when the card is a touchable card of the player's own seat
    /// at Ta La or Mau Binh: the IHasChanged up the card's parents.
    /// </summary>
    private IHasChanged OwnHandTable()
    {
        PlayerViewTaLa taLaSeat = GetComponentInParent<PlayerViewTaLa>();
        PlayersViewScriptMauBinh mauBinhSeat = GetComponentInParent<PlayersViewScriptMauBinh>();
        string seatName = taLaSeat != null ? taLaSeat.GetPlayerName() : mauBinhSeat != null ? mauBinhSeat.GetPlayerName() : null;
        return isTouchable && GameBootstrap.PrefsStore.PlayerName.Equals(seatName) ? GetComponentInParent<IHasChanged>() : null;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragTable = OwnHandTable();
        if (dragTable != null)
        {
            dragTable.HasBeginDrag(id_Card);
        }
    }

    /// <summary>
    /// The drag image follows the pointer; over another card of the hand, the table makes room.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (dragTable == null)
        {
            return;
        }
        dragTable.HasDrag(eventData.position);
        Card over = eventData.pointerEnter != null ? eventData.pointerEnter.GetComponent<Card>() : null;
        if (over != null && over != this && over.OwnHandTable() == dragTable)
        {
            dragTable.HasDrag(this, over);
        }
    }

    /// <summary>
    /// A card of the hand dropped on this one: Ta La moves it here; at Mau Binh the two cards trade
    /// places, and the rows are named again.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        Card dragged = eventData.pointerDrag != null ? eventData.pointerDrag.GetComponent<Card>() : null;
        if (dragged == null || dragged == this || dragged.dragTable == null || OwnHandTable() != dragged.dragTable)
        {
            return;
        }
        if (dragged.dragTable is MauBinhViewScript)
        {
            int id = id_Card;
            SetID_Card(dragged.id_Card);
            dragged.SetID_Card(id);
        }
        dragged.dragTable.HasDrop(dragged, this);
        dragged.dragTable.HasDrop();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragTable != null)
        {
            dragTable.HasEndDrag();
        }
        dragTable = null;
    }

    public IEnumerator MoveTo(Vector3 target, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        transform.DOLocalMove(target, duration);
        yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Shows the card at a point in the parent's space, and after delay seconds flies it to where it
    /// stands, then calls onDone; a card set to scale zero (the table's cards) grows back to full
    /// size on the way.
    /// </summary>
    public IEnumerator MoveFrom(Vector3 from, float duration, float delay = 0f, UnityAction onDone = null)
    {
        Vector3 target = transform.localPosition;
        transform.localPosition = from;
        SetActive(true);
        yield return new WaitForSeconds(delay);
        transform.DOLocalMove(target, duration);
        if (transform.localScale == Vector3.zero)
        {
            transform.DOScale(1f, duration);
        }
        yield return new WaitForSeconds(duration);
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Flies from where start stands to where the card stands in parent, then calls onDone.
    /// </summary>
    public IEnumerator MoveFromTransform(Transform start, Transform parent, float duration, float delay, UnityAction onDone)
    {
        return MoveFrom(parent.InverseTransformPoint(start.position), duration, delay, onDone);
    }

    public IEnumerator DoScaleWidth(float fromWidth, float toWidth, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        RectTransform rect = (RectTransform)transform;
        rect.sizeDelta = new Vector2(fromWidth, rect.sizeDelta.y);
        rect.DOSizeDelta(new Vector2(toWidth, rect.sizeDelta.y), duration);
        yield return new WaitForSeconds(duration);
    }
}
