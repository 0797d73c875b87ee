/*
 * Builds a Voronoi diagram of a point set with a sweep over the sorted sites, and returns its
 * edges clipped to a rectangle. BuildDiagram copies and sorts the sites. Compute then alternates
 * between site events, taken from the sorted array through NextSite, and vertex events, taken from
 * a bucketed priority queue keyed by sweep position. Half-edges form a doubly linked list between
 * the leftEnd and rightEnd sentinels, with a coarse hash by x that speeds up LeftBound. An edge is
 * clipped and appended once both its end vertices are known, and half-edges still in the list are
 * clipped at the end; each CoordinateBox holds a segment's endpoints and the input indices of its
 * two sites.
 */
using System;
using System.Collections.Generic;

internal sealed class VoronoiBuilder
{
    /// <summary>
    /// Clip rectangle; BuildDiagram normalises it so the minimum is never above the maximum.
    /// </summary>
    private double clipMinX;

    private double clipMaxX;

    private double clipMinY;

    private double clipMaxY;

    /// <summary>
    /// Position of the next unread site in the sorted sites array.
    /// </summary>
    private int siteIndex = 0;

    /// <summary>
    /// Bounding box of the sites; together with deltaX and deltaY it maps x to edge-list buckets
    /// and y to queue buckets.
    /// </summary>
    private double minX;

    private double maxX;

    private double minY;

    private double maxY;

    private double deltaX;

    private double deltaY;

    /// <summary>
    /// Running counters, handed out as vertex numbers by MakeVertex and as edge numbers by Bisect.
    /// </summary>
    private int vertexCount;

    private int edgeCount;

    private int siteCount;

    private NodeState[] sites = null;

    /// <summary>
    /// The first sorted site; LeftSite and RightSite return it for the sentinel half-edges.
    /// </summary>
    private NodeState bottomSite;

    /// <summary>
    /// (int)sqrt(siteCount + 4) is the base for both hash sizes: 12 sites give 4, so 16 queue
    /// buckets and 8 edge-list buckets.
    /// </summary>
    private int sqrtSiteCount;

    /// <summary>
    /// ClipLine drops any edge whose two sites are closer than this.
    /// </summary>
    private double minSiteDistance;

    private int queueCount;

    /// <summary>
    /// Lowest queue bucket that may hold an event; QueueMin scans upward from here.
    /// </summary>
    private int queueMin;

    private int queueHashSize;

    /// <summary>
    /// Each queue bucket starts with a dummy head node, and its list stays sorted by weight, then
    /// x.
    /// </summary>
    private LinkedNode[] queueHash;

    private int edgeListHashSize;

    private LinkedNode[] edgeListHash;

    /// <summary>
    /// Sentinel half-edges with no edge; Intersect returns null for them, so they are never queued
    /// and never deleted.
    /// </summary>
    private LinkedNode leftEnd;

    private LinkedNode rightEnd;

    private List<CoordinateBox> edges = null;

    internal VoronoiBuilder(double minSiteDistance)
    {
        this.minSiteDistance = minSiteDistance;
    }

    /// <summary>
    /// Uses xValues.Length as the site count, so yValues needs at least that many entries; an empty
    /// array throws IndexOutOfRangeException when LoadSites reads the first site. The returned list
    /// is the one Compute filled, and the next call replaces it.
    /// </summary>
    internal List<CoordinateBox> BuildDiagram(double[] xValues, double[] yValues, double left, double right, double bottom, double top)
    {
        Initialize(xValues, yValues, xValues.Length);
        if (left > right)
        {
            double swap = left;
            left = right;
            right = swap;
        }
        if (bottom > top)
        {
            double swap2 = bottom;
            bottom = top;
            top = swap2;
        }
        clipMinX = left;
        clipMinY = bottom;
        clipMaxX = right;
        clipMaxY = top;
        // Resets the read cursor so that a second call on the same builder starts again from the
        // first site.
        siteIndex = 0;
        Compute();
        return edges;
    }

    /// <summary>
    /// Copies the inputs, so the caller's arrays are not held or reordered, and resets the counters
    /// and output list.
    /// </summary>
    private void Initialize(double[] xValues, double[] yValues, int count)
    {
        sites = null;
        edges = new List<CoordinateBox>();
        siteCount = count;
        vertexCount = 0;
        edgeCount = 0;
        double sizeEstimate = siteCount + 4.0;
        sqrtSiteCount = (int)Math.Sqrt(sizeEstimate);
        double[] xCopy = new double[count];
        double[] yCopy = new double[count];
        for (int i = 0; i < count; i++)
        {
            xCopy[i] = xValues[i];
            yCopy[i] = yValues[i];
        }
        LoadSites(xCopy, yCopy, count);
    }

