/// <summary>
/// Pairs a ScaleFactors precision with a Vector3d of limits. The field initializers give plain new
/// instances, and CreateDefault replaces both with the results of their Create factories.
/// </summary>
sealed class SolverSettings
{
    private ScaleFactors precision = new ScaleFactors();
    private Vector3d limits = new Vector3d();
    public SolverSettings()
    {
    }

    public ScaleFactors GetPrecision()
    {
        return precision;
    }

    public void SetPrecision(ScaleFactors value)
    {
        precision = value;
    }

    public Vector3d GetLimits()
    {
        return limits;
    }

    public void SetLimits(Vector3d value)
    {
        limits = value;
    }

    static public SolverSettings CreateDefault()
    {
        SolverSettings settings = new SolverSettings();
        settings.SetPrecision(ScaleFactors.Create());
        settings.SetLimits(Vector3d.Create());
        return settings;
    }
}
