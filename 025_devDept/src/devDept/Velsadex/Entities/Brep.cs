/*
 * Edits the topology of a B-rep through index-linked arrays of vertices, edges and faces, in which
 * each element refers to the others by index. JoinEdgesAtVertices merges pairs of edges that meet
 * at a mergeable vertex, then cleans up the loops of the affected faces. The split helpers build a
 * second set of lists (vertices2, edges2, a new face list) from the source arrays. Dictionaries
 * keyed by source index let each source edge or vertex be copied at most once. The helpers share
 * the per-pass Visited and SplitStatus flags on edges and faces, and ResetSplitState clears those
 * flags before a new pass.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Velsadex.Entities
{
  public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
  {
    /// <summary>
    /// Merges, for every vertex that CanMergeAcrossEdges accepts, its two parent edges into the
    /// first one and sets the second slot of _edges to null. It then removes loop segments that
    /// point to removed edges and returns how many merges happened. With regen true, the arrays are
    /// compacted and a full regeneration is requested.
    /// </summary>
    int JoinEdgesAtVertices(bool regen)
    {
      int n = 0;

      // equalTo[k] holds the index of the edge that absorbed edge k, or -1 while k still exists.
      // Later merges can therefore find the surviving edge, and the cleanup pass can walk merge
      // chains.
      int[] equalTo = new int[_edges.Length];
      for (int i = 0; i < equalTo.Length; i++)
        equalTo[i] = -1;

      for (int i = 0; i < _vertices.Length; i++)
      {
        Brep.Vertex vertex = (Vertex)_vertices[i];
        if (vertex.CanMergeAcrossEdges(i, _edges, _faces))
        {
          // merge connection
          int i0 = vertex.Parents[0], i1 = vertex.Parents[1];
          // A parent edge may already have been absorbed by an earlier merge, so the chain is
          // followed to the surviving edge. For example, if edge 3 merged into 1 and edge 1 into
          // 0, then equalTo gives 3 → 1 → 0.
          while (_edges[i0] == null) { i0 = equalTo[i0]; }
          while (_edges[i1] == null) { i1 = equalTo[i1]; }

          Brep.Edge e0 = _edges[i0], e1 = _edges[i1];

          // The merged vertex no longer belongs to any edge; it is dropped from use.
          vertex.Parents = null;

          int remaingVertexId, removedVertexId;
          // In both branches the new curve runs from remaingVertexId to removedVertexId, and e0
          // takes e1's far end. For example, if e0 runs 4→5, e1 runs 5→9 and i is 5, the else
          // branch gives 4 and 9, e0 becomes 4→9, and vertex 9 switches its parent from e1 to e0.
          if (e0.StartPointIndex == i)
          {
            remaingVertexId = e1.StartPointIndex == i ? e1.EndPointIndex : e1.StartPointIndex;
            removedVertexId = e0.EndPointIndex;
            e0.StartPointIndex = remaingVertexId;
            ((Vertex)_vertices[remaingVertexId]).ReplaceParent(i1, i0);
          }
          else
          {
            remaingVertexId = e0.StartPointIndex;
            removedVertexId = e1.StartPointIndex == i ? e1.EndPointIndex : e1.StartPointIndex;
            e0.EndPointIndex = removedVertexId;
            ((Vertex)_vertices[removedVertexId]).ReplaceParent(i1, i0);
          }

          ICurve crv;
          // The merged curve is rebuilt from the two end vertices. Lines and arcs keep their type;
          // arcs keep their plane, centre and radii. Any other curve type is merged from both
          // pieces.
          if (e0.Curve is Line)
          {
            crv = new Line((Point3D)_vertices[remaingVertexId].Clone(), (Point3D)_vertices[removedVertexId].Clone());
          }
          else if (e0.Curve is Arc)
          {
            var arc = (Arc)e0.Curve;
            crv = new Arc(arc.Plane, arc.Center, arc.Radius, _vertices[remaingVertexId], _vertices[removedVertexId], false);
            // For example, a domain starting at t0 = 0.5 becomes [0.5, 0.5 + 2π], so the arc
            // closes on itself instead of collapsing to zero length.
            if (remaingVertexId == removedVertexId) // this to handle edges that are closed and no other edge is attached to this vertex
              ((Arc)crv).Domain = new Interval(crv.Domain.t0, Math.PI * 2 + crv.Domain.t0);
          }
          else if (e0.Curve is EllipticalArc)
          {
            var arc = (EllipticalArc)e0.Curve;
            crv = new EllipticalArc(arc.Plane, arc.Center, arc.RadiusX, arc.RadiusY, _vertices[remaingVertexId], _vertices[removedVertexId], false);
            if (remaingVertexId == removedVertexId) // this to handle edges that are closed and no other edge is attached to this vertex
              ((EllipticalArc)crv).Domain = new Interval(crv.Domain.t0, Math.PI * 2 + crv.Domain.t0);
          }
          else
          {
            Curve[] tmp = new Curve[2]
                    {
                            (Curve)e0.Curve,
                            (Curve)e1.Curve
                    };
            if (remaingVertexId == removedVertexId) // this to handle edges that are closed and no other edge is attached to this vertex
            {
              // For a closed result, the piece that starts at the shared vertex goes first, so the
              // merged curve begins and ends there.
              if (e1.StartPointIndex == remaingVertexId)
                crv = Curve.Merge(tmp[1], tmp[0]);
              else
                crv = Curve.Merge(tmp[0], tmp[1]);
            }
            else
            {
              List<ICurve> curves = new List<ICurve>() { tmp[0], tmp[1] };
              // SortAndOrient chains the two pieces head to tail before merging. The merged result
              // may still run backwards, which the check below handles.
              Utility.SortAndOrient(curves);

              crv = Curve.Merge(curves);

              // If the merged curve's start is farther from remaingVertexId than its end is
              // (beyond Compare's tolerance), the curve is reversed to match e0's StartPointIndex.
              double da = Point3D.DistanceSquared(crv.StartPoint, _vertices[remaingVertexId]);
              double db = Point3D.DistanceSquared(crv.EndPoint, _vertices[remaingVertexId]);
              if (Utility.Compare(da, db) != 0 && da > db)
                crv.Reverse();
            }
          }

          // e0 keeps its index and takes the whole curve. Slot i1 is nulled so that faces
          // referencing it can be detected afterwards.
          e0.Curve = crv;
          _edges[i1] = null;
          n++;

          // save connection for possible other checks
          equalTo[i1] = i0;
        }
      }

      // Second pass: for each merge chain, the faces of the surviving edge are repaired once.
      // checkedCurves stops the same chain or loop from being handled again.
      bool[] checkedCurves = new bool[_edges.Length];

      for (int i = 0; i < _edges.Length; i++)
      {
        if (!checkedCurves[i])
        {
          // search last matching edge
          var lastId = i;
          var n2 = 0;
          // Walks from a removed edge to the last survivor of its chain. n2 counts the steps, so
          // n2 stays 0 for edges that were never absorbed.
          while (equalTo[lastId] != -1)
          {
            n2++;
            checkedCurves[lastId] = true;
            lastId = equalTo[lastId];
          }

          if (n2 != 0)
          {
            Edge lastEdge = _edges[lastId];
            for (int j = 0; j < lastEdge.Parents.Length; j++)
            {
              // Shell index 0 selects the outer faces in _faces; shell s > 0 selects _inners[s -
              // 1].
              Face parentFace = lastEdge.ShellIndex == 0 ? _faces[lastEdge.Parents[j]] : _inners[lastEdge.ShellIndex - 1][lastEdge.Parents[j]];

              // The parametric data and the tessellation of the face no longer match its edges, so
              // both are dropped and marked for rebuild.
              parentFace.SetParametric(null);
              parentFace.needRebuild = true;

              // fix loop trims
              for (int l = 0; l < parentFace.Loops.Length; l++)
              {
                var loop = parentFace.Loops[l].Segments.ToList();
                // The loop runs backwards so that RemoveAt does not shift the indices still to be
                // visited. Segments of surviving edges are marked checked so that their chains are
                // skipped later.
                for (int k = loop.Count - 1; k >= 0; k--)
                {
                  if (_edges[loop[k].CurveIndex] == null)
                    loop.RemoveAt(k);
                  else
                    checkedCurves[loop[k].CurveIndex] = true;
                }
                parentFace.Loops[l].Segments = loop.ToArray();
              }
            }
          }
        }
      }

      // CompactTopology is given the merge count n. Without regen, the nulled edge slots stay in
      // _edges for the caller to compact.
      if (regen)
      {
        CompactTopology(null, null, n, null);
        RegenMode = regenType.RegenAndCompile;
      }

      return n;
    }

    /// <summary>
    /// Finds the curve whose projected vertices enclose the start point of the following curve.
    /// NOTE:
    ///    The contours can be defined by an arbitrary number of curves.
    /// </summary>
    /// <param name="curves">List of the curve objects</param>
    /// <param name="index">The index of the enclosing curve, -1 if none is found</param>
    /// <param name="plane">Plane where to project the points.</param>
    /// <param name="tolerance">Regeneration tolerance of the curves.</param>
    internal static void FindEnclosingCurve(ICurve[] curves, out int index, Plane plane, double tolerance)
    {
      // Returns the first curve i whose tessellated polyline, projected onto plane, contains the
      // projected start point of curve i + 1. The last curve tests the start point of curve 0. For
      // example, with three curves, curve 2 is tested against the start of curve 0. If no curve
      // matches, index stays -1.
      index = -1;

      Point2D[][] points = new Point2D[curves.Length][];
      for (int i = 0; i < curves.Length; i++)
      {
        ICurve crv = curves[i];
        // Every curve must also be an Entity, because its Regen output (Vertices) is used as the
        // polygon.
        var crvEntity = (Entity)crv;
        crvEntity.Regen(tolerance);
        points[i] = new Point2D[crvEntity.Vertices.Length];

        for (int j = 0; j < crvEntity.Vertices.Length; j++)
        {
          points[i][j] = plane.Project(crvEntity.Vertices[j]);
        }

        if (Utility.PointInPolygon(plane.Project(curves[(i + 1) % curves.Length].StartPoint), points[i]))
        {
          index = i;
          return;
        }

      }
    }

    /// <summary>
    /// Maps one oriented trim edge of a face onto an edge in edges2 and records the result in
    /// axesToSelect. It writes the new index into the trim curve, and splits or rebuilds the
    /// trimming contour when needed. Returns -1 if no target edge is found, 1 if the contour was
    /// replaced by split pieces, and 0 otherwise.
    /// </summary>
    private int AddSplitTrimEdge(OrientedEdge a, int edgeIndex, List<Edge> edges, List<Edge> edges2, List<int> vertexPairIndices, Dictionary<int, int> vertexPairIndices2, List<Point3D> vertices2, Dictionary<int, int> point2indices, Surface surf, List<OrientedEdge> axesToSelect, int contourIndex, int compCrvindex)
    {
      int edgeIndex2 = -1;

      var edge = edges[edgeIndex];

      var counter = 0;

      bool needNewEdgeTrim = false;

      List<ICurve> axesIndividualCurves;

      var splitstatus = edge.SplitStatus;
      // The trim curve is either the whole contour or component compCrvindex of a composite
      // contour. The clone may be replaced by a split piece, while the original is kept for the
      // direction tests below.
      TrimCurve edgeCurveToTrim = (TrimCurve)(surf.Trimming.ContourList[contourIndex] is CompositeCurve
        ? ((CompositeCurve)surf.Trimming.ContourList[contourIndex]).CurveList[compCrvindex]
        : surf.Trimming.ContourList[contourIndex]);
      var edgeCurveToTrimClone = (TrimCurve)edgeCurveToTrim.Clone();
      // The tolerance is scaled to the edge. For example, a 3D edge of length 5 gives 0.05, unless
      // RebuildTolerance is smaller.
      var tollIsThis = Math.Min(RebuildTolerance, edgeCurveToTrimClone.Edge.Length() / 100);

      axesIndividualCurves = surf.Trimming.ContourList[contourIndex].GetIndividualCurves().ToList();

      // The edge's split status decides which part of it maps to edges2: the start side, the end
      // side, the whole middle, or an edge already created as new.
      switch (splitstatus)
      {
        case SplitEdgeStatus.NeedToTrim:
          // An edge marked NeedToTrim is matched to a coincident source edge first. If none
          // matches, the trim curve is split at the edge end points and the search is retried with
          // the first piece.
          edgeIndex2 = FindCoincidentSplitEdge(edgeCurveToTrimClone, vertexPairIndices, vertexPairIndices2, edges, edges2, vertices2, point2indices, tollIsThis, ref edgeIndex, ref edge);
          if (edgeIndex2 == -1)
          {
            if (SplitTrimCurveAtEdges(edges, vertexPairIndices, compCrvindex, axesIndividualCurves, false, ref edgeCurveToTrimClone, ref needNewEdgeTrim))
            {
              edgeIndex2 = FindCoincidentSplitEdge(edgeCurveToTrimClone, vertexPairIndices, vertexPairIndices2, edges, edges2, vertices2, point2indices, tollIsThis, ref edgeIndex, ref edge);
            }
            else
            {
              return -1;//could not find the correct edge to use 
            }
          }
          break;
        case SplitEdgeStatus.NotAssigned:
        case SplitEdgeStatus.Included:
        case SplitEdgeStatus.OnBothEdges:
          // An unassigned status (zero) becomes Included. The sense of the oriented edge then
          // chooses the end-side or start-side copy.
          edge.SplitStatus = (int)edge.SplitStatus == 0 ? SplitEdgeStatus.Included : edge.SplitStatus;
          if (a.Sense)
            edgeIndex2 = GetOrAddEndSubEdge(edgeIndex, edges2, vertexPairIndices2, vertices2, point2indices, edge, tollIsThis);
          else
            edgeIndex2 = GetOrAddStartSubEdge(edgeIndex, edges2, vertexPairIndices2, vertices2, point2indices, edge, tollIsThis);

          break;
        case SplitEdgeStatus.EndToVertex:
          edgeIndex2 = GetOrAddEndSubEdge(edgeIndex, edges2, vertexPairIndices2, vertices2, point2indices, edge, tollIsThis);
          break;
        case SplitEdgeStatus.StartFromVertex:
          edgeIndex2 = GetOrAddStartSubEdge(edgeIndex, edges2, vertexPairIndices2, vertices2, point2indices, edge, tollIsThis);
          break;
        case SplitEdgeStatus.MiddleSubEdge:
          edgeIndex2 = GetOrAddMiddleSubEdge(edgeIndex, edges2, vertexPairIndices2, edge, tollIsThis);
          break;
        case SplitEdgeStatus.NewEdge:
          // For NewEdge the mapping must already exist: the Dictionary indexer throws
          // KeyNotFoundException otherwise.
          edgeIndex2 = vertexPairIndices2[edgeIndex];
          break;
      }

      if (edgeIndex2 == -1)
        return -1;

      // The source edge is marked visited so that later passes treat it as already mapped.
      edges[edgeIndex].Visited = true;

      // The trim's 3D start is compared with both ends of the target edge, with tollIsThis added
      // to the end distance. The orientation is true only if the start lies nearer the target's
      // start and the start tangents coincide.
      var orderedPm = Point3D.Distance(edgeCurveToTrim.Edge.StartPoint, vertices2[edges2[edgeIndex2].StartPointIndex]) <
                      Point3D.Distance(edgeCurveToTrim.Edge.StartPoint, vertices2[edges2[edgeIndex2].EndPointIndex]) + tollIsThis;

      var sameDirewction = orderedPm && Vector3D.AreCoincident(edgeCurveToTrim.Edge.StartTangent,
        edges2[edgeIndex2].Curve.StartTangent);
      var orderedOed = new OrientedEdge(edgeIndex2, sameDirewction);
      axesToSelect.Add(orderedOed);

      // The original trim, its clone and both 3D edges all take the new index, so the face
      // trimming refers to edges2 from now on.
      edgeCurveToTrim.EdgeIndex = edgeIndex2;
      edgeCurveToTrimClone.EdgeIndex = edgeIndex2;
      edgeCurveToTrim.Edge.EdgeIndex = edgeIndex2;
      edgeCurveToTrimClone.Edge.EdgeIndex = edgeIndex2;

      // After a split, axesIndividualCurves holds the inserted pieces. The contour is rebuilt from
      // clones of them, with EntityData, EdgeIndex and FromBooleanIntersection copied explicitly
      // onto each clone.
      if (needNewEdgeTrim)
      {
        var nIndivCurve = axesIndividualCurves.Count;
        Entity entity;
        List<ICurve> newIndividualTrims = new List<ICurve>(axesIndividualCurves.Count);
        for (counter = 0; counter < nIndivCurve; counter++)
        {
          entity = (Entity)axesIndividualCurves[counter].Clone();
          entity.EntityData = ((Entity)axesIndividualCurves[counter]).EntityData;
          ((ICurve)entity).EdgeIndex = axesIndividualCurves[counter].EdgeIndex;
          ((ICurve)entity).FromBooleanIntersection = axesIndividualCurves[counter].FromBooleanIntersection;
          newIndividualTrims.Add((ICurve)entity);
        }

        surf.Trimming.ContourList[contourIndex] = new CompositeCurve(newIndividualTrims, false);
      }
      return needNewEdgeTrim ? 1 : 0;
    }

    /// <summary>
    /// Splits the edgeCurveToTrim curve at the end points of the given edges. This function modifies the input parameters! 
    /// </summary>
    /// <param name="edges2">Set of edges whose end points split the curve</param>
    /// <param name="index">Indices of the edges to consider</param>
    /// <param name="compCrvindex">Index of the curve to split inside contours</param>
    /// <param name="contours">Set of Curves from the curve being created</param>
    /// <param name="needNewLoop">If true the pieces take the indices of the edges, otherwise the index of the original curve</param>
    /// <param name="edgeCurveToTrim">First piece of the split curve</param>
    /// <param name="needNewEdgeTrim">set to true if edgeCurveToTrim should be trimmed</param>
    /// <returns></returns>
    static bool SplitTrimCurveAtEdges(List<Edge> edges2, List<int> index, int compCrvindex, List<ICurve> contours, bool needNewLoop, ref TrimCurve edgeCurveToTrim, ref bool needNewEdgeTrim)
    {
      // Without edge indices, or without a component index in the contour, nothing can be split.
      if (index == null || compCrvindex == -1)
        return false;

      var parameters = new List<double>();
      var parameters2 = new List<double>();

      var isPointExternal = false;
      ICurve firstPiece = null;

      //Checks if the end points of the edges lie inside the curve domain. 
      for (int j = 0; j < index.Count; j++)
      {
        int cln = index[j];
        Point3D trimedPoint;
        trimedPoint = edges2[cln].Curve.EndPoint;
        // The end point of each listed edge is projected onto the 3D edge of the trim to get a
        // parameter there.
        edgeCurveToTrim.Edge.Project(trimedPoint, out var parameter);
        // Once a parameter smaller than the first one recorded appears, every later accepted value
        // is inserted at the front instead of being appended.
        if (!isPointExternal && parameters.Count > 0 && parameter < parameters[0])
          isPointExternal = true;

        // Only parameters strictly inside the 3D domain are kept. Values equal to either end,
        // within a tolerance relative to the domain length, would create zero-length pieces.
        if (!(edgeCurveToTrim.Edge.Domain.Includes(parameter, true) &&
              !Utility.AreEqual(parameter, edgeCurveToTrim.Edge.Domain.Low, edgeCurveToTrim.Edge.Domain.Length) &&
              !Utility.AreEqual(parameter, edgeCurveToTrim.Edge.Domain.High, edgeCurveToTrim.Edge.Domain.Length)))
          continue;
        // The 3D parameter is mapped proportionally into the 2D trim domain. For example, edge
        // domain [0, 10] and parameter 4 give the fraction 0.4, and a trim domain [2, 3] then
        // gives 2.4.
        double distanceFromCurveStart = parameter - edgeCurveToTrim.Edge.Domain.Low;
        double fractionOfParams = distanceFromCurveStart / edgeCurveToTrim.Edge.Domain.Length;

        var parameter2 = fractionOfParams * edgeCurveToTrim.Domain.Length + edgeCurveToTrim.Domain.Low;

        if (!(edgeCurveToTrim.Domain.Includes(parameter2, true) &&
              !Utility.AreEqual(parameter2, edgeCurveToTrim.Domain.Low, edgeCurveToTrim.Domain.Length) &&
              !Utility.AreEqual(parameter2, edgeCurveToTrim.Domain.High, edgeCurveToTrim.Domain.Length)))
          continue;
        if (isPointExternal)
        {
          parameters.Insert(0, parameter);
          parameters2.Insert(0, parameter2);
        }
        else
        {
          parameters.Add(parameter);
          parameters2.Add(parameter2);
        }

        needNewEdgeTrim = true;
      }

      if (!needNewEdgeTrim)
        return false;

      var newEdgeIndividualTrimPieces = new List<ICurve>();
      var newFaceIndividualTrimPieces = new List<ICurve>();

      // The 3D edge and the 2D trim curve are cut at matching parameters, so that piece i of one
      // corresponds to piece i of the other.
      Utility.TrimMultipleParams(edgeCurveToTrim.Edge, parameters, newEdgeIndividualTrimPieces);
      Utility.TrimMultipleParams(edgeCurveToTrim, parameters2, newFaceIndividualTrimPieces);

      // If the two trims produce different piece counts, the pieces cannot be paired, and the
      // split is abandoned without touching contours.
      if (newFaceIndividualTrimPieces.Count != newEdgeIndividualTrimPieces.Count)
        return false;

      for (int i = 0; i < newFaceIndividualTrimPieces.Count; i++)
      {
        // With needNewLoop, each piece takes an edge index from the list, in reverse order when
        // front insertion was used. Otherwise every piece keeps the original EdgeIndex.
        int newEdgeIndex = needNewLoop ? (isPointExternal ? index[index.Count - i - 1] : index[i]) : edgeCurveToTrim.EdgeIndex;
        newFaceIndividualTrimPieces[i] = (ICurve)((Curve)newFaceIndividualTrimPieces[i]).UpdateNurbsProperties(newEdgeIndividualTrimPieces[i]);

        newEdgeIndividualTrimPieces[i].EdgeIndex = newEdgeIndex;
        newFaceIndividualTrimPieces[i].EdgeIndex = newEdgeIndex;

        if (i == 0)
        {
          // The first piece replaces the original curve in the contour, and the following pieces
          // are inserted right after it, so the contour order stays the same.
          contours[compCrvindex] = newFaceIndividualTrimPieces[i];
          firstPiece = contours[compCrvindex];
        }
        else
        {
          contours.Insert(compCrvindex + i, newFaceIndividualTrimPieces[i]);
        }
      }

      if (firstPiece != null)
      {
        // The caller's reference now points at the first piece, which later edge matching uses.
        edgeCurveToTrim = (TrimCurve)firstPiece;
        return true;
      }

      return false;

    }
    /// <summary>
    /// Scans the candidate source edges for one whose curve matches the trim's 3D edge. It updates
    /// edge and edgeseedgeIndex through ref to the last match found. It returns a sub-edge index
    /// only for the StartFromVertex, EndToVertex and MiddleSubEdge statuses; otherwise it returns
    /// -1.
    /// </summary>
    int FindCoincidentSplitEdge(TrimCurve edgeCurveToTrim, List<int> vertexPairIndices, Dictionary<int, int> vertexPairIndices2, List<Edge> edges, List<Edge> edges2, List<Point3D> vertices2, Dictionary<int, int> point2indices, double tolerance, ref int edgeseedgeIndex, ref Edge edge)
    {
      int edgeIndex2 = -1;
      foreach (var index in vertexPairIndices)
      {
        var edge2 = edges[index];
        if (Utility.CompareCurves(edge2.Curve, edgeCurveToTrim.Edge, out _) == 0)
        {
          edge = edge2;
          edgeseedgeIndex = index;
          if (edge2.SplitStatus == SplitEdgeStatus.StartFromVertex)
            edgeIndex2 = GetOrAddStartSubEdge(edgeseedgeIndex, edges2, vertexPairIndices2, vertices2, point2indices, edge, tolerance);
          if (edge2.SplitStatus == SplitEdgeStatus.EndToVertex)
            edgeIndex2 = GetOrAddEndSubEdge(edgeseedgeIndex, edges2, vertexPairIndices2, vertices2, point2indices, edge, tolerance);
          if (edge2.SplitStatus == SplitEdgeStatus.MiddleSubEdge)
            edgeIndex2 = GetOrAddMiddleSubEdge(edgeseedgeIndex, edges2, vertexPairIndices2, edge, tolerance);
        }
      }

      return edgeIndex2;

    }
    /// <summary>
    /// Returns the edges2 index memoised for the source edge. On first use it adds an edge with the
    /// same curve and the same vertex indices, without remapping them into vertices2.
    /// </summary>
    int GetOrAddMiddleSubEdge(int edgeSeedIndex, List<Edge> edges2, Dictionary<int, int> vertexPairIndices2, Edge edge, double tolerance)
    {
      int edgeIndex2;
      if (!vertexPairIndices2.TryGetValue(edgeSeedIndex, out int found))
      {
        // Passing default gives null for availableIndexes, so the edge is either matched to an
        // existing one or appended.
        edgeIndex2 = AddOrReuseEdge(new Edge(edge.Curve, edge.StartPointIndex, edge.EndPointIndex), edges2, default);
        vertexPairIndices2.Add(edgeSeedIndex, edgeIndex2);
      }
      else
      {
        edgeIndex2 = found;
      }

      return edgeIndex2;
    }
    /// <summary>
    /// Returns the memoised edges2 copy of a source edge, or creates it on first use. The start
    /// vertex is always remapped into vertices2. The end vertex is remapped only when the status is
    /// not StartFromVertex, so in that case the end keeps its source index.
    /// </summary>
    int GetOrAddStartSubEdge(int edgeSeedIndex, List<Edge> edges2, Dictionary<int, int> vertexPairIndices2, List<Point3D> vertices2, Dictionary<int, int> point2indices, Edge edge, double tolerance)
    {
      int edgeIndex2;
      if (!vertexPairIndices2.TryGetValue(edgeSeedIndex, out int found))
      {
        Edge edge2 = (Edge)edge.Clone();

        edge2.StartPointIndex = GetOrAddVertexIndex(edge.StartPointIndex, vertices2, point2indices, tolerance);

        // Parents is cleared because parent face indices of the source do not apply in the new
        // lists.
        if (edge.SplitStatus != SplitEdgeStatus.StartFromVertex)
          edge2.EndPointIndex = GetOrAddVertexIndex(edge.EndPointIndex, vertices2, point2indices, tolerance);
        edge2.Parents = null;

        edgeIndex2 = AddOrReuseEdge(edge2, edges2, default);

        vertexPairIndices2.Add(edgeSeedIndex, edgeIndex2);
      }
      else
      {
        edgeIndex2 = found;
      }

      return edgeIndex2;
    }
    /// <summary>
    /// Mirror of GetOrAddStartSubEdge: the end vertex is always remapped, and the start vertex is
    /// remapped only when the status is not EndToVertex.
    /// </summary>
    int GetOrAddEndSubEdge(int edgeSeedIndex, List<Edge> edges2, Dictionary<int, int> vertexPairIndices2, List<Point3D> vertices2, Dictionary<int, int> point2indices, Edge edge, double tolerance)
    {

      int edgeIndex2;
      if (!vertexPairIndices2.TryGetValue(edgeSeedIndex, out int found))
      {
        Edge edge2 = (Edge)edge.Clone();

        edge2.EndPointIndex = GetOrAddVertexIndex(edge.EndPointIndex, vertices2, point2indices, tolerance);

        if (edge.SplitStatus != SplitEdgeStatus.EndToVertex)
          edge2.StartPointIndex = GetOrAddVertexIndex(edge.StartPointIndex, vertices2, point2indices, tolerance);
        edge2.Parents = null;

        edgeIndex2 = AddOrReuseEdge(edge2, edges2, default);

        vertexPairIndices2.Add(edgeSeedIndex, edgeIndex2);
      }
      else
      {
        edgeIndex2 = found;
      }
      return edgeIndex2;
    }
    /// <summary>
    /// Returns the index of an existing edge that joins the same two vertices, in either direction,
    /// with a matching curve. Otherwise the edge is placed in the first listed null slot, or
    /// appended. Null slots are skipped when searching, which takes one linear scan per call.
    /// </summary>
    static int AddOrReuseEdge(Edge edge, List<Edge> areEdges, List<int> availableIndexes)
    {
      int i, index = -1;
      var found = false;

      for (i = 0; i < areEdges.Count; i++)
      {
        var tmp = areEdges[i];

        if (tmp == null)
          continue;
        if (((tmp.StartPointIndex == edge.StartPointIndex && tmp.EndPointIndex == edge.EndPointIndex) || (tmp.StartPointIndex == edge.EndPointIndex && tmp.EndPointIndex == edge.StartPointIndex)) && Utility.CompareCurves(tmp.Curve, edge.Curve, out _) == 0)
        {
          index = i;
          found = true;
          break;
        }
      }

      if (!found)
      {
        // A reused slot is removed from availableIndexes, so it cannot be handed out twice. The
        // loop breaks immediately after the removal.
        if (availableIndexes != null && availableIndexes.Count > 0)
        {
          foreach (var availableIndex in availableIndexes)
          {
            if (areEdges[availableIndex] == null)
            {
              areEdges[availableIndex] = edge;
              index = availableIndex;
              found = true;
              availableIndexes.Remove(availableIndex);
              break;
            }
          }
        }
        if (!found)
        {
          index = areEdges.Count;
          areEdges.Add(edge);
        }
      }

      return index;
    }
    /// <summary>
    /// Add new Vertex and array edges in the chosen array
    /// </summary>
    /// <param name="vertex">vertex</param>
    /// <param name="vertices">ex: refinedIntCrv</param>
    /// <param name="tolerance">simulation tolerance</param>
    /// <param name="availableIndexes">free slots of the vertices list</param>
    /// <returns>the index of the chosen vertex to compare</returns>

    static int AddOrReuseVertex(Vertex vertex, List<Point3D> vertices, double tolerance, ref List<int> availableIndexes)
    {
      // Returns the index of the first non-null vertex within tolerance of the given one.
      // Otherwise the vertex is stored in a free null slot taken from availableIndexes, or
      // appended.
      int i, index = -1;
      var found = false;

      for (i = 0; i < vertices.Count; i++)
      {
        var tmp = vertices[i];
        // Squared distances are compared. For example, tolerance 0.01 accepts a vertex at distance
        // 0.009, because 0.000081 < 0.0001.
        if (tmp != null && Point3D.DistanceSquared(tmp, vertex) < (tolerance * tolerance))
        {
          index = i;
          vertex = (Vertex)vertices[index];
          found = true;
          break;
        }
      }

      if (!found)
      {
        if (availableIndexes.Count > 0)
        {
          foreach (var availableIndex in availableIndexes)
          {
            if (vertices[availableIndex] == null)
            {
              vertices[availableIndex] = vertex;
              index = availableIndex;
              found = true;
              availableIndexes.Remove(availableIndex);
              break;
            }
          }

        }
        if (!found)
        {
          index = vertices.Count;
          vertices.Add(vertex);
        }
      }


      return index;
    }

    bool CollectSplitFace(int faceseedIndex, List<Face> faces, Dictionary<int, List<ICurve>> faceCurves, bool needSplit,
      List<Point3D> vertices2, Dictionary<int, int> vertexPairIndices2, List<Edge> edges2, Dictionary<int, int> edgePairIndices2, bool othersTangentsAlreadyProcessed)
    {
      // Recursively collects a face and all faces reachable through its edges, and copies them
      // into faces when needSplit is true. It returns false if an edge was already visited with a
      // conflicting split status. Faces that are already collected, visited or marked
      // hasEdgesToSplit end the recursion with true.
      if (faceCurves.ContainsKey(faceseedIndex) || _faces[faceseedIndex].Visited || _faces[faceseedIndex].hasEdgesToSplit)
      {
        return true;
      }

      Edge currentSplitedEdge;
      Face face;
      Loop loop;
      int j, l, edgeIndex2;
      Plane planeTobeOriented;

      // needSplit selects between two fixed split statuses. The chosen status is assigned to
      // unassigned edges and compared against visited ones.
      var splitEdgeStatus = (SplitEdgeStatus)(needSplit ? 1 : 3);
      Loop[] outerLoop2 = new Loop[_faces[faceseedIndex].Loops.Length];

      for (l = 0; l < _faces[faceseedIndex].Loops.Length; l++)
      {
        loop = _faces[faceseedIndex].Loops[l];

        OrientedEdge[] loopOrientedEdges = new OrientedEdge[loop.Segments.Length];

        for (j = 0; j < loop.Segments.Length; j++)
        {
          currentSplitedEdge = Edges[loop.Segments[j].CurveIndex];

          // A visited edge whose status differs, unless it is NewEdge or OnBothEdges, means two
          // regions claim the same edge, and the whole collection fails.
          if (currentSplitedEdge.Visited && currentSplitedEdge.SplitStatus != splitEdgeStatus &&
              currentSplitedEdge.SplitStatus != SplitEdgeStatus.NewEdge && currentSplitedEdge.SplitStatus != SplitEdgeStatus.OnBothEdges)
          {
            return false;
          }
          _faces[faceseedIndex].Visited = true;

          if (needSplit)
          {
            int startPointIndex, endPointIndex;

            // Each source edge is copied into edges2 once. Its key enters edgePairIndices2 only
            // here, and the edge is marked visited just after, so Add never sees a duplicate key.
            if (!currentSplitedEdge.Visited)
            {
              // The vertex tolerance scales with edge length. For example, an edge of length 20
              // gives 0.0002.
              double tolerance2 = currentSplitedEdge.Curve.Length() * 0.00001;

              startPointIndex = GetOrAddVertexIndex(currentSplitedEdge.StartPointIndex, vertices2, vertexPairIndices2, tolerance2);
              endPointIndex = GetOrAddVertexIndex(currentSplitedEdge.EndPointIndex, vertices2, vertexPairIndices2, tolerance2);

              Edge edge2 = (Edge)currentSplitedEdge.Clone();

              edge2.StartPointIndex = startPointIndex;
              edge2.EndPointIndex = endPointIndex;
              edge2.Parents = null;

              edgeIndex2 = AddOrReuseEdge(edge2, edges2, null);
              edgePairIndices2.Add(loop.Segments[j].CurveIndex, edgeIndex2);
            }
            else
            {
              edgeIndex2 = edgePairIndices2[loop.Segments[j].CurveIndex];
            }

            // The copied edge may run opposite to its source, for example when it matched a
            // reversed edge. The segment sense is inverted when the start tangents disagree.
            var sameDirewction = Vector3D.AreCoincident(currentSplitedEdge.Curve.StartTangent,
              edges2[edgeIndex2].Curve.StartTangent);
            loopOrientedEdges[j] = new OrientedEdge(edgeIndex2, sameDirewction ? loop.Segments[j].Sense : !loop.Segments[j].Sense);
          }

          currentSplitedEdge.Visited = true;
          currentSplitedEdge.SplitStatus = (int)currentSplitedEdge.SplitStatus == 0 ? splitEdgeStatus : currentSplitedEdge.SplitStatus;

          // Recursion crosses to the neighbouring faces through the parents of each edge. It stops
          // at NewEdge and OnBothEdges edges, which bound the region.
          if (currentSplitedEdge.SplitStatus != SplitEdgeStatus.NewEdge && currentSplitedEdge.SplitStatus != SplitEdgeStatus.OnBothEdges)
          {
            if (!CollectSplitFace(currentSplitedEdge.Parents[0], faces, faceCurves, needSplit, vertices2, vertexPairIndices2, edges2, edgePairIndices2, othersTangentsAlreadyProcessed))
              return false;
            if (currentSplitedEdge.Parents.Length > 1)
            {
              if (!CollectSplitFace(currentSplitedEdge.Parents[1], faces, faceCurves, needSplit, vertices2, vertexPairIndices2, edges2, edgePairIndices2, othersTangentsAlreadyProcessed))
                return false;
            }
          }
        }
        // With othersTangentsAlreadyProcessed, loop sense, face sense, plane and tessellation
        // normals are all flipped together, so the copy stays consistent.
        outerLoop2[l] = new Loop(loopOrientedEdges, othersTangentsAlreadyProcessed ? !loop.Sense : loop.Sense);
      }

      //The face is added after all its neighbors have been processed.

      if (needSplit)
      {
        // The face is appended only after all its neighbours have been recursed into, so
        // neighbours land in faces before it.
        face = (Face)_faces[faceseedIndex].Clone();
        face.Sense = othersTangentsAlreadyProcessed ? !face.Sense : face.Sense;
        face.Loops = outerLoop2;
        face.planeAlreadySet = _faces[faceseedIndex].planeAlreadySet;
        planeTobeOriented = _faces[faceseedIndex].plane != null ? (Plane)_faces[faceseedIndex].plane.Clone() : null;
        if (othersTangentsAlreadyProcessed && planeTobeOriented != null)
          planeTobeOriented.Flip();

        face.plane = planeTobeOriented;
        // CopyFaceSurfaces receives edgePairIndices2, which lets the copied surfaces refer to the
        // edges2 indices.
        CopyFaceSurfaces(_faces[faceseedIndex], face, othersTangentsAlreadyProcessed, edgePairIndices2, _rebuildTol);
        if (face.Tessellation != null)
        {
          face.Tessellation = (FastMesh)_faces[faceseedIndex].Tessellation.Clone();
          if (othersTangentsAlreadyProcessed)
            face.Tessellation.FlipNormal();
        }
        // The surface index is set to the position the face will take in faces.
        face.Surface.Index = faces.Count;
        faces.Add(face);
      }
      return true;

    }

    /// <summary>
    /// Clears the per-pass flags that CollectSplitFace and AddSplitTrimEdge rely on: Visited,
    /// SplitStatus, tangent face data and FromBooleanIntersection on every trim curve. With
    /// resetParents, the parent links are also cleared. Null entries are skipped, but every array
    /// in _inners must be non-null.
    /// </summary>
    internal static void ResetSplitState(Point3D[] vertices, Edge[] Edges, Face[] _faces, Face[][] _inners, bool resetParents)
    {

      int j, k, n;
      for (n = 0; n < vertices.Length; n++)
      {

        if (vertices[n] == null)
          continue;

        ((Vertex)vertices[n]).Visited = false;
        if (resetParents)
          ((Vertex)vertices[n]).Parents = null;
      }
      for (k = 0; k < Edges.Length; k++)
      {
        if (Edges[k] != null)
        {
          Edges[k].Visited = false;
          Edges[k].SplitStatus = SplitEdgeStatus.NotAssigned;
          if (resetParents)
            Edges[k].Parents = null;
        }
      }
      for (j = 0; j < _faces.Length; j++)
      {
        if (_faces[j] != null)
        {
          _faces[j].Visited = false;
          _faces[j].tangentFacesIndices = null;
          _faces[j].tangentFacesType = null;
          // Every individual trim curve in every contour is cast to TrimCurve, so the contours are
          // expected to contain only TrimCurve pieces.
          if (_faces[j].Parametric != null)
          {
            foreach (var p in _faces[j].Parametric)
            {
              foreach (var contour in p.Trimming.contourList)
                foreach (var individualCrv in contour.GetIndividualCurves())
                {
                  ((TrimCurve)individualCrv).FromBooleanIntersection = false;
                }
            }
          }

        }
      }
      int k2 = 0;
      for (k2 = 0; k2 < _inners.Length; k2++)
      {
        for (j = 0; j < _inners[k2].Length; j++)
        {
          if (_inners[k2][j] != null)
          {
            _inners[k2][j].Visited = false;
            _inners[k2][j].tangentFacesIndices = null;
            _inners[k2][j].tangentFacesType = null;
            if (_inners[k2][j].Parametric != null)
            {
              foreach (var p in _inners[k2][j].Parametric)
              {
                foreach (var contour in p.Trimming.contourList)
                  foreach (var individualCrv in contour.GetIndividualCurves())
                  {
                    ((TrimCurve)individualCrv).FromBooleanIntersection = false;
                  }
              }
            }
          }
        }
      }

    }

    /// <summary>
    /// Creates a box B-rep using a 6-sided shell object. 
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="depth">The depth.</param>
    /// <param name="height">The height.</param>
    /// <param name="tolerance">The tolerance. When zero, 0.001 is used.</param>
    /// <returns>The b-rep box.</returns>
    public static Brep CreateBox(double width, double depth, double height, double tolerance = 0)
    {
      // A tolerance of 0 means that the default 0.001 is used.
      if (tolerance == 0)
        tolerance = 0.001;

      // Each dimension must be at least Utility.CosineTolerance; negative or near-zero sizes
      // throw.
      if ((width < Utility.CosineTolerance) || (depth < Utility.CosineTolerance) || (height < Utility.CosineTolerance))
      {
        throw new VelsadexException(StringLookup.GetString(1159801624));
      }

      // Vertices 0–3 form the bottom rectangle at z = 0, and vertices 4–7 lie directly above them
      // at z = height, so vertex k + 4 sits over vertex k.
      Point3D[] vertices = new Vertex[8]
      {
                new Vertex(0, 0, 0),
                new Vertex(width, 0, 0),
                new Vertex(width, depth, 0),
                new Vertex(0, depth, 0),
                new Vertex(0, 0, height),
                new Vertex(width, 0, height),
                new Vertex(width, depth, height),
                new Vertex(0, depth, height)
      };

      // Each Line runs from the coordinates of its first vertex index to those of its second, so
      // curve direction and StartPointIndex/EndPointIndex agree.
      Edge[] edges = new Edge[12]
      {
                //bottom edges
                new Edge(new Line(0, 0, 0, width, 0, 0), 0, 1),
                new Edge(new Line(width, 0, 0, width, depth, 0), 1, 2),
                new Edge(new Line(width, depth, 0, 0, depth, 0), 2, 3),
                new Edge(new Line(0, depth, 0, 0, 0, 0), 3, 0),
                //vertical edges
                new Edge(new Line(0, 0, 0, 0, 0, height), 0, 4),
                new Edge(new Line(0, depth, 0, 0, depth, height), 3, 7),
                new Edge(new Line(width, depth, 0, width, depth, height), 2, 6),
                new Edge(new Line(width, 0, 0, width, 0, height), 1, 5),
                //top edges
                new Edge(new Line(0, 0, height, width, 0, height), 4, 5),
                new Edge(new Line(width, 0, height, width, depth, height), 5, 6),
                new Edge(new Line(width, depth, height, 0, depth, height), 6, 7),
                new Edge(new Line(0, depth, height, 0, 0, height), 7, 4)
      };

      // Each array is the boundary loop of one side; every edge appears in exactly two loops. For
      // example, the top loop uses edges 10, 11, 8 and 9 in their stored direction, which chains
      // 6→7→4→5→6.
      OrientedEdge[] edge0 = new OrientedEdge[4];
      OrientedEdge[] edge1 = new OrientedEdge[4];
      OrientedEdge[] edge2 = new OrientedEdge[4];
      OrientedEdge[] edge3 = new OrientedEdge[4];
      OrientedEdge[] edge4 = new OrientedEdge[4];
      OrientedEdge[] edge5 = new OrientedEdge[4];

      edge0[0] = new OrientedEdge(0, false);
      edge0[1] = new OrientedEdge(3, false);
      edge0[2] = new OrientedEdge(2, false);
      edge0[3] = new OrientedEdge(1, false);

      edge1[0] = new OrientedEdge(2, true);
      edge1[1] = new OrientedEdge(5, true);
      edge1[2] = new OrientedEdge(10, false);
      edge1[3] = new OrientedEdge(6, false);

      edge2[0] = new OrientedEdge(10, true);
      edge2[1] = new OrientedEdge(11, true);
      edge2[2] = new OrientedEdge(8, true);
      edge2[3] = new OrientedEdge(9, true);

      edge3[0] = new OrientedEdge(3, true);
      edge3[1] = new OrientedEdge(4, true);
      edge3[2] = new OrientedEdge(11, false);
      edge3[3] = new OrientedEdge(5, false);

      edge4[0] = new OrientedEdge(9, false);
      edge4[1] = new OrientedEdge(7, false);
      edge4[2] = new OrientedEdge(1, true);
      edge4[3] = new OrientedEdge(6, true);

      edge5[0] = new OrientedEdge(0, true);
      edge5[1] = new OrientedEdge(7, true);
      edge5[2] = new OrientedEdge(8, false);
      edge5[3] = new OrientedEdge(4, false);

      PlanarSurf surf0 = new PlanarSurf(vertices[3], Vector3D.AxisZ, Vector3D.AxisX, 5);
      PlanarSurf surf1 = new PlanarSurf(vertices[0], Vector3D.AxisY, Vector3D.AxisX, 0);
      PlanarSurf surf2 = new PlanarSurf(vertices[1], Vector3D.AxisX, Vector3D.AxisY, 2);
      PlanarSurf surf3 = new PlanarSurf(vertices[2], Vector3D.AxisY, Vector3D.AxisX, 1);
      PlanarSurf surf4 = new PlanarSurf(vertices[3], Vector3D.AxisX, Vector3D.AxisY, 3);
      PlanarSurf surf5 = new PlanarSurf(vertices[4], Vector3D.AxisZ, Vector3D.AxisX, 4);

      Face[] faces = new Face[6];

      // Faces pair a planar surface with a loop. For example, face 0 lies in plane y = 0, because
      // surf1 starts at the origin and spans X and Y-normal axes, and its loop uses edges 0, 7, 8
      // and 4.
      faces[0] = new Face(surf1, new Loop(edge5), false);
      faces[1] = new Face(surf3, new Loop(edge1), true);
      faces[2] = new Face(surf2, new Loop(edge4), true);
      faces[3] = new Face(surf4, new Loop(edge3), false);
      faces[4] = new Face(surf5, new Loop(edge2), true);
      faces[5] = new Face(surf0, new Loop(edge0), false);

      // The new Brep is built from the index-linked vertex, edge and face arrays, with null passed
      // for the fourth argument.
      return new Brep(vertices, edges, faces, null, tolerance);
    }

  }
}
