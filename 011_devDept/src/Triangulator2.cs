/*
 * Builds a triangulation of the contour's vertices by sweeping in increasing Y. A binary min-heap
 * holds two kinds of event. Site events are keyed by a vertex's Y with ties broken by X. Circle
 * events are keyed by the top Y of a circumcircle and carry an X key below every site's X. A site
 * event splits the front edge found through a self-adjusting tree of sampled edges plus a walk. A
 * circle event flips an edge and cancels its neighbours' pending events, which each edge reaches
 * through a VertexHeapRef holding its heap entry. After the sweep, CloseHull links the hull to the
 * contour's outer cell, and the contour is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.v2025;

internal sealed class Triangulator2 : IBodyFactory {
    private IPointGeometry geometry;
    private ContourData contour;
    private double circleEventKey;
    private List<Triangulator2.TreeNode> treeNodes;

    public Triangulator2() {}

    /// <summary>
    /// Static, so the pseudo-random sequence continues across calls and instances.
    /// </summary>
    static int randomSeed = 1, sampleRange = 10;

    /// <summary>
    /// Linear congruential step returning seed / (714025 / range + 1), which lies in 0 to range -
    /// 1. With seed 1 and range 10, the seed becomes 152255 and the result is 152255 / 71403 = 2.
    /// </summary>
    static int NextRandom(int range) {
        randomSeed = (randomSeed * 1366 + 150889) % 714025;
        return randomSeed / (714025 / range + 1);
    }

    /// <summary>
    /// SortValue is the primary key and SortKey breaks ties. Site is set for site events and Edge
    /// for circle events. HeapIndex follows the entry's slot through every heap move, so an entry
    /// can be removed from the middle.
    /// </summary>
    sealed class HeapEntry {
        public double SortKey, SortValue;
        public TaggedPlanePoint? Site;
        public Edge3 Edge;
        public int HeapIndex;
    }

    /// <summary>
    /// Vertex records the edge's origin when the node is inserted. A node whose Cell no longer
    /// starts at that vertex is treated as stale and is pruned by LocateEdge.
    /// </summary>
    sealed class TreeNode {
        public Edge3 Cell;
        public TaggedPlanePoint? Vertex;
        public Triangulator2.TreeNode? Left;
        public Triangulator2.TreeNode? Right;
    }

    /// <summary>
    /// Placed in an edge's next-vertex slot to mark a pending circle event and to reach its heap
    /// entry.
    /// </summary>
    sealed class VertexHeapRef : TaggedPlanePoint {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Triangulator2.HeapEntry Entry;

        public VertexHeapRef(Triangulator2.HeapEntry entry) {
            this.Entry = entry;
        }
    }

    public IBodyModel Create(System.Collections.Generic.IList<TaggedPlanePoint> points, ConstraintSet constraints) {
        geometry = constraints.GetGeometryFactory().Invoke();
        contour = new ContourData(constraints);
        
        contour.LoadVertices(points);
        // circleEventKey = minX - 9 * (maxX - minX). For minX = 0 and maxX = 1 it is -9, below
        // every site's X, and that is how the loop tells circle events from sites.
        circleEventKey = 10.0 * contour.Bounds.GetMinX() - 9.0 * contour.Bounds.GetMaxX();
        treeNodes = new System.Collections.Generic.List<Triangulator2.TreeNode>();
        
        Triangulator2.TreeNode root = null;
        
        int count = points.Count;
        Triangulator2.HeapEntry[] heap;
        // Room for 1.5 times the point count, shared by the remaining sites and the pending circle
        // events.
        BuildHeap(out heap, count);
        
        Edge3 afl = default, afr = default;
        
        // Two triangles are made and bonded on all three edge pairs, with one rotated forward and
        // the other backward between the links.
        contour.MakeTriangle(ref afl);
        contour.MakeTriangle(ref afr);
        afl.LinkTwin(ref afr);
        
        afl.RotateNext();
        afr.RotatePrevious();
        afl.LinkTwin(ref afr);
        
        afl.RotateNext();
        afr.RotatePrevious();
        afl.LinkTwin(ref afr);
        
        // The first site popped is the lowest by Y, with ties going to the lowest X.
        TaggedPlanePoint rightmost = heap[0].Site;
        HeapRemoveAt(heap, count, 0);
        count--;
        
        TaggedPlanePoint leftmost;
        // Pops sites until one differs in position from the first. If the heap empties first, an
        // exception is thrown after the message queue call, because the starting pair uses two
        // distinct points.
        do {
            if (count == 0) {
                MessageQueue.GetInstance().Rename(StringResources.GetString(923149855), StringResources.GetString(923149815));
                throw new Exception(StringResources.GetString(923149855));
            }
            
            leftmost = heap[0].Site;
            HeapRemoveAt(heap, count, 0);
            count--;
            
            // Coincident sites are marked Undead and counted in qxb instead of being inserted.
            if (rightmost.X == leftmost.X && rightmost.Y == leftmost.Y) {
                if (MessageQueue.IsEnabled()) {
                    MessageQueue.GetInstance().MoveEntry(StringResources.GetString(923149785) + leftmost.Id.ToString() + StringResources.GetString(923151953), StringResources.GetString(923149730));
                }
                
                leftmost.kind = EdgeKind2.Undead;
                contour.UndeadCount++;
            }
        } while (rightmost.X == leftmost.X && rightmost.Y == leftmost.Y);
        
        afl.SetNextVertex(rightmost);
        afl.SetPreviousVertex(leftmost);
        afr.SetNextVertex(leftmost);
        afr.SetPreviousVertex(rightmost);
        
        Edge3 hullEdge = default;
        afl.RotatePrevious(ref hullEdge);
        
        TaggedPlanePoint lastSite = leftmost;
        
        Triangulator2.HeapEntry dequeue;
        bool processed;
        TaggedPlanePoint site;
        double leftArea, rightArea;
        bool wrapped = false;
        Edge3 rightEdge = default, nextEdge = default, edge, foundEdge = default;
        Edge3 leftEdge = default;
        
        while (count > 0) {
            dequeue = heap[0];
            HeapRemoveAt(heap, count, 0);
            count--;
            
            processed = true;
            
            // Circle event: the neighbouring edges' pending events are cancelled before the flip
            // because their triangles change. hullEdge moves if it was the left neighbour.
            if (dequeue.SortKey < contour.Bounds.GetMinX()) {
                
                edge = dequeue.Edge;
                edge.TwinThenNext(ref leftEdge);
                RemoveCircleEvent(ref leftEdge, heap, ref count);
                
                edge.RotatePreviousTwin(ref rightEdge);
                RemoveCircleEvent(ref rightEdge, heap, ref count);
                
                if (leftEdge.IsSameEdge(hullEdge)) {
                    edge.RotatePrevious(ref hullEdge);
                }
                
                contour.FlipEdge(ref edge);
                edge.SetVertex(null);
                
                edge.RotatePrevious(ref afl);
                edge.RotateNext(ref afr);
                afl.MoveToTwin(ref leftEdge);
                
                // About one circle event in ten adds a tree node at the circle's centre, so the
                // tree stays a sample of the front.
                if (NextRandom(sampleRange) == 0) {
                        edge.MoveToTwin();
                        TaggedPlanePoint h0 = edge.GetPreviousVertex(), h1 = edge.GetVertex(), h2 = edge.GetNextVertex();
                        root = InsertCircleNode(root, afl, h0, h1, h2, dequeue.SortValue);
                }
            } else {
                site = dequeue.Site;
                
                // A site at exactly the previous site's position is marked Undead. processed =
                // false skips the circle checks below, since no triangles were made.
                if (site.X == lastSite.X && site.Y == lastSite.Y) {
                    if (MessageQueue.IsEnabled()) {
                        MessageQueue.GetInstance().MoveEntry(StringResources.GetString(923149785) + site.Id.ToString() + StringResources.GetString(923151953), StringResources.GetString(923149698));
                    }
                    
                    site.kind = EdgeKind2.Undead;
                    contour.UndeadCount++;
                    processed = false;
                    
                } else {
                    lastSite = site;
                    // foundEdge is the front edge the new site falls under. Its own circle event
                    // is cancelled because the site splits it.
                    root = FindEdge(root, hullEdge, site, ref foundEdge, ref wrapped);
                    RemoveCircleEvent(ref foundEdge, heap, ref count);
                    foundEdge.CopyTo(ref rightEdge);
                    foundEdge.MoveToTwin(ref leftEdge);
                    
                    // Two new triangles fan the site into the front. They are bonded to each other
                    // on three edge pairs and then to the two sides of the split edge.
                    contour.MakeTriangle(ref afl);
                    contour.MakeTriangle(ref afr);
                    
                    TaggedPlanePoint opposite = rightEdge.GetPreviousVertex();
                    afl.SetNextVertex(opposite);
                    afl.SetPreviousVertex(site);
                    afr.SetNextVertex(site);
                    afr.SetPreviousVertex(opposite);
                    
                    afl.LinkTwin(ref afr);
                    afl.RotateNext();
                    afr.RotatePrevious();
                    afl.LinkTwin(ref afr);
                    
                    afl.RotateNext();
                    afr.RotatePrevious();
                    afl.LinkTwin(ref afr);
                    
                    afl.LinkTwin(ref leftEdge);
                    afr.LinkTwin(ref rightEdge);
                    
                    // If the split edge was the hull edge and the walk did not wrap, hullEdge
                    // moves to the new left edge.
                    if (!wrapped && rightEdge.IsSameEdge(hullEdge)) {
                        afl.CopyTo(ref hullEdge);
                    }
                    
                    // About one site in ten inserts afl into the tree, and about one in ten of the
                    // remaining sites inserts afr's next edge instead.
                    if (NextRandom(sampleRange) == 0) {
                        root = InsertTreeNode(root, afl, site);
                    } else {
                        if (NextRandom(sampleRange) == 0) {
                            afr.RotateNext(ref nextEdge);
                            root = InsertTreeNode(root, nextEdge, site);
                        }
                    }
                }
            }
            
            // After each processed event, the triangle on each side of the changed front is
            // checked. A positive TriangleArea schedules a circle event at the top of its
            // circumcircle and links the event from the edge.
            if (processed) {
                TaggedPlanePoint d0 = leftEdge.GetVertex(), d1 = afl.GetPreviousVertex(), d2 = afl.GetVertex();
                leftArea = geometry.TriangleArea(d0, d1, d2);
                if (leftArea > 0.0) {
                    dequeue = new Triangulator2.HeapEntry();
                    dequeue.SortKey = circleEventKey;
                    dequeue.SortValue = CircleEventY(d0, d1, d2, leftArea);
                    dequeue.Edge = afl;
                    
                    HeapInsert(heap, count, dequeue);
                    count++;
                    
                    afl.SetNextVertex(new Triangulator2.VertexHeapRef(dequeue));
                }
                
                d0 = afr.GetVertex();
                d1 = afr.GetNextVertex();
                d2 = rightEdge.GetVertex();
                rightArea = geometry.TriangleArea(d0, d1, d2);
                if (rightArea > 0.0) {
                    dequeue = new Triangulator2.HeapEntry();
                    dequeue.SortKey = circleEventKey;
                    dequeue.SortValue = CircleEventY(d0, d1, d2, rightArea);
                    dequeue.Edge = rightEdge;
                    
                    HeapInsert(heap, count, dequeue);
                    count++;
                    
                    rightEdge.SetNextVertex(new Triangulator2.VertexHeapRef(dequeue));
                }
            }
        }
        
        treeNodes.Clear();
        
        hullEdge.RotatePrevious();
        contour.HullSize = CloseHull(ref hullEdge);
        
        return contour;
    }

    /// <summary>
    /// Sift-up from slot count. A parent stays when its value is smaller, or equal with a key no
    /// larger, so equal entries keep the order they already have. The caller increments count
    /// afterwards.
    /// </summary>
    void HeapInsert(Triangulator2.HeapEntry[] heap, int count, Triangulator2.HeapEntry entry) {
        double key, value;
        key = entry.SortKey;
        value = entry.SortValue;
        
        int index = count;
        while (index > 0) {
            int parent = (index - 1) >> 1;
            if (heap[parent].SortValue < value || (heap[parent].SortValue == value && heap[parent].SortKey <= key))
                break;
            
            heap[index] = heap[parent];
            heap[index].HeapIndex = index;
            index = parent;
        }
        
        heap[index] = entry;
        entry.HeapIndex = index;
    }

    /// <summary>
    /// Moves the entry down while a child is smaller by (SortValue, SortKey), swapping with the
    /// smaller child and updating both HeapIndex values.
    /// </summary>
    void HeapSiftDown(Triangulator2.HeapEntry[] heap, int count, int index) {
        Triangulator2.HeapEntry entry = heap[index];
        double key, value;
        key = entry.SortKey;
        value = entry.SortValue;
        
        int child = 2 * index + 1;
        while (child < count) {
            int smallest;
            if (heap[child].SortValue < value || (heap[child].SortValue == value && heap[child].SortKey < key))
                smallest = child;
            else
                smallest = index;
            
            int sibling = child + 1;
            if (sibling < count) {
                if (heap[sibling].SortValue < heap[smallest].SortValue || (heap[sibling].SortValue == heap[smallest].SortValue && heap[sibling].SortKey < heap[smallest].SortKey))
                    smallest = sibling;
            }
            
            if (smallest == index) {
                break;
            }
            
            heap[index] = heap[smallest];
            heap[index].HeapIndex = index;
            heap[smallest] = entry;
            entry.HeapIndex = smallest;
            
            index = smallest;
            child = 2 * index + 1;
        }
    }

    /// <summary>
    /// Fills slot index with the last entry. It first sifts up, because when removing from the
    /// middle the last entry may be smaller than index's ancestors, and then sifts down within
    /// count - 1 entries. count must be at least 1, and the caller decrements it.
    /// </summary>
    void HeapRemoveAt(Triangulator2.HeapEntry[] heap, int count, int index) {
        Triangulator2.HeapEntry last = heap[count - 1];
        double key, value;
        key = last.SortKey;
        value = last.SortValue;
        
        if (index > 0) {
            int parent;
            do {
                parent = (index - 1) >> 1;
                if (heap[parent].SortValue < value || (heap[parent].SortValue == value && heap[parent].SortKey <= key))
                    break;
                
                heap[index] = heap[parent];
                heap[index].HeapIndex = index;
                index = parent;
            } while (index > 0);
        }
        
        heap[index] = last;
        last.HeapIndex = index;
        
        HeapSiftDown(heap, count - 1, index);
    }

    void BuildHeap(out Triangulator2.HeapEntry[] heap, int count) {
        int capacity = 3 * count / 2;
        heap = new Triangulator2.HeapEntry[capacity];
        
        int filled = 0;
        TaggedPlanePoint site;
        Triangulator2.HeapEntry entry;
        
        foreach(var item in contour.Vertices.Values) {
            site = item;
            entry = new Triangulator2.HeapEntry();
            entry.Site = site;
            entry.SortKey = site.X;
            entry.SortValue = site.Y;
            
            HeapInsert(heap, filled++, entry);
        }
    }

    /// <summary>
    /// Searches toward point and restructures the subtree so the node reached moves up. Returns the
    /// new subtree root, or null when no live node remains. edge is overwritten with the last live
    /// edge the point was right of, so it keeps its incoming value if there was none.
    /// </summary>
    private Triangulator2.TreeNode LocateEdge(Triangulator2.TreeNode node, PlanePoint point, ref Edge3 edge) {
        if (node == null) return null;
        
        Triangulator2.TreeNode child, grandChild, left, right;
        bool goRight;
        
        // Live node: the search descends one or two levels and then rotates. A single rotation is
        // used when the grandchild is missing; otherwise a double rotation lifts the grandchild
        // above both child and node.
        if (node.Cell.GetPreviousVertex() == node.Vertex) {
            goRight = IsRightOf(ref node.Cell, point);
            
            if (goRight) {
                node.Cell.CopyTo(ref edge);
                child = node.Right;
            }
            else {
                child = node.Left;
            }
            
            if (child == null) return node;
            
            // A stale child is first replaced by its cleaned subtree. If nothing survives, the
            // branch is cut and node is returned.
            if (child.Cell.GetPreviousVertex() != child.Vertex) {
                child = LocateEdge(child, point, ref edge);
                if (child == null) {
                    if (goRight) {
                        node.Right = null;
                    }
                    else {
                        node.Left = null;
                    }
                    
                    return node;
                }
            }
            
            bool childRight = IsRightOf(ref child.Cell, point);
            if (childRight) {
                child.Cell.CopyTo(ref edge);
                grandChild = LocateEdge(child.Right, point, ref edge);
                child.Right = grandChild;
            }
            else {
                grandChild = LocateEdge(child.Left, point, ref edge);
                child.Left = grandChild;
            }
            
            if (grandChild == null) {
                if (goRight) {
                    node.Right = child.Left;
                    child.Left = node;
                }
                else {
                    node.Left = child.Right;
                    child.Right = node;
                }
                return child;
            }
            
            if (childRight) {
                if (goRight) {
                    node.Right = child.Left;
                    child.Left = node;
                }
                else {
                    node.Left = grandChild.Right;
                    grandChild.Right = node;
                }
                
                child.Right = grandChild.Left;
                grandChild.Left = child;
            }
            else {
                if (goRight) {
                    node.Right = grandChild.Left;
                    grandChild.Left = node;
                }
                else {
                    node.Left = child.Right;
                    child.Right = node;
                }
                
                child.Left = grandChild.Right;
                grandChild.Right = child;
            }
            return grandChild;
        }
        else {
            // Stale node: both subtrees are searched and cleaned, the node is dropped from
            // treeNodes, and the two results are joined under one root. When neither end is free,
            // right hangs under the rightmost node of left's right subtree.
            left = LocateEdge(node.Left, point, ref edge);
            right = LocateEdge(node.Right, point, ref edge);
            
            treeNodes.Remove(node);
            
            if (left == null) return right;
            if (right == null) return left;
            
            if (left.Right == null) {
                left.Right = right.Left;
                right.Left = left;
                return right;
            }
            if (right.Left == null) {
                right.Left = left.Right;
                left.Right = right;
                return left;
            }
            
            {
                Triangulator2.TreeNode last = left.Right;
                while (last.Right != null) {
                    last = last.Right;
                }
                last.Right = right;
                
                return left;
            }
        }
    }

    /// <summary>
    /// The new node becomes the root and the old root goes to the side point lies on. If point is
    /// right of root's edge, root with its left part becomes the left child and root's right part
    /// moves to the new node. Both callers locate point in the tree first.
    /// </summary>
    private Triangulator2.TreeNode InsertTreeNode(Triangulator2.TreeNode? root, Edge3 edge, PlanePoint point) {
        Triangulator2.TreeNode node = new Triangulator2.TreeNode();
        treeNodes.Add(node);
        
        edge.CopyTo(ref node.Cell);
        node.Vertex = edge.GetPreviousVertex();
        
        if (root == null) {
            node.Left = null;
            node.Right = null;
        }
        else {
            if (IsRightOf(ref root.Cell, point)) {
                node.Left = root;
                node.Right = root.Right;
                root.Right = null;
            }
            else {
                node.Left = root.Left;
                node.Right = root;
                root.Left = null;
            }
        }
        return node;
    }

    /// <summary>
    /// Starts from the best edge the tree gives, or from start if it gives none. It then walks
    /// along the front while the site is right of the edge, and wrapped is set when the walk
    /// returns to start.
    /// </summary>
    private Triangulator2.TreeNode FindEdge(Triangulator2.TreeNode? root, Edge3 start, TaggedPlanePoint site, ref Edge3 edge, ref bool wrapped) {
        start.CopyTo(ref edge);
        root = LocateEdge(root, site, ref edge);
        
        bool found = false;
        while (!found && IsRightOf(ref edge, site)) {
            edge.RotatePreviousTwin();
            found = edge.IsSameEdge(start);
        }
        wrapped = found;
        
        return root;
    }

    /// <summary>
    /// Computes the circumcentre X of p0, p1 and p2 relative to p2 and pairs it with the event Y.
    /// For p0 = (2,0), p1 = (0,2), p2 = (0,0) and TriangleArea returning 4, center.X = 0 - (0 - 8)
    /// / 8 = 1.
    /// </summary>
    private Triangulator2.TreeNode InsertCircleNode(Triangulator2.TreeNode root, Edge3 edge, TaggedPlanePoint p0, TaggedPlanePoint p1, TaggedPlanePoint p2, double y) {
        PlanePoint center = new PlanePoint();
        
        double dy0, dy1, dx0, area, len0, len1;
        
        area = geometry.TriangleArea(p0, p1, p2);
        dx0 = p0.X - p2.X;
        dy0 = p0.Y - p2.Y;
        
        double dx1;
        dx1 = p1.X - p2.X;
        dy1 = p1.Y - p2.Y;
        
        len0 = dx0 * dx0 + dy0 * dy0;
        len1 = dx1 * dx1 + dy1 * dy1;
        
        center.X = p2.X - (dy0 * len1 - dy1 * len0) / (2.0 * area);
        center.Y = y;
        
        Edge3 unused = default;
        return InsertTreeNode(LocateEdge(root, center, ref unused), edge, center);
    }

    /// <summary>
    /// Each call is counted in TriangleStatistics. Cheap X tests settle many cases. For an edge
    /// rising by Y, then X, a point at or right of its end is right. Otherwise a point at or left
    /// of its start is not right. The remaining cases fall to the sign of the determinant.
    /// </summary>
    private bool IsRightOf(ref Edge3 edge, PlanePoint point) {
        ++TriangleStatistics.TrackedCount6;
        
        TaggedPlanePoint start = edge.GetPreviousVertex(), end = edge.GetVertex();
        
        if (start.Y < end.Y || (start.Y == end.Y && start.X < end.X)) {
            if (point.X >= end.X) return true;
        }
        else {
            if (point.X <= start.X) return false;
        }
        
        double sy, ey, sx, ex, determinant;
        
        sx = start.X - point.X;
        sy = start.Y - point.Y;
        ex = end.X - point.X;
        ey = end.Y - point.Y;
        determinant = sy * (ex * ex + ey * ey) - ey * (sx * sx + sy * sy);
        
        bool isRight = determinant > 0.0;

        return isRight;
    }

    /// <summary>
    /// Returns the top Y of the circumcircle: centre Y plus radius, each over 2 * area. With p0 =
    /// (2,0), p1 = (0,2), p2 = (0,0) and area 4, the result is (8 - 0 + sqrt(128)) / 8 ≈ 2.414,
    /// which is centre Y 1 plus radius √2.
    /// </summary>
    private double CircleEventY(TaggedPlanePoint p0, TaggedPlanePoint p1, TaggedPlanePoint p2, double area) {
        ++TriangleStatistics.TrackedCount8;
        
        double ax, ay, bx, by, aby, len0, len1, len2, abx;
        
        ax = p0.X - p2.X;
        ay = p0.Y - p2.Y;
        bx = p1.X - p2.X;
        by = p1.Y - p2.Y;
        abx = p0.X - p1.X;
        aby = p0.Y - p1.Y;
        len0 = ax * ax + ay * ay;
        len1 = bx * bx + by * by;
        len2 = abx * abx + aby * aby;
        
        return p2.Y + (ax * len1 - bx * len0 + Math.Sqrt(len0 * len1 * len2)) / (2.0 * area);
    }

    /// <summary>
    /// Acts only when the edge's next-vertex slot holds a VertexHeapRef. It then removes that entry
    /// by HeapIndex, decrements count and clears the slot.
    /// </summary>
    private void RemoveCircleEvent(ref Edge3 edge, Triangulator2.HeapEntry[] heap, ref int count) {
        int index = -1;
        Triangulator2.VertexHeapRef reference = edge.GetNextVertex() as Triangulator2.VertexHeapRef;
        
        if (reference != null) {
            index = reference.Entry.HeapIndex;
            HeapRemoveAt(heap, count, index);
            count--;
        
            edge.SetNextVertex(null);
        }
    }


    /// <summary>
    /// Walks around the hull from hullEdge and links each hull edge to the contour's SuperTriangle
    /// cell. It deallocates the cell reached through next at each step and returns the number of
    /// hull edges visited. When the network check option is off, a next vertex whose Group is 0
    /// gets Group 1 if its edge's cell level is not -1.
    /// </summary>
    int CloseHull(ref Edge3 hullEdge) {

        int count;
        
        GraphNode2 outerCell;
        bool markGroups;
        
        Edge3 previous = default;
        Edge3 current = default;
        Edge3 next = default;

        markGroups = !contour.Options.GetUseNetworkCheck();
        outerCell = contour.SuperTriangle;
        hullEdge.RotatePrevious(ref previous);
        previous.MoveToTwin();
        // The outer cell's first link is the twin of the edge before hullEdge, which gives the
        // cell an entry into the triangulation.
        outerCell.links[0] = previous;
        hullEdge.CopyTo(ref current);
        count = 0;
        
        do {
            count = count + 1;
            current.RotateNext(ref next);
            current.RotatePrevious();
            current.MoveToTwin();
            
            if (markGroups && current.Cell.level != -1) {
                TaggedPlanePoint vertex = current.GetNextVertex();
                if (vertex.Group == 0) {
                    vertex.Group = 1;
                }
            }
            current.SetCellOfEdge(outerCell);
            next.MoveToTwin(ref current);
            contour.DeallocateTriangle(next.Cell);
        } while (!current.IsSameEdge(hullEdge));
        
        return count;
    }
}