    private void SortSites(NodeState[] items)
    {
        List<NodeState> list = new List<NodeState>(items.Length);
        for (int i = 0; i < items.Length; i++)
        {
            list.Add(items[i]);
        }
        list.Sort(new PointOrderComparer2());
        for (int j = 0; j < items.Length; j++)
        {
            items[j] = list[j];
        }
    }

    /// <summary>
    /// Tracks the extents starting from the first point; else-if is enough because the minimum
    /// never exceeds the maximum.
    /// </summary>
    private void LoadSites(double[] xValues, double[] yValues, int count)
    {
        siteCount = count;
        sites = new NodeState[siteCount];
        minX = xValues[0];
        minY = yValues[0];
        maxX = xValues[0];
        maxY = yValues[0];
        for (int i = 0; i < siteCount; i++)
        {
            sites[i] = new NodeState();
            sites[i].Items.SetRange(xValues[i], yValues[i]);
            // Count keeps each site's input index through the sort, so output edges refer to
            // positions in the caller's arrays.
            sites[i].Count = i;
            if (xValues[i] < minX)
            {
                minX = xValues[i];
            }
            else if (xValues[i] > maxX)
            {
                maxX = xValues[i];
            }
            if (yValues[i] < minY)
            {
                minY = yValues[i];
            }
            else if (yValues[i] > maxY)
            {
                maxY = yValues[i];
            }
        }
        // The sweep takes sites from the front of this array, in the order PointOrderComparer2
        // gives.
        SortSites(sites);
        deltaX = maxX - minX;
        deltaY = maxY - minY;
    }

    /// <summary>
    /// Returns null after the last site, which ends site events in Compute.
    /// </summary>
    private NodeState NextSite()
    {
        if (siteIndex < siteCount)
        {
            NodeState site = sites[siteIndex];
            siteIndex++;
            return site;
        }
        return null;
    }

    /// <summary>
    /// Builds the perpendicular bisector of two sites as xrk·x + xrl·y = xrm, where xrm is the dot
    /// product of their difference with their midpoint, then divides by the larger of dx and dy so
    /// that coefficient becomes exactly 1. Sites (0,0) and (2,0) give xrk 1, xrl 0, xrm 1, the line
    /// x = 1. xro keeps the two sites, and xrn holds the end vertices, filled later by SetEndpoint.
    /// </summary>
    private Vertex2 Bisect(NodeState first, NodeState second)
    {
        Vertex2 edge = new Vertex2();
        edge.xro[0] = first;
        edge.xro[1] = second;
        edge.xrn[0] = null;
        edge.xrn[1] = null;
        double dx = second.Items.Minimum - first.Items.Minimum;
        double dy = second.Items.Maximum - first.Items.Maximum;
        double absDx = ((dx > 0.0) ? dx : (0.0 - dx));
        double absDy = ((dy > 0.0) ? dy : (0.0 - dy));
        edge.xrm = first.Items.Minimum * dx + first.Items.Maximum * dy + (dx * dx + dy * dy) * 0.5;
        if (absDx > absDy)
        {
            edge.xrk = 1.0;
            edge.xrl = dy / dx;
            edge.xrm /= dx;
        }
        else
        {
            edge.xrk = dx / dy;
            edge.xrl = 1.0;
            edge.xrm /= dy;
        }
        // Edges are numbered in creation order.
        edge.xrp = edgeCount;
        edgeCount++;
        return edge;
    }

    /// <summary>
    /// Numbers vertices in the order their events fire.
    /// </summary>
    private void MakeVertex(NodeState vertex)
    {
        vertex.Count = vertexCount;
        vertexCount++;
    }

    private bool InitializeQueue()
    {
        queueCount = 0;
        queueMin = 0;
        queueHashSize = 4 * sqrtSiteCount;
        queueHash = new LinkedNode[queueHashSize];
        for (int i = 0; i < queueHashSize; i++)
        {
            queueHash[i] = new LinkedNode();
        }
        return true;
    }

