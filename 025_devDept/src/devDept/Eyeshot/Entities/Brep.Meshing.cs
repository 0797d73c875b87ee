/*
 * Turns a Brep's per-face tessellations into single meshes for export, rendering, silhouette
 * drawing and welded volume meshing, and writes the Brep's topology into a contour block section.
 * Most paths gather one mesh per face, from Faces first and then from each Inners array. They
 * merge the rest into the first mesh and weld the result with a tolerance taken from the
 * bounding-box diagonal or from the shortest mesh edge. When a deviation or approximation
 * tolerance is given, a clone is regenerated at that tolerance and then handled through the
 * zero-tolerance path, so this Brep itself is not regenerated by that call. Silhouette helpers
 * pick faces according to SilhouettesDrawingMode and tag mesh edges with the index of the trimming
 * curve they lie on; changing that mode drops the cached silhouette data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Meshing;
using SharpGLTF.Scenes;
using nature = devDept.Eyeshot.Entities.Mesh.natureType;

#pragma warning disable 1591

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        #region Base Private Methods

        /// <summary>
        /// Clones and rebuilds the Brep, tessellates every face through TessellateAll, fits each
        /// face mesh to its trimming curves, merges the results and welds them. Returns false with
        /// all three outputs null if tessellation or any single face fit fails. On success
        /// facetAttributes holds one Subdomain value per triangle of each fitted face mesh, in face
        /// order, or null when no triangles were collected.
        /// </summary>
        internal bool TryBuildWeldedMesh(SizesOnCurve[] sizesOnCurve, VolumeMesher volumeMesher, BackgroundWorker worker, DoWorkEventArgs e, string name, StringBuilder report,  out Point3D[] vertices, out IndexTriangle[] indexTriangles, out int[] facetAttributes)
        {
            // Rebuild and TessellateAll act on this copy rather than on this Brep.
            Brep tmp = (Brep)Clone();
            tmp.Rebuild(0, false);
            
            vertices = null;
            indexTriangles = null;
            facetAttributes = null;

            // prisms holds one face mesh per face and is read below with a single running index j,
            // over Faces first and then each Inners array, so its order has to follow that same
            // sequence.
            if (!tmp.TessellateAll(sizesOnCurve, volumeMesher, null, null, name, report, out var prisms))
                return false;

            List<Mesh> lmesh = new List<Mesh>();
            List<int> managedRegions = new List<int>();

            int j = 0;
            foreach (var face in tmp.Faces)
            {
                if (!TryAddFaceMesh(face, prisms[j++], lmesh, managedRegions))
                    return false;
            }

            foreach (var innerArr in tmp.Inners)
            {
                foreach (var face in innerArr)
                {
                    if (!TryAddFaceMesh(face, prisms[j++], lmesh, managedRegions))
                        return false;
                }
            }
            
            var sw = new Stopwatch();
            sw.Start();
            // The first face mesh is the merge target, so at least one face is needed for this
            // index to exist.
            var mesh = lmesh[0];

            mesh.EdgeStyle = Mesh.edgeStyleType.Free; // merge both boundaries and visibility
            mesh.ComputeEdges();

            for (int i = 1; i < lmesh.Count; i++)
            {
                var m = lmesh[i];
                // Null or vertex-less parts are skipped, so they add nothing to the merged mesh.
                if (m == null) continue;
                if (m.Vertices.Length == 0) continue;

                m.EdgeStyle = Mesh.edgeStyleType.Free; // merge both boundaries and visibility
                m.ComputeEdges();
                mesh.MergeWith(m, false, false);
            }
            sw.Stop();

            // Each of the three stages (merge, shortest-edge search, weld) appends its elapsed
            // time in seconds, milliseconds divided by 1000, to report through the same format
            // string.
            report.AppendLine(string.Format(Internal.PercentageDesc, sw.ElapsedMilliseconds / 1000.0)); 
            sw.Reset();
            
            sw.Start();
            // The shortest edge sets the weld tolerance at a tenth of its length: a shortest edge
            // of 0.5 gives 0.05, which stays below every existing edge length so no edge's own
            // endpoints fall within it.
            double boundingBoxMinSize = GetMinimumEdgeLength(mesh);
            sw.Stop();
            report.AppendLine(string.Format(Internal.PercentageDesc, sw.ElapsedMilliseconds / 1000.0));

            sw.Reset();
            sw.Start();
            // Joins the separately meshed faces through the free edges computed above, using the
            // tenth-of-shortest-edge tolerance.
            mesh.WeldFreeEdgesQuadratic(boundingBoxMinSize / 10.0);
            sw.Stop();
            report.AppendLine(string.Format(Internal.PercentageDesc, sw.ElapsedMilliseconds / 1000.0));
            
            vertices = mesh.Vertices;
            indexTriangles = mesh.Triangles;
            facetAttributes = null;
            if(managedRegions.Count > 0)
                facetAttributes = managedRegions.ToArray();

            return true;
        }

        /// <summary>
        /// Same pipeline as TryBuildWeldedMesh, with three differences: it passes worker and e on
        /// to TessellateAll, adds each tessellated face mesh as it is without fitting it to its
        /// trimming curves, and welds the whole merged mesh instead of working through free edges.
        /// The only false return comes from a failed TessellateAll.
        /// </summary>
        internal bool TryBuildWeldedMeshWithProgress(SizesOnCurve[] sizesOnCurve, VolumeMesher volumeMesher, BackgroundWorker worker, DoWorkEventArgs e, string name, StringBuilder report, out Point3D[] vertices, out IndexTriangle[] indexTriangles, out int[] facetAttributes)
        {
            Brep tmp = (Brep)Clone();
            tmp.Rebuild(0, false);

            vertices = null;
            indexTriangles = null;
            facetAttributes = null;

            if (!tmp.TessellateAll(sizesOnCurve, volumeMesher, worker, e, name, report, out var prisms))
                return false;

            List<Mesh> lmesh = new List<Mesh>();
            List<int> managedRegions = new List<int>();

            int j = 0;
            foreach (var face in tmp.Faces)
            {
                // With no fitting step, the Subdomain entries follow the triangle count of the
                // tessellated face mesh itself.
                AddFaceMesh(face, prisms[j++], lmesh, managedRegions);
            }

            foreach (var innerArr in tmp.Inners)
            {
                foreach (var face in innerArr)
                {
                    AddFaceMesh(face, prisms[j++], lmesh, managedRegions);
                }
            }

            var sw = new Stopwatch();
            sw.Start();
            var mesh = lmesh[0];

            mesh.EdgeStyle = Mesh.edgeStyleType.Free; // merge both boundaries and visibility
            mesh.ComputeEdges();

            for (int i = 1; i < lmesh.Count; i++)
            {
                var m = lmesh[i];
                if (m == null) continue;
                if (m.Vertices.Length == 0) continue;

                m.EdgeStyle = Mesh.edgeStyleType.Free; // merge both boundaries and visibility
                m.ComputeEdges();
                mesh.MergeWith(m, false, false);
            }
            sw.Stop();
            report.AppendLine(string.Format(Internal.PercentageDesc, sw.ElapsedMilliseconds / 1000.0));
            sw.Reset();

            sw.Start();
            double boundingBoxMinSize = GetMinimumEdgeLength(mesh);
            sw.Stop();

            report.AppendLine(string.Format(Internal.PercentageDesc, sw.ElapsedMilliseconds / 1000.0));
            sw.Reset();
            sw.Start();
            // Weld over all vertices with a tolerance of a tenth of the shortest edge, with the
            // same false second argument that ConvertToMesh passes to its weld.
            mesh.Weld(boundingBoxMinSize / 10.0, false);
            sw.Stop();
            report.AppendLine(string.Format(Internal.PercentageDesc, sw.ElapsedMilliseconds / 1000.0));

            vertices = mesh.Vertices;
            indexTriangles = mesh.Triangles;
            facetAttributes = null;
            if (managedRegions.Count > 0)
                facetAttributes = managedRegions.ToArray();

            return true;
        }

        /// <summary>
        /// Fits the face mesh to the curves of all its loops and adds it, with one Subdomain entry
        /// per triangle of the fitted mesh. A null result makes the caller abandon the whole weld.
        /// </summary>
        bool TryAddFaceMesh(Face face, Mesh faceMesh, List<Mesh> lmesh, List<int> managedRegions)
        {
            // Collects the curve of every segment of every loop, outer and inner alike; a curve
            // referenced by two segments is added twice. The capacity given is only a starting
            // size based on the loop count.
            List<ICurve> edgeBoundaries = new List<ICurve>(face.Loops.Length);

            for (int i = 0; i < face.Loops.Length; ++i)
            {
                for (int j = 0; j < face.Loops[i].Segments.Length; j++)
                {
                    edgeBoundaries.Add(Edges[face.Loops[i].Segments[j].CurveIndex].Curve);
                }
            }
            
            // Fits the tessellated mesh to the face's first parametric surface and to the boundary
            // curves gathered above.
            var boundMesh = Surface.ConvertRegionCurvesToMesh(face.Parametric[0], faceMesh, edgeBoundaries, null);
            if (boundMesh == null) return false;

            lmesh.Add(boundMesh);

            int numIndxTriangles = boundMesh.Triangles.Length;
            // One Subdomain entry per triangle of the fitted mesh: a face with 40 triangles adds
            // 40 copies of its Subdomain, so facet attributes run parallel to triangles in face
            // order.
            int[] newArr = new int[numIndxTriangles];

            for (int i = 0; i < numIndxTriangles; i++)
            {
                newArr[i] = face.Subdomain;
            }

            managedRegions.AddRange(newArr);

            return true;
        }

        /// <summary>
        /// Counterpart of TryAddFaceMesh used when no fitting is done: it adds the face mesh
        /// unchanged plus one Subdomain entry per triangle, and has no failure result.
        /// </summary>
        static void AddFaceMesh(Face face, Mesh faceMesh, List<Mesh> lmesh, List<int> managedRegions)
        {
            lmesh.Add(faceMesh);

            int numIndxTriangles = faceMesh.Triangles.Length;
            int[] newArr = new int[numIndxTriangles];

            for (int i = 0; i < numIndxTriangles; i++)
            {
                newArr[i] = face.Subdomain;
            }

            managedRegions.AddRange(newArr);
        }
        
        /// <summary>
        /// Returns the length of the shortest distinct edge. edges is indexed by vertex, and each
        /// entry lists the neighbours reached through V2, so every distance is measured from vertex
        /// i. Squared distances are compared and the square root is taken once at the end; a mesh
        /// with no edges yields the square root of double.MaxValue.
        /// </summary>
        static double GetMinimumEdgeLength(Mesh mesh)
        {
            Utility.GetEdgesWithoutDuplicates(mesh.Triangles, mesh.Vertices.Length, out var edges);
            
            double minDist = double.MaxValue;

            for (int i = 0; i < edges.Length; i++)
            {
                foreach (var item in edges[i])
                {
                    double dist = Point3D.DistanceSquared(mesh.Vertices[i], mesh.Vertices[item.V2]);

                    if (dist < minDist)
                        minDist = dist;
                }
            }

            return Math.Sqrt(minDist);
        }

        #endregion

        #region Base Public Methods

        /// <summary>Gets the Brep tessellation as a mesh.</summary>
        /// <param name="deviation">Max distance between mesh and curves/surfaces (if 0 the face.Mesh triangulation is used).</param>
        /// <param name="angle">Max angle between two mesh normals (in radians).</param>
        /// <param name="nature">Type of algorithm used for the mesh.</param>
        /// <param name="weld">True if the vertices of the mesh must be welded.</param>
        public Mesh ConvertToMesh(double deviation = 0, double angle = 0, nature nature = nature.Smooth, bool weld = true)
        {
            // Delegates with weldMaxGap 0, so a requested weld uses the bounding-box-derived
            // tolerance, and with no materials, so texture length stays 1.
            return ConvertToMesh(deviation, angle, nature, weld, 0, null);
        }

        /// <summary>Gets the Brep tessellation as a mesh.</summary>
        /// <param name="deviation">Max distance between mesh and curves/surfaces (if 0 the face.Mesh triangulation is used).</param>
        /// <param name="angle">Max angle between two mesh normals (in radians).</param>
        /// <param name="meshNature">Type of algorithm used for the mesh.</param>
        /// <param name="weldNow">True if the vertices of the mesh must be welded.</param>
        /// <param name="weldMaxGap">Max distance between adjacent vertices in order the weld operation to work.</param>
        /// <param name="materials"></param>
        /// <param name="blockUnits"></param>
        public Mesh ConvertToMesh(double deviation, double angle, nature meshNature, bool weldNow, double weldMaxGap, MaterialKeyedCollection materials = null, linearUnitsType blockUnits = linearUnitsType.Unitless)
        {
            // Zero deviation means the existing face tessellations are used as they are; any other
            // value goes through a regenerated clone below.
            if (deviation == 0)
            {
                // An empty Brep returns null; a first face without a tessellation means the Brep
                // has not been regenerated, which throws.
                if (_faces.Length == 0) return null;

                if (_faces[0].Tessellation == null)
                    throw new EyeshotException(Internal.ARegenIsRequired);

                // merging the Face meshes into a multipatch
                List<Mesh> faceMeshes = new List<Mesh>(_faces.Length);
                // Outer faces come first, then each Inners array, the same order GetTessellation
                // uses.
                AddFaceMeshes(_faces, faceMeshes, meshNature, this, false, materials, blockUnits);

                for (int i = 0; i < _inners.Length; i++)
                    AddFaceMeshes(_inners[i], faceMeshes, meshNature, this, false, materials, blockUnits);

                // Everything is merged into the first face's mesh. If that mesh is null the whole
                // result is null, while later null or empty meshes are simply skipped.
                Mesh res = faceMeshes[0];
                if (res == null) return null;

                for (int i = 1; i < faceMeshes.Count; i++)
                {
                    Mesh m = faceMeshes[i];
                    if (m == null) continue;
                    if (m.Vertices.Length == 0) continue;

                    res.MergeWith(m, false, false);
                }

                // Drops any edges carried over from the parts and sets Sharp edge style and the
                // RegenAndCompile regeneration mode on the result.
                res.Edges = null;
                res.EdgeStyle = Mesh.edgeStyleType.Sharp;
                res.RegenMode = regenType.RegenAndCompile;

                if (weldNow)
                {
                    // The default weld gap is the bounding-box diagonal times the shared diagonal
                    // factor. A positive weldMaxGap replaces it, so weldMaxGap 0.01 welds at 0.01
                    // whatever the size of the Brep.
                    double minSize = BoxSize.Diagonal * Geometry.Utility.BoundingBoxDiagonalFactor;

                    if (weldMaxGap > 0)
                        minSize = weldMaxGap;

                    res.Weld(minSize, false);
                }

                return res;
            }

            // Deep clone
            Brep b = (Brep)Clone();
            // Regeneration runs on the clone at the requested deviation and angle, so this call
            // does not regenerate this Brep.
            b.Regen(new RegenParams(deviation, angle));
            // With deviation 0 this call takes the branch above, carrying weldMaxGap, materials
            // and blockUnits.
            return b.ConvertToMesh(0,0, meshNature,weldNow, weldMaxGap, materials, blockUnits);
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds one welded SilhouetteSegments set from the faces chosen by CollectFaceItems,
        /// adding inner face arrays only when innersTrim is set. Returns null when no face
        /// contributes or when merging or welding throws; otherwise the parts are merged into the
        /// first item and welded at the bounding-box diagonal tolerance.
        /// </summary>
        SilhouetteSegments BuildCombinedMesh(bool innersTrim, bool checkBoundaries, Vector3D viewDir)
        {
            var triangles = new List<SilhouetteSegments>(_faces.Length);

            CollectFaceItems(_faces, triangles, checkBoundaries, viewDir);

            if (innersTrim)
            {
                for (int i = 0; i < _inners.Length; i++)
                    CollectFaceItems(_inners[i], triangles, checkBoundaries, viewDir);
            }

            if (triangles.Count == 0)
                return null;

            try
            {
                var res = triangles[0];
                for (int i = 1; i < triangles.Count; i++)
                {
                    var m = triangles[i];
                    if (m == null) continue;
                    if (m.PointArray.Length == 0) continue;

                    // BoxSize is passed to every merge so each one works against the Brep's own
                    // extent.
                    res.MergeWith(m, false, false, BoxSize);
                }

                SilhouetteSegments.Weld(ref res.PointArray, ref res.IndexArray, res.FlagArray, BoxSize.Diagonal * Geometry.Utility.BoundingBoxDiagonalFactor);

                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decides per face what goes into the silhouette set. With checkBoundaries set, faces seen
        /// edge-on or along their axis are skipped: planes whose normal is orthogonal to viewDir,
        /// extrusions whose generatrix is parallel to it and cylinders whose axis is parallel to
        /// it. Planar faces and extrusions of a straight line contribute their outline; all other
        /// faces contribute a plain mesh whose edges are tagged with trim curve indices.
        /// </summary>
        void CollectFaceItems(Face[] faces, List<SilhouetteSegments> triangles, bool checkBoundaries, Vector3D viewDir)
        {
            for (int i = 0; i < faces.Length; i++)
            {
                Face face = faces[i];

                // The exact type is compared, so a subclass of PlanarSurf would take the else
                // branch.
                if (face.Surface.GetType() == typeof(PlanarSurf))
                {
                    // The bounding-box diagonal factor doubles here as the tolerance of the
                    // orthogonality test.
                    if (!checkBoundaries || !Vector3D.AreOrthogonal(((PlanarSurf)face.Surface).Plane.AxisZ, viewDir, Geometry.Utility.BoundingBoxDiagonalFactor))
                    {
                        var tri = face.BuildOutline(_edges);
                        if (tri != null)
                            triangles.Add(tri);
                    }
                }
                else
                {
                    var tabSurf = face.Surface as TabulatedSurf;
                    if (tabSurf != null)
                    {
                        if (checkBoundaries)
                        {
                            // Normalizes a clone of the generatrix rather than the surface's own
                            // vector.
                            Vector3D tmpV = (Vector3D)tabSurf.Generatrix.Clone();
                            tmpV.Normalize();
                            if (Vector3D.AreParallel(tmpV, viewDir))
                                continue;
                        }

                        // A straight line extruded along a vector sweeps a flat strip, so like a
                        // plane it contributes its outline instead of a mesh.
                        if (Utility.IsLine(tabSurf.Directrix))
                        {
                            var tri = face.BuildOutline(_edges);
                            if (tri != null)
                                triangles.Add(tri);
                            continue;
                        }

                        // Curved extrusions are meshed, and their edges are tagged so edges lying
                        // on trim curves can be told apart from interior ones.
                        var mesh = face.ConvertToMesh(nature.Plain, this, false, 1f);

                        ClassifyMeshEdges(face, mesh);

                        triangles.Add(new SilhouetteSegments(mesh));
                        continue;
                    }

                    if (checkBoundaries && face.Surface.GetType() == typeof(CylindricalSurf) && (Vector3D.AreParallel(((CylindricalSurf)face.Surface).Plane.AxisZ, viewDir)))
                        continue;

                    var fMesh = face.ConvertToMesh(nature.Plain, this, false, 1f);
                    // Faces whose mesh has no triangles add nothing.
                    if (fMesh.Triangles.Length == 0)
                        continue;

                    ClassifyMeshEdges(face, fMesh);

                    triangles.Add(new SilhouetteSegments(fMesh));
                }
            }
        }

        /// <summary>
        /// Replaces every mesh edge with a SilhouetteEdge whose Layer becomes the EdgeIndex of the
        /// trim curve it matches, or stays -1. Matching tries V1 against curve interior vertices,
        /// then V2 the same way, then both endpoints against a curve's start and end. A mesh
        /// without edges is left as it is.
        /// </summary>
        void ClassifyMeshEdges(Face face,Mesh mesh)
        {
            if (mesh.Edges == null)
                return;

            // All comparisons use DistanceSquared, so a squared tolerance of 0.000001 equals a
            // distance of 0.001.
            double squaredTolerance = 0.000001;

            // this code is needed when a face mesh border line overlaps an adjacent face inner line
            // and the adjacent line must be drawn. This happens usually with convex objects
            // where the border lines are not in the immediate adjacent faces (i.e. cube like objects)
            var curves = face.GetOrientedTrimLoops(_edges);

            for (int i = 0; i < mesh.Edges.Length; i++)
            {
                var edge = new HiddenLinesView.SilhouetteEdge(mesh.Edges[i].V1, mesh.Edges[i].V2, -1);
                mesh.Edges[i] = edge;

                var pt = mesh.Vertices[edge.V1];

                MatchVertexToCurve(pt, edge, curves, squaredTolerance);

                // Layer stays -1 until a helper finds a match, so each later test runs only when
                // the earlier ones failed.
                if (edge.Layer == -1)
                {
                    var pt2 = mesh.Vertices[edge.V2];

                    MatchVertexToCurve(pt2, edge, curves, squaredTolerance);

                    if (edge.Layer == -1)
                        MatchCurveEndpoints(pt, pt2, edge, curves, squaredTolerance);
                }
            }
        }

        /// <summary>
        /// Lists each curve index used by the face's loop segments once, in first-seen order; each
        /// segment triggers a linear Contains search over the indices found so far.
        /// </summary>
        int[] GetFaceCurveIndices(Face face)
        {
            List<int> managedRegions = new List<int>(face.Loops.Length);

            for (int i = 0; i < face.Loops.Length; ++i)
            {
                for (int j = 0; j < face.Loops[i].Segments.Length; j++)
                {
                    if (!managedRegions.Contains(face.Loops[i].Segments[j].CurveIndex))
                    {
                        managedRegions.Add(face.Loops[i].Segments[j].CurveIndex);
                    }
                }
            }

            return managedRegions.ToArray();
        }

        /// <summary>
        /// Sets e.Layer to the EdgeIndex of the first individual curve that has an interior vertex
        /// within the squared tolerance of pt, and returns at once. Start and end vertices are
        /// skipped, so a curve with only two vertices never matches here and is left to
        /// MatchCurveEndpoints.
        /// </summary>
        static void MatchVertexToCurve(Point3D pt, HiddenLinesView.SilhouetteEdge e, ICurve[] curves, double squaredTolerance)
        {
            foreach (ICurve iCurve in curves)
            {
                var individualCurves = iCurve.GetIndividualCurves();

                // Checking all curves except the line extremities
                foreach (var curve in individualCurves)
                {
                    // The cast to Entity gives access to the curve's Vertices.
                    var c = (Entity)curve;
                    
                    for (int i = 1; i < c.Vertices.Length - 1; i++)
                    {
                        if (Point3D.DistanceSquared(pt, c.Vertices[i]) < squaredTolerance)
                        {
                            e.Layer = curve.EdgeIndex;
                            return;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Matches an edge to the first curve whose start and end coincide with the edge's two
        /// points in either order, so an edge running against the curve's direction still matches.
        /// </summary>
        static void MatchCurveEndpoints(Point3D pt1, Point3D pt2, HiddenLinesView.SilhouetteEdge e, ICurve[] curves, double squaredTolerance)
        {
            foreach (ICurve iCurve in curves)
            {
                var individualCurves = iCurve.GetIndividualCurves();

                // Checking all curves endpoints
                foreach (var curve in individualCurves)
                {
                    if ((Point3D.DistanceSquared(pt1, curve.StartPoint) < squaredTolerance && Point3D.DistanceSquared(pt2, curve.EndPoint) < squaredTolerance) ||
                    (Point3D.DistanceSquared(pt2, curve.StartPoint) < squaredTolerance && Point3D.DistanceSquared(pt1, curve.EndPoint) < squaredTolerance))
                    {
                        e.Layer = curve.EdgeIndex;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Merges plain face meshes, outer then inner, into one Mesh for silhouette work. An empty
        /// face list or any exception gives an empty plain Mesh rather than null. The weld, with
        /// its second argument true, runs in Standard mode or whenever ignorePlanarsOnOneSide is
        /// false; otherwise the merged parts stay unwelded.
        /// </summary>
        internal Mesh GetMergedMesh(bool ignorePlanarsOnOneSide)
        {
            List<Mesh> faceMeshes = new List<Mesh>(_faces.Length);

            AddFaceMeshes(_faces, faceMeshes, nature.Plain, this, ignorePlanarsOnOneSide, null, linearUnitsType.Unitless);

            for (int i = 0; i < _inners.Length; i++)
                AddFaceMeshes(_inners[i], faceMeshes, nature.Plain, this, ignorePlanarsOnOneSide, null, linearUnitsType.Unitless);

            if (faceMeshes.Count == 0)
                return new Mesh(0, 0, nature.Plain);

            try
            {
                Mesh res = faceMeshes[0];

                for (int i = 1; i < faceMeshes.Count; i++)
                {
                    var m = faceMeshes[i];
                    if (m == null) continue;
                    if (m.Vertices.Length == 0) continue;

                    res.MergeWith(m, false, false);
                }

                if (SilhouettesDrawingMode == silhouettesDrawingType.Standard || !ignorePlanarsOnOneSide)
                    res.Weld(BoxSize.Diagonal * Geometry.Utility.BoundingBoxDiagonalFactor, true);

                return res;
            }
            catch (Exception)
            {
                return new Mesh(0, 0, nature.Plain);
            }
        }

        /// <summary>
        /// Merges the existing face tessellations chosen by SilhouettesDrawingMode, with no
        /// remeshing or welding. The first tessellation is cloned and the rest are merged into that
        /// clone, so no face tessellation is the merge target; no faces, or an exception, give an
        /// empty FastMesh.
        /// </summary>
        internal FastMesh GetMergedFastMesh(bool _)
        {
            List<FastMesh> faceMeshes = new List<FastMesh>(_faces.Length);

            AddFaceTessellations(_faces, faceMeshes);

            for (int i = 0; i < _inners.Length; i++)
                AddFaceTessellations(_inners[i], faceMeshes);

            if (faceMeshes.Count == 0)
                return new FastMesh(new float[0], new int[0], new float[0], false);

            try
            {
                var result = (FastMesh)faceMeshes[0].Clone();

                for (int i = 1; i < faceMeshes.Count; i++)
                {
                    var currMesh = faceMeshes[i];
                    if (currMesh == null || currMesh.PointArray.Length == 0) continue;
                    result.MergeWith(currMesh);
                }

                return result;
            }
            catch (Exception)
            {
                return new FastMesh(new float[0], new int[0], new float[0], false);
            }
        }

        /// <summary>
        /// Appends one mesh per face. When ignorePlanarsOnOneSide is false, every face is converted
        /// with a texture length scaled to the block units. Otherwise faces are filtered by
        /// SilhouettesDrawingMode and converted with length 1, and with the third argument true in
        /// every mode but Standard.
        /// </summary>
        void AddFaceMeshes(Face[] faces, List<Mesh> faceMeshes, nature meshNature, Entity parentEntity, bool ignorePlanarsOnOneSide, MaterialKeyedCollection materialsCollection, linearUnitsType blockUnits)
        {
            // materialsCollection and blockUnits are needed when materials has Texture!=null -> The mesh tesselation is conditioned by the Material linear unit and texture scale 
            if (!ignorePlanarsOnOneSide)
            {
                float textureLength = 1;

                if (materialsCollection != null)
                {
                    if (!string.IsNullOrEmpty(MaterialName))
                    {
                        var mat = materialsCollection[MaterialName];
                        if (mat != null)
                            textureLength = (float)(Utility.GetLinearUnitsConversionFactor(mat.LinearUnits, blockUnits) * mat.TextureLength);
                    }
                }

                foreach (Face face in faces)
                {
                    faceMeshes.Add(face.ConvertToMesh(meshNature, parentEntity, false, textureLength));
                }

                return;
            }
            
            // A SilhouettesDrawingMode value with no case here adds no meshes.
            switch (SilhouettesDrawingMode)
            {
                case silhouettesDrawingType.Standard:
                    foreach (Face face in faces)
                    {
                        faceMeshes.Add(face.ConvertToMesh(meshNature, parentEntity, false, 1.0f));
                    }
                    break;
                case silhouettesDrawingType.SkipPlanars:
                    foreach (Face face in faces)
                    {
                        if (face.Surface.GetType() != typeof(PlanarSurf))
                        {
                            faceMeshes.Add(face.ConvertToMesh(meshNature, parentEntity, true, 1.0f));
                        }
                    }
                    break;
                case silhouettesDrawingType.SkipInwardPrimitives:
                    foreach (Face face in faces)
                    {
                        // SkipInwardPrimitives keeps non-planar faces that have Sense set or lie
                        // on a RevolvedSurf, TabulatedSurf or NurbsSurf; faces on other surface
                        // types with Sense false are left out.
                        if (face.Sense || face.Surface.GetType() == typeof(RevolvedSurf) ||
                            face.Surface.GetType() == typeof(TabulatedSurf) ||
                            face.Surface.GetType() == typeof(NurbsSurf))
                            // Extruded Surfaces with generatrix different from z=0 planes ruin the silhouette (they aren't mono-directional) -> they're not skipped
                            if (face.Surface.GetType() != typeof(PlanarSurf))
                                faceMeshes.Add(face.ConvertToMesh(meshNature, parentEntity, true, 1.0f));
                    }
                    break;
            }
        }
        /// <summary>
        /// Uses the same face selection as the silhouette modes of AddFaceMeshes, but adds each
        /// face's existing Tessellation instead of converting it, so no remeshing takes place. An
        /// unlisted mode adds nothing.
        /// </summary>
        void AddFaceTessellations(Face[] faces, List<FastMesh> faceMeshes)
        {
            switch (SilhouettesDrawingMode)
            {
                case silhouettesDrawingType.Standard:
                    for (int i = 0; i < faces.Length; i++)
                        faceMeshes.Add(faces[i].Tessellation);
                    break;
                case silhouettesDrawingType.SkipPlanars:
                    for (int i = 0; i < faces.Length; i++)
                    {
                        if (faces[i].Surface.GetType() != typeof(PlanarSurf))
                            faceMeshes.Add(faces[i].Tessellation);
                    }
                    break;
                case silhouettesDrawingType.SkipInwardPrimitives:
                    for (int i = 0; i < faces.Length; i++)
                    {
                        var curr=faces[i];
                        if (curr.Surface.GetType() != typeof(PlanarSurf))
                        {
                            if (curr.Sense || curr.Surface.GetType() == typeof(RevolvedSurf) ||
                                curr.Surface.GetType() == typeof(TabulatedSurf) ||
                                curr.Surface.GetType() == typeof(NurbsSurf))
                                faceMeshes.Add(faces[i].Tessellation);
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>Gets or sets a methodology for drawing silhouettes.</summary>
        public silhouettesDrawingType SilhouettesDrawingMode
        {
            get
            {
                return _silhouettesDrawingMode;
            }
            set
            {
                // Cached silhouette data and shared edges are cleared only when the mode actually
                // changes, because the faces each mode selects differ; assigning the same value
                // keeps the caches.
                bool needsReset = SilhouettesDrawingMode != value;
                _silhouettesDrawingMode = value;
                if (needsReset)
                {
                    silhoData = null;
                    sharedEdgesForSilhouettesDraw = null;
                }
            }
        }
        
        #endregion

        #region IFace Members

        /// <summary>
        /// Writes the first entity from CreateEntities, a single contour block section holding the
        /// whole Brep: its body, then the section itself, then its dependent elements into
        /// lwPrimitives.
        /// </summary>
        internal override void WriteBlockEntities(IList<Element4> lwPrimitives, BlockKeyedCollection blocks, ref int handleCount)
        {
            var myPrimitives = CreateEntities();
            var myPrimitive = myPrimitives[0];

            myPrimitive.WriteBody(ref handleCount, LayerName);
            myPrimitive.SerializeMyself(ref handleCount);
            myPrimitive.SerializeMyDependents(lwPrimitives);
        }

        internal override Element4[] CreateEntities()
        {
            FillBrepData(out PrimaryBlock composite, out SecondaryBlock loops, out ContourNode[][] faces);

            // The section is flagged for entity color when ColorMethod is byEntity, and it carries
            // the Brep's layer and color.
            return new Element4[] { new ContourBlockSection(composite, loops, faces, ColorMethod == colorMethodType.byEntity, LayerName, Color) };
        }

        /// <summary>
        /// Gathers the three parts of the section: vertices as the primary block, edges as the
        /// secondary block, and faces grouped as outer faces plus each Inners array.
        /// </summary>
        void FillBrepData(out PrimaryBlock composite, out SecondaryBlock loops, out ContourNode[][] faces)
        {
            composite = new PrimaryBlock(Vertices, LayerName);
            loops = BuildEdgeData();
            faces = BuildLoopData();
        }

        /// <summary>
        /// For each edge, stores the start and end point indices shifted by one next to the entity
        /// created from its curve; an edge from vertex 0 to vertex 4 is written with Value3 1 and
        /// Value5 5.
        /// </summary>
        SecondaryBlock BuildEdgeData()
        {
            IntBlock[] faceRefs = new IntBlock[Edges.Length];
            Element4[] edgePrimitives = new Element4[Edges.Length];

            for (int i = 0; i < Edges.Length; i++)
            {
                var edge = Edges[i];
                faceRefs[i] = new IntBlock { Value1 = 0, Value5 = edge.EndPointIndex + 1, Value3 = edge.StartPointIndex + 1 };
                edgePrimitives[i] = ((Entity)edge.Curve).CreateEntities()[0];
            }

            return new SecondaryBlock(faceRefs, edgePrimitives, LayerName);
        }

        /// <summary>
        /// Slot 0 holds the outer faces and slot i+1 holds Inners[i], so a Brep with two inner
        /// arrays gives three slots.
        /// </summary>
        ContourNode[][] BuildLoopData()
        {
            var arr = new ContourNode[Inners.Length + 1][];

            arr[0] = BuildFaceData(Faces);

            for (int i = 0; i < Inners.Length; i++)
                arr[i + 1] = BuildFaceData(Inners[i]);

            return arr;
        }

        /// <summary>
        /// Writes each face as its surface entity plus one polygon record per loop. Each segment
        /// refers to its curve by a one-based index (CurveIndex 0 becomes 1) together with its
        /// sense. A face without a color gets Color.Empty.
        /// </summary>
        ContourNode[] BuildFaceData(Face[] faces)
        {
            int numFaces = faces.Length;

            var arr = new ContourNode[numFaces];

            for (int i = 0; i < numFaces; i++)
            {
                var face = faces[i];
                Element4 surface = BuildSurfaceEntity(face);

                var facesRefs = new PolygonRecord[face.Loops.Length];

                for (int j = 0; j < face.Loops.Length; j++)
                {
                    var loop = face.Loops[j];

                    var edgeRefs = new SegmentRecord3[loop.Segments.Length];

                    for (int k = 0; k < loop.Segments.Length; k++)
                    {
                        var seg = loop.Segments[k];
                        edgeRefs[k] = new SegmentRecord3(0, 0, seg.CurveIndex + 1, seg.Sense);
                    }

                    facesRefs[j] = new PolygonRecord(edgeRefs, loop.Sense, LayerName);
                }

                arr[i] = new ContourNode(surface, facesRefs, face.Sense, LayerName, face.Color ?? Color.Empty);
            }

            return arr;
        }

        /// <summary>
        /// Maps the face's analytic surface to a matching export entity, testing the known surface
        /// types one by one; a surface of any other type yields null. The revolved case builds its
        /// axis from the plane origin along AxisZ.
        /// </summary>
        Element4 BuildSurfaceEntity(Face face)
        {
            Element4 surface;
            AnalyticSurf primitve = face.Surface;
            surface = null;

            if (primitve is SphericalSurf s)
                surface = new PlaneAxisMarker(s.Plane, s.Radius, LayerName);
            else if (primitve is ToroidalSurf t)
                surface = new CoordinateFrameEntity(t.Plane, t.MajorRadius, t.MinorRadius, LayerName);
            else if (primitve is ConicalSurf c)
                surface = new ConeEntity(c.Plane, c.Radius, c.HalfAngle, LayerName);
            else if (primitve is CylindricalSurf cylin)
                surface = new CylinderEntity(cylin.Plane, cylin.Radius, LayerName);
            else if (primitve is TabulatedSurf tabulated)
                surface = new PositionedEntity(((Entity)tabulated.Directrix).CreateEntities()[0], tabulated.Directrix.StartPoint + tabulated.Generatrix, LayerName);
            else if (primitve is RevolvedSurf revolved)
                surface = new RevolvedEntity(new AxisLine(revolved.Plane.Origin, revolved.Plane.Origin + revolved.Plane.AxisZ, false, StringLookup.GetString(1159737744), Color.Black, false), ((Entity)revolved.Generatrix).CreateEntities()[0], LayerName);
            else if (primitve is PlanarSurf planar)
                surface = new PlanarEntity2(planar.Plane, LayerName);
            else if (primitve is NurbsSurf nurbs)
                surface = new NurbsEntity(nurbs.DegreeU, nurbs.KnotVectorU, nurbs.DegreeV, nurbs.KnotVectorV, nurbs.ControlPoints, LayerName);
            
            return surface;
        }

        /// <summary>
        /// With a zero ApproximatedMeshTol the faces' current tessellations are drawn directly.
        /// Otherwise a clone is regenerated at that tolerance and angle and drawn through the same
        /// method with the tolerance set to 0, which sends it down the first branch; the caller's
        /// tolerance is restored afterwards.
        /// </summary>
        internal override void ProcessRender(RenderContext drawParams)
        {
            if (drawParams.ApproximatedMeshTol == 0)
            {
                RegenFaceTessellations(Faces, this, drawParams);

                for (int i = 0; i < _inners.Length; i++)
                    RegenFaceTessellations(Inners[i], this, drawParams);
            }
            else
            {
                // Faster shapes drawing.
                Brep brepClone = (Brep)Clone();

                brepClone.Regen(new RegenParams(drawParams.ApproximatedMeshTol, drawParams.ApproximatedMeshAngle));

                var arcVisualization = drawParams.ApproximatedMeshTol;

                drawParams.ApproximatedMeshTol = 0;

                brepClone.ProcessRender(drawParams);

                drawParams.ApproximatedMeshTol = arcVisualization;
            }
        }

        /// <summary>
        /// Draws each face that has tessellation points by building a RichSmooth mesh with the
        /// face's texture placement, color and material. Tolerance and angle on drawParams are
        /// zeroed around each face mesh's ProcessRender and then put back. From the second face on
        /// two-sided material is switched on, and the caller's setting is restored after the loop.
        /// </summary>
        void RegenFaceTessellations(Face[] faces, Entity parentEntity, RenderContext drawParams)
        {
            bool lastTwoSidedMaterialSetting = drawParams.GetTwoSidedMaterial();

            for (int i = 0; i < faces.Length; i++)
            {
                if (i == 1)
                    drawParams.SetTwoSidedMaterial(true);

                Face face = faces[i];

                //When loading BREP file it's not guaranteed that faces contain mesh data.
                if (face.Tessellation.PointArray != null && face.Tessellation.PointArray.Length > 0)
                {
                    double arcVisualization = drawParams.ApproximatedMeshTol;
                    double approximatedMeshAngle = drawParams.ApproximatedMeshAngle;
                    string materialname = drawParams.CurrentSettings.MaterialName = face.MaterialName;

                    drawParams.ApproximatedMeshTol = 0;
                    drawParams.ApproximatedMeshAngle = 0;
                    drawParams.CurrentSettings.MaterialName = face.MaterialName;

                    var tempMesh = Utility.CreateMeshFromPointsAndTriangles(face.Tessellation.GetPoints(), face.Tessellation.GetTriangles(),
                        nature.RichSmooth, face.TextureOffsetU, face.TextureScaleU, face.TextureOffsetV, face.TextureScaleV, 
                        face.TextureRotationAngle, parentEntity, face.Color, false, face.MaterialName);

                    // A face color is written into every vertex as a PointRGB and also set on the
                    // mesh, so per-vertex and mesh colors agree.
                    if (face.Color != null)
                    {
                        for (int iii = 0; iii < tempMesh.Vertices.Length; iii++)
                        {
                            var s = tempMesh.Vertices[iii];
                            tempMesh.Vertices[iii] = new PointRGB(s.X, s.Y, s.Z, (Color)face.Color);
                        }

                        tempMesh.Color = (Color)face.Color;
                    }
                        
                    tempMesh.ProcessRender(drawParams);

                    drawParams.ApproximatedMeshTol = arcVisualization;
                    drawParams.ApproximatedMeshAngle = approximatedMeshAngle;
                    drawParams.CurrentSettings.MaterialName = materialname;
                }
            }

            drawParams.SetTwoSidedMaterial(lastTwoSidedMaterialSetting);
        }

        /// <summary>
        /// Chooses the mesh nature from the resolved material: texture coordinates with normals,
        /// plus materials and block units for texture scaling, when it has a texture; smooth when
        /// it has none; bump normals when there is no material. Normals are then averaged by angle
        /// and this entity's attributes copied before the mesh adds itself to the scene.
        /// </summary>
        internal override void AddToScene(SceneBuilder sceneBuilder, NodeBuilder parentBuilder, BlockReference parentBlockRef, LayerKeyedCollection layers, MaterialKeyedCollection materials, BlockKeyedCollection blocks, Color layerColorIfColorMethodByLayer, double renderingDeviation, double approxArcTole, linearUnitsType blockUnits, ColorAndLayer colorAndLayer, BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e, StringBuilder internalReportBuilder)
        {
            var mat = GetMaterial(parentBlockRef, layers, materials);
            Mesh mesh;

            if (mat != null)
            {
                mesh = mat.Texture != null ? ConvertToMesh(renderingDeviation, approxArcTole, nature.TextureCoordinatesNormals, true, 0, materials, blockUnits) : ConvertToMesh(renderingDeviation, approxArcTole, nature.Smooth, true);
            }

            else
                mesh = ConvertToMesh(renderingDeviation, approxArcTole, nature.BumpNormals, true);

            mesh.NormalAveragingMode = Mesh.normalAveragingType.AveragedByAngle;
            mesh.UpdateNormals();
            mesh.CopyAttributes(this);

            if (!layerColorIfColorMethodByLayer.IsEmpty)
                mesh.ComputeEdges(); // Needed by Gltf

            mesh.AddToScene(sceneBuilder, parentBuilder, parentBlockRef, layers, materials, blocks, layerColorIfColorMethodByLayer, renderingDeviation, approxArcTole, blockUnits, colorAndLayer, worker, e, internalReportBuilder);
        }

        internal override double[,] GetPointGrid(double renderingDeviation, double approxArcTole, BlockKeyedCollection blocks)
        {
            // Converts at the given deviation and angle, welded, then reads the grid from the mesh
            // with both tolerances 0.
            var mesh = ConvertToMesh(renderingDeviation, approxArcTole, nature.Smooth, true);
            return mesh.GetPointGrid(0, 0, blocks);
        }

        internal override void WriteMesh(System.IO.TextWriter tw, int colorIndex, double renderingDeviation, double approxArcTole, BlockKeyedCollection blocks)
        {
            var mesh = ConvertToMesh(renderingDeviation, approxArcTole, nature.Smooth, true);
            // The mesh is regenerated before it is written, and it is written with zero
            // tolerances.
            mesh.Regen(0);

            mesh.WriteMesh(tw, colorIndex, 0, 0, blocks);
        }

        /// <summary>
        /// The material choice follows AddToScene, except that the material is looked up by this
        /// entity's own MaterialName and the export unit drives texture scaling.
        /// </summary>
        internal override void WriteGeometry(ref int startIndex, System.IO.TextWriter obj, ref int vWrittenGlobal, ref int vnrWrittenGlobal, ref int vtrWrittenGlobal, System.IO.TextWriter mtl, LayerKeyedCollection layers, string parentLayerName, MaterialKeyedCollection materials, double renderingDeviation, double approxArcTole, BlockKeyedCollection blocks, linearUnitsType unit)
        {
            Mesh mesh;


            if (!string.IsNullOrEmpty(MaterialName))
            {
                if (materials[MaterialName].Texture != null)
                    mesh = ConvertToMesh(renderingDeviation, approxArcTole, nature.TextureCoordinatesNormals, true, 0,materials,unit);
                else
                    mesh = ConvertToMesh(renderingDeviation, approxArcTole, nature.Smooth, true);
            }
            else
                mesh = ConvertToMesh(renderingDeviation, approxArcTole, nature.BumpNormals, true);

            mesh.NormalAveragingMode = Mesh.normalAveragingType.AveragedByAngle;
            mesh.UpdateNormals();

            mesh.CopyAttributes(this);

            mesh.WriteGeometry(ref startIndex, obj, ref vWrittenGlobal, ref vnrWrittenGlobal, ref vtrWrittenGlobal, mtl, layers, parentLayerName, materials, renderingDeviation, approxArcTole, blocks, unit);
        }

        /// <summary>
        /// Flips the normal of each given tessellation; a null array does nothing.
        /// </summary>
        internal void FlipNormals(FastMesh[] meshes)
        {
            if (meshes == null)
                return;

            foreach (FastMesh item in meshes)
            {
                item.FlipNormal();
            }
        }

        /// <summary>
        /// Draws normals for the tessellation of every face, outer and inner, all at the length
        /// returned by GetNormalLength.
        /// </summary>
        protected internal override void DrawNormals(DrawParams data)
        {
            double snLength = GetNormalLength();

            DrawFaceNormals(_faces, data, snLength);

            for (int i = 0; i < _inners.Length; i++)
                DrawFaceNormals(_inners[i], data, snLength);
        }

        static void DrawFaceNormals(Face[] faces, DrawParams data, double snLength)
        {
            foreach (Face face in faces)
            {
                face.Tessellation.DrawNormalsHelper(data, snLength);
            }
        }

        /// <summary>
        /// Returns one smooth, unwelded Mesh per face, outer faces first and then each Inners array
        /// in order, so index k maps to the k-th face in that sequence.
        /// </summary>
        public Mesh[] GetTessellation()
        {
            List<Mesh> meshes = new List<Mesh>();
            meshes.AddRange(ConvertFacesToMeshes(_faces));

            for (int i = 0; i < _inners.Length; i++)
                meshes.AddRange(ConvertFacesToMeshes(_inners[i]));

            return meshes.ToArray();
        }

        static Mesh[] ConvertFacesToMeshes(Face[] faces)
        {
            var meshes = new Mesh[faces.Length];

            for (int i = 0; i < faces.Length; i++)
            {
                meshes[i] = faces[i].Tessellation.ConvertToMesh(0, 0, nature.Smooth, false);
            }

            return meshes;
        }

        /// <summary>
        /// Edge intersection is evaluated only in wireframe display mode.
        /// </summary>
        protected override bool EvaluateIntersectEdges(FrustumParams data)
        {
            return data.DisplayMode == displayType.Wireframe;
        }

        #endregion
    }
}
