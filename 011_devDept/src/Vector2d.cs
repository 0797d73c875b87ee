/*
 * A mutable two-component double vector. Create(a, b) sets X to a and Y to b, so Create(1, 2)
 * gives X 1 and Y 2.
 */
using System.Diagnostics;

#nullable disable
internal struct Vector2d
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double X;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double Y;

  public static Vector2d Create(double a, double b)
  {
    return new Vector2d()
    {
      X = a,
      Y = b
    };
  }
}
