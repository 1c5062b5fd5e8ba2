/*
 * Carries a set of table values (identity strings, money figures, flags, card arrays and scoring
 * arrays) as a mutable record with no logic of its own. Each value sits behind an internal
 * property that reads and writes its backing field directly, so nothing is validated, copied or
 * derived. IsSynced and SpecialHands are bare internal fields instead, and only code in the same
 * assembly can fill or read any of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A new instance starts with every field at its default: ints and longs 0, bools false, strings
/// and arrays null. SpecialHands is the only member created up front, as an empty list.
/// </summary>
public class TableStateData {
    int ordinal;

    internal int Ordinal {
        get { return ordinal; }
        set { ordinal = value; }
    }

    string name;

    internal string Name {
        get { return name; }
        set { name = value; }
    }

    /// <summary>
    /// StartTicks, Money and MoneyChange are raw longs. Nothing here fixes their unit or checks
    /// them.
    /// </summary>
    long startTicks;

    internal long StartTicks {
        get { return startTicks; }
        set { startTicks = value; }
    }

    long money;

    internal long Money {
        get { return money; }
        set { money = value; }
    }

    int vip;

    internal int Vip {
        get { return vip; }
        set { vip = value; }
    }

    string avatar;

    internal string Avatar {
        get { return avatar; }
        set { avatar = value; }
    }

    string facebookId;

    internal string FacebookId {
        get { return facebookId; }
        set { facebookId = value; }
    }

    bool isReady;

    internal bool IsReady {
        get { return isReady; }
        set { isReady = value; }
    }

    bool isMaster;

    internal bool IsMaster {
        get { return isMaster; }
        set { isMaster = value; }
    }

    long moneyChange;

    internal long MoneyChange {
        get { return moneyChange; }
        set { moneyChange = value; }
    }

    int[] cards;

    /// <summary>
    /// The setter stores the array reference itself, so later changes to the caller's array show
    /// through Cards. The same holds for every array property here.
    /// </summary>
    internal int[] Cards {
        get { return cards; }
        set { cards = value; }
    }

    string[] names;

    internal string[] Names {
        get { return names; }
        set { names = value; }
    }

    string[] tags;

    internal string[] Tags {
        get { return tags; }
        set { tags = value; }
    }

    int[] discardedCards;

    internal int[] DiscardedCards {
        get { return discardedCards; }
        set { discardedCards = value; }
    }

    /// <summary>
    /// Melds is jagged: each inner array can have its own length, and any of them can be null.
    /// </summary>
    int[][] melds;

    internal int[][] Melds {
        get { return melds; }
        set { melds = value; }
    }

    bool isBinhLung;

    internal bool IsBinhLung {
        get { return isBinhLung; }
        set { isBinhLung = value; }
    }

    int specialHandType;

    internal int SpecialHandType {
        get { return specialHandType; }
        set { specialHandType = value; }
    }

    int[] chiFactors;

    internal int[] ChiFactors {
        get { return chiFactors; }
        set { chiFactors = value; }
    }

    int[] chiBonuses;

    internal int[] ChiBonuses {
        get { return chiBonuses; }
        set { chiBonuses = value; }
    }

    bool isSapLang;

    internal bool IsSapLang {
        get { return isSapLang; }
        set { isSapLang = value; }
    }

    /// <summary>
    /// IsSynced is a plain field with no property wrapper, unlike its neighbours, so no accessor
    /// runs when it is read or written.
    /// </summary>
    internal bool IsSynced;

    int priority;

    internal int Priority {
        get { return priority; }
        set { priority = value; }
    }

    int betAmount;

    internal int BetAmount {
        get { return betAmount; }
        set { betAmount = value; }
    }

    bool isActive;

    internal bool IsActive {
        get { return isActive; }
        set { isActive = value; }
    }

    int[] winCards;

    internal int[] WinCards {
        get { return winCards; }
        set { winCards = value; }
    }

    /// <summary>
    /// The list starts empty rather than null, so callers can Add to it or iterate it on a fresh
    /// instance without a null check. Because the field is not readonly, it can still be replaced,
    /// including with null.
    /// </summary>
    internal List<SpecialHandEntry> SpecialHands = new List<SpecialHandEntry>();
}
