/*
 * Holds a long under type code 6. It accepts boxed objects through SetValue and other value kinds
 * through AssignFrom, which casts by the source's type code. Clone copies the number and the
 * source type.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class LongValue : VariantValue
{
	private long value;

	public LongValue()
		: base(6)
	{
	}

	public LongValue(long initialValue)
		: this()
	{
		value = initialValue;
	}

	public long GetValue3()
	{
		return value;
	}

	public void SetValue(long newValue)
	{
		value = newValue;
	}

	[SpecialName]
	public override object GetValue()
	{
		return GetValue3();
	}

	[SpecialName]
	public override void SetValue(object source)
	{
		// ulong, float and double are cast directly rather than passed to Convert.ToInt64. In an
		// unchecked context a ulong of 2^63 becomes long.MinValue, where Convert would throw. A
		// double of 2.9 becomes 2, where Convert would round it to 3.
		switch (source)
		{
		case ulong unsignedValue:
			SetValue((long)unsignedValue);
			break;
		case float floatValue:
			SetValue((long)floatValue);
			break;
		case double doubleValue:
			SetValue((long)doubleValue);
			break;
		default:
			SetValue(Convert.ToInt64(source));
			break;
		}
	}

	public override VariantValue Clone()
	{
		LongValue copy = new LongValue();
		copy.SetValue(value);
		copy.SetSourceType(GetSourceType());
		return copy;
	}

	public override VariantValue AssignFrom(VariantValue source)
	{
		SetSourceType(source.GetSourceType());
		// Bool goes through Convert.ToByte, giving 1 or 0. UInt64 values wrap like the ulong case,
		// and float and double truncate toward zero. Unlisted codes, char among them, throw
		// ArgumentOutOfRangeException.
		switch (source.GetTypeCode())
		{
		case 5:
			SetValue(Convert.ToByte(((BoolValue)source).dlb()));
			break;
		case 23:
			SetValue(((ByteValue)source).dio());
			break;
		case 18:
			SetValue(((Int16Value)source).GetValue6());
			break;
		case 12:
			SetValue(((Int32Value)source).GetInt32());
			break;
		case 19:
			SetValue(((SByteValue)source).GetSByte());
			break;
		case 25:
			SetValue(((ArgumentIndex)source).dps());
			break;
		case 9:
			SetValue(((UnsignedIntegerValue)source).GetValue2());
			break;
		case 6:
			SetValue(((LongValue)source).GetValue3());
			break;
		case 8:
			SetValue((long)((UInt64Value)source).GetUInt64());
			break;
		case 2:
			SetValue(Convert.ToInt64(((EnumValue)source).dkc()));
			break;
		case 4:
			SetValue(Convert.ToInt64(((ObjectValue)source).GetValue5()));
			break;
		case 11:
			SetValue((long)((NativeIntValue2)source).fik());
			break;
		case 17:
			SetValue((long)(ulong)((NativeIntValue)source).GetValue7());
			break;
		case 3:
			SetValue((long)((FloatValue)source).Value());
			break;
		case 14:
			SetValue((long)((DoubleValue)source).GetDouble());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
