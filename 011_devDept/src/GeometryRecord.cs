using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class GeometryRecord : Element2
{
    public PlacementEntity Segment;

    public double Weight;

    internal GeometryRecord(int id, string keyword, string text, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool resolve) : base(id, keyword, text, elements, ref position, resolve)
    {
        Tag = null;
        Segment = null;
        segmentId = -1;
        Weight = 0.0;
        Reset(elements, resolve);
    }

    /// <summary>
    /// The middle axis is the cross product p1 × p2. p0 serves as the placement origin and radius
    /// as Weight.
    /// </summary>
    internal GeometryRecord( double[] p0, double[] p1, double[] p2, double radius )
    {
        double[] double3 = new double[ 3 ];
        double3[ 0 ] =   p1[ 1 ] * p2[ 2 ] - p1[ 2 ] * p2[ 1 ];
        double3[ 1 ] =   p1[ 2 ] * p2[ 0 ] - p1[ 0 ] * p2[ 2 ];
        double3[ 2 ] =   p1[ 0 ] * p2[ 1 ] - p1[ 1 ] * p2[ 0 ];
        Segment = new PlacementEntity( p0, double3, p1 );
        Weight = radius;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve)
    {
        Visited = false;

        switch (Kind)
        {
            case ParseState2.Unparsed:
                // Parse from the string

                string strRawData = Text;

                // Strips one leading character per occurrence of the opening delimiter, counting
                // occurrences anywhere in the text. Every occurrence of the closing delimiter is
                // then removed wherever it sits.
                int nIndex = strRawData.IndexOf(StringResources.GetString(923163388));

                while (nIndex > -1)
                {
                    strRawData = strRawData.Remove(0, 1);
                    nIndex = strRawData.IndexOf(StringResources.GetString(923163388));
                }

                nIndex = strRawData.IndexOf(StringResources.GetString(923163380));

                while (nIndex > -1)
                {
                    strRawData = strRawData.Remove(nIndex, 1);
                    nIndex = strRawData.IndexOf(StringResources.GetString(923163380));
                }

                string strPosition = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strPosition);
                strPosition = strPosition.Trim();
                // Drops the reference prefix. A non-numeric id leaves segmentId at -1, so linking
                // never finds a segment.
                strPosition = strPosition.Remove(0, 1);

                if (int.TryParse(strPosition, out int nId))
                {
                    segmentId = nId;
                }
                else
                {
                    segmentId = -1;
                }

                string strRadius = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref strRawData, ref strRadius);
                strRadius = strRadius.Trim();
                Weight = Utility.DoubleParse(strRadius);

                Visited = false;
                Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                // Link to other entities

                this.Segment = Element2.Find(segmentId, elements) as PlacementEntity;
                // While no segment is found the record stays Parsed, and linking is tried again on
                // the next pass.
                if (this.Segment != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                else
                {
                    return;
                }

            case ParseState2.Resolved:

                this.Visited = true;

                return;
        }
    }

    internal int WriteRecord(StepExporter exporter)
    {
        // The segment is written first so that its entity id exists before this line refers to it.
        int nLocalRef = Segment.WriteEntity(exporter);

        string strLine = String.Empty;

        int nId = exporter.WriteEntity(StringResources.GetString(923144681), ref strLine);

        string strEntity = String.Format(StringResources.GetString(923145686), nLocalRef,
                                            Weight.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat));

        strLine += strEntity;

        exporter.GetWriter().WriteLine(strLine);

        return nId;
    }

    string label;

    int segmentId;
}
