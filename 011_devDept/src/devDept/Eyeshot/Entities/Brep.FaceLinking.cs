/*
 * Supports Boolean work between two Breps: it decides whether one solid lies inside the other,
 * links faces of the two Breps that coincide, splits a face's surfaces by curves and rebuilds its
 * trim loops, and breaks a Brep into edge-connected components. The link methods fill each face's
 * adjacentFaces and continuityList as parallel lists: indices into the other Brep's Faces, and the
 * relation found for each pair. HasCoincidentNeighborEdges, HasCoincidentCircles and
 * FindAdjacentFace read those lists, and the two Has methods return false for a face with no
 * links. BuildTrimLoops calls PrepareSurfaceSplit on each parametric surface of a face, then turns
 * each resulting piece's trim contours into loops of oriented edges. AddVertexOnCurve records
 * split parameters and vertex remaps in lists and dictionaries that the caller owns and passes to
 * every call.
 */
namespace devDept.Eyeshot.Entities {
    public partial class Brep {
        /// <summary>
        /// Decides whether one Brep lies wholly inside the other by testing one sample vertex per
        /// Brep. The sample defaults to vertex 0. When useCurves is set and curves is non-null, it
        /// becomes the first vertex farther than SnapTolerance from every curve, so the sample is
        /// not a point lying on a curve. SecondInsideFirst is checked before FirstInsideSecond.
        /// None is returned when the bounds do not touch or when neither test holds.
        /// </summary>
        private static Eyeshot.Entities.BooleanShortcut ClassifyOverlap(Eyeshot.Entities.Brep first, Eyeshot.Entities.Brep second, bool useCurves, System.Collections.Generic.List<Eyeshot.Entities.Curve> curves) {
            int firstIndex, secondIndex;
            devDept.Geometry.Point3D firstPoint = (devDept.Geometry.Point3D)first.Vertices[0].Clone();
            devDept.Geometry.Point3D secondPoint = (devDept.Geometry.Point3D)second.Vertices[0].Clone();
            bool firstOnCurves = false;
            bool secondOnCurves = false;
            bool free, overlap;

            if (curves != null & useCurves) {
                // firstIndex stays -1 when every vertex of first lies within SnapTolerance of some
                // curve; firstPoint then keeps its copy of vertex 0.
                firstIndex = -1;
                for (int i = 0; i < first.Vertices.Length; i++) {
                    free = true;
                    foreach (Eyeshot.Entities.Curve curve in curves) {
                        double t;
                        curve.ClosestPointTo(first.Vertices[i], out t);
                        devDept.Geometry.Point3D closest = curve.PointAt(t);
                        // The vertex is measured against its closest point on the curve. A single
                        // curve within SnapTolerance disqualifies the vertex, and the inner break
                        // skips the remaining curves.
                        if (devDept.Geometry.Point3D.Distance(first.Vertices[i], closest) < devDept.Geometry.Utility.SnapTolerance) {
                            free = false;
                            break;
                        }
                    }
                    if (free) {
                        firstPoint = (devDept.Geometry.Point3D)first.Vertices[i].Clone();
                        firstIndex = i;
                        break;
                    }
                }

                secondIndex = -1;
                // Same search for second, tracked separately through secondIndex and secondPoint.
                for (int i = 0; i < second.Vertices.Length; i++) {
                    free = true;
                    foreach (Eyeshot.Entities.Curve curve in curves) {
                        double t;
                        curve.ClosestPointTo(second.Vertices[i], out t);
                        devDept.Geometry.Point3D closest = curve.PointAt(t);
                        if (devDept.Geometry.Point3D.Distance(second.Vertices[i], closest) < devDept.Geometry.Utility.SnapTolerance) {
                            free = false;
                            break;
                        }
                    }
                    if (free) {
                        secondPoint = (devDept.Geometry.Point3D)second.Vertices[i].Clone();
                        secondIndex = i;
                        break;
                    }
                }

                // A Brep with no free vertex has every vertex on the curves. It counts as inside
                // the other Brep without a point test, but only if the other Brep has a free
                // vertex. Example: firstIndex 3 and secondIndex -1 set secondOnCurves, which gives
                // SecondInsideFirst once the bounds overlap. If both are -1, neither flag is set
                // and vertex 0 of each Brep is tested.
                if (secondIndex == -1 && firstIndex >= 0) {
                    secondOnCurves = true;
                } else if (firstIndex == -1 && secondIndex >= 0) {
                    firstOnCurves = true;
                }
            }

            // Convex hulls are used only when both Breps have one. Otherwise axis-aligned boxes
            // built from the NURBS control points are compared; these enclose the surfaces but can
            // be larger than them.
            if (first.ConvexHull != null && second.ConvexHull != null) {
                overlap = devDept.Geometry.UtilityEx.DoOverlapOrTouch(first.ConvexHull, second.ConvexHull);
            } else {
                devDept.Geometry.Point3D firstMin, firstMax;
                first.GetBoundingBox(out firstMin, out firstMax, true);
                devDept.Geometry.Point3D secondMin, secondMax;
                second.GetBoundingBox(out secondMin, out secondMax, true);
                overlap = devDept.Geometry.Utility.DoOverlapOrTouch(firstMin, firstMax, secondMin, secondMax);
            }

            // Without overlapping or touching bounds neither Brep can contain the other, so the
            // point tests are skipped.
            if (overlap) {
                // Only a status of Inside counts; a point reported on the boundary or outside
                // falls through to the next test. If both tests would pass, SecondInsideFirst
                // wins.
                if (secondOnCurves || first.IsPointInside(secondPoint, true) == devDept.Geometry.pointStatusType.Inside) {
                    return Eyeshot.Entities.BooleanShortcut.SecondInsideFirst;
                }
                if (firstOnCurves || second.IsPointInside(firstPoint, true) == devDept.Geometry.pointStatusType.Inside) {
                    return Eyeshot.Entities.BooleanShortcut.FirstInsideSecond;
                }
            }
            return Eyeshot.Entities.BooleanShortcut.None;
        }

