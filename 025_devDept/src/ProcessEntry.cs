/*
 * Pairs a 16-bit id with a BlockInfo owner, both hidden from debugger views.
 */
using System.Diagnostics;

internal struct ProcessEntry
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public short Id;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BlockInfo Owner;
}
