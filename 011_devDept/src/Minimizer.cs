/*
 * Finds an extremum of a one-dimensional function, given as a ProductIntegrator.LogLikelihoodTerm,
 * inside [lower, upper]. It returns the narrowed bounds, the best x and its value through the ref
 * arguments. Each routine works in one of two modes chosen by a resource string: one keeps larger
 * values, the other smaller. FindMinimumSampledMode does a coarse grid scan. SearchExtremum
 * refines by interval halving and is reached through FindMinimumBrent in the larger-value mode and
 * through SearchMinimumDefault in the smaller-value mode.
 */
using System;

internal sealed partial class Minimizer
{
    public Minimizer()
    {
    }
    public static void FindMinimumSampled(ref double lower, ref double x, ref double upper, ProductIntegrator.LogLikelihoodTerm f, uint n, ref double fmm)
    {
        FindMinimumSampledMode(ref lower, ref x, ref upper, f, StringResources.GetString(922883738), n, ref fmm);
    }
    /// <summary>
    /// Evaluates f at n + 1 evenly spaced points from lower to upper and keeps the best one for the
    /// mode. It then shrinks the bracket to one step on either side of that point, clipped to the
    /// old bounds. Example: lower 0, upper 1 and n 4 give step 0.25 and samples 0, 0.25, 0.5, 0.75,
    /// 1; a best at 0.5 leaves the bracket [0.25, 0.75]. A mode string that matches neither option
    /// leaves x at lower.
    /// </summary>
    public static void FindMinimumSampledMode(ref double lower, ref double x, ref double upper, ProductIntegrator.LogLikelihoodTerm f, string options, uint n, ref double fmm)
    {
        double best;
        uint k;
        double bestX;
        double start = lower;
        double step = (upper - lower) / n;
        bestX = (x = start);
        best = f.Evaluate(x);
        for (k = 1u; k <= n; k++)
        {
            x += step;
            fmm = f.Evaluate(x);
            if (options == StringResources.GetString(922883746))
            {
                if (fmm > best)
                {
                    best = fmm;
                    bestX = x;
                }
            }
            if (options == StringResources.GetString(922883738))
            {
                if (fmm < best)
                {
                    best = fmm;
                    bestX = x;
                }
            }
        }
        fmm = best;
        x = bestX;
        lower = Math.Max(lower, x - step);
        upper = Math.Min(upper, x + step);
    }
    public static void FindMinimumBrent(ref double lower, ref double x, ref double upper, ProductIntegrator.LogLikelihoodTerm function, double tx, double err, ref double fm)
    {
        SearchExtremum(ref lower, ref x, ref upper, function, StringResources.GetString(922883746), tx, err, ref fm);
    }
    /// <summary>
    /// During the loop, x stays the midpoint of [lower, upper], and fm, lowerValue and upperValue
    /// hold the function values at x and at the two ends, so each pass needs only one or two new
    /// evaluations.
    /// </summary>
    private static void SearchExtremum(ref double lower, ref double x, ref double upper, ProductIntegrator.LogLikelihoodTerm function, string options, double tx, double err, ref double fm)
    {
        x = lower;
        double lowerValue = fm = function.Evaluate(lower);
        double upperValue = function.Evaluate(upper);
        // An empty or reversed bracket returns at once, with x at lower and fm holding its value.
        if (lower >= upper)
        {
            return;
        }
        x = 0.5 * (lower + upper);
        fm = function.Evaluate(x);
        do
        {
            double leftMid = 0.5 * (lower + x);
            double rightMid = 0.5 * (x + upper);
            // When the midpoint beats both ends, the quarter points decide. The better side
            // becomes the new half-bracket; if neither quarter point beats the midpoint, the
            // bracket shrinks to the quarter points around the unchanged midpoint.
            if (options == StringResources.GetString(922883746) && fm > lowerValue && fm > upperValue || options == StringResources.GetString(922883738) && fm < lowerValue && fm < upperValue)
            {
                double leftValue = function.Evaluate(leftMid);
                double rightValue = function.Evaluate(rightMid);
                if (options == StringResources.GetString(922883746) && leftValue > fm || options == StringResources.GetString(922883738) && leftValue < fm)
                {
                    upper = x;
                    x = leftMid;
                    upperValue = fm;
                    fm = leftValue;
                }
                else if (options == StringResources.GetString(922883746) && rightValue > fm || options == StringResources.GetString(922883738) && rightValue < fm)
                {
                    lower = x;
                    x = rightMid;
                    lowerValue = fm;
                    fm = rightValue;
                }
                else
                {
                    lower = leftMid;
                    upper = rightMid;
                    lowerValue = leftValue;
                    upperValue = rightValue;
                }
            }
            else if (options == StringResources.GetString(922883746) && upperValue > lowerValue || options == StringResources.GetString(922883738) && upperValue < lowerValue)
            {
                lower = x;
                x = rightMid;
                lowerValue = fm;
                fm = function.Evaluate(rightMid);
            }
            else
            {
                upper = x;
                x = leftMid;
                upperValue = fm;
                fm = function.Evaluate(leftMid);
            }
        }
        while (!(Math.Max(Math.Abs(fm - lowerValue), Math.Abs(fm - upperValue)) <= tx) && (!(x - lower <= err) || !(upper - x <= err)));
        // After the loop an end value may beat the midpoint. x then moves to that end, and the far
        // bound is pulled in to the old midpoint if the midpoint beat that side.
        if (options == StringResources.GetString(922883746) && lowerValue > fm && lowerValue > upperValue || options == StringResources.GetString(922883738) && lowerValue < fm && lowerValue < upperValue)
        {
            if (options == StringResources.GetString(922883746) && fm > upperValue || options == StringResources.GetString(922883738) && fm < upperValue)
            {
                upper = x;
            }
            x = lower;
            fm = lowerValue;
        }
        if (options == StringResources.GetString(922883746) && upperValue > fm && upperValue > lowerValue || options == StringResources.GetString(922883738) && upperValue < fm && upperValue < lowerValue)
        {
            if (options == StringResources.GetString(922883746) && fm > lowerValue || options == StringResources.GetString(922883738) && fm < lowerValue)
            {
                lower = x;
            }
            x = upper;
            fm = upperValue;
        }
    }
    public static void SearchMinimumDefault(ref double lower, ref double x, ref double upper, ProductIntegrator.LogLikelihoodTerm function, double tx, double err, ref double fm)
    {
        SearchExtremum(ref lower, ref x, ref upper, function, StringResources.GetString(922883738), tx, err, ref fm);
    }
}
