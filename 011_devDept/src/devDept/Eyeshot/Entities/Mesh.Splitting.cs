/*
 * Cuts, splits and repairs triangle meshes. To find where a plane cuts the mesh,
 * CollectPlaneCrossings records the edges that cross or touch the plane, sorted by the vertex each
 * edge is filed under and then by its other vertex. computeSectionEdgesList then walks those
 * records triangle by triangle through TraceBoundaryLoop. The walk relies on binary searches over
 * that sort order, and on the IsFlipped flag of each record and a shared visited array, so no edge
 * or triangle is walked twice. SplitBy subdivides a clone along a plane, sorts its triangles to
 * the two sides by centroid, and can break each side into connected pieces with SplitDisjoint,
 * which rebuilds every piece through BuildSubMesh. FixNormals spreads out from the first triangle
 * and reverses each neighbour whose winding disagrees with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Mesh : ISelectableSubItems
    {
        #region Methods

        /// <summary>
        /// Reports whether the cross product points to the non-negative side of a plane through the
        /// origin whose normal is the cut plane's normal. The cross product is the loop's first
        /// step (second point minus first) crossed with a vector built from the three corners of
        /// the edge's Mum triangle. A distance of exactly zero counts as aligned. The loop must
        /// hold at least two points.
        /// </summary>
        private static bool IsNormalAligned(PlaneEquation plane, EdgeRecord edge, LinkedList<BoundaryPoint> loop, IList<IndexTriangle> triangles, IList<Point3D> vertices)
        {
            bool aligned = false;
            IndexTriangle triangle = triangles[edge.Edge.Mum];
            int[] indices = new int[]
            {
                triangle.V1,
                triangle.V2,
                triangle.V3
            };
            Point3D start = loop.First.Value.Point;
            Vector3D cross = Vector3D.Cross(Vector3D.Subtract(loop.First.Next.Value.Point, start), new Vector3D(vertices[indices[0]], vertices[indices[1]], vertices[indices[2]]));
            // The fourth coefficient is zero, so this plane passes through the origin and
            // DistanceTo measures the cross product as a direction rather than a position.
            Plane normalPlane = new Plane(new double[]
            {
                plane.X,
                plane.Y,
                plane.Z,
                0.0
            });
            if (normalPlane.DistanceTo(cross.AsPoint) >= 0.0)
            {
                aligned = true;
            }
            return aligned;
        }

        /// <summary>
        /// Builds the list of edges that meet the plane, sorted by Index (the vertex the edge is
        /// filed under) and then by its other vertex. The binary searches in TraceBoundaryLoop,
        /// FindNextEdge, FindUnvisitedNeighbor and TryAdvanceAcrossEdge depend on this order. When
        /// edges is null, the per-vertex edge lists are computed here from the triangles.
        /// </summary>
        private static List<EdgeRecord> CollectPlaneCrossings(PlaneEquation plane, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edges)
        {
            if (edges == null)
            {
                Utility.GetEdgesWithoutDuplicates(triangles, vertices.Count, out edges);
            }
            List<EdgeRecord> records = new List<EdgeRecord>(edges.Length);
            // One segment object is reused for every edge; only its two ends are overwritten on
            // each pass.
            Segment3D segment = new Segment3D();
            Plane cutPlane = new Plane(plane.ToArray());
            // Holds the records of the current vertex so they can be sorted by far vertex before
            // being appended.
            List<EdgeRecord> vertexRecords = new List<EdgeRecord>();
            for (int vertex = 0; vertex < edges.Length; vertex++)
            {
                vertexRecords.Clear();
                segment.P0 = vertices[vertex];
                LinkedListNode<SharedEdge> node;
                for (node = edges[vertex].First; node != null; node = node.Next)
                {
                    segment.P1 = vertices[node.Value.V2];
                    Point3D point;
                    // Unknown means the plane meets the edge's line outside the segment, so the
                    // edge gives no record.
                    EdgeKind kind = IntersectSegment(segment, plane, out point);
                    if (kind != EdgeKind.Unknown)
                    {
                        if (kind != EdgeKind.Parallel)
                        {
                            // Point is non-null only for Intersection; for P0OnPlane and
                            // P1OnPlane, GetIntersectionPoint reads the matching vertex instead.
                            vertexRecords.Add(new EdgeRecord(vertex, point, kind, node.Value));
                        }
                        else
                        {
                            // A parallel edge is kept only when it lies in the plane (both ends
                            // within 1e-12) and at least one adjacent triangle has its third
                            // corner off the plane, so edges inside a flat patch lying on the
                            // plane give no record.
                            double tolerance = 1e-12;
                            if (Math.Abs(cutPlane.DistanceTo(segment.P0)) < tolerance && Math.Abs(cutPlane.DistanceTo(segment.P1)) < tolerance)
                            {
                                int opposite = OtherVertex(triangles[node.Value.Mum], vertex, node.Value.V2);
                                if (!(Math.Abs(cutPlane.DistanceTo(vertices[opposite])) < tolerance))
                                {
                                    vertexRecords.Add(new EdgeRecord(vertex, null, EdgeKind.Parallel, node.Value));
                                }
                                else if (node.Value.Dad >= 0)
                                {
                                    // Mum's third corner is on the plane as well, so the edge is
                                    // kept only if a Dad triangle exists and leaves the plane.
                                    opposite = OtherVertex(triangles[node.Value.Dad], vertex, node.Value.V2);
                                    if (!(Math.Abs(cutPlane.DistanceTo(vertices[opposite])) < tolerance))
                                    {
                                        vertexRecords.Add(new EdgeRecord(vertex, null, EdgeKind.Parallel, node.Value));
                                    }
                                }
                            }
                        }
                    }
                }
                // Vertices are visited in ascending order, so appending each vertex's group sorted
                // by V2 keeps the whole list ordered by (Index, V2).
                records.AddRange(vertexRecords.OrderBy(record => record.GetEdgeV2()));
            }
            return records;
        }

        /// <summary>
        /// Classifies segment P0→P1 against the plane. The denominator is the product of the plane
        /// normal and the direction, and t is the parameter where P0 + t·direction meets the plane.
        /// Example with plane z = 0, P0 (0,0,-1) and P1 (0,0,3): direction is (0,0,4), the
        /// denominator is 4, the value at P0 is -1, so t = 0.25, giving Intersection at (0,0,0).
        /// </summary>
        private static EdgeKind IntersectSegment(Segment3D segment, PlaneEquation plane, out Point3D point)
        {
            point = null;
            Vector3D direction = Vector3D.Subtract(segment.P1, segment.P0);
            double denominator = (Vector3D)plane * direction;
            double tolerance = 1e-12;
            // The threshold grows with the segment's length, so the parallel test depends on the
            // segment's direction rather than its size.
            if (Math.Abs(denominator) < tolerance * direction.Length)
            {
                return EdgeKind.Parallel;
            }
            double t = -plane.ValueAt(segment.P0) / denominator;
            // Dividing by |denominator| turns the 1e-12 distance tolerance into a tolerance on t,
            // so both ends are judged by about the same distance from the plane.
            tolerance /= Math.Abs(denominator);
            // Only a strictly interior crossing creates a point; ends within tolerance are
            // reported as P0OnPlane or P1OnPlane with a null point.
            if (t > tolerance && t < 1.0 - tolerance)
            {
                point = segment.P0 + t * direction;
                return EdgeKind.Intersection;
            }
            if (t >= 0.0 - tolerance && t <= tolerance)
            {
                return EdgeKind.P0OnPlane;
            }
            if (t >= 1.0 - tolerance && t <= 1.0 + tolerance)
            {
                return EdgeKind.P1OnPlane;
            }
            return EdgeKind.Unknown;
        }

        /// <summary>
        /// Returns the corner that is neither first nor second; when V1 and V2 both match, V3 is
        /// returned without being checked.
        /// </summary>
        private static int OtherVertex(IndexTriangle triangle, int first, int second)
        {
            if (triangle.V1 != first && triangle.V1 != second)
            {
                return triangle.V1;
            }
            if (triangle.V2 != first && triangle.V2 != second)
            {
                return triangle.V2;
            }
            return triangle.V3;
        }

        /// <summary>
        /// The section of the triangles by the plane as chains of boundary points: every crossing edge not yet
        /// walked starts a walk through the triangles on its sides, and the walks are joined end to end. The
        /// octree is not used to narrow the search: all triangles are walked.
        /// </summary>
        private static List<BoundaryPoint[]> computeSectionEdgesList(PlaneEquation plane, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, Octree octree)
        {
            List<EdgeRecord> records = CollectPlaneCrossings(plane, triangles, vertices, edgesPerVertex);
            // visited is shared by every walk started here, so a triangle reached by one walk
            // cannot start or extend a later one.
            bool[] visited = new bool[triangles.Count];
            EdgeIndexAndV2Comparer comparer = new EdgeIndexAndV2Comparer();
            EdgeIndexComparer indexComparer = new EdgeIndexComparer();
            List<BoundaryPoint[]> segments = new List<BoundaryPoint[]>();

            for (int i = 0; i < records.Count; i++)
            {
                // IsFlipped marks a record already used by an earlier walk; such a record starts
                // no new walk.
                if (records[i].IsFlipped)
                    continue;

                // The walk tries the Mum triangle first and falls back to Dad when Mum is missing,
                // already visited, or yields a chain of only one point.
                LinkedList<BoundaryPoint> loop = TraceBoundaryLoop(i, records[i].Edge.Mum, records, visited, comparer, indexComparer, triangles, vertices)
                    ?? TraceBoundaryLoop(i, records[i].Edge.Dad, records, visited, comparer, indexComparer, triangles, vertices);

                if (loop != null)
                    segments.Add(ToOrderedArray(loop, false));
            }

            return JoinSectionLoops(segments);
        }

        /// <summary>
        /// Copies the list into an array in list order, or in reverse order when reverse is set.
        /// </summary>
        private static T[] ToOrderedArray<T>(LinkedList<T> source, bool reverse) where T : class
        {
            T[] items = new T[source.Count];
            source.CopyTo(items, 0);
            if (reverse)
            {
                List<T> list = new List<T>(items);
                list.Reverse();
                items = list.ToArray();
            }
            return items;
        }

        /// <summary>
        /// Prepends every node of source except its first to target, one at a time, so they end up
        /// in reverse order ahead of target's nodes; target is changed in place and returned.
        /// Example: target [a, b] and source [s0, s1, s2] give [s2, s1, a, b]. New nodes are made
        /// because a LinkedListNode can belong to only one list.
        /// </summary>
        private static LinkedList<BoundaryPoint> AppendNodes(LinkedList<BoundaryPoint> target, LinkedList<BoundaryPoint> source)
        {
            LinkedList<BoundaryPoint> linkedList = target;
            LinkedListNode<BoundaryPoint> linkedListNode = source.First;
            if (linkedListNode != null)
            {
                linkedListNode = linkedListNode.Next;
            }
            while (linkedListNode != null)
            {
                linkedList.AddFirst(new LinkedListNode<BoundaryPoint>(linkedListNode.Value));
                linkedListNode = linkedListNode.Next;
            }
            return linkedList;
        }

        /// <summary>
        /// Walks from the record at recordIndex into triangle, adding one boundary point per
        /// crossing. Returns the chain, or null when the triangle is missing, already visited, or
        /// the walk adds nothing. Each step marks its triangle visited and the records it uses as
        /// IsFlipped. These flags are shared with the caller and with recursive calls, so one walk
        /// does not re-enter ground another has covered.
        /// </summary>
        private static LinkedList<BoundaryPoint> TraceBoundaryLoop(int recordIndex, int triangle, List<EdgeRecord> records, bool[] visited, IComparer<EdgeRecord> comparer, EdgeIndexComparer indexComparer, IList<IndexTriangle> triangles, IList<Point3D> vertices)
        {
            if (triangle < 0)
            {
                return null;
            }
            EdgeRecord current = records[recordIndex];
            LinkedList<BoundaryPoint> loop = new LinkedList<BoundaryPoint>();
            loop.AddLast(new BoundaryPoint(GetIntersectionPoint(current, vertices), current.Edge));
            if (visited[triangle])
            {
                return null;
            }
            while (triangle >= 0)
            {
                visited[triangle] = true;
                // Records for which HasNoOwner holds are followed end to end. The walk adds the
                // edge's V2 vertex, marks both adjacent triangles and their edges, and moves on to
                // an unwalked record at that vertex.
                if (current.HasNoOwner())
                {
                    // A record already flagged here means the chain has come back onto ground it
                    // has already walked.
                    if (records[recordIndex].IsFlipped)
                    {
                        break;
                    }
                    AppendDistinct(loop, new BoundaryPoint((Point3D)vertices[current.GetEdgeV2()].Clone(), current.Edge));
                    records[recordIndex].IsFlipped = true;
                    int mum = current.Edge.Mum;
                    int dad = current.Edge.Dad;
                    if (mum >= 0)
                    {
                        visited[mum] = true;
                        MarkTriangleEdges(mum, records, comparer, triangles);
                    }
                    if (dad >= 0)
                    {
                        visited[dad] = true;
                        MarkTriangleEdges(dad, records, comparer, triangles);
                    }
                    // The search is keyed on the edge's V2, so the walk continues from the far end
                    // of the edge just added.
                    recordIndex = FindUnvisitedNeighbor(records, current, indexComparer);
                    if (recordIndex < 0)
                    {
                        break;
                    }
                    current = records[recordIndex];
                    // Reaching an ordinary crossing hands the rest of the walk to a recursive call
                    // through that edge's triangles. Its points are appended and the chain is
                    // returned at once, skipping the single-point and shared-end checks at the
                    // bottom.
                    if (!current.HasNoOwner())
                    {
                        AppendDistinct(loop, new BoundaryPoint(GetIntersectionPoint(current, vertices), current.Edge));
                        records[recordIndex].IsFlipped = true;
                        LinkedList<BoundaryPoint> tail = null;
                        tail = TraceBoundaryLoop(recordIndex, current.Edge.Mum, records, visited, comparer, indexComparer, triangles, vertices);
                        if (tail == null)
                        {
                            tail = TraceBoundaryLoop(recordIndex, current.Edge.Dad, records, visited, comparer, indexComparer, triangles, vertices);
                        }
                        if (tail != null)
                        {
                            for (LinkedListNode<BoundaryPoint> linkedListNode = tail.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
                            {
                                AppendDistinct(loop, linkedListNode.Value);
                            }
                        }
                        return loop;
                    }
                    // The next record is again one for which HasNoOwner holds; the loop re-enters
                    // that branch with triangle set to its Mum.
                    triangle = current.Edge.Mum;
                }
                else
                {
                    // Ordinary case: find the triangle's other crossing edge, then step through it
                    // into the triangle on its far side.
                    recordIndex = FindNextEdge(current, triangle, records, comparer, triangles, vertices);
                    if (recordIndex < 0)
                    {
                        break;
                    }
                    current = records[recordIndex];
                    // Read before flagging: meeting a record flagged earlier ends the walk once
                    // its point has been added, which closes the chain.
                    bool wasFlipped = current.IsFlipped;
                    if (!current.HasNoOwner())
                    {
                        current.IsFlipped = true;
                    }
                    // The next triangle is whichever side of the edge was not just crossed; -1
                    // means no triangle lies there.
                    if (current.Edge.Mum == triangle)
                    {
                        triangle = current.Edge.Dad;
                    }
                    else
                    {
                        triangle = current.Edge.Mum;
                    }
                    AppendDistinct(loop, new BoundaryPoint(GetIntersectionPoint(current, vertices), current.Edge));
                    if (wasFlipped)
                    {
                        break;
                    }
                    if (!current.HasNoOwner())
                    {
                        // When the crossing is a mesh vertex on the plane and the far side is
                        // missing or visited, the walk can still go on through another triangle
                        // around that vertex. TryAdvanceAcrossEdge rewrites recordIndex, current
                        // and triangle when it finds one.
                        if ((current.Kind == EdgeKind.P0OnPlane || current.Kind == EdgeKind.P1OnPlane) && (triangle == -1 || visited[triangle]) && !TryAdvanceAcrossEdge(records, ref recordIndex, ref current, ref triangle, visited, indexComparer, vertices))
                        {
                            break;
                        }
                        if (triangle == -1 || visited[triangle])
                        {
                            break;
                        }
                    }
                }
            }
            // A chain that never left its start point gives no section segment.
            if (loop.Count == 1)
            {
                return null;
            }
            // When first and last compare equal with ==, the last entry is replaced by a clone, so
            // the chain's last item is a separate BoundaryPoint object.
            if (loop.First.Value == loop.Last.Value)
            {
                loop.Last.Value = (BoundaryPoint)loop.Last.Value.Clone();
            }
            return loop;
        }

        /// <summary>
        /// Returns where the record meets the plane. For Intersection this is the stored point
        /// itself; for the other kinds it is a clone of the relevant vertex. A Parallel record
        /// yields its Index vertex, and TraceBoundaryLoop adds the other end. Any other kind throws
        /// an EyeshotException.
        /// </summary>
        private static Point3D GetIntersectionPoint(EdgeRecord record, IList<Point3D> vertices)
        {
            switch (record.Kind)
            {
                case EdgeKind.Intersection:
                    return record.Point;
                case EdgeKind.P0OnPlane:
                    return (Point3D)vertices[record.Index].Clone();
                case EdgeKind.P1OnPlane:
                    return (Point3D)vertices[record.GetEdgeV2()].Clone();
                case EdgeKind.Parallel:
                    return (Point3D)vertices[record.Index].Clone();
            }
            throw new EyeshotException(StringResources.GetString(923182216));
        }

        /// <summary>
        /// Continues a walk around a mesh vertex lying on the plane. It scans the records filed
        /// under that vertex and takes the first whose Mum is unvisited, or else whose existing Dad
        /// is unvisited, then writes the record, its index and that triangle back through the ref
        /// parameters. Only records whose Index equals that vertex are scanned. Returns false
        /// without changing triangle when none qualifies.
        /// </summary>
        private static bool TryAdvanceAcrossEdge(List<EdgeRecord> records, ref int recordIndex, ref EdgeRecord current, ref int triangle, bool[] visited, EdgeIndexComparer indexComparer, IList<Point3D> vertices)
        {
            int vertex;
            // For P0OnPlane the vertex is the record's own Index, so recordIndex already lies in
            // its range; for P1OnPlane the far vertex's range is found first by a binary search on
            // Index alone.
            if (current.Kind == EdgeKind.P0OnPlane)
            {
                vertex = current.Index;
            }
            else
            {
                vertex = current.GetEdgeV2();
                EdgeRecord key = new EdgeRecord();
                key.Index = vertex;
                recordIndex = records.BinarySearch(key, indexComparer);
                if (recordIndex < 0)
                {
                    return false;
                }
                current = records[recordIndex];
            }
            int start;
            int end;
            GetVertexRange(records, vertex, recordIndex, out start, out end);
            for (int i = start; i < end; i++)
            {
                EdgeRecord record = records[i];
                int owner = record.Edge.Mum;
                if (!visited[owner])
                {
                    current = record;
                    recordIndex = i;
                    triangle = owner;
                    return true;
                }
                owner = record.Edge.Dad;
                if (owner >= 0 && !visited[owner])
                {
                    current = record;
                    recordIndex = i;
                    triangle = owner;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds a record filed under current's V2 vertex that no walk has used yet. It prefers one
        /// for which HasNoOwner holds, so such chains are followed first. Returns -1 when the
        /// vertex has no records or all of them are flagged.
        /// </summary>
        private static int FindUnvisitedNeighbor(List<EdgeRecord> records, EdgeRecord current, EdgeIndexComparer indexComparer)
        {
            EdgeRecord key = new EdgeRecord();
            key.Index = current.GetEdgeV2();
            int found = records.BinarySearch(key, indexComparer);
            if (found < 0)
            {
                return -1;
            }
            int start;
            int end;
            GetVertexRange(records, key.Index, found, out start, out end);
            for (int j = start; j < end; j++)
            {
                if (!records[j].IsFlipped && records[j].HasNoOwner())
                {
                    return j;
                }
            }
            for (int j = start; j < end; j++)
            {
                if (!records[j].IsFlipped)
                {
                    return j;
                }
            }
            return -1;
        }

        /// <summary>
        /// Widens a binary-search hit to the half-open range [start, end) of records whose Index
        /// equals vertex. This works because records sorted by Index are contiguous. Example:
        /// Indices [2, 5, 5, 5, 7] with position 2 give start 1 and end 4.
        /// </summary>
        private static void GetVertexRange(List<EdgeRecord> records, int vertex, int position, out int start, out int end)
        {
            int i;
            for (i = position; i >= 0; i--)
            {
                if (records[i].Index != vertex)
                {
                    break;
                }
            }
            start = i + 1;
            for (i = position; i < records.Count; i++)
            {
                if (records[i].Index != vertex)
                {
                    break;
                }
            }
            end = i;
        }

        /// <summary>
        /// Adds point unless its location equals the last one's by !=, so a crossing reached from
        /// two triangles, such as a vertex on the plane, is stored once. The list must be
        /// non-empty, since Last is read first.
        /// </summary>
        private static void AppendDistinct(LinkedList<BoundaryPoint> loop, BoundaryPoint point)
        {
            if (loop.Last.Value.Point != point.Point)
            {
                loop.AddLast(point);
            }
        }

        /// <summary>
        /// Same rule for plain point lists: a point equal to the last entry by != is not added.
        /// </summary>
        private static void AppendDistinct(LinkedList<Point3D> loop, Point3D point)
        {
            if (loop.Last.Value != point)
            {
                loop.AddLast(point);
            }
        }

        /// <summary>
        /// Returns the index of another record that crosses the given triangle, or a negative value
        /// when there is none. The two keys name the triangle's edges other than current's, written
        /// as (lower, higher) pairs to match the record order. When current starts at sorted[0],
        /// the keys are the other edge from sorted[0] and (sorted[1], sorted[2]); otherwise current
        /// is (sorted[1], sorted[2]) and the keys are the two edges from sorted[0].
        /// </summary>
        private static int FindNextEdge(EdgeRecord current, int triangle, List<EdgeRecord> records, IComparer<EdgeRecord> comparer, IList<IndexTriangle> triangles, IList<Point3D> vertices)
        {
            List<int> sorted = SortedVertexIndices(triangles[triangle]);
            EdgeRecord firstKey = new EdgeRecord();
            EdgeRecord secondKey = new EdgeRecord();
            if (current.Index == sorted[0])
            {
                firstKey.Index = current.Index;
                if (sorted[1] != current.GetEdgeV2())
                {
                    firstKey.SetEdgeV2(sorted[1]);
                }
                else
                {
                    firstKey.SetEdgeV2(sorted[2]);
                }
                secondKey.Index = sorted[1];
                secondKey.SetEdgeV2(sorted[2]);
            }
            else
            {
                firstKey.Index = sorted[0];
                firstKey.SetEdgeV2(current.Index);
                secondKey.Index = sorted[0];
                secondKey.SetEdgeV2(current.GetEdgeV2());
            }
            int found = records.BinarySearch(firstKey, comparer);
            // An edge already walked counts as absent, so the search falls back to the second key.
            if (found >= 0 && records[found].IsFlipped)
            {
                found = -1;
            }
            if (found < 0)
            {
                found = records.BinarySearch(secondKey, comparer);
            }
            else
            {
                // Both other edges cross, and the second is flagged before the choice is made. If
                // the first crossing lies where current's does, as happens when the plane passes
                // through the corner they share, the second edge is returned so the walk actually
                // moves on.
                int other = records.BinarySearch(secondKey, comparer);
                if (other >= 0)
                {
                    if (records[other].IsFlipped)
                    {
                        return found;
                    }
                    records[other].IsFlipped = true;
                    if (ArePointsCoincident(GetIntersectionPoint(current, vertices), GetIntersectionPoint(records[found], vertices)))
                    {
                        return other;
                    }
                    return found;
                }
            }
            return found;
        }

        /// <summary>
        /// Two points closer than 1e-12 count as the same point.
        /// </summary>
        private static bool ArePointsCoincident(Point3D first, Point3D second)
        {
            return Vector3D.Subtract(first, second).Length < 1E-12;
        }

        /// <summary>
        /// Finds up to two crossing edges of triangle, testing its sorted corner pairs (low,
        /// middle), (low, high) and (middle, high) with the combined Index-and-V2 comparer. first
        /// is the earliest matching pair and second the next match after it. second stays -1 when
        /// no pair matches first, and a failed search leaves the negative BinarySearch result
        /// rather than -1. The passed list and key records are overwritten, so callers can reuse
        /// them between calls.
        /// </summary>
        private void LocateTriangleEdges(IndexTriangle triangle, List<EdgeRecord> records, EdgeIndexAndV2Comparer comparer, EdgeRecord firstKey, EdgeRecord secondKey, List<int> sorted, out int first, out int second)
        {
            sorted.Clear();
            sorted.Add(triangle.V1);
            sorted.Add(triangle.V2);
            sorted.Add(triangle.V3);
            sorted.Sort();
            int low = sorted[0];
            int middle = sorted[1];
            int high = sorted[2];
            firstKey.Index = low;
            firstKey.SetEdgeV2(middle);
            first = records.BinarySearch(firstKey, comparer);
            second = -1;
            if (first >= 0)
            {
                secondKey.Index = low;
                secondKey.SetEdgeV2(high);
                second = records.BinarySearch(secondKey, comparer);
                if (second < 0)
                {
                    secondKey.Index = middle;
                    secondKey.SetEdgeV2(high);
                    second = records.BinarySearch(secondKey, comparer);
                    return;
                }
            }
            else
            {
                firstKey.Index = low;
                firstKey.SetEdgeV2(high);
                first = records.BinarySearch(firstKey, comparer);
                if (first >= 0)
                {
                    secondKey.Index = middle;
                    secondKey.SetEdgeV2(high);
                    second = records.BinarySearch(secondKey, comparer);
                }
            }
        }

        /// <summary>
        /// Breaks the mesh into groups of triangles and builds one Mesh per group, each with its
        /// own compact vertex list and this mesh's attributes. A triangle joins a group when it
        /// owns an edge listed under a corner of a triangle already in that group. Work starts at
        /// triangle 0, so the mesh needs at least one triangle.
        /// </summary>
        public Mesh[] SplitDisjoint()
        {
            LinkedList<SharedEdge>[] edges;
            Utility.GetEdgesWithoutDuplicates(TriangleIndices, Vertices.Length, out edges);

            // flags marks triangles already placed in a group and is kept across all groups, so
            // each triangle is placed in exactly one piece.
            bool[] flags = new bool[Triangles.Length];
            List<Mesh> splits = new List<Mesh>();
            int index = 0;
            
            do
            {
                // New group
                List<IndexTriangle> stackTriangles = new List<IndexTriangle>(Triangles.Length);
                // group is the work list of triangles found but not yet expanded; stackTriangles
                // collects the finished group in visiting order.
                List<IndexTriangle> group = new List<IndexTriangle>(Triangles.Length);
                IndexTriangle item = Triangles[index];
                if (!flags[index])
                {
                    // Add triangle to local collection if not visited
                    group.Add(item);
                    flags[index] = true;

                    // Scroll stack triangles
                    for (int i = 0; i < group.Count; i = 0)
                    {
                        // Each pass takes the entry at position 0 and removes it after expanding
                        // it, so the loop runs until the work list is empty.
                        IndexTriangle current = group[i];

                        // Neighbours are read from the edge lists of all three corners. Each one
                        // found is flagged as soon as it is queued, so it cannot be queued twice.
                        int[] toVisit = CollectUnvisitedNeighbors(new[] { edges[current.V1], edges[current.V2], edges[current.V3] }, flags).ToArray();

                        // Group triangle indexes
                        stackTriangles.Add(current);

                        foreach (int t in toVisit)
                        {
                            // Identify them as group item (visited)
                            group.Add(Triangles[t]);
                            flags[t] = true;
                        }
                        group.RemoveAt(i);
                    }
                }

                Mesh splitMesh = BuildSubMesh(stackTriangles);

                splits.Add(splitMesh);
                stackTriangles.Clear();

                // Looking for next starting index
                for (int i = 0; i < flags.Length; i++)
                {
                    // The next group starts at the lowest unflagged triangle; when none is left,
                    // index is set past the end, which ends the outer loop.
                    if (!flags[i])
                    {
                        index = i;
                        break;
                    }
                    if (i == flags.Length - 1)
                        index = Triangles.Length; // Complete!
                }
            } while (index < Triangles.Length);

            foreach (Mesh mesh in splits)
            {
                mesh.CopyAttributes(this);
            }

            return splits.ToArray();
        }

        /// <summary>
        /// Returns the distinct unvisited triangles that own an edge in any of the given lists; the
        /// HashSet removes triangles reached through more than one edge.
        /// </summary>
        private IEnumerable<int> CollectUnvisitedNeighbors(LinkedList<SharedEdge>[] vertexEdges, bool[] visited)
        {
            HashSet<int> set = new HashSet<int>();
            foreach (LinkedList<SharedEdge> linkedList in vertexEdges)
            {
                for (LinkedListNode<SharedEdge> linkedListNode = linkedList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
                {
                    if (!visited[linkedListNode.Value.Mum])
                    {
                        set.Add(linkedListNode.Value.Mum);
                    }
                    if (linkedListNode.Value.Dad > 0 && !visited[linkedListNode.Value.Dad])
                    {
                        set.Add(linkedListNode.Value.Dad);
                    }
                }
            }
            return set;
        }

        /// <summary>
        /// Makes triangle winding consistent across shared edges, starting at triangle 0 and
        /// spreading to edge neighbours with a stack; returns how many triangles were reversed. Two
        /// triangles agree when they run through their shared edge in opposite directions. A
        /// neighbour that runs it in the same direction as the current triangle gets V2 and V3
        /// swapped. Triangles not reachable from triangle 0 keep their winding.
        /// </summary>
        public int FixNormals()
        {
            Utility.GetEdgesWithoutDuplicates(TriangleIndices, _vertices.Length, out LinkedList<SharedEdge>[] edges);

            bool[] flags = new bool[TriangleIndices.Length];
            int flipped = 0;
            Stack<int> stack = new Stack<int>();
            
            stack.Push(0);
            do
            {
                int index = stack.Pop();
                IndexTriangle current = TriangleIndices[index];
                flags[index] = true;
                LinkedListNode<SharedEdge>[] nodes = new LinkedListNode<SharedEdge>[3];
                // These are current's three directed edges in winding order V1→V2, V2→V3, V3→V1; a
                // null node means the lower vertex's edge list is empty.
                nodes[0] = FindEdgeNode(edges, current.V1, current.V2);
                nodes[1] = FindEdgeNode(edges, current.V2, current.V3);
                nodes[2] = FindEdgeNode(edges, current.V3, current.V1);

                for (int i = 0; i < 3; i++)
                {
                    if (nodes[i] != null)
                    {
                        int start = 0;
                        int end = 0;
                        if (i == 0)
                        {
                            start = current.V1;
                            end = current.V2;
                        }
                        if (i == 1)
                        {
                            start = current.V2;
                            end = current.V3;
                        }
                        if (i == 2)
                        {
                            start = current.V3;
                            end = current.V1;
                        }

                        // current is already flagged, so of the edge's Mum and Dad only the
                        // triangle across the edge passes this test. A neighbour is flagged when
                        // pushed, so it is corrected at most once; popping it later only spreads
                        // the walk further.
                        if (!flags[nodes[i].Value.Mum])
                        {
                            var t = TriangleIndices[nodes[i].Value.Mum];
                            GetOrientedEdge(start, end, t, out int first, out int second);
                            if (start == first && end == second)
                            {
                                int temp = t.V3;
                                t.V3 = t.V2;
                                t.V2 = temp;
                                flipped++;
                            }
                            flags[nodes[i].Value.Mum] = true;
                            stack.Push(nodes[i].Value.Mum);
                        }
                        if (nodes[i].Value.Dad > 0 && !flags[nodes[i].Value.Dad])
                        {
                            IndexTriangle t = TriangleIndices[nodes[i].Value.Dad];
                            GetOrientedEdge(start, end, t, out int first, out int second);
                            if (start == first && end == second)
                            {
                                int temp = t.V3;
                                t.V3 = t.V2;
                                t.V2 = temp;
                                flipped++;
                            }
                            flags[nodes[i].Value.Dad] = true;
                            stack.Push(nodes[i].Value.Dad);
                        }
                    }
                }

            } while (stack.Count > 0);

            // Cached normals are cleared and RegenMode is set to RegenAndCompile so the changed
            // winding is regenerated.
            cachedNormals = null;
            RegenMode = regenType.RegenAndCompile;
            return flipped;
        }

        /// <summary>
        /// Returns, as first→second, the directed edge of triangle in winding order V1→V2→V3→V1
        /// that joins from and to; when neither matches V1, the edge must be V2→V3. Example:
        /// triangle (4, 7, 9) with from 9 and to 4. V1 matches to, and V2 matches neither, so the
        /// result is (9, 4). That is the same direction as from→to, so FixNormals flips the
        /// triangle.
        /// </summary>
        private static void GetOrientedEdge(int from, int to, IndexTriangle triangle, out int first, out int second)
        {
            if (from == triangle.V1 || (to == triangle.V1))
            {
                if (from == triangle.V2 || (to == triangle.V2 && triangle.V1 != triangle.V2))
                {
                    first = triangle.V1;
                    second = triangle.V2;
                    return;
                }
                first = triangle.V3;
                second = triangle.V1;
                return;
            }
            else
            {
                first = triangle.V2;
                second = triangle.V3;
                return;
            }
        }

        /// <summary>
        /// Finds the node for the undirected edge (first, second) in the list of its lower vertex,
        /// where edges are filed. Returns null only when that list is empty; otherwise the edge is
        /// expected to be present, since the walk does not stop at the end of the list.
        /// </summary>
        private static LinkedListNode<SharedEdge> FindEdgeNode(LinkedList<SharedEdge>[] edges, int first, int second)
        {
            if (first > second)
            {
                int temp = first;
                first = second;
                second = temp;
            }
            if (edges[first].Count > 0)
            {
                LinkedListNode<SharedEdge> linkedListNode = edges[first].First;
                while (linkedListNode.Value.V2 != second)
                {
                    linkedListNode = linkedListNode.Next;
                }
                return linkedListNode;
            }
            return null;
        }

        /// <summary>
        /// Builds a separate Mesh from some of this mesh's triangles. Vertices are renumbered
        /// compactly in order of first use and cloned. For RichPlain and RichSmooth meshes that
        /// have texture coordinates, texture indices are renumbered the same way. Example:
        /// triangles (5, 9, 2) and (9, 2, 7) become (0, 1, 2) and (1, 2, 3) over the vertices 5, 9,
        /// 2, 7.
        /// </summary>
        private Mesh BuildSubMesh(List<IndexTriangle> triangles)
        {
            int texIndex;
            int[] _pointTexCoord;

            int vertexIndex = 0;
            int x = Vertices.Length;
            List<IndexTriangle> _triangles = new List<IndexTriangle>(Triangles.Length / 2);
            List<Point3D> _vertices2 = new List<Point3D>(x / 2);
            // _pointCoord maps an original vertex index to its new index, with -1 meaning not yet
            // used; _pointTexCoord does the same for texture-coordinate indices.
            int[] _pointCoord = new int[x];
            for (int i = 0; i < _pointCoord.Length; i++)
            {
                _pointCoord[i] = -1;
            }

            bool hasTexCoords = (nature == natureType.RichPlain || nature == natureType.RichSmooth) && TextureCoords != null;

            texIndex = 0;
            List<PointF> _textureCoords = new List<PointF>();
            _pointTexCoord = new int[0];
            if (hasTexCoords)
            {
                int z = TextureCoords.Length;
                _textureCoords = new List<PointF>(z / 2);
                _pointTexCoord = new int[z];
                for (int i = 0; i < _pointTexCoord.Length; i++)
                {
                    _pointTexCoord[i] = -1;
                }
            }

            foreach (IndexTriangle tri in triangles)
            {
                int v1, v2, v3;
                if (_pointCoord[tri.V1] == -1)
                {
                    _pointCoord[tri.V1] = vertexIndex;
                    v1 = vertexIndex;
                    _vertices2.Add((Point3D)Vertices[tri.V1].Clone());
                    vertexIndex++;
                }
                else
                {
                    v1 = _pointCoord[tri.V1];
                }

                if (_pointCoord[tri.V2] == -1)
                {
                    _pointCoord[tri.V2] = vertexIndex;
                    v2 = vertexIndex;
                    _vertices2.Add((Point3D)Vertices[tri.V2].Clone());
                    vertexIndex++;
                }
                else
                {
                    v2 = _pointCoord[tri.V2];
                }

                if (_pointCoord[tri.V3] == -1)
                {
                    _pointCoord[tri.V3] = vertexIndex;
                    v3 = vertexIndex;
                    _vertices2.Add((Point3D)Vertices[tri.V3].Clone());
                    vertexIndex++;
                }
                else
                {
                    v3 = _pointCoord[tri.V3];
                }

                if (hasTexCoords)
                {
                    int vt1, vt2, vt3;
                    vt1 = 0;
                    vt2 = 0;
                    vt3 = 0;
                    switch (nature)
                    {
                        case natureType.RichPlain:
                            {
                                // The cast through object gives access to the T1 to T3 texture
                                // indices, which the static type IndexTriangle does not expose.
                                RichTriangle _tr = (RichTriangle)(object)tri;
                                if (_pointTexCoord[_tr.T1] == -1)
                                {
                                    _pointTexCoord[_tr.T1] = texIndex;
                                    vt1 = texIndex;
                                    _textureCoords.Add(TextureCoords[_tr.T1]);
                                    texIndex++;
                                }
                                else
                                {
                                    vt1 = _pointTexCoord[_tr.T1];
                                }

                                if (_pointTexCoord[_tr.T2] == -1)
                                {
                                    _pointTexCoord[_tr.T2] = texIndex;
                                    vt2 = texIndex;
                                    _textureCoords.Add(TextureCoords[_tr.T2]);
                                    texIndex++;
                                }
                                else
                                {
                                    vt2 = _pointTexCoord[_tr.T2];
                                }

                                if (_pointTexCoord[_tr.T3] == -1)
                                {
                                    _pointTexCoord[_tr.T3] = texIndex;
                                    vt3 = texIndex;
                                    _textureCoords.Add(TextureCoords[_tr.T3]);
                                    texIndex++;
                                }
                                else
                                {
                                    vt3 = _pointTexCoord[_tr.T3];
                                }
                            }
                            break;
                        case natureType.RichSmooth:
                            {
                                RichSmoothTriangle _rst = (RichSmoothTriangle)(object)tri;
                                if (_pointTexCoord[_rst.T1] == -1)
                                {
                                    _pointTexCoord[_rst.T1] = texIndex;
                                    vt1 = texIndex;
                                    _textureCoords.Add(TextureCoords[_rst.T1]);
                                    texIndex++;
                                }
                                else
                                {
                                    vt1 = _pointTexCoord[_rst.T1];
                                }

                                if (_pointTexCoord[_rst.T2] == -1)
                                {
                                    _pointTexCoord[_rst.T2] = texIndex;
                                    vt2 = texIndex;
                                    _textureCoords.Add(TextureCoords[_rst.T2]);
                                    texIndex++;
                                }
                                else
                                {
                                    vt2 = _pointTexCoord[_rst.T2];
                                }

                                if (_pointTexCoord[_rst.T3] == -1)
                                {
                                    _pointTexCoord[_rst.T3] = texIndex;
                                    vt3 = texIndex;
                                    _textureCoords.Add(TextureCoords[_rst.T3]);
                                    texIndex++;
                                }
                                else
                                {
                                    vt3 = _pointTexCoord[_rst.T3];
                                }
                            }
                            break;
                    }

                    AddTriangle(this, v1, v2, v3, _triangles, vt1, vt2, vt3, 0, 0, 0);
                }
                else
                {
                    AddTriangle(this, v1, v2, v3, _triangles);
                }
            }

            Mesh mesh = new Mesh(_vertices2.ToArray(), _triangles);
            if (hasTexCoords)
            {
                mesh.TextureCoords = _textureCoords.ToArray();
            }

            return mesh;
        }

        /// <summary>
        /// Splits with splitDisjoint set, so each side is also broken into connected pieces.
        /// </summary>
        public booleanFailureType SplitBy(Plane plane, out Mesh[] splits)
        {
            return SplitBy(plane, true, out splits);
        }

        /// <summary>
        /// Cuts a clone of this mesh along plane and returns the pieces on each side. The clone is
        /// first subdivided by the plane; if SubdivideBy reports NotIntersecting, splits is empty.
        /// Each triangle then goes to a side by the signed distance of its centroid: negative to
        /// the first mesh, zero or positive to the second. Vertices are renumbered per side, so a
        /// vertex used by both sides is copied into each.
        /// </summary>
        public booleanFailureType SplitBy(Plane plane, bool splitDisjoint, out Mesh[] splits)
        {
            List<Mesh> splitList = new List<Mesh>();
            Mesh mesh = (Mesh)Clone();

            if (mesh.SubdivideBy(plane) == booleanFailureType.NotIntersecting)
            {
                splits = new Mesh[0];
                return booleanFailureType.NotIntersecting;
            }

            int i;
            int count = mesh._vertices.Length;
            Point3D[] corners;
            List<Point3D> vertices1 = new List<Point3D>(mesh._vertices.Length / 2);
            List<IndexTriangle> triangles1 = new List<IndexTriangle>(mesh.TriangleIndices.Length / 2);
            List<Point3D> vertices2 = new List<Point3D>(mesh._vertices.Length / 2);
            List<IndexTriangle> triangles2 = new List<IndexTriangle>(mesh.TriangleIndices.Length / 2);
            int[] pc1 = new int[count];
            int[] pc2 = new int[count];
            for (i = 0; i < count; i++)
            {
                pc1[i] = -1;
                pc2[i] = -1;
            }

            int v1 = 0;
            int v2 = 0;
            foreach (IndexTriangle index in mesh.TriangleIndices)
            {
                corners = new Point3D[]
                {
                    mesh._vertices[index.V1],
                    mesh._vertices[index.V2],
                    mesh._vertices[index.V3]
                };
                // The centroid decides the side, so a triangle touching the plane at an edge or a
                // corner is placed by where its interior lies.
                Point3D facePoint = ComputeCentroid(corners);
                if (plane.DistanceTo(facePoint) < 0.0)
                {
                    AddSplitTriangle(vertices1, triangles1, ref v1, pc1, index, corners);
                }
                else
                {
                    AddSplitTriangle(vertices2, triangles2, ref v2, pc2, index, corners);
                }
            }

            // Texture coordinates are copied whole to each side rather than renumbered.
            bool hasTexCoords = (nature == natureType.RichPlain || nature == natureType.RichSmooth) && TextureCoords != null;

            Mesh mesh1 = new Mesh(vertices1, triangles1);
            if (hasTexCoords)
            {
                mesh1.TextureCoords = new PointF[TextureCoords.Length];
                Array.Copy(TextureCoords, mesh1.TextureCoords, TextureCoords.Length);
            }

            Mesh mesh2 = new Mesh(vertices2, triangles2);
            if (hasTexCoords)
            {
                mesh2.TextureCoords = new PointF[TextureCoords.Length];
                Array.Copy(TextureCoords, mesh2.TextureCoords, TextureCoords.Length);
            }

            if (splitDisjoint)
            {
                if (mesh1.MeshNature != natureType.Plain)
                {
                    splitList.AddRange(mesh1.SplitDisjoint());
                }

                if (mesh2.MeshNature != natureType.Plain)
                {
                    splitList.AddRange(mesh2.SplitDisjoint());
                }
            }
            else
            {
                if (mesh1.MeshNature != natureType.Plain)
                {
                    splitList.Add(mesh1);
                }

                if (mesh2.MeshNature != natureType.Plain)
                {
                    splitList.Add(mesh2);
                }
            }

            foreach (Mesh nextMesh in splitList)
            {
                nextMesh.CopyAttributes(this);
            }

            splits = splitList.ToArray();
            return booleanFailureType.Success;
        }

        /// <summary>
        /// Adds one triangle to one side's mesh data. Corners first seen on this side are cloned
        /// and take the next index from count, which the caller carries across triangles by ref;
        /// map records each original index's side index. corners must hold the points of V1, V2 and
        /// V3 in that order.
        /// </summary>
        private void AddSplitTriangle(List<Point3D> vertices, List<IndexTriangle> triangles, ref int count, int[] map, IndexTriangle triangle, Point3D[] corners)
        {
            if (map[triangle.V1] < 0)
            {
                Point3D point = (Point3D)corners[0].Clone();
                vertices.Add(point);
                map[triangle.V1] = count;
                count++;
            }

            if (map[triangle.V2] < 0)
            {
                Point3D point = (Point3D)corners[1].Clone();
                vertices.Add(point);
                map[triangle.V2] = count;
                count++;
            }

            if (map[triangle.V3] < 0)
            {
                Point3D point = (Point3D)corners[2].Clone();
                vertices.Add(point);
                map[triangle.V3] = count;
                count++;
            }

            AddTriangle(this, map[triangle.V1], map[triangle.V2], map[triangle.V3], triangles, triangle);
        }

        /// <summary>
        /// Averages the three corners. Example: (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
        /// </summary>
        private static Point3D ComputeCentroid(Point3D[] corners)
        {
            return new Point3D
            {
                X = (corners[0].X + corners[1].X + corners[2].X) / 3.0,
                Y = (corners[0].Y + corners[1].Y + corners[2].Y) / 3.0,
                Z = (corners[0].Z + corners[1].Z + corners[2].Z) / 3.0
            };
        }

        #endregion
    }
}
