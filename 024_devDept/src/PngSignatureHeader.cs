/// <summary>
/// Immutable record of eight integer header values, plus a flag computed once in the constructor
/// that tells whether they equal the entries of Signature position by position. The accessors
/// return the stored values unchanged, and ToString formats them. A default-constructed instance
/// holds eight zeros and reports no match, because the flag is false unless the constructor sets
/// it.
/// </summary>
internal readonly struct PngSignatureHeader {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte0;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte1;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte2;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte3;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte4;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte5;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte6;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int byte7;
    /// <summary>
    /// Fixed at construction, so later edits to the contents of the shared Signature array are not
    /// reflected here.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly bool matchesSignature;
    public PngSignatureHeader(int a, int b, int c, int d, int e, int f, int g, int i)
    {
        byte0 = a;
        byte1 = b;
        byte2 = c;
        byte3 = d;
        byte4 = e;
        byte5 = f;
        byte6 = g;
        byte7 = i;
        // Each int is compared with a byte entry, so any value outside 0 to 255 fails to match.
        // For example, passing 137 + 256 = 393 as the first value gives false even though its low
        // byte equals Signature[0].
        matchesSignature = a == Signature[0] && b == Signature[1] && c == Signature[2] && d == Signature[3] && e == Signature[4] && f == Signature[5] && g == Signature[6] && i == Signature[7];
    }
    /// <summary>
    /// readonly fixes only the array reference; any caller can still change its elements, which
    /// would change the result for instances built afterwards.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly byte[] Signature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };
    public int Byte0()
    {
        return byte0;
    }
    public int Byte1()
    {
        return byte1;
    }
    public int Byte2()
    {
        return byte2;
    }
    public int Byte3()
    {
        return byte3;
    }
    public int Byte4()
    {
        return byte4;
    }
    public int Byte5()
    {
        return byte5;
    }
    public int Byte6()
    {
        return byte6;
    }
    public int Byte7()
    {
        return byte7;
    }
    public bool MatchesSignature()
    {
        return matchesSignature;
    }
    public override string ToString()
    {
        // The format text comes from StringTable and receives the eight values as arguments 0 to
        // 7; a placeholder index above 7 would make string.Format throw.
        return string.Format(StringTable.lha(873962450), Byte0(), Byte1(), Byte2(), Byte3(), Byte4(), Byte5(), Byte6(), Byte7());
    }
}
