/*
 * Makes a set of lines form a closed regular polygon around a center point. The entities are the
 * lines followed by one center point. PopulatePolygon turns the lines into start and end pairs,
 * and adds entities only when CurvesIndex() is 0. GetResiduals returns closure equations, equal
 * side lengths, equal turning angles of 2π/n and a tie between the vertex mean and the center.
 * When the last entity is not a SketchPoint, the Center getter computes a center and stores it
 * there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver {

    /// <summary>
    ///   Constraint that impose a closed polygon given by the lines.
    /// </summary>
    [Serializable]
    public
    class PolygonConstraint : Constraint {

        internal
        PolygonConstraint (Sketch sketch) : base(sketch) {

        }

        internal
        PolygonConstraint (Sketch sketch, SketchLine[] lines, SketchPoint center = null) : base(sketch) {
            // PopulatePolygon adds the lines and then a center, computing the center from the
            // vertices when none is given.
            SketchCurve[] entities = lines;
            PopulatePolygon(entities, lines.Length, center);
        }

        protected PolygonConstraint (PolygonConstraint another) : base(another) {

        }

        #region Serialization

        /// <summary>
        ///   Initializes a new instance of the <see cref = "PolygonConstraint" /> class with serialized data.
        /// </summary>
        /// <param name = "info">The <see cref = "System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the entity to be
        ///   deserialized.</param>
        /// <param name = "context">The <see cref = "System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected PolygonConstraint (SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        #endregion

        private SketchPoint[] PopulatePolygon (SketchCurve[] imput, int n, SketchPoint center) {
            // Two slots per line: index 2i holds line i's start and 2i + 1 its end.
            SketchPoint[] points = new SketchPoint[n * 2];
            // Entities are added only when CurvesIndex() is 0. Calls from GetResiduals and Center
            // also go through here; when CurvesIndex() is not 0 they only rebuild the point array.
            bool collectCurve = CurvesIndex() == 0;

            for (int i = 0; i < n; i++) {
                SketchLine line = (SketchLine) imput[i];
                if (collectCurve) {
                    this.AddEntity(line);
                }
                points[2 * i] = line.StartPoint;
                points[2 * i + 1] = line.EndPoint;
            }

            if (center == null) {
                center = PolygonCenter(points);
            }
            if (collectCurve) {
                this.AddEntity(center);
            }
            return points;
        }

        /// <summary>
        /// Averages X and Y over every entry and returns the result as a new SketchPoint. In a
        /// closed polygon each vertex appears once as a start and once as an end, so all vertices
        /// get equal weight: for a unit square the eight X entries sum to 4, giving 0.5.
        /// </summary>
        private SketchPoint PolygonCenter (SketchPoint[] points) {
            // initiai center
            SketchPoint c = new SketchPoint(GetDocument());
            foreach (SketchPoint pp in points) {
                c.X.SetValue(c.X.GetValue() + pp.X.GetValue());
                c.Y.SetValue(c.Y.GetValue() + pp.Y.GetValue());
            }
            c.X.SetValue(c.X.GetValue() / points.Length);
            c.Y.SetValue(c.Y.GetValue() / points.Length);
            return c;
        }

        public SketchPoint Center {
            get {
                // The center is expected at CurvesIndex() - 1, and the test needs the exact
                // SketchPoint type.
                SketchCurve last = GetEntity(CurvesIndex() - 1);

                if (last.GetType() == typeof (SketchPoint)) {
                    return (SketchPoint) last;
                }
                // Computes the center from the lines, stores it through the setter, then reads the
                // property again, which now finds the stored point.
                Center = PolygonCenter(PopulatePolygon(GetEntities(), CurvesIndex(), null));
                return Center;
            }
            set {
                SetEntity(CurvesIndex() - 1, value);
            }
        }

        #region Equation

        internal override IEnumerable<Scalar> GetResiduals () {
            var entities = GetEntities();
            // The last entity is the center, so it is not counted as a side.
            int sides = entities.Length-1;
            SketchPoint[] points = PopulatePolygon(entities, sides, Center);
            int len = points.Length;
            int sidesPer2 = len / 2;
            // every line ends where the next one starts
            for (int i = 1; i < len; i = i + 2) {
                // Line k's end must equal line k+1's start, and the last end wraps to point 0.
                // With four sides the pairs are (1,2), (3,4), (5,6) and (7,0).
                int iNext = i < len - 1 ? i + 1 : 0;
                yield return points[i].ToExpVector().x - points[iNext].ToExpVector().x;
                yield return points[i].ToExpVector().y - points[iNext].ToExpVector().y;
            }

            // Equality of sides repeated approach
            Scalar dir = (points[1].ToExpVector() - points[0].ToExpVector()).Magnitude();
            for (int i = 2; i < len - 4; i = i + 2) {
                Scalar diff = (points[i + 1].ToExpVector() - points[i].ToExpVector()).Magnitude() - dir;
                yield return diff;
            }

            // The exterior angle of a regular n-gon, for example π/2 for four sides.
            double ang = 2 * Math.PI / sidesPer2;
            // Pairs lines k and k+1 for k up to n-2, so the last line is not paired with the
            // first. Angles are unsigned when HasChanges is set and signed otherwise.
            for (int i = 0; i < len - 2; i = i + 2) {
                ExpVector line1 = points[i + 1].ToExpVector() - points[i].ToExpVector();
                ExpVector line2 = points[i + 3].ToExpVector() - points[i + 2].ToExpVector();
                Scalar angle = (GetDocument().HasChanges) ? VectorMath3.UnsignedAngle(line1, line2) : VectorMath3.SignedAngle(line1, line2, false);
                // they should be all equal
                Scalar diff = angle - (Scalar) ang;
                yield return diff;
            }

            // the center is the mean of the vertices
            ExpVector one = new ExpVector((Scalar) .0, (Scalar) .0, (Scalar) .0);
            // Sums only the start points, so each vertex is counted once.
            for (int i = 0; i < sidesPer2; i++) {
                SketchPoint pp = points[2 * i];
                one += pp.ToExpVector();
            }
            one = one / (Scalar) sidesPer2;
            // The center's current X and Y values are converted to Scalar.
            yield return one.x - (Scalar) Center.X.GetValue();
            yield return one.y - (Scalar) Center.Y.GetValue();
        }

        #endregion

        public override SketchItemSurrogate ConvertToSurrogate () => new PolygonConstraintSurrogate(this);

        public override object Clone () => new PolygonConstraint(this);

    }

}
