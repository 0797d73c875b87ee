using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The rule the simple curves share to turn an arc length into a parameter.
    /// </summary>
    internal static class CurveLength
    {
        /// <summary>
        /// The rule of <see cref="Curve.GetParamFromLength(double, double, out double)"/>: lengths
        /// at the start or at the full length map to the domain ends; lengths outside the curve
        /// give false with t at the start; any other length goes through toParam.
        /// </summary>
        internal static bool ParamFromLength(ICurve curve, double length, double curveLength, out double t, Func<double, double> toParam)
        {
            Interval domain = curve.Domain;
            if (Utility.AreEqual(length, 0.0, curveLength))
            {
                t = domain.Low;
                return true;
            }

            if (Utility.AreEqual(length, curveLength, curveLength))
            {
                t = domain.High;
                return true;
            }

            if (length < 0 || length > curveLength)
            {
                t = domain.Low;
                return false;
            }

            t = toParam(length);
            return true;
        }
    }
}
