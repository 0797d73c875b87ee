using System;
using System.Collections.Generic;
using devDept.Geometry;
using Utility = devDept.Geometry.Utility;

namespace devDept.Eyeshot.Entities
{
    public partial class LinearPath
    {
        /// <summary>
        /// The polyline as a degree 1 NURBS curve with a knot at each vertex, placed at the length
        /// run so far, so that a parameter gives the same point on both. Repeated vertices add no
        /// knot.
        /// </summary>
        public Curve GetNurbsForm()
        {
            List<Point4D> ctrlPoints = new List<Point4D> { new Point4D(_vertices[0]) };
            List<double> knots = new List<double> { 0, 0 };
            double run = 0;
            for (int i = 1; i < _vertices.Length; i++)
            {
                double len = Point3D.Distance(_vertices[i - 1], _vertices[i]);
                if (len == 0)
                    continue;

                run += len;
                ctrlPoints.Add(new Point4D(_vertices[i]));
                knots.Add(run);
            }

            if (ctrlPoints.Count == 1)
            {
                // A path shrunk to one point: two coincident control points over [0, 1].
                ctrlPoints.Add(new Point4D(_vertices[0]));
                knots.Add(1);
            }

            knots.Add(knots[knots.Count - 1]);
            return new Curve(1, knots.ToArray(), ctrlPoints.ToArray());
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
        /// The parameter of a polyline is its arc length: t is the length itself.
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
