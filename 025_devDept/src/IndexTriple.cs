/*
 * Holds row, column and layer integer indices together as one value, with its fields hidden from
 * debugger views.
 */
using System.Diagnostics;

internal struct CellIndexTriple
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Row;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Column;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Layer;
}
