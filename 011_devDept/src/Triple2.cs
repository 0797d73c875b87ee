/*
 * Three-value tuple with readonly fields and value equality. Equals compares each component with
 * the default equality comparer and GetHashCode combines the component hashes, so equal triples
 * hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Triple2<TFirst, TSecond, TThird>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TFirst first;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TSecond second;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TThird third;

	[DebuggerHidden]
	public Triple2(TFirst first, TSecond second, TThird third)
	{
		this.first = first;
		this.second = second;
		this.third = third;
	}

	public TFirst GetFirst()
	{
		return first;
	}

	public TSecond GetSecond()
	{
		return second;
	}

	public TThird GetThird()
	{
		return third;
	}

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		Triple2<TFirst, TSecond, TThird> other = obj as Triple2<TFirst, TSecond, TThird>;
		// Reference identity returns true at once; null or a different type fails the as cast and
		// compares unequal.
		if ((object)this != other)
		{
			if (other != null && EqualityComparer<TFirst>.Default.Equals(first, other.first) && EqualityComparer<TSecond>.Default.Equals(second, other.second))
			{
				return EqualityComparer<TThird>.Default.Equals(third, other.third);
			}
			return false;
		}
		return true;
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		// The running hash is multiplied by a fixed constant before each component's hash is
		// added, so component order affects the result.
		return (((1018323404 + EqualityComparer<TFirst>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<TSecond>.Default.GetHashCode(second)) * -1521134295) + EqualityComparer<TThird>.Default.GetHashCode(third);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		// Null components are passed as null through ?. instead of throwing.
		return string.Format((IFormatProvider)null, StringResources.GetString(923164667), new object[3]
		{
			first?.ToString(),
			second?.ToString(),
			third?.ToString()
		});
	}
}