    /// <summary>
    /// Maps the weight linearly across minY to maxY into buckets and clamps anything outside to the
    /// end buckets: minY 0, deltaY 10 and 16 buckets put weight 6.3 in bucket 10. It also lowers
    /// queueMin whenever an earlier bucket is used.
    /// </summary>
    private int QueueBucket(LinkedNode node)
    {
        int bucket = (int)((node.Weight - minY) / deltaY * queueHashSize);
        if (bucket < 0)
        {
            bucket = 0;
        }
        if (bucket >= queueHashSize)
        {
            bucket = queueHashSize - 1;
        }
        if (bucket < queueMin)
        {
            queueMin = bucket;
        }
        return bucket;
    }

    /// <summary>
    /// The weight is the vertex y plus offset; Compute passes a circle radius, the distance from
    /// the vertex to a site. Insertion keeps the bucket sorted by weight, with ties broken by x.
    /// </summary>
    private void QueueInsert(LinkedNode node, NodeState vertex, double offset)
    {
        node.State = vertex;
        node.Weight = vertex.Items.Maximum + offset;
        LinkedNode last = queueHash[QueueBucket(node)];
        while (last.Next != null && (node.Weight > last.Next.Weight || (node.Weight == last.Next.Weight && vertex.Items.Minimum > last.Next.State.Items.Minimum)))
        {
            last = last.Next;
        }
        node.Next = last.Next;
        last.Next = node;
        queueCount++;
    }

    /// <summary>
    /// A null State marks a node as not queued, so a second delete does nothing; otherwise the
    /// bucket is recomputed from the unchanged weight and the list is walked to the node's
    /// predecessor.
    /// </summary>
    private void QueueDelete(LinkedNode node)
    {
        if (node.State != null)
        {
            LinkedNode last = queueHash[QueueBucket(node)];
            while (last.Next != node)
            {
                last = last.Next;
            }
            last.Next = node.Next;
            queueCount--;
            node.State = null;
        }
    }

    private bool IsQueueEmpty()
    {
        return queueCount == 0;
    }

    /// <summary>
    /// Requires a non-empty queue, which Compute checks first. Returns the vertex x and the event
    /// weight for comparison with the next site.
    /// </summary>
    private RangeBounds3 QueueMin()
    {
        RangeBounds3 point = new RangeBounds3();
        while (queueHash[queueMin].Next == null)
        {
            queueMin++;
        }
        point.Minimum = queueHash[queueMin].Next.State.Items.Minimum;
        point.Maximum = queueHash[queueMin].Next.Weight;
        return point;
    }

    /// <summary>
    /// Relies on QueueMin having already moved queueMin to a non-empty bucket in the same pass of
    /// Compute. It leaves State set, because Compute reads the vertex from it after extraction.
    /// </summary>
    private LinkedNode ExtractQueueMin()
    {
        LinkedNode current = queueHash[queueMin].Next;
        queueHash[queueMin].Next = current.Next;
        queueCount--;
        return current;
    }

    /// <summary>
    /// side records which side of the edge the half-edge stands for; LeftSite and RightSite swap
    /// the edge's two sites for side 1.
    /// </summary>
    private LinkedNode CreateHalfEdge(Vertex2 edge, int side)
    {
        return new LinkedNode
        {
            Vertex = edge,
            Index = side,
            Next = null,
            State = null
        };
    }

    /// <summary>
    /// The list starts as just the two sentinels linked to each other, cached in the first and last
    /// buckets.
    /// </summary>
    private bool InitializeEdgeList()
    {
        edgeListHashSize = 2 * sqrtSiteCount;
        edgeListHash = new LinkedNode[edgeListHashSize];
        for (int i = 0; i < edgeListHashSize; i++)
        {
            edgeListHash[i] = null;
        }
        leftEnd = CreateHalfEdge(null, 0);
        rightEnd = CreateHalfEdge(null, 0);
        leftEnd.Parent = null;
        leftEnd.Child = rightEnd;
        rightEnd.Parent = leftEnd;
        rightEnd.Child = null;
        edgeListHash[0] = leftEnd;
        edgeListHash[edgeListHashSize - 1] = rightEnd;
        return true;
    }

    private LinkedNode RightNeighbor(LinkedNode node)
    {
        return node.Child;
    }

    private LinkedNode LeftNeighbor(LinkedNode node)
    {
        return node.Parent;
    }

