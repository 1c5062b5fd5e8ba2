using System;

/// <summary>
/// A snapshot of one event's metrics. Every setter stores its value unchanged, so callers must keep
/// EndTicks at or after StartTicks and enforce any range for Priority, Rank and Flags.
/// </summary>
public class MetricsSnapshot
{
	/// <summary>
	/// Each backing field is hidden from the debugger, so inspect values through the properties
	/// instead.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string title;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string description;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long startTicks;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long endTicks;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int priority;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int rank;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string code;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int flags;

	internal string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	internal string Description
	{
		get
		{
			return description;
		}
		set
		{
			description = value;
		}
	}

	/// <summary>
	/// The unit of StartTicks and EndTicks is not converted here, so both must come from the same
	/// clock and unit before a span is taken from them.
	/// </summary>
	internal long StartTicks
	{
		get
		{
			return startTicks;
		}
		set
		{
			startTicks = value;
		}
	}

	internal long EndTicks
	{
		get
		{
			return endTicks;
		}
		set
		{
			endTicks = value;
		}
	}

	internal int Priority
	{
		get
		{
			return priority;
		}
		set
		{
			priority = value;
		}
	}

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

	internal string Code
	{
		get
		{
			return code;
		}
		set
		{
			code = value;
		}
	}

	/// <summary>
	/// Flags is stored as a plain int, with no mask or check on which bits are set.
	/// </summary>
	internal int Flags
	{
		get
		{
			return flags;
		}
		set
		{
			flags = value;
		}
	}
}
