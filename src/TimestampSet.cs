/// <summary>
/// Three raw long values with no ordering or unit imposed here. Any relation between them is up to
/// the code that fills and reads them.
/// </summary>
public class TimestampSet
{
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long firstValue;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long secondValue;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long thirdValue;

	internal long FirstValue
	{
		get
		{
			return firstValue;
		}
		set
		{
			firstValue = value;
		}
	}

	internal long SecondValue
	{
		get
		{
			return secondValue;
		}
		set
		{
			secondValue = value;
		}
	}

	internal long ThirdValue
	{
		get
		{
			return thirdValue;
		}
		set
		{
			thirdValue = value;
		}
	}
}
