/*
 * Cuts a rows-by-columns grid of MNODE points into rectangular blocks and turns each block into a
 * Solid.Portion of vertices, edges, faces and contours, which is then added to a Solid. PlanBlocks
 * runs first: it finds borders collapsed to a point, transposes when a column has collapsed, and
 * sizes the blocks within fixed limits on nodes, edges and faces. BuildNextPortion then walks the
 * blocks left to right and then down, and neighbouring blocks share a row or column. For each
 * block it builds the topology, marks flagged edges, fans triangles onto collapsed rows and may
 * close wrap-around seams.
 */
using System; 




using System.Collections.Generic; 

using devDept.Eyeshot;

using devDept.Eyeshot.Entities;

using devDept.Geometry;

internal sealed class SolidPortionBuilder
{
	/// <summary>
	/// First usable row and column. Each is 1 when that border has collapsed to a point and is
	/// drawn as a pole instead.
	/// </summary>
	int rowStart;
	int columnStart;
	/// <summary>
	/// Top-left grid position of the block that BuildNextPortion builds next.
	/// </summary>
	int currentRow;
	int currentColumn;
	/// <summary>
	/// Exclusive end row and end column of the block just built.
	/// </summary>
	int rowEnd;
	int columnEnd;
	/// <summary>
	/// Grid size. Transpose swaps the two values.
	/// </summary>
	int rowCount;
	int columnCount;
	/// <summary>
	/// Block size in nodes, chosen by FitBlockSize. Adjacent blocks overlap by one row or column.
	/// </summary>
	int blockRows;
	int blockColumns;
	/// <summary>
	/// Id given to the next portion.
	/// </summary>
	int nextId;
	int rowBlocks;
	int columnBlocks;
	/// <summary>
	/// Collapse flags 1, 2, 4 and 8 set by DetectCollapsedEdges, together with the point each
	/// collapsed border shrank to.
	/// </summary>
	GridCornerInfo corners;
	/// <summary>
	/// Row-major grid of nodes, rowCount by columnCount.
	/// </summary>
	List<MNODE> nodes;
	/// <summary>
	/// Keeps the caller's list by reference. Transpose swaps in a new list, so the caller's list is
	/// not reordered.
	/// </summary>
	internal SolidPortionBuilder(List<MNODE> gridNodes)
	{
	    nodes = gridNodes;
	    rowStart = 0;
	    columnStart = 0;
	    currentRow = 0;
	    currentColumn = 0;
	    rowEnd = 0;
	    columnEnd = 0;
	    rowCount = 0;
	    columnCount = 0;
	    blockRows = 0;
	    blockColumns = 0;
	    nextId = 0;
	    rowBlocks = 0;
	    columnBlocks = 0;
	    corners = new GridCornerInfo();
	}
	
	/// <summary>
	/// Plans the blocks, then builds, validates and adds one portion per block in order. The first
	/// failure returns 0, and by then PlanBlocks has already advanced firstId by the planned count.
	/// </summary>
	internal int CreatePortions(Solid solid, ref int firstId, int rows, int columns, double precision, double tolerance)
	{
	    int count = PlanBlocks(rows, columns, ref firstId, true);
	    for (int block = 0; block < count; block++)
	    {
	        Solid.Portion portion = new Solid.Portion();
	        if (!BuildNextPortion(portion, tolerance))
	        {
	            return 0;
	        }
	        if (!SolidBoolean.ValidatePortion(portion))
	        {
	            return 0;
	        }
	        if (!SolidBoolean.AddPortionToSolid(portion, solid))
	        {
	            return 0;
	        }
	    }
	    return count;
	}
	
