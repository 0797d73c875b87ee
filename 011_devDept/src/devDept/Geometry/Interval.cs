using System;

namespace devDept.Geometry
{
    /// <summary>
    /// A closed range of parameter values [t0, t1], as a curve domain.
    /// </summary>
    [Serializable]
    public class Interval
    {
        /// <summary>Start of the range.</summary>
        public double t0;

        /// <summary>End of the range.</summary>
        public double t1;

        /// <summary>
        /// Constructor requiring the two ends.
        /// </summary>
        public Interval(double t0, double t1)
        {
            this.t0 = t0;
            this.t1 = t1;
        }

        /// <summary>The smaller end.</summary>
        public double Low => Math.Min(t0, t1);

        /// <summary>The larger end.</summary>
        public double High => Math.Max(t0, t1);

        /// <summary>The value halfway between the ends.</summary>
        public double Mid => (t0 + t1) / 2;

        /// <summary>The distance between the ends.</summary>
        public double Length => Math.Abs(t1 - t0);

        /// <summary>
        /// The value at the given fraction of the range: t0 for 0, t1 for 1.
        /// </summary>
        public double ParameterAt(double normalizedParameter)
        {
            return t0 + (t1 - t0) * normalizedParameter;
        }

        /// <summary>
        /// Tells if t lies in the range, ends included, allowing the given tolerance.
        /// </summary>
        public bool Includes(double t, double tolerance = 0)
        {
            return t >= Low - tolerance && t <= High + tolerance;
        }

        /// <summary>
        /// Tells if t lies in the range; with strict set, the ends are left out.
        /// </summary>
        public bool Includes(double t, bool strict)
        {
            return strict ? t > Low && t < High : Includes(t);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return "[" + t0 + ", " + t1 + "]";
        }
    }
}
