/*
 * Extends Mesh with topology edits on its vertex array opa, its triangle array _triangles and its
 * normal array _normals. Edge adjacency comes from GetEdgesWithoutDuplicates, which builds one
 * chain per vertex. Each SharedEdge record in a chain holds the higher vertex of the edge (V2) and
 * the triangles on it (Mum and Dad), and SplitDisjoint, FixNormals and SubdivideBy all walk these
 * chains. SplitBy cuts a clone with SubdivideBy, which inserts a vertex on each edge whose ends
 * lie on opposite sides of the plane and splits the triangles on that edge. SplitBy then assigns
 * each triangle to a side by its centroid, remaps each side into its own mesh and can pass each
 * part through SplitDisjoint. FixNormals floods from triangle 0 and flips neighbours whose winding
 * disagrees, the edge search helpers binary-search a sorted EdgeKey list, IsValid tests planarity,
 * and the last members compile and draw graphics data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Mesh entity.
    /// </summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
    {
        #region Edge search

        /// <summary>
        /// Finds the range of keys around the given position that share the same start index.
        /// </summary>
        /// <param name="keys">Sorted edge keys.</param>
        /// <param name="index">Start index to match.</param>
        /// <param name="position">Position to start from.</param>
        /// <param name="first">First position of the range.</param>
        /// <param name="end">Position after the last one of the range.</param>
        private static void GetIndexRange(List<EdgeKey> keys, int index, int position, out int first, out int end)
        {
            // Scans backward and then forward from position while keys share the given Index;
            // sorting by Index keeps equal starts contiguous. Example: Index values 1,3,3,3,5 with
            // index 3 and position 2 give first 1 and end 4. If keys[position] has another Index,
            // first ends as position+1 and end as position, an empty range.
            var k = position;
            // The k >= 0 test comes first so the scan stops before reading keys[-1].
            while (k >= 0 && keys[k].Index == index)
                k--;
            first = k + 1;

            k = position;
            // The k < keys.Count test comes first so the scan stops at the list end without
            // indexing past it.
            while (k < keys.Count && keys[k].Index == index)
                k++;
            end = k;
        }

        /// <summary>
        /// Appends the link unless it has the same point as the last one.
        /// </summary>
        private static void AddIfDifferent(LinkedList<EdgeLink> links, EdgeLink link)
        {
            // Last is read, so links must already hold at least one element; only a repeat of the
            // immediately preceding point is skipped, while an equal point further back is still
            // appended.
            if (links.Last.Value.Point != link.Point)
                links.AddLast(link);
        }

        /// <summary>
        /// Appends the point unless it is the last one.
        /// </summary>
        private static void AddIfDifferent(LinkedList<Point3D> points, Point3D point)
        {
            // Same rule as the link overload: points must be non-empty, and only consecutive
            // repeats are dropped.
            if (points.Last.Value != point)
                points.AddLast(point);
        }

        /// <summary>
        /// Finds the edge of the given triangle that follows the given edge.
        /// </summary>
        /// <param name="edge">Current edge.</param>
        /// <param name="triangleIndex">Triangle index.</param>
        /// <param name="keys">Sorted edge keys.</param>
        /// <param name="comparer">Comparer used to sort the keys.</param>
        /// <param name="triangles">Triangle list.</param>
        /// <param name="points">Vertex list.</param>
        /// <returns>The position of the next edge, or a negative number if not found.</returns>
        private static int FindNextEdge(EdgeKey edge, int triangleIndex, List<EdgeKey> keys, IComparer<EdgeKey> comparer, IList<IndexTriangle> triangles, IList<Point3D> points)
        {
            // Keys name an edge by its lower vertex (Index) and its end vertex, so the triangle's
            // vertices are taken in ascending order to build candidate keys in that same form.
            List<int> sorted = SortedTriangleVertices(triangles[triangleIndex]);
            var firstKey = new EdgeKey();
            var secondKey = new EdgeKey();

            // When the current edge starts at the smallest vertex, the candidates are the other
            // edge from that vertex and the edge joining the two larger ones; otherwise both
            // candidates start at the smallest vertex. Example: triangle 3,8,5 sorts to 3,5,8;
            // edge 3-5 gives candidates 3-8 and 5-8, and edge 5-8 gives 3-5 and 3-8.
            if (edge.Index == sorted[0])
            {
                firstKey.Index = edge.Index;
                if (sorted[1] != edge.GetEndVertex())
                    firstKey.SetEndVertex(sorted[1]);
                else
                    firstKey.SetEndVertex(sorted[2]);

                secondKey.Index = sorted[1];
                secondKey.SetEndVertex(sorted[2]);
            }
            else
            {
                firstKey.Index = sorted[0];
                firstKey.SetEndVertex(edge.Index);

                secondKey.Index = sorted[0];
                secondKey.SetEndVertex(edge.GetEndVertex());
            }

            // A flagged first candidate counts as not found, so the search falls back to the
            // second candidate alone.
            var found = keys.BinarySearch(firstKey, comparer);
            if (found >= 0 && keys[found].IsFlagged)
                found = -1;

            if (found < 0)
            {
                found = keys.BinarySearch(secondKey, comparer);
            }
            else
            {
                // With both candidates present, the second is returned only when it is unflagged
                // and the point of the current edge coincides with the point of the first
                // candidate. Whenever the second is unflagged it gets flagged here, whichever one
                // is returned, so later calls treat it as used.
                var other = keys.BinarySearch(secondKey, comparer);
                if (other >= 0)
                {
                    if (keys[other].IsFlagged)
                        return found;

                    keys[other].IsFlagged = true;

                    if (AreCoincident(GetPointOf(edge, points), GetPointOf(keys[found], points)))
                        return other;
                }
            }

            // A negative value is what List.BinarySearch gives when the key is absent (the
            // complement of the insertion point), and callers read it as not found.
            return found;
        }

        private static bool AreCoincident(Point3D p1, Point3D p2)
        {
            // Uses the Euclidean distance against a fixed absolute 1e-12, independent of the
            // model's size.
            return Vector3D.Subtract(p1, p2).Length < 1e-12;
        }

        /// <summary>
        /// Looks for two edges of the given triangle among the sorted keys.
        /// </summary>
        /// <param name="triangle">Triangle to examine.</param>
        /// <param name="keys">Sorted edge keys.</param>
        /// <param name="comparer">Comparer used to sort the keys.</param>
        /// <param name="firstKey">Key reused for the first search.</param>
        /// <param name="secondKey">Key reused for the second search.</param>
        /// <param name="sorted">List reused for the sorted vertex indices.</param>
        /// <param name="firstFound">Position of the first edge found.</param>
        /// <param name="secondFound">Position of the second edge found.</param>
        private void FindTriangleEdges(IndexTriangle triangle, List<EdgeKey> keys, EdgeKeyComparer comparer, EdgeKey firstKey, EdgeKey secondKey, List<int> sorted, out int firstFound, out int secondFound)
        {
            // Writes into the caller's list and key objects instead of creating new ones per call;
            // ascending order makes each key start at its lower vertex, matching how keys is
            // sorted.
            sorted.Clear();
            sorted.Add(triangle.V1);
            sorted.Add(triangle.V2);
            sorted.Add(triangle.V3);
            sorted.Sort();

            var v1 = sorted[0];
            var v2 = sorted[1];
            var v3 = sorted[2];

            firstKey.Index = v1;
            firstKey.SetEndVertex(v2);
            // Tries v1-v2 first, pairing it with v1-v3 or else v2-v3; otherwise tries v1-v3 and
            // pairs it only with v2-v3. When neither v1-v2 nor v1-v3 is present, firstFound stays
            // negative and secondFound is -1, whether or not v2-v3 exists.
            firstFound = keys.BinarySearch(firstKey, comparer);
            secondFound = -1;

            if (firstFound >= 0)
            {
                secondKey.Index = v1;
                secondKey.SetEndVertex(v3);
                secondFound = keys.BinarySearch(secondKey, comparer);

                if (secondFound < 0)
                {
                    secondKey.Index = v2;
                    secondKey.SetEndVertex(v3);
                    secondFound = keys.BinarySearch(secondKey, comparer);
                }
            }
            else
            {
                firstKey.Index = v1;
                firstKey.SetEndVertex(v3);
                firstFound = keys.BinarySearch(firstKey, comparer);

                if (firstFound >= 0)
                {
                    secondKey.Index = v2;
                    secondKey.SetEndVertex(v3);
                    secondFound = keys.BinarySearch(secondKey, comparer);
                }
            }
        }

        #endregion Edge search

        #region SplitDisjoint

        /// <summary>
        /// Takes a <b>connected</b> mesh and breaks it into an array of <b>disjoint</b> meshes by analyzing face index information.
        /// </summary>
        /// <returns>Array of disjoint meshes.</returns>
        public Mesh[] SplitDisjoint()
        {
            List<Mesh> splits = new List<Mesh>();

            LinkedList<SharedEdge>[] edgesArray;
            // edgesArray has one chain per vertex; the triangles named in the chains of a
            // triangle's three vertices are taken as its neighbours.
            devDept.Geometry.Utility.GetEdgesWithoutDuplicates(_triangles, Vertices.Length, out edgesArray);

            //Disassemble mesh; holding is useful for containing triangles until later when their respective meshes are created
            var files = new bool[Triangles.Length];
            // files marks each triangle already put into a component and is set when a triangle is
            // queued, so none is queued twice; i is the seed triangle of the component gathered in
            // each pass of the do loop.
            var i = 0;
            do
            {
                var holding = new List<IndexTriangle>(Triangles.Length);
                var queue = new List<IndexTriangle>(Triangles.Length);
                var firstTriangle = Triangles[i];
                if (files[i] == false)
                {
                    queue.Add(firstTriangle);
                    files[i] = true;
                    // j is raised and lowered in the same step, so it stays 0: each pass takes the
                    // head of queue, appends its unmarked neighbours and removes the head, and the
                    // loop ends when queue is empty, a breadth-first flood over the component.
                    for (var j = 0; j < queue.Count; j++, j--)
                    {
                        //Connect to all connecting triangles within proximity
                        var check = queue[j];
                        var e1 = edgesArray[check.V1];
                        var e2 = edgesArray[check.V2];
                        var e3 = edgesArray[check.V3];
                        holding.Add(check);
                        // Neighbours come from all three vertex chains, so a triangle touching
                        // check only at a vertex can be gathered too when that vertex's chain
                        // names it.
                        foreach (int neighbor in connectIterator(new[] {e1, e2, e3}, files))
                        {
                            queue.Add(Triangles[neighbor]);
                            files[neighbor] = true;
                        }
                        queue.RemoveAt(j);
                    }                    
                }
                //Create mesh
                {
                    // holding now lists the component's triangles in visiting order; meshConstruct
                    // gives them their own compacted vertex list.
                    var newMesh = meshConstruct(holding);
                    newMesh.CopyAttributes(this);
                    splits.Add(newMesh);
                    holding.Clear();

                    // Picks the lowest unassigned triangle as the next seed; when every entry is
                    // true, i becomes Triangles.Length and the do loop ends. Example: files true,
                    // true, false gives i = 2.
                    for (var u = 0; u < files.Length; u++)
                    {
                        if (files[u] == false)
                        {
                            i = u;
                            break;
                        }

                        if (u == files.Length - 1)
                            i = Triangles.Length;
                    }
                }
                
            } while (i < Triangles.Length);

            return splits.ToArray();

        }

        /// <summary>
        /// Iterate through the list of LinkedLists that contains the connected triangles of the mesh.
        /// </summary>
        /// <param name="edges">Edges information.</param>
        /// <param name="noMark">Triangles to be ignored.</param>
        private IEnumerable connectIterator(LinkedList<SharedEdge>[] edges, bool[] noMark)
        {
            // The HashSet drops duplicates, since one triangle can sit on several edges of the
            // three chains. Triangles already marked in noMark are skipped, and Dad is only read
            // when it is above zero.
            var added = new HashSet<int>();
            foreach (var t in edges)
            {
                for (var node = t.First; node != null; node = node.Next)
                {
                    if (noMark[node.Value.Mum] == false)
                        added.Add(node.Value.Mum);

                    if (node.Value.Dad > 0 && noMark[node.Value.Dad] == false)
                        added.Add(node.Value.Dad);
                }
            }
            // The set is filled completely before it is returned, so marks the caller sets while
            // iterating do not change what it yields; the caller's foreach reads each entry as
            // int.
            return added;
        }

        /// <summary>
        /// Returns a meshes created from triangles with no repeats.
        /// </summary>
        /// <param name="triangles">Triangles to contain in the new mesh.</param>
        private Mesh meshConstruct(List<IndexTriangle> triangles)
        {
            // usedList maps an old vertex index to its index in vert, or -1 while unseen; each old
            // vertex is cloned once at first use, so new indices follow first-use order. Example:
            // triangles 5,7,9 and 7,9,12 become 0,1,2 and 1,2,3, with vert holding copies of
            // vertices 5, 7, 9 and 12.
            var lastUsed = 0;
            var length = Vertices.Length;
            int[] usedList;
            List<Point3D> vert;
            List<IndexTriangle> trig = new List<IndexTriangle>(Triangles.Length / 2);
            vert = new List<Point3D>(length / 2);
            usedList = new int[length];
            for (var i = 0; i < usedList.Length; i++)
                usedList[i] = -1;

            // Texture indices are remapped the same way only for the two rich natures and only
            // when TextureCoords exists; otherwise texList stays empty and triangles are added
            // without texture indices.
            var richPlain = ((_meshNature == natureType.RichPlain || _meshNature == natureType.RichSmooth) && TextureCoords != null);
            var lastTexUsed = 0;
            List<PointF> texCoords = new List<PointF>();
            var texList = new int[0];
            if (richPlain)
            {
                var texNumber = TextureCoords.Length;
                texCoords = new List<PointF>(texNumber / 2);
                texList = new int[texNumber];
                for (var i = 0; i < texList.Length; i++)
                    texList[i] = -1;
            }

            foreach (var t in triangles)
            {

                int index1;
                int index2;
                int index3;
                if (usedList[t.V1] == -1)
                {
                    usedList[t.V1] = lastUsed;
                    index1 = lastUsed;
                    vert.Add((Point3D)((Point3D)(Vertices[t.V1])).Clone());
                    lastUsed++;
                }
                else
                {
                    index1 = usedList[t.V1];
                }

                if (usedList[t.V2] == -1)
                {
                    usedList[t.V2] = lastUsed;
                    index2 = lastUsed;
                    vert.Add((Point3D)((Point3D)(Vertices[t.V2])).Clone());
                    lastUsed++;
                }
                else
                {
                    index2 = usedList[t.V2];
                }

                if (usedList[t.V3] == -1)
                {
                    usedList[t.V3] = lastUsed;
                    index3 = lastUsed;
                    vert.Add((Point3D)((Point3D)(Vertices[t.V3])).Clone());
                    lastUsed++;
                }
                else
                {
                    index3 = usedList[t.V3];
                }

                if (richPlain)
                {
                    var texI1 = 0;
                    var texI2 = 0;
                    var texI3 = 0;
                    switch (_meshNature)
                    {
                        case natureType.RichPlain:
                            // T1 to T3 index TextureCoords; texList maps each to its position in
                            // texCoords, appending a coordinate the first time this component uses
                            // it.
                            var teRichPlain = (RichTriangle)t;
                            if (texList[teRichPlain.T1] == -1)
                            {
                                texList[teRichPlain.T1] = lastTexUsed;
                                texI1 = lastTexUsed;
                                texCoords.Add(TextureCoords[teRichPlain.T1]);
                                lastTexUsed++;
                            }
                            else
                            {
                                texI1 = texList[teRichPlain.T1];
                            }

                            if (texList[teRichPlain.T2] == -1)
                            {
                                texList[teRichPlain.T2] = lastTexUsed;
                                texI2 = lastTexUsed;
                                texCoords.Add(TextureCoords[teRichPlain.T2]);
                                lastTexUsed++;
                            }
                            else
                            {
                                texI2 = texList[teRichPlain.T2];
                            }

                            if (texList[teRichPlain.T3] == -1)
                            {
                                texList[teRichPlain.T3] = lastTexUsed;
                                texI3 = lastTexUsed;
                                texCoords.Add(TextureCoords[teRichPlain.T3]);
                                lastTexUsed++;
                            }
                            else
                            {
                                texI3 = texList[teRichPlain.T3];
                            }
                            break;

                        case natureType.RichSmooth:
                            // Same remapping as the RichPlain case, read through the
                            // RichSmoothTriangle cast.
                            var teRichSmooth = (RichSmoothTriangle)t;
                            if (texList[teRichSmooth.T1] == -1)
                            {
                                texList[teRichSmooth.T1] = lastTexUsed;
                                texI1 = lastTexUsed;
                                texCoords.Add(TextureCoords[teRichSmooth.T1]);
                                lastTexUsed++;
                            }
                            else
                            {
                                texI1 = texList[teRichSmooth.T1];
                            }

                            if (texList[teRichSmooth.T2] == -1)
                            {
                                texList[teRichSmooth.T2] = lastTexUsed;
                                texI2 = lastTexUsed;
                                texCoords.Add(TextureCoords[teRichSmooth.T2]);
                                lastTexUsed++;
                            }
                            else
                            {
                                texI2 = texList[teRichSmooth.T2];
                            }

                            if (texList[teRichSmooth.T3] == -1)
                            {
                                texList[teRichSmooth.T3] = lastTexUsed;
                                texI3 = lastTexUsed;
                                texCoords.Add(TextureCoords[teRichSmooth.T3]);
                                lastTexUsed++;
                            }
                            else
                            {
                                texI3 = texList[teRichSmooth.T3];
                            }
                            break;
                    }

                    // AddTriangle receives the remapped vertex and texture indices together with
                    // trig, the list that becomes the new mesh's triangles.
                    AddTriangle(this, index1, index2, index3, trig, texI1, texI2, texI3, 0, 0, 0);
                }
                else
                {
                    AddTriangle(this, index1, index2, index3, trig);
                }
            }

            // The new Mesh holds only the component's vertices and triangles; texture coordinates
            // are attached afterwards only when they were remapped.
            var holdMesh = new Mesh(vert.ToArray(), trig);
            if (richPlain)
                holdMesh.TextureCoords = texCoords.ToArray();

            return holdMesh;
        }
        #endregion SplitDisjoint

        #region FixNormals
        /// <summary>
        /// Fixes situations of Mesh invalidity by flipping normals of mal-oriented triangles.
        /// </summary>
        /// <returns>Number of triangles swapped.</returns>
        public int FixNormals()
        {
            // iteration indexes the current triangle's three edges, and swapCount counts every
            // neighbour flipped.
            var iteration = 0;
            var swapCount = 0;
            IndexTriangle check;

            LinkedListNode<SharedEdge>[] triangleConnection;
            LinkedList<SharedEdge>[] edgesArray;
            // Chains are built over opa.Length vertices and read by connectionFinder for each side
            // of each visited triangle.
            devDept.Geometry.Utility.GetEdgesWithoutDuplicates(_triangles, opa.Length, out edgesArray);

            var noMark = new bool[_triangles.Length];
            var included = new Stack<int>();
            // Triangle 0 is the seed, so its winding is the one the connected part is made to
            // follow; triangles not reachable from it are not visited.
            included.Push(0);
            do
            {
                var indexNum = included.Pop();
                check = _triangles[indexNum];
                noMark[indexNum] = true;
                //Fill in connections info
                triangleConnection = new LinkedListNode<SharedEdge>[3];
                // The three sides are taken as V1-V2, V2-V3 and V3-V1, the triangle's own winding,
                // and each gets the record of the triangles sharing it.
                triangleConnection[0] = connectionFinder(edgesArray, check.V1, check.V2);
                triangleConnection[1] = connectionFinder(edgesArray, check.V2, check.V3);
                triangleConnection[2] = connectionFinder(edgesArray, check.V3, check.V1);


                //cycle through all the edges
                for (iteration = 0; iteration < 3; iteration++)
                {
                    // A null connection means no record was found for that side, so nothing is
                    // examined there.
                    if (triangleConnection[iteration] != null)
                    {
                        int v1 = 0, v2 = 0;
                        if (iteration == 0) // Edge V1, V2
                        {
                            v1 = check.V1;
                            v2 = check.V2;
                        }
                        if (iteration == 1) // Edge V2, V3
                        {
                            v1 = check.V2;
                            v2 = check.V3;
                        }
                        if (iteration == 2) // Edge V3, V1
                        {
                            v1 = check.V3;
                            v2 = check.V1;
                        }

                        // Mum and Dad are the two triangles on this edge; the current triangle is
                        // one of them and is already marked, so only the other is examined.
                        if (noMark[triangleConnection[iteration].Value.Mum] == false)
                        {
                            var adjacent = _triangles[triangleConnection[iteration].Value.Mum];

                            // Is the edge in the same direction?
                            int v1Adjacent, v2Adjacent;
                            // getTriangleEdgeInDirection gives the shared edge as the neighbour
                            // traverses it. Consistently wound neighbours run a shared edge in
                            // opposite directions, so a match with (v1, v2) means the neighbour is
                            // reversed and swapping V2 and V3 turns it. IndexTriangle is used as a
                            // class here, so the swap changes the triangle held in _triangles.
                            getTriangleEdgeInDirection(v1, v2, adjacent, out v1Adjacent, out v2Adjacent);
                            if (v1 == v1Adjacent && v2 == v2Adjacent)
                            {
                                var temp = adjacent.V3;
                                adjacent.V3 = adjacent.V2;
                                adjacent.V2 = temp;
                                swapCount++;
                            }

                            // Marking at push time keeps a triangle from being pushed or flipped
                            // twice; it is still examined for its own neighbours once popped.
                            noMark[triangleConnection[iteration].Value.Mum] = true;
                            included.Push(triangleConnection[iteration].Value.Mum);
                        }

                        // Dad is examined only when it is above zero, with the same direction test
                        // and flip as Mum.
                        if (triangleConnection[iteration].Value.Dad > 0 &&
                            noMark[triangleConnection[iteration].Value.Dad] == false)
                        {
                            var adjacent = _triangles[triangleConnection[iteration].Value.Dad];

                            // Is the edge in the same direction?
                            int v1Adjacent, v2Adjacent;
                            getTriangleEdgeInDirection(v1, v2, adjacent, out v1Adjacent, out v2Adjacent);
                            if (v1 == v1Adjacent && v2 == v2Adjacent)
                            {
                                var temp = adjacent.V3;
                                adjacent.V3 = adjacent.V2;
                                adjacent.V2 = temp;
                                swapCount++;
                            }

                            noMark[triangleConnection[iteration].Value.Dad] = true;
                            included.Push(triangleConnection[iteration].Value.Dad);
                        }
                    }
                }
            } while (included.Count > 0);

            // Stored normals no longer match the flipped windings, so they are discarded and a
            // full regeneration with compile is requested.
            _normals = null;
            RegenMode = regenType.RegenAndCompile;

            return swapCount;
        }

        /// <summary>
        /// Utility to normalize triangle edge directions to match common direction.
        /// </summary>
        /// <param name="v1">First vertex.</param>
        /// <param name="v2">Second vertex.</param>
        /// <param name="normal">Normal triangle</param>
        /// <param name="v1Norm">First normal vertex.</param>
        /// <param name="v2Norm">Second normal vertex.</param>
        private static void getTriangleEdgeInDirection(int v1, int v2, IndexTriangle normal, out int v1Norm, out int v2Norm)
        {
            // Returns the triangle's own directed edge joining v1 and v2: V1-V2 when V1 and V2 are
            // its ends, V3-V1 when V1 is an end but V2 is not, and V2-V3 when V1 is not an end.
            // Example: triangle 4,7,9 with edge 7,4 gives 4,7, the opposite direction, so the
            // caller leaves that triangle as it is.
            if (v1 == normal.V1 || v2 == normal.V1)
            {
                if (v1 == normal.V2 || v2 == normal.V2 && normal.V1 != normal.V2)
                {
                    v1Norm = normal.V1;
                    v2Norm = normal.V2;
                }
                else
                {
                    v1Norm = normal.V3;
                    v2Norm = normal.V1;
                }
            }
            else
            {
                v1Norm = normal.V2;
                v2Norm = normal.V3;
            }
        }

        /// <summary>
        /// Finds needed edge connection to use.
        /// </summary>
        /// <param name="edges">Array of LinkedLists containing triangle edges.</param>
        /// <param name="index1">First triangle index.</param>
        /// <param name="index2">Second triangle index.</param>
        private static LinkedListNode<SharedEdge> connectionFinder(LinkedList<SharedEdge>[] edges, int index1, int index2)
        {
            // Chains are stored on the lower vertex with V2 holding the higher one, so the pair is
            // ordered first. Example: 9,4 becomes 4,9 and the chain at 4 is walked until V2 is 9.
            // An empty chain gives null.
            if (index1 > index2)
            {
                var hold = index1;
                index1 = index2;
                index2 = hold;
            }
            if (edges[index1].Count > 0)
            {
                var node = edges[index1].First;
                while (node.Value.V2 != index2)
                    node = node.Next;
                return node;
            }
            return null;
        }
        #endregion FixNormals

        #region SplitBy

        public booleanFailureType SplitBy(Plane plane, out Mesh[] splits)
        {
            // Passes true, so each side is further broken into its connected components.
            return SplitBy(plane, true, out splits);
        }

        /// <summary>
        /// Splits the mesh by the specified Plane.
        /// </summary>
        /// <param name="plane">Plane used to cut.</param>
        /// <param name="splitDisjoint">If true, each part is further split into disjoint meshes.</param>
        /// <param name="splits">Result of the operation.</param>
        /// <returns>Boolean operation result.</returns>
        public booleanFailureType SplitBy(Plane plane, bool splitDisjoint, out Mesh[] splits)
        {
            var splitList = new List<Mesh>();

			// The cut is made on a clone, so this mesh keeps its data; when SubdivideBy reports
			// anything but Success, no parts are returned and NotIntersecting is given.
			var whole = (Mesh)Clone();
		    if (whole.SubdivideBy(plane) != booleanFailureType.Success)
		    {
		        splits = new Mesh[0];
		        return booleanFailureType.NotIntersecting;
		    }

            var vertices1 = new List<Point3D>(whole.opa.Length / 2);
            var triangles1 = new List<IndexTriangle>(whole._triangles.Length / 2);

            var vertices2 = new List<Point3D>(whole.opa.Length / 2);
            var triangles2 = new List<IndexTriangle>(whole._triangles.Length / 2);
            
            // newIndex1 and newIndex2 map each vertex of the subdivided clone to its index in part
            // 1 or part 2, or -1 while unused; a vertex used by triangles on both sides gets a
            // separate copy in each part.
            var numVertices = whole.opa.Length;
            var newIndex1 = new int[numVertices];
            var newIndex2 = new int[numVertices];
            
            for (var i = 0; i < numVertices; i++)
            {
                newIndex1[i] = -1;
                newIndex2[i] = -1;
            }

            var vertex1Count = 0;
            var vertex2Count = 0;
            foreach (var t in whole._triangles)
            {
                var triangle = new[]
                                   {
                                       whole.opa[t.V1],
                                       whole.opa[t.V2],
                                       whole.opa[t.V3]
                                   };

                var center = getCentroidPoint(triangle);

                // The centroid's signed distance picks the side: negative goes to part 1, zero or
                // positive to part 2. Example: vertices at distances -1, -1 and 0 give a centroid
                // distance of -2/3, so the triangle goes to part 1.
                if (plane.DistanceTo(center) < 0)
                {
                    addTriangle(
                        vertices1, triangles1, 
                        ref vertex1Count, newIndex1,
                        t, triangle);
                }
                else
                {
                    addTriangle(
                        vertices2, triangles2,
                        ref vertex2Count, newIndex2,
                        t, triangle);
                }
            }

			// Texture coordinates are not remapped per side; each part receives a full copy of the
			// array along with the material name.
			var richPlain = ((_meshNature == natureType.RichPlain || _meshNature == natureType.RichSmooth) && TextureCoords != null);

            var part1 = new Mesh(vertices1, triangles1);
            if (richPlain)
            {
                part1.MaterialName = this.MaterialName;
                part1.TextureCoords = new PointF[this.TextureCoords.Length];
                Array.Copy(this.TextureCoords, part1.TextureCoords, this.TextureCoords.Length);
            }
            
            var part2 = new Mesh(vertices2, triangles2);
            if (richPlain)
            {
                part2.MaterialName = this.MaterialName;
                part2.TextureCoords = new PointF[this.TextureCoords.Length];
                Array.Copy(this.TextureCoords, part2.TextureCoords, this.TextureCoords.Length);
            }

            part1.CopyAttributes(this);
            part2.CopyAttributes(this);

            // Parts whose MeshNature is None are left out of the result, whichever way
            // splitDisjoint is set.
            if (splitDisjoint)
            {
                if (part1.MeshNature != natureType.None)
                    splitList.AddRange(part1.SplitDisjoint());

                if (part2.MeshNature != natureType.None)
                    splitList.AddRange(part2.SplitDisjoint());
            }
            else
            {
                if (part1.MeshNature != natureType.None)
                    splitList.Add(part1);

                if (part2.MeshNature != natureType.None)
                    splitList.Add(part2);
            }

            splits = splitList.ToArray();
            return booleanFailureType.Success;
        }

        private void addTriangle(List<Point3D> vertices, List<IndexTriangle> triangles, ref int vertexCount, int[] newIndex, IndexTriangle t, Point3D[] triangle)
        {
            // Clones each vertex into this side's list the first time the side uses it and records
            // its new index, so vertexCount stays equal to vertices.Count. Example: with part 1
            // empty, triangle 10,11,12 becomes 0,1,2 and a later triangle 11,12,13 becomes 1,2,3.
            if (newIndex[t.V1] < 0)
            {
                var p = (Point3D) ((Point3D) triangle[0]).Clone();
                vertices.Add(p);
                newIndex[t.V1] = vertexCount++;
            }

            if (newIndex[t.V2] < 0)
            {
                var p = (Point3D) ((Point3D)triangle[1]).Clone();
                vertices.Add(p);
                newIndex[t.V2] = vertexCount++;
            }


            if (newIndex[t.V3] < 0)
            {
                var p = (Point3D)((Point3D)triangle[2]).Clone();
                vertices.Add(p);
                newIndex[t.V3] = vertexCount++;
            }

            // The source triangle t is handed to AddTriangle together with the remapped indices.
            AddTriangle(this, newIndex[t.V1], newIndex[t.V2], newIndex[t.V3], triangles, t); 
        }

        private static Point3D getCentroidPoint(Point3D[] triangle)
        {
            // The arithmetic mean of the three corners, used only to pick the side.
            var center = new Point3D();
            center.X = (triangle[0].X + triangle[1].X + triangle[2].X) / 3;
            center.Y = (triangle[0].Y + triangle[1].Y + triangle[2].Y) / 3;
            center.Z = (triangle[0].Z + triangle[1].Z + triangle[2].Z) / 3;
            return center;
        }
        #endregion SplitBy

        #region SubdivideBy
        /// <summary>
        /// Subdivide a Mesh entity by the given Plane.
        /// </summary>
        /// <param name="plane">Plane to use to split the mesh.</param>
        /// <returns>Operation result.</returns>        
        public booleanFailureType SubdivideBy(Plane plane)
        {
            // numEdges starts at the existing edge count and grows by each SubdivideEdge return,
            // so GetUniqueEdges later receives the total. list copies the chain array so chains
            // for new vertices can be appended, while the existing chains are the same objects
            // edgesArray holds.
            var numEdges = devDept.Geometry.Utility.GetEdgesWithoutDuplicates(_triangles, opa.Length, out var edgesArray);
            var list = new List<LinkedList<SharedEdge>>(edgesArray);

            var num = edgesArray.Length;
            // dir holds, per existing vertex, -1 or +1 for its side of the plane, or 0 when its
            // distance counts as zero within tol.
            var dir = new short[opa.Length];

            // BoundingBox might be uninitialized.
            if (BoxMin == null || BoxMax == null)
                Regen(0.1);

            var tol = BoxSize.Diagonal;
            // Vertex, triangle and normal lists start as copies of the current arrays and grow
            // during the cut; the arrays are replaced only at the end.
            var verticesList = new List<Point3D>(opa);
            var triList = new List<IndexTriangle>(_triangles);
            var normalList = new List<Vector3D>(_normals);

            // Direction of each vertex.
            var onPlane = false;
            for (var i = 0; i < opa.Length; i++)
            {
                var d = plane.DistanceTo(opa[i]);
                if (devDept.Geometry.Utility.AreEqual(d, 0, tol))
                {
                    dir[i] = 0;
                    onPlane = true;
                }
                else
                {
                    dir[i] = (short)Math.Sign(d);
                }
            }

            // A vertex lying on the plane counts as an intersection.
            var splitResult = booleanFailureType.NotIntersecting;
            // A vertex on the plane alone makes the result Success, even if no edge is cut.
            if (onPlane)
                splitResult = booleanFailureType.Success;

            // Only the num chains of the existing vertices are scanned, and vertices on the plane
            // never start a cut.
            for (var i = 0; i < num; i++)
            {
                if (dir[i] == 0)
                    continue;

                for (var node = edgesArray[i].First; node != null; node = node.Next)
                {
                    // New records are appended with AddLast and point at new vertices, whose
                    // indices are at least dir.Length, so meeting one means the rest of this chain
                    // is new and the scan stops.
                    if (node.Value.V2 >= dir.Length)
                        break;

                    // A product of -1 means the ends lie strictly on opposite sides; 0 (an end on
                    // the plane) or +1 (same side) leaves the edge whole.
                    if (dir[i] * dir[node.Value.V2] == -1) // a negative result means it belongs to to edge with intersection
                        numEdges += SubdivideEdge(_meshNature, plane, i, node.Value, list, verticesList, triList, normalList);
                }
            }

            // Triangles added by the cut also make the result Success.
            if (_triangles.Length != triList.Count)
                splitResult = booleanFailureType.Success;

            // Replacing the arrays and rebuilding the unique edge set from the grown chains
            // commits the cut; UpdateEdges then runs on the new data.
            opa = verticesList.ToArray();
            _triangles = triList.ToArray();
            _normals = normalList.ToArray();
            oph = devDept.Geometry.Utility.GetUniqueEdges(list.ToArray(), numEdges);
            UpdateEdges();

            // opg is cleared and CompileOnly requested so the graphics are rebuilt from the new
            // arrays.
            opg = null;
            RegenMode = regenType.CompileOnly;
            return splitResult;
        }

        // cut each edge at the point of intersection with the plane.
        // one each side of the plane.
        static int SubdivideEdge(natureType texNature, Plane plane, int index, SharedEdge last, List<LinkedList<SharedEdge>> list, List<Point3D> verticesList, List<IndexTriangle> triList, List<Vector3D> normalList)
        {
            // Cuts the edge from vertex index to last.V2 where it meets the plane; when
            // IntersectWith finds no point, nothing changes and 0 is returned.
            var segment = new Segment3D(verticesList[index], verticesList[last.V2]);
            int count = 0;

            // store the new vertex only if there is an intersection.
            Point3D newVertex;
            if (!segment.IntersectWith(plane, out newVertex))
                return count;

            // vertices
            int vIndex = verticesList.Count;
            // vIndex is the highest vertex index so far, so each edge it joins is stored on the
            // other vertex's chain; its own chain starts empty.
            verticesList.Add(newVertex);

            list.Add(new LinkedList<SharedEdge>());

            int nIndex;
            switch (texNature)
            {
                case natureType.RichPlain:
                case natureType.RichSmooth:
                    // For the rich natures no shared normal is made; fixTriangleConnection then
                    // appends a copy of each split triangle's normal.
                    nIndex = -1;
                    break;

                default:

                    // split adjacent normal
                    int n1, n2;
                    // Other natures read the endpoint normal indices from the Mum triangle as a
                    // SmoothTriangle and add a normal interpolated at the new vertex, shared by
                    // both halves of each triangle on the edge.
                    getTriangleSmoothIndex(index, last.V2, (SmoothTriangle)triList[last.Mum], out n1, out n2);

                    nIndex = normalList.Count;
                    normalList.Add(devDept.Geometry.Utility.NormalInterpolation(verticesList[index], normalList[n1], verticesList[last.V2], normalList[n2], verticesList[vIndex]));
                    break;
            }

            // fix current edge
            SharedEdge secondEdge = new SharedEdge();
            // secondEdge is the half from last.V2 to the new vertex; its Mum and Dad become the
            // new triangles split off Mum and Dad.
            secondEdge.V2 = vIndex;
            secondEdge.Mum = fixTriangleConnection(
                                                   index, last.V2, vIndex, last.Mum, list, triList, normalList, nIndex);
            count++;

            // A Dad of -1 marks an edge with a single triangle, which is split only once.
            if (last.Dad != -1)
            {
                secondEdge.Dad = fixTriangleConnection(
                                                       index, last.V2, vIndex, last.Dad, list, triList, normalList, nIndex);
                count++;
            }

            // add info to end of chain
            list[last.V2].AddLast(secondEdge);

            // fix mesh
            last.V2 = vIndex;
            // The shortened record now spans index to the new vertex and keeps its Mum and Dad,
            // which after the split hold that half. The return counts one new inner edge per split
            // triangle plus the new half: 3 for an edge with two triangles, 2 for an edge with
            // one.
            count++;

            return count;
        }

        static int fixTriangleConnection(int first, int last, int newVertex, int indexTri, List<LinkedList<SharedEdge>> list, List<IndexTriangle> triList, List<Vector3D> normalList, int nIndex)
        {
            // Splits triangle indexTri at newVertex on edge first-last. The clone is taken, and
            // the third vertex found, before tri changes, because afterwards tri no longer holds
            // last. tri keeps first and newTri keeps last. Example: 2,5,8 cut on edge 2-5 by
            // vertex 20 becomes 2,20,8 plus a new triangle 20,5,8.
            IndexTriangle tri = triList[indexTri];

            IndexTriangle newTri = (IndexTriangle)tri.Clone();

            // third vertex, not the one to be substituted.

            int thirdVertex = tri.GetThirdVertex(first, last);

            // adjacent triangle, the one already divided
            tri.ReplaceVertexIndex(last, newVertex);

            // new triangle connection info
            int newIndex = triList.Count;

            // new triangle
            newTri.ReplaceVertexIndex(first, newVertex);
            // The new triangle goes at the end, at newIndex, which was read as triList.Count just
            // before.
            triList.Add(newTri);

            // With -1 the normal list is indexed per triangle, so appending a copy of the split
            // triangle's normal keeps it aligned with newIndex; otherwise both halves point their
            // newVertex slot at the interpolated normal.
            if (nIndex == -1)
            {
                // duplicate the normal of the split triangle.
                normalList.Add((Vector3D)normalList[indexTri].Clone());
            }
            else
            {
                // smooth normal inheritance.
                replaceNormalIndex(newVertex, nIndex, (SmoothTriangle)tri);
                replaceNormalIndex(newVertex, nIndex, (SmoothTriangle)newTri);
            }

            // adjacent triangle connection info
            int min, max;
            // Edge last-third now borders the new triangle instead of tri, so its record is found
            // by lower and higher vertex and the entry naming indexTri is changed to newIndex.
            devDept.Geometry.Utility.GetMinMax(last, thirdVertex, out min, out max);
            SharedEdge edge = devDept.Geometry.Utility.GetEdge(min, max, list);

            fixMum(edge, indexTri, newIndex);

            // The new inner edge third-newVertex goes on thirdVertex's chain, since newVertex is
            // the higher index, with the two halves as Mum and Dad.
            SharedEdge secondEdge = new SharedEdge();
            secondEdge.V2 = newVertex;
            secondEdge.Mum = indexTri;
            secondEdge.Dad = newIndex;
            list[thirdVertex].AddLast(secondEdge);

            return newIndex;
        }

        static void replaceNormalIndex(int replaced, int index, SmoothTriangle tri)
        {
            // Sets the normal slot of the vertex that was replaced; a vertex that is neither V1
            // nor V2 is taken as V3.
            if (tri.V1 == replaced)
                tri.N1 = index;
            else if (tri.V2 == replaced)
                tri.N2 = index;
            else
                tri.N3 = index;
        }
        
        static void getTriangleSmoothIndex(int first, int last, SmoothTriangle tri, out int n1, out int n2)
        {
            // Returns the normal index of vertex first in n1 and of vertex last in n2; a vertex
            // that is neither V1 nor V2 is read from the V3 slot.
            if (tri.V1 == first)
            {
                n1 = tri.N1;
                if (tri.V2 == last)
                    n2 = tri.N2;
                else
                    n2 = tri.N3;
            }
            else if (tri.V2 == first)
            {
                n1 = tri.N2;
                if (tri.V1 == last)
                    n2 = tri.N1;
                else
                    n2 = tri.N3;
            }
            else
            {
                n1 = tri.N3;
                if (tri.V1 == last)
                    n2 = tri.N1;
                else
                    n2 = tri.N2;
            }
        }

        static void fixMum(SharedEdge first, int index, int replacement)
        {
            // An edge whose Mum is not index has its Dad overwritten, so index must be one of the
            // two triangles on the edge.
            if (first.Mum == index)
                first.Mum = replacement;
            else
                first.Dad = replacement;
        }

        #endregion SubdivideBy

        #region IsValid
        
        /// <summary>
        /// Returns true if the normals of all triangles are parallel or opposite, that is if the mesh is planar.
        /// </summary>
        /// <param name="tolerance">Only angles greater than Tolerance are considered not parallel.</param>
        /// <param name="faceNormal">Face plane if the mesh is planar; otherwise null.</param>
        internal bool IsValid(double tolerance, out Plane faceNormal)
        {
            // Every triangle's unit normal is compared with the first triangle's, not with the
            // previous one, so normals that drift a little per triangle still fail once they stray
            // beyond tolerance of the first.
            Vector3D last=null;
            faceNormal=null;

            for (int i = 0; i < _triangles.Length; i++)
            {
                var newTriangle = new Triangle(Vertices[_triangles[i].V1], Vertices[_triangles[i].V2], Vertices[_triangles[i].V3]);
                newTriangle.Regen(tolerance);

                // Normalising leaves only direction, so AreEqual on the points and AreOpposite
                // compare orientation alone.
                newTriangle.Normal.Normalize();

                if (last == null)
                    last = newTriangle.Normal;
                else
                {
                    if (!Point3D.AreEqual(last.AsPoint, newTriangle.Normal.AsPoint, tolerance) && !Vector3D.AreOpposite(last, newTriangle.Normal, tolerance))
                    {
                        return false;
                    }
                }
            }

            // The plane passes through the first vertex and uses the first triangle's normal.
            faceNormal = new Plane(Vertices[0],last);
            return true;
        }

        #endregion IsValid

        /// <summary>
        /// Initialize graphics data.
        /// </summary>
        protected override void InitGraphicsData()
        {
            // After the base setup, the edge and selection draw data are given this mesh as
            // parent.
            base.InitGraphicsData();
            drawEdgesData.SetParent(this);
            drawSelectedData.SetParent(this);
        }

        /// <summary>
        /// Compiles the graphical information.
        /// </summary>
        public override void Compile(CompileParams data)
        {
            // Triangles and edges are compiled for every nature, selection data only for the four
            // listed natures, and face selection data for each entry of Faces when it is set.
            // RegenMode then becomes NotNeeded, so no rebuild is pending until something sets it
            // again.
            data.RenderContext.Compile(drawData, DrawEntity, null);
            CompileEdges(0, data);

            switch (_meshNature)
            {
                case natureType.PlainMesh:
                case natureType.SmoothMesh:
                case natureType.RichPlain:
                case natureType.RichSmooth:
                    CompileSelected(data);
                    break;
            }

            if (Faces != null)
            {
                for (var i = 0; i < Faces.Count; i++)
                {
                    CompileSelectedFace(data.RenderContext, Faces[i]);
                }
            }
            RegenMode = regenType.NotNeeded;

        }

		/// <summary>
		/// Draws the triangles.
		/// </summary>            
        internal void DrawTriangles(DrawParams data)
        {
            // Draws the buffer that Compile filled through DrawEntity.
            data.RenderContext.Draw(drawData, primitiveType.Triangles);
		}
    }

}
