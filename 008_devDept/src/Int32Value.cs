/*
 * Holds an int under type code 12. SetValue narrows some boxed numbers with explicit casts and
 * sends the rest through Convert.ToInt32. AssignFrom dispatches on the other variant's type code
 * to its typed getter, and both AssignFrom and Clone carry the source type across.
 */
using System;

internal sealed class Int32Value : VariantValue {
	private int value;

	public Int32Value()
		: base(12) {
	}

	public Int32Value(int value)
		: this() {
		this.value = value;
	}

	public int GetInt32() {
		return this.value;
	}

	public void SetInt32(int value) {
		this.value = value;
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override object GetValue() {
		return this.GetInt32();
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override void SetValue(object value) {
		// long, ushort, uint, ulong, float and double use explicit casts, which drop high bits or
		// truncate fractions instead of failing: uint 4294967295 becomes -1 and 3.9f becomes 3.
		if (!(value is long))
		{
			if (!(value is ushort))
			{
				if (!(value is uint))
				{
					if (value is ulong)
					{
						this.SetInt32((int)((ulong)value));
						return;
					}

					if (value is float)
					{
						this.SetInt32((int)((float)value));
						return;
					}

					if (value is double)
					{
						this.SetInt32((int)((double)value));
						return;
					}

					// Every other type goes through Convert.ToInt32, which throws
					// OverflowException for out-of-range values and FormatException for unparsable
					// strings; a null reference yields 0.
					this.SetInt32(Convert.ToInt32(value));
					return;
				}
				else
				{
					this.SetInt32((int)((uint)value));
				}
			}
			else
			{
				this.SetInt32((ushort)value);
			}

			return;
		}

		this.SetInt32((int)((long)value));
	}

	public override VariantValue Clone() {
		Int32Value copy = new Int32Value();
		copy.SetInt32(this.value);
		copy.SetSourceType(this.GetSourceType());
		return copy;
	}

	public override VariantValue AssignFrom(VariantValue other) {
		this.SetSourceType(other.GetSourceType());
		switch (other.GetTypeCode()) {
		case 5:
			this.SetInt32(Convert.ToByte(((BoolValue)other).dlb()));
			break;
		case 23:
			this.SetInt32(((ByteValue)other).dio());
			break;
		case 18:
			this.SetInt32(((Int16Value)other).GetValue6());
			break;
		case 12:
			this.SetInt32(((Int32Value)other).GetInt32());
			break;
		case 19:
			this.SetInt32((int)((SByteValue)other).GetSByte());
			break;
		case 25:
			this.SetInt32(((ArgumentIndex)other).dps());
			break;
		case 6:
			// Unlike the UInt64Value case below, which casts and wraps, a long goes through
			// Convert.ToInt32 and throws OverflowException for 3000000000.
			this.SetInt32(Convert.ToInt32(((LongValue)other).GetValue3()));
			break;
		case 2:
			this.SetInt32(Convert.ToInt32((object)((EnumValue)other).dkc()));
			break;
		case 4:
			this.SetInt32(Convert.ToInt32(((ObjectValue)other).GetValue5()));
			break;
		case 11:
			this.SetInt32((int)((NativeIntValue2)other).fik());
			break;
		case 17:
			this.SetInt32((int)(uint)((NativeIntValue)other).GetValue7());
			break;
		case 3:
			this.SetInt32((int)((FloatValue)other).Value());
			break;
		case 14:
			// Float and double sources truncate toward zero: 2.7 gives 2 and -2.7 gives -2.
			this.SetInt32((int)((DoubleValue)other).GetDouble());
			break;
		case 8:
			this.SetInt32((int)((UInt64Value)other).GetUInt64());
			break;
		case 9:
			this.SetInt32((int)((UnsignedIntegerValue)other).GetValue2());
			break;
		default:
			// Codes without a case, such as 24 for strings, throw ArgumentOutOfRangeException.
			throw new ArgumentOutOfRangeException();
		}

		return this;
	}
}
