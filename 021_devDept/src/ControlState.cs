using System;
using System.ComponentModel;
using ZaltaVex.Licensing.v5;

/// <summary>
/// A three-state switch: Yes, No, or Default (left to the caller, who may toggle). Visible and
/// Hidden are Yes and No; Toggle is Default.
/// </summary>
[Serializable]
[TypeConverter(typeof(TriBoolConverter))]
internal struct ControlState : IFormattable
{
	public static readonly ControlState Default = new ControlState(TriBoolValue.Default);
	public static readonly ControlState Toggle = Default;
	public static readonly ControlState Visible = new ControlState(TriBoolValue.Yes);
	public static readonly ControlState Hidden = new ControlState(TriBoolValue.No);

	private readonly TriBoolValue value;

	public ControlState(TriBoolValue value)
	{
		this.value = value;
	}

	public ControlState(bool value)
	{
		this.value = value ? TriBoolValue.Yes : TriBoolValue.No;
	}

	public TriBoolValue GetValue()
	{
		return value;
	}

	/// <summary>
	/// Yes and No give true and false; Default gives defaultValue.
	/// </summary>
	public bool ToBoolean(bool defaultValue)
	{
		return value == TriBoolValue.Default ? defaultValue : value == TriBoolValue.Yes;
	}

	public string ToString(string format, IFormatProvider formatProvider)
	{
		return value.ToString();
	}

	public override string ToString()
	{
		return value.ToString();
	}

	public override bool Equals(object obj)
	{
		return obj is ControlState && ((ControlState)obj).value == value;
	}

	public override int GetHashCode()
	{
		return (int)value;
	}

	public static bool operator ==(ControlState a, ControlState b)
	{
		return a.value == b.value;
	}

	public static bool operator !=(ControlState a, ControlState b)
	{
		return a.value != b.value;
	}

	public static explicit operator ControlState(TriBoolValue value)
	{
		return new ControlState(value);
	}

	public static explicit operator ControlState(bool value)
	{
		return new ControlState(value);
	}

	/// <summary>
	/// Default reads as false.
	/// </summary>
	public static explicit operator bool(ControlState state)
	{
		return state.ToBoolean(false);
	}
}
