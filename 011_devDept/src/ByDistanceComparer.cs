    /// <summary>
    /// Orders Arc2 values by RowCount, and among equal RowCount values by squared distance from the
    /// origin of the contour element indexed by that RowCount to each arc's RowBuffer. Compare only
    /// reads the contour passed to the constructor.
    /// </summary>
    internal sealed class ByDistanceComparer : System.Collections.Generic.IComparer<Arc2>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly Contour contour;


        public ByDistanceComparer(Contour contour)
        {
            this.contour = contour;
        }


        public int Zero(ByDistanceComparer other)
        {
            return 0;
        }


        /// <summary>
        /// The squared length keeps the same ordering as plain distance without taking a square
        /// root.
        /// </summary>
        public double SquaredDistance(Vector2 from, Vector2 to)
        {
            Vector2 difference = Vector2.Subtract(to, from);
            return Vector2.Dot(difference, difference);
        }


        public int Compare(Arc2 first, Arc2 second)
        {
            if (first.RowCount != second.RowCount)
            {
                if (first.RowCount < second.RowCount)
                {
                    return -1;
                }
                if (first.RowCount > second.RowCount)
                {
                    return 1;
                }
                return 0;
            }
            // This point is reached only when both RowCount values match, so one origin serves
            // both arcs, and RowCount must be a valid contour index after the int cast.
            Vector2 origin = contour[(int)first.RowCount].GetOrigin();
            double firstDistance = SquaredDistance(origin, first.RowBuffer);
            double secondDistance = SquaredDistance(origin, second.RowBuffer);
            if (firstDistance < secondDistance)
            {
                return -1;
            }
            if (firstDistance > secondDistance)
            {
                return 1;
            }
            return 0;
        }
    }
