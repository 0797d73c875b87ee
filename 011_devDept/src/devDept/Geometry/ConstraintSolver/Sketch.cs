using System;
using System.Linq;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The building side of a sketch: curves made on its plane from plane coordinates (or from points
    /// already in the sketch, which are then shared), the ready-made shapes, and solving.
    /// </summary>
    public sealed partial class Sketch
    {
        /// <summary>An empty sketch on the given plane.</summary>
        public Sketch(Plane plane)
        {
            WorkPlane = plane;
        }

        /// <summary>The plane the sketch lies on.</summary>
        public Plane SketchPlane
        {
            get { return WorkPlane; }
            set { WorkPlane = value; }
        }

        /// <summary>The curves and points of the sketch.</summary>
        public SketchCurve[] Entities => GetCurves().ToArray();

        /// <summary>The constraints of the sketch.</summary>
        public Constraint[] Constraints => GetConstraints().ToArray();

        /// <summary>Solves the whole sketch.</summary>
        public solveFailureType Solve()
        {
            return CheckItemSolvability(null);
        }

        /// <summary>The degrees of freedom the constraints leave to the sketch.</summary>
        public int DOF()
        {
            ConstraintSystemSolver solver = new ConstraintSystemSolver();
            CollectSolveItems(solver, null, null);
            solver.Solve();
            int free;
            solver.GetRedundancy(out free);
            return free;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [NonSerialized]
        SketchCurve[] dragged;

        /// <summary>Starts dragging the given curves.</summary>
        public void DragStart(SketchCurve[] curves)
        {
            dragged = curves;
        }

        /// <summary>
        /// Moves the points of the dragged curves by (dx, dy) on the plane and solves the rest of the
        /// sketch around them, the dragged points held where they were put.
        /// </summary>
        public void Drag(double dx, double dy)
        {
            if (dragged == null)
                return;
            SketchPoint[] points = dragged.SelectMany(c => c is SketchPoint p ? new[] { p } : c.Vertices).Distinct().ToArray();
            bool[] wasFixed = points.Select(p => p.Fixed).ToArray();
            foreach (SketchPoint point in points)
            {
                point.SetPosition(point.X.GetValue() + dx, point.Y.GetValue() + dy);
                point.Fixed = true;
            }
            try
            {
                Solve();
            }
            finally
            {
                for (int i = 0; i < points.Length; i++)
                    points[i].Fixed = wasFixed[i];
            }
        }

        /// <summary>Ends the drag.</summary>
        public void DragEnd()
        {
            dragged = null;
        }

        /// <summary>Brings a curve (and its points) made elsewhere into this sketch.</summary>
        public void AddEntity(SketchCurve curve)
        {
            curve.SetDocument(this);
            AddCurve(curve);
            foreach (SketchCurve subCurve in curve.SubCurves)
            {
                subCurve.SetDocument(this);
                AddCurve(subCurve);
            }
        }

        SketchPoint NewPoint(double x, double y)
        {
            SketchPoint point = new SketchPoint(this);
            point.SetPosition(x, y);
            return point;
        }

        SketchPoint NewPoint(Point2D p) => NewPoint(p.X, p.Y);

        /// <summary>A point at the projection of p on the sketch plane.</summary>
        public SketchPoint AddPoint3D(Point3D p)
        {
            SketchPoint point = new SketchPoint(this);
            point.SetPosition(p);
            return point;
        }

        public SketchLine AddLine(SketchPoint start, Point2D end) => new SketchLine(this, start, NewPoint(end));

        public SketchLine AddLine(Point2D start, SketchPoint end) => new SketchLine(this, NewPoint(start), end);

        SketchLine AddLine(SketchPoint start, SketchPoint end) => new SketchLine(this, start, end);

        /// <summary>The counterclockwise arc about center from start to end.</summary>
        public SketchArc AddArc(Point2D center, Point2D start, Point2D end) => new SketchArc(this, NewPoint(center), NewPoint(start), NewPoint(end));

        public SketchArc AddArc(SketchPoint center, Point2D start, Point2D end) => new SketchArc(this, center, NewPoint(start), NewPoint(end));

        public SketchArc AddArc(SketchPoint center, SketchPoint start, Point2D end) => new SketchArc(this, center, start, NewPoint(end));

        public SketchArc AddArc(Point2D start, Point2D end, SketchPoint center) => new SketchArc(this, center, NewPoint(start), NewPoint(end));

        /// <summary>
        /// A closed chain through the points, each line sharing its end point with the next one's start.
        /// </summary>
        SketchLine[] AddClosedLines(Point2D[] vertices)
        {
            SketchPoint[] points = vertices.Select(NewPoint).ToArray();
            SketchLine[] lines = new SketchLine[points.Length];
            for (int i = 0; i < points.Length; i++)
                lines[i] = AddLine(points[i], points[(i + 1) % points.Length]);
            return lines;
        }

        static Point2D Polar(double x, double y, double radius, double angle)
        {
            return new Point2D(x + radius * Math.Cos(angle), y + radius * Math.Sin(angle));
        }

        /// <summary>
        /// A regular polygon of numOfVertices sides inscribed in the circle of the given radius; the first
        /// vertex is at angle. The lines are held together by a polygon constraint about the centre point.
        /// </summary>
        public SketchCurve[] AddPolygon(Point2D center, int numOfVertices, double radius, double angle, out SketchPoint centerPoint)
        {
            Point2D[] vertices = new Point2D[numOfVertices];
            for (int i = 0; i < numOfVertices; i++)
                vertices[i] = Polar(center.X, center.Y, radius, angle + 2 * Math.PI * i / numOfVertices);
            SketchLine[] lines = AddClosedLines(vertices);
            centerPoint = NewPoint(center);
            new PolygonConstraint(this, lines, centerPoint);
            return lines;
        }

        /// <summary>
        /// A rectangle of width along the direction at angle and height across it, centred at (x, y)
        /// (or with its first corner there when fromCorner is true). Opposite sides are parallel and
        /// the first two perpendicular; with lengthConstraints the first two sides keep their lengths.
        /// </summary>
        public SketchCurve[] AddRectangle(double x, double y, double width, double height, double angle, bool fromCorner, bool lengthConstraints)
        {
            Vector2D u = new Vector2D(Math.Cos(angle), Math.Sin(angle));
            Vector2D v = new Vector2D(-u.Y, u.X);
            Point2D corner = fromCorner ? new Point2D(x, y) : new Point2D(x - (u.X * width + v.X * height) / 2, y - (u.Y * width + v.Y * height) / 2);
            Point2D[] vertices =
            {
                corner,
                new Point2D(corner.X + u.X * width, corner.Y + u.Y * width),
                new Point2D(corner.X + u.X * width + v.X * height, corner.Y + u.Y * width + v.Y * height),
                new Point2D(corner.X + v.X * height, corner.Y + v.Y * height)
            };
            SketchLine[] lines = AddClosedLines(vertices);
            new ParallelConstraint(this, lines[0], lines[2]);
            new ParallelConstraint(this, lines[1], lines[3]);
            new PerpendicularConstraint(this, lines[0], lines[1]);
            if (lengthConstraints)
            {
                new LengthConstraint(this, lines[0]);
                new LengthConstraint(this, lines[1]);
            }
            return lines;
        }

        /// <summary>
        /// A straight slot centred at (x, y): two half circles of the given radius whose centres lie length
        /// apart along the direction at angle, joined by two parallel lines. The ends keep equal radii.
        /// </summary>
        public SketchCurve[] AddSlot(double x, double y, double length, double radius, double angle)
        {
            Point2D c1 = Polar(x, y, length / 2, angle + Math.PI);
            Point2D c2 = Polar(x, y, length / 2, angle);
            double side = angle + Math.PI / 2;
            SketchPoint a = NewPoint(Polar(c2.X, c2.Y, radius, side - Math.PI));
            SketchPoint b = NewPoint(Polar(c2.X, c2.Y, radius, side));
            SketchPoint c = NewPoint(Polar(c1.X, c1.Y, radius, side));
            SketchPoint d = NewPoint(Polar(c1.X, c1.Y, radius, side - Math.PI));
            SketchArc arc1 = new SketchArc(this, NewPoint(c2), a, b);
            SketchLine line1 = AddLine(b, c);
            SketchArc arc2 = new SketchArc(this, NewPoint(c1), c, d);
            SketchLine line2 = AddLine(d, a);
            new ParallelConstraint(this, line1, line2);
            new EqualConstraint(this, arc1, arc2);
            return new SketchCurve[] { arc1, line1, arc2, line2 };
        }

        /// <summary>
        /// A slot bent along the circle of the given radius about (x, y), from startAngle through
        /// deltaAngle (counterclockwise): an outer and an inner arc slotRadius off the circle, closed by
        /// two half circles of radius slotRadius.
        /// </summary>
        public SketchArc[] AddCircularSlot(double x, double y, double startAngle, double deltaAngle, double radius, double slotRadius)
        {
            double endAngle = startAngle + deltaAngle;
            SketchPoint center = NewPoint(x, y);
            SketchPoint outerStart = NewPoint(Polar(x, y, radius + slotRadius, startAngle));
            SketchPoint outerEnd = NewPoint(Polar(x, y, radius + slotRadius, endAngle));
            SketchPoint innerStart = NewPoint(Polar(x, y, radius - slotRadius, startAngle));
            SketchPoint innerEnd = NewPoint(Polar(x, y, radius - slotRadius, endAngle));
            SketchArc outer = new SketchArc(this, center, outerStart, outerEnd);
            SketchArc endCap = new SketchArc(this, NewPoint(Polar(x, y, radius, endAngle)), outerEnd, innerEnd);
            SketchArc inner = new SketchArc(this, center, innerStart, innerEnd);
            SketchArc startCap = new SketchArc(this, NewPoint(Polar(x, y, radius, startAngle)), innerStart, outerStart);
            new EqualConstraint(this, endCap, startCap);
            return new[] { outer, endCap, inner, startCap };
        }
    }
}
