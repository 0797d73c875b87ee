/*
 * Abstract UnsupportedValue subclass for values tied to a Type. Subclasses supply the value
 * getter, WriteValue and the comparison, while the Type itself is a plain settable field.
 */
using System;

internal abstract class TypedValueBase : UnsupportedValue
{
	private Type valueType;

	public TypedValueBase(int dummy) : base(dummy)
	{
	}

	public abstract object __n5bc2152badce1e223255276b();

	public abstract void WriteValue(object val);

	public abstract bool __nc736ed8080f89b790d40cbde(TypedValueBase other);

	public Type GetValueType()
	{
		return valueType;
	}

	public void SetValueType(Type value)
	{
		valueType = value;
	}
}
