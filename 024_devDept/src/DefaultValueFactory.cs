using System;
using System.Diagnostics;

/// <summary>Represents a boolean.</summary>
internal sealed class DefaultValueFactory : IValueProvider<bool>, Expression2, IEquatable<Expression2>
{
	/// <summary>Gets the <see langword="true" /> value.</summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly DefaultValueFactory trueValue = new DefaultValueFactory(value: true);

	/// <summary>Gets the <see langword="false" /> value.</summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly DefaultValueFactory falseValue = new DefaultValueFactory(value: false);

	/// <summary>
	/// Only two instances exist, created by the static fields, since the constructor is private.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool value;

	private DefaultValueFactory(bool value)
	{
		this.value = value;
	}

	/// <summary>Gets the <see langword="true" /> value.</summary>
	public static DefaultValueFactory GetTrue()
	{
		return trueValue;
	}

	/// <summary>Gets the <see langword="false" /> value.</summary>
	public static DefaultValueFactory GetFalse()
	{
		return falseValue;
	}

	public bool GetValue()
	{
		return value;
	}

	/// <summary>Determines whether the specified value object is equal to this instance.</summary>
	/// <returns>A Boolean value indicating whether the specified value object is equal to this instance.</returns>
	/// <param name="other">A value object.</param>
	public bool Equals(Expression2 other)
	{
		// Reference equality is checked first, which covers the shared instances.
		if ((object)this == (object)other)
		{
			return true;
		}
		// Any other object kind is never equal, even if it holds a matching value.
		if (!(other is DefaultValueFactory otherValue))
		{
			return false;
		}
		return otherValue.GetValue() == GetValue();
	}

	/// <summary>Gets the hash code to use to identify the value.</summary>
	/// <returns>The hash code to use to identify the value.</returns>
	public override int GetHashCode()
	{
		// The hash follows the stored flag so it agrees with Equals.
		return GetValue().GetHashCode();
	}

	/// <summary>Returns a string that represents the value.</summary>
	/// <returns>A string that represents the value.</returns>
	public override string ToString()
	{
		return GetValue().ToString();
	}
}
