/*
 * Value pair of a double ratio and an int index, both hidden from debugger views.
 */
using System.Diagnostics;

internal struct RatioIndexPair
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double Ratio;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Index;
}
