using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class CompositeCurve
    {
        /// <inheritdoc/>
        public bool TrimBy(Point3D limit, bool flipSide)
        {
            ClosestPointTo(limit, out double t);
            return TrimAt(t, flipSide);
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
