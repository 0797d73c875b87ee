using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Arc
    {
        /// <summary>
        /// Extends the arc to the angle t: the end nearer to t (going round the circle) is moved
        /// onto it. Only extends: false when t lies strictly inside the domain.
        /// </summary>
        public bool ExtendAt(double t)
        {
            double turn = 2 * Math.PI;
            double tol = AngleInRadians * Utility.alsn;
            if (t > startAngle + tol && t < endAngle - tol)
                return false;

            // Angular gaps past each end, both taken in [0, 2pi).
            double afterEnd = t - endAngle;
            afterEnd -= Math.Floor(afterEnd / turn) * turn;
            double beforeStart = startAngle - t;
            beforeStart -= Math.Floor(beforeStart / turn) * turn;

            if (afterEnd <= beforeStart)
                endAngle += afterEnd;
            else
                startAngle -= beforeStart;

            UpdateBoundingBox();
            RegenMode = regenType.RegenAndCompile;
            return true;
        }
    }
}
