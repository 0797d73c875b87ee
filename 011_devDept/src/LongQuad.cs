/*
 * Value type holding four 64-bit integers, with a field-wise constructor and a copy constructor
 * that copies each field of another instance.
 */
#pragma warning disable

internal struct LongQuad {
    /// <summary>
    /// DebuggerBrowsable Never hides each field from debugger variable windows.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
    public long First;
    [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Second;
    [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Third;
    [System.Diagnostics.DebuggerBrowsable (System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Fourth;

    public LongQuad (long first, long second, long third, long fourth) {
        First = first;
        Second = second;
        Third = third;
        Fourth = fourth;
    }

    public LongQuad (LongQuad other) {
        First = other.First;
        Second = other.Second;
        Third = other.Third;
        Fourth = other.Fourth;
    }
}
