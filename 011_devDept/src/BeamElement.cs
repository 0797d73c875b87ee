using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Geometry;

/// <summary>
/// STEP entity that references a placement with two offsets.
/// </summary>
internal sealed class BeamElement : Element2
{
    private int referenceId;
    internal double OffsetX;
    internal double OffsetY;
    internal PlacementEntity Reference;
    internal BeamElement(int _id, string _keyword, string _body, Dictionary<int, Element2> _entities, ref int _counter, bool _flag) : base(_id, _keyword, _body, _entities, ref _counter, _flag)
    {
        // An id of -1 means no reference has been parsed yet.
        referenceId = -1;
        OffsetX = 0.0;
        OffsetY = 0.0;
        Reference = null;
        Reset(_entities, _flag);
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="BeamElement"/> class.
    /// </summary>
    /// <param name="_reference">The referenced placement.</param>
    /// <param name="_offsetX">The first offset.</param>
    /// <param name="_offsetY">The second offset.</param>
    public BeamElement(PlacementEntity _reference, double _offsetX, double _offsetY)
    {
        Reference = _reference;
        OffsetX = _offsetX;
        OffsetY = _offsetY;
    }
    /// <inheritdoc />
    internal override void Reset(Dictionary<int, Element2> _entities, bool _flag)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                {
                    string __l_sen;
                    __l_sen = Text;
                    int __l_i;
                    __l_i = __l_sen.IndexOf(StringResources.GetString(923163388));
                    // Removes the leading character, repeating while the first resource string
                    // still occurs anywhere in the text.
                    while (__l_i > -1)
                    {
                        __l_sen = __l_sen.Remove(0, 1);
                        __l_i = __l_sen.IndexOf(StringResources.GetString(923163388));
                    }
                    __l_i = __l_sen.IndexOf(StringResources.GetString(923163380));
                    // Deletes one character at each match of the second resource string until no
                    // match is left.
                    while (__l_i > -1)
                    {
                        __l_sen = __l_sen.Remove(__l_i, 1);
                        __l_i = __l_sen.IndexOf(StringResources.GetString(923163380));
                    }
                    string __l_c1;
                    __l_c1 = string.Empty;
                    // Fields are read in order: reference, first offset, second offset.
                    StepValueHelper.SplitTopLevelComma(ref __l_sen, ref __l_c1);
                    __l_c1 = __l_c1.Trim();
                    // The reference prefix character is dropped before parsing, so "#12" gives 12.
                    // An id that does not parse is stored as -1.
                    __l_c1 = __l_c1.Remove(0, 1);
                    int __l_tr;
                    if ((int.TryParse(__l_c1, out __l_tr)))
                    {
                        referenceId = __l_tr;
                    }
                    else
                    {
                        referenceId = -1;
                    }
                    string __l_this;
                    __l_this = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref __l_sen, ref __l_this);
                    __l_this = __l_this.Trim();
                    OffsetX = Utility.DoubleParse(__l_this);
                    string __p2q__;
                    __p2q__ = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref __l_sen, ref __p2q__);
                    __p2q__ = __p2q__.Trim();
                    OffsetY = Utility.DoubleParse(__p2q__);
                    Visited = false;
                    Kind = ParseState2.Parsed;
                }
                break;
            case ParseState2.Parsed:
                Reference = Find(referenceId, _entities) as PlacementEntity;
                if (Reference != null)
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
    /// Writes this entity to the specified exporter.
    /// </summary>
    /// <param name="_in">The exporter to write to.</param>
    /// <returns>The value returned by the exporter for the entity line.</returns>
    internal int WriteEntity(StepExporter _in)
    {
        int __l_i = 0;
        if (this != null)
        {
            string __l_a = string.Empty;
            // This entity's id is obtained first, then the referenced entity is written. This line
            // is emitted last, so the reference appears earlier in the file.
            __l_i = _in.WriteEntity(StringResources.GetString(923143601), ref __l_a);
            int __l_b;
            __l_b = Reference.WriteEntity(_in);
            string __l_c = String.Format(StringResources.GetString(923145643), __l_b, StepTranslator.ExtensionMethodsStep.ToStringStep(OffsetX), StepTranslator.ExtensionMethodsStep.ToStringStep(OffsetY));
            __l_a += __l_c;
            _in.GetWriter().WriteLine(__l_a);
        }
        return __l_i;
    }
}
