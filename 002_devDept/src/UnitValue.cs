/*
 * A singleton whose instances all compare equal; a hash code of 0 keeps that consistent. The value
 * field is never assigned, so GetItem returns null.
 */
using System;
using System.Diagnostics;

internal sealed class UnitValue : IEquatableLookup<object>, Expression2, IEquatable<Expression2>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly object value;

	private UnitValue()
	{
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly UnitValue instance = new UnitValue();

	public static UnitValue GetInstance()
	{
		return instance;
	}

	public object GetItem()
	{
		return value;
	}

	public override bool Equals(object obj)
	{
		return obj is UnitValue;
	}

	/// <summary>
	/// Both sides read the never-assigned field, so this compares null with null.
	/// </summary>
	protected bool EqualsValue(UnitValue other)
	{
		return object.Equals(GetItem(), other.GetItem());
	}

	public bool Equals(Expression2 other)
	{
		return other is UnitValue;
	}

	public override int GetHashCode()
	{
		return 0;
	}

	public override string ToString()
	{
		return StringTable.Get(-909067398);
	}
}
