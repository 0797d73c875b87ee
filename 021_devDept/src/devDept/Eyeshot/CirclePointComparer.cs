using System.Collections.Generic;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Defines a method to sort <see cref="PointOnCircle"/> by <see cref="PointOnCircle.Angle"/>.
    /// </summary>
    public class CirclePointComparer : IComparer<PointOnCircle>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CirclePointComparer"/> class.
        /// </summary>
        public CirclePointComparer()
        {
        }

        /// <summary>
        /// Implements an Angle comparator for <see cref="PointOnCircle"/>.
        /// </summary>
        public int Compare(PointOnCircle a, PointOnCircle b)
        {
            // Sorts ascending by angle. A NaN angle fails both tests and so compares equal to any
            // angle.
            if (a.Angle > b.Angle)
            {
                return 1;
            }
            else if (a.Angle < b.Angle)
            {
                return -1;
            }
            
            return 0;
        }
    }
}
