/// <summary>
/// The corner of a seat where its bet chips are stacked.
/// </summary>
public enum ChipAlignment
{
    TOP_LEFT,
    TOP_RIGHT,
    BOT_LEFT,
    BOT_RIGHT
}
