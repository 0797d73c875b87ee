using System;
using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The sketch's curve, transformation and constraint builders, as the editor and the modelling
    /// methods call them.
    /// </summary>
    public sealed partial class Sketch
    {
        #region Curves

        /// <summary>A circle of the given center (on the sketch plane) and radius.</summary>
        public SketchCircle AddCircle(Point2D center, double radius, bool isFixed, bool construction)
        {
            SketchCircle circle = new SketchCircle(this) { Fixed = isFixed, Construction = construction };
            circle.Center.SetPosition(center.X, center.Y);
            circle.Radius = radius;
            return circle;
        }

        /// <summary>A line between two new points on the sketch plane.</summary>
        public SketchLine AddLine(Point2D start, Point2D end, bool isFixed, bool construction)
        {
            return new SketchLine(this, NewPoint(start), NewPoint(end)) { Fixed = isFixed, Construction = construction };
        }

        /// <summary>An ellipse of the given center and radii whose axes run along majorAxis and minorAxis.</summary>
        public SketchEllipse AddEllipse(double centerX, double centerY, double radiusX, double radiusY, Vector2D majorAxis, Vector2D minorAxis)
        {
            SketchEllipse ellipse = new SketchEllipse(this);
            ellipse.Center.SetPosition(centerX, centerY);
            SetAxes(ellipse, majorAxis, minorAxis);
            ellipse.RadiusX = radiusX;
            ellipse.RadiusY = radiusY;
            return ellipse;
        }

        /// <summary>The ellipse projected on the sketch plane.</summary>
        public SketchEllipse ProjectEllipse(Ellipse ellipse)
        {
            Point2D center = SketchPlane.Project(ellipse.Center);
            return AddEllipse(center.X, center.Y, ellipse.RadiusX, ellipse.RadiusY, ProjectAxis(ellipse.Plane.AxisX), ProjectAxis(ellipse.Plane.AxisY));
        }

        /// <summary>The elliptical arc projected on the sketch plane.</summary>
        public SketchEllipse ProjectEllipticalArc(EllipticalArc arc)
        {
            Point2D center = SketchPlane.Project(arc.Center);
            SketchPoint centerPoint = new SketchPoint(this);
            centerPoint.SetPosition(center.X, center.Y);
            SketchEllipticalArc ellipticalArc = new SketchEllipticalArc(this, centerPoint, SketchPlane.Project(arc.StartPoint), SketchPlane.Project(arc.EndPoint));
            SetAxes(ellipticalArc, ProjectAxis(arc.Plane.AxisX), ProjectAxis(arc.Plane.AxisY));
            ellipticalArc.RadiusX = arc.RadiusX;
            ellipticalArc.RadiusY = arc.RadiusY;
            return ellipticalArc;
        }

        /// <summary>The direction in the coordinates of the sketch plane.</summary>
        internal Vector2D ProjectAxis(Vector3D direction)
        {
            return new Vector2D(Vector3D.Dot(direction, SketchPlane.AxisX), Vector3D.Dot(direction, SketchPlane.AxisY));
        }

        private static void SetAxes(SketchEllipse ellipse, Vector2D majorAxis, Vector2D minorAxis)
        {
            Vector2D ex = (Vector2D)majorAxis.Clone();
            Vector2D ey = (Vector2D)minorAxis.Clone();
            ex.Normalize();
            ey.Normalize();
            ellipse.basis.Ex = new ExpBasis2d.ParamVector(ex.X, ex.Y);
            ellipse.basis.Ey = new ExpBasis2d.ParamVector(ey.X, ey.Y);
        }

        #endregion

        #region Transformations

        /// <summary>Moves every curve by x and y along the sketch axes.</summary>
        public void Translate(double x, double y)
        {
            TransformBy(new Translation(x, y, 0));
        }

        /// <summary>Turns every curve by angle (radians) about center.</summary>
        public void Rotate(Point2D center, double angle)
        {
            TransformBy(new Rotation(angle, Vector3D.AxisZ, new Point3D(center.X, center.Y, 0)));
        }

        /// <summary>Scales every curve about fixedPoint.</summary>
        public void Scale(Point2D fixedPoint, double factorX, double factorY)
        {
            Point3D center = new Point3D(fixedPoint.X, fixedPoint.Y, 0);
            TransformBy(new Translation(center.X, center.Y, 0) * new Scaling(factorX, factorY, 1) * new Translation(-center.X, -center.Y, 0));
        }

        /// <summary>Mirrors every curve across the sketch's Y axis (the ZY plane).</summary>
        public void Mirror()
        {
            TransformBy(new devDept.Geometry.Mirror(Plane.YZ));
        }

        /// <summary>
        /// A mirror reverses the direction curves run in, so a point held at a parameter of its
        /// curve no longer stands where the constraint says.
        /// </summary>
        public bool NeedDeleteConstraintAfterMirror(Constraint constraint)
        {
            return constraint is PointAtConstraint;
        }

        private void TransformBy(Transformation transformation)
        {
            foreach (SketchCurve curve in GetCurves())
                curve.TransformBy(transformation);
        }


        #endregion

        #region Constraints

        /// <summary>Holds the line at its current length.</summary>
        public LengthConstraint AddConstraintLength(SketchCurve line)
        {
            return new LengthConstraint(this, (SketchLine)line);
        }

        /// <summary>Makes the line as long as value.</summary>
        public LengthConstraint AddConstraintLength(SketchCurve line, double value)
        {
            LengthConstraint constraint = AddConstraintLength(line);
            constraint.SetValue(value);
            return constraint;
        }

        /// <summary>Puts the two points at the same place.</summary>
        public CoincidentConstraint AddConstraintJoin(SketchPoint point1, SketchPoint point2)
        {
            return new CoincidentConstraint(this, point1, point2);
        }

        /// <summary>Keeps the point on the curve.</summary>
        internal PointOnConstraint AddConstraintPointOn(SketchPoint point, SketchCurve curve)
        {
            return new PointOnConstraint(this, point, curve);
        }

        public ParallelConstraint AddConstraintParallel(SketchCurve line1, SketchCurve line2)
        {
            return new ParallelConstraint(this, line1, line2);
        }

        public PerpendicularConstraint AddConstraintPerpendicular(SketchCurve line1, SketchCurve line2)
        {
            return new PerpendicularConstraint(this, line1, line2);
        }

        public EqualConstraint AddConstraintEqualRadius(SketchCircle circle1, SketchCircle circle2)
        {
            return new EqualConstraint(this, circle1, circle2);
        }

        public EqualConstraint AddConstraintEqualLength(SketchCurve curve1, SketchCurve curve2)
        {
            return new EqualConstraint(this, curve1, curve2);
        }

        /// <summary>Keeps the three points on one line.</summary>
        public CollinearPointsConstraint AddConstraintCollinear(SketchPoint point1, SketchPoint point2, SketchPoint point3)
        {
            return new CollinearPointsConstraint(this, point1, point2, point3);
        }

        /// <summary>Keeps the two lines on one line.</summary>
        public CollinearConstraint AddConstraintCollinear(SketchCurve line1, SketchCurve line2)
        {
            return new CollinearConstraint(this, line1, line2);
        }

        /// <summary>Makes the lines a regular polygon; center is the point the constraint adds in its middle.</summary>
        public PolygonConstraint AddConstraintPolygon(SketchLine[] lines, out SketchPoint center)
        {
            PolygonConstraint polygon = new PolygonConstraint(this, lines);
            center = polygon.Center;
            return polygon;
        }

        /// <summary>Holds the circle or arc at its current radius.</summary>
        public RadiusConstraint AddConstraintRadius(SketchCurve circle)
        {
            return new RadiusConstraint(this, circle);
        }

        /// <summary>Gives the circle or arc the radius value.</summary>
        public RadiusConstraint AddConstraintRadius(SketchCurve circle, double value)
        {
            RadiusConstraint constraint = AddConstraintRadius(circle);
            constraint.SetValue(value);
            return constraint;
        }

        /// <summary>Holds the circle at its current diameter.</summary>
        public DiameterConstraint AddConstraintDiameter(SketchCurve circle)
        {
            return new DiameterConstraint(this, circle);
        }

        /// <summary>Gives the circle the diameter value.</summary>
        public DiameterConstraint AddConstraintDiameter(SketchCurve circle, double value)
        {
            DiameterConstraint constraint = AddConstraintDiameter(circle);
            constraint.SetValue(value);
            return constraint;
        }

        public HorizontalConstraint AddConstraintHorizontal(SketchLine line)
        {
            return new HorizontalConstraint(this, line);
        }

        public HorizontalConstraint AddConstraintHorizontal(SketchPoint point1, SketchPoint point2)
        {
            return new HorizontalConstraint(this, point1, point2);
        }

        public VerticalConstraint AddConstraintVertical(SketchLine line)
        {
            return new VerticalConstraint(this, line);
        }

        public VerticalConstraint AddConstraintVertical(SketchPoint point1, SketchPoint point2)
        {
            return new VerticalConstraint(this, point1, point2);
        }

        /// <summary>Keeps the two curves tangent.</summary>
        internal TangentConstraint AddConstraintTangent(SketchCurve curve1, SketchCurve curve2)
        {
            return new TangentConstraint(this, curve1, curve2);
        }

        /// <summary>Keeps curve2 the mirror image of curve1 across the axis line.</summary>
        public MirrorConstraint AddMirrorConstraint(SketchCurve curve1, SketchCurve curve2, SketchLine axis)
        {
            return new MirrorConstraint(this, curve1, curve2, axis);
        }

        #endregion
    }
}
