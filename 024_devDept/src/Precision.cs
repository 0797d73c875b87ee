/*
 * A positive int wrapper: the constructor throws ArgumentOutOfRangeException for zero or a
 * negative, adding the value to the message, and ToString prints it in the invariant culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;

internal readonly struct Precision
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int value;

	public Precision(int value)
	{
		if (value <= 0)
		{
			throw new ArgumentOutOfRangeException(StringTable.GetString(873886017) + value.ToString());
		}
		this.value = value;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Precision One = new Precision(1);

	public int Value()
	{
		return value;
	}

	public override string ToString()
	{
		return Value().ToString(CultureInfo.InvariantCulture);
	}
}
