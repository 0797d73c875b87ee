/*
 * Provides geometry and view helpers: it chains curves whose end points lie within a gap into
 * composite curves, and sorts closed contours into outer boundaries and holes to build regions. It
 * also runs frustum and screen-polygon hit tests on triangles and quads, draws screen-sized
 * direction arrows and grids, makes unused block and layer names, and builds cylinder and cone
 * meshes. GetConnectedCurves feeds ChainCurves, which clones through CloneCurves, attaches
 * neighbours found by FindNearestCurve and may reverse them. DetectRegionsFromContours runs
 * FindLoopIndices, which projects each contour's vertices and passes them to FindLoopsInternal and
 * ContainsLoop. Several methods write Vertices back onto the caller's entities, and the name
 * generators advance the counters PendingCount and ActiveCount.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System;
using System.Collections.Generic;

namespace devDept.Geometry
{ 
    public partial class UtilityEx : Utility
    {
        #region connected curves
        /// <summary>
        /// Distance between two line using project vector.
        /// </summary>
        /// <param name="t1">line 1.</param>
        /// <param name="t2">line 2.</param>
        /// <param name="projectPlane">project plane.</param>
        /// <returns> distance of intersection point and an end point of the shorter line, or -1 if there is no intersection.</returns>
        internal static double MeasureGapBetweenLines(Line t1, Line t2, Plane projectPlane)
        {
            // pt1, the end of t1, is the corner from which both directions are measured; t2's
            // start point is never read.
            Point2D pt1 = projectPlane.Project(t1.EndPoint);
            Point2D pt2 = projectPlane.Project(t1.StartPoint);
            Point2D pt3 = projectPlane.Project(t2.EndPoint);

            Vector2D vec1 = new Vector2D(pt1, pt3);
            Vector2D vec2 = new Vector2D(pt1, pt2);

            // Each term has length |vec1|·|vec2|, so their sum points along the bisector of the
            // angle between vec1 and vec2. Example: vec1 = (2,0), vec2 = (0,1) gives 1·(2,0) +
            // 2·(0,1) = (2,2), the 45° line.
            Vector2D project_vector = (vec2.Length * vec1) + (vec1.Length * vec2);
            // The 0.01 factor only shortens the segment; the direction from pt1 stays the
            // bisector.
            Segment2D project_seg = new Segment2D(pt1, pt1 + project_vector * 0.01);

            // A perpendicular is placed at the far end of one direction, and the result is how far
            // from that end the bisector meets it. With pt1 = (0,0), pt3 = (2,0), pt2 = (0,1) and
            // t1 longer, the perpendicular through pt3 is x = 2. The bisector y = x meets it at
            // (2,2), so the result is 2.
            if (t1.Length() > t2.Length())
            {
                // (vec1.Y, -vec1.X) is vec1 turned by a right angle, so this segment is
                // perpendicular to vec1 through pt3.
                Vector2D offset = new Vector2D(vec1.Y, -vec1.X);
                Segment2D intersection = new Segment2D(pt3, pt3 + offset);

                Point2D pt;
                if(!Segment2D.IntersectionLine(project_seg, intersection, out pt))
                {
                    // -1 signals that Segment2D.IntersectionLine found no meeting point, for
                    // instance when the two directions are parallel.
                    return -1.0;
                }
                return pt.DistanceTo(pt3);
            }
            else
            {
                // Same construction on the other side: (-vec2.Y, vec2.X) is perpendicular to vec2
                // and is placed at pt2, the start of t1.
                Vector2D offset = new Vector2D(-vec2.Y, vec2.X);
                Segment2D intersection = new Segment2D(pt2, pt2 + offset);
                Point2D pt;
                if (!Segment2D.IntersectionLine(project_seg, intersection, out pt))
                {
                    return -1.0;
                }
                return pt.DistanceTo(pt2);
            }
        }

        /// <summary>
        /// Gets curves combining if their EndPoint/Startpoint differ per gap.
        /// </summary>
        /// <param name="unsorted">A CurveList to sort.</param>
        /// <param name="gap">Gap deviation.</param>
        /// <returns>Sorted IEnitity Collection.</returns>
        public static ICurve[] GetConnectedCurves(IList<ICurve> unsorted, double gap)
        {
            // ChainCurves works here on clones of the input (processOutsideIndividualCurves is
            // false), and trim is false.
            var curves = new List<ICurve>();

            foreach (var list in ChainCurves(unsorted, gap, false, false))
            {
                // A chain of one curve is returned as that curve itself, not wrapped in a
                // composite.
                if (list.Count == 1)
                    curves.Add(list[0]);
                else
                {
                    var flatList = new List<ICurve>();

                    // Composite curves inside a chain are flattened one level, so each chain
                    // becomes one CompositeCurve over their sub-curves instead of nesting
                    // composites.
                    foreach (ICurve curve in list)
                    {
                        if (curve is CompositeCurve)
                            flatList.AddRange(((CompositeCurve)curve).CurveList);
                        else
                            flatList.Add(curve);
                    }

                    curves.Add(new CompositeCurve(flatList));
                }
            }

            // One entry per chain, in the order ChainCurves produced them.
            return curves.ToArray();
        } 
        #endregion

        /// <summary>
        /// Create regions using list of contours.
        /// </summary>
        /// <param name="contours">List of contours.</param>
        /// <param name="deviation">Curve deviation.</param>
        /// <param name="plane">Specified plane.</param>
        /// <param name="keepVertices">Allow to use existing vertices for the region boundary if for example there are closed composite curves.</param>
        /// <returns>The regions.</returns>
        public static Region[] DetectRegionsFromContours(IList<ICurve> contours,double deviation, Plane plane = null, bool keepVertices = false)
        {
            int i, j;
            var loop = new List<Region>(contours.Count);

            int[] outerCurveIndex;
            int[][] innerCurveIndex;
            // FindLoopIndices may rebuild or regenerate the contours' Vertices as a side effect.
            // For each region it reports the index of the outer contour and the indices of the
            // holes directly inside it.
            FindLoopIndices(contours, out outerCurveIndex, out innerCurveIndex, deviation, plane);

            for (i = 0; i < outerCurveIndex.Length; i++)
            {
                // i is the region index
                // j is the boundary index

                // Create array of curves
                var curves = new List<ICurve>(innerCurveIndex[i].Length + 1);
                // The outer boundary is always first in the curve list, followed by its holes in
                // the order FindLoopsInternal found them.
                curves.Add(contours[outerCurveIndex[i]]);
                for (j = 0; j < innerCurveIndex[i].Length; j++)
                {
                    curves.Add(contours[innerCurveIndex[i][j]]);
                }

                if (plane != null)
                    loop.Add(new Region(curves, plane, true, keepVertices));
                else
                    loop.Add(new Region(curves, null, true, keepVertices));
            }
            // There is one region per contour that lies inside an even number of other contours;
            // contours at odd depth appear only as holes.
            return loop.ToArray();
        }

        /// <summary>
        /// Turns every curve into a polyline projected onto ProjectionPlane, or XY when that is
        /// null, and hands the polylines to FindLoopsInternal. Every list entry is cast to Entity,
        /// so each curve must also be an Entity.
        /// </summary>
        internal static void FindLoopIndices(IList<ICurve> entityList, out int[] outerCurveIndex, out int[][] innerCurveIndex, double deviation, Plane ProjectionPlane)
        {
            int i;
            var curvesVertices = new Point2D[entityList.Count][];
            for (i = 0; i < entityList.Count; i++)
            {
                Entity ent = (Entity)entityList[i];

                bool needsRegen = true;
                // A composite's polyline is assembled from its sub-curves' existing vertices. The
                // last vertex of every sub-curve except the final one is dropped because it
                // repeats the next sub-curve's first. Example: two lines with two vertices each
                // give 1 + 2 = 3 points.
                if (ent is CompositeCurve)
                {
                    CompositeCurve cc = (CompositeCurve)ent;

                    List<Point3D> compositeCurveVertices = new List<Point3D>(cc.CurveList.Count);

                    int csCount = cc.CurveList.Count;
                    for (int cs = 0; cs < csCount; cs++)
                    {
                        Entity ccEnt = (Entity)cc.CurveList[cs];

                        if (ccEnt.Vertices != null)
                        {
                            needsRegen = false;
                            for (int k = 0; k < (cs < csCount - 1 ? ccEnt.Vertices.Length - 1 : ccEnt.Vertices.Length); k++)
                                compositeCurveVertices.Add(ccEnt.Vertices[k]);
                        }
                        else
                        {
                            // One sub-curve without vertices stops the assembly, and the whole
                            // composite is then regenerated with the given deviation.
                            needsRegen = true;
                            break;
                        }
                    }

                    // This overwrites the composite's own Vertices, so the caller's curve is
                    // changed by the call.
                    ent.Vertices = compositeCurveVertices.ToArray();
                }
                else if (ent.Vertices != null)
                    needsRegen = false;

                // Curves that still have no vertices are tessellated with Regen(deviation) so that
                // ent.Vertices can be read below.
                if (needsRegen)
                    ent.Regen(deviation);

                curvesVertices[i] = new Point2D[ent.Vertices.Length];
                for (int j = 0; j < ent.Vertices.Length; j++)
                {
                    if (ProjectionPlane == null)
                        curvesVertices[i][j] = Plane.XY.Project(ent.Vertices[j]);
                    else
                        curvesVertices[i][j] = ProjectionPlane.Project(ent.Vertices[j]);
                }
            }

            FindLoopsInternal(curvesVertices, out Point2D[][] internalPointsList, out Point2D[][][] externalPointsList, out outerCurveIndex, out innerCurveIndex);
        }

        /// <summary>
        /// Greedy chaining starts from the first curve and, on each pass, finds the nearest free
        /// curve at either end of the current chain and attaches it, reversed if needed so the
        /// pieces run head to tail. When nothing is close enough, the chain is stored and a new one
        /// starts from the next free curve. At least one curve is expected, since curveList[0] is
        /// read without a check.
        /// </summary>
        internal static List<List<ICurve>> ChainCurves(IList<ICurve> unsorted, double gap, bool trim, bool processOutsideIndividualCurves)
        {
            var outputList = new List<List<ICurve>>();

            List<ICurve> curveList;
            // With processOutsideIndividualCurves the given curves are chained, and possibly
            // reversed, directly. Otherwise CloneCurves copies are used and the caller's curves
            // keep their order and direction.
            if (processOutsideIndividualCurves) curveList = new List<ICurve>(unsorted);
            else  curveList = new List<ICurve>(CloneCurves(unsorted, trim));

            // All distances are compared squared, so the tolerance is squared too. A gap whose
            // square overflows to infinity, such as 1e200, is capped at double.MaxValue.
            double maxGap = gap * gap;
            if (double.IsInfinity(maxGap))
                maxGap = double.MaxValue;

            var list = new List<ICurve>();
            list.Add(curveList[0]);
            curveList.RemoveAt(0);

            // The chain's end points and tangents are cached, and only the side that grows is
            // updated.
            Point3D startPt = list[0].StartPoint;
            Point3D endPt = list[0].EndPoint;
            Vector3D startTangent = list[0].StartTangent;
            Vector3D endTangent = list[0].EndTangent;
            bool isLine = IsLine(list[0]);

            while (curveList.Count > 0)
            {
                // Nearest free curve to the chain's start. Its end must meet the chain's start, so
                // reverseStart is set when its start lies nearer.
                int startIndex = FindNearestCurve(startPt, curveList, true, out double startGap, out bool reverseStart);
                // This is the tangent compared with the chain's start tangent; it is negated when
                // the candidate would be reversed.
                Vector3D startNextTangent = curveList[startIndex].StartTangent;
                if (reverseStart)
                {
                    startNextTangent = curveList[startIndex].StartTangent;
                    startNextTangent.Negate();
                }
                bool startIsLine = IsLine(curveList[startIndex]);

                // Same search at the chain's end, where the candidate's start must meet the chain;
                // reverseEnd is set when the candidate's end lies nearer.
                int endIndex = FindNearestCurve(endPt, curveList, false, out double endGap, out bool reverseEnd);
                Vector3D endNextTangent = curveList[endIndex].StartTangent;
                if (reverseEnd)
                {
                    endNextTangent = curveList[endIndex].StartTangent;
                    endNextTangent.Negate();
                }
                bool endIsLine = IsLine(curveList[endIndex]);

                bool join = false;
                // Squared distance from the chain's first start point to its last end point. The
                // chain counts as closed when this gap is within tolerance and smaller than both
                // candidate gaps, and a closed chain takes no more curves.
                double closingGap = Point3D.DistanceSquared(list[0].StartPoint, list[list.Count - 1].EndPoint);
                bool isClosed = closingGap < maxGap && closingGap < startGap && closingGap < endGap;

                // A join needs a candidate within tolerance. Lines are kept apart only when the
                // chain's last piece and both candidates are lines and both tangent pairs are
                // opposite; any other curve joins on distance alone.
                if (Math.Min(startGap, endGap) < maxGap && !isClosed)
                {
                    if (!isLine || !startIsLine || !endIsLine)
                        join = true;
                    else if (!Vector3D.AreOpposite(startTangent, startNextTangent) || !Vector3D.AreOpposite(endTangent, endNextTangent))
                        join = true;
                }

                if (join)
                {
                    // The side with the smaller gap wins; on a tie the candidate is added at the
                    // end.
                    if (startGap < endGap)
                    {
                        // ReverseCurve flips the candidate itself, with trim passed through,
                        // before it joins, so the chain stays head to tail.
                        if (reverseStart)
                            ReverseCurve(curveList[startIndex], trim);

                        list.Insert(0, curveList[startIndex]);
                        curveList.RemoveAt(startIndex);
                        startPt = list[0].StartPoint;
                        startTangent = list[0].StartTangent;
                        // isLine tracks only the curve attached last, whichever end it went to.
                        isLine = startIsLine;
                    }
                    else
                    {
                        if (reverseEnd)
                            ReverseCurve(curveList[endIndex], trim);

                        list.Add(curveList[endIndex]);
                        curveList.RemoveAt(endIndex);
                        endPt = list[list.Count - 1].EndPoint;
                        endTangent = list[list.Count - 1].EndTangent;
                        isLine = endIsLine;
                    }
                }
                else
                {
                    // No join: the finished chain is stored, and a new one is seeded with the next
                    // free curve in list order.
                    outputList.Add(list);

                    if (unsorted.Count <= 0)
                        break;

                    list = new List<ICurve> { curveList[0] };
                    curveList.RemoveAt(0);

                    startPt = list[0].StartPoint;
                    endPt = list[0].EndPoint;
                    startTangent = list[0].StartTangent;
                    endTangent = list[0].EndTangent;
                    isLine = IsLine(list[0]);
                }
            }
            
            // The chain still being built when the free curves run out is added here.
            if(list.Count > 0)
                outputList.Add(list);
          
            return outputList;
        }

        /// <summary>
        /// A LinearPath is kept as one piece and any other curve is split into its individual
        /// curves. The pieces are cloned and then merged by SmartAdd.
        /// </summary>
        internal static ICurve JoinCurves(ICurve curve, bool trim)
        {
            return SmartAdd(CloneCurves(curve is LinearPath ? new ICurve[] { curve } : curve.GetIndividualCurves(), trim), false);
        }

        /// <summary>
        /// Returns clones in input order, one per entry; each entry must be an Entity. Each clone
        /// is given the original's EntityData object.
        /// </summary>
        internal static ICurve[] CloneCurves(IList<ICurve> ent, bool trim)
        {
            int i;
            ICurve[] outputList = new ICurve[ent.Count];

            for (i = 0; i < ent.Count; i++)
            {
                Entity origin = (Entity)ent[i];
                Entity clone = (Entity)origin.Clone();
                clone.EntityData = origin.EntityData;
                outputList[i] = (ICurve)clone;

                // With trim, the clone gets a new Vertices array filled from the original's, so
                // replacing entries in the clone's array leaves the original's array as it was.
                if (trim && origin.Vertices != null)
                {
                    clone.Vertices = new Point3D[origin.Vertices.Length];
                    for (int j = 0; j < clone.Vertices.Length; j++)
                    {
                        clone.Vertices[j] = origin.Vertices[j];
                    }
                }
            }
            return outputList;
        }

        /// <summary>
        /// Linear scan that measures the squared distance from point to both ends of every free
        /// curve; on equal gaps the earlier index is kept. An empty list gives -1 with minGap left
        /// at double.MaxValue.
        /// </summary>
        static int FindNearestCurve(Point3D point, IList<ICurve> curveList, bool isPrevStart, out double minGap, out bool needReverse)
        {
            needReverse = false;
            minGap = double.MaxValue;
            int index = -1;

            for (int i = 0; i < curveList.Count; i++)
            {
                ICurve curve = curveList[i];
                double dist1 = Point3D.DistanceSquared(point, curve.StartPoint);
                double dist2 = Point3D.DistanceSquared(point, curve.EndPoint);

                double tempGap = Math.Min(dist1, dist2);
                if (tempGap < minGap)
                {
                    minGap = tempGap;
                    index = i;
                    needReverse = false;
                    // isPrevStart means the candidate goes before the chain's start, so its end
                    // should touch point, and it is reversed when its start is nearer. On the end
                    // side it is the other way round. Example: at the end with dist1 = 4 and dist2
                    // = 1, the candidate's end touches, so needReverse is true.
                    if (isPrevStart)
                    {
                        if (dist1 < dist2)
                        {
                            needReverse = true;
                        }
                    }
                    else
                    {
                        if (dist1 > dist2)
                        {
                            needReverse = true;
                        }
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Gets the next minimum gap curve.
        /// </summary>
        /// <param name="endPoint">end Point.</param>
        /// <param name="current">Curve.</param>
        /// <param name="minGap">Min gap.</param>
        /// <param name="needReverse">If need reverse.</param>
        /// <param name="isPrevStart">If start the point.</param>
        /// <returns>No tag value.</returns>
        public static int GetNextCurve(Point3D endPoint, ICurve current, bool isPrevStart, out double minGap, out bool needReverse)
        {
            // Single-curve form of FindNearestCurve: minGap gets the squared distance to the
            // nearer end of current, and needReverse follows the same start/end rule. The return
            // value is always 0.
            needReverse = false;
            minGap = double.MaxValue;

            double dist1 = Point3D.DistanceSquared(endPoint, current.StartPoint);
            double dist2 = Point3D.DistanceSquared(endPoint, current.EndPoint);

            double tempGap = Math.Min(dist1, dist2);
            // Since minGap starts at double.MaxValue, this test passes for any finite gap below
            // it.
            if (tempGap < minGap)
            {
                minGap = tempGap;
                if (isPrevStart)
                {
                    if (dist1 < dist2)
                    {
                        needReverse = true;
                    }
                }
                else
                {
                    if (dist1 > dist2)
                    {
                        needReverse = true;
                    }
                }
            }

            return 0;
        }
        #region draw 

        /// <summary>
        /// Draws an arrow on the current view plane at the specified point and direction.
        /// </summary>
        /// <param name="data">Describes information about the passed parameters of a Draw method override in a class derived from Entity.</param>
        /// <param name="curveDirection">Arrow direction.</param>
        public static void DrawArrowOnView(DrawDirectionParams data, Vector3D curveDirection, Point3D point)
        {
            // With an entity transformation, the direction is mapped by the transformation for
            // normals and renormalized, and the anchor point is mapped by the full transformation.
            if (data.Transformation != null)
            {
                var newDirNormalized = data.Transformation * curveDirection;
                newDirNormalized.Normalize();
                var transformForNormals = data.Transformation.GetTransformationForNormals();
                curveDirection = transformForNormals * curveDirection;
                curveDirection.Normalize();
                point = data.Transformation * point;
            }

            var viewNormal = data.ViewNormal;
            // The arrow lies in the plane spanned by the curve direction and a normal
            // perpendicular to both it and the view normal.
            var curveNormal = Vector3D.Cross(curveDirection, viewNormal);
            // When the direction is parallel to the view normal the cross product vanishes, so a
            // substitute is made by swapping the largest and smallest components of the direction.
            // Example: (0,0,1) has its max at index 2 and min at index 0, giving (1,0,0), and
            // (0,0,1)×(1,0,0) = (0,1,0).
            if (curveNormal.Length < 1e-9)
            {
                int max = 0, min = 0;
                var tmp = curveDirection.ToArray();
                for (int i = 1; i < 3; ++i)
                {
                    if (tmp[i] > tmp[max])
                        max = i;
                    if (tmp[i] < tmp[min])
                        min = i;
                }
                double swap = tmp[min];
                tmp[min] = tmp[max];
                tmp[max] = swap;
                viewNormal = new Vector3D(tmp);
                viewNormal.Normalize();
                curveNormal = Vector3D.Cross(curveDirection, viewNormal);
            }
          
            if (!curveDirection.IsZero && !curveNormal.IsZero)
            {
                var curvePlane = new Plane(point, curveDirection, curveNormal);
                var transfrom = new Transformation();
                // The rotation carries the XY plane onto the arrow plane, which places the
                // ArrowPoints, laid out in XY, at point and along the curve direction.
                transfrom.Rotation(Plane.XY, curvePlane);
                Point3D[] offset2D = new Point3D[3], offset3D = new Point3D[3], beforeTransform = new Point3D[3];
                for (int i = 0; i < 3; i++)
                {
                    beforeTransform[i] = transfrom * DrawDirectionParams.ArrowPoints[i];
                }
                // Point 1 is the middle vertex of the three-point strip and stays at its 3D
                // position; only the two outer points are resized below.
                offset3D[1] = beforeTransform[1];

                // In perspective the outer points are pulled to a distance delta from the middle
                // point. delta is one hundredth of the distance from point to where screen pixel
                // (0,0) hits the camera-parallel plane through point, so it scales with the area
                // visible at that depth.
                if (data.Viewport.Camera.ProjectionMode == projectionType.Perspective)
                {
                    data.Viewport.Camera.GetFrame(out Point3D eye, out Vector3D xAxis, out Vector3D yAxis, out _);
                    var vector = new Plane(point, xAxis, yAxis);
                    data.Viewport.Camera.ScreenToPlaneInternal(new System.Drawing.Point(0, 0), vector.Equation, data.Height, data.ViewFrame, out Point3D tempPt);
                    double delta = Vector3D.Subtract(tempPt, point).Length / 100;
                    Vector3D vec31 = Vector3D.Subtract(beforeTransform[0], beforeTransform[1]);
                    vec31.Normalize();
                    beforeTransform[0] = beforeTransform[1] + delta * vec31;
                    Vector3D vec32 = Vector3D.Subtract(beforeTransform[2], beforeTransform[1]);
                    vec32.Normalize();
                    beforeTransform[2] = beforeTransform[1] + delta * vec32;
                }


                // The strokes are sized on screen: each outer point is set 16 pixels from the
                // middle point along its projected direction, so the arrow keeps the same size at
                // any zoom.
                offset2D = data.Viewport.Camera.WorldToScreen(beforeTransform, data.ViewFrame);
                Vector3D vec21 = Vector3D.Subtract(offset2D[1], offset2D[0]);
                Vector3D vec22 = Vector3D.Subtract(offset2D[2], offset2D[1]);
                vec21.Normalize();
                vec22.Normalize();

                vec21 *= 16;
                vec22 *= 16;

                offset2D[0] = offset2D[1] - vec21;
                offset2D[2] = offset2D[1] + vec22;

                // Screen y is flipped with data.Height minus y, and the two outer points are cast
                // back onto the arrow plane.
                bool if_success_2 = data.Viewport.Camera.ScreenToPlaneInternal(new System.Drawing.Point((int)offset2D[0].X, data.Height - (int)offset2D[0].Y), curvePlane.Equation, data.Height, data.ViewFrame, out offset3D[0]);
                bool if_success_3 = data.Viewport.Camera.ScreenToPlaneInternal(new System.Drawing.Point((int)offset2D[2].X, data.Height - (int)offset2D[2].Y), curvePlane.Equation, data.Height, data.ViewFrame, out offset3D[2]);
                // If either point misses the arrow plane, both are cast instead onto the plane
                // through point that faces the camera's view normal.
                if (!if_success_2 || !if_success_3)
                {
                    var viewPlane = new Plane(point, data.Viewport.Camera.ViewNormal);
                    data.Viewport.Camera.ScreenToPlaneInternal(new System.Drawing.Point((int)offset2D[0].X, data.Height - (int)offset2D[0].Y), viewPlane.Equation, data.Height, data.ViewFrame, out offset3D[0]);
                    if_success_3 = data.Viewport.Camera.ScreenToPlaneInternal(new System.Drawing.Point((int)offset2D[2].X, data.Height - (int)offset2D[2].Y), viewPlane.Equation, data.Height, data.ViewFrame, out offset3D[2]);
                }
                // When the workspace has a current transformation, its inverse is applied to all
                // three points before drawing.
                if (data.Viewport.ParentWorkspace.CurrentTransformation != null)
                {
                    for (int i = 0; i < offset3D.Length; i++)
                    {
                        offset3D[i] = data.Viewport.ParentWorkspace.GetInverseCurrentTransformation() * offset3D[i];
                    }
                }
                // Drawn as a two-segment strip: outer point, middle point, outer point.
                data.RenderContext.DrawLineStrip(offset3D, 0, 3);
            }
        }
        #endregion

        /// <summary>
        /// Tessellates with tolerance any loop that has no vertices, which changes those entities,
        /// then picks the outer loop from their vertex lists. Each loop must be an Entity.
        /// </summary>
        public static int GetOuterIndex(IList<ICurve> loops, double tolerance)
        {
            for (int i = 0; i < loops.Count; i++)
            {
                Entity entity = (Entity)loops[i];
                if (entity.Vertices == null)
                    entity.Regen(tolerance);
            }

            IList<IList<Point3D>> points = new List<IList<Point3D>>(loops.Count);
            for(int i = 0; i < loops.Count; i++)
                points.Add(((Entity)loops[i]).Vertices);

            return GetOuterIndexInternal(points); 
        }

        /// <summary>
        /// The loop whose bounding box has the longest diagonal: the outer loop encloses all the
        /// others.
        /// </summary>
        private static int GetOuterIndexInternal(IList<IList<Point3D>> loops)
        {
            // An empty list gives -1. The comparison is strict, so on equal diagonals the first
            // loop wins. Example: diagonals 5 and 3 give index 0.
            int outer = -1;
            double maxDiagonal = -1;
            for (int i = 0; i < loops.Count; i++)
            {
                Utility.ComputeBoundingBox(loops[i], out Point3D min, out Point3D max);
                double diagonal = min.DistanceTo(max);
                if (diagonal > maxDiagonal)
                {
                    maxDiagonal = diagonal;
                    outer = i;
                }
            }
            return outer;
        }

        /// <summary>
        /// Sorts closed 2D loops into outer loops and their holes by nesting: a loop inside an even
        /// number of others is an outer loop, a loop inside an odd number is a hole of the
        /// innermost outer loop holding it. The points of each outer loop and of its holes are
        /// given back too.
        /// </summary>
        private static void FindLoopsInternal(Point2D[][] loops, out Point2D[][] outerPoints, out Point2D[][][] innerPoints, out int[] outerIndex, out int[][] innerIndex)
        {
            // Every loop is tested against every other using only its first point, so a loop that
            // crosses another is classified by where that first point falls.
            int n = loops.Length;
            int[] depth = new int[n];
            int[] parent = new int[n];
            for (int i = 0; i < n; i++)
            {
                parent[i] = -1;
                for (int j = 0; j < n; j++)
                {
                    // A loop with no points is never counted as inside anything, so it has depth 0
                    // and comes out as an outer loop without holes.
                    if (i == j || loops[i].Length == 0 || !Utility.PointInPolygon(loops[i][0], loops[j]))
                        continue;
                    // depth counts containers. parent moves to j whenever j lies inside the
                    // current parent, so it ends as the innermost container. Example: if A
                    // contains B and B contains C, then for C the depth is 2 and parent ends as B
                    // whichever of A or B is met first.
                    depth[i]++;
                    // The innermost container is the one inside the most others.
                    if (parent[i] < 0 || ContainsLoop(loops[parent[i]], loops[j]))
                        parent[i] = j;
                }
            }

            // Even depth (0, 2, …) marks an outer boundary: in the example A and C are outer and B
            // is a hole.
            List<int> outers = new List<int>();
            for (int i = 0; i < n; i++)
                if (depth[i] % 2 == 0)
                    outers.Add(i);

            outerIndex = outers.ToArray();
            innerIndex = new int[outerIndex.Length][];
            outerPoints = new Point2D[outerIndex.Length][];
            innerPoints = new Point2D[outerIndex.Length][][];
            for (int k = 0; k < outerIndex.Length; k++)
            {
                List<int> holes = new List<int>();
                // A hole is assigned only to the outer loop that is its innermost container; in
                // the example A gets hole B and C gets none.
                for (int i = 0; i < n; i++)
                    if (depth[i] % 2 == 1 && parent[i] == outerIndex[k])
                        holes.Add(i);

                innerIndex[k] = holes.ToArray();
                outerPoints[k] = loops[outerIndex[k]];
                innerPoints[k] = new Point2D[holes.Count][];
                for (int h = 0; h < holes.Count; h++)
                    innerPoints[k][h] = loops[holes[h]];
            }
        }

        /// <summary>
        /// Tests only the first point of loop against container; an empty loop is never contained.
        /// </summary>
        private static bool ContainsLoop(Point2D[] container, Point2D[] loop)
        {
            return loop.Length > 0 && Utility.PointInPolygon(loop[0], container);
        }

        #region draw check
        /// <summary>
        /// Verify if at least one of points is inside or crossing frustum of camera.
        /// </summary>
        /// <param name="myParams">Describes information about the passed parameters.</param>
        /// <param name="vertices">quad vertices.</param>
        /// <returns>true if at least one of points is inside or crossing frustum , false if all points are outside frustum.</returns>
        public static bool InsideOrCrossingFrustumQuad(FrustumParams myParams, IList<Point3D> vertices)
        {
            // Only the first four vertices are read, and each is transformed first when a
            // transformation is set.
            if (myParams.Transformation == null)
            {
                if (InsideOrCrossingFrustumQuad(vertices[0], vertices[1], vertices[2], vertices[3], myParams.Frustum)) return true;
            }
            else
            {         
                if (InsideOrCrossingFrustumQuad(myParams.Transformation * vertices[0], myParams.Transformation * vertices[1], myParams.Transformation * vertices[2], myParams.Transformation * vertices[3], myParams.Frustum)) return true;
            }

            return false;
        }


        /// <summary>
        /// Tells whether a triangle is inside the frustum or crosses it: what is left of the
        /// triangle after clipping it by every frustum plane (normals pointing inward) is not empty.
        /// </summary>
        internal static bool InsideOrCrossingFrustum(Point3D p1, Point3D p2, Point3D p3, Plane[] frustum)
        {
            return ClipByFrustum(new List<Point3D> { p1, p2, p3 }, frustum);
        }

        internal static bool InsideOrCrossingFrustumQuad(Point3D p1, Point3D p2, Point3D p3, Point3D p4, Plane[] frustum)
        {
            return ClipByFrustum(new List<Point3D> { p1, p2, p3, p4 }, frustum);
        }

        /// <summary>
        /// Clips the polygon by each plane in turn and keeps the part where DistanceTo is
        /// non-negative. The result is true when something survives every plane, and a point lying
        /// exactly on a plane counts as inside.
        /// </summary>
        private static bool ClipByFrustum(List<Point3D> polygon, Plane[] frustum)
        {
            foreach (Plane plane in frustum)
            {
                List<Point3D> clipped = new List<Point3D>(polygon.Count + 1);
                for (int i = 0; i < polygon.Count; i++)
                {
                    // Each edge a→b adds a when a is inside, and adds the crossing point when a
                    // and b lie on opposite sides.
                    Point3D a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                    double da = plane.DistanceTo(a), db = plane.DistanceTo(b);
                    if (da >= 0)
                        clipped.Add(a);
                    if ((da >= 0) != (db >= 0))
                    {
                        // t is where the signed distance reaches zero along the edge. Example: da
                        // = 2 and db = -2 give t = 0.5, the midpoint.
                        double t = da / (da - db);
                        clipped.Add(new Point3D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y), a.Z + t * (b.Z - a.Z)));
                    }
                }
                // Nothing left on the inner side of this plane means the polygon lies wholly
                // outside, so the remaining planes are not tried.
                if (clipped.Count == 0)
                    return false;
                polygon = clipped;
            }
            return true;
        }

        /// <summary>
        /// Verify if at least one of points is inside or crossing frustum of camera.
        /// </summary>
        /// <param name="myParams">Describes information about the passed parameters.</param>
        /// <param name="vertices">mesh vertices.</param>
        /// <param name="triangles">triangles vertices.</param>
        /// <returns>true if at least one of points is inside or crossing frustum , false if all points are outside frustum.</returns>
        public static bool InsideOrCrossingFrustum(FrustumParams myParams, IList<Point3D> vertices, IList<IndexTriangle> triangles)
        {
            // Triangles index into vertices through V1, V2 and V3, and the method returns at the
            // first triangle that passes.
            if (myParams.Transformation == null)
            {
                foreach (IndexTriangle itri in triangles)
                {
                    if (InsideOrCrossingFrustum(vertices[itri.V1], vertices[itri.V2], vertices[itri.V3], myParams.Frustum))
                        return true;
                }
            }
            else
            {
                foreach (IndexTriangle itri in triangles)
                {
                    if (InsideOrCrossingFrustum(myParams.Transformation * vertices[itri.V1], myParams.Transformation * vertices[itri.V2], myParams.Transformation * vertices[itri.V3], myParams.Frustum))
                        return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Each triangle is checked against the screen polygon. The optional transformation is
        /// applied to the triangle's vertices as it is tested, so a vertex shared by several
        /// triangles is transformed once per triangle.
        /// </summary>
        internal static bool AnyTriangleInsideScreenPolygon(Point3D[] vertices,  IndexTriangle[] triangles, ScreenPolygonParams myParams)
        {
            var trans = myParams.Transformation;

            if (trans == null)
            {
                foreach (IndexTriangle itri in triangles)
                {
                    if (InsideOrCrossingScreenPolygon(vertices[itri.V1], vertices[itri.V2], vertices[itri.V3], myParams))
                        return true;
                }               
            }  
            else
            {
                foreach (IndexTriangle itri in triangles)
                {
                    if (InsideOrCrossingScreenPolygon(trans * vertices[itri.V1], trans * vertices[itri.V2], trans * vertices[itri.V3], myParams))
                        return true;
                }              
            }

            return false;
        }

        /// <summary>
        /// Verify if at least one of points is inside or crossing ScreenPolygon.
        /// </summary>
        /// <param name="pt1">pt1.</param>
        /// <param name="pt2">pt2.</param>
        /// <param name="pt3">pt3.</param>
        /// <param name="pt4">pt4.</param>
        /// <param name="myParams">polygon.</param>
        /// <returns> true if at least one of points is inside or crossing ScreenPolygon, otherwise false.</returns>
        public static bool InsideOrCrossingScreenPolygonQuad(Point3D pt1, Point3D pt2, Point3D pt3, Point3D pt4, ScreenPolygonParams myParams)
        {
            // The quad is tested edge by edge, and the first edge found inside or crossing the
            // polygon settles the result.
            if (IsSegmentInScreenPolygon(pt1, pt2, myParams)) return true;
            if (IsSegmentInScreenPolygon(pt2, pt3, myParams)) return true;
            if (IsSegmentInScreenPolygon(pt3, pt4, myParams)) return true;
            if (IsSegmentInScreenPolygon(pt4, pt1, myParams)) return true;

            return false;
        }

        /// <summary>
        /// Verify if at least one of points is inside or crossing ScreenPolygon.
        /// </summary>
        /// <param name="pt1">pt1.</param>
        /// <param name="pt2">pt2.</param>
        /// <param name="pt3">pt3.</param>
        /// <param name="myParams">polygon.</param>
        /// <returns> true if at least one of points is inside or crossing ScreenPolygon, otherwise false.</returns>
        public static bool InsideOrCrossingScreenPolygon(Point3D pt1, Point3D pt2, Point3D pt3, ScreenPolygonParams myParams)
        {
            if (IsSegmentInScreenPolygon(pt1, pt2, myParams)) return true;
            if (IsSegmentInScreenPolygon(pt2, pt3, myParams)) return true;
            if (IsSegmentInScreenPolygon(pt3, pt1, myParams)) return true;

            return false;
        }

        internal static bool IsSegmentInScreenPolygon(Point3D a, Point3D b, ScreenPolygonParams myParams)
        {
            Segment2D screenSeg;
            
            // Both ends are projected to screen coordinates through ModelViewProj and ViewFrame;
            // the Z outputs are the projected depths.
            var rc = myParams.Environment.renderContext;
            Camera.ProjectMultiThreadSafe(rc, myParams.ModelViewProj, myParams.ViewFrame, a.X, a.Y, a.Z, out double pa_X, out double pa_Y, out double pa_Z);
            Camera.ProjectMultiThreadSafe(rc, myParams.ModelViewProj, myParams.ViewFrame, b.X, b.Y, b.Z, out double pb_X, out double pb_Y, out double pb_Z);


            if (pa_Z > 1.0 || pb_Z > 1.0) return false; // because in "perspective" the point will be magnified if behind the camera.(pa_Z > 1.0 is behind camera in perspective)

            screenSeg = new Segment2D(pa_X, pa_Y, pb_X, pb_Y);

            // The segment passes when either projected end lies inside the polygon, or when it
            // crosses any of the polygon's edges held in ScreenSegments.
            if (PointInPolygon(screenSeg.P0, myParams.ScreenPolygon) || PointInPolygon(screenSeg.P1, myParams.ScreenPolygon))
                return true;

            for(int i =0; i< myParams.ScreenSegments.Count; i++)
            {
                if (Segment2D.Intersection(myParams.ScreenSegments[i], screenSeg, out _)) return true;
            }      

            return false;
        }
        #endregion

        #region else
        /// <summary>
        /// Single-point form of IsSegmentInScreenPolygon: the point is projected, rejected beyond
        /// depth 1, then tested against the polygon.
        /// </summary>
        internal static bool IsPointInScreenPolygon (Point3D a, ScreenPolygonParams myParams)
        {
            Camera.ProjectMultiThreadSafe(myParams.Environment.renderContext,myParams.ModelViewProj, myParams.ViewFrame, a.X, a.Y, a.Z, out double pa_X, out double pa_Y, out double pa_Z);
            if (pa_Z > 1.0) return false; // because in "perspective" the point will be magnified if behind the camera.(pa_Z > 1.0 is behind camera in perspective)
            
            if (PointInPolygon(new Point2D(pa_X, pa_Y), myParams.ScreenPolygon)) return true;

            return false;
        }

        /// <summary>
        /// True for entities whose IsSolid() reports true and for block references.
        /// </summary>
        internal static bool IsBlockLike(Entity entity) => (entity.IsSolid()) || entity is BlockReference;

        /// <summary>Entities made of faces (meshes, solids), drawn lit.</summary>
        internal static bool IsSolid(Entity entity) => entity.IsSolid();

        internal static bool IsCurve(Entity entity) => entity is ICurve;

        internal static bool IsPolyline(Entity entity) => entity is LinearPath;

        /// <summary>
        /// Finds the spread of the points' depths, measured from the camera location along the view
        /// normal, and returns it as near and far.
        /// </summary>
        internal static void ComputeDepthRange(Camera camera, Point3D[] points, out double near, out double far)
        {
            double max = Double.MinValue;
            double min = Double.MaxValue;
            Vector3D v1= camera.ViewNormal;
            for (int i = 0; i < points.Length; i++)
            {
                // The depth of a point is the negated dot product of its offset from the camera
                // with ViewNormal.
                double f2 = -Vector3D.Dot(Vector3D.Subtract(points[i], camera.Location), v1);
                if (f2 < min) min = f2;
                if (f2 > max) max = f2;
            }
            // With no points, min and max keep their starting values, so near is double.MinValue
            // and far is double.MaxValue at this step.
            near = Math.Min(min, max);
            far = Math.Max(min, max);
            // A range thinner than 1e-6 is widened by 0.5 each way. Example: every point at depth
            // 10 gives near 9.5 and far 10.5.
            if (far - near < 1e-6)
            {
                near = near - 0.5;
                far = far + 0.5;
            }

            // In perspective a negative near becomes camera.Near / 100, and a negative far becomes
            // 1000 times near. Example: camera.Near = 1 with both values negative gives near 0.01
            // and far 10.
            if (camera.ProjectionMode == projectionType.Perspective)
            {
                if (near < 0) near = camera.Near / 100;
                if (far < 0) far = near * 1000;
            }
        }

        /// <summary>
        /// Parallel draws with the parallel projection matrix. Perspective keeps the current
        /// projection, sets the camera model-view and turns depth testing off for the callback.
        /// Parallel_Perspective sets the camera model-view and uses the perspective projection
        /// matrix. Any other mode draws nothing, and each push is matched by a pop.
        /// </summary>
        internal static void DrawGridMode(RenderContextBase renderContext, Grid.GridDrawMode mode, Viewport viewport, double[] perspectiveProjection, double[] parallelProjection, UtilityEx.ViewportDrawCallback callback)
        {
            switch (mode)
            {
                case Grid.GridDrawMode.Parallel:
                    DrawWithProjection(renderContext, viewport, parallelProjection, callback);
                    break;
                case Grid.GridDrawMode.Perspective:
                    renderContext.PushModelView();
                    renderContext.SetModelViewMatrix(viewport.Camera.ModelViewMatrix);
                    renderContext.SetState(depthStencilStateType.DepthTestOff);
                    callback(renderContext, viewport);
                    renderContext.SetState(depthStencilStateType.Default);
                    renderContext.PopModelView();
                    break;
                case Grid.GridDrawMode.Parallel_Perspective:
                    renderContext.PushModelView();
                    renderContext.SetModelViewMatrix(viewport.Camera.ModelViewMatrix);
                    DrawWithProjection(renderContext, viewport, perspectiveProjection, callback);
                    renderContext.PopModelView();
                    break;
            }
        }

        /// <summary>
        /// A null matrix skips drawing. The camera turns the matrix into a projection that holds
        /// only for the callback, between PushProjection and PopProjection, and depth state is set
        /// to Default before and after.
        /// </summary>
        static void DrawWithProjection(RenderContextBase rc, Viewport viewport, double[] projectionMatrix, UtilityEx.ViewportDrawCallback callback)
        {
            if (projectionMatrix == null)
                return;

            rc.SetState(depthStencilStateType.Default);
            rc.PushProjection();
            rc.SetProjectionMatrix(viewport.Camera.GetProjectionTransformation(projectionMatrix).MatrixAsVectorByColumn);
            callback(rc, viewport);
            rc.PopProjection();
            rc.SetState(depthStencilStateType.Default);
        }


        /// <summary>
        /// Verify if all points are inside the frustum of camera.
        /// </summary>
        /// <param name="myParams">Describes information about the passed parameters.</param>
        /// <param name="vertices">vertices.</param>
        /// <param name="vertexCount">vertexCount.</param>
        /// <returns>true if all points are inside frustum, false if at least one point is outside frustum.</returns>
        public static bool AllVerticesInFrustum(FrustumParams data, IList<Point3D> vertices, int vertexCount)
        {
            // An identity transformation is treated like none, so points are tested untransformed.
            // The method returns false at the first point outside.
            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    if (!Camera.IsInFrustum(vertices[i], data.Frustum))
                        return false;
                }
            }
            else
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    if (!Camera.IsInFrustum(data.Transformation * vertices[i], data.Frustum))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Verify if all points are inside the frustum of camera.
        /// </summary>
        /// <param name="frustum">frustum.</param>
        /// <param name="transform">transformation.</param>
        /// <param name="pointArray">Points.</param>
        /// <param name="count">count.</param>
        /// <returns>true if all points are inside frustum, false if at least one point is outside frustum.</returns>
        public static bool AllVerticesInFrustum(PlaneEquation[] frustum, Transformation transform, float[] pointArray, int count)
        {
            // pointArray holds packed x, y, z floats and count is a number of floats, stepped by
            // 3. Example: count = 9 tests three points.
            if (transform == null || transform.IsIdentity())
            {
                for (int i = 0; i < count; i += 3)
                {
                    if (!Camera.IsInFrustum(pointArray[i], pointArray[i + 1], pointArray[i + 2], frustum))
                        return false;
                }
            }
            else
            {
                // The float matrix is fetched once and applied to each point through ActOnLeftOne.
                var matrix = transform.GetFloatMatrix();
                for (int i = 0; i < count; i += 3)
                {
                    var tempPt = Transformation.ActOnLeftOne(pointArray[i], pointArray[i + 1], pointArray[i + 2], matrix);
                    if (!Camera.IsInFrustum(tempPt[0], tempPt[1], tempPt[2], frustum))
                        return false;
                }
            }

            return true;
        }
        #endregion


        #region get Name
        /// <summary>
        /// Generate a block name that is not in use.
        /// </summary>
        /// <typeparam name="T">Block or BlockContent.</typeparam>
        /// <param name="name">block name you use.</param>
        /// <param name="blocks">blocks in entityData.</param>
        /// <param name="addCounterOnlyIfNeeded">add counter only if needed for no name conflict.</param>
        /// <returns>unused block name.</returns>
        public static string GetUnusedBlockName<T>(string name, BlockKeyedCollection<T> blocks, bool addCounterOnlyIfNeeded = false) where T : Block, IKeyedCollectionDisposableItem<T>
        {
            string outputName;

            // With addCounterOnlyIfNeeded, name itself is tried first, then name_1, name_2, and so
            // on. Example: blocks holding "A" and "A_1" give "A_2".
            if (addCounterOnlyIfNeeded)
            {
                outputName = name;
                int i = 0;
                while (blocks.Contains(outputName))
                    outputName = name + "_" + (++i).ToString();
            }
            else
            {
                // Otherwise a suffix is always added, taken from PendingCount. The counter is
                // incremented on every try and keeps its value between calls. Example:
                // PendingCount = 5 gives "A_6" when that name is free.
                do
                {
                    outputName = name + "_" + (++PendingCount).ToString();
                } while (blocks.Contains(outputName));
            }
            return outputName;
        }

        /// <summary>
        /// Generate a layer name that is not in use.
        /// </summary>
        /// <param name="name">layer name you use.</param>
        /// <param name="layers">layers in entityData.</param>
        /// <param name="addCounterOnlyIfNeeded">add counter only if needed for no name conflict.</param>
        /// <returns>unused layer name.</returns>
        public static string GetUnusedLayerName(string name, LayerKeyedCollection layers, bool addCounterOnlyIfNeeded = false)
        {
            string outputName;

            // Same counter-only-if-needed search as for blocks, this time checked against the
            // layer collection.
            if (addCounterOnlyIfNeeded)
            {
                outputName = name;
                int i = 0;
                while (layers.Contains(outputName))
                    outputName = name + "_" + (++i).ToString();
            }
            else
            {
                // The forced suffix comes from ActiveCount, which also keeps rising across calls.
                do
                {
                    outputName = name + "_" + (++ActiveCount).ToString();
                } while (layers.Contains(outputName));
            }
            return outputName;
        }
        #endregion

        #region cylinder
        /// <summary>
        /// Builds a cylinder or cone along Z from 0 to height. Vertices are laid out as the bottom
        /// ring at 0..slices-1, then the top ring at slices..2·slices-1 when both radii exceed
        /// 1e-9, then the bottom center at centerIndex and the top center at centerIndex + 1.
        /// Example: slices = 4 with both radii gives 10 vertices, 16 triangles and centerIndex 8.
        /// </summary>
        internal static void BuildCylinderGeometry(Mesh.natureType nature, double bottomRadius, double topRadius, double height, int slices, bool computeNormals, out int centerIndex, out int circleCount, out Point3D[] vertices, out IndexTriangle[] triangles, out Vector3D[] normals)
        {
            normals = null;
            int v1, v2, v3, n1, n2, n3;
            int vertexCount = slices + 2;
            int triangleCount = slices * 2;
            circleCount = 1;
            // A second ring adds slices vertices and doubles the triangles from 2·slices (side fan
            // plus one cap) to 4·slices.
            if (bottomRadius > 0.000000001 && topRadius > 0.000000001)
            {
                vertexCount += slices;
                triangleCount *= 2;
                circleCount = 2;
            }

            double[] sin, cos;
            ComputeUnitCircle(slices, out sin, out cos);

            vertices = new Point3D[vertexCount];
            // slope tilts the side normals. Example: bottom radius 2, top radius 1 and height 1
            // give slope 1, and the normal at angle 0 is (1,0,1) normalized, pointing outward and
            // up.
            double slope = -(topRadius - bottomRadius) / height;

            Vector3D normal;
            if (computeNormals)
            {
                normals = new Vector3D[vertexCount];
                for (int i = 0; i < slices; i++)
                {
                    normal = new Vector3D(cos[i], sin[i], slope);
                    normal.Normalize();
                    normals[i] = normal;
                }
            }
            if (bottomRadius > 1e-9) FillCirclePoints(nature, bottomRadius, 0.0, slices, cos, sin, 0, vertices);
            // The top ring starts at slices with two rings and at 0 when it is the only ring,
            // matching the layout.
            if (topRadius > 1e-9) FillCirclePoints(nature, topRadius, height, slices, cos, sin, slices * (circleCount - 1), vertices);

            // Both rings share the same slope, so the second ring's normals are copies of the
            // first ring's, index by index.
            if (computeNormals && circleCount == 2) for (int i = slices; i < 2 * slices; i++) normals[i] = (Vector3D)((Vector2D)normals[i - slices]).Clone(); 

            centerIndex = slices * circleCount;
            // These two centers serve as the cap centers and, for a cone, as the apex.
            vertices[centerIndex] = CreateMeshPoint(nature, 0.0, 0.0, 0.0);
            vertices[centerIndex + 1] = CreateMeshPoint(nature, 0.0, 0.0, height);

            if (computeNormals)
            {
                normals[centerIndex] = new Vector3D(0.0, 0.0, -1.0);
                normals[centerIndex + 1] = new Vector3D(0.0, 0.0, 1.0);
            }
            triangles = new IndexTriangle[triangleCount];
            int triangleIndex = 0;
            if (bottomRadius > 1e-9)
            {
                // Each slice adds one side triangle and one bottom cap triangle; the bound checks
                // wrap the last slice back to the first vertex of its ring.
                for (int i = 0; i < slices; i++)
                {
                    v1 = i;
                    if (i + 1 < slices) v2 = i + 1;
                    else v2 = 0;
                    // With two rings the side triangle is (bottom i, bottom i+1, top i+1). With
                    // only a bottom ring, the top center at centerIndex + 1 is the cone apex.
                    if (circleCount == 2)
                    {
                        if (i + slices + 1 < slices * circleCount) v3 = i + slices + 1;
                        else v3 = slices;
                    }
                    else v3 = centerIndex + 1;

                    n1 = v1;
                    n2 = v2;
                    n3 = v3;

                    triangles[triangleIndex++] = CreateTriangle(nature, v1, v2, v3, n1, n2, n3);
                    // The cap triangle runs center, next, current, and all three corners use the
                    // bottom center's (0,0,-1) normal.
                    v1 = slices * circleCount;
                    if (i + 1 < slices) v2 = i + 1;
                    else v2 = 0;

                    v3 = i;

                    n1 = centerIndex;
                    n2 = centerIndex;
                    n3 = centerIndex;
                    triangles[triangleIndex++] = CreateTriangle(nature, v1, v2, v3, n1, n2, n3);
                }
            }
            if (topRadius > 1e-9)
            {
                // offset locates the top ring: slices with two rings, 0 when the top ring is the
                // only one.
                int offset = circleCount == 2 ? slices : 0;
                for (int i = 0; i < slices; i++)
                {
                    if (i + offset + 1 < centerIndex) v2 = i + offset + 1;
                    else v2 = offset;
                    // With two rings this triangle (bottom i, top i+1, top i) completes the side
                    // quad begun in the bottom pass. With only a top ring, index slices (the
                    // bottom center) is the cone apex.
                    if (circleCount == 2)
                    {
                        v1 = i;
                        v3 = i + slices;
                    }
                    else
                    {
                        v1 = slices;
                        v3 = i;
                    }

                    n1 = v1;
                    n2 = v2;
                    n3 = v3;

                    triangles[triangleIndex++] = CreateTriangle(nature, v1, v2, v3, n1, n2, n3);
                    // Top cap triangle: top center, current, next, with the top center's (0,0,1)
                    // normal at all three corners.
                    v1 = centerIndex + 1;
                    v2 = i + offset;
                    if (i + offset + 1 < centerIndex) v3 = i + offset + 1;
                    else v3 = offset;

                    n1 = centerIndex + 1;
                    n2 = centerIndex + 1;
                    n3 = centerIndex + 1;

                    triangles[triangleIndex++] = CreateTriangle(nature, v1, v2, v3, n1, n2, n3);
                }
            }
        }

        static void ComputeUnitCircle(int slices, out double[] sin, out double[] cos)
        {
            sin = new double[slices];
            cos = new double[slices];
            // Angles start at 0 and grow by 2π/slices through repeated addition. Example: slices =
            // 4 gives 0, π/2, π and 3π/2.
            double step = Utility.TwoPI / (double)slices;
            double angle = 0.0;
            for (int i = 0; i < slices; i++)
            {
                cos[i] = Math.Cos(angle);
                sin[i] = Math.Sin(angle);
                angle += step;
            }
        }

        static void FillCirclePoints(Mesh.natureType nature, double radius, double z, int count, double[] cos, double[] sin, int offset, IList<Point3D> points)
        {
            // Writes count ring points at indices offset..offset+count-1, at height z and scaled
            // by radius.
            for (int i = 0; i < count; i++) points[offset + i] = CreateMeshPoint(nature, cos[i] * radius, sin[i] * radius, z);
        }
        #endregion
    }
}
