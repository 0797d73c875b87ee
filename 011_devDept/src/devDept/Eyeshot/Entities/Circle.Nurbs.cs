using System;
using devDept.Geometry;
using Utility = devDept.Geometry.Utility;

namespace devDept.Eyeshot.Entities
{
    public partial class Circle
    {
        /// <summary>
        /// The circle or arc as an exact rational quadratic NURBS curve over the same angular
        /// domain (the parameter between the knots is rational, not the angle itself).
        /// </summary>
        public Curve GetNurbsForm()
        {
            Interval domain = Domain;
            return CurveLength.ConicArc(plane, radius, radius, domain.t0, domain.t1);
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

        /// <inheritdoc/>
        public bool GetParamFromLength(double length, out double t)
        {
            return GetParamFromLength(length, Length(), out t);
        }

        /// <summary>
        /// The angle grows evenly with the length: t is the start angle plus length / radius.
        /// </summary>
        public bool GetParamFromLength(double length, double curveLength, out double t)
        {
            return CurveLength.ParamFromLength(this, length, curveLength, out t, l => Domain.t0 + l / radius);
        }
    }
}
