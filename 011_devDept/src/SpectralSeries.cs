using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class SpectralSeries : Element2
{
    public SpectralSeries(int ordinal, System.Collections.Generic.List<double> values, System.Collections.Generic.List<CartesianPointData> children)
    {
        this.ordinal    = ordinal;
        this.children   = children;

        CompressValues(values);
    }

    internal SpectralSeries(int id, string keyword, string text, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool resolve) : base(id, keyword, text, elements, ref position, resolve)
    {
        ordinal = -1;
        childIds = null;
        counts = null;
        values = null;
        children = null;

        Reset(elements, resolve);
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    internal System.Collections.Generic.List<CartesianPointData> GetChildren()
    {
        return children;
    }

    /// <summary>
    /// Expands each value into its count of repeats, for example values [2.5, 7] with counts [3, 1]
    /// give [2.5, 2.5, 2.5, 7]. values and counts must have been filled, and counts must be at
    /// least as long as values.
    /// </summary>
    internal System.Collections.Generic.List<double> ExpandValues()
    {
        System.Collections.Generic.List<double> profileRawDoubles = new System.Collections.Generic.List<double>();

        for (int j = 0; j < values.Count; j++)
        {
            double dX = values[j];

            int nCount = counts[j];

            for (int i = 1; i <= nCount; i++)
            {
                profileRawDoubles.Add(dX);
            }
        }

        return profileRawDoubles;
    }

    internal int GetOrdinal()
    {
        return ordinal;
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve)
    {
        Visited = false;

        switch (Kind)
        {
            case ParseState2.Unparsed:
                // Parse from the string

                string strRawData = Text;

                string strTemp = string.Empty;

                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);

                int nId;
                int.TryParse(strTemp, out nId);
                ordinal = nId;

                int nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                int nIndex2 = strRawData.IndexOf(StringResources.GetString(923163380));

                childIds = new System.Collections.Generic.List<int>();

                // Takes the text between the first pair of delimiters found by the two IndexOf
                // calls. A missing delimiter makes the indices -1 and the Substring throws.
                string strData = strRawData.Substring(nIndex + 1, (nIndex2 - nIndex) - 1);

                string strData2 = string.Empty;

                int nPoint = -1;

                while (strData.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref strData, ref strData2);
                    strData2 = strData2.Trim();
                    // Drops the first character of each item, the reference prefix, before the id
                    // is read. Items that do not parse are kept as -1, so positions still line up
                    // with the children.
                    strData2 = strData2.Remove(0, 1);
                    if (int.TryParse(strData2, out nPoint))
                    {
                        childIds.Add(nPoint);
                    }
                    else
                    {
                        childIds.Add(-1);
                    }
                }

                strRawData = strRawData.Remove(0, nIndex2 + 1);

                // Skips three top-level fields that this entity does not keep.
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);

                counts = new System.Collections.Generic.List<int>();

                nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                nIndex2 = strRawData.IndexOf(StringResources.GetString(923163380));

                strData = strRawData.Substring(nIndex + 1, (nIndex2 - nIndex) - 1);

                while (strData.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref strData, ref strData2);
                    strData2 = strData2.Trim();
                    // A count that does not parse is stored as 0, so its value is dropped when the
                    // values are expanded.
                    int.TryParse(strData2, out nPoint);
                    counts.Add(nPoint);
                }

                strRawData = strRawData.Remove(0, nIndex2 + 1);

                values = new System.Collections.Generic.List<double>();

                nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                nIndex2 = strRawData.IndexOf(StringResources.GetString(923163380));

                strData = strRawData.Substring(nIndex + 1, (nIndex2 - nIndex) - 1);

                double dVal;
                while (strData.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref strData, ref strData2);
                    strData2 = strData2.Trim();
                    dVal = Utility.DoubleParse(strData2);
                    values.Add(dVal);
                }

                strRawData = strRawData.Remove(0, nIndex2 + 1);
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strTemp);

                trailer = strTemp;

                Visited = false;
                Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                // Link to other entities

                children = new System.Collections.Generic.List<CartesianPointData>();

                for (int i = 0; i < childIds.Count; i++)
                {
                    int childId = childIds[i];
                    CartesianPointData prf = Element2.Find(childId, elements) as CartesianPointData;
                    children.Add(prf);
                }

                // Any child id, even one that is not found, adds an entry that may be null. So the
                // entity is marked linked whenever ids were parsed.
                if (children.Count > 0)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }

                break;

            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    /// <summary>
    /// Stores the input as runs, with each run's weight going into values and its order into
    /// counts.
    /// </summary>
    private void CompressValues(System.Collections.Generic.List<double> c)
    {
        System.Collections.Generic.List<WeightedValue> uniqueVals = new System.Collections.Generic.List<WeightedValue>();

        BuildRuns(c, ref uniqueVals);

        System.Collections.Generic.List<int> lstSegments = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<double> lstPoints = new System.Collections.Generic.List<double>();

        foreach (WeightedValue tmp in uniqueVals)
        {
            lstPoints.Add(tmp.Weight);
            lstSegments.Add(tmp.Order);
        }

        counts = lstSegments;
        values = lstPoints;
    }

    internal int WriteEntry(StepExporter db)
    {
        string d = System.Convert.ToString(ordinal);

        string strSegments = string.Empty;
        AppendChildReferences(ref strSegments, db);
        string g = StringResources.GetString(923168371);

        string i = StringResources.GetString(923168351);
        string j = StringResources.GetString(923168351);
        string k = string.Empty;
        AppendValues(ref k);

        string strPoints = string.Empty;

        strPoints = String.Format( StringResources.GetString( 923144766 ), new object[] { d, strSegments, g, i, j, k } );

        strPoints += StringResources.GetString( 923167892 );

        string strLine = String.Empty;

        int nId = db.WriteEntity( StringResources.GetString( 923144802 ), ref strLine );

        strLine += strPoints;

        db.GetWriter().WriteLine( strLine );

        return nId;
    }

    private void AppendChildReferences(ref string strSegments, StepExporter db)
    {
        // Add sub-entities
        System.Collections.Generic.List<int> profilesIds = new System.Collections.Generic.List<int>();

        for( int i = 0, count = children.Count; i < count; i++ )
        {
            int objectId = CartesianPointData.Write( children[ i ].GetPoint(), db );

            profilesIds.Add( objectId );
        }

        string sc = string.Empty;
        StepValueHelper.AppendEntityReferences( profilesIds, ref sc );

        // Update main string
        strSegments += sc;
    }

    private void AppendValues(ref string c)
    {
        System.Collections.Generic.List<WeightedValue> uniqueVals = new System.Collections.Generic.List<WeightedValue>();

        // Values are expanded and then grouped into runs again before writing, so runs are rebuilt
        // with the same BuildRuns used in the constructor.
        System.Collections.Generic.List<double> slppdataC = ExpandValues();

        BuildRuns(slppdataC, ref uniqueVals);

        System.Collections.Generic.List<int> lstSegments = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<double> lstPoints = new System.Collections.Generic.List<double>();

        foreach (WeightedValue tmp in uniqueVals)
        {
            lstPoints.Add(tmp.Weight);
            lstSegments.Add(tmp.Order);
        }

        // Convert the points to strings
        string sa = string.Empty;
        StepValueHelper.AppendIntList(lstSegments, ref sa);
        string spoints = string.Empty;
        StepValueHelper.AppendDoubleList(lstPoints, ref spoints);

        // Update main string
        c += sa;
        c += StringResources.GetString(923167762) + spoints;
        c += StringResources.GetString(923167754);
    }

    private string label;

    private int ordinal;

    private System.Collections.Generic.List<double> values;

    private System.Collections.Generic.List<CartesianPointData> children;

    private System.Collections.Generic.List<int> childIds;

    private System.Collections.Generic.List<int> counts;

    private string trailer;
}
