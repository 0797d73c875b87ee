/// <summary>
/// Holds a 16-bit signed integer as a VariantValue with type code 18, the code
/// TypeHelpers.GetTypeCode gives short. A value arrives through the typed SetValue, through
/// SetValue(object), which narrows common numeric boxes with casts before falling back to
/// Convert.ToInt16, or through AssignFrom, which reads another VariantValue by its type code. Clone
/// and AssignFrom both carry the source type along with the number.
/// </summary>
internal sealed class Int16Value : VariantValue {
    private short shortValue;

    public Int16Value() : base(18) {
    }

    public short GetValue6() {
        return shortValue;
    }

    public void SetValue(short value) {
        shortValue = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetValue() {
        return GetValue6();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValue(object value) {
        // In an unchecked context these casts keep only the low 16 bits, so an int of 70000
        // becomes 4464 rather than throwing.
        if (value is int) {
            SetValue((short)(int)value);
            return;
        }
        if (value is long) {
            SetValue((short)(long)value);
            return;
        }
        if (value is ushort) {
            SetValue((short)(ushort)value);
            return;
        }
        if (value is uint) {
            SetValue((short)(uint)value);
            return;
        }
        if (value is ulong) {
            SetValue((short)(ulong)value);
            return;
        }
        // Floating values are truncated toward zero, e.g. 3.9 becomes 3 and -3.9 becomes -3.
        if (value is float) {
            SetValue((short)(float)value);
            return;
        }
        if (value is double) {
            SetValue((short)(double)value);
            return;
        }
        // Remaining inputs, such as byte, sbyte, short, bool, decimal or string, go through
        // Convert.ToInt16, which throws OverflowException for values outside the range of short.
        SetValue(System.Convert.ToInt16(value));
    }

    public override VariantValue Clone() {
        Int16Value clone = new Int16Value();
        clone.SetValue(shortValue);
        clone.SetSourceType(GetSourceType());
        return clone;
    }

    public override VariantValue AssignFrom(VariantValue source) {
        // The source type is copied before the switch, so it is already overwritten when an
        // unsupported code throws.
        SetSourceType(source.GetSourceType());
        switch (source.GetTypeCode()) {
        case 5:
            SetValue(System.Convert.ToByte(((BoolValue)(object)source).dlb()));
            break;
        case 23:
            SetValue(((ByteValue)(object)source).dio());
            break;
        case 19:
            SetValue(((SByteValue)(object)source).GetSByte());
            break;
        case 18:
            SetValue(((Int16Value)(object)source).GetValue6());
            break;
        case 12:
            SetValue((short)((Int32Value)(object)source).GetInt32());
            break;
        case 6:
            SetValue((short)((LongValue)(object)source).GetValue3());
            break;
        case 2:
            SetValue(System.Convert.ToInt16(((EnumValue)(object)source).dkc()));
            break;
        case 25:
            SetValue((short)((ArgumentIndex)(object)source).dps());
            break;
        case 9:
            SetValue((short)((UnsignedIntegerValue)(object)source).GetValue2());
            break;
        case 8:
            SetValue((short)((UInt64Value)(object)source).GetUInt64());
            break;
        case 14:
            SetValue((short)((DoubleValue)(object)source).GetDouble());
            break;
        case 3:
            SetValue((short)((FloatValue)(object)source).Value());
            break;
        case 11:
            SetValue((short)(int)((NativeIntValue2)(object)source).fik());
            break;
        case 4:
            SetValue(System.Convert.ToInt16(((ObjectValue)(object)source).GetValue5()));
            break;
        // Codes not listed, such as 15, 17 and 24, which TypeHelpers gives char, UIntPtr and
        // string, throw here.
        default:
            throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
