/*
 * Draws a hover preview for a MirrorConstraint: a thin line between the constraint's first two
 * anchor points, colored with the sketch's hovering color and added to the viewport's temporary
 * entities.
 */
using devDept.Eyeshot.Constraints;
using devDept.Eyeshot.Entities.Interfaces;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using devDept.Geometry.Collections;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Defines a ConstraintVisual associated to a MirrorConstraint.
    /// </summary>
    public class MirrorVisualConstraint : VisualConstraint
    {
        internal MirrorVisualConstraint(IViewportInternal parent, IStackedLabel[] labels, MirrorConstraint cnstr) : base(parent, labels, cnstr)
        {
        }

        internal override void DrawPreview(SketchEntity curve)
        {
            // Indexes the first two entries of GetPoints(), so the constraint must expose at least
            // two points.
            Line l = new Line(GetPoints()[0].AnchorPoint, GetPoints()[1].AnchorPoint);
            l.Regen(new RegenParams(constraintData.parent.Entities));
            l.LineWeight = 1.0f;
            // byEntity makes the line use the weight and color set on it here.
            l.LineWeightMethod = colorMethodType.byEntity;
            l.Color = curve.Params.HoveringColor;
            l.ColorMethod = colorMethodType.byEntity;

            constraintData.parent.TempEntities.Add(l);
        }
    }
}
