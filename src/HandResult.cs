/*
 * Pairs a detected hand rank with the cards that formed it.
 */
using System.Collections.Generic;
using UnityEngine;
public class HandResult
{
    public HandRank Rank;
    public List<Card2> Cards = new List<Card2>();
}
