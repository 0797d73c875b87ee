using System;

internal sealed partial class Minimizer
{
    public static void FindMinimumByHandle(ref double lower, ref double x, ref double upper, SurfaceFitter.ParametricCurve curve, uint n, ref double fmm)
    {
        FindMinimumSampledMode(ref lower, ref x, ref upper, (ProductIntegrator.LogLikelihoodTerm)curve, StringResources.GetString(922883746), n, ref fmm);
    }
}
