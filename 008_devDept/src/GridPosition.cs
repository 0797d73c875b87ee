/*
 * An integer X/Y pair compared by value. Zero and Default are the same origin position, and
 * ToString formats both coordinates through a resource string.
 */
using System;
using System.Diagnostics;

internal struct GridPosition : IEquatable<GridPosition>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    public GridPosition(int x, int y)
    {
      this.X = x;
      this.Y = y;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly GridPosition Zero = new GridPosition(0, 0);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly GridPosition Default = GridPosition.Zero;

    public bool Equals(GridPosition other) => other.X == this.X && other.Y == this.Y;

    public override bool Equals(object obj)
    {
      // Only a boxed GridPosition of exactly this type can compare equal; null or any other type
      // gives false.
      if (obj == null || obj.GetType() != typeof (GridPosition))
        return false;
      return this.Equals((GridPosition) obj);
    }

    /// <summary>
    /// Example: X=1, Y=2 gives 397 ^ 2 = 399, while (2,1) gives 794 ^ 1 = 795, so the multiplier
    /// keeps swapped coordinates apart.
    /// </summary>
    public override int GetHashCode() => this.X * 397 ^ this.Y;

    public static bool operator ==(GridPosition left, GridPosition right) => left.Equals(right);

    public static bool operator !=(GridPosition left, GridPosition right) => !left.Equals(right);

    public override string ToString() => string.Format(ResourceStrings.GetString(984737587), new object[2]
    {
      this.X,
      this.Y
    });
}
