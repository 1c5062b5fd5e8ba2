/// <summary>
/// Where a hand's cards line up from, and which side of a seat its panels open on.
/// </summary>
public enum CardAlignment
{
    CENTER,
    LEFT,
    RIGHT,
    BOT
}
