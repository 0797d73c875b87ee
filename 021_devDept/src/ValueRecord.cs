/*
 * Holds two doubles and a CoordinateFrame named by index, parsed from text in steps by
 * ResolveState and written back as one line by WriteRecord. The parse step strips looked-up text,
 * then reads the frame index and the two numbers; the next step links the frame with lqf. The
 * second constructor sets the frame and values directly and runs no parsing.
 */
using System.Collections;
using System.Globalization;
using devDept.Geometry;

internal sealed class ValueRecord : Element2
{
    internal double valueA;
    internal double valueB;
    internal CoordinateFrame valueSource;
    private int frameIndex;

    internal ValueRecord(int id, string kind, string text, Hashtable table)
        : base(id, kind, text, table)
    {
        frameIndex = -1;

        valueA = 0;
        valueB = 0;

        valueSource = null;
        ResolveState();
    }

    internal ValueRecord(CoordinateFrame source, double a, double b)
    {
        valueSource = source;
        valueA = a;
        valueB = b;
    }

    internal override void ResolveState()
    {
        lpw = false;
        switch (lpr)
        {
            case ParseState.B_SQ:
                {
                    string line = lpv;
                    int position = line.IndexOf(StringResolver.Lookup(966134208));
                    // Characters are dropped from the front one at a time while the looked-up text
                    // still occurs, which cuts everything up to the first character of its last
                    // occurrence.
                    while (position > -1)
                    {
                        line = line.Remove(0, 1);
                        position = line.IndexOf(StringResolver.Lookup(966134208));
                    }
                    position = line.IndexOf(StringResolver.Lookup(966134232));
                    // This loop removes the first character of each occurrence of the second
                    // looked-up text, wherever it sits.
                    while (position > -1)
                    {
                        line = line.Remove(position, 1);
                        position = line.IndexOf(StringResolver.Lookup(966134232));
                    }

                    string token = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref line, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    int val;
                    if (int.TryParse(token, out val))
                    {
                        frameIndex = val;
                    }
                    else
                    {
                        // An unparsable index is stored as −1 rather than left at 0.
                        frameIndex = -1;
                    }

                    string first = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref line, ref first);
                    first = first.Trim();
                    valueA = Utility.DoubleParse(first);

                    string second = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref line, ref second);
                    second = second.Trim();
                    valueB = Utility.DoubleParse(second);

                    lpw = false;
                    lpr = ParseState.C_SQ;
                    return;
                }

            case ParseState.C_SQ:
                valueSource = lqf(frameIndex, lpx) as CoordinateFrame;
                // Without a frame the state stays at C_SQ with lpw false, so a later call retries
                // the lookup.
                if (valueSource != null)
                {
                    lpw = true;
                    lpr = ParseState.D_SQ;
                    return;
                }
                break;

            case ParseState.D_SQ:
                lpw = true;
                break;
        }
    }

    /// <summary>
    /// Needs valueSource set; WriteFrame is called before this record's line is written and its
    /// returned id is formatted into the line, both values use the invariant culture so the decimal
    /// separator does not follow the current culture, and the id from BeginRecord is returned.
    /// </summary>
    internal int WriteRecord()
    {
        string line = string.Empty;
        int id = ModelExporter.BeginRecord(StringResolver.Lookup(966217558), ref line);
        int frameId = valueSource.WriteFrame();
        string values = string.Format(StringResolver.Lookup(966217520), frameId,
            valueA.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat),
            valueB.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat));
        line += values;
        ModelExporter.GetOutput().WriteLine(line);
        return id;
    }
}
