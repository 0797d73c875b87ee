/// <summary>
/// Overlays a double and a ulong on the same eight bytes, so writing one field reinterprets its
/// bits as the other. The static constructor writes a fixed probe value and sets BitsMatch only if
/// the overlaid ulong equals the expected pattern.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct DoubleBits
{
    public static bool BitsMatch;
    [global::System.Runtime.InteropServices.FieldOffset(0)]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private ulong bits;
    [global::System.Runtime.InteropServices.FieldOffset(0)]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private double value;

    static DoubleBits()
    {
        global::DoubleBits probe = default(global::DoubleBits);
        probe.value = 2.584282340946878E+43;
        BitsMatch = probe.bits == 5256416082139472972UL;
    }
}
