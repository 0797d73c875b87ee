/// <summary>
/// Stores one sbyte as a StackValue and converts other values into it. SetBoxedValue narrows boxed
/// numbers, and CopyFrom narrows another StackValue chosen by the kind code its bvh() returns. Both
/// use unchecked casts for primitive sources and the range-checking Convert.ToSByte for the rest.
/// Clone and CopyFrom also carry the bvi value over through bvj.
/// </summary>
internal sealed class SByteValue : global::StackValue
{
    private sbyte value;

    /// <summary>
    /// Passes 1 to the base, the same code that CopyFrom's case 1 treats as an SByteValue source.
    /// </summary>
    public SByteValue() : base(1)
    {
    }

    public sbyte GetValue() => value;

    public void SetValue(sbyte newValue) => value = newValue;

    [global::System.Runtime.CompilerServices.SpecialName]
    public override object GetBoxedValue()
    {
        return GetValue();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override void SetBoxedValue(object boxed)
    {
        // Each type is tested and unboxed as itself, because a boxed value can only be unboxed to
        // its exact type. The casts then truncate, so int 300 gives 44 and int 200 gives -56.
        if (boxed is byte)
        {
            SetValue((sbyte)(byte)boxed);
        }
        else
        {
            if (boxed is short)
            {
                SetValue((sbyte)(short)boxed);
            }
            else
            {
                if (boxed is int)
                {
                    SetValue((sbyte)(int)boxed);
                }
                else
                {
                    if (boxed is long)
                    {
                        SetValue((sbyte)(long)boxed);
                    }
                    else
                    {
                        if (boxed is ushort)
                        {
                            SetValue((sbyte)(ushort)boxed);
                        }
                        else
                        {
                            if (boxed is uint)
                            {
                                SetValue((sbyte)(uint)boxed);
                            }
                            else
                            {
                                if (boxed is ulong)
                                {
                                    SetValue((sbyte)(ulong)boxed);
                                }
                                else
                                {
                                    // Floating values drop their fraction toward zero, so 3.9
                                    // gives 3 and -3.9 gives -3; out-of-range floating values give
                                    // an unspecified result rather than an exception.
                                    if (boxed is float)
                                    {
                                        SetValue((sbyte)(float)boxed);
                                    }
                                    else
                                    {
                                        if (boxed is double)
                                        {
                                            SetValue((sbyte)(double)boxed);
                                        }
                                        else
                                        {
                                            // Remaining inputs, including a boxed sbyte, a decimal
                                            // or a string, go through Convert. It throws
                                            // OverflowException when the value is out of range and
                                            // FormatException for a non-numeric string, and it
                                            // returns 0 for null.
                                            SetValue(global::System.Convert.ToSByte(boxed));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public override global::StackValue Clone()
    {
        global::SByteValue clone;
        clone = new global::SByteValue();
        clone.SetValue(value);
        // The clone gets the same value and the same bvi value but is a separate object, so later
        // changes to either one don't reach the other.
        clone.bvj(bvi());
        return clone;
    }

    public override global::StackValue CopyFrom(global::StackValue source)
    {
        // Copied before the switch, so an unsupported kind code throws with this object's bvi
        // already replaced but its value unchanged.
        bvj(source.bvi());
        switch (source.bvh())
        {
            case 0:
                // Boolean sources become 1 for true and 0 for false.
                SetValue(global::System.Convert.ToSByte(((global::BooleanValue)source).bzg()));
                break;
            case 1:
                SetValue(((global::SByteValue)source).GetValue());
                break;
            case 19:
                // This case and the ObjectValue case go through Convert and throw
                // OverflowException when the value is out of range, unlike the truncating casts in
                // the numeric cases.
                SetValue(global::System.Convert.ToSByte((object)((global::EnumOperand)source).GetEnumValue()));
                break;
            case 18:
                SetValue((sbyte)((global::ByteValue)source).bje());
                break;
            case 17:
                SetValue((sbyte)((global::ShortValue)source).GetShort());
                break;
            case 21:
                SetValue((sbyte)((global::Int32Value)source).bzd());
                break;
            case 3:
                SetValue((sbyte)((global::StringValue2)source).coo());
                break;
            case 8:
                SetValue((sbyte)((global::UnsignedIntVariant)source).GetValue());
                break;
            case 10:
                SetValue((sbyte)((global::Int64Value)source).bxp());
                break;
            case 23:
                SetValue((sbyte)((global::UInt64Value)source).GetUInt64());
                break;
            case 16:
                SetValue(global::System.Convert.ToSByte(((global::ObjectValue)source).cok()));
                break;
            case 12:
                // Narrowed to int first and then to sbyte, so only the low byte of the pointer
                // value survives.
                SetValue((sbyte)(int)((global::IntPtrValue)source).ccq());
                break;
            case 13:
                SetValue((sbyte)((global::BranchTarget)source).cox());
                break;
            case 22:
                SetValue((sbyte)((global::DoubleValue)source).bxs());
                break;
            default:
                throw new global::System.ArgumentOutOfRangeException();
        }
        // Returns this, so the call can be chained or used in place of a new value.
        return this;
    }
}
