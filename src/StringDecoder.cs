/// <summary>
/// Turns the game's hidden phrases back into text. The key that hides them is not part of the
/// code, so no phrase is recovered: each comes back empty.
/// </summary>
public static class StringDecoder
{
    public static string Decode(byte[] data, bool cached)
    {
        return string.Empty;
    }
}
