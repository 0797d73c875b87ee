using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class LinearPath
    {
        /// <inheritdoc/>
        public bool TrimBy(Point3D limit, bool flipSide)
        {
            ClosestPointTo(limit, out double t);
            return TrimAt(t, flipSide);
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
