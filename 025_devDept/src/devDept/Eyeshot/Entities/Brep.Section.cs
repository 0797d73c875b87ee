/*
 * Splits two overlapping edge curves, each carrying trim curves on two surfaces, at the points
 * where one curve's endpoint falls inside the other, so the pieces line up. It also offers plane
 * and surface sectioning, which hand off to ComputeSectionCurves, and curve-against-Brep
 * intersection. The splitter appends its 3D pieces to curves and their trims to trims1 and trims2,
 * adding one entry to each list per kept piece or passed-through curve, so the three lists stay
 * index-aligned. CopySplitAttributes carries edge and face bookkeeping from an original onto its
 * pieces. Curve intersection visits every outer face and then every inner face array, keeping only
 * hits inside each surface's trimming.
 */
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Serialization.Brep;
using devDept.Geometry;
using System.Drawing.Design;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents Boundary Representation. https://en.wikipedia.org/wiki/Boundary_representation
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// curveA's trims are trimA1 and trimA2 and curveB's are trimB1 and trimB2, and each pair
		/// must be TrimCurve instances. relation picks which endpoints are tested against which
		/// curve. The method returns false for any other relation, or when a split yields
		/// mismatched or empty piece arrays. A false from the curveB stage can come after curveA's
		/// results were already appended.
		/// </summary>
		internal static bool SplitIntersectingCurves(ICurve curveA, ICurve trimA1, ICurve trimA2, ICurve curveB, ICurve trimB1, ICurve trimB2, List<ICurve> curves, List<ICurve> trims1, List<ICurve> trims2, Utility.CurveRelation relation, double domainTol, double inversionTol)
		{
			// Reversal and projection act on the clones crv4 and crv5, while the splits further
			// down use the original curveA and curveB.
			ICurve crv4 = (ICurve)curveA.Clone();
			TrimCurve trimCurve = (TrimCurve)trimA1;
			TrimCurve trimCurve2 = (TrimCurve)trimA2;
			ICurve crv5 = (ICurve)curveB.Clone();
			TrimCurve otherCurve = (TrimCurve)trimB1;
			TrimCurve otherCurve2 = (TrimCurve)trimB2;
			// list and list2 hold 3D split points for curveA and curveB. list3/list5 hold those
			// points in the parameter spaces of trimA1/trimA2, and list4/list6 in those of
			// trimB1/trimB2. flag2/flag4 keep the first/last piece of curveA, and flag/flag3 the
			// first/last piece of curveB.
			List<Point3D> list = new List<Point3D>(2);
			List<Point3D> list2 = new List<Point3D>(2);
			List<Point3D> list3 = new List<Point3D>(2);
			List<Point3D> list4 = new List<Point3D>(2);
			List<Point3D> list5 = new List<Point3D>(2);
			List<Point3D> list6 = new List<Point3D>(2);
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			bool flag4 = false;
			// When the curves start in opposite directions, one clone is reversed so the start and
			// end tests below compare like with like. Horizontal reverses A's clone and the other
			// relations reverse B's.
			if (Vector3D.AreOpposite(crv4.StartTangent, crv5.StartTangent))
			{
				if (relation == Utility.CurveRelation.Horizontal)
				{
					crv4.Reverse();
				}
				else
				{
					crv5.Reverse();
				}
			}
			// These InitialPoints are read for stored surface parameters and are later assigned as
			// the new ends of the split trims.
			InitialPoint endIp = trimCurve.endIp;
			InitialPoint startIp = trimCurve.startIp;
			InitialPoint endIp2 = otherCurve.endIp;
			InitialPoint startIp2 = otherCurve.startIp;
			if (relation == Utility.CurveRelation.Horizontal)
			{
				// A projected point counts only if its parameter lies in the domain within
				// domainTol and does not match either end, with the domain length as scale. On
				// domain [0,10], par 4 splits, while par 0 or 10 means the endpoints coincide and
				// no split is made.
				crv5.Project(crv4.StartPoint, out var par);
				if (crv5.Domain.Includes(par, domainTol) && !Utility.AreEqual(par, crv5.Domain.Low, crv5.Domain.Length) && !Utility.AreEqual(par, crv5.Domain.High, crv5.Domain.Length))
				{
					list2.Add(crv4.StartPoint);
					Point2D p;
					// When anpt is set and the point's owner is this trim's surface, the stored
					// (u,v) is reused. Otherwise the 3D point is inverted onto the surface within
					// inversionTol.
					if (startIp.anpt && startIp.startPointCurveOwner == otherCurve.originalSurface)
					{
						p = new Point3D(startIp.u, startIp.v);
					}
					else
					{
						otherCurve.originalSurface.PointInversion(crv4.StartPoint, inversionTol, out p);
					}
					Point2D p2;
					// The second surface uses the stored (s,t) only when anpt is false and that
					// surface owns the point.
					if (!startIp.anpt && startIp.startPointCurveOwner == otherCurve2.originalSurface)
					{
						p2 = new Point3D(startIp.s, startIp.t);
					}
					else
					{
						otherCurve2.originalSurface.PointInversion(crv4.StartPoint, inversionTol, out p2);
					}
					// The parameter points are stored as Point3D built from X and Y, which is the
					// form the trims' SplitBy receives.
					list4.Add(new Point3D(p.X, p.Y));
					list6.Add(new Point3D(p2.X, p2.Y));
					flag = true;
				}
				crv5.Project(crv4.EndPoint, out par);
				if (crv5.Domain.Includes(par, domainTol) && !Utility.AreEqual(par, crv5.Domain.Low, crv5.Domain.Length) && !Utility.AreEqual(par, crv5.Domain.High, crv5.Domain.Length))
				{
					list2.Add(crv4.EndPoint);
					Point2D p3;
					if (endIp.anpt && endIp.startPointCurveOwner == otherCurve.originalSurface)
					{
						p3 = new Point3D(endIp.u, endIp.v);
					}
					else
					{
						otherCurve.originalSurface.PointInversion(crv4.EndPoint, inversionTol, out p3);
					}
					Point2D p4;
					if (!endIp.anpt && endIp.startPointCurveOwner == otherCurve2.originalSurface)
					{
						p4 = new Point3D(endIp.s, endIp.t);
					}
					else
					{
						otherCurve2.originalSurface.PointInversion(crv4.EndPoint, inversionTol, out p4);
					}
					list4.Add(new Point3D(p3.X, p3.Y));
					list6.Add(new Point3D(p4.X, p4.Y));
					flag3 = true;
				}
			}
			else if (relation == Utility.CurveRelation.Vertical)
			{
				// Vertical mirrors Horizontal: crv5's endpoints are projected onto crv4, so curveA
				// and its trims are the ones split.
				crv4.Project(crv5.StartPoint, out var par2);
				if (crv4.Domain.Includes(par2, domainTol) && !Utility.AreEqual(par2, crv4.Domain.Low, crv4.Domain.Length) && !Utility.AreEqual(par2, crv4.Domain.High, crv4.Domain.Length))
				{
					list.Add(crv5.StartPoint);
					Point2D p5;
					if (startIp2.anpt && startIp2.startPointCurveOwner == trimCurve.originalSurface)
					{
						p5 = new Point3D(startIp2.u, startIp2.v);
					}
					else
					{
						trimCurve.originalSurface.PointInversion(crv5.StartPoint, inversionTol, out p5);
					}
					Point2D p6;
					if (!startIp2.anpt && startIp2.startPointCurveOwner == trimCurve2.originalSurface)
					{
						p6 = new Point3D(startIp2.s, startIp2.t);
					}
					else
					{
						trimCurve2.originalSurface.PointInversion(crv5.StartPoint, inversionTol, out p6);
					}
					list3.Add(new Point3D(p5.X, p5.Y));
					list5.Add(new Point3D(p6.X, p6.Y));
					flag2 = true;
				}
				crv4.Project(crv5.EndPoint, out par2);
				if (crv4.Domain.Includes(par2, domainTol) && !Utility.AreEqual(par2, crv4.Domain.Low, crv4.Domain.Length) && !Utility.AreEqual(par2, crv4.Domain.High, crv4.Domain.Length))
				{
					list.Add(crv5.EndPoint);
					Point2D p7;
					if (endIp2.anpt && endIp2.startPointCurveOwner == trimCurve.originalSurface)
					{
						p7 = new Point3D(endIp2.u, endIp2.v);
					}
					else
					{
						trimCurve.originalSurface.PointInversion(crv5.EndPoint, inversionTol, out p7);
					}
					Point2D p8;
					if (!endIp2.anpt && endIp2.startPointCurveOwner == trimCurve2.originalSurface)
					{
						p8 = new Point3D(endIp2.s, endIp2.t);
					}
					else
					{
						trimCurve2.originalSurface.PointInversion(crv5.EndPoint, inversionTol, out p8);
					}
					list3.Add(new Point3D(p7.X, p7.Y));
					list5.Add(new Point3D(p8.X, p8.Y));
					flag4 = true;
				}
			}
			else
			{
				// Any relation other than the three handled returns before the output lists are
				// touched.
				if (relation != Utility.CurveRelation.Diagonal)
				{
					return false;
				}
				// Diagonal first tries B's start inside A. If it lies there, both ends of A are
				// kept, and A's end is then tried inside B, which keeps only B's last piece.
				// Otherwise B's end is tried inside A and A's start inside B, which keeps B's
				// first piece.
				crv4.Project(crv5.StartPoint, out var par3);
				if (crv4.Domain.Includes(par3, domainTol) && !Utility.AreEqual(par3, crv4.Domain.Low, crv4.Domain.Length) && !Utility.AreEqual(par3, crv4.Domain.High, crv4.Domain.Length))
				{
					list.Add(crv5.StartPoint);
					Point2D p9;
					if (startIp2.anpt && startIp2.startPointCurveOwner == trimCurve.originalSurface)
					{
						p9 = new Point3D(startIp2.u, startIp2.v);
					}
					else
					{
						trimCurve.originalSurface.PointInversion(crv5.StartPoint, inversionTol, out p9);
					}
					Point2D p10;
					if (!startIp2.anpt && startIp2.startPointCurveOwner == trimCurve2.originalSurface)
					{
						p10 = new Point3D(startIp2.s, startIp2.t);
					}
					else
					{
						trimCurve2.originalSurface.PointInversion(crv5.StartPoint, inversionTol, out p10);
					}
					list3.Add(new Point3D(p9.X, p9.Y));
					list5.Add(new Point3D(p10.X, p10.Y));
					flag2 = (flag4 = true);
					crv5.Project(crv4.EndPoint, out var par4);
					if (crv5.Domain.Includes(par4, domainTol) && !Utility.AreEqual(par4, crv5.Domain.Low, crv5.Domain.Length) && !Utility.AreEqual(par4, crv5.Domain.High, crv5.Domain.Length))
					{
						list2.Add(crv4.EndPoint);
						Point2D p11;
						if (endIp.anpt && endIp.startPointCurveOwner == otherCurve.originalSurface)
						{
							p11 = new Point3D(endIp.u, endIp.v);
						}
						else
						{
							otherCurve.originalSurface.PointInversion(crv4.EndPoint, inversionTol, out p11);
						}
						Point2D p12;
						if (!endIp.anpt && endIp.startPointCurveOwner == otherCurve2.originalSurface)
						{
							p12 = new Point3D(endIp.s, endIp.t);
						}
						else
						{
							otherCurve2.originalSurface.PointInversion(crv4.EndPoint, inversionTol, out p12);
						}
						list4.Add(new Point3D(p11.X, p11.Y));
						list6.Add(new Point3D(p12.X, p12.Y));
						flag = false;
						flag3 = true;
					}
				}
				else
				{
					crv4.Project(crv5.EndPoint, out par3);
					if (crv4.Domain.Includes(par3, domainTol) && !Utility.AreEqual(par3, crv4.Domain.Low, crv4.Domain.Length) && !Utility.AreEqual(par3, crv4.Domain.High, crv4.Domain.Length))
					{
						list.Add(crv5.EndPoint);
						Point2D p13;
						if (endIp2.anpt && endIp2.startPointCurveOwner == trimCurve.originalSurface)
						{
							p13 = new Point3D(endIp2.u, endIp2.v);
						}
						else
						{
							trimCurve.originalSurface.PointInversion(crv5.EndPoint, inversionTol, out p13);
						}
						Point2D p14;
						if (!endIp2.anpt && endIp2.startPointCurveOwner == trimCurve2.originalSurface)
						{
							p14 = new Point3D(endIp2.s, endIp2.t);
						}
						else
						{
							trimCurve2.originalSurface.PointInversion(crv5.EndPoint, inversionTol, out p14);
						}
						list3.Add(new Point3D(p13.X, p13.Y));
						list5.Add(new Point3D(p14.X, p14.Y));
						flag2 = (flag4 = true);
						crv5.Project(crv4.StartPoint, out var par5);
						if (crv5.Domain.Includes(par5, domainTol) && !Utility.AreEqual(par5, crv5.Domain.Low, crv5.Domain.Length) && !Utility.AreEqual(par5, crv5.Domain.High, crv5.Domain.Length))
						{
							list2.Add(crv4.StartPoint);
							Point2D p15;
							if (startIp.anpt && startIp.startPointCurveOwner == otherCurve.originalSurface)
							{
								p15 = new Point3D(startIp.u, startIp.v);
							}
							else
							{
								otherCurve.originalSurface.PointInversion(crv4.StartPoint, inversionTol, out p15);
							}
							Point2D p16;
							if (!startIp.anpt && startIp.startPointCurveOwner == otherCurve2.originalSurface)
							{
								p16 = new Point3D(startIp.s, startIp.t);
							}
							else
							{
								otherCurve2.originalSurface.PointInversion(crv4.StartPoint, inversionTol, out p16);
							}
							list4.Add(new Point3D(p15.X, p15.Y));
							list6.Add(new Point3D(p16.X, p16.Y));
							flag = true;
							flag3 = false;
						}
					}
				}
			}
			// curveA and both its trims are split at the same points, so piece i of each must
			// describe the same span. A count mismatch or zero pieces returns false.
			if (list.Count > 0)
			{
				curveA.SplitBy(list, out var splittedA);
				ICurve[] crvs = null, crvs2 = null;
				trimCurve.SplitBy(list3, out crvs);
				trimCurve2.SplitBy(list5, out crvs2);
				if (crvs.Length != splittedA.Length || crvs2.Length != splittedA.Length || splittedA.Length == 0)
				{
					return false;
				}
				// The first piece of A becomes an output. Each trim piece is rebuilt by afzo
				// against that 3D piece and re-bound to its surface and FaceInfo. It runs from A's
				// original start InitialPoint to B's start InitialPoint.
				if (flag2)
				{
					CopySplitAttributes(curveA, splittedA[0]);
					curves.Add(splittedA[0]);
					crvs[0] = ((Curve)crvs[0]).afzo(splittedA[0]);
					((TrimCurve)crvs[0]).originalSurface = trimCurve.originalSurface;
					((TrimCurve)crvs[0]).FaceInfo = trimCurve.FaceInfo;
					((TrimCurve)crvs[0]).startIp = startIp;
					((TrimCurve)crvs[0]).endIp = startIp2;
					CopySplitAttributes(trimCurve, crvs[0]);
					crvs2[0] = ((Curve)crvs2[0]).afzo(splittedA[0]);
					((TrimCurve)crvs2[0]).originalSurface = trimCurve2.originalSurface;
					((TrimCurve)crvs2[0]).FaceInfo = trimCurve2.FaceInfo;
					((TrimCurve)crvs2[0]).startIp = startIp;
					((TrimCurve)crvs2[0]).endIp = startIp2;
					CopySplitAttributes(trimCurve2, crvs2[0]);
					trims1.Add(crvs[0]);
					trims2.Add(crvs2[0]);
				}
				if (flag4)
				{
					// num is the last index; with three pieces it is 2. That piece ends at A's
					// original end InitialPoint and starts at B's end InitialPoint.
					int num = splittedA.Length - 1;
					CopySplitAttributes(curveA, splittedA[num]);
					curves.Add(splittedA[num]);
					crvs[num] = ((Curve)crvs[num]).afzo(splittedA[num]);
					((TrimCurve)crvs[num]).originalSurface = trimCurve.originalSurface;
					((TrimCurve)crvs[num]).FaceInfo = trimCurve.FaceInfo;
					((TrimCurve)crvs[num]).endIp = endIp;
					((TrimCurve)crvs[num]).startIp = endIp2;
					CopySplitAttributes(trimCurve, crvs[num]);
					crvs2[num] = ((Curve)crvs2[num]).afzo(splittedA[num]);
					((TrimCurve)crvs2[num]).originalSurface = trimCurve2.originalSurface;
					((TrimCurve)crvs2[num]).FaceInfo = trimCurve2.FaceInfo;
					((TrimCurve)crvs2[num]).endIp = endIp;
					((TrimCurve)crvs2[num]).startIp = endIp2;
					CopySplitAttributes(trimCurve2, crvs2[num]);
					trims1.Add(crvs[num]);
					trims2.Add(crvs2[num]);
				}
			}
			else
			{
				// With no split points curveA and its original trims pass through unchanged,
				// adding one entry to each list.
				curves.Add(curveA);
				trims1.Add(trimCurve);
				trims2.Add(trimCurve2);
			}
			// curveB is handled like curveA, using list2 and the parameter lists for its trims on
			// the two surfaces.
			if (list2.Count > 0)
			{
				ICurve[] crvs3 = null, crvs4 = null;
				curveB.SplitBy(list2, out var splittedA2);
				otherCurve.SplitBy(list4, out crvs3);
				otherCurve2.SplitBy(list6, out crvs4);
				if (crvs3.Length == 0 || crvs3.Length != splittedA2.Length || crvs4.Length != splittedA2.Length)
				{
					return false;
				}
				// B's first piece gets its trims' ends swapped relative to A's: it ends at A's
				// start InitialPoint and starts at B's start InitialPoint.
				if (flag)
				{
					CopySplitAttributes(curveB, splittedA2[0]);
					curves.Add(splittedA2[0]);
					crvs3[0] = ((Curve)crvs3[0]).afzo(splittedA2[0]);
					((TrimCurve)crvs3[0]).originalSurface = otherCurve.originalSurface;
					((TrimCurve)crvs3[0]).FaceInfo = otherCurve.FaceInfo;
					((TrimCurve)crvs3[0]).endIp = startIp;
					((TrimCurve)crvs3[0]).startIp = startIp2;
					CopySplitAttributes(otherCurve, crvs3[0]);
					crvs4[0] = ((Curve)crvs4[0]).afzo(splittedA2[0]);
					((TrimCurve)crvs4[0]).originalSurface = otherCurve2.originalSurface;
					((TrimCurve)crvs4[0]).FaceInfo = otherCurve2.FaceInfo;
					((TrimCurve)crvs4[0]).endIp = startIp;
					((TrimCurve)crvs4[0]).startIp = startIp2;
					CopySplitAttributes(otherCurve2, crvs4[0]);
					trims1.Add(crvs3[0]);
					trims2.Add(crvs4[0]);
				}
				// B's last piece ends at B's end InitialPoint and starts at A's end InitialPoint.
				if (flag3)
				{
					int num2 = splittedA2.Length - 1;
					splittedA2[num2].EdgeIndex = crv5.EdgeIndex;
					CopySplitAttributes(curveB, splittedA2[num2]);
					curves.Add(splittedA2[num2]);
					crvs3[num2] = ((Curve)crvs3[num2]).afzo(splittedA2[num2]);
					((TrimCurve)crvs3[num2]).originalSurface = otherCurve.originalSurface;
					((TrimCurve)crvs3[num2]).FaceInfo = otherCurve.FaceInfo;
					((TrimCurve)crvs3[num2]).endIp = endIp2;
					((TrimCurve)crvs3[num2]).startIp = endIp;
					CopySplitAttributes(otherCurve, crvs3[num2]);
					crvs4[num2] = ((Curve)crvs4[num2]).afzo(splittedA2[num2]);
					((TrimCurve)crvs4[num2]).originalSurface = otherCurve2.originalSurface;
					((TrimCurve)crvs4[num2]).FaceInfo = otherCurve2.FaceInfo;
					((TrimCurve)crvs4[num2]).endIp = endIp2;
					((TrimCurve)crvs4[num2]).startIp = endIp;
					CopySplitAttributes(otherCurve2, crvs4[num2]);
					trims1.Add(crvs3[num2]);
					trims2.Add(crvs4[num2]);
				}
			}
			else
			{
				// With no split points curveB passes through whole with its original trims.
				curves.Add(curveB);
				trims1.Add(otherCurve);
				trims2.Add(otherCurve2);
			}
			return true;
		}
		/// <summary>
		/// For an ICurve source it copies EdgeIndex, and when the target is a Curve it also copies
		/// the boolean-intersection and tangent data. That step casts source to Curve, so both must
		/// be Curve there. For a Face source it copies the visit, split, tangent and plane state.
		/// Any other source copies nothing.
		/// </summary>
		private static void CopySplitAttributes(object source, object target)
		{
			if (source is ICurve self)
			{
				((ICurve)target).EdgeIndex = self.EdgeIndex;
				if (target is Curve curve)
				{
					Curve curve2 = (Curve)source;
					curve.FromBooleanIntersection = curve2.FromBooleanIntersection;
					curve.onTangentType = curve2.onTangentType;
					curve.onTangentFaces = curve2.onTangentFaces;
				}
			}
			else if (source is Face face)
			{
				((Face)target).Visited = face.Visited;
				((Face)target).hasEdgesToSplit = face.hasEdgesToSplit;
				((Face)target).tangentFacesIndices = face.tangentFacesIndices;
				((Face)target).tangentFacesType = face.tangentFacesType;
				((Face)target).planeAlreadySet = face.planeAlreadySet;
				((Face)target).plane = face.plane;
			}
		}

		/// <summary>
		/// Intersects the brep with a custom plane and returns section curves.
		/// </summary>
		/// <returns>The sections curves of this surface with the custom plane as an array of curves.</returns>
		public ICurve[] Section(Plane pln, double tol)
		{
			// The plane is cloned first, so ComputeSectionCurves receives its own copy and never
			// the caller's instance. The surface argument is null, and both out results are
			// discarded.
			Plane pln2 = (Plane)pln.Clone();
			return ComputeSectionCurves(null, pln2, false, out _, out _);
		}

		/// <summary>
		/// Intersects a Brep with the given surface and returns instersection curves.
		/// </summary>
		/// <param name="surface">Surface</param>
		public ICurve[] IntersectWith(Surface surface)
		{
			// The surface is passed with a null plane and false, and both out results are
			// discarded.
			return ComputeSectionCurves(surface, null, false, out _, out _);
		}

		/// <summary>
		/// Intersects a Brep with the given curve.
		/// </summary>
		/// <param name="curve">Curve</param>
		/// <param name="searchTol">Search tolerance</param>
		public Point3D[] IntersectWith(ICurve curve, double searchTol)
		{
			// Hits from all faces are gathered into one list with no merging, so a point on an
			// edge shared by two faces may appear once per face.
			List<Point3D> list = new List<Point3D>();
			Face[] faces = _faces;
			foreach (Face f in faces)
			{
				AddFaceIntersections(f, curve, searchTol, list);
			}
			// Each element of _inners is itself an array of faces, and each face in it is searched
			// the same way as an outer face.
			Face[][] inners = _inners;
			foreach (Face[] array in inners)
			{
				Face[] array2 = array;
				foreach (Face f2 in array2)
				{
					AddFaceIntersections(f2, curve, searchTol, list);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Every parametric surface of the face is intersected with the curve, and a hit is kept
		/// only if its (s,t) lies inside that surface's trimming. The foreach casts each returned
		/// Point3D to InterPoint, so any element of another type throws InvalidCastException.
		/// </summary>
		private static void AddFaceIntersections(Face face, ICurve curve, double tol, List<Point3D> points)
		{
			Surface[] parametric = face.Parametric;
			foreach (Surface surface in parametric)
			{
				Point3D[] array = surface.IntersectWith(curve, tol);
				Point3D[] array2 = array;
				foreach (InterPoint pointExtended in array2)
				{
					// s and t are the hit's surface parameters, so the inside test is done in the
					// trimming's 2D parameter space rather than in 3D.
					if (surface.Trimming.IsPointInside(new Point2D(pointExtended.s, pointExtended.t)))
					{
						points.Add(pointExtended);
					}
				}
			}
		}
	}
}
