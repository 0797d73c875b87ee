/*
 * Holds a char as variant kind 8. AssignFrom copies the source's tag and converts its value
 * according to the source's kind. Numeric kinds are cast directly to char; text, object and
 * decimal go through Convert.ToChar. Any other kind throws ArgumentOutOfRangeException. Clone
 * copies both the value and the tag into a new instance.
 */
using System;

internal sealed class CharVariant : VariantBase
{
    private char value;

    public CharVariant() : base(8) {}

    public char GetChar()
    {
        return value;
    }

    public void SetChar(char value)
    {
        this.value = value;
    }

    public override object GetValue()
    {
        return this.GetChar();
    }

    public override void SetValue(object value)
    {
        this.SetChar(Convert.ToChar(value));
    }

    public override VariantBase AssignFrom(VariantBase obj)
    {
        this.SetTag(obj.GetTag());

        switch (obj.GetKind())
        {
            case 19:
                // Convert.ToChar on a string accepts only a string of exactly one character.
                this.SetChar(Convert.ToChar(((TextVariant)obj).GetText()));
                break;
            case 10:
                this.SetChar((char)((IntegerValue)obj).GetStoredValue());
                break;
            case 22:
                this.SetChar((char)((UInt16Variant)obj).GetUInt16());
                break;
            case 5:
                this.SetChar((char)((Int16Variant)obj).GetShort());
                break;
            case 24:
                this.SetChar((char)((Int32Variant)obj).GetInt32());
                break;
            case 14:
                // A floating value loses its fraction in the cast, so 65.9 becomes 'A'.
                this.SetChar((char)((DoubleVariant)obj).GetDouble());
                break;
            case 15:
                this.SetChar((char)((SingleVariant)obj).GetSingle());
                break;
            case 26:
                this.SetChar((char)((UInt32Variant)obj).GetUInt32());
                break;
            case 3:
                // The pointer passes through uint before char, so the char keeps the low 16 bits
                // of that uint.
                this.SetChar((char)(uint)((PointerValue)obj).GetPointer());
                break;
            case 11:
                this.SetChar(Convert.ToChar(((ObjectVariant)obj).GetObject()));
                break;
            case 1:
                this.SetChar((char)((ByteVariant)obj).GetByte());
                break;
            case 7:
                this.SetChar((char)((SByteVariant)obj).GetSByte());
                break;
            case 8:
                this.SetChar(((CharVariant)obj).GetChar());
                break;
            case 21:
                this.SetChar(Convert.ToChar((object)((DecimalVariant)obj).GetDecimal()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override VariantBase Clone()
    {
        CharVariant chAttr = new CharVariant();
        chAttr.SetChar(this.value);
        chAttr.SetTag(this.GetTag());
        return chAttr;
    }
}
