/*
 * Holds a string under type code 24. AssignFrom accepts only object variants (code 4) and other
 * string variants, and throws ArgumentOutOfRangeException for any other code.
 */
using System;

internal sealed class StringValue : VariantValue {
	private string value;

	public StringValue()
		: base(24) {
	}

	public string GetString() {
		return this.value;
	}

	public void SetString(string value) {
		this.value = value;
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override object GetValue() {
		return this.GetString();
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override void SetValue(object value) {
		// The cast throws InvalidCastException for a non-string argument, while null is stored as
		// is.
		this.SetString((string)value);
	}

	public override VariantValue AssignFrom(VariantValue other) {
		this.SetSourceType(other.GetSourceType());
		switch (other.GetTypeCode()) {
		case 4:
			this.SetString((string)((ObjectValue)other).GetValue5());
			break;
		case 24:
			this.SetString(((StringValue)other).GetString());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}

		return this;
	}

	public override VariantValue Clone() {
		StringValue copy = new StringValue();
		copy.SetString(this.value);
		copy.SetSourceType(this.GetSourceType());
		return copy;
	}
}
