/*
 * Holds a single float inside the variant hierarchy under type code 3. AssignFrom reads the other
 * value's type code and pulls its content through that class's own getter. Wider integer and
 * double sources are narrowed by a float cast. Every path also copies the other value's source
 * type.
 */
using System;

/// <summary>
///     A <see cref="VariantValue" /> holding a single precision number.
/// </summary>
internal sealed class FloatValue : VariantValue
{
    private float value;

    /// <summary>
    /// Type code 3 is the code that AssignFrom's first case matches, so one FloatValue can be
    /// assigned from another.
    /// </summary>
    public FloatValue() : base(3)
    {
    }

    public float Value()
    {
        return value;
    }

    public void SetValue(float value)
    {
        this.value = value;
    }

    public override object GetValue()
    {
        return Value();
    }

    public override void SetValue(object value)
    {
        // Convert.ToSingle throws for values it cannot convert.
        SetValue(Convert.ToSingle(value));
    }

    /// <summary>
    /// The copy carries both the number and the source type.
    /// </summary>
    public override VariantValue Clone()
    {
        FloatValue copy = new FloatValue();
        copy.SetValue(value);
        copy.SetSourceType(GetSourceType());
        return copy;
    }

    /// <summary>
    /// The source type is copied before the switch. If the type code is unknown, this object
    /// already has the new source type when ArgumentOutOfRangeException is thrown.
    /// </summary>
    public override VariantValue AssignFrom(VariantValue other)
    {
        SetSourceType(other.GetSourceType());
        switch (other.GetTypeCode())
        {
            case 3:
                SetValue(((FloatValue)other).Value());
                break;
            case 23:
                SetValue(((ByteValue)other).GetByte());
                break;
            case 18:
                SetValue(((Int16Value)other).GetValue6());
                break;
            case 12:
                SetValue(((Int32Value)other).GetInt32());
                break;
            case 6:
                SetValue(((LongValue)other).GetValue3());
                break;
            case 19:
                SetValue(((SByteValue)other).GetSByte());
                break;
            case 25:
                SetValue(((ArgumentIndex)other).GetIndex());
                break;
            case 9:
                // Large 32- and 64-bit integers and doubles lose precision in the float cast. For
                // example, 16777217 becomes 16777216.
                SetValue((float)((UnsignedIntegerValue)other).GetValue2());
                break;
            case 8:
                SetValue((float)((UInt64Value)other).GetUInt64());
                break;
            case 14:
                SetValue((float)((DoubleValue)other).GetDouble());
                break;
            case 2:
                SetValue(Convert.ToSingle(((EnumValue)other).GetEnum()));
                break;
            case 4:
                SetValue((float)((ObjectValue)other).GetValue5());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
