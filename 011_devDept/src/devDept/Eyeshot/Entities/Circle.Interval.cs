using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Circle
    {
        /// <summary>
        /// Brings the ends of a sub-interval into the domain [low, high]: on a closed curve by
        /// whole periods, on an open one by clamping; ends in the wrong order are swapped. False
        /// when no interval of positive length remains.
        /// </summary>
        internal static bool ClampSubInterval(bool closed, double low, double high, double length, ref double start, ref double end)
        {
            if (closed && length > 0)
            {
                start = Wrap(start, low, high, length);
                end = Wrap(end, low, high, length);
            }
            else
            {
                start = Math.Max(low, Math.Min(high, start));
                end = Math.Max(low, Math.Min(high, end));
            }

            if (start > end)
            {
                double tmp = start;
                start = end;
                end = tmp;
            }

            return end - start > Utility.DomainTolerance * length;
        }

        private static double Wrap(double t, double low, double high, double length)
        {
            // A parameter on the domain end stays there, so that [low, high] keeps the whole curve.
            if (t >= low && t <= high)
                return t;
            t -= Math.Floor((t - low) / length) * length;
            return t;
        }
    }
}