    private NodeState LeftSite(LinkedNode node)
    {
        if (node.Vertex == null)
        {
            return bottomSite;
        }
        if (node.Index != 0)
        {
            return node.Vertex.xro[1];
        }
        return node.Vertex.xro[0];
    }

    /// <summary>
    /// Splices node directly right of left; this needs left to have a right neighbour, which holds
    /// for any half-edge except rightEnd.
    /// </summary>
    private void InsertEdge(LinkedNode left, LinkedNode node)
    {
        node.Parent = left;
        node.Child = left.Child;
        left.Child.Parent = node;
        left.Child = node;
    }

    /// <summary>
    /// IsVisited lets GetHashEntry discard hash entries that still point at a removed half-edge.
    /// </summary>
    private void DeleteEdge(LinkedNode node)
    {
        node.Parent.Child = node.Child;
        node.Child.Parent = node.Parent;
        node.IsVisited = true;
    }

    /// <summary>
    /// Out-of-range buckets return null so LeftBound can probe past the ends, and entries for
    /// removed half-edges are cleared lazily here.
    /// </summary>
    private LinkedNode GetHashEntry(int bucket)
    {
        if (bucket < 0 || bucket >= edgeListHashSize)
        {
            return null;
        }
        LinkedNode node = edgeListHash[bucket];
        if (node == null || !node.IsVisited)
        {
            return node;
        }
        edgeListHash[bucket] = null;
        return null;
    }

    /// <summary>
    /// Finds the half-edge immediately left of the point. The x value picks a bucket, and then it
    /// walks right while the point lies right of the edge and steps back one, or walks left until
    /// the point lies right of one.
    /// </summary>
    private LinkedNode LeftBound(RangeBounds3 point)
    {
        int bucket = (int)((point.Minimum - minX) / deltaX * edgeListHashSize);
        if (bucket < 0)
        {
            bucket = 0;
        }
        if (bucket >= edgeListHashSize)
        {
            bucket = edgeListHashSize - 1;
        }
        LinkedNode node = GetHashEntry(bucket);
        if (node == null)
        {
            // Probes outward one bucket at a time on each side; the sentinels in the end buckets
            // are never removed, so this search always finds an entry.
            for (int i = 1; i < edgeListHashSize; i++)
            {
                node = GetHashEntry(bucket - i);
                if (node != null)
                {
                    break;
                }
                node = GetHashEntry(bucket + i);
                if (node != null)
                {
                    break;
                }
            }
        }
        if (node == leftEnd || (node != rightEnd && IsRightOf(node, point)))
        {
            do
            {
                node = node.Child;
            }
            while (node != rightEnd && IsRightOf(node, point));
            node = node.Parent;
        }
        else
        {
            do
            {
                node = node.Parent;
            }
            while (node != leftEnd && !IsRightOf(node, point));
        }
        // The result is cached in its bucket to speed later searches, while the end buckets keep
        // their sentinels.
        if (bucket > 0 && bucket < edgeListHashSize - 1)
        {
            edgeListHash[bucket] = node;
        }
        return node;
    }

    /// <summary>
    /// Rows and Columns receive the input indices of the two sites the segment separates.
    /// </summary>
    private void AddEdge(NodeState first, NodeState second, double x1, double y1, double x2, double y2)
    {
        CoordinateBox box = new CoordinateBox();
        edges.Add(box);
        box.MinX = x1;
        box.MinY = y1;
        box.MaxX = x2;
        box.MaxY = y2;
        box.Rows = first.Count;
        box.Columns = second.Count;
    }

