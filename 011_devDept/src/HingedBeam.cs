using System;
using System.Collections.Generic;
using System.Globalization;
using devDept.Geometry;

/// <summary>
/// STEP entity that references a placement with two values and a flag: 021's ReferenceRecord
/// (021_devDept/src/ReferenceRecord.cs) on this part's Element2, with the same fields, parsing
/// and written line.
/// </summary>
internal sealed class HingedBeam : Element2
{
    private int placementId;
    internal double Width;
    internal double Depth;
    internal bool IsHinged;
    internal PlacementEntity Placement;

    internal HingedBeam(int _id, string _keyword, string _body, Dictionary<int, Element2> _entities, ref int _counter, bool _flag) : base(_id, _keyword, _body, _entities, ref _counter, _flag)
    {
        placementId = -1;
        Width = 0.0;
        Depth = 0.0;
        Placement = null;
        IsHinged = false;
        Reset(_entities, _flag);
    }

    /// <summary>
    /// Used when exporting. No entity table or parsed text is set here.
    /// </summary>
    internal HingedBeam(PlacementEntity _placement, double _width, double _depth, bool _isHinged)
    {
        Placement = _placement;
        Width = _width;
        Depth = _depth;
        IsHinged = _isHinged;
    }

    internal override void Reset(Dictionary<int, Element2> _entities, bool _flag)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                {
                    string tmp, key;
                    int indx;
                    string str = Text;
                    indx = str.IndexOf(StringResolver.Lookup(966134208));
                    while (indx > -1)
                    {
                        str = str.Remove(0, 1);
                        indx = str.IndexOf(StringResolver.Lookup(966134208));
                    }
                    indx = str.IndexOf(StringResolver.Lookup(966134232));
                    while (indx > -1)
                    {
                        str = str.Remove(indx, 1);
                        indx = str.IndexOf(StringResolver.Lookup(966134232));
                    }
                    key = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref str, ref key);
                    key = key.Trim();
                    // The first character of the field is a prefix; an unparsable id becomes -1.
                    key = key.Remove(0, 1);
                    int id;
                    if (int.TryParse(key, out id))
                        placementId = id;
                    else
                        placementId = -1;

                    tmp = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref str, ref tmp);
                    tmp = tmp.Trim();
                    Width = Utility.DoubleParse(tmp);

                    tmp = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref str, ref tmp);
                    tmp = tmp.Trim();
                    Depth = Utility.DoubleParse(tmp);

                    // The fourth field is compared with the same text WriteBeam writes for the
                    // flag, so the value round-trips.
                    StepValueHelper.SplitTopLevelComma(ref str, ref key);
                    key = key.Trim();
                    IsHinged = key == StringResolver.Lookup(966188656);

                    Visited = false;
                    Kind = ParseState2.Parsed;
                }
                break;
            case ParseState2.Parsed:
                Placement = Find(placementId, _entities) as PlacementEntity;
                if (Placement != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                break;
            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    internal int WriteBeam(StepExporter exporter)
    {
        int r = 0;
        if (this != null)
        {
            string flag;
            if (IsHinged)
                flag = StringResolver.Lookup(966188656);
            else
                flag = StringResolver.Lookup(966188646);

            string str = string.Empty;
            r = exporter.WriteEntity(StringResolver.Lookup(966212704), ref str);
            // The placement is written first so its id is available for this record.
            int placementRef = Placement.WriteEntity(exporter);
            string sEntity = string.Format(StringResolver.Lookup(966212678), new object[] {
                placementRef,
                Width.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat),
                Depth.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat),
                flag });
            str = str + sEntity;
            exporter.GetWriter().WriteLine(str);
        }
        return r;
    }
}