        /// <summary>
        /// Reports whether any outer-loop edge of face, which belongs to first, matches an
        /// inner-loop edge of a linked face in second with a CompareCurves result of 0 at tolerance
        /// 1. Loop 0 is taken as the outer loop and loops from index 1 onward as holes. The break
        /// leaves only the innermost scan. found stays true once set, so the remaining pairs are
        /// still compared before the method returns.
        /// </summary>
        private static bool HasCoincidentNeighborEdges(Eyeshot.Entities.Brep first, Eyeshot.Entities.Brep second, Eyeshot.Entities.Brep.Face face) {
            if (face.adjacentFaces == null) {
                return false;
            }
            bool found = false;
            foreach (Brep.OrientedEdge segment in face.Loops[0].Segments) {
                // The curve is oriented by the segment's sense, while the other side uses forward
                // segments. The reversal flag that CompareCurves returns is ignored by the test.
                Eyeshot.Entities.ICurve curve = segment.GetOrientedCurve(first.Edges);
                for (int i = 0; i < face.adjacentFaces.Count; i++) {
                    Brep.Face other = second.Faces[face.adjacentFaces[i]];
                    for (int j = 1; j < other.Loops.Length; j++) {
                        foreach (Brep.OrientedEdge otherSegment in other.Loops[j].GetForwardSegments()) {
                            bool reversed;
                            if (devDept.Geometry.Utility.CompareCurves(second.Edges[otherSegment.CurveIndex].Curve, curve, out reversed, 1d) == 0) {
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// The roles are swapped compared with HasCoincidentNeighborEdges: the inner loops of face
        /// are compared with the outer loops of its linked faces in second, and the method returns
        /// on the first match. A pair matches when CompareCurves gives 0. Two closed Circle edges
        /// also match when their centers coincide, their axes are parallel within 1e-06, and their
        /// radii differ by less than 1e-06 of the smaller circumference.
        /// </summary>
        private static bool HasCoincidentCircles(Eyeshot.Entities.Brep first, Eyeshot.Entities.Brep second, Eyeshot.Entities.Brep.Face face) {
            if (face.adjacentFaces == null) {
                return false;
            }
            // A face with only an outer loop has no hole to compare.
            if (face.Loops.Length < 2) {
                return false;
            }
            for (int i = 1; i < face.Loops.Length; i++) {
                foreach (Brep.OrientedEdge segment in face.Loops[i].Segments) {
                    Eyeshot.Entities.ICurve curve = segment.GetOrientedCurve(first.Edges);
                    for (int j = 0; j < face.adjacentFaces.Count; j++) {
                        foreach (Brep.OrientedEdge other in second.Faces[face.adjacentFaces[j]].Loops[0].GetForwardSegments()) {
                            bool reversed;
                            if (devDept.Geometry.Utility.CompareCurves(second.Edges[other.CurveIndex].Curve, curve, out reversed, 1d) == 0) {
                                return true;
                            }
                            // This test runs only after CompareCurves has rejected the pair. Both
                            // curves must be closed Circle instances; other closed curves are
                            // skipped.
                            if (curve.IsClosed) {
                                Eyeshot.Entities.Circle circle = curve as Eyeshot.Entities.Circle;
                                if (circle != null && second.Edges[other.CurveIndex].Curve.IsClosed) {
                                    Eyeshot.Entities.Circle otherCircle = second.Edges[other.CurveIndex].Curve as Eyeshot.Entities.Circle;
                                    if (otherCircle != null) {
                                        // Example: radii 10 and 10.00005 give circumferences near
                                        // 62.832, so radiusTolerance is about 6.28e-05. The radius
                                        // difference of 5e-05 passes. minLength also scales the
                                        // center coincidence test.
                                        double minLength = System.Math.Min(circle.Length(), otherCircle.Length());
                                        double radiusTolerance = 1e-06 * System.Math.Min(circle.Length(), otherCircle.Length());
                                        devDept.Geometry.Vector3D offset;
                                        double distance;
                                        if (devDept.Geometry.Utility.PointCoincidence(circle.Center.AsVector, otherCircle.Center.AsVector, minLength, out offset, out distance, 1e-10) &&
                                            devDept.Geometry.Vector3D.AreParallel(circle.Plane.AxisZ, otherCircle.Plane.AxisZ, 1e-06) &&
                                            System.Math.Abs(circle.Radius - otherCircle.Radius) < radiusTolerance) {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks that the trim curves pair up by overlap. Every curve must be fully coincident
        /// with a later curve, or be covered by the matches of an earlier one. Each unused curve i
        /// is compared with every later curve using ComputeOverlap at tolerance 1. Coincident and
        /// PartialOverlap both mark the pair as used, but at least one Coincident partner is
        /// required or the method fails. chains receives only the NURBS form of each starting
        /// curve, not its partners. The method returns true only when every flag in used is set.
        /// </summary>
        private static bool TryChainCurves(Eyeshot.Entities.ICurve[] trimCurves, out System.Collections.Generic.List<Eyeshot.Entities.Curve> chains) {
            Eyeshot.Entities.Curve current;
            bool[] used = new bool[trimCurves.Length];
            chains = new System.Collections.Generic.List<Eyeshot.Entities.Curve>();
            // Fewer than two curves cannot pair. chains is still returned as an empty list, not
            // null.
            if (trimCurves.Length < 2) {
                return false;
            }
            // The bound is Length - 1, so the last curve can only be marked by an earlier match.
            // Example with A, B and C: if A is coincident with B and C partially overlaps A,
            // matches is {0, 1, 2}, every flag is set, and the result is true. If nothing overlaps
            // C, used[2] stays false and the result is false.
            for (int i = 0; i < trimCurves.Length - 1; i++) {
                if (!used[i]) {
                    current = ((Eyeshot.Entities.TrimCurve)trimCurves[i]).Edge.GetNurbsForm();
                    bool coincident = false;
                    System.Collections.Generic.HashSet<int> matches = new System.Collections.Generic.HashSet<int>();
                    // j also visits curves that are already used, so one curve can be matched by
                    // several starting curves.
                    for (int j = i + 1; j < trimCurves.Length; j++) {
                        Eyeshot.Entities.Curve other = ((Eyeshot.Entities.TrimCurve)trimCurves[j]).Edge.GetNurbsForm();
                        devDept.Geometry.Point3D overlapStart, overlapEnd;
                        bool sameSense;
                        Eyeshot.Entities.Curve.CoincidenceResult result = Eyeshot.Entities.Curve.ComputeOverlap(current, other, out overlapStart, out overlapEnd, out sameSense, 1d);
                        if (result == Eyeshot.Entities.Curve.CoincidenceResult.Coincident || result == Eyeshot.Entities.Curve.CoincidenceResult.PartialOverlap) {
                            matches.Add(i);
                            matches.Add(j);
                            if (result == Eyeshot.Entities.Curve.CoincidenceResult.Coincident) {
                                coincident = true;
                            }
                        }
                    }
                    // A starting curve that only partially overlaps others, or overlaps none, ends
                    // the method with false; chains keeps the curves collected so far.
                    if (!coincident) {
                        return false;
                    }
                    // A new starting curve that crosses an existing chain, tested with
                    // IntersectWith at tolerance 0, must meet it end to end. The shared end points
                    // must lie within distance 1, and the tangents there must pass AreParallel.
                    // Any other crossing returns false.
                    if (chains.Count > 0) {
                        foreach (Eyeshot.Entities.Curve chain in chains) {
                            if (chain.IntersectWith((Eyeshot.Entities.ICurve)current, 0d, true).Length != 0) {
                                bool joined =
                                    (devDept.Geometry.Point3D.AreEqual(current.StartPoint, chain.StartPoint, 1d) && devDept.Geometry.Vector3D.AreParallel(current.StartTangent, chain.StartTangent)) ||
                                    (devDept.Geometry.Point3D.AreEqual(current.StartPoint, chain.EndPoint, 1d) && devDept.Geometry.Vector3D.AreParallel(current.StartTangent, chain.EndTangent)) ||
                                    (devDept.Geometry.Point3D.AreEqual(current.EndPoint, chain.StartPoint, 1d) && devDept.Geometry.Vector3D.AreParallel(current.EndTangent, chain.StartTangent)) ||
                                    (devDept.Geometry.Point3D.AreEqual(current.EndPoint, chain.EndPoint, 1d) && devDept.Geometry.Vector3D.AreParallel(current.EndTangent, chain.EndTangent));
                                if (!joined) {
                                    return false;
                                }
                            }
                        }
                    }
                    // The set includes i itself, which is added together with each partner.
                    foreach (int index in matches) {
                        used[index] = true;
                    }
                    chains.Add(current);
                }
            }
            return System.Array.TrueForAll(used, flag => flag);
        }

        /// <summary>
        /// Looks in second for a face that duplicates face of first. Every edge of face must be
        /// Coincident or Unaffected. A candidate must be a linked face whose relation is neither
        /// Opposite nor CoincidentOpposite, with the same loop count and outer-loop segment count.
        /// It must also have an outer-loop edge that matches the first outer-loop edge of face. Any
        /// CompareCurves result other than -1 is accepted here, which is looser than the == 0 tests
        /// in the Has methods. Rely on adjacent only when the method returns true; after a false
        /// result it may hold the last candidate examined.
        /// </summary>
        private static bool FindAdjacentFace(Eyeshot.Entities.Brep first, Eyeshot.Entities.Brep second, Eyeshot.Entities.Brep.Face face, double tolerance, out Eyeshot.Entities.Brep.Face adjacent) {
            adjacent = null;
            for (int i = 0; i < face.Loops.Length; i++) {
                Brep.Loop loop = face.Loops[i];
                for (int j = 0; j < loop.Segments.Length; j++) {
                    Brep.Edge edge = first.Edges[loop.Segments[j].CurveIndex];
                    // A single edge of any other kind, such as Split or OnBoundary, rules the face
                    // out before any link is read.
                    if (edge.Kind != Brep.EdgeKind.Coincident && edge.Kind != Brep.EdgeKind.Unaffected) {
                        return false;
                    }
                }
            }
            // This one edge is the only curve compared against candidates. Matching loop and
            // segment counts form the rest of the test.
            Brep.Edge firstEdge = first.Edges[face.Loops[0].Segments[0].CurveIndex];
            // Past the edge check, face.adjacentFaces must be non-null.
            int[] linked = face.adjacentFaces.ToArray();
            bool found = false;
            for (int i = 0; i < linked.Length; i++) {
                // continuityList is read by the same index as adjacentFaces; the link methods below
                // keep the two lists aligned.
                if (face.continuityList[i] != Brep.Face.FaceRelation.Opposite && face.continuityList[i] != Brep.Face.FaceRelation.CoincidentOpposite) {
                    adjacent = second.Faces[linked[i]];
                    // Example: a face with 2 loops and 4 outer segments only tests linked faces
                    // that also have 2 loops and 4 outer segments.
                    if (adjacent.Loops.Length == face.Loops.Length && adjacent.Loops[0].Segments.Length == face.Loops[0].Segments.Length) {
                        for (int j = 0; j < adjacent.Loops[0].Segments.Length; j++) {
                            Brep.Edge otherEdge = second.Edges[adjacent.Loops[0].Segments[j].CurveIndex];
                            bool reversed;
                            found = devDept.Geometry.Utility.CompareCurves(firstEdge.Curve, otherEdge.Curve, out reversed, 1d) != -1;
                            if (found) {
                                break;
                            }
                        }
                        if (found) {
                            break;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Links every face pair whose coincidence test succeeds, recording the indices on both
        /// sides. Each adjacentFaces entry is paired with its relation at the same position in
        /// continuityList. Only faces of second are marked IsBooleanResult. Returns the number of
        /// linked pairs.
        /// </summary>
        private static int LinkIntersectingFaces(Eyeshot.Entities.Brep first, Eyeshot.Entities.Brep second, bool checkOrientation) {
            int count = 0;
            for (int i = 0; i < first.Faces.Length; i++) {
                for (int j = 0; j < second.Faces.Length; j++) {
                    Brep.Face.FaceRelation relation;
                    // TryGetCoincidentType decides both whether the pair links and what its
                    // relation is; checkOrientation is passed straight through. Entries are
                    // appended without looking for an existing entry with the same index.
                    if (first.Faces[i].TryGetCoincidentType(second.Faces[j], out relation, checkOrientation)) {
                        // A null adjacentFaces means the face has no links yet. continuityList is
                        // created in the same step, so neither list exists without the other.
                        if (first.Faces[i].adjacentFaces == null) {
                            first.Faces[i].adjacentFaces = new System.Collections.Generic.List<int>() { j };
                            first.Faces[i].continuityList = new System.Collections.Generic.List<Brep.Face.FaceRelation>() { relation };
                        } else {
                            first.Faces[i].adjacentFaces.Add(j);
                            first.Faces[i].continuityList.Add(relation);
                        }
                        // The same relation value is stored on both faces; it is not mirrored for
                        // the second side.
                        if (second.Faces[j].adjacentFaces == null) {
                            second.Faces[j].adjacentFaces = new System.Collections.Generic.List<int>() { i };
                            second.Faces[j].continuityList = new System.Collections.Generic.List<Brep.Face.FaceRelation>() { relation };
                        } else {
                            second.Faces[j].adjacentFaces.Add(i);
                            second.Faces[j].continuityList.Add(relation);
                        }
                        second.Faces[j].IsBooleanResult = true;
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Links faces using GetCoincidenceType. Every pair whose relation is not None is linked on
        /// both faces, as in LinkIntersectingFaces, except pairs already listed in the first face's
        /// adjacentFaces, such as links made by an earlier pass. Returns the number of new links.
        /// coincidentCount counts the links whose relation is Coincident or CoincidentOpposite, so
        /// it never exceeds the return value.
        /// </summary>
        private static int LinkFacesWithTypes(Eyeshot.Entities.Brep first, Eyeshot.Entities.Brep second, out int coincidentCount, bool checkOrientation) {
            int count = 0;
            coincidentCount = 0;
            for (int i = 0; i < first.Faces.Length; i++) {
                for (int j = 0; j < second.Faces.Length; j++) {
                    // The relation is computed for every pair, including pairs that the check
                    // below then skips.
                    Brep.Face.FaceRelation relation = first.Faces[i].GetCoincidenceType(second.Faces[j]);
                    // Only the first face's list is searched for j; the second face's list is
                    // appended to without a search.
                    if (first.Faces[i].adjacentFaces == null || !first.Faces[i].adjacentFaces.Contains(j)) {
                        if (relation != Brep.Face.FaceRelation.None) {
                            if (first.Faces[i].adjacentFaces == null) {
                                first.Faces[i].adjacentFaces = new System.Collections.Generic.List<int>() { j };
                                first.Faces[i].continuityList = new System.Collections.Generic.List<Brep.Face.FaceRelation>() { relation };
                            } else {
                                first.Faces[i].adjacentFaces.Add(j);
                                first.Faces[i].continuityList.Add(relation);
                            }
                            if (second.Faces[j].adjacentFaces == null) {
                                second.Faces[j].adjacentFaces = new System.Collections.Generic.List<int>() { i };
                                second.Faces[j].continuityList = new System.Collections.Generic.List<Brep.Face.FaceRelation>() { relation };
                            } else {
                                second.Faces[j].adjacentFaces.Add(i);
                                second.Faces[j].continuityList.Add(relation);
                            }
                            second.Faces[j].IsBooleanResult = true;
                            count++;
                            if (relation == Brep.Face.FaceRelation.Coincident || relation == Brep.Face.FaceRelation.CoincidentOpposite) {
                                coincidentCount = coincidentCount + 1;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Computes one axis-aligned box over all faces from the control-point boxes of their NURBS
        /// forms; these boxes contain the surfaces but can be larger than them. EnsureNurbs runs
        /// first so that nurbsSurface exists. Each surface's localMin and localMax are overwritten
        /// as a side effect. If any face has no parametric surfaces, both outputs are null and the
        /// scan stops at that face.
        /// </summary>
        private void GetBoundingBox(out devDept.Geometry.Point3D min, out devDept.Geometry.Point3D max, bool useControlPoints) {
            System.Collections.Generic.List<devDept.Geometry.Point3D> corners = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
            foreach (Brep.Face face in Faces) {
                if (face.Parametric == null) {
                    min = max = null;
                    return;
                }
                foreach (Eyeshot.Entities.Surface surface in face.Parametric) {
                    surface.EnsureNurbs();
                    surface.nurbsSurface.ControlBoundingBox(out surface.nurbsSurface.localMin, out surface.nurbsSurface.localMax);
                    corners.Add(surface.nurbsSurface.localMin);
                    corners.Add(surface.nurbsSurface.localMax);
                }
            }
            devDept.Geometry.Utility.ComputeBoundingBox(corners.ToArray(), out min, out max);
        }

        /// <summary>
        /// Places vertex against edge. It first snaps to an entry of newVertices within
        /// min(mergeTolerance, tolerance) and reports that entry through newIndex, then projects
        /// the point onto the edge curve. There are three outcomes. If the point is off the curve,
        /// the method returns -1. If it lies strictly between the ends, the edge is marked Split, t
        /// is recorded under edgeIndex in splitParameters, and the method returns -1. If it lies at
        /// an end, the method returns that end's original vertex index, and vertexMap maps it to
        /// its entry in newVertices. Snapping happens first, so either -1 outcome may leave
        /// newIndex set; only the split outcome records a parameter.
        /// </summary>
        private int AddVertexOnCurve(Eyeshot.Entities.Brep.Edge edge, Eyeshot.Entities.Brep.Vertex vertex, System.Collections.Generic.List<devDept.Geometry.Point3D> newVertices, System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<double, int>> splitParameters, int edgeIndex, System.Collections.Generic.Dictionary<int, int> vertexMap, out int newIndex, bool keepFaces, double tolerance) {
            double t = 0d;
            System.Collections.Generic.Dictionary<double, int> parameters;
            // The smaller tolerance governs snapping, the on-curve test and both end tests.
            // Example: mergeTolerance 1e-3 and tolerance 1e-6 give 1e-6.
            double distanceTolerance = System.Math.Min(mergeTolerance, tolerance);
            newIndex = -1;
            for (int i = 0; i < newVertices.Count; i++) {
                if (devDept.Geometry.Point3D.Distance(newVertices[i], vertex) < distanceTolerance) {
                    newIndex = i;
                    // From here on the method works with the snapped point, so nearby inputs
                    // resolve to one shared entry. Entries of newVertices are cast to Brep.Vertex
                    // here.
                    vertex = (Brep.Vertex)newVertices[newIndex];
                    break;
                }
            }
            // Example: for an edge from (0,0,0) to (10,0,0), the vertex (4,0,0) lies on the curve
            // and away from both ends, so its t is recorded as a split. The vertex (10,0,0)
            // instead takes the atHigh branch and returns EndPointIndex.
            edge.Curve.ClosestPointTo(vertex, out t);
            devDept.Geometry.Point3D onCurve = edge.Curve.PointAt(t);
            if (devDept.Geometry.Point3D.Distance(vertex, onCurve) > distanceTolerance) {
                return -1;
            }
            devDept.Geometry.Interval domain = edge.Curve.Domain;
            // Ends are judged by point distance, not by parameter distance. On a closed edge whose
            // start and end coincide both flags can be set, and the start branch wins.
            bool atLow = devDept.Geometry.Point3D.Distance(onCurve, edge.Curve.StartPoint) < distanceTolerance;
            bool atHigh = devDept.Geometry.Point3D.Distance(onCurve, edge.Curve.EndPoint) < distanceTolerance;
            // The end parameters are compared by the distance of their curve points within
            // distanceTolerance. Only a parameter inside the domain and distinct from both ends
            // splits the edge.
            if (domain.Includes(t, true) &&
                !atLow &&
                !atHigh) {
                if (newIndex == -1) {
                    newIndex = newVertices.Count;
                    newVertices.Add(vertex);
                }
                edge.Kind = Brep.EdgeKind.Split;
                // Setting keepFaces leaves the bounding faces unflagged. Parents[0] must exist; a
                // second parent is flagged only when the edge has one.
                if (!keepFaces) {
                    faceArray[edge.Parents[0]].isFlagged = true;
                    if (edge.Parents.Length > 1) {
                        faceArray[edge.Parents[1]].isFlagged = true;
                    }
                }
                if (!splitParameters.TryGetValue(edgeIndex, out parameters)) {
                    parameters = new System.Collections.Generic.Dictionary<double, int>();
                    splitParameters.Add(edgeIndex, parameters);
                }
                // A parameter that is already recorded keeps its first vertex index, so each exact
                // t value maps to one vertex.
                if (!parameters.ContainsKey(t)) {
                    parameters.Add(t, newIndex);
                }
                return -1;
            }
            // When no existing entry was snapped to, a copy of the edge's start vertex with
            // Parents cleared becomes the new entry. vertexMap keeps its first mapping, so later
            // calls for the same original vertex do not redirect it.
            if (atLow) {
                ((Brep.Vertex)Vertices[edge.StartPointIndex]).Visited = true;
                if (newIndex == -1) {
                    newIndex = newVertices.Count;
                    Brep.Vertex copy = (Brep.Vertex)Vertices[edge.StartPointIndex].Clone();
                    copy.Parents = null;
                    newVertices.Add(copy);
                }
                if (!vertexMap.ContainsKey(edge.StartPointIndex)) {
                    vertexMap.Add(edge.StartPointIndex, newIndex);
                }
                return edge.StartPointIndex;
            }
            // Same handling as for the start vertex, applied to the end vertex.
            if (atHigh) {
                ((Brep.Vertex)Vertices[edge.EndPointIndex]).Visited = true;
                if (newIndex == -1) {
                    newIndex = newVertices.Count;
                    Brep.Vertex copy = (Brep.Vertex)Vertices[edge.EndPointIndex].Clone();
                    copy.Parents = null;
                    newVertices.Add(copy);
                }
                if (!vertexMap.ContainsKey(edge.EndPointIndex)) {
                    vertexMap.Add(edge.EndPointIndex, newIndex);
                }
                return edge.EndPointIndex;
            }
            // Reached when the projection lies close to the curve but t falls outside the domain
            // and away from both ends.
            return -1;
        }

        /// <summary>
        /// Rebuilds the loops of face faceIndex after a split. Each parametric surface is split by
        /// PrepareSurfaceSplit using the curves stored for the face in faceCurves. Each piece's
        /// trim contours are then translated into loops of OrientedEdge. Returns an empty array
        /// when the split removes the face. Returns null on any failure: a failed split, an
        /// unmatched long trim curve, a neighbor face that fails, or a failing AppendTrimmedEdge.
        /// surfaces and result are reassigned for each parametric surface, so they describe the
        /// last one processed.
        /// </summary>
        internal Eyeshot.Entities.Brep.Loop[][] BuildTrimLoops(int faceIndex, int otherFaceIndex, System.Collections.Generic.List<Eyeshot.Entities.Brep.Edge> splitEdges, System.Collections.Generic.List<Eyeshot.Entities.Brep.Edge> intersectionEdges, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> edgeSplits, System.Collections.Generic.Dictionary<int, int> edgeMap, System.Collections.Generic.Dictionary<int, int> vertexMap, System.Collections.Generic.List<devDept.Geometry.Point3D> newVertices, System.Collections.Generic.List<Eyeshot.Entities.Brep.Face> newFaces, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Eyeshot.Entities.ICurve>> faceCurves, out Eyeshot.Entities.Surface[] surfaces, bool keepFaces) {
            Brep.Loop[][] result = new Brep.Loop[0][];
            surfaces = new Eyeshot.Entities.Surface[0];
            System.Collections.Generic.List<Eyeshot.Entities.ICurve> curves;
            // curves stays null when the face has no entry; PrepareSurfaceSplit then keeps the
            // surface as a single piece.
            faceCurves.TryGetValue(faceIndex, out curves);
            Brep.Face face = Faces[faceIndex];
            for (int u = 0; u < face.Parametric.Length; u++) {
                double splitTolerance;
                System.Collections.Generic.List<Eyeshot.Entities.Surface> pieces;
                // Statuses 0 and 1 both continue. Status -1 (face removed) and status -2 (split
                // failed) end the call at once, with different results.
                int status = PrepareSurfaceSplit(face.Parametric[u], curves, edgeMap, out splitTolerance, out pieces);
                if (status == -1) {
                    return new Brep.Loop[0][];
                }
                if (status == -2) {
                    return null;
                }
                surfaces = pieces.ToArray();
                result = new Brep.Loop[pieces.Count][];
                for (int p = 0; p < pieces.Count; p++) {
                    Eyeshot.Entities.Region region = pieces[p].Trimming;
                    System.Collections.Generic.List<Brep.Loop> loops = new System.Collections.Generic.List<Brep.Loop>(region.ContourList.Count);
                    for (int q = 0; q < region.ContourList.Count; q++) {
                        Eyeshot.Entities.ICurve[] trimCurves = region.ContourList[q].GetIndividualCurves();
                        System.Collections.Generic.List<Brep.OrientedEdge> segments = new System.Collections.Generic.List<Brep.OrientedEdge>(trimCurves.Length);
                        int loopIndex = 0;
                        int curveIndex = 0;
                        // Two cursors drive the walk: curveIndex over this contour's trim curves,
                        // and loopIndex over the face's original loops, searched one loop at a
                        // time for the segment that carries the trim's edge. A match moves to the
                        // next curve and restarts at loop 0. A miss tries the next loop. Once
                        // every loop has missed, the while ends and the remaining curves of the
                        // contour are not converted.
                        while (curveIndex < trimCurves.Length && loopIndex < face.Loops.Length) {
                            bool matched = false;
                            Brep.OrientedEdge[] loopSegments = face.Loops[loopIndex].Segments;
                            Eyeshot.Entities.TrimCurve trim = (Eyeshot.Entities.TrimCurve)trimCurves[curveIndex];
                            int edgeIndex = ((Eyeshot.Entities.ICurve)trim).EdgeIndex;
                            // A trim with no edge index is tolerated only as a degenerate piece no
                            // longer than mergeTolerance; such a piece is dropped.
                            if (edgeIndex == -1) {
                                if (trim.Edge.Length() > mergeTolerance) {
                                    return null;
                                }
                                curveIndex++;
                                loopIndex = 0;
                            } else {
                                // For intersection trims, EdgeIndex points into intersectionEdges
                                // rather than Edges. The sense is found at two thirds of the
                                // trim's domain; for example, domain [0, 3] gives t = 2. The point
                                // is projected onto the intersection curve, and the segment is
                                // forward only when the tangents there point the same way.
                                // Clearing the flag makes any later walk treat this trim as an
                                // ordinary edge trim.
                                if (trim.FromBooleanIntersection) {
                                    double t = trim.Edge.Domain.Low + trim.Edge.Domain.Length / 3d * 2d;
                                    double projected;
                                    intersectionEdges[edgeIndex].Curve.Project(trim.Edge.PointAt(t), out projected);
                                    bool sense = devDept.Geometry.Vector3D.AreCoincident(trim.Edge.TangentAt(t), intersectionEdges[edgeIndex].Curve.TangentAt(projected));
                                    matched = true;
                                    segments.Add(new Brep.OrientedEdge(edgeIndex, sense));
                                    trim.FromBooleanIntersection = false;
                                } else {
                                    for (int s = 0; s < loopSegments.Length; s++) {
                                        if (loopSegments[s].CurveIndex == edgeIndex) {
                                            Brep.OrientedEdge segment = loopSegments[s];
                                            matched = true;
                                            Brep.Edge edge = Edges[segment.CurveIndex];
                                            // An untouched edge shared with another face pulls
                                            // that neighbor into newFaces through AddOrientedFace.
                                            // The neighbor is whichever parent is not faceIndex.
                                            if (edge.Kind == Brep.EdgeKind.Unaffected || edge.Kind == Brep.EdgeKind.None) {
                                                if (edge.Parents.Length > 1) {
                                                    int neighbor = edge.Parents[0] == faceIndex ? edge.Parents[1] : edge.Parents[0];
                                                    if (!AddOrientedFace(neighbor, newFaces, faceCurves, true, newVertices, vertexMap, intersectionEdges, edgeMap, keepFaces)) {
                                                        return null;
                                                    }
                                                }
                                            }
                                            System.Collections.Generic.List<int> splits;
                                            edgeSplits.TryGetValue(edgeIndex, out splits);
                                            // A result of 1 makes the walk re-read the contour's
                                            // curves, -1 ends the call with null, and any other
                                            // value counts as a plain append. q and curveIndex
                                            // tell the method where in the contour it is working.
                                            int appended = AppendTrimmedEdge(segment, edgeIndex, splitEdges, intersectionEdges, splits, edgeMap, newVertices, vertexMap, pieces[p], segments, q, curveIndex);
                                            if (appended == 1) {
                                                // The contour may now hold different curves, so the
                                                // array is fetched again; curveIndex still advances
                                                // past the current curve.
                                                trimCurves = region.ContourList[q].GetIndividualCurves();
                                                break;
                                            }
                                            if (appended != -1) {
                                                break;
                                            }
                                            return null;
                                        }
                                    }
                                }
                                if (matched) {
                                    curveIndex++;
                                    loopIndex = 0;
                                } else {
                                    loopIndex++;
                                }
                            }
                        }
                        // A contour that produced no segments adds no loop, so a piece can end up
                        // with fewer loops than its region has contours.
                        if (segments.Count > 0) {
                            loops.Add(new Brep.Loop(segments.ToArray(), true));
                        }
                        result[p] = loops.ToArray();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Splits one surface by curves in a reparametrized copy, then maps the pieces back.
        /// Returns 1 when no split is needed, because there are no curves or every considered curve
        /// lies on the surface contour. Returns -1 when no split is needed but some curve was
        /// reported outside. Returns -2 when SplitByCurves fails, and 0 after a successful split.
        /// pieces then holds the split pieces followed by the normalized surface, each restored
        /// onto a clone of the source. A curve found on the contour marks the matching boundary
        /// edge as OnBoundary and shared, and records the mapping in edgeMap.
        /// </summary>
        private int PrepareSurfaceSplit(Eyeshot.Entities.Surface surface, System.Collections.Generic.List<Eyeshot.Entities.ICurve> curves, System.Collections.Generic.Dictionary<int, int> edgeMap, out double tolerance, out System.Collections.Generic.List<Eyeshot.Entities.Surface> pieces) {
            Eyeshot.Entities.Surface.ReparamState state = default(Eyeshot.Entities.Surface.ReparamState);
            state.source = surface;
            Eyeshot.Entities.Surface.Reparametrize(state.source, out state.domainU, out state.domainV, out state.normalized);
            // The returned tolerance is 1e-05 of the control-box diagonal of the normalized
            // surface. Example: a diagonal of 200 gives 0.002.
            tolerance = state.normalized.GetControlBoxSize().Diagonal * 1e-05;
            pieces = new System.Collections.Generic.List<Eyeshot.Entities.Surface>();
            int result = 0;
            System.Collections.Generic.List<Eyeshot.Entities.ICurve> remaining = new System.Collections.Generic.List<Eyeshot.Entities.ICurve>();
            if (curves != null) {
                bool removesFace = false;
                bool hasRegular = false;
                // Auxiliary curves count only when the face has no regular curves. With at least
                // one regular curve, the test below skips every auxiliary curve.
                for (int i = 0; i < curves.Count; i++) {
                    if (!((Eyeshot.Entities.TrimCurve)curves[i]).isAuxiliary) {
                        hasRegular = true;
                        break;
                    }
                }
                for (int i = 0; i < curves.Count; i++) {
                    if (!(((Eyeshot.Entities.TrimCurve)curves[i]).isAuxiliary & hasRegular)) {
                        bool outside;
                        int boundaryEdge;
                        if (state.normalized.IsCurveOnContour(curves[i], out outside, out boundaryEdge, false, false)) {
                            // The boundary edge is tied to the curve's edge only when both indices
                            // exist. The first mapping recorded for a boundary edge is kept.
                            if (boundaryEdge != -1 && curves[i].EdgeIndex != -1) {
                                edgeItems[boundaryEdge].Kind = Brep.EdgeKind.OnBoundary;
                                edgeItems[boundaryEdge].isShared = true;
                                if (!edgeMap.ContainsKey(boundaryEdge)) {
                                    edgeMap.Add(boundaryEdge, curves[i].EdgeIndex);
                                }
                            }
                        } else {
                            remaining.Add(curves[i]);
                        }
                        // outside is read for every considered curve, including curves found on
                        // the contour.
                        if (outside) {
                            removesFace = true;
                        }
                    }
                }
                // Nothing is left to split by. The status is -1 when any curve lay outside and 1
                // otherwise; in both cases pieces receives only the normalized surface.
                if (remaining.Count == 0) {
                    if (removesFace) {
                        result = -1;
                    } else {
                        result = 1;
                    }
                } else {
                    // Before splitting, every trim of the existing contours must have an edge
                    // index unless it is no longer than mergeTolerance. Otherwise an
                    // EyeshotException is thrown instead of a status being returned.
                    for (int i = 0; i < state.normalized.Trimming.ContourList.Count; i++) {
                        foreach (Eyeshot.Entities.TrimCurve trim in state.normalized.Trimming.ContourList[i].GetIndividualCurves()) {
                            if (trim.EdgeIndex == -1 && trim.Edge.Length() > mergeTolerance) {
                                throw new EyeshotException(StringResources.GetString(923179046));
                            }
                        }
                    }
                    // On failure, -2 is returned before any piece is mapped back to the source
                    // parametrization.
                    if (!state.normalized.SplitByCurves(remaining, false, pieces)) {
                        return -2;
                    }
                }
            } else {
                result = 1;
            }
            // The normalized surface is appended after the pieces that SplitByCurves added.
            pieces.Add(state.normalized);
            for (int i = 0; i < pieces.Count; i++) {
                // Each entry is replaced by a clone of the source surface that takes its trimming
                // from the normalized piece through the stored domains, so callers receive
                // surfaces of the same type as the source.
                Eyeshot.Entities.Surface restored = (Eyeshot.Entities.Surface)state.source.Clone();
                Eyeshot.Entities.Surface.AssignTrimming(restored, state.domainU, state.domainV, state.transposed, pieces[i], state.reversed);
                pieces[i] = restored;
            }
            return result;
        }

        /// <summary>
        /// Splits a Brep into groups of faces connected through shared edges and builds one new
        /// Brep per group, with edges and vertices renumbered from zero. edgeMap and vertexMap
        /// translate old indices to new ones and are not reset between groups. Any exception while
        /// building a component makes the whole call return null. A Brep with a single face yields
        /// one component after one pass.
        /// </summary>
        internal static Eyeshot.Entities.Brep[] SplitIntoComponents(Eyeshot.Entities.Brep brep) {
            System.Collections.Generic.List<Brep> components = new System.Collections.Generic.List<Brep>();
            bool[] visited = new bool[brep.Faces.Length];
            System.Collections.Generic.Dictionary<int, int> edgeMap = new System.Collections.Generic.Dictionary<int, int>(brep.Edges.Length);
            int[] vertexMap = new int[brep.Vertices.Length];
            for (int i = 0; i < brep.Edges.Length; i++) {
                edgeMap.Add(i, -1);
            }
            for (int i = 0; i < vertexMap.Length; i++) {
                vertexMap[i] = -1;
            }
            int start = 0;
            // start is always the lowest unvisited face. Example: faces 0 and 1 share an edge and
            // face 2 does not. The first pass gathers faces 0 and 1, the second gathers face 2,
            // and start then becomes 3, which ends the loop.
            do {
                System.Collections.Generic.List<Brep.Face> faces = new System.Collections.Generic.List<Brep.Face>(brep.Faces.Length);
                System.Collections.Generic.List<Brep.Edge> edges = new System.Collections.Generic.List<Brep.Edge>(brep.Edges.Length);
                System.Collections.Generic.List<Brep.Vertex> vertices = new System.Collections.Generic.List<Brep.Vertex>(brep.Vertices.Length);
                System.Collections.Generic.List<int> queue = new System.Collections.Generic.List<int>(brep.Faces.Length);
                if (!visited[start]) {
                    queue.Add(start);
                    visited[start] = true;
                    // Breadth-first order: after processing, the face at c is removed and c is
                    // decremented, so index 0 is always the next face and faces queued later wait
                    // their turn.
                    for (int c = 0; c < queue.Count; c++) {
                        Brep.Face face = (Brep.Face)brep.Faces[queue[c]].Clone();
                        // Cloning an array is shallow: the component gets its own array holding
                        // the same Surface objects, and trimInfo is shared with the source face.
                        if (brep.Faces[queue[c]].Parametric != null) {
                            face.SetParametric((Eyeshot.Entities.Surface[])brep.Faces[queue[c]].Parametric.Clone());
                            face.trimInfo = brep.Faces[queue[c]].trimInfo;
                        }
                        for (int s = 0; s < face.Loops.Length; s++) {
                            Brep.Loop loop = face.Loops[s];
                            for (int m = 0; m < loop.Segments.Length; m++) {
                                Brep.OrientedEdge segment = loop.Segments[m];
                                // An edge is copied the first time any face of the group reaches
                                // it. Its vertices likewise get new indices on first use, and the
                                // copy's end indices are rewritten to them.
                                if (edgeMap[segment.CurveIndex] == -1) {
                                    edgeMap[segment.CurveIndex] = edges.Count;
                                    Brep.Edge edge = brep.Edges[segment.CurveIndex];
                                    if (vertexMap[edge.StartPointIndex] == -1) {
                                        vertexMap[edge.StartPointIndex] = vertices.Count;
                                        vertices.Add((Brep.Vertex)brep.Vertices[edge.StartPointIndex].Clone());
                                    }
                                    if (vertexMap[edge.EndPointIndex] == -1) {
                                        vertexMap[edge.EndPointIndex] = vertices.Count;
                                        vertices.Add((Brep.Vertex)brep.Vertices[edge.EndPointIndex].Clone());
                                    }
                                    Brep.Edge copy = (Brep.Edge)edge.Clone();
                                    copy.StartPointIndex = vertexMap[edge.StartPointIndex];
                                    copy.EndPointIndex = vertexMap[edge.EndPointIndex];
                                    edges.Add(copy);
                                    // Every unvisited parent face of a newly seen edge joins the
                                    // queue; this is what spreads the group across shared edges.
                                    for (int j = 0; j < edge.Parents.Length; j++) {
                                        if (!visited[edge.Parents[j]]) {
                                            queue.Add(edge.Parents[j]);
                                            visited[edge.Parents[j]] = true;
                                        }
                                    }
                                }
                                // Rewrites the segment in the cloned face's loop to the
                                // component's edge index and keeps its sense. This runs for edges
                                // already seen as well.
                                loop.Segments[m] = new Brep.OrientedEdge(edgeMap[segment.CurveIndex], segment.Sense);
                            }
                        }
                        if (face.Parametric != null) {
                            // Trim curves still carry the old edge indices and are remapped
                            // through the same table.
                            face.RemapTrimEdgeIndices(edgeMap, brep.mergeTolerance, false);
                        }
                        faces.Add(face);
                        // The TranslationID is the face's index within the component, not within
                        // the source Brep.
                        face.Surface.TranslationID = new TranslationIdentifier(faces.Count - 1);
                        queue.RemoveAt(c);
                        c--;
                    }
                }
                devDept.Geometry.Point3D[] newVertices = vertices.ToArray();
                Brep.Edge[] newEdges = edges.ToArray();
                Brep.Face[] newFaces = faces.ToArray();
                Brep.Face[][] groups = new Brep.Face[0][];
                try {
                    // ClearTopologyFlags receives an empty group array. The new Brep takes the
                    // source's RebuildTolerance and, through CopyAttributes, its attributes.
                    ClearTopologyFlags(newVertices, newEdges, newFaces, groups, true);
                    Brep component = new Brep(newVertices, newEdges, newFaces, (Brep.Face[][])null, brep.RebuildTolerance);
                    component.CopyAttributes(brep);
                    components.Add(component);
                } catch (System.Exception) {
                    return null;
                }
                faces.Clear();
                edges.Clear();
                vertices.Clear();
                // Scans for the lowest unvisited face. When the last index is reached without
                // finding one, start becomes Faces.Length.
                for (int k = 0; k < visited.Length; k++) {
                    if (!visited[k]) {
                        start = k;
                        break;
                    }
                    if (k == visited.Length - 1) {
                        start = brep.Faces.Length;
                        break;
                    }
                }
            } while (start < brep.Faces.Length && brep.Faces.Length > 1);
            return components.ToArray();
        }
    }
}
