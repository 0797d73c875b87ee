/*
 * Stores a bool as an int? token that ValueProxy produces and reads back, so every access,
 * comparison and formatting call first decodes the token through ValueProxy. The constructor
 * resolves a string id into the starting token. Being a struct, assigning it copies the token, so
 * the copy changes independently.
 */
using System;
using System.Diagnostics;
using System.Threading;

internal struct LazyBool
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int? value;

	public LazyBool(string id)
	{
		value = ValueProxy.ResolveId(id);
	}

	public bool GetValue()
	{
		return ValueProxy.GetBoolValue(value);
	}

	public void SetValue(bool newValue)
	{
		value = ValueProxy.EncodeBool(newValue);
	}

	/// <summary>
	/// The barrier after this read, and the one before the write in WriteVolatile, keep them from
	/// being reordered with surrounding memory accesses. ToBooleanValue and SetBooleanValue use
	/// these forms.
	/// </summary>
	public bool ReadVolatile()
	{
		bool result = ValueProxy.GetBoolValue(value);
		Thread.MemoryBarrier();
		return result;
	}

	public void WriteVolatile(bool newValue)
	{
		Thread.MemoryBarrier();
		value = ValueProxy.EncodeBool(newValue);
	}

	public void Reset()
	{
		value = ValueProxy.EncodeBool(false);
	}

	public int HashOfValue()
	{
		return ValueProxy.GetBoolValue(value).GetHashCode();
	}

	public bool EqualsBool(bool other)
	{
		return ValueProxy.GetBoolValue(value).Equals(other);
	}

	public bool EqualsObject(object other)
	{
		return ValueProxy.GetBoolValue(value).Equals(other);
	}

	public int CompareToBool(bool other)
	{
		return ValueProxy.GetBoolValue(value).CompareTo(other);
	}

	public int CompareToObject(object other)
	{
		return ValueProxy.GetBoolValue(value).CompareTo(other);
	}

	public TypeCode TypeCodeOf()
	{
		return TypeCode.Boolean;
	}

	public string ToText()
	{
		return ValueProxy.GetBoolValue(value).ToString();
	}

	public string ToTextFormatted(IFormatProvider provider)
	{
		return ValueProxy.GetBoolValue(value).ToString(provider);
	}

	public bool ToBooleanValue()
	{
		return ReadVolatile();
	}

	public void SetBooleanValue(bool newValue)
	{
		WriteVolatile(newValue);
	}
}
