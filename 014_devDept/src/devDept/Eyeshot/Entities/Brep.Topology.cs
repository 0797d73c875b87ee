/*
 * Edits the topology of a boundary-representation solid whose vertices, edges and faces (an outer
 * shell plus inner shells) refer to each other by array index. SplitIntoConnectedParts flood-fills
 * faces through shared edges and rebuilds each connected group as a separate Brep with renumbered
 * vertices and edges. MergeFaces runs a three-stage pipeline on the same instance: MergeTwoFaces
 * deletes shared edges and stitches face loops together, RemoveRedundantVertices joins edges that
 * meet at leftover vertices, and CompactTopology drops every nulled or flagged item and rewrites
 * all indices. The stages pass state through edge-deletion flags, a face redirect table, vertex
 * parent lists and null array slots, so they must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Serialization;
using devDept.Geometry;
using devDept.KdTree;
using devDept.KdTree.Double;
using devDept.Graphics;
using System.Drawing;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
	/// Defines a <see href="http://en.wikipedia.org/wiki/Boundary_representation">Boundary Representation</see> (BRep) entity.
	/// </summary>
	public partial class Brep
    {
        /// <summary>
        /// Returns one Brep per group of faces linked through shared edges, or null if rebuilding
        /// any group throws. Faces are visited breadth-first from the lowest unvisited index, so
        /// the parts come out ordered by their lowest original face index.
        /// </summary>
        internal static Brep[] SplitIntoConnectedParts(Brep brep)
        {
            List<Brep> result = new List<Brep>();
            // A face is marked here when it is queued, not when it is processed, so a face
            // reachable through several edges is queued only once.
            bool[] faceDone = new bool[brep.Faces.Length];
            // Maps an original edge index to its index in the part being built, with -1 meaning
            // not yet copied. It is not reset between parts, so an edge copied into an earlier
            // part is never copied again.
            Dictionary<int, int> matchEdge = new Dictionary<int, int>(brep.Edges.Length);



            // Maps an original vertex index to its index in the new vertex list, with -1 meaning
            // not yet copied; like matchEdge it persists across parts.
            int[] vMap = new int[brep.Vertices.Length];

            for (int i = 0; i < brep.Edges.Length; i++)
            {
                matchEdge.Add(i, -1);
            }

            for (int i = 0; i < vMap.Length; i++)
            {
                vMap[i] = -1;
            }

            // Index of the face that seeds the current part; it is set to Faces.Length once every
            // face is done, which ends the loop.
            int firstAvail = 0;
            do
            {
                List<Face> newFaces = new List<Face>(brep.Faces.Length);
                List<Edge> newEdges = new List<Edge>(brep.Edges.Length);

                List<Vertex> newVertices = new List<Vertex>(brep.Vertices.Length);

                // Work queue of original face indices: the loop below always takes the entry at
                // index 0 and removes it, so faces added during the scan are handled in FIFO
                // order.
                List<int> faceWaitingToBeDone = new List<int>(brep.Faces.Length);

                // This is false only for the first part; later seeds are chosen from faces that
                // are still unmarked.
                if (!faceDone[firstAvail])
                {
                    faceWaitingToBeDone.Add(firstAvail);
                    faceDone[firstAvail] = true;
                }

                // The queue grows while it is being read, as neighbouring faces are found through
                // edge parents, so Count is re-read on every pass.
                for (int i = 0; i < faceWaitingToBeDone.Count; i++)
                {
                    // The face is cloned and its Parametric surfaces are copied into a new array,
                    // so the loop segments rewritten below do not alter the source Brep's
                    // Parametric array.
                    Face newFace = (Face)brep.Faces[faceWaitingToBeDone[i]].Clone();

                    if (brep.Faces[faceWaitingToBeDone[i]].Parametric != null)
                        newFace.Parametric = (Surface[])brep.Faces[faceWaitingToBeDone[i]].Parametric.Clone();

                    for (int li = 0; li < newFace.Loops.Length; li++)
                    {
                        Loop lp = newFace.Loops[li];

                        for (int j = 0; j < lp.Segments.Length; j++)
                        {
                            OrientedEdge oe = lp.Segments[j];
                            // The first time an edge is met, it and its end vertices are copied
                            // and renumbered. Later segments that use the same edge only get their
                            // index rewritten.
                            if (matchEdge[oe.CurveIndex] == -1)
                            {
                                // The new index equals the current count because the edge is
                                // appended at the end of newEdges further down.
                                matchEdge[oe.CurveIndex] = newEdges.Count;
                                Edge currEdge = brep.Edges[oe.CurveIndex];
                                if (vMap[currEdge.StartPointIndex] == -1)
                                {
                                    vMap[currEdge.StartPointIndex] = newVertices.Count;
                                    newVertices.Add((Vertex)((Point2D)brep.Vertices[currEdge.StartPointIndex]).Clone());
                                }
                                if (vMap[currEdge.EndPointIndex] == -1)
                                {
                                    vMap[currEdge.EndPointIndex] = newVertices.Count;
                                    newVertices.Add((Vertex)((Point2D)brep.Vertices[currEdge.EndPointIndex]).Clone());
                                }

                                Edge newEdge = (Edge)currEdge.Clone();
                                newEdge.StartPointIndex = vMap[currEdge.StartPointIndex];
                                newEdge.EndPointIndex = vMap[currEdge.EndPointIndex];

                                newEdges.Add(newEdge);

                                // Every face that owns this edge joins the current part; this is
                                // the step that spreads the flood fill from face to face.
                                for (int k = 0; k < currEdge.Parents.Length; k++)
                                {
                                    if (!faceDone[currEdge.Parents[k]])
                                    {
                                        faceWaitingToBeDone.Add(currEdge.Parents[k]);
                                        faceDone[currEdge.Parents[k]] = true;
                                    }
                                }
                            }

                            // Rewrites the segment to point at the renumbered edge, keeping its
                            // orientation flag.
                            lp.Segments[j] = new OrientedEdge(matchEdge[oe.CurveIndex], oe.Sense);
                        }
                    }

                    // Trimmed surfaces keep their own edge references, so they are remapped with
                    // the same old-to-new table.
                    if (newFace.Parametric != null)
                        newFace.RemapEdges(matchEdge, brep._rebuildTol);

                    newFaces.Add(newFace);
                    // Removing the entry and stepping i back keeps i at 0, which turns the list
                    // into a queue.
                    faceWaitingToBeDone.RemoveAt(i--);
                }

                Point3D[] vertArr = newVertices.ToArray();
                Edge[] edgesArr = newEdges.ToArray();
                Face[] facesArr = newFaces.ToArray();

                // An empty inner-shell array is passed because each part is rebuilt with its outer
                // faces only.
                Face[][] inners = new Face[0][];

                try
                {
                    // Builds the adjacency data for the new arrays before the Brep is constructed.
                    // Any exception here causes the whole split to return null, not just this part
                    // to be skipped.
                    Brep.BuildTopology(vertArr, edgesArr, facesArr, inners, true);
                    Brep newTemp = new Brep(vertArr, edgesArr, facesArr, (Face[][])null, false, brep.RebuildTolerance);
                    newTemp.CopyAttributes(brep);
                    result.Add(newTemp);
                }
                catch (Exception)
                {
                    return null;
                }

                newFaces.Clear();
                newEdges.Clear();
                newVertices.Clear();

                // Looks for the next unmarked face to seed another part. Once the last index is
                // reached with every face marked, firstAvail becomes Faces.Length and the do-while
                // exits.
                for (int i = 0; i < faceDone.Length; i++)
                {
                    if (!faceDone[i])
                    {
                        firstAvail = i;
                        break;
                    }
                    else if (i == faceDone.Length - 1)
                    {
                        firstAvail = brep.Faces.Length;
                        break;
                    }
                }
            } while ((firstAvail < brep.Faces.Length) && brep.Faces.Length > 1);

            return result.ToArray();
        }

        /// <summary>
        /// Replaces adjacent faces lying on the same surface with a single face.
        /// </summary>
        /// <returns>Total number of faces merged, or -1 on failure.</returns>
        public int MergeFaces()
        {
            Face f0, f1;
            Edge edge;
            int i, k;
            int[][] faceMap;
            int onKeptFaceIdx, onMergeFaceIdx;
            int merged = 0;
            int facesDeleted = 0;
            // faceMap[0] covers the outer faces and faceMap[s] covers inner shell s-1, matching
            // the edge ShellIndex convention. After a merge, each entry names the face that
            // absorbed it, and -1 means the face was not merged.
            faceMap = new int[_inners.Length + 1][];
            for (k = 0; k < faceMap.Length; k++)
            {
                if (k == 0)
                    faceMap[k] = new int[_faces.Length];
                else
                    faceMap[k] = new int[_inners[k - 1].Length];

                for (int j = 0; j < faceMap[k].Length; j++)
                    faceMap[k][j] = -1;
            }

            ICurve edgeCurve;

            // Edges flagged here, or in MergeTwoFaces, are removed later by CompactTopology;
            // flagged edges are skipped by the loop that follows.
            bool[] edgesToDelete = new bool[_edges.Length];
            for (i = 0; i < _edges.Length; i++)
            {
                edge = _edges[i];


                // Edges are examined in index order. An edge flagged by an earlier MergeTwoFaces
                // call in this same loop is skipped, even if CanMergeFaces would accept it.
                if (!edgesToDelete[i] && edge.CanMergeFaces(_faces, _inners))
                {
                    Vector3D axis;
                    // The first parent face is looked up in the edge's own shell, where ShellIndex
                    // 0 means the outer faces and s means _inners[s-1].
                    Face faceToDelCandidate = edge.ShellIndex == 0 ? _faces[edge.Parents[0]] : _inners[edge.ShellIndex - 1][edge.Parents[0]];
                    bool mergable = false;
                    if (faceToDelCandidate != null)
                    {
                        ICurve d = _edges[i].Curve;
                        // If the surface of that face still needs the edge curve, the two faces
                        // are not merged across it.
                        mergable = faceToDelCandidate.Surface.KeepsEdge(d);
                    }

                    // Here the edge is removed: it is flagged, counted, and detached from both end
                    // vertices, so CompactTopology can later drop any vertex left with no parents.
                    if (!mergable)
                    {
                        edgesToDelete[i] = true;
                        merged++;
                        ((Vertex)vertices[edge.StartPointIndex]).RemoveParent(i);
                        ((Vertex)vertices[edge.EndPointIndex]).RemoveParent(i);

                        // Parents[0] is the face that survives and Parents[1] is the face whose
                        // loops are absorbed into it.
                        onKeptFaceIdx = edge.Parents[0];
                        onMergeFaceIdx = edge.Parents[1];
                        f0 = edge.ShellIndex == 0 ? _faces[onKeptFaceIdx] : _inners[edge.ShellIndex - 1][onKeptFaceIdx];
                        f1 = edge.ShellIndex == 0 ? _faces[onMergeFaceIdx] : _inners[edge.ShellIndex - 1][onMergeFaceIdx];

                        //Check if the plane was set and the surface has a proper axisX

                        if (f0.planeAlreadySet && f0.plane == null)
                        {
                            // Scans the other edges of the kept face's outer loop, and stops at
                            // the first one whose curve the surface keeps.
                            foreach (OrientedEdge oeCurve in f0.Loops[0].Segments)
                            {
                                if (oeCurve.CurveIndex != i)
                                {
                                    edgeCurve = _edges[oeCurve.CurveIndex].Curve;

                                    // Copy of the surface frame with the same origin and axes,
                                    // used as the origin of the new X axis.
                                    Plane inPlane = new Plane(((PlanarSurf)f0.Surface).Plane.Origin, ((PlanarSurf)f0.Surface).Plane.AxisX, ((PlanarSurf)f0.Surface).Plane.AxisZ);

                                    // Only circles on toroidal or spherical surfaces, and lines on
                                    // cylindrical surfaces, cause a reorientation; other curve and
                                    // surface pairs are left as they are.
                                    if (((edgeCurve is Circle) && (f0.Surface is ToroidalSurf || f0.Surface is SphericalSurf)) ||
                                        (edgeCurve is Line && f0.Surface is CylindricalSurf))
                                    {
                                        if (f0.Surface.KeepsEdge(edgeCurve))
                                            break;
                                        // Projects the curve start onto the surface plane. The new
                                        // X axis then runs from the frame origin toward that
                                        // point, and the surface is rigidly moved from its old
                                        // frame to this rotated one.
                                        Point3D endPoint = ((PlanarSurf)f0.Surface).Plane.PointAt(((PlanarSurf)f0.Surface).Plane.Project(edgeCurve.StartPoint));

                                        axis = new Vector3D(inPlane.Origin, endPoint);
                                        axis.Normalize();

                                        Plane tPl = new Plane(inPlane.Origin, axis, Vector3D.Cross(((PlanarSurf)f0.Surface).Plane.AxisZ, axis));
                                        Align3D transform = new Align3D(((PlanarSurf)f0.Surface).Plane, tPl);

                                        f0.Surface.TransformBy(transform);
                                    }
                                }
                            }
                        }

                        // Stitches f1's loops into f0 and may flag more shared edges, adding each
                        // one to merged, which later sizes the compacted edge array.
                        if (MergeTwoFaces(f0, f1, edge.Parents[0], onMergeFaceIdx, ref edgesToDelete, ref merged))
                        {
                            // If both parents are the same face, the edge only ran through that
                            // face, so nothing is nulled or counted as deleted.
                            if (onKeptFaceIdx != onMergeFaceIdx)
                            {
                                if (edge.ShellIndex == 0)
                                    _faces[onMergeFaceIdx] = null;
                                else
                                    _inners[edge.ShellIndex - 1][onMergeFaceIdx] = null;
                                facesDeleted++;
                            }
                            // Records the redirect that CompactTopology follows when a surviving
                            // edge still names the absorbed face as a parent.
                            faceMap[edge.ShellIndex][onMergeFaceIdx] = onKeptFaceIdx;
                        }
                    }
                }
            }

            // Returns the number of vertices removed, each of which also nulls one edge, or -1
            // when a closed elliptical edge cannot be rebuilt. On -1 the method returns at once,
            // without compacting.
            int kept = RemoveRedundantVertices();
            if (kept == -1) return -1;

            // merged must now equal the number of edges that are flagged or null, because
            // CompactTopology sizes its new edge array as _edges.Length minus this count.
            merged += kept;

            CompactTopology(edgesToDelete, faceMap, merged);

            // Flags the entity for full regeneration, since faces, loops and curves have changed.
            regenState = regenType.RegenAndCompile;

            // The result counts only faces actually removed, not edges deleted or vertices joined.
            return facesDeleted;
        }

        /// <summary>
        /// Removes parentless vertices, flagged or null edges, and null faces, then renumbers all
        /// cross-references. Vertices go first so that edges hold compacted vertex indices before
        /// edges are compacted, and edges go before faces so that faces can be re-parented through
        /// newEdges.
        /// </summary>
        private void CompactTopology(bool[] deletedEdges, int[][] faceMap, int deletedEdgeCount)
        {
            int i;
            Edge[] newEdges;

            int e, j, k, l, m, n, o, p;
            List<Point3D> newVertices = new List<Point3D>(this.vertices.Length);
            Vertex currVertex;

            Face nf;
            int x, q;
            int deletedVertices = 0;
            Dictionary<int, int> eMap;
            int validEdges;
            Face[] nFaces;
            Face[][] nInnerFaces;
            List<Face> nFacesTemp;
            int r;

            // A vertex is kept only while some edge still lists it as a parent; MergeFaces,
            // MergeTwoFaces and RemoveRedundantVertices empty or null those lists.
            for (k = 0; k < this.vertices.Length; k++)
            {
                currVertex = (Vertex)this.vertices[k];
                if (currVertex.Parents == null || currVertex.Parents.Length == 0)
                {
                    deletedVertices++;
                    continue;
                }
                else
                {
                    // The new index is the old one minus the vertices dropped so far. For example,
                    // with vertices 1 and 3 dropped, vertex 4 becomes 2.
                    int newK = k - deletedVertices;
                    newVertices.Add(currVertex);

                    foreach (int index in currVertex.Parents)
                    {
                        if (_edges[index] == null) continue;
                        // Edges that are already nulled are skipped, since they are discarded
                        // below.
                        _edges[index].ReplaceVertex(k, newK);
                    }
                }
            }

            // Its size assumes deletedEdgeCount equals the number of edges that are flagged or
            // null, which the loop below skips.
            newEdges = new Edge[this._edges.Length - deletedEdgeCount];

            eMap = new Dictionary<int, int>();
            validEdges = 0;
            // validEdges counts the edges skipped so far, so e = i - validEdges is the compacted
            // index. For example, with edges 1 and 3 removed, edge 4 becomes 2.
            for (i = 0; i < this._edges.Length; i++)
            {
                if (deletedEdges[i] || _edges[i] == null)
                    validEdges++;
                else
                {
                    // The two vertex updates below index newVertices with the edge's vertex
                    // indices, which the vertex pass above has already compacted.
                    e = i - validEdges;
                    newEdges[e] = this._edges[i];
                    ((Vertex)newVertices[newEdges[e].StartPointIndex]).ReplaceParent(i, e);
                    ((Vertex)newVertices[newEdges[e].EndPointIndex]).ReplaceParent(i, e);
                    eMap.Add(i, e);

                    for (j = 0; j < newEdges[e].Parents.Length; j++)
                    {
                        n = newEdges[e].ShellIndex;
                        nf = n == 0 ? _faces[newEdges[e].Parents[j]] : _inners[n - 1][newEdges[e].Parents[j]];

                        // Parent faces absorbed by MergeTwoFaces are null, so the redirect chain
                        // in faceMap is followed until a surviving face is reached. For example,
                        // with 5 merged into 3 and 3 merged into 1, Parents[j] goes 5, 3, 1.
                        while (nf == null)
                        {
                            newEdges[e].Parents[j] = faceMap[newEdges[e].ShellIndex][newEdges[e].Parents[j]];
                            nf = n == 0 ? _faces[newEdges[e].Parents[j]] : _inners[n - 1][newEdges[e].Parents[j]];
                        }

                        // _edges[i] and newEdges[e] are the same object, so x is the parent index
                        // just corrected above.
                        x = this._edges[i].Parents[j];
                        nf = n == 0 ? _faces[x] : _inners[n - 1][x];

                        // The surviving face is told that this edge's index changed from i to e.
                        nf.ReplaceEdge(i, e);
                    }
                }
            }

            // Remove null faces

            nFaces = new Face[this._faces.Count(fc => fc != null)];

            e = 0;
            for (i = 0; i < this._faces.Length; i++)
            {
                if (_faces[i] != null)
                {
                    nFaces[e] = this._faces[i];

                    // A face that moves down in the array must be re-registered as parent of every
                    // edge in its loops. The segments' CurveIndex values index newEdges here.
                    if (e != i)
                    {
                        for (o = 0; o < this._faces[i].Loops.Length; o++)
                        {
                            for (x = 0; x < this._faces[i].Loops[o].Segments.Length; x++)
                            {
                                newEdges[this._faces[i].Loops[o].Segments[x].CurveIndex].ReplaceParentFace(i, e);
                            }
                        }
                    }

                    // Parametric trims are remapped with the same old-to-new edge table that was
                    // built above.
                    nFaces[e].RemapEdges(eMap, _rebuildTol);

                    e++;
                }
            }

            // Each inner shell is compacted on its own, so face indices stay local to their shell,
            // matching how edges store ShellIndex and parent indices.
            nInnerFaces = new Face[_inners.Length][];
            for (k = 0; k < nInnerFaces.Length; k++)
            {
                e = 0;
                nFacesTemp = new List<Face>(_inners[k].Length);
                for (l = 0; l < _inners[k].Length; l++)
                {
                    if (_inners[k][l] != null)
                    {
                        nFacesTemp.Add(_inners[k][l]);
                        // e equals nFacesTemp.Count - 1 after the Add, so a face has moved exactly
                        // when earlier faces in the shell were null.
                        if (e != l)
                        {
                            for (p = 0; p < _inners[k][l].Loops.Length; p++)
                            {
                                for (x = 0; x < _inners[k][l].Loops[p].Segments.Length; x++)
                                {
                                    newEdges[_inners[k][l].Loops[p].Segments[x].CurveIndex].ReplaceParentFace(l, e);
                                }
                            }
                        }

                        nFacesTemp[e].RemapEdges(eMap, _rebuildTol);

                        e++;
                    }
                }

                nInnerFaces[k] = nFacesTemp.ToArray();
            }

            // All four arrays are swapped in together, so nothing reads a mix of old and new
            // indices once this method returns.
            vertices = newVertices.ToArray();
            _edges = newEdges;
            _faces = nFaces;
            _inners = nInnerFaces;

        }

        /// <summary>
        /// Called internally
        /// </summary>
        internal bool MergeTwoFaces(Face f0, Face f1, int f0Idx, int f1Idx, ref bool[] deletedEdges, ref int lastDeletedIndex)
        {
            // The array is created on demand, sized to the current edge count, for callers that
            // pass null.
            if (deletedEdges == null)
                deletedEdges = new bool[_edges.Length];

            // A face already absorbed by an earlier merge is null, and is reported as not merged.
            if (f0 == null || f1 == null) return false;

            // Collects the oriented edges of the loop being assembled; a loop that closes is moved
            // into retLoopCandidates, and newLoop is cleared at the start of a later loop pass.
            List<OrientedEdge> newLoop = new List<OrientedEdge>(f0.Loops[0].Segments.Length);

            OrientedEdge oEdge, nextEdge;

            int i, j; int startPi = -1; int endPi = -1;
            int startEdgeIdx = -1; int nextEdgeIdx = -1;
            int P;
            bool loopDone;
            bool loopDo0 = true; bool loopDo = false;

            // Finished boundary loops of the merged face; the outer one is moved to index 0 at the
            // end.
            List<Loop> retLoopCandidates = new List<Loop>(1);
            loopDone = false;
            startPi = -1; endPi = -1;

            // loops_i and loops_j count how many distinct loops of f0 and f1 the walk has reached,
            // and are part of the exit condition below.
            int loops_i = 0;
            int loops_j = 0;
            int q, m;

            // Once the walk re-enters a face at a given loop, the loops of that face other than
            // this one are appended whole, through the branches that test these indices.
            int startLoopIndex = -1;
            int endLoopIndex = -1;

            int ii, jj, k, l, n, o;
            // Alternates between f0 and f1. In f0, segments are collected until a deletable shared
            // edge is met; its index is stored in nextEdgeIdx. In f1, the same edge is found, and
            // collecting resumes after it until another shared edge is met and stored in
            // startEdgeIdx, which sends control back to f0.
            do
            {
                nextEdgeIdx = -1;

                if (loopDo0 || startEdgeIdx != -1)
                {
                    for (ii = 0; ii < f0.Loops.Length; ii++)
                    {
                        if (loops_i <= ii) loops_i++;

                        // A loop that has just been closed and accepted is cleared before the next
                        // loop is collected.
                        if ((startPi == endPi) && loopDone)
                            newLoop.Clear();

                        // Works on a copy, so setting CurveIndex to -1 only marks segments
                        // consumed during this pass and leaves f0's loops untouched.
                        OrientedEdge[] face0Loops = f0.Loops[ii].CopySegments();
                        int emptyEdge = 0;

                        for (i = 0; i < face0Loops.Length; i++)
                        {
                            oEdge = face0Loops[i];

                            // Counts consumed segments; the count decides below whether this loop
                            // is scanned again.
                            if (oEdge.CurveIndex == -1)
                            {
                                emptyEdge++;
                                continue;
                            }
                            else if (startLoopIndex != -1 && ii != startLoopIndex)
                            {
                                // Whole loops of f0 other than the re-entry loop are appended
                                // unchanged.
                                newLoop.Add(oEdge);
                                face0Loops[i].CurveIndex = -1;
                            }
                            else if (oEdge.CurveIndex == startEdgeIdx)
                            {
                                // This is where the walk re-enters f0 after crossing back from f1;
                                // collecting resumes after this edge.
                                startEdgeIdx = -1;
                                startLoopIndex = ii;
                                loopDo0 = true;
                            }
                            else if (loopDo0)
                            {
                                // A live edge is kept in the boundary if it is not shared with f1,
                                // or if the surface still needs its curve. The KeepsEdge test uses
                                // f0's surface on both faces.
                                if (!deletedEdges[oEdge.CurveIndex])
                                {
                                    ICurve d = _edges[oEdge.CurveIndex].Curve;
                                    bool otherSurface = f0.Surface.KeepsEdge(d);

                                    if (!_edges[oEdge.CurveIndex].IsSharedBy(f0Idx, f1Idx) || otherSurface)
                                    {
                                        newLoop.Add(oEdge);
                                        face0Loops[i].CurveIndex = -1;
                                        continue;
                                    }

                                    // A shared edge is not used as a crossing point when nothing
                                    // has been collected yet, or when the previous segment's edge
                                    // is already deleted; it is only counted as consumed.
                                    if (i > 0 && face0Loops[i - 1].CurveIndex != -1 && deletedEdges[face0Loops[i - 1].CurveIndex] || newLoop.Count == 0)
                                    {
                                        emptyEdge++;
                                        continue;
                                    }
                                    else
                                    {
                                        // The crossing edge is flagged, counted in the caller's
                                        // total, and detached from its vertices, and control
                                        // passes to f1 to find the same edge.
                                        lastDeletedIndex++;
                                        deletedEdges[oEdge.CurveIndex] = true;
                                        ((Vertex)vertices[_edges[oEdge.CurveIndex].StartPointIndex]).RemoveParent(oEdge.CurveIndex);
                                        ((Vertex)vertices[_edges[oEdge.CurveIndex].EndPointIndex]).RemoveParent(oEdge.CurveIndex);
                                        nextEdgeIdx = oEdge.CurveIndex;
                                        break;
                                    }
                                }
                                else
                                {
                                    // An edge that is already deleted can still serve as the
                                    // crossing point. This is how the edge removed in MergeFaces
                                    // starts the walk, without being counted twice.
                                    if (_edges[oEdge.CurveIndex].IsSharedBy(f0Idx, f1Idx))
                                    {
                                        if ((i > 0 && face0Loops[i - 1].CurveIndex != -1 && deletedEdges[face0Loops[i - 1].CurveIndex]) || newLoop.Count == 0)
                                            emptyEdge++;
                                        else
                                        {
                                            nextEdgeIdx = oEdge.CurveIndex; break;
                                        }
                                    }
                                }
                            }
                        }

                        // A loop is closed when the first segment's start vertex equals the last
                        // segment's end vertex, with the Sense flag choosing which end of each
                        // edge counts as start.
                        if (newLoop.Count > 0)
                        {
                            OrientedEdge first = newLoop.First();
                            OrientedEdge last = newLoop.Last();

                            startPi = first.Sense ? _edges[first.CurveIndex].StartPointIndex : _edges[first.CurveIndex].EndPointIndex;
                            endPi = last.Sense ? _edges[last.CurveIndex].EndPointIndex : _edges[last.CurveIndex].StartPointIndex;

                            if (startPi == endPi)
                            {
                                loopDone = false;

                                bool properLoop = false;

                                // The closed loop is rejected if its start vertex still touches a
                                // live f0 or f1 edge that is not already in the loop, because the
                                // boundary would then continue through that vertex.
                                foreach (int ei in ((Vertex)vertices[startPi]).Parents)
                                {
                                    for (m = 0; m < newLoop.Count; m++)
                                        if (newLoop[m].CurveIndex == ei)
                                            break;

                                    if (m >= newLoop.Count && !deletedEdges[ei])
                                    {
                                        if (_edges[ei].Parents.Contains(f0Idx) || _edges[ei].Parents.Contains(f1Idx))
                                        {
                                            properLoop = true;
                                            break;
                                        }
                                    }
                                }

                                if (!properLoop)
                                {
                                    retLoopCandidates.Add(new Loop(newLoop.ToArray()));
                                    loopDone = true;
                                }
                            }
                        }

                        // While the walk is active in f0 and this loop still has segments not
                        // consumed, the same loop is scanned again on the next pass.
                        if (loopDo0 && (emptyEdge < face0Loops.Length)) ii--;
                        // A crossing edge was found, so the walk continues in f1, and loopDo
                        // starts false until that edge is located there.
                        if (nextEdgeIdx != -1) { loopDo = false; break; }
                    }
                }

                // f1 is also entered when f0 is fully visited but some of f1's loops have not been
                // reached, so f1's own holes are collected as well.
                if (nextEdgeIdx != -1 || loopDo || (loops_i == f0.Loops.Length && loops_j < f1.Loops.Length))
                {
                    startEdgeIdx = -1;

                    for (k = 0; k < f1.Loops.Length; k++)
                    {
                        if (loops_j <= k) loops_j++;

                        if ((startPi == endPi) && loopDone)
                            newLoop.Clear();

                        // As with f0, a fresh copy is taken, so consumption markers last only for
                        // this pass.
                        OrientedEdge[] face1Loops = f1.Loops[k].CopySegments();
                        q = 0;

                        for (j = 0; j < face1Loops.Length; j++)
                        {
                            nextEdge = face1Loops[j];

                            if (nextEdge.CurveIndex == -1)
                            {
                                q++;
                                continue;
                            }
                            else if (endLoopIndex != -1 && k != endLoopIndex)
                            {
                                newLoop.Add(nextEdge);
                                face1Loops[j].CurveIndex = -1;

                                // Edges moved from f1 into the merged boundary are re-parented to
                                // f0, because f1 is nulled by the caller after a successful merge.
                                if (_edges[nextEdge.CurveIndex].Parents[0] == f1Idx)
                                    _edges[nextEdge.CurveIndex].Parents[0] = f0Idx;
                                if (_edges[nextEdge.CurveIndex].Parents[1] == f1Idx)
                                    _edges[nextEdge.CurveIndex].Parents[1] = f0Idx;
                            }
                            else if (nextEdge.CurveIndex == nextEdgeIdx)
                            {
                                // The crossing edge from f0 has been found in f1; collecting
                                // starts after it.
                                nextEdgeIdx = -1;
                                endLoopIndex = k;
                                loopDo = true;
                            }
                            else if (loopDo)
                            {
                                if (!deletedEdges[nextEdge.CurveIndex])
                                {
                                    ICurve d = _edges[nextEdge.CurveIndex].Curve;
                                    bool otherSurface = f0.Surface.KeepsEdge(d);

                                    if (!_edges[nextEdge.CurveIndex].IsSharedBy(f0Idx, f1Idx) || otherSurface)
                                    {
                                        newLoop.Add(nextEdge);
                                        face1Loops[j].CurveIndex = -1;

                                        // Same re-parenting as above, for boundary edges collected
                                        // during the active walk in f1.
                                        if (_edges[nextEdge.CurveIndex].Parents[0] == f1Idx)
                                            _edges[nextEdge.CurveIndex].Parents[0] = f0Idx;
                                        if (_edges[nextEdge.CurveIndex].Parents[1] == f1Idx)
                                            _edges[nextEdge.CurveIndex].Parents[1] = f0Idx;

                                        continue;
                                    }

                                    if (j > 0 && face1Loops[j - 1].CurveIndex != -1 && deletedEdges[face1Loops[j - 1].CurveIndex] || newLoop.Count == 0)
                                    {
                                        q++;
                                        continue;
                                    }
                                    else
                                    {
                                        // A second shared edge ends the f1 stretch. It is deleted
                                        // and becomes startEdgeIdx, so the f0 scan resumes just
                                        // after it.
                                        lastDeletedIndex++;
                                        deletedEdges[nextEdge.CurveIndex] = true;
                                        ((Vertex)vertices[_edges[nextEdge.CurveIndex].StartPointIndex]).RemoveParent(nextEdge.CurveIndex);
                                        ((Vertex)vertices[_edges[nextEdge.CurveIndex].EndPointIndex]).RemoveParent(nextEdge.CurveIndex);
                                        startEdgeIdx = nextEdge.CurveIndex;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (_edges[nextEdge.CurveIndex].IsSharedBy(f0Idx, f1Idx))
                                    {
                                        if ((j > 0 && face1Loops[j - 1].CurveIndex != -1 && deletedEdges[face1Loops[j - 1].CurveIndex]) || newLoop.Count == 0)
                                            q++;
                                        else
                                        {
                                            startEdgeIdx = nextEdge.CurveIndex; break;
                                        }
                                    }
                                }
                            }
                        }

                        if (newLoop.Count > 0)
                        {
                            OrientedEdge first = newLoop.First();
                            OrientedEdge last = newLoop.Last();

                            startPi = first.Sense ? _edges[first.CurveIndex].StartPointIndex : _edges[first.CurveIndex].EndPointIndex;
                            endPi = last.Sense ? _edges[last.CurveIndex].EndPointIndex : _edges[last.CurveIndex].StartPointIndex;

                            if (startPi == endPi)
                            {
                                loopDone = false;

                                bool properLoop = false;

                                foreach (int ei in ((Vertex)vertices[startPi]).Parents)
                                {
                                    for (m = 0; m < newLoop.Count; m++)
                                        if (newLoop[m].CurveIndex == ei)
                                            break;

                                    if (m >= newLoop.Count && !deletedEdges[ei])
                                    {
                                        if (_edges[ei].Parents.Contains(f0Idx) || _edges[ei].Parents.Contains(f1Idx))
                                        {
                                            properLoop = true;
                                            break;
                                        }
                                    }
                                }

                                if (!properLoop)
                                {
                                    retLoopCandidates.Add(new Loop(newLoop.ToArray()));
                                    loopDone = true;
                                }
                            }
                        }

                        // Mirrors the f0 rule: the loop is scanned again while segments remain
                        // that have not been consumed.
                        if (loopDo && (q < face1Loops.Length)) k--;
                        // A crossing back to f0 was found, so loopDo0 is reset until that edge is
                        // met in f0.
                        if (startEdgeIdx != -1) { loopDo0 = false; break; }
                    }
                }
            } while (!((startPi == endPi) && newLoop.Count == 0 && retLoopCandidates.Count > 0 && loops_i >= f0.Loops.Length && loops_j >= f1.Loops.Length));

            // When f0 has a stored plane, its surface is rebuilt from that plane with positive
            // sense, which replaces any surface that was reoriented earlier.
            if (f0.plane != null)
            {
                f0.Surface = new PlanarSurf(f0.plane.Origin, f0.plane.AxisZ, f0.plane.AxisX, f0Idx);
                f0.Sense = true;
            }

            // The candidates become f0's loops before GetLoopCurves is called, so the curves are
            // gathered from the new loops.
            f0.Loops = retLoopCandidates.ToArray();

            // With several loops, the loop that contains another becomes loop 0. For example, with
            // three candidates and theOuter = 2, the order becomes c2, c0, c1.
            if (retLoopCandidates.Count > 1)
            {
                int theOuter, k2;
                int curveCnt = retLoopCandidates.Count;
                ICurve[] loopCurves = Eyeshot.Entities.Brep.GetLoopCurves(f0, this._edges);

                // The outer loop is found only when a plane is available for projection, using ten
                // times the rebuild tolerance. Without a plane, the first candidate is assumed to
                // be the outer loop.
                if (f0.plane != null)
                    Eyeshot.Entities.Brep.FindOuterLoop(loopCurves, out theOuter, f0.plane, this._rebuildTol * 10);
                else
                    theOuter = 0;

                f0.Loops[0] = retLoopCandidates[theOuter];

                k2 = 1;
                for (n = 0; n < curveCnt; n++)
                {
                    if (n != theOuter)
                    {
                        f0.Loops[k2] = retLoopCandidates[n];
                        k2++;
                    }
                }
            }

            // Trims and mesh are cleared so that they are rebuilt from the new loops on the next
            // regeneration.
            f0.Parametric = null;
            f0.Tessellation = null;
            // The merged face keeps its own color, and takes f1's color only when it has none.
            f0.Color = f0.Color ?? f1.Color;

            return true;
        }

        /// <summary>
        /// Joins pairs of edges that meet at a redundant vertex into one edge, nulls the second
        /// edge, and returns how many vertices were removed, or -1 if a closed ellipse cannot be
        /// matched to its vertex.
        /// </summary>
        private int RemoveRedundantVertices()
        {
            Edge edge, otherEdge;
            int otherVertex;
            ICurve newCurve;
            int deletingVert, segVertIndex;
            Edge neighbourEdge;
            int i, vi, j;
            // oldEdgeIndices[j] = i records that edge j was absorbed into edge i. Chains form when
            // the survivor is absorbed later, and -1 means the edge was never absorbed.
            int[] oldEdgeIndices = new int[_edges.Length];

            int k, z, ei, d, oi;
            OrientedEdge oedge;
            List<OrientedEdge> loop;
            int curveCnt;
            bool[] doneMap;
            int mergedCurvesCnt = 0;

            Vertex vertex;
            Ellipse ellipse;
            EllipticalArc ellipseArc;
            Face f;

            int removedVertices = 0;
            Arc arc;
            List<ICurve> mergingEdges;

            int result;
            int facesDeleted = 0;

            for (d = 0; d < oldEdgeIndices.Length; d++)
            {
                oldEdgeIndices[d] = -1;
            }

            // Vertices are visited in index order, and each one the IsRedundant check accepts is
            // removed by joining its first two parent edges.
            doneMap = new bool[vertices.Length];
            for (vi = 0; vi < vertices.Length; vi++)
            {
                vertex = (Vertex)vertices[vi];
                if (!vertex.IsRedundant(vi, _edges, _faces)) continue;

                // A parent edge may already be nulled by an earlier join, so the redirect chain is
                // followed to the edge that now holds that span.
                i = vertex.Parents[0];
                j = vertex.Parents[1];

                while (_edges[i] == null) i = oldEdgeIndices[i];
                while (_edges[j] == null) j = oldEdgeIndices[j];

                edge = _edges[i];
                neighbourEdge = _edges[j];

                // Clearing the parents makes CompactTopology drop this vertex.
                vertex.Parents = null;
                facesDeleted++;

                // Afterwards the kept edge runs from deletingVert to segVertIndex. For example,
                // with edge i = v5→v2, neighbour j = v2→v9 and vi = 2, the else branch gives
                // v5→v9. The far vertex of the neighbour then gets parent i in place of j.
                if (edge.StartPointIndex == vi)
                {
                    deletingVert = neighbourEdge.StartPointIndex == vi ? neighbourEdge.EndPointIndex : neighbourEdge.StartPointIndex;
                    segVertIndex = edge.EndPointIndex;
                    edge.StartPointIndex = deletingVert;
                    ((Vertex)vertices[deletingVert]).ReplaceParent(j, i);
                }
                else
                {
                    deletingVert = edge.StartPointIndex;
                    segVertIndex = neighbourEdge.StartPointIndex == vi ? neighbourEdge.EndPointIndex : neighbourEdge.StartPointIndex;
                    edge.EndPointIndex = segVertIndex;
                    ((Vertex)vertices[segVertIndex]).ReplaceParent(j, i);
                }

                // Lines and arcs are rebuilt exactly between the two end vertices; arcs keep their
                // plane, center and radius.
                if (edge.Curve is Line)
                {
                    newCurve = new Line
                        (
                                (Point3D)((Point2D)vertices[deletingVert]).Clone(),
                                (Point3D)((Point2D)vertices[segVertIndex]).Clone()
                        );
                }
                else if (edge.Curve is Arc)
                {
                    arc = (Arc)edge.Curve;
                    newCurve = new Arc(arc.Plane, arc.Center, arc.Radius, (Point3D)((Point2D)vertices[deletingVert]).Clone(),
                        (Point3D)((Point2D)vertices[segVertIndex]).Clone(),
                        false);
                    // When both ends are the same vertex, the arc is widened to a full 2π turn
                    // starting at its current t0.
                    if (deletingVert == segVertIndex)
                        ((Arc)newCurve).Domain = new Interval(newCurve.Domain.t0, Math.PI * 2 + newCurve.Domain.t0);
                }
                else if (edge.Curve is EllipticalArc)
                {
                    // A closed elliptical result becomes a full ellipse. The whole operation fails
                    // if that ellipse's start point is not the shared vertex, because its start
                    // cannot be chosen.
                    if (deletingVert == segVertIndex)
                    {
                        ellipse = (Ellipse)edge.Curve;
                        newCurve = new Ellipse(ellipse.Plane, ellipse.Center, ellipse.RadiusX, ellipse.RadiusY);

                        if (!newCurve.StartPoint.Equals(vertices[deletingVert]))
                            return -1;
                    }
                    else
                    {
                        ellipseArc = (EllipticalArc)edge.Curve;
                        newCurve = new EllipticalArc(ellipseArc.Plane, ellipseArc.Center, ellipseArc.RadiusX, ellipseArc.RadiusY,
                            (Point3D)((Point2D)vertices[deletingVert]).Clone(),
                            (Point3D)((Point2D)vertices[segVertIndex]).Clone(),
                            false);
                    }
                }
                else
                {
                    // Other curve types are joined with Curve.Merge, after the two pieces are put
                    // in head-to-tail order.
                    Curve edgeCurve1 = ((Curve)edge.Curve);
                    Curve edgeCurve2 = (Curve)neighbourEdge.Curve;

                    mergingEdges = new List<ICurve>() { edgeCurve1, edgeCurve2 };

                    // For a closed result, the neighbour goes first if it starts at deletingVert;
                    // for an open result, SortAndOrient orders and orients the pieces.
                    if (deletingVert == segVertIndex)
                    {
                        if (neighbourEdge.StartPointIndex == deletingVert)
                            mergingEdges = (new List<ICurve>() { edgeCurve2, edgeCurve1 });
                    }
                    else
                    {
                        UtilityEx.SortAndOrient(mergingEdges);
                    }

                    newCurve = Curve.Merge(mergingEdges[0], mergingEdges[1]);

                    // Reversing makes the merged curve start at deletingVert, to match the edge's
                    // StartPointIndex.
                    if (!newCurve.StartPoint.Equals(vertices[deletingVert]))
                        newCurve.Reverse();
                }

                // The kept edge takes the joined curve; the absorbed edge is nulled and its slot
                // now points to the survivor.
                edge.Curve = newCurve;
                _edges[j] = null;
                removedVertices++;
                oldEdgeIndices[j] = i;
            }

            // Second pass: each face bounded by a surviving edge has segments that still reference
            // nulled edges, and these must be stripped from its loops.
            doneMap = new bool[_edges.Length];
            for (ei = 0; ei < _edges.Length; ei++)
            {
                if (doneMap[ei]) continue;

                z = ei;
                curveCnt = 0;

                // Follows the redirect chain to its end, counting its links and marking each one
                // done; for an edge never absorbed, curveCnt stays 0.
                while (oldEdgeIndices[z] != -1)
                {
                    curveCnt++;
                    doneMap[z] = true;
                    z = oldEdgeIndices[z];
                }

                if (curveCnt == 0) continue;

                // z is the end of the chain, which is the edge that still exists.
                otherEdge = _edges[z];

                for (oi = 0; oi < otherEdge.Parents.Length; oi++)
                {
                    f = otherEdge.ShellIndex == 0 ? _faces[otherEdge.Parents[oi]] : _inners[otherEdge.ShellIndex - 1][otherEdge.Parents[oi]];
                    // Trims are cleared so that they are rebuilt without the removed interior
                    // vertices.
                    f.Parametric = null; //regen for internal vertices
                    for (k = 0; k < f.Loops.Length; k++)
                    {
                        loop = f.Loops[k].Segments.ToList<OrientedEdge>();

                        // Iterates backward so that RemoveAt does not shift segments that have not
                        // been checked yet; edges that remain are marked done so that later chains
                        // do not revisit them.
                        for (i = loop.Count - 1; i >= 0; i--)
                        {
                            if (_edges[loop[i].CurveIndex] == null)
                            {
                                loop.RemoveAt(i);
                            }
                            else
                                doneMap[loop[i].CurveIndex] = true;
                        }

                        f.Loops[k].Segments = loop.ToArray();
                    }
                }
            }

            return removedVertices;
        }

        /// <summary>
        /// Sets theOuter to the first curve j whose projected polyline contains the start point of
        /// the next curve, wrapping around. For two curves, j=0 tests curve 1's start inside curve
        /// 0, and j=1 tests curve 0's start inside curve 1.
        /// </summary>
        internal static void FindOuterLoop(ICurve[] curves, out int theOuter, Plane pl, double rebuildTol)
        {
            // Stays -1 when no curve contains its successor's start point.
            theOuter = -1;

            Point2D[][] polylines = new Point2D[curves.Length][];

            for (int j = 0; j < curves.Length; j++)
            {
                Entity e = (Entity)curves[j];
                // Each curve is regenerated at the given tolerance so that its vertices form a
                // polyline approximation.
                e.Regen(rebuildTol);
                polylines[j] = new Point2D[e.Vertices.Length];

                for (int k = 0; k < e.Vertices.Length; k++)
                {
                    // The test is done in 2D, in the coordinates of the given plane.
                    polylines[j][k] = pl.Project(e.Vertices[k]);
                }

                if (Utility.PointInPolygon(pl.Project(curves[(j + 1) % curves.Length].StartPoint), polylines[j]))
                {
                    theOuter = j;
                    break;
                }
            }
        }


    }
}
