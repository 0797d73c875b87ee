using System;
using devDept.Geometry;
using Utility = devDept.Geometry.Utility;

namespace devDept.Eyeshot.Entities
{
    public partial class CompositeCurve
    {
        /// <summary>
        /// The chain as one NURBS curve: the NURBS forms of its curves joined end to start, each
        /// over its own stretch of the composite domain.
        /// </summary>
        public Curve GetNurbsForm()
        {
            return Curve.Merge(curveList, false);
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
        /// Finds the curve of the chain holding the length, asks it for its own parameter at the
        /// rest of the length and turns that into the composite parameter.
        /// </summary>
        public bool GetParamFromLength(double length, double curveLength, out double t)
        {
            return CurveLength.ParamFromLength(this, length, curveLength, out t, ParamAtLength);
        }

        private double ParamAtLength(double length)
        {
            double start = 0;
            for (int i = 0; i < curveList.Count; i++)
            {
                double partLength = curveList[i].Length();
                if (length <= start + partLength || i == curveList.Count - 1)
                {
                    curveList[i].GetParamFromLength(Math.Min(length - start, partLength), partLength, out double local);
                    return ToComposite(i, local);
                }
                start += partLength;
            }

            return Domain.t1;
        }
    }
}
