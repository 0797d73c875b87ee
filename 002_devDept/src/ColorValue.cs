/*
 * Stores an immutable RGBA colour as byte channels plus a flag that marks it as grayscale. The
 * constructor chosen sets the flag: the full one takes it directly, the RGB one sets it false with
 * opaque alpha, and the single-byte one copies the level into all three channels and sets it true.
 * Equality and hashing both cover all five fields, so a gray built from one byte never equals the
 * same RGB built from three bytes.
 */
using System.Diagnostics;

internal readonly struct ColorValue
{
    public ColorValue(byte a, byte b, byte c, byte d, bool e)
    {
        this.red = a;
        this.green = b;
        this.blue = c;
        this.alpha = d;
        this.isGrayscale = e;
    }

    public ColorValue(byte a, byte b, byte c)
    {
        this.red = a;
        this.green = b;
        this.blue = c;
        this.alpha = byte.MaxValue;
        this.isGrayscale = false;
    }

    public ColorValue(byte a)
    {
        this.red = a;
        this.green = a;
        this.blue = a;
        this.alpha = byte.MaxValue;
        this.isGrayscale = true;
    }

    public byte GetRed()
    {
        return this.red;
    }

    public byte GetGreen()
    {
        return this.green;
    }

    public byte GetBlue()
    {
        return this.blue;
    }

    public byte GetAlpha()
    {
        return this.alpha;
    }

    public bool IsGrayscale()
    {
        return this.isGrayscale;
    }

    public override bool Equals(object a)
    {
        if (a is ColorValue)
        {
            ColorValue other = (ColorValue)a;
            // Compares all five fields; null or a value of any other type yields false.
            return this.IsGrayscale() == other.IsGrayscale() && this.GetAlpha() == other.GetAlpha() && (this.GetRed() == other.GetRed() && this.GetGreen() == other.GetGreen()) && this.GetBlue() == other.GetBlue();
        }

        return false;
    }

    public bool EqualsColor(ColorValue a)
    {
        // Same five-field test as Equals, but without boxing the argument.
        return this.GetRed() == a.GetRed() && this.GetGreen() == a.GetGreen() && this.GetBlue() == a.GetBlue() && this.GetAlpha() == a.GetAlpha() && this.IsGrayscale() == a.IsGrayscale();
    }

    public override int GetHashCode()
    {
        // Folds the fields in a fixed order, multiplying by 397 and XORing the next one; values
        // equal under Equals use the same fields and so get equal hashes.
        return (((this.GetRed().GetHashCode() * 397 ^ this.GetGreen().GetHashCode()) * 397 ^ this.GetBlue().GetHashCode()) * 397 ^ this.GetAlpha().GetHashCode()) * 397 ^ this.IsGrayscale().GetHashCode();
    }

    public override string ToString()
    {
        // Only red, green, blue and alpha are passed to the format, not the grayscale flag, so two
        // values differing only in that flag print alike.
        return string.Format(StringTable.plg(-909066806), new object[]{this.GetRed(), this.GetGreen(), this.GetBlue(), this.GetAlpha()});
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte red;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte green;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte blue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte alpha;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool isGrayscale;
}
