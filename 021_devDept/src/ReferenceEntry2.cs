/*
 * Reads and writes a record that pairs a ratio with a reference to a CoordinateFrame. The
 * text-based constructor starts parsing at once. ResolveState is a state machine: it first splits
 * the raw text into a target handle and a ratio, then on a later call looks the handle up among
 * the owner's elements, and only then marks the entry valid. WriteSummary writes the target frame
 * before its own record so that the record can refer to the frame's output handle.
 */
using System;
using System.Globalization;

internal sealed class ReferenceEntry2 : Element2
{
    internal double Ratio;
    internal CoordinateFrame Target;

    private int targetHandle;

    internal ReferenceEntry2(int handle, string name, string ex, System.Collections.Hashtable ht)
        : base(handle, name, ex, ht)
    {
        targetHandle = -1;
        Ratio = 0;
        Target = null;
        ResolveState();
    }

    internal ReferenceEntry2(CoordinateFrame frame, double ratio)
    {
        this.Target = frame;
        this.Ratio = ratio;
    }

    /// <summary>
    /// Each call advances at most one state, so it must be called again after SETUP to resolve the
    /// target. isValid stays false until a CoordinateFrame is found for the handle.
    /// </summary>
    internal override void ResolveState()
    {
        isValid = false;
        string txt1;
        int in0;
        String s1val;
        String s0val;
        switch(parseState)
        {
            case ParseState.SETUP:
                txt1 = rawText;
                // Leading characters are dropped until no '(' remains, and then every ')' is
                // removed, before the comma-separated values are split off.
                in0 = txt1.IndexOf("(");
                while(in0 > -1)
                {
                    txt1 = txt1.Remove(0, 1);
                    in0 = txt1.IndexOf("(");
                }
                in0 = txt1.IndexOf(")");
                while(in0 > -1)
                {
                    txt1 = txt1.Remove(in0, 1);
                    in0 = txt1.IndexOf(")");
                }

                s1val = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref txt1, ref s1val);
                s1val = s1val.Trim();
                // The first character of the handle text is dropped before parsing. Text that is
                // not an integer leaves the handle at -1.
                s1val = s1val.Remove(0, 1);
                int inttemp;
                if(int.TryParse(s1val, out inttemp))
                    targetHandle = inttemp;
                else
                    targetHandle = -1;

                s0val = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref txt1, ref s0val);
                s0val = s0val.Trim();
                Ratio = devDept.Geometry.Utility.DoubleParse(s0val);

                isValid = false;
                parseState = ParseState.TOCHECK;
                break;
            case ParseState.TOCHECK:
                Target = FindByHandle(targetHandle, owner) as CoordinateFrame;
                if(Target != null)
                {
                    isValid = true;
                    parseState = ParseState.VALID;
                }
                break;
            case ParseState.VALID:
                isValid = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Requires Target to be set. With a written frame handle of 7 and a Ratio of 0.5, the record
    /// body is "7,(0.5);", with the ratio in round-trip invariant format. The method returns the
    /// value BeginRecord gave.
    /// </summary>
    internal int WriteSummary()
    {
        double double0 = Ratio;
        _ = Target.primaryAxis.Data;
        int translatedHandle = Target.WriteFrame();

        string sb = string.Empty;

        int r = ModelExporter.BeginRecord("SH", ref sb);
        string s = translatedHandle.ToString() + ",(" + double0.ToString("r", CultureInfo.InvariantCulture.NumberFormat) + ");";

        sb += s;
        ModelExporter.GetOutput().WriteLine(sb);
        return r;
    }
}
