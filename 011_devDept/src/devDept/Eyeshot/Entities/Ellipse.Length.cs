using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Ellipse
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
        /// The length is summed step by step (Simpson's rule, as in <see cref="Length"/>) up to
        /// the step holding it, which is then halved down to the parameter.
        /// </summary>
        public bool GetParamFromLength(double length, double curveLength, out double t)
        {
            return CurveLength.ParamFromLength(this, length, curveLength, out t, ParamAtLength);
        }

        private double ArcLength(double a, double b)
        {
            return (b - a) / 6 * (Derivative(a).Length + 4 * Derivative((a + b) / 2).Length + Derivative(b).Length);
        }

        private double ParamAtLength(double length)
        {
            Interval d = Domain;
            double h = d.Length / Steps;
            double done = 0;
            for (int i = 0; i < Steps; i++)
            {
                double a = d.t0 + i * h;
                double step = ArcLength(a, a + h);
                if (done + step >= length)
                {
                    double lo = a, hi = a + h;
                    for (int k = 0; k < 60 && hi - lo > 1e-15; k++)
                    {
                        double mid = (lo + hi) / 2;
                        if (done + ArcLength(a, mid) < length)
                            lo = mid;
                        else
                            hi = mid;
                    }
                    return (lo + hi) / 2;
                }
                done += step;
            }

            return d.t1;
        }
    }
}
