/*
 * Wraps a boxed value type, or null, under type code 20. When both sides hold the same kind of
 * struct, assigning from another variant with the same code copies fields into the existing box,
 * so the box keeps its identity. Otherwise the stored reference is replaced. Clone takes a fresh
 * box so that the copy's fields are independent of the original.
 */
using System;
using System.Reflection;

internal sealed class ObjectValue2 : VariantValue {
	private object value;

	public ObjectValue2(object value)
		: base(20) {
		// Only null or value types are accepted; a string or any other reference type throws
		// ArgumentException.
		if (value != null && !(value is ValueType)) {
			throw new ArgumentException();
		}

		this.value = value;
	}

	public object GetObject() {
		return this.value;
	}

	public void SetObject(object value) {
		if (value != null && !(value is ValueType)) {
			throw new ArgumentException();
		}

		this.value = value;
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override object GetValue() {
		return this.GetObject();
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public override void SetValue(object value) {
		this.SetObject(value);
	}

	/// <summary>
	/// Rejects generic types from one namespace whose name matches either of two resource-string
	/// names; every other type allows field-by-field copying.
	/// </summary>
	private static bool CanCopyFields(Type type) {
		if (type.IsGenericType && type.Namespace == ResourceStrings.GetString(984719662)) {
			string name = type.Name;
			if (name == ResourceStrings.GetString(984719837) || name == ResourceStrings.GetString(984719824)) {
				return false;
			}
		}

		return true;
	}

	public override VariantValue AssignFrom(VariantValue other) {
		this.SetSourceType(other.GetSourceType());
		switch (other.GetTypeCode()) {
		case 4:
			this.SetObject(((ObjectValue)other).GetValue5());
			break;
		case 20:
		{
			object source = ((ObjectValue2)other).GetObject();
			object target = this.GetObject();
			// Copying every public and private instance field into the target changes the boxed
			// value in place, so any other holder of the same box sees the new contents.
			// Primitives, enums and mismatched types fall through to plain replacement.
			if (target != null && source != null) {
				Type type = target.GetType();
				if (!type.IsPrimitive && !type.IsEnum && type == source.GetType() && ObjectValue2.CanCopyFields(type)) {
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
						field.SetValue(target, field.GetValue(source));
					}

					break;
				}
			}

			this.SetObject(source);
			break;
		}
		default:
			this.SetObject(other.GetValue());
			break;
		}

		return this;
	}

	public override VariantValue Clone() {
		// RuntimeHelpers.GetObjectValue returns a copy of a boxed value type, so field copies made
		// into the clone later do not reach the original.
		ObjectValue2 copy = new ObjectValue2(global::System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(this.value));
		copy.SetSourceType(this.GetSourceType());
		return copy;
	}
}
