using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Plain mutable record for table state with no validation. The array getters return the stored
/// array itself, so a caller that edits one changes it for every holder.
/// </summary>
public class TableStateData {
    int ordinal;

    internal int Ordinal {
        get { return ordinal; }
        set { ordinal = value; }
    }

    string label;

    internal string Label {
        get { return label; }
        set { label = value; }
    }

    /// <summary>
    /// StartTicks, EndTicks and Timeout are raw longs. Nothing here fixes their unit or checks that
    /// start comes before end.
    /// </summary>
    long startTicks;

    internal long StartTicks {
        get { return startTicks; }
        set { startTicks = value; }
    }

    long endTicks;

    internal long EndTicks {
        get { return endTicks; }
        set { endTicks = value; }
    }

    int rank;

    internal int Rank {
        get { return rank; }
        set { rank = value; }
    }

    string title;

    internal string Title {
        get { return title; }
        set { title = value; }
    }

    string subtitle;

    internal string Subtitle {
        get { return subtitle; }
        set { subtitle = value; }
    }

    bool isActive;

    internal bool IsActive {
        get { return isActive; }
        set { isActive = value; }
    }

    bool isHidden;

    internal bool IsHidden {
        get { return isHidden; }
        set { isHidden = value; }
    }

    long timeout;

    internal long Timeout {
        get { return timeout; }
        set { timeout = value; }
    }

    int[] scores;

    internal int[] Scores {
        get { return scores; }
        set { scores = value; }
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

    int[] levels;

    internal int[] Levels {
        get { return levels; }
        set { levels = value; }
    }

    int[][] grid;

    internal int[][] Grid {
        get { return grid; }
        set { grid = value; }
    }

    bool isEnabled;

    internal bool IsEnabled {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    int version;

    internal int Version {
        get { return version; }
        set { version = value; }
    }

    int[] slots;

    internal int[] Slots {
        get { return slots; }
        set { slots = value; }
    }

    int[] indices;

    internal int[] Indices {
        get { return indices; }
        set { indices = value; }
    }

    bool isFinished;

    internal bool IsFinished {
        get { return isFinished; }
        set { isFinished = value; }
    }

    /// <summary>
    /// IsSynced is a public field rather than a property, so it cannot gain a setter hook without
    /// changing callers.
    /// </summary>
    internal bool IsSynced;

    int priority;

    internal int Priority {
        get { return priority; }
        set { priority = value; }
    }

    int stage;

    internal int Stage {
        get { return stage; }
        set { stage = value; }
    }

    bool isVisible;

    internal bool IsVisible {
        get { return isVisible; }
        set { isVisible = value; }
    }

    int[] codes;

    internal int[] Codes {
        get { return codes; }
        set { codes = value; }
    }

    /// <summary>
    /// This list starts empty, so it is non-null unless someone assigns null to it.
    /// </summary>
    internal List<SpecialHandEntry> SpecialHands = new List<SpecialHandEntry>();
}
