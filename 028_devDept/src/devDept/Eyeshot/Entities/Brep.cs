/*
 * Computes the union, intersection or difference of two Breps. Both solids are intersected, each
 * pair of intersection curves is kept or dropped for each solid, and the cut faces are rebuilt
 * into new Breps. ApplyBooleanOperation first records tangent and coincident face pairs on both
 * inputs, which changes their faces' tangent lists and Visited flags. It then collects kept trim
 * curves per face and settles the no-intersection cases by containment tests. Finally it passes
 * faces of each solid through aegt, which fills one shared list each of output points, edges and
 * faces. GetSplitVertexIndex records where a vertex splits an edge, and BuildFaceLoops turns a
 * split face's trimming contours into loops of output edges.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Represents a topological Boundary Representation.
    /// See classes <see cref="Face"/>, <see cref="Edge"/>, <see cref="Loop"/>.
    /// </summary>
    public partial class Brep : Entity, IFace, ISelectionModeHost, IFaceSelectable
    {
        /// <summary>
        /// Returns the result solids, an empty array when nothing remains, or null on a failure
        /// path. Failure paths are a duplicate intersection edge, or CollectFacesToSplit or aegt
        /// returning false. The inputs are changed along the way: edge SplitStatus, face Visited,
        /// face tangent lists and the direction of kept trim curves.
        /// </summary>
        internal static Brep[] ApplyBooleanOperation(Brep first, Brep second, booleanOperationType operation, out Point3D[] intersectionPoints, out ICurve[] intersectionCurves)
        {
            // Both outs stay null if the aegz branch below returns before aeiy runs.
            intersectionPoints = null;
            intersectionCurves = null;

            // The reverse flags apply only to kept trim curves. Union reverses those on first,
            // Intersection those on second, Difference both, and any other value neither. Every
            // named operation sets at least one flag, so keepOrientation in the first face pass is
            // false for all three.
            bool reverseFirst;
            bool reverseSecond;
            switch (operation)
            {
                case Brep.booleanOperationType.Union:
                    reverseFirst = true;
                    reverseSecond = false;
                    break;
                case Brep.booleanOperationType.Intersection:
                    reverseFirst = false;
                    reverseSecond = true;
                    break;
                case Brep.booleanOperationType.Difference:
                    reverseFirst = true;
                    reverseSecond = true;
                    break;
                default:
                    reverseFirst = false;
                    reverseSecond = false;
                    break;
            }

            // MatchTangentFaces must run before LinkTangentFaces, because the latter skips pairs
            // already in a face's tangent list. Only the first count gates the aegz attempt; the
            // second count is discarded.
            int tangentCount = MatchTangentFaces(first, second, false);
            LinkTangentFaces(first, second, false);

            Brep[] coincidentResult;
            // When tangent pairs exist and aegz returns true, its out array is the result as it
            // stands, and no intersection curves are computed.
            if (tangentCount > 0 && aegz(first, second, operation, out coincidentResult, false))
            {
                return coincidentResult;
            }

            ICurve[] curvesOnFirst;
            ICurve[] curvesOnSecond;
            // curvesOnFirst[k] and curvesOnSecond[k] are read as one pair in the loop below, and
            // both are cast to TrimCurve.
            aeiy(first, second, out intersectionPoints, out intersectionCurves, out curvesOnFirst, out curvesOnSecond);

            // The smaller rebuild tolerance of the two solids is used: 0.01 and 0.001 give 0.001.
            // The same value serves as edge-matching tolerance and as the tolerance of the result
            // Brep.
            double adjacencyTolerance = Math.Min(first.RebuildTolerance, second.RebuildTolerance);
            double tolerance = adjacencyTolerance;

            // The three output lists are shared by both solids, so an edge made from an
            // intersection curve is one entry referenced by faces of first and of second.
            List<Edge> tmpListA = first.Edges.ToList();
            List<Edge> tmpListB = second.Edges.ToList();
            List<Point3D> tmpListOut = new List<Point3D>();
            List<Edge> tmpListOutEdges = new List<Edge>();
            List<Face> tmpListOutFaces = new List<Face>();

            // vertMap maps a source vertex index to its index in tmpListOut, as
            // GetSplitVertexIndex fills its vertexMap. edgeMap is passed on to aegt and
            // CollectFacesToSplit.
            Dictionary<int, int> vertMapA = new Dictionary<int, int>();
            Dictionary<int, int> vertMapB = new Dictionary<int, int>();
            Dictionary<int, int> edgeMapA = new Dictionary<int, int>();
            Dictionary<int, int> edgeMapB = new Dictionary<int, int>();

            // parMap is keyed by edge index and maps a curve parameter to an output point index,
            // the same shape GetSplitVertexIndex fills in splitParameters.
            Dictionary<int, Dictionary<double, int>> parMapAoB = new Dictionary<int, Dictionary<double, int>>();
            Dictionary<int, Dictionary<double, int>> parMapBoA = new Dictionary<int, Dictionary<double, int>>();

            Dictionary<int, List<int>> vertMapForEachFaceA = new Dictionary<int, List<int>>();
            Dictionary<int, List<int>> vertMapForEachFaceB = new Dictionary<int, List<int>>();

            // Face index to the trim curves kept on that face. Having a key is what marks a face
            // as cut in the face passes below.
            Dictionary<int, List<ICurve>> outcurveMapA = new Dictionary<int, List<ICurve>>();
            Dictionary<int, List<ICurve>> outcurveMapB = new Dictionary<int, List<ICurve>>();

            // CdownHasTangencies is recomputed only while it is null or true. Once a pair without
            // opposite tangency is seen, it stays false. It ends true only when every curve pair
            // has an opposite tangency on at least one side, and stays null when there are no
            // curves.
            bool? CdownHasTangencies = null;
            bool tangenciesPresent = false;

            for (int k = 0; k < curvesOnFirst.Length; k++)
            {
                TrimCurve curveA = (TrimCurve)curvesOnFirst[k];
                TrimCurve curveB = (TrimCurve)curvesOnSecond[k];
                // FaceInfo.aems indexes Faces and FaceInfo.aemt indexes that face's Parametric
                // array.
                Surface surfaceA = first.Faces[curveA.FaceInfo.aems].Parametric[curveA.FaceInfo.aemt];
                Surface surfaceB = second.Faces[curveB.FaceInfo.aems].Parametric[curveB.FaceInfo.aemt];
                // Each surface is replaced by the agif value aghs returns for it, and that value
                // is then used for the agcx test.
                Surface.SurfaceEntry entryA = default(Surface.SurfaceEntry);
                entryA.agie = surfaceA;
                Surface.aghs(entryA.agie, out entryA.agig, out entryA.agih, out entryA.agif);
                surfaceA = entryA.agif;
                Surface.SurfaceEntry entryB = default(Surface.SurfaceEntry);
                entryB.agie = surfaceB;
                Surface.aghs(entryB.agie, out entryB.agig, out entryB.agih, out entryB.agif);
                surfaceB = entryB.agif;
                bool keepA = true;
                bool keepB = true;
                // agcx gives whether the curve lies on an edge of the surface, an inside flag and
                // an edge index. An index of -1 leaves the edge statuses below untouched.
                bool onEdgeA = surfaceA.agcx(curveA, tolerance, out bool insideA, out int edgeIndexA);
                bool onEdgeB = surfaceB.agcx(curveB, tolerance, out bool insideB, out int edgeIndexB);
                bool oppositeB = curveB.onTangentType == Brep.Face.tangentType.coplanarOpposite || curveB.onTangentType == Brep.Face.tangentType.coincidentOpposite;
                bool oppositeA = curveA.onTangentType == Brep.Face.tangentType.coplanarOpposite || curveA.onTangentType == Brep.Face.tangentType.coincidentOpposite;
                if (!CdownHasTangencies.HasValue || CdownHasTangencies.Value)
                {
                    CdownHasTangencies = oppositeA || oppositeB;
                }
                // A curve lying on edges of both solids is never added to the curve maps; it only
                // updates the SplitStatus of the edges it lies on.
                if (onEdgeA && onEdgeB)
                {
                    if (edgeIndexA != -1)
                    {
                        bool opposite = curveA.onTangentType == Brep.Face.tangentType.coplanarOpposite || curveA.onTangentType == Brep.Face.tangentType.coincidentOpposite;
                        tangenciesPresent |= opposite;
                        // For Difference with opposite tangency, first's edge becomes Included
                        // whatever its status. Otherwise only a NotSet edge becomes OnBothEdges,
                        // so an Included mark from an earlier curve survives.
                        if (operation == Brep.booleanOperationType.Difference && opposite)
                        {
                            first.Edges[edgeIndexA].SplitStatus = Brep.SplitEdgeStatus.Included;
                        }
                        else if (first.Edges[edgeIndexA].SplitStatus == Brep.SplitEdgeStatus.NotSet)
                        {
                            first.Edges[edgeIndexA].SplitStatus = Brep.SplitEdgeStatus.OnBothEdges;
                        }
                    }
                    if (edgeIndexB != -1)
                    {
                        tangenciesPresent |= curveB.onTangentType == Brep.Face.tangentType.coplanarOpposite || curveB.onTangentType == Brep.Face.tangentType.coincidentOpposite;
                        // Second's edge is set to OnBothEdges unconditionally.
                        second.Edges[edgeIndexB].SplitStatus = Brep.SplitEdgeStatus.OnBothEdges;
                    }
                }
                else
                {
                    // This filter applies only when the curve of second lies on a coplanar or
                    // coincident region of a face that has tangent partners. If the tangency is
                    // not opposite, or the operation is Union, B is dropped when it lies on an
                    // edge of first and outside. If it is opposite and not Union, B is dropped
                    // when it lies on an edge of first and inside.
                    if (curveB.onTangentType != Brep.Face.tangentType.tangent && curveB.onTangentType != Brep.Face.tangentType.NotSet && second.Faces[curveB.FaceInfo.aems].tangentFacesIndices != null)
                    {
                        if (!oppositeB || operation == Brep.booleanOperationType.Union)
                        {
                            if (onEdgeA && !insideA)
                            {
                                keepB = false;
                            }
                        }
                        else if (oppositeB && operation != Brep.booleanOperationType.Union && onEdgeA && insideA)
                        {
                            keepB = false;
                        }
                    }
                    // This mirrors the test above for first's curve, but the first branch is taken
                    // when the tangency is not opposite or the operation is not Union. Only
                    // opposite tangency under Union drops A when it lies on an edge of second and
                    // inside.
                    if (curveA.onTangentType != Brep.Face.tangentType.tangent && curveA.onTangentType != Brep.Face.tangentType.NotSet && first.Faces[curveA.FaceInfo.aems].tangentFacesIndices != null)
                    {
                        if (!oppositeA || operation != Brep.booleanOperationType.Union)
                        {
                            if (onEdgeB && !insideB)
                            {
                                keepA = false;
                            }
                        }
                        else if (oppositeA && operation == Brep.booleanOperationType.Union && onEdgeB && insideB)
                        {
                            keepA = false;
                        }
                    }
                    // Only curves that survive the filters are reversed, and by the flags chosen
                    // from the operation.
                    if (keepA && reverseFirst)
                    {
                        curveA.Reverse();
                    }
                    if (keepB && reverseSecond)
                    {
                        curveB.Reverse();
                    }
                    // When both curves are kept, one output edge is built from curveA's 3D edge.
                    // Its end vertices are resolved through aegu against each solid, and first's
                    // index is preferred unless it is -1.
                    if (keepB && keepA)
                    {
                        ICurve edgeCurve = curveA.Edge;
                        int startIndex = -1;
                        int endIndex = -1;
                        Point3D start = edgeCurve.StartPoint;
                        Point3D end = edgeCurve.EndPoint;
                        Vertex startVertex = new Vertex(start.X, start.Y, start.Z);
                        startIndex = aegu(startVertex, first, curveA, tmpListA, parMapAoB, vertMapA, tmpListOut, onEdgeA);
                        int startIndexB = aegu(startVertex, second, curveB, tmpListB, parMapBoA, vertMapB, tmpListOut, onEdgeB);
                        if (startIndex == -1)
                        {
                            startIndex = startIndexB;
                        }
                        Vertex endVertex = new Vertex(end.X, end.Y, end.Z);
                        endIndex = aegu(endVertex, first, curveA, tmpListA, parMapAoB, vertMapA, tmpListOut, onEdgeA);
                        int endIndexB = aegu(endVertex, second, curveB, tmpListB, parMapBoA, vertMapB, tmpListOut, onEdgeB);
                        if (endIndex == -1)
                        {
                            endIndex = endIndexB;
                        }
                        // Edge start and end refer to indices returned by aegu, which may be -1
                        // when neither solid resolves the point.
                        Edge newEdge = new Edge(edgeCurve, startIndex, endIndex);
                        int edgeCount = tmpListOutEdges.Count;
                        // AddOrFindEdge can return an existing edge within tolerance. An unchanged
                        // list count is how a duplicate is detected. Both curves are tagged with
                        // the edge index and FromBooleanIntersection, and BuildFaceLoops reads and
                        // clears that tag.
                        int newEdgeIndex = AddOrFindEdge(newEdge, tmpListOutEdges, tolerance);
                        curveA.EdgeIndex = newEdgeIndex;
                        curveA.FromBooleanIntersection = true;
                        curveB.EdgeIndex = newEdgeIndex;
                        curveB.FromBooleanIntersection = true;
                        // A duplicate edge with matching on-edge flags on both sides makes the
                        // whole operation fail with null. Otherwise only the side whose curve lies
                        // on an existing edge keeps its curve.
                        if (edgeCount == tmpListOutEdges.Count)
                        {
                            if (onEdgeA == onEdgeB)
                            {
                                return null;
                            }
                            keepA = keepA && onEdgeA;
                            keepB = keepB && onEdgeB;
                        }
                    }
                    // Kept curves are grouped by the index of the face they lie on, in pair order.
                    if (keepA)
                    {
                        int faceIndexA = curveA.FaceInfo.aems;
                        if (!outcurveMapA.ContainsKey(faceIndexA))
                        {
                            outcurveMapA.Add(faceIndexA, new List<ICurve>());
                        }
                        outcurveMapA[faceIndexA].Add(curveA);
                    }
                    if (keepB)
                    {
                        int faceIndexB = curveB.FaceInfo.aems;
                        if (!outcurveMapB.ContainsKey(faceIndexB))
                        {
                            outcurveMapB.Add(faceIndexB, new List<ICurve>());
                        }
                        outcurveMapB[faceIndexB].Add(curveB);
                    }
                }
            }
            // Tangency is reported when every pair had an opposite tangency, or when a curve on
            // edges of both solids was opposite.
            bool hasTangencies = CdownHasTangencies.HasValue && CdownHasTangencies.Value || tangenciesPresent;
            // With tangencies but no new edges, Difference returns a copy of first and
            // Intersection returns nothing. Union falls through to the face passes.
            if (tmpListOutEdges.Count == 0 && hasTangencies)
            {
                if (operation == Brep.booleanOperationType.Difference)
                {
                    return new Brep[1] { (Brep)first.Clone() };
                }
                if (operation == Brep.booleanOperationType.Intersection)
                {
                    return new Brep[0];
                }
            }
            else if (curvesOnFirst.Length == 0)
            {
                // When there are no intersection curves at all, overlap is decided first from
                // stored boxes, then from convex hulls, and last from a box built from every face
                // surface's control box.
                bool boxesAvailable = first.BoxMin != null && second.BoxMin != null;
                bool overlap;
                if (boxesAvailable)
                {
                    overlap = devDept.Geometry.UtilityEx.DoOverlapOrTouch(first.BoxMin, first.BoxMax, second.BoxMin, second.BoxMax);
                }
                else if (first.ConvexHull != null && second.ConvexHull != null)
                {
                    overlap = devDept.Geometry.UtilityEx.DoOverlapOrTouch(first.ConvexHull, second.ConvexHull);
                }
                else
                {
                    first.ComputeFacesBoundingBox(out Point3D minA, out Point3D maxA);
                    second.ComputeFacesBoundingBox(out Point3D minB, out Point3D maxB);
                    overlap = devDept.Geometry.UtilityEx.DoOverlapOrTouch(minA, maxA, minB, maxB);
                }
                if (overlap)
                {
                    // Without intersection curves, one vertex of the other solid is enough to
                    // decide containment; vertex 0 is the one tested.
                    if (first.IsPointInside(second.Vertices[0], true) == pointStatusType.Inside)
                    {
                        switch (operation)
                        {
                            case Brep.booleanOperationType.Difference:
                                {
                                    // Second lies inside first. Difference returns the Brep aedp
                                    // builds from both solids with first's attributes copied,
                                    // Intersection a copy of second, and Union a copy of first.
                                    Brep hollow = aedp(new Brep[2] { first, second }, adjacencyTolerance, true);
                                    hollow.CopyAttributes(first);
                                    return new Brep[1] { hollow };
                                }
                            case Brep.booleanOperationType.Intersection:
                                return new Brep[1] { (Brep)second.Clone() };
                            case Brep.booleanOperationType.Union:
                                return new Brep[1] { (Brep)first.Clone() };
                        }
                    }
                    else if (second.IsPointInside(first.Vertices[0], true) == pointStatusType.Inside)
                    {
                        // First lies inside second. Difference leaves nothing, Intersection is a
                        // copy of first, and Union is a copy of second.
                        switch (operation)
                        {
                            case Brep.booleanOperationType.Difference:
                                return new Brep[0];
                            case Brep.booleanOperationType.Intersection:
                                return new Brep[1] { (Brep)first.Clone() };
                            case Brep.booleanOperationType.Union:
                                return new Brep[1] { (Brep)second.Clone() };
                        }
                    }
                }
                // Disjoint or merely touching solids. Difference keeps first, Union returns copies
                // of both as separate Breps, and Intersection is empty. Any other operation value
                // falls through to the face passes.
                switch (operation)
                {
                    case Brep.booleanOperationType.Difference:
                        return new Brep[1] { (Brep)first.Clone() };
                    case Brep.booleanOperationType.Union:
                        return new Brep[2]
                        {
                            (Brep)first.Clone(),
                            (Brep)second.Clone()
                        };
                    case Brep.booleanOperationType.Intersection:
                        return new Brep[0];
                }
            }
            // aegv fills the per-face vertex maps from the parameter maps; the aegt calls below
            // read those maps, so it must run first.
            aegv(parMapAoB, tmpListA, vertMapForEachFaceA, false);
            aegv(parMapBoA, tmpListB, vertMapForEachFaceB, false);
            // A false result from any helper in the three face passes ends the operation with
            // null.
            try
            {
                // First pass over first's faces without kept curves. Under Union, a face is marked
                // Visited when a kept curve on an opposite-tangent face of second names it in
                // onTangentFaces[0].
                for (int faceIndex = 0; faceIndex < first.Faces.Length; faceIndex++)
                {
                    if (!outcurveMapA.ContainsKey(faceIndex) && first.Faces[faceIndex].tangentFacesIndices != null && operation == Brep.booleanOperationType.Union && !first.Faces[faceIndex].Visited)
                    {
                        bool include = true;
                        for (int t = 0; t < first.Faces[faceIndex].tangentFacesType.Count; t++)
                        {
                            if (first.Faces[faceIndex].tangentFacesType[t] == Brep.Face.tangentType.coplanarOpposite || first.Faces[faceIndex].tangentFacesType[t] == Brep.Face.tangentType.coincidentOpposite)
                            {
                                int tangentIndex = first.Faces[faceIndex].tangentFacesIndices[t];
                                if (outcurveMapB.TryGetValue(tangentIndex, out var tangentCurves))
                                {
                                    for (int n = 0; n < tangentCurves.Count; n++)
                                    {
                                        TrimCurve tangentCurve = (TrimCurve)tangentCurves[n];
                                        if (tangentCurve.onTangentFaces != null && tangentCurve.onTangentFaces[0] == faceIndex)
                                        {
                                            include = false;
                                            first.Faces[faceIndex].Visited = true;
                                            break;
                                        }
                                    }
                                }
                                if (!include)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // For other operations, an uncut tangent face whose edges are all OnBothEdges
                    // or Included and that has a coincident neighbour is handled here. Under
                    // Difference both faces are marked Visited; otherwise it is handed to
                    // CollectFacesToSplit.
                    if (!outcurveMapA.ContainsKey(faceIndex) && !first.Faces[faceIndex].Visited && operation != Brep.booleanOperationType.Union && first.Faces[faceIndex].tangentFacesIndices != null && FindCoincidentNeighbourFace(first, second, first.Faces[faceIndex], adjacencyTolerance, out Face neighbour))
                    {
                        if (operation == Brep.booleanOperationType.Difference && neighbour != null)
                        {
                            first.Faces[faceIndex].Visited = true;
                            neighbour.Visited = true;
                        }
                        else if (!first.CollectFacesToSplit(faceIndex, tmpListOutFaces, outcurveMapA, true, tmpListOut, vertMapA, tmpListOutEdges, edgeMapA, false))
                        {
                            return null;
                        }
                    }
                }
                // Second pass sends each face of first to aegt when it has kept curves. It also
                // sends faces with edges to split, except under Intersection.
                for (int faceIndex = 0; faceIndex < first.Faces.Length; faceIndex++)
                {
                    Brep.Face face = first.Faces[faceIndex];
                    if (outcurveMapA.ContainsKey(faceIndex) || face.hasEdgesToSplit && operation != Brep.booleanOperationType.Intersection)
                    {
                        face.Visited = true;
                        bool keepOrientation = !(reverseFirst || reverseSecond);
                        if (!aegt(first, faceIndex, tmpListA, vertMapForEachFaceA, edgeMapA, vertMapA, outcurveMapA, tmpListOutEdges, tmpListOut, tmpListOutFaces, null, keepOrientation))
                        {
                            return null;
                        }
                    }
                }
                // Faces of second with no kept curves and no tangent partners are processed only
                // under Union, and only when they have edges to split.
                for (int faceIndex = 0; faceIndex < second.Faces.Length; faceIndex++)
                {
                    Brep.Face face = second.Faces[faceIndex];
                    if (!outcurveMapB.ContainsKey(faceIndex) && face.tangentFacesIndices == null && (operation != Brep.booleanOperationType.Union || !face.hasEdgesToSplit))
                    {
                        continue;
                    }
                    bool include = true;
                    // An uncut tangent face is excluded when a kept curve on an opposite-tangent
                    // face of first names it in onTangentFaces[1].
                    if (!outcurveMapB.ContainsKey(faceIndex) && face.tangentFacesType != null)
                    {
                        for (int t = 0; t < face.tangentFacesType.Count; t++)
                        {
                            if (face.tangentFacesType[t] == Brep.Face.tangentType.coplanarOpposite || face.tangentFacesType[t] == Brep.Face.tangentType.coincidentOpposite)
                            {
                                int tangentIndex = face.tangentFacesIndices[t];
                                if (outcurveMapA.TryGetValue(tangentIndex, out var tangentCurves))
                                {
                                    for (int n = 0; n < tangentCurves.Count; n++)
                                    {
                                        TrimCurve tangentCurve = (TrimCurve)tangentCurves[n];
                                        if (tangentCurve.onTangentFaces != null && tangentCurve.onTangentFaces[1] == faceIndex)
                                        {
                                            include = false;
                                            face.Visited = true;
                                            break;
                                        }
                                    }
                                }
                                if (!include)
                                {
                                    break;
                                }
                            }
                        }
                        if (!include)
                        {
                            continue;
                        }
                        if (!outcurveMapB.ContainsKey(faceIndex))
                        {
                            bool onTangentSurface = false;
                            // The sample vertex is the start of the first oriented edge of the
                            // first loop, taken from the edge's end point instead when Sense is
                            // false.
                            Brep.OrientedEdge loop = face.Loops[0].Segments[0];
                            int vertexIndex = loop.Sense ? second.Edges[loop.CurveIndex].StartPointIndex : second.Edges[loop.CurveIndex].EndPointIndex;
                            for (int t = 0; t < face.tangentFacesIndices.Count; t++)
                            {
                                // onTangentSurface is set when aggw is true for the vertex against
                                // surface 0 of any tangent partner in first.
                                if (first.Faces[face.tangentFacesIndices[t]].Parametric[0].aggw(second.Vertices[vertexIndex], tolerance))
                                {
                                    onTangentSurface = true;
                                    break;
                                }
                            }
                            // Decision for uncut faces. On a tangent surface they are kept only
                            // for Union. Inside first and not tangent, they are kept for
                            // Difference and Intersection but not Union. Outside first, they are
                            // kept only for Union.
                            if (onTangentSurface && operation != Brep.booleanOperationType.Union)
                            {
                                continue;
                            }
                            if (first.IsPointInside(second.Vertices[vertexIndex], true) == pointStatusType.Inside && !onTangentSurface)
                            {
                                if (operation == Brep.booleanOperationType.Union)
                                {
                                    continue;
                                }
                            }
                            else if (operation != Brep.booleanOperationType.Union)
                            {
                                continue;
                            }
                        }
                    }
                    face.Visited = true;
                    bool isDifference = operation == Brep.booleanOperationType.Difference;
                    // Faces with tangent partners take the color of their first partner in first;
                    // others pass null.
                    Color? color = face.tangentFacesIndices != null ? first.Faces[face.tangentFacesIndices[0]].Color : (Color?)null;
                    // For second's faces, the orientation flag passed to aegt is true only for
                    // Difference.
                    if (!aegt(second, faceIndex, tmpListB, vertMapForEachFaceB, edgeMapB, vertMapB, outcurveMapB, tmpListOutEdges, tmpListOut, tmpListOutFaces, color, isDifference))
                    {
                        return null;
                    }
                }
            }
            catch (EyeshotException ex)
            {
                if (ex != null)
                {
                    throw ex;
                }
                return null;
            }
            // A result is built only when points, edges and faces were all produced; otherwise an
            // empty array is returned.
            if (tmpListOut.Count > 0 && tmpListOutEdges.Count > 0 && tmpListOutFaces.Count > 0)
            {
                Point3D[] points = tmpListOut.ToArray();
                Brep.Edge[] edges = tmpListOutEdges.ToArray();
                Brep.Face[] faces = tmpListOutFaces.ToArray();
                Brep.ResetTopologyFlags(points, edges, faces, new Brep.Face[0][], true);
                // The new Brep uses the smaller input tolerance and takes first's attributes.
                Brep brep = new Brep(points, edges, faces, (Brep.Face[][])null, false, adjacencyTolerance);
                brep.CopyAttributes(first);
                // Disconnected pieces are returned as separate Breps; a null split result means
                // the Brep is returned whole.
                Brep[] parts = SplitConnectedComponents(brep);
                if (parts == null)
                {
                    parts = new Brep[1] { brep };
                }
                return parts;
            }
            return new Brep[0];
        }

        /// <summary>
        /// Returns false at once unless every edge in every loop of the face is OnBothEdges or
        /// Included. Then, among the face's tangent partners in second that are not opposite and
        /// have the same loop count and the same first-loop length, it looks for one whose
        /// first-loop edges match the face's first edge through aoxq. neighbour keeps the last
        /// candidate examined even on false, and the caller reads it only after true.
        /// </summary>
        private static bool FindCoincidentNeighbourFace(Brep first, Brep second, Face face, double tolerance, out Face neighbour)
        {
            neighbour = null;
            for (int i = 0; i < face.Loops.Length; i++)
            {
                Brep.Loop loop = face.Loops[i];
                for (int j = 0; j < loop.Segments.Length; j++)
                {
                    Brep.Edge edge = first.Edges[loop.Segments[j].CurveIndex];
                    if (edge.SplitStatus != Brep.SplitEdgeStatus.OnBothEdges)
                    {
                        if (edge.SplitStatus != Brep.SplitEdgeStatus.Included)
                        {
                            return false;
                        }
                    }
                }
            }
            // Only the first edge of the face's first loop is compared with the candidate's edges.
            Brep.Edge edge2 = first.Edges[face.Loops[0].Segments[0].CurveIndex];
            int[] array = face.tangentFacesIndices.ToArray();
            bool flag = false;
            for (int k = 0; k < array.Length; k++)
            {
                if (face.tangentFacesType[k] != Brep.Face.tangentType.coplanarOpposite && face.tangentFacesType[k] != Brep.Face.tangentType.coincidentOpposite)
                {
                    neighbour = second.Faces[array[k]];
                    if (neighbour.Loops.Length == face.Loops.Length && neighbour.Loops[0].Segments.Length == face.Loops[0].Segments.Length)
                    {
                        for (int l = 0; l < neighbour.Loops[0].Segments.Length; l++)
                        {
                            Brep.Edge edge3 = second.Edges[neighbour.Loops[0].Segments[l].CurveIndex];
                            bool flag2 = false;
                            flag = devDept.Geometry.UtilityEx.aoxq(edge2.Curve, edge3.Curve, tolerance, ref flag2) != -1;
                            if (flag)
                            {
                                break;
                            }
                        }
                        if (flag)
                        {
                            break;
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Tests every face pair with aeng and counts the pairs that match. A match appends j with
        /// its type to first face i's lists and i to second face j's lists, so both lists stay
        /// index-aligned. It also marks second face j Visited. Example: first face 2 matching
        /// second faces 0 and 5 gets indices [0, 5] and two types.
        /// </summary>
        private static int MatchTangentFaces(Brep first, Brep second, bool option)
        {
            int count = 0;
            for (int i = 0; i < first.Faces.Length; i++)
            {
                for (int j = 0; j < second.Faces.Length; j++)
                {
                    Brep.Face.tangentType type;
                    if (first.Faces[i].aeng(second.Faces[j], out type, option))
                    {
                        if (first.Faces[i].tangentFacesIndices == null)
                        {
                            first.Faces[i].tangentFacesIndices = new List<int>
                            {
                                j
                            };
                            first.Faces[i].tangentFacesType = new List<Brep.Face.tangentType>
                            {
                                type
                            };
                        }
                        else
                        {
                            first.Faces[i].tangentFacesIndices.Add(j);
                            first.Faces[i].tangentFacesType.Add(type);
                        }
                        if (second.Faces[j].tangentFacesIndices == null)
                        {
                            second.Faces[j].tangentFacesIndices = new List<int>
                            {
                                i
                            };
                            second.Faces[j].tangentFacesType = new List<Brep.Face.tangentType>
                            {
                                type
                            };
                        }
                        else
                        {
                            second.Faces[j].tangentFacesIndices.Add(i);
                            second.Faces[j].tangentFacesType.Add(type);
                        }
                        second.Faces[j].Visited = true;
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Like MatchTangentFaces, but the type comes from aenh and a pair is recorded only when
        /// that type is not NotSet. Pairs already listed on first's face are skipped, and aenh is
        /// still called for them.
        /// </summary>
        private static int LinkTangentFaces(Brep first, Brep second, bool option)
        {
            int count = 0;
            for (int i = 0; i < first.Faces.Length; i++)
            {
                for (int j = 0; j < second.Faces.Length; j++)
                {
                    Brep.Face.tangentType tangentType = first.Faces[i].aenh(second.Faces[j]);
                    if (first.Faces[i].tangentFacesIndices == null || !first.Faces[i].tangentFacesIndices.Contains(j))
                    {
                        if (tangentType != Brep.Face.tangentType.NotSet)
                        {
                            if (first.Faces[i].tangentFacesIndices == null)
                            {
                                first.Faces[i].tangentFacesIndices = new List<int> { j };
                                first.Faces[i].tangentFacesType = new List<Brep.Face.tangentType> { tangentType };
                            }
                            else
                            {
                                first.Faces[i].tangentFacesIndices.Add(j);
                                first.Faces[i].tangentFacesType.Add(tangentType);
                            }
                            if (second.Faces[j].tangentFacesIndices == null)
                            {
                                second.Faces[j].tangentFacesIndices = new List<int> { i };
                                second.Faces[j].tangentFacesType = new List<Brep.Face.tangentType> { tangentType };
                            }
                            else
                            {
                                second.Faces[j].tangentFacesIndices.Add(i);
                                second.Faces[j].tangentFacesType.Add(tangentType);
                            }
                            second.Faces[j].Visited = true;
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Adds two points per surface of every face, the min and max of the control box of agfz,
        /// and returns the box around all of them. As a side effect, each box is stored back into
        /// aewo and aewp.
        /// </summary>
        private void ComputeFacesBoundingBox(out Point3D boxMin, out Point3D boxMax)
        {
            List<Point3D> list = new List<Point3D>();
            foreach (Brep.Face face in Faces)
            {
                Surface[] parametric = face.Parametric;
                foreach (Surface surface in parametric)
                {
                    surface.agga(surface.__n6aaa073eaf87b4bc61911ca9());
                    surface.agfz().ControlBoundingBox(out var min, out var max);
                    surface.agfz().aewo = min;
                    surface.agfz().aewp = max;
                    list.Add(min);
                    list.Add(max);
                }
            }
            devDept.Geometry.Utility.ComputeBoundingBox(list.ToArray(), out boxMin, out boxMax);
        }

        /// <summary>
        /// Snaps the vertex to the first output point within _rebuildTol, then projects it onto the
        /// edge curve; a projection farther than _rebuildTol gives -1. An interior parameter
        /// records a split. It returns -1, and pointIndex carries the output point. A parameter at
        /// either domain end maps that source vertex to an output point and returns the source
        /// vertex index.
        /// </summary>
        private int GetSplitVertexIndex(Brep.Edge edge, Brep.Vertex vertex, List<Point3D> points, Dictionary<int, Dictionary<double, int>> splitParameters, int edgeIndex, Dictionary<int, int> vertexMap, out int pointIndex, bool skipFaces)
        {
            double parameter = 0.0;
            pointIndex = -1;
            for (int i = 0; i < points.Count; i++)
            {
                if (Point3D.Distance(points[i], vertex) < _rebuildTol)
                {
                    pointIndex = i;
                    vertex = (Brep.Vertex)points[pointIndex];
                    break;
                }
            }
            edge.Curve.ClosestPointTo(vertex, out parameter);
            if (Point3D.Distance(vertex, edge.Curve.PointAt(parameter)) > _rebuildTol)
            {
                return -1;
            }
            // Interior means inside the domain and not equal to either end by Utility.AreEqual,
            // with the domain length passed as third argument.
            if (edge.Curve.Domain.Includes(parameter, true) && !devDept.Geometry.Utility.AreEqual(parameter, edge.Curve.Domain.Low, edge.Curve.Domain.Length) && !devDept.Geometry.Utility.AreEqual(parameter, edge.Curve.Domain.High, edge.Curve.Domain.Length))
            {
                if (pointIndex == -1)
                {
                    pointIndex = points.Count;
                    points.Add(vertex);
                }
                // A status set earlier, such as OnBothEdges or Included, is left as is; only
                // NotSet becomes NeedToTrim.
                if (edge.SplitStatus == Brep.SplitEdgeStatus.NotSet)
                {
                    edge.SplitStatus = Brep.SplitEdgeStatus.NeedToTrim;
                }
                // skipFaces stops the parent faces from being flagged, so they would not be picked
                // up by the hasEdgesToSplit test in the face passes.
                if (!skipFaces)
                {
                    _faces[edge.Parents[0]].hasEdgesToSplit = true;
                    if (edge.Parents.Length > 1)
                    {
                        _faces[edge.Parents[1]].hasEdgesToSplit = true;
                    }
                }
                if (!splitParameters.TryGetValue(edgeIndex, out var value))
                {
                    value = new Dictionary<double, int>();
                    splitParameters.Add(edgeIndex, value);
                }
                // A parameter already recorded for this edge keeps its first point index.
                if (!value.ContainsKey(parameter))
                {
                    value.Add(parameter, pointIndex);
                }
            }
            else
            {
                // When a nearby output point already exists, that point is reused and the end
                // vertex is mapped to it.
                if (devDept.Geometry.Utility.AreEqual(parameter, edge.Curve.Domain.Low, edge.Curve.Domain.Length))
                {
                    ((Brep.Vertex)Vertices[edge.StartPointIndex]).Visited = true;
                    // When no nearby output point exists, a clone of the source vertex is added
                    // with Parents cleared.
                    if (pointIndex == -1)
                    {
                        pointIndex = points.Count;
                        Brep.Vertex startVertex = (Brep.Vertex)((Point2D)Vertices[edge.StartPointIndex]).Clone();
                        startVertex.Parents = null;
                        points.Add(startVertex);
                    }
                    if (!vertexMap.ContainsKey(edge.StartPointIndex))
                    {
                        vertexMap.Add(edge.StartPointIndex, pointIndex);
                    }
                    return edge.StartPointIndex;
                }
                if (devDept.Geometry.Utility.AreEqual(parameter, edge.Curve.Domain.High, edge.Curve.Domain.Length))
                {
                    ((Brep.Vertex)Vertices[edge.EndPointIndex]).Visited = true;
                    if (pointIndex == -1)
                    {
                        pointIndex = points.Count;
                        Brep.Vertex endVertex = (Brep.Vertex)((Point2D)Vertices[edge.EndPointIndex]).Clone();
                        endVertex.Parents = null;
                        points.Add(endVertex);
                    }
                    if (!vertexMap.ContainsKey(edge.EndPointIndex))
                    {
                        vertexMap.Add(edge.EndPointIndex, pointIndex);
                    }
                    return edge.EndPointIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// Splits each surface of the face by its kept curves; TryGetValue leaves faceCurves null
        /// for a face without any. A split result of -1 returns an empty array and -2 returns null.
        /// Each resulting surface becomes one entry of the result, holding one loop per non-empty
        /// trimming contour, with edges taken from the intersection edges or from the face's own
        /// loops.
        /// </summary>
        internal Brep.Loop[][] BuildFaceLoops(int faceIndex, int otherIndex, List<Brep.Edge> sourceEdges, List<Brep.Edge> outEdges, Dictionary<int, List<int>> edgeSplitVertices, Dictionary<int, int> edgeMap, Dictionary<int, int> vertexMap, List<Point3D> points, List<Brep.Face> outFaces, Dictionary<int, List<ICurve>> curveMap, out Surface[] splitSurfaces, bool reversed)
        {
            Brep.Loop[][] array = new Brep.Loop[0][];
            splitSurfaces = new Surface[0];
            curveMap.TryGetValue(faceIndex, out var faceCurves);
            Brep.Face face = Faces[faceIndex];
            for (int j = 0; j < face.Parametric.Length; j++)
            {
                Surface surface = face.Parametric[j];
                double pointToEdgeTolerance;
                int splitResult = SplitSurfaceByCurves(surface, faceCurves, edgeMap, out pointToEdgeTolerance, out var surfaces);
                if (splitResult == -1)
                {
                    return new Brep.Loop[0][];
                }
                if (splitResult == -2)
                {
                    return null;
                }
                splitSurfaces = surfaces.ToArray();
                array = new Brep.Loop[surfaces.Count][];
                for (int s = 0; s < surfaces.Count; s++)
                {
                    Region trimming = surfaces[s].Trimming;
                    List<Brep.Loop> list = new List<Brep.Loop>(trimming.ContourList.Count);
                    for (int contour = 0; contour < trimming.ContourList.Count; contour++)
                    {
                        ICurve[] individualCurves = trimming.ContourList[contour].GetIndividualCurves();
                        List<Brep.OrientedEdge> orientedEdges = new List<Brep.OrientedEdge>(individualCurves.Length);
                        int loopIndex = 0;
                        int curveIndex = 0;
                        // Each contour curve is matched against the face's loops in turn. A match
                        // moves to the next curve and restarts at loop 0. Once no loop matches,
                        // the walk ends and the remaining curves of the contour get no oriented
                        // edge.
                        while (curveIndex < individualCurves.Length && loopIndex < face.Loops.Length)
                        {
                            bool matched = false;
                            Brep.OrientedEdge[] segments = face.Loops[loopIndex].Segments;
                            TrimCurve trimCurve = (TrimCurve)individualCurves[curveIndex];
                            int edgeIndex = trimCurve.EdgeIndex;
                            // A curve with no edge index is skipped when its length is at most
                            // _rebuildTol; a longer one fails the whole face with null.
                            if (trimCurve.EdgeIndex == -1)
                            {
                                if (trimCurve.Edge.Length() > _rebuildTol)
                                {
                                    return null;
                                }
                                curveIndex++;
                                loopIndex = 0;
                                continue;
                            }
                            // Intersection curves go straight to their new output edge. Sense is
                            // true only when the start point is within pointToEdgeTolerance of the
                            // edge's start and the start tangents coincide. The flag is then
                            // cleared, so a later pass over the same curve uses segment matching
                            // instead.
                            if (trimCurve.FromBooleanIntersection)
                            {
                                int newEdgeIndex = edgeIndex;
                                bool sense = Point3D.Distance(trimCurve.Edge.StartPoint, points[outEdges[newEdgeIndex].StartPointIndex]) < pointToEdgeTolerance && Vector3D.AreCoincident(trimCurve.Edge.StartTangent, outEdges[newEdgeIndex].Curve.StartTangent);
                                Brep.OrientedEdge item = new Brep.OrientedEdge(newEdgeIndex, sense);
                                matched = true;
                                orientedEdges.Add(item);
                                trimCurve.FromBooleanIntersection = false;
                            }
                            else
                            {
                                for (int t = 0; t < segments.Length; t++)
                                {
                                    if (segments[t].CurveIndex == edgeIndex)
                                    {
                                        Brep.OrientedEdge orientedEdge = segments[t];
                                        segments[t] = orientedEdge;
                                        matched = true;
                                        // An Included or NotSet original edge shared by two faces
                                        // also pulls the adjacent face into CollectFacesToSplit,
                                        // with the same reversed flag.
                                        if (Edges[orientedEdge.CurveIndex].SplitStatus == SplitEdgeStatus.Included || Edges[orientedEdge.CurveIndex].SplitStatus == SplitEdgeStatus.NotSet)
                                        {
                                            if (Edges[orientedEdge.CurveIndex].Parents.Length > 1)
                                            {
                                                int adjacentFace = ((Edges[orientedEdge.CurveIndex].Parents[0] != faceIndex) ? Edges[orientedEdge.CurveIndex].Parents[0] : Edges[orientedEdge.CurveIndex].Parents[1]);
                                                if (!CollectFacesToSplit(adjacentFace, outFaces, curveMap, true, points, vertexMap, outEdges, edgeMap, reversed))
                                                {
                                                    return null;
                                                }
                                            }
                                        }
                                        edgeSplitVertices.TryGetValue(edgeIndex, out var splitVertices);
                                        // A result of 1 makes the contour's individual curves be
                                        // re-read before the walk continues; -1 fails with null.
                                        int appendResult = AppendTrimmedEdge(orientedEdge, edgeIndex, sourceEdges, outEdges, splitVertices, edgeMap, points, vertexMap, surfaces[s], orientedEdges, contour, curveIndex);
                                        if (appendResult == 1)
                                        {
                                            individualCurves = trimming.ContourList[contour].GetIndividualCurves();
                                        }
                                        else if (appendResult == -1)
                                        {
                                            return null;
                                        }
                                        break;
                                    }
                                }
                            }
                            if (matched)
                            {
                                curveIndex++;
                                loopIndex = 0;
                            }
                            else
                            {
                                loopIndex++;
                            }
                        }
                        // A contour that produced no oriented edges adds no loop.
                        if (orientedEdges.Count > 0)
                        {
                            list.Add(new Brep.Loop(orientedEdges.ToArray(), true));
                        }
                        array[s] = list.ToArray();
                    }
                }
            }
            return array;
        }
    }
}
