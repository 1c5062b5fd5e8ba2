using System;

public class TimestampedEntry
{
	private string localDate;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string subject;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string body;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long createdAt;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long updatedAt;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string source;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long size;

	/// <summary>
	/// The getter returns a formatted date string, but the setter expects milliseconds since 1970
	/// as text, so reading the value and writing it back throws a FormatException.
	/// </summary>
	internal string LocalDate
	{
		get
		{
			return localDate;
		}
		set
		{
			// double.Parse uses the current culture, throws on null or non-numeric text, and
			// accepts fractional milliseconds.
			double milliseconds = double.Parse(value);
			// The epoch has Kind Unspecified, so ToLocalTime treats it as UTC. For example,
			// "86400000" on a UTC machine gives "02/01/1970" and "00:00:00" split across two lines
			// by the newline.
			localDate = new System.DateTime(1970, 1, 1).AddMilliseconds(milliseconds).ToLocalTime().ToString("dd/MM/yyyy\nHH:mm:ss");
		}
	}

	internal string Subject
	{
		get
		{
			return subject;
		}
		set
		{
			subject = value;
		}
	}

	internal string Body
	{
		get
		{
			return body;
		}
		set
		{
			body = value;
		}
	}

	internal long CreatedAt
	{
		get
		{
			return createdAt;
		}
		set
		{
			createdAt = value;
		}
	}

	internal long UpdatedAt
	{
		get
		{
			return updatedAt;
		}
		set
		{
			updatedAt = value;
		}
	}

	internal string Source
	{
		get
		{
			return source;
		}
		set
		{
			source = value;
		}
	}

	internal long Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
		}
	}
}
