/*
 * Groups a buffer's state into plain fields with no behavior: an item array, an optional selected
 * item and an optional reference alignment, an int length, and pointer-sized handle, offset and
 * capacity values. The nested BufferSegment pairs an int index with pointer-sized start, end and
 * size values. Every field is hidden from the debugger's variable view.
 */
using System.Diagnostics;

internal struct BufferInfo
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public IntQuad[] Items;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public IntQuad? Selected;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public Alignment? Reference;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    internal int Length;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    internal nint Handle;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    internal nint Offset;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    internal nint Capacity;

    internal struct BufferSegment
    {
        [
            DebuggerBrowsable(DebuggerBrowsableState.Never)
        ]
        public int Index;
        [
            DebuggerBrowsable(DebuggerBrowsableState.Never)
        ]
        public nint Start;
        [
            DebuggerBrowsable(DebuggerBrowsableState.Never)
        ]
        public nint End;
        [
            DebuggerBrowsable(DebuggerBrowsableState.Never)
        ]
        public nint Size;
    }
}
