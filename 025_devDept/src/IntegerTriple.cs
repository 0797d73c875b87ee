/*
 * Holds three ints in fixed order, First, Second and Third, as one value hidden from debugger
 * views.
 */
using System.Diagnostics;

internal struct IntegerTriple
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int First;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Second;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Third;
}