	/// <summary>
	/// Called once per block. When the previous block reached the last column, the walk moves down
	/// by blockRows - 1, so the new block row reuses the previous bottom row. It returns false once
	/// that row is the grid's last.
	/// </summary>
	bool BuildNextPortion(Solid.Portion portion, double tolerance)
	{
	    if (currentColumn >= columnCount - 1)
	    {
	        currentRow = currentRow + blockRows - 1;
	        currentColumn = columnStart;
	        if (currentRow >= rowCount - 1)
	        {
	            return false;
	        }
	    }
	    // Recomputes the column block count with the same formula that PlanBlocks uses.
	    if (columnCount == blockColumns)
	    {
	        columnBlocks = 1;
	    }
	    else
	    {
	        columnBlocks = columnCount / (blockColumns - 1);
	        if (columnCount > columnBlocks * blockColumns - (columnBlocks - 1))
	        {
	            columnBlocks = columnBlocks + 1;
	        }
	    }
	    portion.Id = nextId++;
	    // The row end is exclusive. A full block ends blockRows below, and the last block stops at
	    // rowCount. It stops at rowCount - 1 instead when flag 2 marks the final row as collapsed,
	    // leaving that row to AddTopPole.
	    if (currentRow + blockRows < rowCount)
	    {
	        rowEnd = currentRow + blockRows;
	    }
	    else if ((corners.Flags & 2) > 0)
	    {
	        rowEnd = rowCount - 1;
	    }
	    else
	    {
	        rowEnd = rowCount;
	    }
	    // Columns follow the same rule, with flag 8 holding back the final column.
	    if (currentColumn + blockColumns < columnCount)
	    {
	        columnEnd = currentColumn + blockColumns;
	    }
	    else if ((corners.Flags & 8) > 0)
	    {
	        columnEnd = columnCount - 1;
	    }
	    else
	    {
	        columnEnd = columnCount;
	    }
	    MNODE node;
	    int row, column, width, edge;
	    // BuildGridTopology must number the edges before the bit checks below can set Type on
	    // them.
	    int height = rowEnd - currentRow;
	    width = columnEnd - currentColumn;
	    BuildGridTopology(portion, height, width);
	    int vertex = 0;
	    // Vertices are stored row-major, localRow * width + localColumn, and row * columnCount +
	    // column is the node each one is copied from.
	    for (row = currentRow; row < rowEnd; row++)
	    {
	        int rowOffset = row * columnCount + currentColumn;
	        for (column = currentColumn; column < columnEnd; column++)
	        {
	            node = nodes[rowOffset + (column - currentColumn)];
	            portion._vertices[vertex] = new Point3D(node.X, node.Y, node.Z);
	            // A nonzero num carries edge bits: 16384 flags the edge toward the next row and
	            // 32768 the edge toward the next column. A flagged edge gets bit 1 of Type on top
	            // of the 4 that BuildGridTopology set. Rows hold 2w - 1 edges numbered from 1, so
	            // local row r and column c own edge (2w-1)r + 2c + 1 toward the next row and the
	            // following edge toward the next column. Width 3, r 1, c 1 gives edges 8 and 9.
	            if (node.num > 0 || node.num < 0)
	            {
	                if (column == columnEnd - 1)
	                {
	                    if (row != rowEnd - 1)
	                    {
	                        if ((node.num & 16384) > 0 || (node.num & 16384) < 0)
	                        {
	                            edge = (column - currentColumn + 1) * 2 - 1 + (2 * width - 1) * (row - currentRow);
	                            portion.Edges[edge].Type |= 1;
	                        }
	                    }
	                }
	                else if (row != rowEnd - 1)
	                {
	                    if ((node.num & 32768) > 0 || (node.num & 32768) < 0)
	                    {
	                        edge = (column - currentColumn + 1) * 2 + (2 * width - 1) * (row - currentRow);
	                        portion.Edges[edge].Type |= 1;
	                    }
	                    if ((node.num & 16384) > 0 || (node.num & 16384) < 0)
	                    {
	                        edge = (column - currentColumn + 1) * 2 - 1 + (2 * width - 1) * (row - currentRow);
	                        portion.Edges[edge].Type |= 1;
	                    }
	                }
	                else
	                {
	                    if ((node.num & 32768) > 0 || (node.num & 32768) < 0)
	                    {
	                        // The last grid row holds only edges toward the next column. They are
	                        // numbered one after another after the earlier rows, so c is not
	                        // doubled here.
	                        edge = column - currentColumn + 1 + (2 * width - 1) * (row - currentRow);
	                        portion.Edges[edge].Type |= 1;
	                    }
	                }
	            }
	            vertex = vertex + 1;
	        }
	    }
	    portion.VertexCount = vertex;
	    // poles records which fans were added, bit 1 for the bottom fan and bit 2 for the top fan,
	    // so CloseSeams can relink their spoke edges. The bottom fan belongs only to the first
	    // block row, which starts at row 1 when row 0 has collapsed.
	    int poles = 0;
	    if (currentRow == 1 && (corners.Flags & 1) > 0)
	    {
	        poles = 1;
	        AddBottomPole(portion, height, width, true);
	    }
	    if (rowEnd == rowCount - 1 && (corners.Flags & 2) > 0)
	    {
	        poles = poles | 2;
	        AddTopPole(portion, height, width, true);
	    }
	    // Seams can wrap only when one block spans the whole grid along rows or along columns.
	    // When CloseSeams reports true, the edges and vertices are compacted, and a failed edge
	    // compaction fails the portion.
	    if (rowCount == blockRows || columnCount == blockColumns)
	    {
	        if (CloseSeams(portion, height, width, poles, tolerance))
	        {
	            if (!SolidBoolean.CompactEdges(portion))
	            {
	                return false;
	            }
	            SolidBoolean.CompactVertices(portion);
	        }
	    }
	    // The next block starts on this block's last column, so neighbouring blocks share that
	    // column.
	    currentColumn = currentColumn + blockColumns - 1;
	    return true;
	}
	
