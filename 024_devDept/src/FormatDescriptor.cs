using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// Two single bytes come before an int, so sequential layout pads two bytes after MinorVersion to
/// align Count at offset 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct FormatDescriptor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public byte MajorVersion;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public byte MinorVersion;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Count;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Flags;
}
