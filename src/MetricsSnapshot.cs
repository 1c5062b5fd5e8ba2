using System;

/// <summary>
/// A jackpot winner. Every setter stores its value unchanged, so callers must enforce any range for
/// Vip, Avatar and DiamondType.
/// </summary>
public class MetricsSnapshot
{
	/// <summary>
	/// Each backing field is hidden from the debugger, so inspect values through the properties
	/// instead.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string userId;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string userName;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long markUnit;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long markWin;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int vip;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int avatar;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string time;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int diamondType;

	internal string UserId
	{
		get
		{
			return userId;
		}
		set
		{
			userId = value;
		}
	}

	internal string UserName
	{
		get
		{
			return userName;
		}
		set
		{
			userName = value;
		}
	}

	/// <summary>
	/// MarkUnit and MarkWin are stored as given, with no unit converted.
	/// </summary>
	internal long MarkUnit
	{
		get
		{
			return markUnit;
		}
		set
		{
			markUnit = value;
		}
	}

	internal long MarkWin
	{
		get
		{
			return markWin;
		}
		set
		{
			markWin = value;
		}
	}

	internal int Vip
	{
		get
		{
			return vip;
		}
		set
		{
			vip = value;
		}
	}

	internal int Avatar
	{
		get
		{
			return avatar;
		}
		set
		{
			avatar = value;
		}
	}

	internal string Time
	{
		get
		{
			return time;
		}
		set
		{
			time = value;
		}
	}

	/// <summary>
	/// DiamondType is stored as a plain int, with no check on its value.
	/// </summary>
	internal int DiamondType
	{
		get
		{
			return diamondType;
		}
		set
		{
			diamondType = value;
		}
	}
}
