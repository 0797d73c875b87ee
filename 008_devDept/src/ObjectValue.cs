/*
 * Holds any object under type code 4. AssignFrom takes source.GetValue() without checking the
 * source's type code. Clone copies the reference, so both copies share one object.
 */
using System.Runtime.CompilerServices;

internal sealed class ObjectValue : VariantValue
{
	private object value;

	public ObjectValue()
		: base(4)
	{
	}

	public object GetValue5()
	{
		return value;
	}

	public void SetValue2(object newValue)
	{
		value = newValue;
	}

	[SpecialName]
	public override object GetValue()
	{
		return GetValue5();
	}

	[SpecialName]
	public override void SetValue(object source)
	{
		SetValue2(source);
	}

	public override VariantValue AssignFrom(VariantValue source)
	{
		SetSourceType(source.GetSourceType());
		SetValue2(source.GetValue());
		return this;
	}

	public override VariantValue Clone()
	{
		ObjectValue copy = new ObjectValue();
		copy.SetValue2(value);
		copy.SetSourceType(GetSourceType());
		return copy;
	}
}
