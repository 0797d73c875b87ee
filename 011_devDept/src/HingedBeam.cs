using System;
using System.Collections.Generic;
using devDept.Geometry;

/// <summary>
/// STEP entity that references a placement with two radii and a flag telling which of the two
/// self-intersecting sheets is meant (the degenerate torus that ModelKind.HingedBeam names).
/// Read and written like <see cref="BeamElement"/>, with the flag as a fourth field.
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
        // An id of -1 means no placement has been parsed yet.
        placementId = -1;
        Width = 0.0;
        Depth = 0.0;
        IsHinged = false;
        Placement = null;
        Reset(_entities, _flag);
    }

    public HingedBeam(PlacementEntity _placement, double _width, double _depth, bool _isHinged)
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
                    // The leading and inner characters are dropped as BeamElement drops them.
                    string text = Text;
                    int index = text.IndexOf(StringResources.GetString(923163388));
                    while (index > -1)
                    {
                        text = text.Remove(0, 1);
                        index = text.IndexOf(StringResources.GetString(923163388));
                    }
                    index = text.IndexOf(StringResources.GetString(923163380));
                    while (index > -1)
                    {
                        text = text.Remove(index, 1);
                        index = text.IndexOf(StringResources.GetString(923163380));
                    }
                    // Fields are read in order: placement, first radius, second radius, flag.
                    string field = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref text, ref field);
                    field = field.Trim().Remove(0, 1);
                    int id;
                    placementId = int.TryParse(field, out id) ? id : -1;
                    field = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref text, ref field);
                    Width = Utility.DoubleParse(field.Trim());
                    field = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref text, ref field);
                    Depth = Utility.DoubleParse(field.Trim());
                    field = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref text, ref field);
                    IsHinged = field.Trim() == ".T.";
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

    /// <summary>
    /// Writes this entity under the keyword the reader knows it by, after numbering it; the
    /// placement is written next, so it appears earlier in the file.
    /// </summary>
    internal int WriteBeam(StepExporter _in)
    {
        string line = string.Empty;
        int id = _in.WriteEntity(StringResources.GetString(923170949) + "('',", ref line);
        int placement = Placement.WriteEntity(_in);
        line += String.Format("#{0},{1},{2},{3});", placement, StepTranslator.ExtensionMethodsStep.ToStringStep(Width), StepTranslator.ExtensionMethodsStep.ToStringStep(Depth), IsHinged ? ".T." : ".F.");
        _in.GetWriter().WriteLine(line);
        return id;
    }
}
