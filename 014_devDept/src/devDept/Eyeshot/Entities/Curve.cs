using devDept.Eyeshot.Translators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Class that defines a NURBS curve entity.
    /// </summary>
    [Serializable()]
    public partial class Curve : NurbsBase, ICurve, IInternalCurve
    {
        #region Fields

        private bool _showCurvature;

        private float _hairScaleFactor;

        [NonSerialized]
        protected Point seam;

        [NonSerialized]
        internal bool flagged;

        [NonSerialized]
        private Curve[] subCurves;

        private bool _fromBooleanIntersection;

        internal Point4D[] Pw;

        internal InitialPoint startIp;
        internal InitialPoint endIp;
        internal bool onCoplanar;
        internal bool onCoplanarOpposite;
        internal int[] onCoplanarFaces;

        private EntityGraphicsData drawCurvature = new EntityGraphicsData();

        [NonSerialized]
        internal bool needsRegen = true;

        private int _edgeIndex = -1;

        #endregion

        internal Curve()
            : base(entityNatureType.Curve)
        {
        }

        /// <summary>
        /// Instantiates a NURBS curve defined by its control points.
        /// </summary>
        /// <param name="ctrlPoints">Control points in 4-dimensional homogeneous space [Xi] = [wi*xi wi*yi wi*zi wi].</param>
        /// <param name="degree">Degree of the curve.</param>
        /// <param name="knotVector">Knot vector. The number of elements must be equal to: number of control points + degree + 1.</param>
        /// <param name="checkKnotsAndCtrlPts">Check knots and control points validity.</param>
        public Curve(int degree, double[] knotVector, Point4D[] ctrlPoints, bool checkKnotsAndCtrlPts = true)
            : base(entityNatureType.Curve)
        {
            base.degree = degree;
            base.knotVector = knotVector;
            Pw = ctrlPoints;

            if (checkKnotsAndCtrlPts)
            {
                // validation checks
                CheckInnerKnots();
                if (!IsValidNurbs())
                {
                    //try to fix
                    CheckControlPolygon3D();
                    if (!IsValidNurbs())
                        throw new EyeshotException(devDept.Eyeshot.Translators.Tran.GetString("EntityNotValid_sStartsWithcXXX"));
                }

                bool isClampedStart, isClampedEnd;
                KnotVectorExtender.IsClamped(base.knotVector, base.degree, CPCount(), out isClampedStart, out isClampedEnd);
                // The flags passed are the negations of the clamped tests, so true means the start
                // or end is not clamped.
                SetIsClamped(isClampedStart == false, isClampedEnd == false);

                // clamps the knotvector and its control point
                if (CPCount() > base.degree + 1)
                    ClampKnotVector();
            }

            InitializedData();
        }

        internal Curve(int degree, double totalArcLength, Vector3D[] d)
            : base(entityNatureType.Curve)
        {
            base.degree = degree;

            // Step 1: create diagonal matrix (S) with nodes of the curve vector. Since I move from Bezier form to power
            // form and back only here and not at global level, I can use any nodes I like, like Pi = i
            double[,] S = new double[base.degree + 1, base.degree + 1];
            for (int j = 0; j < base.degree + 1; j++)
            {
                // S is a diagonal matrix with S[j,j] = L^j, which rescales the power-basis
                // coefficients from arc length to the [0,1] parameter. Example: L=2 gives
                // diag(1,2,4,8) for a cubic.
                S[j, j] = Math.Pow(totalArcLength, j);
            }

            // Step 2: Generate the basis matrix to transform from Bezier form to power form (T)
            double[,] ToPowerBasisMatrix = BezierToPowerMatrix(base.degree);

            // Step 3: Pre-Calculate S*T (we don't need to compute T*P)
            double[,] M = Matrix.Multiply(PowerToBezierMatrix(degree, ToPowerBasisMatrix), S);

            // Step 4: Transform the control polygon in Homogenous consistent control point matrix P.
            double[,] P = new double[4, 3];
            {
                // Only four derivative vectors are read, so d must hold at least four entries. The
                // knot vector below also fixes this curve as a single cubic Bezier.
                P[0, 0] = d[0].X; P[0, 1] = d[0].Y; P[0, 2] = d[0].Z;
                P[1, 0] = d[1].X; P[1, 1] = d[1].Y; P[1, 2] = d[1].Z;
                P[2, 0] = d[2].X; P[2, 1] = d[2].Y; P[2, 2] = d[2].Z;
                P[3, 0] = d[3].X; P[3, 1] = d[3].Y; P[3, 2] = d[3].Z;
            }

            // Step 5: Create the Control polygon.
            double[,] CP = Matrix.Multiply(M, P);

            Point4D c0 = new Point4D(CP[0, 0], CP[0, 1], CP[0, 2]);
            Point4D c1 = new Point4D(CP[1, 0], CP[1, 1], CP[1, 2]);
            Point4D c2 = new Point4D(CP[2, 0], CP[2, 1], CP[2, 2]);
            Point4D c3 = new Point4D(CP[3, 0], CP[3, 1], CP[3, 2]);

            this.Pw = new Point4D[]
            {
                c0,
                c1,
                c2,
                c3
            };

            knotVector = new double[] { 0, 0, 0, 0, 1, 1, 1, 1 };

            InitializedData();
        }

        /// <summary>
        /// Instantiates a NURBS curve defined by its control points and a degree. A knot vector is generated automatically.
        /// </summary>
        /// <param name="degree">Degree of the curve.</param>
        /// <param name="ctrlPoints">Control points.</param>
        public Curve(int degree, params Point3D[] ctrlPoints) : this(degree, (IList<Point3D>)ctrlPoints) { }

        /// <summary>
        /// Instantiates a NURBS curve defined by its control points and a degree. A knot vector is generated automatically.
        /// </summary>
        /// <param name="degree">Degree of the curve.</param>
        /// <param name="ctrlPoints">Control points.</param>
        public Curve(int degree, IList<Point3D> ctrlPoints) : base(entityNatureType.Curve)
        {
            // The degree is lowered to count-1 when there are too few points. Example: three
            // points at degree 3 give a quadratic.
            base.degree = ctrlPoints.Count > degree ? degree : ctrlPoints.Count - 1;

            knotVector = UniformKnotVector(base.degree, ctrlPoints.Count);

            Pw = new Point4D[ctrlPoints.Count];
            for (int i = 0; i < ctrlPoints.Count; i++)
                Pw[i] = new Point4D(ctrlPoints[i]);

            // validation checks
            if (!IsValid())
                throw new EyeshotException(devDept.Eyeshot.Translators.Tran.GetString("EntityNotValid_sStartsWithcXXX"));

            InitializedData();
        }

        /// <summary>
        /// Creates a Bezier curve from initial point, tangent, final point, tangent, and scaling factor. 
        /// </summary>
        /// <param name="P0">PO initial point.</param>
        /// <param name="T0">T0 tangent..</param>
        /// <param name="P1">p1 final point.</param>
        /// <param name="T1">T1 tangent.</param>
        /// <param name="P">P scaling factor.</param>
        public Curve(Point3D P0, Vector3D T0, Point3D P1, Vector3D T1, Point3D P) : base(entityNatureType.Curve)
        {
            LocalInterpolate(P0, T0, P1, T1, P);
            // Pw remains null when the local interpolation produced no curve, and in that case
            // initialization is skipped.
            if (Pw != null)
                InitializedData();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="another">The curve to copy.</param>
        protected Curve(Curve another)
            : base(another)
        {
            // Resize allocates Pw and knotVector first, so that the copies below have room to
            // write into.
            Resize(another.CPCount(), another.degree);
            Copy1DArray(another.Pw, ref Pw);
            another.knotVector.CopyTo(knotVector, 0);

            degree = another.degree;

            flagged = another.flagged;

            if (another.seam != null)
                seam = (Point)another.seam.Clone();

            smoothEnds = another.smoothEnds;
            needsRegen = another.needsRegen;

            // The geometric attributes are marked clean rather than recomputed.
            geometricalAttributesDirty = false;

            EdgeIndex = another.EdgeIndex;

            startIp = another.startIp;
            endIp = another.endIp;
            onCoplanar = another.onCoplanar;
            onCoplanarOpposite = another.onCoplanarOpposite;
            onCoplanarFaces = another.onCoplanarFaces;
        }

        #region Serialization
        /// <summary>
        /// Reconstructs a Curve entity previously serialized.
        /// </summary>
        /// <param name="info">Serializazion info.</param>
        /// <param name="ctxt">Serialization context.</param>
        public Curve(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
            knotVector = (double[])info.GetValue("Kv", typeof(double[]));
            degree = info.GetInt32("Deg");
            Pw = (Point4D[])info.GetValue("Pw", typeof(Point4D[]));
        }
        #endregion

        /// <summary>
        /// Finds the intersection that can be used to trim. If found trims both curves.
        /// </summary>
        /// <param name="C1">Curve to be trimmed.</param>
        /// <param name="C2">Curve to be trimmed.</param>
        /// <param name="flip1">True to keep the portion of curve starting at curve start point.</param>
        /// <param name="flip2">True to keep the portion of curve starting at curve start point.</param>
        public static bool Trim(ICurve C1, ICurve C2, bool flip1, bool flip2)
        {
            Point3D[] splitPts = C1.IntersectWith(C2);

            if (splitPts.Length > 0)
            {
                // Only the first intersection is used. It is cast to InterPoint to read the
                // parameters on both curves.
                InterPoint ip = (InterPoint)splitPts[0];
                C1.TrimAt(ip.u, flip1);
                C2.TrimAt(ip.s, flip2);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Create fillet between two entities with the given fillet radius.
        /// If found trims both curves.
        /// </summary>
        /// <param name="C1">Curve to be filleted. If closed the fillet will start at the start/end point (seam).</param>
        /// <param name="C2">Curve to be filleted.</param>
        /// <param name="radius">Fillet arc radius.</param>
        /// <param name="flip1">True to flip the direction of the first curve.</param> 
        /// <param name="flip2">True to flip the direction of the second curve.</param> 
        /// <param name="trim1">True to trim the first curve.</param> 
        /// <param name="trim2">True to trim the second curve.</param> 
        /// <param name="fillet">Returns the fillet if found.</param>
        public static Boolean Fillet(ICurve C1, ICurve C2, double radius, bool flip1, bool flip2, bool trim1, bool trim2, out Arc fillet)
        {
            fillet = null;

            Curve a = (C1 is Curve) ? (Curve)((Curve)C1).Clone() : C1.GetNurbsForm();
            Curve b = (C2 is Curve) ? (Curve)((Curve)C2).Clone() : C2.GetNurbsForm();

            Point3D C2Pt, C1Pt;

            InterPoint ip;
            Vector3D tan1, tan2;
            double dist, min, max1, max2;
            Plane plane;

            Point3D C1Min, C1Max;
            a.ControlBoundingBox(out C1Min, out C1Max);
            Point3D C2Min, C2Max;
            b.ControlBoundingBox(out C2Min, out C2Max);

            max1 = new Size3D(C1Min, C1Max).Diagonal;
            max2 = new Size3D(C2Min, C2Max).Diagonal;
            min = Math.Min(max1, max2);
            // Fillet tolerance is one thousandth of the smaller control-box diagonal. Example:
            // diagonals 200 and 50 give min 50 and dist 0.05. The same min is passed on as the sag
            // used to merge duplicate fillet hits.
            dist = min * 0.001; //tollerance

            Vector3D planeNormal;
            // The fillet arc needs a plane. When no common plane normal can be found, no fillet is
            // attempted.
            if (!IsFilletCurvePlanar(C1, C2, dist, out planeNormal))
                return false;

            // The plane is anchored at the start of the possibly flipped copy. Both original
            // curves must lie in it within dist, otherwise the method returns false.
            plane = new Plane(a.StartPoint, planeNormal);
            if (!C1.IsInPlane(plane, dist) || !C2.IsInPlane(plane, dist))
                return false;

            if (flip1)
                a.Reverse();

            if (flip2)
                b.Reverse();

            // Intersection runs on the reversed copies a and b, while trimming below runs on the
            // caller's C1 and C2. That is why the tangents taken from the copies are negated again
            // when flipped, so they point the way the original curves run.
            if (FilletIntersection(a, b, radius, min, planeNormal, trim1, trim2, out ip))
            {
                C1Pt = a.PointAt(ip.u);
                C2Pt = b.PointAt(ip.s);

                fillet = new Arc(ip, C1Pt, C2Pt);
                tan1 = a.TangentAt(ip.u);

                if (flip1)
                    tan1 *= -1.0;

                tan2 = b.TangentAt(ip.s);
                if (flip2)
                    tan2 *= -1.0;

                // A negative dot product means the arc runs against the first curve. In that case
                // the arc is reversed and the kept side of each trim is swapped to match.
                if (tan1 * fillet.StartTangent >= 0)
                {
                    if (trim1) C1.TrimBy(C1Pt, false);
                    if (trim2)
                    {
                        if ((tan2 * fillet.EndTangent) >= 0) C2.TrimBy(C2Pt, true);
                        else C2.TrimBy(C2Pt, false);
                    }
                }
                else
                {
                    fillet.Reverse();
                    if (trim1) C1.TrimBy(C1Pt, true);
                    if (trim2)
                    {
                        if ((tan2 * fillet.StartTangent) >= 0) C2.TrimBy(C2Pt, false);
                        else C2.TrimBy(C2Pt, true);
                    }
                }

                return true;
            }

            return false;
        }

        static bool IsFilletCurvePlanar(ICurve c1, ICurve c2, double tolerance, out Vector3D planeNormal)
        {
            if (c1 is PlanarEntity)
            {
                planeNormal = ((PlanarEntity)c1).Plane.AxisZ;
                return true;
            }

            if (c2 is PlanarEntity)
            {
                planeNormal = ((PlanarEntity)c2).Plane.AxisZ;
                return true;
            }

            // If both are not planar, check if at least a composite has a planar entity.
            if (c1 is CompositeCurve)
            {
                foreach (ICurve entity in ((CompositeCurve)c1).CurveList)
                {

                    if (entity is PlanarEntity)
                    {
                        planeNormal = ((PlanarEntity)entity).Plane.AxisZ;
                        return true;
                    }
                }
            }

            if (c2 is CompositeCurve)
            {
                foreach (ICurve entity in ((CompositeCurve)c2).CurveList)
                {
                    if (entity is PlanarEntity)
                    {
                        planeNormal = ((PlanarEntity)entity).Plane.AxisZ;
                        return true;
                    }
                }
            }

            // If none are planar curves/entities check at the start.
            // If start tangents are parallel the normal can be found. 
            planeNormal = Vector3D.Cross(c1.StartTangent, c2.StartTangent);
            // The start tangents are parallel or one is zero, so their cross product gives no
            // normal. The first three control points of either curve are tried next, and a full
            // planarity test is the last resort.
            if (Utility.AreEqual(planeNormal.LengthSquared, 0, 1))
            {
                // try next points for start tangent
                Curve curve1 = c1 is Curve ? (Curve)c1 : c1.GetNurbsForm();
                Curve curve2 = c2 is Curve ? (Curve)c2 : c2.GetNurbsForm();
                if (curve1.ControlPoints.Length > 2)
                {
                    Vector3D v1 = new Vector3D(curve1.ControlPoints[0].Euclid, curve1.ControlPoints[1].Euclid);
                    // Second
                    Vector3D v2 = new Vector3D(curve1.ControlPoints[1].Euclid, curve1.ControlPoints[2].Euclid);
                    planeNormal = Vector3D.Cross(v1, v2);
                }
                else if (curve2.ControlPoints.Length > 2)
                {
                    Vector3D v1 = new Vector3D(curve2.ControlPoints[0].Euclid, curve2.ControlPoints[1].Euclid);
                    // Second
                    Vector3D v2 = new Vector3D(curve2.ControlPoints[1].Euclid, curve2.ControlPoints[2].Euclid);
                    planeNormal = Vector3D.Cross(v1, v2);
                }
                else
                {
                    return false;
                }

                if (Utility.AreEqual(planeNormal.LengthSquared, 0, 1))
                {
                    Plane plane;
                    if (c1.IsPlanar(tolerance, out plane))
                    {
                        if (c2.IsInPlane(plane, tolerance))
                        {
                            planeNormal = plane.AxisZ;
                            return true;
                        }
                    }

                    if (c2.IsPlanar(tolerance, out plane))
                    {
                        if (c1.IsInPlane(plane, tolerance))
                        {
                            planeNormal = plane.AxisZ;
                            return true;
                        }
                    }
                }

            }
            // When the last-resort planarity tests fail, this still returns true with the
            // near-zero cross product. Normalize then runs on that vector.
            planeNormal.Normalize();
            return true;
        }

        static bool FilletIntersection(Curve C1, Curve C2, double radius, double sag, Vector3D planeNormal, bool trim1, bool trim2, out InterPoint ip)
        {
            ip = null;
            LinkedList<Segment> s1, s2;

            List<Point3D> filtered = new List<Point3D>();

            if (!FilletSegmentation(C1, C2, radius, out s1, out s2, sag))
                return false;

            foreach (Segment l1seg in s2)
            {
                foreach (Segment l2seg in s1)
                {
                    // Each segment pair is seeded at the midpoints of its two parameter intervals.
                    // Note that l2seg comes from s1, so it belongs to C1, and l1seg from s2
                    // belongs to C2.
                    if (FilletIntersectSegments(C1, C2, radius, l2seg.Domain.Low + l2seg.Domain.Length / 2.0, l1seg.Domain.Low + l1seg.Domain.Length / 2.0, planeNormal, out ip, sag, radius))
                    {
                        // A hit is accepted only if u lies inside C1's domain and s inside C2's,
                        // with a relative tolerance at both ends. Hits closer than sag to one
                        // already kept are dropped, and the first accepted hit is returned.
                        if ((ip.u > C1.Domain.Low || Utility.AreEqual(ip.u, C1.Domain.Low, C1.Domain.Length)) &&
                            (ip.u <= C1.Domain.High || Utility.AreEqual(ip.u, C1.Domain.High, C1.Domain.Length)) &&
                            (ip.s >= C2.Domain.Low || Utility.AreEqual(ip.s, C2.Domain.Low, C2.Domain.Length)) &&
                            (ip.s <= C2.Domain.High || Utility.AreEqual(ip.s, C2.Domain.High, C2.Domain.Length)))
                            UtilityEx.AddIfNotPresent(ip, filtered, sag);
                    }
                }
            }

            if (filtered.Count > 0)
            {
                ip = (InterPoint)filtered[0];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Create chamfer between two entities with the given distance.
        /// </summary>
        /// <param name="C1">Curve to be chamfered. If closed the fillet will start at the start/end point (seam).</param>
        /// <param name="C2">Curve to be chamfered.</param>
        /// <param name="distance">Chamfer distance.</param>
        /// <param name="flip1">True to flip the direction of the first curve.</param> 
        /// <param name="flip2">True to flip the direction of the second curve.</param> 
        /// <param name="trim1">True to trim the first curve.</param> 
        /// <param name="trim2">True to trim the second curve.</param> 
        /// <param name="chamfer">Returns the chamfer if found.</param>
        public static Boolean Chamfer(ICurve C1, ICurve C2, double distance, bool flip1, bool flip2, bool trim1, bool trim2, out Line chamfer)
        {
            chamfer = null;

            Arc fillet;
            // The chamfer is the chord of a fillet arc whose radius equals the chamfer distance.
            // Both curves are trimmed exactly as for that fillet.
            bool filletCreateResult = Curve.Fillet(C1, C2, distance, flip1, flip2, trim1, trim2, out fillet);

            if (filletCreateResult)
            {
                chamfer = new Line(fillet.StartPoint, fillet.EndPoint);
            }

            return filletCreateResult;
        }

        /// <summary>
        /// Find NURBS curve passing through a list of points and tangent vectors. (Local Approximation).
        /// </summary>
        /// <param name="Q">The data points.</param>
        /// <param name="err">Approximation tollerance.</param>
        /// <param name="tangents">Tangents at Q points.</param>
        ///  <param name="cornerEnd">True to use a corner end tangent.</param>
        public static Curve LocalApproximation(IList<Point3D> Q, double err, out Vector3D[] tangents, bool cornerEnd = false)
        {
            int i;
            int n = Q.Count;
            // With only two points a straight line is returned. Both tangents are set to the line
            // direction, so no tangent estimation is needed.
            if (n == 2)
            {
                Line l = new Line(Q[0], Q[1]);
                Vector3D tan = l.StartTangent;
                tangents = new Vector3D[] { tan, tan };
                return l.GetNurbsForm();
            }
            IList<PointTangent> ptExt = new List<PointTangent>();
            Vector3D[] tang;
            tangents = EstimateTangents(Q, false, out tang, cornerEnd);

            for (i = 0; i < n; i++)
                ptExt.Add(new PointTangent(Q[i].X, Q[i].Y, Q[i].Z, tangents[i].X, tangents[i].Y, tangents[i].Z));

            int[] usage;
            return LocalApproximation(ptExt, err, out usage);
        }

        /// <summary>
        /// Find NURBS curve passing through a list of points and tangent vectors. (Local Approximation).
        /// </summary>
        /// <param name="Q">The data points.</param>
        /// <param name="err">Approximation tollerance.</param>
        public static Curve LocalApproximation(IList<PointTangent> Q, double err)
        {
            int[] usage;
            return LocalApproximation(Q, err, out usage);
        }

        internal static Curve LocalApproximation(IList<PointTangent> Q, double err, out int[] usage)
        {
            usage = new int[0];
            // Duplicates are removed first, because coincident consecutive points make the chord
            // and the start-to-end tests in segment fitting fail. If fewer than two points remain,
            // the result is null.
            Q = Utility.RemoveDuplicates(Q);
            int n = Q.Count;
            if (n < 2)
                return null;

            Curve C;
            List<ICurve> segments = new List<ICurve>();
            // find curve segments
            int start = 0;
            int end = Q.Count - 1;

            List<int> usageList = new List<int>();
            LocalApproximationSegment(start, end, Q, err, segments, usageList);
            // usage holds the start index of each fitted segment, followed by the index of the
            // last point.
            usageList.Add(end);
            usage = usageList.ToArray();

            // Ensure same scale of knots
            foreach (Curve segment in segments)
            {
                // Each segment's knots are scaled by its own arc length, so the merged parameter
                // grows with length rather than restarting at 0..1 per segment.
                KnotVectorExtender.Scale(segment.knotVector, segment.Length());
            }
            C = devDept.Eyeshot.Entities.Curve.Merge(segments, false);

            // Normalize the knot vector
            KnotVectorExtender.Offset(C.knotVector, -C.Domain.Low);
            // Shifting first and then dividing by the new high maps the domain to [0,1]. Example:
            // [0,12] is divided by 12.
            KnotVectorExtender.Scale(C.knotVector, 1 / C.Domain.High);

            return C;
        }

        static void LocalApproximationSegment(int start, int end, IList<PointTangent> Q, double err, List<ICurve> segments, List<int> usageList)
        {
            Curve c;
            bool success = LocalApproximation(start, end, Q, err, out c);

            if (success)
            {
                segments.Add(c);
                usageList.Add(start);
            }

            while (!success)
            {
                // On failure the end index is halved toward start. Example: start 0 and end 9 try
                // 4, then 2, then 1. A span of two adjacent points always succeeds, so end ==
                // start is reached only if that fit throws first.
                end = start + (end - start) / 2;

                if (end == start)
                {
                    return;
                }

                success = LocalApproximation(start, end, Q, err, out c);

                if (success)
                {
                    segments.Add(c);
                    usageList.Add(start);

                    // After a fitted sub-span, the recursion continues from its end to the last
                    // point. Reassigning start and end also ends this while loop, because success
                    // is now true.
                    int startpos = start = end;
                    int endpos = end = Q.Count - 1;
                    LocalApproximationSegment(startpos, endpos, Q, err, segments, usageList);
                }
            }
        }

        static bool LocalApproximation(int start, int end, IList<PointTangent> Q, double err, out Curve c)
        {
            c = null;
            const double tangentWeight = 1.00;
            // Two adjacent points are joined by a cubic Hermite-style interpolation. If that cubic
            // is straight within 1e-12, it is replaced by a plain line.
            if (end - start == 1)
            {
                c = LocalInterpolation(new List<PointTangent>() { Q[start], Q[end] });
                Segment3D interval;
                if (c.CPCount() == 4 && c.IsLinear(1e-12, out interval))
                    c = new Line((Point3D)c.Pw[0], (Point3D)c.Pw[3]).GetNurbsForm();

                return true;
            }
            int i;
            int n = end - start;
            // if points are colinear this set of constraints is linearly dependent
            if (IsCollinear(start, end, Q, err))
            {
                c = new Curve(1, new Point3D[] { Q[start], Q[end] });
                return true;
            }
            double[] di = new double[n];
            double[] de = new double[n];
            double tol, dist, alfa, beta;
            Point3D P;
            Vector3D M, chord, T0, T1;

            double[] lenaux;
            double[] tt;
            double len = ChordLengthParametrization(start, end + 1, Q, out lenaux, out tt);

            tol = len * 0.001;

            // Coincident end points, or a zero chord, leave no chord direction. The span is
            // reported as not fittable, so the caller splits it.
            if (Point3D.AreEqual(Q[start], Q[end], len * 1.0E-09))
                return false;

            chord = new Vector3D(Q[start], Q[end]);

            if (chord.IsZero)
                return false;

            chord.Normalize();

            T0 = Q[start].Tangent;
            T1 = Q[end].Tangent;

            // T0 must not be parallel to the chord, because chord and T0 together define the plane
            // of the cubic.
            if (T0.IsZero || Vector3D.AreParallel(chord, T0, 1e-6))
                return false;

            Plane plane = new Plane(Q[start], chord, T0);

            for (i = 1; i < n; i++)
            {
                P = Q[i + start];
                M = Q[i + start].Tangent;
                // The point lies in the plane and T1 is almost in that plane too (within 1/1000),
                // so the ray-plane construction below would be ill-conditioned. The two tangent
                // distances are solved by least squares from the position and tangent constraints
                // instead.
                if (plane.DistanceTo(P) < tol && Math.Abs(T1 * plane.AxisZ) < tangentWeight / 1000)
                {
                    ReparametrizeChordLength(end - start + 1, lenaux, len, out tt);
                    // I fit the curve in this point by imposing tangency adjustment
                    beta = tt[i];
                    alfa = 1.0 - beta;


                    double alfa2 = alfa * alfa;
                    double beta2 = beta * beta;
                    double alfa3 = alfa * alfa * alfa;
                    double beta3 = beta * beta * beta;

                    Vector3D MxT0 = Vector3D.Cross(M, T0);
                    Vector3D MxT1 = Vector3D.Cross(M, T1);
                    Vector3D MxChord = Vector3D.Cross(M, new Vector3D(Q[end], Q[start]));

                    double[,] A_ = 
                       { 
                        {3 * alfa2 * beta  * T0.X, 3 * alfa  * beta2 * T1.X},
                        {3 * alfa2 * beta  * T0.Y, 3 * alfa  * beta2 * T1.Y},
                        {3 * alfa2 * beta  * T0.Z, 3 * alfa  * beta2 * T1.Z},
                        {     alfa * (alfa - 2 * beta) * MxT0.X, beta  * (2 * alfa - beta) * MxT1.X},
                        {     alfa * (alfa - 2 * beta) * MxT0.Y, beta  * (2 * alfa - beta) * MxT1.Y},
                        {     alfa * (alfa - 2 * beta) * MxT0.Z, beta  * (2 * alfa - beta) * MxT1.Z}
                    };


                    double[] B = 
                       {
                        P.X - (alfa3 + 3 * alfa2 * beta  ) * Q[start].X - (beta3 + 3 * alfa  * beta2) * Q[end].X,
                        P.Y - (alfa3 + 3 * alfa2 * beta  ) * Q[start].Y - (beta3 + 3 * alfa  * beta2) * Q[end].Y,
                        P.Z - (alfa3 + 3 * alfa2 * beta  ) * Q[start].Z - (beta3 + 3 * alfa  * beta2) * Q[end].Z,
                        2 * alfa * beta * MxChord.X,
                        2 * alfa * beta * MxChord.Y,
                        2 * alfa * beta * MxChord.Z
                    };

                    double[] x = SolveLinearSystem(A_, B);

                    double distStart = x[0];
                    double distEnd = x[1];

                    // The inner control point must lie forward along T0 from the start and
                    // backward along T1 from the end. Any other sign combination rejects the span.
                    if (distStart > 0 && distEnd < 0)
                    {
                        di[i] = distStart;
                        de[i] = distEnd;
                    }
                    else return false;
                }
                else
                {
                    Segment3D s1 = new Segment3D(P, P + T1);
                    Point3D ip;
                    if (!s1.IntersectWith(plane, true, out ip))
                        return false;

                    Point3D sect;
                    double a1, a2;

                    Utility.Intersect3DLines(Q[start], new Vector3D(Q[start], Q[end]), ip, T0, out a1, out a2, out sect);

                    // beta is the fraction of the chord that remains from the intersection to the
                    // end. It must lie in [0,1], and it is then mapped to the curve parameter by
                    // Newton.
                    beta = sect.DistanceTo(Q[end]) / Q[start].DistanceTo(Q[end]);
                    if (beta < 0.0 || beta > 1.0) return false;
                    tt[i] = NewtonLocalApprox(beta);

                    if (tt[i] < 0.0 || tt[i] > 1.0) return false;

                    dist = sect.DistanceTo(ip);
                    double des = -ip.DistanceTo(P);
                    // Dividing by the Bernstein weights turns the measured offsets into
                    // control-point distances along T0 and T1. Example: at t=0.5, B1,3 = 0.375, so
                    // an offset of 0.75 gives 2.
                    di[i] = dist / Bernstain(1, 3, tt[i]);

                    de[i] = des / Bernstain(2, 3, tt[i]);
                }
            }

            double de1 = 0;
            double di1 = 0;

            for (i = 1; i < n; i++)
            {
                de1 += de[i];
                di1 += di[i];
            }

            // Each tangent distance is averaged over the n-1 interior points. With n-1 equal to 0
            // the span has only two points, and that case has already returned above.
            de1 = de1 / (n - 1);
            di1 = di1 / (n - 1);

            Point3D P1 = Q[start] + di1 * T0;
            Point3D B0 = Q[end] + de1 * T1;

            Vector3D TEND = new Vector3D(P1, B0);
            TEND.Normalize();

            // Nearly equal end tangents with P1→B0 pointing against them would make the cubic loop
            // back on itself, so the span is rejected.
            if (T0 * T1 > 0.999 && T0 * TEND < -0.999)
                return false;

            c = new Curve(3, new Point3D[] { Q[start], P1, B0, Q[end] });

            for (i = 1; i < n; i++)
            {
                alfa = tt[i];

                double RMAX = new Vector3D((Point3D)((de[i] - de1) * Bernstain(2, 3, alfa) * alfa * T1),
                                           (Point3D)((di[i] - di1) * Bernstain(1, 3, alfa) * alfa * T0)).Length;

                // test tollerance
                if (RMAX < err) continue;

                // cerco l'errore massimo
                Vector3D d1d2dt;
                Vector3D d1;

                if (!c.EvaluateUntil(Q[i + start], ref alfa, false, out d1d2dt, out d1))
                    return false;

                // A true distance above err stops the loop before it ends. i then stays below n,
                // and the span is reported as failed.
                if (d1d2dt.Length > err) break;
            }
            // if true tollerance is satisfied
            if (i == n) return true;

            return false;
        }

        static double NewtonLocalApprox(double u)
        {
            // The iteration starts at 1-u. It solves B0,3(U)+B1,3(U)=u, with U clamped to [0,1],
            // for at most 9 steps. NaN is mapped to 0.
            double uu = 1.0 - u;

            const int MAXSTEPSNEWTON = 8;
            int steps = 0;
            double tol;
            double denom = 0.0;
            double residual;
            double newU;

            tol = 1e-15;

            double U = uu;
            double u0 = 0.0;
            double u1 = 1.0;

            do
            {
                // fair residual, f(u)
                residual = Bernstain(0, 3, U) + Bernstain(1, 3, U) - u;

                // test convergence
                if (Math.Abs(residual) < tol) break;

                // z -> F'(z)
                denom = BernstainDer(0, 3, U) + BernstainDer(1, 3, U);

                newU = U - residual / denom;

                if (newU < u0) newU = u0;
                else if (newU > u1) newU = u1;

                if (U == newU) break;

                U = newU;
            } while (steps++ < MAXSTEPSNEWTON);

            if (double.IsNaN(U)) return 0;

            return U;
        }

        static bool IsCollinear(int start, int end, IList<PointTangent> Q, double tol)
        {
            // Coincident end points never count as collinear here, because the segment between
            // them has no direction.
            if ((Utility.Compare(Q[start].X, Q[end].X) == 0 && Utility.Compare(Q[start].Y, Q[end].Y) == 0 && Utility.Compare(Q[start].Z, Q[end].Z) == 0) && end - start > 0) return false;
            Segment3D s = new Segment3D(Q[start], Q[end]);
            for (int i = start + 1; i < end; i++)
                if (Q[i].DistanceTo(s) > tol) return false;
            return true;
        }

        /// <summary>
        /// Approximate a set of data points by a NURBS curve with given number of control points, degree, and tollerance. (Global approximation).
        /// </summary>
        /// <param name="Q">The data points.</param>
        /// <param name="deg">Degree of the approximated NURBS curve.</param>
        /// <param name="err">Approximation tollerance.</param>
        public static Curve GlobalApproximation(IList<Point3D> Q, int deg, double err)
        {
            double[] t;
            ChordLengthParametrization(Q, out t);
            Curve c = new Curve();
            bool success = c.Approximate(Q, t, deg, err);
            if (!success) return null;
            c.InitializedData();
            return c;
        }

        bool Approximate(IList<Point3D> a, double[] pt, int n, double err)
        {
            int i, j;
            double[] t = new double[a.Count];
            double[] U1 = new double[a.Count];
            int cn;

            // Global approximation starts from a degree-1 interpolant. Each pass raises the degree
            // by one, fits again and reparametrizes, until degree n is reached.
            degree = 1;
            GlobalInterpolationNoBounds(a, pt, degree, out knotVector, out Pw);
            int CountBefore = CPCount();

            cn = 0;

            for (i = 1; i <= n + 1; i++)
            {
                ReparametrizePoints(pt, U1, err);
                cn = CPCount();
                if (i == n) break;
                // degree elevate knot vector
                if (i < n)
                {
                    // The new knot vector is built by doubling each distinct knot value once,
                    // which raises the multiplicity of every knot by one. Example: 0,0,1,1 becomes
                    // 0,0,0,1,1,1. The array is sized at twice the length and trimmed to u
                    // afterwards.
                    Array.Resize(ref t, knotVector.Length * 2);
                    t[0] = knotVector[0];
                    int u = 1;
                    for (j = 1; j < knotVector.Length; j++)
                    {
                        if (knotVector[j] > knotVector[j - 1]) t[u++] = knotVector[j - 1];
                        t[u++] = knotVector[j];
                    }
                    t[u++] = knotVector[knotVector.Length - 1];

                    Array.Resize(ref t, u);

                    Point4D[] pts;
                    if (GlobalInterpolationNoBounds(a, i + 1, t.Length - (i + 1) - 1, pt, t, out pts))
                    {
                        Pw = pts;
                        knotVector = t;
                        degree = i + 1;
                    }
                    else
                    {
                        // If the least-squares fit on the new knots fails, the current curve is
                        // degree-elevated instead, so the degree still increases.
                        DegreeElevate(1);
                    }
                }
                else
                {
                    Point4D[] pts;
                    if (GlobalInterpolationNoBounds(a, i, CPCount(), pt, knotVector, out pts))
                    {
                        Pw = pts;
                        degree = i;
                    }
                }
                if (GlobalFindNewParameters(a, pt, U1, err)) { }
                else
                {
                    return false;
                }
            }

            // When the control point count has not changed since the degree-1 start, the loop's
            // result is returned without a final refit.
            if (CountBefore == cn) { return true; }

            Point4D[] pts2;
            if (GlobalInterpolationNoBounds(a, i, cn, pt, knotVector, out pts2))
                Pw = pts2;

            if (GlobalFindNewParameters(a, pt, U1, err)) { }
            else return false;

            ReparametrizePoints(pt, U1, err);

            return true;
        }

        internal bool Approximate(IList<Point4D> Q, double[] t, int n, double err)
        {
            int i, j;
            double[] tempT = (double[])t.Clone();
            double[] knots = new double[Q.Count];
            double[] U1 = new double[Q.Count];
            int cn;

            degree = 1;
            GlobalInterpolationNoBounds(Q, tempT, degree, out knotVector, out Pw);
            int CountBefore = CPCount();

            cn = 0;

            for (i = 1; i <= n + 1; i++)
            {
                ReparametrizePoints(tempT, U1, err);
                cn = CPCount();
                if (i == n) break;
                // degree elevate knot vector
                if (i < n)
                {
                    // The knot multiplication is the same as in the Point3D overload, so each
                    // distinct knot's multiplicity rises by one. The parameters are cloned into
                    // tempT so that the caller's t is not overwritten by reparametrization.
                    Array.Resize(ref knots, knotVector.Length * 2);
                    knots[0] = knotVector[0];
                    int u = 1;
                    for (j = 1; j < knotVector.Length; j++)
                    {
                        if (knotVector[j] > knotVector[j - 1]) knots[u++] = knotVector[j - 1];
                        knots[u++] = knotVector[j];
                    }
                    knots[u++] = knotVector[knotVector.Length - 1];

                    Array.Resize(ref knots, u);

                    Point4D[] pts;
                    if (GlobalInterpolationNoBounds(Q, i + 1, knots.Length - (i + 1) - 1, tempT, knots, out pts))
                    {
                        Pw = pts;
                        knotVector = knots;
                        degree = i + 1;
                    }
                    else
                    {
                        DegreeElevate(1);
                    }
                }
                else
                {
                    Point4D[] pts;
                    if (GlobalInterpolationNoBounds(Q, i, CPCount(), tempT, knotVector, out pts))
                    {
                        Pw = pts;
                        degree = i;
                    }
                }
                if (GlobalFindNewParameters(Q, tempT, U1, err)) { }
                else
                {
                    return false;
                }
            }

            if (CountBefore == cn) { return true; }

            Point4D[] ps;
            if (GlobalInterpolationNoBounds(Q, i, cn, tempT, knotVector, out ps))
                Pw = ps;

            if (GlobalFindNewParameters(Q, tempT, U1, err)) { }
            else return false;

            ReparametrizePoints(tempT, U1, err);

            return true;
        }
    }
}
