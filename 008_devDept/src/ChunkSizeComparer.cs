using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

internal sealed class ChunkSizeComparer : IComparer<SizedItem2>
{
    public ChunkSizeComparer()
    {
    }
    
    /// <summary>
    /// Sorts in descending order of size: a larger y puts x after it. Equal sizes compare as 0.
    /// </summary>
    public int Compare(SizedItem2 x, SizedItem2 y)
    {
        long num = y.Info.Size - x.Info.Size;

        if (num > 0L)
            return 1;
        
        if (num >= 0L)
            return 0;
        
        return -1;
    }
}
