/*
 * Keeps a bool in an encoded int? through BoolCodec and decodes it on every access, so comparison,
 * hashing and formatting behave as they would on the plain decoded bool. VolatileRead places a
 * full barrier after the read and VolatileWrite one before the write, ordering this field against
 * the surrounding memory operations.
 */
using System;
using System.Threading;

internal struct NullableBool
{
    private int? encoded;

    public NullableBool(string value)
    {
        // How the text is accepted or rejected is left entirely to BoolCodec.Parse.
        this.encoded = BoolCodec.Parse(value);
    }

    public bool GetValue()
    {
        return BoolCodec.Decode(this.encoded);
    }

    public void SetValue(bool value)
    {
        this.encoded = BoolCodec.Encode(value);
    }

    public void SetFalse()
    {
        this.encoded = BoolCodec.Encode(false);
    }

    public int GetHash()
    {
        bool me = BoolCodec.Decode(this.encoded);
        return me.GetHashCode();
    }

    // Determines whether two Boolean objects are equal.
    public bool EqualsBool(bool obj)
    {
        bool me = BoolCodec.Decode(this.encoded);
        return (me == obj);
    }

    public bool EqualsObject(Object obj)
    {
        bool me = BoolCodec.Decode(this.encoded);
        // True only when obj is a boxed bool with the same decoded value.
        return me.Equals(obj);
    }

    public int CompareToBool(bool value)
    {
        bool me = BoolCodec.Decode(this.encoded);
        return me.CompareTo(value);
    }

    public int CompareToObject(Object obj)
    {
        bool me = BoolCodec.Decode(this.encoded);
        // A non-bool argument throws ArgumentException, and null compares as smaller, giving 1.
        return me.CompareTo(obj);
    }

    // Returns the type code for this Boolean instance.
    public TypeCode GetTypeCode()
    {
        return TypeCode.Boolean;
    }

    public String ToStringValue()
    {
        bool me = BoolCodec.Decode(this.encoded);
        return me.ToString();
    }

    public String ToStringWith(IFormatProvider provider)
    {
        bool me = BoolCodec.Decode(this.encoded);
        return me.ToString(provider);
    }

    public bool VolatileRead()
    {
        bool current = BoolCodec.Decode(this.encoded);
        Thread.MemoryBarrier();

        return current;
    }

    public void VolatileWrite(bool newValue)
    {
        Thread.MemoryBarrier();
        this.encoded = BoolCodec.Encode(newValue);
    }
}
