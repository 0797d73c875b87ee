/*
 * Immutable value made of two ints and a short. ToString fills a resource format string with the
 * three values as arguments 0, 1 and 2.
 */
using System.Diagnostics;

internal struct Triple
{
	/// <summary>
	/// Hidden from the debugger's member list; the values stay readable through the getters and
	/// ToString.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int first;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int second;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly short third;

	public Triple(int first, int second, short third)
	{
		this.first = first;
		this.second = second;
		this.third = third;
	}

	public int GetFirst()
	{
		return first;
	}

	public int GetSecond()
	{
		return second;
	}

	public short GetThird()
	{
		return third;
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984710499), GetFirst(), GetSecond(), GetThird());
	}
}
