/*
 * Stores a polygon mesh as half-edges, with vertices and edges in the ConnectivityGraph and faces
 * in Faces. Each edge's BranchPair links it to the next edge round its face (Left), to its twin
 * (Right) and to its face index (Weight). A face is reached through its start edge wjq.
 * FaceVertices, FaceHalfEdges and PreviousEdge follow Left until they return to where they began,
 * so every Left chain must close into a cycle or they never end.
 */
using System.Collections.Generic;
internal sealed class HalfEdgeMesh {
    public List<Face2> Faces = new List<Face2>();
    public ConnectivityGraph Kernel = new ConnectivityGraph();

    public HalfEdgeMesh() {
    }
    public Face2 this[int a] {
        get {
            return Faces[a];
        }
    }

    public BranchPair this[SegmentPair a] {
        get {
            return Kernel.EdgeData[a];
        }
    }
    public VertexData this[PortLists a] {
        get {
            return Kernel.NodeData[a];
        }
    }

    public PortLists NullVertex() {
        return null;
    }
    public PortLists NewVertex() {
        return Kernel.AddNode();
    }
    public SegmentPair AddHalfEdge(PortLists a, PortLists b) {
        return Kernel.AddEdge(a, b);
    }

    public void LinkTwins(SegmentPair a, SegmentPair b) {
        this[a].Right = b;
        this[b].Right = a;
    }

    /// <summary>
    /// Each face stores its own index in wjp, taken from Faces.Count - 1 right after the add, so
    /// the first face gets 0.
    /// </summary>
    public int AddFace() {
        Face2 c = new Face2();
        Faces.Add(c);
        int valueCount = Faces.Count - 1;
        Faces[valueCount].wjp = valueCount;
        return valueCount;
    }

    /// <summary>
    /// Origin reads Second and Destination reads First; FindEdge, NeighborVertices and SplitEdge
    /// all rely on this mapping.
    /// </summary>
    public PortLists Origin(SegmentPair a) {
        return a.Second;
    }
    public PortLists Destination(SegmentPair a) {
        return a.First;
    }

    public System.Collections.Generic.List<PortLists> Vertices() {
        return Kernel.GetNodes();
    }

    public List<PortLists> NeighborVertices(PortLists a) {
        var t = new List<PortLists>();
        foreach (var c in OutgoingEdges(a)) {
            t.Add(Origin(c));
        }

        return t;
    }
    public List<PortLists> FaceVertices(int a) {
        var t = new List<PortLists>();

        // The start edge's origin is added before the loop, which then begins at its Left, so a
        // triangle yields three vertices, one per edge.
        SegmentPair o_c1 = Faces[a].wjq;
        PortLists f_v1 = Origin(o_c1);
        t.Add(f_v1);


        SegmentPair o_c2 = this[o_c1].Left;
        do {
            PortLists f_v2 = Origin(o_c2);
            t.Add(f_v2);
            o_c2 = this[o_c2].Left;

        } while (o_c2 != o_c1);

        return t;

    }
    public List<SegmentPair> FaceHalfEdges(int a) {
        SegmentPair c1 = Faces[a].wjq;
        SegmentPair c2 = c1;
        var t = new List<SegmentPair>();

        do {
            t.Add(c2);
            c2 = this[c2].Left;

        } while (c2 != c1);

        return t;
    }
    /// get number of vertices
    public int VertexCount() {
        return Kernel.NodeData.Count;
    }
    public List<SegmentPair> OutgoingEdges(PortLists a) {
        return Kernel.GetOutgoingEdges(a);
    }

    public List<SegmentPair> AllEdges() {
        return Kernel.GetAllEdges();

    }

    public SegmentPair FindEdge(PortLists a, PortLists b) {
        foreach (var c in OutgoingEdges(a)) {
            if (Origin(c) == b) return c;
        }

        return null;
    }
    /// <summary>
    /// Walks the whole face cycle from a's Left until it reaches the edge whose Left is a, so the
    /// cost grows with face size, and a must lie on a closed Left cycle.
    /// </summary>
    public SegmentPair PreviousEdge(SegmentPair a) {
        SegmentPair t = this[a].Left;

        while (this[t].Left != a) {
            t = this[t].Left;
        }

        return t;
    }

    public bool HasEdge(PortLists a, PortLists b) {
        if (FindEdge(a, b) == null) return false;
        return true;
    }


    public List<int> AdjacentGroups(PortLists a) {
        // The HashSet keeps each face index once, and the list follows the set's order, not edge
        // order.
        var t = new HashSet<int>();

        foreach (var i in Kernel.GetOutgoingEdges(a)) {
            t.Add(this[i].Weight);

        }
        var tl = new List<int>();

        foreach (var i in t) {
            tl.Add(i);
        }

        return tl;

    }
    /**get number of polygons*/
    public int FaceCount() {
        return Faces.Count;
    }

    public int HalfEdgeCount() {
        return Kernel.EdgeData.Count;
    }

    /// <summary>
    /// Replaces edge b and its twin o with two edges each meeting at vertex a. In b's face, prev
    /// then b then next becomes prev then d then f then next. In o's face, prevO then o becomes
    /// prevO then e then g. Twins pair d with g and f with e.
    /// </summary>
    public void SplitEdge(PortLists a, SegmentPair b) {
        var o = this[b].Right;

        var v1 = Destination(b);

        var v2 = Origin(b);

        var v3 = Destination(o);

        var v4 = Origin(o);

        var poly1 = this[b].Weight;
        var poly2 = this[o].Weight;

        // Both predecessors are found before any Left link changes, since PreviousEdge walks the
        // cycles that the next steps rewrite.
        var prev = PreviousEdge(b);

        var prevO = PreviousEdge(o);


        var d = AddHalfEdge(v1, a);


        var f = AddHalfEdge(a, v2);

        this[d].Weight = poly1;
        this[f].Weight = poly1;
        this[prev].Left = d;
        this[d].Left = f;



        // b's Left is read here, before DeleteEdge(b) removes b.
        this[f].Left = this[b].Left;

        var e = AddHalfEdge(v3, a);



        var g = AddHalfEdge(a, v4);

        this[e].Weight = poly2;
        this[g].Weight = poly2;
        this[prevO].Left = e;
        this[e].Left = g;
        this[g].Left = this[o].Left;

        this[d].Right = g;

        this[g].Right = d;
        this[f].Right = e;

        this[e].Right = f;


        // Each face's start edge moves to a new edge, since b or o may be the current wjq and both
        // are removed below.
        Faces[poly1].wjq = d;
        Faces[poly2].wjq = e;

        DeleteEdge(b);
        DeleteEdge(o);
    }

    public void DetachVertex(PortLists a) {
        Kernel.DetachNode(a);
    }

    public void RemoveVertex(PortLists a) {
        DetachVertex(a);
        DeleteVertex(a);

    }

    public void DeleteVertex(PortLists a) {
        Kernel.RemoveNode(a);
    }

    public void DeleteEdge(PortLists a, PortLists b) {
        Kernel.RemoveEdge(a, b);
    }

    public void DeleteEdge(SegmentPair a) {
        Kernel.RemoveEdge(a.First, a.Second);
    }
}
