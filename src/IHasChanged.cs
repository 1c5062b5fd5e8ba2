/// <summary>
/// A table whose hand the player arranges by dragging cards.
/// </summary>
public interface IHasChanged
{
    void HasDrop(Card A, Card B);
    void HasBeginDrag(int index);
}
