/*
 * Builds the meshes and classified edges a solid uses for hidden-line views, writes the solid out
 * as IGES entities, DXF geometry, OBJ data and triangle lists, draws face normals, and answers
 * picking and snapping queries. Many methods apply one helper to the outer face array and then to
 * each inner face array in turn; results that carry an index record 0 for the outer faces and i +
 * 1 for inner array i. The hidden-line builders convert faces to meshes or reuse each face's
 * Tessellation, merge every part into the first one, and fall back to null or an empty mesh when
 * the merge throws. The selection tests raise ForceSkipLeafAdd on the shared params object while
 * faces or edges are tested and lower it again before adding the selected leaf.
 */
using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Translators;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary representation (solid model defined by its surface). Can be created starting from primitive shapes (cylinder, cone, etc.) or with a sweep or revolve operation.
	/// </summary>
	/// <remarks>
	///  Can be parsed from STEP files.
	///  <para>The default constructor provides an empty <see cref="Brep"/> with 0 <see cref="Faces"/>. </para>
	/// </remarks>
	/// <inheritdoc cref="Entity" lang="cs"  path="/example"/>
	/// <inheritdoc cref="Entity" lang="vb"  path="/example"/>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
        #region Mehods


        /// <summary>
        /// Gathers one mesh buffer per qualifying face through AddFaceCandidates, appends them all
        /// into the first buffer and compacts the result. Returns null when no face qualifies or
        /// when appending or compacting throws, so callers must handle null rather than an empty
        /// buffer.
        /// </summary>
        private MeshBuffer CollectFaceCandidates(bool includeInners, bool skipInwardPrimitives, Vector3D boxVector)
        {
            List<MeshBuffer> lists = new List<MeshBuffer>(faceArray.Length);
            AddFaceCandidates(faceArray, lists, skipInwardPrimitives, boxVector);

            // Inner face arrays are only visited on request; with includeInners false the result
            // covers the outer faces alone.
            if (includeInners)
            {
                foreach (Brep.Face[] innerFaces in inners)
                {
                    AddFaceCandidates(innerFaces, lists, skipInwardPrimitives, boxVector);
                }
            }

            if (lists.Count == 0)
            {
                return null;
            }

            try
            {
                // The first buffer is the accumulator: later buffers are appended into it in
                // place, so the returned object is the one built for the first qualifying face.
                MeshBuffer nue = lists[0];
                for (int i = 1; i < lists.Count; i++)
                {
                    MeshBuffer salida = lists[i];
                    // Null or vertex-less buffers are skipped rather than appended.
                    if (salida != null && salida.Vertices.Length > 0)
                    {
                        nue.Append(salida, false, false, this.BoxSize);
                    }
                }

                // The compaction tolerance scales with the solid: it is the bounding-box diagonal
                // times the Utility.taglia factor, so a solid twice as large gets twice the
                // tolerance. Vertices and polygons are passed by ref, so Compact may replace both
                // arrays.
                MeshBuffer.Compact(ref nue.Vertices, ref nue.Polygons, nue.Edges, this.BoxSize.Diagonal * Utility.taglia);

                return nue;

            }
            catch (Exception)
            {
                return null;
            }
        }


        // CollectFaceCandidates helper.
        private void AddFaceCandidates(Brep.Face[] faces, List<MeshBuffer> lists, bool skipInwardPrimitives, Vector3D boxVector)
        {
            // Faces are sorted by exact surface type; GetType() == typeof(...) means a subclass of
            // PlanarSurf or CylindricalSurf does not take that branch.
            foreach (Brep.Face face in faces)
            {
                if (face.Surface.GetType() == typeof(PlanarSurf))
                {
                    // With skipInwardPrimitives set, a plane whose normal is orthogonal to
                    // boxVector is dropped. Example: with boxVector (0,0,1), a plane with AxisZ
                    // (1,0,0) is skipped while one with AxisZ (0,0,1) is kept.
                    if (!skipInwardPrimitives || !Vector3D.AreOrthogonal(((PlanarSurf)face.Surface).Plane.AxisZ, boxVector, Utility.taglia))
                    {
                        // Planar faces go through BuildTrimmedBody with the solid's edgeItems
                        // instead of a smooth mesh; a null result is dropped.
                        MeshBuffer tmpList = face.BuildTrimmedBody(edgeItems);
                        if (tmpList != null)
                        {
                            lists.Add(tmpList);
                        }
                    }
                    // The continue keeps a planar face from also reaching the generic mesh
                    // conversion at the end of the loop.
                    continue;
                }

                // Tabulated surfaces sweep a directrix curve along a generatrix vector; they get
                // their own branch and never reach the cylinder test below.
                TabulatedSurf t = face.Surface as TabulatedSurf;
                if (t != null)
                {
                    if (skipInwardPrimitives)
                    {
                        // The generatrix is cloned before normalizing so the surface's own vector
                        // keeps its length.
                        Vector3D g = (Vector3D)t.Generatrix.Clone();
                        g.Normalize();

                        // A sweep running parallel to boxVector is skipped, only when
                        // skipInwardPrimitives is set.
                        if (Vector3D.AreParallel(g, boxVector))
                        {
                            continue;
                        }
                    }

                    // A straight directrix gives a flat strip, which is built like a planar face;
                    // a curved directrix is tessellated and gets its edges classified.
                    if (UtilityEx.IsLine(t.Directrix))
                    {
                        MeshBuffer tmpList = face.BuildTrimmedBody(edgeItems);
                        if (tmpList != null)
                        {
                            lists.Add(tmpList);
                        }
                    }
                    else
                    {
                        Mesh msh = face.ConvertToMesh(Mesh.natureType.Smooth, this, false, 1, null);

                        AssignEdgeVisibility(face, msh);
                        // Unlike the generic branch below, this mesh is added without checking its
                        // triangle count.
                        lists.Add(new MeshBuffer(msh));
                    }

                    continue;
                }

                // Cylinders are only filtered when skipInwardPrimitives is set, and only when
                // their axis is parallel to boxVector.
                if (skipInwardPrimitives && face.Surface.GetType() == typeof(CylindricalSurf))
                {
                    if (Vector3D.AreParallel(((CylindricalSurf)face.Surface).Plane.AxisZ, boxVector))
                    {
                        continue;
                    }
                }

                Mesh mesh = face.ConvertToMesh(Mesh.natureType.Smooth, this, false, 1, null);

                // Faces whose conversion yields no triangles add nothing, so empty meshes never
                // reach the merge.
                if (mesh.Triangles.Length > 0)
                {
                    AssignEdgeVisibility(face, mesh);
                    lists.Add(new MeshBuffer(mesh));
                }
            }
        }
        /// <summary>
        /// Replaces each mesh edge with a ClassifiedEdge whose EdgeIndex names the trim curve the
        /// edge lies on, or stays -1 when none matches. Three tests run in order and stop at the
        /// first match: V1 near an interior vertex of a trim piece, then V2 near one, then both
        /// ends matching a piece's start and end.
        /// </summary>
        private void AssignEdgeVisibility(Face face, Mesh msh)
        {
            // A mesh without an edge array is left untouched.
            if (msh.Edges == null)
            {
                return;
            }

            // The value is a squared distance, so points count as coincident within 1e-3 units. It
            // is absolute and does not scale with the solid's size.
            double tolSquared = 1e-6;
            ICurve[] trimCurves = face.GetOrientedTrimLoops(edgeItems, true);

            for (int i = 0; i < msh.Edges.Length; i++)
            {
                HiddenLinesView.ClassifiedEdge edge = new HiddenLinesView.ClassifiedEdge(msh.Edges[i].V1, msh.Edges[i].V2, -1);
                // The classified edge is stored back into the mesh's own array, so whatever reads
                // msh.Edges later sees the EdgeIndex set below.
                msh.Edges[i] = edge;
                Point3D a = msh.Vertices[edge.V1];

                MarkEdgeNearVertex(a, edge, trimCurves, tolSquared);
                // V2 and the end-to-end test are only tried while the edge is still unmatched; a
                // match on V1 wins even if V2 lies on another curve.
                if (edge.EdgeIndex == -1)
                {
                    Point3D b = msh.Vertices[edge.V2];
                    MarkEdgeNearVertex(b, edge, trimCurves, tolSquared);
                    if (edge.EdgeIndex == -1)
                    {
                        // End-to-end matching catches an edge that spans a whole trim piece, such
                        // as a piece with only two vertices, which has no interior points for
                        // MarkEdgeNearVertex to compare.
                        MarkEdgeBetweenVertices(a, b, edge, trimCurves, tolSquared);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the distinct curve indices used by the face's loops in first-seen order. Example:
        /// loops with indices [3, 5, 3] and [5, 7] give [3, 5, 7]. Contains is a linear scan, so
        /// the cost grows with the square of the segment count.
        /// </summary>
        private int[] GetFaceCurveIndices(Face face)
        {
            List<int> trimCurveIndexList = new List<int>(face.Loops.Length);

            for (int j = 0; j < face.Loops.Length; j++)
            {
                Loop loop = face.Loops[j];
                foreach (OrientedEdge orientedEdge in loop.Segments)
                {
                    if (!trimCurveIndexList.Contains(orientedEdge.CurveIndex))
                    {
                        trimCurveIndexList.Add(orientedEdge.CurveIndex);
                    }
                }
            }

            return trimCurveIndexList.ToArray();
        }
        /// <summary>
        /// Sets EdgeIndex from the first individual trim piece that has an interior vertex within
        /// the tolerance of p, then stops. Each piece is cast to Entity to read its Vertices
        /// polyline; a piece with fewer than three vertices has no interior point and never matches
        /// here.
        /// </summary>
        private static void MarkEdgeNearVertex(Point3D p, HiddenLinesView.ClassifiedEdge edge, ICurve[] trimCurves, double tolSquared)
        {
            foreach (ICurve curve in trimCurves)
            {
                foreach (ICurve tmpCrv in curve.GetIndividualCurves())
                {
                    Entity e = (Entity)tmpCrv;
                    for (int i = 1; i < e.Vertices.Length - 1; i++) // no need to compare start and end points again
                    {
                        if (Point3D.DistanceSquared(p, e.Vertices[i]) < tolSquared)
                        {
                            edge.EdgeIndex = tmpCrv.EdgeIndex;
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Matches in either direction, so an edge running from a to b and one running from b to a
        /// both take the piece's EdgeIndex. The first matching piece wins.
        /// </summary>
        private static void MarkEdgeBetweenVertices(Point3D a, Point3D b, HiddenLinesView.ClassifiedEdge edge, ICurve[] trimCurves, double tolSquared)
        {
            foreach (ICurve curve in trimCurves)
            {
                foreach (ICurve tmpCrv in curve.GetIndividualCurves())
                {
                    if ((Point3D.DistanceSquared(a, tmpCrv.StartPoint) < tolSquared && Point3D.DistanceSquared(b, tmpCrv.EndPoint) < tolSquared) ||
                        (Point3D.DistanceSquared(b, tmpCrv.StartPoint) < tolSquared && Point3D.DistanceSquared(a, tmpCrv.EndPoint) < tolSquared))
                    {
                        edge.EdgeIndex = tmpCrv.EdgeIndex;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// With silh false every face is converted whole; with silh true the faces kept depend on
        /// SilhouettesDrawingMode. The parts are merged into the first mesh. Unlike
        /// CollectFaceCandidates, this returns an empty mesh rather than null when nothing is
        /// produced or the merge throws.
        /// </summary>
        internal Mesh GetHiddenLinesMesh(bool silh)
        {
            List<Mesh> meshes = new List<Mesh>(faceArray.Length);

            AppendSilhouetteMeshes(faceArray, meshes, Mesh.natureType.Smooth, this,
                silh, null, linearUnitsType.Unitless, null);

            foreach (Brep.Face[] innerFaces in inners)
            {
                AppendSilhouetteMeshes(innerFaces, meshes, Mesh.natureType.Smooth, this,
                silh, null, linearUnitsType.Unitless, null);
            }

            if (meshes.Count == 0)
            {
                return new Mesh(0, 0, Mesh.natureType.Smooth);
            }

            try
            {
                Mesh nue = meshes[0];
                for (int i = 1; i < meshes.Count; i++)
                {
                    Mesh salida = meshes[i];
                    if (salida != null && salida.Vertices.Length > 0)
                    {
                        nue.MergeWith(salida, false, false);
                    }
                }

                // Welding runs only when faces were converted whole (Standard mode or silh false);
                // in the skipping modes with silh set, the merged parts stay unwelded. The
                // tolerance uses the same bounding-box-scaled factor as CollectFaceCandidates.
                if (this.SilhouettesDrawingMode == silhouettesDrawingType.Standard || !silh)
                {
                    nue.Weld(BoxSize.Diagonal * Utility.taglia, true);
                }

                return nue;
            }
            catch (Exception)
            {
                return new Mesh(0, 0, Mesh.natureType.Smooth);
            }
        }
        
        /// <summary>
        /// Builds the result from each face's existing Tessellation instead of converting faces
        /// again, filtered by SilhouettesDrawingMode, and returns an empty FastMesh when no part
        /// qualifies or the merge throws.
        /// </summary>
        internal FastMesh GetHiddenLinesFastMesh(bool silh)
        {
            List<FastMesh> meshes = new List<FastMesh>(faceArray.Length);
            AppendSilhouetteTessellations(faceArray, meshes);

            for (int i = 0; i < inners.Length; i++)
            {
                AppendSilhouetteTessellations(inners[i], meshes);
            }

            if (meshes.Count == 0)
            {
                return new FastMesh(new float[0], new int[0], new float[0], false);
            }

            try
            {
                // The first entry is a face's own Tessellation object, so the merges go into the
                // result of its Clone() rather than into that object.
                FastMesh nue = (FastMesh)meshes[0].Clone();
                for (int i = 1; i < meshes.Count; i++)
                {
                    FastMesh salida = meshes[i];
                    if (salida != null && salida.PointArray.Length > 0)
                    {
                        nue.MergeWith(salida);
                    }
                }

                return nue;
            }
            catch (Exception)
            {
                return new FastMesh(new float[0], new int[0], new float[0], false);
            }
        }


        // GetHiddenLinesMesh helper.
        private void AppendSilhouetteMeshes(Brep.Face[] faces, List<Mesh> meshes, Mesh.natureType nature, Entity entityToAssociate, bool silh, MaterialKeyedCollection materials, linearUnitsType toUnits, Color? externalColor)
        {
            if (silh == false)
            {
                // Do this for every face regardless of SilhouettesDrawingMode

                float tLength = 1;
                // Texture length is the material's TextureLength scaled from its units to toUnits.
                // Example: a texture length of 2 with a conversion factor of 10 gives tLength 20.
                // When materials is null, as in the calls in GetHiddenLinesMesh, tLength stays 1.
                if (materials != null && !String.IsNullOrEmpty(this.MaterialName))
                {
                    Material mtl = materials[this.MaterialName];
                    if (mtl != null)
                    {
                        tLength = (float)(Utility.GetLinearUnitsConversionFactor(mtl.LinearUnits, toUnits) * mtl.TextureLength);
                    }
                }

                foreach (Brep.Face face in faces)
                {
                    meshes.Add(face.ConvertToMesh(nature, entityToAssociate, false, tLength, externalColor));
                }

                return;
            }

            switch (this.SilhouettesDrawingMode)
            {
                // Standard keeps every face and passes false as the third argument, like the silh
                // false path; the two skipping modes pass true.
                case silhouettesDrawingType.Standard:

                    foreach (Brep.Face face2 in faces)
                    {
                        meshes.Add(face2.ConvertToMesh(nature, entityToAssociate, false, 1, externalColor));
                    }
                    return;

            }

            if (this.SilhouettesDrawingMode == silhouettesDrawingType.SkipPlanars)
            {
                foreach (Brep.Face face in faces)
                {
                    if (face.Surface.GetType() != typeof(PlanarSurf))
                    {
                        meshes.Add(face.ConvertToMesh(nature, entityToAssociate, true, 1, externalColor));
                    }
                }
            }
            else if (this.SilhouettesDrawingMode == silhouettesDrawingType.SkipInwardPrimitives)
            {
                foreach (Face face in faces)
                {
                    // A face is kept when its Sense is true or its surface is exactly a
                    // RevolvedSurf, TabulatedSurf or NurbsSurf; planar faces are then excluded.
                    // Example: a CylindricalSurf face with Sense false is dropped, and one with
                    // Sense true is kept.
                    if (face.Sense || face.Surface.GetType() == typeof(RevolvedSurf) || face.Surface.GetType() == typeof(TabulatedSurf) || face.Surface.GetType() == typeof(NurbsSurf))
                    {
                        if (face.Surface.GetType() != typeof(PlanarSurf))
                        {
                            meshes.Add(face.ConvertToMesh(nature, entityToAssociate, true, 1, externalColor));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same mode filters as AppendSilhouetteMeshes but adds each face's existing
        /// Tessellation object, so the list holds references to the faces' tessellations instead of
        /// new meshes.
        /// </summary>
        private void AppendSilhouetteTessellations(Brep.Face[] faces, List<FastMesh> meshes)
        {
            switch (this.SilhouettesDrawingMode)
            {
                case silhouettesDrawingType.Standard:

                    for (int i = 0; i < faces.Length; i++)
                    {
                        meshes.Add(faces[i].Tessellation);
                    }

                    return;

            }

            if (this.SilhouettesDrawingMode == silhouettesDrawingType.SkipPlanars)
            {
                for (int i = 0; i < faces.Length; i++)
                {
                    if (faces[i].Surface.GetType() != typeof(PlanarSurf))
                    {
                        meshes.Add(faces[i].Tessellation);
                    }
                }
            }
            else if (this.SilhouettesDrawingMode == silhouettesDrawingType.SkipInwardPrimitives)
            {
                for (int i = 0; i < faces.Length; i++)
                {
                    Face face = faces[i];
                    if (face.Surface.GetType() != typeof(PlanarSurf))
                    {
                        if (face.Sense || face.Surface.GetType() == typeof(RevolvedSurf) || face.Surface.GetType() == typeof(TabulatedSurf) || face.Surface.GetType() == typeof(NurbsSurf))
                        {
                            meshes.Add(faces[i].Tessellation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Silhouette drawing routine.
        /// </summary>
        public silhouettesDrawingType SilhouettesDrawingMode
        {
            get
            {
                return silhouettesDrawingMode;
            }
            set
            {
                // The silhouette meshes are built from the faces on each request, so the new mode
                // holds from the next one.
                silhouettesDrawingMode = value;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Only the first entity from CreateEntities is used. The handle counter is passed by ref
        /// to Prepare and then to AssignNumber, so numbering continues from the caller's counter
        /// and updates it.
        /// </summary>
        internal override void CollectIgesEntities(IList<Entity2> entList, BlockKeyedCollection blocks, ref int entityHandle)
        {
            Entity2 aiBrep = CreateEntities()[0];

            aiBrep.Prepare(ref entityHandle, LayerName);

            aiBrep.AssignNumber(ref entityHandle);

            // ADD FACES
            aiBrep.CollectInto(entList);
        }

        /// <summary>
        /// A zero tolerance writes the faces' current tessellations. Any other tolerance
        /// regenerates a clone of the solid at that tolerance and writes the clone, so this solid's
        /// own tessellation is not changed.
        /// </summary>
        internal override void Regenerate(ExportTraversalParams dxfOutPutParams)
        {
            if (dxfOutPutParams.tolerance == 0)
            {
                RegenFaces(Faces, this, dxfOutPutParams);

                for (int sh = 0; sh < inners.Length; sh++)
                {
                    RegenFaces(Inners[sh], this, dxfOutPutParams);
                }
            }
            else
            {
                Brep temp = (Brep)this.Clone();
                temp.Regen(new RegenParams(dxfOutPutParams.tolerance, dxfOutPutParams.scaleFactor));

                double v = dxfOutPutParams.tolerance;
                // Zeroing the tolerance makes the recursive call take the first branch instead of
                // cloning again; the saved value is put back afterwards so the caller's params are
                // unchanged.
                dxfOutPutParams.tolerance = 0;
                temp.Regenerate(dxfOutPutParams);
                dxfOutPutParams.tolerance = v;
            }
        }

        /// <summary>
        /// Writes each face with a non-empty tessellation as its own mesh. The busy state is saved
        /// first and restored at the end.
        /// </summary>
        private void RegenFaces(Brep.Face[] faces, Entity e, ExportTraversalParams dxfOutPutParams)
        {
            bool temp = dxfOutPutParams.IsBusy();

            for (int i = 0; i < faces.Length; i++)
            {
                // The first face is written with the caller's busy state and every later face with
                // busy set to true.
                if (i == 1)
                {
                    dxfOutPutParams.SetBusy(true);
                }
                Brep.Face face = faces[i];
                if (face.Tessellation.PointArray != null && face.Tessellation.PointArray.Length > 0)
                {
                    // Tolerance, scale factor and material name on the shared params are swapped
                    // for this face's values while it is serialized and restored right after, so
                    // each face starts from the caller's settings.
                    double textureRepeatU = dxfOutPutParams.tolerance;
                    double textureRepeatV = dxfOutPutParams.scaleFactor;

                    string temp2;
                    temp2 = dxfOutPutParams.attributes.MaterialName;
                    dxfOutPutParams.tolerance = 0;
                    dxfOutPutParams.scaleFactor = 0;
                    dxfOutPutParams.attributes.MaterialName = face.MaterialName;

                    Point3D[] vertices = face.Tessellation.GetPoints();
                    IndexTriangle[] triangles = face.Tessellation.GetTriangles();
                    var curMesh = Utility.tessellationToMesh(vertices, triangles, Mesh.natureType.RichSmooth, face.TextureOffsetU, face.TextureScaleU, face.TextureOffsetV,
                        face.TextureScaleV, face.TextureRotationAngle, e, face.Color, false, face.MaterialName, null);

                    // A face colour overrides every vertex, turning each into a PointRGB, and
                    // becomes the mesh colour; faces without a colour keep what tessellationToMesh
                    // produced.
                    if (face.Color.HasValue)
                    {
                        for (int j = 0; j < curMesh.Vertices.Length; j++)
                        {
                            var pnt = curMesh.Vertices[j];
                            curMesh.Vertices[j] = new PointRGB(pnt.X, pnt.Y, pnt.Z, face.Color.Value);
                        }
                        curMesh.Color = face.Color.Value;
                    }

                    curMesh.SerializeGeometry(dxfOutPutParams);

                    dxfOutPutParams.tolerance = textureRepeatU;
                    dxfOutPutParams.scaleFactor = textureRepeatV;
                    dxfOutPutParams.attributes.MaterialName = temp2;
                }
            }

            dxfOutPutParams.SetBusy(temp);
        }

        #endregion

        #region Public Methods

        internal override double[,] ToDoubleMatrix(double tol, double devFromNormal, BlockKeyedCollection blocks)
        {
            // The mesh is built with Plain nature and the final argument set to true, the
            // same call WriteBlockData uses.
            Mesh meshEq = ConvertToMesh(tol, devFromNormal, Mesh.natureType.Plain, true);
            // Triangle coordinates are taken from the same mesh that WriteBlockData writes.
            return meshEq.BuildTriangleCoordinates(0, 0, blocks);
        }

        // Local control routines
        internal override void WriteBlockData(TextWriter tw, int key, double tol, double divFromNormal, BlockKeyedCollection blocks)
        {
            // The Plain mesh is regenerated with 0 before its triangles are written.
            Mesh meshEq = ConvertToMesh(tol, divFromNormal, Mesh.natureType.Plain, true);
            meshEq.Regen(0);
            meshEq.WriteTriangles(tw, key, 0, 0, blocks);
        }

        internal override void ExportObj(ref int numTexCoordsVertices, TextWriter wri, ref int vertCnt, ref int normCnt, ref int texCoordCnt, TextWriter texCoordWri, LayerKeyedCollection layers, string layerName, MaterialKeyedCollection materials, double toler, double divFromNormal, BlockKeyedCollection blocks, devDept.Geometry.linearUnitsType unitsType)
        {
            Mesh msh;
            // The mesh nature follows the material: a textured material gives RichSmooth with
            // materials and units passed for texture mapping, a material without texture gives
            // Plain, and no material gives ColorPlain filled with the colour resolved from the
            // layers.
            if (!String.IsNullOrEmpty(MaterialName)) // to be mapped with texture
            {
                if (materials[MaterialName].Texture != null)
                {
                    msh = ConvertToMesh(toler, divFromNormal, Mesh.natureType.RichSmooth, true, 0, materials, unitsType);
                }
                else
                {
                    msh = ConvertToMesh(toler, divFromNormal, Mesh.natureType.Plain, true);
                }
            }
            else // use solid color
            {
                msh = ConvertToMesh(toler, divFromNormal, Mesh.natureType.ColorPlain, true, 0,
                                    null, linearUnitsType.Unitless, GetColor(null, layers, null));
            }
            // Normals are averaged by angle and recomputed before writing, whichever nature was
            // chosen above.
            msh.NormalAveragingMode = Mesh.normalAveragingType.AveragedByAngle;
            msh.UpdateNormals();
            // The solid's attributes are copied onto the temporary mesh, which then writes itself.
            msh.CopyAttributes(this);
            msh.ExportObj(ref numTexCoordsVertices, wri, ref vertCnt, ref normCnt, ref texCoordCnt, texCoordWri, layers, layerName,
                                      materials, toler, divFromNormal, blocks, unitsType);
        }

        internal void FlipFastMeshNormals(FastMesh[] fastMeshList)
        {
            // A null array is ignored; otherwise each mesh in it has its normals flipped in place.
            if (fastMeshList == null)
            {
                return;
            }

            foreach (var fastMesh in fastMeshList)
            {
                fastMesh.FlipNormal();
            }
        }

        #endregion

        #region Events triggers

        #region OnDrawing
        protected internal override void DrawNormals(DrawParams data)
        {
            // One length is computed for the whole solid and shared by all faces, so normals on
            // outer and inner faces are drawn the same size.
            double length = GetNormalLength();

            DrawFaceNormals(faceArray, data, length);

            foreach (Brep.Face[] innerFaces in inners)
            {
                DrawFaceNormals(innerFaces, data, length);
            }
        }

        private static void DrawFaceNormals(Brep.Face[] faces, DrawParams data, double length)
        {
            foreach (Brep.Face face in faces)
            {
                face.Tessellation.DrawNormals(data, length);
            }
        }
        #endregion

        #region GetTessellation

        /// <summary>
        /// returns N meshes (one for each face)
        /// </summary>
        public Mesh[] GetTessellation()
        {
            List<Mesh> allMeshesList = new List<Mesh>();
            allMeshesList.AddRange(TessellateFaces(faceArray, Mesh.natureType.Smooth));

            foreach (Brep.Face[] innerFaces in inners)
            {
                allMeshesList.AddRange(TessellateFaces(innerFaces, Mesh.natureType.Smooth));
            }

            return allMeshesList.ToArray();
        }

        // GetTessellation helper.
        private static Mesh[] TessellateFaces(Brep.Face[] faces, Mesh.natureType nature)
        {
            Mesh[] singleFaceMeshes = new Mesh[faces.Length];

            for (int i = 0; i < faces.Length; i++)
            {
                // Each mesh comes from the face's existing Tessellation, with both tolerance
                // arguments 0 and the nature passed in.
                singleFaceMeshes[i] = faces[i].Tessellation.ConvertToMesh(0, 0, nature, false);
            }

            return singleFaceMeshes;
        }

        #endregion

        #region Selection inside FrustumParams data

        #region EvaluateIntersectEdges, EvaluateIntersectTriangles

        protected override bool EvaluateIntersectEdges(FrustumParams data)
        {
            // Edges are tested only in wireframe and triangles in every other mode, so exactly one
            // of the two methods returns true for any display mode.
            return data.DisplayMode == displayType.Wireframe;
        }

        protected override bool EvaluateIntersectTriangles(FrustumParams data)
        {
            return data.DisplayMode != displayType.Wireframe;
        }

        #endregion

        #region IntersectEdgeOrIsoline

        internal override bool IntersectEdgeOrIsoline(FrustumParams data)
        {
            if (EvaluateIntersectEdges(data) == false)
            {
                return false;
            }

            // The flag stays raised while edges are tested and is lowered on both exit paths, the
            // hit path lowering it before AddSelectedItemLeaf, so it never stays set after the
            // call.
            data.ForceSkipLeafAdd = true;

            for (int i = 0; i < Edges.Length; i++)
            {
                // The test stops at the first edge curve that meets the frustum, and that single
                // hit selects the whole solid.
                if (Surface.SplineCurveIntersectFrustum(data.Frustum, data.Transformation, (Entity)Edges[i].Curve))
                {
                    data.ForceSkipLeafAdd = false;
                    AddSelectedItemLeaf(data);
                    return true;
                }
            }

            data.ForceSkipLeafAdd = false;
            return false;
        }

        #endregion IntersectEdgeOrIsoline

        #region IntersectEdgeOrIsolineScreenPolygon

        internal override bool IntersectEdgeOrIsolineScreenPolygon(ScreenPolygonParams data)
        {
            if (EvaluateIntersectEdges(data) == false)
            {
                return false;
            }

            data.ForceSkipLeafAdd = true;

            // Two loops avoid a matrix multiply per vertex when there is no transformation. An
            // edge curve with one vertex forms no segment and cannot be hit.
            if (data.Transformation == null)
            {
                for (int i = 0; i < Edges.Length; i++)
                {
                    Entity tmpCrv = (Entity)Edges[i].Curve;

                    for (int j = 0; j < tmpCrv.Vertices.Length - 1; j++)
                    {
                        if (UtilityEx.IsSegmentInScreenPolygon(tmpCrv.Vertices[j], tmpCrv.Vertices[j + 1], data))
                        {
                            data.ForceSkipLeafAdd = false;
                            AddSelectedItemLeaf(data);
                            return true;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < Edges.Length; i++)
                {
                    Entity tmpCrv = (Entity)Edges[i].Curve;

                    for (int j = 0; j < tmpCrv.Vertices.Length - 1; j++)
                    {
                        if (UtilityEx.IsSegmentInScreenPolygon(data.Transformation * tmpCrv.Vertices[j], data.Transformation * tmpCrv.Vertices[j + 1], data))
                        {
                            data.ForceSkipLeafAdd = false;
                            AddSelectedItemLeaf(data);
                            return true;
                        }
                    }
                }
            }

            data.ForceSkipLeafAdd = false;
            return false;
        }
        #endregion

        #region InsideOrCrossingFrustum, InsideOrCrossingScreenPolygon

        /// <summary>
        /// Only the outer faces are tested, and the first face whose tessellation is inside or
        /// crossing the frustum selects the solid.
        /// </summary>
        protected internal override bool InsideOrCrossingFrustum(FrustumParams data)
        {
            if (EvaluateIntersectTriangles(data) == false)
            {
                return false;
            }

            data.ForceSkipLeafAdd = true;

            foreach (Brep.Face f in faceArray)
            {
                if (f.Tessellation.InsideOrCrossingFrustum(data))
                {
                    data.ForceSkipLeafAdd = false;
                    AddSelectedItemLeaf(data);
                    return true;
                }
            }

            data.ForceSkipLeafAdd = false;
            return false;
        }

        protected internal override bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
        {
            if (EvaluateIntersectTriangles(data) == false)
            {
                return false;
            }

            data.ForceSkipLeafAdd = true;

            foreach (Brep.Face f in faceArray)
            {
                if (f.Tessellation.InsideOrCrossingScreenPolygon(data))
                {
                    data.ForceSkipLeafAdd = false;
                    AddSelectedItemLeaf(data);
                    return true;
                }
            }

            data.ForceSkipLeafAdd = false;
            return false;
        }
        #endregion

        #region All vertices in Frustum
        /// <summary>
        /// Succeeds only if the predicate holds for every outer face and adds the leaf in that
        /// case. An empty outer face array passes and is selected.
        /// </summary>
        private bool AllFacesPass(FacePredicate face, FrustumParams data)
        {
            data.ForceSkipLeafAdd = true;
            foreach (Brep.Face f in faceArray)
            {
                if (!face(f))
                {
                    data.ForceSkipLeafAdd = false;
                    return false;
                }
            }

            data.ForceSkipLeafAdd = false;
            AddSelectedItemLeaf(data);
            return true;
        }

        // HullInFrustumFaceData.
        protected internal override bool AllVerticesInFrustum(FrustumParams data)
        {
            // The predicate hands the same params object to each face's tessellation, so all faces
            // are checked against one frustum.
            FrustumParams copiedData = data;
            return AllFacesPass((f) => f.Tessellation.AllVerticesInFrustum(copiedData), copiedData);
        }


        // HullInScreenPolygonFaceData
        protected internal override bool AllVerticesInScreenPolygon(ScreenPolygonParams data)
        {
            var localData = new { Data = data };
            // Same test as AllVerticesInFrustum, using the screen polygon held in the params.
            return AllFacesPass((f) => f.Tessellation.AllVerticesInScreenPolygon(localData.Data), localData.Data);
        }
        #endregion

        #region ThroughTriangle

        /// <summary>
        /// Unlike InsideOrCrossingFrustum, no display-mode check runs first, so this test applies
        /// in wireframe too.
        /// </summary>
        protected internal override bool ThroughTriangle(FrustumParams data)
        {
            data.ForceSkipLeafAdd = true;

            foreach (Brep.Face f in faceArray)
            {
                if (f.Tessellation.ThroughTriangle(data))
                {
                    data.ForceSkipLeafAdd = false;
                    AddSelectedItemLeaf(data);
                    return true;
                }
            }

            data.ForceSkipLeafAdd = false;
            return false;
        }

        protected internal override bool ThroughTriangleScreenPolygon(ScreenPolygonParams data)
        {
            data.ForceSkipLeafAdd = true;

            foreach (Brep.Face f in faceArray)
            {
                if (f.Tessellation.ThroughTriangleScreenPolygon(data))
                {
                    data.ForceSkipLeafAdd = false;
                    AddSelectedItemLeaf(data);
                    return true;
                }
            }

            data.ForceSkipLeafAdd = false;
            return false;
        }
        #endregion

        #endregion

        #region FindClosestTriangle 

        /// <summary>
        /// Finds the closest triangles along a ray, nearest faces are first in the collection.
        /// </summary>
        /// <param name="transf">The transformation.</param>
        /// <param name="seg">The segment (ray).</param>
        /// <returns>A list of closest triangles.</returns>
        public IList<HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg)
        {
            SortedList<double, HitTriangle> closestP = new SortedList<double, HitTriangle>();


            CollectClosestTriangles(faceArray, transf, seg, 0, closestP);

            for (int i = 0; i < inners.Length; i++)
            {
                // Inner array i is tagged i + 1 so 0 stays reserved for the outer faces.
                CollectClosestTriangles(inners[i], transf, seg, i + 1, closestP);
            }

            return closestP.Values;
        }


        // FindClosestTriangle helper.
        private void CollectClosestTriangles(Brep.Face[] faces, Transformation transf, Segment3D seg, int inner, SortedList<double, HitTriangle> closestP)
        {
            for (int i = 0; i < faces.Length; i++)
            {
                var found = Utility.FindClosestTriangle(transf, seg, faces[i].Tessellation.GetPoints(), faces[i].Tessellation.GetTriangles());

                foreach (var item in found)
                {
                    // The indexer assigns instead of adding, so equal keys replace earlier hits
                    // rather than throwing.
                    closestP[item.Key] = new HitTriangle(item.Value.IntersectionPoint, item.Value.TriangleIndex, i, inner);
                }
            }
        }

        #endregion

        #region FindClosestVertices, FindClosestVertex

        /// <summary>
        /// Collects vertex hits from every face, outer faces tagged 0 and inner array i tagged i +
        /// 1.
        /// </summary>
        internal override void FindClosestVertices(FindClosestVerticesParams data, int shellIndex)
        {
            CollectClosestVertices(data, faceArray, 0, shellIndex);

            for (int i = 0; i < inners.Length; i++)
            {
                CollectClosestVertices(data, inners[i], i + 1, shellIndex);
            }
        }


        internal override bool FindClosestVertex(FindClosestVertexParams data, int shellIndex)
        {
            bool result = FindClosestVertexInFaces(data, faceArray, 0, shellIndex);

            for (int i = 0; i < inners.Length; i++)
            {
                // The non-short-circuit |= makes every inner array be searched even after an
                // earlier hit.
                result |= FindClosestVertexInFaces(data, inners[i], i + 1, shellIndex);
            }

            return result;
        }


        // FindClosestVertices helper.
        private static void CollectClosestVertices(FindClosestVerticesParams data, Brep.Face[] faces, int inner, int shellIndex)
        {
            for (int i = 0; i < faces.Length; i++)
            {
                FastMesh m = faces[i].Tessellation;

                // The count before the search marks where this face's new hits start, so only
                // those hits get its face and shell indices.
                int count = data.ClosestVertices.Count;

                m.FindClosestVertices(data, shellIndex);
                for (int j = count; j < data.ClosestVertices.Count; j++)
                {
                    HitVertex hit = data.ClosestVertices[j];
                    hit.FaceIndex = i;
                    hit.ShellOrElementIndex = inner;
                }
            }
        }
        // FindClosestVertex helper.
        private static bool FindClosestVertexInFaces(FindClosestVertexParams data, Brep.Face[] faces, int inner, int shellIndex)
        {
            bool result = false;
            for (int i = 0; i < faces.Length; i++)
            {
                // The indices are written each time a face's tessellation reports true, so they
                // end up naming the last face that did.
                if (faces[i].Tessellation.FindClosestVertex(data, shellIndex))
                {
                    data.ClosestVertex.FaceIndex = i;
                    data.ClosestVertex.ShellOrElementIndex = inner;
                    result = true;
                }
            }

            return result;
        }


        #endregion

        #region ToStepFormat

        // writes Brep in STEP format
        #endregion

        #endregion

    }
}
