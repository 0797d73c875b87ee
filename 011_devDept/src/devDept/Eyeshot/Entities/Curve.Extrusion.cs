/*
 * Extends the curve class with offsetting, sampling, shape tests and the building of extrusions,
 * revolutions and sweeps. Offset pieces are closed by corner lines or arcs, and a planar curve
 * plus its offset becomes a region. Linearity and planarity are judged from the Euclid form of the
 * Point4D entries in acdr; IsPlanar calls IsLinear first, and OffsetToRegion needs IsPlanar to
 * succeed before it can offset. The revolve, sweep and plain extrude overloads only normalize
 * their arguments and forward them to Brep, Surface or solid builders. A drafted ExtrudeAsBrep
 * instead builds a one-face Brep by hand from a base curve and its translated offset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
    public partial class Curve : NurbsBase, ICurve, ICloneable
    {
        /// <summary>
        /// Fills the gap between the end of first and the start of second; a gap within tolerance
        /// gives an empty list. Sharp mode extends both end tangents to their meeting point and
        /// returns two lines. It also appends to regions a closed quad of those lines plus the legs
        /// back to center, and stores that region's index in each line's EntityData. Round mode
        /// returns one arc about center of radius |distance|.
        /// </summary>
        internal List<ICurve> BuildJoinCurves(ICurve first, ICurve second, Point3D center, double distance, Vector3D normal, bool sharp, double tolerance, List<Region> regions)
        {
            List<ICurve> result = new List<ICurve>();

            if (sharp)
            {
                if (Point3D.DistanceSquared(first.EndPoint, second.StartPoint) > tolerance * tolerance)
                {
                    Segment3D firstTangent = new Segment3D(first.EndPoint, first.EndPoint + first.EndTangent);
                    Segment3D secondTangent = new Segment3D(second.StartPoint, second.StartPoint + second.StartTangent);

                    // Corner lines are added only when the tangents meet and the meeting point
                    // lies ahead of first's end (firstParam above 0) or behind second's start
                    // (secondParam below 0); otherwise nothing is returned.
                    if (Segment3D.Intersection(firstTangent, secondTangent, true, out Point3D firstPoint, out Point3D secondPoint, out double firstParam, out double secondParam) && (firstParam > 0d || secondParam < 0d))
                    {
                        Line firstLine = new Line(first.EndPoint, firstPoint);
                        Line secondLine = new Line(secondPoint, second.StartPoint);

                        regions.Add(new Region((ICurve)new CompositeCurve(new ICurve[] { firstLine, secondLine, new Line(secondLine.EndPoint, center), new Line(center, firstLine.StartPoint) })));

                        // regions.Count - 1 is the index of the quad just added, so each corner
                        // line can be traced back to its region.
                        firstLine.EntityData = regions.Count - 1;
                        result.Add(firstLine);
                        secondLine.EntityData = regions.Count - 1;
                        result.Add(secondLine);
                    }
                }
            }
            else
            {
                Arc arc = null;

                if (Point3D.DistanceSquared(first.EndPoint, second.StartPoint) > tolerance * tolerance)
                {
                    // The arc's plane has its X axis from center toward first's end and its Y axis
                    // as radial × normal, so angle 0 is first's end and the signed angle runs with
                    // the normal.
                    Vector3D radial = new Vector3D(center, first.EndPoint);
                    Plane plane = new Plane(center, radial, Vector3D.Cross(radial, normal));
                    Point2D startProjected = plane.Project(first.EndPoint);
                    Point2D endProjected = plane.Project(second.StartPoint);
                    // Example: center at the origin, first ends at (1,0,0), second starts at
                    // (0,1,0) and normal is +Z. The projections are (1,0) and (0,-1), giving an
                    // angle of -π/2, because the Y axis points along -Y world.
                    double angle = Vector2D.SignedAngleBetween(startProjected.AsVector, endProjected.AsVector);

                    arc = new Arc(plane, plane.Origin, Math.Abs(distance), 0d, angle);

                    // At a half turn the sign of the angle is ambiguous, so the other direction is
                    // tried when IsSegmentRedundant rejects the first choice.
                    if (Math.Abs(Math.Abs(angle) - Math.PI) < 1e-12 && !IsSegmentRedundant(arc, distance, normal, Array.Empty<Region>()))
                    {
                        arc = new Arc(plane, plane.Origin, Math.Abs(distance), 0d, -angle);
                    }
                }

                if (arc != null)
                {
                    result.Add(arc);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when the curve is not planar. Otherwise the curve and its first offset
        /// piece, offset in the plane's normal direction, become the boundary of a region.
        /// </summary>
        public Region OffsetToRegion(double amount, bool sharp)
        {
            if (IsPlanar(Utility.also, out Plane plane))
            {
                ICurve offset = Offset(amount, plane.AxisZ, sharp)?[0];
                ICurve copy = (ICurve)Clone();

                // One of the two curves is reversed so they run opposite ways around the region:
                // the copy for a positive amount, the offset otherwise.
                if (amount > 0d)
                {
                    copy.Reverse();
                }
                else
                {
                    offset.Reverse();
                }

                // A closed curve and its offset are passed as two separate loops; only the open
                // case joins them into one boundary and copies this curve's attributes.
                if (IsClosed)
                {
                    return new Region((IList<ICurve>)new ICurve[] { copy, offset }, plane);
                }

                // The two connecting lines join offset end to copy start and copy end to offset
                // start, so startLine, copy, endLine and offset form one chain that closes on
                // itself.
                Line startLine = new Line(offset.EndPoint, copy.StartPoint);
                Line endLine = new Line(copy.EndPoint, offset.StartPoint);

                Region region = new Region((ICurve)new CompositeCurve((IEnumerable<ICurve>)new ICurve[] { startLine, copy, endLine, offset }, false), plane, false);
                region.CopyAttributes(this);

                return region;
            }

            return null;
        }

        public Point3D[] GetPointsByLength(double length)
        {
            // Any length below 1e-12, including zero and negatives, yields an empty array rather
            // than a division by a tiny step.
            if (length < 1e-12)
            {
                return new Point3D[0];
            }

            return SamplePointsByLength(this, length);
        }

        /// <summary>
        /// Splits the curve into count pieces of equal arc length and returns count + 1 points. For
        /// Curve instances each point is a PointTangent carrying the first derivative; other curves
        /// give plain points.
        /// </summary>
        internal static Point3D[] SamplePointsByLength(ICurve curve, double length)
        {
            double totalLength = curve.Length();
            double ratio = totalLength / length;
            double param;

            int ceiling = (int)Math.Ceiling(ratio);
            int truncated = (int)Math.Truncate(ratio);
            // Chooses how many pieces to use. Example: a length of 10 and a step of 3 give a ratio
            // of 3.333. The remainder is dropped (3 pieces) when 0.333 is below length ×
            // Utility.alsn; otherwise it rounds up to 4 pieces, so points fall every 2.5.
            int count = ratio - truncated < length * Utility.alsn ? truncated : ceiling;

            // A closed curve with fewer than 3 pieces still returns four points, at the start, one
            // third, two thirds and the end of its length, so the result is never a degenerate
            // back-and-forth pair.
            if (curve.IsClosed && count < 3)
            {
                double third = totalLength / 3d;
                curve.GetParamFromLength(third, out param);
                Point3D firstPoint = curve.PointAt(param);
                curve.GetParamFromLength(third * 2d, out param);
                Point3D secondPoint = curve.PointAt(param);

                return new Point3D[] { curve.StartPoint, firstPoint, secondPoint, curve.EndPoint };
            }

            // An open curve shorter than about one step returns just its two ends.
            if (count < 2)
            {
                return new Point3D[] { curve.StartPoint, curve.EndPoint };
            }

            Point3D[] points = new Point3D[count + 1];
            // The step is total length divided by count, so the spacing equals length only when
            // the ratio is a whole number; otherwise it shrinks or grows to fit evenly.
            double step = totalLength / count;

            if (curve is Curve nurbs)
            {
                Vector3D[] derivatives = nurbs.Evaluate(curve.Domain.Low, 1);
                points[0] = new PointTangent(derivatives[0].X, derivatives[0].Y, derivatives[0].Z, derivatives[1].X, derivatives[1].Y, derivatives[1].Z);
            }
            else
            {
                points[0] = curve.PointAt(curve.Domain.Low);
            }

            for (int i = 1; i < count + 1; i++)
            {
                curve.GetParamFromLength(i * step, out param);

                if (curve is Curve sampled)
                {
                    Vector3D[] derivatives = sampled.Evaluate(param, 1);
                    points[i] = new PointTangent(derivatives[0].X, derivatives[0].Y, derivatives[0].Z, derivatives[1].X, derivatives[1].Y, derivatives[1].Z);
                }
                else
                {
                    points[i] = curve.PointAt(param);
                }
            }

            return points;
        }

        public Point3D[] GetPointsByLengthPerSegment(double length)
        {
            return GetPointsByLength(length);
        }

        public void GetTightBBox(out Point3D boxMin, out Point3D boxMax)
        {
            // When adkc equals 1 the box of the acdr points is returned directly; otherwise the
            // box is built from the curve's pieces.
            if (adkc == 1)
            {
                ControlBoundingBox(out boxMin, out boxMax);
                return;
            }

            ComputeBoundingBoxFromPieces(out boxMin, out boxMax);
        }

        /// <summary>
        /// Returns true when every acdr point lies within tol of the line through the longest
        /// consecutive pair. The returned segment always runs from StartPoint to EndPoint, not
        /// along that longest pair.
        /// </summary>
        public bool IsLinear(double tol, out Segment3D line)
        {
            // With exactly two entries the curve is accepted as linear at once, without a
            // tolerance check.
            if (acdr.Length == 2)
            {
                line = new Segment3D(acdr[0].Euclid, acdr[1].Euclid);
                return true;
            }

            int pointCount = acdr.Length;
            line = null;

            if (IsClosed || pointCount < 2)
            {
                return false;
            }

            // A non-positive tolerance is replaced by 1e-12, so a zero tol still allows rounding
            // noise.
            if (tol <= 0d)
            {
                tol = 1e-12;
            }

            double maxLengthSquared = double.MinValue;
            Segment3D longest = null;

            for (int i = 0; i < ControlPointCount() - 1; i++)
            {
                Segment3D segment = new Segment3D(acdr[i].Euclid, acdr[i + 1].Euclid);
                double lengthSquared = segment.LengthSquared;

                if (lengthSquared > maxLengthSquared)
                {
                    longest = segment;
                    maxLengthSquared = lengthSquared;
                }
            }

            if (longest != null)
            {
                // If even the longest pair has zero length, all points coincide and there is no
                // direction to test against.
                if (longest.IsPoint)
                {
                    return false;
                }

                double tolSquared = tol * tol;

                foreach (Point4D controlPoint in acdr)
                {
                    Point3D point = controlPoint.Euclid;
                    // Each point is compared with the point at its projected parameter on the
                    // longest segment; squared distances avoid a square root.
                    double t = longest.Project(point);

                    if (Point3D.DistanceSquared(point, longest.PointAt(t)) > tolSquared)
                    {
                        return false;
                    }
                }
            }

            line = new Segment3D(StartPoint, EndPoint);
            return true;
        }

        /// <summary>
        /// A linear curve gets a plane through its two ends. Otherwise a plane is fitted through
        /// the start and the two acdr points spanning the largest triangle with it. That plane is
        /// turned so its X axis follows the start tangent, then confirmed with IsInPlane.
        /// </summary>
        public bool IsPlanar(double tol, out Plane plane)
        {
            plane = null;
            bool planar = false;

            Interval domain = Domain;
            EvaluateTangent(domain.Low, out Point3D start, out Vector3D tangent);

            if (IsLinear(tol, out Segment3D segment))
            {
                Line line = new Line(start, EndPoint);

                // If the line rejects tol, it is retried with zero so a plane is still produced;
                // the result is planar either way.
                if (!line.IsPlanar(tol, out plane))
                {
                    line.IsPlanar(0d, out plane);
                }

                planar = true;
            }
            else if (ControlPointCount() >= 3)
            {
                Point3D firstPoint = start;
                Point3D secondPoint = start;
                double maxArea = 0d;

                // The pair search is quadratic, so indices are strided by count / 64 (minimum 1).
                // With 200 entries the stride is 3, keeping the search to roughly 64 indices per
                // loop.
                int step = ControlPointCount() / 64;

                if (step < 1)
                {
                    step = 1;
                }

                int i = 1;

                while (i < ControlPointCount())
                {
                    Point3D pointI = acdr[i].Euclid;
                    int j = i + step;

                    while (j < ControlPointCount())
                    {
                        Point3D pointJ = acdr[j].Euclid;
                        // The cross product length is twice the triangle area formed with start;
                        // the largest one gives the best-conditioned plane.
                        double area = Vector3D.Cross(Vector3D.Subtract(pointI, start), Vector3D.Subtract(pointJ, start)).Length;

                        if (area > maxArea)
                        {
                            maxArea = area;
                            firstPoint = pointI;
                            secondPoint = pointJ;
                        }

                        j += step;
                    }

                    i += step;
                }

                Plane candidate = new Plane();

                // When the three points are collinear no plane is created, and the curve is
                // reported as not planar.
                if (candidate.CreateFromPoints(start, firstPoint, secondPoint))
                {
                    // Projects the start tangent onto the plane's axes to get its in-plane
                    // direction.
                    Vector2D direction = new Vector2D(tangent * candidate.AxisX, tangent * candidate.AxisY);

                    if (direction.Normalize())
                    {
                        // Components within the small threshold are snapped so a tangent almost on
                        // an axis maps exactly onto it, with no tiny skew.
                        if (Math.Abs(direction.Y) <= 1.490116119385e-08)
                        {
                            direction.X = direction.X >= 0d ? 1d : -1d;
                            direction.Y = 0d;
                        }
                        else if (Math.Abs(direction.X) <= 1.490116119385e-08)
                        {
                            direction.Y = direction.Y >= 0d ? 1d : -1d;
                            direction.X = 0d;
                        }

                        Vector3D xAxis = candidate.AxisX;
                        Vector3D yAxis = candidate.AxisY;
                        // Rotates both axes inside the plane by the tangent direction: newX = x·X
                        // + y·Y and newY = x·Y − y·X, keeping them orthonormal and the normal
                        // unchanged.
                        Vector3D newXAxis = direction.X * xAxis + direction.Y * yAxis;
                        Vector3D newYAxis = direction.X * yAxis - direction.Y * xAxis;

                        candidate = new Plane(candidate.Origin, newXAxis, newYAxis);
                    }

                    planar = IsInPlane(candidate, tol);

                    if (planar)
                    {
                        if (!IsClosed)
                        {
                            plane = candidate;
                        }
                        else
                        {
                            // For closed curves the plane is flipped when the loop runs clockwise
                            // in it, so the returned plane sees the loop as not clockwise.
                            if (Utility.IsLoopClockwise(this, candidate))
                            {
                                candidate.Flip();
                            }

                            plane = candidate;
                        }
                    }
                }
            }

            return planar;
        }

        public bool IsInPlane(Plane plane, double tol)
        {
            // An invalid curve fails immediately; otherwise each acdr point's absolute distance to
            // the plane must not exceed tol, and the loop stops at the first that does.
            bool inPlane = IsValid(null);

            for (int i = 0; inPlane && i < ControlPointCount(); i++)
            {
                Point3D point = acdr[i].Euclid;

                if (Math.Abs(plane.DistanceTo(point)) > tol)
                {
                    inPlane = false;
                    break;
                }
            }

            return inPlane;
        }

        internal int GetSpanCount()
        {
            return KnotVectorExtender.SpanCount(adkd, adkc, ControlPointCount());
        }

        internal int GetMultiplicity(int index)
        {
            return KnotVectorExtender.Multiplicity(adkd, index);
        }

        public override Size3D ControlBoundingBox()
        {
            Utility.ControlPointsBox(acdr, ControlPointCount(), out Point3D min, out Point3D max);
            return new Size3D(min, max);
        }

        public override void ControlBoundingBox(out Point3D min, out Point3D max)
        {
            Utility.ControlPointsBox(acdr, ControlPointCount(), out min, out max);
        }

        /// <summary>
        /// Sums the distances between consecutive acdr points in Euclid form. Example: (0,0,0),
        /// (3,0,0), (3,4,0) give 3 + 4 = 7.
        /// </summary>
        public double ControlLength()
        {
            double total = 0d;
            double[] lengths = new double[ControlPointCount() - 1];

            for (int i = 0; i < ControlPointCount() - 1; i++)
            {
                lengths[i] = Point3D.Distance(acdr[i].Euclid, acdr[i + 1].Euclid);
                total += lengths[i];
            }

            return total;
        }

        /// <summary>
        /// Sums squared distances between consecutive points, not the square of ControlLength: the
        /// same three points give 9 + 16 = 25, not 49.
        /// </summary>
        public double ControlLengthSquared()
        {
            double total = 0d;
            double[] lengths = new double[ControlPointCount() - 1];

            for (int i = 0; i < ControlPointCount() - 1; i++)
            {
                lengths[i] = Point3D.DistanceSquared(acdr[i].Euclid, acdr[i + 1].Euclid);
                total += lengths[i];
            }

            return total;
        }

        public override EntitySurrogate ConvertToSurrogate()
        {
            return new CurveSurrogate(this);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // The base entity data is written first, then adkd, adkc and acdr, each under a key
            // taken from StringResources.
            base.GetObjectData(info, ctxt);
            info.AddValue(StringResources.GetString(923174526), adkd);
            info.AddValue(StringResources.GetString(923174508), adkc);
            info.AddValue(StringResources.GetString(923174495), acdr);
        }

        public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
        {
            // Outside RegenAndCompile mode the cached BoxMin and BoxMax are returned as they
            // stand.
            if (RegenMode != regenType.RegenAndCompile)
            {
                return new Point3D[] { BoxMin, BoxMax };
            }

            // Samples four curve points: start, one third and two thirds of the parameter domain,
            // and end. Curve parts between them may lie outside their box.
            return new Point3D[] { StartPoint, Evaluate(Domain.Low + Domain.Length / 3d), Evaluate(Domain.Low + 2d * Domain.Length / 3d), EndPoint };
        }

        /// <summary>
        /// Copies the shape fields and flags into a new TrimCurve. The adkd and acdr arrays are
        /// assigned by reference, so both objects share them, while _vertices is cloned point by
        /// point. This curve's geometricalAttributesDirty is also cleared.
        /// </summary>
        public TrimCurve GetTrimCurve()
        {
            TrimCurve trimCurve = new TrimCurve();
            trimCurve.adkc = adkc;
            trimCurve.adkd = adkd;
            trimCurve.acdr = acdr;
            trimCurve.IsFlaggedForRegen = IsFlaggedForRegen;
            trimCurve.adki = adki;
            trimCurve.HasRationalWeights = HasRationalWeights;
            trimCurve.EdgeIndex = EdgeIndex;
            trimCurve.FromBooleanIntersection = FromBooleanIntersection;
            geometricalAttributesDirty = false;

            if (_vertices != null)
            {
                int count = _vertices.Length;
                trimCurve._vertices = new Point3D[count];

                for (int i = 0; i < count; i++)
                {
                    trimCurve._vertices[i] = (Point3D)_vertices[i].Clone();
                }
            }

            return trimCurve;
        }

        internal TrimCurve CreateTrimCurve(ICurve edge)
        {
            TrimCurve trimCurve = GetTrimCurve();
            trimCurve.Edge = edge;

            // An EdgeIndex of -1 is treated as unset: the edge's index is taken only when the edge
            // has one and this curve does not.
            if (edge != null && edge.EdgeIndex != -1 && EdgeIndex == -1)
            {
                ((ICurve)trimCurve).EdgeIndex = edge.EdgeIndex;
            }

            // The boolean-intersection flag can only be raised here, never cleared, so a flag
            // already copied from this curve survives.
            if (edge != null && edge.FromBooleanIntersection)
            {
                trimCurve.FromBooleanIntersection = true;
            }

            trimCurve.EntityData = EntityData;
            return trimCurve;
        }

        /// <summary>
        /// Unlike the other overload, this sets Index and does not merge EdgeIndex or the
        /// boolean-intersection flag from the edge.
        /// </summary>
        internal TrimCurve CreateTrimCurve(ICurve edge, int index)
        {
            TrimCurve trimCurve = GetTrimCurve();
            trimCurve.Edge = edge;
            trimCurve.Index = index;
            trimCurve.EntityData = EntityData;
            return trimCurve;
        }

        public LinearPath ConvertToLinearPath(double deviation = 0d, double angle = 0d)
        {
            // A zero deviation returns the existing tessellation. Any other value regenerates a
            // clone with the given deviation and angle, so this curve's own tessellation is left
            // as it was.
            if (deviation == 0d)
            {
                return TessellationAsLinearPath();
            }

            Curve copy = (Curve)Clone();
            copy.Regen(new RegenParams(deviation, angle));
            return copy.ConvertToLinearPath(0d, 0d);
        }

        public Surface[] ExtrudeAsSurface(Line line)
        {
            return ExtrudeAsSurface(line.Direction);
        }

        public Surface[] ExtrudeAsSurface(double dx, double dy, double dz)
        {
            return ExtrudeAsSurface(new Vector3D(dx, dy, dz));
        }

        public Surface[] ExtrudeAsSurface(Vector3D amount)
        {
            return ExtrudeAsSurfaces(amount);
        }

        public Surface[] ExtrudeAsSurface(Vector3D amount, double draftAngleInRadians, double tolerance)
        {
            // An absolute draft angle above the fixed limit throws before any geometry is built.
            if (Math.Abs(draftAngleInRadians) > 1.5707963257948965)
            {
                throw new EyeshotException(StringResources.GetString(923199076));
            }

            // A draft of zero (compared against a full turn) takes the plain extrusion path.
            if (Utility.AreEqual(0d, draftAngleInRadians, Utility.TwoPI))
            {
                return ExtrudeAsSurfaces(amount);
            }

            // Works on a normalized clone so the caller's amount vector keeps its length for the
            // translation below.
            Vector3D direction = (Vector3D)amount.Clone();
            direction.Normalize();

            // The offset distance is derived from the direction, amount and draft. The base curve
            // comes back through an out parameter, and the ruled surface is built between it and
            // the offset moved by amount.
            double offsetDistance = Entity.GetOffsetDistance(direction, amount, draftAngleInRadians);
            Curve offsetCurve = BuildOffsetCurve(offsetDistance, direction, true, out Curve baseCurve);
            offsetCurve.Translate(amount);

            return new Surface[] { Surface.Ruled(baseCurve, offsetCurve) };
        }

        public Brep ExtrudeAsBrep(Line line, double tolerance = 0d)
        {
            return Brep.ExtrudeCurves(this, null, line.Direction, false, false, tolerance);
        }

        public Brep ExtrudeAsBrep(double dx, double dy, double dz, double tolerance = 0d)
        {
            return Brep.ExtrudeCurves(this, null, new Vector3D(dx, dy, dz), false, false, tolerance);
        }

        public Brep ExtrudeAsBrep(Vector3D amount, double draftAngleInRadians = 0d, double tolerance = 0d)
        {
            // A tolerance of zero falls back to 0.001.
            if (tolerance == 0d)
            {
                tolerance = 0.001;
            }

            if (Math.Abs(draftAngleInRadians) > 1.5707963257948965)
            {
                throw new EyeshotException(StringResources.GetString(923199076));
            }

            if (Utility.AreEqual(0d, draftAngleInRadians, Utility.TwoPI))
            {
                return Brep.ExtrudeCurves(this, null, amount, false, false, tolerance);
            }

            Vector3D direction = (Vector3D)amount.Clone();
            direction.Normalize();

            // A drafted Brep needs a curve with no discontinuities, since only one ruled face is
            // built; splitting into more than one piece throws.
            ICurve[] pieces = GetNurbsForm().SplitAtDiscontinuities(false);

            if (pieces.Length > 1)
            {
                throw new EyeshotException(StringResources.GetString(923174047));
            }

            // A closed curve must also close smoothly, with coincident start and end tangents, or
            // the single face would have a crease at its seam.
            if (IsClosed)
            {
                Vector3D[] tangents = new Vector3D[2];
                tangents[0] = (Vector3D)StartTangent.Clone();
                tangents[1] = (Vector3D)EndTangent.Clone();

                if (!Vector3D.AreCoincident(tangents[0], tangents[1]))
                {
                    throw new EyeshotException(StringResources.GetString(923174047));
                }
            }

            double offsetDistance = Entity.GetOffsetDistance(direction, amount, draftAngleInRadians);
            Curve offsetCurve = BuildOffsetCurve(offsetDistance, direction, true, out Curve baseCurve);
            offsetCurve.Translate(amount);

            Brep.Vertex[] vertices;
            Brep.Edge[] edges;

            // A closed profile needs two vertices and three edges: base, offset and one seam line.
            // An open profile needs four vertices and four edges, with a side line at each end.
            if (IsClosed)
            {
                vertices = new Brep.Vertex[2];
                edges = new Brep.Edge[3];
            }
            else
            {
                vertices = new Brep.Vertex[4];
                edges = new Brep.Edge[4];
            }

            // Vertex 0 is the base start and vertex 1 the offset start; in the open case 2 is the
            // base end and 3 the offset end.
            vertices[0] = new Brep.Vertex(baseCurve.StartPoint.X, baseCurve.StartPoint.Y, baseCurve.StartPoint.Z);
            vertices[1] = new Brep.Vertex(offsetCurve.StartPoint.X, offsetCurve.StartPoint.Y, offsetCurve.StartPoint.Z);

            if (!IsClosed)
            {
                vertices[2] = new Brep.Vertex(baseCurve.EndPoint.X, baseCurve.EndPoint.Y, baseCurve.EndPoint.Z);
                vertices[3] = new Brep.Vertex(offsetCurve.EndPoint.X, offsetCurve.EndPoint.Y, offsetCurve.EndPoint.Z);
            }

            // Base and offset edges run from vertex 0 to 2 and from 1 to 3; for a closed curve
            // both ends share vertices 0 and 1.
            int endOffset = 2;

            if (IsClosed)
            {
                endOffset = 0;
            }

            edges[0] = new Brep.Edge((ICurve)baseCurve.Clone(), 0, endOffset);
            edges[1] = new Brep.Edge((ICurve)offsetCurve.Clone(), 1, 1 + endOffset);
            edges[2] = new Brep.Edge(new Line((Point3D)vertices[0].Clone(), (Point3D)vertices[1].Clone()), 0, 1);

            if (!IsClosed)
            {
                edges[3] = new Brep.Edge(new Line((Point3D)vertices[2].Clone(), (Point3D)vertices[3].Clone()), 2, 3);
            }

            // The loop runs base forward, the far side line forward (edge 3 when open, the seam
            // when closed), offset reversed, and the seam reversed. Open case: 0→2→3→1→0. In the
            // closed case the seam is used in both directions.
            Brep.OrientedEdge[] orientedEdges = new Brep.OrientedEdge[4];
            orientedEdges[0] = new Brep.OrientedEdge(0, true);
            orientedEdges[1] = new Brep.OrientedEdge(IsClosed ? 2 : 3, true);
            orientedEdges[2] = new Brep.OrientedEdge(1, false);
            orientedEdges[3] = new Brep.OrientedEdge(2, false);

            Surface ruled = Surface.Ruled(baseCurve, offsetCurve);
            // The ruled surface's data is copied into a NurbsSurf, which the Brep face is built
            // from.
            NurbsSurf surf = new NurbsSurf(ruled.DegreeU, ruled.KnotVectorU, ruled.DegreeV, ruled.KnotVectorV, ruled.ControlPoints, 0);

            Brep.Face[] faces = new Brep.Face[1];
            faces[0] = new Brep.Face(surf, new Brep.Loop(orientedEdges), true, default(System.Drawing.Color?), (string)null);

            return new Brep(vertices, edges, faces, (Brep.Face[][])null, 0.001);
        }

        public Surface[] RevolveAsSurface(double startAngle, double deltaAngle, Vector3D axis, Point3D center)
        {
            return RevolveAsSurfaces(startAngle, deltaAngle, axis, center);
        }

        public Surface[] RevolveAsSurface(double startAngle, double deltaAngle, Point3D axisStart, Point3D axisEnd)
        {
            // The axis runs from axisStart toward axisEnd, and axisStart serves as the center.
            return RevolveAsSurface(startAngle, deltaAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart);
        }

        public Surface[] RevolveAsSurface(double startAngle, double deltaAngle, Line axis)
        {
            return RevolveAsSurface(startAngle, deltaAngle, axis.Direction, axis.StartPoint);
        }

        public Brep RevolveAsBrep(double startAngle, double deltaAngle, Vector3D axis, Point3D center, double tolerance = 0d)
        {
            return Brep.RevolveCurves(this, null, startAngle, deltaAngle, axis, center, false, tolerance);
        }

        public Brep RevolveAsBrep(Interval intervalAngle, Vector3D axis, Point3D center, double tolerance = 0d)
        {
            return Brep.RevolveCurves(this, null, intervalAngle, axis, center, false, tolerance);
        }

        public Brep RevolveAsBrep(double startAngle, double deltaAngle, Point3D axisStart, Point3D axisEnd, double tolerance = 0d)
        {
            return RevolveAsBrep(startAngle, deltaAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart, tolerance);
        }

        public Brep RevolveAsBrep(Interval intervalAngle, Point3D axisStart, Point3D axisEnd, double tolerance = 0d)
        {
            return RevolveAsBrep(intervalAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart, tolerance);
        }

        public Brep RevolveAsBrep(double startAngle, double deltaAngle, Line axis, double tolerance = 0d)
        {
            return RevolveAsBrep(startAngle, deltaAngle, axis.Direction, axis.StartPoint, tolerance);
        }

        public Brep RevolveAsBrep(Interval intervalAngle, Line axis, double tolerance = 0d)
        {
            return RevolveAsBrep(intervalAngle, axis.Direction, axis.StartPoint, tolerance);
        }

        public Surface[] SweepAsSurface(ICurve rail, double tol, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            return SweepToSurfaces(rail, tol, methodType);
        }

        public Brep SweepAsBrep(ICurve rail, double tolerance, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            // Sweeps with merging on and returns only the first Brep, or null when the sweep
            // yields nothing.
            return Brep.SweepCurves(rail, this, null, tolerance, false, true, methodType)?[0];
        }

        public Brep[] SweepAsBrep(ICurve rail, double tolerance, bool merge, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            return Brep.SweepCurves(rail, this, null, tolerance, false, merge, methodType);
        }

        public Solid ExtrudeAsSolid(Vector3D amount, double tolerance)
        {
            return ExtrudeToSolid(amount, tolerance);
        }

        public Solid ExtrudeAsSolid(double dx, double dy, double dz, double tolerance)
        {
            return ExtrudeToSolid(new Vector3D(dx, dy, dz), tolerance);
        }

        public Solid RevolveAsSolid(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, double tolerance)
        {
            return RevolveToSolid(startAngle, deltaAngle, axis, center, slices, tolerance);
        }

        public Solid RevolveAsSolid(Interval interval, Vector3D axis, Point3D center, int slices, double tolerance)
        {
            // The interval overloads pass interval.Low as the start angle and its length as the
            // sweep.
            return RevolveToSolid(interval.Low, interval.Length, axis, center, slices, tolerance);
        }

        public Solid RevolveAsSolid(double startAngle, double deltaAngle, Point3D axisStart, Point3D axisEnd, int slices, double tolerance)
        {
            return RevolveToSolid(startAngle, deltaAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart, slices, tolerance);
        }

        public Solid RevolveAsSolid(Interval interval, Point3D axisStart, Point3D axisEnd, int slices, double tolerance)
        {
            return RevolveToSolid(interval.Low, interval.Length, Vector3D.Subtract(axisEnd, axisStart), axisStart, slices, tolerance);
        }

        public Solid SweepAsSolid(ICurve rail, double tol, sweepMethodType sweepMethod = sweepMethodType.RotationMinimizingFrames)
        {
            // Merges the sweep results and returns the first solid, or null when there is none.
            return SweepToSolids(rail, tol, true, sweepMethod)?[0];
        }

        public Solid[] SweepAsSolid(ICurve rail, double tol, bool merge, sweepMethodType sweepMethod = sweepMethodType.RotationMinimizingFrames)
        {
            return SweepToSolids(rail, tol, merge, sweepMethod);
        }

        /// <summary>
        /// Writes text built from StringResources fragments: a header with index and the acdr
        /// count, then one line per acdr entry with X, Y, Z and W. After those come the adkd
        /// values, and a closing line that uses adkc and index.
        /// </summary>
        public void WriteCSharp(TextWriter tw, int index)
        {
            tw.WriteLine(StringResources.GetString(923174008) + index + StringResources.GetString(923173989) + acdr.Length + StringResources.GetString(923173967));

            foreach (Point4D point in acdr)
            {
                // Numbers use the invariant culture, so the decimal separator is a period whatever
                // the current culture is.
                tw.WriteLine(StringResources.GetString(923173958) +
                             point.X.ToString(CultureInfo.InvariantCulture) + StringResources.GetString(923167762) +
                             point.Y.ToString(CultureInfo.InvariantCulture) + StringResources.GetString(923167762) +
                             point.Z.ToString(CultureInfo.InvariantCulture) + StringResources.GetString(923167762) +
                             point.W.ToString(CultureInfo.InvariantCulture) + StringResources.GetString(923173939));
            }

            tw.WriteLine(StringResources.GetString(923173930));

            tw.WriteLine(StringResources.GetString(923173921) + index + StringResources.GetString(923173904) + adkd.Length + StringResources.GetString(923173967));

            foreach (double knot in adkd)
            {
                tw.WriteLine(knot.ToString(CultureInfo.InvariantCulture) + StringResources.GetString(923167762));
            }

            tw.WriteLine(StringResources.GetString(923173930));

            tw.WriteLine(StringResources.GetString(923173883) + adkc + StringResources.GetString(923173854) + index + StringResources.GetString(923173844) + index + StringResources.GetString(923173833));
        }

        private protected override void ClearCachedCurves()
        {
            // After the base class clears its caches, acdy and CachedParts are dropped as well.
            base.ClearCachedCurves();
            acdy = null;
            CachedParts = null;
        }
    }
}
