/*
 * Computes the merge, intersection or difference of two Brep solids, and rebuilds trimmed faces
 * from the resulting curves. ComputeBoolean first links tangent face pairs of both bodies with
 * LinkTangentFaces and LinkTangentFacesByType. These write parallel index and type lists and
 * Visited flags onto the input faces, and the later filtering and face selection read those lists,
 * so linking must come first. It then intersects the bodies, filters and orients each pair of trim
 * curves, builds shared vertices and edges for the kept pairs, and groups the trims by face index.
 * When there is no usable intersection, containment tests give the answer; otherwise the faces of
 * A and then of B are cropped into shared vertex, edge and face lists that become a new Brep split
 * into components. GetVertexIndexOnEdge marks edges that an intersection point splits, and
 * BuildFaceLoops turns the contours of a face split by its trims into loops of oriented edges.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Defines an Entity made of <see cref="Face">Faces</see>.
    /// </summary>
    /// <remarks>
    /// A Boundary representation (B-rep) consists of:
    /// <para>1. The vertices <see cref="Entity.Vertices" />,</para>
    /// <para>2. The edges, most likely <see cref="Entity.CurveData">non-uniform rational B-splines (NURBS)</see>,</para>
    /// <para>3. The <see cref="Faces" />, usually <see cref="Surface">surface</see> patches.</para>
    /// <para>A Brep body is valid if the geometric <see cref="Entity.CurveData">curves</see> and <see cref="Surface">surfaces</see>
    /// that represent the geometric entities are consistent with their respective topological entities.</para>
    /// </remarks>
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        /// <summary>
        /// Returns the result bodies, or an empty array for an empty result, or null when a step
        /// fails: a duplicate intersection edge with neither trim near a singular point, a failed
        /// tangent face add, or a failed TrimFace. forceStop is set true only when no face pair
        /// intersects and the containment tests do not settle the answer. The method writes
        /// tangency lists, Visited flags and split statuses onto faces and edges of a and b, and
        /// may reverse the trim curves returned by IntersectBreps.
        /// </summary>
        internal static Brep[] ComputeBoolean(Brep a, Brep b, BooleanOperation SetMethod, out bool forceStop, out Point3D[] samePoints, out ICurve[] intersectionCurves)
        {
            // Both outputs start null, so an early tangency return leaves them null.
            samePoints = null;
            intersectionCurves = null;
            int i;

            bool keepAIntersection, keepBIntersection;

            // The two flags only decide whether a kept trim curve is reversed on each side. Merge
            // reverses A's trims, Intersect reverses B's, and Difference reverses both. Any other
            // value sets both flags false, which later also makes a_inverted true.
            switch (SetMethod)
            {
                case BooleanOperation.Merge:
                    keepAIntersection = true;
                    keepBIntersection = false;
                    break;
                case BooleanOperation.Intersect:
                    keepAIntersection = false;
                    keepBIntersection = true;
                    break;
                case BooleanOperation.Difference:
                    keepAIntersection = true;
                    keepBIntersection = true;
                    break;
                default:
                    keepAIntersection = false;
                    keepBIntersection = false;
                    break;
            }

            // Both linking passes must run before the intersection loop, because the filtering and
            // tangent-face steps read tangentFacesIndices and tangentFacesType. Only the count
            // from the first pass gates the early tangency check.
            int tangent = LinkTangentFaces(a, b, false);

            LinkTangentFacesByType(a, b, false);

            // forceStop is assigned before the first return, and only the disjoint answers further
            // down set it true.
            forceStop = false;

            // When at least one tangent pair was linked and checkTangencyPopulateLists yields a
            // result, that result is returned directly and no intersection is computed.
            if (tangent > 0 && checkTangencyPopulateLists(a, b, SetMethod, out Brep[] tangentResult, false))
                return tangentResult;

            IntersectBreps(a, b, out samePoints, out intersectionCurves, out ICurve[] facesIntersected, out ICurve[] otherFacesIntersected); // 2. FIND INTERSECTION CURVES BETWEEN FACES
            // The smaller rebuild tolerance of the two bodies is used for the new Brep and for the
            // tangent-face tests; for example, 1e-3 and 1e-4 give 1e-4. _rebuildTol holds the same
            // value for the on-surface test in step 7.
            double tolerance = Math.Min(a.RebuildTolerance, b.RebuildTolerance);

            double _rebuildTol = tolerance;

            // These lists of both bodies' edges are handed to the vertex, boundary-mapping and
            // face-trimming helpers.
            List<Edge> aEdges = a.Edges.ToList();
            List<Edge> bEdges = b.Edges.ToList();

            List<Point3D> vertices = new List<Point3D>();

            List<Edge> edges = new List<Edge>();

            List<Face> faces = new List<Face>();

            // These int-to-int vertex maps, one set per body, are passed to PopulateVertexList,
            // AddTangentFace and TrimFace. The boundary maps go only to the tangent-face and
            // trimming helpers.
            Dictionary<int, int> verticesDictionaryA = new Dictionary<int, int>();
            Dictionary<int, int> verticesDictionaryB = new Dictionary<int, int>();

            Dictionary<int, int> boundaryVerticesDictionaryA = new Dictionary<int, int>();
            Dictionary<int, int> boundaryVerticesDictionaryB = new Dictionary<int, int>();

            // For each edge, a map from curve parameter to index in vertices. GetVertexIndexOnEdge
            // stores entries of this shape for interior split points, and step 3 reads them with
            // the edge lists to fill trimsMappingToA and trimsMappingToB.
            Dictionary<int, Dictionary<double, int>> edgeVerticesDictionaryA = new Dictionary<int, Dictionary<double, int>>();
            Dictionary<int, Dictionary<double, int>> edgeVerticesDictionaryB = new Dictionary<int, Dictionary<double, int>>();

            Dictionary<int, List<int>> trimsMappingToA = new Dictionary<int, List<int>>();
            Dictionary<int, List<int>> trimsMappingToB = new Dictionary<int, List<int>>();

            // Each map goes from face index to the trims kept for that face in step 2.3. A face
            // missing from the map received no kept intersection, and steps 5 to 7 use this to
            // tell cropped faces from untouched or tangent ones.
            Dictionary<int, List<ICurve>> aRelatedTrims = new Dictionary<int, List<ICurve>>();
            Dictionary<int, List<ICurve>> bRelatedTrims = new Dictionary<int, List<ICurve>>();

            // onlyOppositeTangency stays null when there are no intersection pairs. Otherwise it
            // ends true only if every pair had a coplanarOpposite or coincidentOpposite tangency
            // on at least one side. onOppositeBoundary records such a tangency on a near-singular
            // pair that has a closest edge.
            bool? onlyOppositeTangency = null;
            bool onOppositeBoundary = false;

            // facesIntersected and otherFacesIntersected are parallel arrays: entry k on A and
            // entry k on B describe the same intersection, each as a TrimCurve carrying its face
            // and surface index.
            for (int k = 0; k < facesIntersected.Length; k++)
            {
                TrimCurve aTrimCurve = (TrimCurve)facesIntersected[k];
                TrimCurve bTrimCurve = (TrimCurve)otherFacesIntersected[k];
                // Each trim's FaceInfo gives the face index and the index of the surface within
                // that face's Parametric array.
                Surface aSurface = a.Faces[aTrimCurve.FaceInfo.Index].Parametric[aTrimCurve.FaceInfo.SurfaceIndex];
                Surface bSurface = b.Faces[bTrimCurve.FaceInfo.Index].Parametric[bTrimCurve.FaceInfo.SurfaceIndex];

                // The reparametrized surface replaces the local variable, and the singular-point
                // tests below use it.
                Surface.Reparametrize(aSurface, out _, out _, out aSurface);
                Surface.Reparametrize(bSurface, out _, out _, out bSurface);

                // Per-pair flags. A false value drops that side's trim from edge building and from
                // the per-face map.
                bool keepFaceAIntersection = true;
                bool keepFaceBIntersection = true;

                // 2.1 FILTERING OPTIMIZATION - DETERMINE INTERSECTION PARITY

                bool aOnTangency = aSurface.isNearSingularPoint(aTrimCurve, out bool aOnBoundary, out int aClosestEdgeIndex, false);
                bool bOnTangency = bSurface.isNearSingularPoint(bTrimCurve, out bool bOnBoundary, out int bClosestEdgeIndex, false);
                // A trim counts as lying on an opposite border when its tangency type is
                // coplanarOpposite or coincidentOpposite.
                bool boarderFaceBTangency = bTrimCurve.onTangentType == Face.tangentType.coplanarOpposite || bTrimCurve.onTangentType == Face.tangentType.coincidentOpposite;
                bool boarderFaceATangency = aTrimCurve.onTangentType == Face.tangentType.coplanarOpposite || aTrimCurve.onTangentType == Face.tangentType.coincidentOpposite;

                // Once a pair without opposite tangency is seen, the value is never recomputed.
                // For example, pairs typed opposite, then none, then opposite end with false.
                if (!onlyOppositeTangency.HasValue || onlyOppositeTangency.Value)
                    onlyOppositeTangency = boarderFaceATangency | boarderFaceBTangency;

                #region Filtering optimization
                // When both trims lie near a singular point, the pair is neither turned into an
                // edge nor recorded. Only the split status of the closest boundary edge is
                // updated, and a status of NeedToTrim is never overwritten here.
                if (aOnTangency && bOnTangency)
                {
                    if (aClosestEdgeIndex != -1)
                    {
                        onOppositeBoundary |= boarderFaceATangency;

                        // For Difference, when A has an opposite tangency or none, A's closest
                        // edge becomes Included unless it is already OnBothEdges or NeedToTrim.
                        // Every other case marks it OnBothEdges. HasMatchingTangentFace later
                        // accepts only faces whose edges are all Included or OnBothEdges.
                        if (SetMethod == BooleanOperation.Difference && (boarderFaceATangency || aTrimCurve.onTangentType == Face.tangentType.none) && a.Edges[aClosestEdgeIndex].SplitStatus != SplitEdgeStatus.OnBothEdges && a.Edges[aClosestEdgeIndex].SplitStatus != SplitEdgeStatus.NeedToTrim)
                            a.Edges[aClosestEdgeIndex].SplitStatus = SplitEdgeStatus.Included;
                        else if (a.Edges[aClosestEdgeIndex].SplitStatus != SplitEdgeStatus.NeedToTrim)
                            a.Edges[aClosestEdgeIndex].SplitStatus = SplitEdgeStatus.OnBothEdges;
                    }
                    if (bClosestEdgeIndex != -1)
                    {
                        onOppositeBoundary |= boarderFaceBTangency;

                        // B's closest edge becomes OnBothEdges for every operation, unless it is
                        // already NeedToTrim.
                        if (b.Edges[bClosestEdgeIndex].SplitStatus != SplitEdgeStatus.NeedToTrim)
                            b.Edges[bClosestEdgeIndex].SplitStatus = SplitEdgeStatus.OnBothEdges;
                    }
                }
                else
                {
                    // 2.1 FILTERING OPTIMIZATION - DETERMINE INTERSECTION PARITY - BOUNDS
                    if (bTrimCurve.onTangentType != Face.tangentType.tangent && bTrimCurve.onTangentType != Face.tangentType.none && b.Faces[bTrimCurve.FaceInfo.Index].tangentFacesIndices != null)
                    {
                        // Only a B trim whose type is neither tangent nor none, on a B face with
                        // tangent partners, can be dropped. If its tangency is not opposite, or
                        // the operation is Merge, it is dropped when A's trim is near a singular
                        // point away from A's boundary. An opposite tangency in other operations
                        // is dropped when A's trim is near a singular point on the boundary.
                        if (!boarderFaceBTangency || SetMethod == BooleanOperation.Merge)
                        {
                            if (aOnTangency && !aOnBoundary)
                            {
                                keepFaceBIntersection = false;
                            }
                        }
                        else if (boarderFaceBTangency && SetMethod != BooleanOperation.Merge && aOnTangency & aOnBoundary)
                        {
                            keepFaceBIntersection = false;
                        }
                    }
                    // The A side mirrors the B test with the Merge condition turned around. The
                    // interior rule applies unless the tangency is opposite and the operation is
                    // Merge. In that opposite Merge case, A's trim is dropped when B's trim is
                    // near a singular point on B's boundary.
                    if (aTrimCurve.onTangentType != Face.tangentType.tangent && aTrimCurve.onTangentType != Face.tangentType.none && a.Faces[aTrimCurve.FaceInfo.Index].tangentFacesIndices != null)
                    {
                        if (!boarderFaceATangency || SetMethod != BooleanOperation.Merge)
                        {
                            if (bOnTangency && !bOnBoundary)
                            {
                                keepFaceAIntersection = false;
                            }
                        }
                        else if (boarderFaceATangency && SetMethod == BooleanOperation.Merge && bOnTangency & bOnBoundary)
                        {
                            keepFaceAIntersection = false;
                        }
                    }

                    // Only trims that survive filtering are reversed, and only on sides flagged by
                    // the operation, so a dropped trim keeps its direction.
                    if (keepFaceAIntersection && keepAIntersection)
                    {
                        aTrimCurve.Reverse();
                    }
                    if (keepFaceBIntersection && keepBIntersection)
                    {
                        bTrimCurve.Reverse();
                    }

                    // 2.2 ESTABLISH INTERSECTION LINEAR EDGES - 3D POINTS
                    if (keepFaceBIntersection && keepFaceAIntersection)
                    {
                        // The 3D curve comes from A's trim. One new edge serves both bodies, so
                        // both trims receive the same edge index below.
                        ICurve edgeToAdd = aTrimCurve.Edge;
                        int fromVertexId = -1; int toVertexId = -1;
                        Point3D fromVertex = edgeToAdd.StartPoint;
                        Point3D toVertex = edgeToAdd.EndPoint;
                        Vertex newA = new Vertex(fromVertex.X, fromVertex.Y, fromVertex.Z);
                        // Each endpoint is resolved against A first and then against B. A's index
                        // wins, then B's, and the point is appended as a new vertex only when both
                        // return -1. For example, A giving -1 and B giving 7 reuses vertex 7. B is
                        // queried even when A already matched.
                        fromVertexId = PopulateVertexList(newA, a, aTrimCurve, aEdges, edgeVerticesDictionaryA, verticesDictionaryA, vertices, aOnTangency);
                        int aBoarderVertexFrom = PopulateVertexList(newA, b, bTrimCurve, bEdges, edgeVerticesDictionaryB, verticesDictionaryB, vertices, bOnTangency);
                        if (fromVertexId == -1)
                        {
                            if (aBoarderVertexFrom != -1)
                                fromVertexId = aBoarderVertexFrom;
                            else
                            {
                                fromVertexId = vertices.Count;
                                vertices.Add(newA);
                            }
                        }
                        Vertex newB = new Vertex(toVertex.X, toVertex.Y, toVertex.Z);
                        toVertexId = PopulateVertexList(newB, a, aTrimCurve, aEdges, edgeVerticesDictionaryA, verticesDictionaryA, vertices, aOnTangency);
                        int aBoarderVertexTo = PopulateVertexList(newB, b, bTrimCurve, bEdges, edgeVerticesDictionaryB, verticesDictionaryB, vertices, bOnTangency);
                        if (toVertexId == -1)
                        {
                            if (aBoarderVertexTo != -1)
                                toVertexId = aBoarderVertexTo;
                            else
                            {
                                toVertexId = vertices.Count;
                                vertices.Add(newB);
                            }
                        }

                        // The value returned by PopulateEdgeList is stored as the edge index of
                        // both trims. Comparing the edge count before and after the call shows
                        // whether a new edge was appended.
                        Edge add = new Edge(edgeToAdd, fromVertexId, toVertexId);
                        int initialEdgesCount = edges.Count;
                        int edgeIndex = PopulateEdgeList(add, edges, null);
                        aTrimCurve.EdgeIndex = edgeIndex;
                        aTrimCurve.FromBooleanIntersection = true;
                        bTrimCurve.EdgeIndex = edgeIndex;
                        bTrimCurve.FromBooleanIntersection = true;

                        // No new edge means the curve repeats an earlier one. Both trims cannot be
                        // near a singular point in this branch, so equal flags mean neither is,
                        // and the whole Boolean returns null. Otherwise only the trim on the
                        // near-singular side is kept.
                        if (initialEdgesCount == edges.Count)
                        {
                            if (aOnTangency == bOnTangency)
                                return null;
                            keepFaceAIntersection &= aOnTangency;
                            keepFaceBIntersection &= bOnTangency;
                        }
                    }

                    // 2.3 MAP INTERSECTION CURVES TO ORIGINAL MODELS
                    if (keepFaceAIntersection == true)
                    {
                        // Kept trims are grouped by the face they lie on. A face gets several
                        // entries when several intersection curves cross it.
                        int faceId = aTrimCurve.FaceInfo.Index;
                        if (!aRelatedTrims.ContainsKey(faceId))
                            aRelatedTrims.Add(faceId, new List<ICurve>());
                        aRelatedTrims[faceId].Add(aTrimCurve);
                    }
                    if (keepFaceBIntersection == true)
                    {
                        int faceId = bTrimCurve.FaceInfo.Index;
                        if (!bRelatedTrims.ContainsKey(faceId))
                            bRelatedTrims.Add(faceId, new List<ICurve>());
                        bRelatedTrims[faceId].Add(bTrimCurve);
                    }
                }
                #endregion
            }

            // tangentOnly is true when every pair had an opposite tangency, or when a skipped
            // near-singular pair sat on an opposite border.
            bool tangentOnly = (onlyOppositeTangency.HasValue && onlyOppositeTangency.Value) | onOppositeBoundary;

            // With no edges and only opposite tangencies, Difference and Intersect answer at once.
            // Merge leaves this branch without returning and, because the else-if is then skipped,
            // goes on to the face steps below.
            if (edges.Count == 0 && tangentOnly) // if NO INTERSECTION
            {
                if (SetMethod == BooleanOperation.Difference) // NO INTERSECTION + DIFFERENCE --> A unchanged
                {
                    return new[] { (Brep)a.Clone() };
                }
                else if (SetMethod == BooleanOperation.Intersect) // NO INTERSECTION + INTERSECTION --> empty result
                {
                    return new Brep[] { };
                }
            }
            else if (facesIntersected.Length == 0) // Possible subset/superset
            {
                // Convex hulls are compared when both exist; otherwise the boxes around the faces'
                // surfaces are compared. Containment is then judged from a single vertex of the
                // other body, so bodies that overlap without containment fall through to the
                // disjoint answers below.
                bool overlap;
                if (a.ConvexHull != null && b.ConvexHull != null)
                {
                    overlap = Utility.DoOverlapOrTouch(a.ConvexHull, b.ConvexHull);
                }
                else
                {
                    // ComputeFacesBoundingBox gives null corners when any face has no parametric
                    // surfaces.
                    a.ComputeFacesBoundingBox(out var boundingA_min, out var boundingA_max, true);
                    b.ComputeFacesBoundingBox(out var boundingB_min, out var boundingB_max, true);
                    overlap = Utility.DoOverlapOrTouch(boundingA_min, boundingA_max, boundingB_min, boundingB_max);
                }
                if (overlap)
                {
                    // Only B's first vertex is tested. If it is inside A, B is taken to lie wholly
                    // within A. Difference then returns A and B joined into one body by
                    // CombineBreps, Intersect returns a copy of B, and Merge a copy of A.
                    if (a.IsPointInside(b.Vertices[0], approximate: true) == pointStatusType.Inside)
                    {
                        switch (SetMethod)
                        {
                            case BooleanOperation.Difference:
                                Brep clone = CombineBreps(new Brep[] { a, b }, tolerance, true);
                                return new Brep[] { clone };
                            case BooleanOperation.Intersect:
                                return new Brep[] { (Brep)b.Clone() };
                            case BooleanOperation.Merge:
                                return new Brep[] { (Brep)a.Clone() };
                            default:
                                break;
                        }
                    }
                    else if (b.IsPointInside(a.Vertices[0], approximate: true) == pointStatusType.Inside)
                    {
                        // When A lies inside B, Difference yields nothing, Intersect returns a
                        // copy of A, and Merge a copy of B. Any other operation value falls
                        // through to the switch below.
                        switch (SetMethod)
                        {
                            case BooleanOperation.Difference:
                                return new Brep[] { };
                            case BooleanOperation.Intersect:
                                return new Brep[] { (Brep)a.Clone() };
                            case BooleanOperation.Merge:
                                return new Brep[] { (Brep)b.Clone() };
                        }
                    }
                }
                // This is reached when no pair intersects and no containment answer was returned.
                // The bodies are treated as disjoint, and forceStop is set for each of the three
                // operations.
                switch (SetMethod)
                {
                    case BooleanOperation.Difference:
                        forceStop = true;
                        return new Brep[] { (Brep)a.Clone() };
                    case BooleanOperation.Merge:
                        forceStop = true;
                        return new[] { (Brep)a.Clone(), (Brep)b.Clone() };
                    case BooleanOperation.Intersect: // A and B are disjoint -> empty result
                        forceStop = true;
                        return new Brep[] { };
                    default:
                        break;
                }
            }

            // 3. MAP BOUNDARIES FOR BREP A
            populateBoundaryTrimmingUnitPar(edgeVerticesDictionaryA, aEdges, trimsMappingToA, false);

            // 4. MAP BOUNDARIES FOR BREP B
            populateBoundaryTrimmingUnitPar(edgeVerticesDictionaryB, bEdges, trimsMappingToB, false);

            // 5. IDENTIFY TANGENT FACES OF A WITHOUT INTERSECTION CURVES
            for (i = 0; i < a.Faces.Length; i++)
            {
                // Merge only: an untrimmed A face with an opposite tangency is marked Visited when
                // a kept trim of the tangent B face names this face as its first onTangentFaces
                // entry. The scan stops at that match.
                if (!aRelatedTrims.ContainsKey(i) && a.Faces[i].tangentFacesIndices != null && SetMethod == BooleanOperation.Merge && !a.Faces[i].Visited)
                {
                    bool addUnboundedTangency = true;
                    for (int j = 0; j < a.Faces[i].tangentFacesType.Count; j++)
                    {
                        if (a.Faces[i].tangentFacesType[j] == Face.tangentType.coplanarOpposite || a.Faces[i].tangentFacesType[j] == Face.tangentType.coincidentOpposite)
                        {
                            int bFaceTangentIndex = a.Faces[i].tangentFacesIndices[j];
                            if (bRelatedTrims.TryGetValue(bFaceTangentIndex, out var bAdjacentBoundary))
                            {
                                for (int k = 0; k < bAdjacentBoundary.Count; k++)
                                {
                                    if (((TrimCurve)bAdjacentBoundary[k]).onTangentFaces != null && ((TrimCurve)bAdjacentBoundary[k]).onTangentFaces[0] == i)
                                    {
                                        addUnboundedTangency = false;
                                        a.Faces[i].Visited = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!addUnboundedTangency)
                            break;
                    }
                }

                // For operations other than Merge, an untrimmed, unvisited A face with tangent
                // partners is checked for a matching B face. In Difference, a match marks both
                // faces Visited and adds nothing. Otherwise a match adds the face through
                // AddTangentFace, and a failed add returns null.
                if (!aRelatedTrims.ContainsKey(i) && !a.Faces[i].Visited && SetMethod != BooleanOperation.Merge && a.Faces[i].tangentFacesIndices != null) // identify unbounded tangent faces
                {
                    bool matching = HasMatchingTangentFace(a, b, a.Faces[i], tolerance, out var tangentFace);
                    if (SetMethod == BooleanOperation.Difference && matching && tangentFace != null)
                    {
                        a.Faces[i].Visited = true;
                        tangentFace.Visited = true;
                    }
                    else if (matching && !a.AddTangentFace(i, faces, aRelatedTrims, true, vertices, verticesDictionaryA, edges, boundaryVerticesDictionaryA, false))
                        return null;
                }
            }

            // 6. CROP EVERY FACE OF A
            for (i = 0; i < a.Faces.Length; i++)
            {
                Face fa = a.Faces[i];
                // A face is cropped when it received trims or, except in Intersect, when it has
                // edges flagged for splitting. && binds before ||, so the operation test applies
                // only to the second condition.
                if (aRelatedTrims.ContainsKey(i) || fa.hasEdgesToSplit && SetMethod != BooleanOperation.Intersect)
                {
                    fa.Visited = true;
                    // Merge, Intersect and Difference each set at least one keep flag, so
                    // a_inverted is false for them; it is true only for other operation values.
                    bool a_inverted = !(keepAIntersection || keepBIntersection);

                    bool result = TrimFace(a, i, aEdges, trimsMappingToA, boundaryVerticesDictionaryA, verticesDictionaryA, aRelatedTrims, edges, vertices, faces, null, null, null, a_inverted);
                    if (!result)
                        return null;
                }
            }

            // 7. CROP EVERY FACE OF B
            for (i = 0; i < b.Faces.Length; i++)
            {
                Face fb = b.Faces[i];
                // B candidates are faces with trims, faces with any tangent partner, and, in
                // Merge, faces with edges flagged for splitting. Untrimmed candidates that have a
                // tangent type list go through the checks below, which can skip them with
                // continue. Every other candidate goes straight to TrimFace.
                if (bRelatedTrims.ContainsKey(i) || fb.tangentFacesIndices != null || fb.hasEdgesToSplit && SetMethod == BooleanOperation.Merge)
                {
                    bool addUnboundedTangency = true;
                    if (!bRelatedTrims.ContainsKey(i) && fb.tangentFacesType != null)
                    {
                        for (int j = 0; j < fb.tangentFacesType.Count; j++)
                        {
                            if (fb.tangentFacesType[j] == Face.tangentType.coplanarOpposite || fb.tangentFacesType[j] == Face.tangentType.coincidentOpposite)
                            {
                                int aFaceTangentIndex = fb.tangentFacesIndices[j]; // find index of adjacent tangency
                                if (aRelatedTrims.TryGetValue(aFaceTangentIndex, out var aAdjacentBoundary))
                                {
                                    for (int k = 0; k < aAdjacentBoundary.Count; k++)
                                    {
                                        // A kept A trim whose second onTangentFaces entry is this
                                        // B face already bounds it, so the face is skipped.
                                        if (((TrimCurve)aAdjacentBoundary[k]).onTangentFaces != null && ((TrimCurve)aAdjacentBoundary[k]).onTangentFaces[1] == i)
                                        {
                                            addUnboundedTangency = false; // don't need to add the unbounded face
                                            fb.Visited = true;
                                            break;
                                        }
                                    }
                                }
                                else if (SetMethod == BooleanOperation.Merge)
                                {
                                    // In Merge, when the opposite-tangent A face has no trims, a
                                    // successful checkBounded skips this B face. The dictionary is
                                    // a fresh scratch map sized to A's edge count.
                                    var hashIndicesFaceB = new Dictionary<int, int>(a.Edges.Length);
                                    // check that the coplanar first loop is contained in the tangent face
                                    if (a.Faces[aFaceTangentIndex].checkBounded(fb, a.RebuildTolerance, ref hashIndicesFaceB, out bool _, true))
                                    {
                                        addUnboundedTangency = false;
                                        fb.Visited = true;
                                        break;
                                    }
                                }
                            }
                            if (!addUnboundedTangency)
                                break;
                        }

                        if (!addUnboundedTangency)
                            continue;

                        if (!bRelatedTrims.ContainsKey(i))
                        {
                            // Each outer-loop segment is sampled at its domain midpoint.
                            // allWithinA turns false once a midpoint is outside A. noneWithinA
                            // turns false once a midpoint lies on none of the tangent A faces'
                            // surfaces. The scan stops early when both flags are false.
                            bool allWithinA = true;
                            bool noneWithinA = true;
                            foreach (OrientedEdge oe in fb.Loops[0].Segments)
                            {
                                // check if all the segments are within a
                                ICurve edge = oe.GetOrientedCurve(b.Edges);
                                var curveDomain = edge.Domain;
                                Point3D pointOnEdge = edge.PointAt(curveDomain.Mid);
                                if (a.IsPointInside(pointOnEdge, true) == pointStatusType.Outside)
                                {
                                    allWithinA = false;
                                    if (!noneWithinA)
                                        break;
                                }

                                // check if all the segments are within a tangent face
                                bool withinTangentFaceA = false;

                                for (int j = 0; j < fb.tangentFacesIndices.Count; j++)
                                {
                                    // Only Parametric[0] of each tangent A face is tested, within
                                    // _rebuildTol.
                                    if (a.Faces[fb.tangentFacesIndices[j]].Parametric[0].isPointOnSurface(pointOnEdge, _rebuildTol))
                                    {
                                        withinTangentFaceA = true;
                                        break;
                                    }
                                }

                                if (!withinTangentFaceA)
                                {
                                    noneWithinA = false;
                                    if (!allWithinA)
                                        break;
                                }
                            }

                            // Resulting rule: outside Merge, the face is trimmed only when no
                            // midpoint is outside A and at least one midpoint is off every tangent
                            // A surface. In Merge, the face is trimmed unless that same condition
                            // holds. For example, in Merge a face whose midpoints are all inside A
                            // and off the tangent surfaces is skipped.
                            if (noneWithinA && SetMethod != BooleanOperation.Merge)
                                continue;

                            if (allWithinA && !noneWithinA)
                            {
                                if (SetMethod == BooleanOperation.Merge)
                                    continue;
                            }
                            else if (SetMethod != BooleanOperation.Merge)
                                continue;
                        }
                    }

                    // B faces are marked Visited before trimming, as A faces are in step 6.
                    fb.Visited = true;

                    // B's faces are trimmed inverted only in Difference.
                    bool b_inverted = SetMethod == BooleanOperation.Difference;

                    // Identify tangent color and material
                    string tangentMaterialName = fb.tangentFacesIndices == null ? null : a.Faces[fb.tangentFacesIndices[0]].MaterialName;
                    // The color, material name and face data of the first tangent A face are
                    // passed to TrimFace for B. Faces without tangent partners pass null for all
                    // three.
                    System.Drawing.Color? tangentColor = fb.tangentFacesIndices == null ? (System.Drawing.Color?)null : a.Faces[fb.tangentFacesIndices[0]].Color;
                    object tangentObj = fb.tangentFacesIndices == null ? null : a.Faces[fb.tangentFacesIndices[0]].FaceData;

                    bool result = TrimFace(b, i, bEdges, trimsMappingToB, boundaryVerticesDictionaryB, verticesDictionaryB, bRelatedTrims, edges, vertices, faces, tangentColor, tangentMaterialName, tangentObj, b_inverted);

                    if (!result)
                        return null;
                }
            }

            // A result Brep is built only when all three lists are non-empty. Otherwise the empty
            // array reports an empty result, not a failure.
            if (vertices.Count > 0 && edges.Count > 0 && faces.Count > 0)
            {
                Point3D[] verts = vertices.ToArray();
                Edge[] edgs = edges.ToArray();
                Face[] fces = faces.ToArray();

                cleanupEdges(verts, edgs, fces, new Face[0][], true);

                Brep intersBrep = new Brep(verts,
                                        edgs,
                                        fces,
                                        null,
                                        tolerance);
                // The assembled body may hold several disconnected pieces, and SplitIntoComponents
                // separates them. A null from it returns the body whole.
                Brep[] ret = SplitIntoComponents(intersBrep);
                if (ret == null)
                    ret = new[] { intersBrep };
                return ret;
            }
            else
                return new Brep[] { };
        }

        /// <summary>
        /// Returns true when face, a face of a, has a non-opposite tangent face in b with the same
        /// number of loops and outer-loop segments, and the first edge of face's outer loop
        /// overlaps some edge of that face's outer loop. Every loop edge of face must already be
        /// OnBothEdges or Included; otherwise the method returns false at once. tangentFace holds
        /// the last candidate examined, so it is only meaningful when true is returned.
        /// </summary>
        private static bool HasMatchingTangentFace(Brep a, Brep b, Face face, double tolerance, out Face tangentFace)
        {
            tangentFace = null;

            for (int m = 0; m < face.Loops.Length; m++)
            {
                Loop loop = face.Loops[m];
                for (int n = 0; n < loop.Segments.Length; n++)
                {
                    Edge edge = a.Edges[loop.Segments[n].CurveIndex];
                    if (edge.SplitStatus != SplitEdgeStatus.OnBothEdges && edge.SplitStatus != SplitEdgeStatus.Included) // stop search, if surface can not be established
                        return false;
                }
            }

            // Only the first outer-loop edge is compared; the remaining edges only have to match
            // in count.
            Edge firstEdge = a.Edges[face.Loops[0].Segments[0].CurveIndex];
            // tangentFacesIndices and tangentFacesType are parallel lists that the linking methods
            // fill together, so index i addresses both.
            int[] tangentIndices = face.tangentFacesIndices.ToArray();
            bool found = false;

            for (int i = 0; i < tangentIndices.Length; i++)
            {
                if (face.tangentFacesType[i] != Face.tangentType.coplanarOpposite && face.tangentFacesType[i] != Face.tangentType.coincidentOpposite)
                {
                    tangentFace = b.Faces[tangentIndices[i]];
                    if (tangentFace.Loops.Length == face.Loops.Length && tangentFace.Loops[0].Segments.Length == face.Loops[0].Segments.Length)
                    {
                        for (int j = 0; j < tangentFace.Loops[0].Segments.Length; j++)
                        {
                            Edge otherEdge = b.Edges[tangentFace.Loops[0].Segments[j].CurveIndex];
                            // GetCurveOverlap returning -1 means no overlap; any other value
                            // counts as a match.
                            found = Utility.GetCurveOverlap(firstEdge.Curve, otherEdge.Curve, out bool _) != -1;
                            if (found)
                                break;
                        }
                        if (found)
                            break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Tests every pair of faces of a and b, so |A| times |B| calls to isAtangent. Each tangent
        /// pair is recorded on both faces: the other face's index goes into tangentFacesIndices,
        /// and the tangency type goes at the same position in tangentFacesType. The B face is
        /// marked Visited. Returns the number of pairs found, and calling it again on the same
        /// bodies appends the same pairs again.
        /// </summary>
        private static int LinkTangentFaces(Brep a, Brep b, bool checkNormalsToo)
        {
            var faceCnt = 0;

            for (int i = 0; i < a.Faces.Length; i++)
            {
                for (int j = 0; j < b.Faces.Length; j++)
                {
                    if (a.Faces[i].isAtangent(b.Faces[j], out var onTangent, checkNormalsToo))
                    {
                        if (a.Faces[i].tangentFacesIndices == null)
                        {
                            a.Faces[i].tangentFacesIndices = new List<int> { j };
                            a.Faces[i].tangentFacesType = new List<Face.tangentType> { onTangent };
                        }
                        else
                        {
                            a.Faces[i].tangentFacesIndices.Add(j);
                            a.Faces[i].tangentFacesType.Add(onTangent);
                        }

                        if (b.Faces[j].tangentFacesIndices == null)
                        {
                            b.Faces[j].tangentFacesIndices = new List<int> { i };
                            b.Faces[j].tangentFacesType = new List<Face.tangentType> { onTangent };
                        }
                        else
                        {
                            b.Faces[j].tangentFacesIndices.Add(i);
                            b.Faces[j].tangentFacesType.Add(onTangent);
                        }
                        b.Faces[j].Visited = true;
                        faceCnt++;
                    }
                }
            }
            return faceCnt;
        }

        /// <summary>
        /// Performs the same pairwise scan with isAtangentOpposite, which returns a type instead of
        /// a bool. Pairs already listed on A's face are skipped, so a pair linked by
        /// LinkTangentFaces keeps its first type and is not duplicated. Each new pair with a type
        /// other than none is recorded on both faces and marks the B face Visited.
        /// </summary>
        private static int LinkTangentFacesByType(Brep a, Brep b, bool checkNormalsToo)
        {
            var faceCnt = 0;

            for (int i = 0; i < a.Faces.Length; i++)
            {
                for (int j = 0; j < b.Faces.Length; j++)
                {
                    Face.tangentType onTangent = a.Faces[i].isAtangentOpposite(b.Faces[j]);

                    if (a.Faces[i].tangentFacesIndices == null || !a.Faces[i].tangentFacesIndices.Contains(j))
                    {
                        if (onTangent != Face.tangentType.none)
                        {
                            if (a.Faces[i].tangentFacesIndices == null)
                            {
                                a.Faces[i].tangentFacesIndices = new List<int> { j };
                                a.Faces[i].tangentFacesType = new List<Face.tangentType> { onTangent };
                            }
                            else
                            {
                                a.Faces[i].tangentFacesIndices.Add(j);
                                a.Faces[i].tangentFacesType.Add(onTangent);
                            }

                            if (b.Faces[j].tangentFacesIndices == null)
                            {
                                b.Faces[j].tangentFacesIndices = new List<int> { i };
                                b.Faces[j].tangentFacesType = new List<Face.tangentType> { onTangent };
                            }
                            else
                            {
                                b.Faces[j].tangentFacesIndices.Add(i);
                                b.Faces[j].tangentFacesType.Add(onTangent);
                            }
                            b.Faces[j].Visited = true;
                            faceCnt++;
                        }
                    }
                }
            }
            return faceCnt;
        }


        /// <summary>
        /// Collects the two control-box corners of each face surface's shrunk form and returns the
        /// box enclosing them all. If any face has no parametric surfaces, min and max are both
        /// null. Each shrunk surface's localMin and localMax are overwritten along the way.
        /// </summary>
        private void ComputeFacesBoundingBox(out Point3D min, out Point3D max, bool includePcurves)
        {
            List<Point3D> pts = new List<Point3D>();

            foreach (Face fb in Faces)
            {
                if (fb.Parametric == null)
                {
                    min = max = null;
                    return;
                }

                foreach (Surface surface in fb.Parametric)
                {
                    surface.updateShrunk();
                    surface.shrunk.ControlBoundingBox(out surface.shrunk.localMin, out surface.shrunk.localMax);
                    pts.Add(surface.shrunk.localMin);
                    pts.Add(surface.shrunk.localMax);
                }
            }
            Utility.ComputeBoundingBox(pts.ToArray(), out min, out max);
        }


        /// <summary>
        /// Relates an intersection point to one edge of this Brep. The point is first snapped to
        /// the first shared vertex closer than _rebuildTol, and that index goes to
        /// aBoarderVertexFrom. It is then projected on the edge curve, and a projection farther
        /// than _rebuildTol returns -1 with no further change. An interior parameter marks a split
        /// and returns -1. A parameter at either end returns that end's index in this Brep's
        /// Vertices, while aBoarderVertexFrom holds the index in the shared list.
        /// </summary>
        private int GetVertexIndexOnEdge(Edge edge, Vertex sourceVertex, List<Point3D> vertices, Dictionary<int, Dictionary<double, int>> edgeVerticesDictionaryA,
            int currentTrimEdgeA, Dictionary<int, int> hashIndicesOtherMesh, out int aBoarderVertexFrom, bool checkFacePointsLength)
        {
            double par = 0.0;
            aBoarderVertexFrom = -1;

            for (int m = 0; m < vertices.Count; m++)
            {
                if (Point3D.Distance(vertices[m], sourceVertex) < _rebuildTol)
                {
                    aBoarderVertexFrom = m;
                    sourceVertex = (Vertex)vertices[aBoarderVertexFrom];
                    break;
                }
            }

            // par receives the parameter of the closest point on the curve, and the distance check
            // below rejects edges the point is not on.
            edge.Curve.ClosestPointTo(sourceVertex, out par);

            if (Point3D.Distance(sourceVertex, edge.Curve.PointAt(par)) > _rebuildTol) // non matching vertices
                return -1;

            // The interior test requires the parameter to lie in the domain and differ from both
            // ends, compared with the domain length as reference, so a point a hair from an
            // endpoint counts as that endpoint. Example: on domain [0, 10], par 4 is a split,
            // while a par equal to 10 within tolerance goes to the end branch.
            if (edge.Curve.Domain.Includes(par, true))
            {
                if (!Utility.AreEqual(par, edge.Curve.Domain.Low, edge.Curve.Domain.Length)) // this handles microscopic cuts
                {
                    if (!Utility.AreEqual(par, edge.Curve.Domain.High, edge.Curve.Domain.Length))
                    {
                        if (aBoarderVertexFrom == -1)
                        {
                            aBoarderVertexFrom = vertices.Count;
                            vertices.Add(sourceVertex);
                        }

                        // The edge becomes NeedToTrim, a status the filtering step never
                        // overwrites. Unless checkFacePointsLength is set, its one or two parent
                        // faces get hasEdgesToSplit, which the crop steps of ComputeBoolean read.
                        edge.SplitStatus = SplitEdgeStatus.NeedToTrim;
                        if (!checkFacePointsLength)
                        {
                            _faces[edge.Parents[0]].hasEdgesToSplit = true;
                            if (edge.Parents.Length > 1)
                                _faces[edge.Parents[1]].hasEdgesToSplit = true;
                        }

                        // The split is stored under currentTrimEdgeA as a parameter-to-vertex
                        // entry. A second point at exactly the same parameter keeps the first
                        // entry.
                        if (!edgeVerticesDictionaryA.TryGetValue(currentTrimEdgeA, out var dict))
                        {
                            dict = new Dictionary<double, int>();
                            edgeVerticesDictionaryA.Add(currentTrimEdgeA, dict);
                        }

                        if (!dict.ContainsKey(par))
                            dict.Add(par, aBoarderVertexFrom);

                        // A split returns -1 just like a miss; the split shows only in the edge
                        // status and the dictionary entry.
                        return -1;
                    }
                }
            }


            {
                // At the start of the edge, the existing vertex is marked Visited. If the point
                // matched no shared vertex, the vertex is copied into vertices with its Parents
                // set to null on the copy only. Its index here is then mapped to the shared index
                // in hashIndicesOtherMesh, and an existing mapping is kept.
                if (Utility.AreEqual(par, edge.Curve.Domain.Low, edge.Curve.Domain.Length))
                {
                    ((Vertex)Vertices[edge.StartPointIndex]).Visited = true;
                    // Add index to source
                    if (aBoarderVertexFrom == -1)
                    {
                        aBoarderVertexFrom = vertices.Count;

                        Vertex clonedVertex = (Vertex)Vertices[edge.StartPointIndex].Clone();
                        clonedVertex.Parents = null;
                        vertices.Add(clonedVertex);
                    }
                    // Add index to other
                    if (!hashIndicesOtherMesh.ContainsKey(edge.StartPointIndex))
                        hashIndicesOtherMesh.Add(edge.StartPointIndex, aBoarderVertexFrom);

                    return edge.StartPointIndex;
                }
            }

            {
                // The end of the edge is handled the same way. A parameter outside the domain that
                // matches neither end returns -1.
                if (Utility.AreEqual(par, edge.Curve.Domain.High, edge.Curve.Domain.Length))
                {
                    ((Vertex)Vertices[edge.EndPointIndex]).Visited = true;
                    // Add index to source
                    if (aBoarderVertexFrom == -1)
                    {
                        aBoarderVertexFrom = vertices.Count;

                        Vertex clonedVertex = (Vertex)Vertices[edge.EndPointIndex].Clone();
                        clonedVertex.Parents = null;
                        vertices.Add(clonedVertex);
                    }
                    // Add index to other
                    if (!hashIndicesOtherMesh.ContainsKey(edge.EndPointIndex))
                        hashIndicesOtherMesh.Add(edge.EndPointIndex, aBoarderVertexFrom);

                    return edge.EndPointIndex;
                }
            }
            return -1;
        }


        /// <summary>
        /// Builds the loops of the faces produced by cutting face aIndex of this Brep with its
        /// trims from boundedTrimsRefer. Each surface of the face is split by SplitSurfaceByCurves;
        /// a result of -1 returns an empty array and -2 returns null. Each trimming contour of
        /// every split surface is walked curve by curve into oriented edges. Intersection curves
        /// point into bEdges, and boundary curves are matched to segments of the original face
        /// loops and passed to AddBoundarySegment.
        /// </summary>
        internal Loop[][] BuildFaceLoops(int aIndex, int bIndex, List<Edge> aEdges, List<Edge> bEdges, Dictionary<int, List<int>> bTrimsMapping, Dictionary<int, int> aBoundaryVerticesMapping,
            Dictionary<int, int> bBoundaryVerticesMapping, List<Point3D> vertices, List<Face> faces, Dictionary<int, List<ICurve>> boundedTrimsRefer, out Surface[] createdSurfaces, bool checkDuplicate)
        {
            // These empty arrays are returned as they are when the face has no parametric
            // surfaces.
            Loop[][] trimmingContours = new Loop[0][];
            createdSurfaces = new Surface[0];

            TrimCurve trimC;
            OrientedEdge sourceEdge;
            int i, k, m;
            Face tmpFace;
            int h;
            List<Surface> cachedSurfaces;
            Region tmpTrim;
            List<Loop> loops;

            // curves stays null when the face has no entry in boundedTrimsRefer, and is passed on
            // unchanged.
            boundedTrimsRefer.TryGetValue(aIndex, out List<ICurve> curves);
            tmpFace = Faces[aIndex];

            // Each pass replaces createdSurfaces and trimmingContours, so with several surfaces
            // the returned arrays describe the last one.
            for (h = 0; h < tmpFace.Parametric.Length; h++)
            {
                int bDuplIndex = SplitSurfaceByCurves(tmpFace.Parametric[h], curves, aBoundaryVerticesMapping, out double minimumDistance, out cachedSurfaces);
                if (bDuplIndex == -1)
                    return new Loop[0][];
                else if (bDuplIndex == -2)
                    return null;

                createdSurfaces = cachedSurfaces.ToArray();
                // There is one entry per split surface. An entry stays null when that surface's
                // trimming has no contours, because it is assigned inside the contour loop.
                trimmingContours = new Loop[cachedSurfaces.Count][];

                for (i = 0; i < cachedSurfaces.Count; i++)
                {
                    tmpTrim = cachedSurfaces[i].Trimming;
                    loops = new List<Loop>(tmpTrim.ContourList.Count);

                    for (k = 0; k < tmpTrim.ContourList.Count; k++)
                    {
                        ICurve[] individualCurves = tmpTrim.ContourList[k].GetIndividualCurves();

                        List<OrientedEdge> segments = new List<OrientedEdge>(individualCurves.Length);

                        // currentTrimCurve walks the contour's curves. currentSourceEdgeIndex
                        // walks the original face's loops looking for the loop that holds the
                        // current curve's edge, and resets to 0 after each consumed curve. If no
                        // loop holds the edge, the walk ends and the remaining curves of the
                        // contour get no segment.
                        int currentTrimCurve = 0;
                        int currentSourceEdgeIndex = 0;

                        while (currentTrimCurve < individualCurves.Length && currentSourceEdgeIndex < tmpFace.Loops.Length)
                        {
                            bool addTrimCurve = false;
                            OrientedEdge[] currentSourceEdges = tmpFace.Loops[currentSourceEdgeIndex].Segments;

                            // Every individual curve of a trimming contour must be a TrimCurve;
                            // the cast throws otherwise.
                            trimC = (TrimCurve)individualCurves[currentTrimCurve];
                            int trimEdgeIndex = trimC.EdgeIndex;

                            // A trim curve without an edge is tolerated and skipped only when
                            // shorter than _rebuildTol; a longer one makes the method return null.
                            if (trimC.EdgeIndex == -1)
                            {
                                if (trimC.Edge.Length() > _rebuildTol)
                                    return null;

                                currentTrimCurve++;
                                currentSourceEdgeIndex = 0;
                                continue;
                            }

                            if (trimEdgeIndex != -1)
                            {
                                // Intersection curves carry the index of their new edge in bEdges.
                                // Direction is sampled two thirds along the trim's domain: the
                                // point is projected onto the edge curve, and the segment's
                                // direction flag records whether the two tangents coincide.
                                // Example: domain [0, 3] is sampled at parameter 2.
                                if (trimC.FromBooleanIntersection)
                                {
                                    int faceBIndex = trimEdgeIndex;

                                    double samplePar = trimC.Edge.Domain.Low + trimC.Edge.Domain.Length / 3 * 2;
                                    bEdges[faceBIndex].Curve.Project(trimC.Edge.PointAt(samplePar), out var otherParameter);
                                    sourceEdge = new OrientedEdge(faceBIndex, Vector3D.AreCoincident(trimC.Edge.TangentAt(samplePar), bEdges[faceBIndex].Curve.TangentAt(otherParameter)));

                                    addTrimCurve = true;
                                    segments.Add(sourceEdge);
                                    // Clearing the flag makes any later walk over this same curve
                                    // object take the boundary-edge branch.
                                    trimC.FromBooleanIntersection = false;
                                }
                                else
                                {
                                    for (m = 0; m < currentSourceEdges.Length; m++)
                                    {
                                        if (currentSourceEdges[m].CurveIndex == trimEdgeIndex)
                                        {
                                            sourceEdge = currentSourceEdges[m];
                                            currentSourceEdges[m] = sourceEdge;
                                            addTrimCurve = true;

                                            // An original edge that is Included or NotSet and has
                                            // two parent faces brings in the face on its other
                                            // side through AddTangentFace. A failed add returns
                                            // null.
                                            if (Edges[sourceEdge.CurveIndex].SplitStatus == SplitEdgeStatus.Included || Edges[sourceEdge.CurveIndex].SplitStatus == SplitEdgeStatus.NotSet)
                                            {
                                                var boarderCnt = Edges[sourceEdge.CurveIndex].Parents.Length;
                                                if (boarderCnt > 1)
                                                {
                                                    // The other parent is whichever of the two parents
                                                    // is not aIndex.
                                                    var secondSampledFaceIndex = Edges[sourceEdge.CurveIndex].Parents[0] == aIndex ? Edges[sourceEdge.CurveIndex].Parents[1] : Edges[sourceEdge.CurveIndex].Parents[0];

                                                    bool result = AddTangentFace(secondSampledFaceIndex, faces, boundedTrimsRefer, true, vertices, bBoundaryVerticesMapping, bEdges, aBoundaryVerticesMapping, checkDuplicate);
                                                    if (!result)
                                                        return null;
                                                }
                                            }
                                            bTrimsMapping.TryGetValue(trimEdgeIndex, out var bound);
                                            // AddBoundarySegment receives the segments list along
                                            // with the boundary mapping of this edge. A return of
                                            // 1 makes the walk fetch the contour's curves again
                                            // before moving on, and -1 returns null.
                                            int vertFrom = AddBoundarySegment(sourceEdge, trimEdgeIndex, aEdges, bEdges, bound, aBoundaryVerticesMapping, vertices, bBoundaryVerticesMapping, cachedSurfaces[i], segments, k, currentTrimCurve);

                                            if (vertFrom == 1) // solution is unique
                                            {
                                                individualCurves = tmpTrim.ContourList[k].GetIndividualCurves();
                                                break;
                                            }

                                            if (vertFrom == -1)
                                                return null;
                                            break;
                                        }
                                    }
                                }
                                // A consumed curve advances the walk and restarts the loop search;
                                // otherwise the next loop of the face is searched for the same
                                // curve.
                                if (addTrimCurve)
                                {
                                    currentTrimCurve++;
                                    currentSourceEdgeIndex = 0;
                                }
                                else
                                    currentSourceEdgeIndex++;
                            }
                        }

                        // A contour that yielded no segments adds no loop.
                        if (segments.Count > 0)
                            loops.Add(new Loop(segments.ToArray(), true));
                        trimmingContours[i] = loops.ToArray();
                    }
                }
            }
            return trimmingContours;
        }
    }
}
