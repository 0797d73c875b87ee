using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using devDept;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Serialization;
using LicenseManager = devDept.LicenseManager;
internal static class MeshOperations2
{
    internal static int ValidateAndCut(Geometry2 vertices, PixelGrid elements, PixelGrid neighbors, UIntVector nodeElements, PixelGrid facets, UIntVector fixedNodes, bool cutPositive, bool cutNegative, Cm2ElementType elementType)
    {
        uint elementCount = elements.GetHeight();
        uint vertexCount = vertices.GetColumns();
        bool isEmpty = elements.IsEmpty() || facets.IsEmpty();
        int result;
        if (isEmpty)
        {
            result = 0;
        }
        else
        {
            bool nothingToDo = !cutPositive && !cutNegative;
            if (nothingToDo)
            {
                result = 0;
            }
            else
            {
                bool wrongDimension = vertices.GetRows() != 3U;
                if (wrongDimension)
                {
                    result = -1;
                }
                else
                {
                    bool invalidElements = !MeshElementUtils.CheckIndices(elements, elementType, vertexCount);
                    if (invalidElements)
                    {
                        result = -2;
                    }
                    else
                    {
                        bool sizeMismatch = elements.GetHeight() != neighbors.GetHeight();
                        if (sizeMismatch)
                        {
                            result = -3;
                        }
                        else
                        {
                            bool invalidNeighbors = !MeshElementUtils.CheckIndices(neighbors, elementCount);
                            if (invalidNeighbors)
                            {
                                result = -3;
                            }
                            else
                            {
                                bool invalidNodeElements = !MeshElementUtils.CheckIndices(elements, nodeElements.GetLength());
                                if (invalidNodeElements)
                                {
                                    result = -4;
                                }
                                else
                                {
                                    HashSet<Triangle4> facetSet = new HashSet<Triangle4>(new Triangle4.TriangleComparer(8));
                                    bool invalidFacets = !MeshElementUtils.CheckIndices(facets, Cm2ElementType.CM2_FACET3, vertexCount);
                                    if (invalidFacets)
                                    {
                                        result = -5;
                                    }
                                    else
                                    {
                                        MeshHelpers.ReadSolidRecords(facets, 0U, facetSet, new Triangle4());
                                        result = MeshOperations2.SplitAlongFacets(vertices, elements, neighbors, nodeElements, facets, facetSet, fixedNodes, cutPositive, cutNegative);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    private static int SplitAlongFacets(Geometry2 vertices, PixelGrid elements, PixelGrid neighbors, UIntVector nodeElements, PixelGrid facets, HashSet<Triangle4> facetSet, UIntVector fixedNodes, bool cutPositive, bool cutNegative)
    {
        uint elementCount = elements.GetHeight();
        uint facetCount = facets.GetHeight();
        uint vertexCount = vertices.GetColumns();
        uint newVertexCount = vertexCount;
        HashSet<uint> nodes = new HashSet<uint>();
        UIntHashSet visited = new UIntHashSet();
        bool isEmpty = elementCount == 0U || facetCount == 0U;
        if (isEmpty)
        {
            return 0;
        }
        bool nothingToDo = !cutPositive && !cutNegative;
        if (nothingToDo)
        {
            return 0;
        }
        MeshHelpers.CollectNodeIndices(facets, nodes, new Triangle4());
        // Fixed nodes are passed with the facet node set to kyo; whatever it changes there decides
        // which facet nodes will be split.
        MeshUtilities.RemoveFromSet(fixedNodes, nodes);
        if (cutPositive)
        {
            // One new vertex is reserved per facet node for each requested side. Example: 10 nodes
            // with both sides set reserve 20 extra vertices.
            newVertexCount += Convert.ToUInt32(nodes.Count);
        }
        if (cutNegative)
        {
            newVertexCount += Convert.ToUInt32(nodes.Count);
        }
        bool resizeFailed = !vertices.TryReshapeFast(3U, newVertexCount, 1U);
        int result;
        if (resizeFailed)
        {
            result = -199;
        }
        else
        {
            PixelGrid newElements = new PixelGrid();
            bool copyFailed = !newElements.AssignAndResize(elements);
            if (copyFailed)
            {
                result = -199;
            }
            else
            {
                int status = 0;
                // The negative side runs only if the positive side returned 0. Both sides share
                // the same node set, and SplitSide removes nodes from it as it handles them.
                if (cutPositive)
                {
                    status = MeshOperations2.SplitSide(vertices, elements, neighbors, nodeElements, facets, facetSet, 1, nodes, newElements, visited);
                }
                bool positiveDone = status == 0;
                if (positiveDone)
                {
                    if (cutNegative)
                    {
                        status = MeshOperations2.SplitSide(vertices, elements, neighbors, nodeElements, facets, facetSet, -1, nodes, newElements, visited);
                    }
                }
                bool failed = status < 0;
                if (failed)
                {
                    status = -4;
                }
                // On failure the vertex array is cut back to its original size and elements are
                // left unchanged. The returned count of added vertices is then 0.
                bool rollBack = status < 0;
                if (rollBack)
                {
                    vertices.Reshape(3U, vertexCount);
                }
                else
                {
                    // The copy is committed only after every side succeeds, so a failed split
                    // never leaves a partial connectivity.
                    elements.AssignFrom(newElements);
                }
                result = (int)(vertices.GetColumns() - vertexCount);
            }
        }
        return result;
    }

    private static int SplitSide(Geometry2 vertices, PixelGrid elements, PixelGrid neighbors, UIntVector nodeElements, PixelGrid facets, HashSet<Triangle4> facetSet, int side, HashSet<uint> nodes, PixelGrid newElements, UIntHashSet visited)
    {
        uint elementCount = elements.GetHeight();
        uint facetCount = facets.GetHeight();
        UIntVector sideElements = new UIntVector();
        UIntVector stack = new UIntVector();
        // This aliases the caller's set rather than copying it, so removals here stay visible to
        // the next side.
        HashSet<uint> remaining = nodes;
        HashSet<uint> seen = new HashSet<uint>();
        uint facetNodeCount = 0U;
        Triangle4 facet = new Triangle4();
        facetNodeCount = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        bool found = false;
        int status = 0;
        for (uint facetIndex = 0U; facetIndex < facetCount && status == 0; facetIndex += 1U)
        {
            facet = new Triangle4(facets.RowOffset(facetIndex), facets);
            bool reversed = side == -1;
            if (reversed)
            {
                // Swapping the facet's first and last node flips its orientation, so the same
                // facets pick the elements on the opposite side.
                facet.SwapFirstLast();
            }
            for (uint i = 0U; i < facetNodeCount && status == 0; i += 1U)
            {
                uint node = facet.NodeAt(i);
                bool pending = remaining.Contains(node);
                if (pending)
                {
                    remaining.Remove(node);
                    uint element = nodeElements[node];
                    // An element index taken from nodeElements that falls outside the mesh aborts
                    // the side with -1.
                    bool outOfRange = element >= elementCount;
                    if (outOfRange)
                    {
                        status = -1;
                    }
                    else
                    {
                        uint offset = elements.RowOffset(element);
                        // The value 9999 from ntt means the node was not found in the element, so
                        // a stale node-to-element link aborts the side.
                        bool hasNode = TetraElement.WhichN(node, offset, elements) != 9999U;
                        if (hasNode)
                        {
                            sideElements.Clear();
                            PathSearch.CollectNeighbors(node, element, elements, neighbors, sideElements, ref found, stack, visited);
                            MeshOperations2.CollectSideElements(elements, neighbors, facetSet, facet, node, sideElements, stack, seen);
                            MeshOperations2.DuplicateNode(vertices, newElements, sideElements, node);
                        }
                        else
                        {
                            status = -1;
                        }
                    }
                }
            }
        }
        return status;
    }

    private static void CollectSideElements(PixelGrid elements, PixelGrid neighbors, HashSet<Triangle4> facetSet, Triangle4 facet, uint node, UIntVector sideElements, UIntVector stack, HashSet<uint> seen)
    {
        uint offset = 0U;
        Triangle4 face = new Triangle4();
        uint faceCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        uint none = uint.MaxValue;
        uint start = none;
        uint position = sideElements.GetBaseOffset();
        while (position != sideElements.GetEndOffset())
        {
            // The scan stops at the first element that has a face matching the facet's
            // orientation; that element seeds the flood fill.
            bool startFound = start != none;
            if (startFound)
            {
                break;
            }
            uint element = sideElements.GetValueAt(position);
            offset = elements.RowOffset(element);
            TetraElement.Contains(node, offset, elements);
            for (uint i = 0U; i < faceCount; i += 1U)
            {
                bool startFoundInner = start != none;
                if (startFoundInner)
                {
                    break;
                }
                ArrayHelpers.FillUintArray(face.GetIndices(), none);
                TetraElement.NodeIndicesFromNodeIndices(i, offset, elements, 0U, face.GetIndices());
                bool sameFace = Triangle4.TriangleOrientation.CompareOrientation(face.GetIndices(), facet.GetIndices()) == 1;
                if (sameFace)
                {
                    start = element;
                }
            }
            position += 1U;
        }
        sideElements.Clear();
        // If no element matches the oriented facet, sideElements stays empty and no element is
        // renumbered.
        bool noStart = start == none;
        if (!noStart)
        {
            stack.Clear();
            stack.Append(start);
            seen.Clear();
            // Seeding seen with the none marker keeps boundary faces, whose neighbor is
            // uint.MaxValue, from ever being pushed.
            seen.Add(none);
            seen.Add(start);
            while (!stack.IsEmpty())
            {
                uint element = stack.Last();
                stack.RemoveLast();
                offset = elements.RowOffset(element);
                TetraElement.Contains(node, offset, elements);
                sideElements.Append(element);
                for (uint i = 0U; i < faceCount; i += 1U)
                {
                    uint neighbor = neighbors.ElementIndex(i, element);
                    bool added = seen.Add(neighbor);
                    if (added)
                    {
                        uint neighborOffset = elements.RowOffset(neighbor);
                        bool containsNode = TetraElement.Contains(node, neighborOffset, elements);
                        if (containsNode)
                        {
                            ArrayHelpers.FillUintArray(face.GetIndices(), none);
                            TetraElement.NodeIndicesFromNodeIndices(i, offset, elements, 0U, face.GetIndices());
                            // The flood fill stops at faces in the facet set, so only elements on
                            // one side of the cut are collected.
                            bool onFacet = facetSet.Contains(face);
                            if (!onFacet)
                            {
                                stack.Append(neighbor);
                            }
                        }
                    }
                }
            }
        }
    }

    private static void DuplicateNode(Geometry2 vertices, PixelGrid newElements, UIntVector sideElements, uint node)
    {
        // The new vertex takes the next index and copies the original node's coordinates.
        uint newVertex = vertices.GetColumns();
        double[] coordinates = ArrayOps.ExtractSeries(vertices.ToOffset(node), vertices, 3U);
        ArrayMath.TrySetVector(coordinates, vertices);
        uint position = sideElements.GetBaseOffset();
        while (position != sideElements.GetEndOffset())
        {
            uint offset = newElements.RowOffset(sideElements.GetValueAt(position));
            uint local = TetraElement.WhichN(node, offset, newElements);
            TetraElement.NbrBoundariesFromHere(offset);
            // Every collected element now points at the duplicate instead of the shared node,
            // which opens the cut on this side.
            newElements.SetAt(offset + local, newVertex);
            position += 1U;
        }
    }

    internal static int Tetrahedralize(Geometry2 vertices, PixelGrid elements, uint nodesPerEdge, uint nodesPerTriangle, uint nodesInTetra, PixelGrid triangles, PixelGrid edges, WorkUnit reportProgress, BackgroundWorker bw, DoWorkEventArgs e, string s)
    {
        PixelGrid quads = new PixelGrid();
        return MeshOperations2.TetrahedralizeWithConstraints(vertices, elements, nodesPerEdge, 0U, nodesPerTriangle, 0U, 0U, 0U, nodesInTetra, quads, triangles, edges, reportProgress, bw, e, s);
    }

    internal static int TetrahedralizeWithConstraints(Geometry2 vertices, PixelGrid elements, uint nodesPerEdge, uint nodesPerQuad, uint nodesPerTriangle, uint nodesInHexa, uint nodesInWedge, uint nodesInPyramid, uint nodesInTetra, PixelGrid quads, PixelGrid triangles, PixelGrid edges, WorkUnit reportProgress, BackgroundWorker bw, DoWorkEventArgs e, string s)
    {
        uint elementCount = elements.GetHeight();
        uint vertexCount = vertices.GetColumns();
        uint dimension = vertices.GetRows();
        bool isEmpty = elementCount == 0U;
        int result;
        if (isEmpty)
        {
            result = 0;
        }
        else
        {
            bool nothingToDo = nodesPerEdge + nodesPerQuad + nodesPerTriangle + nodesInHexa + nodesInWedge + nodesInPyramid + nodesInTetra == 0U;
            if (nothingToDo)
            {
                result = 0;
            }
            else
            {
                bool wrongDimension = vertices.GetRows() != 3U;
                if (wrongDimension)
                {
                    result = -1;
                }
                else
                {
                    bool invalidElements = !MeshElementUtils.CheckIndices(elements, Cm2ElementType.CM2_TETRA4, vertexCount);
                    if (invalidElements)
                    {
                        result = -5;
                    }
                    else
                    {
                        // Per-entity interior node counts are limited to shapes this routine
                        // accepts. Quad and hexa counts must be perfect squares and cubes, for
                        // example 9 and 27.
                        bool invalidTriangleNodes = nodesPerTriangle != 0U && nodesPerTriangle != 1U && nodesPerTriangle != 3U;
                        if (invalidTriangleNodes)
                        {
                            result = -7;
                        }
                        else
                        {
                            uint quadSide = Convert.ToUInt32(global::System.Math.Sqrt(nodesPerQuad));
                            bool notSquare = quadSide * quadSide != nodesPerQuad;
                            if (notSquare)
                            {
                                result = -8;
                            }
                            else
                            {
                                // Rounding the floating cube root lets exact cubes pass; the cube
                                // check then rejects everything else.
                                uint hexaSide = Convert.ToUInt32(global::System.Math.Pow(nodesInHexa, 0.3333333333333333333));
                                bool notCube = hexaSide * hexaSide * hexaSide != nodesInHexa;
                                if (notCube)
                                {
                                    result = -9;
                                }
                                else
                                {
                                    bool invalidWedgeNodes = nodesInWedge != 0U && nodesInWedge != 1U;
                                    if (invalidWedgeNodes)
                                    {
                                        result = -10;
                                    }
                                    else
                                    {
                                        bool invalidTetraNodes = nodesInTetra != 0U && nodesInTetra != 1U && nodesInTetra != 4U;
                                        if (invalidTetraNodes)
                                        {
                                            result = -12;
                                        }
                                        else
                                        {
                                            bool hasQuads = !quads.IsEmpty();
                                            if (hasQuads)
                                            {
                                                // Width is the 4 corners plus nodes on 4 edges plus
                                                // interior nodes. Example: 1 node per edge and 1
                                                // interior gives 9.
                                                bool wrongQuadWidth = quads.GetWidth() != 4U + 4U * nodesPerEdge + nodesPerQuad;
                                                if (wrongQuadWidth)
                                                {
                                                    result = -7;
                                                    return result;
                                                }
                                                bool invalidQuads = !MeshElementUtils.CheckIndices(quads, vertexCount);
                                                if (invalidQuads)
                                                {
                                                    result = -7;
                                                    return result;
                                                }
                                            }
                                            bool hasTriangles = !triangles.IsEmpty();
                                            if (hasTriangles)
                                            {
                                                bool wrongTriangleWidth = triangles.GetWidth() != 3U + 3U * nodesPerEdge + nodesPerTriangle;
                                                if (wrongTriangleWidth)
                                                {
                                                    result = -8;
                                                    return result;
                                                }
                                                bool invalidTriangles = !MeshElementUtils.CheckIndices(triangles, vertexCount);
                                                if (invalidTriangles)
                                                {
                                                    result = -8;
                                                    return result;
                                                }
                                            }
                                            bool hasEdges = !edges.IsEmpty();
                                            if (hasEdges)
                                            {
                                                bool wrongEdgeWidth = edges.GetWidth() != 2U + nodesPerEdge;
                                                if (wrongEdgeWidth)
                                                {
                                                    result = -9;
                                                    return result;
                                                }
                                                bool invalidEdges = !MeshElementUtils.CheckIndices(edges, vertexCount);
                                                if (invalidEdges)
                                                {
                                                    result = -9;
                                                    return result;
                                                }
                                            }
                                            uint edgeCount = Convert.ToUInt32(Segment2.SegmentCounts.NBR_EDGES);
                                            uint edgeNodeCount = Convert.ToUInt32(Segment2.SegmentCounts.NBR_NODES);
                                            uint triangleEdgeCount = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
                                            uint triangleNodeCount = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
                                            EdgeNodeTable.EdgeMap edgeMap = new EdgeNodeTable.EdgeMap((int)(edgeCount * edgeNodeCount + triangleEdgeCount * triangleNodeCount));
                                            bool edgesFailed = !EdgeNodeTable.LoadEdgeValuesWithProgress(edges, nodesPerEdge, edgeMap, new Segment2(), edgeCount, edgeNodeCount, reportProgress, bw, e, s, 0, 20);
                                            if (edgesFailed)
                                            {
                                                result = -10;
                                            }
                                            else
                                            {
                                                bool trianglesFailed = !EdgeNodeTable.LoadEdgeValuesWithProgress(triangles, nodesPerEdge, edgeMap, new Triangle4(), triangleEdgeCount, triangleNodeCount, reportProgress, bw, e, s, 20, 40);
                                                if (trianglesFailed)
                                                {
                                                    result = -10;
                                                }
                                                else
                                                {
                                                    bool facetsFailed = !MeshOperations2.LoadFacetMap(triangles, nodesPerEdge, new Dictionary<Triangle4, uint>(new Triangle4.TriangleComparer(8)), new Triangle4(), reportProgress, bw, e, s, 40, 50);
                                                    if (facetsFailed)
                                                    {
                                                        result = -10;
                                                    }
                                                    else
                                                    {
                                                        // nextVertex grows as new edge nodes are numbered;
                                                        // vertices are resized to fit it plus the interior
                                                        // tetra nodes.
                                                        uint nextVertex = vertexCount;
                                                        bool registerEdges = nodesPerEdge > 0U;
                                                        if (registerEdges)
                                                        {
                                                            bool registerFailed = !EdgeNodeTable.RegisterEdgeIndicesWithProgress(elements, nodesPerEdge, ref nextVertex, ref edgeMap, new TetraElement(), reportProgress, bw, e, s, 50, 100);
                                                            if (registerFailed)
                                                            {
                                                                result = -10;
                                                                return result;
                                                            }
                                                        }
                                                        reportProgress?.UpdateProgress(100, 100, s, bw, false, Array.Empty<string>());
                                                        // Element width becomes 4 corners, 6 edges times
                                                        // nodesPerEdge, 4 faces times nodesPerTriangle, and
                                                        // interior nodes. With 1 per edge only, that is 10.
                                                        bool resizeFailed = !elements.Resize(4U + 6U * nodesPerEdge + 4U * nodesPerTriangle + nodesInTetra, elementCount) || !vertices.ReshapeFill(dimension, nextVertex + nodesInTetra * elementCount, 0.0);
                                                        if (resizeFailed)
                                                        {
                                                            // When resizing fails, elements go back to a width
                                                            // of 8 and vertices back to the original count
                                                            // before -199 is returned.
                                                            elements.Resize(8U, elementCount);
                                                            vertices.Reshape(dimension, vertexCount);
                                                            result = -199;
                                                        }
                                                        else
                                                        {
                                                            MeshOperations2.InterpolateEdgeNodes(vertices, nodesPerEdge, vertexCount, edgeMap);
                                                            MeshOperations2.WriteEdgeNodes(edgeMap, nodesPerEdge, elements);
                                                            result = 0;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    private static void WriteEdgeNodes(EdgeNodeTable.EdgeMap edgeMap, uint nodesPerEdge, PixelGrid elements)
    {
        uint edgeCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_EDGES);
        uint cornerCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        uint elementCount = elements.GetHeight();
        Segment2 edge = new Segment2();
        uint element = 0U;
        while (element < elementCount)
        {
            uint offset = elements.RowOffset(element);
            uint edgeIndex = 0U;
            while (edgeIndex < edgeCount)
            {
                TetraElement.NodesTangentialIndex(edgeIndex, offset, elements, 0U, edge.GetIndices());
                // Edge nodes are stored after the 4 corners, in edge order and nodesPerEdge wide.
                MeshOperations2.WriteEdgeNode(edge, edgeMap, nodesPerEdge, offset + cornerCount + edgeIndex * nodesPerEdge, elements);
                edgeIndex += 1U;
            }
            element += 1U;
        }
    }

    private static void WriteEdgeNode(Segment2 edge, EdgeNodeTable.EdgeMap edgeMap, uint nodesPerEdge, uint position, PixelGrid elements)
    {
        uint? value = edgeMap.TryGetEdgeValue(edge);
        // Value is read without a check, so every tetra edge must already be in the map or this
        // throws.
        ArrayFiller.Fill(position, position + nodesPerEdge, elements, value.Value);
        bool reversed = nodesPerEdge > 1U && Segment2.SegmentMatcher.MatchSegments(edge, edge) == -1;
        if (reversed)
        {
            ArrayFiller.Reverse(elements.GetBaseOffset(), elements.GetBaseOffset() + nodesPerEdge, elements);
        }
    }

    private static void InterpolateEdgeNodes(Geometry2 vertices, uint nodesPerEdge, uint firstNewVertex, EdgeNodeTable.EdgeMap edgeMap)
    {
        bool noEdgeNodes = nodesPerEdge == 0U;
        if (!noEdgeNodes)
        {
            uint dimension = vertices.GetRows();
            double step = 1.0 / (double)(nodesPerEdge + 1U);
            Segment2 edge = new Segment2();
            IDoubleVector direction = new IDoubleVector(dimension);
            Geometry2.BlockCursor cursor = new Geometry2.BlockCursor();
            uint vertex = 0U;
            for (int i = 0; i < edgeMap.EdgeKeys.Count; i++)
            {
                edge = edgeMap.EdgeKeys[i];
                vertex = edgeMap.EdgeValues[i];
                // Only edges whose first node index is new are filled, so nodes that came from the
                // input keep their coordinates.
                bool isNew = vertex >= firstNewVertex;
                if (isNew)
                {
                    uint first = edge.NodeAt(0U);
                    uint second = edge.NodeAt(1U);
                    VectorKernels.DiffAll(vertices.GetCursorAt(second), vertices.GetCursorAt(first), direction);
                    cursor = vertices.GetCursorAt(vertex);
                    for (uint j = 0U; j < nodesPerEdge; j += 1U)
                    {
                        VectorKernels.CopyVectorAll(vertices.GetCursorAt(first), cursor);
                        // Node j sits at fraction (j+1)/(n+1) along the edge. Example: with 3
                        // nodes per edge they fall at 0.25, 0.5 and 0.75.
                        VectorKernels.ScaleAddAll((double)(j + 1U) * step, direction.GetStart(), direction, cursor.GetOffset(), cursor);
                        vertex += 1U;
                        cursor.MoveNext();
                    }
                }
            }
        }
    }

    private static bool LoadFacetMap(PixelGrid triangles, uint nodesPerEdge, Dictionary<Triangle4, uint> facetMap, Triangle4 facet, WorkUnit reportProgress, BackgroundWorker bw, DoWorkEventArgs e, string s, int progressStart, int progressEnd)
    {
        uint cornerCount = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        uint edgeCount = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        uint triangleCount = triangles.GetHeight();
        bool result;
        for (uint i = 0U; i < triangleCount; i += 1U)
        {
            uint offset = triangles.RowOffset(i);
            facet = new Triangle4();
            VectorKernels.CopyStrided(offset, triangles, 0U, facet.GetIndices(), cornerCount);
            uint stored;
            // Rows too short to hold the extra entry get a fixed marker value instead of a read
            // past the end.
            bool hasValue = offset + cornerCount + edgeCount * nodesPerEdge < triangles.GetLength();
            if (hasValue)
            {
                stored = triangles.GetValueAt(offset + cornerCount + edgeCount * nodesPerEdge);
            }
            else
            {
                stored = 3452816845U;
            }
            uint value = stored;
            facetMap[facet] = value;
            // With a single triangle the divisor is 0, and the progress fraction becomes NaN or
            // infinite before the int cast.
            bool cancelled = reportProgress != null && !reportProgress.UpdateProgressAndCheckCancelled(progressStart + (int)((double)i / (double)(triangleCount - 1U) * (double)(progressEnd - progressStart)), 100, s, bw, e, false, Array.Empty<string>());
            if (cancelled)
            {
                result = false;
                return result;
            }
        }
        result = true;
        return result;
    }
}
