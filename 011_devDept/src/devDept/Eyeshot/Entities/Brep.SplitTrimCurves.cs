/*
 * Splits two coincident edge curves during Boolean intersection at the points where one curve's
 * ends fall strictly inside the other. Each edge curve is split together with its two trimming
 * curves, and the kept pieces are appended to three parallel output lists: one for edges and one
 * for each trim family. The first edge's split points come from the second edge's ends, and the
 * reverse. Stored surface parameters on the trim curves' initial points are reused where they
 * match, and are otherwise recomputed by point inversion. The same partial class also exposes
 * plane, surface and curve intersection entry points that gather results face by face.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Serialization;


namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity , IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		#region BooleanIntersectionsSupportTools
		/// <summary>
		/// Takes x with its trims y and z, and x1 with its trims y1 and z1. It appends matching
		/// pieces to axes, ayes and azes, so index k in each list belongs together. It returns
		/// false for an unhandled Coincidence value or when split counts disagree. If the second
		/// group fails its count check, the entries already appended for the first group stay in
		/// the lists.
		/// </summary>
		internal static bool SplitTrimCurves(ICurve x, ICurve y, ICurve z, ICurve x1, ICurve y1, ICurve z1, List<ICurve> axes, List<ICurve> ayes, List<ICurve> azes, Utility.Coincidence o, double toler, double bool_intersection_tolerance)
		{
			// The order of the first 6 parameters is important: the first curve with its two trimming curves
			// and the second curve with its two trimming curves are split separately.

			ICurve curve = (ICurve)x.Clone();
			// The trim arguments must be TrimCurve instances, or these casts throw
			// InvalidCastException.
			TrimCurve curve2 = (TrimCurve)y;
			TrimCurve curve3 = (TrimCurve)z;

			ICurve curve1 = (ICurve)x1.Clone();
			TrimCurve curve21 = (TrimCurve)y1;
			TrimCurve curve31 = (TrimCurve)z1;

			// These flags choose which end pieces are kept after splitting. The First flag keeps
			// piece 0 and the Last flag keeps the final piece; pieces between them are dropped.
			bool curveFirstAdded = false, curveLastAdded = false, curve1FirstAdded = false, curve1LastAdded = false;

			var vendorSurfaceTolerance = toler;
			// Lists without a 1 hold split data for x and its trims (3D points, then UV points on
			// y's and z's surfaces). Lists with a 1 hold the same for x1, y1 and z1.
			var tempPoints = new List<Point3D>(2);
			var tempPoints1 = new List<Point3D>(2);
			var tempPoints2 = new List<Point3D>(2);
			var tempPoints21 = new List<Point3D>(2);
			var tempPoints3 = new List<Point3D>(2);
			var tempPoints31 = new List<Point3D>(2);

			double t;
			Point2D pX0, pX1;
			double t2;
			Point2D pY0, pY1;
			double t3;
			Point2D pZ0, pZ1, pZ00, pZ01;

			// When the edges run opposite ways, one copy is flipped so the start/end tests below
			// compare ends that correspond. The mode chooses which copy is flipped.
			if (Vector3D.AreOpposite(curve.StartTangent, curve1.StartTangent))
			{
				// Reverse wrt type

				if (o == Utility.Coincidence.intersectWithFirst)
				{
					curve.Reverse();
				}
				else
				{
					curve1.Reverse();
				}
			}

			// The stored initial points are read before any pieces exist. They are later assigned
			// to the ends of the new trim pieces.
			var curve2AddEndPoint = curve2.EndInitialPoint;
			var curve2AddStartPoint = curve2.StartInitialPoint;

			var curve21AddEndPoint = curve21.EndInitialPoint;
			var curve21AddStartPoint = curve21.StartInitialPoint;

			// In this mode, curve's ends are projected onto curve1, so only x1 and its trims can
			// be split.
			if (o == Utility.Coincidence.intersectWithFirst)
			{

				// Find internal intersections

				//Start Point 
				curve1.Project(curve.StartPoint, out t);
				// Within tolerance, a parameter counts as interior only if it is inside the domain
				// and equal to neither end. For a domain of [0, 10], t = 4 becomes a split point,
				// while t = 0 or t = 10 is skipped, because splitting there would leave an empty
				// piece.
				if (curve1.Domain.Includes(t, vendorSurfaceTolerance))
				{
					if (!Utility.AreEqual(t, curve1.Domain.Low, curve1.Domain.Length))
					{
						if (!Utility.AreEqual(t, curve1.Domain.High, curve1.Domain.Length))
						{
							tempPoints1.Add(curve.StartPoint);          // My internal point

							// When the stored start point already has parameters on this trim
							// curve's surface, they are reused. Otherwise the 3D point is inverted
							// onto the surface within bool_intersection_tolerance.
							if (curve2AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddStartPoint.startPointCurveOwner, curve21.OwnerSurface))
							{
								pX0 = new Point3D(curve2AddStartPoint.u, curve2AddStartPoint.v);
							}
							else
							{
								curve21.OwnerSurface.PointInversion(curve.StartPoint, bool_intersection_tolerance, out pX0);
							}

							if (!curve2AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddStartPoint.startPointCurveOwner, curve31.OwnerSurface))
							{
								pX1 = new Point3D(curve2AddStartPoint.s, curve2AddStartPoint.t);
							}
							else
							{
								curve31.OwnerSurface.PointInversion(curve.StartPoint, bool_intersection_tolerance, out pX1);
							}


							// The UV results go into separate lists. Each trim curve is then split
							// at its own parameter-space points, in the same order as the 3D
							// points.
							tempPoints21.Add(new Point3D(pX0.X, pX0.Y));
							tempPoints31.Add(new Point3D(pX1.X, pX1.Y));
							// Curve's start lies inside curve1, so x1's piece from its start to
							// that point is kept.
							curve1FirstAdded = true;
						}
					}
				}

				//End Point 
				curve1.Project(curve.EndPoint, out t);
				if (curve1.Domain.Includes(t, vendorSurfaceTolerance))
				{
					if (!Utility.AreEqual(t, curve1.Domain.Low, curve1.Domain.Length))
					{
						if (!Utility.AreEqual(t, curve1.Domain.High, curve1.Domain.Length))
						{
							tempPoints1.Add(curve.EndPoint);

							if (curve2AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddEndPoint.startPointCurveOwner, curve21.OwnerSurface))
							{
								pX0 = new Point3D(curve2AddEndPoint.u, curve2AddEndPoint.v);
							}
							else
							{
								curve21.OwnerSurface.PointInversion(curve.EndPoint, bool_intersection_tolerance, out pX0);
							}

							if (!curve2AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddEndPoint.startPointCurveOwner, curve31.OwnerSurface))
							{
								pX1 = new Point3D(curve2AddEndPoint.s, curve2AddEndPoint.t);
							}
							else
							{
								curve31.OwnerSurface.PointInversion(curve.EndPoint, bool_intersection_tolerance, out pX1);
							}

							tempPoints21.Add(new Point3D(pX0.X, pX0.Y));
							tempPoints31.Add(new Point3D(pX1.X, pX1.Y));
							curve1LastAdded = true;
						}
					}
				}
			}
			else if (o == Utility.Coincidence.intersectWithFirstExtended)
			{

				// Find internal intersections

				//Start Point 
				curve.Project(curve1.StartPoint, out t2);
				if (curve.Domain.Includes(t2, vendorSurfaceTolerance))
				{
					if (!Utility.AreEqual(t2, curve.Domain.Low, curve.Domain.Length))
					{
						if (!Utility.AreEqual(t2, curve.Domain.High, curve.Domain.Length))
						{
							tempPoints.Add(curve1.StartPoint);

							if (curve21AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddStartPoint.startPointCurveOwner, curve2.OwnerSurface))
							{
								pY0 = new Point3D(curve21AddStartPoint.u, curve21AddStartPoint.v);
							}
							else
							{
								curve2.OwnerSurface.PointInversion(curve1.StartPoint, bool_intersection_tolerance, out pY0);
							}

							if (!curve21AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddStartPoint.startPointCurveOwner, curve3.OwnerSurface))
							{
								pY1 = new Point3D(curve21AddStartPoint.s, curve21AddStartPoint.t);
							}
							else
							{
								curve3.OwnerSurface.PointInversion(curve1.StartPoint, bool_intersection_tolerance, out pY1);
							}


							tempPoints2.Add(new Point3D(pY0.X, pY0.Y));
							tempPoints3.Add(new Point3D(pY1.X, pY1.Y));
							curveFirstAdded = true;
						}
					}
				}

				//End Point 
				curve.Project(curve1.EndPoint, out t2);
				if (curve.Domain.Includes(t2, vendorSurfaceTolerance))
				{
					if (!Utility.AreEqual(t2, curve.Domain.Low, curve.Domain.Length))
					{
						if (!Utility.AreEqual(t2, curve.Domain.High, curve.Domain.Length))
						{
							tempPoints.Add(curve1.EndPoint);

							if (curve21AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddEndPoint.startPointCurveOwner, curve2.OwnerSurface))
							{
								pY0 = new Point3D(curve21AddEndPoint.u, curve21AddEndPoint.v);
							}
							else
							{
								curve2.OwnerSurface.PointInversion(curve1.EndPoint, bool_intersection_tolerance, out pY0);
							}

							if (!curve21AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddEndPoint.startPointCurveOwner, curve3.OwnerSurface))
							{
								pY1 = new Point3D(curve21AddEndPoint.s, curve21AddEndPoint.t);
							}
							else
							{
								curve3.OwnerSurface.PointInversion(curve1.EndPoint, bool_intersection_tolerance, out pY1);
							}

							tempPoints2.Add(new Point3D(pY0.X, pY0.Y));
							tempPoints3.Add(new Point3D(pY1.X, pY1.Y));
							curveLastAdded = true;
						}
					}
				}
			}
			else if (o == Utility.Coincidence.scisiIntersectionPerStranieri)
			{
				// Find internal intersections

				// When a point of the second curve lies inside the first curve, the first curve is split there
				// and the opposite point of the first curve is tested against the second curve.

				bool startSplit = false;

				//Start Point 
				curve.Project(curve1.StartPoint, out t3);
				if (curve.Domain.Includes(t3, vendorSurfaceTolerance))
				{
					if (!Utility.AreEqual(t3, curve.Domain.Low, curve.Domain.Length))
					{
						if (!Utility.AreEqual(t3, curve.Domain.High, curve.Domain.Length))
						{
							// Records that the start split was found, so the end-point test below
							// is skipped.
							startSplit = true;

							tempPoints.Add(curve1.StartPoint);

							if (curve21AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddStartPoint.startPointCurveOwner, curve2.OwnerSurface))
							{
								pZ0 = new Point3D(curve21AddStartPoint.u, curve21AddStartPoint.v);
							}
							else
							{
								curve2.OwnerSurface.PointInversion(curve1.StartPoint, bool_intersection_tolerance, out pZ0);
							}

							if (!curve21AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddStartPoint.startPointCurveOwner, curve3.OwnerSurface))
							{
								pZ1 = new Point3D(curve21AddStartPoint.s, curve21AddStartPoint.t);
							}
							else
							{
								curve3.OwnerSurface.PointInversion(curve1.StartPoint, bool_intersection_tolerance, out pZ1);
							}

							tempPoints2.Add(new Point3D(pZ0.X, pZ0.Y));
							tempPoints3.Add(new Point3D(pZ1.X, pZ1.Y));
							// A single split point yields two pieces of x, and both are kept.
							curveFirstAdded = curveLastAdded = true;

							// End point of the first curve inside the second one
							double t4;
							// The opposite end of curve is then tested inside curve1. When it is
							// interior, only x1's final piece is kept.
							curve1.Project(curve.EndPoint, out t4);
							if (curve1.Domain.Includes(t4, vendorSurfaceTolerance) &&
								!Utility.AreEqual(t4, curve1.Domain.Low, curve1.Domain.Length) &&
								!Utility.AreEqual(t4, curve1.Domain.High, curve1.Domain.Length))
							{
								tempPoints1.Add(curve.EndPoint);

								if (curve2AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddEndPoint.startPointCurveOwner, curve21.OwnerSurface))
								{
									pZ0 = new Point3D(curve2AddEndPoint.u, curve2AddEndPoint.v);
								}
								else
								{
									curve21.OwnerSurface.PointInversion(curve.EndPoint, bool_intersection_tolerance, out pZ0);
								}

								if (!curve2AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddEndPoint.startPointCurveOwner, curve31.OwnerSurface))
								{
									pZ1 = new Point3D(curve2AddEndPoint.s, curve2AddEndPoint.t);
								}
								else
								{
									curve31.OwnerSurface.PointInversion(curve.EndPoint, bool_intersection_tolerance, out pZ1);
								}

								tempPoints21.Add(new Point3D(pZ0.X, pZ0.Y));
								tempPoints31.Add(new Point3D(pZ1.X, pZ1.Y));
								curve1FirstAdded = false;
								curve1LastAdded = true;
							}
						}
					}
				}

				// The end of curve1 is tried only when its start gave no split.
				if (!startSplit)
				{
					//End Point 
					curve.Project(curve1.EndPoint, out t3);
					if (curve.Domain.Includes(t3, vendorSurfaceTolerance))
					{
						if (!Utility.AreEqual(t3, curve.Domain.Low, curve.Domain.Length))
						{
							if (!Utility.AreEqual(t3, curve.Domain.High, curve.Domain.Length))
							{
								tempPoints.Add(curve1.EndPoint);

								if (curve21AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddEndPoint.startPointCurveOwner, curve2.OwnerSurface))
								{
									pZ00 = new Point3D(curve21AddEndPoint.u, curve21AddEndPoint.v);
								}
								else
								{
									curve2.OwnerSurface.PointInversion(curve1.EndPoint, bool_intersection_tolerance, out pZ00);
								}

								if (!curve21AddEndPoint.ownerIsFirstSurface && ReferenceEquals(curve21AddEndPoint.startPointCurveOwner, curve3.OwnerSurface))
								{
									pZ01 = new Point3D(curve21AddEndPoint.s, curve21AddEndPoint.t);
								}
								else
								{
									curve3.OwnerSurface.PointInversion(curve1.EndPoint, bool_intersection_tolerance, out pZ01);
								}

								tempPoints2.Add(new Point3D(pZ00.X, pZ00.Y));
								tempPoints3.Add(new Point3D(pZ01.X, pZ01.Y));
								curveFirstAdded = curveLastAdded = true;

								// Start point of the first curve inside the second one
								double t4;
								// This mirrors the case above. Curve's start inside curve1 keeps
								// only x1's first piece.
								curve1.Project(curve.StartPoint, out t4);
								if (curve1.Domain.Includes(t4, vendorSurfaceTolerance) &&
									!Utility.AreEqual(t4, curve1.Domain.Low, curve1.Domain.Length) &&
									!Utility.AreEqual(t4, curve1.Domain.High, curve1.Domain.Length))
								{
									tempPoints1.Add(curve.StartPoint);

									if (curve2AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddStartPoint.startPointCurveOwner, curve21.OwnerSurface))
									{
										pZ00 = new Point3D(curve2AddStartPoint.u, curve2AddStartPoint.v);
									}
									else
									{
										curve21.OwnerSurface.PointInversion(curve.StartPoint, bool_intersection_tolerance, out pZ00);
									}

									if (!curve2AddStartPoint.ownerIsFirstSurface && ReferenceEquals(curve2AddStartPoint.startPointCurveOwner, curve31.OwnerSurface))
									{
										pZ01 = new Point3D(curve2AddStartPoint.s, curve2AddStartPoint.t);
									}
									else
									{
										curve31.OwnerSurface.PointInversion(curve.StartPoint, bool_intersection_tolerance, out pZ01);
									}

									tempPoints21.Add(new Point3D(pZ00.X, pZ00.Y));
									tempPoints31.Add(new Point3D(pZ01.X, pZ01.Y));
									curve1FirstAdded = true;
									curve1LastAdded = false;
								}
							}
						}
					}
				}
			}
			else
			{
				// Any other Coincidence value fails before anything is appended to the output
				// lists.
				return false;
			}

			if (tempPoints.Count > 0)
			{
				ICurve[] curvePieces;
				ICurve[] curvePieces2 = null;
				ICurve[] curvePieces3 = null;

				// The edge and both trim curves are split at matching points, so each should yield
				// the same number of pieces.
				Utility.SplitByPoints(x, tempPoints, out curvePieces);
				Utility.SplitByPoints(curve2, tempPoints2, out curvePieces2);
				Utility.SplitByPoints(curve3, tempPoints3, out curvePieces3);

				// Mismatched or empty piece arrays mean the 3D and UV splits disagree. The call
				// then fails without appending pieces for this edge.
				if (curvePieces2.Length != curvePieces.Length || curvePieces3.Length != curvePieces.Length || curvePieces.Length == 0)
					return false;

				// Example: in intersectWithFirstExtended mode, with both of curve1's ends inside
				// curve, there are three pieces. Pieces 0 and 2 are appended here and the
				// overlapping middle piece 1 is dropped.
				if (curveFirstAdded)
				{
					// At first point
					CopyEdgeAttributes(x, curvePieces[0]);
					axes.Add(curvePieces[0]);

					// Apply to trimming curves
					curvePieces2[0] = ((Curve)curvePieces2[0]).CreateTrimCurve(curvePieces[0]);
					TrimCurve first2 = (TrimCurve)curvePieces2[0];

					first2.OwnerSurface = curve2.OwnerSurface;
					first2.afgj = curve2.afgj;
					// Piece 0 starts at x's original start and ends at the split point, which came
					// from curve1's start. Its initial points are chosen to match.
					first2.StartInitialPoint = curve2AddStartPoint;
					first2.EndInitialPoint = curve21AddStartPoint;
					CopyEdgeAttributes(curve2, first2);

					curvePieces3[0] = ((Curve)curvePieces3[0]).CreateTrimCurve(curvePieces[0]);
					TrimCurve first3 = (TrimCurve)curvePieces3[0];

					first3.OwnerSurface = curve3.OwnerSurface;
					first3.afgj = curve3.afgj;
					first3.StartInitialPoint = curve2AddStartPoint;
					first3.EndInitialPoint = curve21AddStartPoint;
					CopyEdgeAttributes(curve3, first3);


					ayes.Add(curvePieces2[0]);
					azes.Add(curvePieces3[0]);

				}

				if (curveLastAdded)
				{
					// The last piece ends at x's original end and starts at a split point taken
					// from curve1's end. For this reason the end and start initial points are
					// taken from y and y1 respectively.
					int last = curvePieces.Length - 1;

					// At last point
					CopyEdgeAttributes(x, curvePieces[last]);
					axes.Add(curvePieces[last]);

					// Apply to trimming curves
					curvePieces2[last] = ((Curve)curvePieces2[last]).CreateTrimCurve(curvePieces[last]);
					TrimCurve last2 = (TrimCurve)curvePieces2[last];

					last2.OwnerSurface = curve2.OwnerSurface;
					last2.afgj = curve2.afgj;
					last2.EndInitialPoint = curve2AddEndPoint;
					last2.StartInitialPoint = curve21AddEndPoint;
					CopyEdgeAttributes(curve2, last2);

					curvePieces3[last] = ((Curve)curvePieces3[last]).CreateTrimCurve(curvePieces[last]);
					TrimCurve last3 = (TrimCurve)curvePieces3[last];

					last3.OwnerSurface = curve3.OwnerSurface;
					last3.afgj = curve3.afgj;
					last3.EndInitialPoint = curve2AddEndPoint;
					last3.StartInitialPoint = curve21AddEndPoint;
					CopyEdgeAttributes(curve3, last3);

					ayes.Add(curvePieces2[last]);
					azes.Add(curvePieces3[last]);

				}
			}
			else
			{
				// Without split points, the original edge and trims are appended unchanged.
				axes.Add(x);
				ayes.Add(y);
				azes.Add(z);
			}

			// The second group repeats the same split-and-keep steps for x1 and its trims, using
			// the points gathered from curve's ends.
			if (tempPoints1.Count > 0)
			{
				ICurve[] curvePieces1;
				ICurve[] curvePieces21 = null;
				ICurve[] curvePieces31 = null;

				Utility.SplitByPoints(x1, tempPoints1, out curvePieces1);
				Utility.SplitByPoints(curve21, tempPoints21, out curvePieces21);
				Utility.SplitByPoints(curve31, tempPoints31, out curvePieces31);

				if (curvePieces21.Length == 0 || curvePieces21.Length != curvePieces1.Length || curvePieces31.Length != curvePieces1.Length)
					return false;

				if (curve1FirstAdded)
				{

					// At first point
					CopyEdgeAttributes(x1, curvePieces1[0]);
					axes.Add(curvePieces1[0]);

					// Apply to trimming curves
					curvePieces21[0] = ((Curve)curvePieces21[0]).CreateTrimCurve(curvePieces1[0]);
					TrimCurve first21 = (TrimCurve)curvePieces21[0];
					first21.OwnerSurface = curve21.OwnerSurface;
					first21.afgj = curve21.afgj;
					// Here piece 0 of x1 ends at a point taken from curve's start. Its end initial
					// point therefore comes from y, and its start initial point from y1.
					first21.EndInitialPoint = curve2AddStartPoint;
					first21.StartInitialPoint = curve21AddStartPoint;
					CopyEdgeAttributes(curve21, first21);

					curvePieces31[0] = ((Curve)curvePieces31[0]).CreateTrimCurve(curvePieces1[0]);
					TrimCurve first31 = (TrimCurve)curvePieces31[0];
					first31.OwnerSurface = curve31.OwnerSurface;
					first31.afgj = curve31.afgj;
					first31.EndInitialPoint = curve2AddStartPoint;
					first31.StartInitialPoint = curve21AddStartPoint;
					CopyEdgeAttributes(curve31, first31);


					ayes.Add(curvePieces21[0]);
					azes.Add(curvePieces31[0]);

				}

				if (curve1LastAdded)
				{
					int last = curvePieces1.Length - 1;

					// At second point
					curvePieces1[last].EdgeIndex = curve1.EdgeIndex;
					CopyEdgeAttributes(x1, curvePieces1[last]);
					axes.Add(curvePieces1[last]);

					// Apply to trimming curves
					curvePieces21[last] = ((Curve)curvePieces21[last]).CreateTrimCurve(curvePieces1[last]);
					TrimCurve last21 = (TrimCurve)curvePieces21[last];

					last21.OwnerSurface = curve21.OwnerSurface;
					last21.afgj = curve21.afgj;
					// The final piece of x1 ends at x1's original end (y1's end point) and starts
					// at the split point taken from curve's end (y's end point).
					last21.EndInitialPoint = curve21AddEndPoint;
					last21.StartInitialPoint = curve2AddEndPoint;
					CopyEdgeAttributes(curve21, last21);

					curvePieces31[last] = ((Curve)curvePieces31[last]).CreateTrimCurve(curvePieces1[last]);
					TrimCurve last31 = (TrimCurve)curvePieces31[last];

					last31.OwnerSurface = curve31.OwnerSurface;
					last31.afgj = curve31.afgj;
					last31.EndInitialPoint = curve21AddEndPoint;
					last31.StartInitialPoint = curve2AddEndPoint;
					CopyEdgeAttributes(curve31, last31);


					ayes.Add(curvePieces21[last]);
					azes.Add(curvePieces31[last]);

				}
			}
			else
			{
				axes.Add(x1);
				ayes.Add(y1);
				azes.Add(z1);
			}

			// On success each input edge has contributed either its kept pieces or itself, with
			// trims at the same indices in ayes and azes.
			return true;

		}

		/// <summary>
		/// Copies edge index and Boolean bookkeeping from an original curve or face to a piece made
		/// from it. A source that is neither an ICurve nor a Face changes nothing.
		/// </summary>
		private static void CopyEdgeAttributes(object source, object target)
		{
			if (source is ICurve sourceCurve)
			{
				((ICurve)target).EdgeIndex = sourceCurve.EdgeIndex;

				// Only Curve targets receive the Boolean-intersection flag, face topology and span
				// indices. Any other ICurve target gets only the EdgeIndex.
				if (target is Curve targetCurve)
				{
					targetCurve.FromBooleanIntersection = ((Curve)source).FromBooleanIntersection;
					targetCurve.faceTopology = ((Curve)source).faceTopology;
					targetCurve.spanIndices = ((Curve)source).spanIndices;
				}
			}
			else if (source is Face sourceFace)
			{
				// A Face source requires a Face target, or this cast throws InvalidCastException.
				Face targetFace = (Face)target;

				targetFace.IsBooleanResult = sourceFace.IsBooleanResult;
				targetFace.isFlagged = sourceFace.isFlagged;
				targetFace.adjacentFaces = sourceFace.adjacentFaces;
				targetFace.continuityList = sourceFace.continuityList;
				targetFace.HasBooleanPlane = sourceFace.HasBooleanPlane;
				targetFace.BooleanPlane = sourceFace.BooleanPlane;
			}
		}
		#endregion

		#region Section
		///<summary>Used to find the intersection between a <see cref="Brep">Brep</see> and a <see cref="Plane">Plane</see>.</summary>
		public ICurve[] Section(Plane pln, double tol)
		{
			// A clone is passed, so the object handed to IntersectWithSurface is not the caller's
			// plane. The plane goes in the plane argument with a null surface.
			Plane tempPln = (Plane)pln.Clone();
			return IntersectWithSurface(null, tempPln, false, out _, out _);
		}  

		/// <summary>Used to find the intersection between a <see cref="Brep">Brep</see> and a <see cref="Surface">Surface</see>.</summary>
		public ICurve[] IntersectWith(Surface surface)
		{
			ICurve[] dummy;
			// Both extra outputs are written into the same discarded variable, and only the
			// returned curves are used.
			return IntersectWithSurface(surface, null, false, out dummy, out dummy);
		}
		#endregion

		#region IntersectWith
		/// <summary>Used to find the intersection point between a <see cref="Brep">Brep</see> and a <see cref="Curve">Curve</see>.</summary>
		/// <param name="enableBrepBorder">Contribute to determine the intersection with the face's border.</param>
		public Point3D[] IntersectWith(ICurve curve, bool enableBrepBorder = false)
		{
			// Every face appends its hits to this shared list, so the result keeps the order in
			// which faces are visited. This method does not remove repeated points.
			List<Point3D> list = new List<Point3D>();
			foreach (Face face in faceArray)
			{
				face.IntersectParametric(curve, list, enableBrepBorder);
			}

			// Faces held in inners are searched as well as faceArray.
			foreach (Face[] item in inners)
			{
				foreach (Face face2 in item)
				{
					face2.IntersectParametric(curve, list, enableBrepBorder);
				}
			}

			// An empty array is returned when no face reports an intersection.
			return list.ToArray();
		}
		#endregion
	}
}
