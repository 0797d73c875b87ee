using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A Bézier segment of a sketch: its control points are sketch points, the first and last being
    /// its start and end points.
    /// </summary>
    [Serializable]
    public class SketchSpline : SketchCurve, ISketchCurve
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SketchPoint[] controlPoints;

        protected SketchSpline(SketchSpline another) : base(another)
        {
            controlPoints = another.controlPoints.Select(p => AddChild((SketchPoint)p.Clone())).ToArray();
        }

        internal SketchSpline(Sketch model, SketchPoint[] points) : base(model)
        {
            controlPoints = points.Select(AddChild).ToArray();
        }

        protected SketchSpline(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            controlPoints = (SketchPoint[])info.GetValue("controlPoints", typeof(SketchPoint[]));
        }

        /// <summary>The control points, from the start point to the end point.</summary>
        public SketchPoint[] ControlPoints => controlPoints;

        public SketchPoint StartPoint => controlPoints[0];

        public SketchPoint EndPoint => controlPoints[controlPoints.Length - 1];

        /// <summary>The point at parameter t (0 at the start, 1 at the end), by de Casteljau's steps.</summary>
        public Point3D PointAt(double t)
        {
            Point3D[] points = controlPoints.Select(p => p.Position).ToArray();
            for (int n = points.Length - 1; n > 0; n--)
                for (int i = 0; i < n; i++)
                    points[i] = points[i] + (points[i + 1] - points[i]) * t;
            return points[0];
        }

        internal override IEnumerable<SketchPoint> EnumeratePoints() => controlPoints;

        internal override ExpVector EvaluateAt(Scalar t)
        {
            return Casteljau(controlPoints.Select(p => p.ToExpVector()).ToArray(), t);
        }

        /// <summary>The derivative: the degree times the Bézier curve of the control point differences.</summary>
        internal override ExpVector TangentAt(Scalar t)
        {
            int degree = controlPoints.Length - 1;
            ExpVector[] differences = new ExpVector[degree];
            for (int i = 0; i < degree; i++)
                differences[i] = controlPoints[i + 1].ToExpVector() - controlPoints[i].ToExpVector();
            return Casteljau(differences, t) * degree;
        }

        private static ExpVector Casteljau(ExpVector[] points, Scalar t)
        {
            for (int n = points.Length - 1; n > 0; n--)
                for (int i = 0; i < n; i++)
                    points[i] = points[i] + (points[i + 1] - points[i]) * t;
            return points[0];
        }

        public override void Reverse()
        {
            Array.Reverse(controlPoints);
        }

        public override object Clone() => new SketchSpline(this);

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("controlPoints", controlPoints);
        }
    }
}
