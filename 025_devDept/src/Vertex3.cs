/*
 * Holds X and Y as doubles, and a default instance sits at (0, 0).
 */
using System.Diagnostics;

internal struct Vertex3
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double X;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double Y;
}
