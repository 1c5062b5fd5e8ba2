using System;

/// <summary>
/// A Tai Xiu rank row. Rank, Name, Money and TypeId are stored unchanged, so ordering and any unit
/// for Money come from the caller.
/// </summary>
public class SummaryRecord
{
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int rank;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string name;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long money;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int typeId;

	/// <summary>
	/// Rank is not checked against any range, so zero and negative values pass through.
	/// </summary>
	internal int Rank
	{
		get
		{
			return rank;
		}
		set
		{
			rank = value;
		}
	}

	internal string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	internal long Money
	{
		get
		{
			return money;
		}
		set
		{
			money = value;
		}
	}

	internal int TypeId
	{
		get
		{
			return typeId;
		}
		set
		{
			typeId = value;
		}
	}
}
