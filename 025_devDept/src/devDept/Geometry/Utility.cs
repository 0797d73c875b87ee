/*
 * Splits curved B-rep edges where they cross the seam of a periodic face, and groups loose curves
 * into chains and planar regions. SplitEdgesOnSeams walks the edges of one shell. For each parent
 * face with a seam it builds the face's parametric surface if it is missing, finds the edge in the
 * face's loops and asks the parametric surface for the pieces. SplitEdge then edits the brep in
 * place: it appends vertices and edges and updates the loops of both parent faces.
 * ComputeBoundingSize fills the per-face size table and the curve-box cache that the seam split
 * reads through faceSizes. The other methods chain curves by end-point gap into composites, or
 * project contours onto a plane and pass them to FindLoopsInternal to build Region objects from
 * outer and inner loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{

		#region Brep Simplify

		/// <summary>
		/// faces must be indexed by the same numbers as edge.Parents, and faceSizes needs an entry
		/// for every parent index (ComputeBoundingSize supplies these). The loop bound re-reads
		/// brep.Edges.Length, so edges appended by SplitEdge during the walk are visited too.
		/// </summary>
		private static void SplitEdgesOnSeams(int shellIndex, Eyeshot.Entities.Brep brep, Eyeshot.Entities.Brep.Face[] faces, Size3D size, Dictionary<int, double> faceSizes, StringBuilder log)
		{
			Eyeshot.Entities.Brep.Face face;
			int edgeIndex;
			Eyeshot.Entities.ICurve curve;
			Eyeshot.Entities.Brep.Edge edge;
			// The linearity tolerance is relative to the model, so doubling the bounding diagonal
			// doubles it.
			double linearTol = size.Diagonal * aoad;
			for (edgeIndex = 0; edgeIndex < brep.Edges.Length; ++edgeIndex)
			{

				edge = brep.Edges[edgeIndex];

				curve = edge.Curve;

				// Straight edges, whether true lines or curves linear within linearTol, are never
				// split. Edges of other shells are ignored.
				if (!(IsLine(curve) || curve.IsLinear(linearTol, out var linearSegment)) && shellIndex == edge.ShellIndex)
				{

					// Parents holds one or two face indices. An edge used twice by the same face
					// is left alone.
					var parentFaces = new Eyeshot.Entities.Brep.Face[edge.Parents.Length];
					parentFaces[0] = faces[edge.Parents[0]];

					if (parentFaces.Length > 1)
					{
						parentFaces[1] = faces[edge.Parents[1]];

						if (parentFaces[0] == parentFaces[1])
							continue;
					}


					int segmentIndex, loopIndex;
					Eyeshot.Entities.ICurve[] trimCurves;
					Eyeshot.Entities.Surface parametric;
					double cosTol;

					for (int faceNo = 0; faceNo < parentFaces.Length; faceNo++)
					{


						face = parentFaces[faceNo];

						// Only a face whose surface has a seam can need a split, so other parent
						// faces are skipped.
						if (!(face.Surface.HasSeam))
							continue;


						#region skip planar faces whose axis is parallel to the edge plane and whose seam lies near the edge ends

						Point3D startPoint, endPoint;
						startPoint = curve.StartPoint;
						endPoint = curve.EndPoint;

						// When the surface axis is parallel to the edge's plane normal, each end
						// point is turned into a unit radial direction from the axis. If either
						// direction is within CosineTolerance of the seam direction AxisX, the
						// face is skipped. For example, an end point lying exactly along AxisX
						// gives a dot product of 1, which exceeds 1 - CosineTolerance.
						if ((face.Surface is PlanarSurf) && (curve is Eyeshot.Entities.PlanarEntity))
						{
							PlanarSurf planarSurf;
							Eyeshot.Entities.PlanarEntity planarEntity;
							Vector3D startDir;
							Vector3D endDir;

							Segment3D axisSegment;

							planarSurf = (PlanarSurf)(face.Surface);
							planarEntity = (Eyeshot.Entities.PlanarEntity)(curve);

							if (Vector3D.AreParallel(planarSurf.Plane.AxisZ, planarEntity.Plane.AxisZ, aoad))
							{
								axisSegment = new Segment3D(planarSurf.Plane.Origin, planarSurf.Plane.Origin + planarSurf.Plane.AxisZ);

								// Projecting onto the axis segment gives the foot point on the
								// axis, so the vector from there to the end point is radial.
								startDir = new Vector3D(startPoint.ProjectTo(axisSegment), startPoint);
								startDir.Normalize();
								endDir = new Vector3D(endPoint.ProjectTo(axisSegment), endPoint);
								endDir.Normalize();


								cosTol = 1 - CosineTolerance;
								// A torus with a negative major radius is compared against -AxisX
								// instead of AxisX.
								if ((planarSurf is ToroidalSurf) && ((ToroidalSurf)planarSurf).MajorRadius < 0.0)
								{

									if (-1 * planarSurf.Plane.AxisX * startDir > cosTol)
										continue;
									if (-1 * planarSurf.Plane.AxisX * endDir > cosTol)
										continue;
								}
								else
								{

									if (planarSurf.Plane.AxisX * startDir > cosTol)
										continue;
									if (planarSurf.Plane.AxisX * endDir > cosTol)
										continue;
								}
							}
						}
						#endregion

						// A face without a parametric surface gets one built from its trimming
						// curves with GetUntrimmed, stored through afug and flagged with
						// needRebuild.
						if (face.Parametric == null)
						{
							trimCurves = brep.afik(face);
							// For an exact CylindricalSurf whose trims join into more than one
							// chain, the cylinder is rebuilt with AxisX negated when the first
							// chain's start lies exactly opposite AxisX. Its origin, axis, radius
							// and index are kept.
							if (face.Surface.GetType() == typeof(CylindricalSurf))
							{
								var cylSurf = (CylindricalSurf)face.Surface;
								var joinedCurves = new List<Eyeshot.Entities.ICurve>();
								aoew(trimCurves, joinedCurves);
								if (joinedCurves.Count > 1)
								{
									Point3D firstPoint = joinedCurves[0].StartPoint;
									Plane cylPlane = cylSurf.Plane;
									cylPlane.Project(firstPoint, out var u, out var v);
									var radial = new Vector3D(cylPlane.Origin, cylPlane.PointAt(u, v));
									radial.Normalize();

									if (Vector3D.AreOpposite(radial, cylPlane.AxisX))
									{
										face.Surface = new CylindricalSurf(cylPlane.Origin, cylPlane.AxisZ, -1 * cylPlane.AxisX, cylSurf.Radius, cylSurf.Index);
									}
								}
							}


							// For spheres and tori, the parametric surface stored is the out value
							// of GetUntrimmed. Other surfaces store its return value.
							if (((face.Surface is SphericalSurf) || (face.Surface is ToroidalSurf)))
							{
								face.Surface.GetUntrimmed(trimCurves, face.Sense, out parametric);


								face.afug(new Eyeshot.Entities.Surface[] { parametric });
								face.needRebuild = true;
							}
							else
							{
								face.afug(new Eyeshot.Entities.Surface[] { face.Surface.GetUntrimmed(trimCurves, face.Sense, out parametric) });
								face.needRebuild = true;
							}
						}



						#region find the edge to substitute

						// Looks through the face's loops for the oriented edge that refers to
						// edgeIndex, and leaves loopIndex and segmentIndex at the match. The found
						// flag gates both seam cases below.
						Eyeshot.Entities.Brep.OrientedEdge orientedEdge = default(Eyeshot.Entities.Brep.OrientedEdge);
						bool found = false;
						segmentIndex = -1;
						for (loopIndex = 0; loopIndex < face.Loops.Length; loopIndex++)
						{
							var loop = face.Loops[loopIndex];
							for (segmentIndex = 0; segmentIndex < loop.Segments.Length; segmentIndex++)
							{
								orientedEdge = loop.Segments[segmentIndex];
								if (orientedEdge.CurveIndex == edgeIndex)
								{
									found = true;
									break;
								}
							}
							if (found)
								break;
						}
						#endregion

						var pieces = new List<Eyeshot.Entities.ICurve>();
						parametric = face.Parametric[0];

						#region **** case 1: the surface is periodic in U.
						// Case 1 runs only when the edge was found in this face, ahnx is set, and
						// the curve does not already lie on the U seam. The cut uses SeamU and the
						// parent face's diagonal from faceSizes.
						if (found && parametric.ahnx && !parametric.IsOnSeamU(curve, 0))
						{
							parametric.ahzv(curve, pieces, parametric.SeamU, faceSizes[edge.Parents[faceNo]]);

							if (pieces.Count > 0)
							{
								int endPointIndex = edge.EndPointIndex;

								// splits the edge into as many parts as necessary
								SplitEdge(brep, face, orientedEdge, endPointIndex, segmentIndex, loopIndex, edge.Parents[faceNo], edgeIndex, pieces, log);
								// SplitEdge leaves the first piece on this edge. The curve is
								// re-read so that case 2 and the next parent face work on that
								// shortened piece.
								curve = brep.Edges[edgeIndex].Curve;

								log?.AppendLine($"Seam 0 -> Edge[{edgeIndex}]");
							}
						}
						#endregion

						#region ****case 2: the surface is periodic in V.
						if (found && parametric.ahny && !parametric.IsOnSeamV(curve, 0))
						{
							// Pieces from case 1 are cleared so they are not split a second time.
							pieces.Clear();
							parametric.ahzv(curve, pieces, parametric.SeamV, faceSizes[edge.Parents[faceNo]]);

							if (pieces.Count > 0)
							{
								int endPointIndex = edge.EndPointIndex;
								SplitEdge(brep, face, orientedEdge, endPointIndex, segmentIndex, loopIndex, edge.Parents[faceNo], edgeIndex, pieces, log);
								curve = brep.Edges[edgeIndex].Curve;

								log?.AppendLine($"Seam 1 -> Edge[{edgeIndex}]");
							}

						}
						#endregion

						// This is the fallback, taken only when neither seam case produced pieces.
						// ahzu is given just the curve.
						if (pieces.Count == 0)
						{
							parametric.ahzu(curve, pieces);

							if (pieces.Count > 0)
							{
								int endPointIndex = edge.EndPointIndex;
								SplitEdge(brep, face, orientedEdge, endPointIndex, segmentIndex, loopIndex, edge.Parents[faceNo], edgeIndex, pieces, log);
								curve = brep.Edges[edgeIndex].Curve;

								log?.AppendLine($"Seam -> Edge[{edgeIndex}]");

							}

						}
					}
				}
			}

			// After the walk, every spherical or toroidal face in faces has afug called with null,
			// including faces that were not split.
			foreach (var item in faces)
			{
				if ((item.Surface is SphericalSurf) || (item.Surface is ToroidalSurf))
				{
					item.afug(null);
				}
			}
		}


		/// <summary>
		/// Keeps pieces[0] on the existing edge and appends one new edge and one new vertex for
		/// each later piece. The new vertex is the end of the preceding piece. Example: with 3
		/// pieces and 10 vertices, vertices 10 and 11 are added. The old edge runs from its start
		/// to 10, the first new edge runs 10→11, and the second runs 11→endPointIndex.
		/// </summary>
		private static void SplitEdge(Eyeshot.Entities.Brep brep, Eyeshot.Entities.Brep.Face face, Eyeshot.Entities.Brep.OrientedEdge orientedEdge, int endPointIndex, int segmentIndex, int loopIndex, int faceIndex, int edgeIndex, List<Eyeshot.Entities.ICurve> pieces, StringBuilder log)
		{
			Eyeshot.Entities.Brep.Edge edge = brep.Edges[orientedEdge.CurveIndex];


			// New vertices are appended after the existing ones, so firstVertex is the index of
			// the first new vertex.
			int firstVertex = brep._vertices.Length;

			Array.Resize(ref brep._vertices, firstVertex + pieces.Count - 1);

			for (int i = 0; i < pieces.Count - 1; i++)
			{
				var point = pieces[i].EndPoint;
				brep._vertices[firstVertex + i] = new Eyeshot.Entities.Brep.Vertex(point.X, point.Y, point.Z);
				log?.AppendLine($"Vertex: {firstVertex + i}");

				((Eyeshot.Entities.Brep.Vertex)(brep._vertices[firstVertex + i])).Parents = new int[] { edgeIndex, -1 };
			}


			edge.Curve = pieces[0];
			edge.EndPointIndex = firstVertex;
			var newEdges = new int[pieces.Count - 1];

			for (int i = 0; i < pieces.Count - 1; i++)
			{

				// The last new edge is the one whose next vertex index equals Vertices.Length. It
				// ends at the original end vertex instead of a new one.
				var newEdge = new Eyeshot.Entities.Brep.Edge(pieces[i + 1], firstVertex + i, firstVertex + i + 1 == brep.Vertices.Length ? endPointIndex : firstVertex + i + 1);
				int parentCount = edge.Parents.Length;
				newEdge.Parents = new int[parentCount];
				Array.Copy(edge.Parents, newEdge.Parents, parentCount);

				// After afhu, the new edge goes into the last slot of Edges. That index is reused
				// for the vertex parent, the loop segment and newEdges.
				brep.afhu(brep.Edges.Length + 1);

				brep.Edges[brep.Edges.Length - 1] = newEdge;

				((Eyeshot.Entities.Brep.Vertex)(brep.Vertices[firstVertex + i])).Parents[1] = brep.Edges.Length - 1;

				// A forward segment gets each new piece inserted after the previous one. A
				// reversed segment gets each piece inserted at segmentIndex, before the earlier
				// ones. Example: loop [a,E,b] with E reversed becomes [a,N1,E,b] and then
				// [a,N2,N1,E,b], which reads N2,N1,E when traversed backwards.
				var segments = new List<Eyeshot.Entities.Brep.OrientedEdge>(face.Loops[loopIndex].Segments);
				var newSegment = new Eyeshot.Entities.Brep.OrientedEdge(brep.Edges.Length - 1, orientedEdge.Sense);
				segments.Insert(orientedEdge.Sense ? segmentIndex + 1 : segmentIndex, newSegment);
				// In a forward loop, advancing the index keeps the next piece placed after the one just inserted.
				if (orientedEdge.Sense)
					segmentIndex++;
				face.Loops[loopIndex].Segments = segments.ToArray();

				newEdges[i] = brep.Edges.Length - 1;
			}


			// The neighbour is the parent that is not faceIndex. Shell 0 faces live in brep.Faces,
			// and shell n faces live in brep.Inners[n-1].
			Eyeshot.Entities.Brep.Face otherFace;

			if ((faceIndex == edge.Parents[0]) && edge.Parents.Length > 1)
			{
				if (edge.ShellIndex == 0)
					otherFace = brep.Faces[edge.Parents[1]];
				else
					otherFace = brep.Inners[edge.ShellIndex - 1][edge.Parents[1]];
			}
			else
			{
				if (edge.ShellIndex == 0)
					otherFace = brep.Faces[edge.Parents[0]];
				else
					otherFace = brep.Inners[edge.ShellIndex - 1][edge.Parents[0]];
			}

			// A single-parent edge has no neighbour to update. Otherwise the new edges are
			// inserted next to every reference to the split edge, with the same ordering rule as
			// above: segNo+k+1 when forward, segNo each time when reversed.
			if ((edge.Parents.Length > 1) && newEdges.Length != 0)
			{

				for (int loopNo = 0; loopNo < otherFace.Loops.Length; loopNo++)
				{
					var loopSegments = otherFace.Loops[loopNo].Segments;
					for (int segNo = 0; segNo < loopSegments.Length; segNo++)
					{
						var segment = loopSegments[segNo];

						if (segment.CurveIndex == orientedEdge.CurveIndex)
						{
							var segmentList = new List<Eyeshot.Entities.Brep.OrientedEdge>(loopSegments);
							for (int k = 0; k < newEdges.Length; k++)
							{
								var newSegment = new Eyeshot.Entities.Brep.OrientedEdge(newEdges[k], segment.Sense);

								segmentList.Insert(segment.Sense ? segNo + k + 1 : segNo, newSegment);
							}
							otherFace.Loops[loopNo].Segments = segmentList.ToArray();
						}
					}
				}
			}
		}



		/// <summary>
		/// Each face's box is the union of the control-polygon boxes of its loop curves. Its
		/// diagonal is stored in faceSizes unless an entry already exists, and the union of all
		/// face boxes is returned.
		/// </summary>
		private static Size3D ComputeBoundingSize(Eyeshot.Entities.Brep.Edge[] edges, Eyeshot.Entities.Brep.Face[] faces, Dictionary<int, double> faceSizes, Dictionary<int, Tuple<Point3D, Point3D>> curveBoxes)
		{
			var min = Point3D.MaxValue;
			var max = Point3D.MinValue;

			for (int i = 0; i < faces.Length; i++)
			{
				var face = faces[i];
				var faceMin = Point3D.MaxValue;
				var faceMax = Point3D.MinValue;

				for (int j = 0; j < face.Loops.Length; j++)
				{
					var loop = face.Loops[j];

					for (int k = 0; k < loop.Segments.Length; k++)
					{
						var segment = loop.Segments[k];
						Point3D boxMin;
						Point3D boxMax;

						// curveBoxes is keyed by curve index and shared across faces, so an edge
						// used by two faces is boxed once. Edges with a null curve are skipped.
						if (curveBoxes.ContainsKey(segment.CurveIndex))
						{
							boxMin = curveBoxes[segment.CurveIndex].Item1;
							boxMax = curveBoxes[segment.CurveIndex].Item2;
						}
						else
						{
							var curve = edges[segment.CurveIndex].Curve;

							if (curve == null)
								continue;

							curve.GetNurbsForm().ControlBoundingBox(out boxMin, out boxMax);

							curveBoxes.Add(segment.CurveIndex, new Tuple<Point3D, Point3D>(boxMin, boxMax));
						}

						UpdateMinMaxSlow(boxMin, faceMin, faceMax);
						UpdateMinMaxSlow(boxMax, faceMin, faceMax);
					}
				}


				if (!(faceSizes.ContainsKey(i)))
				{
					faceSizes.Add(i, new Size3D(faceMin, faceMax).Diagonal);
				}


				UpdateMinMaxSlow(faceMin, min, max);
				UpdateMinMaxSlow(faceMax, min, max);
			}

			return new Size3D(min, max);
		}
		#endregion

		/// <summary>
		/// Works in 2D on the plane, with the corner at first.EndPoint. second.StartPoint is not
		/// read. Scaling each leg by the other's length makes the sum point along the corner's
		/// angle bisector. The bisector meets the perpendicular raised at the shorter leg's far end
		/// at a point equidistant from both legs. The distance to that point is the radius of a
		/// circle tangent there: for a right angle with a shorter leg of 2, it returns 2.
		/// </summary>
		internal static double MeasureLineGap(Eyeshot.Entities.Line first, Eyeshot.Entities.Line second, Plane plane) { 

			var firstEnd = plane.Project(first.EndPoint);
			var firstStart = plane.Project(first.StartPoint);
			var secondEnd = plane.Project(second.EndPoint);

			var toSecondEnd = new Vector2D(firstEnd, secondEnd);
			var toFirstStart = new Vector2D(firstEnd, firstStart);

			var bisector = toFirstStart.Length * toSecondEnd + toSecondEnd.Length * toFirstStart;

			var bisectorSegment = new Segment2D(firstEnd, firstEnd + bisector * 0.01);

			Vector2D normal;
			Segment2D normalSegment;
			Point2D intersection;


			if (first.Length() > second.Length())
			{
				normal = new Vector2D(toSecondEnd.Y, -toSecondEnd.X);
				normalSegment = new Segment2D(secondEnd, secondEnd + normal);

				// -1 is returned when IntersectionLine reports no intersection.
				if (!Segment2D.IntersectionLine(bisectorSegment, normalSegment, out intersection))
					return (-1);

				return intersection.DistanceTo(secondEnd);
			}
			else
			{
				var otherNormal = new Vector2D(-toFirstStart.Y, toFirstStart.X);
				var otherSegment = new Segment2D(firstStart, firstStart + otherNormal);

				if (!Segment2D.IntersectionLine(bisectorSegment, otherSegment, out intersection))
					return (-1);
				return intersection.DistanceTo(firstStart);
			}
		}


		/// <summary>
		/// Chains cloned curves by end-point gap. A single-curve chain is returned as it is. A
		/// longer chain becomes one CompositeCurve whose composite members are spliced in flat:
		/// [line, composite(arc,line)] gives three sub-curves.
		/// </summary>
		public static ICurve[] GetConnectedCurves(IList<ICurve> unsorted, double gap)
		{
			var lcurves = new List<ICurve>();

			foreach (var chain in ChainCurvesByGap(unsorted, gap, false))
			{
				if (chain.Count == 1)
					lcurves.Add(chain[0]);
				else
				{
					var subCurves = new List<ICurve>();
					foreach (var item in chain)
					{
						if (item is Eyeshot.Entities.CompositeCurve)
							subCurves.AddRange(((Eyeshot.Entities.CompositeCurve)item).CurveList);
						else
							subCurves.Add(item);
					}
					lcurves.Add(new Eyeshot.Entities.CompositeCurve(subCurves));
				}
			}
			return lcurves.ToArray();
		}



		/// <summary>
		/// ComputeContourLoops returns the outer contour indices and, for each outer one, its inner
		/// indices. Each region lists its outer curve first and then its holes. keepVertices is
		/// passed through to Region.
		/// </summary>
		public static Region[] DetectRegionsFromContours(IList<ICurve> contours, double deviation, Plane plane = null, bool keepVertices = false)
		{
			var regions = new List<Eyeshot.Entities.Region>(contours.Count);

			ComputeContourLoops(contours, out var outers, out var loops, deviation, plane);

			for (int i = 0; i < outers.Length; i++)
			{
				var regionCurves = new List<Eyeshot.Entities.ICurve>(loops[i].Length + 1) { contours[outers[i]] };

				for (int j = 0; j < loops[i].Length; j++)
				{
					regionCurves.Add(contours[loops[i][j]]);
				}

				if (plane != null)
				{
					regions.Add(new Eyeshot.Entities.Region(regionCurves, plane, true, keepVertices));
				}
				else
				{
					regions.Add(new Eyeshot.Entities.Region(regionCurves, (Plane)null, true, keepVertices));
				}
			}
			return regions.ToArray();
		}


		/// <summary>
		/// Unlike the overload above, no deviation is taken, and the contours go straight to
		/// FindLoopsInternal without building vertices here.
		/// </summary>
		public static Eyeshot.Entities.Region[] DetectRegionsFromContours(IList<ICurve> contours, Plane plane = null)
		{
			var regions = new List<Region>(contours.Count);

			FindLoopsInternal(contours, out var outers, out var loops, plane);


			List<Eyeshot.Entities.ICurve> regionCurves;

			for (int i = 0; i < outers.Length; i++)
			{
				regionCurves = new List<Eyeshot.Entities.ICurve>(loops[i].Length + 1) { contours[outers[i]] };

				for (int j = 0; j < loops[i].Length; j++)
				{
					regionCurves.Add(contours[loops[i][j]]);
				}

				if (plane != null)
				{
					regions.Add(new Eyeshot.Entities.Region(regionCurves, plane, true));
				}
				else
				{
					regions.Add(new Eyeshot.Entities.Region(regionCurves, (Plane)null, true));
				}


			}

			return regions.ToArray();
		}

		/// <summary>
		/// Uses the XY plane with deviation 0, and builds each Region with false as the third
		/// argument.
		/// </summary>
		internal static Eyeshot.Entities.Region[] DetectRegionsInXY(IList<Eyeshot.Entities.ICurve> contours)
		{
			var regions = new List<Eyeshot.Entities.Region>(contours.Count);

			ComputeContourLoops(contours, out var outers, out var loops, 0, Plane.XY);

			for (int i = 0; i < outers.Length; i++)
			{
				var regionCurves = new List<Eyeshot.Entities.ICurve>(loops[i].Length + 1) { contours[outers[i]] };

				for (int j = 0; j < loops[i].Length; j++)
				{
					regionCurves.Add(contours[loops[i][j]]);
				}

				regions.Add(new Region(regionCurves, Plane.XY, false));


			}

			return regions.ToArray();
		}

		/// <summary>
		/// Each contour needs a polyline before the loops are found. For a composite, the sub-curve
		/// vertices are concatenated, dropping the last vertex of every sub-curve except the final
		/// one. Sub-curves with 5 and 3 vertices give 4+3=7 points. That list is assigned to the
		/// contour's Vertices. If any sub-curve has no vertices, Regen(deviation) is called on the
		/// contour instead.
		/// </summary>
		internal static void ComputeContourLoops(IList<ICurve> contours, out int[] outerIndices, out int[][] innerIndices, double deviation, Plane plane)
		{
			Point2D[][] pointsOnPlane = new Point2D[contours.Count][];

			for (int i = 0; i < contours.Count; i++)
			{
				var curve = (Entity)contours[i];

				bool euristic = true;

				if (curve is CompositeCurve)
				{
					var composite = (CompositeCurve)curve;

					var points = new System.Collections.Generic.List<Point3D>(composite.CurveList.Count);
					var count = composite.CurveList.Count;
					for (int x = 0; x < count; x++)
					{
						var subCurve = (Entity)composite.CurveList[x];

						if (subCurve.Vertices != null)
						{
							euristic = false;
							for (int j = 0; j < ((x < count - 1) ? subCurve.Vertices.Length - 1 : subCurve.Vertices.Length); j++)
							{
								points.Add(subCurve.Vertices[j]);
							}
						}
						else
						{
							euristic = true;
							break;
						}
					}
					curve.Vertices = points.ToArray();
				}
				else if (curve.Vertices != null)
					euristic = false;

				if (euristic)
				{
					curve.Regen(deviation);
				}
				pointsOnPlane[i] = new Point2D[curve.Vertices.Length];

				for (int j = 0; j < curve.Vertices.Length; j++)
				{
					// A null plane means projecting onto XY.
					if (plane == null)
					{
						pointsOnPlane[i][j] = Plane.XY.Project(curve.Vertices[j]);
					}
					else
					{
						pointsOnPlane[i][j] = plane.Project(curve.Vertices[j]);
					}
				}
			}
			// Only the index outputs are returned. The projected outer and inner point arrays are
			// discarded.
			FindLoopsInternal(pointsOnPlane, out var outerPoints, out var innerPoints, out outerIndices, out innerIndices);


		}

		/// <summary>
		/// Greedily grows a chain from both ends with the nearest remaining clone, and starts a new
		/// chain when nothing qualifies. At least one curve is required, because pool[0] is read
		/// unconditionally.
		/// </summary>
		internal static List<List<Eyeshot.Entities.ICurve>> ChainCurvesByGap(IList<ICurve> unsorted, double gap, bool nakeAll)
		{
			List<Eyeshot.Entities.ICurve> chain, pool;

			var sortedCurves = new List<List<Eyeshot.Entities.ICurve>>();

			pool = new List<Eyeshot.Entities.ICurve>(CloneCurves(unsorted, nakeAll));

			// Adding the first curve

			int x;

			double maxDistSq = gap * gap;
			
			// gap² overflows to infinity for huge gaps, so it is capped at MaxValue.
			if (double.IsInfinity(maxDistSq))
				maxDistSq = double.MaxValue;


			chain = new List<Eyeshot.Entities.ICurve> { pool[0] };
			pool.RemoveAt(0);


			Point3D chainStart = chain[0].StartPoint, chainEnd = chain[0].EndPoint;
			Vector3D startTangent = chain[0].StartTangent, endTangent = chain[0].EndTangent;

			bool chainIsLine = IsLine(chain[0]);

			int startIndex, endIndex;

			while (pool.Count > 0)
			{

				startIndex = FindClosestCurve(chainStart, pool, true, out var startDistSq, out var startSwapped);
				var startCandTangent = pool[startIndex].StartTangent;
				if (startSwapped)
				{
					startCandTangent = pool[startIndex].StartTangent;
					startCandTangent.Negate();
				}
				var startIsLine = IsLine(pool[startIndex]);

				endIndex = FindClosestCurve(chainEnd, pool, false, out var endDistSq, out var endSwapped);

				var endCandTangent = pool[endIndex].StartTangent;
				if (endSwapped)
				{
					endCandTangent = pool[endIndex].StartTangent;
					endCandTangent.Negate();
				}

				var endIsLine = IsLine(pool[endIndex]);

				bool connect = false;

				// The chain counts as closed when its own ends are within the gap and closer than
				// either candidate, so a finished loop is not extended.
				double closeDistSq = Point3D.DistanceSquared(chain[0].StartPoint, chain[chain.Count - 1].EndPoint);

				bool closed = closeDistSq < maxDistSq && closeDistSq < startDistSq && closeDistSq < endDistSq;

				if (Math.Min(startDistSq, endDistSq) < maxDistSq && !closed)
				{

					// Any curve joins when the gap test passes, except in one case. When the chain
					// end and both candidates are lines, a join needs at least one candidate
					// tangent that is not opposite the chain's tangent at that end.
					if (!chainIsLine || !startIsLine || !endIsLine)
						connect = true;
					else if (!Vector3D.AreOpposite(startTangent, startCandTangent) || !Vector3D.AreOpposite(endTangent, endCandTangent))
						connect = true;
				}

				if (connect)
				{

					// connection found
					if (startDistSq < endDistSq)
					{
						if (startSwapped)
							aocw(pool[startIndex], nakeAll);

						// adding at the begin
						chain.Insert(0, pool[startIndex]);

						pool.RemoveAt(startIndex);
						chainStart = chain[0].StartPoint;
						startTangent = chain[0].StartTangent;
						chainIsLine = startIsLine;
					}
					else
					{
						if (endSwapped)
							aocw(pool[endIndex], nakeAll);

						// adding at the end
						chain.Add(pool[endIndex]);

						pool.RemoveAt(endIndex);
						chainEnd = chain[chain.Count - 1].EndPoint;
						endTangent = chain[chain.Count - 1].EndTangent;
						chainIsLine = endIsLine;
					}
				}
				else
				{
					sortedCurves.Add(chain);

					if (unsorted.Count > 0)
					{
						// start a new branch
						chain = new List<Eyeshot.Entities.ICurve> { pool[0] };
						pool.RemoveAt(0);

						chainStart = chain[0].StartPoint;
						chainEnd = chain[0].EndPoint;

						startTangent = chain[0].StartTangent;
						endTangent = chain[0].EndTangent;

						chainIsLine = IsLine(chain[0]);

					}
					else
						break;
				}
			}

			if (chain.Count > 0)
			{
				sortedCurves.Add(chain);
			}
			// when all the curves form a single chain, rotate it to start at the first input curve
			if (sortedCurves.Count == 1 && sortedCurves[0].Count > 1 && sortedCurves[0].Count == unsorted.Count)
			{
				HashSet<Point3D> startPoints = new HashSet<Point3D>();
				foreach (var item in unsorted)
					startPoints.Add(item.StartPoint);

				// Input curves that share a start point share one index in this list.
				Point3D[] distinctStarts = startPoints.ToList().ToArray();

				var inputOrder = new int[unsorted.Count];
				for (x = 0; x < unsorted.Count; x++)
					inputOrder[x] = Array.IndexOf(distinctStarts, unsorted[x].StartPoint);		// Start point index comparison list


				var sortedOrder = new int[unsorted.Count];
				for (x = 0; x < unsorted.Count; x++)
					sortedOrder[x] = Array.IndexOf(distinctStarts, sortedCurves[0][x].StartPoint);  // Start point index ordered list

				if (IsCyclicRotation(inputOrder, sortedOrder))
				{
					foreach (List<Eyeshot.Entities.ICurve> c in sortedCurves)
					{

						if (c.First().StartPoint.DistanceTo(c.Last().EndPoint) <= gap)
						{
							var rotations = 0;
							// rotate the loop until its first curve touches the first input curve
							while (c[0].StartPoint.DistanceTo(unsorted[0].StartPoint) > gap && c[0].EndPoint.DistanceTo(unsorted[0].StartPoint) > gap)
							{
								RotateRight(c);
								if (rotations == c.Count)
								{
									break;
								}
								rotations++;
							}
						}
					}
				}
			}


			return sortedCurves;
		}

		/// <summary>
		/// Checks every shift i of candidate against reference. For example, [1,2,0] matches
		/// [0,1,2] at i=2. An empty candidate returns false.
		/// </summary>
		private static bool IsCyclicRotation(int[] reference, int[] candidate)
		{
			for (int i = 0; i < candidate.Length; i++)
			{
				bool equals = true;
				for (int j = 0; j < reference.Length; j++)
				{
					if (candidate[(i + j) % candidate.Length] != reference[j])
					{
						equals = false;
						break;
					}
				}
				if (equals)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A composite with several members is cloned, with cloned individual curves as its list.
		/// Otherwise a LinearPath is cloned whole, other curves are cloned piece by piece, and
		/// SmartAdd is called with false.
		/// </summary>
		internal static Eyeshot.Entities.ICurve JoinCurves(Eyeshot.Entities.ICurve curve, bool cloneVertices)
		{
			var compositeCurve = curve as CompositeCurve;
			if (compositeCurve != null && compositeCurve.CurveList.Count > 1)
			{
				var clonedCompositeCurve = (CompositeCurve)compositeCurve.Clone();

				var clonedCurves = CloneCurves(compositeCurve.GetIndividualCurves(), cloneVertices);

				clonedCompositeCurve.CurveList = clonedCurves.ToList();
				return clonedCompositeCurve;
			}

			return SmartAdd(CloneCurves(curve is LinearPath ? new[] { curve } : curve.GetIndividualCurves(), cloneVertices), false);
		}

		/// <summary>
		/// EntityData, EdgeIndex and FromBooleanIntersection are copied explicitly onto each clone.
		/// With cloneVertices, the vertex points are cloned one by one, and a TrimCurve also has
		/// its Index copied.
		/// </summary>
		internal static Eyeshot.Entities.ICurve[] CloneCurves(IList<Eyeshot.Entities.ICurve> curves, bool cloneVertices)
		{
			int i;
			Eyeshot.Entities.Entity curve, newCurve;
			var newCurves = new Eyeshot.Entities.ICurve[curves.Count];

			for (i = 0; i < curves.Count; i++)
			{
				curve = (Eyeshot.Entities.Entity)curves[i];
				newCurve = (Eyeshot.Entities.Entity)curve.Clone();
				newCurve.EntityData = curve.EntityData;
				((Eyeshot.Entities.ICurve)newCurve).EdgeIndex = ((Eyeshot.Entities.ICurve)curve).EdgeIndex;
				((Eyeshot.Entities.ICurve)newCurve).FromBooleanIntersection = ((Eyeshot.Entities.ICurve)curve).FromBooleanIntersection;
				newCurves[i] = (Eyeshot.Entities.ICurve)newCurve;

				if (cloneVertices && curve.Vertices != null)
				{
					newCurve.Vertices = new Point3D[curve.Vertices.Length];
					for (int j = 0; j < newCurve.Vertices.Length; j++)
					{
						newCurve.Vertices[j] = (Point3D)curve.Vertices[j].Clone();
					}

					if (curve is Eyeshot.Entities.TrimCurve)
					{
						var trimCurve = (Eyeshot.Entities.TrimCurve)curve;
						((Eyeshot.Entities.TrimCurve)newCurve).Index = trimCurve.Index;
					}
				}
			}

			return newCurves;
		}

		#region Others

		/// <summary>
		/// Returns the curve whose nearer end is closest, keeping the earlier one on ties, or -1
		/// for an empty list. swapped marks a candidate that faces the wrong way. At the chain
		/// start it should end at point, and at the chain end it should start there. Example:
		/// atStart, with the start at distance 1 and the end at 5, gives minDistSq 1 and swapped
		/// true.
		/// </summary>
		private static int FindClosestCurve(Point3D point, IList<Eyeshot.Entities.ICurve> curves, bool atStart, out double minDistSq, out bool swapped)
		{
			swapped = false;
			minDistSq = double.MaxValue;
			int index = -1;
			for (int i = 0; i < curves.Count; i++)
			{
				var candidate = curves[i];
				var startDistSq = Point3D.DistanceSquared(point, candidate.StartPoint);
				var endDistSq = Point3D.DistanceSquared(point, candidate.EndPoint);
				var distSq = Math.Min(startDistSq, endDistSq);
				if (distSq < minDistSq)
				{
					minDistSq = distSq;
					index = i;
					swapped = false;
					if (atStart)
					{
						if (startDistSq < endDistSq)
							swapped = true;
					}
					else
					{
						if (startDistSq > endDistSq)
							swapped = true;

					}
				}
			}
			return index;
		}
		#endregion
	}
}
