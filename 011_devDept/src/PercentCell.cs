/// <summary>
/// Holds a placement reference and one number, set either directly by the two non-parsing
/// constructors or from argument text in stages. Reset moves Kind forward one stage per call. From
/// Unparsed it strips the text and reads a placement id and the number. From Parsed it looks the id
/// up among the entities and keeps the match only if it is a PlacementEntity. Visited becomes true
/// only once the placement is found. WriteStep needs geometry to be set, and it writes this
/// element's line after the placement has been written.
/// </summary>
internal sealed class PercentCell : Element2
{
    /// <summary>
    /// The number read from the second argument, or given to a constructor; WriteStep formats it
    /// with ToStringStep.
    /// </summary>
    internal  double offsetValue;

    /// <summary>
    /// Null until a Parsed-stage Reset finds a PlacementEntity for placementId, or set directly by
    /// the other constructors.
    /// </summary>
    internal  PlacementEntity geometry;
    /// <summary>
    /// Holds the parsed reference id, or -1 when the token after its first character is not an
    /// integer.
    /// </summary>
    private int placementId;
    /// <summary>
    /// Reset runs only the stage that Kind selects here. Starting from Unparsed, this call only
    /// parses, so the placement is linked by a later Reset, once diEntities holds it.
    /// </summary>
    internal PercentCell(int nedPoly, string sNedPoly, string strArguments, System.Collections.Generic.Dictionary<int, Element2> diEntities, ref int nLineOffset, bool exactFloat) : base(nedPoly, sNedPoly, strArguments, diEntities, ref nLineOffset, exactFloat)
    {
        placementId = -1;
        offsetValue = 0.0;
        geometry = null;
        Reset(diEntities, exactFloat);
    }

    internal PercentCell(PlacementEntity placement, double value)
    {
        geometry = placement;
        offsetValue = value;
    }

    /// <summary>
    /// Wraps the point and the two directions in a new PlacementEntity; ang is stored as
    /// offsetValue unchanged.
    /// </summary>
    public PercentCell(double[] pnt, double[] axis, double[] refDir, double ang)
    {
        geometry = new PlacementEntity(pnt, axis, refDir);
        offsetValue = ang;
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> diEntities, bool exactFloat)
    {
        Visited = false;
        string remaining;
        int markerIndex;
        string placementToken;
        string valueToken;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                remaining = Text;
                // Drops characters from the front one at a time until the marker no longer occurs,
                // which discards the text up to its last occurrence.
                markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
                while (markerIndex > -1)
                {
                    remaining = remaining.Remove(0, 1);
                    markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
                }
                // Deletes one character at each occurrence of this second marker until none is
                // left.
                markerIndex = remaining.IndexOf(StringResources.GetString(923163380));
                while (markerIndex > -1)
                {
                    remaining = remaining.Remove(markerIndex, 1);
                    markerIndex = remaining.IndexOf(StringResources.GetString(923163380));
                }
                placementToken = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref remaining, ref placementToken);
                placementToken = placementToken.Trim();
                // The first character of the reference token is dropped before parsing. An empty
                // token makes Remove(0, 1) throw ArgumentOutOfRangeException.
                placementToken = placementToken.Remove(0, 1);
                int result;
                if (int.TryParse(placementToken, out result))
                {
                    placementId = result;
                }
                else
                {
                    placementId = -1;
                }
                valueToken = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref remaining, ref valueToken);
                valueToken = valueToken.Trim();
                offsetValue = devDept.Geometry.Utility.DoubleParse(valueToken);
                Visited = false;
                // Parsed only records the id, so the next Reset call attempts the lookup.
                Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                // If Find returns nothing or an entity of another type, the as-cast gives null,
                // Kind stays Parsed, and a later call retries.
                geometry = (Element2.Find(placementId, diEntities) as PlacementEntity);
                if (geometry != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                break;
            case ParseState2.Resolved:
                Visited = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The id for this entity is obtained first, then geometry.WriteEntity runs, and only then is
    /// this line completed and written. A null geometry throws here, so the element must be
    /// resolved or built with a placement.
    /// </summary>
    internal int WriteStep(StepExporter manager)
    {
        int entityId = 0;
        if (this != null)
        {
            string line = string.Empty;
            entityId = manager.WriteEntity(StringResources.GetString(923143960), ref line);
            int placementEntityId = geometry.WriteEntity(manager);
            string arguments = string.Format(StringResources.GetString(923145686), (object)placementEntityId, (object)StepTranslator.ExtensionMethodsStep.ToStringStep(offsetValue));
            line += arguments;
            manager.GetWriter().WriteLine(line);
        }
        return entityId;
    }
    }
