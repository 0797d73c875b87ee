using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct DescriptorRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Height;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Origin;
}
