/*
 * Turns pointer moves into a drag of sketch curves: ApplyRigidTransformationToVertices starts it
 * for one or more curves and stores the pointer, TranslateBy sends each move as an X/Y delta from
 * the previous point, and EnsureBezierKnotsConsistency ends it.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

internal sealed class AnimationController
{
    private devDept.Geometry.Point2D lastPoint ;
    private readonly Sketch sketch ;
    internal AnimationController(Sketch sketch)
    {
        this.sketch = sketch;
    }
    internal void ApplyRigidTransformationToVertices( Point2D point ,SketchCurve[] curves )
    {
        if (curves.Length < 1)
        {
            return;
        }
        
        lastPoint = point;
        sketch.DragStart(curves);
    }
    internal void TranslateBy( Point2D point )
    {
        sketch.Drag(point.X - lastPoint.X, point.Y - lastPoint.Y);
        lastPoint = point;
    }
    internal void EnsureBezierKnotsConsistency( )
    {
        sketch.DragEnd();
    }
}
