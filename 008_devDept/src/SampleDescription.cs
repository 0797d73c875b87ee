using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

internal struct SampleDescription
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    public SampleDescription(int x, int y)
    {
        X = x;
        Y = y;
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984712790), X, Y);
    }
}
