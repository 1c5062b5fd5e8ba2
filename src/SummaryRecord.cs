using System;

/// <summary>
/// A ranked summary entry. Index, Label, Duration and Level are stored unchanged, so ordering and
/// any unit for Duration come from the caller.
/// </summary>
public class SummaryRecord
{
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int index;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string label;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long duration;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int level;

	/// <summary>
	/// Index is not checked against any range, so zero and negative values pass through.
	/// </summary>
	internal int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	internal string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}

	internal long Duration
	{
		get
		{
			return duration;
		}
		set
		{
			duration = value;
		}
	}

	internal int Level
	{
		get
		{
			return level;
		}
		set
		{
			level = value;
		}
	}
}
