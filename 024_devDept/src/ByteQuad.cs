/// <summary>
/// A four-byte value type with sequential layout and an explicit total size of 4, so it occupies
/// exactly one packed 32-bit block. The constructor stores its arguments, in order, into First
/// through Fourth, and each field is hidden from the debugger view.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4)]
struct ByteQuad
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public byte First;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public byte Second;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public byte Third;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public byte Fourth;

    public ByteQuad(byte a, byte r, byte g, byte b)
    {
        this.First = a;
        this.Second = r;
        this.Third = g;
        this.Fourth = b;
    }
}
