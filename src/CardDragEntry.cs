/*
 * Holds an index, a 2D position and the card placed at it.
 */
using UnityEngine;

public class CardDragEntry
{
	public int Index;
	public Vector2 Position;
	public Card PlacedCard;
}
