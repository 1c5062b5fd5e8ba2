/*
 * Holds one card's number and whether it was dealt as a hole card.
 */
using UnityEngine;
public class Card2
{
    public int Value;
    public bool IsHoleCard;
}
