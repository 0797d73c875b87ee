using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A chain of curves, each one starting where the previous one ends. The domain is the
    /// domains of the curves laid end to end, starting at 0.
    /// </summary>
    [Serializable]
    public partial class CompositeCurve : Entity, ICurve
    {
        private List<ICurve> curveList;

        /// <summary>
        /// Tolerance used to tell whether two end points meet when sorting the curves.
        /// </summary>
        private const double JoinTolerance = 1e-6;

        /// <summary>
        /// Default constructor: an empty chain.
        /// </summary>
        public CompositeCurve() : base(entityNatureType.Wire)
        {
            curveList = new List<ICurve>();
            EdgeIndex = -1;
        }

        /// <summary>
        /// Constructor requiring the curves, already in order.
        /// </summary>
        public CompositeCurve(params ICurve[] curves) : this((IEnumerable<ICurve>)curves, false)
        {
        }

        /// <summary>
        /// Constructor requiring the list of curves, already in order.
        /// </summary>
        public CompositeCurve(IEnumerable<ICurve> curves) : this(curves, false)
        {
        }

        /// <summary>
        /// Constructor requiring the list of curves. With sortAndOrient set, the curves are put
        /// in chain order and reversed where needed so that each starts at the previous end.
        /// </summary>
        public CompositeCurve(IEnumerable<ICurve> curves, bool sortAndOrient) : this()
        {
            curveList = sortAndOrient ? SortAndOrient(curves) : new List<ICurve>(curves);
            UpdateBoundingBox();
        }

        /// <summary>
        /// Copy constructor: the curves are cloned.
        /// </summary>
        public CompositeCurve(CompositeCurve another) : base(another)
        {
            curveList = new List<ICurve>();
            foreach (ICurve curve in another.curveList)
                curveList.Add((ICurve)((Entity)curve).Clone());
            EdgeIndex = another.EdgeIndex;
        }

        /// <summary>
        /// Builds the chain greedily from the first curve, appending at its end (or putting in
        /// front of its start) any curve that touches it, reversed if needed. Curves that touch
        /// nothing are left at the end in their order.
        /// </summary>
        private static List<ICurve> SortAndOrient(IEnumerable<ICurve> curves)
        {
            List<ICurve> left = new List<ICurve>(curves);
            List<ICurve> chain = new List<ICurve>();
            if (left.Count == 0)
                return chain;

            chain.Add(left[0]);
            left.RemoveAt(0);

            bool found = true;
            while (left.Count > 0 && found)
            {
                found = false;
                Point3D head = chain[0].StartPoint;
                Point3D tail = chain[chain.Count - 1].EndPoint;
                for (int i = 0; i < left.Count; i++)
                {
                    ICurve c = left[i];
                    if (Point3D.AreEqual(c.StartPoint, tail, JoinTolerance))
                        chain.Add(c);
                    else if (Point3D.AreEqual(c.EndPoint, tail, JoinTolerance))
                    {
                        c.Reverse();
                        chain.Add(c);
                    }
                    else if (Point3D.AreEqual(c.EndPoint, head, JoinTolerance))
                        chain.Insert(0, c);
                    else if (Point3D.AreEqual(c.StartPoint, head, JoinTolerance))
                    {
                        c.Reverse();
                        chain.Insert(0, c);
                    }
                    else
                        continue;

                    left.RemoveAt(i);
                    found = true;
                    break;
                }
            }

            chain.AddRange(left);
            return chain;
        }

        /// <summary>
        /// The curves of the chain.
        /// </summary>
        public List<ICurve> CurveList
        {
            get { return curveList; }
            set { curveList = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <inheritdoc/>
        public int EdgeIndex { get; set; }

        /// <inheritdoc/>
        public bool FromBooleanIntersection { get; set; }

        /// <inheritdoc/>
        public Point3D StartPoint
        {
            get { return curveList[0].StartPoint; }
        }

        /// <inheritdoc/>
        public Point3D EndPoint
        {
            get { return curveList[curveList.Count - 1].EndPoint; }
        }

        /// <inheritdoc/>
        public Vector3D StartTangent
        {
            get { return curveList[0].StartTangent; }
        }

        /// <inheritdoc/>
        public Vector3D EndTangent
        {
            get { return curveList[curveList.Count - 1].EndTangent; }
        }

        /// <inheritdoc/>
        public Interval Domain
        {
            get
            {
                double len = 0;
                foreach (ICurve c in curveList)
                    len += c.Domain.Length;
                return new Interval(0, len);
            }
        }

        /// <summary>
        /// True when the end of the last curve is the start of the first one.
        /// </summary>
        public bool IsClosed
        {
            get { return curveList.Count > 0 && Point3D.AreEqual(StartPoint, EndPoint, JoinTolerance); }
        }

        /// <summary>
        /// True when every curve of the chain is a point.
        /// </summary>
        public bool IsPoint
        {
            get { return curveList.TrueForAll(c => c.IsPoint); }
        }

        /// <summary>
        /// The index of the curve holding the parameter and that curve's own parameter.
        /// </summary>
        private int Locate(double t, out double local)
        {
            double start = 0;
            for (int i = 0; i < curveList.Count; i++)
            {
                Interval d = curveList[i].Domain;
                if (t <= start + d.Length || i == curveList.Count - 1)
                {
                    local = d.t0 + (t - start);
                    return i;
                }
                start += d.Length;
            }

            local = t;
            return -1;
        }

        /// <summary>
        /// The composite parameter of a parameter of the i-th curve.
        /// </summary>
        private double ToComposite(int index, double local)
        {
            double start = 0;
            for (int i = 0; i < index; i++)
                start += curveList[i].Domain.Length;
            return start + local - curveList[index].Domain.t0;
        }

        /// <inheritdoc/>
        public double Length()
        {
            double len = 0;
            foreach (ICurve c in curveList)
                len += c.Length();
            return len;
        }

        /// <inheritdoc/>
        public Point3D PointAt(double t)
        {
            int i = Locate(t, out double local);
            return curveList[i].PointAt(local);
        }

        /// <inheritdoc/>
        public Vector3D TangentAt(double t)
        {
            int i = Locate(t, out double local);
            return curveList[i].TangentAt(local);
        }

        /// <summary>
        /// Reverses the order of the curves and each curve.
        /// </summary>
        public void Reverse()
        {
            curveList.Reverse();
            foreach (ICurve c in curveList)
                c.Reverse();
            RegenMode = regenType.RegenAndCompile;
        }

        /// <inheritdoc/>
        public void ClosestPointTo(Point3D point, out double t)
        {
            t = 0;
            double best = double.MaxValue;
            for (int i = 0; i < curveList.Count; i++)
            {
                curveList[i].ClosestPointTo(point, out double local);
                double dist = Point3D.DistanceSquared(point, curveList[i].PointAt(local));
                if (dist < best)
                {
                    best = dist;
                    t = ToComposite(i, local);
                }
            }
        }

        /// <summary>
        /// Projects a point on the curve whose projection is the closest; false if no curve
        /// takes the point.
        /// </summary>
        public bool Project(Point3D point, out double t)
        {
            t = 0;
            bool found = false;
            double best = double.MaxValue;
            for (int i = 0; i < curveList.Count; i++)
            {
                if (!curveList[i].Project(point, out double local))
                    continue;

                double dist = Point3D.DistanceSquared(point, curveList[i].PointAt(local));
                if (dist < best)
                {
                    best = dist;
                    t = ToComposite(i, local);
                    found = true;
                }
            }
            return found;
        }

        /// <inheritdoc/>
        public bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t1 <= t0)
                return false;

            int first = Locate(t0, out double local0);
            int last = Locate(t1, out double local1);
            List<ICurve> pieces = new List<ICurve>();
            for (int i = first; i <= last; i++)
            {
                Interval d = curveList[i].Domain;
                double a = i == first ? local0 : d.t0;
                double b = i == last ? local1 : d.t1;
                if (b > a && curveList[i].SubCurve(a, b, out ICurve piece))
                    pieces.Add(piece);
            }

            if (pieces.Count == 0)
                return false;

            CompositeCurve composite = new CompositeCurve(pieces);
            composite.CopyAttributes(this);
            sub = composite;
            return true;
        }

        /// <inheritdoc/>
        public bool TrimAt(double t, bool flipSide)
        {
            Interval domain = Domain;
            if (t <= domain.t0 || t >= domain.t1)
                return false;

            if (!SubCurve(flipSide ? t : domain.t0, flipSide ? domain.t1 : t, out ICurve sub))
                return false;

            curveList = ((CompositeCurve)sub).curveList;
            UpdateBoundingBox();
            RegenMode = regenType.RegenAndCompile;
            return true;
        }

        /// <summary>
        /// Tells if all the curves lie in the plane of the first planar one.
        /// </summary>
        public bool IsPlanar(double tol, out Plane plane)
        {
            plane = null;
            foreach (ICurve c in curveList)
            {
                if (c.IsPlanar(tol, out Plane p) && !(c is Line))
                {
                    plane = p;
                    break;
                }
            }

            if (plane == null)
            {
                // Only segments: the plane comes from their end points.
                List<Point3D> points = new List<Point3D>();
                foreach (ICurve c in curveList)
                    points.Add(c.StartPoint);
                points.Add(EndPoint);
                if (!new LinearPath(points).IsPlanar(tol, out plane))
                    return false;
            }

            return IsInPlane(plane, tol);
        }

        /// <inheritdoc/>
        public bool IsInPlane(Plane plane, double tol)
        {
            foreach (ICurve c in curveList)
            {
                if (!c.IsInPlane(plane, tol))
                    return false;
            }
            return true;
        }

        /// <inheritdoc/>
        public bool SplitBy(Point3D point, out ICurve lower, out ICurve upper)
        {
            ClosestPointTo(point, out double t);
            Interval d = Domain;
            upper = null;
            return SubCurve(d.t0, t, out lower) & SubCurve(t, d.t1, out upper);
        }

        /// <summary>
        /// Linear when every curve of the chain is, and lies within tol of the segment from the
        /// chain start to its end.
        /// </summary>
        public bool IsLinear(double tol, out Segment3D line)
        {
            line = new Segment3D(StartPoint, EndPoint);
            if (line.IsPoint)
                return false;

            foreach (ICurve c in curveList)
            {
                if (c.IsPoint)
                    continue;

                if (!c.IsLinear(tol, out Segment3D part))
                    return false;

                foreach (Point3D p in new[] { part.P0, part.P1 })
                {
                    if (Point3D.Distance(p, line.PointAt(line.ClosestPointTo(p))) > tol)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The simple curves of the chain, nested composites opened up.
        /// </summary>
        public ICurve[] GetIndividualCurves()
        {
            List<ICurve> curves = new List<ICurve>();
            foreach (ICurve c in curveList)
                curves.AddRange(c.GetIndividualCurves());
            return curves.ToArray();
        }

        /// <summary>
        /// The simple curves of the chain as entities (nested composites opened up).
        /// </summary>
        public Entity[] Explode()
        {
            ICurve[] curves = GetIndividualCurves();
            Entity[] entities = new Entity[curves.Length];
            for (int i = 0; i < curves.Length; i++)
                entities[i] = (Entity)curves[i];
            return entities;
        }

        /// <summary>
        /// Transforms every curve of the chain.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            foreach (ICurve c in curveList)
                ((Entity)c).TransformBy(xform);
            base.TransformBy(xform);
        }

        /// <summary>
        /// The box holding the boxes of all the curves.
        /// </summary>
        protected override bool ComputeBoundingBox(out Point3D min, out Point3D max)
        {
            List<Point3D> corners = new List<Point3D>();
            foreach (ICurve c in curveList)
            {
                Entity ent = (Entity)c;
                ent.UpdateBoundingBox();
                corners.Add(ent.BoxMin);
                corners.Add(ent.BoxMax);
            }
            return ComputeBoundingBox(corners, out min, out max);
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new CompositeCurve(this);
        }

        /// <summary>
        /// The points where two circles lying on a plane cross, and their number (0, 1 when they
        /// touch, 2); missing points are null.
        /// </summary>
        internal static int IntersectionCircleCircle(Circle c1, Circle c2, Plane plane, out Point3D p1, out Point3D p2)
        {
            p1 = p2 = null;
            Point2D a = plane.Project(c1.Center), b = plane.Project(c2.Center);
            double r1 = c1.Radius, r2 = c2.Radius;
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double d = Math.Sqrt(dx * dx + dy * dy);

            if (d == 0 || d > r1 + r2 || d < Math.Abs(r1 - r2))
                return 0;

            // distance from a's centre to the chord, along the centre line, and half the chord
            double along = (d * d + r1 * r1 - r2 * r2) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, r1 * r1 - along * along));
            double mx = a.X + along * dx / d, my = a.Y + along * dy / d;

            p1 = plane.PointAt(mx - h * dy / d, my + h * dx / d);
            p2 = plane.PointAt(mx + h * dy / d, my - h * dx / d);
            if (h == 0)
                return 1;
            return 2;
        }
    }
}
