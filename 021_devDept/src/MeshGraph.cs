/*
 * Half-edge mesh in which GraphModel owns the nodes and directed edges, and each edge's EdgeInfo
 * holds its Twin, Next and Face links. The vertices list holds one IndexedPayload per face, whose
 * payload names a half-edge of that face. Queries walk Next links around a face or scan a vertex's
 * outgoing edges. SplitEdge rewires links by replacing an edge pair with four half-edges through a
 * new vertex.
 */
using System.Collections.Generic;

/// <summary>
/// Half-edge structure that keeps the topology of a mesh.
/// </summary>
internal sealed class MeshGraph
{
    /// <summary>
    /// Face records, indexed by the face numbers that EdgeInfo.Face stores and that the iFace
    /// arguments take.
    /// </summary>
    public List<IndexedPayload> vertices = new List<IndexedPayload>();

    public GraphModel halfEdges = new GraphModel();

    public MeshGraph()
    {
    }

    public IndexedPayload this[int index]
    {
        get 
        {
            return vertices[index];
        }
    }

    public EdgeInfo this[EndpointPair2 iHalfEdge]
    {
        get
        {
            return halfEdges.EdgeData[iHalfEdge];
        }
    }

    public ItemCursor this[LinkLists iVertex]
    {
        get
        {
            return halfEdges.NodeData[iVertex];
        }
    }

    public LinkLists NullHandle()
    {
        return null;
    }

    public LinkLists NewHandle()
    {
        return halfEdges.AddNode();
    }

    public EndpointPair2 NewEdge( LinkLists v1, LinkLists v2)
    {
        return halfEdges.AddEdge( v1, v2);
    }

    public void LinkOpposite(EndpointPair2 hEdge1, EndpointPair2 hEdge2)
    {
        this[hEdge1].Twin = hEdge2;
        this[hEdge2].Twin = hEdge1;
    }

    /// <summary>
    /// Appends a face record and stamps it with its own list position; the third call on an empty
    /// graph returns 2.
    /// </summary>
    public int AddVertex()
    {
        IndexedPayload item = new IndexedPayload();
        vertices.Add(item);
        int i = vertices.Count - 1;
        vertices[i].Index = i;
        return i;
    }

    /// <summary>
    /// Tail is the Second endpoint, the vertex the half-edge points to, and head is the First;
    /// GetNeighbors and both face walks rely on this.
    /// </summary>
    public LinkLists GetEdgeTail(EndpointPair2 h)
    {
        return h.Second;
    }

    public LinkLists GetEdgeHead(EndpointPair2 h)
    {
        return h.First;
    }

    public List<LinkLists> GetAllHandles()
    {
        return halfEdges.GetNodes();
    }

    /// <summary>
    /// Returns the vertices reached by the half-edges leaving a vertex.
    /// </summary>
    public List<LinkLists> GetNeighbors(LinkLists iVertex)
    {
        List<LinkLists> ret = new List<LinkLists>();

        List<EndpointPair2> list = this.GetOutgoingEdges(iVertex);
        foreach (EndpointPair2 hEdge in list)
            ret.Add(this.GetEdgeTail(hEdge));

        return ret;
    }

    /// <summary>
    /// Returns the vertices forming a face.
    /// </summary>
    public List<LinkLists> GetFaceVertices(int iFace)
    {
        List<LinkLists> ret = new List<LinkLists>();

        EndpointPair2 initialHalfEdge = vertices[iFace].payload;
        LinkLists beginVertex = this.GetEdgeTail(initialHalfEdge);
        ret.Add(beginVertex);

        // Starts with the tail of the face's stored half-edge and adds each following tail: a
        // triangle h0→h1→h2 yields tail(h0), tail(h1), tail(h2) and stops when Next returns to h0.
        EndpointPair2 currentHalfEdge = this[initialHalfEdge].Next;
        LinkLists currentVertex;

        do
        {
            currentVertex = this.GetEdgeTail(currentHalfEdge);
            ret.Add(currentVertex);

            currentHalfEdge = this[currentHalfEdge].Next;

        }
        while (currentHalfEdge != initialHalfEdge);

        return ret;
    }

    /// <summary>
    /// Returns the half-edges forming a face.
    /// </summary>
    public List<EndpointPair2> GetFaceEdges(int iFace)
    {
        // Both face walks assume the face's Next links form a cycle through its stored half-edge;
        // otherwise they do not end.
        EndpointPair2 initialHalfEdge = vertices[iFace].payload;

        EndpointPair2 currentHalfEdge = initialHalfEdge;
        List<EndpointPair2> ret = new List<EndpointPair2>();

        do
        {
            ret.Add(currentHalfEdge);
            currentHalfEdge = this[currentHalfEdge].Next;
        }
        while (currentHalfEdge != initialHalfEdge);

        return ret;
    }

    public int EdgeCount()
    {
        return halfEdges.NodeData.Count;
    }

    public List<EndpointPair2> GetOutgoingEdges(LinkLists iVertex)
    {
        return halfEdges.GetEdgesOf(iVertex);
    }

    public List<EndpointPair2> GetAllEdges()
    {
        return halfEdges.GetEdges();
    }