    /// <summary>
    /// Emits the part of an edge inside the clip rectangle, bounded by whichever end vertices are
    /// known; a null end vertex leaves that end at the border.
    /// </summary>
    private void ClipLine(Vertex2 edge)
    {
        double x1 = edge.xro[0].Items.Minimum;
        double y1 = edge.xro[0].Items.Maximum;
        double x2 = edge.xro[1].Items.Minimum;
        double y2 = edge.xro[1].Items.Maximum;
        double dx = x2 - x1;
        double dy = y2 - y1;
        // An edge between sites closer than minSiteDistance is discarded, not emitted.
        if (Math.Sqrt(dx * dx + dy * dy) < minSiteDistance)
        {
            return;
        }
        double left = clipMinX;
        double bottom = clipMinY;
        double right = clipMaxX;
        double top = clipMaxY;
        NodeState startVertex;
        NodeState endVertex;
        if (edge.xrk == 1.0 && edge.xrl >= 0.0)
        {
            startVertex = edge.xrn[1];
            endVertex = edge.xrn[0];
        }
        else
        {
            startVertex = edge.xrn[0];
            endVertex = edge.xrn[1];
        }
        // With xrk 1 the line is followed by y: y is limited to the rectangle and to any known end
        // vertex, x comes from x = xrm - xrl·y, and an end past the left or right border is pulled
        // back along the line. When xrl is 0 both x values equal xrm, so they are rejected or kept
        // together and the division by xrl is not reached. Example: x = 1 in [0,4]×[0,3] with no
        // end vertices gives (1,0) to (1,3).
        if (edge.xrk == 1.0)
        {
            y1 = bottom;
            if (startVertex != null && startVertex.Items.Maximum > bottom)
            {
                y1 = startVertex.Items.Maximum;
            }
            if (y1 > top)
            {
                y1 = top;
            }
            x1 = edge.xrm - edge.xrl * y1;
            y2 = top;
            if (endVertex != null && endVertex.Items.Maximum < top)
            {
                y2 = endVertex.Items.Maximum;
            }
            if (y2 < bottom)
            {
                y2 = bottom;
            }
            x2 = edge.xrm - edge.xrl * y2;
            // Both ends past the same border mean the segment misses the rectangle entirely.
            if ((x1 > right & x2 > right) | (x1 < left & x2 < left))
            {
                return;
            }
            if (x1 > right)
            {
                x1 = right;
                y1 = (edge.xrm - x1) / edge.xrl;
            }
            if (x1 < left)
            {
                x1 = left;
                y1 = (edge.xrm - x1) / edge.xrl;
            }
            if (x2 > right)
            {
                x2 = right;
                y2 = (edge.xrm - x2) / edge.xrl;
            }
            if (x2 < left)
            {
                x2 = left;
                y2 = (edge.xrm - x2) / edge.xrl;
            }
        }
        else
        {
            // Otherwise xrl is 1 and the line is followed by x in the same way; a zero xrk is a
            // horizontal line, where both y values are rejected or kept together.
            x1 = left;
            if (startVertex != null && startVertex.Items.Minimum > left)
            {
                x1 = startVertex.Items.Minimum;
            }
            if (x1 > right)
            {
                x1 = right;
            }
            y1 = edge.xrm - edge.xrk * x1;
            x2 = right;
            if (endVertex != null && endVertex.Items.Minimum < right)
            {
                x2 = endVertex.Items.Minimum;
            }
            if (x2 < left)
            {
                x2 = left;
            }
            y2 = edge.xrm - edge.xrk * x2;
            if ((y1 > top & y2 > top) | (y1 < bottom & y2 < bottom))
            {
                return;
            }
            if (y1 > top)
            {
                y1 = top;
                x1 = (edge.xrm - y1) / edge.xrk;
            }
            if (y1 < bottom)
            {
                y1 = bottom;
                x1 = (edge.xrm - y1) / edge.xrk;
            }
            if (y2 > top)
            {
                y2 = top;
                x2 = (edge.xrm - y2) / edge.xrk;
            }
            if (y2 < bottom)
            {
                y2 = bottom;
                x2 = (edge.xrm - y2) / edge.xrk;
            }
        }
        AddEdge(edge.xro[0], edge.xro[1], x1, y1, x2, y2);
    }

    /// <summary>
    /// The edge is clipped and emitted only once its second end vertex arrives.
    /// </summary>
    private void SetEndpoint(Vertex2 edge, int side, NodeState vertex)
    {
        edge.xrn[side] = vertex;
        if (edge.xrn[1 - side] != null)
        {
            ClipLine(edge);
        }
    }

