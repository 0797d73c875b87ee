/*
 * Links a source element to a CoordinateRecord and exports the pair as one record. The text-based
 * constructor runs the first ResolveState stage, which parses two indices from lpv; the STRINGREF
 * stage resolves them through lqf and moves to FACTORING only when both resolve. Read then writes
 * the source and the counter and emits a record built from their two ids.
 */
using System.Collections;

internal sealed class ValueTracker : Element2
{
    internal CoordinateRecord counter;
    internal Element2 source;
    private int sourceIndex;
    private int counterIndex;

    internal ValueTracker(
        int stringId, string debugStrIn, string debugStrOut,
        Hashtable table)
        : base(stringId, debugStrIn, debugStrOut, table)
    {
        counter = null;
        source = null;
        counterIndex = -1;
        sourceIndex = -1;
        ResolveState();
    }

    /// <summary>
    /// Fields are set directly here; lpv is not parsed and lpr is not changed.
    /// </summary>
    public ValueTracker(Entity2 entity, CoordinateRecord counter)
    {
        this.source = entity.Geometry;
        this.counter = counter;
    }

    internal override void ResolveState()
    {
        lpw = false;
        switch (lpr)
        {
            case ParseState.NULL:

                string str = lpv;

                // remove opening brackets
                int indexA = str.IndexOf(StringResolver.Lookup(966134208));
                // Each pass drops the first character of str while the opening marker occurs
                // anywhere in it, so text ahead of the last opening marker is dropped too.
                while (indexA > -1)
                {
                    str = str.Remove(0, 1);
                    indexA = str.IndexOf(StringResolver.Lookup(966134208));
                }

                // remove closing brackets
                indexA = str.IndexOf(StringResolver.Lookup(966134232));
                // Every closing marker is removed at its own position.
                while (indexA > -1)
                {
                    str = str.Remove(indexA, 1);
                    indexA = str.IndexOf(StringResolver.Lookup(966134232));
                }

                string cacheRes = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref str, ref cacheRes);
                cacheRes = cacheRes.Trim();
                // The first token, minus its one-character prefix, is the source index; an
                // unparseable value becomes -1.
                cacheRes = cacheRes.Remove(0, 1);
                if (!int.TryParse(cacheRes, out sourceIndex))
                {
                    sourceIndex = -1;
                }

                // The second token gives the counter index the same way.
                ValueTextHelper.SplitTopLevelComma(ref str, ref cacheRes);
                cacheRes = cacheRes.Trim();
                cacheRes = cacheRes.Remove(0, 1);
                if (!int.TryParse(cacheRes, out counterIndex))
                {
                    counterIndex = -1;
                }

                lpw = false;
                lpr = ParseState.STRINGREF;
                return;
            case ParseState.STRINGREF:
                source = lqf(sourceIndex, lpx);
                counter = lqf(counterIndex, lpx) as CoordinateRecord;

                // If either lookup fails, lpr stays at STRINGREF with lpw false.
                if (source != null && counter != null)
                {
                    lpw = true;
                    lpr = ParseState.FACTORING;
                    return;
                }
                break;
            case ParseState.FACTORING:
                lpw = true;
                break;
        }
    }

    internal int Read()
    {
        int surfaceFaceId = -1;

        // Dispatches on the source's runtime type; each branch gets the source's id through a
        // type-specific method, and a type matched by no branch leaves -1.
        if (source is RunSegmentParser)
        {
            surfaceFaceId = (source as RunSegmentParser).PrintReport();
        }
        else if (source is ImportedCurve)
        {
            surfaceFaceId = (source as ImportedCurve).Save();
        }
        else if (source is GroupLoader)
        {
            surfaceFaceId = (source as GroupLoader).Print();
        }
        else if (source is ParsedSolidItem)
        {
            surfaceFaceId = (source as ParsedSolidItem).PrintSummary();
        }
        else if (source is PairedVectorTask)
        {
            surfaceFaceId = (source as PairedVectorTask).Execute(false);
        }
        else if (source is Arc2)
        {
            surfaceFaceId = (source as Arc2).lnd();
        }
        else if (source is Cylinder)
        {
            surfaceFaceId = (source as Cylinder).gyg();
        }
        else if (source is PlaneEntity)
        {
            surfaceFaceId = (source as PlaneEntity).WriteSummary();
        }
        else if (source is ParsedDimension)
        {
            surfaceFaceId = (source as ParsedDimension).Write();
        }

        // The counter is written after the source and must be non-null here.
        int topologyFaceId = counter.WriteGeometry();

        string debugStr1 = string.Empty;
        int viTmp1 = ModelExporter.BeginRecord(StringResolver.Lookup(966214648), ref debugStr1);

        // The two ids are formatted into the record text, source id first.
        string debugStr2 = string.Format(
            StringResolver.Lookup(966214597),
            surfaceFaceId, topologyFaceId);
        debugStr1 += debugStr2;

        ModelExporter.GetOutput().WriteLine(debugStr1);

        // Returns the id BeginRecord assigned to the new record.
        return viTmp1;
    }
}
