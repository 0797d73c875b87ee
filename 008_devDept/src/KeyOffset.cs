/*
 * Immutable pair of an unsigned 16-bit key and a signed 16-bit offset, read through getters and
 * formatted by ToString from a resource format string.
 */
using System.Diagnostics;

internal struct KeyOffset
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ushort key;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly short offset;

    public KeyOffset(ushort a, short b)
    {
        this.key = a;
        this.offset = b;
    }

    public ushort GetKey()
    {
        return key;
    }

    public short GetOffset()
    {
        return offset;
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984704109), GetKey(), GetOffset());
    }
}
