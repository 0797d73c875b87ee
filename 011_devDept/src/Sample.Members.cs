using System;

/// <summary>
/// The arithmetic the mesh kernels run on samples: blends over an edge, a triangle and a tetrahedron,
/// sums, differences and ratios. Each writes into the sample passed last and reports whether the
/// result is finite.
/// </summary>
internal sealed partial class Sample
{
    /// <summary>
    /// Step of fraction t across the gap between two samples: t * |end - start|. Callers add it to
    /// or take it from start, by the side end lies on.
    /// </summary>
    public static bool Interpolate(double t, Sample start, Sample end, Sample result)
    {
        result.value = t * Math.Abs(end.value - start.value);
        return result.IsFinite();
    }

    /// <summary>
    /// Value at barycentric (u, v) on a triangle: u weighs first, v weighs second and third takes
    /// the rest, 1 - u - v.
    /// </summary>
    public static bool Interpolate(double u, double v, Sample first, Sample second, Sample third, Sample result)
    {
        result.value = u * first.value + v * second.value + (1.0 - u - v) * third.value;
        return result.IsFinite();
    }

    public static bool Add(Sample first, Sample second, Sample result)
    {
        result.value = first.value + second.value;
        return result.IsFinite();
    }

    public static bool Subtract(Sample first, Sample second, Sample result)
    {
        result.value = first.value - second.value;
        return result.IsFinite();
    }

    /// <summary>
    /// Clamps the value into [low, high].
    /// </summary>
    public void SetRange(double low, double high)
    {
        value = Math.Min(Math.Max(value, low), high);
    }

    /// <summary>
    /// The larger of a / b and b / a, so never below 1 for two positive values.
    /// </summary>
    public static double Ratio(double a, double b)
    {
        return a > b ? a / b : b / a;
    }

    /// <summary>
    /// Blend of three samples by the weights (barycentric coordinates of a triangle); a third weight
    /// missing from a two-long array is taken as 1 minus the others.
    /// </summary>
    public static bool Merge(double[] weights, Sample first, Sample second, Sample third, Sample result)
    {
        double w0 = weights[0], w1 = weights[1];
        double w2 = weights.Length > 2 ? weights[2] : 1.0 - w0 - w1;
        result.value = w0 * first.value + w1 * second.value + w2 * third.value;
        return result.IsFinite();
    }

    /// <summary>
    /// Blend of four samples by the weights (barycentric coordinates of a tetrahedron); a fourth
    /// weight missing from a three-long array is taken as 1 minus the others.
    /// </summary>
    public static bool Merge(double[] weights, Sample first, Sample second, Sample third, Sample fourth, Sample result)
    {
        double w0 = weights[0], w1 = weights[1], w2 = weights[2];
        double w3 = weights.Length > 3 ? weights[3] : 1.0 - w0 - w1 - w2;
        result.value = w0 * first.value + w1 * second.value + w2 * third.value + w3 * fourth.value;
        return result.IsFinite();
    }

    /// <summary>
    /// Blend of four samples taken on their reciprocals (a size blended as a density), so small
    /// values weigh more: 1 / sum(w / s). Fails when a sample is 0.
    /// </summary>
    public static bool MergeAlternate(double[] weights, Sample first, Sample second, Sample third, Sample fourth, Sample result)
    {
        double w0 = weights[0], w1 = weights[1], w2 = weights[2];
        double w3 = weights.Length > 3 ? weights[3] : 1.0 - w0 - w1 - w2;
        if (first.value == 0.0 || second.value == 0.0 || third.value == 0.0 || fourth.value == 0.0)
        {
            return false;
        }
        double density = w0 / first.value + w1 / second.value + w2 / third.value + w3 / fourth.value;
        if (density == 0.0)
        {
            return false;
        }
        result.value = 1.0 / density;
        return result.IsFinite();
    }

    /// <summary>
    /// Blends from a start sample toward a target: Evaluate(0) gives the start, Evaluate(1) the
    /// target, linear in between.
    /// </summary>
    internal sealed class Interpolator
    {
        private double start;
        private double end;

        public bool Setup(Sample from, Sample to)
        {
            start = from.value;
            end = to.value;
            return from.IsFinite() && to.IsFinite();
        }

        public bool Evaluate(double t, Sample result)
        {
            result.value = start + t * (end - start);
            return result.IsFinite();
        }
    }
}
