using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// Pack = 4 with four ints and two floats gives 24 bytes with no padding, matching a viewport of X,
/// Y, Width, Height, MinDepth, MaxDepth.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct ViewportRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int X;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Y;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Height;
  /// <summary>
  /// MinDepth and MaxDepth are floats, not ints, so they must keep these types for the layout to
  /// stay at 24 bytes.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float MinDepth;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float MaxDepth;
}
