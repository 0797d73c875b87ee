using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Point
    {
        /// <summary>A point can't be trimmed: always false.</summary>
        public bool TrimBy(Point3D limit, bool flipSide)
        {
            return false;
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
