/*
 * Converts ODA Teigha boundary-representation data into Eyeshot geometry along two separate paths.
 * ImportBrepEntity walks a B-rep's complexes, shells and faces. For each face it collects the
 * trimming loop curves and passes them to GetFaceSurfaces, which dispatches on the base surface
 * type to the Get...Surfaces helpers, and the resulting trimmed surfaces are gathered into a
 * block. BuildBrep instead assembles one topological Brep from builder initial data, turning each
 * face surface into an analytic surface through ConvertAnalyticSurface. Both paths use ToNurbsSurf
 * for NURBS input and write problems to the shared errorLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Teigha.Core;
using Teigha.TD;
using Curve = devDept.Eyeshot.Entities.Curve;
using Vertex = devDept.Eyeshot.Entities.Brep.Vertex;

namespace devDept.Eyeshot.Translators
{
    public partial class ReadAutodesk : ReadFileAsyncWithDrawings
    {
        /// <summary>
        /// Returns a BlockReferenceEx to a new block when several surfaces result, the single
        /// surface itself when exactly one results, or null when none do. The block name and the
        /// reference's block name are built from the same prefix plus the entity's handle string,
        /// so both must change together.
        /// </summary>
        private Entity ImportBrepEntity(OdDbEntity inEsg, ReadEntityData rec)
        {
            string blockName = GetHandleString(inEsg);

            BlockEx block = new BlockEx("Autodesk_MPolygon_" + blockName);

            // GetBrepFromEntity also reports whether the produced surfaces still need mat applied.
            // The finally block disposes pBrep on every exit path, including exceptions thrown out
            // of the traversal.
            OdBrBrep pBrep = GetBrepFromEntity(inEsg, out bool applyTransform, out Transformation mat);
            try
            {
                OdBrBrepComplexTraverser brepComplexTra = new OdBrBrepComplexTraverser();
                brepComplexTra.setBrep(pBrep);
                // Three nested traversers visit complex, then shell, then face. The counters i, j
                // and k only label log messages. Each level has its own try/catch, so a failure
                // drops only that complex, shell or face, and the next() call after each catch
                // keeps the traversal moving.
                for (int i = 0; !brepComplexTra.done(); ++i)
                {
                    try
                    {
                        OdBrComplexShellTraverser complexShellTra = new OdBrComplexShellTraverser();
                        complexShellTra.setComplex(brepComplexTra.getComplex());
                        for (int j = 0; !complexShellTra.done(); ++j)
                        {
                            try
                            {
                                OdBrShellFaceTraverser trFace = new OdBrShellFaceTraverser();
                                trFace.setShell(complexShellTra.getShell());
                                for (int k = 0; !trFace.done(); ++k)
                                {
                                    var okFace = trFace.getFace();
                                    try
                                    {
                                        List<Entities.ICurve> pICurves = new List<Entities.ICurve>();
                                        // The loop curves gathered for this face are later handed
                                        // to the surface builders as trimming boundaries; a fresh
                                        // list is used for every face.
                                        CollectLoopCurves(okFace, pICurves, Simplify, errorLog, blockName);

                                        // Null means the surface type could not be converted even
                                        // through the NURBS fallback; that case is logged rather
                                        // than thrown.
                                        var entities = GetFaceSurfaces(okFace, pICurves);
                                        if (entities != null)
                                        {
                                            foreach (var m in entities)
                                            {
                                                // The transform is applied to each surface before it
                                                // joins the block, so the block's contents are
                                                // already in their final position and the reference
                                                // is placed at the origin.
                                                if (applyTransform)
                                                    m.TransformBy(mat);
                                                m.ColorMethod = colorMethodType.byParent;
                                            }

                                            // Surfaces take their colour from their parent, so the
                                            // properties applied later to the reference or single
                                            // entity govern their appearance.
                                            block.Entities.AddRange(entities);
                                        }
                                        else
                                            errorLog.AppendLine($"Surface/BRep error in block '{blockName}' on face '{k}'.");
                                    }
                                    catch (System.Exception)
                                    {
                                        errorLog.AppendLine($"Error on Face '{k}' in block '{blockName}'.");
                                        // continue with next face
                                    }

                                    trFace.next();
                                }
                            }
                            catch (System.Exception)
                            {
                                errorLog.AppendLine($"Error on Shell '{j}' of block '{blockName}'.");
                            }

                            complexShellTra.next();
                        }
                    } catch (System.Exception)
                    {
                        errorLog.AppendLine($"Error on Complex '{i}' in block '{blockName}'.");
                    }

                    brepComplexTra.next();
                }

                // Only the multi-surface case registers the block in rec.importedBlocks. The
                // reference sits at the origin with unit scale and zero rotation, and the entity's
                // properties go on the reference rather than on the surfaces.
                if (block.Entities.Count > 1)
                {
                    rec.importedBlocks.Add(block);

                    BlockReferenceEx br = new BlockReferenceEx(0, 0, 0, "Autodesk_MPolygon_" + blockName, 1, 1, 1, 0);
                    ApplyEntityProperties(br, inEsg, rec);
                    return br;
                }

                // A single surface is returned directly. The block is then discarded and never
                // added to importedBlocks.
                if (block.Entities.Count == 1)
                {
                    ApplyEntityProperties(block.Entities[0], inEsg, rec);
                    return block.Entities[0];
                }
            }
            finally
            {
                if (pBrep != null) pBrep.Dispose();
            }

            // Reached when no face produced a surface, for example when every face failed.
            return null;
        }

        /// <summary>
        /// Builds vertices and edges first, in the order of initialData.edges, so that coedge edge
        /// indices can point straight into the edge array. Faces come next. Shell 0 of every
        /// complex goes into the outer face list, and each later shell gets its own inner list.
        /// Faces whose surface cannot be converted are left out, and no exception is caught here.
        /// </summary>
        private Brep BuildBrep(BrepBuilderInitialData initialData)
        {
            List<Point3D> vertices = new List<Point3D>();
            List<Entities.Brep.Edge> edges = new List<Entities.Brep.Edge>();
            List<Entities.Brep.Face> faces = new List<Entities.Brep.Face>();
            // One face list for each shell after the first in its complex; it becomes brep.Inners.
            List<List<Entities.Brep.Face>> inners = new List<List<Entities.Brep.Face>>();
            
            BrepBuilderComplexArray initialComplexes = initialData.complexes;

            BrepBuilderInitialEdgeArray initialEdges = initialData.edges;
            // The edge at position ie in this list is the edge that coedge.GetEdgeIndex() refers
            // to further down, so edges must be appended in this exact order.
            for (int ie = 0; ie < initialEdges.Count; ie++)
            { 
                // Every edge consists of two vertices, start and end point.
                OdGeCurve3d odGeCurve = initialEdges[ie].GetCurve(); GC.SuppressFinalize(odGeCurve);
                // The converted curve's end points decide which vertices the edge joins.
                ICurve cr = ConvertCurve(odGeCurve, Simplify);

                // Vertices are shared by IndexOf lookup, so end points that compare equal map to
                // one index. For example, edge A from P to Q adds vertices 0 and 1, and edge B
                // from Q to R reuses 1 and adds R as 2.
                int startIndex = vertices.IndexOf(cr.StartPoint);
                if (startIndex < 0)
                {
                    vertices.Add(new Vertex(cr.StartPoint.ToArray()));
                    startIndex = vertices.Count - 1;
                }

                int endIndex = vertices.IndexOf(cr.EndPoint);
                if (endIndex < 0)
                {
                    vertices.Add(new Vertex(cr.EndPoint.ToArray()));
                    endIndex = vertices.Count - 1;
                }

                edges.Add(new Entities.Brep.Edge(cr, startIndex, endIndex));
            }

            for (int ic = 0; ic < initialComplexes.Count; ic++)
            {
                BrepBuilderShellsArray initialShells = initialComplexes[ic];
                for (int shellIndex = 0; shellIndex < initialShells.Count; shellIndex++)
                {
                    BrepBuilderInitialSurfaceArray initialSurfaces = initialShells[shellIndex];
                    List<Entities.Brep.Face> currentFaces;
                        
                    // The first shell of a complex is its outer boundary; with several complexes,
                    // all first shells land in the same outer list.
                    if (shellIndex == 0)
                    { 
                        currentFaces = faces;
                    }
                    else
                    {
                        inners.Add(new List<Entities.Brep.Face>());
                        currentFaces = inners.Last();
                    }

                    for (int faceIndex = 0; faceIndex < initialSurfaces.Count; faceIndex++) 
                    {
                        BrepBuilderInitialSurface initialSurface = initialSurfaces[faceIndex];
                        OdGeSurface odGeSurface = initialSurface.pSurf; GC.SuppressFinalize(odGeSurface);

                        bool orientation;
                        // orientation comes back true when the source surface's normal points
                        // inward; it flips the face sense below.
                        AnalyticSurf analyticSurface = ConvertAnalyticSurface(odGeSurface, faceIndex, out orientation);

                        // A null surface skips the face entirely, so none of its loops are
                        // recorded.
                        if (analyticSurface != null)
                        {
                            Entities.Brep.Loop[] loop = new Entities.Brep.Loop[initialSurface.loops.Count];
                            // A face with no loops gets synthetic seam loops only for tori and
                            // spheres; other surface types keep an empty loop array.
                            if (initialSurface.loops.Count == 0)
                            {
                                if (analyticSurface is ToroidalSurf)
                                {
                                    ToroidalSurf tS = (ToroidalSurf)analyticSurface;

                                    // The torus plane is read through the PlanarSurf cast and
                                    // cloned, and it supplies the origin, axes and normal for both
                                    // seam circles.
                                    Plane cPln = (Plane)((PlanarSurf)tS).Plane.Clone();

                                    // Shared seam vertex on the outer equator. For example, with
                                    // major radius 10 and minor radius 2 it sits 12 units along
                                    // AxisX from the origin.
                                    Point3D p3d = cPln.Origin + cPln.AxisX * (tS.MajorRadius + tS.MinorRadius);
                                    vertices.Add(new Vertex(p3d.ToArray()));

                                    // First seam: the outer equator, a full circle of radius major
                                    // plus minor around the axis, starting and ending at the same
                                    // vertex.
                                    var c1 = new Circle(cPln, tS.MajorRadius + tS.MinorRadius);
                                    edges.Add(new Entities.Brep.Edge(c1, vertices.Count - 1, vertices.Count - 1));
                                    int i1 = edges.Count - 1;

                                    // The plane spanned by AxisX and AxisZ holds a meridian. Its
                                    // circle is centred at the major radius along AxisX with the
                                    // minor radius, so it also passes through the shared vertex.
                                    Plane cPln2 = new Plane(cPln.Origin, cPln.AxisX, cPln.AxisZ);
                                    Point3D cC2 = cPln.Origin + cPln.AxisX * tS.MajorRadius;

                                    var c2 = new Circle(cPln2, cC2, tS.MinorRadius);
                                    edges.Add(new Entities.Brep.Edge(c2, vertices.Count - 1, vertices.Count - 1));
                                    int i2 = edges.Count - 1;

                                    // The loop runs equator forward, meridian forward, equator
                                    // back and meridian back, the boundary of the torus cut open
                                    // along both seams.
                                    Entities.Brep.OrientedEdge[] complexLoop = new Entities.Brep.OrientedEdge[4];
                                    complexLoop[0] = new Entities.Brep.OrientedEdge(i1, true);
                                    complexLoop[1] = new Entities.Brep.OrientedEdge(i2, true);
                                    complexLoop[2] = new Entities.Brep.OrientedEdge(i1, false);
                                    complexLoop[3] = new Entities.Brep.OrientedEdge(i2, false);

                                    loop = new[] { new Entities.Brep.Loop(complexLoop)};
                                }
                                else if (analyticSurface is SphericalSurf)
                                {
                                    SphericalSurf sS = (SphericalSurf)analyticSurface;
                                    Plane pln = sS.Plane;
                                        
                                    // The two poles, at the origin minus and plus AxisZ times the
                                    // radius, become the last two vertices.
                                    Point3D p3d = pln.Origin-pln.AxisZ*(sS).Radius;
                                    vertices.Add(new Vertex(p3d.ToArray()));

                                    Point3D p3d2 = pln.Origin+pln.AxisZ*(sS).Radius;
                                    vertices.Add(new Vertex(p3d2.ToArray()));

                                    Plane pln2 = new Plane(pln.Origin, pln.AxisX, pln.AxisZ);
                                    // In the plane with axes AxisX and AxisZ, the angle 1.5π lands
                                    // on the south pole and 2.5π on the north pole, so the arc is
                                    // the half meridian through the AxisX side, running from
                                    // vertex Count-2 to Count-1.
                                    var c3 = new Arc(pln2, pln2.Origin, (sS).Radius, 1.5 * Math.PI, 2.5 * Math.PI);
                                    edges.Add(new Entities.Brep.Edge(c3, vertices.Count - 2, vertices.Count - 1));
                                    int i1 = edges.Count - 1;

                                        
                                    // The loop runs up the seam meridian and back down it, using
                                    // the same edge in both senses.
                                    Entities.Brep.OrientedEdge[] complexLoop = new Entities.Brep.OrientedEdge[2];
                                    complexLoop[0] = new Entities.Brep.OrientedEdge(i1, true);
                                    complexLoop[1] = new Entities.Brep.OrientedEdge(i1, false);

                                    loop = new[] { new Entities.Brep.Loop(complexLoop) };
                                }
                            }
                            else
                            {
                                // Each coedge becomes an oriented edge. kForward maps to true, and
                                // the index points into the edge list built above.
                                for (int il = 0; il < initialSurface.loops.Count; il++)
                                {
                                    BrepBuilderInitialLoop currentLoop = initialSurface.loops[il];

                                    Entities.Brep.OrientedEdge[] complexLoop = new Entities.Brep.OrientedEdge[currentLoop.coedges.Count];
                                    for (int ice = 0; ice < currentLoop.coedges.Count; ice++)
                                    {
                                        BrepBuilderInitialCoedge coedge = currentLoop.coedges[ice];
                                        complexLoop[ice] = new Entities.Brep.OrientedEdge(
                                            (int) coedge.GetEdgeIndex(),
                                            coedge.direction == OdBrepBuilder.EntityDirection.kForward
                                        );
                                    }

                                    loop[il] = new Entities.Brep.Loop(complexLoop);
                                }
                            }

                            // Face sense starts from the builder surface's direction and is
                            // inverted when the surface normal points inward. For example,
                            // kForward with an inward normal gives false.
                            var orientationToSurface =
                                initialSurface.direction == OdBrepBuilder.EntityDirection.kForward;
                            if (orientation)
                            {
                                orientationToSurface = !orientationToSurface;
                            }

                            currentFaces.Add(new Entities.Brep.Face(analyticSurface, loop, orientationToSurface));
                        }
                    }
                }
            }

            // The Brep receives only the outer faces, with tolerance 0.001; the inner shells are
            // attached afterwards as a jagged array.
            Brep brep = new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), null, 0.001);
            if (inners.Count > 0)
            {
                var innerFaces = new Entities.Brep.Face[inners.Count][];
                for (int i = 0; i < inners.Count; i++)
                    innerFaces[i] = inners[i].ToArray();
                brep.Inners = innerFaces;
            }
            
            // Runs last, on the fully assembled brep including its inner shells, and reports to
            // errorLog.
            UtilityEx.SplitEdgeOnSurfaceSeams(brep, errorLog);

            return brep;
        }

        /// <summary>
        /// Maps an ODA surface to an Eyeshot analytic surface, or returns null for elliptic cones,
        /// unknown types and degenerate cones. inverse is set from isOuterNormal where the type has
        /// one; planes and NURBS leave it false. Most types pass surfaceIndex to the constructor,
        /// while the elliptic-cylinder and NURBS results use 0.
        /// </summary>
        private AnalyticSurf ConvertAnalyticSurface(OdGeSurface inSurface, int surfaceIndex, out bool inverse)
        {
            inverse = false;

            OdGe.EntityId type = inSurface.type();
            switch(type)
                {
                    case OdGe.EntityId.kCone:
                    {
                        OdGeCone cone = new OdGeCone();
                        cone.Assign(inSurface);
                        inverse = !cone.isOuterNormal();

                        // VectorToVector3D and ToPoint3D convert the ODA vectors and points into
                        // Eyeshot types.
                        Vector3D axisOfSym = VectorToVector3D(cone.axisOfSymmetry());
                        Vector3D refAxis = VectorToVector3D(cone.refAxis()); 
                        Point3D baseCenter = ToPoint3D(cone.baseCenter());

                        // Signed distance of the apex from the plane through the base centre
                        // spanned by refAxis and axis×refAxis, a plane whose normal lies along the
                        // axis.
                        double tempDist = new Plane(baseCenter, refAxis, Vector3D.Cross(axisOfSym, refAxis)).DistanceTo(new Point3D(ToCoordinates3d(cone.apex())));
                        double tempAngle = cone.halfAngle();

                        // The axis is negated when this distance and the half angle share a sign.
                        // For example, an apex at +5 with half angle +0.3 flips the axis, while an
                        // apex at -5 with +0.3 keeps it.
                        if ((tempDist > 0 && tempAngle > 0) || (tempDist < 0 && tempAngle < 0))
                        {
                            axisOfSym.Negate();
                        }

                        // A half angle of magnitude below 1e-6, or a base radius below 1e-6,
                        // describes a degenerate cone. No analytic surface is produced and the
                        // face is skipped by the caller.
                        if (Math.Abs(tempAngle) < 0.000001 || cone.baseRadius() < 0.000001) 
                            return null;
                        
                        return new ConicalSurf(baseCenter, axisOfSym, refAxis, cone.baseRadius(), tempAngle, surfaceIndex);
                    }
                    // The cylinder maps directly, with its origin, axis, reference axis and
                    // radius.
                    case OdGe.EntityId.kCylinder:
                    {
                        OdGeCylinder cyl = new OdGeCylinder();
                        cyl.Assign(inSurface);
                        inverse = !cyl.isOuterNormal();

                        return new CylindricalSurf(ToPoint3D(cyl.origin()), VectorToVector3D(cyl.axisOfSymmetry()), VectorToVector3D(cyl.refAxis()),
                            cyl.radius(), surfaceIndex);
                    }

                    // The elliptic cylinder becomes a tabulated surface: an elliptical arc over
                    // the surface's angle range, swept along the axis of symmetry.
                    case OdGe.EntityId.kEllipCylinder:
                    {
                        OdGeEllipCylinder ecyl = new OdGeEllipCylinder();
                        ecyl.Assign(inSurface);
                        inverse = !ecyl.isOuterNormal();

                        Plane pln = new Plane(ToPoint3D(ecyl.origin()), VectorToVector3D(ecyl.majorAxis()), VectorToVector3D(ecyl.minorAxis()));
                        ecyl.getAngles(out double startAngle, out double endAngle);
                        Entities.EllipticalArc ecurve = new Entities.EllipticalArc(pln, pln.Origin, ecyl.majorRadius(),
                            ecyl.minorRadius(), startAngle, endAngle);

                        return new TabulatedSurf(ecurve, VectorToVector3D(ecyl.axisOfSymmetry()), 0);
                    }
                    // Only the normal direction is read; null is returned, so BuildBrep drops such
                    // faces.
                    case OdGe.EntityId.kEllipCone:
                    {
                        OdGeEllipCone econe = new OdGeEllipCone();
                        econe.Assign(inSurface);
                        inverse = !econe.isOuterNormal();

                        return null;
                    }

                    // NURBS surfaces go through ToNurbsSurf, which copies control points, weights
                    // and knots.
                    case OdGe.EntityId.kNurbSurface:
                    {
                        OdGeNurbSurface nurb = new OdGeNurbSurface();
                        nurb.Assign(inSurface);

                        return ToNurbsSurf(nurb);
                    }

                    case OdGe.EntityId.kPlane:
                    {
                        OdGePlane pln = new OdGePlane();
                        pln.Assign(inSurface);

                        // The plane is rebuilt from a point and its normal; the resulting AxisX
                        // and AxisZ define the PlanarSurf.
                        Plane plane = new Plane(ToPoint3D(pln.pointOnPlane()), VectorToVector3D(pln.normal()));

                        return new PlanarSurf(plane.Origin, plane.AxisZ, plane.AxisX, surfaceIndex);
                    }

                    case OdGe.EntityId.kSphere:
                    {
                        OdGeSphere sphere = new OdGeSphere();
                        sphere.Assign(inSurface);
                        inverse = !sphere.isOuterNormal();

                        // The sphere maps with its north axis as the symmetry axis, plus its
                        // reference axis and radius.
                        return new SphericalSurf(ToPoint3D(sphere.center()), VectorToVector3D(sphere.northAxis()),
                            VectorToVector3D(sphere.refAxis()), sphere.radius(), surfaceIndex);
                    }

                    case OdGe.EntityId.kTorus:
                    {
                        OdGeTorus tor = new OdGeTorus();
                        tor.Assign(inSurface);
                        inverse = !tor.isOuterNormal();

                        // The minor radius is passed as an absolute value here.
                        return new ToroidalSurf(ToPoint3D(tor.center()), VectorToVector3D(tor.axisOfSymmetry()),
                            VectorToVector3D(tor.refAxis()), tor.majorRadius(), Math.Abs(tor.minorRadius()), surfaceIndex);
                    }
                    // Any other surface type gives null and its face is skipped.
                    default:
                    {
                        return null;
                    }
                }
        }
        
        /// <summary>
        /// Builds the untrimmed NURBS surface and trims it with the face's loop curves, passing
        /// false as GetSurface's flag.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface[] ToNurbsSurfaces(OdGeNurbSurface nurb, List<ICurve> trimmingCurves)
        {
            return ToNurbsSurf(nurb).GetSurface(trimmingCurves.ToArray(), false);
        }

        /// <summary>
        /// Copies a NURBS definition into an Eyeshot NurbsSurf. Control points arrive as a flat
        /// array with the v index varying fastest, and they are stored as homogeneous points (x·w,
        /// y·w, z·w, w). Weights default to 1 when the weight array is empty.
        /// </summary>
        private NurbsSurf ToNurbsSurf(OdGeNurbSurface nurbS)
        {
            OdGePoint3dArray pControlPoints = new OdGePoint3dArray();
            OdGeDoubleArray pWeigths = new OdGeDoubleArray();
            OdGeKnotVector pUknots = new OdGeKnotVector();
            OdGeKnotVector pVknots = new OdGeKnotVector();

            nurbS.getDefinition(out int uDeg, out int vDeg, out int uRational, out int vRational, out int num1_ControlPoints, out int num2_ControlPoints, pControlPoints, pWeigths, pUknots, pVknots);

            Point4D[,] pCntrPnts = new Point4D[num1_ControlPoints, num2_ControlPoints];

            // k is the v column and kUp the u row. For example, with 3 points per row, i = 0, 1, 2
            // fill [0,0], [0,1], [0,2]; at i = 2 the check sees k = 2 > 1, resets k to -1 and
            // moves to row 1, so the increment makes k 0.
            int k = 0;
            int kUp = 0;
            int points = num1_ControlPoints*num2_ControlPoints;
            for (int i = 0; i < points; ++i)
            {
                OdGePoint3d cp = pControlPoints[i];
                double ccw = (pWeigths.Count > 0) ? pWeigths[i] : 1;
                pCntrPnts[kUp, k] = new Point4D(cp.x * ccw, cp.y * ccw, cp.z * ccw, ccw);

                if (k > num2_ControlPoints - 2)
                {
                    k = -1;
                    kUp += 1;
                }

                k += 1;
            }

            // Both knot vectors are copied over unchanged at full length.
            double[] uv = new double[pUknots.length()];
            for (int i = 0; i < uv.Length; ++i)
                uv[i] = pUknots[i];

            double[] vv = new double[pVknots.length()];
            for (int i = 0; i < vv.Length; ++i)
                vv[i] = pVknots[i];

            return new NurbsSurf(uDeg, uv, vDeg, vv, pCntrPnts, 0);
        }

        /// <summary>
        /// Reads the face's base surface out of its external bounded surface and passes
        /// getOrientToSurface to the type helpers as their inverse argument. Elliptic cylinders and
        /// cones are built untrimmed from their height interval. Types without a case fall back to
        /// the face's NURBS form, and null is returned if that conversion fails.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface[] GetFaceSurfaces(OdBrFace inFace, List<ICurve> trimmingCurves)
        {
            OdGeExternalBoundedSurface exS = new OdGeExternalBoundedSurface(); exS.Assign(inFace.getSurface());
            OdGeSurface srf = exS.getBaseSurfaceEx();

            bool orientation = inFace.getOrientToSurface();
            OdGe.EntityId type = srf.type();
            switch(type)
            {
                case OdGe.EntityId.kPlane:
                    {
                        return GetPlaneSurfaces(srf, trimmingCurves, orientation);
                    }
                case OdGe.EntityId.kCylinder:
                    {
                        return GetCylinderSurfaces(srf, trimmingCurves, orientation);
                    }
                case OdGe.EntityId.kCone:
                    {
                        return GetConeSurfaces(srf, trimmingCurves, orientation);
                    }
                case OdGe.EntityId.kSphere:
                    {
                        return GetSphereSurfaces(srf, trimmingCurves, orientation);
                    }
                case OdGe.EntityId.kTorus:
                    {
                        return GetTorusSurfaces(srf, trimmingCurves, orientation);
                    }
                case OdGe.EntityId.kEllipCylinder:
                    {
                        OdGeEllipCylinder ellCylinder = new OdGeEllipCylinder(); ellCylinder.Assign(srf);

                        Plane plane = new Plane(new Point3D(ToCoordinates3d(ellCylinder.origin()))
                            , new Vector3D(VectorToCoordinates(ellCylinder.majorAxis()))
                            , new Vector3D(VectorToCoordinates(ellCylinder.minorAxis())));

                        // The ellipse is centred at the plane origin, with the major axis along
                        // AxisX.
                        Entities.Ellipse curve = new Entities.Ellipse(plane, Point2D.Origin, ellCylinder.majorRadius(), ellCylinder.minorRadius());

                        // The height interval gives the extrusion length, and the surfaces are
                        // then shifted to its lower bound. For example, an interval from -2 to 3
                        // extrudes 5 units and then moves everything -2 along the axis.
                        OdGeInterval heigth = new OdGeInterval(); ellCylinder.getHeight(heigth);

                        devDept.Eyeshot.Entities.Surface[] extrudedSurfaces = curve.ExtrudeAsSurface(plane.AxisZ * (double)heigth.length());
                        foreach (var item in extrudedSurfaces)
                            item.Translate(plane.AxisZ * heigth.lowerBound());

                        return extrudedSurfaces;
                    }
                case OdGe.EntityId.kEllipCone:
                    {
                        OdGeEllipCone ellCone = new OdGeEllipCone(); ellCone.Assign(srf);

                        Plane plane = new Plane(new Point3D(ToCoordinates3d(ellCone.baseCenter()))
                            , new Vector3D(VectorToCoordinates(ellCone.majorAxis()))
                            , new Vector3D(VectorToCoordinates(ellCone.minorAxis())));

                        Entities.Ellipse curve = new Entities.Ellipse(plane, Point2D.Origin, ellCone.majorRadius(), ellCone.minorRadius());

                        OdGeInterval heigth = new OdGeInterval();
                        ellCone.getHeight(heigth);
                        // Radial growth over the full height is height·tan(halfAngle). For
                        // example, height 10 with half angle 0.1 gives about 1.003.
                        double cons = heigth.length() * Math.Tan(ellCone.halfAngle());

                        // The NURBS form of the base ellipse is offset by that amount along the
                        // AxisZ direction, and the first resulting curve is used as the top
                        // ellipse.
                        Curve curve2 = (Curve) curve.GetNurbsForm().Offset(cons, plane.AxisZ)[0];

                        ((devDept.Eyeshot.Entities.Entity) curve).Translate(plane.AxisZ * heigth.lowerBound());
                        ((devDept.Eyeshot.Entities.Entity)curve2).Translate(plane.AxisZ * heigth.upperBound());

                        // The base ellipse is moved to the lower height bound and the offset curve
                        // to the upper one, and a single ruled surface joins them.
                        return new devDept.Eyeshot.Entities.Surface[] { devDept.Eyeshot.Entities.Surface.Ruled(curve, curve2) };
                    }
                case OdGe.EntityId.kNurbSurface:
                    {
                        OdGeNurbSurface nurb = new OdGeNurbSurface(); nurb.Assign(srf);
                        return ToNurbsSurfaces(nurb, trimmingCurves);
                    }
                default:
                    {
                        // Unlisted types are requested as a NURBS surface; null is returned when
                        // that conversion fails, and the caller logs it.
                        OdGeNurbSurface surf = new OdGeNurbSurface();
                        if (inFace.getSurfaceAsNurb(surf) == OdBrErrorStatus.odbrOK)
                            return ToNurbsSurfaces(surf, trimmingCurves);
                        return null;
                    }
            }
        }

        /// <summary>
        /// The flip flag passed on is isOuterNormal XOR the face's orientation. For example, an
        /// outward normal with orientation true gives false.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface[] GetTorusSurfaces(OdGeSurface surface, List<ICurve> trimmingCurves, bool inverse)
        {
            OdGeTorus tor = new OdGeTorus();
            tor.Assign(surface);

            inverse = !(tor.isOuterNormal() == inverse);

            // Unlike ConvertAnalyticSurface, the minor radius is passed here without Math.Abs.
            return new ToroidalSurf(new Point3D(ToCoordinates3d(tor.center())), new Vector3D(VectorToCoordinates(tor.axisOfSymmetry())), new Vector3D(VectorToCoordinates(tor.refAxis())), tor.majorRadius(), tor.minorRadius(), 0).GetSurface(trimmingCurves.ToArray(), inverse);
        }

        /// <summary>
        /// Applies the same axis-sign rule as ConvertAnalyticSurface and the same XOR flip flag,
        /// but has no degenerate-cone check.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface[] GetConeSurfaces(OdGeSurface surface, List<ICurve> trimmingCurves, bool inverse)
        {
            Vector3D axisOfSym, refAxis; double tempDist, tempAngle;
            OdGeCone cone = new OdGeCone();
            cone.Assign(surface);

            inverse = !(cone.isOuterNormal() == inverse);

            axisOfSym = new Vector3D(VectorToCoordinates(cone.axisOfSymmetry()));
            refAxis = new Vector3D(VectorToCoordinates(cone.refAxis()));

            Point3D baseCenter = new Point3D(ToCoordinates3d(cone.baseCenter()));

            tempDist = new Plane(baseCenter, refAxis, Vector3D.Cross(axisOfSym, refAxis)).DistanceTo(new Point3D(ToCoordinates3d(cone.apex())));
            tempAngle = cone.halfAngle();

            if ((tempDist > 0 && tempAngle > 0) || (tempDist < 0 && tempAngle < 0))
            {
                axisOfSym.Negate();
            }

            return new ConicalSurf(baseCenter, axisOfSym, refAxis, cone.baseRadius(), tempAngle, 0).GetSurface(trimmingCurves.ToArray(), inverse);
        }

        /// <summary>
        /// The radius is made non-negative, and the flip flag follows the same XOR rule as the
        /// other helpers.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface[] GetSphereSurfaces(OdGeSurface surface, List<ICurve> trimmingCurves, bool inverse)
        {
            OdGeSphere sph = new OdGeSphere();
            sph.Assign(surface);

            inverse = !(sph.isOuterNormal() == inverse);

            return new SphericalSurf(new Point3D(ToCoordinates3d(sph.center())), new Vector3D(VectorToCoordinates(sph.northAxis())), new Vector3D(VectorToCoordinates(sph.refAxis())), Math.Abs(sph.radius()), 0).GetSurface(trimmingCurves.ToArray(), inverse);
        }

        /// <summary>
        /// Reorders the trimming curves in place, moving the one GetOuterIndex picks to index 0 by
        /// a swap; this changes the caller's list. The normal is rv1×rv2 of the plane's coordinate
        /// system. The flip flag is isNormalReversed == inverse rather than the XOR used by the
        /// other helpers.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface[] GetPlaneSurfaces(OdGeSurface surface, List<ICurve> trimmingCurves, bool inverse)
        {
            OdGePlane pln = new OdGePlane(); pln.Assign(surface);

            OdGePoint3d rp = new OdGePoint3d();
            OdGeVector3d rv1 = new OdGeVector3d();
            OdGeVector3d rv2 = new OdGeVector3d();
            pln.getCoordSystem(rp, rv1, rv2);

            int outIndex = UtilityEx.GetOuterIndex(trimmingCurves, 1);
            ICurve outComposite = trimmingCurves[0]; trimmingCurves[0] = trimmingCurves[outIndex]; trimmingCurves[outIndex] = outComposite;

            Vector3D v31 = new Vector3D(VectorToCoordinates(rv1));
            Vector3D v32 = new Vector3D(VectorToCoordinates(rv2));
            Vector3D v3 = Vector3D.Cross(v31, v32);

            return new PlanarSurf(new Point3D(ToCoordinates3d(rp)), v3, v31, 0).GetSurface(trimmingCurves.ToArray(), pln.isNormalReversed() == inverse);
        }

        /// <summary>
        /// Same XOR flip rule as the torus. The cylinder is rebuilt from its origin, axis,
        /// reference axis and radius, then trimmed with the face curves.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface[] GetCylinderSurfaces(OdGeSurface surface, List<ICurve> trimmingCurves, bool inverse)
        {
            OdGeCylinder cyl = new OdGeCylinder(); cyl.Assign(surface);

            inverse = !(cyl.isOuterNormal() == inverse);

            Vector3D axisOfSym = new Vector3D(VectorToCoordinates(cyl.axisOfSymmetry()));
            Vector3D refAxis = new Vector3D(VectorToCoordinates(cyl.refAxis()));

            return new CylindricalSurf(new Point3D(ToCoordinates3d(cyl.origin())), axisOfSym, refAxis, cyl.radius(), 0).GetSurface(trimmingCurves.ToArray(), inverse);
        }
    }
}
