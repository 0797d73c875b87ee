/*
 * Refers to one field of one object, a FieldInfo plus an instance, under type code 0, optionally
 * linked to an owning ManagedPointer. AssignFrom takes the field and instance from another code-0
 * value and throws for any other code. Clone builds through the private constructor and copies all
 * three parts.
 */
using System.Reflection;

internal sealed class FieldReferenceValue : ManagedPointer
{
	private object instance;

	private FieldInfo field;

	private ManagedPointer parent;

	public FieldReferenceValue(FieldInfo fieldInfo, object target)
		: this()
	{
		SetField(fieldInfo);
		SetInstance(target);
	}

	public FieldReferenceValue(FieldInfo fieldInfo, object target, ManagedPointer owner)
		: this(fieldInfo, target)
	{
		SetParent(owner);
	}

	private FieldReferenceValue()
		: base(0)
	{
	}

	public object GetInstance()
	{
		return instance;
	}

	private void SetInstance(object target)
	{
		instance = target;
	}

	public FieldInfo GetField()
	{
		return field;
	}

	private void SetField(FieldInfo fieldInfo)
	{
		field = fieldInfo;
	}

	public ManagedPointer GetParent()
	{
		return parent;
	}

	private void SetParent(ManagedPointer owner)
	{
		parent = owner;
	}

	public override VariantValue AssignFrom(VariantValue source)
	{
		SetSourceType(source.GetSourceType());
		if (source.GetTypeCode() == 0)
		{
			// Only the instance and the field are taken here; the parent set at construction stays
			// as it was, unlike in Clone, which copies it.
			FieldReferenceValue other = (FieldReferenceValue)source;
			SetInstance(other.GetInstance());
			SetField(other.GetField());
		}
		else
		{
			throw new System.ArgumentOutOfRangeException();
		}
		return this;
	}

	public override VariantValue Clone()
	{
		FieldReferenceValue copy = new FieldReferenceValue();
		copy.SetInstance(GetInstance());
		copy.SetField(GetField());
		copy.SetParent(GetParent());
		copy.SetSourceType(GetSourceType());
		return copy;
	}
}
