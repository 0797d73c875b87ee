using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Maps values between the knot space of two knot vectors and their normalized span space.
/// </summary>
internal sealed class ArcLengthMapper
{
    private readonly double[] Knots0;
    private readonly double[] Knots1;
    private readonly double[] ktu;
    private readonly double[] ktv;

    #region Constructors

    /// <summary>
    /// ArcLengthMapper constructor
    /// </summary>
    /// <param name="knots0">u[] knot vector</param>
    /// <param name="knots1">v[] knot vector</param>
    public ArcLengthMapper(double[] knots0, double[] knots1)
    {
        Knots0 = knots0;
        Knots1 = knots1;
        // Each array holds one inverse span length per pair of neighbouring knots. A repeated knot
        // makes a zero span, and its inverse becomes infinity.
        ktu = new double[Knots0.Length - 1];
        ktv = new double[Knots1.Length - 1];
        for (int i = 1; i < Knots0.Length; i++)
        {
            ktu[i - 1] = 1.0 / (Knots0[i] - Knots0[i - 1]);
        }
        for (int i = 1; i < Knots1.Length; i++)
        {
            ktv[i - 1] = 1.0 / (Knots1[i] - Knots1[i - 1]);
        }
    }
    /// <summary>
    /// Sum of the inverse span lengths of the u knot vector
    /// </summary>
    public double SumXInverseSpans()
    {
        return ktu.Sum();
    }

    /// <summary>
    /// Sum of the inverse span lengths of the v knot vector
    /// </summary>
    public double SumYInverseSpans()
    {
        return ktv.Sum();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Converts uv-space to param-space
    /// </summary>
    /// <param name="pts">Points to convert</param>
    public void MapForward(IList<devDept.Geometry.Point2D> pts)
    {
        foreach (var p in pts)
            MapForward(p);
    }

    /// <summary>
    /// Converts params-space to uv-space
    /// </summary>
    /// <param name="pts">Points to convert</param>
    public void MapInverse(IList<devDept.Geometry.Point2D> pts)
    {
        foreach (var p in pts)
            MapInverse(p);
    }

    /// <summary>
    /// Converts a point from uv to params.
    /// </summary>
    public void MapForward(devDept.Geometry.Point2D p)
    {
        p.X = MapXForward(p.X);
        p.Y = MapYForward(p.Y);
    }
    /// <summary>
    /// Converts a point from params to uv.
    /// </summary>
    public void MapInverse(devDept.Geometry.Point2D p)
    {
        p.X = MapXInverse(p.X);
        p.Y = MapYInverse(p.Y);
    }

    /// <summary>
    /// Converts a u-value from uv to params.
    /// </summary>
    public double MapXForward(double u)
    {
        return _convert_uv_to_param(Knots0, ktu, u);
    }
    /// <summary>
    /// Converts a v-value from uv to params.
    /// </summary>
    public double MapYForward(double v)
    {
        return _convert_uv_to_param(Knots1, ktv, v);
    }

    /// <summary>
    /// Converts a u-value from params to uv-space.
    /// </summary>
    public double MapXInverse(double u)
    {
        return _convert_param_to_uv(Knots0, ktu, u);
    }

    /// <summary>
    /// Converts a v-value from params to uv-space.
    /// </summary>
    public double MapYInverse(double v)
    {
        return _convert_param_to_uv(Knots1, ktv, v);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Determines the parameter segment where v lies in
    /// </summary>
    static int get_param_segment(double[] p, double v)
    {
        // BinarySearch needs knots sorted in ascending order. On a miss, the complement minus one
        // gives the index of the last knot at or below v.
        int s = Array.BinarySearch(p, v);
        if (s < 0) s = ~s - 1;
        return s;
    }

    /// <summary>
    /// Converts a value from uv-space to params-space 
    /// for specific u or v knot vector.
    /// </summary>
    static double _convert_uv_to_param(double[] knots, double[] ktu, double u)
    {
        // Values below the first knot are returned as a negative offset, so MapInverse can add
        // them back unchanged.
        double du = u - knots[0];
        if (du < 0.0) return du;
        int s = get_param_segment(knots, u);
        // Past the last knot, s has no span of its own, so a scale of 1 is used and the value
        // keeps growing linearly.
        double kt = s < ktu.Length ? ktu[s] : 1;
        // The integer part is the span index and the fraction is the position inside that span.
        // With knots {0,2,3}, u=1 maps to 0+1*0.5=0.5 and u=2.5 maps to 1+0.5*1=1.5.
        return (u == knots[s] ? s : s + (u - knots[s]) * kt);
    }
    /// <summary>
    /// Converts a value from params-space to uv-space 
    /// for specific u or v knot vector.
    /// </summary>
    static double _convert_param_to_uv(double[] knots, double[] ktu, double u)
    {
        if (u <= 0.0) return knots[0] + u;

        // The integer part picks the span. The cast truncates, and u is positive here, so it acts
        // as a floor.
        int i = (int)u;
        double di = u - i;

        if (i >= ktu.Length) return (knots[knots.Length - 1] + di); // last knot

        return knots[i] + di / ktu[i];
    }

    #endregion

}
