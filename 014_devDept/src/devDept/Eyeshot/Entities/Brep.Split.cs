/*
 * Cuts or splits a boundary-representation solid with a plane or a surface and rebuilds its
 * vertices, edges and faces into fresh lists. SplitBy clones the solid twice and cuts the clones
 * with opposite orientations through CutBy. CutBy clones the cutter, optionally flips it, and
 * hands it to nix, which intersects it with the faces, turns the intersection curves into new
 * edges, can add a cap face, rebuilds the split faces and then takes over the first resulting
 * piece. The edge helpers share edgeMap, which records the new index of each old edge so every old
 * edge is copied once, and they all go through AddEdge, which drops duplicates. Visited flags and
 * SplitStatus on edges and faces carry state between the passes, and ResetFlags clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace
    {
        /// <summary>
        /// Maps one oriented segment of a split face's loop onto an edge in newEdges, choosing how
        /// to copy the old edge from its SplitStatus. It appends the resulting oriented edge to
        /// newSegments and points the trim at the new index. It returns -1 on failure, 0 when the
        /// trim was used as it is, and 1 when the trim was cut into pieces and the contour at
        /// contourIndex was replaced.
        /// </summary>
        private int AddSplitSegment(
            Brep.OrientedEdge segment, int edgeIndex, List<Brep.Edge> oldEdges, List<Brep.Edge> newEdges,
            List<int> edgesToTrim, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Surface surface, List<Brep.OrientedEdge> newSegments, int contourIndex,
            int curveIndex
        )
        { int newIndex = -1; 
 Brep.Edge edge;
            double tolerance;
            List<ICurve> curves;
            int index;
            TrimCurve trim;
            TrimCurve trimCopy;
            Entity copy;
            bool split = false;
            edge = oldEdges[edgeIndex];
            List<ICurve> newCurves;
            Brep.SplitEdgeStatus status = edge.SplitStatus;
            // The trim is the curveIndex-th piece when the contour is a CompositeCurve, otherwise
            // the contour itself; both casts expect a TrimCurve.
            trim = (TrimCurve)(surface.Trimming.ContourList[contourIndex] is CompositeCurve ? ((CompositeCurve)surface.Trimming.ContourList[contourIndex]).CurveList[curveIndex] : surface.Trimming.ContourList[contourIndex]);
            // SplitTrimCurve may swap trimCopy for its first piece, so the search works on a clone
            // while trim keeps the original curve.
            trimCopy = (TrimCurve)trim.Clone();
            // The tolerance is capped at one hundredth of the 3D edge length, so a 0.5-long edge
            // uses at most 0.005 even when RebuildTolerance is larger.
            tolerance = Math.Min(RebuildTolerance, trimCopy.Edge.Length() / 100);
            // ToList makes a separate list of the contour's pieces; SplitTrimCurve edits this
            // list, and when a split happens it becomes the new contour.
            curves = (from curve in surface.Trimming.ContourList[contourIndex].GetIndividualCurves() select curve).ToList();
            switch (status)
            {
                // For an edge that needs trimming, an existing sub-edge from edgesToTrim that
                // matches the trim's 3D edge is tried first. Only when none matches is the trim
                // cut at those edges' end points, and the search is repeated on the first piece.
                case Brep.SplitEdgeStatus.NeedToTrim:
                    newIndex = FindSubEdge(trimCopy, edgesToTrim, edgeMap, oldEdges, newEdges, newVertices, vertexMap, tolerance, ref edgeIndex, ref edge);
                    if (newIndex == -1)
                    {
                        if (SplitTrimCurve(oldEdges, edgesToTrim, curveIndex, curves, false, ref trimCopy, ref split))
                        {
                            newIndex = FindSubEdge(trimCopy, edgesToTrim, edgeMap, oldEdges, newEdges, newVertices, vertexMap, tolerance, ref edgeIndex, ref edge);
                        }
                        else
                        {
                            // A trim that cannot be cut at any interior point ends the mapping of
                            // this segment.
                            return -1;
                        }
                    }
                    break;
                case Brep.SplitEdgeStatus.NotAssigned:
                case Brep.SplitEdgeStatus.Included:
                case Brep.SplitEdgeStatus.OnBothEdges:
                    // A status equal to 0 is promoted to Included; OnBothEdges and Included are
                    // kept.
                    edge.SplitStatus = edge.SplitStatus == 0 ? Brep.SplitEdgeStatus.Included : edge.SplitStatus;
                    // With these statuses neither StartFromVertex nor EndToVertex holds, so either
                    // helper remaps both end vertices. Sense only decides which helper runs, and
                    // with it the order of the two nhv calls.
                    if (segment.Sense)
                    {
                        newIndex = AddEndSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    }
                    else
                    {
                        newIndex = AddStartSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    }
                    break;
                case Brep.SplitEdgeStatus.EndToVertex:
                    newIndex = AddEndSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    break;
                case Brep.SplitEdgeStatus.StartFromVertex:
                    newIndex = AddStartSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    break;
                case Brep.SplitEdgeStatus.MiddleSubEdge:
                    newIndex = AddMiddleSubEdge(edgeIndex, newEdges, edgeMap, edge, tolerance);
                    break;
                // A NewEdge edge already sits in newEdges, so its index must be in edgeMap; a
                // missing key makes the indexer throw.
                case Brep.SplitEdgeStatus.NewEdge:
                    newIndex = edgeMap[edgeIndex];
                    break;
            }
            if (newIndex == -1)
            {
                return -1;
            }
            // Marking the old edge lets CopyFace tell that it already has a mapped copy.
            oldEdges[edgeIndex].Visited = true;
            // The new oriented edge counts as running with the trim only if the trim's start lies
            // within tolerance of the new edge's start vertex and both start tangents coincide.
            bool sameSense = Point3D.Distance(trim.Edge.StartPoint, newVertices[newEdges[newIndex].StartPointIndex]) < tolerance && Vector3D.AreCoincident(trim.Edge.StartTangent, newEdges[newIndex].Curve.StartTangent);
            int count;
            Brep.OrientedEdge newSegment = new Brep.OrientedEdge(newIndex, sameSense);
            newSegments.Add(newSegment);
            // Both the trim and its copy get the new index, so the contour refers to newEdges
            // whichever object ends up in it.
            trim.EdgeIndex = newIndex;
            trimCopy.EdgeIndex = newIndex;
            if (split)
            {
                count = curves.Count;
                newCurves = new List<ICurve>(curves.Count);
                for (index = 0; index < count; index++)
                {
                    // Each piece is cloned, and EntityData, EdgeIndex and FromBooleanIntersection
                    // are copied onto the clone explicitly, before the pieces become the new
                    // CompositeCurve for this contour.
                    copy = (Entity)((Entity)curves[index]).Clone();
                    copy.EntityData = ((Entity)curves[index]).EntityData;
                    ((ICurve)copy).EdgeIndex = curves[index].EdgeIndex;
                    ((ICurve)copy).FromBooleanIntersection = curves[index].FromBooleanIntersection;
                    newCurves.Add((ICurve)copy);
                }
                surface.Trimming.ContourList[contourIndex] = new CompositeCurve(newCurves, false);
            }
            if (!split)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Projects the end point of each edge in edgeIndices onto the trim's 3D edge and keeps the
        /// parameters that fall strictly inside the domain. It maps each one linearly into the
        /// trim's own domain and cuts both curves at the matching parameters. The pieces replace
        /// curves[curveIndex] and follow it in order, and trim becomes the first piece. It returns
        /// false on null edgeIndices, on curveIndex -1, when no interior point is found, or when
        /// the two cuts give different piece counts.
        /// </summary>
        private static bool SplitTrimCurve(List<Brep.Edge> edges, List<int> edgeIndices, int curveIndex, List<ICurve> curves, bool useEdgeIndices, ref TrimCurve trim, ref bool split)
        { if (edgeIndices == null || curveIndex == -1) return false; 
Interval domain;
            int index;
            List<ICurve> trimPieces;
            double param;
            List<double> edgeParams;
            double trimParam;
            bool reversed;
            int position;
            List<ICurve> edgePieces;
            ICurve first = null;
            edgeParams = new List<double>();
            List<double> trimParams = new List<double>();
            reversed = false;
            for (position = 0; position < edgeIndices.Count; position++)
            {
                int vertexEdge = edgeIndices[position];
                Point3D endPoint = edges[vertexEdge].Curve.EndPoint;
                trim.Edge.Project(endPoint, out param);
                // reversed switches on once, when a projected parameter is lower than the first
                // stored one; from then on new parameters are inserted at the front. For example,
                // 0.7 followed by 0.3 gives the list [0.3, 0.7]. The test runs before the domain
                // check, so a parameter outside the domain can still switch it on.
                if (!reversed && edgeParams.Count > 0 && param < edgeParams[0])
                {
                    reversed = true;
                }
                domain = trim.Edge.Domain;
                // End points that project onto either end of the edge, within Utility.AreEqual
                // scaled by the domain length, are skipped so that no piece is degenerate.
                if (domain.Includes(param, true) &&
                    !Utility.AreEqual(param, domain.Low, domain.Length) &&
                    !Utility.AreEqual(param, domain.High, domain.Length))
                {
                    // This maps the edge parameter into the trim domain: with edge domain [0,10],
                    // trim domain [2,4] and param 5, trimParam = 5/10*2+2 = 3.
                    trimParam = (((param - (domain = trim.Edge.Domain)
                        .Low)
                        / (domain = trim.Edge.Domain)
                        .Length) *
                        (domain = trim.Domain)
                        .Length) +
                        (domain = trim.Domain)
                        .Low;
                    domain = trim.Domain;
                    // The mapped value must also lie strictly inside the trim domain before either
                    // list takes it.
                    if (domain.Includes(trimParam, true) && !Utility.AreEqual(trimParam, (domain = trim.Domain).Low, domain.Length) && !Utility.AreEqual(trimParam, (domain = trim.Domain).High, domain.Length))
                    {
                        if (reversed)
                        {
                            edgeParams.Insert(0, param);
                            trimParams.Insert(0, trimParam);
                        }
                        else
                        {
                            edgeParams.Add(param);
                            trimParams.Add(trimParam);
                        }
                        split = true;
                    }
                }
            }
            if (!split)
            {
                return false;
            }
            edgePieces = new List<ICurve>();
            trimPieces = new List<ICurve>();
            // Both curves are cut at matched parameter lists, so piece i of the edge belongs to
            // piece i of the trim; the count check below aborts if they disagree.
            UtilityEx.wdg(trim.Edge, edgeParams, edgePieces);
            UtilityEx.wdg(trim, trimParams, trimPieces);
            if (trimPieces.Count != edgePieces.Count)
            {
                return false;
            }
            for (index = 0; index < trimPieces.Count; index++)
            {
                // With useEdgeIndices, the pieces take the indices in edgeIndices in order, or
                // from the end when reversed. Otherwise every piece keeps the trim's own
                // EdgeIndex.
                int pieceEdgeIndex = useEdgeIndices ? reversed ? edgeIndices[edgeIndices.Count - index - 1] : edgeIndices[index] : trim.EdgeIndex;
                edgePieces[index].EdgeIndex = pieceEdgeIndex;
                // Each trim piece is replaced by the result of ntb on it and its matching edge
                // piece.
                trimPieces[index] = (ICurve)((Curve)trimPieces[index]).ntb(edgePieces[index]);
                if (index == 0)
                {
                    // The first piece takes the place of the original curve and the rest are
                    // inserted right after it, so the contour order is kept.
                    curves[curveIndex] = trimPieces[index];
                    first = curves[curveIndex];
                }
                else
                {
                    curves.Insert(curveIndex + index, trimPieces[index]);
                }
            }
            if (first != null)
            {
                trim = (TrimCurve)first;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Scans edgesToTrim for an old edge whose curve matches the trim's 3D edge, where
        /// UtilityEx.wen returns 0, and copies it into newEdges by its status. The loop does not
        /// stop at a match, so edge and edgeIndex come back holding the last match. result stays -1
        /// when nothing matches or a match has none of the three handled statuses.
        /// </summary>
        private int FindSubEdge(
            TrimCurve trim, List<int> edgeIndices, Dictionary<int, int> edgeMap, List<Brep.Edge> oldEdges, List<Brep.Edge> newEdges,
            List<Point3D> newVertices, Dictionary<int, int> vertexMap, double tolerance,
            ref int edgeIndex, ref Brep.Edge edge
        )
        { int result = -1; 
            foreach (int index in edgeIndices)
            {
                Brep.Edge candidate = oldEdges[index];
                bool reversed = false;
                if (UtilityEx.wen(candidate.Curve, trim.Edge, tolerance, ref reversed) == 0)
                {
                    edge = candidate;
                    edgeIndex = index;
                    if (candidate.SplitStatus == Brep.SplitEdgeStatus.StartFromVertex)
                    {
                        result = AddStartSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    }
                    if (candidate.SplitStatus == Brep.SplitEdgeStatus.EndToVertex)
                    {
                        result = AddEndSubEdge(edgeIndex, newEdges, edgeMap, newVertices, vertexMap, edge, tolerance);
                    }
                    if (candidate.SplitStatus == Brep.SplitEdgeStatus.MiddleSubEdge)
                    {
                        result = AddMiddleSubEdge(edgeIndex, newEdges, edgeMap, edge, tolerance);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Copies the edge once, reusing its curve and keeping its old vertex indices unchanged.
        /// Later calls with the same edgeIndex get the stored index from edgeMap.
        /// </summary>
        private int AddMiddleSubEdge(int edgeIndex, List<Brep.Edge> newEdges, Dictionary<int, int> edgeMap, Brep.Edge edge, double tolerance)
        { int result; if (!edgeMap.ContainsKey(edgeIndex))
            {
                result = AddEdge(new Brep.Edge(edge.Curve, edge.StartPointIndex, edge.EndPointIndex), newEdges, tolerance);
                edgeMap.Add(edgeIndex, result);
            }
            else
            {
                result = edgeMap[edgeIndex];
            }
            return result;
        }
        /// <summary>
        /// Clones the edge, always remaps the start vertex through nhv and remaps the end vertex
        /// too unless the status is StartFromVertex, in which case the end keeps its old index.
        /// Like AddMiddleSubEdge, it runs once per old edge and then returns the stored index.
        /// </summary>
        private int AddStartSubEdge(int edgeIndex, List<Brep.Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Brep.Edge edge, double tolerance)
        { Brep.Edge copy;
            int result;
            if (!edgeMap.ContainsKey(edgeIndex))
            {
                copy = (Brep.Edge)edge.Clone();
                copy.StartPointIndex = nhv(edge.StartPointIndex, newVertices, vertexMap, tolerance);
                if (edge.SplitStatus != Brep.SplitEdgeStatus.StartFromVertex)
                {
                    copy.EndPointIndex = nhv(edge.EndPointIndex, newVertices, vertexMap, tolerance);
                }
                // Clearing Parents means the copy carries no face references from the old solid.
                copy.Parents = null;
                result = AddEdge(copy, newEdges, tolerance);
                edgeMap.Add(edgeIndex, result);
            }
            else
            {
                result = edgeMap[edgeIndex];
            }
            return result;
        }
        /// <summary>
        /// Mirror of AddStartSubEdge: the end vertex is always remapped and the start vertex is
        /// remapped unless the status is EndToVertex.
        /// </summary>
        private int AddEndSubEdge(
            int edgeIndex, List<Brep.Edge> newEdges, Dictionary<int, int> edgeMap, List<Point3D> newVertices, Dictionary<int, int> vertexMap, Brep.Edge edge, double tolerance
        )
        { Brep.Edge copy; int result; if (!edgeMap.ContainsKey(edgeIndex))
            {
                copy = (Brep.Edge)edge.Clone();
                copy.EndPointIndex = nhv(edge.EndPointIndex, newVertices, vertexMap, tolerance);
                if (edge.SplitStatus != Brep.SplitEdgeStatus.EndToVertex)
                {
                    copy.StartPointIndex = nhv(edge.StartPointIndex, newVertices, vertexMap, tolerance);
                }
                copy.Parents = null;
                result = AddEdge(copy, newEdges, tolerance);
                edgeMap.Add(edgeIndex, result);
            }
            else
            {
                result = edgeMap[edgeIndex];
            }
            return result;
        }
        /// <summary>
        /// Returns the index of an existing edge with the same two vertex indices, in either order,
        /// whose curve matches; otherwise it appends the edge and returns the old count. For
        /// example, if edge 3 runs from vertex 5 to 8, a new edge from 8 to 5 with a matching curve
        /// returns 3. The scan is linear in the number of edges.
        /// </summary>
        private static int AddEdge(Brep.Edge edge, List<Brep.Edge> edges, double tolerance)
        { int result = -1; 
 bool found = false;
            for (int index = 0; index < edges.Count; index++)
            {
                bool reversed = false;
                if (
                    edges[index].StartPointIndex == edge.StartPointIndex && edges[index].EndPointIndex == edge.EndPointIndex ||
                    edges[index].StartPointIndex == edge.EndPointIndex && edges[index].EndPointIndex == edge.StartPointIndex
                   )
                {
                    // Matching vertices are not enough, because two different curves, such as two
                    // arcs, can join the same pair of vertices.
                    if (UtilityEx.wen(edges[index].Curve, edge.Curve, tolerance, ref reversed) == 0)
                    {
                        result = index;
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                result = edges.Count;
                edges.Add(edge);
            }
            return result;
        }
        /// <summary>
        /// Walks recursively from faceIndex across edges into neighbouring faces. For a face in
        /// facesToSplit, already visited, or with hasEdgesToSplit, it returns true at once, and
        /// these faces stop the walk. With keep, it copies each face's edges into newEdges and
        /// builds the face again; without keep, it only marks faces and gives edges the Excluded
        /// status. It returns false when an edge visited earlier has a status other than this
        /// walk's own, NewEdge or OnBothEdges.
        /// </summary>
        private bool CopyFace(
            int faceIndex, List<Brep.Face> newFaces, Dictionary<int, List<ICurve>> facesToSplit, bool keep, List<Point3D> newVertices, Dictionary<int, int> vertexMap,
            List<Brep.Edge> newEdges, Dictionary<int, int> edgeMap, bool flip
        )
        { if (facesToSplit.ContainsKey(faceIndex) || _faces[faceIndex].Visited || _faces[faceIndex].hasEdgesToSplit)
            {
                return true;
            }
            Brep.Edge edge;
            Brep.Face face;
            Brep.Loop loop;
            int segmentIndex;
            int tessellationIndex;
            int loopIndex;
            int newEdgeIndex;
            double tolerance;
            Plane plane;
            // One status is used for the whole walk: Included when keeping and Excluded when
            // dropping.
            Brep.SplitEdgeStatus status = keep ? Brep.SplitEdgeStatus.Included : Brep.SplitEdgeStatus.Excluded;
            Loop[] loops = new Brep.Loop[_faces[faceIndex].Loops.Length];
            for (loopIndex = 0; loopIndex < _faces[faceIndex].Loops.Length; loopIndex++)
            {
                loop = _faces[faceIndex].Loops[loopIndex];
                OrientedEdge[] segments = new Brep.OrientedEdge[loop.Segments.Length];
                for (segmentIndex = 0; segmentIndex < loop.Segments.Length; segmentIndex++)
                {
                    edge = Edges[loop.Segments[segmentIndex].CurveIndex];
                    if (edge.Visited && edge.SplitStatus != status && edge.SplitStatus != Brep.SplitEdgeStatus.NewEdge && edge.SplitStatus != Brep.SplitEdgeStatus.OnBothEdges)
                    {
                        return false;
                    }
                    // The face is marked before any recursion, so a walk that comes back to it
                    // stops at the check at the top.
                    _faces[faceIndex].Visited = true;
                    if (keep)
                    {
                        int startIndex;
                        int endIndex;
                        if (!edge.Visited)
                        {
                            // The tolerance is 1e-5 of the edge length, so a 20-long edge uses
                            // 2e-4.
                            tolerance = edge.Curve.Length() * 1e-5;
                            startIndex = nhv(edge.StartPointIndex, newVertices, vertexMap, tolerance);
                            endIndex = nhv(edge.EndPointIndex, newVertices, vertexMap, tolerance);
                            Brep.Edge edgeCopy = (Brep.Edge)edge.Clone();
                            edgeCopy.StartPointIndex = startIndex;
                            edgeCopy.EndPointIndex = endIndex;
                            edgeCopy.Parents = null;
                            newEdgeIndex = AddEdge(edgeCopy, newEdges, tolerance);
                            // Storing the copy under the old edge index lets the next face that
                            // shares this edge reuse it through the Visited branch.
                            edgeMap.Add(loop.Segments[segmentIndex].CurveIndex, newEdgeIndex);
                        }
                        else
                        {
                            newEdgeIndex = edgeMap[loop.Segments[segmentIndex].CurveIndex];
                        }
                        // If AddEdge returned an existing edge whose curve starts the other way,
                        // the segment's Sense is inverted so the loop keeps its direction.
                        bool sameDirection = Vector3D.AreCoincident(edge.Curve.StartTangent, newEdges[newEdgeIndex].Curve.StartTangent);
                        segments[segmentIndex] = new OrientedEdge(newEdgeIndex, sameDirection ? loop.Segments[segmentIndex].Sense : !loop.Segments[segmentIndex].Sense);
                    }
                    edge.Visited = true;
                    // A status of 0 takes the walk's status; a status already set is kept.
                    edge.SplitStatus = edge.SplitStatus == 0 ? status : edge.SplitStatus;
                    // The walk crosses every edge into both of its parent faces, except edges
                    // marked NewEdge or OnBothEdges, where it stops.
                    if (edge.SplitStatus != Brep.SplitEdgeStatus.NewEdge && edge.SplitStatus != Brep.SplitEdgeStatus.OnBothEdges)
                    {
                        if (!CopyFace(edge.Parents[0], newFaces, facesToSplit, keep, newVertices, vertexMap, newEdges, edgeMap, flip))
                        {
                            return false;
                        }
                        if (edge.Parents.Length > 1 && !CopyFace(edge.Parents[1], newFaces, facesToSplit, keep, newVertices, vertexMap, newEdges, edgeMap, flip))
                        {
                            return false;
                        }
                    }
                }
                // Loops are always built, but their segments are only filled when keep is set.
                loops[loopIndex] = new Brep.Loop(segments, (flip ? !loop.Sense : loop.Sense));
            }
            if (keep)
            {
                // The kept face is a clone with the new loops. Its sense, its plane, when one
                // exists, and its tessellation normals are all flipped when flip is set.
                face = (Brep.Face)_faces[faceIndex].Clone();
                face.Sense = flip ? !face.Sense : face.Sense;
                face.Loops = loops;
                face.planeAlreadySet = _faces[faceIndex].planeAlreadySet;
                plane = _faces[faceIndex].plane != null ? (Plane)_faces[faceIndex].plane.Clone() : null;
                if (flip && plane != null)
                {
                    plane.Flip();
                }
                face.plane = plane;
                nia(_faces[faceIndex], face, flip, edgeMap, _rebuildTol);
                if (face.Tessellation != null)
                {
                    // The meshes are cloned from the source face so that flipping their normals
                    // leaves the original tessellation untouched.
                    face.Tessellation = new Mesh[_faces[faceIndex].Tessellation.Length];
                    for (tessellationIndex = 0; tessellationIndex < _faces[faceIndex].Tessellation.Length; tessellationIndex++)
                    {
                        face.Tessellation[tessellationIndex] = (Mesh)_faces[faceIndex].Tessellation[tessellationIndex].Clone();
                        if (flip)
                        {
                            face.Tessellation[tessellationIndex].FlipNormal();
                        }
                    }
                }
                // The surface index is set to the position the face is about to take in newFaces.
                face.Surface.Index = newFaces.Count;
                newFaces.Add(face);
            }
            return true;
        }
        /// <summary>
        /// Clears the per-pass state: Visited on vertices, edges, faces and inner faces, edge
        /// SplitStatus back to NotAssigned, and the coplanar lists on faces. Parents of vertices
        /// and edges are cleared only when resetParents is set. Every vertex is cast to Vertex.
        /// </summary>
        private static void ResetFlags(Point3D[] vertices, Brep.Edge[] edges, Brep.Face[] faces, Brep.Face[][] inners, bool resetParents)
        { int innerIndex;
            int edgeIndex;
            int faceIndex;
            int innerFaceIndex;
            for (int vertexIndex = 0; vertexIndex < vertices.Length; vertexIndex++)
            {
                ((Vertex)vertices[vertexIndex]).Visited = false;
                if (resetParents)
                {
                    ((Vertex)vertices[vertexIndex]).Parents = null;
                }
            }
            for (edgeIndex = 0; edgeIndex < edges.Length; edgeIndex++)
            {
                edges[edgeIndex].Visited = false;
                edges[edgeIndex].SplitStatus = Brep.SplitEdgeStatus.NotAssigned;
                if (resetParents)
                {
                    edges[edgeIndex].Parents = null;
                }
            }
            for (faceIndex = 0; faceIndex < faces.Length; faceIndex++)
            {
                faces[faceIndex].Visited = false;
                faces[faceIndex].coplanarFacesIndices = null;
                faces[faceIndex].coplanarFacesOpposite = null;
            }
            for (innerIndex = 0; innerIndex < inners.Length; innerIndex++)
            {
                for (innerFaceIndex = 0; innerFaceIndex < inners[innerIndex].Length; innerFaceIndex++)
                {
                    inners[innerIndex][innerFaceIndex].Visited = false;
                    inners[innerIndex][innerFaceIndex].coplanarFacesIndices = null;
                    inners[innerIndex][innerFaceIndex].coplanarFacesOpposite = null;
                }
            }
        }
        /// <summary>
        /// left comes from a clone cut with flip false and right from a second clone cut with flip
        /// true; each array holds the cut clone followed by its leftovers. This Brep is not cut.
        /// The second cut runs only after the first succeeds, so on failure right, or both, stay
        /// null and the failure code is returned.
        /// </summary>
        public booleanFailureType SplitBy(Plane pln, out Brep[] left, out Brep[] right)
        { left = null;
            right = null;
            booleanFailureType result;
            Brep leftBrep = (Brep)Clone();
            List<Brep> leftList;
            Brep rightBrep;
            List<Brep> rightList;
            Brep[] leftOvers;
            result = leftBrep.CutBy(pln, out leftOvers, false);
            if (result == booleanFailureType.Success)
            {
                leftList = new List<Brep>
                {
                    leftBrep
                };
                leftList.AddRange(leftOvers);
                left = leftList.ToArray();
                rightBrep = (Brep)Clone();
                result = rightBrep.CutBy(pln, out leftOvers, true);
                if (result == booleanFailureType.Success)
                {
                    rightList = new List<Brep>
                    {
                        rightBrep
                    };
                    rightList.AddRange(leftOvers);
                    right = rightList.ToArray();
                }
            }
            return result;
        }
        /// <summary>
        /// Same as the plane overload; for a surface, the flip reverses its U direction in CutBy.
        /// </summary>
        public booleanFailureType SplitBy(Surface G, out Brep[] left, out Brep[] right)
        { left = null;
            right = null;
            booleanFailureType result;
            Brep leftBrep = (Brep)Clone();
            List<Brep> leftList;
            Brep rightBrep;
            List<Brep> rightList;
            Brep[] leftOvers;
            result = leftBrep.CutBy(G, out leftOvers, false);
            if (result == booleanFailureType.Success)
            {
                leftList = new List<Brep>
                {
                    leftBrep
                };
                leftList.AddRange(leftOvers);
                left = leftList.ToArray();
                rightBrep = (Brep)Clone();
                result = rightBrep.CutBy(G, out leftOvers, true);
                if (result == booleanFailureType.Success)
                {
                    rightList = new List<Brep>
                    {
                        rightBrep
                    };
                    rightList.AddRange(leftOvers);
                    right = rightList.ToArray();
                }
            }
            return result;
        }
        /// <summary>
        /// Convenience overload that throws away the leftover pieces.
        /// </summary>
        public booleanFailureType CutBy(Plane pln, bool flip = false)
        { Brep[] leftOvers;
            return CutBy(pln, out leftOvers, flip);
        }
        /// <summary>
        /// Cuts this Brep in place. The plane is cloned so flipping it never changes the caller's
        /// plane, and the regen mode is set only on success.
        /// </summary>
        public booleanFailureType CutBy(Plane pln, out Brep[] leftOvers, bool flip = false)
        { Brep brep = this; 
            Plane cuttingPlane = (Plane)pln.Clone();
            if (flip)
            {
                cuttingPlane.Flip();
            }
            booleanFailureType result = brep.nix(cuttingPlane, null, out leftOvers, true);
            if (result == booleanFailureType.Success)
            {
                RegenMode = regenType.RegenAndCompile;
            }
            return result;
        }
        public booleanFailureType CutBy(Surface surface, bool flip = false)
        { Brep[] leftOvers;
            return CutBy(surface, out leftOvers, flip);
        }
        /// <summary>
        /// The surface is cloned so that ReverseU, which reverses the surface normal and so the
        /// side that is kept, does not change the caller's object.
        /// </summary>
        public booleanFailureType CutBy(Surface surface, out Brep[] leftOvers, bool flip = false)
        { Brep brep = this; 
            Surface cuttingSurface = (Surface)surface.Clone();
            if (flip)
            {
                cuttingSurface.ReverseU();
            }
            booleanFailureType result = brep.nix(null, cuttingSurface, out leftOvers, true);
            if (result == booleanFailureType.Success)
            {
                RegenMode = regenType.RegenAndCompile;
            }
            return result;
        }
        /// <summary>
        /// Cuts this Brep. It builds a bounded cutting surface, intersects it with the faces, turns
        /// each intersection curve into a deduplicated edge with its end vertices, and groups the
        /// face trims by face. It optionally builds a cap from the new edges and rebuilds each
        /// split face. Finally it assembles a new Brep, splits it into pieces, keeps the first
        /// piece as this Brep and returns the rest in leftOvers.
        /// </summary>
        internal booleanFailureType nix(Plane plane, Surface surface, out Brep[] leftOvers, bool addCap)
        { List<Point3D> vertices;
            TrimCurve trim;
            List<Brep.Edge> edges;
            int faceIndex;
            Surface cutSurface;
            List<Brep.Face> faces;
            Dictionary<int, List<ICurve>> faceCurves;
            int curveIndex;
            int segmentIndex;
            Brep[] pieces;
            ICurve[] faceTrims;
            List<Brep.Edge> oldEdges;
            TrimCurve surfaceTrim;
            int startIndex;
            int endIndex;
            List<Brep> breps = new List<Brep>();
            Point3D boxMin = null;
            Point3D boxMax = null;
            // The bounding box is computed once and stored in nvw and nvx, so later cuts reuse it;
            // with only a plane, Surface.oxi bounds the plane by this box.
            if (nvw == null || nvx == null)
            {
                nif(out boxMin, out boxMax);
                nvw = boxMin;
                nvx = boxMax;
            }
            else
            {
                boxMin = nvw;
                boxMax = nvx;
            }
            if (surface == null)
            {
                cutSurface = Eyeshot.Entities.Surface.oxi(plane, boxMin, boxMax);
            }
            else
            {
                cutSurface = surface;
            }
            double tolerance = RebuildTolerance;
            Dictionary<int, int> vertexMap;
            Dictionary<int, Dictionary<double, int>> edgeParamMap;
            List<TrimCurve> capTrims;
            bool addToCap;
            bool addToFace;
            devDept.Eyeshot.Entities.Surface faceSurface;
            Point3D startPoint;
            Point3D endPoint;
            int edgeIndex;
            int splitFaceIndex;
            ICurve[] capCurves;
            ICurve[] contours;
            Dictionary<int, List<int>> edgeVertexMap;
            bool onSurface;
            Vertex startVertex;
            Vertex endVertex;
            OrientedEdge[] capSegments;
            ICurve[] surfaceTrims;
            Dictionary<int, int> edgeMap;
            Surface.aur faceSurfaceData;
            Surface.aur surfaceData;
            bool opposite;
            surfaceData = default(Surface.aur);
            // From here on the cutting surface is the pfj output of Surface.per applied to a
            // clone.
            Surface.per((Surface)cutSurface.Clone(), out surfaceData.pfk, out surfaceData.pfl, out surfaceData.pfj);
            cutSurface = surfaceData.pfj;
            Rebuild(0d, true);
            niz(cutSurface);
            // MarkCoplanarFaces can set plane from a planar cutting surface, so the calls that
            // follow may see a plane even when only a surface was given.
            MarkCoplanarFaces(cutSurface, ref plane);
            contours = njj(surface, plane, false, out faceTrims, out surfaceTrims);
            // Set before the first return, so every exit leaves leftOvers at least an empty array.
            leftOvers = new Brep[0];
            if (faceTrims == null || faceTrims.Length == 0)
            {
                return booleanFailureType.NotIntersecting;
            }
            oldEdges = (from edge in Edges select edge).ToList();
            vertices = new List<Point3D>();
            edges = new List<Brep.Edge>();
            faces = new List<Brep.Face>();
            vertexMap = new Dictionary<int, int>();
            edgeMap = new Dictionary<int, int>();
            edgeParamMap = new Dictionary<int, Dictionary<double, int>>();
            edgeVertexMap = new Dictionary<int, List<int>>();
            faceCurves = new Dictionary<int, List<ICurve>>();
            capTrims = new List<TrimCurve>(surfaceTrims.Length);
            for (curveIndex = 0; curveIndex < faceTrims.Length; curveIndex++)
            {
                addToCap = true;
                addToFace = true;
                surfaceTrim = (TrimCurve)surfaceTrims[curveIndex];
                trim = (TrimCurve)faceTrims[curveIndex];
                // faceTrims and surfaceTrims are read at the same index, so entry i of each
                // describes the same intersection curve.
                faceSurface = Faces[trim.FaceInfo.nkm].Parametric[trim.FaceInfo.nkn];
                faceSurfaceData = default(Surface.aur);
                faceSurfaceData.pfi = faceSurface;
                Surface.per(faceSurfaceData.pfi, out faceSurfaceData.pfk, out faceSurfaceData.pfl, out faceSurfaceData.pfj);
                faceSurface = faceSurfaceData.pfj;
                int position;
                onSurface = faceSurface.pai(faceTrims[curveIndex], tolerance, out opposite, out position);
                // A trim on a coplanar region is dropped from both the face and the cap when
                // faceSurface.pai finds it on the face and its opposite flag matches
                // onCoplanarOpposite: not opposite for a same-facing region, opposite for an
                // opposite-facing one.
                if (surfaceTrim.onCoplanar)
                {
                    if (!surfaceTrim.onCoplanarOpposite)
                    {
                        if (onSurface && !opposite)
                        {
                            addToFace = false;
                            addToCap = false;
                        }
                    }
                    else
                    {
                        if (onSurface && opposite)
                        {
                            addToFace = false;
                            addToCap = false;
                        }
                    }
                }
                ICurve curve = trim.Edge;
                startIndex = -1;
                endIndex = -1;
                startPoint = curve.StartPoint;
                endPoint = curve.EndPoint;
                startVertex = new Brep.Vertex(startPoint.X, startPoint.Y, startPoint.Z);
                // nht may return an existing vertex index; -1 means the new vertex is appended.
                startIndex = nht(startVertex, this, trim, oldEdges, edgeParamMap, vertexMap, vertices);
                if (startIndex == -1)
                {
                    startIndex = vertices.Count;
                    vertices.Add(startVertex);
                }
                endVertex = new Brep.Vertex(endPoint.X, endPoint.Y, endPoint.Z);
                endIndex = nht(endVertex, this, trim, oldEdges, edgeParamMap, vertexMap, vertices);
                if (endIndex == -1)
                {
                    endIndex = vertices.Count;
                    vertices.Add(endVertex);
                }
                Brep.Edge newEdge = new Brep.Edge(curve, startIndex, endIndex);
                trim.FromBooleanIntersection = true;
                // Comparing the count before and after AddEdge shows whether a new edge was
                // appended. A curve that matches an existing edge gets that edge's index but is
                // not added to capTrims again, so two faces meeting along one cut curve give a
                // single cap trim.
                int edgeCount = edges.Count;
                edgeIndex = AddEdge(newEdge, edges, tolerance);
                ((ICurve)trim).EdgeIndex = edgeIndex;
                newEdge.Curve.EdgeIndex = edgeIndex;
                ((ICurve)surfaceTrim).EdgeIndex = edgeIndex;
                // The non-short-circuit & evaluates both sides, but both are plain bools, so the
                // result is the same as with &&.
                if (edgeCount < edges.Count & addToCap)
                {
                    capTrims.Add(surfaceTrim);
                }
                if (addToFace)
                {
                    splitFaceIndex = trim.FaceInfo.nkm;
                    if (!faceCurves.ContainsKey(splitFaceIndex))
                    {
                        faceCurves.Add(splitFaceIndex, new List<ICurve>());
                    }
                    faceCurves[splitFaceIndex].Add((ICurve)trim);
                }
            }
            if (capTrims.Count > 0 & addCap)
            {
                Eyeshot.Entities.Surface capSurface = cutSurface;
                ICurve[] capTrimArray = capTrims.ToArray();
                // When nja cannot build the cap, a plane cut whose first contour is open falls
                // back to one planar face bounded by that contour's curves; any other case fails
                // the cut.
                if (!nja(capSurface, capTrimArray, tolerance, vertices, edges, faces))
                {
                    if (plane != null && !contours[0].IsClosed)
                    {
                        capCurves = contours[0].GetIndividualCurves();
                        capSegments = new OrientedEdge[capCurves.Length];
                        for (segmentIndex = 0; segmentIndex < capCurves.Length; segmentIndex++)
                        {
                            // Each cap segment uses the EdgeIndex that the loop above set on the
                            // contour curve, always with sense true.
                            capSegments[segmentIndex] = new OrientedEdge(capCurves[segmentIndex].EdgeIndex, true);
                        }
                        // The planar surface index is faces.Count, the position the cap face takes
                        // on the next line.
                        Brep.Face capFace = new Brep.Face(new PlanarSurf((Plane)plane.Clone(), faces.Count), new Loop(capSegments, false), true);
                        faces.Add(capFace);
                    }
                    else
                    {
                        return booleanFailureType.Failed;
                    }
                }
            }
            nhu(edgeParamMap, oldEdges, edgeVertexMap, false);
            for (faceIndex = 0; faceIndex < Faces.Length; faceIndex++)
            {
                // Every face that received trims is marked Visited, and nhs rebuilds those with at
                // least one trim; one failure fails the whole cut.
                if (faceCurves.ContainsKey(faceIndex))
                {
                    Faces[faceIndex].Visited = true;
                    if (faceCurves[faceIndex].Count > 0)
                    {
                        if (!nhs(
                            this, faceIndex, oldEdges, edgeVertexMap, edgeMap, vertexMap, faceCurves, edges, vertices, faces, null,
                            false
                           ))
                        {
                            return booleanFailureType.Failed;
                        }
                    }
                }
            }
            // A result needs at least one vertex, one edge and one face; anything less counts as
            // not intersecting.
            if (vertices.Count > 0 && edges.Count > 0 && faces.Count > 0)
            {
                Brep brep = new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), null, false, 0.001);
                brep.CopyAttributes(this);
                pieces = nij(brep);
                if (pieces == null)
                {
                    return booleanFailureType.Failed;
                }
                // This Brep takes over the arrays of the first piece, and the remaining pieces
                // become leftOvers.
                _edges = pieces[0].Edges;
                _faces = pieces[0].Faces;
                nvu = pieces[0].Vertices;
                RegenMode = regenType.RegenAndCompile;
                breps = pieces.ToList();
                breps.RemoveAt(0);
                leftOvers = breps.ToArray();
                return booleanFailureType.Success;
            }
            else
            {
                return booleanFailureType.NotIntersecting;
            }
        }
        public booleanFailureType SubdivideBy(int faceIndex, IList<ICurve> contours)
        { return Faces[faceIndex].SubdivideBy(contours, this);
        }
        public booleanFailureType SubdivideBy(int faceIndex, Plane plane)
        { return Faces[faceIndex].SubdivideBy(plane, this);
        }
        /// <summary>
        /// Subdivides faces along their intersection with the plane without cutting the solid. The
        /// curves are grouped by face index, and each group goes to that face's nnq together with
        /// shared cloned edge and vertex lists. The result stays NotIntersecting until some face
        /// succeeds. It becomes Success on a face's success unless a failure was already recorded,
        /// and Failed remains once any face fails.
        /// </summary>
        public booleanFailureType SubdivideBy(Plane plane)
        { int index;
            List<int> failedFaces;
            ICurve[] trims;
            Dictionary<int, List<ICurve>> faceCurves = new Dictionary<int, List<ICurve>>();
            booleanFailureType result;
            booleanFailureType faceResult;
            Dictionary<int, List<int>> edgeVertexMap;
            List<Brep.Edge> edges;
            List<Point3D> vertices;
            Dictionary<int, int> vertexMap;
            Dictionary<int, int> edgeMap;
            ICurve[] surfaceTrims;
            njj(null, plane, false, out trims, out surfaceTrims);
            for (index = 0; index < trims.Length; index++)
            {
                if (!faceCurves.ContainsKey(((TrimCurve)trims[index]).FaceInfo.nkm))
                {
                    faceCurves.Add(((TrimCurve)trims[index]).FaceInfo.nkm, new List<ICurve>
                    {
                        trims[index]
                    });
                }
                else
                {
                    faceCurves[((TrimCurve)trims[index]).FaceInfo.nkm].Add(trims[index]);
                }
            }
            edgeVertexMap = new Dictionary<int, List<int>>();
            failedFaces = new List<int>();
            // Edges are cloned and vertices copied as plain Point3D, so nnq works on lists
            // separate from the current arrays.
            edges = (from edge in Edges select (Brep.Edge)edge.Clone()).ToList();
            vertices = (from vertex in Vertices select new Point3D(vertex.X, vertex.Y, vertex.Z)).ToList();
            vertexMap = new Dictionary<int, int>();
            edgeMap = new Dictionary<int, int>();
            result = booleanFailureType.NotIntersecting;
            foreach (KeyValuePair<int, List<ICurve>> kv in faceCurves)
            {
                faceResult = Faces[kv.Key].nnq(kv.Value, this, false, edgeVertexMap, failedFaces, edges, vertices, vertexMap, edgeMap);
                if (faceResult == booleanFailureType.Success && result != booleanFailureType.Failed)
                {
                    result = faceResult;
                    // A face that ends in success is removed from failedFaces, even if it had been
                    // added there before.
                    if (failedFaces.Contains(kv.Key))
                    {
                        failedFaces.Remove(kv.Key);
                    }
                }
                else if (faceResult == booleanFailureType.Failed)
                {
                    result = faceResult;
                    if (!failedFaces.Contains(kv.Key))
                    {
                        failedFaces.Add(kv.Key);
                    }
                }
            }
            foreach (int failedFace in failedFaces)
            {
                // Failed faces that no later step marked Visited are handed to nns with the shared
                // edge data.
                if (!Faces[failedFace].Visited)
                {
                    Faces[failedFace].nns(edgeVertexMap, edges, true);
                }
            }
            // Flags are cleared but Parents are kept, because the topology of this Brep stays in
            // use.
            ResetFlags(Vertices, Edges, Faces, Inners, false);
            nvv = regenType.RegenAndCompile;
            return result;
        }
        /// <summary>
        /// When only a surface is given, it tries to derive a plane from it with tolerance 1e-6;
        /// the plane is passed by ref, so the caller sees it. Each face's plane is worked out once,
        /// cached through planeAlreadySet, by testing Parametric[0] for planarity at 1e-9. Faces
        /// for which nnk returns true are marked and skipped with no plane and no coplanar entry.
        /// </summary>
        private void MarkCoplanarFaces(Surface surface, ref Plane plane)
        { int faceIndex;
            Brep brep = this;
            if (surface != null && plane == null)
            {
                surface.IsPlanar(1e-6, out plane);
            }
            if (plane != null)
            {
                for (faceIndex = 0; faceIndex < brep.Faces.Length; faceIndex++)
                {
                    Plane facePlane;
                    if (brep._faces[faceIndex].planeAlreadySet)
                    {
                        facePlane = brep._faces[faceIndex].plane;
                    }
                    else
                    {
                        if (brep.Faces[faceIndex].nnk())
                        {
                            brep._faces[faceIndex].planeAlreadySet = true;
                            continue;
                        }
                        if (brep.Faces[faceIndex].Parametric[0].IsPlanar(1e-9, out facePlane))
                        {
                            brep.Faces[faceIndex].plane = facePlane;
                        }
                        brep._faces[faceIndex].planeAlreadySet = true;
                    }
                    bool opposite; 
Segment3D segment;
                    // Coincide means the two planes are the same; opposite records whether their Z
                    // axes point opposite ways.
                    if (facePlane != null && Plane.Intersection(plane, facePlane, out segment) == planeIntersectionType.Coincide)
                    {
                        opposite = Vector3D.AreOpposite(plane.AxisZ, facePlane.AxisZ);
                        if (brep.Faces[faceIndex].coplanarFacesIndices == null)
                        {
                            // The entry -1 is added together with its opposite flag, so
                            // coplanarFacesIndices and coplanarFacesOpposite stay parallel lists
                            // of equal length.
                            brep.Faces[faceIndex].coplanarFacesIndices = new List<int> {-1};
                            brep.Faces[faceIndex].coplanarFacesOpposite = new List<bool> {opposite};
                        }
                        else
                        {
                            brep.Faces[faceIndex].coplanarFacesIndices.Add(-1);
                            brep.Faces[faceIndex].coplanarFacesOpposite.Add(opposite);
                        }
                    }
                }
            }
        }
    }
}
