/*
 * Splits and merges the faces of a boundary representation. SplitSurfaceByCurves cuts one face
 * surface along a set of curves, records which edges became new edges, and rebuilds each resulting
 * piece from the original surface settings. SplitConnectedComponents walks face adjacency through
 * edge parent lists and builds one new Brep per connected group of faces, renumbering vertices,
 * edges and faces as it goes. MergeFaces works on a clone: it removes edges shared by two faces,
 * joins the two faces' loops through MergeFaceLoops, and merges edges at vertices. It then calls
 * CompactTopology to drop orphaned vertices, removed edges and null faces and renumber every cross
 * reference, and only then do the clone's arrays replace this Brep's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plane = devDept.Geometry.Plane;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using PlanarSurf = devDept.Geometry.PlanarSurf;
using CylindricalSurf = devDept.Geometry.CylindricalSurf;
using SphericalSurf = devDept.Geometry.SphericalSurf;
using ToroidalSurf = devDept.Geometry.ToroidalSurf;

#region devDept.Eyeshot and other libraries namespaces

using devDept.Geometry;

#endregion devDept.Eyeshot and other libraries namespaces
namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace
    {
       
        /// <summary>
        /// Returns 1 when every curve split the surface and none was flagged lost, and -1 when all
        /// split but at least one was flagged lost (treated as an open shell). It returns 0 when
        /// some curves failed and the closed-curve fallback succeeded, and -2 when that fallback
        /// failed. dict maps each split edge index to the curve's EdgeIndex, and tol is handed back
        /// to the caller.
        /// </summary>
        private int SplitSurfaceByCurves(Surface surf, List<ICurve> cs, Dictionary<int, int> dict, out double tol, out List<Surface> surfs)
        {
            Surface.SurfaceEntry entry = default(Surface.SurfaceEntry);
            entry.Original = surf;
            // GetOptions fills the working copy that is actually split, together with the option
            // and quality used later to rebuild each piece from the original.
            Surface.GetOptions(entry.Original, out entry.Option, out entry.Quality, out entry.Working);
            // The tolerance scales with surface size: a bounding-box diagonal of 200 gives 0.002,
            // and splitAtCurve then receives this value multiplied by _rebuildTol.
            tol = entry.Working.GetBoundingBox().Diagonal * 1E-5;
            surfs = new List<Surface>();

            // Stays 0 when the closed-curve fallback path is taken and succeeds.
            int success = 0;
            if (cs != null)
            {
                List<ICurve> lost = new List<ICurve>();
                int curveIndex;
                bool isOpenShell = false;
                for (int k = 0; k < cs.Count; k++)
                {
                    bool selectedCurveIsLost;
                    // Curves that cannot split the working surface are collected and retried
                    // together as closed curves below.
                    if (!entry.Working.splitAtCurve(cs[k], tol*_rebuildTol, out selectedCurveIsLost, out curveIndex))
                        lost.Add(cs[k]);
                    else
                    {
                        // Only curves tied to an existing edge record a mapping; if an edge index
                        // is already present, its first mapping is kept.
                        if (curveIndex != -1 && cs[k].EdgeIndex != -1)
                        {
                            _edges[curveIndex].SplitStatus = SplitEdgeStatus.NewEdge;
                            _edges[curveIndex].Visited = true;
                            if (!dict.ContainsKey(curveIndex))
                                dict.Add(curveIndex, cs[k].EdgeIndex);
                        }
                    }
                    // Checked whether or not the split succeeded, so a lost flag from any curve
                    // turns an otherwise full success into -1.
                    if (selectedCurveIsLost)
                        isOpenShell = true;
                }
                if (lost.Count == 0)
                {
                    if (isOpenShell)
                        success = -1;
                    else
                        success = 1;
                }
                else
                {
                    // Before the fallback, any trim curve that has no edge index and is longer
                    // than _rebuildTol aborts the whole split with an exception.
                    for (int k = 0; k < entry.Working.Trimming.ContourList.Count; k++)
                    {
                        foreach (TrimCurve tc in entry.Working.Trimming.ContourList[k].GetIndividualCurves())
                        {
                            if (tc.EdgeIndex == -1 && tc.Edge.Length() > _rebuildTol)
                                throw new EyeshotException(StringResolver.GetString(-436302273));
                        }
                    }
                    // splitAtClosedCurve appends extra pieces to surfs; if it fails, the method
                    // returns -2 at once and skips the rebuild below.
                    if (!entry.Working.splitAtClosedCurve(lost, false, surfs))
                        return -2;
                }
            }
            else
                success = 1;

            // The working surface is added as the last piece. Each piece is then rebuilt into a
            // clone of the original using the stored option, quality, domain and mode.
            surfs.Add(entry.Working);
            for (int k = 0; k < surfs.Count; k++)
            {
                Surface cl = (Surface)entry.Original.Clone();
                Surface.BuildSurface(cl, entry.Option, entry.Quality, entry.Domain, surfs[k], entry.Mode);
                surfs[k] = cl;
            }
            return success;
        }

        #region SplitConnectedComponents and helpers

        /// <summary>
        /// Split a Brep in more Breps.
        /// </summary>
        /// <param name="a">Brep that needs to be splitted.</param>
        /// <returns>Splitted Breps.</returns>
        internal static Brep[] SplitConnectedComponents(Brep a)
        {
            List<Brep> breps = new List<Brep>();

            // vis marks faces already assigned to a component. It is shared by all components, so
            // each face is placed in only one Brep.
            bool[] vis = new bool[a.Faces.Length];
            // Old-to-new edge and vertex index maps, where -1 means not yet copied. They are not
            // reset between components, so an index that has been copied once keeps its new value.
            Dictionary<int, int> edgeIndicesLookup = new Dictionary<int, int>(a.Edges.Length);
            int[] vertexIndicesLookup = new int[a.Vertices.Length];

            for (int i = 0; i < a.Edges.Length; i++)
            {
                edgeIndicesLookup.Add(i, -1);
            }

            for (int i = 0; i < vertexIndicesLookup.Length; i++)
            {
                vertexIndicesLookup[i] = -1;
            }

            // Seed face of the current component; the outer loop ends when it reaches
            // Faces.Length.
            int curS = 0;

            do
            {
                // Per-component lists of cloned faces, edges and vertices, plus the queue of face
                // indices still to process.
                List<Face> fs = new List<Face>(a.Faces.Length);
                List<Edge> es = new List<Edge>(a.Edges.Length);
                List<Vertex> vs = new List<Vertex>(a.Vertices.Length);
                List<int> queue = new List<int>(a.Faces.Length);

                // Breadth-first flood fill over face adjacency: each face is cloned, its edges and
                // their end vertices are copied on first sight, and every parent face of a newly
                // copied edge is queued.
                if (!vis[curS])
                {
                    queue.Add(curS);
                    vis[curS] = true;

                    for (int k = 0; k < queue.Count; k++)
                    {
                        Face f = (Face)a.Faces[queue[k]].Clone();

                        // The parametric surface array is cloned separately, along with its
                        // rebuild flag.
                        if (a.Faces[queue[k]].Parametric != null)
                        {
                            f.Parametric = (Surface[])a.Faces[queue[k]].Parametric.Clone();
                            f.needRebuild = a.Faces[queue[k]].needRebuild;
                        }

                        for (int w = 0; w < f.Loops.Length; w++)
                        {
                            Loop l = f.Loops[w];

                            for (int q = 0; q < l.Segments.Length; q++)
                            {

                                OrientedEdge oe = l.Segments[q];

                                // An edge is copied only the first time a face reaches it; later
                                // segments that refer to it reuse its new index.
                                if (edgeIndicesLookup[oe.CurveIndex] == -1)
                                {

                                    edgeIndicesLookup[oe.CurveIndex] = es.Count;
                                    Edge edgeA = a.Edges[oe.CurveIndex];

                                    if (vertexIndicesLookup[edgeA.StartPointIndex] == -1)
                                    {
                                        vertexIndicesLookup[edgeA.StartPointIndex] = vs.Count;
                                        // Vertices are cloned through a Point2D cast and stored
                                        // under their new compact index.
                                        vs.Add((Vertex)((Point2D)a.Vertices[edgeA.StartPointIndex]).Clone());
                                    }
                                    if (vertexIndicesLookup[edgeA.EndPointIndex] == -1)
                                    {
                                        vertexIndicesLookup[edgeA.EndPointIndex] = vs.Count;
                                        vs.Add((Vertex)((Point2D)a.Vertices[edgeA.EndPointIndex]).Clone());
                                    }

                                    // The cloned edge's endpoints are renumbered into the
                                    // component's own vertex list.
                                    Edge edge = (Edge)edgeA.Clone();
                                    edge.StartPointIndex = vertexIndicesLookup[edgeA.StartPointIndex];
                                    edge.EndPointIndex = vertexIndicesLookup[edgeA.EndPointIndex];
                                    es.Add(edge);

                                    // Edge parents are face indices; queuing the unvisited ones is
                                    // what spreads the fill to neighbouring faces.
                                    for (int j = 0; j < edgeA.Parents.Length; j++)
                                    {
                                        if (!vis[edgeA.Parents[j]])
                                        {
                                            queue.Add(edgeA.Parents[j]);
                                            vis[edgeA.Parents[j]] = true;
                                        }
                                    }
                                }


                                // Every segment is rewritten to the new edge index, whether the
                                // edge was copied at this step or earlier.
                                l.Segments[q] = new OrientedEdge(edgeIndicesLookup[oe.CurveIndex], oe.Sense);
                            }
                        }

                        if (f.Parametric != null)
                        {
                            // Trim curves of the parametric surface are re-pointed at the new edge
                            // indices.
                            f.RefreshCurvesIndices(edgeIndicesLookup, a._rebuildTol);
                        }

                        fs.Add(f);
                        // The surface index follows the face's position in the new Brep.
                        f.Surface.Index = fs.Count - 1;

                        // Removing the processed entry and stepping k back keeps k at 0, so the
                        // list acts as a first-in first-out queue until it is empty.
                        queue.RemoveAt(k);
                        k--;
                    }
                }

                Point3D[] vtmp = vs.ToArray();
                Edge[] etmp = es.ToArray();
                Face[] ftmp = fs.ToArray();
                Face[][] iftmp = new Face[0][];

                try
                {
                    // Topology flags are reset before construction. An exception while building
                    // any component makes the whole split return null instead of a partial array.
                    ResetTopologyFlags(vtmp, etmp, ftmp, iftmp, true);

                    Brep newBrep = new Brep(vtmp, etmp, ftmp, null, false, a.RebuildTolerance);
                    newBrep.CopyAttributes(a);
                    breps.Add(newBrep);
                }
                catch (System.Exception)
                {
                    return null;
                }

                fs.Clear();
                es.Clear();
                vs.Clear();

                // Picks the lowest unvisited face as the next seed. If none is left, curS becomes
                // Faces.Length to end the loop; a Brep with one face yields a single component.
                for (int w = 0; w < vis.Length; w++)
                {
                    if (!vis[w])
                    {
                        curS = w;
                        break;
                    }

                    if (w == vis.Length - 1)
                    {
                        curS = a.Faces.Length;
                        break;
                    }
                }
            } while (curS < a.Faces.Length && a.Faces.Length > 1);

            // Components come out ordered by their lowest face index.
            return breps.ToArray();
        }

        #endregion SplitConnectedComponents and helpers

        #region MergeFaces and helpers

        /// <summary>Merges adjacent faces together.</summary>
        /// <returns>The number of removed faces, or -1 on failure.</returns>
        public int MergeFaces()
        {
            // Edits go to a clone, and this Brep's arrays are replaced only after
            // MergeEdgesAtVertices succeeds.
            Brep copy = (Brep)this.Clone();

            // Slot 0 counts faces removed from the outer shell and slot s counts faces removed
            // from inner shell s-1. newIndices and Edge.ShellIndex use the same shell numbering.
            int[] innerFaceRemovedCount = new int[copy._inners.GetLength(0) + 1];
            int successCount = 0;

            // newIndices[shell][face] holds the face that a removed face was merged into, or -1 if
            // it was never merged; CompactTopology follows these entries to re-point edge parents.
            int[][] newIndices = new int[_inners.Length + 1][];

            for (int w = 0; w < newIndices.Length; w++)
            {
                if (w == 0)
                    newIndices[w] = new int[_faces.Length];
                else
                    newIndices[w] = new int[_inners[w - 1].Length];

                for (int i = 0; i < newIndices[w].Length; i++)
                {
                    newIndices[w][i] = -1;
                    if (w == 0)
                    {
                        // Face data, the plane flag and a cloned plane are copied onto the clone's
                        // face, so the loop code below can rely on them.
                        CopyFaceData(_faces[i], copy._faces[i], false, null, 0);
                        copy._faces[i].planeAlreadySet = _faces[i].planeAlreadySet;
                        copy._faces[i].plane = (Plane)_faces[i].plane?.Clone();
                    }
                    else
                    {
                        CopyFaceData(_inners[w - 1][i], copy._inners[w - 1][i], false, null, 0);
                        copy._inners[w - 1][i].planeAlreadySet = _inners[w - 1][i].planeAlreadySet;
                        copy._inners[w - 1][i].plane = (Plane)_inners[w - 1][i].plane?.Clone();
                    }
                }
            }

            // remove flags edges to drop. MergeFaceLoops may also flag other edges, and the
            // !remove[i] test below then skips those.
            bool[] remove = new bool[copy._edges.Length];

            for (int i = 0; i < copy._edges.Length; i++)
            {
                Edge ed = copy._edges[i];
                if (!remove[i] && ed.IsPlanarBoundaryEdge(copy._faces, copy._inners))
                {
                    // If the first parent face's surface recognises the edge curve as its own, the
                    // edge is kept.
                    Face f1 = ed.ShellIndex == 0 ? copy._faces[ed.Parents[0]] : copy._inners[ed.ShellIndex - 1][ed.Parents[0]];
                    bool suppress = false;
                    if (f1 != null)
                    {
                        ICurve icrv = copy._edges[i].Curve;
                        suppress = f1.Surface.isYourCurve(icrv, out int index);
                    }

                    if (!suppress)
                    {
                        // Each removed edge adds to successCount, which CompactTopology needs to
                        // equal the number of dropped edges; the edge is also detached from both
                        // end vertices.
                        remove[i] = true;
                        successCount++;

                        ((Vertex)copy.Vertices[ed.StartPointIndex]).RemoveParent(i);
                        ((Vertex)copy.Vertices[ed.EndPointIndex]).RemoveParent(i);
                        // par1 holds Parents[0], the face that survives, and par0 holds
                        // Parents[1], the face absorbed into it.
                        int par1 = ed.Parents[0];
                        int par0 = ed.Parents[1];
                        Face keep = ed.ShellIndex == 0 ? copy._faces[par1] : copy._inners[ed.ShellIndex - 1][par1];
                        Face eliminate = ed.ShellIndex == 0 ? copy._faces[par0] : copy._inners[ed.ShellIndex - 1][par0];

                        // For a keep face whose plane is flagged as set but still null, the other
                        // edges of its outer loop are examined. Circles on toroidal or spherical
                        // surfaces and lines on cylindrical surfaces are checked for ownership or
                        // for hitting a pole; a pole hit realigns the surface frame with Align3D.
                        if (keep != null && keep.planeAlreadySet && keep.plane == null)
                        {
                            int sameOrigin = -1;
                            OrientedEdge[] les = keep.Loops[0].Segments;
                            for (int k = 0; k < les.Length; k++)
                            {
                                OrientedEdge oe = les[k];
                                if (oe.CurveIndex != i)
                                {
                                    ICurve icrv = copy._edges[oe.CurveIndex].Curve;
                                    Plane pln = new Plane(((PlanarSurf)keep.Surface).Plane.Origin, ((PlanarSurf)keep.Surface).Plane.AxisX, ((PlanarSurf)keep.Surface).Plane.AxisZ);

                                    if ((icrv is Circle && (keep.Surface is ToroidalSurf || keep.Surface is SphericalSurf)) || (icrv is Line && keep.Surface is CylindricalSurf))
                                    {
                                        if (keep.Surface.isYourCurve(icrv, out int index))
                                        {
                                            // Only a toroidal surface accepts repeated owned
                                            // curves, and only when they report the same index;
                                            // any other owned curve stops the scan.
                                            if ((sameOrigin == -1 || (sameOrigin == index)) && (typeof(ToroidalSurf) == keep.Surface.GetType()))
                                            {
                                                sameOrigin = index;
                                                continue;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else if (keep.Surface.isAPoleOfYourCurve(icrv, out int poleProvided))
                                        {
                                            if (poleProvided != sameOrigin)
                                            {
                                                // The target frame's X axis points from the plane
                                                // origin toward the projected start of the curve. If
                                                // that direction is zero and the curve is planar,
                                                // the curve's own plane is used instead.
                                                Point3D nPnt = ((PlanarSurf)keep.Surface).Plane.PointAt(((PlanarSurf)keep.Surface).Plane.Project(icrv.StartPoint));
                                                Vector3D vdir = new Vector3D(pln.Origin, nPnt);
                                                vdir.Normalize();
                                                Plane tpln;
                                                if (icrv is PlanarEntity && vdir.IsZero)
                                                {
                                                    vdir = ((PlanarEntity)icrv).Plane.AxisX;
                                                    tpln = ((PlanarEntity)icrv).Plane;
                                                }
                                                else
                                                    tpln = new Plane(pln.Origin, vdir, Vector3D.Cross(((PlanarSurf)keep.Surface).Plane.AxisZ, vdir));

                                                Align3D align = new Align3D(((PlanarSurf)keep.Surface).Plane, tpln);
                                                keep.Surface.TransformBy(align);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // After the loops merge, the absorbed face is nulled and counted unless
                        // both parents are the same face index. The index map records par0 -> par1
                        // in either case.
                        if (copy.MergeFaceLoops(keep, eliminate, par1, par0, ref remove, ref successCount))
                        {
                            if (par1 != par0)
                            {
                                if (ed.ShellIndex == 0)
                                    copy._faces[par0] = null;
                                else
                                    copy._inners[ed.ShellIndex - 1][par0] = null;

                                innerFaceRemovedCount[ed.ShellIndex]++;
                            }
                            newIndices[ed.ShellIndex][par0] = par1;
                        }
                    }
                }
            }

            // A result of -1 aborts the merge. Any other value is added to successCount, the
            // number of edges CompactTopology expects to drop.
            int mergeFailed = copy.MergeEdgesAtVertices(false);

            if (mergeFailed == -1)
                return -1;

            successCount += mergeFailed;

            copy.CompactTopology(remove, newIndices, successCount, innerFaceRemovedCount);

            // The compacted arrays replace this Brep's topology, and a full regeneration is
            // requested.
            Vertices = copy.Vertices;
            _edges = copy.Edges;
            _faces = copy.Faces;
            _inners = copy._inners;
            this.RegenMode = regenType.RegenAndCompile;

            // The result counts removed faces over all shells, not removed edges.
            return innerFaceRemovedCount.Sum();
        }

        #region CompactTopology and helpers

        /// <summary>
        /// Renumbers topology after removals in three passes: vertices with no parent edges, edges
        /// flagged or null, and null faces in each shell are dropped. Each pass updates the
        /// references held by the others. successCount must equal the number of dropped edges, and
        /// innerFaceRemovedCount[0] the number of null outer faces, because the new edge and face
        /// arrays are sized from them.
        /// </summary>
        private void CompactTopology(bool[] removeEdges, int[][] shiftedFaces, int successCount, int[] innerFaceRemovedCount)
        {
            List<Point3D> tmpVertList = new List<Point3D>(Vertices.Length);
            int removedA = 0;

            //add all the elements that will be kept
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vertex ver = (Vertex)Vertices[i];
                // A vertex with no parent edges is dropped. For example, with vertex 1 orphaned
                // among vertices 0..4, vertex 3 becomes index 2 and its edges are told 3 -> 2.
                if (ver.Parents == null || ver.Parents.Length == 0)
                {
                    removedA++;
                    continue;
                }

                int newInd = i - removedA;
                tmpVertList.Add(ver);

                foreach (int geometryInd in ver.Parents)
                {
                    if (geometryInd != -1 && _edges[geometryInd] != null)
                    {
                        // Edges are renumbered in place, so the edge pass below can index
                        // tmpVertList with the new vertex indices.
                        _edges[geometryInd].UpdateStartEndPointIndex(i, newInd);
                    }
                }
            }

            Edge[] tmpEdges = new Edge[_edges.Length - successCount];

            //add all the edge that will be kept
            int removedB = 0;
            Dictionary<int, int> newEdgeIndices = new Dictionary<int, int>();
            for (int i = 0; i < _edges.Length; i++)
            {
                if ((removeEdges != null && removeEdges[i]) || _edges[i] == null)
                {
                    removedB++;
                    continue;
                }

                // newInd is i minus the number of edges dropped so far, so kept edges stay in
                // their original order.
                int newInd = i - removedB;
                tmpEdges[newInd] = _edges[i]; //add the edge

                {
                    //Update indices for referring to kept vertices

                    ((Vertex)tmpVertList[tmpEdges[newInd].StartPointIndex]).ReplaceParent(i, newInd);
                    ((Vertex)tmpVertList[tmpEdges[newInd].EndPointIndex]).ReplaceParent(i, newInd);

                    //Update the indices for this edge's parents
                    newEdgeIndices.Add(i, newInd);
                    // A parent index that points at a null face belongs to a face that was merged
                    // away, so it is replaced through shiftedFaces until a live face is found. For
                    // example, if face 5 merged into 3 and 3 into 1, the chain is 5 -> 3 -> 1.
                    for (int k = 0; k < tmpEdges[newInd].Parents.Length; k++)
                    {
                        Face currentFace;
                        int tmpShellIndex = tmpEdges[newInd].ShellIndex;
                        currentFace = tmpShellIndex == 0 ? _faces[tmpEdges[newInd].Parents[k]] : _inners[tmpShellIndex - 1][tmpEdges[newInd].Parents[k]];
                        if (shiftedFaces != null)
                        {
                            while (currentFace == null)
                            {
                                tmpEdges[newInd].Parents[k] = shiftedFaces[tmpEdges[newInd].ShellIndex][tmpEdges[newInd].Parents[k]];
                                currentFace = tmpShellIndex == 0 ? _faces[tmpEdges[newInd].Parents[k]] : _inners[tmpShellIndex - 1][tmpEdges[newInd].Parents[k]];
                            }
                        }

                        // tmpEdges[newInd] and _edges[i] are the same object, so this reads the
                        // already resolved parent, and that face's reference is moved from old
                        // edge index i to newInd.
                        int index = _edges[i].Parents[k];

                        currentFace = tmpShellIndex == 0 ? _faces[index] : _inners[tmpShellIndex - 1][index];
                        currentFace.UpdateIndexReferenceToCurve(i, newInd);
                    }
                }
            }

            Face[] tmpFaces;
            tmpFaces = new Face[_faces.Length - (innerFaceRemovedCount != null ? innerFaceRemovedCount[0] : 0)];

            //------------------------copy of the _faces element data---------------------------
            int removedC = 0;
            for (int i = 0; i < _faces.Length; i++)
            {
                //add all the _faces that will be kept
                if (_faces[i] != null)
                {
                    tmpFaces[removedC] = _faces[i];
                    // Only faces that moved down need their edges' parent references shifted from
                    // i to removedC. Indexing tmpEdges by segment CurveIndex relies on the edge
                    // pass having already updated those indices.
                    if (removedC != i)
                    {
                        for (int h = 0; h < _faces[i].Loops.Length; h++)
                        {
                            for (int n = 0; n < _faces[i].Loops[h].Segments.Length; n++)
                            {
                                tmpEdges[_faces[i].Loops[h].Segments[n].CurveIndex].UpdateIndexReferenceToParentFace(i, removedC);
                            }
                        }
                    }
                    // Trim curves on each kept face are mapped to new edge indices through
                    // newEdgeIndices, which holds only kept edges.
                    tmpFaces[removedC].RefreshCurvesIndices(newEdgeIndices, _rebuildTol);
                    removedC++;
                }
            }

            //copy inner _faces data
            Face[][] tmpInFaces = new Face[_inners.Length][];
            // Inner shells are packed the same way, with removedC restarting at 0 for each shell.
            for (int i = 0; i < tmpInFaces.Length; i++)
            {
                removedC = 0;

                List<Face> list = new List<Face>(_inners[i].Length);

                for (int j = 0; j < _inners[i].Length; j++)
                {
                    if (_inners[i][j] != null)
                    {
                        list.Add(_inners[i][j]);
                        if (removedC != j)
                        {
                            for (int h = 0; h < _inners[i][j].Loops.Length; h++)
                            {
                                for (int n = 0; n < _inners[i][j].Loops[h].Segments.Length; n++)
                                {
                                    tmpEdges[_inners[i][j].Loops[h].Segments[n].CurveIndex].UpdateIndexReferenceToParentFace(j, removedC);
                                }
                            }
                        }
                        list[removedC].RefreshCurvesIndices(newEdgeIndices, _rebuildTol);
                        removedC++;
                    }
                }
                tmpInFaces[i] = list.ToArray();
            }

            devDept.Geometry.Point3D[] v1 = tmpVertList.ToArray();
            Vertices = v1;
            _edges = tmpEdges;
            _faces = tmpFaces;
            _inners = tmpInFaces;
        }

        /// <summary>
        /// Rebuilds keep's loops as the union of the keep and eliminate boundaries minus their
        /// shared edges. It walks keep's loops and then eliminate's loops, appending surviving
        /// oriented edges to cuEdges and setting their entries to -1 in the arrays being walked. At
        /// a shared edge it marks that edge for removal, detaches it from its vertices, and stores
        /// its index in searchOthers or searchHere, so the walk resumes there on the other face. It
        /// returns false only when either face is null.
        /// </summary>
        internal bool MergeFaceLoops(devDept.Eyeshot.Entities.Brep.Face keep, devDept.Eyeshot.Entities.Brep.Face eliminate, int keepId, int elimId, ref bool[] edgeToRemove, ref int removedEdgeCount)
        {
            // A null flag array is allocated here, sized to the edge count.
            if (edgeToRemove == null)
            {
                edgeToRemove = new bool[_edges.Length];
            }

            if (keep == null || eliminate == null)
            {
                return false;
            }

            List<Loop> newFaceLoops = new List<Loop>(1);

            List<OrientedEdge> cuEdges = new List<OrientedEdge>(keep.Loops[0].Segments.Length);

            int keepLoops = 0;
            int eliminateLoops = 0;

            int searchHere = -1;
            int searchOthers = -1;

            int j;
            int a;
            int i;

            bool solidLoopDirectionSet = false;
            bool suppressed = false;
            bool searchHereSet = true;
            bool searchOthersSet = false;

            int b = -1;
            int c = -1;

            int iterWhile = 0;

            int vertexA = -1;
            int vertexB = -1;

            int keepedLoops = 0;
            int eliminatedLoops = 0;

            // Upper bound on outer iterations: the total segment count of both faces, so a walk
            // that never closes still ends.
            int counter = keep.Loops.Select(l => l.GetOrientedSegments()).Sum(l => l.Length) + eliminate.Loops.Select(l => l.GetOrientedSegments()).Sum(l => l.Length);

            OrientedEdge orientK;
            OrientedEdge orientE;

            do
            {
                searchOthers = -1;
                if (searchHereSet || searchHere != -1)
                {
                    #region keep.Loops

                    // Keep phase. It runs first because searchHereSet starts true, and again
                    // whenever the eliminate phase hands back an edge index in searchHere.
                    for (j = 0; j < keep.Loops.Length; j++)
                    {
                        // keepedLoops records how many of keep's loops have been reached. Together
                        // with eliminatedLoops it decides when both faces are finished.
                        if (keepedLoops <= j)
                            keepedLoops++;
                        // Once a loop has been closed and stored, collection starts afresh.
                        if (vertexA == vertexB & solidLoopDirectionSet)
                            cuEdges.Clear();

                        OrientedEdge[] oe = keep.Loops[j].GetOrientedSegments();

                        // keepLoops counts the segments of this loop that are consumed or skipped.
                        // If it ends below the loop length, the same loop is scanned again through
                        // j--.
                        keepLoops = 0;

                        for (i = 0; i < oe.Length; i++)
                        {
                            orientK = oe[i];
                            if (orientK.CurveIndex == -1)
                            {
                                keepLoops += 1;
                                continue;
                            }

                            // After loop b of keep has been entered through a shared edge, the
                            // segments of every other keep loop are taken whole.
                            if (b != -1 && j != b)
                            {
                                cuEdges.Add(orientK);
                                oe[i].CurveIndex = -1;
                                continue;
                            }

                            // Reaching the edge recorded by the other face marks the resume point
                            // in this loop, and collection starts from the next segment.
                            if (orientK.CurveIndex == searchHere)
                            {
                                searchHere = -1;
                                b = j;
                                searchHereSet = true;
                                continue;
                            }

                            if (!searchHereSet) continue;
                            // An edge already marked for removal is skipped. If it is shared by
                            // the two faces, something has been collected, and the segment before
                            // it was not removed, the walk hands over to the other face at that
                            // edge.
                            if (edgeToRemove[orientK.CurveIndex])
                            {
                                if (_edges[orientK.CurveIndex].planarStatus(keepId, elimId))
                                {
                                    if (i > 0 && oe[i - 1].CurveIndex != -1 && edgeToRemove[oe[i - 1].CurveIndex] || cuEdges.Count == 0)
                                    {
                                        keepLoops += 1;
                                        continue;
                                    }
                                    else
                                    {
                                        searchOthers = orientK.CurveIndex;
                                        break;
                                    }
                                }

                                continue;
                            }

                            ICurve crv = _edges[orientK.CurveIndex].Curve;
                            suppressed = keep.Surface.isYourCurve(crv, out int index);
                            // Edges not shared by keepId and elimId, or owned by keep's surface,
                            // survive and go into cuEdges.
                            if (!_edges[orientK.CurveIndex].planarStatus(keepId, elimId) || suppressed)
                            {
                                cuEdges.Add(orientK);
                                oe[i].CurveIndex = -1;
                                continue;
                            }

                            if (i > 0 && oe[i - 1].CurveIndex != -1 && edgeToRemove[oe[i - 1].CurveIndex] || cuEdges.Count == 0)
                            {
                                keepLoops += 1;
                            }

                            // A shared edge met for the first time is marked, counted and detached
                            // from both end vertices. The walk then breaks off to the other face
                            // at that edge.
                            removedEdgeCount++;
                            edgeToRemove[orientK.CurveIndex] = true;

                            ((Vertex)Vertices[_edges[orientK.CurveIndex].StartPointIndex]).RemoveParent(orientK.CurveIndex);
                            ((Vertex)Vertices[_edges[orientK.CurveIndex].EndPointIndex]).RemoveParent(orientK.CurveIndex);

                            searchOthers = orientK.CurveIndex;
                            break;
                        }

                        // The chain is closed when the start vertex of its first edge equals the
                        // end vertex of its last, with each edge's Sense taken into account.
                        if (cuEdges.Count > 0)
                        {
                            OrientedEdge cuFirst = cuEdges.First();
                            OrientedEdge cuLast = cuEdges.Last();
                            vertexA = cuFirst.Sense ? _edges[cuFirst.CurveIndex].StartPointIndex : _edges[cuFirst.CurveIndex].EndPointIndex;
                            vertexB = cuLast.Sense ? _edges[cuLast.CurveIndex].EndPointIndex : _edges[cuLast.CurveIndex].StartPointIndex;
                            if (vertexA == vertexB)
                            {
                                solidLoopDirectionSet = false;

                                // A closed chain becomes a loop only if no other live edge of
                                // either face meets the closing vertex outside cuEdges.
                                bool cond = false;
                                int[] curveParents = ((Vertex)Vertices[vertexA]).Parents;
                                for (i = 0; i < curveParents.Length; i++)
                                {
                                    int curveIndex = curveParents[i];
                                    int k = 0;
                                    while (k < cuEdges.Count)
                                    {
                                        if (cuEdges[k].CurveIndex == curveIndex)
                                            break;
                                        k++;
                                    }

                                    if (k >= cuEdges.Count && !edgeToRemove[curveIndex])
                                    {
                                        if (_edges[curveIndex].Parents.Contains(keepId) || _edges[curveIndex].Parents.Contains(elimId))
                                        {
                                            cond = true;
                                            break;
                                        }
                                    }
                                }

                                if (!cond)
                                {
                                    newFaceLoops.Add(new Loop(cuEdges.ToArray()));
                                    solidLoopDirectionSet = true;
                                }
                            }
                        }

                        // Rescans the same loop while unconsumed segments remain.
                        if (searchHereSet && keepLoops < oe.Length)
                            j--;

                        if (searchOthers != -1)
                        {
                            searchOthersSet = false;
                            break;
                        }
                    }
                    #endregion keep.Loops
                }

                // The eliminate phase runs when the keep phase handed over an edge, when a resume
                // point in eliminate is active, or when all keep loops are reached but some
                // eliminate loops are not. Here | binds tighter than ||, and && binds tighter than
                // ||.
                if (searchOthers != -1 | searchOthersSet || keepedLoops == keep.Loops.Length && eliminatedLoops < eliminate.Loops.Length)
                {
                    searchHere = -1;
                    for (a = 0; a < eliminate.Loops.Length; a++)
                    {
                        if (eliminatedLoops <= a)
                            eliminatedLoops++;
                        if (vertexA == vertexB && solidLoopDirectionSet)
                            cuEdges.Clear();

                        OrientedEdge[] eoe = eliminate.Loops[a].GetOrientedSegments();

                        eliminateLoops = 0;
                        for (i = 0; i < eoe.Length; i++)
                        {
                            orientE = eoe[i];
                            if (orientE.CurveIndex == -1)
                            {
                                eliminateLoops++;
                                continue;
                            }

                            // Mirrors the keep phase. Edges taken from eliminate also have any
                            // elimId parent slot rewritten to keepId, so they now belong to the
                            // merged face.
                            if (c != -1 && (a != c))
                            {
                                cuEdges.Add(orientE);
                                eoe[i].CurveIndex = -1;
                                if (_edges[orientE.CurveIndex].Parents[0] == elimId)
                                    _edges[orientE.CurveIndex].Parents[0] = keepId;
                                if (_edges[orientE.CurveIndex].Parents[1] == elimId)
                                    _edges[orientE.CurveIndex].Parents[1] = keepId;
                                continue;
                            }

                            if (orientE.CurveIndex == searchOthers)
                            {
                                searchOthers = -1;
                                searchOthersSet = true;
                                c = a;
                                continue;
                            }

                            if (!searchOthersSet) continue;
                            if (edgeToRemove[orientE.CurveIndex])
                            {
                                if (_edges[orientE.CurveIndex].planarStatus(keepId, elimId))
                                {
                                    if (i > 0 && (eoe[i - 1].CurveIndex != -1 && edgeToRemove[eoe[i - 1].CurveIndex]) || cuEdges.Count == 0)
                                    {
                                        eliminateLoops++;
                                        continue;
                                    }
                                    else
                                    {
                                        searchHere = orientE.CurveIndex;
                                        break;
                                    }
                                }

                                continue;
                            }

                            ICurve crv = _edges[orientE.CurveIndex].Curve;
                            // Ownership is tested against keep's surface even for eliminate's
                            // edges, because keep is the face that remains.
                            suppressed = keep.Surface.isYourCurve(crv, out int index);
                            if (!_edges[orientE.CurveIndex].planarStatus(keepId, elimId) || suppressed)
                            {
                                cuEdges.Add(orientE);
                                eoe[i].CurveIndex = -1;
                                if (_edges[orientE.CurveIndex].Parents[0] == elimId)
                                    _edges[orientE.CurveIndex].Parents[0] = keepId;

                                if (_edges[orientE.CurveIndex].Parents[1] != elimId)
                                    continue;

                                _edges[orientE.CurveIndex].Parents[1] = keepId;
                                continue;
                            }

                            if (i > 0 && (eoe[i - 1].CurveIndex != -1 && edgeToRemove[eoe[i - 1].CurveIndex]) || cuEdges.Count == 0)
                            {
                                eliminateLoops++;
                            }

                            removedEdgeCount++;
                            edgeToRemove[orientE.CurveIndex] = true;

                            ((Vertex)Vertices[_edges[orientE.CurveIndex].StartPointIndex]).RemoveParent(orientE.CurveIndex);
                            ((Vertex)Vertices[_edges[orientE.CurveIndex].EndPointIndex]).RemoveParent(orientE.CurveIndex);

                            searchHere = orientE.CurveIndex;
                            break;
                        }

                        if (cuEdges.Count > 0)
                        {
                            OrientedEdge cuFirst = cuEdges.First();
                            OrientedEdge cuLast = cuEdges.Last();
                            vertexA = cuFirst.Sense ? _edges[cuFirst.CurveIndex].StartPointIndex : _edges[cuFirst.CurveIndex].EndPointIndex;
                            vertexB = cuLast.Sense ? _edges[cuLast.CurveIndex].EndPointIndex : _edges[cuLast.CurveIndex].StartPointIndex;
                            if (vertexA == vertexB)
                            {
                                solidLoopDirectionSet = false;
                                bool cond = false;
                                int[] curveParents = ((Vertex)Vertices[vertexA]).Parents;
                                for (i = 0; i < curveParents.Length; i++)
                                {
                                    int curveIndex = curveParents[i];
                                    int k = 0;
                                    while (k < cuEdges.Count)
                                    {
                                        if (cuEdges[k].CurveIndex == curveIndex)
                                            break;
                                        k++;
                                    }

                                    if (k >= cuEdges.Count && !edgeToRemove[curveIndex])
                                    {
                                        if (_edges[curveIndex].Parents.Contains(keepId) || _edges[curveIndex].Parents.Contains(elimId))
                                        {
                                            cond = true;
                                            break;
                                        }
                                    }
                                }

                                if (!cond)
                                {
                                    newFaceLoops.Add(new Loop(cuEdges.ToArray()));
                                    solidLoopDirectionSet = true;
                                }
                            }
                        }

                        if (searchOthersSet && eliminateLoops < eoe.Length)
                            a--;

                        if (searchHere != -1)
                        {
                            searchHereSet = false;
                            break;
                        }
                    }
                }

                iterWhile++;
                // Stops early once the chain has closed and been cleared, at least one loop
                // exists, and every loop of both faces has been reached.
                if (vertexA == vertexB && cuEdges.Count <= 0 && newFaceLoops.Count != 0 && keepedLoops >= keep.Loops.Length && eliminatedLoops >= eliminate.Loops.Length)
                    break;

            } while (iterWhile <= counter);

            // A face carrying a plane gets a fresh PlanarSurf built from it, with Sense set to
            // true.
            if (keep.plane != null)
            {
                keep.Surface = new PlanarSurf(keep.plane.Origin, keep.plane.AxisZ, keep.plane.AxisX, keepId);
                keep.Sense = true;
            }

            keep.Loops = newFaceLoops.ToArray();
            // With several loops, the loop that contains the others is found in keep.plane, with a
            // tolerance of ten times _rebuildTol, and moved to slot 0; the rest keep their order.
            // For example, [A,B,C] with outerId 1 becomes [B,A,C]. Without a plane, loop 0 is
            // taken as outer.
            if (newFaceLoops.Count > 1)
            {
                ICurve[] crvs = keep.GetOrientedTrimLoops(Edges);
                int outerId;
                if (keep.plane != null)
                    FindContainingCurve(crvs, out outerId, keep.plane, _rebuildTol * 10);
                else
                    outerId = 0;

                keep.Loops[0] = newFaceLoops[outerId];

                int l = 1;
                for (int k = 0; k < newFaceLoops.Count; k++)
                {
                    if (k != outerId)
                    {
                        keep.Loops[l] = newFaceLoops[k];
                        l++;
                    }
                }
            }

            // Cached parametric and tessellation data are cleared and needRebuild is set, so the
            // merged face is regenerated. A missing color is inherited from the absorbed face.
            keep.Parametric = null;
            keep.Tessellation = null;
            keep.Color = keep.Color ?? eliminate.Color;
            keep.needRebuild = true;

            return true;
        }

        #endregion CompactTopology and helpers

        #endregion MergeFaces and helpers
    }
}
