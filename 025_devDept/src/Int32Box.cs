/*
 * Holds an int as a value of kind 1 and converts incoming data to it. SetValue accepts boxed
 * values of several numeric types and otherwise falls back to Convert.ToInt32. AssignFrom switches
 * on the source wrapper's kind and reads the source through that subclass's own accessor before
 * storing the result.
 */
using System;

internal sealed class Int32Box : ValueBase
{
    private int number;

    public Int32Box()
        : base(1)
    {
    }

    public Int32Box(int i)
        : this()
    {
        number = i;
    }

    public int GetNumber()
    {
        return number;
    }

    public void SetNumber(int value)
    {
        number = value;
    }

    public override object GetValue()
    {
        return GetNumber();
    }

    public override void SetValue(object value)
    {
        int converted;
        // The listed types are narrowed by cast. In the default unchecked context, wider integers
        // keep their low 32 bits, so uint 4294967295 becomes -1, and float or double are truncated
        // toward zero, so 2.9 becomes 2.
        if (value is ushort u16)
        {
            converted = u16;
        }
        else if (value is uint u32)
        {
            converted = (int)u32;
        }
        else if (value is long i64)
        {
            converted = (int)i64;
        }
        else if (value is ulong u64)
        {
            converted = (int)u64;
        }
        else if (value is float single)
        {
            converted = (int)single;
        }
        else if (value is double dbl)
        {
            converted = (int)dbl;
        }
        else
        {
            // Everything else, including int itself and strings, goes through Convert.ToInt32. It
            // returns 0 for null, rounds decimals to the nearest even number, and throws on input
            // it cannot convert.
            converted = System.Convert.ToInt32(value);
        }
        SetNumber(converted);
    }

    public override ValueBase Clone()
    {
        Int32Box obj = new Int32Box();
        obj.SetNumber(number);
        obj.SetValueType(GetValueType());
        return obj;
    }

    /// <summary>
    /// The value type is taken from the source before the kind is checked, and any kind not listed
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public override ValueBase AssignFrom(ValueBase value)
    {
        SetValueType(value.GetValueType());
        int kind = value.GetKind();
        int converted;
        switch (kind)
        {
            case 15:
                converted = System.Convert.ToByte(((ByteValue)value).dff());
                break;
            case 12:
                converted = ((Int16Value)value).epk();
                break;
            case 26:
                converted = ((SingleValue)value).epb();
                break;
            case 1:
                converted = ((Int32Box)value).GetNumber();
                break;
            case 17:
                converted = ((UInt16Value)value).fcc();
                break;
            case 16:
                converted = ((SByteValue)value).dyw();
                break;
            case 13:
                converted = System.Convert.ToInt32(((UInt32Value)value).eco());
                break;
            case 19:
                converted = System.Convert.ToInt32((object)((EnumValue)value).fau());
                break;
            case 7:
                converted = System.Convert.ToInt32(((ObjectBox)value).GetObject());
                break;
            case 0:
                converted = (int)(IntPtr)((IntPtrValue)value).fcs();
                break;
            case 20:
                converted = (int)(uint)(UIntPtr)((UIntPtrValue)value).dep();
                break;
            case 22:
                // Int64 and UInt64 sources are narrowed by cast, with the same low-32-bit
                // behaviour as in SetValue.
                converted = (int)((Int64Value)value).dbi();
                break;
            case 8:
                converted = (int)((UInt64Value)value).ffu();
                break;
            case 14:
                converted = (int)((CharValue)value).fgd();
                break;
            case 3:
                converted = (int)((BooleanValue)value).ena();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        SetNumber(converted);
        return this;
    }
}
