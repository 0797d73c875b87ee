using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// Field order and types fix the native layout; the two longs follow three ints, so sequential
/// layout may insert padding before Created to align it.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct FileStampRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Major;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Minor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Revision;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long Created;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long Modified;
}
