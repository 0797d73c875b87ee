/*
 * A NURBS curve piece that can be linked into a binary tree of segments through its Left, Right
 * and Parent references, carrying a level, index, size and center for that tree; Split either
 * leaves it whole or hands back two new segments.
 */
using devDept.Geometry;

internal sealed class CurveSegment : NurbsCurve
{
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int level;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int index;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool isBuilt;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal bool isSplit;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public double Size;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public PointU Center;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public CurveSegment Left;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public CurveSegment Right;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public CurveSegment Parent;

  public CurveSegment()
  {
    // A new segment starts as not built; nothing in this class sets the flag to true.
    isBuilt = false;
  }

  /// <summary>
  /// When aji.lkp returns true for curV, the segment is not divided: both outputs are null and
  /// false is returned. Otherwise aji.lkh fills split1 and split2 and the result is true, so
  /// callers must check the return value before using the outputs.
  /// </summary>
  public bool Split(double curV, out CurveSegment split1, out CurveSegment split2)
  {
    // T is passed by reference to the check, but its value afterwards is not read here.
    double T = 0;
    if (aji.lkp(this, curV, 0, null, ref T))
    {
      split1 = null;
      split2 = null;
      return false;
    }
    aji.lkh(this, out split1, out split2);
    return true;
  }
}
