/*
 * Groups five unsigned 32-bit parts in declaration order, each hidden from debugger views.
 */
using System.Diagnostics;

/// <summary>
/// As a struct it is copied by value, so assigning one instance to another copies all five parts.
/// </summary>
internal struct IdentityBlock
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint FirstPart;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint SecondPart;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint ThirdPart;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint FourthPart;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint FifthPart;
}