    /// <summary>
    /// Decides whether the point lies right of the half-edge. It uses x against the edge's second
    /// site when that settles it. For lines with xrk 1 it tries a cheap slope test before the full
    /// comparison, and for other lines it uses a distance test; the answer is inverted for side 1.
    /// </summary>
    private bool IsRightOf(LinkedNode node, RangeBounds3 point)
    {
        Vertex2 edge = node.Vertex;
        bool above;
        NodeState topSite = edge.xro[1];
        bool rightOfSite = ((point.Minimum > topSite.Items.Minimum) ? true : false);
        if (rightOfSite && node.Index == 0)
        {
            return true;
        }
        if (!rightOfSite && node.Index == 1)
        {
            return false;
        }
        if (edge.xrk == 1.0)
        {
            double dxPoint = point.Minimum - topSite.Items.Minimum;
            double dyPoint = point.Maximum - topSite.Items.Maximum;
            bool fast = false;
            if ((!rightOfSite & edge.xrl < 0.0) | (rightOfSite & edge.xrl >= 0.0))
            {
                above = dyPoint >= edge.xrl * dxPoint;
                fast = above;
            }
            else
            {
                above = point.Minimum + point.Maximum * edge.xrl > edge.xrm;
                if (edge.xrl < 0.0)
                {
                    above = !above;
                }
                if (!above)
                {
                    fast = true;
                }
            }
            if (!fast)
            {
                double dxSites = topSite.Items.Minimum - edge.xro[0].Items.Minimum;
                above = edge.xrl * (dxPoint * dxPoint - dyPoint * dyPoint) < dxSites * dyPoint * (1.0 + 2.0 * dxPoint / dxSites + edge.xrl * edge.xrl);
                if (edge.xrl < 0.0)
                {
                    above = !above;
                }
            }
        }
        else
        {
            double yOnLine = edge.xrm - edge.xrk * point.Minimum;
            double t1 = point.Maximum - yOnLine;
            double t2 = point.Minimum - topSite.Items.Minimum;
            double t3 = yOnLine - topSite.Items.Maximum;
            // True when the point's vertical distance to the line exceeds the distance from the
            // line point at its x to the second site.
            above = t1 * t1 > t2 * t2 + t3 * t3;
        }
        if (node.Index != 0)
        {
            return !above;
        }
        return above;
    }

    private NodeState RightSite(LinkedNode node)
    {
        if (node.Vertex == null)
        {
            return bottomSite;
        }
        if (node.Index != 0)
        {
            return node.Vertex.xro[0];
        }
        return node.Vertex.xro[1];
    }

