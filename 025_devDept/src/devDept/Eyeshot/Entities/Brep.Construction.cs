using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary representation defined by a collection of faces belonging to a solid/shell.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		#region IFaceSelectable Interface
		/// <summary>
		/// Gets inner and outer boundary curves of a face.
		/// </summary>
		/// <param name="index">Face index.</param>
		public Region GetPlanarFaceRegion(int index)
		{
			Brep.Face f = _faces[index];
			PlanarSurf srf = f.Surface as PlanarSurf;

			// Only planar faces yield a region; other surfaces return null.
			if (srf != null)
				return new Region(f.GetOrientedTrimLoops(_edges), srf.Plane);

			return null;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets all the vertices of the solid. 
		/// </summary>
		public override Point3D[] Vertices
		{
			get { return _vertices; }
			set
			{
				_vertices = value;
				VerticesSelectionInfo.Clear();
				LinkVerticesToEdges();
				UpdateAllEdgeParents();
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Gets edges of the b-rep.
		/// </summary>
		public Brep.Edge[] Edges
		{
			get { return _edges; }
			set
			{
				_edges = value;
				EdgesSelectionInfo.Clear();
				UpdateAllEdgeParents();
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Gets or sets the regeneration mode. Requesting a full regeneration discards the cached convex hull.
		/// </summary>
		public override regenType RegenMode
		{
			get { return base.RegenMode; }
			set
			{
				if (value == regenType.RegenAndCompile)
					_convexHull = null;

				base.RegenMode = value;
			}
		}

		/// <summary>
		/// Produces a b-rep that results from lofting through the list of curves in the order given.
		/// </summary>
		/// <remarks>Points are supported only at first and last stations</remarks>
		public static Brep Loft(IList<ICurve> curveList, int degree, bool splitAtCorners = true, bool endCaps = true, bool speedChange = false, double tolerance = 0.0)
		{
			// A zero tolerance selects the default rebuild tolerance of 0.001.
			if (tolerance == 0.0)
			{
				tolerance = 0.001;
			}

			int c;
			Surface[] loftSurf;
			bool isClosed;
			Brep.OrientedEdge[][] startEndLoops = null;
			Utility.aoct(curveList.Count, ref degree);
			bool hasStartPoint = curveList[0] is Point;
			bool hasEndPoint = curveList[curveList.Count-1] is Point;

			// A leading point has no closedness of its own, so the second station decides it.
			isClosed = hasStartPoint ? curveList[1].IsClosed : curveList[0].IsClosed;
			bool needSwapStartLoop = false;

			if (!isClosed && endCaps)
				throw new EyeshotException(StringLookup.GetString(1159801483));

			// Points may appear only at the first or last station, and every other station must
			// match isClosed.
			for (c = 0; c < curveList.Count; c++)
			{
				if (c != curveList.Count-1 && c != 0 && curveList[c] is Point)
					throw new EyeshotException(StringLookup.GetString(1159801560));

				if (curveList[c].IsClosed != isClosed && 
					!(
						((c == 0 || c == curveList.Count-1) && curveList[c] is Point)
					)
				)
				{
					throw new EyeshotException(StringLookup.GetString(1159801126));
				}
			}

			loftSurf = Surface.Loft(curveList, degree, splitAtCorners, speedChange);
			int Count = loftSurf.Length;

			startEndLoops = new Brep.OrientedEdge[2][];
			ICurve s = null;
			Plane pStart = null;
			Plane pEnd = null;
			if (endCaps)
			{
				startEndLoops[0] = new Brep.OrientedEdge[Count];
				startEndLoops[1] = new Brep.OrientedEdge[Count];

				// The planarity tolerance scales with the curve: a control box diagonal of 100
				// allows 1e-7.
				double start = curveList[0].GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;
				double end = curveList[curveList.Count-1].GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;
				if (!curveList[0].IsPlanar(start, out pStart) || !curveList[curveList.Count - 1].IsPlanar(end, out pEnd))
					throw new EyeshotException(StringLookup.GetString(1159801191));

				s = loftSurf[0].IsocurveU(loftSurf[0].DomainV.Low);
				// The flag is set when the first lateral isocurve leaves the start plane toward
				// its Z axis, with a dot product of at least 1e-6. BuildFromSurfaces uses it to
				// pick face and loop senses.
				if (!(Vector3D.Dot(pStart.AxisZ, s.StartTangent) < 1e-6))
					needSwapStartLoop = true;
			}


			Brep loftedBrep = BuildFromSurfaces(loftSurf, pStart, pEnd, startEndLoops, endCaps, isClosed, needSwapStartLoop, hasStartPoint, hasEndPoint);

			loftedBrep.RebuildTolerance = tolerance;

			return loftedBrep;
		}

		/// <summary>
		/// Sweeps the given profile along the line passed trough given center and direction, while changing slowly the angle respect to the line.
		/// </summary>
		/// <param name="curve">Profile to sweep.</param>
		/// <param name="direction">Direction of the line through which sweeping takes place.</param>
		/// <param name="center">Center of the rotation.</param>
		/// <param name="angle">The total angle in terms of radiants.</param>
		/// <param name="tol">Tolerance.</param>
		/// <param name="endCaps">true -If the profile is closed, and is endCaps, planes compose the volume.</param>
		/// <returns>The result body.</returns>
		public static Brep ExtrudeWithTwist(ICurve curve, Vector3D direction, Point3D center, double angle, double tol, bool endCaps = true)
		{
			// The section count is derived from tol, which is then also used as the rebuild
			// tolerance.
			int numberOfSections = Surface.ahpo(curve.GetNurbsForm(), center, angle, tol);
			return ExtrudeWithTwist(curve, direction, center, angle, numberOfSections, endCaps, tol);
		}

		/// <summary>
		/// Sweeps the given profile along the line passed trough given center and direction, while changing slowly the angle respect to the line.
		/// </summary>
		/// <param name="curve">Profile to sweep.</param>
		/// <param name="direction">Direction of the line through which sweeping takes place.</param>
		/// <param name="center">Center of the rotation.</param>
		/// <param name="angle">The total angle in terms of radiants.</param>
		/// <param name="endCaps">true -If the profile is closed, and is endCaps, planes compose the volume.</param>
		/// <param name="numberOfSections">The count of sections linking the profile boundaryCurves.</param>
		/// <param name="rebuildTol">The rebuild tolerance created in return body.</param>
		/// <returns>The result body</returns>
		public static Brep ExtrudeWithTwist(ICurve curve, Vector3D direction, Point3D center, double angle, int numberOfSections, bool endCaps=true, double rebuildTol = 0.0)
		{
			if (rebuildTol == 0.0)
			{
				rebuildTol = 0.001;
			}
			 
			int squares;
			bool isClosed = curve.IsClosed;
			bool needSwapStartLoop = false;
			if (curve is Point)
				throw new EyeshotException(StringLookup.GetString(1159801251));

			if (!isClosed && endCaps)
				throw new EyeshotException(StringLookup.GetString(1159801483));

			Surface[] extrudeSurf = Surface.ExtrudeWithTwist(curve, direction, center, angle, numberOfSections);
			// BuildFromSurfaces reads section edges from IsocurveV at the U ends and lateral edges
			// from IsocurveU at the V ends. The swap puts these surfaces in that layout.
			foreach (Surface item in extrudeSurf)
			{
				item.SwapUV();
			}

			squares = extrudeSurf.Length;
			Brep.OrientedEdge[][] startEndLoops = new Brep.OrientedEdge[2][];
			ICurve s = null;
			Plane pStart = null;
			Plane pEnd = null;

			if (endCaps)
			{
				startEndLoops[0] = new Brep.OrientedEdge[squares];
				startEndLoops[1] = new Brep.OrientedEdge[squares];

				double start = curve.GetNurbsForm().ControlBoundingBox().Diagonal * 1e-9;
				if (!curve.IsPlanar(start, out pStart))
					throw new EyeshotException(StringLookup.GetString(1159801191));

				// The end plane is the start plane moved by direction and turned by angle radians
				// about the axis through center along direction. Rotating after the translation
				// gives the same plane as rotating before it, because the translation runs along
				// the rotation axis.
				pEnd = (Plane)pStart.Clone();
				pEnd.Translate(direction);
				pEnd.Rotate(angle, direction, center);
				s = extrudeSurf[0].IsocurveU(extrudeSurf[0].DomainV.Low);
				if (!(Vector3D.Dot(pStart.AxisZ, s.StartTangent) < 1e-6))
					needSwapStartLoop = true;
			}

			Brep extrudedBrep = BuildFromSurfaces(extrudeSurf, pStart, pEnd, startEndLoops, endCaps, isClosed, needSwapStartLoop , false , false);

			extrudedBrep.RebuildTolerance = rebuildTol;

			return extrudedBrep;
		}

		/// <summary>
		/// Gets whether edge index is tangent continuous.
		/// </summary>
		/// <param name="edgeIndex">The edge index.</param>
		/// <remarks>The query is performed evaluating the two relative faces are tangent to each other
		/// along given edge from an assumed point in the middle of the edge.</remarks>
		public bool IsTangent(int edgeIndex)
		{
			// Tests at the middle of the edge curve's domain.
			return AreFacesTangentAt(_faces, _edges[edgeIndex], _edges[edgeIndex].Curve.Domain.Mid);
		}

		/// <summary>
		/// Gets whether edge index is tangent at the given parameter.
		/// </summary>
		/// <param name="t">The parameter where the test is performed.</param>
		/// <param name="edgeIndex">The edge index.</param>
		/// <remarks>The query is performed evaluating the two relative faces are tangent to each other along given edge from an assumed point at the given parameter.</remarks>
		public bool IsTangentAt(double t, int edgeIndex)
		{
			return AreFacesTangentAt(_faces, _edges[edgeIndex], t);
		}

		/// <summary>
		/// Gets whether edge index is tangent at the given parameter.
		/// </summary>
		/// <param name="brepFaces">B-rep faces array.</param>
		/// <param name="Edge">The edge.</param>
		/// <param name="Parameter">Parameter of Curve where query is performed.</param>
		/// <remarks>The query is performed evaluating the two relative faces are tangent to each other along given edge at the given parameter.</remarks>
		static bool AreFacesTangentAt(Brep.Face[] brepFaces, Brep.Edge Edge, double Parameter)
		{
			// The edge needs two parent faces; one with a single parent fails on Parents[1]. Both
			// normals are taken at the same point on the edge curve.
			Brep.Face parent1 = brepFaces[Edge.Parents[0]];
			Brep.Face parent2 = brepFaces[Edge.Parents[1]];

			Point3D pt3D = Edge.Curve.PointAt(Parameter);

			Vector3D v1 = parent1.Normal(pt3D);
			Vector3D v2 = parent2.Normal(pt3D);

			return Vector3D.AreCoincident(v1, v2);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Checks if faceA can be merged with faceB
		/// </summary>
		/// <param name="faceA">Face to be merged.</param>
		/// <param name="faceB">Face that receives the merge.</param>
		/// <param name="edgesA">Edges of faceA.</param>
		/// <param name="edgesB">Edges of faceB.</param>
		/// <param name="matches">Dictionary of matching curves: the key is the edge index of the faceB curve, the value the edge index of the matching faceA curve.</param>
		/// <returns>true - can merge.</returns>
		private static bool MatchTrimLoops(Brep.Face faceA, Brep.Face faceB, Brep.Edge[] edgesA, Brep.Edge[] edgesB, ref Dictionary<int, int> matches)
		{
			List<ICurve> c = new List<ICurve>();
			foreach (ICurve item in faceA.GetOrientedTrimLoops(edgesA))
			{
				ICurve[] trimCurves = item.GetIndividualCurves();
				foreach (var curve in trimCurves)
					c.Add((ICurve)curve.Clone());
			}

			int d;
			ICurve incurve, b;

			List<ICurve> curveListB = new List<ICurve>();
			foreach (ICurve item in faceB.GetOrientedTrimLoops(edgesB))
			{
				ICurve[] trimCurves = item.GetIndividualCurves();
				foreach (var curve in trimCurves)
					curveListB.Add((ICurve)curve.Clone());
			}

			// Different curve counts cannot pair one to one.
			if (c.Count != curveListB.Count)
				return false;

			// Each faceA curve takes the first faceB curve equal to it in either direction.
			// Removing that curve keeps every faceB curve matched at most once.
			for (int i = 0; i < c.Count; i++)
			{
				b = c[i];
				for (d = 0; d < curveListB.Count; d++)
				{
					incurve = curveListB[d];
					if (Utility.AreCurvesEqualsOrOpposite(b, incurve, true, false))
					{
						// A key already present, from an edge shared with a face merged earlier,
						// keeps its first value.
						if (!matches.ContainsKey(incurve.EdgeIndex))
						{
							matches.Add(incurve.EdgeIndex, b.EdgeIndex);
						}
						curveListB.RemoveAt(d);
						break;
					}
				}
			}

			// With equal counts, an empty list means every faceA curve found its own partner.
			if (curveListB.Count == 0)
				return true;

			return false;
		}



		/// <summary>
		/// Integrates faceIndexesA and faceIndexesB if possible.
		/// </summary>
		/// <param name="faceIndexesA">Indexes of faces of brepA.</param>
		/// <param name="brepB">B-rep to be passed to host brep.</param>
		/// <param name="faceIndexesB">Indexes of faces of brepB.</param>
		/// <param name="referenceFaceIndexes">Face indexes whose first item is passed on when the result is built.</param>
		/// <param name="flippedNormals">Whether normals have to be swapped.</param>
		internal void MergeBrep(int[] faceIndexesA, Brep brepB, int[] faceIndexesB, int[] referenceFaceIndexes, bool flippedNormals)
		{
			Dictionary<int, int> curveIndexesMatch = new Dictionary<int, int>();
			Dictionary<int, int> mergeCurveMatch = new Dictionary<int, int>();
			Dictionary<int, int> edgeMatch = new Dictionary<int, int>();

			// faceIndexesA and faceIndexesB are parallel arrays; -1 in faceIndexesA skips the
			// pair.
			for (int i = 0; i < faceIndexesA.Length; i++)
			{
				if (faceIndexesA[i] != -1)
				{
					var faceA = Faces[faceIndexesA[i]];
					var faceB = brepB.Faces[faceIndexesB[i]];

					// This flips faceB's outer loop inside brepB itself.
					if (flippedNormals)
						faceB.Loops[0].Sense = !faceB.Loops[0].Sense;

					// Add throws if the same faceB index appears twice.
					mergeCurveMatch.Add(faceIndexesB[i], faceIndexesA[i]);

					if (!MatchTrimLoops(faceA, faceB, Edges, brepB.Edges, ref curveIndexesMatch))
					{
						throw new EyeshotException(StringLookup.GetString(1159801335));
					}

					MapCoincidentVertices(this, brepB, faceB, curveIndexesMatch, ref edgeMatch);
				}
			}

			// Only the first entries of faceIndexesA and referenceFaceIndexes are passed on.
			Brep newBrep = BuildBooleanSolid(this, brepB, flippedNormals, mergeCurveMatch, edgeMatch, curveIndexesMatch, faceIndexesA[0], referenceFaceIndexes[0],
				false);

			this.SetTopology(newBrep.Vertices, newBrep.Edges, newBrep.Faces, newBrep.Inners);
		}

		/// <summary>
		/// Toggles isSwapNormal rather than setting it, so the caller's value is kept unless a
		/// condition holds. For a cylindrical face, srfB must be a PlanarSurf and the generatrix a
		/// Line, or the casts throw. A spherical face against a revolved surface ends in the
		/// cylinder branch and is left unchanged.
		/// </summary>
		internal static void FlipOrientationIfOpposed(Surface face, AnalyticSurf srfB, ref bool isSwapNormal)
		{ 
			SphericalSurface spheSrfA = face as SphericalSurface;
			if (spheSrfA != null && !(srfB is RevolvedSurf))
			{
				if (spheSrfA.Generatrix is Arc && Vector3D.AreOpposite(((Arc)spheSrfA.Generatrix).Plane.AxisZ, spheSrfA.SeamPlane.AxisZ))
				{
					isSwapNormal = !isSwapNormal;
				}
			}
			else
			{
				CylindricalSurface cylSrfA = face as CylindricalSurface;
				if (cylSrfA != null)
				{
					if (Vector3D.AreOpposite(((Line)cylSrfA.Generatrix).StartTangent, ((PlanarSurf)srfB).Plane.AxisX))
					{
						isSwapNormal = !isSwapNormal;
					}
					else if (Vector3D.AngleBetween(cylSrfA.Generatrix.StartTangent, ((PlanarSurf)srfB).Plane.AxisZ) > Math.PI/2)
					{
						isSwapNormal = !isSwapNormal;
					}
					
				}
			}
		}



		private static Brep BuildFromSurfaces(Surface[] loftSurf, Plane pStart, Plane pEnd, Brep.OrientedEdge[][] startEndLoops, bool endCaps, bool isClosed, bool needSwapStartLoop , bool hasStartPoint, bool hasEndPoint)
		{
			int count = loftSurf.Length;
			int openExtra = isClosed ? 0 : 1;
			// Vertices hold the start-side ring first and the end-side ring after it. A point
			// station collapses its ring to a single vertex. Open sections add one trailing vertex
			// per ring, so count 4 open gives 5 + 5 vertices.
			int startVertexCount = hasStartPoint ? 1 : count + openExtra;
			int endVertexCount = hasEndPoint ? 1 : count + openExtra;
			int vertexCount = startVertexCount + endVertexCount;
			// Edges are laid out in bands of count. Start-section edges sit at [0, count),
			// end-section edges at [count, 2 * count) and lateral edges at [2 * count, 3 * count).
			// Open sections add one closing lateral edge at the end. Integer division keeps the
			// band offsets exact either way: count 4 open gives edgeCount 13, 13 / 3 = 4 and 26 /
			// 3 = 8.
			int edgeCount = count * 3 + openExtra;
			const double minLength = 1e-12;

			Point3D[] vertices = new Point3D[vertexCount];
			Brep.Edge[] edges = new Brep.Edge[edgeCount];
			Brep.OrientedEdge[][] loops = new Brep.OrientedEdge[count][];
			List<Brep.Face> faces = new List<Brep.Face>();

			Surface curr = null;
			ICurve currCurve = null;
			ICurve nextCurve = null;
			ICurve startSection = null;
			ICurve endSection = null;

			for (int i = 0; i < count; i++)
			{
				curr = loftSurf[i];
				currCurve = curr.IsocurveU(curr.DomainV.Low);
				nextCurve = curr.IsocurveU(curr.DomainV.High);
				startSection = curr.IsocurveV(curr.DomainU.Low);
				endSection = curr.IsocurveV(curr.DomainU.High);

				if (!hasStartPoint || i == 0)
					vertices[i] = new Brep.Vertex(currCurve.StartPoint.X, currCurve.StartPoint.Y, currCurve.StartPoint.Z);

				if (!hasEndPoint || i == 0)
					vertices[i + startVertexCount] = new Brep.Vertex(currCurve.EndPoint.X, currCurve.EndPoint.Y, currCurve.EndPoint.Z);

				int startIndex = hasStartPoint ? 0 : i;
				int endIndex = hasEndPoint ? startVertexCount : i + startVertexCount;
				// Closed rings wrap the last section back to vertex 0. Open rings have count + 1
				// start vertices, so the last section reaches index count, and in loops[i][1] that
				// selects the closing lateral edge at 3 * count.
				int nextStartIndex = (i + 1) % Math.Max(count, startVertexCount);
				int nextEndIndex = (i + 1) % endVertexCount + startVertexCount;

				edges[i] = !hasStartPoint ? new Brep.Edge(startSection, startIndex, nextStartIndex) : null;
				edges[i + edgeCount / 3] = !hasEndPoint ? new Brep.Edge(endSection, endIndex, nextEndIndex) : null;
				// A lateral edge shorter than minLength, such as one collapsing onto a point
				// station, stays null. Loop entries for null edges get -1, and CompactTopology
				// drops them.
				edges[i + edgeCount * 2 / 3] = currCurve.Length() > minLength ? new Brep.Edge(currCurve, startIndex, endIndex) : null;

				loops[i] = new Brep.OrientedEdge[4];
				int edgeIndex = i;
				loops[i][0] = new Brep.OrientedEdge(edges[edgeIndex] != null ? edgeIndex : -1, false);
				edgeIndex = nextStartIndex + edgeCount * 2 / 3;
				loops[i][1] = new Brep.OrientedEdge(nextCurve.Length() > minLength ? edgeIndex : -1, false);
				edgeIndex = i + edgeCount / 3;
				loops[i][2] = new Brep.OrientedEdge(edges[edgeIndex] != null ? edgeIndex : -1, true);
				edgeIndex = i + edgeCount * 2 / 3;
				loops[i][3] = new Brep.OrientedEdge(edges[edgeIndex] != null ? edgeIndex : -1, true);

				if (endCaps)
				{
					startEndLoops[0][i] = new Brep.OrientedEdge(i, true);
					startEndLoops[1][i] = new Brep.OrientedEdge(i + edgeCount / 3, true);
				}

				AnalyticSurf sideSurf = new NurbsSurf(curr.DegreeU, curr.KnotVectorU, curr.DegreeV, curr.KnotVectorV, curr.ControlPoints, i);
				faces.Add(new Brep.Face(sideSurf, new Brep.Loop(loops[i], !needSwapStartLoop), !needSwapStartLoop));
			}

			if (!isClosed)
			{
				vertices[vertexCount / 2 - 1] = new Brep.Vertex(nextCurve.StartPoint.X, nextCurve.StartPoint.Y, nextCurve.StartPoint.Z);
				vertices[vertexCount - 1] = new Brep.Vertex(nextCurve.EndPoint.X, nextCurve.EndPoint.Y, nextCurve.EndPoint.Z);

				nextCurve = curr.IsocurveU(curr.DomainV.High);
				edges[edges.Length - 1] = new Brep.Edge(nextCurve, vertexCount / 2 - 1, vertexCount - 1);
			}

			if (endCaps)
			{
				if (!hasStartPoint)
				{
					var pa = new PlanarSurf(pStart.Origin, pStart.AxisZ, pStart.AxisX, 0);
					faces.Add(new Face(pa, new Brep.Loop(startEndLoops[0], !needSwapStartLoop), !needSwapStartLoop));
				}

				if (!hasEndPoint)
				{
					var pb = new PlanarSurf(pEnd.Origin, pEnd.AxisZ, pEnd.AxisX, 0);
					// The end cap takes the opposite loop and face sense from the start cap and
					// the side faces.
					faces.Add(new Face(pb, new Brep.Loop(startEndLoops[1], needSwapStartLoop), needSwapStartLoop));
				}
			}
			Brep.Face[] faceArr = faces.ToArray();
			// Only the end cap loop is renumbered here. When the start cap exists, all
			// start-section edges exist too, so compaction keeps them in slots 0 to count - 1.
			CompactTopology(startVertexCount, edgeCount / 3, 0, 0, ref vertices, ref edges, ref loops, ref faceArr, ref startEndLoops[1]);
			return new Brep(vertices, edges, faceArr, (Brep.Face[][])null, 0.001);
		}

		private static void AddPlanarFacePair(List<Brep.Face> faces, PlanarSurf srfA, PlanarSurf srfB, Brep.Loop[] loopA, Brep.Loop[] loopB, bool flip)
		{
			Brep.Face f1 = new Brep.Face(srfA, loopA, flip);
			Brep.Face f2 = new Brep.Face(srfB, loopB, !flip);
			faces.Add(f1);
			faces.Add(f2);
		}

		private static void ExtrudeCurveToBrep(ICurve curve, Vector3D direction, int vertexOffset, int edgeOffset, bool sense, out Point3D[] vertices, out Brep.Edge[] edges, out Brep.Face[] faces, out Brep.Loop bottomLoop, out Brep.Loop topLoop)
		{
			ICurve[] segments;
			Utility.aoci(curve, 0.0, false, out segments, false);
			int segmentCount = segments.Length;
			int sectionCount;

			if (curve.IsClosed)
			{
				sectionCount = segments.Length;
				vertices = new Brep.Vertex[sectionCount * 2];
				edges = new Brep.Edge[sectionCount * 3];
				faces = new Brep.Face[sectionCount];
			}
			else
			{
				// An open curve has one more section than segments: 3 segments give 4 sections, 8
				// vertices, 10 edges and 3 faces.
				sectionCount = segments.Length + 1;
				vertices = new Brep.Vertex[sectionCount * 2];
				edges = new Brep.Edge[sectionCount * 3 - 2];
				faces = new Brep.Face[sectionCount - 1];
			}

			for (int i = 0; i < sectionCount; i++)
			{
				Point3D pt;
				if (curve.IsClosed || i < sectionCount - 1)
					pt = (Point3D)segments[i].StartPoint.Clone();
				else
					pt = (Point3D)segments[i - 1].EndPoint.Clone();

				vertices[i] = new Brep.Vertex(pt.X, pt.Y, pt.Z);
				pt.TransformBy(new Translation(direction));
				vertices[sectionCount + i] = new Brep.Vertex(pt.X, pt.Y, pt.Z);
			}

			// Indices stored in edges and loops are shifted by vertexOffset and edgeOffset so the
			// result can be appended to an existing topology. The local arrays still start at 0.
			int topOffset = vertexOffset + sectionCount;
			for (int i = 0; i < segmentCount; i++)
			{
				int next = (i + 1) % sectionCount;
				Entity segment = (Entity)segments[i].Clone();
				// The bottom edge takes a copy made before the translation, so it stays at the
				// original position.
				edges[i] = new Brep.Edge((ICurve)segment.Clone(), i + vertexOffset, vertexOffset + next);
				segment.TransformBy(new Translation(direction));
				edges[segmentCount + i] = new Brep.Edge((ICurve)segment.Clone(), topOffset + i, topOffset + next);
				edges[segmentCount * 2 + i] = new Brep.Edge(new Line((Point3D)vertices[i].Clone(), (Point3D)vertices[i + sectionCount].Clone()), vertexOffset + i, topOffset + i);
			}

			if (!curve.IsClosed)
			{
				edges[edges.Length - 1] = new Brep.Edge(new Line((Point3D)vertices[sectionCount - 1].Clone(), (Point3D)vertices[sectionCount * 2 - 1].Clone()), vertexOffset + sectionCount - 1, vertexOffset + sectionCount * 2 - 1);
			}

			Brep.OrientedEdge[][] sideLoops = new Brep.OrientedEdge[segmentCount][];
			Brep.OrientedEdge[] bottom = new Brep.OrientedEdge[segmentCount];
			Brep.OrientedEdge[] top = new Brep.OrientedEdge[segmentCount];
			for (int i = 0; i < segmentCount; i++)
			{
				sideLoops[i] = new Brep.OrientedEdge[4];
				sideLoops[i][0] = new Brep.OrientedEdge(edgeOffset + i, true);
				// For a closed curve, (i + 1) % sectionCount wraps the last face back to vertical
				// edge 0. For an open curve, the last segment reaches vertical segmentCount, the
				// extra edge added above.
				sideLoops[i][1] = new Brep.OrientedEdge(edgeOffset + segmentCount * 2 + (i + 1) % sectionCount, true);
				sideLoops[i][2] = new Brep.OrientedEdge(edgeOffset + segmentCount + i, false);
				sideLoops[i][3] = new Brep.OrientedEdge(edgeOffset + segmentCount * 2 + i, false);
				bottom[i] = new Brep.OrientedEdge(edgeOffset + i, true);
				top[i] = new Brep.OrientedEdge(edgeOffset + segmentCount + i, true);
			}

			// Bottom and top loops take opposite senses.
			bottomLoop = new Brep.Loop(bottom, sense);
			topLoop = new Brep.Loop(top, !sense);

			TabulatedSurf[] sideSurfaces = new TabulatedSurf[segmentCount];
			for (int i = 0; i < segmentCount; i++)
			{
				sideSurfaces[i] = new TabulatedSurf((ICurve)segments[i].Clone(), (Vector3D)direction.Clone(), vertexOffset + i);

				Arc arc = segments[i] as Arc;
				if (arc != null)
				{
					Arc replacement = Utility.aoeh(arc);
					if (replacement != null)
						sideSurfaces[i] = new TabulatedSurf(replacement, (Vector3D)direction.Clone(), vertexOffset + i);
				}

				faces[i] = new Brep.Face(sideSurfaces[i], new Brep.Loop[] { new Brep.Loop(sideLoops[i], !sense) }, !sense);
			}
		}

		/// <summary>
		/// Removes null vertices and edges and renumbers loop entries to the compacted indices. The
		/// first loops.Length faces are paired with loops by index, and later faces are copied
		/// unchanged. capLoop, when given, is renumbered in place per loop index, so it must be at
		/// least loops.Length long.
		/// </summary>
		private static void CompactTopology(int vertexShift, int edgeShift, int vertexOffset, int edgeOffset, ref Point3D[] vertices, ref Brep.Edge[] edges, ref Brep.OrientedEdge[][] loops, ref Brep.Face[] faces, ref Brep.OrientedEdge[] capLoop)
		{
			int[] vertexMap = new int[vertices.Length];
			int[] edgeMap = new int[edges.Length];
			List<Point3D> newVertices = new List<Point3D>(vertices.Length);
			List<Brep.Edge> newEdges = new List<Brep.Edge>(edges.Length);
			List<Brep.OrientedEdge[]> newLoops = new List<Brep.OrientedEdge[]>(loops.Length);
			List<Brep.Face> newFaces = new List<Brep.Face>(faces.Length);

			for (int i = 0; i < vertices.Length; i++)
			{
				if (vertices[i] != null)
				{
					newVertices.Add(vertices[i]);
					vertexMap[i] = vertexOffset + newVertices.Count - 1;
				}
				else
				{
					vertexMap[i] = vertexOffset + i - vertexShift;
				}
			}

			for (int i = 0; i < edges.Length; i++)
			{
				if (edges[i] == null)
					continue;

				if (edges[i].StartPointIndex != -1)
				{
					edges[i].StartPointIndex = vertexMap[edges[i].StartPointIndex - vertexOffset];
					edges[i].EndPointIndex = vertexMap[edges[i].EndPointIndex - vertexOffset];
					newEdges.Add(edges[i]);
					edgeMap[i] = edgeOffset + newEdges.Count - 1;
				}
				else
				{
					edgeMap[i] = edgeOffset + i - edgeShift;
				}
			}

			int j;
			for (j = 0; j < loops.Length; j++)
			{
				List<Brep.OrientedEdge> segments = new List<Brep.OrientedEdge>();
				// Only the first four entries are read; -1 marks a missing edge.
				for (int k = 0; k < loops[j].Length && k < 4; k++)
				{
					if (loops[j][k].CurveIndex != -1)
						segments.Add(new Brep.OrientedEdge(edgeMap[loops[j][k].CurveIndex - edgeOffset], loops[j][k].Sense));
				}

				if (capLoop != null)
					capLoop[j].CurveIndex = edgeMap[capLoop[j].CurveIndex - edgeOffset];

				// Two straight edges closing a loop run between the same two vertices and enclose
				// no area, so the loop and its face are dropped.
				bool degenerate = segments.Count == 2 &&
								  newEdges[segments[0].CurveIndex].Curve is Line &&
								  newEdges[segments[1].CurveIndex].Curve is Line;

				if (!degenerate)
				{
					newLoops.Add(segments.ToArray());
					faces[j].Loops = new Brep.Loop[] { new Brep.Loop(segments.ToArray(), faces[j].Loops[0].Sense) };
					newFaces.Add(faces[j]);
				}
			}

			// Faces past the side faces, such as the caps, have no entry in loops and are kept as
			// built.
			for (; j < faces.Length; j++)
				newFaces.Add(faces[j]);

			vertices = newVertices.ToArray();
			edges = newEdges.ToArray();
			loops = newLoops.ToArray();
			faces = newFaces.ToArray();
		}



		/// <summary>
		/// Assigns the fields directly, bypassing the property setters, so edge parents, vertex
		/// links and selection info are not rebuilt here. Setting RegenMode still drops the cached
		/// hull.
		/// </summary>
		private void SetTopology(Point3D[] vertices, Brep.Edge[] edges, Brep.Face[] faces, Brep.Face[][] inners)
		{
			_vertices = vertices;
			_edges = edges;
			_faces = faces;
			_inners = inners;
			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Gets the outer convex hull of the brep if needed.
		/// </summary>
		protected Mesh ConvexHull
		{
			get { return _convexHull; }
		}

		/// <summary>
		/// Generates outer convex hull of the brep.
		/// </summary>
		internal virtual void ComputeConvexHull()
		{
			// The hull stays cached until RegenMode is set to RegenAndCompile.
			if (_convexHull == null)
			{
				List<Point3D> pts = new List<Point3D>(_vertices.Length);

				Point3D centroid = new Point3D();
				int N = 0;

				foreach (Face f in Faces)
				{
					if (f.Parametric == null)
					{
						throw new EyeshotException(StringLookup.GetString(1159800888));
					}

					foreach (Surface item in f.Parametric)
					{
						if (item.shrunk == null)
						{
							item.ahrd();
						}

						Point3D surfCentroid, other1, other2;
						Point3D[] tmp = item.shrunk.ahwc(out surfCentroid, out other1, out other2);
						// The centroid is the plain mean of the per-surface centroids, not
						// weighted by size.
						centroid += surfCentroid;
						N++;
						pts.AddRange(tmp);
					}
				}

				centroid /= N;

				for (int i = 0; i < pts.Count; i++)
				{
					Vector3D dir = new Vector3D(centroid, pts[i]);
					// Points are pushed away from the centroid by the relative rebuild tolerance.
					// With _rebuildTol 0.001, a point 10 away moves to 10.01.
					pts[i] = centroid + dir * (1 + _rebuildTol);
				}

				_convexHull = Utility.ConvexHull(pts, 0, false, true);
			}
		}

		/// <summary>
		/// Gets the faces of the b-rep.
		/// </summary>
		public Brep.Face[] Faces
		{
			get { return _faces; }
			set
			{
				_faces = value;
				UpdateAllEdgeParents();
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// Gets inner holes. Array is of the same length as Faces array.
		/// </summary>
		public Brep.Face[][] Inners
		{
			get { return _inners; }
			set
			{
				_inners = value;
				UpdateAllEdgeParents();
				RegenMode = regenType.RegenAndCompile;
			}
		}

		private Face[] CloneFaces(Face[] arr, bool clone)
		{
			Brep.Face[] newArr = new Brep.Face[arr.Length];
			for (int i = 0; i < arr.Length; i++)
			{
				newArr[i] = (Brep.Face)(clone ? arr[i].CloneWithTessellation() : arr[i].Clone());
			}
			return newArr;
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns a copy of the brep.
		/// </summary>
		/// <remarks>Topology and geometry are cloned.Tessellation is not cloned.</remarks>
		public override object Clone()
		{
			return new Brep(this, false);
		}

		/// <summary>
		/// Returns a copy of the brep.
		/// </summary>
		/// <remarks>Topology and geometry are cloned.Tessellation is also cloned.</remarks>
		public override object CloneWithTessellation()
		{
			// Tessellation is copied only when no full regeneration is pending.
			return new Brep(this, RegenMode != regenType.RegenAndCompile);
		}
		#endregion

		/// <summary>
		/// Cloning persistent data.
		/// </summary>
		/// <param name="source">Source item.</param>
		private protected override void __n18960c099deac4b5dcb19dbd(Entity source)
		{
		}

		/// <summary>
		///  Gets maximum error in percentage between the parametric and the polygonal representations
		/// </summary>
		public double GetError()
		{
			// With no faces the result is Double.MinValue.
			double err = Double.MinValue;

			for (int i = 0; i < Faces.Length; i++)
			{
				double e = Faces[i].GetError(_edges);

				if (e > err)
					err = e;
			}

			return err;
		}

		internal void ResizeEdges(int size)
		{
			// Growing pads with null edges and shrinking drops the tail. Parents and vertex links
			// are not updated.
			Array.Resize(ref _edges, size);
		}

		/// <summary>
		/// Checks whether face, loops and half-edges are correctly defined.
		/// </summary>
		public override bool IsValid()
		{
			Point3D boxMin, boxMax;
			Utility.ComputeBoundingBox<Point3D>(Vertices, out boxMin, out boxMax);
			// The tolerance scales with the bounding box diagonal of the vertices.
			double diagtol = new Size3D(boxMin, boxMax).Diagonal * Utility.aoac;
			foreach (Brep.Face f in _faces)
			{
				foreach (Brep.Loop l in f.Loops)
				{
					foreach (var seg in l.Segments)
					{
						// Each oriented segment's end points must lie within diagtol of its loop
						// vertices.
						var v1 = seg.GetStartVertex(Vertices, Edges);
						var v2 = seg.GetEndVertex(Vertices, Edges);
						var cur = seg.GetOrientedCurve(Edges);
						if (v1.DistanceTo(cur.StartPoint) > diagtol)
							return false;
						if (v2.DistanceTo(cur.EndPoint) > diagtol)
							return false;
					}

					if (!l.IsValid(this))
						return false;
				}
			}

			return HasValidTrimming();
		}

		private bool HasValidTrimming()
		{
			bool r;
			int i;
			foreach (var item in _faces)
			{
				// Faces without parametric surfaces, or waiting for a rebuild, are not checked.
				if (item.Parametric != null && !item.needRebuild)
				{
					if (item.Parametric.Length == 0)
						return false;

					// Every loop edge must appear, by EdgeIndex, among the trimming curves of some
					// surface of the face.
					foreach (var loop in item.Loops)
					{
						foreach (var seg in loop.Segments)
						{
							r = false;
							foreach (Surface s in item.Parametric)
							{
								// Invalid surfaces are rejected before their trimming is inspected.
								if (!s.IsValid())
									return false;

								foreach (ICurve curve in s.Trimming.ContourList)
								{
									ICurve[] icis = curve.GetIndividualCurves();
									for (i = 0; i < icis.Length; i++)
									{
										if (seg.CurveIndex == icis[i].EdgeIndex)
										{
											r = true;
											break;
										}
									}
									if (r)
										break;
								}
								if (r)
									break;
							}
							if (!r)
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		internal void RemoveUnusedVertices()
		{
			// Vertices with no parent edges are dropped. Edge endpoints are renumbered to the
			// compacted order, and an endpoint on a dropped vertex becomes -1.
			List<Brep.Vertex> v = new List<Brep.Vertex>();
			int[] newIndex = new int[_vertices.Length];
			for (int i = 0; i < _vertices.Length; i++)
			{
				Brep.Vertex vertex = (Brep.Vertex)_vertices[i];
				if (vertex.Parents != null)
				{
					newIndex[i] = v.Count;
					v.Add(vertex);
				}
				else
				{
					newIndex[i] = -1;
				}
				
			}

			foreach (Brep.Edge iEdge in _edges)
			{
				iEdge.StartPointIndex = newIndex[iEdge.StartPointIndex];
				iEdge.EndPointIndex = newIndex[iEdge.EndPointIndex];
			}

			_vertices = v.ToArray();
		}

		/// <summary>
		/// Sets the shell index and the parent faces of the edges according to faces indexes.
		/// </summary>
		private void UpdateAllEdgeParents()
		{
			// Outer faces form shell 0 and inner shell i becomes shell i + 1. _inners must be
			// non-null, though its entries may be null.
			if (_edges != null)
			{
				for (int e = 0; e < _edges.Length; e++)
				{
					if (_edges[e] != null)
						_edges[e].Parents = null;
				}
			}
			AssignEdgeParents(0, _faces);
			for (int i = 0; i < _inners.Length; i++)
			{
				Brep.Face[] face = _inners[i];
				AssignEdgeParents(i + 1, face);
			}
		}

		private void AssignEdgeParents(int shell, Brep.Face[] faces)
		{
			if (faces == null)
			{
				return;
			}

			int j;
			Brep.Edge edge;
			int count2 = faces.Length;
			for (int i = 0; i < count2; i++)
			{
				Brep.Face face = faces[i];
				if (face == null)
					continue;

				for (int k = 0; k < face.Loops.Length; k++)
				{
					Brep.Loop loop = face.Loops[k];
					for (j = 0; j < loop.Segments.Length; j++)
					{
						Brep.OrientedEdge oe = loop.Segments[j];
						edge = Edges[oe.CurveIndex];
						edge.ShellIndex = shell;
						if (edge.Parents == null)
						{
							// Parents store face indices within the given array, so inner face
							// indices are relative to their shell. At most two parents are kept; a
							// third face using the edge is not recorded.
							edge.Parents = new int[] { i };
						}
						else if (edge.Parents.Length == 1)
						{
							Array.Resize(ref edge.Parents, 2);
							edge.Parents[1] = i;
						}
					}
				}
			}
		}

		private void LinkVerticesToEdges()
		{
			for (int i = 0; i < _edges.Length; i++)
			{
				Brep.Edge edge = _edges[i];
				if (edge != null)
				{
					// Stamps each edge curve with its edge index.
					edge.Curve.EdgeIndex = i;

					// Endpoint indices past Vertices are skipped, and vertices must be Brep.Vertex
					// instances.
					if (edge.StartPointIndex < Vertices.Length)
					{
						Brep.Vertex sv = (Brep.Vertex)Vertices[edge.StartPointIndex];
						int[] parents = sv.Parents;
						if (parents == null)
						{
							sv.Parents = new int[] { i };
						}
						else if (!((IList)parents).Contains(i))
						{
							int length = parents.Length;
							Array.Resize(ref sv.Parents, length + 1);
							sv.Parents[length] = i;
						}
					}
					if (edge.EndPointIndex < Vertices.Length)
					{
						Vertex ev = (Brep.Vertex)Vertices[edge.EndPointIndex];
						int[] parents = ev.Parents;
						if (parents == null)
						{
							ev.Parents = new int[] { i };
						}
						else if (!((IList)parents).Contains(i))
						{
							int length = parents.Length;
							Array.Resize(ref ev.Parents, length + 1);
							ev.Parents[length] = i;
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the indices of the edges whose start and end vertices are both among the two given vertex indices.
		/// </summary>
		/// <param name="firstIndex">First vertex index.</param>
		/// <param name="secondIndex">Second vertex index.</param>
		/// <returns>The matching edge indices.</returns>
		public int[] FindEdge(int firstIndex, int secondIndex)
		{
			List<int> found = new List<int>();
			for (int i = 0; i < _edges.Length; i++)
			{
				int start = _edges[i].StartPointIndex;
				int end = _edges[i].EndPointIndex;

				// The match ignores direction. An edge whose both ends lie on one of the two
				// vertices also matches, and equal indices return the closed edges on that vertex.
				// Every entry of _edges must be non-null.
				if ((start == firstIndex || start == secondIndex) &&
					(end == firstIndex || end == secondIndex))
				{
					found.Add(i);
				}
			}
			return found.ToArray();
		}
	}

}
