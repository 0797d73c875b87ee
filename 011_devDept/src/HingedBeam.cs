using System.Collections.Generic;
using devDept.Geometry;

/// <summary>
/// STEP entity that references a placement with two radii and a flag telling which part of the
/// shape is kept; read like <see cref="BeamElement"/>, with the flag as a fourth field.
/// </summary>
internal sealed class HingedBeam : Element2
{
    private int placementId;
    internal PlacementEntity Placement;
    internal double Width;
    internal double Depth;
    internal bool IsHinged;

    internal HingedBeam(int _id, string _keyword, string _body, Dictionary<int, Element2> _entities, ref int _counter, bool _flag) : base(_id, _keyword, _body, _entities, ref _counter, _flag)
    {
        // An id of -1 means no placement has been parsed yet.
        placementId = -1;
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
                    string text = Text;
                    int i = text.IndexOf(StringResources.GetString(923163388));
                    while (i > -1)
                    {
                        text = text.Remove(0, 1);
                        i = text.IndexOf(StringResources.GetString(923163388));
                    }
                    i = text.IndexOf(StringResources.GetString(923163380));
                    while (i > -1)
                    {
                        text = text.Remove(i, 1);
                        i = text.IndexOf(StringResources.GetString(923163380));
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
                    IsHinged = field.Trim().ToUpperInvariant() == ".T.";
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
}
