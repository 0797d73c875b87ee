/*
 * Element that pairs a target element, found by number, with a scale value, and writes both as one
 * exporter record. ResolveState parses and resolves the text arguments in steps: one call parses
 * the number and the scale, a later call looks up the target, and lpw reports ready only once the
 * target is found. LogToConsole then gets an id from the target according to its runtime type and
 * writes a line to ModelExporter's output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using devDept.Geometry;

internal sealed class ReferenceScale : Element2
{
    internal Element2 target;
    /// <summary>
    /// -1 means no number was parsed.
    /// </summary>
    int idName;
    internal double scale;

    public ReferenceScale(int pos, string str, string name, Hashtable htParam)
        : base(pos, str, name, htParam) {
        this.idName = -1;
        this.scale = 0.0;
        // All three entries start at -1.0; nothing in this file changes them.
        lqb = new double[3];
        this.lqb[0] = -1.0;
        this.lqb[1] = -1.0;
        this.lqb[2] = -1.0;

        // When the state is Arguments, this call only parses; the target lookup waits for a
        // further call.
        this.ResolveState();
    }

    /// <summary>
    /// Takes the target straight from the preview's model and the scale from offset, so no parsing
    /// or lookup is needed.
    /// </summary>
    public ReferenceScale(AnalysisModel dimAlongDirectionPreview, double offset)
    {
        this.target = dimAlongDirectionPreview.Model;
        this.scale = offset;
    }


    /// <summary>
    /// lpw is cleared on entry and set again only in the References and Resolved cases. A failed
    /// lookup therefore leaves it false and the state at References, ready for a retry.
    /// </summary>
    internal override void ResolveState() {
        this.lpw = false;
        ParseState eType = this.lpr;
        switch (eType) {
            case ParseState.Arguments:
                {
                    string line = this.lpv;
                    string sFindname = string.Empty;
                    int nNum = -1;
                    ValueTextHelper.SplitTopLevelComma(ref line, ref sFindname);
                    sFindname = sFindname.Trim();
                    // Drops the first character of the trimmed field before parsing. Example: " P7
                    // " becomes "P7" and then "7", so idName is 7. An empty field makes Remove
                    // throw.
                    sFindname = sFindname.Remove(0, 1);
                    if (int.TryParse(sFindname, out nNum)) {
                        this.idName = nNum;
                    } else {
                        this.idName = -1;
                    }
                    ValueTextHelper.SplitTopLevelComma(ref line, ref sFindname);
                    sFindname = sFindname.Trim();
                    // The second top-level field is the scale, parsed with Utility.DoubleParse.
                    this.scale = Utility.DoubleParse(sFindname);
                    this.lpw = false;
                    this.lpr = ParseState.References;
                    break;
                }
            case ParseState.References:
                {
                    this.target = this.lqf(this.idName, this.lpx);
                    if (this.target != null) {
                        this.lpw = true;
                        this.lpr = ParseState.Resolved;
                    }
                    break;
                }
            case ParseState.Resolved:
                {
                    this.lpw = true;
                    break;
                }
        }
    }

    /// <summary>
    /// The first matching type decides which call yields the id; a null or unlisted target leaves
    /// it at -1.
    /// </summary>
    internal int LogToConsole()
    {
        int id = -1;
        if (this.target is NurbsSurfaceSection)
        {
            id = (this.target as NurbsSurfaceSection).Write();
        }
        else if (this.target is ReferenceEntry2)
        {
            id = (this.target as ReferenceEntry2).WriteSummary();
        }
        else if (this.target is BoundaryRecord)
        {
            id = (this.target as BoundaryRecord).kfe();
        }
        else if (this.target is ShapeRecord)
        {
            id = (this.target as ShapeRecord).WriteRecord();
        }
        else if (this.target is CoordinateRecord2)
        {
            id = (this.target as CoordinateRecord2).Report();
        }
        else if (this.target is TracedValue)
        {
            id = (this.target as TracedValue).ReportValue();
        }
        else if (this.target is ValueTracker)
        {
            id = (this.target as ValueTracker).Read();
        }


        string sPre = String.Empty;
        // BeginRecord fills sPre with the record's prefix and returns the record number, which is
        // also this method's result.
        int nRes = ModelExporter.BeginRecord(StringResolver.Lookup(966213621), ref sPre);

        // The invariant culture keeps the decimal separator a dot whatever the current locale.
        string sa = string.Format(StringResolver.Lookup(966213598), id, scale.ToString(StringResolver.Lookup(966133613), System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
        sPre += sa;

        ModelExporter.GetOutput().WriteLine(sPre);
        return nRes;
    }
}
