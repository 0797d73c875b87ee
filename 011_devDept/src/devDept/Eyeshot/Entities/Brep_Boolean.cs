/*
 * Cuts a Brep with a plane or surface and classifies points against it. The private
 * IntersectWithSurface gets matching intersection curves on the Brep and on the cutting surface,
 * turns them into shared vertices and edges, builds faces on the cutting surface, splits the
 * crossed Brep faces, and separates the result into connected Breps. The SubdivideBy overloads
 * split faces in place, IsPointInside counts ray hits by parity, and MergeCurveLoops sorts three
 * parallel curve lists. The cached box localMin/localMax, per-face boolean flags and RegenMode are
 * shared; a successful change sets RegenMode to RegenAndCompile so the next call rebuilds the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep
	{
		/// <summary>
		/// Bounding box, reparametrized cutting surface, intersection curves, tool vertices and
		/// edges, tool faces, split Brep faces, then components. Component 0 replaces this Brep's
		/// topology and the others are returned in result. Returns NotIntersecting when no curves
		/// are found or nothing is built, and Failed when face building, face splitting or
		/// component separation fails.
		/// </summary>
		private devDept.Geometry.booleanFailureType IntersectWithSurface(Plane figure, Surface tool, out Brep[] result, bool createFaces, Color? color)
		{
			List<Brep> BrepList = new List<Brep>();

			Point3D bbMin = null;
			Point3D bbMax = null;

			// The cached box is reused unless it is missing or a regeneration is pending.
			// Otherwise the Brep is rebuilt first so that contour boxes, and therefore the box,
			// are current.
			if (localMin == null || RegenMode == regenType.RegenAndCompile)
			{
				// Rebuilding of the Brep. 
				// This is required to update the approximated bounding boxes of the contours.
				Rebuild(0, true);
				GetBoundingBox(out bbMin, out bbMax, true);

				localMin = bbMin;
				localMax = bbMax;
			}
			else
			{
				bbMin = localMin;
				bbMax = localMax;
			}

			Surface useSurf;
			// With no tool surface, the plane becomes a patch trimmed to the Brep's box, so it
			// spans the whole solid.
			if (tool == null) useSurf = Surface.CreateTrimmedSurface(figure, bbMin, bbMax); else useSurf = tool;

			double rebuildTolerance = RebuildTolerance;

			Surface.ReparamState surfNew = default(Surface.ReparamState);
			surfNew.__baseProperty = useSurf;
			// surfNew keeps the base surface together with the u/v transforms.
			// BuildFacesFromContours uses them later to map trimming found on the reparametrized
			// surface back onto the base surface.
			Surface.Reparametrize(surfNew.__baseProperty, out surfNew.__uTransf, out surfNew.__vTransf, out surfNew.__reparamSurface);
			useSurf = surfNew.__reparamSurface;

			// Marks every contour curve of the cutting surface as having no edge (-1).
			// BuildFacesFromContours reads -1 as "edge not yet built", so indices left from an
			// earlier boolean must not survive.
			ResetContourEdgeIndices(useSurf);

			// Search for all the intersection between the objects.
			ICurve[] brepTrimmingGeneratedBySurfaceIntersection;
			ICurve[] usedIntersectionCurves;
			// The two out arrays are parallel: entry i of the Brep-side trims and entry i of the
			// tool-side curves describe the same intersection. result is set before any return, so
			// callers always get an array, empty on failure.
			ICurve[] curvesActed = IntersectWithSurface(tool, figure, false, out brepTrimmingGeneratedBySurfaceIntersection, out usedIntersectionCurves);
			result = new Brep[0];
			if (brepTrimmingGeneratedBySurfaceIntersection == null || brepTrimmingGeneratedBySurfaceIntersection.Length == 0) return devDept.Geometry.booleanFailureType.NotIntersecting;

			// A new list, but it holds the Brep's own Edge objects, not clones.
			List<Edge> thisEdges = Edges.ToList(); // copy of all edges from the Brep to be subdivided

			List<Point3D> toolVertices = new List<Point3D>();
			List<Edge> buildToolTopology = new List<Edge>();
			List<Face> toolFaces = new List<Face>();

			Dictionary<int, int> existingSphereVerticesForCongruency = new Dictionary<int, int>();
			Dictionary<int, int> EdgeIndexByVertices = new Dictionary<int, int>();
			// Shared by LocateVertex, SplitEdges and AddSplitFaces. SplitEdges fills splitEdges
			// from it before the faces are split.
			Dictionary<int, Dictionary<double, int>> edgesWithVertextOnCylinderSurface = new Dictionary<int, Dictionary<double, int>>();
			Dictionary<int, List<int>> splitEdges = new Dictionary<int, List<int>>();
			Dictionary<int, List<ICurve>> curvesByFace = new Dictionary<int, List<ICurve>>();
			List<TrimCurve> trimAcceptedForDetection = new List<TrimCurve>(usedIntersectionCurves.Length);

			for (int i = 0; i < brepTrimmingGeneratedBySurfaceIntersection.Length; i++)
			{
				bool acceptForTrimDetection = true;
				bool acceptNewEdge = true;
				var actedCrv = (TrimCurve)usedIntersectionCurves[i];
				var brepIntesFace = (TrimCurve)brepTrimmingGeneratedBySurfaceIntersection[i];
				// The patch and loop of the Brep face on which this trim curve lies,
				// reparametrized the same way as the cutting surface.
				var brepOverPatch = Faces[brepIntesFace.ContourInfo.FaceIndex].Parametric[brepIntesFace.ContourInfo.LoopIndex];

				Surface.ReparamState patchState = default(Surface.ReparamState);
				patchState.__baseProperty = brepOverPatch;
				Surface.Reparametrize(patchState.__baseProperty, out patchState.__uTransf, out patchState.__vTransf, out patchState.__reparamSurface);
				brepOverPatch = patchState.__reparamSurface;

				bool sameOrientation;
				int contourIndex;
				// Tells whether the curve runs along an existing boundary of that patch, and in
				// which direction.
				bool onContour = brepOverPatch.IsCurveOnContour(brepTrimmingGeneratedBySurfaceIntersection[i], out sameOrientation, out contourIndex, false, false);

				// Rule for faces lying on the cutting surface. With Same relations, a curve on the
				// contour running the opposite way is dropped. With Opposite relations, one
				// running the same way is dropped. A dropped curve still gets an edge but feeds
				// neither face building nor face splitting.
				if (actedCrv.faceTopology == Face.FaceRelation.Same || actedCrv.faceTopology == Face.FaceRelation.SameOverlap || actedCrv.faceTopology == Face.FaceRelation.SameInside)
				{
					if (onContour && !sameOrientation)
					{
						acceptNewEdge = false;
						acceptForTrimDetection = false;
					}
				}
				else if (actedCrv.faceTopology == Face.FaceRelation.Opposite || actedCrv.faceTopology == Face.FaceRelation.OppositeInside)
				{
					if (onContour & sameOrientation)
					{
						acceptNewEdge = false;
						acceptForTrimDetection = false;
					}
				}

				ICurve existingEdge = brepIntesFace.Edge;
				int index1 = -1;
				int index2 = -1;

				var startPoint = existingEdge.StartPoint;
				var endPoint = existingEdge.EndPoint;

				var TSpoint1 = new Vertex(startPoint.X, startPoint.Y, startPoint.Z);
				// LocateVertex returns -1 when the point matches no known vertex. The point is
				// then appended and gets the old count as its index; with 3 tool vertices, the new
				// one is 3.
				index1 = LocateVertex(TSpoint1, this, brepIntesFace, thisEdges, edgesWithVertextOnCylinderSurface, existingSphereVerticesForCongruency, toolVertices, false);
				if (index1 == -1)
				{
					index1 = toolVertices.Count;
					toolVertices.Add((Point3D)TSpoint1);
				}

				var TSpoint2 = new Vertex(endPoint.X, endPoint.Y, endPoint.Z);
				index2 = LocateVertex(TSpoint2, this, brepIntesFace, thisEdges, edgesWithVertextOnCylinderSurface, existingSphereVerticesForCongruency, toolVertices, false);
				if (index2 == -1)
				{
					index2 = toolVertices.Count;
					toolVertices.Add((Point3D)TSpoint2);
				}
				var ed1 = new Edge(existingEdge, index1, index2);

				brepIntesFace.FromBooleanIntersection = true;// to identify this curves that have been generated by a boolean intersection algorithm
				// The count taken before FindOrAddEdge shows whether a new edge was added or an
				// existing one with the same vertices was reused.
				int trimEdgeIndex = buildToolTopology.Count;
				var crvIndex = FindOrAddEdge(ed1, buildToolTopology, null, null);

				((ICurve)brepIntesFace).EdgeIndex = crvIndex;
				ed1.Curve.EdgeIndex = crvIndex;
				((ICurve)actedCrv).EdgeIndex = crvIndex;

				// Only a curve whose edge is new is used for region detection, so a duplicate edge
				// cannot produce a second copy of a loop.
				if (trimEdgeIndex < buildToolTopology.Count & acceptForTrimDetection)
				{
					// at this point the new edge has been added to buildToolTopology
					trimAcceptedForDetection.Add(actedCrv);
				}

				// Groups accepted trims by Brep face index; AddSplitFaces uses the groups.
				if (acceptNewEdge)
				{
					var facePatchActivatedByIntersection = brepIntesFace.ContourInfo.FaceIndex;
					if (!curvesByFace.ContainsKey(facePatchActivatedByIntersection))
					{
						curvesByFace.Add(facePatchActivatedByIntersection, new List<ICurve>());
					}
					curvesByFace[facePatchActivatedByIntersection].Add(brepIntesFace);
				}
			}

			if (trimAcceptedForDetection.Count > 0 & createFaces)
			{
				Surface.ReparamState surfState = surfNew;
				ICurve[] trimCurves = trimAcceptedForDetection.ToArray();
				// If no region can be detected and a plane was given, an open first intersection
				// curve is closed with a planar face on that plane, built from the edges of its
				// pieces. Any other failure returns Failed.
				if (!BuildFacesFromContours(surfState, trimCurves, rebuildTolerance, toolVertices, buildToolTopology, toolFaces, color))
				{
					// region detection failed: an open intersection curve is closed by a face on the cutting plane
					if (figure != null && !curvesActed[0].IsClosed)
					{
						var individualCurvesFigure = curvesActed[0].GetIndividualCurves();

						Brep.OrientedEdge[] newEdges = new Brep.OrientedEdge[individualCurvesFigure.Length];
						for (var j = 0; j < individualCurvesFigure.Length; j++)
						{
							newEdges[j] = new Brep.OrientedEdge(individualCurvesFigure[j].EdgeIndex, true);
						}
						var newFaceIntr = new Face(new PlanarSurf((Plane)figure.Clone(), toolFaces.Count), new Brep.Loop(newEdges, false), true, null, null);
						newFaceIntr.Color = color;
						toolFaces.Add(newFaceIntr);
					}
					else return devDept.Geometry.booleanFailureType.Failed;
				}
			}

			// Original edges are split at the vertices LocateVertex recorded on them before any
			// face is rebuilt, so new faces can use the split edges.
			SplitEdges(edgesWithVertextOnCylinderSurface, thisEdges, splitEdges, false);

			// Only faces that received curves are flagged and split. The first AddSplitFaces
			// failure returns Failed at once.
			for (int j = 0; j < Faces.Length; j++)
			{
				if (curvesByFace.ContainsKey(j))
				{
					Faces[j].IsBooleanResult = true;
					if (curvesByFace[j].Count > 0)
					{
						if (!AddSplitFaces(this, j, thisEdges, splitEdges, EdgeIndexByVertices, existingSphereVerticesForCongruency, curvesByFace, buildToolTopology, toolVertices, toolFaces, null, null, null, false))
							return devDept.Geometry.booleanFailureType.Failed;
					}
				}
			}

			// Builds a temporary Brep with tolerance 0.001 from the accumulated topology and
			// splits it into connected pieces. With three components, this Brep takes the first
			// and result holds the other two.
			if (toolVertices.Count > 0 && buildToolTopology.Count > 0 && toolFaces.Count > 0)
			{
				// create a temp Brep for actions
				Brep[] components = SplitIntoComponents(new Brep(toolVertices.ToArray(), buildToolTopology.ToArray(), toolFaces.ToArray(), (Face[][])null, 0.001));

				if (components == null)
				{
					return devDept.Geometry.booleanFailureType.Failed;
				}

				SetTopology(components[0].Vertices, components[0].Edges, components[0].Faces, components[0].Inners);

				BrepList = components.ToList();

				// remove list outer...this is the brep
				BrepList.RemoveAt(0);
				result = BrepList.ToArray();

				foreach (var b in result)
					b.CopyAttributes(this);

				RegenMode = regenType.RegenAndCompile;
				return devDept.Geometry.booleanFailureType.Success;
			}

			return devDept.Geometry.booleanFailureType.NotIntersecting;
		}

		/// <summary>
		/// Subdivides a Brep face by the input ICurves and returns a devDept.Geometry.booleanFailureType data type.
		/// </summary>
		/// <param name="faceIndex">Index of the face to subdivide. It must be within the [0; Faces.Length - 1] range.</param>
		/// <param name="contours">List of ICurves.</param>
		/// <returns>A devDept.Geometry.booleanFailureType data type.</returns>
		public devDept.Geometry.booleanFailureType SubdivideBy(int faceIndex, IList<ICurve> contours)
		{
			// Only a successful split marks the Brep for regeneration; other results leave
			// RegenMode unchanged.
			var result = Faces[faceIndex].SubdivideBy(contours, this);
			if (result == devDept.Geometry.booleanFailureType.Success) RegenMode = regenType.RegenAndCompile;
			return result;
		}

		/// <summary>
		/// Subdivides a Brep face by the input Plane and returns a devDept.Geometry.booleanFailureType data type.
		/// </summary>
		/// <param name="faceIndex">Index of the face to subdivide. It must be within the [0; Faces.Length - 1] range.</param>
		/// <param name="plane">Plane.</param>
		/// <returns>A devDept.Geometry.booleanFailureType data type.</returns>
		public devDept.Geometry.booleanFailureType SubdivideBy(int faceIndex, Plane plane)
		{
			// Same as the curve overload, with the plane given to the face.
			var result = Faces[faceIndex].SubdivideBy(plane, this);
			if (result == devDept.Geometry.booleanFailureType.Success) RegenMode = regenType.RegenAndCompile;
			return result;
		}

		/// <summary>
		/// Subdivides Brep faces by the input Plane and returns a devDept.Geometry.booleanFailureType data type.
		/// </summary>
		/// <param name="plane">Plane.</param>
		/// <returns>A devDept.Geometry.booleanFailureType data type.</returns>
		public devDept.Geometry.booleanFailureType SubdivideBy(Plane plane)
		{
			// Splits every face the plane crosses without building faces on the plane. Trims are
			// grouped by face, each face is split against cloned edges and vertices, and failed
			// faces are repaired afterwards.
			Dictionary<int, List<ICurve>> resultsOfIntersections = new Dictionary<int, List<ICurve>>();
			IntersectWithSurface(null, plane, false, out ICurve[] brepTrimmingGeneratedBySurfaceIntersection, out ICurve[] usedIntersectionCurves);
			for (int i = 0; i < brepTrimmingGeneratedBySurfaceIntersection.Length; i++)
			{
				// Groups trims by face index. Trims on faces 2, 2 and 5 give {2: [t0, t1], 5:
				// [t2]}.
				if (!resultsOfIntersections.ContainsKey(((TrimCurve)brepTrimmingGeneratedBySurfaceIntersection[i]).ContourInfo.FaceIndex))
					resultsOfIntersections.Add(((TrimCurve)brepTrimmingGeneratedBySurfaceIntersection[i]).ContourInfo.FaceIndex, new List<ICurve>() { brepTrimmingGeneratedBySurfaceIntersection[i] });
				else resultsOfIntersections[((TrimCurve)brepTrimmingGeneratedBySurfaceIntersection[i]).ContourInfo.FaceIndex].Add(brepTrimmingGeneratedBySurfaceIntersection[i]);
			}

			// Start value is NotIntersecting. A Success counts only if no Failed came earlier, and
			// a Failed sticks. Success, Failed, Success gives Failed; a face returning
			// NotIntersecting leaves the value unchanged.
			devDept.Geometry.booleanFailureType oneSuccess = devDept.Geometry.booleanFailureType.NotIntersecting;
			devDept.Geometry.booleanFailureType result;
			Dictionary<int, List<int>> EdgeIndexByVertices = new Dictionary<int, List<int>>();
			List<int> facesToFill = new List<int>();
			// Edges and vertices are cloned, so the split faces share working copies rather than
			// the Brep's arrays.
			List<Edge> thisEdges = Edges.Select(x => (Edge)x.Clone()).ToList(); // copy of all edges from the Brep to be subdivided
			List<Point3D> thisVertices = Vertices.Select(x => (Point3D)x.Clone()).ToList();

			var inverseAssociation_newEdgesToParentEdges = new Dictionary<int, int>();
			var inverseAssociation_newToParentAssociation = new Dictionary<int, int>();
			foreach (var pair in resultsOfIntersections)
			{
				result = Faces[pair.Key].SplitByCurves(pair.Value, this, false, EdgeIndexByVertices, facesToFill, thisEdges, thisVertices, inverseAssociation_newEdgesToParentEdges, inverseAssociation_newToParentAssociation);
				if (result == devDept.Geometry.booleanFailureType.Success & oneSuccess != devDept.Geometry.booleanFailureType.Failed)
				{
					oneSuccess = result;
					// A face that split correctly needs no repair, so it is taken out of
					// facesToFill; SplitByCurves may also add faces to that list itself.
					if (facesToFill.Contains(pair.Key)) facesToFill.Remove(pair.Key);
				}
				else if (result == devDept.Geometry.booleanFailureType.Failed)
				{
					oneSuccess = result;
					if (!facesToFill.Contains(pair.Key)) facesToFill.Add(pair.Key);
				}
			}
			// Faces still listed, and not marked as boolean results, have their edges replaced
			// from the split edges recorded in EdgeIndexByVertices and thisEdges.
			foreach (int i in facesToFill)
			{
				if (!Faces[i].IsBooleanResult)
					Faces[i].ReplaceSplitEdges(EdgeIndexByVertices, thisEdges, true);
			}

			// Topology flags are cleared whatever the outcome.
			ClearTopologyFlags(Vertices, Edges, Faces, Inners, false);
			if (oneSuccess == devDept.Geometry.booleanFailureType.Success)
			{
				RegenMode = regenType.RegenAndCompile;
			}
			return oneSuccess;
		}

		/// <summary>
		/// When only a surface is given, it is tested for planarity at 1e-06 and the plane it
		/// yields is written back through ref. Each face's own plane is tested at 1e-9 only once
		/// and cached with HasBooleanPlane; faces with no parametric patch are flagged and skipped.
		/// Each face whose plane coincides with the argument plane gets -1 appended to
		/// approxactCoincidentWithPatternSurface and its relation appended to continuityList. Both
		/// lists are kept the same length.
		/// </summary>
		private void MarkCoincidentPlanarFaces(Surface nurb, ref Plane plane)
		{
			var brp = this;
			if (nurb != null && plane == null)
				nurb.IsPlanar(1e-06, out plane);

			if (plane != null)
			{
				for (int i = 0; i < brp.Faces.Length; i++)
				{
					Plane facePlane;
					if (brp.faceArray[i].HasBooleanPlane) facePlane = brp.faceArray[i].BooleanPlane;
					else// set these planes once, because a brep might be intersected multiple times
					{
						if (brp.Faces[i].IsParametricEmpty()) { brp.faceArray[i].HasBooleanPlane = true; continue; }
						if (brp.Faces[i].Parametric[0].IsPlanar(1e-9, out facePlane))
						{
							brp.Faces[i].BooleanPlane = facePlane;
						}
						brp.faceArray[i].HasBooleanPlane = true;
					}
					Segment3D intersectionIfAny;
					if (facePlane != null && Plane.Intersection(plane, facePlane, out intersectionIfAny) == planeIntersectionType.Coincide)
					{ // Patch Plane Is a facing plane;
						// Opposite when the two normals point in opposite directions, otherwise
						// Same.
						Face.FaceRelation orientationInRespectToArgumentSurface = Vector3D.AreOpposite(plane.AxisZ, facePlane.AxisZ) ? Face.FaceRelation.Opposite : Face.FaceRelation.Same;
						if (brp.Faces[i].approxactCoincidentWithPatternSurface == null)
						{
							brp.Faces[i].approxactCoincidentWithPatternSurface = new List<int>() { -1 };
							brp.Faces[i].continuityList = new List<Face.FaceRelation>() { orientationInRespectToArgumentSurface };
						}
						else
						{
							brp.Faces[i].approxactCoincidentWithPatternSurface.Add(-1);
							brp.Faces[i].continuityList.Add(orientationInRespectToArgumentSurface);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same bookkeeping as MarkCoincidentPlanarFaces, but each non-empty face's first patch is
		/// compared with the given surface by AreSurfacesIdentical, using both cached planes. Faces
		/// returning NoMatch are left untouched.
		/// </summary>
		private void MarkSurfaceCoincidences(Surface cyl1, Plane plane1)
		{
			var brp = this;
			for (int i = 0; i < brp.Faces.Length; i++)
			{
				if (!brp.Faces[i].IsParametricEmpty())
				{
					Face.FaceRelation orientationInRespectToArgumentSurface = Surface.AreSurfacesIdentical(brp.Faces[i].Parametric[0], cyl1, brp.Faces[i].BooleanPlane, plane1);
					if (orientationInRespectToArgumentSurface != Face.FaceRelation.NoMatch)
					{ // Patch Plane Is a facing plane;
						if (brp.Faces[i].approxactCoincidentWithPatternSurface == null)
						{
							brp.Faces[i].approxactCoincidentWithPatternSurface = new List<int>() { -1 };
							brp.Faces[i].continuityList = new List<Face.FaceRelation>() { orientationInRespectToArgumentSurface };
						}
						else
						{
							brp.Faces[i].approxactCoincidentWithPatternSurface.Add(-1);
							brp.Faces[i].continuityList.Add(orientationInRespectToArgumentSurface);
						}
					}
				}
			}
		}

		private void ResetContourEdgeIndices(Surface surface)
		{
			for (int i = 0; i < surface.Trimming.ContourList.Count; i++)
			{
				ICurve[] curves = surface.Trimming.ContourList[i].GetIndividualCurves();
				for (int j = 0; j < curves.Length; j++)
				{
					curves[j].EdgeIndex = -1;
					curves[j].FromBooleanIntersection = false;
				}
			}
		}

		/// <summary>
		/// Turns the tool-side intersection curves into faces on the cutting surface and appends
		/// them to toolFaces. Returns false when no region can be detected or a curve has no edge
		/// and no usable neighbours.
		/// </summary>
		private static bool BuildFacesFromContours(Surface.ReparamState surfRepr, ICurve[] curvesActed, double rebuildTolerance, List<Point3D> toolVertices, List<Edge> buildToolTopology, List<Face> toolFaces, Color? color)
		{
			// 1) get regions on the reparameterized surface
			List<Surface> surfBase = new List<Surface>();
			var localActivationSurface = (Surface)surfRepr.__reparamSurface.Clone();

			// && binds tighter than ||. Region detection runs when the surface is open in both U
			// and V, or when the periodic split returns false and produced nothing.
			// splitPeriodicSurfacesByPeriod is called only for surfaces closed in U or V.
			// Otherwise the clone is appended after whatever pieces the split added.
			if (!localActivationSurface.IsClosedU && !localActivationSurface.IsClosedV ||
				!localActivationSurface.splitPeriodicSurfacesByPeriod(curvesActed, true, surfBase) && surfBase.Count == 0)
			{
				// Trimming curves live in parameter space, so the connected loops are read as
				// regions on Plane.XY.
				var regions = UtilityEx.DetectRegionsFromContours(UtilityEx.GetConnectedCurves(curvesActed, rebuildTolerance), rebuildTolerance, Plane.XY, false);
				if (regions.Length != 0)
				{
					surfBase = new List<Surface>(regions.Length);
					for (int i = 0; i < regions.Length; i++)
					{
						// Each region becomes its own clone of the surface, trimmed by that
						// region.
						var dps = (Surface)localActivationSurface.Clone();
						dps.Trimming = regions[i];
						Surface.RefreshTrimming(dps, dps.TrimmingBounds);
						surfBase.Add(dps);
					}
				}
				else
				{
					// No region found: the caller falls back or fails.
					return false; // failed to detect a region
				}
			}
			else
			{
				surfBase.Add(localActivationSurface);
			}

			for (int i = 0; i < surfBase.Count; i++)
			{
				var contour = surfBase[i].Trimming;
				var loops = new Loop[contour.ContourList.Count];
				for (int j = 0; j < contour.ContourList.Count; j++)
				{
					Brep.OrientedEdge[] oneLoopEdges;
					if (contour.ContourList[j] is CompositeCurve)
					{
						var compositeCurve = (CompositeCurve)contour.ContourList[j];
						oneLoopEdges = new Brep.OrientedEdge[compositeCurve.CurveList.Count];
						for (int k = 0; k < compositeCurve.CurveList.Count; k++)
						{
							var sourceCurve = (TrimCurve)compositeCurve.CurveList[k];
							var edgeIndex = ((ICurve)sourceCurve).EdgeIndex;
							// Neighbours wrap around the loop. With 4 curves, k = 0 has left 3 and
							// right 1, and k = 3 has left 2 and right 0.
							var leftNeighbour = (k + compositeCurve.CurveList.Count - 1) % compositeCurve.CurveList.Count;
							var rightNeighbour = (k + 1) % compositeCurve.CurveList.Count;
							var indexLeft = compositeCurve.CurveList[leftNeighbour].EdgeIndex;
							var indexRight = compositeCurve.CurveList[rightNeighbour].EdgeIndex;
							// A curve with no edge between two curves that have edges gets a
							// connecting edge. Its end vertices come from the neighbour edges, and
							// the end chosen depends on whether each neighbour's trim starts at
							// its edge's start vertex with a matching tangent.
							if (edgeIndex == -1 && indexLeft != -1 && indexRight != -1)
							{
								// a curve without edge between two known edges: create the connecting edge
								var edgeLeft = buildToolTopology[indexLeft];
								var edgeRight = buildToolTopology[indexRight];
								bool rightVertexPointStartOfCurve = Point3D.Distance(toolVertices[edgeLeft.StartPointIndex],
									((TrimCurve)compositeCurve.CurveList[leftNeighbour]).Edge.StartPoint) < rebuildTolerance && Vector3D.AreCoincident
									(((TrimCurve)compositeCurve.CurveList[leftNeighbour]).Edge.StartTangent, edgeLeft.Curve.StartTangent);
								bool leftVertexPointStartOfCurve = Point3D.Distance(toolVertices[edgeRight.StartPointIndex],
									((TrimCurve)compositeCurve.CurveList[rightNeighbour]).Edge.StartPoint) < rebuildTolerance && Vector3D.AreCoincident
									(((TrimCurve)compositeCurve.CurveList[rightNeighbour]).Edge.StartTangent, edgeRight.Curve.StartTangent);
								Edge etob = new Edge(sourceCurve.Edge,
															rightVertexPointStartOfCurve ? edgeLeft.EndPointIndex : edgeLeft.StartPointIndex,
															leftVertexPointStartOfCurve ? edgeRight.StartPointIndex : edgeRight.EndPointIndex);

								// Looks from index curvesActed.Length - 1 onward for an edge with
								// the same two vertices in either direction. It is added only if
								// none exists, so a second loop reuses the first one's connecting
								// edge.
								if ((edgeIndex = buildToolTopology.FindIndex(curvesActed.Length - 1, (Edge e) =>
								{
									return e.StartPointIndex == etob.StartPointIndex && e.EndPointIndex == etob.EndPointIndex || e.StartPointIndex == etob.EndPointIndex && e.EndPointIndex == etob.StartPointIndex;
								})) < 0)
								{
									edgeIndex = buildToolTopology.Count;
									buildToolTopology.Add(etob);
								}
							}
							else if (((ICurve)sourceCurve).EdgeIndex == -1)
							{
								return false;
							}

							((ICurve)sourceCurve).EdgeIndex = edgeIndex;
							// The oriented edge is forward only when the trim starts on the edge's
							// start vertex within tolerance and both start tangents coincide.
							bool curveRespectDirection = Point3D.Distance(sourceCurve.Edge.StartPoint, toolVertices[buildToolTopology[edgeIndex].StartPointIndex]) < rebuildTolerance && Vector3D.AreCoincident(sourceCurve.Edge.StartTangent,
								buildToolTopology[edgeIndex].Curve.StartTangent);
							oneLoopEdges[k] = new Brep.OrientedEdge(edgeIndex, curveRespectDirection);
						}
					}
					else
					{
						var subC = (TrimCurve)contour.ContourList[j];
						var indexEdge = ((ICurve)subC).EdgeIndex;
						bool curveRespectDirection = Point3D.Distance(subC.Edge.StartPoint, toolVertices[buildToolTopology[indexEdge].StartPointIndex]) < rebuildTolerance && Vector3D.AreCoincident(subC.Edge.StartTangent,
							buildToolTopology[indexEdge].Curve.StartTangent);
						oneLoopEdges = new Brep.OrientedEdge[1];
						oneLoopEdges[0] = new Brep.OrientedEdge(indexEdge, curveRespectDirection);
					}
					loops[j] = new Loop(oneLoopEdges, true);
				}
				// create new face
				var newFaceIntr = new Face(localActivationSurface.ToAnalyticSurf(), loops, true, null, null);
				var surfNewIntr = (Surface)surfRepr.__baseProperty.Clone();
				Surface.AssignTrimming(surfNewIntr, surfRepr.__uTransf, surfRepr.__vTransf, surfRepr.__crvTransform, surfBase[i], surfRepr.__rTransform);
				surfBase[i] = surfNewIntr;
				newFaceIntr.SetParametric(new Surface[] { surfBase[i] });
				newFaceIntr.Color = color;
				toolFaces.Add(newFaceIntr);
			}
			return true;
		}

		/// <summary>
		/// Returns true if the point is contained by the Brep within a certain precision. If skipRebuild is false, the method will automatically rebuild the Brep.
		/// For performance reasons, it's recommended to rebuild the Brep ahead of time and use skipRebuild = true when calling the method.
		/// </summary>
		public pointStatusType IsPointInside(Point3D point, bool skipRebuild = false)
		{
			// Passing skipRebuild = true relies on the caller having rebuilt the Brep already.
			if (!skipRebuild) Rebuild(0, true);
			if (localMin == null || localMax == null) GetBoundingBox(out localMin, out localMax, true);

			// A point outside the box is Outside without any ray test.
			if (!point.IsInside(BoxMin, BoxMax)) return pointStatusType.Outside;

			// Rays along X
			int resu = CountIntersectionsAlongRay(point, Utility.ProbeMode.X);
			if (resu != -1)
			{
				if (resu == 1) return pointStatusType.Inside;
				else return pointStatusType.Outside;
			}

			// Rays along Z
			resu = CountIntersectionsAlongRay(point, Utility.ProbeMode.Z);
			if (resu != -1)
			{
				if (resu == 1) return pointStatusType.Inside;
				else return pointStatusType.Outside;
			}

			// Rays along Y
			resu = CountIntersectionsAlongRay(point, Utility.ProbeMode.Y);
			if (resu != -1)
			{
				if (resu == 1) return pointStatusType.Inside;
				else return pointStatusType.Outside;
			}

			// If every probe is undetermined, a point within mergeTolerance of the Brep is Onto;
			// anything farther is Undetermined.
			ClosestPointTo(point, out Point3D cPoint);
			if (Point3D.DistanceSquared(point, cPoint) < mergeTolerance * mergeTolerance)
				return pointStatusType.Onto;
			else return pointStatusType.Undetermined;
		}

		/// <summary>
		/// A single-face sphere is decided directly from its radius: with center (0,0,0) and radius
		/// 5, point (3,0,0) is at distance 3, giving 1. A single torus or cylinder can only be
		/// rejected early. Otherwise up to four rays are tried: each half of a straight ray and of
		/// a 10° tilted one, both clipped to the box. The first determined count is returned, and
		/// -1 if none is determined.
		/// </summary>
		private int CountIntersectionsAlongRay(Point3D point, Utility.ProbeMode axis)
		{
			int resu = 0;

			if (Faces.Length == 1 && Faces[0].Parametric.Length == 1)
			{
				if (Faces[0].Parametric[0] is ToroidalSurface torus)
				{
					double distance = Math.Abs(point.DistanceTo(torus.Center));
					if (distance > torus.MajorRadius + torus.MinorRadius || distance < torus.MajorRadius - torus.MinorRadius)
						return 0;
				}
				else if (Faces[0].Parametric[0] is SphericalSurface sphere)
				{
					if (Math.Abs(point.DistanceTo(sphere.Center)) > sphere.Radius)
						return 0;
					return 1;
				}
				else if (Faces[0].Parametric[0] is CylindricalSurface cylinder)
				{
					if (Math.Abs(point.DistanceTo(cylinder.Center)) > cylinder.Radius)
						return 0;
				}
			}

			Line[] rays = new Line[4];
			Segment3D straightRay = Utility.GetRaySegment(point, axis, BoxMin, BoxMax, 0);
			Segment3D tiltedRay = Utility.GetRaySegment(point, axis, BoxMin, BoxMax, Utility.DegToRad(10));
			rays[0] = new Line(point, straightRay.P1);
			rays[1] = new Line(straightRay.P0, point);
			rays[2] = new Line(point, tiltedRay.P1);
			rays[3] = new Line(tiltedRay.P0, point);

			for (int i = 0; i < rays.Length; i++)
			{
				resu = CountRayHits(rays[i], point);
				if (resu != -1) return resu;
			}
			return resu;
		}

		/// <summary>
		/// Collects distinct hit points over all face patches and inner patches the ray can reach.
		/// Any undetermined hit returns -1. An odd count means inside: 3 hits give 1 and 2 hits
		/// give 0.
		/// </summary>
		private int CountRayHits(Line ray, Point3D point)
		{
			int hitCount = 0;
			int resu = 0;
			bool undetermined = false;
			List<Point3D> hits = new List<Point3D>();

			for (int i = 0; i < Faces.Length; i++)
			{
				Surface[] patches = Faces[i].Parametric;
				for (int j = 0; j < patches.Length; j++)
				{
					if (CanSurfaceBeHit(patches[j], ray.StartTangent, point))
						CollectLineHits(ray, BoxSize.Diagonal, patches[j], ref hits, ref undetermined);
				}
				if (undetermined) return -1;
			}

			for (int i = 0; i < Inners.GetLength(0); i++)
			{
				for (int j = 0; j < Inners[i].Length; j++)
				{
					Surface[] patches = Inners[i][j].Parametric;
					for (int k = 0; k < patches.Length; k++)
					{
						if (CanSurfaceBeHit(patches[k], ray.StartTangent, point))
						{
							CollectLineHits(ray, BoxSize.Diagonal, patches[k], ref hits, ref undetermined);
							if (undetermined) return -1;
						}
					}
				}
			}

			hitCount += hits.Count;
			if (hitCount % 2 != 0) resu = 1;
			return resu;
		}

		/// <summary>
		/// Intersects with tolerance diagonal * 0.001. Hits that Utility.AddUniquePoint does not
		/// add are neither counted again nor tested. A new hit marks the ray undetermined when the
		/// ray is nearly tangent to the surface (|dot| &lt; 0.001) or when the hit's (s, t) lies on
		/// the trimming contour.
		/// </summary>
		private static void CollectLineHits(Line ray, double diagonal, Surface surface, ref List<Point3D> hits, ref bool undetermined)
		{
			foreach (InitialPoint hit in surface.IntersectWith(ray, diagonal * 0.001))
			{
				if (Utility.AddUniquePoint(hit, hits, diagonal))
				{
					Vector3D normal = surface.NormalAt(hit.s, hit.t);
					ray.StartTangent.Normalize();
					// a ray tangent to the surface gives no reliable count
					if (Math.Abs(ray.StartTangent * normal) < 0.001)
					{
						undetermined = true;
						return;
					}
					// a hit on the trimming boundary gives no reliable count
					if (surface.Trimming.IsPointOnContour(new Point3D(hit.s, hit.t, 0), surface.GetTrimmingBoxSize().Diagonal * 0.001))
					{
						undetermined = true;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Skips planes parallel to the ray and cylinders, but not cones, whose axis is parallel to
		/// it. The control box test then rejects patches that an axis-aligned ray cannot reach.
		/// </summary>
		private static bool CanSurfaceBeHit(Surface surface, Vector3D direction, Point3D point)
		{
			direction.Normalize();

			if (surface is PlanarSurface planarSurface)
			{
				Plane plane = planarSurface.Plane;
				if (Vector3D.AreOrthogonal(direction, plane.AxisZ)) return false;
			}

			if (surface is CylindricalSurface cylinder && !(surface is ConicalSurface))
			{
				if (Vector3D.AreParallel(direction, cylinder.Axis)) return false;
			}

			surface.ControlBoundingBox(out Point3D boxMin, out Point3D boxMax);
			if (!IsWithinBoundingBox(point, boxMin, boxMax, direction)) return false;

			return true;
		}

		/// <summary>
		/// For a ray along an axis, the point's other two coordinates must lie within the box
		/// widened by 1 on each side. With direction X and box Y in [0, 10], Y = 10.5 passes and Y
		/// = 11.5 fails. Any other direction always passes.
		/// </summary>
		private static bool IsWithinBoundingBox(Point3D point, Point3D boxMin, Point3D boxMax, Vector3D direction)
		{
			if (Vector3D.AreParallel(direction, Vector3D.AxisX))
			{
				if (point.Y >= boxMin.Y - 1 && point.Y <= boxMax.Y + 1 && point.Z >= boxMin.Z - 1 && point.Z <= boxMax.Z + 1) return true;
			}
			else if (Vector3D.AreParallel(direction, Vector3D.AxisY))
			{
				if (point.X >= boxMin.X - 1 && point.X <= boxMax.X + 1 && point.Z >= boxMin.Z - 1 && point.Z <= boxMax.Z + 1) return true;
			}
			else if (Vector3D.AreParallel(direction, Vector3D.AxisZ))
			{
				if (point.X >= boxMin.X - 1 && point.X <= boxMax.X + 1 && point.Y >= boxMin.Y - 1 && point.Y <= boxMax.Y + 1) return true;
			}
			else
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// trns, tg and tp are parallel lists handled in step. The current curve og is compared
		/// with candidates: an Identical pair goes to the output; a Conjunct candidate is skipped
		/// while more remain; otherwise SplitTrimCurves may queue split pieces. On success the ref
		/// lists are replaced by the output lists.
		/// </summary>
		internal static bool MergeCurveLoops(ref List<ICurve> trns, ref List<ICurve> tg, ref List<ICurve> tp, double tolerance)
		{
			var srcPts = new Point3D[trns.Count * 2];
			for (int u = 0; u < trns.Count; u++)
			{
				trns[u].GetNurbsForm().GetApproximatedBoundingBox(out Point3D localMin, out Point3D localMax);
				srcPts[u] = localMin;
				srcPts[u + trns.Count] = localMax;
			}
			ComputeBoundingBox(srcPts, out Point3D boxMin, out Point3D boxMax);
			// The split tolerance scales with the diagonal of the box around every curve in trns.
			var coverPlaneTolerance = new Size3D(boxMin, boxMax).Diagonal * Utility.nonUniformTolerance;

			// A single curve is returned unchanged.
			if (trns.Count <= 1) return true;

			var tgEmit = new List<ICurve>(trns.Count);
			var tpimpl = new List<ICurve>(trns.Count);
			var tpEmit = new List<ICurve>(trns.Count);
			var vtrns = new List<ICurve>(trns.Count);
			var vtg = new List<ICurve>(trns.Count);
			var vtp = new List<ICurve>(trns.Count);

			ICurve og = trns[0], pg = null, xg = null;
			trns.RemoveAt(0);
			pg = tg[0]; tg.RemoveAt(0);
			xg = tp[0]; tp.RemoveAt(0);

			int tarIndex = 0;
			while (trns.Count > 0)
			{
				var io = trns[tarIndex];
				var pc = tg[tarIndex];
				var xc = tp[tarIndex];

				var nn = Utility.coincidenceTest(og, io);

				if (nn == Utility.Coincidence.Identical)
				{
					vtrns.Add(og);
					vtg.Add(pg);
					vtp.Add(xg);
					vtrns.Add(trns[tarIndex]);
					trns.RemoveAt(tarIndex);
					vtg.Add(tg[tarIndex]);
					tg.RemoveAt(tarIndex);
					vtp.Add(tp[tarIndex]);
					tp.RemoveAt(tarIndex);
					tarIndex = 0;
					if (trns.Count == 1)
					{
						vtrns.Add(trns[0]); vtg.Add(tg[0]); vtp.Add(tp[0]);
						break;
					}
					// The next current curve comes from the queue of split pieces when it holds
					// any, otherwise from the input.
					if (tgEmit.Count == 0 && trns.Count > 0)
					{
						og = trns[0]; trns.RemoveAt(0);
						pg = tg[0]; tg.RemoveAt(0);
						xg = tp[0]; tp.RemoveAt(0);
					}
					if (tgEmit.Count > 0) // restore from queue
					{
						og = tgEmit[0]; tgEmit.RemoveAt(0);
						pg = tpimpl[0]; tpimpl.RemoveAt(0);
						xg = tpEmit[0]; tpEmit.RemoveAt(0);
					}
				}
				else if (nn == Utility.Coincidence.Conjunct && tarIndex < trns.Count - 1)
				{
					tarIndex++;
				}
				else
				{
					// A successful split consumes the candidate; its pieces wait in the tgEmit,
					// tpimpl and tpEmit queues.
					if (SplitTrimCurves(og, pg, xg, io, pc, xc, tgEmit, tpimpl, tpEmit, nn, coverPlaneTolerance, tolerance))
					{
						trns.RemoveAt(tarIndex);
						tg.RemoveAt(tarIndex);
						tp.RemoveAt(tarIndex);
						tarIndex = 0;
					}
					else if (nn != Utility.Coincidence.Conjunct)
					{
						// On a failed split of non-touching curves, curves already moved to the
						// output are appended back onto the inputs before returning false.
						trns.AddRange(vtrns);
						tg.AddRange(vtg);
						tp.AddRange(vtp);
						return false;
					}

					// When the last candidate has been examined, the current curve is final and
					// moves to the output; a single remaining curve follows it and the loop ends.
					if (tarIndex == trns.Count - 1)
					{
						vtrns.Add(og);
						vtg.Add(pg);
						vtp.Add(xg);
						tarIndex = 0;
						if (trns.Count == 1)
						{
							vtrns.Add(trns[0]); vtg.Add(tg[0]); vtp.Add(tp[0]);
							break;
						}
					}
					if (tgEmit.Count == 0 && trns.Count > 0)
					{
						og = trns[0]; trns.RemoveAt(0);
						pg = tg[0]; tg.RemoveAt(0);
						xg = tp[0]; tp.RemoveAt(0);
					}
					if (tgEmit.Count > 0) // restore from queue
					{
						og = tgEmit[0]; tgEmit.RemoveAt(0);
						pg = tpimpl[0]; tpimpl.RemoveAt(0);
						xg = tpEmit[0]; tpEmit.RemoveAt(0);
					}
				}
			}
			trns = vtrns;
			tg = vtg;
			tp = vtp;
			return true;
		}
	}
}
