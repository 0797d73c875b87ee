/// <summary>
/// Holds a plane entity: a CoordinateFrame plus start and end parameters, built either from axes or
/// from record text resolved in steps. ResolveState parses the text in state a, resolves the
/// referenced frame in state b and marks completion in state c. A record therefore needs repeated
/// calls until lpw is true. WriteSummary writes the frame and then a record that refers to it.
/// </summary>
internal sealed class PlaneEntity : Element2
{
    #region Fields

    public CoordinateFrame Surface;

    public double StartParameter = 0.0;

    public double EndParameter = 0.0;

    private string label = null;

    private int referenceId;
    #endregion

    #region Constructors

    internal PlaneEntity(int id, string name, string data, System.Collections.Hashtable table) : base (id, name, data, table)
    {
        lpu = null;
        Surface = null;
        referenceId = -1;

        StartParameter = 0;
        EndParameter = 0;

        // Only the first step of ResolveState runs here; the frame is looked up on a later call.
        ResolveState();
    }

    internal PlaneEntity(double[] origin, double[] xAxis, double[] yAxis, double startParameter, double endParameter)
    {
        double[] normal = new double[3];

        // normal = xAxis × yAxis; for example, x (1,0,0) and y (0,1,0) give (0,0,1). yAxis is used
        // only for this product.
        normal[0] = xAxis[1] * yAxis[2] - xAxis[2] * yAxis[1];
        normal[1] = xAxis[2] * yAxis[0] - xAxis[0] * yAxis[2];
        normal[2] = xAxis[0] * yAxis[1] - xAxis[1] * yAxis[0];

        Surface = new CoordinateFrame(origin, normal, xAxis);

        StartParameter = startParameter;
        EndParameter = endParameter;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    #endregion

    #region Methods

    internal override void ResolveState()
    {
        int i;
        string str1, str2;

        lpw = false;

        switch (lpr)
        {
            case ParseState.a:
                str1 = lpv;

                // Characters are dropped from the front until the first lookup no longer occurs,
                // leaving only the text after its last occurrence.
                i = str1.IndexOf(StringResolver.Lookup(966134208));
                while (i > -1)
                {
                    str1 = str1.Remove(0, 1);
                    i = str1.IndexOf(StringResolver.Lookup(966134208));
                }
                i = str1.IndexOf(StringResolver.Lookup(966134232));
                while (i > -1)
                {
                    str1 = str1.Remove(i, 1);
                    i = str1.IndexOf(StringResolver.Lookup(966134232));
                }

                str2 = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref str1, ref str2);
                str2 = str2.Trim();
                // The first character of the field is dropped before the reference id is parsed.
                // Text that is not an integer leaves the id at -1.
                str2 = str2.Remove(0, 1);
                if (int.TryParse(str2, out int j))
                {
                    referenceId = j;
                }
                else
                {
                    referenceId = -1;
                }

                str2 = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref str1, ref str2);
                str2 = str2.Trim();
                StartParameter = devDept.Geometry.Utility.DoubleParse(str2);

                ValueTextHelper.SplitTopLevelComma(ref str1, ref str2);
                str2 = str2.Trim();
                EndParameter = devDept.Geometry.Utility.DoubleParse(str2);

                lpw = false;
                lpr = ParseState.b;
                break;
            case ParseState.b:
                Surface = lqf(referenceId, lpx) as CoordinateFrame;

                // When lqf yields no CoordinateFrame, the state stays b and lpw stays false, so
                // the next call retries.
                if (Surface == null)
                {
                    return;
                }

                lpw = true;
                lpr = ParseState.c;
                break;
            case ParseState.c://everything is done
                lpw = true;
                break;
        }
    }

    internal int WriteSummary()
    {
        // Requires Surface to be set. WriteFrame runs first so its returned number can go into
        // this record's format string, and both parameters are formatted in the invariant culture.
        int i = Surface.WriteFrame();
        string str1 = string.Empty;
        int j = ModelExporter.BeginRecord(StringResolver.Lookup(966215783), ref str1);
        string str2 = string.Format(StringResolver.Lookup(966217520), i, StartParameter.ToString(StringResolver.Lookup(966133613), System.Globalization.CultureInfo.InvariantCulture.NumberFormat), EndParameter.ToString(StringResolver.Lookup(966133613), System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
        str1 += str2;
        ModelExporter.GetOutput().WriteLine(str1);

        return j;
    }
    #endregion
}
