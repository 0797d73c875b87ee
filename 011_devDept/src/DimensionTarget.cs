/*
 * Holds a label and a referenced element id read from a command node, resolves the id to a target
 * on Reset, and derives scale factors from that target. GetLinearScale multiplies the target's
 * default scale by 1, 10 or 1000, depending on the unit labels of its parent's units child.
 * GetAngularScale returns the target's default scale.
 */
using System.Collections.Generic;

internal sealed class DimensionTarget : ContainerNode
{
    internal DefaultScaleElement Target;
    internal string Label;
    private int referenceId = -1;

    internal DimensionTarget(CommandNode rawEntityStr, Dictionary<int, Element2> referIdsList, ref int resRelCount, bool bSetUp)
        : base(rawEntityStr, referIdsList, ref resRelCount, bSetUp)
    {
        Label = rawEntityStr.GetString(0);
        referenceId = rawEntityStr.GetInt(0, 0);
    }

    internal override void Reset(Dictionary<int, Element2> referIdsList, bool bSetUp)
    {
        // If the id is not found, Target keeps its previous value, which is null at first. A found
        // element of another type sets Target to null through the as cast.
        Element2 referObj = Element2.Find(referenceId, referIdsList);
        if (null != referObj) {
            Target = referObj as DefaultScaleElement;
        }
    }

    internal override bool ContainsBye()
    {
        bool b = false;
        if (Target is ReferencedSection) {
            b = true;
        }
        return b;
    }

    internal override bool ContainsAjf()
    {
        bool b = false;
        if (Target is ModuleHandleBinding) {
            b = true;
        }
        return b;
    }

    /// <summary>
    /// Returns 1 unless Target is a ReferencedSection. With no units child, or a secondary label
    /// that does not match, the default scale is returned unchanged. A default scale of 2.5 whose
    /// primary label matches neither code but whose secondary label matches gives 2500.
    /// </summary>
    internal double GetLinearScale()
    {
        double length = 1.0;
        ReferencedSection tempCurve = Target as ReferencedSection;
        if (tempCurve != null) {
            length = tempCurve.DefaultScale;
            NamedRecordEntry tempUnit = tempCurve.Parent.FindUnitsChild();
            if (tempUnit != null) {
                if (tempUnit.PrimaryLabel == StringResources.GetString(923166637) && tempUnit.SecondaryLabel == StringResources.GetString(923166623)) {
                    length = length;
                } else if (tempUnit.PrimaryLabel == StringResources.GetString(923166609) && tempUnit.SecondaryLabel == StringResources.GetString(923166623)) {
                    length = length * 10.0;
                } else if (tempUnit.SecondaryLabel == StringResources.GetString(923166623)) {
                    length = length * 1000.0;
                }
            }
        }
        return length;
    }

    internal double GetAngularScale()
    {
        double scale = 1.0;
        ModuleHandleBinding asp = Target as ModuleHandleBinding;
        if (asp != null) {
            scale = asp.DefaultScale;
            NamedRecordEntry tempUnit = asp.Parent.FindUnitsChild();
            if (tempUnit != null && tempUnit.SecondaryLabel == StringResources.GetString(923166595)) {
                scale = scale;
            }
        }
        return scale;
    }
}