    public EndpointPair2 FindEdge(LinkLists v1, LinkLists v2)
    {
        List<EndpointPair2> edges = this.GetOutgoingEdges(v1);
        foreach (EndpointPair2 hEdge in edges)
        {
            if (hEdge.Second == v2)
                return hEdge;
        }

        return null;
    }

    /// <summary>
    /// Walks forward around the face to the edge whose Next is iHalfEdge, so the cost grows with
    /// face size: in a triangle h0→h1→h2, asking for h0 visits h1 and returns h2.
    /// </summary>
    public EndpointPair2 GetPreviousEdge(EndpointPair2 iHalfEdge)
    {
        EndpointPair2 ret = this[iHalfEdge].Next;
        while (this[ret].Next != iHalfEdge)
        {
            ret = this[ret].Next;
        }
        return ret;
    }

    public bool HasEdge(LinkLists v1, LinkLists v2)
    {
        EndpointPair2 edge = this.FindEdge(v1, v2);
        return (edge != null);
    }

    /// <summary>
    /// Face numbers of the half-edges leaving iVertex without duplicates; the HashSet gives them no
    /// defined order.
    /// </summary>
    public List<int> GetRegionIds(LinkLists iVertex)
    {
        HashSet<int> set = new HashSet<int>();

        List<EndpointPair2> edges = halfEdges.GetEdgesOf(iVertex);
        foreach (EndpointPair2 hEdge in edges)
        {
            set.Add(this[hEdge].Face);
        }
        List<int> vector = new List<int>();
        foreach (int f in set)
            vector.Add(f);

        return vector;
    }


    public int VertexCount()
    {
        return vertices.Count;
    }

    public int HalfEdgeCount()
    {
        return halfEdges.EdgeData.Count;
    }

    /// <summary>
    /// Expects hEdge (v1→v3) and its Twin (v2→v4) to lie in faces f1 and f2. Both predecessors are
    /// found before any Next link changes, because GetPreviousEdge walks those links.
    /// </summary>
    public void SplitEdge(LinkLists newVertex, EndpointPair2 hEdge)
    {
        EndpointPair2 iPair = this[hEdge].Twin;

        EndpointPair2 halfEdge1;
        EndpointPair2 halfEdge2;
        EndpointPair2 halfEdge3;
        EndpointPair2 halfEdge4;

        int f1Index;
        int f2Index;

        LinkLists v1;
        LinkLists v2;
        LinkLists v3;
        LinkLists v4;

        v1 = this.GetEdgeHead(hEdge);
        v3 = this.GetEdgeTail(hEdge);
        v2 = this.GetEdgeHead(iPair);
        v4 = this.GetEdgeTail(iPair);

        f1Index = this[hEdge].Face;
        f2Index = this[iPair].Face;

        EndpointPair2 hedge1To = this.GetPreviousEdge(hEdge);
        EndpointPair2 hedge2To = this.GetPreviousEdge(iPair);

        // v1→new and new→v3 take the place of hEdge in f1, spliced between its predecessor and its
        // old successor.
        halfEdge1 = this.NewEdge(v1, newVertex);
        halfEdge2 = this.NewEdge(newVertex, v3);

        this[halfEdge1].Face = f1Index;
        this[halfEdge2].Face = f1Index;

        this[hedge1To].Next = halfEdge1;

        this[halfEdge1].Next = halfEdge2;
        this[halfEdge2].Next = this[hEdge].Next;

        halfEdge3 = this.NewEdge(v2, newVertex);
        halfEdge4 = this.NewEdge(newVertex, v4);

        this[halfEdge3].Face = f2Index;
        this[halfEdge4].Face = f2Index;

        this[hedge2To].Next = halfEdge3;

        this[halfEdge3].Next = halfEdge4;
        this[halfEdge4].Next = this[iPair].Next;

        // Each new half-edge is paired with the one running the other way: v1→new with new→v4, and
        // new→v3 with v2→new.
        this[halfEdge1].Twin = halfEdge4;
        this[halfEdge4].Twin = halfEdge1;
        this[halfEdge2].Twin = halfEdge3;
        this[halfEdge3].Twin = halfEdge2;

        // The face records are repointed because hEdge or its twin may be a face's stored start
        // edge, and both are removed next.
        this.vertices[f1Index].payload = halfEdge1;
        this.vertices[f2Index].payload = halfEdge3;

        this.RemoveEdge(hEdge);
        this.RemoveEdge(iPair);
    }

    public void ReleaseHandle(LinkLists iVertex)
    {
        this.halfEdges.DetachNode(iVertex);
    }

    public void DeleteVertex(LinkLists iVertex)
    {
        this.ReleaseHandle(iVertex);
        this.ReleaseNode(iVertex);
    }

    public void ReleaseNode(LinkLists iVertex)
    {
        this.halfEdges.RemoveNode(iVertex);
    }

    public void RemoveEdge(LinkLists iv1, LinkLists iv2)
    {
        this.halfEdges.RemoveEdge(iv1, iv2);
    }

    /// <summary>
    /// Removes by endpoints, so it removes whatever GraphModel holds between First and Second.
    /// </summary>
    public void RemoveEdge(EndpointPair2 hEdge)
    {
        this.halfEdges.RemoveEdge(hEdge.First, hEdge.Second);
    }
}
