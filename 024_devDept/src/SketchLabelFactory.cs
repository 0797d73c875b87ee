/*
 * Turns a sketch label type into a new label object bound to the given sketch curve, for callers
 * that use ILabelFactory.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;
using System;

internal sealed class SketchLabelFactory : ILabelFactory
{
    public IStackedLabel Create(labelType type, SketchCurve sketchCurve, Constraint constraint)
    {
        // Fifteen label types have a case, and each builds a fresh label from sketchCurve alone.
        // No instance is cached or shared between calls.
        switch (type)
        {
            case labelType.Equal: 
                return new EqualLabel(sketchCurve);

            case labelType.Mirror:
                return new MirrorLabel(sketchCurve);

            case labelType.EqualRadius:
                return new EqualRadiusLabel(sketchCurve);

            case labelType.PointOn: 
                return new PointOnLabel(sketchCurve);

            case labelType.PointAt: 
                return new PointAtLabel(sketchCurve);

            case labelType.Join: 
                return new JoinLabel(sketchCurve);

            case labelType.Horizontal: 
                return new HorizontalLabel(sketchCurve);

            case labelType.Vertical: 
                return new VerticalLabel(sketchCurve);

            case labelType.Parallel: 
                return new ParallelLabel(sketchCurve);

            case labelType.Perpendicular: 
                return new PerpendicularLabel(sketchCurve);

            case labelType.Fix: 
                return new FixLabel(sketchCurve);

            case labelType.Polygon:
                return new PolygonLabel(sketchCurve);

            case labelType.Tangent: 
                return new TangentLabel(sketchCurve);

            case labelType.Collinear: 
                return new CollinearLabel(sketchCurve);

            case labelType.MidPoint: 
                return new MidPointLabel(sketchCurve);
        }

        // Any labelType value without a case here throws NotImplementedException. Its message
        // names the type, for example "SketchLabel with type=" followed by the value's name.
        throw new NotImplementedException("SketchLabel with type=" + type.ToString());
    }
}
