/*
 * Bundles a ValidationContext brush with a double opacity and with start and end points stored as
 * Vec3Store values.
 */
using System.Diagnostics;

internal struct RenderState3
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ValidationContext Brush;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double Opacity;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Vec3Store StartPoint;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Vec3Store EndPoint;
}
