using devDept.Geometry.ConstraintSolver;

internal abstract class CompositeMapping
{
    protected internal CompositeMapping(ShadingType domain, bool inverted, ValueDictionary context, ChannelMapperBase kind, System.Nullable<PdfRectangle> limit, double[] coefficients)
    {
        this.inverted = inverted;
        this.context = context;
        this.domain = domain;
        this.kind = kind;
        this.limit = limit;
        this.coefficients = coefficients;
    }
    /// <summary>
    /// Gets the kind.
    /// </summary>
    public ChannelMapperBase GetKind()
    {
        return kind;
    }

    /// <summary>
    /// Gets the coefficients.
    /// </summary>
    /// <returns></returns>
    public double[] GetCoefficients()
    {
        return coefficients;
    }

    public System.Nullable<PdfRectangle> GetLimit()
    {
        return limit;
    }

    /// <summary>
    /// Gets the context.
    /// </summary>
    /// <returns></returns>
    public ValueDictionary GetContext()
    {
        return context;
    }

    /// <summary>
    /// Gets the domain.
    /// </summary>
    /// <returns></returns>
    public ShadingType GetDomain()
    {
        return domain;
    }

    /// <summary>
    /// Gets whether the mapping is inverted.
    /// </summary>
    /// <returns></returns>
    public bool GetInverted()
    {
        return inverted;
    }



    /// <summary>
    /// Evaluates the functions for the given values and clamps the results to [0, 1].
    /// </summary>
    /// <param name="values">Values to be evaluated.</param>
    public double[] Apply(double[] values)
    {

        // With no functions the input array itself is returned, unclamped.
        if (GetFunctions() == null || GetFunctions().Length == 0)
            return values;
        // A single function's whole output is clamped and returned.
        if (GetFunctions().Length == 1)
            return Clamp(GetFunctions()[0].Apply(values));
        // With several functions only the first component of each output is kept, giving one
        // result per function.
        var ret = new double[GetFunctions().Length];
        for (var i = 0; i < GetFunctions().Length; i++)
        {
            var tmp = GetFunctions()[i].Apply(values);
            ret[i] = tmp[0];
        }
        return Clamp(ret);
    }

    /// <summary>
    /// Clamps in place, e.g. [-0.2, 0.5, 1.7] becomes [0, 0.5, 1]. NaN fails both comparisons and
    /// stays NaN.
    /// </summary>
    private static double[] Clamp(double[] values)
    {
        for (var i = 0; i < values.Length; i++)
        {
            if (values[i] < 0.0)
                values[i] = 0.0;
            else if (values[i] > 1.0)
                values[i] = 1.0;
        }

        return values;
    }

    #region Protected members

    private readonly ValueDictionary context;

    private readonly ShadingType domain;

    private readonly double[] coefficients;

    private readonly System.Nullable<PdfRectangle> limit;

    private readonly bool inverted;

    private readonly ChannelMapperBase kind;
    /// <summary>
    /// Apply calls this repeatedly, so it must return arrays of the same length on every call.
    /// </summary>
    public abstract RangeSourceBase[] GetFunctions();

    #endregion
}
