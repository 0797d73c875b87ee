/*
 * Turns absolute pointer positions into the relative moves that Sketch.Drag expects, between
 * DragStart and DragEnd.
 */
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

sealed class SketchDragger
{
    private Point2D lastPoint;
    private readonly Sketch sketch;

    internal SketchDragger(Sketch sketch)
    {
        this.sketch = sketch;
    }

    internal void BeginDrag(Point2D point, SketchCurve[] curves)
    {
        // An empty selection returns before DragStart and does not record the point.
        if (curves.Length < 1) return;

        lastPoint = point;
        sketch.DragStart(curves);
    }

    internal void UpdateDrag(Point2D point)
    {
        // Passes the step since the last point: last (1,1) and now (3,2) give Drag(2,1).
        sketch.Drag(point.X - lastPoint.X, point.Y - lastPoint.Y);
        lastPoint = point;
    }

    internal void EndDrag()
    {
        sketch.DragEnd();
    }
}
