using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal struct Location
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public nint Handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;

    #region Constructor

    public Location(nint buffer, int length)
    {
        Handle = buffer;
        Index = length;
    }

    #endregion
}