	/// <summary>
	/// Joins opposite borders whose vertices coincide within tolerance. With a single row, it
	/// closes the chain by ending edge columns - 1 at vertex 0, and it returns true in every case.
	/// With several rows, it compares the first row against the last and the first column against
	/// the last. For each closed seam, it moves the face links of the duplicate border edges onto
	/// the matching opposite edges, clears the duplicates' links and redirects their end vertices.
	/// It returns true when either seam closes.
	/// </summary>
	bool CloseSeams(Solid.Portion portion, int rows, int columns, int poles, double tolerance)
	{
	    int source, index, target, last, rowSeamOpen;
	    int columnSeamOpen = 0;
	    rowSeamOpen = 0;
	    if (rows == 1)
	    {
	        if (Utility3D.AreEqualWithin(portion._vertices[0], portion._vertices[columns - 1], tolerance))
	        {
	            portion.Edges[columns - 1].EndVertex = 0;
	            last = columns - 1;
	            if ((poles & 1) > 0)
	            {
	                // Bottom fan spokes come after the grid edges, from columns up to 2 * columns
	                // - 1. The last spoke's previous-side links move onto the first spoke, and
	                // last skips past the fan so that the top fan is found next.
	                source = 2 * columns - 1;
	                target = columns;
	                portion.Edges[target].PreviousFace = portion.Edges[source].PreviousFace;
	                portion.Edges[target].PreviousEdge = portion.Edges[source].PreviousEdge;
	                portion.Edges[source].PreviousEdge = 0;
	                portion.Edges[source].PreviousFace = 0;
	                source = source - 1;
	                portion.Edges[source].NextEdge = -target;
	                last = last + columns;
	            }
	            if ((poles & 2) > 0)
	            {
	                source = last + columns;
	                target = last + 1;
	                portion.Edges[target].NextFace = portion.Edges[source].NextFace;
	                portion.Edges[target].NextEdge = portion.Edges[source].NextEdge;
	                portion.Edges[source].NextEdge = 0;
	                portion.Edges[source].NextFace = 0;
	                source = columns - 1;
	                portion.Edges[source].NextEdge = target;
	            }
	        }
	        return true;
	    }
	    else
	    {
	        for (index = 0; index < columns; index++)
	        {
	            if (!Utility3D.AreEqualWithin(portion._vertices[index], portion._vertices[(rows - 1) * columns + index], tolerance))
	            {
	                rowSeamOpen = 1;
	                break;
	            }
	        }
	        for (index = 0; index < rows; index++)
	        {
	            if (!Utility3D.AreEqualWithin(portion._vertices[index * columns], portion._vertices[(index + 1) * columns - 1], tolerance))
	            {
	                columnSeamOpen = 1;
	                break;
	            }
	        }
	        // last is the index of the last grid edge, (2c-1)(rows-1) + c - 1, and the pole spokes
	        // follow it. For 3 rows and 4 columns it is 7 * 2 + 3 = 17.
	        last = (2 * columns - 1) * (rows - 1) + columns - 1;
	        if (rowSeamOpen == 0)
	        {
	            // Row seam: the bottom row's edges duplicate top-row edges 2, 4 and so on. Their
	            // previous-side faces move up to the top row, and the second-to-last row's
	            // vertical edges are pointed at the top edges and end on top-row vertices.
	            for (index = 1; index < columns; index++)
	            {
	                source = (2 * columns - 1) * (rows - 1) + index;
	                portion.Edges[index * 2].PreviousFace = portion.Edges[source].PreviousFace;
	                portion.Edges[index * 2].PreviousEdge = portion.Edges[source].PreviousEdge;
	                portion.Edges[source].PreviousEdge = 0;
	                portion.Edges[source].PreviousFace = 0;
	                target = (2 * columns - 1) * (rows - 2) + 2 * index + 1;
	                portion.Edges[target].NextEdge = -2 * index;
	                portion.Edges[target].EndVertex = portion.Edges[index * 2].EndVertex;
	                portion.Edges[target - 2].EndVertex = portion.Edges[index * 2].BeginVertex;
	            }
	        }
	        if (columnSeamOpen == 0)
	        {
	            // Column seam: source is the last edge of row index - 1, on the right border, and
	            // target is that row's first edge, on the left border. source's next-side face
	            // moves to target. The row's last edge toward the next column now continues into
	            // target and ends at target's begin vertex. The edge that target now continues
	            // into is made to end where target ends.
	            for (index = 1; index < rows; index++)
	            {
	                source = (2 * columns - 1) * index;
	                target = (2 * columns - 1) * (index - 1) + 1;
	                portion.Edges[target].NextFace = portion.Edges[source].NextFace;
	                portion.Edges[target].NextEdge = portion.Edges[source].NextEdge;
	                portion.Edges[source].NextEdge = 0;
	                portion.Edges[source].NextFace = 0;
	                portion.Edges[source - 1].NextEdge = target;
	                portion.Edges[source - 1].EndVertex = portion.Edges[target].BeginVertex;
	                source = Math.Abs(portion.Edges[target].NextEdge);
	                portion.Edges[source].EndVertex = portion.Edges[target].EndVertex;
	            }
	            // With a closed column seam, the last bottom spoke (last + columns) duplicates the
	            // first (last + 1), so its previous-side links move onto the first.
	            if ((poles & 1) > 0)
	            {
	                source = last + columns;
	                target = last + 1;
	                portion.Edges[target].PreviousFace = portion.Edges[source].PreviousFace;
	                portion.Edges[target].PreviousEdge = portion.Edges[source].PreviousEdge;
	                portion.Edges[source].PreviousEdge = 0;
	                portion.Edges[source].PreviousFace = 0;
	                source = source - 1;
	                portion.Edges[source].NextEdge = -target;
	                last = last + columns;
	            }
	            // The same relinking is done for the top fan, whose last spoke hands its next-side
	            // links to its first spoke.
	            if ((poles & 2) > 0)
	            {
	                source = last + columns;
	                target = last + 1;
	                portion.Edges[target].NextFace = portion.Edges[source].NextFace;
	                portion.Edges[target].NextEdge = portion.Edges[source].NextEdge;
	                portion.Edges[source].NextEdge = 0;
	                portion.Edges[source].NextFace = 0;
	                source = (2 * columns - 1) * (rows - 1) + columns - 1;
	                portion.Edges[source].NextEdge = target;
	            }
	            return true;
	        }
	        // Only a closed row seam still reports success here. The pole spokes are not relinked
	        // in that case.
	        if (rowSeamOpen == 0)
	        {
	            return true;
	        }
	        return false;
	    }
	}
	
