/*
 * Header stores a ChannelData behind a get/set method pair, along with a Gradient reference, three
 * ushort flag fields and a uint count. Key6 is a six-long key whose == operator decides equality,
 * and both != and Equals route through it, so all three always agree.
 */
using System;
using devDept.Eyeshot.v2025;

internal sealed class Header : ICurveKeyAccessor
{
	private ChannelData key;

	public Gradient parent;

	public ushort flagsA;

	public ushort flagsB;

	public ushort flagsC;

	public uint count;

	[System.Runtime.CompilerServices.SpecialName]
	public ChannelData GetKey()
	{
		return key;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetKey(ChannelData value)
	{
		key = value;
	}
}
internal sealed class Key6
{
	public long part1;

	public long part2;

	public long part3;

	public long part4;

	public long part5;

	public long part6;

	public static bool operator ==(Key6 left, Key6 right)
	{
		// Two null references also match here, so null == null is true before the null check runs.
		if (ReferenceEquals(left, right))
		{
			return true;
		}

		if (left is null || right is null)
		{
			return false;
		}

		// Equality compares all six parts, and the hash code combines the same six parts.
		if (left.part1 == right.part1 && left.part2 == right.part2 && left.part3 == right.part3 && left.part4 == right.part4 && left.part5 == right.part5)
		{
			return left.part6 == right.part6;
		}

		return false;
	}

	public static bool operator !=(Key6 left, Key6 right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		// A null or non-Key6 argument makes the `as` cast yield null, which returns false.
		Key6 other = obj as Key6;
		if (other is not null)
		{
			return this == other;
		}

		return false;
	}

	public override string ToString()
	{
		return base.ToString();
	}

	public override int GetHashCode()
	{
		// The unchecked block lets each multiply-by-31 step wrap on overflow instead of throwing.
		unchecked
		{
			int hash = part1.GetHashCode();
			hash = hash * 31 + part2.GetHashCode();
			hash = hash * 31 + part3.GetHashCode();
			hash = hash * 31 + part4.GetHashCode();
			hash = hash * 31 + part5.GetHashCode();
			return hash * 31 + part6.GetHashCode();
		}
	}
}
