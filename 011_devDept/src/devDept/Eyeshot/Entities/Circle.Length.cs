using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Circle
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
        /// The angle grows evenly with the length: t is the start angle plus length / radius.
        /// </summary>
        public bool GetParamFromLength(double length, double curveLength, out double t)
        {
            return CurveLength.ParamFromLength(this, length, curveLength, out t, l => Domain.t0 + l / radius);
        }
    }
}