	/// <summary>
	/// Fans triangles from the portion's first vertex row to a new apex vertex placed at
	/// Corners[2]. It appends columns spoke edges and columns - 1 faces, and each face's contour
	/// starts at its spoke. link walks the first row's edges toward the next column, with a step of
	/// 1 for a single row, 2 for the quad layout and 3 otherwise, and each linked edge gets the new
	/// face on its previous side. With 4 columns in the quad layout, the spokes start at vertices 0
	/// to 3 and the links are edges 2, 4 and 6.
	/// </summary>
	void AddBottomPole(Solid.Portion portion, int rows, int columns, bool quads)
	{
	    int edge, face, next, link;
	    int apex = portion.VertexCount;
	    portion.VertexCount = portion.VertexCount + 1;
	    // The vertex slot past the grid may be null, so a point is created before the apex
	    // coordinates are written.
	    if (portion._vertices[apex] == (Point3D)null)
	    {
	        portion._vertices[apex] = new Point3D();
	    }
	    portion._vertices[apex].X = corners.Corners[2].X;
	    portion._vertices[apex].Y = corners.Corners[2].Y;
	    portion._vertices[apex].Z = corners.Corners[2].Z;
	    int step;
	    MNODE node;
	    int vertex, nodeIndex, column;
	    int firstEdge = portion.EdgeCount;
	    vertex = 0;
	    if (rows == 1)
	    {
	        link = 1;
	        step = 1;
	    }
	    else if (quads)
	    {
	        link = 2;
	        step = 2;
	    }
	    else
	    {
	        link = 3;
	        step = 3;
	    }
	    Solid.Portion faceOwner = portion;
	    next = faceOwner.FaceCount + 1;
	    faceOwner.FaceCount = next;
	    face = next;
	    nodeIndex = currentColumn;
	    for (column = 1; column < columns; column++)
	    {
	        Solid.Portion edgeOwner = portion;
	        next = edgeOwner.EdgeCount + 1;
	        edgeOwner.EdgeCount = next;
	        edge = next;
	        portion.Edges[edge].BeginVertex = vertex;
	        portion.Edges[edge].EndVertex = apex;
	        portion.Edges[edge].NextEdge = -(edge + 1);
	        portion.Edges[edge].NextFace = face;
	        portion.Edges[edge].PreviousEdge = -(link - step);
	        portion.Edges[edge].PreviousFace = face - 1;
	        // Spoke Type comes from bit 16384 of the matching node in grid row 0, starting at
	        // currentColumn: 1 when the bit is set, 4 otherwise.
	        node = nodes[nodeIndex++];
	        portion.Edges[edge].Type = 0;
	        if ((node.num & 16384) > 0 || (node.num & 16384) < 0)
	        {
	            portion.Edges[edge].Type |= 1;
	        }
	        else
	        {
	            portion.Edges[edge].Type |= 4;
	        }
	        portion.Edges[link].PreviousEdge = edge;
	        portion.Edges[link].PreviousFace = face;
	        portion.Faces[face].FirstContour = face;
	        portion.Faces[face].FaceLabel = 0;
	        portion.Contours[face].NextContour = 0;
	        portion.Contours[face].FirstEdge = edge;
	        vertex = vertex + 1;
	        link = link + step;
	        face = face + 1;
	    }
	    // The first spoke has no earlier fan face beside it, so its previous-side links are
	    // cleared. The final spoke likewise gets no next-side links.
	    portion.Edges[firstEdge + 1].PreviousEdge = 0;
	    portion.Edges[firstEdge + 1].PreviousFace = 0;
	    Solid.Portion lastEdgeOwner = portion;
	    next = lastEdgeOwner.EdgeCount + 1;
	    lastEdgeOwner.EdgeCount = next;
	    edge = next;
	    portion.Edges[edge].BeginVertex = vertex;
	    portion.Edges[edge].EndVertex = apex;
	    portion.Edges[edge].NextEdge = 0;
	    portion.Edges[edge].NextFace = 0;
	    node = nodes[nodeIndex];
	    portion.Edges[edge].Type = 0;
	    if ((node.num & 16384) > 0 || (node.num & 16384) < 0)
	    {
	        portion.Edges[edge].Type |= 1;
	    }
	    else
	    {
	        portion.Edges[edge].Type |= 4;
	    }
	    portion.Edges[edge].PreviousEdge = -(link - step);
	    portion.Edges[edge].PreviousFace = face - 1;
	    Solid.Portion contourOwner = portion;
	    Solid.Portion countOwner = portion;
	    // face has run one past the last face used. FaceCount becomes that last face, and
	    // ContourCount matches it, one contour per face.
	    int lastFace = face - 1;
	    face = lastFace;
	    next = lastFace;
	    countOwner.FaceCount = lastFace;
	    contourOwner.ContourCount = next;
	}
	
