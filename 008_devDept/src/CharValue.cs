/*
 * Holds a char under type code 15 and converts other value kinds into it. It reads each source's
 * type code, casts the source to its concrete class and narrows the number. Clone copies the char
 * and the source type.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class CharValue : VariantValue
{
	private char value;

	public CharValue()
		: base(15)
	{
	}

	public char GetValue4()
	{
		return value;
	}

	public void SetValue(char newValue)
	{
		value = newValue;
	}

	[SpecialName]
	public override object GetValue()
	{
		return GetValue4();
	}

	[SpecialName]
	public override void SetValue(object source)
	{
		SetValue(Convert.ToChar(source));
	}

	public override VariantValue AssignFrom(VariantValue source)
	{
		SetSourceType(source.GetSourceType());
		// Integer sources use plain casts, which in the default unchecked context keep the low 16
		// bits, so an Int32 of 65601 becomes 'A'. Bool, enum and object sources go through
		// Convert.ToChar instead. Codes not listed, float and double among them, throw.
		switch (source.GetTypeCode())
		{
		case 5:
			SetValue(Convert.ToChar(((BoolValue)source).dlb()));
			break;
		case 12:
			SetValue((char)((Int32Value)source).GetInt32());
			break;
		case 6:
			SetValue((char)((LongValue)source).GetValue3());
			break;
		case 18:
			SetValue((char)((Int16Value)source).GetValue6());
			break;
		case 9:
			SetValue((char)((UnsignedIntegerValue)source).GetValue2());
			break;
		case 8:
			SetValue((char)((UInt64Value)source).GetUInt64());
			break;
		case 25:
			SetValue((char)((ArgumentIndex)source).dps());
			break;
		case 11:
			SetValue((char)(int)((NativeIntValue2)source).fik());
			break;
		case 17:
			SetValue((char)(uint)((NativeIntValue)source).GetValue7());
			break;
		case 4:
			SetValue(Convert.ToChar(((ObjectValue)source).GetValue5()));
			break;
		case 19:
			SetValue((char)((SByteValue)source).GetSByte());
			break;
		case 23:
			SetValue((char)((ByteValue)source).dio());
			break;
		case 15:
			SetValue(((CharValue)source).GetValue4());
			break;
		case 2:
			SetValue(Convert.ToChar(((EnumValue)source).dkc()));
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override VariantValue Clone()
	{
		CharValue copy = new CharValue();
		copy.SetValue(value);
		copy.SetSourceType(GetSourceType());
		return copy;
	}
}
