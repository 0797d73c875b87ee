using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
#if NET6_0_OR_GREATER
using System.Buffers;
#endif
using System.Threading.Tasks;
using System.Xml.Linq;
using devDept.Data;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
	{
        #region Section intersection methods

#pragma warning disable CA1822 // Mark members as static

        private ICurve[] TrimAgainstSurface(Surface plane, Plane sectionPlane, bool onlyFirstPiece, out ICurve[] trimCurvesBrep, out ICurve[] trimCurvesPlane)
        {
            var suspect = new BoundaryWorker();
            suspect.OwnerBrep = this;

            trimCurvesBrep = trimCurvesPlane = new TrimCurve[0];

            TrimCurve trimCurveBrep, trimCurveCrv;
            ICurve curve;
            int i;
            Surface surfFace;

            bool wasCached = true;
            Point3D min, max;
            if (boxMin != null && regenMode != regenType.RegenAndCompile)
            {
                min = boxMin;
                max = boxMax;
            }
            else
            {
                Rebuild(0, true);
                ComputeFacesBoundingBox(out min, out max);
                wasCached = false;
            }

            if (plane == null)
                suspect.OtherSurface = Surface.CreateInfinitePlane(sectionPlane, min, max);
            else
                suspect.OtherSurface = plane;

            if (wasCached)
                Rebuild(0, true);

            PreprocessSectionIntersection(suspect.OtherSurface, ref sectionPlane);
            PrepareSectionSurface(suspect.OtherSurface, sectionPlane);

            Surface s = (Surface)suspect.OtherSurface.Clone();
            var entry = default(Surface.SurfaceEntry);
            Surface.ConvertToNurbs(s, out entry.firstData, out entry.secondData, out entry.nurbsSurface);
            s = entry.nurbsSurface;
            s.ControlBoundingBox(out suspect.MinCorner, out suspect.MaxCorner);

            suspect.BoundaryDirection = new Vector3D(min.X, min.Y, min.Z);

            Plane pl;
            if (sectionPlane == null)
                pl = null;
            else
                pl = (Plane)sectionPlane.Clone();

            pl?.TransformBy(new Translation(-1 * suspect.BoundaryDirection));

            Surface.TranslateSurface(s, -1 * suspect.BoundaryDirection);

            suspect.OtherSurface = s;

            bool onlyFirstPieceMain;

            suspect.SurfacePatches = GetUpdatedFacesSurfaces(suspect.BoundaryDirection, true, true);

            UpdateConvexHull();
            suspect.OtherSurface.UpdateConvexHull();

            if (!UtilityEx.DoOverlapOrTouch(min, max, suspect.MinCorner, suspect.MaxCorner) &&
                !UtilityEx.DoOverlapOrTouch(ConvexHull, suspect.OtherSurface.ConvexHull))
                return new ICurve[0];

            suspect.OtherSurface.ControlBoundingBox(out suspect.MinCorner, out suspect.MaxCorner);

            var toSkip = new SortedSet<Tuple<int, int>>(new TupleComparer());

            var trimcurveslist = new List<ICurve>();
            var trimcurveslistbrep = new List<ICurve>();
            var trimcurveslistcrv = new List<ICurve>();

            for (int j = 0; j < suspect.SurfacePatches.GetLength(0); j++)
            {
                for (i = 0; i < suspect.SurfacePatches[j].GetLength(0); i++)
                {
                    for (int l = 0; l < suspect.SurfacePatches[j][i].Length; l++)
                    {
                        surfFace = suspect.SurfacePatches[j][i][l].nurbsSurface;
                        var face = j == 0 ? _faces[i] : _inners[j - 1][i];

                        surfFace.GetBoundingInfo();

                        surfFace.GetControlPolygon().ControlBoundingBox(out var minFace, out var maxFace);

                        Surface sectionSurface;
                        if (plane == null && pl != null)
                            sectionSurface = Surface.CreateInfinitePlane(pl, minFace, maxFace);
                        else
                            sectionSurface = suspect.OtherSurface;

                        onlyFirstPieceMain = true;

                        if (face.tangentFacesIndices != null)
                        {
                            toSkip.Add(new Tuple<int, int>(i, -1));
                        }
                        else if (!onlyFirstPiece)
                        {
                            ICurve[] crvsBrep = new ICurve[0];
                            ICurve[] crvsCrv = new ICurve[0];

                            sectionSurface.ControlBoundingBox(out var min1, out var max1);
                            var portion = Utility.IntersectionBox(minFace, maxFace, min1, max1, out _, out _).Diagonal * 1e-6;

                            if (sectionSurface is PlanarSurface)
                                onlyFirstPieceMain = Surface.IntersectBrepPlane(surfFace, sectionSurface, pl, false, portion, out crvsBrep, out crvsCrv);
                            else if (surfFace is PlanarSurface)
                                onlyFirstPieceMain = Surface.IntersectBrepPlane(sectionSurface, surfFace, ((PlanarSurface)surfFace).Plane, true, portion, out crvsCrv, out crvsBrep);

                            PlanarSurface planarSurfBrep = null, planarSurfPlane = null;

                            bool hasTabulationBrep = false, hasTabulationPlane = false;

                            Transformation transformBrepPreTab = null, trasformPlanePreTab = null;

                            if (onlyFirstPieceMain)
                            {
                                hasTabulationBrep = surfFace is TabulatedSurface && surfFace.IsPlanarTabulated(out planarSurfBrep, out transformBrepPreTab);
                                hasTabulationPlane = suspect.OtherSurface is TabulatedSurface && suspect.OtherSurface.IsPlanarTabulated(out planarSurfPlane, out trasformPlanePreTab);

                                if (hasTabulationBrep && hasTabulationPlane)
                                    onlyFirstPieceMain = Surface.IntersectBrepPlane(planarSurfPlane, planarSurfBrep, planarSurfBrep.Plane, true, portion, out crvsCrv, out crvsBrep);
                                else if (hasTabulationBrep)
                                    onlyFirstPieceMain = Surface.IntersectBrepPlane(suspect.OtherSurface, planarSurfBrep, planarSurfBrep.Plane, true, portion, out crvsCrv, out crvsBrep);
                                else if (hasTabulationPlane)
                                    onlyFirstPieceMain = Surface.IntersectBrepPlane(surfFace, planarSurfPlane, planarSurfPlane.Plane, false, portion, out crvsBrep, out crvsCrv);
                            }

                            if (!onlyFirstPieceMain)
                            {
                                toSkip.Add(new Tuple<int, int>(i, -1));

                                if (crvsBrep.Length > 0)
                                {
                                    if (transformBrepPreTab != null)
                                        transformBrepPreTab.Invert();

                                    if (trasformPlanePreTab != null)
                                        trasformPlanePreTab.Invert();

                                    for (int k = 0; k < crvsBrep.Length; k++)
                                    {
                                        trimCurveBrep = (TrimCurve)crvsBrep[k];
                                        trimCurveCrv = (TrimCurve)crvsCrv[k];
                                        curve = trimCurveBrep != null ? trimCurveBrep.Edge : null;

                                        if (trimCurveBrep != null && trimCurveCrv != null)
                                        {
                                            if (transformBrepPreTab != null)
                                            {
                                                trimCurveBrep.TransformBy(transformBrepPreTab);
                                            }

                                            trimCurveBrep.originalSurface = surfFace;

                                            if (trasformPlanePreTab != null)
                                            {
                                                trimCurveCrv.TransformBy(trasformPlanePreTab);
                                            }

                                            trimCurveCrv.originalSurface = suspect.OtherSurface;

                                            trimCurveBrep.FaceInfo = new FaceInfo() { faceIndex = i, loopIndex = l, innerIndex = k };

                                            trimCurveBrep.startIp = new InitialPoint(curve.StartPoint.X, curve.StartPoint.Y, curve.StartPoint.Z, trimCurveBrep.StartPoint.X, trimCurveBrep.StartPoint.Y, trimCurveCrv.StartPoint.X, trimCurveCrv.StartPoint.Y);
                                            trimCurveBrep.endIp = new InitialPoint(curve.EndPoint.X, curve.EndPoint.Y, curve.EndPoint.Z, trimCurveBrep.EndPoint.X, trimCurveBrep.EndPoint.Y, trimCurveCrv.EndPoint.X, trimCurveCrv.EndPoint.Y);
                                            trimCurveCrv.startIp = new InitialPoint(curve.StartPoint.X, curve.StartPoint.Y, curve.StartPoint.Z, trimCurveBrep.StartPoint.X, trimCurveBrep.StartPoint.Y, trimCurveCrv.StartPoint.X, trimCurveCrv.StartPoint.Y);
                                            trimCurveCrv.endIp = new InitialPoint(curve.EndPoint.X, curve.EndPoint.Y, curve.EndPoint.Z, trimCurveBrep.EndPoint.X, trimCurveBrep.EndPoint.Y, trimCurveCrv.EndPoint.X, trimCurveCrv.EndPoint.Y);

                                            RoundInitialPointUV(surfFace, i, -1, trimCurveBrep, trimCurveCrv);                                            

                                            trimcurveslist.Add(curve);
                                            trimcurveslistbrep.Add(trimCurveBrep);
                                            trimcurveslistcrv.Add(trimCurveCrv);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            BuildTrimCurves(suspect.OtherSurface, null, -1, suspect.SurfacePatches, suspect.BoundaryDirection, out var intersector, true, false, toSkip);

            suspect.PairPoints = intersector.ToArray();

            int destLength = suspect.PairPoints.Length;
            
            if (destLength == 0 && trimcurveslist.Count == 0)
                return new ICurve[0];

            suspect.ResultTrims = new List<ICurve>[destLength];
            suspect.FirstTrims = new List<ICurve>[destLength];
            suspect.SecondTrims = new List<ICurve>[destLength];

            if (destLength != 0)
            {
                for (int j = 0; j < suspect.PairPoints.Length; j++)
                {
                    var kvp = suspect.PairPoints[j];
                    var pointsOnCurves = kvp.Value;
                    var curveOnFaceData = kvp.Key;
                    var faceSurface = suspect.SurfacePatches[curveOnFaceData.innerIndex][curveOnFaceData.faceIndex][curveOnFaceData.loopIndex].nurbsSurface;
                    faceSurface.ControlBoundingBox(out var min1, out var max1);

                    suspect.ResultTrims[j] = new List<ICurve>();
                    suspect.FirstTrims[j] = new List<ICurve>();
                    suspect.SecondTrims[j] = new List<ICurve>();

                    Point3D minIntr, maxIntr;
                    var portion = Utility.IntersectionBox(min1, max1, suspect.MinCorner, suspect.MaxCorner, out minIntr, out maxIntr).Diagonal;
                    var currentFace = curveOnFaceData.innerIndex == 0 ? _faces[curveOnFaceData.faceIndex] : Inners[curveOnFaceData.innerIndex - 1][curveOnFaceData.faceIndex];

                    Plane planarSurfacePlane = null;

                    if (currentFace.planeAlreadySet)
                    {
                        if (currentFace.plane != null)
                        {
                            planarSurfacePlane = (Plane)currentFace.plane.Clone();
                            planarSurfacePlane.Translate(-1 * suspect.BoundaryDirection);
                        }
                    }
                    else
                    {
                        if (faceSurface.IsPlanar(portion * 1e-9, out planarSurfacePlane))
                        {
                            currentFace.plane = (Plane)planarSurfacePlane.Clone();
                            currentFace.plane.Translate(suspect.BoundaryDirection);
                        }

                        currentFace.planeAlreadySet = true;
                    }

                    Surface.ProjectIPsToOtherSurface(faceSurface, suspect.OtherSurface, planarSurfacePlane, _rebuildTol, pointsOnCurves, portion);

                    if (pointsOnCurves.Count > 0)
                    {
                        var toCreatePointsOnCurves = new List<Point3D>();

                        ProcessInitialPoints(pointsOnCurves, faceSurface, suspect.OtherSurface, portion, suspect.BoundaryDirection, intersector, null, ref toCreatePointsOnCurves, curveOnFaceData.faceIndex);

                        suspect.PairPoints[j] = new KeyValuePair<FaceInfo, List<Point3D>>(kvp.Key, toCreatePointsOnCurves);
                    }
                }

                #region Parallel regeneration
                var oldRm = RegenMode;

                RegenMode = regenType.RegenAndCompile;

                int cpuCount = UtilityEx.GetCpuCount(destLength, out suspect.RangeStart, out suspect.RangeEnd);
                suspect.CurrentIndex = new int[cpuCount];
                Parallel.For(0, cpuCount, suspect.ProcessBoundaryRange);

                RegenMode = oldRm;
                #endregion
            }

            var outputCurves = new List<ICurve>();
            var outputTrimCurvesBrep = new List<ICurve>();
            var outputTrimCurvesCrv = new List<ICurve>();

            Transformation transl = new Translation(suspect.BoundaryDirection);

            for (int p = 0; p < trimcurveslist.Count; p++)
            {
                ((Entity)((TrimCurve)trimcurveslistbrep[p]).Edge).TransformBy(transl);
                ((Entity)((TrimCurve)trimcurveslistcrv[p]).Edge).TransformBy(transl);
            }

            outputCurves.AddRange(trimcurveslist);
            outputTrimCurvesBrep.AddRange(trimcurveslistbrep);
            outputTrimCurvesCrv.AddRange(trimcurveslistcrv);

            for (int p = 0; p < suspect.ResultTrims.Length; p++)
            {
                if (suspect.ResultTrims[p] != null)
                {
                    for (int k = 0; k < suspect.ResultTrims[p].Count; k++)
                    {
                        outputCurves.Add(suspect.ResultTrims[p][k]);

                        if (suspect.FirstTrims[p] != null && suspect.FirstTrims[p].Count > 0)
                        {
                            var trimbrep = (TrimCurve)suspect.FirstTrims[p][k];
                            var trimcrv = (TrimCurve)suspect.SecondTrims[p][k];

                            ((Entity)trimbrep.Edge).TransformBy(transl);
                            ((Entity)trimcrv.Edge).TransformBy(transl);

                            outputTrimCurvesBrep.Add(trimbrep);
                            outputTrimCurvesCrv.Add(trimcrv);
                        }
                    }
                }
            }

            if (outputCurves.Count > 0)
            {
                MergeCurvesOnSameSplitEdge(ref outputCurves, ref outputTrimCurvesBrep, ref outputTrimCurvesCrv, _rebuildTol);

                if (outputTrimCurvesBrep.Count == outputTrimCurvesCrv.Count)
                {
                    trimCurvesBrep = outputTrimCurvesBrep.ToArray();
                    trimCurvesPlane = outputTrimCurvesCrv.ToArray();
                }

                var chained = UtilityEx.GetCurvesPartitionedByContinuity(outputCurves, _rebuildTol, false, true);

                ICurve[] output = new ICurve[chained.Count];

                for (int k = 0; k < chained.Count; k++)
                {
                    var list = chained[k];

                    if (list.Count == 1)
                    {
                        output[k] = list[0];
                    }
                    else
                    {
                        var listOfIC = new List<ICurve>();

                        foreach (var c in list)
                        {
                            foreach (var ic in c.GetIndividualCurves())
                            {
                                listOfIC.Add(ic);
                            }
                        }

                        output[k] = new CompositeCurve(listOfIC, false);
                    }
                }

                return output;
            }

            return new ICurve[0];
        }

        private static bool IsCurveTangentToSurfaces(ICurve c, Surface me, Surface other, double tolerance)
        {
            if (c != null)
            {
                me.PointInversion(c.StartPoint, tolerance, out var uu, out var vv);
                other.PointInversion(c.StartPoint, tolerance, out var uu1, out var vv1);

                var normal = me.Normal(uu, vv);
                var normal1 = other.Normal(uu1, vv1);

                var crossed = Vector3D.Cross(normal, normal1);
                crossed.Normalize();
                c.StartTangent.Normalize();
                return Vector3D.Dot(crossed, c.StartTangent) < 1e-9;
            }

            return false;
        }

        private void ProcessInitialPoints(List<Point3D> pointsOnCurves, Surface faceSurface, Surface mainSurface, double portion, Vector3D shift, Dictionary<FaceInfo, List<Point3D>> intersector, bool? overrideIsReverse, ref List<Point3D> toCreatePointsOnCurves, int faceIndex)
        {
            var toSkip = new List<Point3D>();

            for (int l = 0; l < pointsOnCurves.Count; l++)
            {
                var toCreate = (InitialPoint)pointsOnCurves[l];

                bool ToFun = true;

                Edge edge = null;

                if (toCreate.edgeIndexWhereTheCurveIs > -1)
                {
                    edge = Edges[toCreate.edgeIndexWhereTheCurveIs];
                    ToFun = edge.Parents.Length > 1 && edge.Parents[0] == edge.Parents[1];
                }

                var isReverse = overrideIsReverse.HasValue ? overrideIsReverse.Value : !toCreate.toRevUV;

                if (!toCreate.preUVcomputed)
                {
                    bool needsFunCheck = isReverse ? Surface.ProjectSuspectIPReversed(toCreate, faceSurface, mainSurface, portion) == Surface.ProjectionResult.Full
                                                   : Surface.ProjectSuspectIP(toCreate, faceSurface, mainSurface, portion) == Surface.ProjectionResult.Full;

                    Surface.ProjectSuspectIP2(toCreate, faceSurface, mainSurface, toSkip, portion, isReverse, needsFunCheck, ToFun);

                    toCreate.preUVcomputed = true;
                }
                else
                {
                    Surface.ProjectSuspectIP2(toCreate, faceSurface, mainSurface, toSkip, portion, isReverse, true, ToFun);
                }

                Surface.ProjectSuspectIP1(toCreate, faceSurface, true, portion);
                Surface.ProjectSuspectIP1(toCreate, mainSurface, false, portion);
            }

            Surface.CollectSuspectIPs(faceSurface, mainSurface, portion, toSkip, shift, true, ref toCreatePointsOnCurves);
        }

        private void PropagateInitialPoint(InitialPoint nurbsControlPoint, Point3D givenPoint, Surface faceSurface, Dictionary<FaceInfo, List<Point3D>> intersector, bool isReverse, int faceIndex)
        {
            if (Edges[nurbsControlPoint.edgeIndexWhereTheCurveIs].Parents.Length < 2)
                return;

            int me;

            if (faceIndex == Edges[nurbsControlPoint.edgeIndexWhereTheCurveIs].Parents[0])
                me = Edges[nurbsControlPoint.edgeIndexWhereTheCurveIs].Parents[1];
            else
                me = Edges[nurbsControlPoint.edgeIndexWhereTheCurveIs].Parents[0];

            InitialPoint otherPointSimilarToMe = null;

            Point3D min, max;

            if (nurbsControlPoint.curveWhereTheSuspectIs != null)
                nurbsControlPoint.curveWhereTheSuspectIs.ControlBoundingBox(out min, out max);
            else
                faceSurface.ControlBoundingBox(out min, out max);

            double tol = new Size3D(min, max).Diagonal * 1e-9;

            bool found = false;

            foreach (var kvp in intersector)
            {
                if (kvp.Key.faceIndex == me)
                {
                    foreach (InitialPoint item in kvp.Value)
                    {
                        if (item.edgeIndexWhereTheCurveIs == nurbsControlPoint.edgeIndexWhereTheCurveIs &&
                            item.DistanceTo(givenPoint) < tol && !item.preUVcomputed)
                        {
                            otherPointSimilarToMe = item;

                            found = true;
                            break;
                        }
                    }
                }
            }

            if (found)
            {
                var master = otherPointSimilarToMe.startPointCurveOwner;

                master.Project(nurbsControlPoint, out var newu, out var newv);

                otherPointSimilarToMe.preUVcomputed = true;

                var res = master.Evaluate(newu, newv, 1);
                var masterder = res[1, 0];
                var masterderV = res[0, 1];

                if (isReverse)
                {
                    var myres = faceSurface.Evaluate(nurbsControlPoint.u, nurbsControlPoint.v, 1);
                    var meder = myres[1, 0];
                    var mederV = myres[0, 1];

                    Surface.ProjectSuspectIPPass2(otherPointSimilarToMe, nurbsControlPoint.u, nurbsControlPoint.v, newu, newv, null, 1, nurbsControlPoint, meder, mederV, masterder, masterderV);
                }
                else
                {
                    var other1res = faceSurface.Evaluate(nurbsControlPoint.s, nurbsControlPoint.t, 1);
                    var mederOther = other1res[1, 0];
                    var masterderVOther = other1res[0, 1];

                    Surface.ProjectSuspectIPPass2(otherPointSimilarToMe, newu, newv, nurbsControlPoint.s, nurbsControlPoint.t, null, 1, nurbsControlPoint, masterder, masterderV, mederOther, masterderVOther);
                }
            }
        }

        private void BuildTrimCurves(Surface planarSurface, Brep brepOther, int faceIndexOther, Surface.SurfaceEntry[][][] otherSurfaces, Vector3D shift, out Dictionary<FaceInfo, List<Point3D>> pointsOnCurvesSuspect, bool ignore180, bool includeMatches, SortedSet<Tuple<int, int>> toSkip)
        {
            pointsOnCurvesSuspect = new Dictionary<FaceInfo, List<Point3D>>();

            bool checkTangent = false;
            Plane plane = null;

            var bounds = planarSurface.GetBoundingInfo();

            Point3D min, max;

            if (bounds.BoxMin != null)
            {
                min = bounds.BoxMin;
                max = bounds.BoxMax;
            }
            else
            {
                bounds.ControlBoundingBox(out min, out max);

                bounds.boxMin = min;
                bounds.boxMax = max;
            }

            var bbIntersectionDiagonal = new Size3D(min, max).Diagonal;

            var tol = bbIntersectionDiagonal * 1e-9;
            double maxRebuildChord = bbIntersectionDiagonal / 500;

            if (faceIndexOther > -1)
            {
                var theFace = brepOther.Faces[faceIndexOther];

                if (theFace.planeAlreadySet && theFace.plane != null)
                {
                    plane = (Plane)theFace.plane.Clone();
                    plane.Translate(-1 * shift);
                }
                else if (!theFace.planeAlreadySet)
                {
                    if (planarSurface.IsPlanar(tol, out plane))
                    {
                        theFace.plane = (Plane)plane.Clone();
                        theFace.plane.Translate(shift);
                    }

                    theFace.planeAlreadySet = true;
                }

                if (theFace.tangentFacesIndices != null)
                    checkTangent = true;
            }
            else if (planarSurface.IsPlanar(tol, out plane))
                checkTangent = true;

            var iaBrep = new CurveTrimmer();
            bool tangentFace;

            for (int ii = 0; ii < Edges.Length; ii++)
            {
                Edge edge = Edges[ii];
                if (edge.Parents == null || edge.SplitStatus == SplitEdgeStatus.OnBothEdges)
                    continue;

                int skipped = -1;

                if (toSkip != null)
                {
                    var firstPair = ignore180 ? new Tuple<int, int>(edge.Parents[0], faceIndexOther) : new Tuple<int, int>(faceIndexOther, edge.Parents[0]);
                    bool skipFirst = toSkip.Contains(firstPair);
                    bool skipSecond = false;

                    if (edge.Parents.Length == 2)
                    {
                        var secondPair = ignore180 ? new Tuple<int, int>(edge.Parents[1], faceIndexOther) : new Tuple<int, int>(faceIndexOther, edge.Parents[1]);
                        skipSecond = toSkip.Contains(secondPair);
                    }

                    if (includeMatches)
                    {
                        if (skipFirst || skipSecond)
                            continue;
                    }
                    else
                    {
                        if (skipFirst && skipSecond)
                            continue;

                        skipped = skipFirst ? 0 : skipSecond ? 1 : -1;
                    }
                }

                tangentFace = false;

                foreach (int p in edge.Parents)
                {
                    tangentFace |= Faces[p].tangentFacesIndices != null;
                }

                if (checkTangent)
                {
                    bool ok = true;
                    for (int p = 0; p < edge.Parents.Length; p++)
                    {
                        var tgF = Faces[edge.Parents[p]].tangentFacesIndices;
                        if (tgF != null)
                        {
                            for (int pp = 0; pp < tgF.Count; pp++)
                            {
                                var identical = tgF[pp] == faceIndexOther;
                                ok &= !identical;
                            }
                        }
                    }

                    if (!ok)
                        continue;
                }

                // Get curve from edge
                ICurve curve;
                if (shift.IsZero)
                    curve = edge.Curve;
                else
                {
                    curve = (ICurve)((Entity)edge.Curve).Clone();
                    ((Entity)curve).TransformBy(new Translation(-1 * shift));
                }

                // Get the surface of the first parent face
                var surfaces1 = new Surface[otherSurfaces[edge.ShellIndex][edge.Parents[0]].Length];

                for (int i = 0; i < surfaces1.Length; i++)
                {
                    var tmp = otherSurfaces[edge.ShellIndex][edge.Parents[0]][i];

                    if (tmp.nurbsSurface == null)
                    {
                        Surface.ConvertToNurbs(tmp.originalSurface, out tmp.firstData, out tmp.secondData, out tmp.nurbsSurface);

                        otherSurfaces[edge.ShellIndex][edge.Parents[0]][i] = tmp;
                    }

                    surfaces1[i] = tmp.nurbsSurface;
                }

                // Get the surface of the second parent face
                var surfaces2 = new Surface[0];

                if (edge.Parents.Length > 1)
                {
                    surfaces2 = new Surface[otherSurfaces[edge.ShellIndex][edge.Parents[1]].Length];

                    for (int i = 0; i < surfaces2.Length; i++)
                    {
                        var tmp = otherSurfaces[edge.ShellIndex][edge.Parents[1]][i];

                        if (tmp.nurbsSurface == null)
                        {
                            Surface.ConvertToNurbs(tmp.originalSurface, out tmp.firstData, out tmp.secondData, out tmp.nurbsSurface);

                            otherSurfaces[edge.ShellIndex][edge.Parents[1]][i] = tmp;
                        }

                        surfaces2[i] = tmp.nurbsSurface;
                    }
                }

                bool compareSameSurface = edge.Parents.Length <= 1 || edge.Parents[0] == edge.Parents[1];

                Surface surf1 = null;
                Surface surf2 = null;
                int subdivisions1 = 0;
                int subdivisions2 = 0;
                int firstSide = 0;
                int secondSide = 1;

                FindCurveOnFace(surfaces1, out surf1, ii, false, ref subdivisions1, out TrimCurve trim1);
                FindCurveOnFace(surfaces2, out surf2, ii, compareSameSurface, ref subdivisions2, out TrimCurve trim2);

                if (surf1 == null || skipped == 0)
                {
                    if (surf2 == null || skipped == 1)
                        continue;

                    surf1 = surf2;
                    subdivisions1 = subdivisions2;
                    trim1 = trim2;
                    firstSide = 1;

                    surf2 = null;
                    subdivisions2 = -1;
                    trim2 = null;
                    secondSide = 0;
                }

                ((IGeometryBounds)curve).GetBb(out Point3D minc, out Point3D maxc);

                bool overlaps = Utility.DoOverlapOrTouchWithIntersectionBox(minc, maxc, min, max, out Size3D intersectionSize);
                var IPsAdded = new Point3D[0];

                if (overlaps)
                {
                    var maxCurveDiagonal = new Size3D(minc, maxc).Diagonal;
                    var chord = intersectionSize.Diagonal > _rebuildTol ? intersectionSize.Diagonal : maxCurveDiagonal;
                    bounds.UpdateConvexHull();

                    if (!UtilityEx.DoOverlapOrTouch(Edge.CreateSegment(curve, maxCurveDiagonal), bounds.ConvexHull) ||
                        IsCircleOnCoaxialSurface(planarSurface, curve, chord * _rebuildTol))
                        continue;

                    if (trim1 == null)
                    {
                        trim1 = curve.GetNurbsForm().GetTrimCurve();
                        trim1.Edge = curve;
                    }

                    if (trim2 == null)
                    {
                        trim2 = curve.GetNurbsForm().GetTrimCurve();
                        trim2.Edge = curve;
                    }

                    var suspectNurbs = (trim1 != null ? trim1.Edge : curve).GetNurbsForm();

                    IPsAdded = iaBrep.GetSuspectIPs(suspectNurbs, planarSurface, plane, chord, trim1, surf1, Math.Min(maxRebuildChord, chord / 100d));

                    // Fix IPs that are at curve end.
                    if (checkTangent | tangentFace)
                    {
                        for (int l = 0; l < IPsAdded.Length; l++)
                        {
                            var newEndIP = (InitialPoint)IPsAdded[l].Clone();
                            newEndIP.TransformBy(new Translation(shift));

                            Vertex sp = (Vertex)Vertices[edge.StartPointIndex];
                            Vertex ep = (Vertex)Vertices[edge.EndPointIndex];

                            double newTol = chord * 1e-6;

                            if (Point3D.AreEqual(newEndIP, sp, newTol))
                            {
                                for (int o = 0; o < sp.Parents.Length; o++)
                                {
                                    if (sp.Parents[o] != ii)
                                    {
                                        var ed = Edges[sp.Parents[o]];

                                        if (SplitsOnBothParentFaces(faceIndexOther, ed))
                                        {
                                            ((InitialPoint)IPsAdded[l]).touchesBorder = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (Point3D.AreEqual(newEndIP, ep, newTol))
                            {
                                for (int o = 0; o < ep.Parents.Length; o++)
                                {
                                    if (ep.Parents[o] != ii)
                                    {
                                        var ed = Edges[ep.Parents[o]];

                                        if (SplitsOnBothParentFaces(faceIndexOther, ed))
                                        {
                                            ((InitialPoint)IPsAdded[l]).touchesBorder = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (tangentFace && faceIndexOther != -1 && !((InitialPoint)IPsAdded[l]).touchesBorder)
                            {
                                var iaFace = brepOther.Faces[faceIndexOther];
                                for (int j = 0; j < iaFace.Loops.Length; j++)
                                {
                                    for (int c = 0; c < iaFace.Loops[j].Segments.Length; c++)
                                    {
                                        var ed = brepOther.Edges[iaFace.Loops[j].Segments[c].CurveIndex];
                                        ICurve otherEdge = ed.Curve;

                                        otherEdge.ClosestPointTo(newEndIP, out var t);
                                        var otherEdgePointOnCurve = otherEdge.PointAt(t);

                                        if (Point3D.AreEqual(newEndIP, otherEdgePointOnCurve, newTol))
                                        {
                                            for (int p = 0; p < edge.Parents.Length; p++)
                                            {
                                                if (brepOther.SplitsOnBothParentFaces(edge.Parents[p], ed))
                                                {
                                                    ((InitialPoint)IPsAdded[l]).touchesBorder = true;
                                                    break;
                                                }
                                            }

                                            if (((InitialPoint)IPsAdded[l]).touchesBorder) break;
                                        }
                                    }
                                    if (((InitialPoint)IPsAdded[l]).touchesBorder) break;
                                }
                            }
                        }
                    }
                }

                if (faceIndexOther == -1 || overlaps)
                {
                    if (skipped != firstSide) AddIPsListToDict(pointsOnCurvesSuspect, IPsAdded, edge, firstSide, subdivisions1, ii, trim1, surf1, ignore180);
                    if (surf2 != null && skipped != secondSide) AddIPsListToDict(pointsOnCurvesSuspect, IPsAdded, edge, secondSide, subdivisions2, ii, trim2, surf2, ignore180);
                }
            }
        }

        internal static bool IsCircleOnCoaxialSurface(Surface me, ICurve b, double linTol)
        {
            var planarSurfaceIsCyl = me is CylindricalSurface;
            var planarSurfaceIsTab = me is TabulatedSurface;

            if (b is Circle c && (planarSurfaceIsCyl || planarSurfaceIsTab))
            {
                if (planarSurfaceIsCyl)
                {
                    var cyl = (CylindricalSurface)me;
                    if (Vector3D.AreParallel(cyl.Axis, c.Plane.AxisZ))
                    {
                        var segment = new Segment3D(cyl.Center, cyl.Center + cyl.Axis);
                        var t = segment.Project(c.Center);
                        if (Point3D.Distance(segment.PointAt(t), c.Center) < linTol / 10d)
                            return true;
                    }
                }
                else if (planarSurfaceIsTab)
                {
                    var tab = (TabulatedSurface)me;
                    if (tab.Directrix is Circle d)
                    {
                        if (Vector3D.AreParallel(d.Plane.AxisZ, c.Plane.AxisZ))
                        {
                            var segment = new Segment3D(d.Center, d.Center + d.Plane.AxisZ);
                            var t = segment.Project(c.Center);
                            if (Point3D.Distance(segment.PointAt(t), c.Center) < linTol / 10d)
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion
#pragma warning restore CA1822 // Mark members as static
    }
}
