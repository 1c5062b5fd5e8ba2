/// <summary>
/// Holds one record of twelve values as private fields, each read and written through an internal
/// property that stores and returns the value unchanged, with no checks or conversions. The fields
/// do not depend on each other, so properties can be set in any order. Until set, the string
/// members are null and the numeric ones are zero.
/// </summary>
public class DetailedRecord
{
	/// <summary>
	/// The debugger-hidden attribute keeps each raw field out of variable windows, so a record is
	/// inspected through its properties instead.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int identifier;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string firstText;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string secondText;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string thirdText;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long amount;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string owner;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string category;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private long total;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string status;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int quantity;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string reference;

	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string note;

	/// <summary>
	/// Any int is accepted, so zero, negative and duplicate identifiers all pass through.
	/// </summary>
	internal int Identifier
	{
		get
		{
			return identifier;
		}
		set
		{
			identifier = value;
		}
	}

	internal string FirstText
	{
		get
		{
			return firstText;
		}
		set
		{
			firstText = value;
		}
	}

	internal string SecondText
	{
		get
		{
			return secondText;
		}
		set
		{
			secondText = value;
		}
	}

	internal string ThirdText
	{
		get
		{
			return thirdText;
		}
		set
		{
			thirdText = value;
		}
	}

	/// <summary>
	/// Amount and Total are separate longs, and nothing here keeps one in step with the other.
	/// </summary>
	internal long Amount
	{
		get
		{
			return amount;
		}
		set
		{
			amount = value;
		}
	}

	internal string Owner
	{
		get
		{
			return owner;
		}
		set
		{
			owner = value;
		}
	}

	internal string Category
	{
		get
		{
			return category;
		}
		set
		{
			category = value;
		}
	}

	internal long Total
	{
		get
		{
			return total;
		}
		set
		{
			total = value;
		}
	}

	internal string Status
	{
		get
		{
			return status;
		}
		set
		{
			status = value;
		}
	}

	internal int Quantity
	{
		get
		{
			return quantity;
		}
		set
		{
			quantity = value;
		}
	}

	internal string Reference
	{
		get
		{
			return reference;
		}
		set
		{
			reference = value;
		}
	}

	internal string Note
	{
		get
		{
			return note;
		}
		set
		{
			note = value;
		}
	}
}
