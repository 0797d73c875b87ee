/*
 * Splits a row-major grid of MNODE points into rectangular Solid.Portion pieces kept under fixed
 * point, edge and face limits, filling in each piece's vertices, edges, faces and contours.
 * BuildPortions first calls GetNumOfPortions, which flags collapsed grid sides, transposes the
 * grid when a column is collapsed, sizes the portions and reserves their ids. Each later
 * SetPortion call builds the piece at the (_row, _column) cursor and then advances it. The cursor,
 * counts and corner flags are therefore shared state, and GetNumOfPortions must run first. A
 * collapsed row becomes a fan around one corner vertex, and coinciding opposite sides of a
 * full-width portion are joined.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class SolidPortionBuilder
{
    /// <summary>
    /// Collapse flags are bit values so they can be combined in CornerInfo.Flags.
    /// </summary>
    private const int FirstRowCollapsed = 1;
    private const int LastRowCollapsed = 2;
    private const int FirstColumnCollapsed = 4;
    private const int LastColumnCollapsed = 8;

    /// <summary>
    /// Edge Type bits: every edge that InitializeEdges makes starts as CuttingEdge, and BorderEdge
    /// is OR-ed in where a node's flag bits mark that edge.
    /// </summary>
    private const int BorderEdge = 1;
    private const int CuttingEdge = 4;

    /// <summary>
    /// Start row and column of the portioning: 1 when the first row or column is collapsed,
    /// otherwise 0.
    /// </summary>
    private int _firstRow;
    private int _firstColumn;
    /// <summary>
    /// Top-left grid node of the next portion; portions step by one less than their size, so
    /// neighbours share a row or column of nodes.
    /// </summary>
    private int _row;
    private int _column;
    /// <summary>
    /// Exclusive end row and column of the portion being built.
    /// </summary>
    private int _endRow;
    private int _endColumn;
    /// <summary>
    /// Grid size in nodes; swapped when collapseFor1Axis transposes the grid.
    /// </summary>
    private int _rowCount;
    private int _columnCount;
    /// <summary>
    /// Largest portion size in nodes, from CalculatePrimaryDimensions.
    /// </summary>
    private int _portionRows;
    private int _portionColumns;
    /// <summary>
    /// Id given to the next portion; starts at the first id reserved in GetNumOfPortions.
    /// </summary>
    private int _portionId;
    private int _rowPortions;
    private int _columnPortions;
    /// <summary>
    /// Collapse flags plus the point of each collapsed side: Corners[0] first column, [1] last
    /// column, [2] first row, [3] last row.
    /// </summary>
    private CornerInfo _corners;
    /// <summary>
    /// Row-major node grid with node (r, c) at r * _columnCount + c; collapseFor1Axis replaces it
    /// with a transposed copy and leaves the caller's list as it was.
    /// </summary>
    private List<MNODE> _list;

    internal SolidPortionBuilder(List<MNODE> listOfPoints)
    {
        _list = listOfPoints;
        _firstRow = 0;
        _firstColumn = 0;
        _row = 0;
        _column = 0;
        _endRow = 0;
        _endColumn = 0;
        _rowCount = 0;
        _columnCount = 0;
        _portionRows = 0;
        _portionColumns = 0;
        _portionId = 0;
        _rowPortions = 0;
        _columnPortions = 0;
        _corners = new CornerInfo();
    }

    /// <summary>
    /// Returns the number of portions, or 0 as soon as one fails to build or validate. portionId is
    /// advanced by the full count before any portion is built, so it has moved even when 0 is
    /// returned.
    /// </summary>
    internal int BuildPortions(Solid _solid, ref int portionId, int numOfRows, int numOfColumns, double angleTol, double tolerance)
    {
        // The true argument selects the lu formulas in CalculatePrimaryDimensions.
        int portionCount = GetNumOfPortions(numOfRows, numOfColumns, ref portionId, true);

        for (int i = 0; i < portionCount; i++)
        {
            Solid.Portion portion = new Solid.Portion();

            // Any failing step ends the whole build; portions already built stay as they are.
            if (!SetPortion(portion, tolerance))
                return 0;

            if (!PortionValidator.FindEquivalentConnectedVertices(portion))
                return 0;

            if (!PortionValidator.FindEquivalentConnectedEdge(portion, _solid))
                return 0;
        }
        return portionCount;
    }

    /// <summary>
    /// Builds the portion at the cursor and moves the cursor on; returns false when the rows are
    /// used up or the integrity check fails.
    /// </summary>
    bool SetPortion(Solid.Portion portion, double tolerance)
    {
        // Past the last column, wrap to the next band of rows. The band starts on the previous
        // band's last row, so the two bands share it; with 8-row portions and 15 rows, rows 1–8
        // are followed by rows 8–14.
        if (_column >= _columnCount - 1)
        {
            _row = _row + _portionRows - 1;

            _column = _firstColumn;

            if (_row >= _rowCount - 1)
                return false;
        }

        // Column portions overlap by one node, so the count is the smallest that covers every
        // column. With 20 columns and 8-node portions, 20 / 7 = 2, but 2 portions cover only 2 * 8
        // - 1 = 15 columns, so the count becomes 3.
        if (_columnCount == _portionColumns)
        {
            _columnPortions = 1;
        }
        else
        {
            _columnPortions = _columnCount / (_portionColumns - 1);

            if (_columnCount > _columnPortions * _portionColumns - (_columnPortions - 1))
            {
                _columnPortions++;
            }
        }

        portion.Id = _portionId++;

        // A portion that fits takes its full size. Otherwise it is clipped to the grid, stopping
        // one row short when the last row is collapsed, because CreateEndColumn adds that row as a
        // single vertex. With _row 7, 8-row portions and 15 rows, _endRow is 15, or 14 with a
        // collapsed last row.
        if (_row + _portionRows < _rowCount)
        {
            _endRow = _row + _portionRows;
        }
        else if ((_corners.Flags & LastRowCollapsed) > 0)
        {
            _endRow = _rowCount - 1;
        }
        else
        {
            _endRow = _rowCount;
        }

        // Columns are clipped the same way, dropping a collapsed last column.
        if (_column + _portionColumns < _columnCount)
        {
            _endColumn = _column + _portionColumns;
        }
        else if ((_corners.Flags & LastColumnCollapsed) > 0)
        {
            _endColumn = _columnCount - 1;
        }
        else
        {
            _endColumn = _columnCount;
        }


        // Node counts of this portion in each direction; InitializeEdges numbers its edges from
        // these.
        int edgeRowCount = _endRow - _row;
        int edgeColCount = _endColumn - _column;
        InitializeEdges(portion, edgeRowCount, edgeColCount);
        var vertexCount = 0;
        // Copies the nodes row by row, so vertex k is node (k / edgeColCount, k % edgeColCount) of
        // the portion.
        for (int i = _row; i < _endRow; i++)
        {
            int listIndex = i * _columnCount + _column;

            for (int j = _column; j < _endColumn; j++)
            {
                var node = _list[listIndex + (j - _column)];
                portion._vertices[vertexCount] = new Point3D(node.X, node.Y, node.Z);

                // Nonzero node flags mark edges as BorderEdge: bit 16384 marks the edge down to
                // the next row and bit 32768 the edge right to the next column. Indices follow
                // InitializeEdges, with 2 * edgeColCount - 1 edges per node row; with 4 columns,
                // node (1, 2) has its down edge at 5 + 7 = 12 and its right edge at 13.
                if (node.num != 0)
                {
                    // A node in the last column has only a down edge, and has none at all on the
                    // last row.
                    if (j == _endColumn - 1)
                    {
                        if (i != _endRow - 1 && (node.num & 16384) != 0)
                        {
                            int index = (j - _column + 1) * 2 - 1 + (2 * edgeColCount - 1) * (i - _row);
                            portion.edgeDatas[index].Type |= BorderEdge;
                        }
                    }
                    else
                    {
                        if (i != _endRow - 1)
                        {
                            if ((node.num & 32768) != 0)
                            {
                                int i2 = (j - _column + 1) * 2 + (2 * edgeColCount - 1) * (i - _row);
                                portion.edgeDatas[i2].Type |= BorderEdge;
                            }

                            if ((node.num & 16384) != 0)
                            {
                                int i2 = (j - _column + 1) * 2 - 1 + (2 * edgeColCount - 1) * (i - _row);
                                portion.edgeDatas[i2].Type |= BorderEdge;
                            }
                        }
                        else
                        {
                            // The last node row has only right edges, numbered consecutively after
                            // the rows above.
                            if ((node.num & 32768) != 0)
                            {
                                int i2 = j - _column + 1 + (2 * edgeColCount - 1) * (i - _row);
                                portion.edgeDatas[i2].Type |= BorderEdge;
                            }
                        }
                    }
                }
                vertexCount++;
            }
        }

        // Counts grid vertices only; the fan builders append their corner vertex after these.
        portion.vertexCount = vertexCount;

        int type = 0;
        // Only the band starting at row 1 borders a collapsed first row, since _firstRow is 1
        // then. Type bits 1 and 2 tell SetWhichSide which fans were added.
        bool createStartColumn = _row == 1 && (_corners.Flags & FirstRowCollapsed) > 0;

        if (createStartColumn)
        {
            type = 1;

            CreateStartColumn(portion, edgeRowCount, edgeColCount, true);
        }

        // The band that stops one row short of the collapsed last row gets the end fan.
        bool createEndColumn = _endRow == _rowCount - 1 && (_corners.Flags & LastRowCollapsed) > 0;

        if (createEndColumn)
        {
            type |= 2;

            CreateEndColumn(portion, edgeRowCount, edgeColCount, true);
        }

        // Only a portion spanning the whole grid in one direction can have its opposite sides
        // meet; when SetWhichSide reports true, the portion must pass IntegrityCheck before Repair
        // runs.
        if ((_rowCount == _portionRows || _columnCount == _portionColumns) && SetWhichSide(portion, edgeRowCount, edgeColCount, type, tolerance))
        {
            if (!PortionValidator.IntegrityCheck(portion))
                return false;

            PortionValidator.Repair(portion);
        }

        // The next portion starts on this one's last column, sharing it.
        _column = _column + _portionColumns - 1;

        return true;
    }

    /// <summary>
    /// Joins opposite sides of the portion that coincide within tolerance, moving the duplicate
    /// side's face links onto the matching first side and re-pointing the edges that touched it. A
    /// single node row returns true. Otherwise the result is false only when neither the first and
    /// last rows nor the first and last columns coincide.
    /// </summary>
    bool SetWhichSide(Solid.Portion portion, int edgeRows, int edgeCols, int type, double tolerance)
    {
        int loop;
        int nextEdgeIndex;
        int prevEdgeIndex;
        int index = 0;
        int edgeIndex = 0;

        // A single node row closes into a loop when its two end nodes coincide: the last edge is
        // made to end at vertex 0.
        if (edgeRows == 1)
        {
            if (PointTolerance.AreEqual(portion._vertices[0], portion._vertices[edgeCols - 1], tolerance))
            {
                portion.edgeDatas[edgeCols - 1].EndVertex = 0;
                prevEdgeIndex = edgeCols - 1;

                // Joins the start fan: its last edge's previous-side links move to its first edge,
                // and the fan edge before the last points to the first. The end fan does the same
                // on its next side, and the last grid edge links to the end fan's first edge.
                if ((type & 1) > 0)
                {
                    index = 2 * edgeCols - 1;
                    nextEdgeIndex = edgeCols;

                    portion.edgeDatas[nextEdgeIndex].PreviousFace = portion.edgeDatas[index].PreviousFace;
                    portion.edgeDatas[nextEdgeIndex].PreviousEdge = portion.edgeDatas[index].PreviousEdge;
                    portion.edgeDatas[index].PreviousEdge = 0;
                    portion.edgeDatas[index].PreviousFace = 0;
                    index--;
                    portion.edgeDatas[index].NextEdge = -nextEdgeIndex;
                    prevEdgeIndex += edgeCols;
                }

                if ((type & 2) > 0)
                {
                    index = prevEdgeIndex + edgeCols;
                    nextEdgeIndex = prevEdgeIndex + 1;

                    portion.edgeDatas[nextEdgeIndex].NextFace = portion.edgeDatas[index].NextFace;
                    portion.edgeDatas[nextEdgeIndex].NextEdge = portion.edgeDatas[index].NextEdge;
                    portion.edgeDatas[index].NextEdge = 0;
                    portion.edgeDatas[index].NextFace = 0;
                    index = edgeCols - 1;
                    portion.edgeDatas[index].NextEdge = nextEdgeIndex;
                }
            }

            return true;
        }

        // collapseStart turns true at the first column whose top and bottom nodes differ, so it
        // stays false only when the first and last rows coincide.
        bool collapseStart = false;
        for (loop = 0; loop < edgeCols; loop++)
        {
            if (!PointTolerance.AreEqual(portion._vertices[loop], portion._vertices[(edgeRows - 1) * edgeCols + loop], tolerance))
            {
                collapseStart = true;
                break;
            }
        }

        // collapseEnd likewise stays false only when every row's first and last nodes coincide.
        bool collapseEnd = false;
        for (loop = 0; loop < edgeRows; loop++)
        {
            if (!PointTolerance.AreEqual(portion._vertices[loop * edgeCols], portion._vertices[(loop + 1) * edgeCols - 1], tolerance))
            {
                collapseEnd = true;
                break;
            }
        }

        // Index of the last bottom-row edge, equal to the grid's edge count; fan edges are
        // numbered from the next index on.
        prevEdgeIndex = (2 * edgeCols - 1) * (edgeRows - 1) + edgeCols - 1;

        // First and last rows coincide: for each column, the bottom edge's previous-side links
        // move to the matching top edge (index 2 * loop). The down edges reaching the last row are
        // re-pointed to end at top-row vertices instead.
        if (!collapseStart)
        {
            for (loop = 1; loop < edgeCols; loop++)
            {
                index = (2 * edgeCols - 1) * (edgeRows - 1) + loop;

                portion.edgeDatas[loop * 2].PreviousFace = portion.edgeDatas[index].PreviousFace;
                portion.edgeDatas[loop * 2].PreviousEdge = portion.edgeDatas[index].PreviousEdge;
                portion.edgeDatas[index].PreviousEdge = 0;
                portion.edgeDatas[index].PreviousFace = 0;

                edgeIndex = (2 * edgeCols - 1) * (edgeRows - 2) + 2 * loop + 1;
                portion.edgeDatas[edgeIndex].NextEdge = -2 * loop;
                portion.edgeDatas[edgeIndex].EndVertex = portion.edgeDatas[loop * 2].EndVertex;
                portion.edgeDatas[edgeIndex - 2].EndVertex = portion.edgeDatas[loop * 2].BeginVertex;
            }
        }

        // First and last columns coincide: in each cell row the right-side down edge hands its
        // next-side links to the left-side one, and the edges that ended on right-column vertices
        // are made to end on the matching left-column vertices.
        if (!collapseEnd)
        {
            for (loop = 1; loop < edgeRows; loop++)
            {
                index = (2 * edgeCols - 1) * loop;
                edgeIndex = (2 * edgeCols - 1) * (loop - 1) + 1;

                portion.edgeDatas[edgeIndex].NextFace = portion.edgeDatas[index].NextFace;
                portion.edgeDatas[edgeIndex].NextEdge = portion.edgeDatas[index].NextEdge;
                portion.edgeDatas[index].NextEdge = 0;
                portion.edgeDatas[index].NextFace = 0;
                portion.edgeDatas[index - 1].NextEdge = edgeIndex;
                portion.edgeDatas[index - 1].EndVertex = portion.edgeDatas[edgeIndex].BeginVertex;
                // NextEdge may be stored negated, so its absolute value gives the edge index.
                index = Math.Abs(portion.edgeDatas[edgeIndex].NextEdge);
                portion.edgeDatas[index].EndVertex = portion.edgeDatas[edgeIndex].EndVertex;
            }

            // Fan joins work as in the single-row case above.
            if ((type & 1) > 0)
            {
                index = prevEdgeIndex + edgeCols;
                nextEdgeIndex = prevEdgeIndex + 1;

                portion.edgeDatas[nextEdgeIndex].PreviousFace = portion.edgeDatas[index].PreviousFace;
                portion.edgeDatas[nextEdgeIndex].PreviousEdge = portion.edgeDatas[index].PreviousEdge;
                portion.edgeDatas[index].PreviousEdge = 0;
                portion.edgeDatas[index].PreviousFace = 0;
                index--;
                portion.edgeDatas[index].NextEdge = -nextEdgeIndex;
                prevEdgeIndex += edgeCols;
            }

            if ((type & 2) > 0)
            {
                index = prevEdgeIndex + edgeCols;
                nextEdgeIndex = prevEdgeIndex + 1;

                portion.edgeDatas[nextEdgeIndex].NextFace = portion.edgeDatas[index].NextFace;
                portion.edgeDatas[nextEdgeIndex].NextEdge = portion.edgeDatas[index].NextEdge;
                portion.edgeDatas[index].NextEdge = 0;
                portion.edgeDatas[index].NextFace = 0;

                index = (2 * edgeCols - 1) * (edgeRows - 1) + edgeCols - 1;
                portion.edgeDatas[index].NextEdge = nextEdgeIndex;
            }

            return true;
        }

        // The columns differ here, so true means the rows were joined above.
        if (!collapseStart)
            return true;

        return false;
    }

    /// <summary>
    /// Adds the fan for a collapsed first row: one corner vertex (Corners[2]) and edgeCols edges
    /// from each top-row vertex to it, making edgeCols - 1 triangular faces numbered after the
    /// existing faces. With edgeCols 4 and edgeRows 3, the grid's 17 edges and 6 faces gain edges
    /// 18–21 and faces 7–9.
    /// </summary>
    void CreateStartColumn(Solid.Portion portion, int edgeRows, int edgeCols, bool lu)
    {
        MNODE node;

        // The corner vertex goes right after the grid vertices, at index vertexCount.
        int vertexCount = portion.vertexCount;
        portion.vertexCount++;
        if (portion._vertices[vertexCount] == null)
        {
            portion._vertices[vertexCount] = new Point3D();
        }
        portion._vertices[vertexCount].X = _corners.Corners[2].X;
        portion._vertices[vertexCount].Y = _corners.Corners[2].Y;
        portion._vertices[vertexCount].Z = _corners.Corners[2].Z;

        int edgeIndex;
        int step;
        int nextEdgeIndex;
        int nEdgeDatasLength = portion.edgeCount;
        int beginVertex = 0;
        int listIndex = _column;

        // step is the distance between consecutive top-row edges: 1 for a single row (edges 1, 2,
        // 3…), 2 for the lu layout (edges 2, 4, 6…) and 3 otherwise; nextEdgeIndex starts on the
        // first of them.
        if (edgeRows == 1)
        {
            nextEdgeIndex = 1;
            step = 1;
        }
        else if (lu)
        {
            nextEdgeIndex = 2;
            step = 2;
        }
        else
        {
            nextEdgeIndex = 3;
            step = 3;
        }

        // faceCount is bumped so faceIndex names the first new face; it is set back to the last
        // used face at the end.
        portion.faceCount = portion.faceCount + 1;
        int faceIndex = portion.faceCount;

        for (int i = 1; i < edgeCols; i++)
        {
            portion.edgeCount = portion.edgeCount + 1;
            edgeIndex = portion.edgeCount;
            portion.edgeDatas[edgeIndex].BeginVertex = beginVertex;
            portion.edgeDatas[edgeIndex].EndVertex = vertexCount;
            // Each fan edge has the new face on its next side and the previous fan face on its
            // other side, and the top-row edge it meets gets this fan face on its previous side.
            portion.edgeDatas[edgeIndex].NextEdge = -(edgeIndex + 1);
            portion.edgeDatas[edgeIndex].NextFace = faceIndex;
            portion.edgeDatas[edgeIndex].PreviousEdge = -(nextEdgeIndex - step);
            portion.edgeDatas[edgeIndex].PreviousFace = faceIndex - 1;
            node = _list[listIndex++];
            portion.edgeDatas[edgeIndex].Type = 0;

            if ((node.num & 16384) != 0)
                portion.edgeDatas[edgeIndex].Type |= BorderEdge;
            else
                portion.edgeDatas[edgeIndex].Type |= CuttingEdge;

            portion.edgeDatas[nextEdgeIndex].PreviousEdge = edgeIndex;
            portion.edgeDatas[nextEdgeIndex].PreviousFace = faceIndex;
            portion.faces[faceIndex].FirstContour = faceIndex;
            portion.faces[faceIndex].FaceLabel = 0;
            portion.cycles[faceIndex].NextContour = 0;
            portion.cycles[faceIndex].FirstEdge = edgeIndex;

            beginVertex++;
            nextEdgeIndex += step;
            faceIndex++;
        }

        // The loop gave the first fan edge the last grid face on its previous side; both
        // previous-side links are cleared because no fan face lies there.
        portion.edgeDatas[nEdgeDatasLength + 1].PreviousEdge = 0;
        portion.edgeDatas[nEdgeDatasLength + 1].PreviousFace = 0;
        portion.edgeCount = portion.edgeCount + 1;

        // The closing fan edge from the last top-row vertex borders only the last fan face.
        int index2 = portion.edgeCount;
        portion.edgeDatas[index2].BeginVertex = beginVertex;
        portion.edgeDatas[index2].EndVertex = vertexCount;
        portion.edgeDatas[index2].NextEdge = 0;
        portion.edgeDatas[index2].NextFace = 0;

        node = _list[listIndex];
        portion.edgeDatas[index2].Type = 0;
        if ((node.num & 16384) != 0)
            portion.edgeDatas[index2].Type |= BorderEdge;
        else
            portion.edgeDatas[index2].Type |= CuttingEdge;

        portion.edgeDatas[index2].PreviousEdge = -(nextEdgeIndex - step);
        portion.edgeDatas[index2].PreviousFace = faceIndex - 1;
        // faceIndex ran one past the last created face; each fan face has one contour, so both
        // counts match.
        portion.faceCount = faceIndex - 1;
        portion.contourCount = faceIndex - 1;
    }

    /// <summary>
    /// Builds the counterpart of CreateStartColumn for a collapsed last row: corner vertex
    /// Corners[3] and fan edges from each vertex of the portion's last node row, with the fan faces
    /// on the next side of the last-row edges.
    /// </summary>
    void CreateEndColumn(Solid.Portion portion, int edgeRows, int edgeCols, bool lu)
    {
        MNODE node;

        int vertexCount = portion.vertexCount;
        portion.vertexCount++;
        if (portion._vertices[vertexCount] == null)
        {
            portion._vertices[vertexCount] = new Point3D();
        }
        portion._vertices[vertexCount].X = _corners.Corners[3].X;
        portion._vertices[vertexCount].Y = _corners.Corners[3].Y;
        portion._vertices[vertexCount].Z = _corners.Corners[3].Z;

        int edgeIndex;
        int nEdgeDatasLength;
        int chkVertexIndex;
        int num5;

        nEdgeDatasLength = portion.edgeCount;
        // chkVertexIndex is the first vertex of the portion's last node row, and num5 is that
        // row's first edge in InitializeEdges' numbering; with lu, edgeCols 4 and edgeRows 3, they
        // are 8 and 15.
        chkVertexIndex = edgeCols * (edgeRows - 1);
        if (lu)
        {
            num5 = ((edgeCols - 1) * 2 + 1) * (edgeRows - 1) + 1;
        }
        else
        {
            num5 = ((edgeCols - 1) * 3 + 1) * (edgeRows - 1) + 1;
        }

        portion.faceCount = portion.faceCount + 1;

        int faceIndex = portion.faceCount;
        // Edge types come from the grid's last row, starting at this portion's column.
        int listIndex = (_rowCount - 1) * _columnCount + _column;

        for (int i = 1; i < edgeCols; i++)
        {
            portion.edgeCount = portion.edgeCount + 1;

            edgeIndex = portion.edgeCount;
            portion.edgeDatas[edgeIndex].BeginVertex = chkVertexIndex;
            portion.edgeDatas[edgeIndex].EndVertex = vertexCount;
            portion.edgeDatas[edgeIndex].NextEdge = -(edgeIndex - 1);
            portion.edgeDatas[edgeIndex].NextFace = faceIndex - 1;
            portion.edgeDatas[edgeIndex].PreviousEdge = num5;
            portion.edgeDatas[edgeIndex].PreviousFace = faceIndex;
            node = _list[listIndex++];
            portion.edgeDatas[edgeIndex].Type = 0;

            if ((node.num & 16384) != 0)
                portion.edgeDatas[edgeIndex].Type |= BorderEdge;
            else
                portion.edgeDatas[edgeIndex].Type |= CuttingEdge;

            // The last-row edge gets the new fan face on its next side.
            portion.edgeDatas[num5].NextEdge = edgeIndex + 1;
            portion.edgeDatas[num5].NextFace = faceIndex;
            portion.faces[faceIndex].FirstContour = faceIndex;
            portion.faces[faceIndex].FaceLabel = 0;
            portion.cycles[faceIndex].NextContour = 0;
            // Unlike the start fan, the contour's first edge is stored as the negated fan edge.
            portion.cycles[faceIndex].FirstEdge = -edgeIndex;

            chkVertexIndex++;
            num5++;
            faceIndex++;
        }

        // The loop linked the first fan edge to the edge and face just before the fan; both
        // next-side links are cleared.
        portion.edgeDatas[nEdgeDatasLength + 1].NextEdge = 0;
        portion.edgeDatas[nEdgeDatasLength + 1].NextFace = 0;
        portion.edgeCount = portion.edgeCount + 1;

        // The closing fan edge borders only the last fan face, on its next side.
        int index2 = portion.edgeCount;
        portion.edgeDatas[index2].BeginVertex = chkVertexIndex;
        portion.edgeDatas[index2].EndVertex = vertexCount;
        portion.edgeDatas[index2].PreviousEdge = 0;
        portion.edgeDatas[index2].PreviousFace = 0;
        portion.edgeDatas[index2].NextEdge = -(index2 - 1);
        portion.edgeDatas[index2].NextFace = faceIndex - 1;

        node = _list[listIndex];
        portion.edgeDatas[index2].Type = 0;

        if ((node.num & 16384) != 0)
            portion.edgeDatas[index2].Type |= BorderEdge;
        else
            portion.edgeDatas[index2].Type |= CuttingEdge;

        portion.faceCount = faceIndex - 1;
        portion.contourCount = faceIndex - 1;
    }

    /// <summary>
    /// Numbers the portion's edges from 1. A single node row gets edgeCols - 1 edges and no faces.
    /// Otherwise each node row but the last adds, for each node, an edge down and an edge right,
    /// then a final down edge for the last column, so a row takes 2 * edgeCols - 1 indices; the
    /// last row adds edgeCols - 1 right edges. Each cell is one face with one contour, numbered
    /// from 1 in row-major order. With edgeCols 4 and edgeRows 3 that gives 17 edges and 6 faces.
    /// </summary>
    void InitializeEdges(Solid.Portion portion, int edgeRows, int edgeCols)
    {
        int edgeIndex = 1;
        var i = 0;
        var faceCount = 1;

        if (edgeRows == 1)
        {
            for (int j = 1; j < edgeCols; j++)
            {
                portion.edgeDatas[edgeIndex].BeginVertex = i;
                portion.edgeDatas[edgeIndex].EndVertex = (i + 1);
                portion.edgeDatas[edgeIndex].NextEdge = 0;
                portion.edgeDatas[edgeIndex].PreviousEdge = 0;
                portion.edgeDatas[edgeIndex].NextFace = 0;
                portion.edgeDatas[edgeIndex].PreviousFace = 0;
                portion.edgeDatas[edgeIndex].Type = CuttingEdge;
                edgeIndex++;
                i++;
            }

            portion.edgeCount = edgeIndex - 1;
            portion.faceCount = 0;
            portion.contourCount = 0;
            return;
        }

        for (var edgeRow = 1; edgeRow < edgeRows; edgeRow++)
        {
            var num3 = edgeIndex;

            for (int edgeCol = 1; edgeCol < edgeCols; edgeCol++)
            {
                portion.edgeDatas[edgeIndex].BeginVertex = i;
                portion.edgeDatas[edgeIndex].EndVertex = (i + edgeCols);
                // A down edge has the cell on its left as NextFace and the cell on its right as
                // PreviousFace; a right edge has the cell below as NextFace and the cell above as
                // PreviousFace. Links to cells outside the grid are cleared afterwards.
                portion.edgeDatas[edgeIndex].NextEdge = -(edgeIndex + (edgeCols - 1) * 2);
                portion.edgeDatas[edgeIndex].PreviousEdge = (edgeIndex + 1);
                portion.edgeDatas[edgeIndex].NextFace = (faceCount - 1);
                portion.edgeDatas[edgeIndex].PreviousFace = faceCount;
                portion.edgeDatas[edgeIndex].Type = CuttingEdge;
                portion.edgeDatas[edgeIndex + 1].BeginVertex = i;
                portion.edgeDatas[edgeIndex + 1].EndVertex = (i + 1);
                portion.edgeDatas[edgeIndex + 1].NextEdge = (edgeIndex + 2);
                portion.edgeDatas[edgeIndex + 1].PreviousEdge = -(edgeIndex - 2 * (edgeCols - 1) - 1);
                portion.edgeDatas[edgeIndex + 1].NextFace = faceCount;
                portion.edgeDatas[edgeIndex + 1].PreviousFace = faceCount - edgeCols + 1;
                portion.edgeDatas[edgeIndex + 1].Type = CuttingEdge;
                // The cell's contour begins at its top edge.
                portion.faces[faceCount].FirstContour = faceCount;
                portion.faces[faceCount].FaceLabel = 0;
                portion.cycles[faceCount].NextContour = 0;
                portion.cycles[faceCount].FirstEdge = edgeIndex + 1;
                edgeIndex += 2;
                i++;
                faceCount++;
            }

            // The last column's down edge has no cell to its right.
            portion.edgeDatas[edgeIndex].BeginVertex = i;
            portion.edgeDatas[edgeIndex].EndVertex = (i + edgeCols);
            portion.edgeDatas[edgeIndex].NextEdge = -(edgeIndex + 2 * (edgeCols - 1));
            portion.edgeDatas[edgeIndex].NextFace = (faceCount - 1);
            portion.edgeDatas[edgeIndex].PreviousEdge = 0;
            portion.edgeDatas[edgeIndex].PreviousFace = 0;
            portion.edgeDatas[edgeIndex].Type = CuttingEdge;
            // The row's first down edge has no cell to its left, so its next-side links are
            // cleared.
            portion.edgeDatas[num3].NextEdge = 0;
            portion.edgeDatas[num3].NextFace = 0;
            edgeIndex++;
            i++;
        }

        // Bottom edges link to the cell above and to the down edges beside it: with edgeCols 4 and
        // edgeRows 3 they are edges 15–17, edge 15 gets PreviousEdge -8, and edge 10 gets NextEdge
        // -15.
        for (var edgeCol = 1; edgeCol < edgeCols; edgeCol++)
        {
            portion.edgeDatas[edgeIndex].BeginVertex = i;
            portion.edgeDatas[edgeIndex].EndVertex = (i + 1);
            portion.edgeDatas[edgeIndex].NextEdge = 0;
            portion.edgeDatas[edgeIndex].PreviousEdge = -(edgeIndex - edgeCol - 2 * (edgeCols - 1) + 2 * (edgeCol - 1));
            portion.edgeDatas[edgeIndex].NextFace = 0;
            portion.edgeDatas[edgeIndex].PreviousFace = faceCount - edgeCols + edgeCol;
            portion.edgeDatas[edgeIndex].Type = CuttingEdge;
            portion.edgeDatas[edgeIndex - edgeCol - 2 * (edgeCols - 1) + 2 * edgeCol].NextEdge = -edgeIndex;
            edgeIndex++;
            i++;
        }

        // faceCount ran one past the last cell.
        portion.edgeCount = edgeIndex - 1;
        portion.faceCount = faceCount - 1;
        portion.contourCount = portion.faceCount;

        // Top-row right edges (2, 4, …) have no cell above them, so their previous-side links are
        // cleared.
        for (var edgeCol = 1; edgeCol < edgeCols; edgeCol++)
        {
            var index = edgeCol * 2;
            portion.edgeDatas[index].PreviousEdge = 0;
            portion.edgeDatas[index].PreviousFace = 0;
        }
    }

    /// <summary>
    /// Sets up the grid state and returns the number of portions; portionCounter is advanced by
    /// that number, and its old value becomes the first id.
    /// </summary>
    int GetNumOfPortions(int numOfRows, int numOfColumns, ref int portionCounter, bool lu)
    {
        _columnCount = numOfColumns;
        _rowCount = numOfRows;

        SetSurroundingSurface(_rowCount, _columnCount);

        // A collapsed first or last column is turned into a collapsed row by transposing the grid,
        // and the flags are then recomputed for the new shape.
        if ((_corners.Flags & FirstColumnCollapsed) > 0 || (_corners.Flags & LastColumnCollapsed) > 0)
        {
            if (!collapseFor1Axis(ref _rowCount, ref _columnCount))
            {
                return 0;
            }

            SetSurroundingSurface(_rowCount, _columnCount);
        }

        // A collapsed first column skips 1 column, a collapsed first row skips 1 row.
        _firstColumn = (_corners.Flags & FirstColumnCollapsed) > 0 ? 1 : 0;
        // FirstRowCollapsed is 1, so the mask itself is 1 or 0.
        _firstRow = _corners.Flags & FirstRowCollapsed;
        _row = _firstRow;
        _column = _firstColumn;

        // Portion sizes are chosen for the rows and columns left after skipping a collapsed first
        // row or column.
        int num = _rowCount - _firstRow;
        int num2 = _columnCount - _firstColumn;
        CalculatePrimaryDimensions(ref num, ref num2, lu);

        _portionRows = num;
        _portionColumns = num2;

        // The count is 1 when one portion already spans the columns left; otherwise it is the
        // smallest overlapping count that covers them.
        if (_columnCount - _firstColumn == _portionColumns)
        {
            _columnPortions = 1;
        }
        else
        {
            _columnPortions = _columnCount / (_portionColumns - 1);
            if (_columnCount > _columnPortions * _portionColumns - (_columnPortions - 1))
            {
                _columnPortions++;
            }
        }

        // Rows are counted the same way, with the skipped first row added back in the coverage
        // test. With 15 rows, _firstRow 1 and 8-row portions: 15 / 7 = 2, and 15 does not exceed 2
        // * 8 - 1 + 1 = 16, so there are 2 bands.
        if (_rowCount - _firstRow == _portionRows)
        {
            _rowPortions = 1;
        }
        else
        {
            _rowPortions = _rowCount / (_portionRows - 1);
            if (_rowCount > _rowPortions * _portionRows - (_rowPortions - 1) + _firstRow)
            {
                _rowPortions++;
            }
        }

        int num3 = _columnPortions * _rowPortions;
        _portionId = portionCounter;
        portionCounter += num3;

        return num3;
    }

    /// <summary>
    /// Sets a flag and stores the corner point when two neighbouring boundary nodes are equal by
    /// MNODE's ==: nodes 0 and 1 for the first row, node 0 and row 1's first node for the first
    /// column, the last two nodes for the last row, and the last node against the row above's last
    /// node for the last column. With 3 rows and 4 columns these are 0/1, 0/4, 11/10 and 11/7.
    /// </summary>
    void SetSurroundingSurface(int numOfRows, int numOfColumns)
    {
        // Flags are cleared so that a second call after transposition starts over.
        _corners.Flags = 0;
        MNODE xnode = _list[0];
        MNODE xnode2 = _list[1];

        // Top-Left corner
        if (xnode == xnode2)
        {
            _corners.Flags |= FirstRowCollapsed;

            _corners.Corners[2].X = xnode.X;
            _corners.Corners[2].Y = xnode.Y;
            _corners.Corners[2].Z = xnode.Z;
        }

        xnode2 = _list[numOfColumns];

        if (xnode == xnode2)
        {
            _corners.Flags |= FirstColumnCollapsed;

            _corners.Corners[0].X = xnode.X;
            _corners.Corners[0].Y = xnode.Y;
            _corners.Corners[0].Z = xnode.Z;
        }

        // Bottom-Right corner
        xnode2 = _list[numOfColumns * numOfRows - 2];
        xnode = _list[numOfColumns * numOfRows - 1];

        if (xnode == xnode2)
        {
            _corners.Flags |= LastRowCollapsed;

            _corners.Corners[3].X = xnode.X;
            _corners.Corners[3].Y = xnode.Y;
            _corners.Corners[3].Z = xnode.Z;
        }

        xnode2 = _list[numOfColumns * (numOfRows - 1) - 1];

        if (xnode == xnode2)
        {
            _corners.Flags |= LastColumnCollapsed;

            _corners.Corners[1].X = xnode.X;
            _corners.Corners[1].Y = xnode.Y;
            _corners.Corners[1].Z = xnode.Z;
        }
    }

    /// <summary>
    /// Shrinks the portion size until it holds at most 125 points, count is at most 400 and nfaces
    /// is at most 202. Each step halves the larger side and adds one; on a tie the columns shrink.
    /// With the lu formulas, 20 rows and 30 columns go 30→16 columns, 20→11 rows, then 16→9
    /// columns, giving 99 points, count 167 and nfaces 80.
    /// </summary>
    void CalculatePrimaryDimensions(ref int edgesPerRow, ref int edgesPerColumn, bool lu)
    {
        int numOfPoints = edgesPerRow * edgesPerColumn;

        int count;
        int nfaces;

        if (lu)
        {
            count = 2 * edgesPerRow * edgesPerColumn - 2 * edgesPerRow - edgesPerColumn;
            nfaces = (edgesPerRow - 1) * (edgesPerColumn - 1);
        }
        else
        {
            count = 3 * edgesPerRow * edgesPerColumn - 2 * edgesPerRow - edgesPerColumn;
            nfaces = 2 * (edgesPerRow - 1) * (edgesPerColumn - 1);
        }

        while (numOfPoints > 125 || count > 400 || nfaces > 202)
        {
            if (edgesPerRow > edgesPerColumn)
            {
                edgesPerRow = edgesPerRow / 2 + 1;
            }
            else
            {
                edgesPerColumn = edgesPerColumn / 2 + 1;
            }

            numOfPoints = edgesPerRow * edgesPerColumn;

            if (lu)
            {
                count = 2 * edgesPerRow * edgesPerColumn - 2 * edgesPerRow - edgesPerColumn;
                nfaces = (edgesPerRow - 1) * (edgesPerColumn - 1);
            }
            else
            {
                count = 3 * edgesPerRow * edgesPerColumn - 2 * edgesPerRow - edgesPerColumn;
                nfaces = 2 * (edgesPerRow - 1) * (edgesPerColumn - 1);
            }
        }
    }

    /// <summary>
    /// Always returns true. Example: the 2 × 3 grid a b c / d e f becomes a d / b e / c f, with 3
    /// rows and 2 columns.
    /// </summary>
    bool collapseFor1Axis(ref int nNodesX, ref int nNodesY)
    {
        var newList = new List<MNODE>();
        for (int j = 0; j < nNodesY; j++)
        {
            for (int i = 0; i < nNodesX; i++)
            {
                // Reads the row-major grid column by column, producing the transposed grid; the
                // counts are swapped to match.
                int num = i * nNodesY + j;
                MNODE node = _list[num];
                newList.Add(node);
            }
        }

        // Later indexing uses the swapped counts, so the list and both counts must change
        // together.
        _list = newList;
        var count = nNodesX;
        nNodesX = nNodesY;
        nNodesY = count;

        return true;
    }
}
