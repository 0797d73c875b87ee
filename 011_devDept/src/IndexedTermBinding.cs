using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

internal sealed class IndexedTermBinding : Element2
{
    internal AxisPlacement _binding;

    internal Element2 _target;

    private int _targetId;

    private int _bindingId;

    internal IndexedTermBinding(int id, string type, string text, Dictionary<int, Element2> references, ref int position, bool deferred)
        : base(id, type, text, references, ref position, deferred)
    {
        _binding = null;
        _target = null;
        _bindingId = -1;
        _targetId = -1;
        Reset(references, deferred);
    }

    public IndexedTermBinding(GeometryEntry entry, AxisPlacement placement)
    {
        _target = entry.Target;
        _binding = placement;
    }

    /// <summary>
    /// Two-pass resolution. The first call parses the target and binding ids from the record text.
    /// Later calls look them up and reach Complete only once both exist, so a forward reference
    /// stays unresolved until another pass.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> references, bool deferred)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                {
                    string recordText = Text;
                    int index = recordText.IndexOf(StringResources.GetString(923163388));
                    while (index > -1)
                    {
                        recordText = recordText.Remove(0, 1);
                        index = recordText.IndexOf(StringResources.GetString(923163388));
                    }
                    index = recordText.IndexOf(StringResources.GetString(923163380));
                    while (index > -1)
                    {
                        recordText = recordText.Remove(index, 1);
                        index = recordText.IndexOf(StringResources.GetString(923163380));
                    }
                    string idText = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref recordText, ref idText);
                    idText = idText.Trim();
                    // Drops the leading reference sigil before parsing the number. An unparsable
                    // id becomes -1, which Find will not match.
                    idText = idText.Remove(0, 1);
                    if (!int.TryParse(idText, out var parsedId))
                    {
                        _targetId = -1;
                    }
                    else
                    {
                        _targetId = parsedId;
                    }
                    StepValueHelper.SplitTopLevelComma(ref recordText, ref idText);
                    idText = idText.Trim();
                    idText = idText.Remove(0, 1);
                    if (!int.TryParse(idText, out parsedId))
                    {
                        _bindingId = -1;
                    }
                    else
                    {
                        _bindingId = parsedId;
                    }
                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                }
            case ParseState2.Parsed:
                {
                    _target = Element2.Find(_targetId, references);
                    _binding = Element2.Find(_bindingId, references) as AxisPlacement;
                    if (_target != null && _binding != null)
                    {
                        Visited = true;
                        Kind = ParseState2.Resolved;
                    }
                    break;
                }
            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    /// <summary>
    /// Writes the target first so its entity id can be referenced, then the placement, then this
    /// record pointing at both. A target of an unlisted type keeps id -1.
    /// </summary>
    internal int ResolveAndReport(StepExporter exporter)
    {
        int targetId = -1;
        if (_target is SpectralSeries)
        {
            targetId = (_target as SpectralSeries).WriteEntry(exporter);
        }
        else if (_target is CurveRecord)
        {
            targetId = (_target as CurveRecord).WriteRecord(exporter);
        }
        else if (_target is EntityLoop)
        {
            targetId = (_target as EntityLoop).WriteEntry(exporter);
        }
        else if (_target is DimensionRecord)
        {
            targetId = (_target as DimensionRecord).Report(exporter);
        }
        else if (_target is FunctionCell)
        {
            targetId = (_target as FunctionCell).Export(exporter, false);
        }
        else if (_target is DirectionEntity)
        {
            targetId = (_target as DirectionEntity).WriteEntry(exporter);
        }
        else if (_target is GeometryRecord)
        {
            targetId = (_target as GeometryRecord).WriteRecord(exporter);
        }
        else if (_target is FaceEntity)
        {
            targetId = (_target as FaceEntity).WriteEntry(exporter);
        }
        else if (_target is ArrayCell)
        {
            targetId = (_target as ArrayCell).WriteDimension(exporter);
        }
        int bindingId = _binding.WriteEntity(exporter);
        string ext = string.Empty;
        int entityId = exporter.WriteEntity(StringResources.GetString(923142318), ref ext);
        string value = string.Format(StringResources.GetString(923142289), targetId, bindingId);
        ext += value;
        exporter.GetWriter().WriteLine(ext);
        return entityId;
    }
}
