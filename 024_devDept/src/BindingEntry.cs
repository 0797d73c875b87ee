using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
internal struct BindingEntry
    {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int offsetX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int offsetY;

    public BindingEntry(IntPtr handle, int offsetX, int offsetY) {
        this.handle = handle;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
        }

    public BindingEntry(IntPtr handle) {
        this.handle = handle;
        offsetX = 0;
        offsetY = 0;
        }

    /// <summary>
    /// Empty only when the handle is zero and both offsets are zero.
    /// </summary>
    public bool IsEmpty() {
        return handle == IntPtr.Zero && offsetX == 0 && offsetY == 0;
        }
    }
