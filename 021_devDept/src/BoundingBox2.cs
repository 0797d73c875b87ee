/*
 * Holds an axis-aligned 2D box as four public extents and offers size, containment, overlap and
 * combination queries, plus reference points used by DistanceBetween. Extend grows a box in place,
 * while Union and Intersect return new boxes. Because Extend takes minima and maxima, an Inverted
 * box is an empty start that the first Extend replaces, and Infinite is a start for repeated
 * Intersect calls. The reference X value is recomputed on every call, while the reference Y value
 * is computed once and kept in cachedY until SetCachedY replaces it.
 */
using System;

internal sealed class BoundingBox2 {

    #region Fields

    public double MinX;
    public double MinY;
    public double MaxX;
    public double MaxY;
    /// <summary>
    /// ReferenceX overwrites cachedX on each call, so only cachedY keeps a value from one call to
    /// the next.
    /// </summary>
    private double? cachedX;
    private double? cachedY;

    #endregion

    #region Constructors

    public BoundingBox2() { }

    public BoundingBox2(double minX, double minY, double maxX, double maxY) {
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        MaxY = maxY;
    }

    /// <summary>
    /// Makes a zero-size box at one point, widening the floats to double.
    /// </summary>
    public BoundingBox2(float x, float y) {
        MinX = x;
        MaxX = x;
        MinY = y;
        MaxY = y;
    }

    #endregion

    #region Methods

    public double ReferenceX() {
        bool narrow = Math.Abs(MinX - MaxX) < 0.1;
        // A box narrower than 0.1 uses MinX directly; otherwise the value is the centre of MinX and
        // MaxX, for example 2 and 10 give 6.
        if (narrow) { cachedX = MinX; } else { cachedX = MinX + ((MaxX - MinX) * 0.5); }

        return cachedX.Value;
    }

    /// <summary>
    /// Uses the same narrow-or-centre rule as ReferenceX, but only while cachedY is empty, so later
    /// changes to MinY or MaxY do not change the result.
    /// </summary>
    public double ReferenceY() {
        bool missing = !cachedY.HasValue;
        bool narrow;
        if (missing) {
            narrow = Math.Abs(MinY - MaxY) < 0.1;
            if (narrow) { cachedY = MinY; } else { cachedY = MinY + ((MaxY - MinY) * 0.5); }
        }

        return cachedY.Value;
    }

    public void SetCachedY(double value) { cachedY = value; }

    /// <summary>
    /// Negative spans clamp to zero, so an Inverted box or a disjoint Intersect result has area 0;
    /// for example MinX 3 and MaxX 2 give width 0.
    /// </summary>
    public double Area() {
        return Math.Max(MaxX - MinX, 0) * Math.Max(MaxY - MinY, 0);
    }

    public double Perimeter() {
        return Math.Max(MaxX - MinX, 0) + Math.Max(MaxY - MinY, 0);
    }

    public void Extend(BoundingBox2 other) {
        MinX = Math.Min(MinX, other.MinX);
        MinY = Math.Min(MinY, other.MinY);
        MaxX = Math.Max(MaxX, other.MaxX);
        MaxY = Math.Max(MaxY, other.MaxY);
    }

    /// <summary>
    /// Copies the four extents only, so the copy starts with no cached reference values.
    /// </summary>
    public BoundingBox2 Clone() {
        return new BoundingBox2() { MinX = MinX, MinY = MinY, MaxX = MaxX, MaxY = MaxY };
    }

    /// <summary>
    /// Disjoint boxes give a minimum above the maximum: x spans 0..2 and 3..5 produce MinX 3 and
    /// MaxX 2.
    /// </summary>
    public BoundingBox2 Intersect(BoundingBox2 other) {
        return new BoundingBox2() { MinX = Math.Max(MinX, other.MinX), MinY = Math.Max(MinY, other.MinY), MaxX = Math.Min(MaxX, other.MaxX), MaxY = Math.Min(MaxY, other.MaxY) };
    }

    public BoundingBox2 Union(BoundingBox2 other) {
        BoundingBox2 result = Clone();
        result.Extend(other);

        return result;
    }

    public bool Contains(BoundingBox2 other) {
        return MinX <= other.MinX && MinY <= other.MinY && MaxX >= other.MaxX && MaxY >= other.MaxY;
    }

    public bool Overlaps(BoundingBox2 other) {
        // The comparisons are inclusive, so boxes that only touch at an edge count as overlapping.
        return MinX <= other.MaxX && MinY <= other.MaxY && MaxX >= other.MinX && MaxY >= other.MinY;
    }

    #endregion

    #region Static Methods

    public static BoundingBox2 Infinite() {
        BoundingBox2 box = new BoundingBox2() {
            MinX = double.NegativeInfinity,
            MinY = double.NegativeInfinity,
            MaxX = double.PositiveInfinity,
            MaxY = double.PositiveInfinity
        };

        return box;
    }

    public static BoundingBox2 Inverted() {
        BoundingBox2 box = new BoundingBox2() {
            MinX = double.PositiveInfinity,
            MinY = double.PositiveInfinity,
            MaxX = double.NegativeInfinity,
            MaxY = double.NegativeInfinity
        };

        return box;
    }

    /// <summary>
    /// Compares the two reference points' distances from the origin, not the distance between the
    /// points: references (3,4) and (6,8) give 5 and 10, so the result is 5.
    /// </summary>
    public static double DistanceBetween(BoundingBox2 first, BoundingBox2 second) {
        double firstDistance = Math.Sqrt(Math.Pow(first.ReferenceX(), 2) + Math.Pow(first.ReferenceY(), 2));
        double secondDistance = Math.Sqrt(Math.Pow(second.ReferenceX(), 2) + Math.Pow(second.ReferenceY(), 2));
        double result = Math.Abs(firstDistance - secondDistance);

        return result;
    }

    #endregion

    #region Overrides

    public override string ToString() {
        string text = string.Format(StringResolver.Lookup(966201571), MinX, MinY, MaxX, MaxY);
        return text;
    }

    #endregion
}