	/// <summary>
	/// Mirror of AddBottomPole for the portion's last vertex row, with the apex at Corners[3].
	/// vertex starts at columns * (rows - 1), and link starts at the first edge of the last grid
	/// row. Each spoke points back at the previous spoke, and each face's contour starts at the
	/// reversed spoke, -edge. Node bits come from grid row rowCount - 1.
	/// </summary>
	void AddTopPole(Solid.Portion portion, int rows, int columns, bool quads)
	{
	    int edge, face, next;
	    int apex = portion.VertexCount;
	    portion.VertexCount = portion.VertexCount + 1;
	    if (portion._vertices[apex] == (Point3D)null)
	    {
	        portion._vertices[apex] = new Point3D();
	    }
	    portion._vertices[apex].X = corners.Corners[3].X;
	    portion._vertices[apex].Y = corners.Corners[3].Y;
	    portion._vertices[apex].Z = corners.Corners[3].Z;
	    int link;
	    MNODE node;
	    int vertex, nodeIndex, column;
	    int firstEdge = portion.EdgeCount;
	    vertex = columns * (rows - 1);
	    if (quads)
	    {
	        link = ((columns - 1) * 2 + 1) * (rows - 1) + 1;
	    }
	    else
	    {
	        link = ((columns - 1) * 3 + 1) * (rows - 1) + 1;
	    }
	    Solid.Portion faceOwner = portion;
	    next = faceOwner.FaceCount + 1;
	    faceOwner.FaceCount = next;
	    face = next;
	    nodeIndex = (rowCount - 1) * columnCount + currentColumn;
	    for (column = 1; column < columns; column++)
	    {
	        Solid.Portion edgeOwner = portion;
	        next = edgeOwner.EdgeCount + 1;
	        edgeOwner.EdgeCount = next;
	        edge = next;
	        portion.Edges[edge].BeginVertex = vertex;
	        portion.Edges[edge].EndVertex = apex;
	        portion.Edges[edge].NextEdge = -(edge - 1);
	        portion.Edges[edge].NextFace = face - 1;
	        portion.Edges[edge].PreviousEdge = link;
	        portion.Edges[edge].PreviousFace = face;
	        node = nodes[nodeIndex++];
	        portion.Edges[edge].Type = 0;
	        if ((node.num & 16384) > 0 || (node.num & 16384) < 0)
	        {
	            portion.Edges[edge].Type |= 1;
	        }
	        else
	        {
	            portion.Edges[edge].Type |= 4;
	        }
	        portion.Edges[link].NextEdge = edge + 1;
	        portion.Edges[link].NextFace = face;
	        portion.Faces[face].FirstContour = face;
	        portion.Faces[face].FaceLabel = 0;
	        portion.Contours[face].NextContour = 0;
	        portion.Contours[face].FirstEdge = -edge;
	        vertex = vertex + 1;
	        link = link + 1;
	        face = face + 1;
	    }
	    // The first spoke has no fan face on its next side, and the final spoke has none on its
	    // previous side.
	    portion.Edges[firstEdge + 1].NextEdge = 0;
	    portion.Edges[firstEdge + 1].NextFace = 0;
	    Solid.Portion lastEdgeOwner = portion;
	    next = lastEdgeOwner.EdgeCount + 1;
	    lastEdgeOwner.EdgeCount = next;
	    edge = next;
	    portion.Edges[edge].BeginVertex = vertex;
	    portion.Edges[edge].EndVertex = apex;
	    portion.Edges[edge].PreviousEdge = 0;
	    portion.Edges[edge].PreviousFace = 0;
	    portion.Edges[edge].NextEdge = -(edge - 1);
	    portion.Edges[edge].NextFace = face - 1;
	    node = nodes[nodeIndex];
	    portion.Edges[edge].Type = 0;
	    if ((node.num & 16384) > 0 || (node.num & 16384) < 0)
	    {
	        portion.Edges[edge].Type |= 1;
	    }
	    else
	    {
	        portion.Edges[edge].Type |= 4;
	    }
	    Solid.Portion contourOwner = portion;
	    Solid.Portion countOwner = portion;
	    int lastFace = face - 1;
	    face = lastFace;
	    next = lastFace;
	    countOwner.FaceCount = lastFace;
	    contourOwner.ContourCount = next;
	}
	
