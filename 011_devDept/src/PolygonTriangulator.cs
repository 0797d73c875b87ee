/*
 * Triangulates a planar polygon with holes by ear clipping on integer grid coordinates, then flips
 * diagonals whose two opposite angles sum to more than pi. Constructors give every boundary point
 * a running index and scale the points to an IntegerGrid. CreateVertexPath then splices each hole
 * into one ring, VertexRing, through a bridge from the hole's rightmost vertex to a chosen outer
 * vertex. _nextVertexIndex counts the index slots the ring uses and sizes every output array.
 * EarClip consumes VertexRing as it cuts, and SaveToFile writes an XML layout that Load reads
 * back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using devDept;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

/// <summary>
/// Triangulator class.
/// </summary>
internal sealed class PolygonTriangulator
{
    /// <summary>
    /// Gets the vertex path.
    /// </summary>
    internal LinkedList<GridVertex> VertexRing;

    /// <summary>
    /// Gets the sorted inner boundary entries.
    /// </summary>
    private KeyedValue[] _innerIndexMatrix;

    /// <summary>
    /// Gets the next vertex index.
    /// </summary>
    private int _nextVertexIndex;

    public PolygonTriangulator(IList<Point2D> outerBoundary, IList<IList<Point2D>> innerBoundaries, bool inParallel)
    {
        if (outerBoundary == null)
            throw new ArgumentException(StringResources.GetString(922898561), StringResources.GetString(922898539));

        // CreateVertexPath leaves the last entry of each boundary out of the ring, so at least
        // four points are needed to give three ring vertices; with three or fewer the constructor
        // throws.
        if (outerBoundary.Count <= 3)
            throw new ArgumentException(StringResources.GetString(922898528), StringResources.GetString(922898485));

        // The flag only adds this direction check; the ring below is built with inParallel false
        // either way, so outer vertices are renumbered by ring position.
        if (inParallel)
            UtilityEx.CheckDir(outerBoundary, innerBoundaries);

        GridVertex[] vertices;
        GridVertex[][] innerVertices;

        CreateAvlVertices(outerBoundary, innerBoundaries, out vertices, out innerVertices);
        CreateAvlPath(vertices, innerVertices, false);
    }

    /// <summary>
    /// Takes coordinates that are already grid values and uses the caller's grid as given, with no
    /// bounding box, no null check and no minimum point count.
    /// </summary>
    internal PolygonTriangulator(List<LongPair> outerBoundary, List<List<LongPair>> innerBoundaries, IntegerGrid intGrid)
    {
        // k runs across the outer boundary and every hole, so no two input points share an index;
        // an outer list of 5 and one hole of 4 get 0..4 and 5..8.
        int k = 0;

        GridVertex[] vertices = new GridVertex[outerBoundary.Count];
        for (int i = 0; i < outerBoundary.Count; i++)
            vertices[i] = new GridVertex(k++, outerBoundary[i].Major, outerBoundary[i].Minor, intGrid);

        GridVertex[][] innerVertices;
        if (innerBoundaries != null && innerBoundaries.Count > 0)
        {
            innerVertices = new GridVertex[innerBoundaries.Count][];

            for (int i = 0; i < innerBoundaries.Count; i++)
            {
                innerVertices[i] = new GridVertex[innerBoundaries[i].Count];

                for (int j = 0; j < innerBoundaries[i].Count; j++)
                    innerVertices[i][j] = new GridVertex(k++, innerBoundaries[i][j].Major, innerBoundaries[i][j].Minor, intGrid);
            }
        }
        else
            innerVertices = null;

        // No CreateIntegerGrid step here, so the grid coordinates set by the GridVertex
        // constructor are the ones the ring uses.
        InitializeTriangulator(vertices, innerVertices, false, intGrid);
    }

    internal PolygonTriangulator(IList<GridVertex> vertices, IList<IList<GridVertex>> innerVertices, bool inParallel)
    {
        // Unlike the public constructors this passes the caller's inParallel on, and the caller's
        // GridVertex objects are changed in place: their grid fields are overwritten, and without
        // inParallel so are their indices.
        CreateAvlPath(vertices, innerVertices, inParallel);
    }

    public PolygonTriangulator(string planarBoundaryFile)
    {
        Point2D[] outerBoundary;
        Point2D[][] innerBoundaries;

        // Load reads the XML layout that SaveToFile writes; the points then take the same path as
        // the first constructor.
        Load(planarBoundaryFile, out outerBoundary, out innerBoundaries);

        GridVertex[] vertices;
        GridVertex[][] innerVertices;

        CreateAvlVertices(outerBoundary, innerBoundaries, out vertices, out innerVertices);
        CreateAvlPath(vertices, innerVertices, false);
    }

    private static void CreateAvlVertices(IList<Point2D> outerPts, IList<IList<Point2D>> innerPts, out GridVertex[] vertices, out GridVertex[][] innerVertices)
    {
        // Outer points are numbered from 0 and hole points continue the count; a null or empty
        // hole list gives a null innerVertices, which later code treats as having no holes.
        int k = 0;

        vertices = new GridVertex[outerPts.Count];
        for (int i = 0; i < outerPts.Count; i++)
            vertices[i] = new GridVertex(k++, outerPts[i]);

        if (innerPts != null && innerPts.Count > 0)
        {
            innerVertices = new GridVertex[innerPts.Count][];

            for (int i = 0; i < innerPts.Count; i++)
            {
                innerVertices[i] = new GridVertex[innerPts[i].Count];

                for (int j = 0; j < innerPts[i].Count; j++)
                    innerVertices[i][j] = new GridVertex(k++, innerPts[i][j]);
            }
        }
        else
            innerVertices = null;
    }

    /// <summary>
    /// Creates a vertex path from the list of vertices provided.
    /// </summary>
    /// <param name="vertices">The external perimeter vertices.</param>
    /// <param name="innerVertices">The internal perimeter vertices.</param>
    private void CreateAvlPath(IList<GridVertex> vertices, IList<IList<GridVertex>> innerVertices, bool inParallel)
    {
        // The grid box comes from the outer vertices only, and that same grid then scales the
        // outer and all hole vertices.
        IntegerGrid intGrid = CreateIntegerGrid(vertices, innerVertices);
        InitializeTriangulator(vertices, innerVertices, inParallel, intGrid);
    }

    private void InitializeTriangulator(IList<GridVertex> vertices, IList<IList<GridVertex>> innerVertices, bool inParallel, IntegerGrid intGrid)
    {
        // For each hole this records its largest-gridX vertex and that vertex's position within
        // the hole, then sorts the records so CreateVertexPath bridges holes from right to left.
        // With no holes _innerIndexMatrix is not created, and CreateVertexPath does not read it.
        if (innerVertices != null && innerVertices.Count > 0)
        {
            _innerIndexMatrix = new KeyedValue[innerVertices.Count];

            for (int i = 0; i < innerVertices.Count; i++)
            {
                GridVertex maxX;
                int ptInMx = GetMaxXIndex(innerVertices[i], out maxX);
                // CreateVertexPath uses Key as the start position within the hole, Count as the
                // hole's position in innerVertices and Payload as the start vertex.
                _innerIndexMatrix[i] = new KeyedValue(ptInMx, i, maxX);
            }

            PointOrderComparer c = new PointOrderComparer();

            // After the in-place sort, position i in _innerIndexMatrix no longer matches hole i;
            // the stored Count keeps the link back to the hole list.
            Array.Sort(_innerIndexMatrix, c);
        }

        VertexRing = CreateVertexPath(vertices, innerVertices, inParallel, intGrid);
    }
    IntegerGrid CreateIntegerGrid(IList<GridVertex> vertices, IList<IList<GridVertex>> innerVertices)
    {
        // Starting min at the largest point and max at the smallest lets the first vertex set
        // both; GetBBox widens them by changing the X and Y of these same Point2D objects.
        Point2D min = Point2D.MaxValue;
        Point2D max = Point2D.MinValue;

        GetBBox(vertices, vertices.Count, min, max);

        IntegerGrid intGrid = new IntegerGrid(524288, min, max);

        ScaleVerticesToIntegerGrid(intGrid, vertices);

        // scale perimeters to integer
        if (innerVertices != null)
            for (int i = 0; i < innerVertices.Count; i++)
                ScaleVerticesToIntegerGrid(intGrid, innerVertices[i]);

        return intGrid;
    }

    /// <summary>
    /// Reads only the first count vertices and only the first two values of each ToArray; min and
    /// max must be preset to extreme values, as CreateIntegerGrid does.
    /// </summary>
    private static void GetBBox(IList<GridVertex> vertices, int count, Point2D min, Point2D max)
    {
        for (int i = 0; i < count; i++)
        {
            double[] vert = vertices[i].ToArray();

            if (vert[0] < min.X)
                min.X = vert[0];

            if (vert[0] > max.X)
                max.X = vert[0];

            if (vert[1] < min.Y)
                min.Y = vert[1];

            if (vert[1] > max.Y)
                max.Y = vert[1];
        }
    }

    /// <summary>
    /// Scales the vertices coordinates to integer grid.
    /// </summary>
    /// <param name="intGrid">The integer grid.</param>
    /// <param name="vertices">The vertices.</param>
    /// <returns>Always true.</returns>
    private bool ScaleVerticesToIntegerGrid(IntegerGrid intGrid, IList<GridVertex> vertices)
    {
        bool parametersAreOk = true;

        for (int i = 0; i < vertices.Count; i++)
        {
            GridVertex avlVertex = vertices[i];
            // Grid coordinates go straight into each vertex's gridX and gridY fields; point2D is
            // left as it was and is what the output arrays later carry.
            intGrid.ScaleToGrid(avlVertex.point2D.X, avlVertex.point2D.Y, out avlVertex.gridX, out avlVertex.gridY);
        }

        return parametersAreOk;
    }

    /// <summary>
    /// Builds the single ring that EarClip works on. The outer boundary is copied with repeated
    /// grid points dropped. Each hole, in sorted order, is then spliced in after a bridge vertex:
    /// its vertices run once around from its rightmost vertex, a copy of that vertex closes the
    /// hole, and a copy of the bridge vertex returns to the outer path. VertexRing is assigned
    /// first because the SetReflex calls below read the growing ring.
    /// </summary>
    private LinkedList<GridVertex> CreateVertexPath(IList<GridVertex> vertices, IList<IList<GridVertex>> innerVertices, bool inParallel, IntegerGrid intGrid)
    {
        // create external vertex path
        VertexRing = new LinkedList<GridVertex>();

        if (!inParallel)
        {
            // The loop stops before the last entry and skips any vertex that SameGrid matches with
            // the one after it; grid points (0,0),(0,0),(5,0),(5,5),(0,0) give a ring
            // (0,0),(5,0),(5,5) with indices 0, 1, 2.
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                if (GridVertex.SameGrid(vertices[i], vertices[i + 1]))
                    continue;

                // Renumbering by ring position makes the outer indices dense from 0 and writes
                // into the caller's GridVertex objects.
                vertices[i].index = VertexRing.Count;

                VertexRing.AddLast(vertices[i]);
            }

            // set _nextVertexIndex
            _nextVertexIndex = VertexRing.Count;
        }
        else
        {
            // Here vertices keep their incoming indices, which may leave gaps; _nextVertexIndex is
            // set from the largest index once all holes are added.
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                if (GridVertex.SameGrid(vertices[i], vertices[i + 1]))
                    continue;

                VertexRing.AddLast(vertices[i]);
            }
        }

        System.Drawing.Point gridMax = intGrid.GridMax;
        System.Drawing.Point gridMin = intGrid.GridMin;

        // One thousandth of the grid extent's diagonal becomes the distance tolerance handed to
        // Segment2D.Intersection.
        double supportDiagonal = new Size2D(gridMax.X - gridMin.X, gridMax.Y - gridMin.Y).Diagonal;

        if (innerVertices != null)
        {
            // create auxiliary copy of list as it is sorted depending on the plane projection
            List<IList<GridVertex>> sortedInnerVertices = new List<IList<GridVertex>>(innerVertices.Count);
            for (int i = 0; i < innerVertices.Count; i++)
                sortedInnerVertices.Add(innerVertices[i]);

            // Declared outside the hole loop, these keep the previous hole's values until this
            // hole's search replaces them; closestDist starts again for every hole.
            LinkedListNode<GridVertex> pathBestSplit = null;
            Point2D crossingPoint = null;

            for (int i = 0; i < sortedInnerVertices.Count; i++)
            {
                // i walks the sorted matrix, so holes are taken rightmost first; innerMinY holds
                // the hole's largest-gridX vertex found by GetMaxXIndex.
                int firstIndex = _innerIndexMatrix[i].Key;
                int vertsInnerIndex = _innerIndexMatrix[i].Count;
                GridVertex innerMinY = _innerIndexMatrix[i].Payload;
                double incX = innerMinY.gridX;
                double incY = innerMinY.gridY;

                double ptDistance_x;

                // midLine is a horizontal segment from that vertex to the grid's right edge; the
                // bridge target is searched for along it.
                Segment2D midLine = new Segment2D(incX, incY, gridMax.X, innerMinY.gridY);

                double closestDist = double.MaxValue;

                // The ring is walked backwards from its last node, each node forming an edge with
                // its circular successor; each edge is checked against two cases, and the nearest
                // hit to the right is kept.
                LinkedListNode<GridVertex> avlCurrent = VertexRing.Last;

                while (avlCurrent != null)
                {
                    GridVertex vertex = avlCurrent.Value;

                    GridVertex vertexNext = Utility.CircularNext(avlCurrent).Value;

                    Segment2D side = new Segment2D(vertex.gridX, vertex.gridY, vertexNext.gridX, vertexNext.gridY);

                    double dist = double.MaxValue;

                    LinkedListNode<GridVertex> nearVertex = null;
                    Point2D crosPoint = null;

                    bool kind1 = vertex.gridY == innerMinY.gridY;

                    ptDistance_x = vertex.gridX - innerMinY.gridX;

                    // First case: the ring vertex lies exactly on midLine's row and to its right,
                    // so its distance is the plain gridX difference.
                    if (ptDistance_x > 0 && kind1)
                    {
                        // seek for the vertex int_path with x or y the same way.
                        LinkedListNode<GridVertex> int_pathNode = VertexRing.First;
                        // All nodes carrying the current index are collected in ring order; more
                        // than one means the vertex was copied by an earlier bridge, and only some
                        // copies may take a new bridge.
                        List<LinkedListNode<GridVertex>> int_pathPoints = new List<LinkedListNode<GridVertex>>();

                        while (int_pathNode != null)
                        {
                            if (int_pathNode.Value.index == avlCurrent.Value.index)
                                int_pathPoints.Add(int_pathNode);
                            int_pathNode = int_pathNode.Next;
                        }
                        if (int_pathPoints.Count >= 1)
                        {
                            // takes int_pathPoints.

                            bool isCriticalPt = true;

                            // With several copies, the current copy qualifies when its outgoing
                            // edge rises or is horizontal and no copy before it starts a rising
                            // edge; when its edge falls it qualifies only at an odd position in
                            // the list.
                            if (int_pathPoints.Count > 1)
                            {
                                isCriticalPt = false;
                                LinkedListNode<GridVertex> tcmpAVL2, tcmpAVLNext;

                                tcmpAVLNext = Utility.CircularNext(avlCurrent);

                                for (int j = 0; j < int_pathPoints.Count; j++)
                                {
                                    if (int_pathPoints[j] == avlCurrent)
                                    {
                                        if ((avlCurrent.Value.gridY < tcmpAVLNext.Value.gridY) || (avlCurrent.Value.gridY == tcmpAVLNext.Value.gridY && innerMinY.gridY <= avlCurrent.Value.gridY))
                                        {
                                            isCriticalPt = true;

                                            for (int k = j - 1; k >= 0; k--)
                                            {
                                                tcmpAVL2 = Utility.CircularNext(int_pathPoints[k]);
                                                if (int_pathPoints[k].Value.gridY < tcmpAVL2.Value.gridY)
                                                    isCriticalPt = false;
                                            }
                                            break;
                                        }
                                        else
                                            isCriticalPt = (j % 2) == 1;

                                        break;
                                    }
                                }
                            }
                            // A qualifying vertex is its own bridge candidate, and its position
                            // doubles as the crossing point.
                            if (isCriticalPt)
                            {
                                dist = ptDistance_x;
                                nearVertex = avlCurrent;
                                crosPoint = new Point2D(avlCurrent.Value.gridX, avlCurrent.Value.gridY);
                            }
                        }
                    }


                    // Second case, tried only when the first found nothing: an edge running from
                    // below midLine's row to above it in ring order. Edges that only reach the row
                    // at an end are left to the first case.
                    if (crosPoint == null && vertex.gridY < innerMinY.gridY && vertexNext.gridY > innerMinY.gridY)
                    {
                        Point2D p, ire;
                        segmentIntersectionType intersectionType = Segment2D.Intersection(midLine, side, out p, out ire, supportDiagonal * 0.001, 1e-9);

                        if (intersectionType == segmentIntersectionType.Cross || intersectionType == segmentIntersectionType.Touch)
                        {
                            ptDistance_x = p.X - innerMinY.gridX;

                            if (ptDistance_x > 0)
                            {
                                dist = ptDistance_x;
                                LinkedListNode<GridVertex> sideNextPt = Utility.CircularNext(avlCurrent);
                                // The candidate is an end of the crossed edge: the lower end if
                                // the edge is vertical, otherwise the end with the larger gridX.
                                // For an edge (10,2) to (14,8) and a row at y 5, the crossing is
                                // at x 12 and the candidate is (14,8).
                                if (avlCurrent.Value.gridX == sideNextPt.Value.gridX)
                                    nearVertex = avlCurrent.Value.gridY < sideNextPt.Value.gridY ? avlCurrent : sideNextPt;
                                else
                                    nearVertex = avlCurrent.Value.gridX > sideNextPt.Value.gridX ? avlCurrent : sideNextPt;
                                crosPoint = p;
                            }
                        }
                    }

                    // The strict comparison keeps the first of equally near hits met on the
                    // backward walk.
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        pathBestSplit = nearVertex;
                        crossingPoint = crosPoint;
                    }

                    avlCurrent = avlCurrent.Previous;
                }

                // define subordinate node according to the reflex
                // (circulate the AVL tree to make sure you control all vertices)
                SetReflex();

                // Flagged vertices inside the triangle of hole vertex, crossing point and
                // candidate can block that bridge; keying them by angle from midLine puts the
                // smallest angle at Values[0].
                SortedList<double, LinkedListNode<GridVertex>> reflexSorted = new SortedList<double, LinkedListNode<GridVertex>>();

                GridVertex avlVInner;

                // find pt int_pathBestSplit with less angle from incMinYpt, to link
                LinkedListNode<GridVertex> ptTemp = VertexRing.First;
                while (ptTemp != null)
                {
                    if (ptTemp.Value.flagged)
                    {
                        // If any flagged vertex exists and no crossing point has been found yet,
                        // construction throws here.
                        if (crossingPoint == null)
                            throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(922898474));

                        //angle from mid to current

                        double[] v = new double[2] { ptTemp.Value.gridX - innerMinY.gridX, ptTemp.Value.gridY - innerMinY.gridY };
                        // b points along midLine, so the angle runs from 0 to pi between the ray
                        // and the flagged vertex. A vertex 3 right and 3 up, with b (5,0), gives
                        // det -15, dot 15 and an angle of pi/4.
                        double[] b = new double[2] { crossingPoint.X - innerMinY.gridX, 0 };

                        double det = v[0] * b[1] - v[1] * b[0];

                        double dot = v[0] * b[0] + v[1] * b[1];

                        double radianAngle = Math.Abs(Math.Atan2(det, dot));

                        // determine if ptAvl is inside triangle

                        if (Utility.PointInTriangle(ptTemp.Value.gridX, ptTemp.Value.gridY, innerMinY.gridX, innerMinY.gridY, crossingPoint.X, crossingPoint.Y, pathBestSplit.Value.gridX, pathBestSplit.Value.gridY))
                        {
                            // For equal angles, the vertex nearer the hole vertex by GridDistance
                            // is kept.
                            if (reflexSorted.ContainsKey(radianAngle))
                            {
                                if (GridVertex.GridDistance(innerMinY, ptTemp.Value) < GridVertex.GridDistance(innerMinY, reflexSorted[radianAngle].Value))
                                {
                                    reflexSorted.Remove(radianAngle);
                                    reflexSorted.Add(radianAngle, ptTemp);
                                }
                            }
                            else
                                reflexSorted.Add(radianAngle, ptTemp);
                        }
                    }
                    ptTemp = ptTemp.Next;
                }

                // select lower angle vertex to split
                if (reflexSorted.Count > 0)
                    pathBestSplit = reflexSorted.Values[0];

                // pathBestSplit is still null only when no hole so far has produced a candidate
                // and no blocking vertex was found.
                if (pathBestSplit == null)
                    throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(922898474));

                // look for innerVert points.
                avlCurrent = pathBestSplit;

                // avlHolder keeps the bridge node so that a copy of it can close the path back to
                // the outer boundary.
                LinkedListNode<GridVertex> avlHolder = avlCurrent;

                // The hole is looked up by its stored position, since i follows the sorted order.
                IList<GridVertex> closedShape = sortedInnerVertices[vertsInnerIndex];
                int cont = 0;
                for (int j = 0; j < closedShape.Count - 1; j++)
                {
                    int relIndex = firstIndex + j;
                    // Positions wrap by Count - 1, so the loop visits Count - 1 entries and never
                    // position 0; a hole of 5 entries with firstIndex 2 visits 2, 3, 4, 1.
                    if (relIndex > closedShape.Count - 1)
                        relIndex = relIndex - (closedShape.Count - 1);

                    avlVInner = closedShape[relIndex];

                    // fix duplicate but not consecutive points
                    if (!GridVertex.SameGrid(avlCurrent.Value, avlVInner))
                    {
                        // In the default mode each inserted hole vertex is a new GridVertex
                        // numbered _nextVertexIndex + cont; entries skipped by SameGrid take no
                        // number.
                        if (inParallel) // for non convex exterior perimeters the index increment method fails
                            VertexRing.AddAfter(avlCurrent, avlVInner);
                        else
                            VertexRing.AddAfter(avlCurrent, new GridVertex(_nextVertexIndex + cont, avlVInner));

                        // Moving to the node just added keeps the hole's vertices in their
                        // original order after the bridge.
                        avlCurrent = avlCurrent.Next;
                        cont++;
                    }
                }

                // close avlVInner shape
                if (inParallel)
                    VertexRing.AddAfter(avlCurrent, new GridVertex(innerMinY.index, innerMinY));
                else
                    VertexRing.AddAfter(avlCurrent, new GridVertex(_nextVertexIndex, innerMinY));
                // In the default mode the closing copy takes _nextVertexIndex, the number of the
                // first inserted hole vertex; in parallel mode it keeps innerMinY's own index. The
                // avlHolder copy added next repeats the bridge vertex's index, and EarClip adds no
                // triangle with a repeated index.
                avlCurrent = avlCurrent.Next;

                // close external polyline
                VertexRing.AddAfter(avlCurrent, new GridVertex(avlHolder.Value.index, avlHolder.Value));

                //set _nextVertexIndex
                if (!inParallel)
                {
                    // The count only grows: it is first raised to the bridge vertex's index if
                    // that is larger, then moved past the cont new numbers. Ten outer vertices and
                    // a hole of 4 inserted vertices use numbers 10 to 13 and leave
                    // _nextVertexIndex at 14.
                    if (_nextVertexIndex < avlHolder.Value.index)
                        _nextVertexIndex = avlHolder.Value.index;

                    if (_nextVertexIndex < _nextVertexIndex + cont)
                        _nextVertexIndex = _nextVertexIndex + cont;

                }
            }
        }

        // With incoming indices kept, the slot count is the largest index in the ring plus one.
        if (inParallel)
        {
            //compute _nextVertexIndex
            _nextVertexIndex = 0;

            foreach (GridVertex v in VertexRing)
            {
                if (v.index > _nextVertexIndex)
                    _nextVertexIndex = v.index;
            }

            _nextVertexIndex++;
        }

        return VertexRing;
    }
    /// <summary>
    /// Plane method with brute force algorythm to triangulate a polygon.
    /// Finds the first ear and makes a cut to that ear.
    /// Repeat until polygon is closed
    /// </summary>
    internal IndexTriangle[] EarClip(Point2D[] vertices)
    {
        // Each cut removes a node from VertexRing, so a later call works only on what is left; an
        // empty ring returns no triangles before SetReflex reads its first node.
        if (VertexRing.Count == 0)
            return new IndexTriangle[0];

        // clear reflex brute force
        SetReflex();

        // start search by first point avl
        LinkedListNode<GridVertex> refCurrent = VertexRing.First;

        List<IndexTriangle> tris = new List<IndexTriangle>(VertexRing.Count);

        // sel counts steps since the last cut. The loop ends once sel passes twice the ring length
        // or three vertices remain; any vertices left beyond three then yield no triangles.
        int sel = 0;

        // repeat until plane is complete
        do
        {
            // Flagged vertices are reflex or nearly straight turns and are passed over as ear
            // tips.
            if (!refCurrent.Value.flagged)
            {
                LinkedListNode<GridVertex> refPrevious = Utility.CircularPrevious(refCurrent);
                LinkedListNode<GridVertex> refNext = Utility.CircularNext(refCurrent);
                LinkedListNode<GridVertex> seek = VertexRing.First;

                // continue condition
                bool cont = false;
                // The candidate ear is rejected if any other ring node lies in or on its triangle.
                // Nodes are excluded by index, so bridge copies of the three corners are ignored
                // too.
                do
                {
                    // if is not one of the three vertices
                    if (seek.Value.index != refPrevious.Value.index &&
                        seek.Value.index != refCurrent.Value.index &&
                        seek.Value.index != refNext.Value.index &&
                        // if has vertexs inside the triangle
                        PointInTriangle(seek.Value.gridX, seek.Value.gridY,
                        refPrevious.Value.gridX, refPrevious.Value.gridY,
                        refCurrent.Value.gridX, refCurrent.Value.gridY,
                        refNext.Value.gridX, refNext.Value.gridY))
                    {
                        cont = true;
                        break;
                    }
                    seek = seek.Next;
                } while (seek != null);

                // cut!
                if (!cont)
                {
                    // Triangles are stored as current, next, previous. Bridge copies share
                    // indices, so a cut whose corners repeat an index adds no triangle but still
                    // removes the vertex.
                    int vertex1 = refCurrent.Value.index;
                    int vertex2 = refNext.Value.index;
                    int vertex3 = refPrevious.Value.index;

                    // if is not degenerate
                    if (vertex1 != vertex2 && vertex2 != vertex3 && vertex1 != vertex3)
                        tris.Add(new IndexTriangle(vertex1, vertex2, vertex3));

                    sel = 0;

                    // cut
                    LinkedListNode<GridVertex> avlBefore = Utility.CircularPrevious(refCurrent);
                    // After the ear tip is removed the walk steps back to its previous node, so
                    // the next step examines the old next vertex.
                    VertexRing.Remove(refCurrent);
                    refCurrent = avlBefore;

                    // set reflex to avoid performance low
                    SetReflex(refCurrent);
                    // Only the two neighbours of the removed vertex change their turn, so just
                    // they are re-flagged instead of the whole ring.
                    SetReflex(Utility.CircularNext(refCurrent));
                }
            }
            refCurrent = Utility.CircularNext(refCurrent);
        } while (sel++ <= (VertexRing.Count * 2) && VertexRing.Count > 3);

        // last triangle
        if (VertexRing.Count == 3)
            tris.Add(new IndexTriangle(VertexRing.First.Value.index, VertexRing.First.Next.Value.index, VertexRing.Last.Value.index));

        // FlipEdges rewrites these triangles in place, using the vertices array whose slots must
        // match the ring indices.
        IndexTriangle[] ts = tris.ToArray();

        FlipEdges(vertices, ts);

        return ts;
    }

    /// <summary>
    /// Slots are filled by index from the ring before it is consumed; slots no ring node uses stay
    /// null. The Point2D overload then builds its own array and triangulates.
    /// </summary>
    internal void EarClip(out GridVertex[] vertices, out IndexTriangle[] resultMesh)
    {
        vertices = new GridVertex[_nextVertexIndex];
        foreach (GridVertex avlVertex in VertexRing)
            vertices[avlVertex.index] = avlVertex;

        Point2D[] points;
        EarClip(out points, out resultMesh);
    }

    public void EarClip(out Point2D[] vertices, out IndexTriangle[] resultMesh)
    {
        // Built before EarClip removes nodes, so every ring index has its point; the size
        // _nextVertexIndex is kept by CreateVertexPath above every index in the ring.
        vertices = new Point2D[_nextVertexIndex];
        foreach (GridVertex avlVertex in VertexRing)
            vertices[avlVertex.index] = avlVertex.point2D;

        resultMesh = EarClip(vertices);
    }

    /// <summary>
    /// Flips shared edges until every edge passes the opposite angles check.
    /// </summary>
    private void FlipEdges(Point2D[] vertices, IndexTriangle[] triangles)
    {
        // FlipEdge and UpdateEdgeTriangle look edges up by smaller and larger vertex, and each
        // edge carries its two triangles Mum and Dad; edges with Dad -1 are skipped below.
        LinkedList<SharedEdge>[] edges;
        Utility.GetEdgesWithoutDuplicates(triangles, vertices.Length, out edges);

        bool flipped = true;
        // Passes repeat until one flips nothing, since each flip can make neighbouring edges fail
        // the check.
        while (flipped)
        {
            flipped = false;
            for (int v1 = 0; v1 < edges.Length; v1++)
            {
                for (LinkedListNode<SharedEdge> node = edges[v1].First; node != null; node = node.Next)
                {
                    int mum = node.Value.Mum;
                    int dad = node.Value.Dad;
                    int v2 = node.Value.V2;

                    if (dad != -1)
                    {
                        int third1 = triangles[mum].GetThirdVertex(v1, v2);
                        int third2 = triangles[dad].GetThirdVertex(v1, v2);

                        if (!IsLegalEdge(v1, v2, third1, third2, vertices))
                        {
                            FlipEdge(triangles[mum], triangles[dad], v1, v2, third1, third2, edges);
                            flipped = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For triangles (v1, v2, third1) and (v1, v2, third2), replacing v2 in the first and v1 in the
    /// second gives (v1, third1, third2) and (third1, v2, third2), which share the new diagonal
    /// third1-third2.
    /// </summary>
    private void FlipEdge(IndexTriangle first, IndexTriangle second, int v1, int v2, int third1, int third2, LinkedList<SharedEdge>[] edges)
    {
        first.ReplaceVertexIndex(v2, third2);
        second.ReplaceVertexIndex(v1, third1);

        int min, max;
        Utility.GetMinMax(third1, third2, out min, out max);

        // The removed edge's Mum and Dad move to the new diagonal, since the same two triangles
        // now share it.
        SharedEdge removed = Utility.RemoveEdge(v1, v2, edges);

        if (edges[min] == null)
            edges[min] = new LinkedList<SharedEdge>();

        SharedEdge added = new SharedEdge();
        added.V2 = max;
        added.Mum = removed.Mum;
        added.Dad = removed.Dad;
        edges[min].AddLast(new LinkedListNode<SharedEdge>(added));

        // Edge third1-v2 has moved from the first triangle to the second and edge v1-third2 the
        // other way, so each gets its new owner.
        UpdateEdgeTriangle(third1, v2, removed.Mum, removed.Dad, added.Dad, edges);
        UpdateEdgeTriangle(v1, third2, removed.Mum, removed.Dad, added.Mum, edges);
    }

    private void UpdateEdgeTriangle(int v1, int v2, int oldMum, int oldDad, int triangle, LinkedList<SharedEdge>[] edges)
    {
        int min, max;
        Utility.GetMinMax(v1, v2, out min, out max);

        SharedEdge edge = Utility.GetEdge(min, max, edges);

        // The slot that held one of the two flipped triangles is replaced; the other slot, the
        // neighbour across the edge, is kept.
        if (edge.Mum == oldMum || edge.Mum == oldDad)
            edge.Mum = triangle;
        else
            edge.Dad = triangle;
    }

    private bool IsLegalEdge(int v1, int v2, int third1, int third2, Point2D[] vertices)
    {
        // The angles at the two third vertices face the edge, and a sum above pi makes FlipEdges
        // flip it. A square's diagonal faces two right angles, exactly pi, which is not below pi
        // and so depends on the Utility.AreEqual check.
        double sum = AngleAt(v1, third1, v2, vertices) + AngleAt(v1, third2, v2, vertices);

        return sum < Math.PI || Utility.AreEqual(sum, Math.PI, Math.PI * 2);
    }

    private double AngleAt(int from, int apex, int to, Point2D[] vertices)
    {
        // The angle is measured at apex between the normalized directions toward from and toward
        // to.
        Vector2D first = Vector2D.Subtract(vertices[from], vertices[apex]);
        Vector2D second = Vector2D.Subtract(vertices[to], vertices[apex]);

        first.Normalize();
        second.Normalize();

        return Vector2D.AngleBetween(first, second);
    }

    /// <summary>
    /// Plane method with brute force algorythm to triangulate a polygon.
    /// Finds the first ear and makes a cut to that ear.
    /// Repeat until polygon is closed
    /// </summary>
    internal void EarClip(out IndexTriangle[] resultMesh)
    {
        Point2D[] dummy;
        EarClip(out dummy, out resultMesh);
    }

    /// <summary>
    /// Uses the same triangulation, so it also consumes VertexRing; vertex slots that no ring node
    /// uses stay null.
    /// </summary>
    public Mesh ToMesh(Mesh.natureType nature)
    {
        Mesh mesh = new Mesh();
        mesh.Vertices = new Point3D[_nextVertexIndex];

        if (nature == Mesh.natureType.MulticolorPlain || nature == Mesh.natureType.MulticolorSmooth)
        {
            foreach (GridVertex vertex in VertexRing)
                mesh.Vertices[vertex.index] = (Point3D)vertex.point2D;
        }
        else
        {
            foreach (GridVertex vertex in VertexRing)
                mesh.Vertices[vertex.index] = new Point3D(vertex.point2D.X, vertex.point2D.Y);
        }

        // The Point3D array goes where Point2D[] is expected, so FlipEdges measures angles from
        // these points as Point2D values.
        IndexTriangle[] triangles = EarClip(mesh.Vertices);

        mesh.TriangleIndices = new IndexTriangle[triangles.Length];
        for (int i = 0; i < triangles.Length; i++)
        {
            IndexTriangle triangle = triangles[i];
            // Each triangle is rebuilt by Utility.CreateTriangle for the requested nature from its
            // three indices.
            mesh.Triangles[i] = Utility.CreateTriangle(nature, triangle.V1, triangle.V2, triangle.V3);
        }

        return mesh;
    }

    /// <summary>
    /// Barycentric test with the first corner as origin; points on an edge count as inside. Point
    /// (1,1) against (0,0),(2,0),(0,2) gives dot00 4, dot11 4, dot01 0, dot02 2, dot12 2, so u and
    /// v are 0.5 and u + v is exactly 1.
    /// </summary>
    private static bool PointInTriangle(double x, double y, double x1, double y1, double x2, double y2, double x3, double y3)
    {
        double[] v0 = new double[2] { x3 - x1, y3 - y1 };
        double[] v1 = new double[2] { x2 - x1, y2 - y1 };
        double[] v2 = new double[2] { x - x1, y - y1 };

        double dot00 = v0[0] * v0[0] + v0[1] * v0[1];
        double dot01 = v0[0] * v1[0] + v0[1] * v1[1];
        double dot02 = v0[0] * v2[0] + v0[1] * v2[1];
        double dot11 = v1[0] * v1[0] + v1[1] * v1[1];
        double dot12 = v1[0] * v2[0] + v1[1] * v2[1];

        double invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
        double u = (dot11 * dot02 - dot01 * dot12) * invDenom;
        double v = (dot00 * dot12 - dot01 * dot02) * invDenom;

        return u >= 0 && v >= 0 && u + v <= 1;
    }

    /// <summary>
    /// The last entry is left out, as in CreateVertexPath, and ties keep the earliest vertex; a
    /// hole of fewer than two entries leaves index at -1, and the lookup below fails.
    /// </summary>
    private static int GetMaxXIndex(IList<GridVertex> vertices, out GridVertex maxX)
    {
        int index = -1;
        double max = double.MinValue;
        int count = vertices.Count;

        for (int i = 0; i < count - 1; i++)
        {
            if (vertices[i].gridX > max)
            {
                max = vertices[i].gridX;
                index = i;
            }
        }

        maxX = vertices[index];
        return index;
    }

    /// <summary>
    /// Correct the reflex attributes to build the entire plane
    /// </summary>
    void SetReflex()
    {
        // Needs a non-empty ring, because the first node is read without a check.
        LinkedListNode<GridVertex> avlSel = VertexRing.First;

        do
        {
            SetReflex(avlSel);
            avlSel = avlSel.Next;
        } while (avlSel != null);
    }

    void SetReflex(LinkedListNode<GridVertex> z)
    {
        GridVertex avlFirst = Utility.CircularPrevious(z).Value;
        GridVertex avlNext = Utility.CircularNext(z).Value;

        //vert origen
        double[] v1 = new double[2] { z.Value.gridX - avlFirst.gridX, z.Value.gridY - avlFirst.gridY };

        double[] v2 = new double[2] { avlNext.gridX - z.Value.gridX, avlNext.gridY - z.Value.gridY };

        double det, dot;

        det = v1[0] * v2[1] - v1[1] * v2[0];

        dot = v1[0] * v2[0] + v1[1] * v2[1];

        // leftAngle is the signed turn from the incoming to the outgoing edge. Previous (0,0), z
        // (1,0), next (1,1) turns left by pi/2 and stays unflagged; next (1,-1) turns right by
        // pi/2 and is flagged, as is any turn smaller in size than Utility.also.
        double leftAngle = Math.Atan2(det, dot);

        // if angle is not convex...
        if (leftAngle < 0.0 || Math.Abs(leftAngle) < Utility.also)
        {
            z.Value.flagged = true;
        }
        else
        {
            z.Value.flagged = false;
        }
    }

    /// <summary>
    /// Writes a root element holding the outer boundary, then a container with one element per
    /// hole; each point is an element with two value children, X first. innerBoundaries is
    /// enumerated directly, so it must not be null.
    /// </summary>
    public void SaveToFile(string fileName, IList<Point2D> outerBoundary, IList<IList<Point2D>> innerBoundaries)
    {
        XmlTextWriter xmlData = new XmlTextWriter(fileName, null);
        xmlData.WriteStartDocument(true);
        xmlData.Formatting = Formatting.Indented;
        xmlData.Indentation = 2;

        xmlData.WriteStartElement(StringResources.GetString(923227843));
        write(StringResources.GetString(922898448), outerBoundary, xmlData);

        xmlData.WriteStartElement(StringResources.GetString(923179409));
        foreach (IList<Point2D> innerBoundary in innerBoundaries)
            write(StringResources.GetString(922898436), innerBoundary, xmlData);
        xmlData.WriteEndElement();

        xmlData.WriteEndElement();
        xmlData.Close();
    }

    /// <summary>
    /// Same layout with Major written first and Minor second, both converted to double, so Load
    /// reads such a file back as Point2D values.
    /// </summary>
    internal void SaveToFile(string fileName, List<LongPair> outerBoundary, List<List<LongPair>> innerBoundaries)
    {
        XmlTextWriter xmlData = new XmlTextWriter(fileName, null);
        xmlData.WriteStartDocument(true);
        xmlData.Formatting = Formatting.Indented;
        xmlData.Indentation = 2;

        xmlData.WriteStartElement(StringResources.GetString(923227843));
        write(StringResources.GetString(922898448), outerBoundary, xmlData);

        xmlData.WriteStartElement(StringResources.GetString(923179409));
        foreach (List<LongPair> innerBoundary in innerBoundaries)
            write(StringResources.GetString(922898436), innerBoundary, xmlData);
        xmlData.WriteEndElement();

        xmlData.WriteEndElement();
        xmlData.Close();
    }

    /// <summary>
    /// Reads by position: the first element under the outer-boundary name, and each child of the
    /// first hole container as one hole. A file missing either element fails at ndlst[0].
    /// </summary>
    private void Load(string fileName, out Point2D[] outerBoundary, out Point2D[][] innerBoundaries)
    {
        XmlDocument xmlData = new XmlDocument();
        xmlData.Load(fileName);

        XmlNodeList ndlst = xmlData.GetElementsByTagName(StringResources.GetString(922898448));
        outerBoundary = readPts2D(ndlst[0].ChildNodes);

        ndlst = xmlData.GetElementsByTagName(StringResources.GetString(923179409));
        innerBoundaries = new Point2D[ndlst[0].ChildNodes.Count][];
        for (int i = 0; i < ndlst[0].ChildNodes.Count; i++)
        {
            XmlNode node = ndlst[0].ChildNodes[i];
            innerBoundaries[i] = readPts2D(node.ChildNodes);
        }
    }

    private Point2D[] readPts2D(XmlNodeList data)
    {
        List<Point2D> ps = new List<Point2D>();
        foreach (XmlNode node in data)
            ps.Add(readPt2D(node));

        return ps.ToArray();
    }

    private void write(string ptsName, IEnumerable<Point2D> pts, XmlTextWriter data)
    {
        data.WriteStartElement(ptsName);
        foreach (Point2D p in pts)
            write(StringResources.GetString(923233288), p, data);

        data.WriteEndElement();
    }

    private void write(string ptsName, List<LongPair> pts, XmlTextWriter data)
    {
        data.WriteStartElement(ptsName);
        foreach (LongPair p in pts)
            write(StringResources.GetString(923233288), p, data);

        data.WriteEndElement();
    }

    private void write(string ptName, Point2D pt, XmlTextWriter data)
    {
        data.WriteStartElement(ptName);

        write(StringResources.GetString(923222360), pt.X, data);
        write(StringResources.GetString(923159170), pt.Y, data);

        data.WriteEndElement();
    }

    private void write(string ptName, LongPair pt, XmlTextWriter data)
    {
        data.WriteStartElement(ptName);

        write(StringResources.GetString(923222360), pt.Major, data);
        write(StringResources.GetString(923159170), pt.Minor, data);

        data.WriteEndElement();
    }

    private void write(string name, double val, XmlTextWriter data)
    {
        data.WriteStartElement(name);
        data.WriteValue(val);
        data.WriteEndElement();
    }

    /// <summary>
    /// The first child is X; Y comes from the next sibling and is 0 when there is none. Element
    /// names are not checked.
    /// </summary>
    private Point2D readPt2D(XmlNode xmlData)
    {
        double x = XmlConvert.ToDouble(xmlData.FirstChild.InnerText);
        double y = 0;

        if (xmlData.FirstChild.NextSibling != null)
            y = XmlConvert.ToDouble(xmlData.FirstChild.NextSibling.InnerText);

        return new Point2D(x, y);
    }

    /// <summary>
    /// Orders holes by larger gridX first, then by smaller gridY; start vertices (5,2), (8,1) and
    /// (8,0) sort as (8,0), (8,1), (5,2).
    /// </summary>
    private sealed class PointOrderComparer : IComparer<KeyedValue>
    {
        public int Compare(KeyedValue a, KeyedValue b)
        {
            int result = -Utility.CompareWithoutTolerance(a.Payload.gridX, b.Payload.gridX);
            if (result != 0)
                return result;

            return Utility.CompareWithoutTolerance(a.Payload.gridY, b.Payload.gridY);
        }
    }
}
