using System;

internal sealed class DoubleValue : VariantValue {
	private double value;

	public DoubleValue()
		: base(14) {
	}

	public double GetDouble() {
		return this.value;
	}

	public void SetDouble(double value) {
		this.value = value;
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override object GetValue() {
		return this.GetDouble();
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override void SetValue(object value) {
		this.SetDouble(Convert.ToDouble(value));
	}

	public override VariantValue Clone() {
		DoubleValue copy = new DoubleValue();
		copy.SetDouble(this.value);
		copy.SetSourceType(this.GetSourceType());
		return copy;
	}

	public override VariantValue AssignFrom(VariantValue other) {
		this.SetSourceType(other.GetSourceType());
		// Only the numeric codes listed below are accepted. Any other code, such as 5 for booleans
		// or 2 for enums, throws ArgumentOutOfRangeException after the source type has already
		// been overwritten.
		switch (other.GetTypeCode()) {
		case 14:
			this.SetDouble(((DoubleValue)other).GetDouble());
			break;
		case 3:
			this.SetDouble(((FloatValue)other).Value());
			break;
		case 23:
			this.SetDouble(((ByteValue)other).dio());
			break;
		case 18:
			this.SetDouble(((Int16Value)other).GetValue6());
			break;
		case 12:
			this.SetDouble(((Int32Value)other).GetInt32());
			break;
		case 6:
			this.SetDouble(((LongValue)other).GetValue3());
			break;
		case 19:
			this.SetDouble((double)((SByteValue)other).GetSByte());
			break;
		case 25:
			this.SetDouble(((ArgumentIndex)other).dps());
			break;
		case 9:
			this.SetDouble(((UnsignedIntegerValue)other).GetValue2());
			break;
		// Values above 2^53 can round: 9007199254740993 becomes 9007199254740992.
		case 8:
			this.SetDouble(((UInt64Value)other).GetUInt64());
			break;
		case 4:
			this.SetDouble((double)((ObjectValue)other).GetValue5());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}

		return this;
	}
}
