/*
 * Builds Brep solids by sweeping a section curve along rail curves, cutting the swept pieces with
 * planes and merging them through matching coplanar faces. SweepWithEndPieces can peel a start
 * piece and an end piece off a composite rail, sweep each piece and the remaining middle with njz,
 * drop unwanted end faces, split with SplitByPlanes and join the results with JoinCoplanar.
 * JoinCoplanar pairs faces through MatchFaceEdges, which calls MatchTrimmingLoops and
 * MatchLoopCurves to fill the edge and vertex maps passed to nhz. BuildSweptFaces lays out the
 * vertex, edge and face arrays for one rail segment, using offsets and negative indices that
 * OffsetNegativeIndices later turns into real positions.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The entity type used to represent boundary representations
    /// </summary>
    public partial class Brep : Entity,IFace, IFaceSelectable
    {
        #region Extrude
        /// <summary>
        /// Sweeps section along rail, possibly as three parts: a start piece from the first rail
        /// curve, the middle rail, and an end piece from the last rail curve. Each piece gets its
        /// own njz sweep and cut plane, then the pieces are joined. Returns null when any split
        /// fails or a join finds no coplanar faces to merge.
        /// </summary>
        private static Brep SweepWithEndPieces(ICurve[] railCurves, int railIndex, ICurve rail, ICurve section, ICurve[] innerSections, double tolerance, bool keepEndFaces, bool 
            splitOption, sweepMethodType sweepMethod)
        {
            // Slot 0 holds the plane that cuts the start piece and slot 1 the plane that cuts the
            // end piece; a null slot means that end has no cut.
            Plane[] cutPlanes = new Plane[2];
            Brep middlePart, startPart, endPart;
            Arc firstArc, lastArc;
            CompositeCurve composite;
            ICurve startCurve = null, startPiece, endPiece, endCurve = null;
            int lastIndex;
            Face[] middleFaces, endFaces;
            Brep result;
            int startSection, endSection;
            Interval domain;
            ICurve previousCurve, firstCurve;
            Face[] startFaces, openFaces;
            double startLineSize;
            IList<ICurve> lineInnerSections;
            Line startLine;
            double startArcSize;
            IList<ICurve> arcInnerSections;
            double endLineSize, endArcSize;
            Line firstLine, lastLine, arcStartLine;
            ICurve lineSection, arcSection;
            Line endFirstLine, endLastLine, arcEndLine;
            Plane sweepPlane;
            // Only a composite rail gets end pieces; its CurveList is edited in place, so the
            // caller's rail object loses or changes its first and last curves.
            if (rail is CompositeCurve)
            {
                composite = (CompositeCurve)rail;
                Plane unusedPlane;
                // Becomes 1 when the first line is removed from the composite, so composite
                // positions stay one behind railCurves positions for the end lookups below.
                int startOffset = 0;
                if (composite.CurveList[0] is Line)
                {
                    // The value from wbb(section) is passed to wbg as its size argument.
                    startLineSize = UtilityEx.wbb(section);
                    UtilityEx.wbg(railCurves, railIndex, section, innerSections, startLineSize, out firstLine, out lastLine, out cutPlanes[0], out unusedPlane, out lineSection, out lineInnerSections, rail.IsClosed);
                    // The start piece is a single line from the start of firstLine to the end of
                    // lastLine.
                    startLine = new Line(firstLine.StartPoint, lastLine.EndPoint);
                    // The line is split off the rail only when wbg produced a start cut plane;
                    // otherwise it stays in the middle sweep.
                    if (cutPlanes[0] != null)
                    {
                        startCurve = startLine;
                        composite.CurveList.RemoveAt(0);
                        startOffset = 1;
                    }
                    // Section and inner sections are replaced by wbg's outputs even when no cut
                    // plane was produced, so the middle sweep uses the new profile.
                    section = lineSection;
                    innerSections = lineInnerSections != null ? lineInnerSections.ToArray() : null;
                }
                else if (composite.CurveList[0] is Arc)
                {
                    startArcSize = UtilityEx.wbb(section);
                    Line unusedLine;
                    Plane unusedEndPlane;
                    UtilityEx.wbg(railCurves, railIndex, section, innerSections, startArcSize, out arcStartLine, out unusedLine, out cutPlanes[0], out unusedEndPlane, out arcSection, out arcInnerSections, rail.IsClosed);
                    // With a start cut plane the first arc is halved: the start piece takes the
                    // first half, and the rail keeps the second.
                    if (cutPlanes[0] != null)
                    {
                        firstArc = (Arc)railCurves[railIndex];
                        Plane arcPlane = firstArc.Plane;
                        Point3D arcCenter = firstArc.Center;
                        double arcRadius = firstArc.Radius;
                        double arcStart = firstArc.Domain.t0;
                        domain = firstArc.Domain;
                        // The start piece is the arc from t0 to the domain midpoint, with
                        // arcStartLine put in front of it; for a domain of 0 to π the piece covers
                        // 0 to π/2.
                        startPiece = new CompositeCurve(new Arc(arcPlane, arcCenter, arcRadius, arcStart, domain.Mid));
                        ((CompositeCurve)startPiece).CurveList.Insert(0, arcStartLine);
                        if (((CompositeCurve)startPiece).CurveList.Count > 1)
                        {
                            // owv receives the piece as a one-item list, and its first result
                            // replaces startPiece.
                            startPiece = Surface.owv(new List<ICurve>() { startPiece })[0];
                        }
                        else
                        {
                            startPiece = ((CompositeCurve)startPiece).CurveList[0];
                        }
                        startCurve = startPiece;
                        List<ICurve> firstCurves = composite.CurveList;
                        int firstPosition = 0;
                        Plane remainingPlane = firstArc.Plane;
                        Point3D remainingCenter = firstArc.Center;
                        double remainingRadius = firstArc.Radius;
                        domain = firstArc.Domain;
                        // The rail's first curve becomes the arc from the midpoint to t1, so the
                        // start piece and the middle sweep meet at the arc midpoint.
                        firstCurves[firstPosition] = new Arc(remainingPlane, remainingCenter, remainingRadius, domain.Mid, firstArc.Domain.t1);
                        section = arcSection;
                        innerSections = arcInnerSections != null ? arcInnerSections.ToArray() : null;
                    }
                }
                // Read after any start removal; a composite that held only the removed line now
                // has no curves, so lastIndex is -1 and no end piece is built.
                lastIndex = composite.CurveList.Count - 1;
                if (lastIndex >= 0 && composite.CurveList[lastIndex] is Line)
                {
                    endLineSize = UtilityEx.wbb(section);
                    ICurve unusedSection;
                    IList<ICurve> unusedInnerSections;
                    // The rail index is shifted by lastIndex, plus one for a removed start line,
                    // to reach the last rail curve.
                    UtilityEx.wbg(railCurves, railIndex + lastIndex + startOffset, section, innerSections, endLineSize, out endFirstLine, out endLastLine, out unusedPlane, out cutPlanes[1], out unusedSection, out unusedInnerSections, rail.IsClosed);
                    if (cutPlanes[1] != null)
                    {
                        // The end piece is one line from the start of endFirstLine to the end of
                        // endLastLine, and that curve leaves the rail.
                        endCurve = new Line(endFirstLine.StartPoint, endLastLine.EndPoint);
                        composite.CurveList.RemoveAt(lastIndex);
                    }
                }
                else if (lastIndex >= 0 && composite.CurveList[lastIndex] is Arc)
                {
                    endArcSize = UtilityEx.wbb(section);
                    Line unusedStartLine;
                    Plane unusedStartPlane;
                    ICurve unusedArcSection;
                    IList<ICurve> unusedArcInnerSections;
                    UtilityEx.wbg(railCurves, railIndex + lastIndex + startOffset, section, innerSections, endArcSize, out unusedStartLine, out arcEndLine, out unusedStartPlane, out cutPlanes[1], out unusedArcSection, out unusedArcInnerSections, rail.IsClosed);
                    if (cutPlanes[1] != null)
                    {
                        // The arc is read from railCurves, not from the composite, so the index
                        // adds startOffset to cover a start line that was already removed.
                        lastArc = (Arc)railCurves[railIndex + lastIndex + startOffset];
                        Plane lastPlane = lastArc.Plane;
                        Point3D lastCenter = lastArc.Center;
                        double lastRadius = lastArc.Radius;
                        domain = lastArc.Domain;
                        // The end piece is the second half of the arc, from the midpoint to t1,
                        // followed by arcEndLine.
                        endPiece = new CompositeCurve(new Arc(lastPlane, lastCenter, lastRadius, domain.Mid, lastArc.Domain.t1));
                        ((CompositeCurve)endPiece).CurveList.Add(arcEndLine);
                        if (((CompositeCurve)endPiece).CurveList.Count > 1)
                        {
                            endPiece = Surface.owv(new List<ICurve>() { endPiece })[0];
                        }
                        else
                        {
                            endPiece = ((CompositeCurve)endPiece).CurveList[0];
                        }
                        endCurve = endPiece;
                        List<ICurve> lastCurves = composite.CurveList;
                        int lastPosition = lastIndex;
                        Plane trimmedPlane = lastArc.Plane;
                        Point3D trimmedCenter = lastArc.Center;
                        double trimmedRadius = lastArc.Radius;
                        double trimmedStart = lastArc.Domain.t0;
                        domain = lastArc.Domain;
                        // The rail keeps only the first half of its last arc, so the middle sweep
                        // ends where the end piece begins.
                        lastCurves[lastPosition] = new Arc(trimmedPlane, trimmedCenter, trimmedRadius, trimmedStart, domain.Mid);
                    }
                }
            }
            // One sweepPlane is carried by ref through every wba call at the start and end
            // junctions.
            sweepPlane = null;
            startPart = null;
            if (startCurve != null)
            {
                startPart = njz(startCurve, section, innerSections, tolerance, true, sweepMethod, true);
            }
            middlePart = null;
            // The middle is swept unless removing pieces left the composite with no curves.
            if (!(rail is CompositeCurve) || ((CompositeCurve)rail).CurveList.Count > 0)
            {
                if (startCurve != null)
                {
                    // At the junction between the start piece and the first remaining rail curve,
                    // each inner section is passed to wba with a false flag before the outer
                    // section, which gets true.
                    firstCurve = rail.GetIndividualCurves()[0];
                    if (innerSections != null)
                    {
                        for (startSection = 0; startSection < innerSections.Length; startSection++)
                        {
                            UtilityEx.wba(innerSections[startSection], startCurve, firstCurve, ref sweepPlane, sweepMethod, false);
                        }
                    }
                    UtilityEx.wba(section, startCurve, firstCurve, ref sweepPlane, sweepMethod, true);
                }
                middlePart = njz(rail, section, innerSections, tolerance, true, sweepMethod, true);
            }
            endPart = null;
            if (endCurve != null)
            {
                // The end junction uses the middle rail's last curve, or the start piece when
                // there is no middle sweep.
                previousCurve = middlePart != null ? rail.GetIndividualCurves().Last() : startCurve;
                if (previousCurve != null)
                {
                    if (innerSections != null)
                    {
                        for (endSection = 0; endSection < innerSections.Length; endSection++)
                        {
                            UtilityEx.wba(innerSections[endSection], previousCurve, endCurve, ref sweepPlane, sweepMethod, false);
                        }
                    }
                    UtilityEx.wba(section, previousCurve, endCurve, ref sweepPlane, sweepMethod, true);
                }
                endPart = njz(endCurve, section, innerSections, tolerance, true, sweepMethod, true);
            }
            // The blocks below run only when keepEndFaces is false and remove faces at ends with
            // no neighbouring piece. Edge parents are reset first, so no edge keeps parent data
            // for the old face layout.
            if (!keepEndFaces && middlePart == null && endPart == null && cutPlanes[1] == null)
            {
                startFaces = startPart.Faces;
                foreach (Edge edge in startPart.Edges)
                {
                    edge.Parents = null;
                }
                // Only the start piece exists and there is no end cut, so its last face is
                // dropped.
                Array.Resize<Face>(ref startFaces, startFaces.Length - 1);
                startPart.Faces = startFaces;
            }
            {
                // No start piece and no start cut: the second-to-last face is removed by moving
                // the last face into its slot. With six faces, the order becomes 0,1,2,3,5.
                if (!keepEndFaces && !rail.IsClosed && middlePart != null && startPart == null && cutPlanes[0] == null)
                {
                    middleFaces = middlePart.Faces;
                    foreach (Edge edge in middlePart.Edges)
                    {
                        edge.Parents = null;
                    }
                    middleFaces[middleFaces.Length - 2] = middleFaces[middleFaces.Length - 1];
                    Array.Resize<Face>(ref middleFaces, middleFaces.Length - 1);
                    middlePart.Faces = middleFaces;
                }
                {
                    // No end piece and no end cut: the last face is dropped. If the block above
                    // also ran, the six-face example ends as 0,1,2,3.
                    if (!keepEndFaces && !rail.IsClosed && middlePart != null && endPart == null && cutPlanes[1] == null)
                    {
                        openFaces = middlePart.Faces;
                        foreach (Edge edge in middlePart.Edges)
                        {
                            edge.Parents = null;
                        }
                        Array.Resize<Face>(ref openFaces, openFaces.Length - 1);
                        middlePart.Faces = openFaces;
                    }
                    // Only the end piece exists and there is no start cut, so its second-to-last
                    // face is removed the same way as in the middle case.
                    if (!keepEndFaces && middlePart == null && startPart == null && cutPlanes[0] == null)
                    {
                        endFaces = endPart.Faces;
                        foreach (Edge edge in endPart.Edges)
                        {
                            edge.Parents = null;
                        }
                        endFaces[endFaces.Length - 2] = endFaces[endFaces.Length - 1];
                        Array.Resize<Face>(ref endFaces, endFaces.Length - 1);
                        endPart.Faces = endFaces;
                    }
                    // keepEndFaces is ORed into the split option. Any failed split makes the whole
                    // sweep return null.
                    if (startPart != null && !SplitByPlanes(startPart, new Plane[] { cutPlanes[0] }, splitOption | keepEndFaces))
                    {
                        return null;
                    }
                    // The end plane goes in slot 1 after a null that SplitByPlanes skips.
                    if (endPart != null && !SplitByPlanes(endPart, new Plane[] { null, cutPlanes[1] }, 
                        splitOption | keepEndFaces)) 
                    {
                        return null;
                    }
                    // The middle is cut by both planes only when it is the sole part; otherwise
                    // the planes go to the end pieces.
                    if (startPart == null && endPart == null && !
                        SplitByPlanes(middlePart, 
                        cutPlanes, splitOption | keepEndFaces)) 
                    {
                        return null;
                    }
                    // Joins run start with middle, then that result with end. If the middle is
                    // missing, the start and end pieces are returned alone or joined. A null from
                    // any JoinCoplanar call ends as a null result.
                    result = middlePart;
                    if (startPart != null && middlePart != null)
                    {
                        result = JoinCoplanar(startPart, middlePart);
                    }
                    if (result != null && endPart != null)
                    {
                        result = JoinCoplanar(result, endPart);
                    }
                    else if (middlePart == null)
                    {
                        result = startPart == null ? endPart : endPart == null ? startPart : JoinCoplanar(startPart, endPart);
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Sweeps one straight rail segment: wbg returns both cut planes and the reshaped section,
        /// nhj is given the section and a direction vector, and the result is cut at both ends.
        /// </summary>
        private static Brep ExtrudeLinearPiece(ICurve[] railCurves, int railIndex, ICurve section, IList<ICurve> innerSections, double tolerance, bool keepEndFaces, bool closed, bool splitOption)
        {
            Plane[] cutPlanes = new Plane[2];
            double size = UtilityEx.wbb(section);
            Vector3D direction;
            Line firstLine, lastLine;
            ICurve newSection;
            IList<ICurve> newInnerSections;
            UtilityEx.wbg(railCurves, railIndex, section, innerSections, size, out firstLine, out lastLine, out cutPlanes[0], out cutPlanes[1], out newSection, out newInnerSections, closed); 
            // The direction runs from the start of firstLine to the end of lastLine, so its length
            // spans the whole segment that wbg returns.
            direction = new Vector3D(firstLine.StartPoint, lastLine.EndPoint);
            Brep result = nhj(newSection, newInnerSections, direction, false, keepEndFaces, tolerance); 
            // The split result is not checked; the Brep is returned whether or not a cut
            // succeeded.
            SplitByPlanes(result, cutPlanes, splitOption | keepEndFaces); 
            return result;
        }

        /// <summary>
        /// Applies each non-null plane in order with nix. The first result other than Success, or
        /// any exception, returns false. For planes {null, p}, only p is applied.
        /// </summary>
        private static bool SplitByPlanes(Brep brep, Plane[] planes, bool option)
        {
            try
            {
                for (int index = 0; index < planes.Length; index++)
                {
                    Plane plane = planes[index];
                    // The parts from nix are not used; only the status counts.
                    if (!(plane == null) && brep.nix(plane, null, out Brep[] parts, option) != booleanFailureType.Success)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            } 
            return true;
        }

        /// <summary>
        /// Builds the topology of one rail segment's sweep: the surfaces from ovs become faces
        /// whose four-edge loops link a start row and an end row of vertices. Indices are written
        /// relative to vertexOffset and edgeOffset so that several segments can be placed into
        /// shared arrays. The first segment emits both rows; later ones reuse the previous
        /// segment's end row.
        /// </summary>
        private static void BuildSweptFaces(ICurve[] railCurves, int railIndex, ICurve section, double tolerance, int vertexOffset, int edgeOffset, sweepMethodType sweepMethod, out Point3D[] 
            vertices, 
            out Edge[] edges, out Face[] faces, out OrientedEdge[] startEdges, out OrientedEdge[] endEdges)
        {
            int pointIndex;
            Surface[] surfaces;
            int faceIndex, surfaceIndex, pointCount;
            ICurve rail = railCurves[railIndex];
            ICurve[] startCurves;
            int surfaceCount;
            OrientedEdge[][] loops;
            ICurve[] endCurves;
            // True only for the first segment of a rail chain whose last curve ends at the first
            // curve's start; that segment then links its start row to the chain's final end row.
            bool closesOnFirst = railCurves[railCurves.Length - 1].EndPoint.Equals(railCurves[0].StartPoint) && railIndex == 0;
            surfaces = Surface.ovs(section, new List<ICurve>(), new ICurve[] { rail }, rail.IsClosed, tolerance, false, sweepMethod).ToArray();
            startCurves = new ICurve[surfaces.Length];
            endCurves = new ICurve[surfaces.Length];
            Point3D point, lastPoint;
            int nextRow;
            AnalyticSurf analytic;
            ICurve[] railEdges = new ICurve[surfaces.Length];
            for (surfaceIndex = 0; surfaceIndex < surfaces.Length; surfaceIndex++)
            {
                // For arc and circle rails the surface is reversed in U and the roles of U and V
                // are swapped, so startCurves, endCurves and railEdges keep the same meaning for
                // every rail type.
                if (rail is Arc || rail is Circle)
                {
                    surfaces[surfaceIndex].ReverseU();
                    startCurves[surfaceIndex] = surfaces[surfaceIndex].IsocurveV(surfaces[surfaceIndex].KnotVectorU.First());
                    endCurves[surfaceIndex] = surfaces[surfaceIndex].IsocurveV(surfaces[surfaceIndex].KnotVectorU.Last());
                    railEdges[surfaceIndex] = surfaces[surfaceIndex].IsocurveU(surfaces[surfaceIndex].KnotVectorV.First());
                }
                else
                {
                    startCurves[surfaceIndex] = surfaces[surfaceIndex].IsocurveU(surfaces[surfaceIndex].KnotVectorV.First());
                    endCurves[surfaceIndex] = surfaces[surfaceIndex].IsocurveU(surfaces[surfaceIndex].KnotVectorV.Last());
                    railEdges[surfaceIndex] = surfaces[surfaceIndex].IsocurveV(surfaces[surfaceIndex].KnotVectorU.First());
                }
            }
            surfaceCount = surfaces.Length;
            Vector3D direction;
            RevolvedSurface revolved;
            Point3D[] vertexArray;
            // Sizes for a closed section: with 4 surfaces on the first segment there are 4 points,
            // 8 vertices, 12 edges and 4 faces; later segments need 4 vertices and 8 edges.
            if (section.IsClosed)
            {
                pointCount = surfaces.Length;
                vertexArray = new Vertex[pointCount * (railIndex > 0 ? 1 : 2)];
                vertices = vertexArray;
                edges = new Edge[pointCount * (railIndex > 0 ? 2 : 3)];
                loops = new OrientedEdge[pointCount][];
                startEdges = new OrientedEdge[pointCount];
                endEdges = new OrientedEdge[pointCount];
                faces = new Face[pointCount];
            }
            else
            {
                // An open section has one more point than surfaces. With 3 surfaces on the first
                // segment that gives 4 points, 8 vertices and 10 edges, where the extra edge is
                // the closing rail edge.
                pointCount = surfaces.Length + 1; 
                vertexArray = new Vertex[pointCount * (railIndex > 0 ? 1 : 2)];
                vertices = vertexArray;
                edges = new Edge[surfaces.Length * (railIndex > 0 ? 2 : 3) + 1];
                loops = new OrientedEdge[surfaces.Length][];
                startEdges = new OrientedEdge[pointCount - 1];
                endEdges = new OrientedEdge[pointCount - 1];
                faces = new Face[surfaces.Length];
            }
            // Later segments, and a closing first segment, move the offsets back by one row, so
            // their start references land on the previous segment's end row. Example: railIndex 2,
            // 4 points, vertexOffset 12 gives 8, and this segment's own row stays at 12.
            vertexOffset = !(railIndex > 0 | closesOnFirst) ? vertexOffset : vertexOffset - pointCount;
            edgeOffset = !(railIndex > 0 | closesOnFirst) ? edgeOffset : edgeOffset - surfaceCount;
            int next;
            Point3D endPoint;
            ICurve lastSide;
            Point3D lastEndPoint;
            bool isFlat;
            Vector3D tangent;
            int lastRow;
            Segment3D axis;
            bool sameDirection;
            for (pointIndex = 0; pointIndex < pointCount; pointIndex++)
            {
                if (section.IsClosed || pointIndex < pointCount - 1)
                {
                    // Wraps around for a closed section: with 4 points, point 3 connects back to
                    // point 0.
                    next = (pointIndex + 1) % pointCount;
                    nextRow = vertexOffset + pointCount; 
                    int endEdgeIndex = pointIndex + (section.IsClosed ? 0 : 1);
                    // First segment layout: start curves at [0,S), rail edges at [S,S+pointCount),
                    // end curves after those, where S is the surface count.
                    if (railIndex == 0 && !closesOnFirst)
                    {
                        point = (Point3D)startCurves[pointIndex].StartPoint.Clone();
                        vertices[pointIndex] = new Vertex(point.X, point.Y, point.Z);
                        point = (Point3D)endCurves[pointIndex].StartPoint.Clone();
                        vertices[pointCount + pointIndex] = new Vertex(point.X, point.Y, point.Z);
                        edges[pointIndex] = new Edge(startCurves[pointIndex], vertexOffset + pointIndex, vertexOffset + next);
                        edges[surfaceCount + pointIndex] = new Edge(railEdges[pointIndex], vertexOffset + pointIndex, nextRow + pointIndex);
                        edges[surfaceCount + pointCount + pointIndex] = new Edge(endCurves[pointIndex], nextRow + pointIndex, nextRow + next);
                    }
                    else
                    {
                        // Later segments store only their end row: rail edges first, then end
                        // curves, shifted by one slot for an open section.
                        endPoint = (Point3D)endCurves[pointIndex].StartPoint.Clone();
                        vertices[pointIndex] = new Vertex(endPoint.X, endPoint.Y, endPoint.Z);
                        // A closing segment uses negative start indices, counted back from the end
                        // of the finished vertex array once OffsetNegativeIndices runs.
                        edges[pointIndex] = new Edge(railEdges[pointIndex], pointIndex + (closesOnFirst ? -pointCount : vertexOffset), nextRow + pointIndex);
                        edges[surfaceCount + endEdgeIndex] = new Edge(endCurves[pointIndex], nextRow + pointIndex, nextRow + next);
                    }
                }
                else
                {
                    lastRow = vertexOffset + pointCount; 
                    if (rail is Arc || rail is Circle)
                    {
                        lastSide = surfaces[surfaces.Length - 1].IsocurveU(surfaces[surfaces.Length - 1].KnotVectorV.Last());
                    }
                    else
                    {
                        lastSide = surfaces[surfaces.Length - 1].IsocurveV(surfaces[surfaces.Length - 1].KnotVectorU.Last());
                    }
                    if (railIndex == 0 && !closesOnFirst)
                    { 
                        lastPoint = (Point3D)startCurves[pointIndex - 1].EndPoint.Clone();
                        vertices[pointIndex] = new Vertex(lastPoint.X, lastPoint.Y, lastPoint.Z);
                        lastPoint = (Point3D)endCurves[pointIndex - 1].EndPoint.Clone();
                        vertices[pointCount + pointIndex] = new Vertex(lastPoint.X, lastPoint.Y, lastPoint.Z);
                        edges[surfaceCount + pointIndex] = new Edge(lastSide, vertexOffset + pointIndex, lastRow + pointIndex);
                    }
                    else
                    {
                        lastEndPoint = (Point3D)endCurves[pointIndex - 1].EndPoint.Clone();
                        vertices[pointIndex] = new Vertex(lastEndPoint.X, lastEndPoint.Y, lastEndPoint.Z);
                        edges[pointIndex] = new Edge(lastSide, pointIndex + (closesOnFirst ? -pointCount : vertexOffset), lastRow + pointIndex);
                    }
                }
            }
            // Each loop is start curve, next rail edge, reversed end curve, reversed own rail
            // edge. After the offset shift, a later segment's start-curve index points to the
            // previous segment's end curves.
            for (faceIndex = 0; faceIndex < surfaceCount; faceIndex++)
            {
                loops[faceIndex] = new OrientedEdge[4];
                if (!closesOnFirst)
                {
                    loops[faceIndex][0] = new OrientedEdge(edgeOffset + faceIndex, true);
                }
                else
                {
                    // Negative, so OffsetNegativeIndices resolves it to the last surfaceCount
                    // edges, where the chain's final segment stores its end curves.
                    loops[faceIndex][0] = new OrientedEdge(faceIndex - surfaceCount, true);
                }
                loops[faceIndex][1] = new OrientedEdge(edgeOffset + surfaceCount + (faceIndex + 1) % pointCount, true);
                loops[faceIndex][2] = new OrientedEdge(edgeOffset + surfaceCount * 2 + faceIndex + (section.IsClosed ? 0 : 1), false);
                loops[faceIndex][3] = new OrientedEdge(edgeOffset + surfaceCount + faceIndex, false);
                // The start and end loop edges are also returned as forward OrientedEdges, so the
                // caller can reach the ends of this segment.
                startEdges[faceIndex] = new OrientedEdge(loops[faceIndex][0].CurveIndex, true);
                endEdges[faceIndex] = new OrientedEdge(loops[faceIndex][2].CurveIndex, true);
                RevolvedSurface revolvedSurface;
                Plane plane;
                Vector3D normal;
                bool sameSense;
                // A revolved surface becomes a PlanarSurf when its start curve is a straight line
                // that lies in the computed plane, is orthogonal to the axis and is parallel to
                // direction. Otherwise it is kept as a RevolvedSurf built from cloned data.
                if (surfaces[faceIndex] is RevolvedSurface)
                {
                    revolvedSurface = (RevolvedSurface)surfaces[faceIndex];
                    // The rail is cast to Circle here, using its center and plane Z axis as the
                    // revolve axis.
                    axis = new Segment3D(((Circle)rail).Center, ((Circle)rail).Center + ((Circle)rail).Plane.AxisZ);
                    double distance;
                    direction = startCurves[faceIndex].GetNurbsForm().nqm(axis, out distance);
                    plane = new Plane(startCurves[faceIndex].StartPoint, direction, (Vector3D)axis);
                    isFlat = false;
                    sameDirection = false;
                    if (UtilityEx.IsLine(startCurves[faceIndex]))
                    {
                        tangent = startCurves[faceIndex].StartTangent;
                        isFlat = Vector3D.AreOrthogonal(tangent, revolvedSurface.Axis) && Vector3D.AreParallel(tangent, direction);
                        if (isFlat)
                        {
                            sameDirection = !Vector3D.AreOpposite(direction, tangent);
                        }
                    }
                    // The in-plane tolerance scales with the distance from nqm: a distance of 50
                    // gives 5e-5.
                    if (startCurves[faceIndex].IsInPlane(plane, distance * 0.000001) & isFlat)
                    {
                        // The normal follows the rail plane's Z axis when the line runs along
                        // direction, and is reversed otherwise.
                        normal = sameDirection ? ((Circle)rail).Plane.AxisZ : ((Circle)rail).Plane.AxisZ * -1d;
                        analytic = new PlanarSurf(startCurves[faceIndex].StartPoint, normal, direction, 0);
                    }
                    else
                    {
                        revolved = (RevolvedSurface)surfaces[faceIndex];
                        analytic = new RevolvedSurf((Point3D)revolved.Center.Clone(), (Vector3D)revolved.Axis.Clone(), (Vector3D)revolved.SeamPlane.AxisX.Clone(), (ICurve)((Entity)revolved.Generatrix).Clone(), 0);
                    }
                }
                else
                {
                    analytic = surfaces[faceIndex].__n85f2c66560837e374b38794f();
                }
                analytic.Index = faceIndex;
                // Only RevolvedSurf faces are created with sameSense set to false.
                sameSense = !(analytic is RevolvedSurf);
                faces[faceIndex] = new Face(analytic, new Loop[] { new Loop(loops[faceIndex]) }, sameSense, null);
            }
        }

        /// <summary>
        /// Resolves negative indices by adding the final totals. With edgeCount 40, segment index
        /// -4 becomes 36; a vertex index of -3 with vertexCount 20 becomes 17. Only the first
        /// loop's first four segments are read, matching the loops that BuildSweptFaces creates.
        /// </summary>
        private static void OffsetNegativeIndices(int vertexCount, int edgeCount, ref List<Edge> edges, ref Face[] faces)
        {
            foreach (Edge edge in edges)
            {
                if (edge.StartPointIndex < 0) edge.StartPointIndex = vertexCount + edge.StartPointIndex;
                if (edge.EndPointIndex < 0) edge.EndPointIndex = vertexCount + edge.EndPointIndex;
            }
            foreach (Face face in faces)
            {
                if (face.Loops[0].Segments[0].CurveIndex < 0) face.Loops[0].Segments[0].CurveIndex = edgeCount + face.Loops[0].Segments[0].CurveIndex;
                if (face.Loops[0].Segments[1].CurveIndex < 0) face.Loops[0].Segments[1].CurveIndex = edgeCount + face.Loops[0].Segments[1].CurveIndex;
                if (face.Loops[0].Segments[2].CurveIndex < 0) face.Loops[0].Segments[2].CurveIndex = edgeCount + face.Loops[0].Segments[2].CurveIndex;
                if (face.Loops[0].Segments[3].CurveIndex < 0) face.Loops[0].Segments[3].CurveIndex = edgeCount + face.Loops[0].Segments[3].CurveIndex;
            } 
        }
        #endregion

        #region Join
        /// <summary>
        /// Merges second into first through faces of the two Breps that lie in the same plane and
        /// face opposite ways. Returns null when no such face pair has matching trim loops, and
        /// otherwise returns nhz's union built with the collected face, edge and vertex maps.
        /// </summary>
        private static Brep JoinCoplanar(Brep first, Brep second)
        {
            int faceIndex;
            Brep.Face face;
            int coplanarIndex;
            // Keys are face indices in second, and values are the matched face indices in first.
            Dictionary<int, int> matchedFaces = new Dictionary<int, int>(first.Faces.Length);
            int otherIndex;
            Dictionary<int, int> edgeMap = new Dictionary<int, int>(first.Edges.Length);
            Dictionary<int, int> vertexMap = new Dictionary<int, int>(first.Vertices.Length);
            // nie is called before the scan; the scan only reads coplanarFacesOpposite and
            // coplanarFacesIndices and never fills them.
            nie(first, second, true);
            for (faceIndex = 0; faceIndex < second.Faces.Length; faceIndex++)
            {
                face = second.Faces[faceIndex];
                if (face.coplanarFacesOpposite != null)
                {
                    for (coplanarIndex = 0; coplanarIndex < face.coplanarFacesOpposite.Count; coplanarIndex++)
                    {
                        if (face.coplanarFacesOpposite[coplanarIndex])
                        {
                            otherIndex = face.coplanarFacesIndices[coplanarIndex];
                            Face otherFace = first.Faces[otherIndex];
                            if (MatchFaceEdges(first, second, otherFace, face, first._rebuildTol, ref edgeMap, ref vertexMap, true))
                            {
                                // Dictionary.Add throws if one face of second matches two faces of
                                // first.
                                matchedFaces.Add(faceIndex, otherIndex);
                            }
                        }
                    }
                }
            }
            if (matchedFaces.Count > 0)
            {
                return nhz(first, second, booleanOperationType.Union, matchedFaces, vertexMap, edgeMap);
            }
            return null;
        }
        /// <summary>
        /// Value equality over all three fields; any object that is not an IndexTriple compares
        /// unequal.
        /// </summary>
        internal struct IndexTriple
        {
            internal int First;
            internal int Second;
            internal int Third;
            public override bool Equals(object obj)
            {
                if (!(obj is Brep.IndexTriple))
                {
                    return false;
                }
                Brep.IndexTriple other = (Brep.IndexTriple)obj;
                if (other.First == First && other.Second == Second && other.Third == Third)
                {
                    return true;
                } 
                return false;
            }
        }
        /// <summary>
        /// Makes sure both faces have parametric data, matches their trim loops into edgeMap, then
        /// lets nic extend vertexMap. Returns false without touching vertexMap if the loops do not
        /// match.
        /// </summary>
        private static bool MatchFaceEdges(Brep first, Brep second, Face firstFace, Face secondFace, double tolerance, ref Dictionary<int, int> edgeMap, 
            ref Dictionary<int, int> vertexMap, bool checkOrientation)
        {
            int firstEdgeIndex, secondEdgeIndex;
            Entity firstCurve, secondCurve;
            if (firstFace.Parametric == null)
            {
                firstEdgeIndex = 0;
                // The do-while stops on the first non-line edge curve, leaving firstEdgeIndex one
                // past that curve. ngd is called only when such a curve is found before the last
                // edge and has no Vertices.
                do
                {
                    firstCurve = (Entity)first.Edges[firstEdgeIndex].Curve;
                    firstEdgeIndex++;
                }
                while (firstCurve is Line && firstEdgeIndex < first.Edges.Length);
                if (firstEdgeIndex < first.Edges.Length && firstCurve.Vertices == null)
                {
                    first.ngd(new RegenParams(first._rebuildTol, Math.PI / 10, (Environment)null));
                }
                // nga is given the face and tolerance before MatchTrimmingLoops reads
                // Parametric[0].Trimming.
                first.nga(new Face[] { firstFace }, tolerance, false);
            }
            if (secondFace.Parametric == null)
            {
                secondEdgeIndex = 0;
                do
                {
                    secondCurve = (Entity)second.Edges[secondEdgeIndex].Curve;
                    secondEdgeIndex++;
                }
                while (secondCurve is Line && secondEdgeIndex < second.Edges.Length);
                if (secondEdgeIndex < second.Edges.Length && secondCurve.Vertices == null)
                {
                    second.ngd(new RegenParams(second._rebuildTol, Math.PI / 10, (Environment)null));
                }
                second.nga(new Face[] { secondFace }, tolerance, false);
            }
            if (!MatchTrimmingLoops(firstFace, secondFace, tolerance, ref edgeMap, checkOrientation))
            {
                return false;
            }
            nic(first, second, secondFace, edgeMap, ref vertexMap);
            return true;
        }
        private static bool MatchTrimmingLoops(Face first, Face second, double tolerance, ref Dictionary<int, int> edgeMap, bool checkOrientation)
        {

            // A working copy of the second face's contours, so every second loop is consumed at
            // most once.
            List<ICurve> remaining = second.Parametric[0].Trimming.ContourList.ToList();
            for (int firstLoop = 0; firstLoop < first.Parametric[0].Trimming.ContourList.Count; firstLoop++)
            { 
                List<ICurve> firstCurves = new List<ICurve>();
                foreach (TrimCurve trimCurve in first.Parametric[0].Trimming.ContourList[firstLoop].GetIndividualCurves())
                {
                    firstCurves.Add((ICurve)trimCurve.Clone());
                }
                // The first face has more loops than the second still has unmatched, so the faces
                // cannot match.
                if (remaining.Count == 0)
                {
                    return false;
                }
                for (int secondLoop = 0; secondLoop < remaining.Count; secondLoop++)
                {
                    List<ICurve> secondCurves = new List<ICurve>();
                    foreach (TrimCurve trimCurve in remaining[secondLoop].GetIndividualCurves())
                    {
                        secondCurves.Add((ICurve)trimCurve.Clone());
                    }
                    if (!MatchLoopCurves(tolerance, edgeMap, checkOrientation, secondCurves, firstCurves))
                    {
                        // Loop 0 of the first face is compared only against the first remaining
                        // loop of the second face. Any other loop fails only after every remaining
                        // candidate is tried. Edge map entries added during a failed attempt stay
                        // in edgeMap.
                        if (firstLoop == 0 || secondLoop == remaining.Count - 1)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A matched second loop is removed so no other loop of the first face can
                        // pair with it.
                        remaining.RemoveAt(secondLoop);
                        break;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Pairs the curves of two loops that run in opposite directions: firstIndex walks forward
        /// from 0 and secondIndex walks backward from the last curve. Once one pair is found, the
        /// remaining curves are paired by position without further checks.
        /// </summary>
        private static bool MatchLoopCurves(double tolerance, Dictionary<int, int> edgeMap, bool checkOrientation, List<ICurve> secondCurves, List<ICurve> firstCurves)
{
            ICurve secondCurve;
            int secondIndex;
            ICurve firstCurve;
            int firstIndex;
            ICurve line;
            bool matched;
            int matchCount;
            // Two single-curve loops are compared directly with wen, where a 0 result counts as a
            // match.
            if (secondCurves.Count == 1 && firstCurves.Count == 1)
            {
                bool reversed = false;
                if (UtilityEx.wen(((TrimCurve)firstCurves[0]).Edge, ((TrimCurve)secondCurves[0]).Edge, tolerance, ref reversed) == 0)
                {
                    // An existing mapping for the same edge is kept, not overwritten.
                    if (!edgeMap.ContainsKey(secondCurves[0].EdgeIndex))
                    {
                        edgeMap.Add(secondCurves[0].EdgeIndex, firstCurves[0].EdgeIndex);
                    }
                    return true;
                } 
                return false;
            }
            matched = false;
            firstIndex = 0;
            secondIndex = secondCurves.Count - 1;
            matchCount = 0;
            while (matchCount < firstCurves.Count)
            {
                firstCurve = ((TrimCurve)firstCurves[firstIndex]).Edge;
                Segment3D segment;
                ICurve simplifiedFirst;
                // A Curve that IsLinear within tolerance is replaced by a Line between its
                // endpoints; any other Curve stays a Curve.
                if (!(firstCurve is Curve) || !firstCurve.IsLinear(tolerance, out segment))
                {
                    simplifiedFirst = firstCurve;
                }
                else
                {
                    line = new Line(firstCurve.StartPoint, firstCurve.EndPoint);
                    simplifiedFirst = line;
                }
                firstCurve = simplifiedFirst;
                // Before the first match, a first-loop curve that is still a Curve is skipped.
                if (!(firstCurve is Curve) | matched)
                {
                    secondCurve = ((TrimCurve)secondCurves[secondIndex]).Edge;
                    ICurve simplifiedSecond;
                    if (!(secondCurve is Curve) || !secondCurve.IsLinear(tolerance, out segment))
                    {
                        simplifiedSecond = secondCurve;
                    }
                    else
                    {
                        line = new Line(secondCurve.StartPoint, secondCurve.EndPoint);
                        simplifiedSecond = line;
                    }
                    secondCurve = simplifiedSecond;
                    ICurve previousSecond;
                    // Before the first match, second-loop curves that are still a Curve are
                    // skipped going backward; reaching index 0 fails the whole match.
                    for (; secondCurve is Curve && !matched; secondCurve = previousSecond)
                    {
                        if (secondIndex == 0)
                        {
                            return false;
                        }
                        secondIndex--;
                        secondCurve = ((TrimCurve)secondCurves[secondIndex]).Edge;
                        if (!(secondCurve is Curve) || !secondCurve.IsLinear(tolerance, out segment))
                        {
                            previousSecond = secondCurve;
                        }
                        else
                        {
                            line = new Line(secondCurve.StartPoint, secondCurve.EndPoint);
                            previousSecond = line;
                        }
                    }
                    // Example with three curves each: if first[0] matches second[2] through wel,
                    // the pairs become (0,2), (1,1), (2,0). If it matches second[1] instead, they
                    // become (0,1), (1,0), (2,2), with the backward index wrapping to the end.
                    if (matched || UtilityEx.wel(firstCurve, secondCurve, checkOrientation))
                    {
                        if (!edgeMap.ContainsKey(secondCurves[secondIndex].EdgeIndex))
                        {
                            edgeMap.Add(secondCurves[secondIndex].EdgeIndex, firstCurves[firstIndex].EdgeIndex);
                        }
                        matched = true;
                        matchCount++;
                        // Both indices wrap, so the positional pairing can go around the loop past
                        // its end.
                        firstIndex = (firstIndex + 1) % firstCurves.Count;
                        secondIndex = secondIndex - 1 >= 0 ? secondIndex - 1 : secondCurves.Count - 1;
                    }
                    else
                    {
                        if (secondIndex == 0)
                        {
                            return false;
                        }
                        secondIndex--;
                    }
                }
                else
                {
                    // No first-loop curve can anchor the match.
                    if (firstIndex == firstCurves.Count - 1)
                    {
                        return false;
                    }
                    firstIndex++;
                }
            }
            // Every first-loop curve has been paired once.
            return true;
        }
        #endregion

        #region Sweep2
        /// <summary>
        /// Holds an edge to compare against; Target must be set before HasSameEnds runs.
        /// </summary>
        private sealed class EdgeEndsMatcher
        {
            public Edge Target;
            public EdgeEndsMatcher() { }
            internal bool HasSameEnds(Edge edge)
            {
                // Ends are compared by vertex index in either order: a target with ends (3,7)
                // matches edges (3,7) and (7,3).
                return edge.StartPointIndex == Target.StartPointIndex && edge.EndPointIndex == Target.EndPointIndex || edge.StartPointIndex == Target.EndPointIndex && edge.EndPointIndex == Target.StartPointIndex;
            }
        }

        /// <summary>
        /// Tests whether a point is near one vertex of Owner; all three fields must be set before
        /// IsNear runs.
        /// </summary>
        private sealed class VertexProximity
        {
            public Brep Owner;
            public int VertexIndex;
            public double Tolerance;
            public VertexProximity() { }
            internal bool IsNear(Point3D point)
            {
                // The test uses strict less-than, so a point exactly Tolerance away is not near.
                return Point3D.Distance(point, Owner.Vertices[VertexIndex]) < Tolerance;
            }
        }

        private sealed partial class RailSweepData
        {
            /// <summary>
            /// Only the fields are declared here, with an empty constructor, so every array and
            /// Brep field stays null until it is assigned.
            /// </summary>
            public int[] FirstIndices;
            public int[] SecondIndices;
            /// <summary>
            /// Each entry pairs a Brep.asz key with a list of points.
            /// </summary>
            public KeyValuePair<Brep.asz, List<Point3D>>[] Intersections;
            public List<ICurve>[] FirstCurves;
            public List<ICurve>[] SecondCurves;
            public List<ICurve>[] ThirdCurves;
            /// <summary>
            /// Jagged three-level arrays of surfaces; each level is allocated separately.
            /// </summary>
            public Surface[][][] FirstSurfaces;
            public Surface[][][] SecondSurfaces;
            public Brep FirstBrep;
            public Brep SecondBrep;
            public bool[] Flags;
            public Vector3D Direction;
            public double Tolerance;
            public int[] ThirdIndices;
            public RailSweepData() { }
        }
        #endregion
    }
}
