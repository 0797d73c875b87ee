/*
 * Builds boundary-representation solids from curves and trimmed surfaces by filling shared vertex,
 * edge and face lists. AppendRevolutionTopology handles one profile curve of a revolution per
 * call. It appends that curve's vertices, edges and at most one face to lists owned by the caller,
 * and links to the neighbouring curves through predicted indices. Ruled checks that two trimmed
 * surfaces have matching trimming loops and pairs the outer-loop trims lying on opposite sides of
 * a closed surface's seam. It passes the model-space edges to BuildRuledLoftTopology, which
 * creates the side faces and the cap loops, then adds the bottom and top faces and builds the
 * Brep. Loft forwards a curve array to a list-based overload.
 */
namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, System.ICloneable, ISelectableSubItems, IFaceSelectable
    {

        /// <summary>
        /// Appends the topology swept by one profile curve turned by angle around the axis through
        /// center. Calls go in profile order with curveIndex from 0 to curveCount - 1 on the same
        /// lists. A curve that is not last creates no end vertex or end arc; it uses the indices
        /// the next call will give its start vertex and start arc. firstVertexIndex and
        /// firstArcEdgeIndex let the last curve of a closed profile wrap back to the first curve's
        /// items. startEdges and endEdges receive the unrotated and rotated profile edges at
        /// curveIndex.
        /// </summary>
        private static void AppendRevolutionTopology(ICurve curve, bool closed, int curveIndex, int curveCount, double angle, devDept.Geometry.Vector3D axis, devDept.Geometry.Point3D center, int firstVertexIndex, int firstArcEdgeIndex, ref System.Collections.Generic.List<devDept.Geometry.Point3D> vertices, ref System.Collections.Generic.List<Brep.Edge> edges, ref System.Collections.Generic.List<Brep.Face> faces, ref Brep.OrientedEdge[] startEdges, ref Brep.OrientedEdge[] endEdges)
        {
            devDept.Geometry.Vector3D radial;
            // fullTurn is true when angle is a whole multiple of 2π within 1E-06, such as 2π, 4π
            // and also 0. In that case no rotated copies are made, because they would coincide
            // with the originals.
            bool isRadialLine, fullTurn = System.Math.Abs(angle % 6.2831853071795862D) < 1E-06D, endOnAxis;
            System.Collections.Generic.List<Brep.OrientedEdge> outerEdges;
            int rotatedStartIndex, endIndex;
            bool isLast = curveIndex == curveCount - 1, startOnAxis, reversed;
            System.Collections.Generic.List<Brep.OrientedEdge> innerEdges;
            devDept.Geometry.Point3D startPoint, endPoint;
            devDept.Geometry.Segment3D axisSegment = new devDept.Geometry.Segment3D(center, center + axis);
            double nearestDistance;
            // radial is the vector returned by GetNearestPointToLine for the axis segment, and
            // nearestDistance comes back as the out value. Together with its cross product with
            // the axis, radial spans the plane of the end arcs.
            radial = curve.GetNurbsForm().GetNearestPointToLine(axisSegment, out nearestDistance);
            devDept.Geometry.Vector3D normal = devDept.Geometry.Vector3D.Cross(axis, radial);
            // Projecting the start point onto the axis gives the centre and radius of the circle
            // it sweeps. A radius under 1E-06 means the point does not move, so it needs no arc
            // and no rotated vertex.
            devDept.Geometry.Point3D startCenter = curve.StartPoint.ProjectTo(axisSegment);
            double startRadius = devDept.Geometry.Point3D.Distance(startCenter, curve.StartPoint);
            startOnAxis = startRadius < 1E-06D;
            devDept.Geometry.Point3D endCenter = curve.EndPoint.ProjectTo(axisSegment);
            double endRadius = devDept.Geometry.Point3D.Distance(endCenter, curve.EndPoint);
            endOnAxis = endRadius < 1E-06D;
            bool degenerate = false;
            isRadialLine = false;
            reversed = false;
            // Only straight curves can be radial lines, meaning perpendicular to the axis and
            // parallel to radial, so that they sweep a flat disc or ring. reversed records that
            // the line runs against radial; below, it decides which end arc is the outer boundary
            // and which way the plane normal points. A line with both ends on the axis is
            // degenerate: it gets only its profile edge and no face.
            if (devDept.Geometry.Utility.IsLine(curve))
            {
                devDept.Geometry.Vector3D tangent = curve.StartTangent;
                isRadialLine = devDept.Geometry.Vector3D.AreOrthogonal(tangent, axis) && devDept.Geometry.Vector3D.AreParallel(tangent, radial);
                if (isRadialLine)
                    reversed = devDept.Geometry.Vector3D.AreOpposite(radial, tangent);
                degenerate = startOnAxis && endOnAxis;
                isRadialLine = devDept.Geometry.Vector3D.AreOrthogonal(tangent, axis) && devDept.Geometry.Vector3D.AreParallel(tangent, radial);
                if (isRadialLine)
                    reversed = devDept.Geometry.Vector3D.AreOpposite(radial, tangent);
            }
            int startIndex = -1;
            rotatedStartIndex = -1;
            endIndex = -1;
            int rotatedEndIndex = -1;
            // The end points are cloned because TransformBy below rotates them in place to produce
            // the rotated vertices.
            startPoint = (devDept.Geometry.Point3D)curve.StartPoint.Clone();
            endPoint = (devDept.Geometry.Point3D)curve.EndPoint.Clone();
            // The start vertex is skipped only when a radial line starts on the axis and turns a
            // full circle. startIndex still takes the current count.
            startIndex = vertices.Count;
            if (!(startOnAxis && isRadialLine && fullTurn))
                vertices.Add(new Brep.Vertex(startPoint.X, startPoint.Y, startPoint.Z));
            rotatedStartIndex = startIndex;
            // For a partial turn, an off-axis start point also gets a rotated copy, which is the
            // far end of its start arc. Otherwise the rotated start is the start vertex itself.
            if (!fullTurn && !startOnAxis)
            {
                rotatedStartIndex = vertices.Count;
                startPoint.TransformBy(new devDept.Geometry.Rotation(angle, axis, center));
                vertices.Add(new Brep.Vertex(startPoint.X, startPoint.Y, startPoint.Z));
            }
            // By default the end vertex is the next call's start vertex. For example, with 4
            // vertices already stored, the start is 4, the rotated start 5, and the next curve's
            // start will be 6. In a full turn the start is 4 and the next start 5.
            endIndex = rotatedStartIndex + 1;
            // Only the last curve of an open profile stores its own end vertex, except for a
            // radial line ending on the axis in a full turn. In the other last-curve cases the end
            // points back to firstVertexIndex.
            if (!(fullTurn && endOnAxis && isRadialLine) && !closed && isLast)
            {
                endIndex = vertices.Count;
                vertices.Add(new Brep.Vertex(endPoint.X, endPoint.Y, endPoint.Z));
            }
            else if (isLast)
                endIndex = firstVertexIndex;
            // The rotated end is the end itself in a full turn or when the end is on the axis;
            // otherwise it is the next call's rotated start at endIndex + 1. The last curve of an
            // open partial profile stores its own rotated end below.
            rotatedEndIndex = fullTurn || endOnAxis ? endIndex : endIndex + 1;
            if (!fullTurn && !endOnAxis && !closed && isLast)
            {
                rotatedEndIndex = vertices.Count;
                endPoint.TransformBy(new devDept.Geometry.Rotation(angle, axis, center));
                vertices.Add(new Brep.Vertex(endPoint.X, endPoint.Y, endPoint.Z));
            }
            int profileEdgeIndex = -1;
            int rotatedEdgeIndex = -1;
            int startArcIndex = -1;
            int endArcIndex = -1;
            // profile is cloned so that the rotation applied below does not alter the caller's
            // curve. Each edge then gets its own further clone.
            Entity profile = (Entity)curve.Clone();
            // The start arc runs from the start vertex to its rotated copy in the plane through
            // startCenter spanned by radial and normal. In a full turn both ends are the same
            // vertex, so the arc is a whole circle.
            if (!startOnAxis)
            {
                startArcIndex = edges.Count;
                Arc startArc = new Arc(new devDept.Geometry.Plane(startCenter, radial, normal), startCenter, startRadius, (devDept.Geometry.Point3D)vertices[startIndex].Clone(), (devDept.Geometry.Point3D)vertices[rotatedStartIndex].Clone(), false);
                edges.Add(new Brep.Edge(startArc, startIndex, rotatedStartIndex));
            }
            // A radial line swept a full turn has no profile edge, because its face is bounded
            // only by the circles at its ends.
            if (!fullTurn || !isRadialLine)
            {
                profileEdgeIndex = edges.Count;
                edges.Add(new Brep.Edge((ICurve)profile.Clone(), startIndex, endIndex));
            }
            rotatedEdgeIndex = profileEdgeIndex;
            // The rotated profile edge exists only for partial turns of a curve that sweeps
            // something. Otherwise rotatedEdgeIndex stays equal to profileEdgeIndex, so a full
            // turn uses one seam edge on both sides of its face.
            if (!fullTurn && !degenerate)
            {
                rotatedEdgeIndex = edges.Count;
                profile.TransformBy(new devDept.Geometry.Rotation(angle, axis, center));
                edges.Add(new Brep.Edge((ICurve)profile.Clone(), rotatedStartIndex, rotatedEndIndex));
            }
            // Only the last curve of an open profile creates its own end arc, and a closed
            // profile's last curve reuses the first curve's start arc. Any other curve uses
            // edges.Count, the index the next call will give its start arc. That curve starts
            // where this one ends, so it is also off the axis, and no edge is added in between.
            if (!closed && isLast && !endOnAxis)
            {
                Arc endArc = new Arc(new devDept.Geometry.Plane(endCenter, radial, normal), endCenter, endRadius, (devDept.Geometry.Point3D)vertices[endIndex].Clone(), (devDept.Geometry.Point3D)vertices[rotatedEndIndex].Clone(), false);
                endArcIndex = edges.Count;
                edges.Add(new Brep.Edge(endArc, endIndex, rotatedEndIndex));
            }
            else if (closed && isLast && !endOnAxis)
                endArcIndex = firstArcEdgeIndex;
            else if (!isLast && !endOnAxis)
                endArcIndex = edges.Count;
            outerEdges = new System.Collections.Generic.List<Brep.OrientedEdge>(1);
            innerEdges = new System.Collections.Generic.List<Brep.OrientedEdge>(1);
            // A full-turn radial line bounds a disc or a ring. reversed selects which circle is
            // the outer loop, and the other circle, when it exists, becomes an inner loop. A line
            // starting on the axis leaves one arc index at -1, which gives a disc with no hole.
            if (fullTurn && isRadialLine)
            {
                if (reversed)
                {
                    outerEdges.Add(new Brep.OrientedEdge(startArcIndex, true));
                    if (endArcIndex != -1)
                        innerEdges.Add(new Brep.OrientedEdge(endArcIndex, false));
                }
                else
                {
                    outerEdges.Add(new Brep.OrientedEdge(endArcIndex, false));
                    if (startArcIndex != -1)
                        innerEdges.Add(new Brep.OrientedEdge(startArcIndex, true));
                }
            }
            else
            {
                // Otherwise the loop walks the start arc forward, the rotated profile forward, the
                // end arc backward and the profile backward. Any side that collapsed to a point on
                // the axis is skipped.
                outerEdges = new System.Collections.Generic.List<Brep.OrientedEdge>(4);
                if (startArcIndex != -1)
                    outerEdges.Add(new Brep.OrientedEdge(startArcIndex, true));
                if (rotatedEdgeIndex != -1)
                    outerEdges.Add(new Brep.OrientedEdge(rotatedEdgeIndex, true));
                if (endArcIndex != -1)
                    outerEdges.Add(new Brep.OrientedEdge(endArcIndex, false));
                if (profileEdgeIndex != -1)
                    outerEdges.Add(new Brep.OrientedEdge(profileEdgeIndex, false));
            }
            // These are written before the degenerate return, so the caller gets an entry for
            // every curve. In a full turn both entries hold the same index.
            startEdges[curveIndex] = new Brep.OrientedEdge(profileEdgeIndex, true);
            endEdges[curveIndex] = new Brep.OrientedEdge(rotatedEdgeIndex, true);
            if (degenerate) return;
            // surface stays null unless one of the branches below assigns it, and a null surface
            // adds no face.
            devDept.Geometry.AnalyticSurf surface = default(devDept.Geometry.AnalyticSurf);
            devDept.Geometry.Plane profilePlane = new devDept.Geometry.Plane(center, radial, axis);
            // A radial line lying in the plane through center spanned by radial and axis sweeps a
            // planar face. The in-plane tolerance is nearestDistance scaled by Utility.aoad, and
            // the normal is the axis or its negation depending on reversed.
            if (curve.IsInPlane(profilePlane, nearestDistance * devDept.Geometry.Utility.aoad) && isRadialLine)
            {
                devDept.Geometry.Vector3D planeNormal = reversed ? axis : axis * -1.0D;
                surface = new devDept.Geometry.PlanarSurf(curve.StartPoint, planeNormal, radial, 0);
            }
            else
            {
                // Other curves are revolved as a surface. A RevolvedSurface result is rebuilt as
                // an analytic RevolvedSurf from cloned copies of its centre, axis, seam-plane X
                // direction and generatrix. Any other surface type contributes its base surface,
                // and an empty result adds no face.
                Surface[] revolved = curve.RevolveAsSurface(0D, angle, axis, center);
                if (revolved.Length != 0)
                {
                    var revolvedSurface = revolved[0] as RevolvedSurface;
                    if (revolvedSurface != null)
                    {
                        RevolvedSurface source = revolvedSurface;
                        surface = new devDept.Geometry.RevolvedSurf((devDept.Geometry.Point3D)source.Center.Clone(), (devDept.Geometry.Vector3D)source.Axis.Clone(), (devDept.Geometry.Vector3D)source.SeamPlane.AxisX.Clone(), (ICurve)source.Generatrix.Clone(), 0);
                    }
                    else
                        surface = revolved[0].GetBaseSurface();
                }
            }
            if (surface != null)
            {
                // Index is set to the position the face takes in faces before it is added.
                surface.Index = faces.Count;
                Brep.Loop[] loops;
                if (innerEdges.Count != 0)
                    loops = new Brep.Loop[] { new Brep.Loop(outerEdges.ToArray()), new Brep.Loop(innerEdges.ToArray()) };
                else
                    loops = new Brep.Loop[] { new Brep.Loop(outerEdges.ToArray()) };
                Brep.Face face = new Brep.Face(surface, loops, true);
                faces.Add(face);
            }
        }
        /// <summary>
        /// Builds a closed ruled solid between two trimmed surfaces whose trimming loops match
        /// curve by curve. They must have the same contour count, the same closedness in U and in
        /// V, and the same number of curves in each contour, or EdgeshotException-free checks below
        /// throw EyeshotException. The bottom and top faces are added last, after the side faces
        /// made by BuildRuledLoftTopology.
        /// </summary>
        public static Brep Ruled(Surface bottom, Surface top, double tolerance = 0)
        {
            if (tolerance == 0)
                tolerance = 0;
            if (bottom.Trimming.ContourList.Count != top.Trimming.ContourList.Count)
                throw new EyeshotException(StringLookup.GetString(1159801739));
            if (bottom.IsClosedU != top.IsClosedU || bottom.IsClosedV != top.IsClosedV)
                throw new EyeshotException(StringLookup.GetString(1159801775));
            ICurve[] bottomCurves = bottom.Trimming.ContourList[0].GetIndividualCurves();
            ICurve[] topCurves = top.Trimming.ContourList[0].GetIndividualCurves();
            System.Collections.Generic.List<ICurve> bottomEdges = new System.Collections.Generic.List<ICurve>(bottomCurves.Length), topEdges = new System.Collections.Generic.List<ICurve>(bottomCurves.Length);
            if (bottomCurves.Length != topCurves.Length)
                throw new EyeshotException(StringLookup.GetString(1159801823));
            System.Collections.Generic.List<ICurve[]> bottomHoles = new System.Collections.Generic.List<ICurve[]>(bottom.Trimming.ContourList.Count - 1), topHoles = new System.Collections.Generic.List<ICurve[]>(top.Trimming.ContourList.Count - 1);
            // openSeams maps a rounded seam coordinate to the index of a trim still waiting for
            // its partner. seamPairs holds the completed pairs.
            System.Collections.Generic.Dictionary<double, int> openSeams = new System.Collections.Generic.Dictionary<double, int>();
            System.Collections.Generic.Dictionary<int, int> seamPairs = new System.Collections.Generic.Dictionary<int, int>();
            // Trim curves live in parameter space, so StartPoint.X is U and StartPoint.Y is V. On
            // a surface closed in U, two outer-loop trims on the seam at U low and U high are the
            // two sides of one model-space edge. This loop pairs them so that the edge is built
            // once; a curve that is not a TrimCurve makes the cast throw.
            for (int index = 0; index < bottomCurves.Length; index++)
            {
                TrimCurve bottomTrim = (TrimCurve)bottomCurves[index], topTrim = (TrimCurve)topCurves[index];
                if (bottom.IsClosedU && bottom.IsOnSeamU(bottomTrim.Edge))
                {
                    // Seam trims are matched by V coordinates rounded to 9 decimals, so that equal
                    // values hash alike. A trim is stored under its start V, and a later trim
                    // whose end V equals that key runs the other way along the seam. For example,
                    // a trim at U low from V 0 to 1 is stored under 0, and a trim at U high from V
                    // 1 to 0 finds it.
                    double startKey = System.Math.Round(bottomTrim.StartPoint.Y, 9), endKey = System.Math.Round(bottomTrim.EndPoint.Y, 9);
                    if (!openSeams.ContainsKey(endKey))
                        openSeams.Add(startKey, index);
                    else
                    {
                        // A pair is accepted only when the two trims lie at opposite ends of the U
                        // domain. The current top trim must lie at the same end of the top's U
                        // domain and start at the V where the partner top trim ends, or an
                        // exception is thrown. The trim at U low is always the key in seamPairs
                        // and the one at U high is the value; two trims on the same end stay open
                        // under the new start V.
                        double pairedU = bottomCurves[openSeams[endKey]].StartPoint.X, currentU = bottomCurves[index].StartPoint.X;
                        if (devDept.Geometry.Utility.AreEqual(pairedU, bottom.DomainU.Low, bottom.DomainU.Length))
                        {
                            if (devDept.Geometry.Utility.AreEqual(currentU, bottom.DomainU.High, bottom.DomainU.Length))
                            {
                                if (!(devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.X, top.DomainU.High, top.DomainU.Length) && devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.Y, topCurves[openSeams[endKey]].EndPoint.Y, top.DomainV.Length)))
                                    throw new EyeshotException(StringLookup.GetString(1159801847));
                                seamPairs.Add(openSeams[endKey], index);
                                openSeams.Remove(endKey);
                            }
                            else if (devDept.Geometry.Utility.AreEqual(currentU, bottom.DomainU.Low, bottom.DomainU.Length))
                                openSeams.Add(startKey, index);
                        }
                        else if (devDept.Geometry.Utility.AreEqual(pairedU, bottom.DomainU.High, bottom.DomainU.Length))
                        {
                            if (devDept.Geometry.Utility.AreEqual(currentU, bottom.DomainU.Low, bottom.DomainU.Length))
                            {
                                if (!(devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.X, top.DomainU.Low, top.DomainU.Length) && devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.Y, topCurves[openSeams[endKey]].EndPoint.Y, top.DomainV.Length)))
                                    throw new EyeshotException(StringLookup.GetString(1159801847));
                                seamPairs.Add(index, openSeams[endKey]);
                                openSeams.Remove(endKey);
                            }
                            else if (devDept.Geometry.Utility.AreEqual(currentU, bottom.DomainU.High, bottom.DomainU.Length))
                                openSeams.Add(startKey, index);
                        }
                    }
                }
                else if (bottom.IsClosedV && bottom.IsOnSeamV(bottomTrim.Edge))
                {
                    // The same pairing for a surface closed in V, with U and V swapped. Trims are
                    // keyed by their rounded start U, and the trim at V low becomes the key.
                    double startKey = System.Math.Round(bottomTrim.StartPoint.X, 9), endKey = System.Math.Round(bottomTrim.EndPoint.X, 9);
                    if (!openSeams.ContainsKey(endKey))
                        openSeams.Add(startKey, index);
                    else
                    {
                        double pairedV = bottomCurves[openSeams[endKey]].StartPoint.Y, currentV = bottomCurves[index].StartPoint.Y;
                        if (devDept.Geometry.Utility.AreEqual(pairedV, bottom.DomainV.Low, bottom.DomainV.Length))
                        {
                            if (devDept.Geometry.Utility.AreEqual(currentV, bottom.DomainV.High, bottom.DomainV.Length))
                            {
                                if (!(devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.Y, top.DomainV.High, top.DomainV.Length) && devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.X, topCurves[openSeams[endKey]].EndPoint.X, top.DomainU.Length)))
                                    throw new EyeshotException(StringLookup.GetString(1159801847));
                                seamPairs.Add(openSeams[endKey], index);
                                openSeams.Remove(endKey);
                            }
                            else if (devDept.Geometry.Utility.AreEqual(currentV, bottom.DomainV.Low, bottom.DomainV.Length))
                                openSeams.Add(startKey, index);
                        }
                        else if (devDept.Geometry.Utility.AreEqual(pairedV, bottom.DomainV.High, bottom.DomainV.Length))
                        {
                            if (devDept.Geometry.Utility.AreEqual(currentV, bottom.DomainV.Low, bottom.DomainV.Length))
                            {
                                if (!(devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.Y, top.DomainV.Low, top.DomainV.Length) && devDept.Geometry.Utility.AreEqual(topCurves[index].StartPoint.X, topCurves[openSeams[endKey]].EndPoint.X, top.DomainU.Length)))
                                    throw new EyeshotException(StringLookup.GetString(1159801847));
                                seamPairs.Add(index, openSeams[endKey]);
                                openSeams.Remove(endKey);
                            }
                            else if (devDept.Geometry.Utility.AreEqual(currentV, bottom.DomainV.High, bottom.DomainV.Length))
                                openSeams.Add(startKey, index);
                        }
                    }
                }
                // Only the model-space edges of the trims are kept. Their order follows the outer
                // contour, which BuildRuledLoftTopology relies on to link each curve to its
                // neighbours.
                bottomEdges.Add(bottomTrim.Edge);
                topEdges.Add(topTrim.Edge);
            }
            // Inner contours become holes. Each hole's bottom and top must have the same number of
            // curves, matched by position; no seam pairing is done for them.
            if (bottom.Trimming.ContourList.Count > 1)
            {
                for (int contour = 1; contour < bottom.Trimming.ContourList.Count; contour++)
                {
                    ICurve[] bottomHoleCurves = bottom.Trimming.ContourList[contour].GetIndividualCurves();
                    bottomHoles.Add(new ICurve[bottomHoleCurves.Length]);
                    ICurve[] topHoleCurves = top.Trimming.ContourList[contour].GetIndividualCurves();
                    topHoles.Add(new ICurve[topHoleCurves.Length]);
                    if (bottomHoleCurves.Length != topHoleCurves.Length)
                        throw new EyeshotException(StringLookup.GetString(1159801376));
                    for (int i = 0; i < bottomHoleCurves.Length; i++)
                    {
                        TrimCurve bottomHoleTrim = (TrimCurve)bottomHoleCurves[i];
                        bottomHoles[bottomHoles.Count - 1][i] = bottomHoleTrim.Edge;
                        TrimCurve topHoleTrim = (TrimCurve)topHoleCurves[i];
                        topHoles[topHoles.Count - 1][i] = topHoleTrim.Edge;
                    }
                }
            }
            // The side faces come first in faces, so the bottom and top surfaces get Index values
            // equal to their positions after them.
            BuildRuledLoftTopology(bottomEdges.ToArray(), bottomHoles.ToArray(), topEdges.ToArray(), topHoles.ToArray(), out devDept.Geometry.Point3D[] vertices, out System.Collections.Generic.List<Brep.Edge> edges, out System.Collections.Generic.List<Brep.Face> faces, out Brep.Loop[] bottomLoops, out Brep.Loop[] topLoops, seamPairs);
            devDept.Geometry.AnalyticSurf bottomSurface = bottom.GetBaseSurface();
            bool sense = false;
            // sense starts false for the bottom and true for the top, so the two caps face
            // opposite ways. FlipOrientationIfOpposed can change it, by reference, before each
            // face is built.
            FlipOrientationIfOpposed(bottom, bottomSurface, ref sense);
            bottomSurface.Index = faces.Count;
            Brep.Face bottomFace = new Brep.Face(bottomSurface, bottomLoops, sense);
            faces.Add(bottomFace);
            devDept.Geometry.AnalyticSurf topSurface = top.GetBaseSurface();
            sense = true;
            FlipOrientationIfOpposed(top, topSurface, ref sense);
            topSurface.Index = faces.Count;
            Brep.Face topFace = new Brep.Face(topSurface, topLoops, sense);
            faces.Add(topFace);
            return new Brep(vertices, edges.ToArray(), faces.ToArray(), (Brep.Face[][])null, tolerance);
        }
        /// <summary>
        /// Creates the vertices, edges and side faces of a ruled solid from matching bottom and top
        /// outer curves and hole curves, and returns the loops for the two caps. Each entry of
        /// seamPairs maps one outer curve to the curve on the other side of the same seam. Such a
        /// pair shares one bottom edge and one top edge and gets no side face. EdgeIndex on the
        /// input curves is overwritten and then used to find neighbouring edges.
        /// </summary>
        private static void BuildRuledLoftTopology(ICurve[] bottomCurves, ICurve[][] bottomHoles, ICurve[] topCurves, ICurve[][] topHoles, out devDept.Geometry.Point3D[] vertices, out System.Collections.Generic.List<Brep.Edge> edges, out System.Collections.Generic.List<Brep.Face> faces, out Brep.Loop[] bottomLoops, out Brep.Loop[] topLoops, System.Collections.Generic.Dictionary<int, int> seamPairs)
        {
            int index, vertexCount, nextEdge, count = bottomCurves.Length, hole, item;
            int holeCurveCount = 0;
            for (hole = 0; hole < bottomHoles.Length; hole++)
                holeCurveCount += bottomHoles[hole].Length;
            // Each seam pair removes two curves from the side faces. For example, 6 outer curves,
            // 1 seam pair and one hole of 3 curves give 6 - 2 + 3 = 7 sides, and the vertex array
            // is sized at two vertices per side.
            int sideCount = count - 2 * seamPairs.Count + holeCurveCount;
            vertices = new devDept.Geometry.Point3D[sideCount * 2];
            edges = new System.Collections.Generic.List<Brep.Edge>(sideCount * 3);
            Brep.OrientedEdge[] bottomOuter = new Brep.OrientedEdge[count];
            System.Collections.Generic.List<Brep.OrientedEdge> topOuter = new System.Collections.Generic.List<Brep.OrientedEdge>(count);
            // sideLoops stays null for seam curves, which get no side face.
            System.Collections.Generic.List<Brep.OrientedEdge>[] sideLoops = new System.Collections.Generic.List<Brep.OrientedEdge>[count];
            vertexCount = 0;
            // Each pair gets four vertices taken from the key curve, in the order bottom start,
            // top start, bottom end, top end, plus one bottom and one top seam edge. Both curves
            // of the pair have EdgeIndex set to the shared edge, so later lookups reach it from
            // either side.
            foreach (System.Collections.Generic.KeyValuePair<int, int> pair in seamPairs)
            {
                ICurve bottomSeam = (ICurve)bottomCurves[pair.Key].Clone(), topSeam = (ICurve)topCurves[pair.Key].Clone();
                vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)bottomSeam.StartPoint.Clone()).ToArray());
                vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)topSeam.StartPoint.Clone()).ToArray());
                vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)bottomSeam.EndPoint.Clone()).ToArray());
                vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)topSeam.EndPoint.Clone()).ToArray());
                edges.Add(new Brep.Edge(bottomSeam, vertexCount - 4, vertexCount - 2));
                bottomSeam.EdgeIndex = edges.Count - 1;
                bottomCurves[pair.Key].EdgeIndex = edges.Count - 1;
                bottomCurves[pair.Value].EdgeIndex = edges.Count - 1;
                edges.Add(new Brep.Edge(topSeam, vertexCount - 3, vertexCount - 1));
                topSeam.EdgeIndex = edges.Count - 1;
                topCurves[pair.Key].EdgeIndex = edges.Count - 1;
                topCurves[pair.Value].EdgeIndex = edges.Count - 1;
            }
            // Side edges start after the seam edges. nextEdge predicts the index each edge will
            // get, on the basis that every curve adds its bottom edge, its top edge and its start
            // side line in that order.
            int firstSideEdge = edges.Count;
            nextEdge = firstSideEdge;
            bool previousIsKey = false, previousIsSeam = false;
            for (index = 0; index < count; index++)
            {
                ICurve bottomCurve = (ICurve)bottomCurves[index].Clone(), topCurve = (ICurve)topCurves[index].Clone();
                int startBottom, endBottom, startTop, endTop;
                startBottom = endBottom = startTop = endTop = -1;
                // For the first curve, the previous curve is the last one. Its seam status must be
                // read from seamPairs because no earlier iteration has set it; later iterations
                // carry previousIsKey and previousIsSeam over from the one before.
                int previous = index - 1;
                if (index == 0)
                {
                    previousIsKey = seamPairs.ContainsKey(count - 1);
                    bool previousIsValue = seamPairs.ContainsValue(count - 1);
                    previousIsSeam = previousIsKey || previousIsValue;
                    previous = count - 1;
                }
                bool isKey = seamPairs.ContainsKey(index), isValue = seamPairs.ContainsValue(index), isSeam = isKey || isValue, nextIsKey = false, nextIsSeam = false;
                // The last curve sets no next flags here, because its end is taken from curve 0
                // below.
                if (index < count - 1)
                {
                    nextIsKey = seamPairs.ContainsKey(index + 1);
                    bool nextIsValue = seamPairs.ContainsValue(index + 1);
                    nextIsSeam = nextIsKey || nextIsValue;
                }
                if (!isSeam)
                {
                    // When the previous curve is not a seam, new start vertices are made. The
                    // previous curve's bottom and top edges, added with an end index of -1, are
                    // patched to end at them. Curve 0 has nothing to patch; the last curve ends on
                    // curve 0's vertices instead.
                    if (!previousIsSeam)
                    {
                        vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)bottomCurve.StartPoint.Clone()).ToArray());
                        vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)topCurve.StartPoint.Clone()).ToArray());
                        startBottom = vertexCount - 2;
                        startTop = vertexCount - 1;
                        if (index > 0)
                        {
                            edges[bottomCurves[previous].EdgeIndex].EndPointIndex = startBottom;
                            edges[topCurves[previous].EdgeIndex].EndPointIndex = startTop;
                        }
                    }
                    else if (previousIsKey)
                    {
                        startBottom = edges[bottomCurves[previous].EdgeIndex].EndPointIndex;
                        startTop = edges[topCurves[previous].EdgeIndex].EndPointIndex;
                    }
                    else
                    {
                        startBottom = edges[bottomCurves[previous].EdgeIndex].StartPointIndex;
                        startTop = edges[topCurves[previous].EdgeIndex].StartPointIndex;
                    }
                    // Likewise, the end is the start vertex of a following key curve's edge, or
                    // the end vertex of a following value curve's edge.
                    if (nextIsSeam)
                    {
                        if (nextIsKey)
                        {
                            endBottom = edges[bottomCurves[index + 1].EdgeIndex].StartPointIndex;
                            endTop = edges[topCurves[index + 1].EdgeIndex].StartPointIndex;
                        }
                        else
                        {
                            endBottom = edges[bottomCurves[index + 1].EdgeIndex].EndPointIndex;
                            endTop = edges[topCurves[index + 1].EdgeIndex].EndPointIndex;
                        }
                    }
                    // The last curve closes the loop on curve 0's bottom and top start vertices. A
                    // single curve is closed onto its own start.
                    if (index == count - 1)
                    {
                        if (count > 1)
                        {
                            endBottom = edges[bottomCurves[0].EdgeIndex].StartPointIndex;
                            endTop = edges[topCurves[0].EdgeIndex].StartPointIndex;
                        }
                        else
                        {
                            endBottom = startBottom;
                            endTop = startTop;
                        }
                    }
                    // Only sideEnd keeps its predicted value; topEdge and sideStart are replaced
                    // below by the indices the edges actually get. For example, with firstSideEdge
                    // 4, curve 0 takes edges 4, 5 and 6, and nextEdge + 2 gives 9. Curve 1 then
                    // adds 7 and 8 before its start side line at 9.
                    int topEdge = 0, sideStart = 0, sideEnd = 0;
                    nextEdge++;
                    if (!topCurve.IsPoint)
                    {
                        topEdge = nextEdge;
                        nextEdge++;
                    }
                    sideStart = nextEdge;
                    nextEdge++;
                    // For the last curve the closing side is the first curve's start side: edge 2
                    // past the seam edges after a bottom and a top, or 1 when the top is a point.
                    sideEnd = index + 1 == count ? !topCurve.IsPoint ? firstSideEdge + 2 : firstSideEdge + 1 : nextEdge + 2;
                    // The bottom edge may still end at -1 here until the next curve patches it.
                    // Both the input curve and its clone record the new edge index.
                    edges.Add(new Brep.Edge(bottomCurve, startBottom, endBottom));
                    int bottomEdge = edges.Count - 1;
                    bottomOuter[index] = new Brep.OrientedEdge(bottomEdge, true);
                    bottomCurves[index].EdgeIndex = bottomEdge;
                    bottomCurve.EdgeIndex = bottomEdge;
                    // A top curve that is a point gets no top edge or top loop entry, and its side
                    // face becomes a three-edge loop.
                    if (!topCurve.IsPoint)
                    {
                        edges.Add(new Brep.Edge(topCurve, startTop, endTop));
                        topEdge = edges.Count - 1;
                        topOuter.Add(new Brep.OrientedEdge(topEdge, true));
                        topCurves[index].EdgeIndex = topEdge;
                        topCurve.EdgeIndex = topEdge;
                    }
                    bool found = false;
                    // After a seam, the start side line may already exist as the end side of the
                    // curve on the other side of the seam pair, which ends on the same two
                    // vertices. Reusing it gives both side faces one shared edge.
                    if (previousIsSeam)
                    {
                        int fromIndex = startBottom, toIndex = startTop;
                        for (int candidate = firstSideEdge; candidate < edges.Count; candidate++)
                        {
                            if (edges[candidate].StartPointIndex == fromIndex && edges[candidate].EndPointIndex == toIndex)
                            {
                                found = true;
                                sideStart = candidate;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        Line startLine = new Line((devDept.Geometry.Point3D)bottomCurve.StartPoint.Clone(), (devDept.Geometry.Point3D)topCurve.StartPoint.Clone());
                        edges.Add(new Brep.Edge(startLine, startBottom, startTop));
                        sideStart = edges.Count - 1;
                    }
                    found = false;
                    // An end side line is searched for or created only before a seam. Otherwise
                    // the next curve creates it as its start side at the predicted index.
                    if (nextIsSeam)
                    {
                        int fromIndex = endBottom, toIndex = endTop;
                        for (int candidate = firstSideEdge; candidate < edges.Count; candidate++)
                        {
                            if (edges[candidate].StartPointIndex == fromIndex && edges[candidate].EndPointIndex == toIndex)
                            {
                                found = true;
                                sideEnd = candidate;
                                break;
                            }
                        }
                        if (!found)
                        {
                            Line endLine = new Line((devDept.Geometry.Point3D)bottomCurve.EndPoint.Clone(), (devDept.Geometry.Point3D)topCurve.EndPoint.Clone());
                            edges.Add(new Brep.Edge(endLine, fromIndex, toIndex));
                            sideEnd = edges.Count - 1;
                        }
                    }
                    // The side loop runs along the bottom edge, up the end side, back along the
                    // top edge reversed and down the start side reversed.
                    sideLoops[index] = new System.Collections.Generic.List<Brep.OrientedEdge>(4);
                    sideLoops[index].Add(new Brep.OrientedEdge(bottomEdge, true));
                    sideLoops[index].Add(new Brep.OrientedEdge(sideEnd, true));
                    if (!topCurve.IsPoint)
                        sideLoops[index].Add(new Brep.OrientedEdge(topEdge, false));
                    sideLoops[index].Add(new Brep.OrientedEdge(sideStart, false));
                }
                else
                {
                    // Seam curves appear in the cap loops as the shared seam edge: forward for the
                    // key curve, and reversed for the value curve, which runs the opposite way.
                    bottomOuter[index] = new Brep.OrientedEdge(bottomCurves[index].EdgeIndex, isKey);
                    topOuter.Add(new Brep.OrientedEdge(topCurves[index].EdgeIndex, isKey));
                }
                previousIsKey = isKey;
                previousIsSeam = isSeam;
            }
            // Holes have no seams, so each hole is a closed chain whose edge indices follow
            // directly from the order of adding: the bottom edge, then the top edge unless the top
            // is a point, then the start side line.
            nextEdge = edges.Count;
            Brep.OrientedEdge[][] bottomHoleEdges = new Brep.OrientedEdge[bottomHoles.Length][];
            System.Collections.Generic.List<Brep.OrientedEdge>[] topHoleEdges = new System.Collections.Generic.List<Brep.OrientedEdge>[topHoles.Length];
            System.Collections.Generic.List<Brep.OrientedEdge>[][] holeSideLoops = new System.Collections.Generic.List<Brep.OrientedEdge>[bottomHoles.Length][];
            for (hole = 0; hole < bottomHoles.Length; hole++)
            {
                int holeCount = bottomHoles[hole].Length;
                bottomHoleEdges[hole] = new Brep.OrientedEdge[holeCount];
                topHoleEdges[hole] = new System.Collections.Generic.List<Brep.OrientedEdge>(holeCount);
                holeSideLoops[hole] = new System.Collections.Generic.List<Brep.OrientedEdge>[holeCount];
                int firstHoleEdge = nextEdge;
                int firstHoleVertex = vertexCount;
                for (item = 0; item < holeCount; item++)
                {
                    ICurve bottomCurve = (ICurve)bottomHoles[hole][item].Clone(), topCurve = (ICurve)topHoles[hole][item].Clone();
                    vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)bottomCurve.StartPoint.Clone()).ToArray());
                    vertices[vertexCount++] = new Brep.Vertex(((devDept.Geometry.Point3D)topCurve.StartPoint.Clone()).ToArray());
                    int bottomEdge = nextEdge;
                    nextEdge++;
                    int topEdge = 0;
                    if (!topCurve.IsPoint)
                    {
                        topEdge = nextEdge;
                        nextEdge++;
                    }
                    int sideStart = nextEdge;
                    nextEdge++;
                    // As in the outer loop, sideEnd points at the next item's start side line, and
                    // for the last item at the first item's.
                    int sideEnd = item + 1 == holeCount ? !topCurve.IsPoint ? firstHoleEdge + 2 : firstHoleEdge + 1 : nextEdge + 2;
                    bottomHoleEdges[hole][item] = new Brep.OrientedEdge(bottomEdge, true);
                    // Each edge ends on the next item's vertex pair at vertexCount and vertexCount
                    // + 1, and the last item wraps to firstHoleVertex. For example, a hole of 3
                    // items starting at vertex 10 uses bottom vertices 10, 12 and 14, and its last
                    // bottom edge runs from 14 to 10.
                    edges.Add(new Brep.Edge(bottomCurve, vertexCount - 2, item == holeCount - 1 ? firstHoleVertex : vertexCount));
                    if (!topCurve.IsPoint)
                    {
                        topHoleEdges[hole].Add(new Brep.OrientedEdge(topEdge, true));
                        edges.Add(new Brep.Edge(topCurve, vertexCount - 1, item == holeCount - 1 ? firstHoleVertex + 1 : vertexCount + 1));
                    }
                    Line sideLine = new Line((devDept.Geometry.Point3D)bottomCurve.StartPoint.Clone(), (devDept.Geometry.Point3D)topCurve.StartPoint.Clone());
                    edges.Add(new Brep.Edge(sideLine, vertexCount - 2, vertexCount - 1));
                    holeSideLoops[hole][item] = new System.Collections.Generic.List<Brep.OrientedEdge>(4);
                    holeSideLoops[hole][item].Add(new Brep.OrientedEdge(bottomEdge, true));
                    holeSideLoops[hole][item].Add(new Brep.OrientedEdge(sideEnd, true));
                    if (!topCurve.IsPoint)
                        holeSideLoops[hole][item].Add(new Brep.OrientedEdge(topEdge, false));
                    holeSideLoops[hole][item].Add(new Brep.OrientedEdge(sideStart, false));
                }
            }
            // Side faces are built from the input curves rather than the clones stored in the
            // edges. Promote's result replaces the ruled surface when it is not null. surfaceIndex
            // counts the faces, so each Index matches its face's position: outer sides first, then
            // holes.
            faces = new System.Collections.Generic.List<Brep.Face>(sideCount + 2);
            int surfaceIndex = 0;
            for (int side = 0; side < bottomCurves.Length; side++)
            {
                bool sideIsKey = seamPairs.ContainsKey(side);
                bool sideIsValue = seamPairs.ContainsValue(side);
                if (!(sideIsKey || sideIsValue))
                {
                    Surface ruled = Surface.Ruled(bottomCurves[side], topCurves[side]);
                    Surface promoted = ruled.Promote();
                    if (promoted != null)
                        ruled = promoted;
                    devDept.Geometry.AnalyticSurf sideSurface = ruled.GetBaseSurface();
                    sideSurface.Index = surfaceIndex;
                    surfaceIndex++;
                    Brep.Face sideFace = new Brep.Face(sideSurface, new Brep.Loop(sideLoops[side].ToArray()), true);
                    faces.Add(sideFace);
                }
            }
            for (hole = 0; hole < bottomHoles.Length; hole++)
            {
                for (item = 0; item < bottomHoles[hole].Length; item++)
                {
                    Surface ruled = Surface.Ruled(bottomHoles[hole][item], topHoles[hole][item]);
                    Surface promoted = ruled.Promote();
                    if (promoted != null)
                        ruled = promoted;
                    devDept.Geometry.AnalyticSurf sideSurface = ruled.GetBaseSurface();
                    sideSurface.Index = surfaceIndex;
                    surfaceIndex++;
                    faces.Add(new Brep.Face(sideSurface, new Brep.Loop(holeSideLoops[hole][item].ToArray()), true));
                }
            }
            // Loop 0 of each cap is the outer boundary and loop k + 1 is hole k. Bottom loops are
            // built with a false second argument, while top loops use the single-argument
            // constructor.
            bottomLoops = new Brep.Loop[bottomHoles.Length + 1];
            topLoops = new Brep.Loop[bottomHoles.Length + 1];
            for (index = 0; index < bottomHoles.Length + 1; index++)
            {
                bottomLoops[index] = index == 0 ? new Brep.Loop(bottomOuter, false) : new Brep.Loop(bottomHoleEdges[index - 1], false);
                topLoops[index] = index == 0 ? new Brep.Loop(topOuter.ToArray()) : new Brep.Loop(topHoleEdges[index - 1].ToArray());
            }
        }
        /// <summary>
        /// Passes the curves as a list to the overload, with fixed arguments 3, true, true and
        /// true.
        /// </summary>
        public static Brep Loft(params ICurve[] curveList)
        {
            return Loft((System.Collections.Generic.IList<ICurve>)curveList, 3, true, true, true);
        }
    }
}
