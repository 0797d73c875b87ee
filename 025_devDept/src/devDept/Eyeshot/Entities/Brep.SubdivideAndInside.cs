using System;
using System.Collections.Generic;
using devDept.Serialization;
using Graphics=devDept.Graphics;
using devDept.Geometry;
using System.Security.Authentication;
using System.Drawing;
using System.Linq;
using static devDept.Eyeshot.Entities.Brep;
using static devDept.Geometry.Utility;
using static devDept.Eyeshot.Entities.Surface;
using System.Text.Json.Nodes;
using Xbim.Ifc2x3.TopologyResource;
using devDept.Eyeshot.Trims;
#if (NET40 || NET45 || NETSTANDARD2_0|| NET472 || NET481)

using devDept.Data;
using devDept.DelaunayTriangulator;
#endif
using System.CodeDom;


namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable {

                #region Methods
        /// <summary>
        /// Divides a Brep in two parts: one part laying on the same side of the normal vector of the plane 
        /// and the other one on the opposite side. The division is performed after the intersection.  
        /// </summary>
        /// <param name="plane">Plane used for the intersection and division</param>
        /// <returns>It informs about the state of the intersection operation for every face:
        /// <para>booleanFailureType.Success: intersection succeeded on at least one face</para>
        /// <para>booleanFailureType.NotIntersecting: no intersections found on any face</para>
        /// <para>booleanFailureType.Failed: no intersections were correctly found due to a failure in at least one face intersection.</para></returns>
		public booleanFailureType SubdivideBy(Plane plane)
        {
            // Composes the face index + the list of curves that we have to intersect on that face.
            Dictionary<int, List<ICurve>> faceCurves = new Dictionary<int, List<ICurve>>();

            ICurve[] intCurves, toolCurves;
            ComputeSectionCurves(null, plane, false, out intCurves, out toolCurves);

            for (int i = 0; i < intCurves.Length; i++)
            {
                if (!faceCurves.ContainsKey(((TrimCurve)intCurves[i]).FaceInfo.faceIndex))
                {
                    faceCurves.Add(((TrimCurve)intCurves[i]).FaceInfo.faceIndex, new List<ICurve> { intCurves[i] });
                }
                else
                {
                    faceCurves[((TrimCurve)intCurves[i]).FaceInfo.faceIndex].Add(intCurves[i]);
                }
            }

            Dictionary<int, List<int>> previousNextEdges = new Dictionary<int, List<int>>();
            List<int> facesInError = new List<int>();

            List<Edge> edges = Edges.Select(a => (Edge)a.Clone()).ToList();
            List<Point3D> vertices = Vertices.Select(a => (Point3D)a.Clone()).ToList();

            Dictionary<int, int> meanPoints = new Dictionary<int, int>();
            Dictionary<int, int> edgesToDuplicate = new Dictionary<int, int>();

            var output = booleanFailureType.NotIntersecting;
            foreach (KeyValuePair<int, List<ICurve>> kvp in faceCurves)
            {
                var faceIntersection = Faces[kvp.Key].Subdivide(kvp.Value, this, false, previousNextEdges, facesInError, edges, vertices, meanPoints, edgesToDuplicate);
                if (faceIntersection == booleanFailureType.Success && output != booleanFailureType.Failed)
                {
                    output = faceIntersection;
                    if (facesInError.Contains(kvp.Key))
                        facesInError.Remove(kvp.Key);
                }
                else if (faceIntersection == booleanFailureType.Failed)
                {
                    output = faceIntersection;
                    if (!facesInError.Contains(kvp.Key))
                        facesInError.Add(kvp.Key);
                }
            }

            foreach (var indexFace in facesInError)
            {
                if (!Faces[indexFace].Visited)
                {
                    Faces[indexFace].SplitFacesInError(previousNextEdges, edges, true);
                }
            }

            UpdateBrepLoops(Vertices, Edges, Faces, Inners, false);

            if (output == booleanFailureType.Success)
            {
                RegenMode = regenType.RegenAndCompile;
            }

            return output;
        }

        private void MarkCoplanarFaces(Surface surfaceToIntersect, ref Plane plane)
        {
            if (surfaceToIntersect != null && plane == null)
            {
                surfaceToIntersect.IsPlanar(1e-6, out plane);
            }
            if (plane != null)
            {
                for (int indFace = 0; indFace < Faces.Length; indFace++)
                {
                    Plane planeOfTangentSurface;
                    if (_faces[indFace].planeAlreadySet)
                    {
                        planeOfTangentSurface = _faces[indFace].plane;
                    }
                    else
                    {
                        if (Faces[indFace].AreBiquadratics())
                        {
                            _faces[indFace].planeAlreadySet = true;
                            continue;
                        }

                        if (Faces[indFace].Parametric[0].IsPlanar(1e-9, out planeOfTangentSurface))
                            Faces[indFace].plane = planeOfTangentSurface;

                        _faces[indFace].planeAlreadySet = true;
                    }

                    if (planeOfTangentSurface != null && Plane.Intersection(plane, planeOfTangentSurface, out _) == planeIntersectionType.Coincide)
                    {
                        Face.tangentType tangentType = Vector3D.AreOpposite(plane.AxisZ, planeOfTangentSurface.AxisZ) ? Face.tangentType.convex : Face.tangentType.concave;

                        if (Faces[indFace].tangentFacesIndices == null)
                        {
                            Faces[indFace].tangentFacesIndices = new List<int> { -1 };
                            Faces[indFace].tangentFacesType = new List<Face.tangentType> { tangentType };
                        }
                        else
                        {
                            Faces[indFace].tangentFacesIndices.Add(-1);
                            Faces[indFace].tangentFacesType.Add(tangentType);
                        }
                    }
                }
            }
        }

        private void MarkTangentFaces(Surface surfaceToIntersect, Plane plane)
        {
            for (int indFace = 0; indFace < Faces.Length; indFace++)
            {
                if (Faces[indFace].AreBiquadratics()==false)
                {
                    Face.tangentType tangencyType = Surface.IsTangent(Faces[indFace].Parametric[0], surfaceToIntersect, Faces[indFace].plane, plane);
                    if (tangencyType != Face.tangentType.noTangency)
                    {
                        if (Faces[indFace].tangentFacesIndices == null)
                        {
                            Faces[indFace].tangentFacesIndices = new List<int> { -1 };
                            Faces[indFace].tangentFacesType = new List<Face.tangentType> { tangencyType };
                        }
                        else
                        {
                            Faces[indFace].tangentFacesIndices.Add(-1);
                            Faces[indFace].tangentFacesType.Add(tangencyType);
                        }
                    }
                }
            }
        }

        private void ResetContourCurves(Surface surfaceToIntersect)
        {
            for (int indexContour = 0; indexContour < surfaceToIntersect.Trimming.ContourList.Count; indexContour++)
            {
                ICurve[] toolCurves = surfaceToIntersect.Trimming.ContourList[indexContour].GetIndividualCurves();
                for (int indexCurve = 0; indexCurve < toolCurves.Length; indexCurve++)
                {
                    toolCurves[indexCurve].EdgeIndex = -1;
                    toolCurves[indexCurve].FromBooleanIntersection = false;
                }
            }
        }

        private static bool BuildTrimmedFaces(Surface.SurfaceSplitState cpmSurf, ICurve[] boundaries, double distanceTolerance,
            List<Point3D> vertices, List<Edge> edges, List<Face> faces, Color? color)
        {
            CompositeCurve curve;

            List<Surface> surfacesOnRegions = new List<Surface>();

            Surface defaultSurface = (Surface)cpmSurf.copyOfSurface.Clone();

            // decomponing the region if necessary using the splitting surface
            if (!defaultSurface.IsClosedU && !defaultSurface.IsClosedV || !defaultSurface.CheckDecomposition(boundaries, true, surfacesOnRegions) && surfacesOnRegions.Count == 0)
            {
                Region[] trimRegions = DetectRegionsFromContours(GetConnectedCurves(boundaries, distanceTolerance), distanceTolerance, Plane.XY, false);
                if (trimRegions.Length > 0)
                {
                    surfacesOnRegions = new List<Surface>(trimRegions.Length);
                    for (int j = 0; j < trimRegions.Length; j++)
                    {
                        Surface x = (Surface)defaultSurface.Clone();
                        x.Trimming = trimRegions[j];
                        AssignInnersErrorEdgesEtc(x, x._trimming);
                        surfacesOnRegions.Add(x);
                    }
                }
                else
                    return false;
            }
            else
            {
                surfacesOnRegions.Add(defaultSurface);
            }

            for (int j = 0; j < surfacesOnRegions.Count; j++)
            {
                Region region = surfacesOnRegions[j].Trimming;
                Loop[] outers = new Loop[region.ContourList.Count];

                for (int i = 0; i < region.ContourList.Count; i++)
                {
                    int edgeIndex;
                    OrientedEdge[] orientedEdges;
                    if (region.ContourList[i] is CompositeCurve)
                    {
                        curve = (CompositeCurve)region.ContourList[i];
                        orientedEdges = new OrientedEdge[curve.CurveList.Count];
                        for (int j2 = 0; j2 < curve.CurveList.Count; j2++)
                        {
                            TrimCurve subCurve = (TrimCurve)curve.CurveList[j2];
                            edgeIndex = ((ICurve)subCurve).EdgeIndex;

                            int previousIndex = (j2 + curve.CurveList.Count - 1) % curve.CurveList.Count;
                            int nextIndex = (j2 + 1) % curve.CurveList.Count;
                            int previousEdgeIndex = curve.CurveList[previousIndex].EdgeIndex;
                            int nextEdgeIndex = curve.CurveList[nextIndex].EdgeIndex;

                            // Original curve properly joined
                            if (edgeIndex == -1 && previousEdgeIndex != -1 && nextEdgeIndex != -1)
                            {
                                Edge edge;
                                // edge shape is being modified. I rebuild using indexes of vertices of neighboring edges and boundary edge
                                Edge previousEdge = edges[previousEdgeIndex];
                                Edge nextEdge = edges[nextEdgeIndex];

                                bool sense1 = vertices[previousEdge.StartPointIndex].DistanceTo(((TrimCurve)curve.CurveList[previousIndex]).Edge.StartPoint) < distanceTolerance
                                    && Vector3D.AreCoincident(((TrimCurve)curve.CurveList[previousIndex]).Edge.StartTangent, previousEdge.Curve.StartTangent);

                                bool sense2 = vertices[nextEdge.StartPointIndex].DistanceTo(((TrimCurve)curve.CurveList[nextIndex]).Edge.StartPoint) < distanceTolerance
                                    && Vector3D.AreCoincident(((TrimCurve)curve.CurveList[nextIndex]).Edge.StartTangent, nextEdge.Curve.StartTangent);

                                edge = new Edge(subCurve.Edge, sense1 ? previousEdge.EndPointIndex : previousEdge.StartPointIndex, sense2 ? nextEdge.StartPointIndex : nextEdge.EndPointIndex);
                                if ((edgeIndex = edges.FindIndex(boundaries.Length - 1, a => a.sameGeometryAndVertexIndexes(edge))) < 0)
                                {
                                    edgeIndex = edges.Count;
                                    edges.Add(edge);
                                }
                            }
                            else if (((ICurve)subCurve).EdgeIndex == -1)
                                return false;

                            ((ICurve)subCurve).EdgeIndex = edgeIndex;
                            bool sense = subCurve.Edge.StartPoint.DistanceTo(vertices[edges[edgeIndex].StartPointIndex]) < distanceTolerance
                                && Vector3D.AreCoincident(subCurve.Edge.StartTangent, edges[edgeIndex].Curve.StartTangent);
                            orientedEdges[j2] = new OrientedEdge(edgeIndex, sense);
                        }
                    }
                    else
                    {
                        TrimCurve edge = (TrimCurve)region.ContourList[i];
                        edgeIndex = ((ICurve)edge).EdgeIndex;
                        bool sense = edge.Edge.StartPoint.DistanceTo(vertices[edges[edgeIndex].StartPointIndex]) < distanceTolerance
                            && Vector3D.AreCoincident(edge.Edge.StartTangent, edges[edgeIndex].Curve.StartTangent);
                        orientedEdges = new OrientedEdge[] { new OrientedEdge(edgeIndex, sense) };
                    }

                    outers[i] = new Loop(orientedEdges, true);
                }

                AnalyticSurf surface = defaultSurface.SurfaceNoReference();

                surface.Index = faces.Count;
                Face face = new Face(surface, outers, true);

                Surface newTempSurf = null;
                newTempSurf = (Surface)cpmSurf.modifiedSurface.Clone();//.Clone changes the reference
                Surface.SetFlagsBeforeTrimming(newTempSurf, cpmSurf.alteredExtension, cpmSurf.suitableToTranslate, cpmSurf.cylinderByPointsAltered, surfacesOnRegions[j], cpmSurf.cylinderByPointsAxis);
                surfacesOnRegions[j] = newTempSurf;
                face.SetSurface(new Surface[] { surfacesOnRegions[j] });
                face.Color = color;
                faces.Add(face);
            }
            return true;
        }

        internal static bool OrderCurveLoop(ref List<ICurve> boundaries, ref List<ICurve> boundariesFace,
            ref List<ICurve> boundariesFace2, double distanceTolerance)
        {
            List<ICurve> ordered1, ordered2, ordered3;
            List<ICurve> back1, back2, back3;
            int type;

            Point3D[] pointsForBox = new Point3D[boundaries.Count * 2];

            for (type = 0; type < boundaries.Count; type++)
            {
                boundaries[type].GetApproximatedBoundingBox(out Point3D p0, out Point3D p1);
                pointsForBox[type] = p0;
                pointsForBox[type + boundaries.Count] = p1;
            }
            // for every boundaries in this trace
            BoundingBox(pointsForBox, out Point3D min, out Point3D max);
            Size3D csboundB = new Size3D(min, max);
            double diag = csboundB.Diagonal * Utility.RelativeTolerance;

            // nothing to order, we have only one boundary
            if (boundaries.Count <= 1) return true;

            ordered1 = new List<ICurve>(boundaries.Count);
            ordered2 = new List<ICurve>(boundaries.Count);
            ordered3 = new List<ICurve>(boundaries.Count);
            back1 = new List<ICurve>(boundaries.Count);
            back2 = new List<ICurve>(boundaries.Count);
            back3 = new List<ICurve>(boundaries.Count);

            // take the first boundary
            ICurve current = boundaries[0];
            boundaries.RemoveAt(0);
            ICurve current2 = boundariesFace[0];
            boundariesFace.RemoveAt(0);
            ICurve current3 = boundariesFace2[0];
            boundariesFace2.RemoveAt(0);

            // the iterator
            int i = 0;

            while (boundaries.Count > 0)
            {
                // get the current boundary
                ICurve test = boundaries[i];
                ICurve test2 = boundariesFace[i];
                ICurve test3 = boundariesFace2[i];

                // find the position of this contour in relation to the current
                Utility.CurveRelation index = Utility.PointInPos(current, test);

                if (index == Utility.CurveRelation.Contain)
                {
                    // i need to shift
                    back1.Add(current);
                    back2.Add(current2);
                    back3.Add(current3);

                    back1.Add(boundaries[i]);
                    boundaries.RemoveAt(i);

                    back2.Add(boundariesFace[i]);
                    boundariesFace.RemoveAt(i);
                    back3.Add(boundariesFace2[i]);
                    boundariesFace2.RemoveAt(i);

                    i = 0;

                    // if there is only one boundary left after the shift
                    if (boundaries.Count == 1)
                    {
                        // add the current
                        back1.Add(boundaries[0]);
                        back2.Add(boundariesFace[0]);
                        back3.Add(boundariesFace2[0]);
                        break;
                    }

                    if (ordered1.Count == 0 && boundaries.Count > 0)
                    {
                        current = boundaries[0];
                        boundaries.RemoveAt(0);
                        current2 = boundariesFace[0];
                        boundariesFace.RemoveAt(0);
                        current3 = boundariesFace2[0];
                        boundariesFace2.RemoveAt(0);
                    }
                    if (ordered1.Count > 0)
                    {
                        current = ordered1[0];
                        ordered1.RemoveAt(0);
                        current2 = ordered2[0];
                        ordered2.RemoveAt(0);
                        current3 = ordered3[0];
                        ordered3.RemoveAt(0);
                    }
                    continue;
                }

                if (index == Utility.CurveRelation.Intersecting && i < boundaries.Count - 1)
                {
                    i++;
                    continue;
                }

                // if contour discovered is not intersect but contained or external i can check if one of the contours can contains the other
                if (TryAssignContourToTheBiggerOne(current, current2, current3, test, test2, test3,
                    ordered1, ordered2, ordered3, index, diag, distanceTolerance))
                {
                    boundaries.RemoveAt(i);
                    boundariesFace.RemoveAt(i);
                    boundariesFace2.RemoveAt(i);
                    i = 0;
                }
                else if (index != Utility.CurveRelation.Intersecting)
                {
                    boundaries.AddRange(back1);
                    boundariesFace.AddRange(back2);
                    boundariesFace2.AddRange(back3);
                    return false;
                }

                if (i == boundaries.Count - 1)
                {
                    back1.Add(current);
                    back2.Add(current2);
                    back3.Add(current3);
                    i = 0;

                    if (boundaries.Count == 1)
                    {
                        back1.Add(boundaries[0]);
                        back2.Add(boundariesFace[0]);
                        back3.Add(boundariesFace2[0]);
                        break;
                    }
                }
                if (ordered1.Count == 0 && boundaries.Count > 0)
                {
                    current = boundaries[0];
                    boundaries.RemoveAt(0);
                    current2 = boundariesFace[0];
                    boundariesFace.RemoveAt(0);
                    current3 = boundariesFace2[0];
                    boundariesFace2.RemoveAt(0);
                }
                if (ordered1.Count > 0)
                {
                    current = ordered1[0];
                    ordered1.RemoveAt(0);
                    current2 = ordered2[0];
                    ordered2.RemoveAt(0);
                    current3 = ordered3[0];
                    ordered3.RemoveAt(0);
                }
            }

            boundaries = back1;
            boundariesFace = back2;
            boundariesFace2 = back3;

            return true;

        }

        public pointStatusType IsPointInside(Point3D point, bool skipRebuild = false)
        {
            if (!skipRebuild)
                Rebuild(0, true);

            if (localMin == null || localMax == null)
            {
                ComputeFacesBoundingBox(out localMin, out localMax, true);
            }

            if (!point.IsInside(BoxMin, BoxMax))
                return pointStatusType.Outside;

            int type;
            if ((type = CountCrossings(point, ProbeAxis.X)) != -1)
            {
                return type == 1 ? pointStatusType.Inside : pointStatusType.Outside;
            }
            if ((type = CountCrossings(point, ProbeAxis.Z)) != -1)
            {
                return type == 1 ? pointStatusType.Inside : pointStatusType.Outside;
            }
            if ((type = CountCrossings(point, ProbeAxis.Y)) != -1)
            {
                return type == 1 ? pointStatusType.Inside : pointStatusType.Outside;
            }

            Point3D closestPoint;
            ClosestPointTo(point, out closestPoint);
            if (Point3D.DistanceSquared(point, closestPoint) < _rebuildTol * _rebuildTol)
                return pointStatusType.Onto;

            return pointStatusType.Undetermined;
        }

        private int CountCrossings(Point3D point, ProbeAxis comparer)
        {
            // TRUE INTERSECTION COUNTING
            Line[] alternate = new Line[4];

            // I can use the parametric characteristics of a Brep with only one surface
            if (Faces.Length == 1 && Faces[0].Parametric.Length == 1)
            {
                if (Faces[0].Parametric[0] is ToroidalSurface)
                {
                    ToroidalSurface torus = (ToroidalSurface)Faces[0].Parametric[0];
                    double dist = Math.Abs(point.DistanceTo(torus.Center));
                    if (dist > torus.MajorRadius + torus.MinorRadius || dist < torus.MajorRadius - torus.MinorRadius) return 0;
                }
                else if (Faces[0].Parametric[0] is SphericalSurface)
                {
                    SphericalSurface spherSurf = (SphericalSurface)Faces[0].Parametric[0];
                    if (Math.Abs(point.DistanceTo(spherSurf.Center)) > spherSurf.Radius) return 0;
                    else return 1;
                }
                else if (Faces[0].Parametric[0] is CylindricalSurface)
                {
                    CylindricalSurface cilSurf = (CylindricalSurface)Faces[0].Parametric[0];
                    if (Math.Abs(point.DistanceTo(cilSurf.Center)) > cilSurf.Radius) return 0;
                }
            }

            // Adding semiplanes, in case of a line hitting on vertexies, edges or faces.
            Segment3D straightWrap = getPointWrap(point, comparer, BoxMin, BoxMax, 0);
            Segment3D tiltedWrap = getPointWrap(point, comparer, BoxMin, BoxMax, DegToRad(10));
            alternate[0] = new Line(point, straightWrap.P1);
            alternate[1] = new Line(straightWrap.P0, point);
            alternate[2] = new Line(point, tiltedWrap.P1);
            alternate[3] = new Line(tiltedWrap.P0, point);

            int intertype = 0;
            for (int indLine = 0; indLine < alternate.Length; indLine++)
            {
                intertype = CountLineCrossings(alternate[indLine], point);
                if (intertype != -1)
                    return intertype;
            }

            return intertype;
        }


        private int CountLineCrossings(Line line, Point3D point)
        {
            int numIntersections = 0;
            int type = -1, indSurf, indLoop;
            bool merged = false;
            Surface[] surfaces;
            Surface[] innerSurfaces;

            List<Point3D> intersectedPoints = new List<Point3D>();

            // first the outers
            for (indSurf = 0; indSurf < Faces.Length; indSurf++)
            {
                surfaces = Faces[indSurf].Parametric;
                for (indLoop = 0; indLoop < surfaces.Length; indLoop++)
                {
                    if (IsRayRelevant(surfaces[indLoop], line.StartTangent, point))
                    {
                        RecordIntersections(line, BoxSize.Diagonal, surfaces[indLoop], ref intersectedPoints, ref merged);
                    }

                }

                if (merged)
                    return -1;
            }

            // then the inners
            for (int indLoopInner = 0; indLoopInner < Inners.GetLength(0); indLoopInner++)
            {
                for (int indSurfInner = 0; indSurfInner < Inners[indLoopInner].Length; indSurfInner++)
                {
                    innerSurfaces = Inners[indLoopInner][indSurfInner].Parametric;
                    for (indLoop = 0; indLoop < innerSurfaces.Length; indLoop++)
                    {
                        if (IsRayRelevant(innerSurfaces[indLoop], line.StartTangent, point))
                        {
                            RecordIntersections(line, BoxSize.Diagonal, innerSurfaces[indLoop], ref intersectedPoints, ref merged);
                            if (merged)
                                return -1;
                        }

                    }

                }
            }

            numIntersections += intersectedPoints.Count;

            if (numIntersections % 2 != 0)
                type = 1;
            else
                type = 0;

            return type;
        }

        private static void RecordIntersections(Line line, double boxSize, Surface surface, ref List<Point3D> intersectedPoints, ref bool merged)
        {
            foreach (InitialPoint pointOnSurf in surface.IntersectWith(line, boxSize * 0.001))
            {
                if (IfPointAlreadyFound(pointOnSurf, intersectedPoints, boxSize))
                {
                    Vector3D normalSurface = surface.Normal(pointOnSurf.s, pointOnSurf.t);
                    line.StartTangent.Normalize();
                    if (Math.Abs(line.StartTangent * normalSurface) < 0.001)
                    {
                        merged = true;
                        // I need to break out of this cycle, because it's not valuable to intersect all other surfaces, as time is a waste.
                        break;
                    }

                    if (surface.Trimming.IsPointOnContour(new Point3D(pointOnSurf.s, pointOnSurf.t, 0), surface.GetBoundingBox().Diagonal * 0.001))
                    {
                        merged = true;
                        // I need to break out of this cycle, because it's not valuable to intersect all other surfaces, as time is a waste.
                        break;
                    }
                }
            }
        }

        private static bool IsRayRelevant(Surface surface, Vector3D vector3D, Point3D point)
        {
            vector3D.Normalize();
            if (surface is PlanarSurface)
            {
                Plane planeOfFace = ((PlanarSurface)surface).Plane;
                if (Vector3D.AreOrthogonal(vector3D, planeOfFace.AxisZ))
                    return false;
            }

            if (surface is CylindricalSurface && !(surface is ConicalSurface))
            {
                CylindricalSurface cylOfFace = (CylindricalSurface)surface;
                if (Vector3D.AreParallel(vector3D, cylOfFace.Axis))
                    return false;
            }


            Point3D surfBoxMin, surfBoxMax;
            surface.ControlBoundingBox(out surfBoxMin, out surfBoxMax);
            if (!IsWithinBoundsAlong(point, surfBoxMin, surfBoxMax, vector3D))
                return false;

            return true;
        }

        private static bool IsWithinBoundsAlong(Point3D checkingPnt, Point3D boxMin, Point3D boxMax, Vector3D orthoVector)
        {
            if (Vector3D.AreParallel(orthoVector, Vector3D.AxisX))
            {
                if ((checkingPnt.Y >= boxMin.Y - 1 &&
                     checkingPnt.Y <= boxMax.Y + 1) &&
                    (checkingPnt.Z >= boxMin.Z - 1 &&
                     checkingPnt.Z <= boxMax.Z + 1))
                    return true;
            }
            else if (Vector3D.AreParallel(orthoVector, Vector3D.AxisY))
            {
                if ((checkingPnt.X >= boxMin.X - 1 &&
                     checkingPnt.X <= boxMax.X + 1) &&
                    (checkingPnt.Z >= boxMin.Z - 1 &&
                     checkingPnt.Z <= boxMax.Z + 1))
                    return true;
            }
            else if (Vector3D.AreParallel(orthoVector, Vector3D.AxisZ))
            {
                if ((checkingPnt.X >= boxMin.X - 1 &&
                     checkingPnt.X <= boxMax.X + 1) &&
                    (checkingPnt.Y >= boxMin.Y - 1 &&
                     checkingPnt.Y <= boxMax.Y + 1))
                    return true;
            }
            else
                return true;
            return false;
        }

        #endregion
    }
}
