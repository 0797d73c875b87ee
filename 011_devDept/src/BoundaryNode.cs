using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class BoundaryNode : Boundary
{
  public Frame2 Root;
  public Vector33 Extent;
  public double[] Values;
  /// <summary>
  /// Matrix is created at construction, so it is not null unless it is overwritten.
  /// </summary>
  public TextStyle2 Matrix = new TextStyle2();
}
