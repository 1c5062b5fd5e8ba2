using UnityEngine;

/// <summary>
/// One card of a hand on the table. Card ids run from 1 to 52; 53 is the back of a card.
/// </summary>
public class Card : MonoBehaviour
{
    public int id_Card = 53;
    /// <summary>
    /// Raised to be played. The rule classes set it when a card is tapped.
    /// </summary>
    public bool isSelectCard;
    /// <summary>
    /// The card is in the hand and can be played.
    /// </summary>
    public bool isBatHayChua = true;
    /// <summary>
    /// Greyed out: the rules found no play for it.
    /// </summary>
    public bool isDark;
}