    private double Distance(NodeState first, NodeState second)
    {
        double dx = first.Items.Minimum - second.Items.Minimum;
        double dy = first.Items.Maximum - second.Items.Maximum;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Solves the two line equations by Cramer's rule: x = 1 as (1, 0, 1) and x - y = 0 as (1, -1,
    /// 0) give determinant -1 and the crossing (1,1). It returns null for a sentinel, for two edges
    /// with the same second site, or for a determinant within 1e-10 of zero.
    /// </summary>
    private NodeState Intersect(LinkedNode first, LinkedNode second)
    {
        Vertex2 firstEdge = first.Vertex;
        Vertex2 secondEdge = second.Vertex;
        if (firstEdge == null || secondEdge == null)
        {
            return null;
        }
        if (firstEdge.xro[1] == secondEdge.xro[1])
        {
            return null;
        }
        double determinant = firstEdge.xrk * secondEdge.xrl - firstEdge.xrl * secondEdge.xrk;
        if (-1E-10 < determinant && determinant < 1E-10)
        {
            return null;
        }
        LinkedNode node;
        double x = (firstEdge.xrm * secondEdge.xrl - secondEdge.xrm * firstEdge.xrl) / determinant;
        Vertex2 edge;
        bool rightOfSite;
        double y = (secondEdge.xrm * firstEdge.xrk - firstEdge.xrm * secondEdge.xrk) / determinant;
        // The half-edge whose second site is lower, by y then x, decides whether the crossing lies
        // on the side that half-edge extends toward; if it does not, there is no vertex.
        if (firstEdge.xro[1].Items.Maximum < secondEdge.xro[1].Items.Maximum || (firstEdge.xro[1].Items.Maximum == secondEdge.xro[1].Items.Maximum && firstEdge.xro[1].Items.Minimum < secondEdge.xro[1].Items.Minimum))
        {
            node = first;
            edge = firstEdge;
        }
        else
        {
            node = second;
            edge = secondEdge;
        }
        rightOfSite = x >= edge.xro[1].Items.Minimum;
        if ((rightOfSite && node.Index == 0) || (!rightOfSite && node.Index == 1))
        {
            return null;
        }
        // The new vertex has no number yet; MakeVertex numbers it only when its event fires.
        NodeState vertex = new NodeState();
        vertex.Items.Minimum = x;
        vertex.Items.Maximum = y;
        return vertex;
    }

    /// <summary>
    /// Runs the sweep; the queue and edge list must be initialised before the first site is read.
    /// </summary>
    private bool Compute()
    {
        LinkedNode leftBound;
        LinkedNode rightBound;
        NodeState bottom;
        NodeState newSite;
        Vertex2 edge;
        RangeBounds3 nextEvent = null;
        InitializeQueue();
        InitializeEdgeList();
        // The first sorted site becomes bottomSite, the site the sentinels stand for, and the loop
        // starts with the second site.
        bottomSite = NextSite();
        newSite = NextSite();
        while (true)
        {
            if (!IsQueueEmpty())
            {
                nextEvent = QueueMin();
            }
            if (newSite != null)
            {
                // A site event goes first when the queue is empty or the site is lower than the
                // next vertex event, with ties broken by x.
                if (IsQueueEmpty() || newSite.Items.Maximum < nextEvent.Maximum || (newSite.Items.Maximum == nextEvent.Maximum && newSite.Items.Minimum < nextEvent.Minimum))
                {
                    leftBound = LeftBound(newSite.Items);
                    rightBound = RightNeighbor(leftBound);
                    // The site whose region the new site lands in becomes the other site of the
                    // new bisector; two half-edges of that bisector, side 0 then side 1, are
                    // spliced in right of leftBound.
                    bottom = RightSite(leftBound);
                    edge = Bisect(bottom, newSite);
                    LinkedNode bisector = CreateHalfEdge(edge, 0);
                    InsertEdge(leftBound, bisector);
                    NodeState intersection;
                    if ((intersection = Intersect(leftBound, bisector)) != null)
                    {
                        // Any old event of leftBound is replaced, because it now meets the new
                        // half-edge at a different point.
                        QueueDelete(leftBound);
                        QueueInsert(leftBound, intersection, Distance(intersection, newSite));
                    }
                    leftBound = bisector;
                    bisector = CreateHalfEdge(edge, 1);
                    InsertEdge(leftBound, bisector);
                    intersection = Intersect(bisector, rightBound);
                    if (intersection != null)
                    {
                        QueueInsert(bisector, intersection, Distance(intersection, newSite));
                    }
                    newSite = NextSite();
                    continue;
                }
            }
            if (IsQueueEmpty())
            {
                break;
            }
            // Vertex event: the two half-edges meeting at the vertex end there, so both get it as
            // an endpoint and leave the list, and any pending event of rightBound is dropped.
            leftBound = ExtractQueueMin();
            LinkedNode farLeft = LeftNeighbor(leftBound);
            rightBound = RightNeighbor(leftBound);
            LinkedNode farRight = RightNeighbor(rightBound);
            bottom = LeftSite(leftBound);
            NodeState top = RightSite(rightBound);
            NodeState vertex = leftBound.State;
            MakeVertex(vertex);
            SetEndpoint(leftBound.Vertex, leftBound.Index, vertex);
            SetEndpoint(rightBound.Vertex, rightBound.Index, vertex);
            DeleteEdge(leftBound);
            QueueDelete(rightBound);
            DeleteEdge(rightBound);
            int side = 0;
            // The new bisector runs from the lower site to the upper one; side records whether
            // they were swapped, and the new edge starts at the vertex on the opposite side.
            if (bottom.Items.Maximum > top.Items.Maximum)
            {
                NodeState swap = bottom;
                bottom = top;
                top = swap;
                side = 1;
            }
            edge = Bisect(bottom, top);
            rightBound = CreateHalfEdge(edge, side);
            InsertEdge(farLeft, rightBound);
            SetEndpoint(edge, 1 - side, vertex);
            NodeState crossing;
            if ((crossing = Intersect(farLeft, rightBound)) != null)
            {
                QueueDelete(farLeft);
                QueueInsert(farLeft, crossing, Distance(crossing, bottom));
            }
            if ((crossing = Intersect(rightBound, farRight)) != null)
            {
                QueueInsert(rightBound, crossing, Distance(crossing, bottom));
            }
        }
        // After the last event, the edge of every half-edge still in the list is clipped, and its
        // unknown ends stop at the rectangle border.
        leftBound = RightNeighbor(leftEnd);
        while (leftBound != rightEnd)
        {
            edge = leftBound.Vertex;
            ClipLine(edge);
            leftBound = RightNeighbor(leftBound);
        }
        return true;
    }
}
