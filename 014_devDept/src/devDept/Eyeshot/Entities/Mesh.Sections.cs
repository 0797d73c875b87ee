/*
 * Slices a triangle mesh with a plane and also splits or re-orients the mesh by triangle
 * connectivity. ComputePlaneSections turns every shared edge that touches the plane into a
 * SectionNode, grouped by the edge's lower vertex index and ordered by end index. TraceContour
 * then walks from triangle to triangle through that list, using binary searches, the IsMarked
 * flags and a per-triangle used array that all calls share, and returns chains of SectionVertex.
 * MergeEdgeLoops joins open chains whose endpoints meet. SplitDisjoint and FixNormals use the same
 * per-vertex shared-edge lists, to flood-fill connected triangles or to propagate a consistent
 * winding from the first triangle.
 */
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// This class implements 3D shape represented by an array of vertices and an array of triangles.
    /// <remarks>
    /// For higher performance use an array of structures instead of structures containing array of structures.
    /// </remarks>
    /// </summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshSource
    {
        /// <summary>
        /// Walks the quad-tree from this node and gathers the element indices of every node whose
        /// 2D bounding box, converted to Point3D corners, straddles the plane. A node that does not
        /// cross stops the descent, so none of its children are visited.
        /// </summary>
        private static int[] CollectCrossingIndices(PlaneEquation plane, QuadEntityDataNode node)
        {
            List<int> elementsDiscardedByPlane = new List<int>();

            Point2D firstPoint, secondPoint;
            node.GetBoudingBox(out firstPoint, out secondPoint);
            if (BoxCrossesPlane(plane, (Point3D)firstPoint, (Point3D)secondPoint))
            {
                elementsDiscardedByPlane.AddRange(node.ElementsIndices);
                // Children are tested only after their parent has crossed. Each crossing child
                // adds its own indices and recurses in turn.
                if (node.HasChildren)
                    foreach (QuadEntityDataNode quadEntityDataNode in node.Children)
                        elementsDiscardedByPlane.AddRange(CollectCrossingIndices(plane, quadEntityDataNode));
            }
            return elementsDiscardedByPlane.ToArray();
        }

        /// <summary>
        /// Checks if the specified PlaneEquation is intersecting a box
        /// </summary>
        /// <param name="plane">The plane.</param>
        /// <param name="corner1">The first corner of the box.</param>
        /// <param name="corner2">The second corner of the box.</param>
        private static bool BoxCrossesPlane(PlaneEquation plane, Point3D corner1, Point3D corner2)
        {
            // The eight corners of the axis-aligned box spanned by the two opposite corners.
            Point3D[] boxes = Utility.GetBoundingBoxCorners(corner1, corner2);

            // The sign of the plane value at the first corner is the reference. The box crosses as
            // soon as any other corner gives a different sign.
            int signChecker = System.Math.Sign(plane.ValueAt(boxes[0]));

            for (int i = 1; i < 8; i++)
            {
                int sign = System.Math.Sign(plane.ValueAt(boxes[i]));
                // A corner lying exactly on the plane has sign 0, which differs from ±1 and so
                // counts as a crossing. A box whose eight corners all give 0 returns false.
                if (signChecker != sign)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Closed chains, whose first and last vertex are equal, go straight to the output. Open
        /// chains are repeatedly glued to any other open chain that shares an endpoint, until
        /// nothing more can be joined. Every input chain must hold at least one vertex.
        /// </summary>
        private static List<SectionVertex[]> MergeEdgeLoops(List<SectionVertex[]> voxelSequences)
        {
            List<SectionVertex[]> sequence = new List<SectionVertex[]>(voxelSequences.Count);
            List<SectionVertex[]> toBeChecked = new List<SectionVertex[]>();

            for (int i = 0; i < voxelSequences.Count; i++)
            {
                SectionVertex[] elm = voxelSequences[i];
                if (elm[0] == elm[elm.Length - 1])
                    sequence.Add(elm);
                else
                    toBeChecked.Add(elm);
            }

            // With no open chains there is nothing to join.
            if (toBeChecked.Count == 0)
                return sequence;

            // The chain in slot 0 is compared with the later ones. On a match the joined chain
            // replaces slot 0 and the partner is removed. Otherwise slot 0 is emitted as it is.
            // Each pass shortens the list by one, so the loop ends.
            do
            {
                SectionVertex[] c = toBeChecked[0];

                bool found = false;
                for (int i = 1; i < toBeChecked.Count; i++)
                {
                    SectionVertex[] n = toBeChecked[i];
                    // Any of the four endpoint pairings qualifies. JoinChains works out which one
                    // applies, so its null result cannot occur here.
                    if (c[0] == n[0] || c[0] == n[n.Length - 1] || c[c.Length - 1] == n[0] || c[c.Length - 1] == n[n.Length - 1])
                    {
                        SectionVertex[] newSequence = JoinChains(c, n);
                        toBeChecked.RemoveAt(i);
                        // The joined chain stays at the front and is tested again, so several
                        // chains can grow into one before it is emitted, closed or not.
                        toBeChecked[0] = newSequence;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    sequence.Add(toBeChecked[0]);
                    toBeChecked.RemoveAt(0);
                }
            } while (toBeChecked.Count > 0);

            return sequence;
        }

        /// <summary>
        /// Concatenates two chains that share an endpoint and keeps the shared vertex only once,
        /// reversing set2 when needed so the shared ends meet. Returns null when no endpoint is
        /// shared.
        /// </summary>
        private static SectionVertex[] JoinChains(SectionVertex[] set1, SectionVertex[] set2)
        {
            List<SectionVertex> l1 = new List<SectionVertex>(set1);
            List<SectionVertex> l2 = new List<SectionVertex>(set2);

            // Both start with the same vertex. For example, set1 [A,B] and set2 [A,X] give l2
            // reversed [X,A] plus [B], which is [X,A,B].
            if (l1[0] == l2[0])
            {
                l2.Reverse();
                l2.AddRange(l1.GetRange(1, l1.Count - 1));

                return l2.ToArray();
            }
            // set2 ends where set1 starts. For example, [A,B] and [X,A] give [X,A,B].
            if (l1[0] == l2[l2.Count - 1])
            {
                l2.AddRange(l1.GetRange(1, l1.Count - 1));

                return l2.ToArray();
            }
            // set1 ends where set2 starts. For example, [A,B,C] and [C,D] give [A,B,C,D].
            if (l1[l1.Count - 1] == l2[0])
            {
                l1.AddRange(l2.GetRange(1, l2.Count - 1));

                return l1.ToArray();
            }
            // Both end with the same vertex. For example, [A,B] and [X,B] give [A,B] plus reversed
            // [B,X] without its first entry, which is [A,B,X].
            if (l1[l1.Count - 1] == l2[l2.Count - 1])
            {
                l2.Reverse();
                l1.AddRange(l2.GetRange(1, l2.Count - 1));

                return l1.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Sets IsMarked on every node whose crossing lies at a segment endpoint (intersectionOutIn
        /// or intersectionInOut). Other nodes keep their flag.
        /// </summary>
        private static void MarkBoundaryEdges(List<SectionNode> voxelIntersections, IList<Point3D> whd)
        {
            for (int i = 0; i < voxelIntersections.Count; i++)
            {
                SectionNode eto = voxelIntersections[i];
                if (eto.Kind == EdgeKind.intersectionOutIn || eto.Kind == EdgeKind.intersectionInOut)
                {
                    voxelIntersections[i].IsMarked = true;
                }
            }
        }

        /// <summary>
        /// Returns the triangle's three vertex indices in ascending order. Edges in the section
        /// list are keyed as (lower, higher), so the sorted order lets the caller build the exact
        /// keys to search for.
        /// </summary>
        private static List<int> GetSortedVertices(IndexTriangle triangle)
        {
            int a = triangle.V1;
            int b = triangle.V2;
            int c = triangle.V3;

            var set = new List<int>(new[] { a, b, c });
            set.Sort();

            return set;
        }

        /// <summary>
        /// Marks the section entries for all three edges of a triangle, so a later walk treats them
        /// as already visited. For a triangle (7,2,5) the sorted order is 2,5,7 and the flagged
        /// keys are (2,5), (2,7) and (5,7).
        /// </summary>
        private static void AddTriangleEdges(int triangleIndex, List<SectionNode> voxelIntersections, IComparer<SectionNode> comparator, IList<IndexTriangle> triangles)
        {
            var indexes = GetSortedVertices(triangles[triangleIndex]);

            // One probe node is reused: its end is changed and then its start, giving the three
            // keys in turn.
            var eto = new SectionNode { Index = indexes[0] };
            eto.SetEnd(indexes[1]);
            FlagMatchingEdge(eto, voxelIntersections, comparator);
            eto.SetEnd(indexes[2]);
            FlagMatchingEdge(eto, voxelIntersections, comparator);
            eto.Index = indexes[1];
            FlagMatchingEdge(eto, voxelIntersections, comparator);
        }

        /// <summary>
        /// Binary search with the caller's comparer. A missing key changes nothing.
        /// </summary>
        private static void FlagMatchingEdge(SectionNode eto, List<SectionNode> voxelIntersections, IComparer<SectionNode> comparator)
        {
            int index = voxelIntersections.BinarySearch(eto, comparator);

            if (index >= 0)
            {
                // Edges lying in the plane are never marked here, so they remain available as
                // starting points for tracing.
                if (voxelIntersections[index].Kind != EdgeKind.parallelIdentical)
                    voxelIntersections[index].IsMarked = true;
            }
        }

        /// <summary>
        /// Decides whether a traced chain runs against the plane normal. The first chain segment is
        /// crossed with a vector built from the three vertices of the edge's Mum triangle. Requires
        /// the chain to hold at least two vertices.
        /// </summary>
        private static bool IsNormalAligned(PlaneEquation plane, SectionNode eto, LinkedList<SectionVertex> voxels, IList<IndexTriangle> triangles, IList<Point3D> whd)
        {
            bool reverse = false;
            IndexTriangle first = triangles[eto.Edge.Mum];
            int[] indexesFirst = { first.V1, first.V2, first.V3 };

            Point3D edge1 = voxels.First.Value.Vertex;
            Vector3D edge2 = Vector3D.Subtract(voxels.First.Next.Value.Vertex, edge1);

            Vector3D p1 = Vector3D.Cross(edge2, new Vector3D(whd[indexesFirst[0]], whd[indexesFirst[1]], whd[indexesFirst[2]]));

            // The plane built from the first three coefficients with a zero constant passes
            // through the origin, so only the sign of the crossed vector against the plane normal
            // decides the result. Zero also counts as reversed.
            if (new Plane(new[] { plane[0], plane[1], plane[2], 0 }).DistanceTo(p1) >= 0)
                reverse = true;

            return reverse;
        }

        /// <summary>
        /// Gets all the intersection points between the plane and the triangles mesh edges
        /// </summary>
        private static List<SectionNode> ComputePlaneSections(PlaneEquation  plane, IList<IndexTriangle> triangles, IList<Point3D> whd, LinkedList<SharedEdge>[] edgesOfThreeShared)
        {
            // Without supplied edge lists they are built here, one list per vertex with each
            // undirected edge stored once. The loop below relies on these lists being indexed by
            // the vertex positions in whd.
            if (edgesOfThreeShared == null)
                Utility.GetEdgesWithoutDuplicates(triangles, whd.Count, out edgesOfThreeShared);

            int edgesOfThreeSharedLength = edgesOfThreeShared.Length;
            // Built in vertex order, and inside each vertex ordered by end index. This (start,
            // end) ordering is what every later BinarySearch and GetEdgeRange call on this list
            // depends on.
            List<SectionNode> voxelIntersections = new List<SectionNode>(edgesOfThreeSharedLength);

            var seg = new Segment3D();

            Plane testPlane = new Plane(plane.ToArray());
            List<SectionNode> xlist = new List<SectionNode>();

            // u is the start vertex of each edge in its list, and V2 is the other end. Entries are
            // first collected in xlist so that each vertex's group can be sorted by end index
            // before it is appended.
            for (int u = 0; u < edgesOfThreeSharedLength; u++)
            {
                xlist.Clear();
                seg.P0 = whd[u];
                LinkedListNode<SharedEdge> node = edgesOfThreeShared[u].First;
                while (node != null)
                {
                    seg.P1 = whd[node.Value.V2];
                    Point3D segPlaneIntersection;
                    var intersectionType = IntersectSegmentPlane(seg, plane, out segPlaneIntersection);

                    // Edges that touch the plane nowhere within the segment's extent are skipped.
                    // Every other case except parallelIdentical gets a node with the computed
                    // point.
                    if (intersectionType != EdgeKind.parallelDistinct)
                    {
                        if ( intersectionType != EdgeKind.parallelIdentical)
                        xlist.Add(new SectionNode(u, segPlaneIntersection, intersectionType, node.Value));
                        else
                        {
                            // A parallel edge is kept only if both endpoints lie on the plane
                            // within a length-relative tolerance. For a length of 10 the tolerance
                            // is 1e-11.
                            double tol = seg.Length * 1e-12;
                            if (System.Math.Abs(testPlane.DistanceTo(seg.P0)) < tol && System.Math.Abs(testPlane.DistanceTo(seg.P1)) < tol)
                            {
                                // An in-plane edge is kept only when at least one adjacent
                                // triangle rises off the plane. That is tested with the Mum's
                                // opposite vertex first and then, for an edge with a Dad, with the
                                // Dad's opposite vertex. Edges whose neighbouring triangles all
                                // lie flat in the plane add nothing.
                                int v1 = GetOppositeVertex(triangles[node.Value.Mum], u, node.Value.V2);
                                if (!(System.Math.Abs(testPlane.DistanceTo(whd[v1])) < 1e-9))
                                    xlist.Add(new SectionNode(u, null, EdgeKind.parallelIdentical, node.Value));
                                else
                                {
                                    if (node.Value.Dad >= 0)
                                    {
                                        v1 = GetOppositeVertex(triangles[node.Value.Dad], u, node.Value.V2);
                                        if (!(System.Math.Abs(testPlane.DistanceTo(whd[v1])) < 1e-9))
                                            xlist.Add(new SectionNode(u, null, EdgeKind.parallelIdentical, node.Value));
                                    }
                                }
                            }
                        }
                    }

                    node = node.Next;
                }
                // The ordering by end index within the vertex completes the (start, end) ordering
                // of the whole list.
                voxelIntersections.AddRange(xlist.OrderBy(v => v.GetEnd()));
            }

            return voxelIntersections;
        }

        /// <summary>
        /// Classifies how segment P0→P1 meets the plane. The parameter u along the segment where
        /// the plane value reaches zero decides the kind, and a point is produced only for an
        /// interior hit. For example, a value of -2 at P0 and a direction product of 4 give u =
        /// 0.5, the midpoint.
        /// </summary>
        private static EdgeKind IntersectSegmentPlane(Segment3D seg, PlaneEquation plane, out Point3D segPlaneIntersection)
        {
            segPlaneIntersection = null;
            Vector3D vv = Vector3D.Subtract(seg.P1, seg.P0);
            double temp1 = (Vector3D)plane * vv;
            // The tolerance scales with the segment length and is also used on the dimensionless
            // u.
            double tol = seg.Length * 1e-12;

            if (System.Math.Abs(temp1) < tol) // is the line orthogonal to the plane normal
                return EdgeKind.parallelIdentical; // the line is parallel to the plane - or at least its guiding vector

            double u = -plane.ValueAt(seg.P0) / temp1;

            // A u inside (tol, 1-tol) is an interior crossing. Values beyond [-tol, 1+tol] miss
            // the segment. Near 0 the hit is at P0 (intersectionOutIn), and near 1 it is at P1
            // (intersectionInOut). In these endpoint cases the out point stays null, and
            // GetVertexPoint reads the mesh vertex instead.
            if (u <= tol || u >= 1 - tol)
            {
                if (u < -tol || u > 1 + tol)
                    return EdgeKind.parallelDistinct;
                if (u <= tol)
                    return EdgeKind.intersectionOutIn; // here u<=tol is correct instead of u<-tol
                if (u >= 1 - tol)
                    return EdgeKind.intersectionInOut;
                return EdgeKind.parallelDistinct;
            }

            segPlaneIntersection = seg.P0 + u * vv;  // intersection point computed directly


            return EdgeKind.intersection; // it's an actual intersection
        }

        /// <summary>
        /// Returns the triangle vertex that is neither p1 nor p2. If V1 and V2 both match, V3 is
        /// returned without checking it.
        /// </summary>
        private static int GetOppositeVertex(IndexTriangle triangle, int p1, int p2)
        {
            if ((triangle.V1 != p1) && (triangle.V1 != p2))
                return triangle.V1;

            if ((triangle.V2 != p1) && (triangle.V2 != p2))
                return triangle.V2;

            return triangle.V3;
        }

        /// <summary>
        /// Copies a linked list into an array in order, or in reverse order when reverse is true.
        /// </summary>
        private static T[] ToOrderedArray<T>(LinkedList<T> edgeOfThree, bool reverse) where T : class
        {
            T[] container = new T[edgeOfThree.Count];
            edgeOfThree.CopyTo(container, 0);

            if (reverse)
            {
                List<T> set = new List<T>(container);
                set.Reverse();
                container = set.ToArray();
            }

            return container;
        }

        /// <summary>
        /// Pushes every frontList element except the first onto the front of voxels, one at a time,
        /// so they end up in reverse order. For example, frontList [X,Y,Z] turns voxels [A] into
        /// [Z,Y,A]. The voxels instance is modified and returned.
        /// </summary>
        private static LinkedList<SectionVertex> PrependList(LinkedList<SectionVertex> voxels, LinkedList<SectionVertex> frontList)
        {
            LinkedList<SectionVertex> b = voxels;
            LinkedListNode<SectionVertex> node = frontList.First;
            if (node != null)
                node = node.Next;
            while (node != null)
            {
                b.AddFirst(new LinkedListNode<SectionVertex>(node.Value));

                node = node.Next;
            }
            return b;
        }

        /// <summary>
        /// Finds a chain of section vertices belonging to one of the splittings
        /// </summary>
        private static LinkedList<SectionVertex> TraceContour(int intersectionNumber, int myOppositeIndex, List<SectionNode> voxelIntersections, bool[] used, IComparer<SectionNode> comparator, IndexComparer comparator2, IList<IndexTriangle> triangles, IList<Point3D> whd)
        {
            // Traces one section chain starting at entry intersectionNumber and walking into
            // triangle myOppositeIndex. Returns null for a negative or already used triangle, or
            // when no second vertex is found. Triangles entered are flagged in the shared used
            // array, and entries passed through are marked, so repeated calls from other starts do
            // not trace the same chain twice.
            if (myOppositeIndex < 0)
                return null;
            SectionNode etoD = voxelIntersections[intersectionNumber];
            LinkedList<SectionVertex> voxels = new LinkedList<SectionVertex>();
            // The chain always starts with the point of the entry it was called with, even when an
            // early return then gives null.
            voxels.AddLast(new SectionVertex(GetVertexPoint(etoD, whd), etoD.Edge));

            if (used[myOppositeIndex])
                return null;

            while ((myOppositeIndex >= 0))
            {
#region check if we have closed the loop
                // The triangle is flagged before it is processed, so recursive calls and
                // FindNextEdge skip it.
                used[myOppositeIndex] = true;

                // A default-kind entry (IsDefaultKind) is an edge the walk follows along its
                // length. It adds its end vertex and jumps to the next entry that starts at that
                // vertex, rather than crossing into a neighbouring triangle.
                if (etoD.IsDefaultKind())
                {
                    if (voxelIntersections[intersectionNumber].IsMarked)
                        break;

                    // Finding an already marked entry here means the walk has come back to it, so
                    // the chain stops.
                    AddDistinctVertex(voxels, new SectionVertex((Point3D)((Point2D)whd[etoD.GetEnd()]).Clone(), etoD.Edge));
                    voxelIntersections[intersectionNumber].IsMarked = true;

                    int myMum = etoD.Edge.Mum;
                    int myDad = etoD.Edge.Dad;

                    // Both triangles beside the edge are closed off, and their edges are marked,
                    // so a later walk does not enter them again.
                    if (myMum >= 0)
                    {
                        used[myMum] = true;
                        AddTriangleEdges(myMum, voxelIntersections, comparator, triangles);
                    }
                    if (myDad >= 0)
                    {
                        used[myDad] = true;
                        AddTriangleEdges(myDad, voxelIntersections, comparator, triangles);
                    }

                    // FindStartEdge prefers an unmarked default-kind entry at the end vertex, and
                    // otherwise takes any unmarked one.
                    intersectionNumber = FindStartEdge(voxelIntersections, etoD, comparator2);
                    if (intersectionNumber < 0) // should never happen
						break;

					etoD = voxelIntersections[intersectionNumber];

					// When the walk leaves the edge through an entry of another kind, the rest of
					// the chain is traced recursively, first through its Mum triangle and
					// otherwise through its Dad. The tail is appended and this call returns
					// immediately.
					if (!etoD.IsDefaultKind())
                    {
                        AddDistinctVertex(voxels, new SectionVertex(GetVertexPoint(etoD, whd), etoD.Edge));
                        voxelIntersections[intersectionNumber].IsMarked = true;

                        LinkedList<SectionVertex> frontList = null;
                        frontList = TraceContour(intersectionNumber, etoD.Edge.Mum, voxelIntersections,
                                                used, comparator, comparator2, triangles, whd) ?? TraceContour(intersectionNumber, etoD.Edge.Dad, voxelIntersections, used, comparator, comparator2, triangles, whd);

                        if (frontList != null)
                            for (LinkedListNode<SectionVertex> node = frontList.First; node != null; node = node.Next)
                                AddDistinctVertex(voxels, node.Value);

                        return voxels;
                    }

                    // Another default-kind entry continues the edge-following through its Mum
                    // triangle.
                    myOppositeIndex = etoD.Edge.Mum;
                    continue;
                }
#endregion
#region normal cases

                // Picks the next crossed edge of the current triangle. Its other adjacent triangle
                // becomes the next one to enter.
                intersectionNumber = FindAdjacentEdge(etoD, myOppositeIndex, voxelIntersections, comparator, triangles, whd);
				// this will actually move the current coordinates to the next 'coordinate' - in the next triangle.

				// it should never happen
				if (intersectionNumber < 0)
					break;

				etoD = voxelIntersections[intersectionNumber];

                // The earlier state of IsMarked is kept: an entry that was already visited closes
                // the loop once its point has been appended.
                bool skip = etoD.IsMarked;

                if (!etoD.IsDefaultKind())
                    etoD.IsMarked = true;


                // An edge has at most two triangles. The one not just left becomes current, and it
                // is -1 when the edge lies on the boundary.
                if (etoD.Edge.Mum == myOppositeIndex)
                    myOppositeIndex = etoD.Edge.Dad;
                else
                    myOppositeIndex = etoD.Edge.Mum;

                AddDistinctVertex(voxels, new SectionVertex(GetVertexPoint(etoD, whd), etoD.Edge));

                #region when checking in v.o.Mum in 3DEm - the same point appears two times - but without processing it
                if (skip)
                    break;
                #endregion

                if (!etoD.IsDefaultKind())
                {
                    // A crossing at a vertex may have no usable triangle across this edge.
                    // FindNextEdge then looks for another entry at that vertex that still has an
                    // unused triangle, so the walk can pivot around the vertex. When that fails,
                    // the chain ends.
                    if (((etoD.Kind == EdgeKind.intersectionOutIn) || (etoD.Kind == EdgeKind.intersectionInOut)) && (myOppositeIndex == -1 || used[myOppositeIndex]))
                        if (!FindNextEdge(voxelIntersections, ref intersectionNumber, ref etoD, ref myOppositeIndex, used, comparator2, whd))
                            break;

                    // A boundary edge or an already used triangle ends the chain.
                    if ((myOppositeIndex == -1) || used[myOppositeIndex])
                        break;


                }
#endregion
            }
            // A lone starting vertex is not a chain.
            if (voxels.Count == 1)
                return null;

            #region for closed loop
            // Equal first and last entries (by ==) mean the chain closed. The last entry is
            // replaced by its Clone().
            if (voxels.First.Value == voxels.Last.Value)
                voxels.Last.Value = (SectionVertex)voxels.Last.Value.Clone();
            #endregion

            return voxels;
        }

        /// <summary>
        /// Maps a section entry to its point. An interior crossing uses the computed point. An
        /// endpoint crossing uses the mesh vertex at P0 (Index) or at P1 (GetEnd). An in-plane edge
        /// uses its start vertex. Any other kind throws.
        /// </summary>
        private static Point3D GetVertexPoint(SectionNode myInfo, IList<Point3D> whd)
        {
            switch (myInfo.Kind)
            {
                case EdgeKind.intersection:
                    return myInfo.Vertex;

                case EdgeKind.intersectionOutIn:
                    return (Point3D)((Point2D)whd[myInfo.Index]).Clone();

                case EdgeKind.intersectionInOut:
                    return (Point3D)((Point2D)whd[myInfo.GetEnd()]).Clone();

                case EdgeKind.parallelIdentical:
                    return (Point3D)((Point2D)whd[myInfo.Index]).Clone();

                default:
                    throw new EyeshotException("Shouldn't be here");
            }
        }

        /// <summary>
        /// Pivots the walk around the vertex where an endpoint crossing lies. Among the entries
        /// whose start index is that vertex, it selects the first one with an unused Mum, or else
        /// with an unused Dad, and updates the index, entry and next triangle through ref. Returns
        /// false when none is found.
        /// </summary>
        private static bool FindNextEdge(List<SectionNode> voxelIntersections, ref int newIndex, ref SectionNode etoD, ref int myOppositeIndex, bool[] used, IndexComparer comparator, IList<Point3D> whd)
        {
            SectionNode et;
            int tempO;
            // For intersectionOutIn the vertex is the entry's own start, so newIndex already lies
            // in that vertex's run. For intersectionInOut the vertex is its end, so a run starting
            // there must be located first.
            if (etoD.Kind == EdgeKind.intersectionOutIn)
                tempO = etoD.Index;
            else
            {
                tempO = etoD.GetEnd();

                SectionNode wdo = new SectionNode { Index = tempO };
                newIndex = voxelIntersections.BinarySearch(wdo, comparator);
                if (newIndex < 0) return false;

                etoD = voxelIntersections[newIndex];
            }
            int min, max;
            // Only entries listed with the vertex as their start are scanned. A probe that lands
            // outside that run gives an empty range.
            GetEdgeRange(voxelIntersections, tempO, newIndex, out min, out max);

            for (int w = min; w < max; w++)
            {
                et = voxelIntersections[w];

                // Mum is used directly as an index. Dad is checked for -1, which marks a boundary
                // edge.
                int triangle = et.Edge.Mum;
                if (!used[triangle])
                {
                    etoD = et;
                    newIndex = w;
                    myOppositeIndex = triangle;
                    return true;
                }

                triangle = et.Edge.Dad;
                if (triangle >= 0 && !used[triangle])
                {
                    etoD = et;
                    newIndex = w;
                    myOppositeIndex = triangle;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the entry that continues an edge-following walk at myData's end
        /// vertex, or -1 when that vertex has no entries or all of them are marked.
        /// </summary>
        private static int FindStartEdge(List<SectionNode> voxelIntersections, SectionNode myData, IndexComparer comparator)
        {
            SectionNode b = new SectionNode();
            b.Index = myData.GetEnd();
            int newIndex = voxelIntersections.BinarySearch(b, comparator);
            if (newIndex < 0)
                return -1;

            int min;
            int max;
            GetEdgeRange(voxelIntersections, b.Index, newIndex, out min, out max);

            // First pass: an unmarked default-kind entry keeps the walk along in-plane edges.
            for (int w = min; w < max; w++)
                if (!voxelIntersections[w].IsMarked && voxelIntersections[w].IsDefaultKind())
                    return w;

            // Second pass: any unmarked entry, which is where the walk diverges into crossings.
            for (int w = min; w < max; w++)
                if (!voxelIntersections[w].IsMarked) // case diverging
                    return w;

            return -1;
        }

        /// <summary>
        /// Widens a search hit at pos to the contiguous run of entries whose Index equals w, with
        /// min inclusive and max exclusive. For example, Indices [3,5,5,5,8] with w=5 and pos=2
        /// give min=1 and max=4. pos must be a valid index.
        /// </summary>
        private static void GetEdgeRange(List<SectionNode> voxelIntersections, int w, int pos, out int min, out int max)
        {
            int i;
            for (i = pos; i >= 0; --i)
                if (voxelIntersections[i].Index != w) break;
            min = i + 1;

            for (i = pos; i < voxelIntersections.Count; i++)
                if (voxelIntersections[i].Index != w) break;
            max = i;
        }

        /// <summary>
        /// Appends unless the new vertex equals the current last one by ==, so consecutive
        /// duplicates collapse. The list must already hold an entry, because Last is read.
        /// </summary>
        private static void AddDistinctVertex(LinkedList<SectionVertex> voxels, SectionVertex data)
        {
            if (voxels.Last.Value.Vertex != data.Vertex)
                voxels.AddLast(data);
        }

        /// <summary>
        /// The same check for a plain point list.
        /// </summary>
        private static void AddDistinctPoint(LinkedList<Point3D> points, Point3D data)
        {
            if (points.Last.Value != data)
                points.AddLast(data);
        }


        /// <summary>
        /// Given the edge the walk entered by and the triangle now being crossed, finds the
        /// triangle's other crossed edge and returns its list index, or a negative value. Edge keys
        /// use the sorted triangle vertices v0&lt;v1&lt;v2.
        /// </summary>
        private static int FindAdjacentEdge(SectionNode myData, int myIndex, List<SectionNode> voxelIntersections, IComparer<SectionNode> comparator, IList<IndexTriangle> triangles, IList<Point3D> whd)
        {
            List<int> vertices = GetSortedVertices(triangles[myIndex]);
            SectionNode tempOne = new SectionNode();
            SectionNode tempTwo = new SectionNode();

            // Entering on an edge from v0, the candidates are the other v0 edge and (v1,v2). For
            // triangle (4,9,2), sorted 2,4,9, entering via (2,9) gives candidates (2,4) and (4,9).
            if (myData.Index == vertices[0])
            {
                tempOne.Index = myData.Index;

                if (vertices[1] != myData.GetEnd())
                    tempOne.SetEnd(vertices[1]);
                else
                    tempOne.SetEnd(vertices[2]);

                tempTwo.Index = vertices[1];
                tempTwo.SetEnd(vertices[2]);
            }
            else
            {
                // Otherwise the entry edge must be (v1,v2), so both candidates start at v0.
                // Entering via (4,9) gives (2,4) and (2,9).
                tempOne.Index = vertices[0];
                tempOne.SetEnd(myData.Index);

                tempTwo.Index = vertices[0];
                tempTwo.SetEnd(myData.GetEnd());
            }

            int pos = voxelIntersections.BinarySearch(tempOne, comparator);

            // A marked first candidate is treated as absent, which leaves only the second
            // candidate.
            if ((pos >= 0) && (voxelIntersections[pos].IsMarked))
                pos = -1;

            #region check comparisons diverging case
            if (pos < 0)
            {
                pos = voxelIntersections.BinarySearch(tempTwo, comparator);
            }
            else
            {
                // When both candidates are in the list, the second is marked. The walk still moves
                // through the second only when the entry point coincides with the first
                // candidate's point, as when the plane passes through their shared vertex, so that
                // the walk does not stay at the same spot.
                int newIdx = voxelIntersections.BinarySearch(tempTwo, comparator);
                if (newIdx >= 0)
                {
                    if (voxelIntersections[newIdx].IsMarked)
                        return pos;
                    voxelIntersections[newIdx].IsMarked = true;
                    if (ArePointsCoincident(GetVertexPoint(myData, whd), GetVertexPoint(voxelIntersections[pos], whd)))
                        return newIdx;
                }
            }
            #endregion

            return pos;
        }

        /// <summary>
        /// Absolute test: the points count as the same when they are less than 1e-12 apart,
        /// whatever the model scale.
        /// </summary>
        private static bool ArePointsCoincident(Point3D p1, Point3D p2)
        {
            Vector3D t = Vector3D.Subtract(p1, p2);
            return t.Length < 1e-12;
        }

        /// <summary>
        /// Looks up to two edges of the triangle in a list ordered for the end comparer. It tries
        /// (p1,p2) with (p1,p3) or (p2,p3), then (p1,p3) with (p2,p3). found2 stays -1 when the
        /// first edge is missing. t3i, temp1 and temp2 are scratch objects supplied by the caller
        /// and are overwritten.
        /// </summary>
        private void FindEdgeIndices(IndexTriangle tri, List<SectionNode> triangleIndex, IndexEndComparer c2, SectionNode temp1, SectionNode temp2, List<int> t3i, out int found1, out int found2)
        {
            t3i.Clear();
            t3i.Add(tri.V1);
            t3i.Add(tri.V2);
            t3i.Add(tri.V3);
            t3i.Sort();
            int p1 = t3i[0];
            int p2 = t3i[1];
            int p3 = t3i[2];

            temp1.Index = p1;
            temp1.SetEnd(p2);
            found1 = triangleIndex.BinarySearch(temp1, c2);
            found2 = -1;

            // The first edge was found, so the second is either of the two remaining edges.
            if (found1 >= 0)
            {
                temp2.Index = p1;
                temp2.SetEnd(p3);
                found2 = triangleIndex.BinarySearch(temp2, c2);

                if (found2 < 0)
                {
                    temp2.Index = p2;
                    temp2.SetEnd(p3);
                    found2 = triangleIndex.BinarySearch(temp2, c2);
                }
            }
            else
            {
                // (p1,p2) is missing, so the only pair left is (p1,p3) with (p2,p3). If (p1,p3) is
                // also missing, found1 keeps BinarySearch's negative result.
                temp1.Index = p1;
                temp1.SetEnd(p3);
                found1 = triangleIndex.BinarySearch(temp1, c2);

                if (found1 >= 0)
                {
                    temp2.Index = p2;
                    temp2.SetEnd(p3);
                    found2 = triangleIndex.BinarySearch(temp2, c2);
                }
            }
        }

        /// <summary>
        /// Splits the mesh in multiple meshes according to the triangle connectivity
        /// </summary>
        public Mesh[] SplitDisjoint()
        {
            #region computing edges of three shared
            // One list per vertex, with each undirected edge stored once together with its Mum and
            // Dad triangles. Expects at least one triangle, since the first pass reads
            // Triangles[0].
            Utility.GetEdgesWithoutDuplicates(_triangles, Vertices.Length, out LinkedList<SharedEdge>[] swetSED);
            #endregion

            // Triangles already assigned to some piece. Shared across all pieces so that each
            // triangle ends up in one output mesh only.
            var used = new bool[Triangles.Length];

            List<Mesh> outputList = new List<Mesh>();

            int tri = 0;

            do
            {
                List<IndexTriangle> triangleList = new List<IndexTriangle>(Triangles.Length);
                List<IndexTriangle> tempList = new List<IndexTriangle>(Triangles.Length);
                IndexTriangle triangle = Triangles[tri];

                if (!used[tri])
                {
                    tempList.Add(triangle);
                    used[tri] = true;

                    // tempList is the pending work list. After each step the processed entry is
                    // removed and j is reset to -1, so the loop always takes the current first
                    // entry and ends when the list is empty.
                    for (int j = 0; j < tempList.Count; j++)
                    {
                        IndexTriangle tempTriangle = tempList[j];

                        LinkedList<SharedEdge> edge1 = swetSED[tempTriangle.V1];
                        LinkedList<SharedEdge> edge2 = swetSED[tempTriangle.V2];
                        LinkedList<SharedEdge> edge3 = swetSED[tempTriangle.V3];

                        triangleList.Add(tempTriangle);

                        // Neighbours are gathered from the edge lists of the triangle's three
                        // vertices and are flagged as used when they are queued, so no triangle is
                        // queued twice.
                        var indexes = GetAdjacentTriangles(new[] { edge1, edge2, edge3 }, used);

                        foreach (int i in indexes)
                        {
                            tempList.Add(Triangles[i]);
                            used[i] = true;
                        }
                        tempList.RemoveAt(j);
                        j = -1;
                    }
                }

                // Each connected group becomes its own mesh, with vertices re-indexed and this
                // mesh's attributes copied onto it.
                Mesh mesh = CreateReindexedMesh(triangleList);
                mesh.CopyAttributes(this);
                outputList.Add(mesh);

                triangleList.Clear();

                // Finds the lowest unused triangle to start the next piece. When the scan reaches
                // the last slot and finds it used, tri is set past the end to stop the loop.
                for (int i = 0; i < used.Length; i++)
                {
                    if (!used[i])
                    {
                        tri = i;
                        break;
                    }
                    if (i == used.Length - 1)
                    {
                        tri = Triangles.Length;
                        break;
                    }
                }
            } while (tri < Triangles.Length);

            return outputList.ToArray();

        }

        /// <summary>
        /// Returns the set of not yet used triangles that own any edge in the given lists. The
        /// HashSet removes duplicates reached through several edges. Dad is taken only when it is
        /// greater than zero.
        /// </summary>
        private System.Collections.IEnumerable GetAdjacentTriangles(LinkedList<SharedEdge>[] sxds, bool[] used)
        {
            HashSet<int> indexes = new HashSet<int>();
            foreach (var edge in sxds)
            {
                for (LinkedListNode<SharedEdge> node = edge.First; node != null; node = node.Next)
                {
                    if (!used[node.Value.Mum])
                        indexes.Add(node.Value.Mum);
                    if (node.Value.Dad > 0 && !used[node.Value.Dad])
                        indexes.Add(node.Value.Dad);
                }
            }

            return indexes;
        }

        /// <summary>
        /// Flips the triangles whose orientation does not agree with their neighbours, starting from the first triangle.
        /// Assumes the topology is closed (or a manifold). Returns the number of flipped triangles.
        /// </summary>
        public int FixNormals()
        {
            // Depth-first walk from triangle 0 over shared edges. Only triangles connected to it
            // are visited, and any others keep their winding. Expects at least one triangle.
            Utility.GetEdgesWithoutDuplicates(_triangles, Vertices.Length, out LinkedList<SharedEdge>[] edgesList);

            var used = new bool[_triangles.Length];

            int count = 0;

            // Neighbours are flagged used when pushed, so each triangle is pushed once and is
            // compared only against the triangle that reached it first.
            var s = new Stack<int>();
            s.Push(0);

            do
            {
                var index = s.Pop();
                var tri = _triangles[index];
                used[index] = true;

                LinkedListNode<SharedEdge>[] edges = new LinkedListNode<SharedEdge>[3];
                // The three directed edges V1→V2, V2→V3 and V3→V1. Each lookup finds the
                // undirected edge record with its Mum and Dad triangles.
                edges[0] = FindSharedEdgeNode(edgesList, tri.V1, tri.V2);
                edges[1] = FindSharedEdgeNode(edgesList, tri.V2, tri.V3);
                edges[2] = FindSharedEdgeNode(edgesList, tri.V3, tri.V1);

                for (int i = 0; i < 3; i++)
                {
                    if (edges[i] != null)
                    {
                        int v1 = 0, v2 = 0;
                        if (i == 0) { v1 = tri.V1; v2 = tri.V2; }
                        if (i == 1) { v1 = tri.V2; v2 = tri.V3; }
                        if (i == 2) { v1 = tri.V3; v2 = tri.V1; }

                        int a1, a2;
                        // The current triangle is already used, so this step only affects the
                        // neighbour on the other side of the edge.
                        if (!used[edges[i].Value.Mum])
                        {
                            var temp = _triangles[edges[i].Value.Mum];
                            OrderEdgeVertices(v1, v2, temp, out a1, out a2);
                            // A neighbour that runs the shared edge in the same direction has the
                            // opposite winding, so its V2 and V3 are swapped. For example, with
                            // the current triangle (1,2,3) and neighbour (1,2,4), both run 1→2,
                            // and the swap gives (1,4,2), which runs 2→1.
                            if (v1 == a1 && v2 == a2)
                            {
                                var t = temp.V3;
                                temp.V3 = temp.V2;
                                temp.V2 = t;
                                count++;
                            }
                            used[edges[i].Value.Mum] = true;
                            s.Push(edges[i].Value.Mum);
                        }
                        // The same check for the Dad side. A Dad index of 0 is not considered
                        // here.
                        if (edges[i].Value.Dad > 0 && !used[edges[i].Value.Dad])
                        {
                            var temp = _triangles[edges[i].Value.Dad];
                            OrderEdgeVertices(v1, v2, temp, out a1, out a2);
                            if (v1 == a1 && v2 == a2)
                            {
                                var t = temp.V3;
                                temp.V3 = temp.V2;
                                temp.V2 = t;
                                count++;
                            }
                            used[edges[i].Value.Dad] = true;
                            s.Push(edges[i].Value.Dad);
                        }
                    }
                }

            } while (s.Count > 0);

            // invalidate normals
            _normals = null;
            // Cached normals are cleared above and a regen is requested, so normals are rebuilt
            // for the new winding.
            RegenMode = regenType.RegenAndCompile;

            return count;
        }

        /// <summary>
        /// Returns the direction in which the pair {v1, v2} runs around the triangle: V1→V2, V3→V1
        /// or V2→V3. For triangle (5,8,3) and the pair {3,5}, V1 is in the pair but V2 is not, so
        /// the result is (3,5).
        /// </summary>
        private static void OrderEdgeVertices(int v1, int v2, IndexTriangle triangle, out int o1, out int o2)
        {
            if (v1 == triangle.V1 || v2 == triangle.V1)
            {
                if (v1 == triangle.V2 || (v2 == triangle.V2 && triangle.V1 != triangle.V2))
                {
                    o1 = triangle.V1;
                    o2 = triangle.V2;
                }
                else
                {
                    o1 = triangle.V3;
                    o2 = triangle.V1;
                }
            }
            else
            {
                o1 = triangle.V2;
                o2 = triangle.V3;
            }
        }

        /// <summary>
        /// Edge records are stored under their lower vertex. The pair is therefore ordered first,
        /// and that vertex's list is walked until its V2 matches.
        /// </summary>
        private static LinkedListNode<SharedEdge> FindSharedEdgeNode(LinkedList<SharedEdge>[] edgesList, int from, int to)
        {
            if (from > to)
            {
                int t = from;
                from = to;
                to = t;
            }
            var edges = edgesList[from];
            if (edges.Count > 0)
            {
                var forward = edges.First;
                // Only an empty list yields null. Once a list has entries, the loop assumes the
                // edge is among them.
                while (forward.Value.V2 != to)
                    forward = forward.Next;
                return forward;
            }

            return null;
        }

    }
}
