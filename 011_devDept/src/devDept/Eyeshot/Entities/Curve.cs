/*
 * Holds part of a NURBS curve entity: degree, knot vector and weighted control points, with
 * constructors that build the curve from raw data, from scaled coefficient vectors, from plain
 * points with a uniform knot vector, from conic data, from another curve or from serialized data.
 * ComputeOverlap classifies how two curves coincide or touch. It first tests for identical curves,
 * then checks whether the end points of one curve lie near the end legs of the other curve's
 * control polygon, then checks tangent matches at interior projections. Local approximation
 * estimates tangents, fits cubic pieces by repeatedly halving the point range, merges them and
 * maps the result to the parameter range [0,1]. Global approximation starts from a degree-1 curve
 * through every point and alternates knot removal, degree raising and least-squares solves,
 * rejecting the result when a fit check fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Graphics;
using devDept.Serialization;
using System.Diagnostics;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Entity representing a NURBS curve.
	/// </summary>
	[Serializable()]
	public partial class Curve : NurbsBase, ICurve, ICloneable
	{
		#region Fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool booleanIntersectionFlag = false;

		/// <summary>
		/// Control points are the 3D coordinates of the NURBS curve.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point4D[] ctrlPoints { get { return acdr; } set { acdr = value; } }

		//speciali fields used when curve is part of a brep
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal InitialPoint StartInitialPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal InitialPoint EndInitialPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Brep.Face.FaceRelation faceTopology;
		/// <summary>
		/// The copy constructor assigns this array directly, so a copy and its source share the
		/// same int[] instance.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int[] spanIndices;

		/// <exclude />
		[NonSerialized]
		protected Point seam;

		/// <exclude />
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsFlaggedForRegen = false;

		/// <exclude />
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Curve[] innerCurves;
		/// <exclude />
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Curve[] CachedParts;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EntityGraphicsData extraGraphicsData;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool extraGraphicsFlag;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private float extraGraphicsValue;

		/// <exclude />
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int cachedEdgeIndex = -1;

		/// <exclude />
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool HasRationalWeights = true;
		#endregion

		#region Constructors
		/// <summary>
		/// <see cref="Curve"/> protected parameterless constructor.
		/// </summary>
		internal Curve() : base(entityNatureType.Curve) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Curve"/> class.
		/// </summary>
		/// <param name="degree"><see cref="Curve"/> degree.</param>
		/// <param name="knotVector">Knot sequence.</param>
		/// <param name="ctrlPoints">Control points array.</param>
		/// <param name="checkKnotsAndCtrlPts">Input flag to allow faster <see cref="Curve"/> construction (no check on input data).</param>
		public Curve(int degree, double[] knotVector, Point4D[] ctrlPoints, bool checkKnotsAndCtrlPts = true) : this()
		{
			// All storage setup happens in LoadData; this constructor only forwards its arguments
			// to it.
			LoadData(degree, knotVector, ctrlPoints, checkKnotsAndCtrlPts);
		}

		/// <summary>
		/// Builds one cubic span from coefficient vectors: each coefficient is scaled by a power of
		/// newtonScale, then converted to control points through matrix products.
		/// </summary>
		internal Curve(int degree, double newtonScale, Vector3D[] controlVector) : this()
		{
			this.degree = degree;

			int i;

			// Diagonal scaling matrix whose entry i is newtonScale^i, e.g. with scale 2 and degree
			// 3 the diagonal is 1, 2, 4, 8, so row i of the input is multiplied by scale^i before
			// conversion.
			double[,] Dn = new double[this.degree + 1, this.degree + 1];
			for (i = 0; i < this.degree + 1; i++)
			{
				Dn[i, i] = Math.Pow(newtonScale, i);
			}
			double[,] bezierToPowerMatrix = BezierToPowerMatrix(this.degree);

			double[,] powerToBezierMatrix = PowerToBezierMatrix(degree, bezierToPowerMatrix);

			// M is the product of the PowerToBezierMatrix result and the scaling; each row of M
			// mixes the four input rows into one control point.
			double[,] M = Matrix.Multiply(powerToBezierMatrix, Dn);

			// Row k holds the X, Y, Z of input vector k; only indices 0 to 3 are read, so
			// controlVector needs at least four entries.
			double[,] ControlVectBzr = new double[4, 3];

			ControlVectBzr[0, 0] = controlVector[0].X;
			ControlVectBzr[0, 1] = controlVector[0].Y;
			ControlVectBzr[0, 2] = controlVector[0].Z;
			ControlVectBzr[1, 0] = controlVector[1].X;
			ControlVectBzr[1, 1] = controlVector[1].Y;
			ControlVectBzr[1, 2] = controlVector[1].Z;
			ControlVectBzr[2, 0] = controlVector[2].X;
			ControlVectBzr[2, 1] = controlVector[2].Y;
			ControlVectBzr[2, 2] = controlVector[2].Z;
			ControlVectBzr[3, 0] = controlVector[3].X;
			ControlVectBzr[3, 1] = controlVector[3].Y;
			ControlVectBzr[3, 2] = controlVector[3].Z;

			double[,] M1 = Matrix.Multiply(M, ControlVectBzr);

			Point4D cs1 = new Point4D(M1[0, 0], M1[0, 1], M1[0, 2]); // control point 1
			Point4D cs2 = new Point4D(M1[1, 0], M1[1, 1], M1[1, 2]); // control point 2
			Point4D cs3 = new Point4D(M1[2, 0], M1[2, 1], M1[2, 2]); // control point 3
			Point4D cs4 = new Point4D(M1[3, 0], M1[3, 1], M1[3, 2]); // control point 4
			ctrlPoints = new Point4D[] { cs1, cs2, cs3, cs4 };


			// A clamped knot vector with four repeated ends describes a single cubic span over
			// [0,1].
			this.knots = new double[] { 0, 0, 0, 0, 1, 1, 1, 1 };

			UpdateGeometricalAttributes();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Curve"/> class.
		/// </summary>
		/// <param name="degree"><see cref="Curve"/> degree.</param>
		/// <param name="ctrlPoints">Array of control points as 3D coordinates only (weight=1).</param>
		public Curve(int degree, params Point3D[] ctrlPoints) : this(degree, (IList<Point3D>)ctrlPoints)
        {
        }

		public Curve(int degree, IList<Point3D> ctrlPoints) : this()
		{
			// Degree is capped at point count minus one, e.g. degree 3 with three points gives
			// degree 2, because degree p needs at least p + 1 control points.
			this.degree = (ctrlPoints.Count > degree ? degree : ctrlPoints.Count - 1);

			knots = UniformKnotVector(this.degree, ctrlPoints.Count);

			this.ctrlPoints = new Point4D[ctrlPoints.Count];

			for (int i = 0; i < ctrlPoints.Count; i++)
				this.ctrlPoints[i] = new Point4D(ctrlPoints[i]);

			// Validity is checked before geometric attributes are computed; an invalid combination
			// throws instead of returning a half-built curve.
			if (!this.IsValid(null))
				throw new EyeshotException("The Curve is not valid!");

			UpdateGeometricalAttributes();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Curve"/> class from two points and two tangents.
		/// </summary>
		/// <param name="P0"><see cref="Curve"/> start point.</param>
		/// <param name="T0">Start tangent.</param>
		/// <param name="P1"><see cref="Curve"/> end point.</param>
		/// <param name="T1">End tangent.</param>
        public Curve(Point3D P0, Vector3D T0, Point3D P1, Vector3D T1, Point3D P) : this()
        {
			// When BuildConicArc leaves ctrlPoints null, no exception is raised and the instance
			// is returned without control points or computed attributes.
			BuildConicArc(P0, T0, P1, T1, P);

			if (ctrlPoints != null)
				UpdateGeometricalAttributes();
		}

		/// <summary>
		/// Initializes a new instance copying data from another <see cref="Curve"/> instance.
		/// </summary>
		/// <param name="another">The curve whose data will be copied.</param>
		/// <param name="keepTessellation">Allows to keep GraphicsData chunk tessellation.</param>
		protected Curve(Curve another, bool keepTessellation = false) : base(another, keepTessellation)
		{
			// Resize comes first so that acdr and knots exist with the source's sizes before the
			// points and knots are copied into them.
			Resize(another.ControlPointCount(), another.degree);
			CopyPoints(another.ctrlPoints, ref this.acdr);
			another.knots.CopyTo(this.knots, 0);
			degree = another.degree;

			IsFlaggedForRegen = another.IsFlaggedForRegen;
			// The seam is cloned, so the copy owns a separate Point rather than sharing the
			// source's.
			if (another.seam != null) seam = (Point)another.seam.Clone();
			nurbsState = another.nurbsState;
			HasRationalWeights = another.HasRationalWeights;
			
			//bounding box needs to be refreshed
			geometricalAttributesDirty = false;

			EdgeIndex = another.EdgeIndex;

			//speciali fields used when curve is part of a brep
			this.StartInitialPoint = another.StartInitialPoint;
			// These brep fields are assigned as-is from the source; reference-typed values such as
			// spanIndices end up shared with it.
			this.EndInitialPoint = another.EndInitialPoint;
			this.faceTopology = another.faceTopology;
			this.spanIndices = another.spanIndices;
		}

		/// <exclude />
		protected internal Curve(CurveSurrogate surrogate) : this(surrogate.GetP(), surrogate.GetU(), surrogate.GetPw())
		{
		}

		/// <exclude />
		internal Curve(GCurve grasshopperCurve) : this(grasshopperCurve.P, grasshopperCurve.U, grasshopperCurve.Pw)
		{
		}

		/// <exclude />
		/// <summary>
		/// Constructor used for de-serialization.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="ctxt">The streaming context.</param>
		public Curve(SerializationInfo info, StreamingContext ctxt) : base(info,ctxt)
		{
			// Keys must match the names used when the curve was serialized; attributes are rebuilt
			// after all three values are read.
			knots = (double[])info.GetValue("knots", typeof(double[]));
			degree = (int)info.GetInt32("degree");
			ctrlPoints = (Point4D[])info.GetValue("ctrlPoints", typeof(Point4D[]));

			UpdateGeometricalAttributes();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Tolerances scale with the shorter curve: for lengths 10 and 20 with tolmult 1,
		/// chordLenTol is 0.01 and stookeTol is 1e-4. Checks run from strictest to loosest, and the
		/// first one that matches decides the result and the merge points.
		/// </summary>
		internal static CoincidenceResult ComputeOverlap(Curve curve1, Curve curve2, out Point3D mergeEndPoint, out Point3D mergeStartPoint, out bool swapCurves, double tolmult)
		{
			mergeEndPoint = mergeStartPoint = null;
			swapCurves = false;

            double curve1Len = curve1.Length();
			double curve2Len = curve2.Length();

			double curveMinLen = Math.Min(curve1Len, curve2Len);

			double chordLenTol = curveMinLen * 0.001 * tolmult;
			double stookeTol = curveMinLen * 1e-5 * tolmult;

			// The exact-match test runs only at the normal or larger tolerance; when it matches,
			// curve1's ends are reported in reversed roles and swapCurves is set.
			if (tolmult >= 1)
			{
				CoincidenceResult csc = CompareIdenticalCurves(curve1, curve2);

				if (csc != CoincidenceResult.NotConnected)
				{
					mergeEndPoint = curve1.StartPoint;
					mergeStartPoint = curve1.EndPoint;
					swapCurves = true;

					return csc;
				}
			}


			bool pointSc, pointEc, pointSd, pointEd;
			// Each flag says whether one curve's end point lies close to the first or last control
			// polygon leg of the other curve, both along the leg and across it.
			pointSc = IsNearFirstSegment(curve1.StartPoint, curve2, chordLenTol, stookeTol);
			pointEc = IsNearLastSegment(curve1.EndPoint, curve2, chordLenTol, stookeTol);

			pointSd = IsNearLastSegment(curve2.StartPoint, curve1, chordLenTol, stookeTol);
			pointEd = IsNearFirstSegment(curve2.EndPoint, curve1, chordLenTol, stookeTol);

            // Lengths within chordLenTol plus at least two proximity hits count as a full
            // coincidence; Convert.ToByte turns each true into 1 so the hits can be added.
            if (Math.Abs(curve2Len - curve1Len) < chordLenTol && Convert.ToByte(pointSc) + Convert.ToByte(pointEc) + Convert.ToByte(pointSd) + Convert.ToByte(pointEd) > 1)
			{
				mergeEndPoint = curve1.StartPoint;
				mergeStartPoint = curve1.EndPoint;
				swapCurves = true;

				// Closed curves are told apart only by comparing their start tangents.
				if (curve1.IsClosed)
				{
					if (Vector3D.AreCoincident(curve1.StartTangent, curve2.StartTangent, 0.001))
						return CoincidenceResult.SplineCoincident; // Close two closed curves
					else
					{
						return CoincidenceResult.SplineCoincidentOpposite; // Close two closed curves
					}
				}
				else if (pointSc && Vector3D.AreCoincident(curve1.StartTangent, curve2.StartTangent, 0.001) && Vector3D.AreCoincident(curve1.EndTangent, curve2.EndTangent, 0.001))
					return CoincidenceResult.SplineCoincident;
				else if (pointSd && Vector3D.AreOpposite(curve2.StartTangent, curve1.EndTangent, 0.001) && Vector3D.AreOpposite(curve2.EndTangent, curve1.StartTangent, 0.001))
					return CoincidenceResult.SplineCoincidentOpposite;
				else
				{
					//something went wrong...
					swapCurves = false;
					return CoincidenceResult.NotConnected;
				}
			}

			// nMergePt counts the ends whose position and tangent match the other curve's
			// interior; mixedTangents stays null without a match, otherwise it holds true for same
			// direction or false for opposite.
			int nMergePt = 0;

			bool startTangAC, endTangAC, startTangBD, endTangBD;
			{
				bool? mixedTangents = null;
				// Each call tests one end of one curve against the interior of the other, and each
				// match increments nMergePt.
				startTangAC = MatchesTangentOnCurve(curve1.StartPoint, curve1.StartTangent, curve2, chordLenTol, 0.001, stookeTol, ref nMergePt, ref mixedTangents);
				endTangAC = MatchesTangentOnCurve(curve1.EndPoint, curve1.EndTangent, curve2, chordLenTol, 0.001, stookeTol, ref nMergePt, ref mixedTangents);

				startTangBD = MatchesTangentOnCurve(curve2.StartPoint, curve2.StartTangent, curve1, chordLenTol, 0.001, stookeTol, ref nMergePt, ref mixedTangents);
				endTangBD = MatchesTangentOnCurve(curve2.EndPoint, curve2.EndTangent, curve1, chordLenTol, 0.001, stookeTol, ref nMergePt, ref mixedTangents);

				bool suppotedResults = pointSc | pointEc | pointSd | pointEd;

				// Swapping is flagged when an end-leg hit pairs with any tangent match, or when
				// both ends of an open curve match the other curve's interior.
				swapCurves = suppotedResults && (startTangAC || endTangAC || startTangBD || endTangBD) || (startTangAC && endTangAC && !curve1.IsClosed) || (startTangBD && endTangBD && !curve2.IsClosed);



				if (mixedTangents != null)
				{
                    // With a single tangent match, the end-leg hit gives mergeEndPoint and the
                    // matching end, checked in call order, gives mergeStartPoint.
                    if (suppotedResults && nMergePt == 1)
                    {
                        if (pointSc | pointEd)
                        {
                            mergeEndPoint = curve1.StartPoint;
                        }
                        else if (pointSd | pointEc)
                        {
                            mergeEndPoint = curve1.EndPoint;
                        }

                        if (startTangAC)
                            mergeStartPoint = curve1.StartPoint;
                        else if (endTangAC)
                            mergeStartPoint = curve1.EndPoint;
                        else if (startTangBD)
                            mergeStartPoint = curve2.StartPoint;
                        else
                            mergeStartPoint = curve2.EndPoint;

                        // The direction comes from mixedTangents, which holds the result of the
                        // last matching call.
                        if (((bool)mixedTangents))
                            return CoincidenceResult.SplineSameDir;
                        else
                            return CoincidenceResult.SplineOppositeDir;
                    }
                    else if (nMergePt == 2)
                    {
                        if (startTangBD && endTangAC) { mergeEndPoint = curve2.StartPoint; mergeStartPoint = curve1.EndPoint; }
                        else if (startTangBD && startTangAC) { mergeEndPoint = curve2.StartPoint; mergeStartPoint = curve1.StartPoint; }
                        else if (endTangBD && startTangAC) { mergeEndPoint = curve2.EndPoint; mergeStartPoint = curve1.StartPoint; }
                        else if (endTangBD && endTangAC) { mergeEndPoint = curve2.EndPoint; mergeStartPoint = curve1.EndPoint; }
                        else if (startTangAC && endTangAC) { mergeEndPoint = curve1.StartPoint; mergeStartPoint = curve1.EndPoint; }
                        else if (startTangBD && endTangBD) { mergeEndPoint = curve2.StartPoint; mergeStartPoint = curve2.EndPoint; }

                        if (((bool)mixedTangents))
                            return CoincidenceResult.SplineSameDir;
                        else
                            return CoincidenceResult.SplineOppositeDir;
                    }
                }


				return CoincidenceResult.NotConnected;
			}
		}

		/// <summary>
		/// t is the projection parameter on the first leg, so |t| times its length is the along-leg
		/// distance from the first control point, e.g. t = 0.001 on a leg of length 5 gives 0.005.
		/// stdist is the gap to the foot point. The curve needs at least two control points.
		/// </summary>
		private static bool IsNearFirstSegment(Point3D point, Curve curve, double chordlen, double stookeTol)
		{
			Segment3D segPoly = new Segment3D(curve.ctrlPoints[0].Euclid, curve.ctrlPoints[1].Euclid);
			double t = segPoly.Project(point);
			double plymdist = Math.Abs(t) * segPoly.Length;

			double stdist = segPoly.PointAt(t).DistanceTo(point);

			if (plymdist < chordlen && stdist < stookeTol)
				return true;
			else
				return false;
		}//Point to Segment

		/// <summary>
		/// Mirrors IsNearFirstSegment on the last leg, measuring the along-leg distance from the
		/// last control point with |1 - t|.
		/// </summary>
		private static bool IsNearLastSegment(Point3D point, Curve curve, double chordlen, double stookeTol)
		{
			int plength = curve.ControlPointCount();

			Segment3D segPoly = new Segment3D(curve.ctrlPoints[plength - 2].Euclid, curve.ctrlPoints[plength - 1].Euclid);
			double t = segPoly.Project(point);
			double plymdist = Math.Abs(1 - t) * segPoly.Length;

			double stdist = segPoly.PointAt(t).DistanceTo(point);

			if (plymdist < chordlen && stdist < stookeTol)
				return true;
			else
				return false;
		}//Point to Segment

		/// <summary>
		/// Projects the point onto the curve and skips points near either end leg, because the end
		/// checks already cover those. It accepts the point when the evaluated position is within
		/// stookeTol, t lies inside the domain and the first derivative is parallel to the tangent.
		/// </summary>
		private static bool MatchesTangentOnCurve(Point3D point, Vector3D tangent, Curve curve, double chordlen, double dotol, double stookeTol, ref int nMergePoint, ref bool? mixedTangents)
		{
			double t;
			if (curve.Project(point, 1e-9, true, out t) && !IsNearFirstSegment(point, curve, chordlen, stookeTol) && !IsNearLastSegment(point, curve, chordlen, stookeTol))
			{
				Vector3D tan;
				Vector3D curveTang;
				Vector3D[] temp;

				// With one derivative requested, entry 0 is the position and entry 1 is the first
				// derivative at t.
				temp = curve.Evaluate(t, 1);
				tan = temp[0];
				curveTang = temp[1];
				curveTang.Normalize();

				if (tan.AsPoint.DistanceTo(point) < stookeTol)
				{
					if (curve.Domain.Includes(t, true) && Vector3D.AreParallel(curveTang, tangent, dotol))
					{
						nMergePoint++;
						mixedTangents = Vector3D.AreCoincident(curveTang, tangent, dotol);
						return true;
					}
				}
			}

			return false;
		}//Point to Curve

		/// <summary>
		/// Exact structural comparison: degree, knot count and control point count must match, each
		/// control point must match in forward or mirrored order, domain lengths and knots must
		/// agree within a relative tolerance, and the first two control points then decide the
		/// orientation.
		/// </summary>
		internal static CoincidenceResult CompareIdenticalCurves(Curve curveA, Curve curveB)
		{
			if (curveA.Degree != curveB.Degree || curveA.KnotVector.Length != curveB.KnotVector.Length || curveA.ControlPoints.Length != curveB.ControlPoints.Length)
				return CoincidenceResult.NotConnected;

			int i;
			int n = curveA.ControlPoints.Length;
			for (i = 0; i < n; i++)
			{
				// A point passes if it matches the same index or the mirrored index n - i - 1 in
				// curveB; e.g. with n = 4, index 0 is compared with indices 0 and 3.
				if (!ArePointsCoincident(curveA.ControlPoints[i], curveB.ControlPoints[i]) && !ArePointsCoincident(curveA.ControlPoints[i], curveB.ControlPoints[n - i - 1]))
					return CoincidenceResult.NotConnected;
			}


			// The tolerance is the shorter domain length times Utility.alsn, so it scales with the
			// parameter range.
			double tolerance = ((curveA.Domain.Length < curveB.Domain.Length) ? curveA.Domain.Length * Utility.alsn : curveB.Domain.Length * Utility.alsn);

			if (Math.Abs(curveA.Domain.Length - curveB.Domain.Length) > tolerance)
				return CoincidenceResult.NotConnected;

			{
				int id = curveA.KnotVector.Length;
				for (i = 0; i < id; i++)
				{
					if (Math.Abs(curveA.KnotVector[i] - curveB.KnotVector[i]) > tolerance && Math.Abs(curveA.KnotVector[i] + curveB.KnotVector[id - i - 1]) > tolerance)
						return CoincidenceResult.NotConnected;
				}
			}

			// If the first two control points coincide, both curves run the same way; otherwise
			// the mirrored match means they run opposite.
			if (ArePointsCoincident(curveA.ControlPoints[0], curveB.ControlPoints[0]) && ArePointsCoincident(curveA.ControlPoints[1], curveB.ControlPoints[1]))
				return CoincidenceResult.SplineIdentical;
			else
				return CoincidenceResult.SplineIdenticalOpposite;
		}

		/// <summary>
		/// Only the Euclid points are compared, component by component through Utility.Compare, so
		/// the weights are not compared on their own.
		/// </summary>
		private static bool ArePointsCoincident(Point4D A, Point4D B)
		{
			Point3D AE = A.Euclid;
			Point3D BE = B.Euclid;
			if (Utility.Compare(AE.X, BE.X) == 0 && Utility.Compare(AE.Y, BE.Y) == 0 && Utility.Compare(AE.Z, BE.Z) == 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Tries to create a <see cref="Curve"/> approximation to input data points adding constraint to tangents at beginning and end points. 
		/// </summary>
		/// <param name="Q">A collection of sequential 3D points.</param>
		/// <param name="err">Max tolerance between approximating curve and input points.</param>
		/// <param name="tangents">The returned tangent vectors, one for each input point.</param>
		/// <param name="cornerEnd">True if the user wants to achieve an 'angle' appearance at the end of the curve.</param>
		public static Curve LocalApproximation(IList<Point3D> Q, double err, out Vector3D[] tangents, bool cornerEnd = false)
		{
			int i;
			int n = Q.Count;
			// With two points the result is a straight line, and both returned tangents equal its
			// start tangent.
			if (n == 2)
			{
				Line ln = new Line(Q[0], Q[1]);
				Vector3D tg = ln.StartTangent;
				tangents = new Vector3D[] { tg, tg };


				return ln.GetNurbsForm();
			}

			IList<PointTangent> pt = new List<PointTangent>();

			Vector3D[] dummyArr;
			// Tangents are estimated for every point and paired with it; the segment start offsets
			// returned by ApproximateSegments are discarded here.
			tangents = EstimateTangents(Q, false, out dummyArr, cornerEnd);
			for (i = 0; i < n; i++)
				pt.Add(new PointTangent(Q[i].X, Q[i].Y, Q[i].Z, tangents[i].X, tangents[i].Y, tangents[i].Z));

			int[] approxoffset;
			return ApproximateSegments(pt, err, out approxoffset);
		}

		/// <summary>
		/// Tries to create a <see cref="Curve"/> approximation to input data points adding constraint to tangents at beginning and end points. 
		/// </summary>
		/// <param name="Q">A collection of sequential 3D points.</param>
		/// <param name="err">Max tolerance between approximating curve and input points.</param>
		public static Curve LocalApproximation(IList<PointTangent> Q, double err)
		{
			int[] approxoffset;
			return ApproximateSegments(Q, err, out approxoffset);
		}

		/// <summary>
		/// Fits a chain of pieces through points with tangents and merges them into one curve whose
		/// parameters run from 0 to 1. approxoffset receives the start index of each piece,
		/// followed by the last index.
		/// </summary>
		internal static Curve ApproximateSegments(IList<PointTangent> Q, double err, out int[] approxoffset)
		{
			approxoffset = new int[0];
			Q = Utility.RemoveDuplicates(Q);

			// Tangent norms has to be normalized to one
			foreach (PointTangent pt in Q)
			{

				Vector3D nt = pt.Tangent;
				nt.Normalize();
				pt.Tx = nt.X;
				pt.Ty = nt.Y;
				pt.Tz = nt.Z;
			}


			// Fewer than two distinct points cannot be fitted; the caller gets null and an empty
			// offset array.
			if (Q.Count < 2)
				return null;

			List<ICurve> CurveList = new List<ICurve>();

			// Sample points vector attach with tangents
			int s = 0;

			int e = Q.Count - 1;
			List<int> aprrc = new List<int>();
			SubdivideFit(s, e, Q, err, CurveList, aprrc);
			// Offsets list piece starts plus the final index, e.g. pieces over [0..4] and [4..8]
			// give {0, 4, 8}.
			aprrc.Add(e);

			approxoffset = aprrc.ToArray();

			// Each piece's knots are scaled by its own length, so longer pieces take a larger
			// share of the merged parameter range.
			foreach (Curve c in CurveList)
				KnotVectorExtender.Scale(c.knots, c.Length());

			Curve result = Merge(CurveList, false, true);

			double[] knots = result.knots;
			// The knots are shifted so that they start at zero and then divided by the upper
			// bound, e.g. a merged domain [0, 12] is divided by 12 to give [0, 1].
			KnotVectorExtender.Offset(knots, -result.Domain.Low);
			double[] k = result.knots;
			KnotVectorExtender.Scale(k, 1d / result.Domain.High);

			return result;
		}
		#region compute local interpolation

		/// <summary>
		/// Greedy fit: the whole remaining range is tried first. On failure the end index is halved
		/// toward s until a piece fits, and then the procedure restarts from that end to the last
		/// point. If the range shrinks to a single index, the procedure stops with no piece for
		/// that stretch.
		/// </summary>
		private static void SubdivideFit(int s, int e, IList<PointTangent> Q1, double err, List<ICurve> CurveList, List<int> approxpoints)
		{
			bool ret;
			Curve C;

			ret = TryFitSegment(s, e, Q1, err, out C);

			if (ret)
			{
				CurveList.Add(C);
				approxpoints.Add(s);
				return;
			}

			do
			{
				// Integer halving, e.g. s = 0 and e = 16 tries e = 8, then 4, 2 and 1.
				e = s + ((e - s) / 2);
				if (e == s)
					return;

				ret = TryFitSegment(s, e, Q1, err, out C);

				if (ret)
				{
					CurveList.Add(C);
					approxpoints.Add(s);
					s = e;
					e = Q1.Count - 1;
					SubdivideFit(s, e, Q1, err, CurveList, approxpoints);
				}

			} while (!ret);
		}

		/// <summary>
		/// Tries to fit one cubic Bezier piece Q0, Q0 + Al*StT, Q3 + Be*EnT, Q3 over points s..e.
		/// Al and Be are estimated for each interior point and averaged, then each point is checked
		/// against err.
		/// </summary>
		private static bool TryFitSegment(int s, int e, IList<PointTangent> Q1, double err, out Curve C)
		{
			C = null;

			int j;

			Point3D Q0 = Q1[s];//start point
			Vector3D StT;
			Point3D Q3 = Q1[e];//end point

			StT = Q1[s].Tangent;
			Vector3D EnT = Q1[e].Tangent;

			// Adjacent points always succeed: they are interpolated locally and replaced by a line
			// when the four-point result is linear.
			if (e - s == 1)
			{
				C = LocalInterpolation(new List<PointTangent> { Q1[s], Q1[e] });
				Segment3D temp;
				if (C.ControlPointCount() == 4 && C.IsLinear(1e-12, out temp))
					C = new Line(C.ctrlPoints[0], C.ctrlPoints[3]).GetNurbsForm();

				return true;
			}

			int n = e - s;//number of points to approximate

			// Points within err of the chord become a degree-1 curve, which avoids the
			// tangent-based solve.
			if (IsNearlyLinear(s, e, Q1, err))
			{
				C = new Curve(1, Q0, Q3);
				return true;
			}

			double[] ValueAl = new double[n];
			double[] ValueBe = new double[n];

			double[] Q1Knots, Knots;
			// The returned total chord length sets the scale for the later tolerances; 0.1% of it
			// is used as the in-plane distance limit.
			double ChordLen = NurbsBase.ChordLengthParametrization(s, e + 1, Q1, out Q1Knots, out Knots, false);
			double chordlenght = ChordLen * 0.001;

			//two points with the same coordinates
			if (Point3D.AreEqual(Q0, Q3, ChordLen * Utility.also))
				return false;

			Vector3D diff = new Vector3D(Q0, Q3);
			if (diff.IsZero)
				return false;

			diff.Normalize();

			// A zero start tangent, or one parallel to the chord, cannot span the plane built
			// next, so the fit is refused.
			if (StT.IsZero || Vector3D.AreParallel(diff, StT, Utility.alsn))
				return false;

            //INITIAL CURVE: control points are found on segments defined by curve's starting/ending points and their tangents
			var pl = new Plane(Q0, diff, StT);
			int i;
			for (i = 1; i < n; i++)
			{
                Point3D Q = Q1[i + s];
                Vector3D mt = Q1[i + s].Tangent;

                // The in-plane branch applies when the point lies near the plane through Q0
                // spanned by the chord and the start tangent, and the end tangent is orthogonal to
                // the plane's AxisZ within 0.01.
                if (Math.Abs(pl.DistanceTo(Q)) < chordlenght && Vector3D.AreOrthogonal(EnT, pl.AxisZ, 0.01))
				{//point included in plane. Plane defined by tangent at start point, start and end points

					NurbsBase.ChordLengthParametrization(e + 1 - s, Q1Knots, ChordLen, out Knots, false);

					double u = Knots[i];

					// These factors form the cubic Bernstein terms: u1^3, 3u1^2u, 3u1u^2 and u^3.
					// At u = 0.5 they are 0.125, 0.375, 0.375 and 0.125.
					double u1 = 1 - u;
					double BEZ03 = u1 * u1;
					double BEZ30 = u * u;
					double BEZ100 = (u1 * u1 * u1);
					double BEZ111 = (u * u * u);

					// Rows 0 to 2 express that the curve passes through Q at parameter u, with Al
					// and Be as unknowns. Rows 3 to 5 use cross products with the sampled tangent
					// mt to make the derivative at u parallel to it. The 6x2 system is solved by
					// SolveLinearSystemQR.
					double[,] A = new double[6, 2];
					A[0, 0] = (3 * BEZ03 * u) * StT.X;
					A[0, 1] = (3 * u1 * BEZ30) * EnT.X;
					A[1, 0] = (3 * BEZ03 * u) * StT.Y;
					A[1, 1] = (3 * u1 * BEZ30) * EnT.Y;
					A[2, 0] = (3 * BEZ03 * u) * StT.Z;
					A[2, 1] = (3 * u1 * BEZ30) * EnT.Z;

					var B = new double[6];
					B[0] = Q.X - (BEZ100 + (3 * BEZ03 * u)) * Q0.X - (BEZ111 + (3 * u1 * BEZ30)) * Q3.X;
					B[1] = Q.Y - (BEZ100 + (3 * BEZ03 * u)) * Q0.Y - (BEZ111 + (3 * u1 * BEZ30)) * Q3.Y;
					B[2] = Q.Z - (BEZ100 + (3 * BEZ03 * u)) * Q0.Z - (BEZ111 + (3 * u1 * BEZ30)) * Q3.Z;

					Vector3D StCrss = Vector3D.Cross(mt, StT);
					Vector3D EnCrss = Vector3D.Cross(mt, EnT);

					//cross function
					A[3, 0] = (u1 * (u1 - 2 * u)) * StCrss.X;
					A[3, 1] = (u * (2 * u1 - u)) * EnCrss.X;
					A[4, 0] = (u1 * (u1 - 2 * u)) * StCrss.Y;
					A[4, 1] = (u * (2 * u1 - u)) * EnCrss.Y;
					A[5, 0] = (u1 * (u1 - 2 * u)) * StCrss.Z;
					A[5, 1] = (u * (2 * u1 - u)) * EnCrss.Z;

					Vector3D VcSut = Vector3D.Cross(mt, new Vector3D(Q3, Q0));
					B[3] = 2 * u1 * u * VcSut.X;
					B[4] = 2 * u1 * u * VcSut.Y;
					B[5] = 2 * u1 * u * VcSut.Z;

					double[] Alal = NurbsBase.SolveLinearSystemQR(A, B);

					double Al = Alal[0];
					double Be = Alal[1];

					// Al must be positive and Be negative, so the inner control points lie ahead
					// of Q0 along StT and behind Q3 along EnT.
					if ((Al > 0) && (Be < 0))
					{
						ValueAl[i] = Al;
						ValueBe[i] = Be;
					}
					else
						return false;
				}
				else
				{
					//point not included in plane, approximation of weights and initial alphas based on derivative computation
					var trial = new Segment3D(Q, Q + EnT);
					Point3D S;
					if (!trial.IntersectWith(pl, true, out S))
						return false;

					double ang, tln;
					Point3D P;
					Utility.Intersect3DLines(Q1[s], new Vector3D(Q1[s], Q1[e]), S, StT, out ang, out tln, out P);

					double alpha1 = P.DistanceTo(Q1[e]) / Q1[s].DistanceTo(Q1[e]);
					if (alpha1 < 0 || alpha1 > 1)
						return false;

					var alnew = SolveParameter(alpha1);
					Knots[i] = alnew;
					if (Knots[i] < 0 || Knots[i] > 1)
						return false;

					double SoD = P.DistanceTo(S);
					double QoM = -S.DistanceTo(Q);
					ValueAl[i] = SoD / NurbsBase.Bernstain(1, 3, Knots[i]);
					ValueBe[i] = QoM / NurbsBase.Bernstain(2, 3, Knots[i]);
				}
			}

			double AlTotal = 0;
			double BeTotal = 0;

			int ii;
			for (ii = 1; ii < n; ii++)
			{
				AlTotal += ValueAl[ii];
				BeTotal += ValueBe[ii];
			}

			// The averages run over the n - 1 interior points, e.g. s = 0 and e = 4 average the
			// values at indices 1, 2 and 3.
			AlTotal /= (n - 1);
			BeTotal /= (n - 1);

			// Offsets longer than the whole chord length are rejected.
			if (AlTotal > ChordLen || BeTotal < -ChordLen)
				return false;

			Point3D Q1Point = Q0 + AlTotal * StT;
			Point3D Q2Point = Q3 + BeTotal * EnT;

			C = new Curve(3, Q0, Q1Point, Q2Point, Q3);

			// A point passes if the spread of its own Al and Be around the averages moves the
			// curve less than err. Otherwise its closest parameter is refined: a projection error
			// within err passes, a larger one stops the loop, and a failed refinement fails the
			// fit.
			for (j = 1; j < n; j++)
			{
				double uuu = Knots[j];
				double pnto_errAl = ValueAl[j] - AlTotal;
				double pnto_errBe = ValueBe[j] - BeTotal;
                //ERROR DUE AL APPROX
				if (((pnto_errAl * NurbsBase.Bernstain(1, 3, uuu) * uuu * StT) - (pnto_errBe * NurbsBase.Bernstain(2, 3, uuu) * uuu * EnT)).Length < err)
					continue;

                //ERROR DUE PROJECTION
                Vector3D projectDer;
                Vector3D projectErr;
				if (C.RefineClosestParameter(Q1[j + s], ref uuu, false, out projectErr, out projectDer))
				{
					if (projectErr.Length <= err)
						continue;
					else
						break;
				}
				else
					return false;
			}
			// Reaching j == n means every interior point passed.
			if (j == n)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Newton iteration for the parameter at which the sum of the first two Bernstain terms
		/// equals a, starting from 1 - a. The value is clamped to [0,1], and the loop stops when F
		/// drops below 1e-15, when the value stops changing, or after at most nine steps.
		/// </summary>
		private static double SolveParameter(double a) //find the new alpha value for the initial curve
		{

			double bezier = 1 - a;
			double iter;
			double lower_bound = 0;
			double upper_bound = 1;

			int ind = 0;
			do
			{
				double F = NurbsBase.Bernstain(0, 3, bezier) + NurbsBase.Bernstain(1, 3, bezier) - a;
				if (Math.Abs(F) < 1e-15)
					break;

				double dF = NurbsBase.BernstainDer(0, 3, bezier) + NurbsBase.BernstainDer(1, 3, bezier);

				iter = bezier - F / dF;

				if (iter < lower_bound)
					iter = lower_bound;
				else if (iter > upper_bound)
					iter = upper_bound;

				if (bezier == iter) break;
				bezier = iter;

			} while (ind++ < 8);

			// A NaN, for example from 0/0 when F and dF both vanish, passes the clamps because
			// comparisons with NaN are false, so it is mapped to 0 here.
			if (double.IsNaN(bezier))
				return 0;
			else
				return bezier;
		}

		private static bool IsNearlyLinear(int st, int en, IList<PointTangent> Q1, double error)
		{
			int i;
			// Distinct indices with coincident end points give no chord to measure against, so
			// such a range is not treated as linear.
			if ((Utility.Compare(
				Q1[st].X, Q1[en].X) == 0 && Utility.Compare(
					Q1[st].Y, Q1[en].Y) == 0 && Utility.Compare(
						Q1[st].Z, Q1[en].Z) == 0) && en - st > 0)
				return false;

			Segment3D l = new Segment3D(Q1[st], Q1[en]);

			for (i = st + 1; i < en; i++)
			{
				// ClosestPointTo returns a segment parameter, which PointAt turns into the foot
				// point used for the distance.
				if (Q1[i].DistanceTo(l.PointAt(l.ClosestPointTo(Q1[i]))) > error)
				return false;
			}

			return true;
		}

		#endregion
		/// <summary>
		/// Tries to create a <see cref="Curve"/> approximation to input point data using a global approach.
		/// </summary>
		/// <param name="Q">A collection of 3D points.</param>
		/// <param name="deg">Target degree</param>
		/// <param name="err">Max tolerance between approximating curve and input points </param>
		public static Curve GlobalApproximation(IList<Point3D> Q, int deg, double err)
		{
			double[] d;
			// Parameters come from chord lengths; if FitApproximation fails, the caller gets null
			// instead of a partial curve.
			ChordLengthParametrization(Q, out d, false);
			Curve c = new Curve();
			if (!c.FitApproximation(Q, d, deg, err))
				return null;       

			c.UpdateGeometricalAttributes();   

			return c;
		}

		/// <summary>
		/// Starts from a degree-1 curve through every point. Each pass removes knots within err and
		/// records the control point count; while below p, it raises every distinct knot's
		/// multiplicity by one and solves least squares at degree i + 1. If that solve fails, it
		/// elevates the degree instead. Every pass is followed by a fit check.
		/// </summary>
		private bool FitApproximation(IList<Point3D> Q, double[] u, int p, double err)
		{
			int i;

			int pts = Q.Count;

			var Knots1 = new double[pts];

			degree = 1;
			// InitializeBasis writes the knot array into adkd and one control point per data point
			// into acdr.
			InitializeBasis(Q, u, this.degree, out this.adkd, out this.acdr);

			int flag, k;


			double[] Error = new double[Q.Count];

			int endoff;

			int oldNCpts = this.ControlPointCount();



			endoff = 0;
			for (i = 1; i <= p + 1; i++)
			{
				RemoveKnotsWithinTolerance(u, Error, err);

				endoff = this.ControlPointCount();

				if (i == p)
				{
					//Last Turn need to check everything
					break;
				}

				if (i < p)
				{
					// The loop adds one copy of each distinct knot value, e.g. {0,0,0.5,1,1}
					// becomes {0,0,0,0.5,0.5,1,1,1}; with i = 1 the count passed is 8 - 1 - 1 - 1
					// = 5 control points for degree 2.
					System.Array.Resize(ref Knots1, this.knots.Length * 2);
					Knots1[0] = this.knots[0];
					flag = 1;

					for (k = 1; k < this.knots.Length; k++)
					{
						if (this.knots[k] > this.knots[k - 1])
							Knots1[flag++] = this.knots[k - 1];
						Knots1[flag++] = this.knots[k];
					}

					Knots1[flag++] = this.knots[this.knots.Length - 1];
					System.Array.Resize(ref Knots1, flag);

					Point4D[] ctrlPoints0;
					bool goodParams = SolveLeastSquares(Q, i + 1, Knots1.Length - i - 1 - 1, u, Knots1, out ctrlPoints0);

					if (goodParams)
					{
						//Okay ;
						this.ctrlPoints = ctrlPoints0;

						this.knots = Knots1;
						this.degree = i + 1;
					}
					else
					{
						//Inc Degree to refresh alpha coefficients
						DegreeElevate(1);
					}
				}
				else
				{
					Point4D[] ctrlPoints0;
					if (SolveLeastSquares(Q, i, this.ControlPointCount(), u, this.knots, out ctrlPoints0))
					{
						this.ctrlPoints = ctrlPoints0;
						this.degree = i;
					}
				}
				if (!CheckFit3D(Q, u, Error, err))
					return false;
			}

			// If the control point count after the last knot removal equals the count before the
			// loop, the curve is kept as-is. Otherwise the points are re-solved at the final
			// degree with that count and checked once more.
			if (oldNCpts == endoff)
				return true;//STOP
			else
			{
				Point4D[] ctrlPoints0;
				if (SolveLeastSquares(Q, i, endoff, u, this.knots, out ctrlPoints0))
					this.ctrlPoints = ctrlPoints0;
			}

			if (!CheckFit3D(Q, u, Error, err))
				return false;

			RemoveKnotsWithinTolerance(u, Error, err);

			return true;
		}


		/// <summary>
		/// Same procedure as FitApproximation for 4D points, using the weighted least-squares
		/// solver and CheckFit4D. u is cloned, so the working parameter array is separate from the
		/// caller's.
		/// </summary>
		internal bool FitApproximationHomogeneous(IList<Point4D> Q, double[] u, int p, double err)
		{
			int i;

			double[] uu = (double[])u.Clone();

			int pts = Q.Count;
			var Knots1 = new double[pts];
			degree = 1;
			PrepareKnotsAndPoints(Q, uu, this.degree, out this.adkd, out this.acdr);

			int flag, k;



			double[] Error = new double[Q.Count] ;

			int endoff;

			int oldNCpts = this.ControlPointCount();


			endoff = 0;
			for (i = 1; i <= p + 1; i++)
			{
				RemoveKnotsWithinTolerance(uu, Error, err);

				endoff = this.ControlPointCount();

				if (i == p)
				{
					//Last Turn need to check everything
					break;
				}

				if (i < p)
				{
					System.Array.Resize(ref Knots1, this.knots.Length * 2);
					Knots1[0] = this.knots[0];
					flag = 1;

					for (k = 1; k < this.knots.Length; k++)
					{
						if (this.knots[k] > this.knots[k - 1])
							Knots1[flag++] = this.knots[k - 1];
						Knots1[flag++] = this.knots[k];
					}

					Knots1[flag++] = this.knots[this.knots.Length - 1];
					System.Array.Resize(ref Knots1, flag);


					Point4D[] ctrlPoints0;
					bool goodParams = SolveLeastSquaresWeighted(Q, i + 1, Knots1.Length - i - 1 - 1, uu, Knots1, out ctrlPoints0);

					if (goodParams)
					{
						//Okay ;
						this.ctrlPoints = ctrlPoints0;

						this.knots = Knots1;
						this.degree = i +1;
					}
					else
					{
                        //Inc Degree to refresh alpha coefficients
                        DegreeElevate(1);
					}
				}
				else
				{
					Point4D[] ctrlPoints0;
					if (SolveLeastSquaresWeighted(Q, i, this.ControlPointCount(), uu, this.knots, out ctrlPoints0))
					{
						this.ctrlPoints = ctrlPoints0;
						this.degree = i;
					}
				}
				if (!CheckFit4D(Q, uu, Error, err))
					return false;
			}

			if (oldNCpts == endoff)
				return true;//STOP
			else
			{
				Point4D[] ctrlPoints0;
				if (SolveLeastSquaresWeighted(Q, i, endoff, uu, this.knots, out ctrlPoints0))
					this.ctrlPoints = ctrlPoints0;
			}

			if (!CheckFit4D(Q, uu, Error, err))
				return false;


			RemoveKnotsWithinTolerance(uu, Error, err);

			return true;
		}

		/// <summary>
		/// Builds a clamped degree-p knot vector around the parameters, e.g. n = 4, p = 1 and u =
		/// {0, 0.3, 0.7, 1} give {0, 0, 0.3, 0.7, 1, 1}. Each data point becomes one control point,
		/// and u must fit in the n + p + 1 slots after the leading entry.
		/// </summary>
		private static void InitializeBasis(IList<Point3D> Q, double[] u, int p, out double[] U, out Point4D[] NewPoint_LS)
		{
			int i;
			int n = Q.Count;

			NewPoint_LS = new Point4D[n];
			U = new double[n + p + 1];
			U[0] = 0;
			int cindex = 1;
			for (i = 0; i < u.Length; i++)
				U[i + cindex] = u[i];
			U[U.Length - 1] = 1;

			for (i = 0; i < n; i++)
				NewPoint_LS[i] = new Point4D(Q[i]);
		}
		#endregion
	}
}
