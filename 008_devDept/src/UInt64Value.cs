/*
 * Holds a ulong under type code 8. SetValue and AssignFrom use casts for most numeric types, so
 * negative inputs wrap to large values, and use Convert.ToUInt64 for the rest. AssignFrom and
 * Clone carry the source type across.
 */
using System;

internal sealed class UInt64Value : VariantValue {
	private ulong value;

	public UInt64Value()
		: base(8) {
	}

	public ulong GetUInt64() {
		return this.value;
	}

	public void SetUInt64(ulong value) {
		this.value = value;
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override object GetValue() {
		return this.GetUInt64();
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override void SetValue(object value) {
		// Casts from short, int and long sign-extend, so -1 of any of them becomes
		// 18446744073709551615.
		if (!(value is short))
		{
			if (value is int)
			{
				this.SetUInt64((ulong)((int)value));
				return;
			}

			if (value is long)
			{
				this.SetUInt64((ulong)((long)value));
				return;
			}

			if (value is float)
			{
				this.SetUInt64((ulong)((float)value));
				return;
			}

			if (value is double)
			{
				this.SetUInt64((ulong)((double)value));
				return;
			}

			// Convert.ToUInt64 throws OverflowException for negative or too-large values of the
			// remaining types, such as an sbyte of -1, and returns 0 for null.
			this.SetUInt64(Convert.ToUInt64(value));
			return;
		}
		else {
			this.SetUInt64((ulong)((short)value));
		}
	}

	public override VariantValue Clone() {
		UInt64Value copy = new UInt64Value();
		copy.SetUInt64(this.value);
		copy.SetSourceType(this.GetSourceType());
		return copy;
	}

	public override VariantValue AssignFrom(VariantValue other) {
		this.SetSourceType(other.GetSourceType());
		switch (other.GetTypeCode()) {
		case 2:
			this.SetUInt64(Convert.ToUInt64((object)((EnumValue)other).dkc()));
			break;
		case 3:
			this.SetUInt64((ulong)((FloatValue)other).Value());
			break;
		case 4:
			this.SetUInt64(Convert.ToUInt64(((ObjectValue)other).GetValue5()));
			break;
		case 5:
			this.SetUInt64(Convert.ToByte(((BoolValue)other).dlb()));
			break;
		case 6:
			// The cast wraps: a LongValue of -2 becomes 18446744073709551614.
			this.SetUInt64((ulong)((LongValue)other).GetValue3());
			break;
		case 8:
			this.SetUInt64(((UInt64Value)other).GetUInt64());
			break;
		case 9:
			this.SetUInt64(((UnsignedIntegerValue)other).GetValue2());
			break;
		case 11:
			this.SetUInt64((ulong)(long)((NativeIntValue2)other).fik());
			break;
		case 12:
			this.SetUInt64((ulong)((Int32Value)other).GetInt32());
			break;
		case 14:
			// Doubles lose their fraction, so 7.9 becomes 7.
			this.SetUInt64((ulong)((DoubleValue)other).GetDouble());
			break;
		case 17:
			this.SetUInt64((ulong)((NativeIntValue)other).GetValue7());
			break;
		case 18:
			this.SetUInt64((ulong)((Int16Value)other).GetValue6());
			break;
		case 19:
			this.SetUInt64((ulong)((SByteValue)other).GetSByte());
			break;
		case 23:
			this.SetUInt64(((ByteValue)other).dio());
			break;
		case 25:
			this.SetUInt64(((ArgumentIndex)other).dps());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}

		return this;
	}
}