	/// <summary>
	/// Numbers vertices row-major and edges from 1. Every row except the last holds, for each cell,
	/// an edge to the next row followed by an edge to the next column, then one closing edge to the
	/// next row, 2 * columns - 1 edges in all. The last row adds columns - 1 edges. Each cell gets
	/// a face and a contour with the same index. Links are signed edge references whose absolute
	/// value names the edge. A 3 by 3 grid gives 12 edges and 4 faces.
	/// </summary>
	void BuildGridTopology(Solid.Portion portion, int rows, int columns)
	{
	    int edge = 1;
	    int vertex = 0;
	    int face = 1;
	    int column;
	    // A single row has no faces, so it becomes a plain chain of columns - 1 edges.
	    if (rows == 1)
	    {
	        for (column = 1; column < columns; column++)
	        {
	            portion.Edges[edge].BeginVertex = vertex;
	            portion.Edges[edge].EndVertex = vertex + 1;
	            portion.Edges[edge].NextEdge = 0;
	            portion.Edges[edge].PreviousEdge = 0;
	            portion.Edges[edge].NextFace = 0;
	            portion.Edges[edge].PreviousFace = 0;
	            portion.Edges[edge].Type = 4;
	            edge = edge + 1;
	            vertex = vertex + 1;
	        }
	        portion.EdgeCount = edge - 1;
	        portion.FaceCount = 0;
	        portion.ContourCount = 0;
	        return;
	    }
	    for (int row = 1; row < rows; row++)
	    {
	        int rowFirstEdge = edge;
	        for (column = 1; column < columns; column++)
	        {
	            portion.Edges[edge].BeginVertex = vertex;
	            portion.Edges[edge].EndVertex = vertex + columns;
	            portion.Edges[edge].NextEdge = -(edge + (columns - 1) * 2);
	            portion.Edges[edge].PreviousEdge = edge + 1;
	            portion.Edges[edge].NextFace = face - 1;
	            portion.Edges[edge].PreviousFace = face;
	            portion.Edges[edge].Type = 4;
	            portion.Edges[edge + 1].BeginVertex = vertex;
	            portion.Edges[edge + 1].EndVertex = vertex + 1;
	            portion.Edges[edge + 1].NextEdge = edge + 2;
	            portion.Edges[edge + 1].PreviousEdge = -(edge - 2 * (columns - 1) - 1);
	            portion.Edges[edge + 1].NextFace = face;
	            portion.Edges[edge + 1].PreviousFace = face - columns + 1;
	            portion.Edges[edge + 1].Type = 4;
	            portion.Faces[face].FirstContour = face;
	            portion.Faces[face].FaceLabel = 0;
	            portion.Contours[face].NextContour = 0;
	            portion.Contours[face].FirstEdge = edge + 1;
	            edge = edge + 2;
	            vertex = vertex + 1;
	            face = face + 1;
	        }
	        portion.Edges[edge].BeginVertex = vertex;
	        portion.Edges[edge].EndVertex = vertex + columns;
	        portion.Edges[edge].NextEdge = -(edge + 2 * (columns - 1));
	        portion.Edges[edge].NextFace = face - 1;
	        portion.Edges[edge].PreviousEdge = 0;
	        portion.Edges[edge].PreviousFace = 0;
	        portion.Edges[edge].Type = 4;
	        // The row's first vertical edge lies on the left border, so its next-side links are
	        // cleared. The closing edge set above has no previous-side links.
	        portion.Edges[rowFirstEdge].NextEdge = 0;
	        portion.Edges[rowFirstEdge].NextFace = 0;
	        edge = edge + 1;
	        vertex = vertex + 1;
	    }
	    for (column = 1; column < columns; column++)
	    {
	        portion.Edges[edge].BeginVertex = vertex;
	        portion.Edges[edge].EndVertex = vertex + 1;
	        portion.Edges[edge].NextEdge = 0;
	        portion.Edges[edge].PreviousEdge = -(edge - column - 2 * (columns - 1) + 2 * (column - 1));
	        portion.Edges[edge].NextFace = 0;
	        portion.Edges[edge].PreviousFace = face - columns + column;
	        portion.Edges[edge].Type = 4;
	        portion.Edges[edge - column - 2 * (columns - 1) + 2 * column].NextEdge = -edge;
	        edge = edge + 1;
	        vertex = vertex + 1;
	    }
	    portion.EdgeCount = edge - 1;
	    portion.FaceCount = face - 1;
	    portion.ContourCount = face - 1;
	    // Top-row edges 2, 4 and so on also lie on a border, with no face on their previous side.
	    for (column = 1; column < columns; column++)
	    {
	        edge = column * 2;
	        portion.Edges[edge].PreviousEdge = 0;
	        portion.Edges[edge].PreviousFace = 0;
	    }
	}
	
