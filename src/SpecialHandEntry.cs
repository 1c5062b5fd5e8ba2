/// <summary>
/// A special hand a player won with at the end of a Mau Binh round: its name and the score it
/// earned.
/// </summary>
public class SpecialHandEntry
{
    public string Name;
    public int ScoreEarn;
}
