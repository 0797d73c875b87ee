/*
 * Stores a uint in the VariantValue family under type code 9 and converts other values into it.
 * SetValue(object) unboxes known numeric types and narrows them by explicit casts, and sends
 * anything else to Convert.ToUInt32. AssignFrom chooses a conversion from the source's type code,
 * casts the source to the matching subclass, and returns this. Clone copies both the value and the
 * source type.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class UnsignedIntegerValue : VariantValue
{
	private uint value;

	/// <summary>
	/// Code 9 is the same code that AssignFrom handles by copying another UnsignedIntegerValue
	/// directly.
	/// </summary>
	public UnsignedIntegerValue() : base(9)
	{
	}

	public uint GetValue2()
	{
		return this.value;
	}

	public void SetValue(uint a)
	{
		this.value = a;
	}

	[SpecialName]
	public override object GetValue()
	{
		return this.GetValue2();
	}

	[SpecialName]
	public override void SetValue(object a)
	{
		// A boxed value must be unboxed to its exact type before it is cast. In an unchecked
		// context, a boxed short -1 becomes 4294967295.
		bool flag = a is short;
		if (flag)
		{
			this.SetValue((uint)((short)a));
		}
		else
		{
			bool flag2 = a is int;
			if (flag2)
			{
				this.SetValue((uint)((int)a));
			}
			else
			{
				bool flag3 = a is long;
				if (flag3)
				{
					this.SetValue((uint)((long)a));
				}
				else
				{
					bool flag4 = a is ulong;
					if (flag4)
					{
						this.SetValue((uint)((ulong)a));
					}
					else
					{
						bool flag5 = a is float;
						if (flag5)
						{
							this.SetValue((uint)((float)a));
						}
						else
						{
							bool flag6 = a is double;
							if (flag6)
							{
								this.SetValue((uint)((double)a));
							}
							else
							{
								// Convert.ToUInt32 checks the range and throws OverflowException
								// for negative or too large values. It returns 0 for null.
								this.SetValue(Convert.ToUInt32(a));
							}
						}
					}
				}
			}
		}
	}

	public override VariantValue Clone()
	{
		UnsignedIntegerValue result = new UnsignedIntegerValue();
		result.SetValue(this.value);
		result.SetSourceType(this.GetSourceType());
		return result;
	}

	public override VariantValue AssignFrom(VariantValue a)
	{
		// The source type is copied before the switch, so an unknown code changes it even though
		// the default case then throws.
		this.SetSourceType(a.GetSourceType());
		switch (a.GetTypeCode())
		{
		case 2:
			this.SetValue(Convert.ToUInt32(((EnumValue)a).GetEnumValue()));
			break;
		case 3:
			this.SetValue((uint)((FloatValue)a).Value());
			break;
		case 4:
			this.SetValue(Convert.ToUInt32(((ObjectValue)a).GetValue5()));
			break;
		case 5:
			// A bool becomes 1 or 0.
			this.SetValue(Convert.ToByte(((BoolValue)a).GetBool()));
			break;
		case 6:
			this.SetValue((uint)((LongValue)a).GetValue3());
			break;
		case 8:
			this.SetValue((uint)((UInt64Value)a).GetUInt64());
			break;
		case 9:
			this.SetValue(((UnsignedIntegerValue)a).GetValue2());
			break;
		case 11:
			// The native int is first narrowed to int and then reinterpreted as uint.
			this.SetValue((uint)(int)((NativeIntValue2)a).GetNativeInt());
			break;
		case 12:
			this.SetValue((uint)((Int32Value)a).GetInt32());
			break;
		case 14:
			this.SetValue((uint)((DoubleValue)a).GetDouble());
			break;
		case 17:
			this.SetValue((uint)((NativeIntValue)a).GetValue7());
			break;
		case 18:
			this.SetValue((uint)((Int16Value)a).GetValue6());
			break;
		case 19:
			this.SetValue((uint)((SByteValue)a).GetSByte());
			break;
		case 23:
			this.SetValue(((ByteValue)a).GetByte());
			break;
		case 25:
			this.SetValue(((ArgumentIndex)a).GetIndex());
			break;
		// Any type code not listed above is rejected.
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
