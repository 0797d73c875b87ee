#region Using

using devDept.Geometry;

#endregion

namespace devDept.Eyeshot
{
    /// <summary>
    /// Parameters for offsetting along the camera axes, built from two 2D points.
    /// </summary>
    public class OffsetOnCameraAxesParams : TraversalParams
    {
        /// <summary>
        /// For profile traversal parameters. Sets the first point coordinates.
        /// </summary>
        private Point2D firstPoint;

        /// <summary>
        /// For profile traversal parameters. Sets the second point coordinates.
        /// </summary>
        private Point2D secondPoint;

        /// <summary>
        /// For profile traversal parameters. Minimum allowed point Q.
        /// </summary>
        private Point2D minQ;

        /// <summary>
        /// For profile traversal parameters. Maximum allowed point Q.
        /// </summary>
        private Point2D maxQ;


        public OffsetOnCameraAxesParams(Transformation transform, Environment environment, Point2D m1, Point2D m2)
            : base(transform, environment.Blocks)
        {
            // The points are stored as given, with no copy.
            this.FirstPoint = m1;
            this.SecondPoint = m2;
            // By default the Q range is the full Point2D range, from MinValue to MaxValue.
            this.MinQ = Point2D.MinValue;
            this.MaxQ = Point2D.MaxValue;
        }


        public Point2D FirstPoint
        {
            get
            {
                return this.firstPoint;
            }
            set
            {
                this.firstPoint = value;
            }
        }
        public Point2D SecondPoint
        {
            get
            {
                return this.secondPoint;
            }
            set
            {
                this.secondPoint = value;
            }
        }
        public Point2D MinQ
        {
            get
            {
                return this.minQ;
            }
            set
            {
                this.minQ = value;
            }
        }

        public Point2D MaxQ
        {
            get
            {
                return this.maxQ;
            }
            set
            {
                this.maxQ = value;
            }
        }
    }
}
