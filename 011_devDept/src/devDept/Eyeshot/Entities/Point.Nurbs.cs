using System;
using devDept.Geometry;
using Utility = devDept.Geometry.Utility;

namespace devDept.Eyeshot.Entities
{
    public partial class Point
    {
        /// <summary>
        /// A degree 1 NURBS curve shrunk to the point: two coincident control points over [0, 1].
        /// </summary>
        public Curve GetNurbsForm()
        {
            return new Curve(1, new double[] { 0, 0, 1, 1 }, new Point4D[] { new Point4D(_vertices[0]), new Point4D(_vertices[0]) });
        }

        /// <summary>A point can't be trimmed: always false.</summary>
        public bool TrimBy(Point3D limit, bool flipSide)
        {
            return false;
        }

        /// <inheritdoc/>
        public Point3D[] IntersectWith(ICurve other, double maxGap = 0.0, bool computeParameters = true)
        {
            return CurveIntersection.Intersect(this, other, maxGap, computeParameters);
        }

        /// <summary>Only the length 0 is on a point, at parameter 0.</summary>
        public bool GetParamFromLength(double length, out double t)
        {
            return GetParamFromLength(length, 0, out t);
        }

        /// <inheritdoc/>
        public bool GetParamFromLength(double length, double curveLength, out double t)
        {
            t = 0;
            return length == 0;
        }
    }
}
