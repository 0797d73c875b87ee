using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct RectInt
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Left;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Top;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Right;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Bottom;
}