	/// <summary>
	/// Must run before BuildNextPortion. It records the grid size, detects collapsed borders, skips
	/// a collapsed first row or column, sizes the blocks and counts them. Portion ids start at the
	/// incoming firstId, which is advanced by the count for the caller.
	/// </summary>
	int PlanBlocks(int rows, int columns, ref int firstId, bool quads)
	{
	    columnCount = columns;
	    rowCount = rows;
	    DetectCollapsedEdges(rowCount, columnCount);
	    // Flags 4 and 8 mark a collapsed first or last column. Transposing turns that column into
	    // a row, and poles are built only for flags 1 and 2, so detection is run again.
	    if ((corners.Flags & 4) > 0 || (corners.Flags & 8) > 0)
	    {
	        if (!Transpose(ref rowCount, ref columnCount))
	        {
	            return 0;
	        }
	        DetectCollapsedEdges(rowCount, columnCount);
	    }
	    // Flag 4 is the value 4, not 1, so it is mapped to a start column of 1 when set.
	    columnStart = (corners.Flags & 4) > 0 ? 1 : 0;
	    // Flag 1 has the value 1, so the masked flags give the start row directly.
	    rowStart = corners.Flags & 1;
	    currentRow = rowStart;
	    currentColumn = columnStart;
	    int blockRowCount = rowCount - rowStart;
	    int blockColumnCount = columnCount - columnStart;
	    FitBlockSize(ref blockRowCount, ref blockColumnCount, quads);
	    blockRows = blockRowCount;
	    blockColumns = blockColumnCount;
	    if (columnCount - columnStart == blockColumns)
	    {
	        columnBlocks = 1;
	    }
	    else
	    {
	        // Neighbouring blocks share a column, so each further block covers blockColumns - 1
	        // new columns. With 20 columns and blocks of 11, 20 / 10 gives 2, and since 20 is not
	        // above 2 * 11 - 1 = 21, no third block is added.
	        columnBlocks = columnCount / (blockColumns - 1);
	        if (columnCount > columnBlocks * blockColumns - (columnBlocks - 1))
	        {
	            columnBlocks = columnBlocks + 1;
	        }
	    }
	    if (rowCount - rowStart == blockRows)
	    {
	        rowBlocks = 1;
	    }
	    else
	    {
	        // Rows are counted the same way, with rowStart added to the coverage test.
	        rowBlocks = rowCount / (blockRows - 1);
	        if (rowCount > rowBlocks * blockRows - (rowBlocks - 1) + rowStart)
	        {
	            rowBlocks = rowBlocks + 1;
	        }
	    }
	    int count = columnBlocks * rowBlocks;
	    nextId = firstId;
	    firstId = firstId + count;
	    return count;
	}
	
