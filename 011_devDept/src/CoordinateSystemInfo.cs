/*
 * Describes one coordinate system by name, id, numeric code, description, six coefficient arrays
 * and units that default to meters and radians. An id of -1 means none was given: the
 * parameterless constructor sets it, and TryGetId then reports failure and leaves its argument
 * unchanged.
 */
using devDept.Geometry;

internal sealed class CoordinateSystemInfo
{
    public string Name;
    internal int Id;
    public int Code;
    private double[] coefficientsA;
    private double[] coefficientsB;
    private double[] coefficientsC;
    private double[] coefficientsD;
    private double[] coefficientsE;
    private double[] coefficientsF;
    private string description;
    public linearUnitsType LinearUnits = linearUnitsType.Meters;
    public angularUnitsType AngularUnits = angularUnitsType.Radians;
    public CoordinateSystemInfo()
    {
        Name = string.Empty;
        Id = -1;
        SetDescription(string.Empty);
    }
    public CoordinateSystemInfo(int id)
    {
        Name = string.Empty;
        Id = id;
        SetDescription(string.Empty);
    }
    public void SetName(string name)
    {
        Name = name;
    }
    /// <summary>
    /// Name starts as an empty string, so this fails only if SetName was given null.
    /// </summary>
    public bool TryGetName(ref string name)
    {
        if (Name != null)
        {
            name = Name;
            return true;
        }
        return false;
    }
    public bool TryGetId(ref int id)
    {
        if (Id != -1)
        {
            id = Id;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Stores the caller's array references without copying, so later changes to those arrays show
    /// up here. Null arrays are accepted, and the result is true regardless.
    /// </summary>
    public bool SetCoefficients(double[] a, double[] b, double[] c, double[] d, double[] e, double[] f)
    {
        coefficientsA = a;
        coefficientsB = b;
        coefficientsC = c;
        coefficientsD = d;
        coefficientsE = e;
        coefficientsF = f;
        return true;
    }
    /// <summary>
    /// Returns true even if SetCoefficients never ran, in which case every array comes back null;
    /// name is overwritten as well.
    /// </summary>
    public bool TryGetCoefficients(ref string name, ref double[] a, ref double[] b, ref double[] c, ref double[] d, ref double[] e, ref double[] f)
    {
        a = coefficientsA;
        b = coefficientsB;
        c = coefficientsC;
        d = coefficientsD;
        e = coefficientsE;
        f = coefficientsF;
        name = Name;
        return true;
    }
    public string GetName()
    {
        return Name;
    }
    public string GetDescription()
    {
        return description;
    }
    public void SetDescription(string value)
    {
        description = value;
    }
    public override string ToString()
    {
        return Name ?? string.Empty;
    }
}
