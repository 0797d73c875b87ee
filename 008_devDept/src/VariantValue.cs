/*
 * Base of a tagged value family. Each subclass fixes an integer type code in its constructor and
 * may record the Type its value came from. FromObject maps a type code from TypeHelpers to the
 * matching subclass and loads the value into it. Subclasses implement GetValue, SetValue,
 * AssignFrom and Clone around a single field, and AssignFrom dispatches on the other variant's
 * code.
 */
using System;

internal abstract class VariantValue {
	private readonly int valueTypeCode;
	private Type sourceType;

	protected VariantValue(int valueType) {
		this.valueTypeCode = valueType;
	}

	public int GetTypeCode() {
		return this.valueTypeCode;
	}

	public Type GetSourceType() {
		return this.sourceType;
	}

	public void SetSourceType(Type elementType) {
		this.sourceType = elementType;
	}

	/// <summary>
	/// An existing variant is returned as is. Otherwise the element type, or obj's runtime type
	/// when none is given, picks the subclass through its type code, and a non-null obj is stored
	/// through that subclass's SetValue.
	/// </summary>
	public static VariantValue FromObject(object obj, Type elementType) {
		VariantValue result = obj as VariantValue;
		if (result != null) {
			return result;
		}

		if (elementType == null) {
			if (obj != null) {
				elementType = obj.GetType();
			}
			else {
				// With no type and a null obj there is nothing to classify, so an empty
				// ObjectValue is returned.
				return new ObjectValue();
			}
		}

		elementType = TypeHelpers.GetElementTypeNonArray(elementType);
		int typeCode = TypeHelpers.GetTypeCode(elementType);
		switch (typeCode) {
		case 1:
		{
			ObjectValue objectValue = new ObjectValue();
			objectValue.SetSourceType(elementType);
			result = objectValue;
			break;
		}
		case 2:
		{
			// Enum values return immediately and so skip the SetValue step at the end; a null obj
			// gives the enum's zero value.
			Enum enumValue;
			if (obj == null) {
				enumValue = (Enum)Activator.CreateInstance(elementType);
			}
			else {
				enumValue = (Enum)Enum.ToObject(elementType, obj);
			}

			return new EnumValue(enumValue);
		}
		case 3:
			result = new FloatValue();
			break;
		case 4:
			result = new ObjectValue();
			// The runtime type is recorded as the source type only when it is more specific than
			// object.
			if (obj != null && obj.GetType() != TypeHelpers.ObjectType) {
				result.SetSourceType(obj.GetType());
			}

			break;
		case 5:
			result = new BoolValue();
			break;
		case 6:
			result = new LongValue();
			break;
		case 8:
			result = new UInt64Value();
			break;
		case 9:
			result = new UnsignedIntegerValue();
			break;
		case 10:
			result = new ArrayValue();
			break;
		case 11:
			result = new NativeIntValue2();
			break;
		case 12:
			result = new Int32Value();
			break;
		case 14:
			result = new DoubleValue();
			break;
		case 15:
			result = new CharValue();
			break;
		case 17:
			result = new NativeIntValue();
			break;
		case 18:
			result = new Int16Value();
			break;
		case 19:
			result = new SByteValue();
			break;
		case 20:
			// A null obj becomes a default instance of the type unless the type is
			// TypeHelpers.VoidType. An obj of another type is converted with Convert.ChangeType
			// when possible; if that fails it is kept unconverted, and the ObjectValue2
			// constructor then throws if it is a reference type.
			if (obj == null) {
				if (elementType != TypeHelpers.VoidType) {
					obj = Activator.CreateInstance(elementType);
				}
			}
			else if (obj.GetType() != elementType) {
				try {
					obj = Convert.ChangeType(obj, elementType);
				} catch {
				}
			}

			return new ObjectValue2(obj);
		case 23:
			result = new ByteValue();
			break;
		// Code 24 makes a StringValue, code 25 makes an ArgumentIndex and any unlisted code makes
		// an ObjectValue.
		default:
			if (typeCode != 24) {
				if (typeCode != 25) {
					result = new ObjectValue();
					break;
				}

				result = new ArgumentIndex();
			}
			else {
				result = new StringValue();
			}

			break;
		}

		// Only the codes that break out of the switch store obj here; a null obj leaves the new
		// variant at its default value.
		if (obj != null) {
			result.SetValue(obj);
		}

		return result;
	}

	public abstract object GetValue();
	public abstract void SetValue(object value);
	public abstract VariantValue AssignFrom(VariantValue other);
	public abstract VariantValue Clone();
}
