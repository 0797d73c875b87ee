/*
 * Holds a short as variant kind 5. SetValue unboxes common numeric types and casts them to short;
 * any other value goes through Convert.ToInt16, which throws when the value is out of range.
 * AssignFrom copies the source's tag and converts according to its kind, throwing
 * ArgumentOutOfRangeException for kinds it does not list. Clone copies both the value and the tag.
 */
using System;

internal sealed class Int16Variant : VariantBase
{
    private short value;

    public Int16Variant() : base(5) {}

    public short GetShort()
    {
        return value;
    }

    public void SetShort(short value)
    {
        this.value = value;
    }

    public override object GetValue()
    {
        return this.GetShort();
    }

    public override void SetValue(object a)
    {
        // An unboxing must name the exact boxed type, so each type is tested and unboxed as itself
        // before narrowing; a boxed int cannot be unboxed directly as short.
        if (a is int)
        {
            SetShort((short)(int)a);
            return;
        }
        else if (a is long)
        {
            SetShort((short)(long)a);
            return;
        }
        else if (a is ushort)
        {
            SetShort((short)(ushort)a);
            return;
        }
        else if (a is uint)
        {
            SetShort((short)(uint)a);
            return;
        }
        else if (a is ulong)
        {
            SetShort((short)(ulong)a);
            return;
        }
        else if (a is float)
        {
            // Float and double values are truncated toward zero, so -2.7 becomes -2.
            SetShort((short)(float)a);
            return;
        }
        else if (a is double)
        {
            SetShort((short)(double)a);
            return;
        }
        // Reached for short, byte, sbyte, decimal, string and any other value not matched above.
        SetShort(Convert.ToInt16(a));
    }

    public override VariantBase Clone()
    {
        Int16Variant shAttr = new Int16Variant();
        shAttr.SetShort(value);
        shAttr.SetTag(GetTag());
        return shAttr;
    }

    public override VariantBase AssignFrom(VariantBase obj)
    {
        this.SetTag(obj.GetTag());
        switch (obj.GetKind())
        {
            case 19:
                // Text is parsed by Convert.ToByte and then widened, so only strings that parse to
                // 0–255 are accepted; "-5" or "300" throws.
                this.SetShort(Convert.ToByte(((TextVariant)obj).GetText()));
                break;
            case 7:
                this.SetShort(((SByteVariant)obj).GetSByte());
                break;
            case 1:
                this.SetShort(((ByteVariant)obj).GetByte());
                break;
            case 5:
                this.SetShort(((Int16Variant)obj).GetShort());
                break;
            case 10:
                this.SetShort((short)((IntegerValue)obj).GetStoredValue());
                break;
            case 22:
                this.SetShort((short)((UInt16Variant)obj).GetUInt16());
                break;
            case 21:
                // The decimal is boxed and passed to Convert.ToInt16, which throws
                // OverflowException when it is out of range.
                this.SetShort(Convert.ToInt16((object)((DecimalVariant)obj).GetDecimal()));
                break;
            case 15:
                this.SetShort((short)((SingleVariant)obj).GetSingle());
                break;
            case 24:
                this.SetShort((short)((Int32Variant)obj).GetInt32());
                break;
            case 14:
                this.SetShort((short)((DoubleVariant)obj).GetDouble());
                break;
            case 17:
                this.SetShort((short)((Int64Variant)obj).GetInt64());
                break;
            case 16:
                this.SetShort((short)((UInt64Variant)obj).GetUInt64());
                break;
            case 26:
                this.SetShort((short)((UInt32Variant)obj).GetUInt32());
                break;
            case 11:
                this.SetShort(Convert.ToInt16(((ObjectVariant)obj).GetObject()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