	/// <summary>
	/// Compares nodes with == and sets the flags. The first two nodes give flag 1 and Corners[2].
	/// The first node against the first node of row 1 gives flag 4 and Corners[0]. The last two
	/// nodes give flag 2 and Corners[3]. The last node against the last node of the second-to-last
	/// row gives flag 8 and Corners[1]. The flags are cleared first, so a call after transposing
	/// replaces the earlier result.
	/// </summary>
	void DetectCollapsedEdges(int rows, int columns)
	{
	    corners.Flags = 0;
	    MNODE first = nodes[0];
	    MNODE second = nodes[1];
	    if (first == second)
	    {
	        corners.Flags |= 1;
	        corners.Corners[2].X = first.X;
	        corners.Corners[2].Y = first.Y;
	        corners.Corners[2].Z = first.Z;
	    }
	    second = nodes[columns];
	    if (first == second)
	    {
	        corners.Flags |= 4;
	        corners.Corners[0].X = first.X;
	        corners.Corners[0].Y = first.Y;
	        corners.Corners[0].Z = first.Z;
	    }
	    second = nodes[columns * rows - 2];
	    first = nodes[columns * rows - 1];
	    if (first == second)
	    {
	        corners.Flags |= 2;
	        corners.Corners[3].X = first.X;
	        corners.Corners[3].Y = first.Y;
	        corners.Corners[3].Z = first.Z;
	    }
	    second = nodes[columns * (rows - 1) - 1];
	    if (first == second)
	    {
	        // This assignment adds to the other flags.
	        corners.Flags |= 8;
	        corners.Corners[1].X = first.X;
	        corners.Corners[1].Y = first.Y;
	        corners.Corners[1].Z = first.Z;
	    }
	}
	
	/// <summary>
	/// Rebuilds the list column by column so that old column j becomes new row j, then swaps the
	/// counts. A 2 by 3 grid a b c / d e f becomes a 3 by 2 grid a d / b e / c f. It returns true
	/// in every case.
	/// </summary>
	bool Transpose(ref int rows, ref int columns)
	{
	    List<MNODE> transposed = new List<MNODE>();
	    int row, column, index;
	    for (column = 0; column < columns; column++)
	    {
	        for (row = 0; row < rows; row++)
	        {
	            index = row * columns + column;
	            MNODE node = nodes[index];
	            transposed.Add(node);
	        }
	    }
	    nodes = transposed;
	    index = rows;
	    rows = columns;
	    columns = index;
	    return true;
	}
	
	/// <summary>
	/// Shrinks the block by setting its larger side, or the column count on a tie, to n / 2 + 1,
	/// until it has at most 125 nodes, 400 edges and 202 faces. In the quad layout, 20 by 20
	/// becomes 20 by 11 and then 11 by 11, with 121 nodes, 209 edges and 100 faces.
	/// </summary>
	void FitBlockSize(ref int rows, ref int columns, bool quads)
	{
	    int nodeTotal = rows * columns;
	    int edgeTotal, faceTotal;
	    if (quads)
	    {
	        edgeTotal = 2 * rows * columns - 2 * rows - columns;
	        faceTotal = (rows - 1) * (columns - 1);
	    }
	    else
	    {
	        edgeTotal = 3 * rows * columns - 2 * rows - columns;
	        faceTotal = 2 * (rows - 1) * (columns - 1);
	    }
	    while (nodeTotal > 125 || (edgeTotal > 400 || faceTotal > 202))
	    {
	        if (rows > columns)
	        {
	            rows = rows / 2 + 1;
	        }
	        else
	        {
	            columns = columns / 2 + 1;
	        }
	        nodeTotal = rows * columns;
	        if (quads)
	        {
	            edgeTotal = 2 * rows * columns - 2 * rows - columns;
	            faceTotal = (rows - 1) * (columns - 1);
	        }
	        else
	        {
	            edgeTotal = 3 * rows * columns - 2 * rows - columns;
	            faceTotal = 2 * (rows - 1) * (columns - 1);
	        }
	    }
	}
}
