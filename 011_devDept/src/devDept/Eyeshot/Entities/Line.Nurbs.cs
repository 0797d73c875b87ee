using System;
using devDept.Geometry;
using Utility = devDept.Geometry.Utility;

namespace devDept.Eyeshot.Entities
{
    public partial class Line
    {
        /// <summary>
        /// The segment as a degree 1 NURBS curve whose knots run over the length, so that a
        /// parameter gives the same point on both.
        /// </summary>
        public Curve GetNurbsForm()
        {
            double len = Length();
            double high = len > 0 ? len : 1;
            return new Curve(1, new double[] { 0, 0, high, high }, new Point4D[] { new Point4D(_vertices[0]), new Point4D(_vertices[1]) });
        }

        /// <inheritdoc/>
        public bool TrimBy(Point3D limit, bool flipSide)
        {
            ClosestPointTo(limit, out double t);
            return TrimAt(t, flipSide);
        }

        /// <inheritdoc/>
        public Point3D[] IntersectWith(ICurve other, double maxGap = 0.0, bool computeParameters = true)
        {
            return CurveIntersection.Intersect(this, other, maxGap, computeParameters);
        }

        /// <summary>
        /// The parameter of a segment is its arc length: t is the length itself.
        /// </summary>
        public bool GetParamFromLength(double length, out double t)
        {
            return GetParamFromLength(length, Length(), out t);
        }

        /// <inheritdoc/>
        public bool GetParamFromLength(double length, double curveLength, out double t)
        {
            return CurveLength.ParamFromLength(this, length, curveLength, out t, l => l);
        }
    }
}
