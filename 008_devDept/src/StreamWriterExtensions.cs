/// <summary>
/// Stream write helpers that encode text through ByteEncoder. The two marker bytes, trueByte and
/// falseByte, are taken once, at type initialisation, from the first encoded byte of two resource
/// strings. The segment writers put trueByte after each number and falseByte at the end.
/// </summary>
internal static class StreamWriterExtensions
{
    static readonly byte trueByte = ByteEncoder.GetBytes(ResourceStrings.GetString(984740881))[0];
    static readonly byte falseByte = ByteEncoder.GetBytes(ResourceStrings.GetString(984734448))[0];

    public static void WriteText(this System.IO.Stream a, string b, bool c)
    {
        byte[] d = ByteEncoder.GetBytes(b);
        a.Write(d, 0, d.Length);
        if (c)
        {
            WriteTrueByte(a);
        }
    }

    public static void WriteHex(this System.IO.Stream a, byte[] b)
    {
        // BitConverter.ToString gives uppercase hex pairs joined by hyphens, so { 0x0A, 0xFF }
        // gives "0A-FF". One resource-defined substring is then removed, and the result is wrapped
        // between two more.
        string c = System.BitConverter.ToString(b).Replace(ResourceStrings.GetString(984703788), string.Empty);
        WriteText(a, ResourceStrings.GetString(984699344) + c + ResourceStrings.GetString(984735612), false);
    }

    public static void WriteTrueByte(this System.IO.Stream a)
    {
        a.WriteByte(trueByte);
    }

    public static void WriteFalseByte(this System.IO.Stream a)
    {
        a.WriteByte(falseByte);
    }

    public static void WriteDecimal(this System.IO.Stream a, decimal b)
    {
        // The invariant culture keeps the decimal separator independent of the current thread
        // culture.
        WriteText(a, b.ToString(ResourceStrings.GetString(984692319), System.Globalization.CultureInfo.InvariantCulture), false);
    }

    public static void WriteDecimalNamed(this System.IO.Stream a, decimal b, string c)
    {
        WriteDecimal(a, b);
        WriteTrueByte(a);
        WriteText(a, c, false);
        WriteFalseByte(a);
    }

    // The same three writes under the names 002's copy of this class gave them; its callers use those names.
    public static void WriteSeparator(this System.IO.Stream a) => WriteTrueByte(a);

    public static void WriteTerminator(this System.IO.Stream a) => WriteFalseByte(a);

    public static void WriteNamedDecimal(this System.IO.Stream a, decimal b, string c) => WriteDecimalNamed(a, b, c);
}
