/*
 * Builds a half-edge graph of a square in the z = 0 plane, with an inner face and an outer face
 * sharing its four sides. It then splits every edge of each face except the outer one at its
 * midpoint. GetVertices and GetEdgePoints read positions back out of topology, and ToString
 * reports its edge and half-edge counts.
 */
using System;
using System.Collections.Generic;

internal sealed class SubdivisionMesh : SceneNode, IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Smoothness;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Scale5;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected int OuterFace;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected MeshGraph topology = new MeshGraph();

    public SubdivisionMesh()
    {
        Scale5 = 1;
        BuildCube();
    }

    public SubdivisionMesh(double size)
    {
        Scale5 = size;
        BuildCube();
    }

    public override void Draw()
    {
    }

    public void Dispose()
    {
    }

    public void BuildCube()
    {
        // corners of the base square
        LinkLists corner0 = topology.NewHandle();
        // Corners sit at (±Scale5, ±Scale5, 0), so Scale5 = 1 gives a square from -1 to 1 in x and
        // y.
        topology[corner0].Position = new Coord3(Scale5, Scale5, 0);
        LinkLists corner1 = topology.NewHandle();
        topology[corner1].Position = new Coord3(-Scale5, Scale5, 0);
        LinkLists corner2 = topology.NewHandle();
        topology[corner2].Position = new Coord3(-Scale5, -Scale5, 0);
        LinkLists corner3 = topology.NewHandle();
        topology[corner3].Position = new Coord3(Scale5, -Scale5, 0);

        // The ids returned by AddVertex serve as face ids: inner for the square, outer for the
        // region around it.
        int outer = topology.AddVertex();
        int inner = topology.AddVertex();

        EndpointPair2 e01 = topology.NewEdge(corner0, corner1);
        EndpointPair2 e10 = topology.NewEdge(corner1, corner0);
        EndpointPair2 e12 = topology.NewEdge(corner1, corner2);
        EndpointPair2 e21 = topology.NewEdge(corner2, corner1);
        EndpointPair2 e23 = topology.NewEdge(corner2, corner3);
        EndpointPair2 e32 = topology.NewEdge(corner3, corner2);
        EndpointPair2 e30 = topology.NewEdge(corner3, corner0);
        EndpointPair2 e03 = topology.NewEdge(corner0, corner3);

        topology[inner].FirstEdge = e01;
        topology[outer].FirstEdge = e10;
        OuterFace = outer;

        // Each edge is paired with its reverse, giving every side of the square one half-edge per
        // face.
        topology.LinkOpposite(e01, e10);
        topology.LinkOpposite(e12, e21);
        topology.LinkOpposite(e23, e32);
        topology.LinkOpposite(e30, e03);

        topology[e01].Face = inner;
        topology[e12].Face = inner;
        topology[e23].Face = inner;
        topology[e30].Face = inner;
        topology[e10].Face = outer;
        topology[e21].Face = outer;
        topology[e32].Face = outer;
        topology[e03].Face = outer;

        // The inner loop runs corners 0, 1, 2, 3, counterclockwise seen from +z. The outer loop
        // runs the other way: 1, 0, 3, 2.
        topology[e01].Next = e12;
        topology[e12].Next = e23;
        topology[e23].Next = e30;
        topology[e30].Next = e01;
        topology[e10].Next = e03;
        topology[e03].Next = e32;
        topology[e32].Next = e21;
        topology[e21].Next = e10;

        // Runs only after every face, Next and opposite link is set.
        SubdivideAll();
    }

    public void SubdivideAll()
    {
        // Every id below VertexCount other than OuterFace is treated as a face.
        for (int face = 0; face < topology.VertexCount(); face++)
        {
            if (face != OuterFace)
            {
                SubdivideFace(face);
            }
        }
    }

    public void SubdivideFace(int face)
    {
        // The edge list is taken before any split, so edges created by SplitEdge are not visited
        // in this loop.
        List<EndpointPair2> edges = topology.GetFaceEdges(face);
        LinkLists center = topology.NewHandle();
        foreach (EndpointPair2 edge in edges)
        {
            LinkLists head = topology.GetEdgeHead(edge);
            LinkLists tail = topology.GetEdgeTail(edge);
            // For example, head (1, 1, 0) and tail (-1, 1, 0) give midpoint (0, 1, 0).
            Coord3 midpoint = 0.5 * (topology[head].Position + topology[tail].Position);
            // Adding a quarter of each head averages the corners of a four-edge face; for the base
            // square the four quarters sum to (0, 0, 0).
            topology[center].Position += 0.25 * topology[head].Position;
            LinkLists split = topology.NewHandle();
            topology[split].Position = midpoint;
            topology.SplitEdge(split, edge);
        }
    }

    public void SetSmoothness(double value)
    {
        Smoothness = value;
    }

    public List<Coord3> GetVertices()
    {
        List<Coord3> vertices = new List<Coord3>();
        foreach (LinkLists handle in topology.GetAllHandles())
        {
            vertices.Add(topology[handle].Position);
        }
        return vertices;
    }

    public List<List<Coord3>> GetEdgePoints()
    {
        List<List<Coord3>> edgePoints = new List<List<Coord3>>();
        foreach (EndpointPair2 edge in topology.GetAllEdges())
        {
            List<Coord3> points = new List<Coord3>();
            LinkLists head = topology.GetEdgeHead(edge);
            LinkLists tail = topology.GetEdgeTail(edge);
            points.Add(topology[head].Position);
            points.Add(topology[tail].Position);
            edgePoints.Add(points);
        }
        return edgePoints;
    }

    public override string ToString()
    {
        return StringResolver.Lookup(965904939) + topology.EdgeCount().ToString() + StringResolver.Lookup(965904896) + topology.HalfEdgeCount().ToString() + StringResolver.Lookup(965896611);
    }
}
