using devDept.Bim;
using devDept.Geometry;
using MIConvexHull;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Brep entity.
    /// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		private static bool AddSplitFaces(Brep sourceB, int faceIdx, List<Edge> edges, Dictionary<int, List<int>> edgesDictToModifyI, Dictionary<int, int> verticesDictToRemoveA, Dictionary<int, int> facesDictA, Dictionary<int, List<ICurve>> splittedCurves, List<Edge> edges2, List<Point3D> vertices2, List<Face> faces2, Color? color, string matName, object faceData, bool inverseOrientation)
		{
			Surface[] newParams;
			var trimmedLoops = sourceB.BuildFaceLoops(faceIdx, 0, edges, edges2, edgesDictToModifyI, verticesDictToRemoveA, facesDictA, vertices2, faces2, splittedCurves, out newParams, inverseOrientation);
			if (trimmedLoops == null)
				return false;

			var faceB = sourceB.Faces[faceIdx];
			for (int i = 0; i < trimmedLoops.Length; i++)
			{
				var loopsHooked = trimmedLoops[i];
				var plane = faceB.plane != null ? (Plane)faceB.plane.Clone() : null;

				if (inverseOrientation)
				{
					foreach (var loop in loopsHooked)
						loop.Sense = !loop.Sense;

					newParams[i].ReverseU();
					if (plane != null)
						plane.Flip();
				}

				var newFace = new Face((AnalyticSurf)faceB.Surface.Clone(), loopsHooked, inverseOrientation ? !faceB.Sense : faceB.Sense, null, null);
				newFace.SetParametric(new Surface[] { newParams[i] });
				newFace.planeAlreadySet = faceB.planeAlreadySet;
				newFace.plane = plane;
				newFace.Color = color ?? faceB.Color;
				newFace.MaterialName = matName ?? faceB.MaterialName;
				newFace.FaceData = faceData ?? faceB.FaceData;
				newFace.Surface.Index = faces2.Count;
				faces2.Add(newFace);
			}

			return true;
		}

		private static int FindTrimVertexIndex(Vertex p, Brep sourceB, TrimCurve trim, List<Edge> edges2, Dictionary<int, Dictionary<double, int>> edgesDictToModifyI, Dictionary<int, int> verticesDictToRemoveA, List<Point3D> vertices2, bool inverseOrientation)
		{
			var pi = -1;

			foreach (var loop in sourceB.Faces[trim.FaceInfo.FaceIndex].Loops)
			{
				foreach (var oe in loop.Segments)
				{
					var edge = edges2[oe.CurveIndex];
					if (sourceB.GetVertexIndexOnEdge(edge, p, vertices2, edgesDictToModifyI, oe.CurveIndex, verticesDictToRemoveA, out pi, inverseOrientation) != -1)
						break;
				}
			}

			return pi;
		}

		private static void AddSplitEdges(Dictionary<int, Dictionary<double, int>> edgesDictToModifyI, List<Edge> edges2, Dictionary<int, List<int>> splittedEdgesDict, bool inverseOrientation)
		{
			foreach (var edgeIndex in edgesDictToModifyI.Keys)
				if (!splittedEdgesDict.ContainsKey(edgeIndex))
				{
					var curves = SplitEdgeAtParameters((Edge)edges2[edgeIndex].Clone(), edgesDictToModifyI[edgeIndex]);

					splittedEdgesDict.Add(edgeIndex, new List<int>());
					for (var i = 0; i < curves.Length; i++)
					{
						int edgeIndexToUse;
						if (inverseOrientation && i == 0)
						{
							edgeIndexToUse = edgeIndex;
							edges2[edgeIndex] = curves[i];
						}
						else
						{
							edgeIndexToUse = edges2.Count;
							edges2.Add(curves[i]);
						}
						splittedEdgesDict[edgeIndex].Add(edgeIndexToUse);
					}
				}
		}

		private int GetOrAddVertexIndex(int verInt, List<Point3D> vertices2, Dictionary<int, int> verticesDictToRemoveB, double tol)
		{
			var vertexProximityFilter = new VertexProximityFilter();
			vertexProximityFilter.Owner = this;
			vertexProximityFilter.VertexIndex = verInt;
			vertexProximityFilter.Tolerance = tol;

			int newVerInt;
			if (!verticesDictToRemoveB.ContainsKey(vertexProximityFilter.VertexIndex))
			{
				newVerInt = vertices2.FindIndex(vertexProximityFilter.IsNearVertex);
				if (newVerInt == -1)
				{
					newVerInt = vertices2.Count;
					var newVertex = (Vertex)Vertices[vertexProximityFilter.VertexIndex].Clone();
					newVertex.Parents = null;
					vertices2.Add(newVertex);
				}
				verticesDictToRemoveB.Add(vertexProximityFilter.VertexIndex, newVerInt);
				((Vertex)Vertices[vertexProximityFilter.VertexIndex]).Visited = true;
				((Vertex)vertices2[newVerInt]).Visited = true;
			}
			else
				newVerInt = verticesDictToRemoveB[vertexProximityFilter.VertexIndex];
			return newVerInt;
		}

		private static Edge[] SplitEdgeAtParameters(Edge edge, Dictionary<double, int> dict)
		{
			var result = new List<Edge>();

			var dictKeys = dict.Keys.ToArray();
			Array.Sort(dictKeys);

			var startPointInd = edge.StartPointIndex;
			var endPointInd = dict[dictKeys[0]];
			var newEdge = (Edge)edge.Clone();

			if (edge.Curve.SubCurve(edge.Curve.Domain.Low, dictKeys[0], out var curve))
			{
				newEdge.Curve = curve;
				newEdge.StartPointIndex = startPointInd;
				newEdge.EndPointIndex = endPointInd;
				newEdge.SplitStatus = SplitEdgeStatus.StartFromVertex;
				if (startPointInd != -1)
					result.Add(newEdge);
			}

			for (var i = 0; i < dictKeys.Length - 1; i++)
			{
				startPointInd = dict[dictKeys[i]];
				endPointInd = dict[dictKeys[i + 1]];
				edge.Curve.SubCurve(dictKeys[i], dictKeys[i + 1], out curve);
				newEdge = (Edge)edge.Clone();
				newEdge.Curve = curve;
				newEdge.StartPointIndex = startPointInd;
				newEdge.EndPointIndex = endPointInd;
				newEdge.SplitStatus = SplitEdgeStatus.MiddleSubEdge;
				result.Add(newEdge);
			}

			startPointInd = dict[dictKeys[dictKeys.Length - 1]];
			endPointInd = edge.EndPointIndex;
			if (edge.Curve.SubCurve(dictKeys[dictKeys.Length - 1], edge.Curve.Domain.High, out curve))
			{
				newEdge = (Edge)edge.Clone();
				newEdge.Curve = curve;
				newEdge.StartPointIndex = startPointInd;
				newEdge.EndPointIndex = endPointInd;
				newEdge.SplitStatus = SplitEdgeStatus.EndToVertex;
				if (endPointInd != -1)
					result.Add(newEdge);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Set Incremental RebuildTolerance property for performing just one rebuild in the splitting process.
		/// </summary>
		public double RebuildTolerance
		{
			get { return _rebuildTol; }
			set { _rebuildTol = value > Utility.CosineTolerance ? value : 1e-09; }
		}

		/// <summary>
		/// Subtract a <see cref="Region"/>, by sweeping it along a curve, from the Solid.
		/// </summary>
		/// <param name="reg">Region to be swept.</param>
		/// <param name="rail">Curve defining sweeping axis.</param>
		/// <param name="methodType">FrenetTrihedron or RotationMinimizingFrames sweeping method.</param>
		/// <returns>True if the cut was successful, false if it failed.</returns>
		public bool SweepRemove(Region reg, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			var sweepRegion = reg.SweepAsBrep(rail, _rebuildTol, methodType);
			var solid = Difference(this, sweepRegion);
			if (solid != null)
			{
				SetTopology(solid[0]._vertices, solid[0]._edges, solid[0]._faces, solid[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Subtract a <see cref="Sketch"/>, by sweeping it along a curve, from the Solid.
		/// </summary>
		/// <param name="sketch">Sketch to be swept.</param>
		/// <param name="rail">Curve defining sweeping axis.</param>
		/// <param name="methodType">FrenetTrihedron or RotationMinimizingFrames sweeping method.</param>
		/// <returns>True if the cut was successful, false if it failed.</returns>
		public bool SweepRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			var sweepSolidComposite = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.SweepAsBrep(rail, _rebuildTol, methodType)).ToArray(), _rebuildTol, false);
			var solid = Difference(this, sweepSolidComposite);
			if (solid != null)
			{
				SetTopology(solid[0]._vertices, solid[0]._edges, solid[0]._faces, solid[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Add solids to the Brep.
		/// </summary>
		/// <param name="solids">Solids to add to the Brep.</param>
		/// <returns>True if the join operation was successful, false otherwise. </returns>
		public bool Add(params Brep[] solids)
		{
			var firstSolid = CombineSolids(solids, _rebuildTol, false);
			var solid = Union(this, firstSolid);
			if (solid != null)
			{
				SetTopology(solid[0]._vertices, solid[0]._edges, solid[0]._faces, solid[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			return false;
		}

		private static Brep CombineSolids(IList<Brep> breps, double rebuildTol, bool inverseOrientation)
		{
			if (rebuildTol==0) rebuildTol=0.001;
			var brepsCount = breps.Count;
			var edges = new List<Edge>();
			var vertices = new List<Point3D>();
			var faces = new List<Face>();

			Face[][] inners = inverseOrientation ? new Face[brepsCount - 1][] : null;

			int offsetVertices = 0, offsetEdges = 0, r;
			for (var i = 0; i < brepsCount; ++i)
			{
				var currentBrep = (Brep)breps[i].Clone();
				ResetSplitState(currentBrep.Vertices, currentBrep.Edges, currentBrep.Faces, currentBrep.Inners, true);
				vertices.AddRange(currentBrep.Vertices);
				for (var j = 0; j < currentBrep.Edges.Length; j++)
				{
					currentBrep.Edges[j].StartPointIndex += offsetVertices;
					currentBrep.Edges[j].EndPointIndex += offsetVertices;
					currentBrep.Edges[j].Parents = null;
					edges.Add(currentBrep.Edges[j]);
				}
				if (i == 0 || !inverseOrientation)
				{
					for (var j = 0; j < currentBrep.Faces.Length; j++)
					{
						foreach (var l in currentBrep.Faces[j].Loops)
							for (var k = 0; k < l.Segments.Length; k++)
								l.Segments[k].CurveIndex += offsetEdges;
						faces.Add(currentBrep.Faces[j]);
					}
				}
				else
				{
					inners[i - 1] = new Face[currentBrep.Faces.Length];
					for (r = 0; r < currentBrep.Faces.Length; r++)
					{
						foreach (var l in currentBrep.Faces[r].Loops)
						{
							l.Sense = !l.Sense;
							for (var k = 0; k < l.Segments.Length; k++)
								l.Segments[k].CurveIndex += offsetEdges;
						}
						var f = currentBrep.Faces[r];
						f.Sense = !f.Sense;
						inners[i - 1][r] = currentBrep.Faces[r];
					}
				}

				offsetVertices += currentBrep.Vertices.Length;
				offsetEdges += currentBrep.Edges.Length;
			}
			return new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), inners, rebuildTol);
		}

		/// <summary>
		/// Boolean difference between two solid objects.
		/// </summary>
		/// <param name="a">First Brep to use in boolean difference.</param>
		/// <param name="b">Second Brep to use in boolean difference.</param>
		/// <returns> Resulting Brep(s) of boolean difference process or Null if it does not exists.</returns>
		public static Brep[] Difference(Brep a, Brep b)
		{
			var solids = ComputeBooleanResult(a, b, BooleanOperation.Difference, out var didNotRebuilt);
			if (solids != null)
			{
				for (var i = 0; i < solids.Length; i++)
				{
					if (!didNotRebuilt && solids[i].IsClosed && solids[i].MergeFaces() == -1)
						return null;
					else
						solids[i].CopyAttributes(a);
				}
			}
			return solids;
		}

		/// <summary>
		/// Boolean intersection between two solid objects.
		/// </summary>
		/// <param name="a">First Brep to use in boolean intersection.</param>
		/// <param name="b">Second Brep to use in boolean intersection.</param>
		/// <returns> Resulting Brep(s) of boolean intersection process or Null if it does not exists.</returns>
		public static Brep[] Intersection(Brep a, Brep b)
		{
			var solids = ComputeBooleanResult(a, b, BooleanOperation.Intersection, out _);
			if (solids != null)
				foreach (var s in solids)
					s.CopyAttributes(a);

			return solids;
		}

		/// <summary>
		/// Boolean union between two solid objects.
		/// </summary>
		/// <param name="a">First Brep to use in boolean union.</param>
		/// <param name="b">Second Brep to use in boolean union.</param>
		/// <returns> Resulting Brep(s) of boolean union process or Null if it does not exists.</returns>
		public static Brep[] Union(Brep a, Brep b)
		{
			var solids = ComputeBooleanResult(a, b, BooleanOperation.Union, out var didNotRebuilt);
			if (solids != null)
			{
				for (var i = 0; i < solids.Length; i++)
				{
					if (!didNotRebuilt && solids[i].IsClosed && solids[i].MergeFaces() == -1)
						return null;
					else
						solids[i].CopyAttributes(a);
				}
			}
			return solids;
		}

		internal static Brep[] ComputeBooleanResult(Brep a, Brep b, BooleanOperation ot, out bool didNotRebuilt)
		{
			var didLicenceCheck = true;
			object[] bypassLicenseParameters = new object[1];
			bypassLicenseParameters[0] = didLicenceCheck;
			Common.Licensing.ProtectedMethodProtect(21, "", bypassLicenseParameters);

			Brep semifinal_1, semifinal_2;
			semifinal_1 = a;
			semifinal_2 = b;
			semifinal_1.Rebuild(0, true);
			semifinal_2.Rebuild(0, true);
			var solids = ComputeBoolean(semifinal_1, semifinal_2, ot, out didNotRebuilt, out var vertices, out var curves);
			ResetSplitState(semifinal_1.Vertices, semifinal_1.Edges, semifinal_1.Faces, semifinal_1.Inners, false);
			ResetSplitState(semifinal_2.Vertices, semifinal_2.Edges, semifinal_2.Faces, semifinal_2.Inners, false);
			return solids;
		}

		/// <summary>
		/// It adds a solid building process on the 2D face received, the movement direction is given by the normal vector of the face.
		/// </summary>
		/// <param name="planarFaceIndex">Index of planar face to use to transform the mirrored solid.</param>
		/// <param name="solid">Solid to mirror.</param>
		/// <returns>A mirrored specular solid of the first one.</returns>
		public static Brep[] Mirror(int planarFaceIndex, Brep solid)
		{
			var analyticSurf = solid.Faces[planarFaceIndex].Surface;

			if (analyticSurf.GetType() != typeof(PlanarSurf))
			{
				throw new EyeshotException(StringLookup.GetString(1159801896));
			}

			var m = (Brep)solid.Clone();
			m.TransformBy(new Mirror(((PlanarSurf)analyticSurf).Plane));

			var solids = Union(solid, m);
			if (solids == null)
				return null;
			foreach (var s in solids)
				s.CopyAttributes(solid);

			return solids;
		}

		/// <summary>
		/// It adds a solid building process on the 2D face received, the movement direction is given by the normal vector of the face.
		/// </summary>
		/// <param name="planarFace">Planar face to use to transform the mirrored solid.</param>
		/// <param name="solid">Solid to mirror.</param>
		/// <returns>A mirrored specular solid of the first one.</returns>
		public static Brep[] Mirror(Brep.Face planarFace, Brep solid)
		{
			if (planarFace.Surface.GetType() != typeof(PlanarSurf))
			{
				throw new EyeshotException(StringLookup.GetString(1159801896));
			}

			var m = (Brep)solid.Clone();
			m.TransformBy(new Mirror(((PlanarSurf)planarFace.Surface).Plane));

			var solids = Union(solid, m);
			if (solids == null)
				return null;
			foreach (var s in solids)
				s.CopyAttributes(solid);

			return solids;
		}

		/// <summary>
		/// It adds a solid building process on the mirroring plane.
		/// </summary>
		/// <param name="mirrorPlane">Plane to use to transform the mirrored solid.</param>
		/// <param name="solid">Solid to mirror.</param>
		/// <returns>A mirrored specular solid of the first one.</returns>
		public static Brep[] Mirror(Plane mirrorPlane, Brep solid)
		{
			var m = (Brep)solid.Clone();
			m.TransformBy(new Mirror(mirrorPlane));

			var solids = Union(solid, m);
			if (solids == null)
				return null;
			foreach (var s in solids)
				s.CopyAttributes(solid);
			return solids;
		}

		/// <summary>
		/// Merge two solid objects as union without performing boolean operations.
		/// </summary>
		/// <param name="a">Reference solid Brep to use in merging process.</param>
		/// <param name="b">Solid Brep to use in merging process.</param>
		/// <returns>Unify two solids without deleting vertices, edges and faces </returns>
		public static Brep MergeAndKeepFaces(Brep a, Brep b)
		{
			LinkTangentFaces(a, b, false);
			LinkTangentFacesByType(a, b, false);

			if (TryBooleanOperation(a, b, BooleanOperation.Union, out var result, true))
				return result[0];

			ResetSplitState(a.Vertices, a.Edges, a.Faces, a.Inners, false);
			ResetSplitState(b.Vertices, b.Edges, b.Faces, b.Inners, false);

			return null;
		}

		/// <summary>
		/// Merge multiple solid objects as union without performing boolean operations.
		/// </summary>
		/// <param name="breps">List of Brep objects to merge.</param>
		/// <param name="merged">Merged brep.</param>
		public static bool MergeAndKeepFaces(IList<Brep> breps, out Brep merged)
		{
			var list = MergeAllBreps(breps);
			if (list == null || list.Length == 0)
			{
				merged = null;
				return false;
			}

			merged = list[0];
			return list.Length == 1;
		}

		private static Brep[] MergeAllBreps(IList<Brep> breps)
		{
			var n = breps.Count;
			var r = new List<Brep>(n);
			var done = new bool[n];

			Brep a = null;
			for (var i = 0; i < n; ++i)
				if (a != null || !done[i])
				{
					done[i] = true;
					var mergedAny = false;
					var b = breps[i];

					if (b == null)
						continue;

					if (a == null)
						a = b;

					for (var k = i + 1; k < n; ++k)
						if (!done[k])
						{
							var m = MergeAndKeepFaces(breps[k], a);
							if (m != null)
							{
								done[k] = true;
								mergedAny = true;
								a = m;
							}
						}

					if (mergedAny)
						i--;
					else
					{
						r.Add(a);
						a = null;
					}
				}

			return r.ToArray();
		}

		/// <summary>
		/// Merge two solid objects as union without performing boolean operations.
		/// </summary>
		/// <param name="a">Reference solid Brep to use in merging process.</param>
		/// <param name="b">Solid Brep to use in merging process.</param>
		/// <param name="materials">Materials parameter to use in order to differentiate and maintain material from B faces.</param>
		/// <returns>Unify two solids without deleting vertices, edges and faces. Faces will maintain material information.</returns>
		public static Brep MergeAndKeepFaces(Brep a, Brep b, MaterialKeyedCollection materials = null)
		{
			var aClone = a;
			var bClone = b;
			if (materials != null && !string.IsNullOrEmpty(a.MaterialName) && !string.IsNullOrEmpty(b.MaterialName))
			{
				aClone = (Brep)a.Clone();
				bClone = (Brep)b.Clone();
				foreach (var f in aClone.Faces)
				{
					f.Color = materials[aClone.MaterialName].Diffuse;
					f.Subdomain = aClone.MaterialName.GetHashCode();
				}
				foreach (var f in bClone.Faces)
				{
					f.Color = materials[bClone.MaterialName].Diffuse;
					f.Subdomain = bClone.MaterialName.GetHashCode();
				}
				aClone.Rebuild(0, true);
				bClone.Rebuild(0, true);
			}

			var r = MergeAndKeepFaces(aClone, bClone);
			if (r == null)
				return null;

			return new Brep(r, false);
		}

		/// <summary>
		/// Merge multiple solid objects as union without performing boolean operations. If no material objects are provided an exception is thrown.
		/// </summary>
		/// <param name="breps">List of Brep objects to merge.</param>
		/// <param name="materials">Materials list to use in order to differentiate and maintain material from B faces.</param>
		/// <returns>Unify the provided solids without deleting vertices, edges and faces. Faces will maintain material information.</returns>
		public static Brep MergeAndKeepFaces(IList<Brep> breps, MaterialKeyedCollection materials = null)
		{
			var bb = breps;
			if (materials != null && breps.All(a => !string.IsNullOrEmpty(a.MaterialName)))
			{
				bb = new Brep[breps.Count];
				for (var i = 0; i < breps.Count; i++)
				{
					bb[i] = (Brep)breps[i].Clone();
					bb[i].Rebuild(0, false);
					foreach (var f in bb[i].Faces)
					{
						f.Color = materials[bb[i].MaterialName].Diffuse;
						f.Subdomain = bb[i].MaterialName.GetHashCode();
					}
				}
			}
			else
			{
				throw new EyeshotException(StringLookup.GetString(1159801961));
			}

			if (MergeAndKeepFaces(bb.Select(a => a).ToArray(), out var merged))
				return merged;

			return null;
		}

		internal static bool TryBooleanOperation(Brep a, Brep b, BooleanOperation ot, out Brep[] solids, bool keepFaces)
		{
			solids = new Brep[0];

			if (FindCoincidentFaces(a, b, out var verticesDict, out var edgesDict, out var facesDict, ot == BooleanOperation.Union))
			{
				if (facesDict.Count == a.Faces.Length && a.Faces.Length == b.Faces.Length)
				{
					if (ot != BooleanOperation.Difference)
						solids = new Brep[] { (Brep)a.Clone() };
					return true;
				}

				var statusB = pointStatusType.Onto;
				var statusA = pointStatusType.Onto;

				for (var i = 0; i < b.Vertices.Length; i++)
				{
					if (verticesDict.ContainsKey(i))
						continue;

					var status = a.IsPointInside(b.Vertices[i], true);
					if (status == pointStatusType.Undetermined)
						continue;

					if (statusB == pointStatusType.Onto)
						statusB = status;
					else if (status != pointStatusType.Onto && statusB != status)
						return false;
				}

				for (var i = 0; i < a.Vertices.Length; i++)
				{
					if (verticesDict.ContainsValue(i))
						continue;

					var status = b.IsPointInside(a.Vertices[i], true);
					if (status == pointStatusType.Undetermined)
						continue;

					if (statusA == pointStatusType.Onto)
						statusA = status;
					else if (status != pointStatusType.Onto && statusA != status)
						return false;
				}

				if (statusB == pointStatusType.Undetermined || statusA == pointStatusType.Undetermined)
					return false;

				if (ot == BooleanOperation.Intersection)
				{
					if (statusB == pointStatusType.Inside || statusB == pointStatusType.Onto)
					{
						solids = new Brep[] { (Brep)b.Clone() };
						return true;
					}
					if (statusA == pointStatusType.Inside || statusA == pointStatusType.Onto)
					{
						solids = new Brep[] { (Brep)a.Clone() };
						return true;
					}
					return false;
				}

				if (ot == BooleanOperation.Difference)
				{
					if (statusB == pointStatusType.Outside && statusA == pointStatusType.Inside)
					{
						solids = new Brep[0];
						return true;
					}
					if (statusB == pointStatusType.Outside && statusA == pointStatusType.Outside)
						return false;
				}

				var merged = BuildBooleanSolid(a, b, ot == BooleanOperation.Difference, facesDict, verticesDict, edgesDict, -1, -1, keepFaces);
				if (merged != null)
				{
					solids = new Brep[] { merged };
					return true;
				}
			}

			return false;
		}

		private static Brep BuildBooleanSolid(Brep a, Brep b, bool inverseOrientation, Dictionary<int, int> facesDict, Dictionary<int, int> verticesDict, Dictionary<int, int> edgesDict, int faceToSwapA, int faceToSwapB, bool keepFaces)
		{
			var faces = new List<Face>(a.Faces.Length + b.Faces.Length);
			var edges = new List<Edge>(a.Edges.Length + b.Edges.Length);
			var vertices = new List<Point3D>(a.Vertices.Length + b.Vertices.Length);
			var edgesMapA = new Dictionary<int, int>(a.Edges.Length);

			for (var i = 0; i < a.Vertices.Length; i++)
			{
				var vertex = (Vertex)a.Vertices[i].Clone();
				vertex.Parents = null;
				vertices.Add(vertex);
			}

			for (var i = 0; i < a.Edges.Length; i++)
			{
				var edge = (Edge)a.Edges[i].Clone();
				if (keepFaces || !facesDict.ContainsValue(edge.Parents[0]) || edge.Parents.Length <= 1 || !facesDict.ContainsValue(edge.Parents[1]))
				{
					edge.Parents = null;
					edgesMapA[i] = edges.Count;
					edges.Add(edge);
				}
			}

			var verticesMapB = new int[b.Vertices.Length];
			for (var i = 0; i < b.Vertices.Length; i++)
			{
				var vertex = (Vertex)b.Vertices[i].Clone();
				vertex.Parents = null;
				int index;
				if (verticesDict.ContainsKey(i))
					index = verticesDict[i];
				else
				{
					index = vertices.Count;
					vertices.Add(vertex);
				}
				verticesMapB[i] = index;
			}

			var edgesMapB = new Dictionary<int, int>(b.Edges.Length);
			for (var i = 0; i < b.Edges.Length; i++)
			{
				var edge = (Edge)b.Edges[i].Clone();
				if (!facesDict.ContainsKey(edge.Parents[0]) || edge.Parents.Length <= 1 || !facesDict.ContainsKey(edge.Parents[1]))
				{
					edge.Parents = null;
					int index;
					if (edgesDict.ContainsKey(i))
						index = edgesMapA[edgesDict[i]];
					else
					{
						index = edges.Count;
						edges.Add(edge);
					}
					edgesMapB.Add(i, index);

					if (!edgesDict.ContainsKey(i))
					{
						edge.StartPointIndex = verticesMapB[edge.StartPointIndex];
						edge.EndPointIndex = verticesMapB[edge.EndPointIndex];
					}
				}
			}

			for (var i = 0; i < a.Faces.Length; i++)
			{
				var coincident = facesDict.ContainsValue(i);
				if (!coincident || keepFaces)
				{
					var face = (Face)a.Faces[i].Clone();
					if (coincident)
						face.Subdomain = 0;

					for (var j = 0; j < face.Loops.Length; j++)
						for (var k = 0; k < face.Loops[j].Segments.Length; k++)
							face.Loops[j].Segments[k] = new OrientedEdge(edgesMapA[face.Loops[j].Segments[k].CurveIndex], face.Loops[j].Segments[k].Sense);

					CopyFaceSurfaces(a.Faces[i], face, false, edgesMapA, a.RebuildTolerance);
					faces.Add(face);
				}
			}

			var swapIndexB = -1;
			for (var i = 0; i < b.Faces.Length; i++)
			{
				if (facesDict.ContainsKey(i))
					continue;

				var face = (Face)b.Faces[i].Clone();
				if (inverseOrientation)
					face.Sense = !face.Sense;

				CopyFaceSurfaces(b.Faces[i], face, inverseOrientation, edgesMapB, a.RebuildTolerance);

				for (var j = 0; j < face.Loops.Length; j++)
				{
					if (inverseOrientation)
						face.Loops[j].Sense = !face.Loops[j].Sense;

					for (var k = 0; k < face.Loops[j].Segments.Length; k++)
					{
						var oe = face.Loops[j].Segments[k];
						var sense = oe.Sense;
						if (edgesDict.ContainsKey(oe.CurveIndex))
						{
							if (!b.Edges[oe.CurveIndex].Curve.IsClosed)
								sense = oe.Sense == (a.Edges[edgesDict[oe.CurveIndex]].Curve.StartPoint == b.Edges[oe.CurveIndex].Curve.StartPoint);
							else
								sense = oe.Sense == Vector3D.AreCoincident(a.Edges[edgesDict[oe.CurveIndex]].Curve.StartTangent, b.Edges[oe.CurveIndex].Curve.StartTangent);
						}
						face.Loops[j].Segments[k] = new OrientedEdge(edgesMapB[oe.CurveIndex], sense);
					}
				}

				faces.Add(face);
				if (i == faceToSwapB)
					swapIndexB = faces.Count - 1;
			}

			if (faceToSwapA != -1 && swapIndexB != -1)
			{
				var tmp = faces[faceToSwapA];
				faces[faceToSwapA] = faces[swapIndexB];
				faces[swapIndexB] = tmp;
			}

			var result = new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), null, a.RebuildTolerance);
			result.RemoveUnusedVertices();
			return result;
		}

		internal static void CopyFaceSurfaces(Face source, Face target, bool reverseU, Dictionary<int, int> edgesMap, double tol)
		{
			if (source.Parametric == null)
				return;

			target.SetParametric(new Surface[source.Parametric.Length]);
			for (var i = 0; i < source.Parametric.Length; i++)
			{
				target.Parametric[i] = (Surface)source.Parametric[i].Clone();
				if (reverseU)
					target.Parametric[i].ReverseU();
				if (edgesMap != null)
					target.RemapBooleanEdges(edgesMap, tol, false);
			}
			target.needRebuild = source.needRebuild;
		}

		internal static bool FindCoincidentFaces(Brep a, Brep b, out Dictionary<int, int> verticesDict, out Dictionary<int, int> edgesDict, out Dictionary<int, int> facesDict, bool union)
		{
			facesDict = new Dictionary<int, int>(a.Faces.Length);
			edgesDict = new Dictionary<int, int>(a.Edges.Length);
			verticesDict = new Dictionary<int, int>(a.Vertices.Length);

			for (var i = 0; i < b.Faces.Length; i++)
			{
				var faceB = b.Faces[i];
				if (faceB.tangentFacesType == null)
					continue;

				for (var j = 0; j < faceB.tangentFacesType.Count; j++)
				{
					var faceAIndex = faceB.tangentFacesIndices[j];
					var faceA = a.Faces[faceAIndex];
					var opposite = faceB.tangentFacesType[j] == Face.tangentType.coplanarOpposite || faceB.tangentFacesType[j] == Face.tangentType.coincidentOpposite;
					var failed = false;
					var inside = false;

					if (faceB.tangentFacesType[j] != Face.tangentType.tangent && union == opposite)
						inside = faceA.IsInsideFace(faceB, a.RebuildTolerance, ref edgesDict, out failed, union);

					if (inside)
					{
						facesDict.Add(i, faceAIndex);
						MapCoincidentVertices(a, b, faceB, edgesDict, ref verticesDict);
						break;
					}

					if (failed)
						return false;
				}
			}

			return facesDict.Count != 0;
		}

		private static void MapCoincidentVertices(Brep a, Brep b, Face faceB, Dictionary<int, int> edgesDict, ref Dictionary<int, int> verticesDict)
		{
			foreach (var loop in faceB.Loops)
			{
				foreach (var oe in loop.Segments)
				{
					var edgeAIndex = edgesDict[oe.CurveIndex];
					var edgeB = b.Edges[oe.CurveIndex];
					var edgeA = a.Edges[edgeAIndex];

					if (edgeB.Curve.IsClosed)
					{
						if (!verticesDict.ContainsKey(edgeB.StartPointIndex))
							verticesDict.Add(edgeB.StartPointIndex, edgeA.StartPointIndex);
					}
					else if (a.Vertices[edgeA.StartPointIndex] == b.Vertices[edgeB.StartPointIndex])
					{
						if (!verticesDict.ContainsKey(edgeB.StartPointIndex))
							verticesDict.Add(edgeB.StartPointIndex, edgeA.StartPointIndex);
						if (!verticesDict.ContainsKey(edgeB.EndPointIndex))
							verticesDict.Add(edgeB.EndPointIndex, edgeA.EndPointIndex);
					}
					else
					{
						if (!verticesDict.ContainsKey(edgeB.StartPointIndex))
							verticesDict.Add(edgeB.StartPointIndex, edgeA.EndPointIndex);
						if (!verticesDict.ContainsKey(edgeB.EndPointIndex))
							verticesDict.Add(edgeB.EndPointIndex, edgeA.StartPointIndex);
					}
				}
			}
		}
	}
}
