/*
 * Pairs two longs with value equality: ==, != and Equals all compare both fields, and Equals
 * returns false for null or for any object that is not a boxed LongPair.
 */
using System.Diagnostics;

internal struct LongPair
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long Major;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public long Minor;

	public LongPair(long major, long minor)
	{
		Major = major;
		Minor = minor;
	}

	/// <summary>
	/// The casts truncate toward zero: 2.9 becomes 2 and -2.9 becomes -2.
	/// </summary>
	public LongPair(double major, double minor)
	{
		Major = (long)major;
		Minor = (long)minor;
	}

	public LongPair(LongPair item)
	{
		this.Major = item.Major;
		this.Minor = item.Minor;
	}

	public static bool operator ==(LongPair first, LongPair second)
	{
		return first.Major == second.Major && first.Minor == second.Minor;
	}
	public static bool operator !=(LongPair first, LongPair second)
	{
		return !(first.Major == second.Major && first.Minor == second.Minor);
	}
	public override bool Equals(object o)
	{
		if (o == null)
		{
			return false;
		}
		if (o is LongPair)
		{
			var other = (LongPair)o;
			return this.Major == other.Major && this.Minor == other.Minor;
		}

		return false;
	}
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}
