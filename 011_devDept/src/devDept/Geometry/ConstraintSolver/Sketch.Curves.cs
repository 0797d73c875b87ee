using devDept.Eyeshot.Entities;

namespace devDept.Geometry.ConstraintSolver
{
    public sealed partial class Sketch
    {
        /// <summary>
        /// A spline on the control points of curve (projected on the sketch plane) that shares
        /// sharedPoint: as its first control point when atStart is true, as its last otherwise.
        /// </summary>
        public SketchSpline AddSpline(Curve curve, SketchPoint sharedPoint, bool atStart)
        {
            Point4D[] controlPoints = curve.ControlPoints;
            int shared = atStart ? 0 : controlPoints.Length - 1;
            SketchPoint[] points = new SketchPoint[controlPoints.Length];
            for (int i = 0; i < points.Length; i++)
                points[i] = i == shared ? sharedPoint : AddPoint3D(controlPoints[i].Euclid);
            return new SketchSpline(this, points);
        }
    }
}
