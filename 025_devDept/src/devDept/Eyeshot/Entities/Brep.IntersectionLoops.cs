/*
 * Finds where two B-Reps meet. Intersect first rejects pairs whose boxes or convex hulls do not
 * overlap, then rebuilds both solids to the tighter of their two tolerances. It classifies every
 * face pair through surface specs and passes the split states built by BuildReparametrizedSurfaces
 * to CollectIntersectionPoints. CollectEdgeIntersectionPoints intersects each edge curve of this
 * Brep with one surface of the other Brep, using SelectSurfaceForEdge to pick a parent face
 * surface that trims the edge, and flags points lying on tangent edges. It stores the results
 * keyed by shell, face and surface through AddIntersectionPoints. The split-state arrays, the
 * plane cached on the other Brep's faces and the shrunk surface are filled lazily and reused by
 * later calls.
 */
using System;
using System.ServiceModel.Configuration;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing.Design;
using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
        /// <summary>
        /// Intersects every edge of this Brep with `surface`, a face of `other` when faceIndex is
        /// above -1. Edge curves and the plane are moved by -offset into the surface's frame.
        /// Points are moved by +offset when compared with this Brep's vertices. Results go into
        /// pointsByFace under this Brep's parent faces. `reversed` swaps the order of the face
        /// indices in facePairs lookups and is stored on each point as FromFirstBrep.
        /// </summary>
        void CollectEdgeIntersectionPoints(Surface surface, Brep other, int faceIndex, Surface.SurfaceSplitState[][][] splitStates, Vector3D offset, out Dictionary<FaceKey, List<Point3D>> pointsByFace, bool reversed, bool excludeListedPairs, SortedSet<Tuple<int, int>> facePairs)
        {
            pointsByFace = new Dictionary<FaceKey, List<Point3D>>();
            bool checkTangency = false;
            Plane plane = null;

            // The shrunk surface is built once and kept on the surface, so later calls reuse it
            // and its convex hull.
            if (surface.shrunk == null)
                surface.ComputeShrunkSurface();

            Point3D boxMin, boxMax;

            // Uses the shrunk surface's own box when it has one. Otherwise it uses the box of its
            // control points, which is also stored as the local box.
            if (surface.shrunk.BoxMin != null)
            {
                boxMin = surface.shrunk.BoxMin;
                boxMax = surface.shrunk.BoxMax;
            }
            else
            {
                surface.shrunk.ControlBoundingBox(out boxMin, out boxMax);

                surface.shrunk.localMin = boxMin;
                surface.shrunk.localMax = boxMax;
            }

            // Both tolerances scale with the size of the surface. For example, a diagonal of 500
            // gives a maximum intersection step of 1.
            var diagonal = new Size3D(boxMin, boxMax).Diagonal;
            var planarTolerance = diagonal * Geometry.Utility.CosineTolerance;
            var maxStep = diagonal / 500.0;

            // For a known face, planarity is tested at most once per face. The plane is kept on
            // the face in the other Brep's frame (+offset) and moved back by -offset when read. A
            // non-planar face keeps a null plane but is still marked as set.
            if (faceIndex > -1)
            {
                var face = other.Faces[faceIndex];

                if (face.planeAlreadySet && face.plane != null)
                {
                    plane = (Plane)face.plane.Clone();
                    plane.Translate(-1.0 * offset);
                }
                else if (!face.planeAlreadySet)
                {
                    if (surface.IsPlanar(planarTolerance, out plane))
                    {
                        face.plane = (Plane)plane.Clone();
                        face.plane.Translate(offset);
                    }

                    face.planeAlreadySet = true;
                }

                // Tangency checks are needed only when the other Brep's face has tangent faces
                // linked to it. Without a face, they are needed when the surface is planar.
                if (face.tangentFacesIndices != null)
                    checkTangency = true;
            }
            else if (surface.IsPlanar(planarTolerance, out plane))
            {
                checkTangency = true;
            }
            
            var intersector = new CurveSurfaceIntersector();
            
            for (var edgeIndex = 0; edgeIndex < Edges.Length; edgeIndex++)
            {
                var edge = Edges[edgeIndex];
                // Edges without parent faces, or already split on both edges, give no points.
                if (edge.Parents == null || edge.SplitStatus == SplitEdgeStatus.OnBothEdges)
                {
                    continue;
                }

                // When excludeListedPairs is set, an edge is skipped if either parent pairs with
                // faceIndex in facePairs. Otherwise it is skipped only when both parents are
                // listed, and skipSide marks the one listed side so its points are not stored.
                // Example: parents {4,7}, faceIndex 2, not reversed, facePairs holding (2,7) gives
                // skipSide 1.
                var skipSide = -1;
                if (facePairs != null)
                {
                    var firstPair = reversed
                        ? new Tuple<int, int>(edge.Parents[0], faceIndex)
                        : new Tuple<int, int>(faceIndex, edge.Parents[0]);

                    var firstListed = facePairs.Contains(firstPair);

                    var secondListed = false;
                    if (edge.Parents.Length == 2)
                    {
                        var secondPair = reversed
                            ? new Tuple<int, int>(edge.Parents[1], faceIndex)
                            : new Tuple<int, int>(faceIndex, edge.Parents[1]);

                        secondListed = facePairs.Contains(secondPair);
                    }

                    if (excludeListedPairs)
                    {
                        if (firstListed || secondListed)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (firstListed && secondListed)
                        {
                            continue;
                        }

                        skipSide = firstListed ? 0 : secondListed ? 1 : -1;
                    }
                }

                // Notes whether either parent face has tangent faces, which later triggers the
                // tangent-edge tests on each point.
                var hasTangentFaces = false;
                for (var p = 0; p < edge.Parents.Length; p++)
                {
                    hasTangentFaces |= Faces[edge.Parents[p]].tangentFacesIndices != null;
                }

                // With tangency checks on, an edge is dropped when any of its parent faces lists
                // faceIndex as a tangent face.
                if (checkTangency)
                {
                    var notTangent = true;
                    for (var p = 0; p < edge.Parents.Length; p++)
                    {
                        var tangents = Faces[edge.Parents[p]].tangentFacesIndices;
                        if (tangents != null)
                        {
                            for (var t = 0; t < tangents.Count; t++)
                            {
                                notTangent &= tangents[t] != faceIndex;
                            }
                        }
                    }

                    if (!notTangent)
                    {
                        continue;
                    }
                }

                // With a non-zero offset, a clone is moved so that edge.Curve itself stays in
                // place.
                ICurve curve;
                if (offset.IsZero)
                {
                    curve = edge.Curve;
                }
                else
                {
                    curve = (ICurve)edge.Curve.Clone();
                    ((Entity)curve).TransformBy(new Translation(-1.0 * offset));
                }

                // Each parent face's surfaces come from the shared split states, reparametrized on
                // first use. The state element is a value type, so the filled copy is written back
                // into the array for later edges and calls.
                var firstSurfaces = new Surface[splitStates[edge.ShellIndex][edge.Parents[0]].Length];
                for (var q = 0; q < firstSurfaces.Length; q++)
                {
                    var state = splitStates[edge.ShellIndex][edge.Parents[0]][q];
                    if (state.Reparametrized == null)
                    {
                        Surface.Reparametrize(state.Original, out state.ReparamU, out state.ReparamV, out state.Reparametrized);
                        splitStates[edge.ShellIndex][edge.Parents[0]][q] = state;
                    }

                    firstSurfaces[q] = state.Reparametrized;
                }

                var secondSurfaces = new Surface[0];
                if (edge.Parents.Length > 1)
                {
                    secondSurfaces = new Surface[splitStates[edge.ShellIndex][edge.Parents[1]].Length];
                    for (var r = 0; r < secondSurfaces.Length; r++)
                    {
                        var state = splitStates[edge.ShellIndex][edge.Parents[1]][r];
                        if (state.Reparametrized == null)
                        {
                            Surface.Reparametrize(state.Original, out state.ReparamU, out state.ReparamV, out state.Reparametrized);
                            splitStates[edge.ShellIndex][edge.Parents[1]][r] = state;
                        }

                        secondSurfaces[r] = state.Reparametrized;
                    }
                }

                // An edge with one parent, or with the same face on both sides, looks up its
                // second trim curve on side 1 of that face.
                var sameFace = edge.Parents.Length <= 1 || edge.Parents[0] == edge.Parents[1];

                Surface firstSurface;
                Surface secondSurface;
                int firstIndex = 0;
                int secondIndex = 0;
                int firstSide = 0;
                int secondSide = 1;

                SelectSurfaceForEdge(firstSurfaces, out firstSurface, edgeIndex, false, ref firstIndex, out TrimCurve firstTrim);
                SelectSurfaceForEdge(secondSurfaces, out secondSurface, edgeIndex, sameFace, ref secondIndex, out TrimCurve secondTrim);

                // If the first side has no usable surface or is skipped, the second side takes its
                // place with firstSide 1. If neither side is usable, the edge gives no points.
                if (firstSurface == null || skipSide == 0)
                {
                    if (secondSurface == null || skipSide == 1)
                    {
                        continue;
                    }

                    firstSurface = secondSurface;
                    firstIndex = secondIndex;
                    firstTrim = secondTrim;
                    firstSide = 1;

                    secondSurface = null;
                    secondIndex = -1;
                    secondTrim = null;
                    secondSide = 0;
                }

                // Compares the curve's approximate box with the surface box; overlapBox receives
                // their common region.
                curve.GetApproximatedBoundingBox(out Point3D curveMin, out Point3D curveMax);
                
                var overlaps = Geometry.Utility.DoOverlapOrTouchWithIntersectionBox(curveMin, curveMax, boxMin, boxMax, out var overlapBox);

                var points = new Point3D[0];
                
                if (overlaps)
                {
                    // The size is the overlap diagonal, or the whole curve's diagonal when the
                    // overlap is no larger than the rebuild tolerance. It scales the step: with
                    // maxStep 1 and size 50, the step is min(1, 0.5) = 0.5.
                    var curveDiagonal = new Size3D(curveMin, curveMax).Diagonal;
                    var size = overlapBox.Diagonal > _rebuildTol ? overlapBox.Diagonal : curveDiagonal;

                    // Skips the edge when its tessellation misses the shrunk surface's convex
                    // hull, or when it is a circle coaxial with a cylinder or circular extrusion.
                    surface.shrunk.ComputeConvexHull();

                    if (!Geometry.Utility.DoOverlapOrTouch(Edge.TessellateCurve(curve, curveDiagonal), surface.shrunk.ConvexHull) ||
                        IsCircleTangentToSurface(surface, curve, size * _rebuildTol))
                    {
                        continue;
                    }

                    // A side without its own trim curve gets one built from the curve's NURBS
                    // form, with Edge set to the curve.
                    if (firstTrim == null)
                    {
                        firstTrim = curve.GetNurbsForm().GetTrimCurve();
                        firstTrim.Edge = curve;
                    }

                    if (secondTrim == null)
                    {
                        secondTrim = curve.GetNurbsForm().GetTrimCurve();
                        secondTrim.Edge = curve;
                    }

                    var nurbs = (firstTrim != null ? firstTrim.Edge : curve).GetNurbsForm();

                    // Intersects the NURBS form of the first trim curve's edge with the surface,
                    // limited to the first parent surface; plane may be null.
                    points = intersector.IntersectCurveSurfaceTrimmed(nurbs, surface, plane, size, firstTrim, firstSurface, Math.Min(maxStep, size / 100.0));
                    // The flag is set on the returned point itself, so it carries into the clones
                    // that AddIntersectionPoints stores. The compared copy is moved by +offset
                    // into this Brep's frame. The tolerance is size * 1e-6, e.g. 5e-5 for size 50.
                    if (checkTangency | hasTangentFaces)
                    {
                        for (var n = 0; n < points.Length; n++)
                        {
                            var initialPoint = (InitialPoint)points[n];
                            var point = (InitialPoint)points[n].Clone();
                            point.TransformBy(new Translation(offset));

                            var start = (Vertex)Vertices[edge.StartPointIndex];
                            var end = (Vertex)Vertices[edge.EndPointIndex];
                            var tolerance = size * 1e-6;
                            
                            // A point at the edge's start vertex is on a tangent edge when another
                            // edge meeting there has a parent face tangent to faceIndex.
                            if (Point3D.AreEqual(point, start, tolerance))
                            {
                                for (var y = 0; y < start.Parents.Length; y++)
                                {
                                    if (start.Parents[y] != edgeIndex)
                                    {
                                        var adjacentEdge = Edges[start.Parents[y]];
                                        if (IsEdgeAdjacentToFace(faceIndex, adjacentEdge))
                                        {
                                            initialPoint.OnTangentEdge = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (Point3D.AreEqual(point, end, tolerance))
                            {
                                for (var z = 0; z < end.Parents.Length; z++)
                                {
                                    if (end.Parents[z] != edgeIndex)
                                    {
                                        var adjacentEdge = Edges[end.Parents[z]];
                                        if (IsEdgeAdjacentToFace(faceIndex, adjacentEdge))
                                        {
                                            initialPoint.OnTangentEdge = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            // Otherwise the point is tested against every edge of the other face's
                            // loops. If it lies on one whose parent faces in `other` are tangent
                            // to a parent face of this edge, it is flagged and both loops stop.
                            if (hasTangentFaces && faceIndex != -1 && !initialPoint.OnTangentEdge)
                            {
                                var otherFace = other.Faces[faceIndex];
                                for (var loop = 0; loop < otherFace.Loops.Length; loop++)
                                {
                                    for (var segment = 0; segment < otherFace.Loops[loop].Segments.Length; segment++)
                                    {
                                        var otherEdge = other.Edges[otherFace.Loops[loop].Segments[segment].CurveIndex];
                                        ICurve otherCurve = otherEdge.Curve;
                                        otherCurve.ClosestPointTo(point, out double parameter);
                                        var closest = otherCurve.PointAt(parameter);

                                        if (Point3D.AreEqual(point, closest, tolerance))
                                        {
                                            for (var p = 0; p < edge.Parents.Length; p++)
                                            {
                                                if (other.IsEdgeAdjacentToFace(edge.Parents[p], otherEdge))
                                                {
                                                    initialPoint.OnTangentEdge = true;
                                                    break;
                                                }
                                            }

                                            if (initialPoint.OnTangentEdge)
                                                break;
                                        }
                                    }

                                    if (initialPoint.OnTangentEdge)
                                        break;
                                }
                            }
                        }
                    }
                }

                // Runs without a face or after a box overlap. When nothing was intersected the
                // points array is empty, which still creates an empty list for the face key.
                if (faceIndex == -1 || overlaps)
                {
                    if (skipSide != firstSide)
                    {
                        AddIntersectionPoints(pointsByFace, points, edge, firstSide, firstIndex, edgeIndex, firstTrim, firstSurface, reversed);
                    }

                    if (secondSurface != null && skipSide != secondSide)
                    {
                        AddIntersectionPoints(pointsByFace, points, edge, secondSide, secondIndex, edgeIndex, secondTrim, secondSurface, reversed);
                    }
                }
            }
        }

        /// <summary>
        /// True when the curve is a circle coaxial with a cylinder, or with a tabulated surface
        /// whose directrix is a circle. Both axes must be parallel, and the circle's centre must
        /// lie within tolerance/10 of the axis line; with tolerance 0.01 the centre must be closer
        /// than 0.001.
        /// </summary>
        internal static bool IsCircleTangentToSurface(Surface surface, ICurve curve, double tolerance)
        {
            var isCylinder = surface is CylindricalSurface;
            var isTabulated = surface is TabulatedSurface;
            if (curve is Circle && (isCylinder || isTabulated))
            {
                var circle = (Circle)curve;
                if (isCylinder)
                {
                    var cylinder = (CylindricalSurface)surface;
                    if (Vector3D.AreParallel(cylinder.Axis, circle.Plane.AxisZ))
                    {
                        var axis = new Segment3D(cylinder.Center, cylinder.Center + cylinder.Axis);
                        var parameter = axis.Project(circle.Center);
                        if (Point3D.Distance(axis.PointAt(parameter), circle.Center) < (tolerance / 10.0))
                        {
                            return true;
                        }
                    }
                }
                else if (isTabulated)
                {
                    var tabulated = (TabulatedSurface)surface;
                    if (tabulated.Directrix is Circle directrix)
                    {
                        if (Vector3D.AreParallel(directrix.Plane.AxisZ, circle.Plane.AxisZ))
                        {
                            var axis = new Segment3D(directrix.Center, directrix.Center + directrix.Plane.AxisZ);
                            var parameter = axis.Project(circle.Center);
                            if (Point3D.Distance(axis.PointAt(parameter), circle.Center) < (tolerance / 10.0))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when a parent face of the edge lists faceIndex among its tangent faces. The callers
        /// pass an index of a face in the other Brep, since those lists are compared with the other
        /// Brep's face indices.
        /// </summary>
        bool IsEdgeAdjacentToFace(int faceIndex, Edge edge)
        {
            for (int i = 0; i < edge.Parents.Length; i++)
            {
                List<int> tangentFaces = Faces[edge.Parents[i]].tangentFacesIndices;

                if (tangentFaces != null)
                {
                    for (int k = 0; k < tangentFaces.Count; k++)
                    {
                        if (tangentFaces[k] == faceIndex)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stores a clone of each point under the key of the edge's parent face on parentSide, with
        /// loopIndex holding the index of the chosen surface. The clones let the same array be
        /// stored for both sides without sharing. A null array adds nothing.
        /// </summary>
        static void AddIntersectionPoints(Dictionary<FaceKey, List<Point3D>> pointsByFace, Point3D[] intersections, Edge edge, int parentSide, int loopIndex, int edgeIndex, TrimCurve trimCurve, Surface surface, bool fromFirst)
        {
            if (intersections != null)
            {
                FaceKey key = new FaceKey();
                key.ShellIndex2 = edge.ShellIndex;
                key.FaceIndex = edge.Parents[parentSide];
                key.LoopIndex = loopIndex;

                if (!pointsByFace.ContainsKey(key))
                {
                    pointsByFace.Add(key, new List<Point3D>());
                }

                List<Point3D> points = pointsByFace[key];

                foreach (var point in intersections)
                {
                    // The points come from the curve-surface intersector and are handled as
                    // InitialPoint, as elsewhere in this code.
                    var initPoint = (InitialPoint)point.Clone();
                    initPoint.EdgeIndex = edgeIndex;
                    initPoint.FromFirstBrep = fromFirst;
                    initPoint.OwnerTrimCurve = trimCurve;
                    initPoint.startPointCurveOwner = surface;

                    points.Add(initPoint);
                }
            }
        }

        /// <summary>
        /// Picks the first surface of the face that holds a trim curve for the edge, reading side 1
        /// when sameFace and side 0 otherwise. surfaceIndex keeps the caller's value when the first
        /// surface matches. If none matches, the last surface and its index are returned and the
        /// caller builds a trim curve from the edge.
        /// </summary>
        void SelectSurfaceForEdge(Surface[] surfaces, out Surface surface, int edgeIndex, bool sameFace, ref int surfaceIndex, out TrimCurve trimCurve)
        {
            if (surfaces.Length == 0)
            {
                surface = null;
                trimCurve = null;
                surfaceIndex = -1;
                return;
            }

            surface = surfaces[0];
            var side = sameFace != false ? 1 : 0;
            if (!Surface.TryGetTrimCurve(edgeIndex, surface, side, out trimCurve))
            {
                for (var k = 1; k < surfaces.Length; k++)
                {
                    surface = surfaces[k];
                    surfaceIndex = k;

                    if (Surface.TryGetTrimCurve(edgeIndex, surface, side, out trimCurve))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds states indexed as [shell][face][surface]: shell 0 holds Faces and shell z+1 holds
        /// Inners[z], matching the edge's ShellIndex lookup. Example: 6 faces and one inner shell
        /// of 4 faces give states[0] with 6 entries and states[1] with 4.
        /// </summary>
        Surface.SurfaceSplitState[][][] BuildReparametrizedSurfaces(Vector3D offset, bool reparametrize, bool translate)
        {
            var states = new Surface.SurfaceSplitState[Inners.GetLength(0) + 1][][];

            var count = Faces.Length;
            states[0] = new Surface.SurfaceSplitState[count][];

            for (var j = 0; j < count; j++)
            {
                states[0][j] = new Surface.SurfaceSplitState[Faces[j].Parametric.Length];
                for (var y = 0; y < states[0][j].Length; y++)
                {
                    Surface parametric = Faces[j].Parametric[y];
                    Surface.SurfaceSplitState state = CreateReparametrizedSurface(offset, reparametrize, translate, parametric);
                    states[0][j][y] = state;
                }
            }

            for (var z = 0; z < Inners.GetLength(0); z++)
            {
                count = Inners[z].Length;
                states[z + 1] = new Surface.SurfaceSplitState[count][];

                for (var j = 0; j < count; j++)
                {
                    states[z + 1][j] = new Surface.SurfaceSplitState[Inners[z][j].Parametric.Length];
                    for (var y = 0; y < states[z + 1][j].Length; y++)
                    {
                        Surface parametric = Inners[z][j].Parametric[y];
                        Surface.SurfaceSplitState state = CreateReparametrizedSurface(offset, reparametrize, translate, parametric);
                        states[z + 1][j][y] = state;
                    }
                }
            }

            return states;
        }

        /// <summary>
        /// With reparametrize, Reparametrized is filled and moved by -offset when translate is set,
        /// leaving Original unchanged. Without it, translate moves a clone, so the Brep's own face
        /// surface is never moved. Reparametrized then stays unset until
        /// CollectEdgeIntersectionPoints fills it.
        /// </summary>
        static Surface.SurfaceSplitState CreateReparametrizedSurface(Vector3D offset, bool reparametrize, bool translate, Surface original)
        {
            Surface.SurfaceSplitState state;
            state = default(Surface.SurfaceSplitState);
            state.Original = original;

            if (reparametrize)
            {
                Surface.Reparametrize(original, out state.ReparamU, out state.ReparamV, out state.Reparametrized);
            }

            if (translate)
            {
                if (reparametrize)
                {
                    Surface.TranslateSurface(state.Reparametrized, -1.0 * offset);
                }
                else
                {
                    var surface = (Surface)state.Original.Clone();
                    Surface.TranslateSurface(surface, -1.0 * offset);
                    state.Original = surface;
                }
            }

            return state;
        }

		/// <summary>
		/// Get intersection curves between two B-Reps.
		/// </summary>
		/// <param name="solidA">B-Rep Entity A.</param>
		/// <param name="solidB">B-Rep Entity B.</param>
		/// <param name="intCurves">Resulting intersection curves.</param>
		/// <returns>Intersection success/failure.</returns>
		public static ssiFailureType IntersectionLoops(Brep solidA, Brep solidB, out ICurve[] intCurves)
		{
			// Both solids are rebuilt and their tangent faces linked before intersecting, because
			// the edge and face tests read those links. Afterwards, ResetSplitState clears the
			// split data that IntersectBreps leaves on both solids' faces.
			solidA.Rebuild(0	, true);
			solidB.Rebuild(0	, true);
			LinkTangentFaces(solidA, solidB, false);
            LinkTangentFacesByType(solidA, solidB, false);
			ssiFailureType failureType = IntersectBreps(solidA, solidB, out Point3D[] _, out intCurves, out ICurve[] _, out ICurve[] _);

            ResetSplitState(new Point3D[0], new Edge[0], solidA.Faces, solidA.Inners, false);
            ResetSplitState(new Point3D[0], new Edge[0], solidB.Faces, solidB.Inners, false);

            return failureType;
		}

        /// <summary>
        /// Calculates the intersection points between two Brep Entities with specified settings.
        /// </summary>
        /// <param name="solidF">Brep Entity F.</param>
        /// <param name="solidG">Brep Entity G.</param>
        /// <param name="ignoreComplexSurfaces">If true ignores complex surfaces.</param>
        /// <param name="intersectionPoints">Intersection Points.</param>
        /// <returns>True if intersection is successful.</returns>
        public static Boolean Intersect(Brep solidF, Brep solidG, bool ignoreComplexSurfaces, out Point3D[] intersectionPoints)
        {
            // Every false return leaves the output as this empty array.
            intersectionPoints = new Point3D[0];

            // These flags record that a Rebuild(0, true) is still owed. Cached boxes are reused
            // only when the local box exists and RegenMode equals the enum's default value;
            // otherwise the solid is rebuilt now and its box comes from its faces.
            var pendingRebuildF = true;
            var pendingRebuildG = true;

            Point3D minF, maxF;
            if (solidF.localMin != null && solidF.localMax != null && solidF.RegenMode == default(regenType))
            {
                minF = solidF.BoxMin;
                maxF = solidF.BoxMax;
            }
            else
            {
                solidF.Rebuild(0, true);
                solidF.ComputeFacesBoundingBox(out minF, out maxF, true);
                pendingRebuildF = false;
            }

            Point3D minG, maxG;
            if (solidG.localMin != null && solidG.localMax != null && solidG.RegenMode == default(regenType))
            {
                minG = solidG.BoxMin;
                maxG = solidG.BoxMax;
            }
            else
            {
                solidG.Rebuild(0, true);
                solidG.ComputeFacesBoundingBox(out minG, out maxG, true);
                pendingRebuildG = false;
            }

            // A cheap box test first; disjoint boxes mean no intersection.
            if (!Geometry.Utility.DoOverlapOrTouch(minF, maxF, minG, maxG))
            {
                return false;
            }

            // Convex hulls are built only when missing, after any rebuild still owed, and then
            // give a tighter rejection test.
            if (solidF.ConvexHull == null)
            {
                if (pendingRebuildF)
                {
                    solidF.Rebuild(0, true);
                    pendingRebuildF = false;
                }

                solidF.ComputeConvexHull();
            }

            if (solidG.ConvexHull == null)
            {
                if (pendingRebuildG)
                {
                    solidG.Rebuild(0, true);
                    pendingRebuildG = false;
                }

                solidG.ComputeConvexHull();
            }

            if (!Geometry.Utility.DoOverlapOrTouch(solidF.ConvexHull, solidG.ConvexHull))
            {
                return false;
            }

            // Both solids are brought to the smaller tolerance. Example: F at 0.01 and G at 0.001
            // rebuilds F at 0.001, while G is rebuilt only if a rebuild is still owed.
            var tolerance = Math.Min(solidF._rebuildTol, solidG._rebuildTol);

            if (tolerance < solidF._rebuildTol)
            {
                solidF.Rebuild(tolerance, false);
            }
            else if (pendingRebuildF)
            {
                solidF.Rebuild(0, true);
            }

            if (tolerance < solidG._rebuildTol)
            {
                solidG.Rebuild(tolerance, false);
            }
            else if (pendingRebuildG)
            {
                solidG.Rebuild(0, true);
            }
            
            var facesF = solidF.Faces.Length;
            var surfacesF = new SurfaceSpec[facesF];

            var facesG = solidG.Faces.Length;
            var surfacesG = new SurfaceSpec[facesG];

            // Each face is described by the spec of its first surface. Faces without surfaces or
            // specs stay null and are skipped. The spec's plane is cached on the face, so edge
            // intersection does not test planarity again.
            for (var b = 0; b < facesF; b++)
            {
                if (solidF.Faces[b].Parametric == null || solidF.Faces[b].Parametric.Length == 0)
                    continue;

                surfacesF[b] = solidF.Faces[b].Parametric[0].GetSurfaceSpec(ignoreComplexSurfaces);

                if (surfacesF[b] == null)
                {
                    continue;
                }

                solidF.Faces[b].planeAlreadySet = true;
                solidF.Faces[b].plane = surfacesF[b].Plane;
            }

            for (var b = 0; b < facesG; b++)
            {
                if (solidG.Faces[b].Parametric == null || solidG.Faces[b].Parametric.Length == 0)
                    continue;

                surfacesG[b] = solidG.Faces[b].Parametric[0].GetSurfaceSpec(ignoreComplexSurfaces);

                if (surfacesG[b] == null)
                {
                    continue;
                }

                solidG.Faces[b].planeAlreadySet = true;
                solidG.Faces[b].plane = surfacesG[b].Plane;
            }
            
            // The sorted sets use their comparers to keep each face pair once.
            var ssiSurfaces = new SortedSet<Tuple<int, int>>(new PairComparer());
            var ssiSurfacesPts = new SortedSet<Tuple<FaceKey, FaceKey>>(new FaceLocationPairComparer());

            for (var c = 0; c < solidF.Faces.Length; c++)
            {
                if (surfacesF[c] == null)
                {
                    continue;
                }

                for (var d = 0; d < solidG.Faces.Length; d++)
                {
                    if (surfacesG[d] == null)
                    {
                        continue;
                    }

                    // A pair whose result equals the enum's default is kept for the curve-based
                    // search. Success returns true at once with no points. Any other result is
                    // kept as a pair of face keys.
                    var failureType = Surface.IntersectSurfaceSpecs(surfacesF[c], surfacesG[d], solidF.RebuildTolerance);

                    if (failureType == default(ssiFailureType))
                    {
                        ssiSurfaces.Add(new Tuple<int, int>(c, d));
                        continue;
                    }

                    if (failureType == ssiFailureType.Success)
                    {
                        return true;
                    }

                    ssiSurfacesPts.Add(new Tuple<FaceKey, FaceKey>(new FaceKey() {FaceIndex = c}, new FaceKey() {FaceIndex = d}));
                }
            }
            
            // A zero offset and no reparametrizing or translating leaves Original as each face's
            // own surface; reparametrized copies are made only when an edge needs them.
            var j = new Vector3D();

            var cpmsA = solidF.BuildReparametrizedSurfaces(j, false, false);
            var cpmsB = solidG.BuildReparametrizedSurfaces(j, false, false);

            if (!CollectIntersectionPoints(solidF, solidG, j, cpmsA, cpmsB, true, out Dictionary<FaceLocationPair, List<Point3D>> pointsByFace, ssiSurfaces, ssiSurfacesPts))
            {
                return false;
            }

            // Flattens the per-face lists into one array of points.
            var points = new List<Point3D>(pointsByFace.Values.Count);
            
            foreach (var lst in pointsByFace.Values)
            {
                foreach (var point in lst)
                {
                    points.Add(point);
                }
            }

            intersectionPoints = points.ToArray();
            return true;
        }

    }
}
