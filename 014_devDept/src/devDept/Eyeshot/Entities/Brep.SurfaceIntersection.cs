/*
 * Intersects this Brep with a tool surface or plane and returns the intersection curves,
 * optionally also the matching trim curves on the Brep faces and on the tool. Trim moves the tool
 * and clones of every face surface by minus the Brep's minimum box corner. It then collects
 * starting points where the tool crosses each Brep edge, grouped by shell, face and surface. Each
 * group is either solved directly (planar or tabulated cases) or prepared for tracing by a
 * parallel worker. The worker shares state through instance fields (groups, eindex, tindex,
 * rindex, compute, workMod, iterPerThread, cycleRest), so those fields must be filled before
 * Parallel.For runs. The traced curves are moved back, connected and chained into single or
 * composite curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using devDept.Serialization;
using devDept.Geometry;
using devDept.Graphics;
using System.Runtime.CompilerServices;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Boundary Representation (BREP) representing a solid.
    /// </summary>
    public partial class Brep : Entity, IFace, IFaceSelectable
    {
        #region Trim

        /// <summary>
        /// Computes the intersection curves between this Brep and a surface or a plane.
        /// </summary>
        /// <param name="surface">Surface that defines the tool for the operation. Either a Surface or a Plane parameters must be non null.</param>
        /// <param name="plane">Plane that defines the tool for the operation. Either a Surface or a Plane parameters must be non null.</param>
        /// <param name="skipDirectCurves">If true the intersection curves are not computed directly between planar or tabulated surfaces.</param>
        /// <param name="faceCurves">Trimmed curves on the faces of this Brep.</param>
        /// <param name="toolCurves">Trimmed curves on the tool surface.</param>
        /// <returns>Array of curves resulting from the intersection.</returns>
        ICurve[] Trim(Surface surface, Plane plane, bool skipDirectCurves, out ICurve[] faceCurves, out ICurve[] toolCurves)
        {
            int i, j, k;
            // One empty TrimCurve array seeds both out parameters, so every early return hands
            // back empty arrays rather than null.
            ICurve[] curves = new TrimCurve[] { };
            faceCurves = toolCurves = curves;

            // Runs before boxMin/boxMax, the face surfaces or Edges are read below.
            Rebuild(0, true);

            Surface surf, surfTemp = null;
            double sstol;
            Point3D min, max;

            // Uses the cached box only when both corners are set, otherwise measures it.
            if (boxMin != null && boxMax != null)
            {
                min = boxMin;
                max = boxMax;
            }
            else
                BoundingBox(out min, out max);

            if (surface == null)
            {
                surf = Surface.CreatePlanar(plane, min, max); //create plane relatively big to intesect all the surfaces of the brep
            }
            else
            {
                surf = surface;
            }
            // plane is passed by ref, so surfPlane below is cloned from whatever plane holds after
            // this call.
            UnifyNormals(surf, ref plane); 

            // To avoid rebounding with changing plane all surface are translated to 0
            surfTemp = (Surface)surf.Clone();
            surfTemp.CopySurfacePropertiesFrom(surf);

            // Works from the parametric base surface of the clone rather than the clone itself.
            Surface.GetParametricBaseSurface(surfTemp, out _, out _, out Surface baseSurf);
            surfTemp = baseSurf;

            Point3D surfMin, surfMax;
            // Measured before the translation below, so this box is in the same frame as min/max
            // for the first overlap test.
            surfTemp.ControlBoundingBox(out surfMin, out surfMax);

            // The Brep box minimum becomes the shift vector. For min = (100, 50, 0), a point at
            // (101, 51, 0) becomes (1, 1, 0), and results are moved back by the same vector at the
            // end.
            Vector3D globalSurfTrans = new Vector3D(min.X, min.Y, min.Z);
            Plane surfPlane = plane == null ? null : (Plane)plane.Clone();

            if (surfPlane != null)
                surfPlane.TransformBy(new Translation(-1 * globalSurfTrans));

            Surface.Translate(surfTemp, -1 * globalSurfTrans);

            surf = surfTemp;

            // Clones of all face surfaces, indexed [shell][face][surface], shifted by the same
            // vector as the tool, so all later geometry shares one frame.
            GroupsForTraverse = getGroupsForTraverse(globalSurfTrans, true);

            ClearUnsetCurvePointForm();

            surf.ClearUnsetCurvePointForm();

            // The test uses &&, so the method stops only when both the box test and the hull test
            // report no contact; either contact alone lets it continue.
            if (!UtilityEx.DoOverlapOrTouch(min, max, surfMin, surfMax) && !UtilityEx.DoOverlapOrTouch(ConvexHull, surf.ConvexHull))
            {
                return new ICurve[0];
            }

            // Re-measured after the translation, so surfMin/surfMax now match the shifted face
            // surfaces used further down.
            surf.ControlBoundingBox(out surfMin, out surfMax);

            // Intersecting brep with surface creating dictionary structure as to know which part of each topological face is alive.
            groupFacePointsToTraverse(surf, null, -1, GroupsForTraverse, globalSurfTrans, out Dictionary<AdjacentSurface, List<Point3D>> facetopointDic, true);

            // Create a group of initial points for each face of the topology of this brep and for each surface of each brep face.
            groups = facetopointDic.ToArray();
            int nFaceGroups = groups.Length;

            // No edge met the tool, so there is nothing to trace.
            if (nFaceGroups == 0)
            {
                return new ICurve[] { };
            }

            // One slot per group, filled in lockstep: eindex holds 3D curves, tindex the trim
            // curves on the Brep face and rindex those on the tool.
            eindex = new List<ICurve>[nFaceGroups];
            tindex = new List<ICurve>[nFaceGroups];
            rindex = new List<ICurve>[nFaceGroups];
            // compute[i] starts true and only the direct-curve calls below can turn it off.
            compute = new bool[nFaceGroups];
            for (i = 0; i < groups.Length; i++)
            {   // Creates the trim curvesfor the i-th face in the topology
                KeyValuePair<AdjacentSurface, List<Point3D>> kvp = groups[i];
                List<Point3D> initpoints = kvp.Value;
                AdjacentSurface afs = kvp.Key;
                // Despite its name, this is any surface of the face, taken from the shifted
                // clones.
                Surface planarFace = GroupsForTraverse[afs.ShellIndex][afs.FaceIndex][afs.SurfaceIndex];
                planarFace.ControlBoundingBox(out Point3D facemin, out Point3D facemax);
                eindex[i] = new List<ICurve>();
                tindex[i] = new List<ICurve>();
                rindex[i] = new List<ICurve>();
                compute[i] = true;
                if (!skipDirectCurves)
                {   
                    ICurve[] st = new ICurve[] { };
                    ICurve[] pl = new ICurve[] { };
                    Surface intcrv;
                    // For a plane tool, a fresh planar patch sized to this face's box is built
                    // from the shifted plane, instead of reusing the patch sized to the whole
                    // Brep.
                    if (surface == null && surfPlane != null)
                        intcrv = Surface.CreatePlanar(surfPlane, facemin, facemax);
                    else
                        intcrv = surf;

                    intcrv.ControlBoundingBox(out Point3D currentmin, out Point3D currentmax);
                    Utility.IntersectionBox(facemin, facemax, currentmin, currentmax, out Point3D intmin, out Point3D intmax);
                    // Tolerance is 1e-6 of the diagonal of the overlap box. For a 10×10×10 overlap
                    // the diagonal is about 17.32, giving about 1.732e-5.
                    sstol = new Size3D(intmin, intmax).Diagonal * 1.0e-6;

                    // When the face is the planar one, the surfaces are passed in swapped order,
                    // and so are the out arrays, so st always receives the face-side curves and pl
                    // the tool-side curves. If neither surface is planar, compute stays true and
                    // st stays empty.
                    if (intcrv is PlanarSurface)
                    {
                        compute[i] = Surface.CreateBoooleanCurves(planarFace, intcrv, surfPlane, false, sstol, out st, out pl);
                    }
                    else if (planarFace is PlanarSurface)
                    {
                        compute[i] = Surface.CreateBoooleanCurves(intcrv, planarFace, ((PlanarSurface)planarFace).Plane, true, sstol, out pl, out st);
                    }

                    PlanarSurface planarfd1 = null;
                    PlanarSurface planarfd2 = null;
                    bool tubs1 = false;
                    bool tubs2 = false;
                    Transformation tinvpd1 = null;
                    Transformation tinvpd2 = null;

                    if (compute[i])
                    {
                        // A tabulated surface is handled through its planar driver when one can be
                        // obtained, together with a transformation for that driver.
                        tubs1 = (planarFace is TabulatedSurface) && planarFace.TryGetPlanarSurfaceDriver(out planarfd1, out tinvpd1);
                        tubs2 = (surf is TabulatedSurface) && surf.TryGetPlanarSurfaceDriver(out planarfd2, out tinvpd2);

                        // All three cases keep the same convention as above: st receives the face
                        // side, pl the tool side.
                        if (tubs1 && tubs2)
                        {
                            compute[i] = Surface.CreateBoooleanCurves(planarfd2, planarfd1, planarfd1.Plane, true, sstol, out pl, out st);
                        }
                        else if (tubs1)
                        {
                            compute[i] = Surface.CreateBoooleanCurves(surf, planarfd1, planarfd1.Plane, true, sstol, out pl, out st);
                        }
                        else if (tubs2)
                        {
                            compute[i] = Surface.CreateBoooleanCurves(planarFace, planarfd2, planarfd2.Plane, false, sstol, out st, out pl);
                        }
                    }

                    // Direct curves, when found, replace tracing for this group, ending with
                    // continue. An empty st falls through to preparing initial points when compute
                    // is still true.
                    if (st.Length != 0)
                    {
                        // Inverted in place once, before the loop, and then applied to every trim
                        // curve that came from the corresponding driver.
                        if (tinvpd1 != null)
                            tinvpd1.Invert();

                        if (tinvpd2 != null)
                            tinvpd2.Invert();

                        for (j = 0; j < st.Length; j++)
                        {
                            // pl[j] is read with the same index as st[j], relying on both outputs
                            // coming back pairwise.
                            TrimCurve trimcurve = (TrimCurve)st[j];
                            TrimCurve trimcurve2 = (TrimCurve)pl[j];
                            ICurve boundcurve = trimcurve != null ? trimcurve.Edge : null;
                            if (trimcurve != null && trimcurve2 != null)
                            {
                                if (tinvpd1 != null)
                                {
                                    trimcurve.TransformBy(tinvpd1);
                                }

                                // originalSurface records the base surface when there is one,
                                // otherwise the surface itself.
                                if (planarFace.GetBaseSurface() is Surface)
                                    trimcurve.originalSurface = (Surface)planarFace.GetBaseSurface();
                                else
                                    trimcurve.originalSurface = planarFace;

                                if (tinvpd2 != null)
                                {
                                    trimcurve2.TransformBy(tinvpd2);
                                }

                                if (surf.GetBaseSurface() is Surface)
                                    trimcurve2.originalSurface = (Surface)surf.GetBaseSurface();
                                else
                                    trimcurve2.originalSurface = surf;

                                trimcurve.FaceInfo = afs;
                                // Both trim curves get identical start and end InitialPoints: the
                                // 3D point from the edge, the face (u, v) from trimcurve and the
                                // tool (u, v) from trimcurve2.
                                trimcurve.startIp = new InitialPoint(boundcurve.StartPoint.X, boundcurve.StartPoint.Y, boundcurve.StartPoint.Z, trimcurve.StartPoint.X, trimcurve.StartPoint.Y, trimcurve2.StartPoint.X, trimcurve2.StartPoint.Y);
                                trimcurve.endIp = new InitialPoint(boundcurve.EndPoint.X, boundcurve.EndPoint.Y, boundcurve.EndPoint.Z, trimcurve.EndPoint.X, trimcurve.EndPoint.Y, trimcurve2.EndPoint.X, trimcurve2.EndPoint.Y);
                                trimcurve2.startIp = new InitialPoint(boundcurve.StartPoint.X, boundcurve.StartPoint.Y, boundcurve.StartPoint.Z, trimcurve.StartPoint.X, trimcurve.StartPoint.Y, trimcurve2.StartPoint.X, trimcurve2.StartPoint.Y);
                                trimcurve2.endIp = new InitialPoint(boundcurve.EndPoint.X, boundcurve.EndPoint.Y, boundcurve.EndPoint.Z, trimcurve.EndPoint.X, trimcurve.EndPoint.Y, trimcurve2.EndPoint.X, trimcurve2.EndPoint.Y);
                                ArrangeIpConnections(planarFace, afs.FaceIndex, -1, trimcurve, trimcurve2);
                                // The three lists grow together, so index r in each refers to the
                                // same intersection piece. The gathering loop below depends on
                                // this.
                                eindex[i].Add(boundcurve);
                                tindex[i].Add((ICurve)trimcurve);
                                rindex[i].Add((ICurve)trimcurve2);
                            }
                        }

                        continue;
                    }
                }

                if (compute[i])
                {
                    // sdiag is the diagonal of the face box intersected with the tool box, in the
                    // shifted frame.
                    Utility.IntersectionBox(facemin, facemax, surfMin, surfMax, out Point3D min2, out Point3D max2);
                    double sdiag = new Size3D(min2, max2).Diagonal;
                    // Shell 0 is the outer shell in _faces. Shell n > 0 maps to Inners[n - 1].
                    Face planarFacePtr = afs.ShellIndex == 0 ? _faces[afs.FaceIndex] : Inners[afs.ShellIndex - 1][afs.FaceIndex];
                    Plane facePlane = null;
                    // The face plane is cached on the Face in the unshifted frame. It is shifted
                    // by -globalSurfTrans when read and by +globalSurfTrans when stored. A set
                    // flag with a null plane means the face was already found non-planar.
                    if (planarFacePtr.planeAlreadySet)
                    {
                        if (planarFacePtr.plane != null)
                        {
                            facePlane = (Plane)planarFacePtr.plane.Clone();
                            facePlane.Translate(-1 * globalSurfTrans);
                        }
                    }
                    else
                    {
                        // The planarity tolerance is 1e-9 of sdiag, and the check runs only once
                        // per face thanks to the flag below.
                        if (planarFace.IsPlanar(sdiag * 1.0e-9, out facePlane))
                        {
                            planarFacePtr.plane = (Plane)facePlane.Clone();
                            planarFacePtr.plane.Translate(globalSurfTrans);
                        }
                        planarFacePtr.planeAlreadySet = true;
                    }

                    // initpoints is checked after this call, which can change its contents.
                    Surface.ArrangeInitialPoints(planarFace, surf, facePlane, _rebuildTol, initpoints, sdiag);
                    if (initpoints.Count > 0)
                    {
                        List<Point3D> newpoints = new List<Point3D>();
                        // Filtered points go into newpoints. Because KeyValuePair is immutable,
                        // the group entry is replaced with a new pair that keeps the same key.
                        removeSameOnOtherFace(initpoints, planarFace, surf, sdiag, globalSurfTrans, facetopointDic, false, ref newpoints, afs.FaceIndex);
                        groups[i] = new KeyValuePair<AdjacentSurface, List<Point3D>>(kvp.Key, newpoints);
                    }
                }
            }

            // RegenMode is switched only for the parallel step and restored right after.
            var regenModeBak = RegenMode;
            RegenMode = regenType.RegenAndCompile;

            // Splits nFaceGroups groups over the returned number of workers and stores the
            // per-worker share and remainder in the iterPerThread and cycleRest fields.
            int cpuCnt = UtilityEx.GetCpuCount(nFaceGroups, out iterPerThread, out cycleRest);

            workMod = new int[cpuCnt];

            // Parallel.For blocks until every worker index from 0 to cpuCnt - 1 has finished, so
            // the index lists are complete when it returns.
            _ = Parallel.For(0, cpuCnt, internalTradeOffMultiThreadComputing);

            RegenMode = regenModeBak;

            List<ICurve> curveToTraverselist = new List<ICurve>();
            List<ICurve> curveToTraverseTlist = new List<ICurve>();
            List<ICurve> curveToTraverseRlist = new List<ICurve>();

            // Null slots are skipped. tindex/rindex are read with the same r as eindex, assuming
            // equal counts.
            for (k = 0; k < eindex.Length; k++)
            {
                if (eindex[k] != null)
                {
                    for (int r = 0; r < eindex[k].Count; r++)
                    {
                        // Moves the curves back from the shifted frame. On the direct path
                        // eindex[k][r] is the same object as the face trim curve's Edge, so
                        // translating ct2.Edge also moves the curve added to curveToTraverselist.
                        Transformation translation = new Translation(globalSurfTrans);
                        curveToTraverselist.Add(eindex[k][r]);
                        if (tindex[k] != null && tindex[k].Count > 0)
                        {
                            TrimCurve ct2 = (TrimCurve)tindex[k][r];
                            ((Entity)ct2.Edge).TransformBy(translation);
                            curveToTraverseTlist.Add((ICurve)ct2);
                            TrimCurve ct3 = (TrimCurve)rindex[k][r];
                            ((Entity)ct3.Edge).TransformBy(translation);
                            curveToTraverseRlist.Add((ICurve)ct3);
                        }
                    }
                }
            }

            if (curveToTraverselist.Count > 0)
            {
                // All three lists are passed by ref and may be rearranged or changed together.
                CreateConnectedTrimCurves(ref curveToTraverselist, ref curveToTraverseTlist, ref curveToTraverseRlist, _rebuildTol);

                // The trim-curve outputs are filled only when both sides still pair up one to one,
                // otherwise they stay empty.
                if (curveToTraverseTlist.Count == curveToTraverseRlist.Count)
                {
                    faceCurves = curveToTraverseTlist.ToArray();
                    toolCurves = curveToTraverseRlist.ToArray();
                }

                // Groups the curves into connected chains within _rebuildTol, and each chain
                // becomes one returned curve.
                List<List<ICurve>> joined = UtilityEx.SortIntoShapes(curveToTraverselist, _rebuildTol, false, true);

                ICurve[] toReturn = new ICurve[joined.Count];
                for (int li = 0; li < joined.Count; li++)
                {
                    List<ICurve> cl = joined[li];
                    // A single-curve chain is returned as is. Longer chains are flattened into
                    // individual curves first, so the CompositeCurve holds no nested composites.
                    if (cl.Count == 1)
                    {
                        toReturn[li] = cl[0];
                    }
                    else
                    {
                        List<ICurve> curvesToBuildComposite = new List<ICurve>();

                        foreach (ICurve cc in cl)
                            foreach (ICurve indiCrv in cc.GetIndividualCurves())
                                curvesToBuildComposite.Add(indiCrv);

                        toReturn[li] = new CompositeCurve(curvesToBuildComposite, false);
                    }
                }

                return toReturn;
            }

            return new ICurve[0];
        }

        /// <summary>
        /// Returns true when the start tangent is not aligned with the cross product of the two
        /// surface normals at the start point, since dot &lt; 1e-9 covers both perpendicular and
        /// opposite directions. With cross = (0, 0, 1), a tangent (0, 0, -1) gives -1 → true, and
        /// (0, 0, 1) gives 1 → false. A null curve gives false.
        /// </summary>
        static private bool useStartTangent(ICurve crv, Surface surfA, Surface surfB, double sstol)
        {
            bool reversed = false;
            if (crv != null)
            {
                surfA.PointInversion(crv.StartPoint, sstol, out double u, out double v);
                surfB.PointInversion(crv.StartPoint, sstol, out double u1, out double v1);

                Vector3D normalA = surfA.Normal(u, v);
                Vector3D normalB = surfB.Normal(u1, v1);

                Vector3D cross = Vector3D.Cross(normalA, normalB);
                cross.Normalize();

                crv.StartTangent.Normalize();
                reversed = Vector3D.Dot(cross, crv.StartTangent) < 1e-09;
            }

            return reversed;
        }
        #endregion

        #region Classes for Boolean Op


        /// <summary>
        /// Turns the initial points of one face group into candidate starting points for tracing
        /// between sa and sb, writing the reduced set to outCand.
        /// </summary>
        private void removeSameOnOtherFace(List<Point3D> inCand, Surface sa, Surface sb, double sstol, 
            Vector3D delta, Dictionary<AdjacentSurface, List<Point3D>> groups, bool invokedByFacePointsToTraverse, ref List<Point3D> outCand, int faceIdx)
        {
            List<Point3D> candidates = new List<Point3D>();

            for (int k = 0; k < inCand.Count; k++)
            {
                // Every entry is cast to InitialPoint, so the list must hold only InitialPoint
                // objects.
                InitialPoint ip = (InitialPoint)inCand[k];
                bool boundCrvsIsfine = true;
                if (ip.EdgeIndex > -1)
                {
                    Edge edge = Edges[ip.EdgeIndex];
                    // With an edge index, the point counts as being on a fine bounding curve only
                    // when the edge has two parents that are the same face. Points with no edge
                    // keep the default true.
                    boundCrvsIsfine = edge.Parents.Length > 1 && edge.Parents[0] == edge.Parents[1];
                }

                // mainwise is forced when called from the edge-point search. Otherwise it holds
                // only when the point's owner surface is the same object as sb's base surface, or
                // sb itself, compared by reference.
                bool mainwise = invokedByFacePointsToTraverse || (object)ip.startPointCurveOwner == (sb.GetBaseSurface() ?? sb);

                // The boundary test is done once per point. Processed is kept on the point object,
                // so later calls treat it as already located on the boundary.
                if (!ip.Processed)
                {
                    bool located = mainwise ? Surface.LocateOnFirst(ip, sa, sb, sstol) == Surface.PointLocation.OnBoundary : Surface.LocateOnSecond(ip, sa, sb, sstol) == Surface.PointLocation.OnBoundary;
                    Surface.AddCandidate(ip, sa, sb, candidates, sstol, mainwise, located, boundCrvsIsfine);
                    ip.Processed = true;
                }
                else
                {
                    Surface.AddCandidate(ip, sa, sb, candidates, sstol, mainwise, true, boundCrvsIsfine);
                }

                // Trim parameters are refreshed on both surfaces for every point, whether or not
                // it was just located.
                Surface.UpdateTrimParameters(ip, sa, true, sstol);
                Surface.UpdateTrimParameters(ip, sb, false, sstol);
            }

            Surface.ReduceCandidates(sa, sb, sstol, candidates, delta, true, ref outCand);
        }

        /// <summary>
        /// Looks across the edge of ip for the same crossing seen from the adjacent face, and uses
        /// it to set tangent data on both points.
        /// </summary>
        void processMainwise(InitialPoint ip, Point3D p, Surface currentSb,
            Dictionary<AdjacentSurface, List<Point3D>> groups, bool boundCrvsIsfine, int currentSbFaceIndex)
        {
            // Edges with fewer than two parent faces have no neighbour to match.
            if (Edges[ip.EdgeIndex].Parents.Length < 2) return;

            // The adjacent face is whichever parent is not the current face, or Parents[0] when
            // the current face is Parents[1].
            int adjacent = currentSbFaceIndex == Edges[ip.EdgeIndex].Parents[0] ? Edges[ip.EdgeIndex].Parents[1] : Edges[ip.EdgeIndex].Parents[0];

            Point3D min, max;
            if (ip.OwnerTrimCurve != null)
            {
                ip.OwnerTrimCurve.ControlBoundingBox(out min, out max);
            }
            else
            {
                currentSb.ControlBoundingBox(out min, out max);
            }
            Size3D surfAdjSize = new Size3D(min, max);
            // Match tolerance is 1e-9 of the diagonal of the owner trim curve's box, or of
            // currentSb's box when the point has no owner trim curve.
            double startAddTol = surfAdjSize.Diagonal * 1.0e-9;

            bool found2crv = false;

            InitialPoint s1 = null;
            foreach (KeyValuePair<AdjacentSurface, List<Point3D>> thepair in groups)
            {
                if (thepair.Key.FaceIndex != adjacent)
                    continue;

                foreach (InitialPoint ip2 in thepair.Value)
                {
                    // A match must share the edge, lie within the tolerance of p and not be
                    // processed yet.
                    if (ip2.EdgeIndex != ip.EdgeIndex || !(ip2.DistanceTo(p) < startAddTol) || ip2.Processed) // if previously computed then don't recostruct it here
                        continue;
                    s1 = ip2;
                    found2crv = true;
                    // break leaves only the inner loop, so a later surface group of the same
                    // adjacent face can replace s1; the last match found wins.
                    break;
                }
            }

            if (found2crv)
            {
                Surface s1o = s1.startPointCurveOwner;
                // ip is projected onto the matched point's owner surface to get its parameters
                // there. s1 is then marked processed so it is not paired again.
                s1o.Project(ip, out double ipu, out double ipv);
                s1.Processed = true;

                // First-order evaluation: [1, 0] is the u derivative and [0, 1] the v derivative.
                Vector3D[,] dervi = s1o.Evaluate(ipu, ipv, 1);
                Vector3D lderu = dervi[1, 0];
                Vector3D lderv = dervi[0, 1];

                // The order of the parameter pairs and derivatives passed to ArrangeIpTangents
                // depends on the edge kind. Fine edges evaluate currentSb at (u, v) and pass it
                // first, others evaluate at (s, t) and pass it second.
                if (boundCrvsIsfine)
                {
                    Vector3D[,] deri = currentSb.Evaluate(ip.u, ip.v, 1);
                    Vector3D derU = deri[1, 0];
                    Vector3D derV = deri[0, 1];
                    Surface.ArrangeIpTangents(s1, ip.u, ip.v, ipu, ipv, null, 1, ip, derU, derV, lderu, lderv);
                }
                else
                {
                    Vector3D[,] deri = currentSb.Evaluate(ip.s, ip.t, 1);
                    Vector3D derU = deri[1, 0];
                    Vector3D derV = deri[0, 1];
                    Surface.ArrangeIpTangents(s1, ipu, ipv, ip.s, ip.t, null, 1, ip, lderu, lderv, derU, derV);
                }
            }
        }

        /// <summary>
        /// Walks every edge of this Brep and records, per adjacent face surface, the InitialPoints
        /// where currentSb crosses that edge. All geometry is first shifted by -delta.
        /// </summary>
        private void groupFacePointsToTraverse(Surface currentSb, Brep thebrep, int currentSbFaceIndex, Surface[][][] currentGroup, Vector3D delta, out Dictionary<AdjacentSurface, List<Point3D>> groups, 
            bool invokedByNotBooleanOp)
        {
            groups = new Dictionary<AdjacentSurface, List<Point3D>>();

            currentSb.ControlBoundingBox(out Point3D min, out Point3D max);
            // Despite its name, this is already scaled: 1e-9 of the diagonal of currentSb's box,
            // used as a planarity tolerance.
            double currentSbDiagolan = new Size3D(min, max).Diagonal * 1.0e-9;

            // current face's plane, if it is a planar face
            Plane currentSbPlane = null;
            bool noNeedToBuildPlane = false;
            // A non-negative index means currentSb is face currentSbFaceIndex of thebrep, so
            // thebrep must be non-null then. Its plane cache is read or filled in the unshifted
            // frame, as in Trim.
            if (currentSbFaceIndex > -1)
            {
                Face cbFace = thebrep.Faces[currentSbFaceIndex];
                if (cbFace.planeAlreadySet && cbFace.plane != null)
                {
                    currentSbPlane = (Plane)cbFace.plane.Clone();
                    currentSbPlane.Translate(-1 * delta);
                }
                else if (!cbFace.planeAlreadySet)
                {
                    if (currentSb.IsPlanar(currentSbDiagolan, out currentSbPlane))
                    {
                        cbFace.plane = (Plane)currentSbPlane.Clone();
                        cbFace.plane.Translate(delta);
                    }
                    cbFace.planeAlreadySet = true;
                }

                // A tool face with coplanar faces enables the edge filtering below. So does a tool
                // that is not a face but is planar.
                if (cbFace.coplanarFacesIndices != null)
                    noNeedToBuildPlane = true;
            }
            else if (currentSb.IsPlanar(currentSbDiagolan, out currentSbPlane))
                noNeedToBuildPlane = true;

            for (int k = 0; k < Edges.Length; k++)
            {
                PointTraverser traverser = new PointTraverser();
                Edge cbEdge = Edges[k];
                if (cbEdge.Parents == null)
                    continue;

                bool cbFaceMayBeCoplanar = false;
                for (int fc = 0; fc < cbEdge.Parents.Length; fc++)
                {
                    // Marks edges where any parent face has coplanar faces, which later turns on
                    // point exclusion.
                    cbFaceMayBeCoplanar |= Faces[cbEdge.Parents[fc]].coplanarFacesIndices != null;
                }

                if (noNeedToBuildPlane)
                {
                    // Skips edges where a parent face lists the tool face among its coplanar
                    // faces.
                    bool allnomanifdelt = true;
                    for (int fc = 0; fc < cbEdge.Parents.Length; fc++)
                    {
                        List<int> simCopFace = Faces[cbEdge.Parents[fc]].coplanarFacesIndices;
                        if (simCopFace != null)
                            for (int fcc = 0; fcc < simCopFace.Count; fcc++)
                                allnomanifdelt &= simCopFace[fcc] != currentSbFaceIndex;
                    }

                    if (!allnomanifdelt)
                        continue;
                }

                // The edge curve is cloned before moving it into the shifted frame, so the edge
                // itself is not moved.
                ICurve boundCrv = (ICurve)((Entity)cbEdge.Curve).Clone();
                ((Entity)boundCrv).TransformBy(new Translation(-1 * delta));

                // Single-parent edges and edges whose two parents are the same face count as fine;
                // this selects the adjacency direction for the right side.
                bool boundCrvsIsfine = cbEdge.Parents.Length <= 1 || cbEdge.Parents[0] == cbEdge.Parents[1];

                Surface[] leftSurfacesPtr = currentGroup[cbEdge.ShellIndex][cbEdge.Parents[0]];
                Surface[] rightSurfacesPtr = new Surface[] { };
                if (cbEdge.Parents.Length > 1)
                    rightSurfacesPtr = currentGroup[cbEdge.ShellIndex][cbEdge.Parents[1]];

                Surface leftSurface = null, rightSurface = null;

                int adjacentSurfaceSubIndex1 = 0, adjacentSurfaceSubIndex2 = 0;
                int leftIfBfaceprocessed = 0, rightIfBfaceprocessed = 1;

                selectSurface(leftSurfacesPtr, out leftSurface, k, false, ref adjacentSurfaceSubIndex1, out TrimCurve tc);
                selectSurface(rightSurfacesPtr, out rightSurface, k, boundCrvsIsfine, ref adjacentSurfaceSubIndex2, out TrimCurve tc2);

                // When the first parent has no matching surface, the right side takes its place,
                // and leftIfBfaceprocessed = 1 keys the points by Parents[1]. For Parents = {3, 7}
                // with nothing on face 3, the points go to face 7.
                if (leftSurface == null)
                {
                    if (rightSurface == null)
                        continue;

                    leftSurface = rightSurface;
                    adjacentSurfaceSubIndex1 = adjacentSurfaceSubIndex2;
                    tc = tc2;
                    leftIfBfaceprocessed = 1;

                    rightSurface = null;
                    adjacentSurfaceSubIndex2 = -1;
                    tc2 = null;
                    rightIfBfaceprocessed = 0;
                }


                // Edges whose face surface neither overlaps nor touches the tool, by box and then
                // by convex hull, are skipped.
                leftSurface.ControlBoundingBox(out Point3D adjacentMin, out Point3D adjacentMax);
                if (!Utility.DoOverlapOrTouch(adjacentMin, adjacentMax, min, max))
                    continue;

                leftSurface.ClearUnsetCurvePointForm();
                currentSb.ClearUnsetCurvePointForm();
                if (!UtilityEx.DoOverlapOrTouch(leftSurface.ConvexHull, currentSb.ConvexHull))
                    continue;

                Utility.IntersectionBox(adjacentMin, adjacentMax, min, max, out Point3D nmin, out Point3D nmax);
                double interdiag = new Size3D(nmin, nmax).Diagonal;

                // A circular edge coaxial with a cylindrical or circular-tabulated tool gives no
                // initial points on this edge.
                bool nonNeedToDetectInitialPointsOnBoundary = checkCoincidence(currentSb, boundCrv, interdiag * _rebuildTol);

                Point3D[] boundCrvPts;

                if (!nonNeedToDetectInitialPointsOnBoundary)
                {
                    // A missing trim curve is built from the edge's NURBS form, with the edge
                    // attached.
                    if (tc == null)
                    {
                        tc = boundCrv.GetNurbsForm().GetTrimCurve();
                        tc.Edge = boundCrv;
                    }

                    if (tc2 == null)
                    {
                        tc2 = boundCrv.GetNurbsForm().GetTrimCurve();
                        tc2.Edge = boundCrv;
                    }

                    Curve toConsiderCrv = (tc != null ? tc.Edge : boundCrv).GetNurbsForm();

                    // Samples crossing points along the edge curve, with a step of 1/500 of the
                    // overlap diagonal.
                    boundCrvPts = traverser.ptsOnCurve3d(toConsiderCrv, currentSb, currentSbPlane, interdiag, tc, leftSurface, interdiag / 500d);

                    if (noNeedToBuildPlane || cbFaceMayBeCoplanar)
                    {
                        for (int z = 0; z < boundCrvPts.Length; z++)
                        {
                            // Compared in the unshifted frame, so the clone is moved back by
                            // delta. Exclusion is written to the original array entry, not to the
                            // clone.
                            InitialPoint ip = (InitialPoint)boundCrvPts[z].Clone();
                            ip.TransformBy(new Translation(delta));

                            // exclude from intersecting points 
                            // those overlapping any edge of thisBrep's face that has coplanar faces parents in the boundaries of the
                            // loops patches (coplanar face = face does not share any edge with the overlappin one.)
                            Vertex vtStart = (Vertex)Vertices[cbEdge.StartPointIndex];
                            Vertex vtEnd = (Vertex)Vertices[cbEdge.EndPointIndex];

                            // Vertex match tolerance is 1e-6 of the overlap diagonal.
                            double startAddTol = interdiag * 1e-6;

                            // At the start vertex, every other edge meeting there is checked. If
                            // one of its faces is coplanar with the tool face, the point is
                            // excluded.
                            if (Point3D.AreEqual(ip, vtStart, startAddTol))
                            {
                                for (int i1 = 0; i1 < vtStart.Parents.Length; i1++)
                                {
                                    if (vtStart.Parents[i1] == k)
                                        continue;

                                    Edge e1 = Edges[vtStart.Parents[i1]];

                                    if (checkFaceSizePosAndtopo(currentSbFaceIndex, e1))
                                    {
                                        ((InitialPoint)boundCrvPts[z]).Excluded = true;
                                        break;
                                    }
                                }
                            }

                            // Same test at the end vertex.
                            if (Point3D.AreEqual(ip, vtEnd, startAddTol))
                            {
                                for (int i1 = 0; i1 < vtEnd.Parents.Length; i1++)
                                {
                                    if (vtEnd.Parents[i1] == k)
                                        continue;

                                    Edge e1 = Edges[vtEnd.Parents[i1]];

                                    if (checkFaceSizePosAndtopo(currentSbFaceIndex, e1))
                                    {
                                        ((InitialPoint)boundCrvPts[z]).Excluded = true;
                                        break;
                                    }
                                }
                            }

                            // Also drops points lying on an edge of the tool face's loops in
                            // thebrep, when that edge has a face coplanar with one of this edge's
                            // parent faces.
                            if (cbFaceMayBeCoplanar && currentSbFaceIndex != -1 && !((InitialPoint)boundCrvPts[z]).Excluded)
                            {
                                // another exclusion filtering overlapping initial points on the edges of coplanar outer loop of that or adjacent face/solid
                                Face fc = thebrep.Faces[currentSbFaceIndex];
                                for (int l = 0; l < fc.Loops.Length; l++)
                                {
                                    for (int m = 0; m < fc.Loops[l].Segments.Length; m++)
                                    {
                                        Edge edgemc = thebrep.Edges[fc.Loops[l].Segments[m].CurveIndex];
                                        ICurve edmc = edgemc.Curve;
                                        edmc.ClosestPointTo(ip, out double upar);
                                        Point3D p = edmc.PointAt(upar);
                                        if (Point3D.AreEqual(ip, p, startAddTol))
                                        {
                                            for (int i = 0; i < cbEdge.Parents.Length; i++)
                                            {
                                                if (thebrep.checkFaceSizePosAndtopo(cbEdge.Parents[i], edgemc))
                                                {
                                                    ((InitialPoint)boundCrvPts[z]).Excluded = true;
                                                    break;
                                                }
                                            }

                                            if (((InitialPoint)boundCrvPts[z]).Excluded)
                                                break;
                                        }
                                    }
                                    if (((InitialPoint)boundCrvPts[z]).Excluded)
                                        break;
                                }
                            }
                        }
                    }

                    // Points are stored under the first side's face and again under the second
                    // side's face, if there is one. Each group gets its own clones.
                    addInitialPoints(groups, boundCrvPts, cbEdge, leftIfBfaceprocessed, adjacentSurfaceSubIndex1, k, tc, leftSurface, invokedByNotBooleanOp);

                    if (rightSurface != null)
                    {
                        addInitialPoints(groups, boundCrvPts, cbEdge, rightIfBfaceprocessed, adjacentSurfaceSubIndex2, k, tc2, rightSurface, invokedByNotBooleanOp);
                    }
                }
            }
        }


        /// <summary>
        /// Checks whether a circle lies on the axis of a cylindrical surface or of a tabulated surface with a circular directrix.
        /// </summary>
        /// <param name="surface">The surface</param>
        /// <param name="curve">The curve</param>
        /// <param name="sstol">Tolerance</param>
        /// 
        /// <returns>True if the circle center lies on the surface axis and the circle plane is normal to it.</returns>
        internal static bool checkCoincidence(Surface surface, ICurve curve, double sstol)
        {
            bool toReturn = false;
            bool isCylindric = surface is CylindricalSurface;
            bool isTabulated = surface is TabulatedSurface;

            if (curve is Circle && (isCylindric || isTabulated))
            {
                Circle cleft = (Circle)curve;

                if (isCylindric)
                {
                    CylindricalSurface cleftb = (CylindricalSurface)surface;
                    if (Vector3D.AreParallel(cleftb.Axis, cleft.Plane.AxisZ))
                    {
                        Segment3D ss = new Segment3D(cleftb.Center, cleftb.Center + cleftb.Axis);
                        double sp = ss.Project(cleft.Center);

                        if (Point3D.Distance(ss.PointAt(sp), cleft.Center) < sstol / 10d)
                            toReturn = true;

                    }
                }
                else if (isTabulated)
                {
                    TabulatedSurface ctab = (TabulatedSurface)surface;
                    if (ctab.Directrix is Circle)
                    {
                        Circle cdir = (Circle)ctab.Directrix;
                        if (Vector3D.AreParallel(cdir.Plane.AxisZ, cleft.Plane.AxisZ))
                        {
                            Segment3D ss = new Segment3D(cdir.Center, cdir.Center + cdir.Plane.AxisZ);
                            double sp = ss.Project(cleft.Center);

                            if (Point3D.Distance(ss.PointAt(sp), cleft.Center) < sstol / 10d)
                                toReturn = true;

                        }
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// True when any parent face of e1 lists currentSbFaceIndex among its coplanar faces.
        /// </summary>
        private bool checkFaceSizePosAndtopo(int currentSbFaceIndex, Edge e1)
        {
            for (int ii = 0; ii < e1.Parents.Length; ii++)
            {
                List<int> faceCoplaneIndxs = Faces[e1.Parents[ii]].coplanarFacesIndices;
                if (faceCoplaneIndxs != null)
                    for (int ip = 0; ip < faceCoplaneIndxs.Count; ip++)
                    {
                        if (faceCoplaneIndxs[ip] == currentSbFaceIndex)
                            return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Appends clones of points to the group keyed by the edge's shell, the parent face chosen
        /// by parentIndex and the surface sub-index. A null array adds nothing, while an empty
        /// array still creates the key.
        /// </summary>
        private static void addInitialPoints(Dictionary<AdjacentSurface, List<Point3D>> groups, Point3D[] points, Edge edge, int parentIndex, int surfaceIndex,
            int edgeIndex, TrimCurve trimCurve, Surface owner, bool invokedByNotBooleanOp)
        {
            if (points != null)
            {
                AdjacentSurface key = default(AdjacentSurface);
                key.ShellIndex = edge.ShellIndex;
                key.FaceIndex = edge.Parents[parentIndex];
                key.SurfaceIndex = surfaceIndex;

                if (!groups.ContainsKey(key))
                    groups.Add(key, new List<Point3D>());

                List<Point3D> list = groups[key];
                foreach (Point3D pt in points)
                {
                    // Each point is cloned and cast to InitialPoint, then tagged with its edge,
                    // the flag, the owner trim curve and the owner's base surface, or the owner
                    // when there is none.
                    InitialPoint ip = (InitialPoint)pt.Clone();
                    ip.EdgeIndex = edgeIndex;
                    ip.NotBooleanOp = invokedByNotBooleanOp;
                    ip.OwnerTrimCurve = trimCurve;
                    ip.startPointCurveOwner = (Surface)owner.GetBaseSurface() ?? owner;
                    list.Add(ip);
                }
            }
        }

        /// <summary>
        /// Picks the surface of a face whose adjacency table holds the edge, and returns its trim
        /// curve. An empty array gives null and sub-index -1.
        /// </summary>
        private void selectSurface(Surface[] surf, out Surface retSurface, int edgeIdx, bool secondSide, ref int adjacentSurfaceSubIndex1, out TrimCurve tc)
        {
            if (surf.Length == 0)
            {
                retSurface = null;
                tc = null;
                adjacentSurfaceSubIndex1 = -1;
            }
            else
            {
                retSurface = surf[0];

                int bool_direction = secondSide ? 1 : 0;

                // Direction 1 is used only for the second side of a fine edge. If surf[0] matches,
                // the caller's sub-index is left unchanged.
                if (!Surface.EdgeExistsOnAdjacentTable(edgeIdx, retSurface, bool_direction, out tc))
                {
                    // If no surface matches, the loop ends on the last one: with three surfaces
                    // and no match, surf[2] is returned with sub-index 2 and whatever tc the last
                    // lookup produced.
                    for (int l = 1; l < surf.Length; l++)
                    {
                        retSurface = surf[l];
                        adjacentSurfaceSubIndex1 = l;

                        if (Surface.EdgeExistsOnAdjacentTable(edgeIdx, retSurface, bool_direction, out tc))
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the [shell][face][surface] table used by edge traversal. Shell 0 is Faces, shell
        /// i + 1 is Inners[i], and each entry is a clone of the parametric base surface with its
        /// properties copied.
        /// </summary>
        private Surface[][][] getGroupsForTraverse(Vector3D delta, bool postClone)
        {
            int outer = Faces.Length;
            Surface[][][] cros = new Surface[Inners.GetLength(0) + 1][][]; // Surface[nShell][nFaces][nSurfaces]

            cros[0] = new Surface[outer][];
            for (int k = 0; k < outer; k++)
            {
                cros[0][k] = new Surface[Faces[k].Parametric.Length];
                for (int o01 = 0; o01 < cros[0][k].Length; o01++)
                {
                    Surface s = Faces[k].Parametric[o01];
                    Surface.GetParametricBaseSurface(s, out _, out _, out Surface baset);
                    Surface f = (Surface)baset.Clone();
                    f.CopySurfacePropertiesFrom(baset);
                    // With postClone, each clone is shifted by -delta into the frame the tool is
                    // moved to.
                    if (postClone)
                        Surface.Translate(f, -1 * delta);

                    cros[0][k][o01] = f;
                }
            }

            for (int i = 0; i < Inners.GetLength(0); i++)
            {
                outer = Inners[i].Length;
                cros[i + 1] = new Surface[outer][];
                for (int p = 0; p < outer; p++)
                {
                    cros[i + 1][p] = new Surface[Inners[i][p].Parametric.Length];
                    for (int o02 = 0; o02 < cros[i + 1][p].Length; o02++)
                    {
                        Surface s = Inners[i][p].Parametric[o02];
                        Surface.GetParametricBaseSurface(s, out _, out _, out Surface baset);
                        Surface f = (Surface)baset.Clone();
                        f.CopySurfacePropertiesFrom(baset);
                        if (postClone)
                            Surface.Translate(f, -1 * delta);

                        cros[i + 1][p][o02] = f;
                    }
                }
            }

            return cros;
        }

        /// <summary>
        /// Returns the intersection loops between solids "solidA" and "solidB". Solids can be eventually coincident on one or more edge/faces of one or both solids, thus originating one or more touching loops.
        /// </summary>
        /// <param name="solidA">Brep defining the first solid operand involved in the intersection process.</param>
        /// <param name="solidB">Brep defining the second solid operand involved in the intersection process.</param>
        /// <param name="intCurves">Output intersection loops.</param>
        /// <returns>The status of the intersection.</returns>
        public static ssiFailureType IntersectionLoops(Brep solidA, Brep solidB, out ICurve[] intCurves)
        {
            // Both flags are false, and the per-solid topology curves are discarded.
            return intersectBreps(solidA, solidB, out intCurves, out ICurve[] curvesOnTopologyOfA, out ICurve[] curvesOnTopologyOfB, false, false);
        }

        /// <summary>
        /// Returns whether two solids Intersecs or not.
        /// </summary>
        /// <param name="solidA">Brep defining the first solid operand involved in the intersection process.</param>
        /// <param name="solidB">Brep defining the second solid operand involved in the intersection process.</param>
        /// <returns>True if the solids intersecs. False otherwise.</returns>
        public static bool Intersect(Brep solidA, Brep solidB)
        {
            // Only the Success status counts as intersecting, and all curve outputs are discarded.
            return intersectBreps(solidA, solidB, out ICurve[] _, out ICurve[] _, out ICurve[] _, true, false) == ssiFailureType.Success;
        }
        #endregion
    }
}
