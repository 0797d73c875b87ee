/*
 * Holds an sbyte under type code 19. SetValue narrows boxed numbers with explicit casts, which
 * keep only the low eight bits, and sends other types through Convert.ToSByte. AssignFrom reads
 * another variant's typed getter, chosen by type code, narrows it the same way and carries the
 * source type across.
 */
using System;

internal sealed class SByteValue : VariantValue {
	private sbyte value;

	public SByteValue()
		: base(19) {
	}

	public sbyte GetSByte() {
		return this.value;
	}

	public void SetSByte(sbyte value) {
		this.value = value;
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override object GetValue() {
		return this.GetSByte();
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override void SetValue(object value) {
		// A byte of 200 becomes -56 and an int of 300 becomes 44, since only the low byte survives
		// the cast.
		if (!(value is byte))
		{
			if (value is short)
			{
				this.SetSByte((sbyte)((short)value));
				return;
			}

			if (value is int)
			{
				this.SetSByte((sbyte)((int)value));
				return;
			}

			if (value is long)
			{
				this.SetSByte((sbyte)((long)value));
				return;
			}

			if (value is ushort)
			{
				this.SetSByte((sbyte)((ushort)value));
				return;
			}

			if (value is uint)
			{
				this.SetSByte((sbyte)((uint)value));
				return;
			}

			if (value is ulong)
			{
				this.SetSByte((sbyte)((ulong)value));
				return;
			}

			if (value is float)
			{
				this.SetSByte((sbyte)((float)value));
				return;
			}

			if (value is double)
			{
				this.SetSByte((sbyte)((double)value));
				return;
			}

			// Convert.ToSByte throws OverflowException for values outside -128 to 127 and turns
			// null into 0.
			this.SetSByte(Convert.ToSByte(value));
			return;
		}
		else {
			this.SetSByte((sbyte)((byte)value));
		}
	}

	public override VariantValue Clone() {
		SByteValue copy = new SByteValue();
		copy.SetSByte(this.value);
		copy.SetSourceType(this.GetSourceType());
		return copy;
	}

	public override VariantValue AssignFrom(VariantValue other) {
		this.SetSourceType(other.GetSourceType());
		switch (other.GetTypeCode()) {
		// Enum, object and boolean sources use Convert.ToSByte and can throw on overflow; the
		// numeric sources below use casts and wrap instead.
		case 2:
			this.SetSByte(Convert.ToSByte((object)((EnumValue)other).dkc()));
			break;
		case 3:
			this.SetSByte((sbyte)((FloatValue)other).Value());
			break;
		case 4:
			this.SetSByte(Convert.ToSByte(((ObjectValue)other).GetValue5()));
			break;
		case 5:
			this.SetSByte(Convert.ToSByte(((BoolValue)other).dlb()));
			break;
		case 6:
			this.SetSByte((sbyte)((LongValue)other).GetValue3());
			break;
		case 8:
			this.SetSByte((sbyte)((UInt64Value)other).GetUInt64());
			break;
		case 9:
			this.SetSByte((sbyte)((UnsignedIntegerValue)other).GetValue2());
			break;
		case 11:
			this.SetSByte((sbyte)(int)((NativeIntValue2)other).fik());
			break;
		case 12:
			this.SetSByte((sbyte)((Int32Value)other).GetInt32());
			break;
		case 14:
			// A double is truncated toward zero before narrowing, so -3.9 gives -3.
			this.SetSByte((sbyte)((DoubleValue)other).GetDouble());
			break;
		case 18:
			this.SetSByte((sbyte)((Int16Value)other).GetValue6());
			break;
		case 19:
			this.SetSByte(((SByteValue)other).GetSByte());
			break;
		case 23:
			this.SetSByte((sbyte)((ByteValue)other).dio());
			break;
		case 25:
			this.SetSByte((sbyte)((ArgumentIndex)other).dps());
			break;
		default:
			// String and char codes, among others, land here and throw.
			throw new ArgumentOutOfRangeException();
		}

		return this;
	}
}
