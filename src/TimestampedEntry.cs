/*
 * Holds one entry whose LocalDate setter turns an epoch-millisecond string into a local date-time
 * text; the other properties store values unchanged.
 */
using System;

public class TimestampedEntry
{
	private string localDate;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string side;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string stopTime;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long bet;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long refund;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string result;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long win;

	internal string LocalDate
	{
		get
		{
			return localDate;
		}
		set
		{
			// double.Parse uses the current culture and throws on null or non-numeric input, so
			// nothing is stored then.
			double milliseconds = double.Parse(value);
			// The epoch value has unspecified kind, which ToLocalTime treats as UTC, so "0" on a
			// UTC+7 machine gives "01/01/1970", a line break, then "07:00:00".
			localDate = new System.DateTime(1970, 1, 1).AddMilliseconds(milliseconds).ToLocalTime().ToString("dd/MM/yyyy\nHH:mm:ss");
		}
	}

	internal string Side
	{
		get
		{
			return side;
		}
		set
		{
			side = value;
		}
	}

	internal string StopTime
	{
		get
		{
			return stopTime;
		}
		set
		{
			stopTime = value;
		}
	}

	internal long Bet
	{
		get
		{
			return bet;
		}
		set
		{
			bet = value;
		}
	}

	internal long Refund
	{
		get
		{
			return refund;
		}
		set
		{
			refund = value;
		}
	}

	internal string Result
	{
		get
		{
			return result;
		}
		set
		{
			result = value;
		}
	}

	internal long Win
	{
		get
		{
			return win;
		}
		set
		{
			win = value;
		}
	}
}
