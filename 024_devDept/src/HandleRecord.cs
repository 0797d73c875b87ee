using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// Handle and Window are nint, so the offset of Flags, and the size of the struct, differ between
/// 32-bit and 64-bit processes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode )]
internal struct HandleRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ObjectIdentity Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public nint Handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public nint Window;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Flags;
}
