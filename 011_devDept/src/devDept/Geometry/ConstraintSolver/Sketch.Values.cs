using System.Collections.Generic;
using System.Linq;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The sketch's points, splines and the distance and angle constraints the sketch editor dimensions.
    /// </summary>
    public partial class Sketch
    {
        /// <summary>Rows minus rank of the last solvability check: above zero the sketch is over-constrained.</summary>
        public int RankExcess => RedundantCount;

        /// <summary>Adds a point at the given sketch coordinates.</summary>
        public SketchPoint AddPoint(Point2D point)
        {
            SketchPoint sketchPoint = new SketchPoint(this);
            sketchPoint.SetPosition(point.X, point.Y);
            return sketchPoint;
        }

        /// <summary>Adds a Bézier segment through new sketch points at the given control points.</summary>
        public SketchSpline AddSpline(IEnumerable<Point2D> controlPoints)
        {
            return new SketchSpline(this, controlPoints.Select(AddPoint).ToArray());
        }

        /// <summary>Distance between two points, kept at the current distance.</summary>
        public PointsDistanceConstraint AddConstraintDistance(SketchPoint p1, SketchPoint p2)
        {
            return new PointsDistanceConstraint(this, p1, p2);
        }

        public PointsDistanceConstraint AddConstraintDistance(SketchPoint p1, SketchPoint p2, double value)
        {
            return WithValue(AddConstraintDistance(p1, p2), value);
        }

        /// <summary>Distance of a point from a line (1 until a value is given).</summary>
        public PointLineDistanceConstraint AddConstraintDistance(SketchPoint point, SketchLine line)
        {
            return new PointLineDistanceConstraint(this, point, line);
        }

        public PointLineDistanceConstraint AddConstraintDistance(SketchPoint point, SketchLine line, double value)
        {
            return WithValue(AddConstraintDistance(point, line), value);
        }

        /// <summary>Distance between two parallel lines, kept at the current one.</summary>
        public LinesDistanceConstraint AddConstraintDistance(SketchLine line1, SketchLine line2)
        {
            return new LinesDistanceConstraint(this, line1, line2);
        }

        public LinesDistanceConstraint AddConstraintDistance(SketchLine line1, SketchLine line2, double value)
        {
            return WithValue(AddConstraintDistance(line1, line2), value);
        }

        /// <summary>Horizontal distance between two points, kept at the current one.</summary>
        public HorizontalPointsDistanceConstraint AddHorizontalConstraintDistance(SketchPoint p1, SketchPoint p2)
        {
            return new HorizontalPointsDistanceConstraint(this, p1, p2);
        }

        public HorizontalPointsDistanceConstraint AddHorizontalConstraintDistance(SketchPoint p1, SketchPoint p2, double value)
        {
            return WithValue(AddHorizontalConstraintDistance(p1, p2), value);
        }

        /// <summary>Vertical distance between two points, kept at the current one.</summary>
        public VerticalPointsDistanceConstraint AddVerticalConstraintDistance(SketchPoint p1, SketchPoint p2)
        {
            return new VerticalPointsDistanceConstraint(this, p1, p2);
        }

        public VerticalPointsDistanceConstraint AddVerticalConstraintDistance(SketchPoint p1, SketchPoint p2, double value)
        {
            return WithValue(AddVerticalConstraintDistance(p1, p2), value);
        }

        /// <summary>Distance between the rims of two concentric circles, kept at the current one.</summary>
        public ConcentricCirclesDistanceConstraint AddConstraintConcentricDistance(SketchCircle c1, SketchCircle c2)
        {
            return new ConcentricCirclesDistanceConstraint(this, c1, c2);
        }

        /// <summary>Keeps the point on the curve at the given parameter.</summary>
        public PointAtConstraint AddConstraintPointAt(SketchPoint point, SketchCurve curve, double value)
        {
            return new PointAtConstraint(this, point, curve, value);
        }

        /// <summary>Keeps the point at the middle of the curve.</summary>
        public MidPointConstraint AddConstraintMidPoint(SketchPoint point, SketchCurve curve)
        {
            return new MidPointConstraint(this, point, curve);
        }

        /// <summary>Angle at the middle point from the first point to the third, kept at the current one.</summary>
        public AngleConstraint AddConstraintAngle(SketchPoint p1, SketchPoint center, SketchPoint p3)
        {
            return new AngleConstraint(this, new SketchCurve[] { p1, center, p3 });
        }

        public AngleConstraint AddConstraintAngle(SketchPoint p1, SketchPoint center, SketchPoint p3, double value)
        {
            return WithValue(AddConstraintAngle(p1, center, p3), value);
        }

        /// <summary>Sweep angle of an arc.</summary>
        public AngleConstraint AddConstraintAngle(SketchArc arc)
        {
            return new AngleConstraint(this, arc);
        }

        public AngleConstraint AddConstraintAngle(SketchArc arc, double value)
        {
            return WithValue(AddConstraintAngle(arc), value);
        }

        /// <summary>
        /// Angle between two lines, in the one of the four angles they make that holds quadrantPoint (sketch
        /// coordinates), kept at the current one.
        /// </summary>
        public AngleConstraint AddConstraintAngle(SketchLine line1, SketchLine line2, Point2D quadrantPoint)
        {
            AngleConstraint constraint = new AngleConstraint(this, line1, line2);
            // The legs run from the lines' crossing along the senses of the lines whose combination
            // holds quadrantPoint (its coordinates in the lines' directions). Reversing both legs
            // gives the same angle, so only whether the two senses agree matters: when they do,
            // the constraint measures the supplementary angle.
            Point2D s1 = line1.StartPoint.PlanePosition, e1 = line1.EndPoint.PlanePosition;
            Point2D s2 = line2.StartPoint.PlanePosition, e2 = line2.EndPoint.PlanePosition;
            double d1x = e1.X - s1.X, d1y = e1.Y - s1.Y, d2x = e2.X - s2.X, d2y = e2.Y - s2.Y;
            double cross = d1x * d2y - d1y * d2x;
            double qx = quadrantPoint.X - s1.X, qy = quadrantPoint.Y - s1.Y;
            bool sense1, sense2;
            if (cross != 0)
            {
                double t = ((s2.X - s1.X) * d2y - (s2.Y - s1.Y) * d2x) / cross;
                qx -= t * d1x;
                qy -= t * d1y;
                sense1 = (qx * d2y - qy * d2x) / cross > 0;
                sense2 = (d1x * qy - d1y * qx) / cross > 0;
            }
            else
            {
                sense1 = d1x * qx + d1y * qy > 0;
                sense2 = d2x * qx + d2y * qy > 0;
            }
            constraint.SetSupplementary(sense1 == sense2);
            constraint.SetCurrentValue();
            return constraint;
        }

        public AngleConstraint AddConstraintAngle(SketchLine line1, SketchLine line2, Point2D quadrantPoint, double value)
        {
            return WithValue(AddConstraintAngle(line1, line2, quadrantPoint), value);
        }

        private static T WithValue<T>(T constraint, double value) where T : ValueConstraint
        {
            constraint.SetValue(value);
            return constraint;
        }
    }
}
