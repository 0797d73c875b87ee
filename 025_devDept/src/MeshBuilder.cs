/*
 * Builds triangle adjacency in a Context3 from a polygon and per-triangle face inputs, and can
 * export a finished context as a half-edge mesh. BuildMesh seeds the context with the polygon's
 * segments, lines and regions, allocates one face entry per input and one edge entry per arc, then
 * LinkFaces pairs triangle sides that meet at a shared vertex and ConnectBoundaries attaches arc
 * edges and closes unpaired sides. The two steps share per-vertex ring lists, each starting with a
 * sentinel entry; walks through a ring stop at the first entry whose node Index is -1, which the
 * sentinel must satisfy. ExportHalfEdges then turns the context into twin edge pairs, face cycles
 * and boundary loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class MeshBuilder
{
  public static Context3 BuildMesh(Polygon polygon, IList<FaceInput> faces)
  {
    // ToArray needs a non-null list; only the array overload treats null as zero faces.
    return MeshBuilder.BuildMesh(polygon, faces.ToArray<FaceInput>());
  }

  public static Context3 BuildMesh(Polygon polygon, FaceInput[] faces)
  {
    int faceCount = faces == null ? 0 : faces.Length;
    int arcCount = polygon.Arcs().Count;
    Context3 context = new Context3(new nh());
    context.grq(polygon.Segments());
    context.gqo.AddRange((IEnumerable<Line2>) polygon.Lines());
    // Records whether the polygon carries any lines.
    context.grd.nff = polygon.Lines().Count > 0;
    if (polygon.Arcs().Count > 0)
    {
      context.grd.nfy(true);
      context.gqn.AddRange((IEnumerable<NodeBase>) polygon.Regions());
    }
    RingEntry entry = new RingEntry();
    // One grs call per face input; LinkFaces later walks context.gqh by position, so the order of
    // the inputs must match the order of the allocated face nodes.
    for (int index = 0; index < faceCount; ++index)
      context.grs(ref entry);
    // Arc edge entries are allocated only when the context reports that mode, and
    // ConnectBoundaries checks the same flag before pairing curve sets with arcs.
    if (context.grd.nfx())
    {
      context.gqr = arcCount;
      HalfEdgeRef edge = new HalfEdgeRef();
      for (int index = 0; index < arcCount; ++index)
        context.grt(ref edge);
    }
    List<RingEntry>[] rings = MeshBuilder.LinkFaces(context, faces);
    MeshBuilder.ConnectBoundaries(context, polygon, rings);
    return context;
  }

  /// <summary>
  /// Gives every vertex a ring holding its sentinel, then appends each triangle to the rings of its
  /// three corners and links it with each earlier triangle in that ring whose side runs the
  /// opposite way.
  /// </summary>
  private static List<RingEntry>[] LinkFaces(Context3 context, FaceInput[] faces)
  {
    int[] corners = new int[3];
    List<RingEntry>[] rings = new List<RingEntry>[context.gqj.Count];
    for (int index = 0; index < context.gqj.Count; ++index)
    {
      RingEntry sentinel = new RingEntry();
      sentinel.absk = context.grf;
      rings[index] = new List<RingEntry>(3);
      rings[index].Add(sentinel);
    }
    RingEntry current = new RingEntry();
    RingEntry next = new RingEntry();
    RingEntry previous = new RingEntry();
    int faceIndex = 0;
    foreach (SolverNode node in context.gqh)
    {
      current.absk = node;
      for (int corner = 0; corner < 3; ++corner)
      {
        corners[corner] = faces[faceIndex].__nf93aa4a177193ecb8966bae8(corner);
        // All three corners are checked against the vertex count before any ring changes for this
        // face; with 4 vertices, corner 4 or -1 records a marker and throws.
        if (corners[corner] < 0 || corners[corner] >= context.gqq)
        {
          NoteRegistry.GetInstance().AddMarker(StringLookup.GetString(1159828892), StringLookup.GetString(1159828912));
          throw new Exception(StringLookup.GetString(1159828892));
        }
      }
      current.absk.Depth = faces[faceIndex].__n55de05ad0f4bb86412fb56fe();
      if (context.grd.nfv())
        current.absk.Weight = faces[faceIndex].__nc38cfbb30af1d64cbf7a5792();
      // absl is cleared again after the corners are assigned because it serves as the corner
      // cursor for the ring walk below.
      current.absl = 0;
      current.abte(context.gqj[corners[0]]);
      current.abtf(context.gqj[corners[1]]);
      current.abtg(context.gqj[corners[2]]);
      current.absl = 0;
      while (current.absl < 3)
      {
        int vertex = corners[current.absl];
        // The last entry is read before current is appended, so the backward walk starts at the
        // previous triangle and never compares current with itself.
        int position = rings[vertex].Count - 1;
        RingEntry last = rings[vertex][position];
        rings[vertex].Add(current);
        RingEntry other = last;
        if (other.absk.Index != -1)
        {
          Element3 currentStart = current.abta();
          Element3 currentEnd = current.abtb();
          do
          {
            Element3 otherStart = other.abta();
            Element3 otherEnd = other.abtb();
            // When current's side ends where the other side starts, the two are linked one way;
            // the reverse match links them the other way, and both tests run for each earlier
            // entry.
            if ((NodeBase) currentEnd == (NodeBase) otherStart)
            {
              current.abss(ref next);
              next.abth(ref other);
            }
            if ((NodeBase) currentStart == (NodeBase) otherEnd)
            {
              other.abss(ref previous);
              current.abth(ref previous);
            }
            --position;
            last = rings[vertex][position];
            other = last;
          }
          while (other.absk.Index != -1);
        }
        ++current.absl;
      }
      ++faceIndex;
    }
    return rings;
  }

  /// <summary>
  /// Attaches arc edges to the triangle sides that start at the arc's face element, then treats
  /// every side left in a ring as a boundary, counting in gqv each side closed for lack of a
  /// neighbour.
  /// </summary>
  private static void ConnectBoundaries(Context3 context, Polygon polygon, List<RingEntry>[] rings)
  {
    int closedCount = 0;
    RingEntry entry = new RingEntry();
    RingEntry neighbour = new RingEntry();
    HalfEdgeRef edge = new HalfEdgeRef();
    if (context.grd.nfx())
    {
      int arcIndex = 0;
      // Curve sets are paired with polygon arcs by position, so gqi.Values must enumerate in arc
      // order.
      foreach (CurveSet curveSet in context.gqi.Values)
      {
        edge.Owner = curveSet;
        Element3 first = polygon.Arcs()[arcIndex].GetSlot(0);
        Element3 second = polygon.Arcs()[arcIndex].GetSlot(1);
        int segmentCount = polygon.Arcs()[arcIndex].GetSegmentCount();
        // Both arc endpoints must be valid vertex indices; the marker and exception match the
        // check in LinkFaces.
        if (first.xpc < 0 || first.xpc >= context.gqq || second.xpc < 0 || second.xpc >= context.gqq)
        {
          NoteRegistry.GetInstance().AddMarker(StringLookup.GetString(1159828951), StringLookup.GetString(1159828912));
          throw new Exception(StringLookup.GetString(1159828951));
        }
        edge.Side = 0;
        edge.lkn(first);
        edge.lko(second);
        edge.lkr(first);
        edge.lks(second);
        edge.Owner.PointCount = segmentCount;
        edge.Side = 0;
        while (edge.Side < 2)
        {
          // Side 0 searches the ring of the second endpoint and side 1 the ring of the first.
          int vertex = edge.Side == 1 ? first.xpc : second.xpc;
          int position = rings[vertex].Count - 1;
          RingEntry stored = rings[vertex][position];
          entry = rings[vertex][position];
          Element3 face = edge.GetFace();
          bool searching = true;
          // Stops at the first matching entry or at the sentinel; when nothing matches, the ring
          // is left unchanged and that side gets no edge.
          while (searching && entry.absk.Index != -1)
          {
            Element3 start = entry.abta();
            if ((NodeBase) face == (NodeBase) start)
            {
              // The matched entry leaves the ring so that the final pass below does not treat it
              // as a boundary side again.
              rings[vertex].Remove(stored);
              entry.abtn(ref edge);
              entry.absq(ref neighbour);
              if (neighbour.absk.Index == -1)
              {
                context.grv(ref entry, 1);
                ++closedCount;
              }
              searching = false;
            }
            --position;
            stored = rings[vertex][position];
            entry = rings[vertex][position];
          }
          ++edge.Side;
        }
        ++arcIndex;
      }
    }
    // Every entry still in a ring is attached to the context's default owner, and the sides that
    // have no neighbour are closed and counted.
    for (int vertex = 0; vertex < context.gqj.Count; ++vertex)
    {
      int position = rings[vertex].Count - 1;
      entry = rings[vertex][position];
      RingEntry next;
      for (; entry.absk.Index != -1; entry = next)
      {
        --position;
        next = rings[vertex][position];
        entry.abto(context.grg);
        entry.absq(ref neighbour);
        if (neighbour.absk.Index == -1)
        {
          context.grv(ref entry, 1);
          ++closedCount;
        }
      }
    }
    context.gqv = closedCount;
  }

  /// <summary>
  /// Builds a half-edge mesh in which each shared triangle side becomes one twin pair and each
  /// unshared side pairs an inner edge with an outer boundary edge.
  /// </summary>
  public static HalfEdgeMesh ExportHalfEdges(Context3 context)
  {
    HalfEdgeMesh mesh = new HalfEdgeMesh();
    Point2D3[] points = new Point2D3[context.gqj.Count];
    Face2[] faces = new Face2[context.gqh.Count];
    mesh.opo().Capacity = 2 * context.gri();
    context.__na9c94f463d9dfdeb4f9e263e();
    // Points are stored at their xpc index, so vertex indices must be distinct and run from 0 to
    // the count minus one.
    foreach (Element3 element in context.gqj.Values)
    {
      Point2D3 point = new Point2D3(element.xpe, element.xpf);
      point.xpc = element.xpc;
      point.xpd = element.xpd;
      points[element.xpc] = point;
    }
    List<Edge3>[] edgesByFace = new List<Edge3>[context.gqh.Count];
    foreach (SolverNode node in context.gqh)
    {
      Face2 face = new Face2((NodeBase) null);
      face.yke = node.Index;
      faces[node.Index] = face;
      edgesByFace[node.Index] = new List<Edge3>(3);
    }
    List<Edge3> edges = mesh.opo();
    int edgeIndex = 0;
    Dictionary<int, Edge3> boundary = new Dictionary<int, Edge3>();
    RingEntry entry = new RingEntry();
    RingEntry neighbour = new RingEntry();
    foreach (SolverNode node in context.gqh)
    {
      int faceIndex = node.Index;
      entry.absk = node;
      for (int side = 0; side < 3; ++side)
      {
        entry.absl = side;
        entry.absq(ref neighbour);
        int otherIndex = neighbour.absk.Index;
        // Each shared side is built only once, from the lower face index: for faces 2 and 5, face
        // 2 creates the pair and face 5 skips it, while a side with no neighbour (index -1) is
        // always built.
        if (faceIndex < otherIndex || otherIndex < 0)
        {
          Face2 face = faces[faceIndex];
          Element3 start = entry.absz();
          Element3 end = entry.abta();
          Edge3 forward = new Edge3(points[start.xpc], face);
          Edge3 backward = new Edge3(points[end.xpc], otherIndex < 0 ? Face2.ykd : faces[otherIndex]);
          edgesByFace[faceIndex].Add(forward);
          if (otherIndex >= 0)
          {
            edgesByFace[otherIndex].Add(backward);
          }
          else
          {
            // Boundary edges are keyed by their start vertex, and Add throws if two boundary edges
            // start at the same vertex.
            boundary.Add(end.xpc, backward);
          }
          // Each new edge becomes its origin point's outgoing edge, and a later edge from the same
          // point replaces it.
          forward.uxn.aars = forward;
          backward.uxn.aars = backward;
          forward.uxp = backward;
          backward.uxp = forward;
          // Twins get consecutive indices, so each forward edge has an even index and its twin the
          // following odd one.
          forward.uxl = edgeIndex++;
          backward.uxl = edgeIndex++;
          edges.Add(forward);
          edges.Add(backward);
        }
      }
    }
    // Each face must hold exactly three edges; if the first edge ends where the second starts (its
    // twin's origin equals the second's origin), the order 0, 1, 2 is kept, otherwise the cycle
    // runs 0, 2, 1.
    foreach (List<Edge3> faceEdges in edgesByFace)
    {
      Edge3 first = faceEdges[0];
      Edge3 second = faceEdges[1];
      if (first.uxp.uxn.xpc == second.uxn.xpc)
      {
        first.uxq = second;
        second.uxq = faceEdges[2];
        faceEdges[2].uxq = first;
      }
      else
      {
        first.uxq = faceEdges[2];
        second.uxq = first;
        faceEdges[2].uxq = second;
      }
    }
    foreach (Edge3 edge in boundary.Values)
    {
      // A boundary edge's next edge is the boundary edge that starts at its end vertex, its twin's
      // origin; a missing key throws, so the boundary must form closed loops.
      edge.uxq = boundary[edge.uxp.uxn.xpc];
    }
    mesh.opn().AddRange((IEnumerable<Point2D3>) points);
    mesh.opp().AddRange((IEnumerable<Face2>) faces);
    return mesh;
  }
}
