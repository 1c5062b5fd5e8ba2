/// <summary>
/// One row of the jackpot help: a stake, its rate and its gold, as raw longs with no unit imposed
/// here.
/// </summary>
public class TimestampSet
{
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long stake;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long rate;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long gold;

	internal long Stake
	{
		get
		{
			return stake;
		}
		set
		{
			stake = value;
		}
	}

	internal long Rate
	{
		get
		{
			return rate;
		}
		set
		{
			rate = value;
		}
	}

	internal long Gold
	{
		get
		{
			return gold;
		}
		set
		{
			gold = value;
		}
	}
}
