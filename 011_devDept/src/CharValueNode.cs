/*
 * Holds one char as a CallFrame with kind code 6 and converts to and from boxed objects and other
 * frames. AssignFrom copies the source's tag and then converts its value according to the source's
 * kind code. Clone returns a separate frame with the same char and tag.
 */
using System;

#nullable disable
internal sealed class CharValueNode : CallFrame
{
    private char value;

    /// <summary>
    /// Kind code 6 is the code AssignFrom uses to recognise another CharValueNode as a source.
    /// </summary>
    public CharValueNode()
      : base(6)
    {
    }

    public char GetChar() => this.value;

    public void SetChar(char value) => this.value = value;

    public override object GetValue() => (object) this.GetChar();

    public override void SetValue(object value) => this.SetChar(Convert.ToChar(value));

    public override CallFrame AssignFrom(CallFrame source)
    {
        this.SetTag(source.GetTag());
        // Most kinds use an explicit (char) cast. For integer sources in an unchecked context this
        // keeps the low 16 bits, so an int 65601 becomes 'A' (65).
        switch (source.GetKind())
        {
            case 0:
                this.SetChar((char) ((PointerNode) source).GetPointer());
                break;
            case 1:
                this.SetChar((char) ((ShortNode) source).GetShort());
                break;
            case 3:
                this.SetChar((char) ((TokenNode) source).GetToken());
                break;
            case 6:
                this.SetChar(((CharValueNode) source).GetChar());
                break;
            // Convert.ToChar on a string needs exactly one character and throws otherwise.
            case 7:
                this.SetChar(Convert.ToChar(((StringNode) source).GetString()));
                break;
            // The explicit decimal-to-char conversion throws OverflowException when the value does
            // not fit in a char.
            case 12:
                this.SetChar((char) ((DecimalNode) source).GetDecimal());
                break;
            case 13:
                this.SetChar((char) ((ByteNode) source).GetByte());
                break;
            case 14:
                this.SetChar((char) ((LongNode) source).GetLong());
                break;
            case 15:
                this.SetChar(Convert.ToChar(((DoubleNode) source).GetDouble()));
                break;
            case 16:
                this.SetChar((char) ((EnumNode) source).GetEnumValue());
                break;
            case 17:
                this.SetChar((char) ((IntNode) source).GetInt());
                break;
            case 19:
                this.SetChar(Convert.ToChar((object) ((ObjectNode) source).GetObject()));
                break;
            case 20:
                this.SetChar((char) ((UIntPtrNode) source).GetUIntPtr());
                break;
            case 26:
                this.SetChar((char) ((SByteNode) source).GetSByte());
                break;
            // Any kind code not listed throws, so such frames cannot be assigned here.
            default:
                throw new ArgumentOutOfRangeException();
        }
        return (CallFrame) this;
    }

    /// <summary>
    /// Only the char and the tag are copied into the new frame.
    /// </summary>
    public override CallFrame Clone()
    {
        CharValueNode copy = new CharValueNode();
        copy.SetChar(this.value);
        copy.SetTag(this.GetTag());
        return (CallFrame) copy;
    }
}
