/// <summary>
/// A table whose hand the player arranges by dragging cards.
/// </summary>
public interface IHasChanged
{
    void HasDrop(Card A, Card B);
    void HasDrop();
    void HasBeginDrag(int index);
    void HasDrag(UnityEngine.Vector3 pos);
    void HasDrag(Card A, Card B);
    void HasEndDrag();
}
