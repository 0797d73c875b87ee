/*
 * Holds two unsigned 32-bit values, Major and Minor, which are hidden from debugger views.
 */
using System.Diagnostics;

internal struct ContourNode2
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Major;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Minor;
}
