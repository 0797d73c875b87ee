/*
 * Renders a triangle mesh in its display modes (shaded, selected, face-by-face selected, edges,
 * silhouettes, normals, false-color picking) and builds the per-corner texture coordinates for
 * four projection modes. Most draw methods pick between the shared vertex-colored buffers
 * (drawData, drawSelectedData, drawEdgesData) according to the mesh nature and the selection
 * filter. Texture mapping first turns plain or smooth triangles into their rich variants, then
 * fills _texCoords with three entries per triangle and stores each entry's index back in the
 * triangle. The property setters keep nature, normals, edges, octree and RegenMode consistent, so
 * any geometry change is followed by a regen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
	/// Represents an assembly of interconnected triangles giving the external appearance of a solid object.
	/// </summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, ISelectionModeHolder
    {
        #region Methods

        #region Draw

        /// <summary>
        /// Draw method dispatcher.
        /// </summary>
        /// <param name="data">Rendering info.</param>
        protected internal override void DrawFlat(DrawParams data)
        {
            // Natures other than Plain, Smooth, RichPlain and RichSmooth carry their own colors,
            // so they need the color material handling below.
            bool nature = IsSpecialNature();
            // The shader is only swapped when the mesh is not selected, so the selection color set
            // elsewhere is not overridden.
            bool changeShader = nature && !Selected;

            // setting the shader
            if (changeShader) SetShader(data);

            // dynamically drawing a selected face
            if (IsFaceSelectionActive(data, SelectionMode))
            {
                // Face selection replaces the normal draw entirely: the whole mesh is drawn by
                // DrawSelectedMesh and then each selected face gets an overlay, after which
                // nothing else here runs.
                DrawSelectionItems(data, this, Faces, GetSelectionSubItems2(), DrawSelectedMesh);
                return;
            }

            // Colored natures route their colors through the color material; with backface
            // coloring enabled both sides take the vertex colors, otherwise SetColorMaterial
            // decides the mode, and each branch restores the default right after drawing.
            if (nature)
            {
                // per-vertex colors need the color material
                if (data.Viewport.Environment.GetBackfaceSettings().ColorMethod == backfaceColorMethodType.Enabled)
                {
                    data.RenderContext.ColorMaterialMode = colorMaterialType.FrontAndBack;
                    data.RenderContext.Draw(drawData, primitiveType.Triangles);
                    data.RenderContext.ColorMaterialMode = colorMaterialType.ResetColors;
                }
                else
                {
                    SetColorMaterial(data);
                    data.RenderContext.Draw(drawData, primitiveType.Triangles);
                    ResetColorMaterial(data);
                }
            }
            else
                data.RenderContext.Draw(drawData, primitiveType.Triangles);

            // restoring the shader
            if (changeShader) data.RenderContext.ResetColorDiffuse();
        }

        // True when the entity is selected by faces and not through a selected parent.
        internal static bool IsFaceSelectionActive(DrawParams data, selectionFilterType filterType)
        {
            // ParentSelected wins over face mode: if a block reference containing this entity is
            // selected, the entity draws as a whole, not per face; ForceGray also turns face
            // drawing off.
            return !data.ForceGray && !data.ParentSelected && data.Selected && FlagsHelper.IsSet(filterType, selectionFilterType.Face);
        }

        /// <summary>
        /// Drawing for selected.
        /// </summary>
        /// <param name="data">Rendering info</param>
        protected internal override void DrawSelected(DrawParams data)
        {
            // dynamically drawing selected faces
            if (IsFaceSelectionActive(data, SelectionMode))
            {
                DrawSelectionItems(data, this, Faces, GetSelectionSubItems2(), DrawSelectedMesh);
                return;
            }
            DrawSelectedMesh(data);
        }

        // Centralized selected faces drawing
        internal static void DrawSelectionItems(DrawParams data, ISelectableItem owner, EyeshotDisposableCollection<FaceElement> faces, List<Environment.SelectionInfoSubItems> faceSelectionList, DrawCallback drawGlGraphics)
        {
            // preparing the context and drawing in the viewport with the standard selection color
            if (data.SelectionStatus == selectionStatusType.Temporary)
            {
                // Temporary selection (for example while picking) keeps the current colors and
                // only turns off transparency, restored by the matching pop below.
                data.RenderContext.PushBlendState();
                data.RenderContext.SetState(blendStateType.NoTransparency);

                drawGlGraphics(data);

                data.RenderContext.PopBlendState();
            }
            else
            {
                // Lasting selection pushes the shader, sets the entity selection color, draws, and
                // pops, so the color does not leak to the next entity.
                data.RenderContext.PushShader();
                SetEntityColorForSelection(data);

                drawGlGraphics(data);

                data.RenderContext.PopShader();
            }

            // if there are subItems selected, we start the special API
            Environment.SelectionInfoSubItems faceTags = Environment.SelectionInfoItemBase.FindExistingItem<Environment.SelectionInfoSubItems>(data.Parents, owner, null, faceSelectionList);
            // faceTags is null when no sub-item of this owner is recorded for the current parent
            // chain, in which case only the base draw above is done.
            if (faceTags != null)
            {
                // We are going to discard depthStencil state newly set by setting up viewport cameras. This allows the rendering of faces regardless of their position w.r.t. the drawn geometry
                data.RenderContext.PushDepthStencilState();
                // Depth testing is turned off so the overlay faces show even though they sit
                // exactly on the geometry just drawn; the push/pop pair restores whatever state
                // was there.
                if (data.RenderContext.CurrentDepthStencilState != depthStencilStateType.ZDisabled)
                    data.RenderContext.SetState(depthStencilStateType.ZDisabled | depthStencilStateType.StencilDisabled);

                // Save the lighting state
                bool lights = data.RenderContext.LightingEnabled();

                // We apply an overlay material applied to the drawn element with same composite shape
                data.RenderContext.PushShader();
                // One selection color is set for all overlay faces; subItems entries without an
                // overlay color for the current status are skipped rather than drawn with it.
                SetSelectionColorForSelection(data);
                // The position in subItems is used as the face index, so subItems[i] must refer to
                // Faces[i]; for example subItems[2] configured draws faces[2].GraphicsData.
                for (int i = 0; i < faceTags.subItems.Length; ++i)
                {
                    if (!faceTags.subItems[i].OverlayColorIsConfigured(data.SelectionStatus)) continue;

                    data.RenderContext.Draw(faces[i].GraphicsData, primitiveType.Triangles);
                }
                data.RenderContext.PopShader();

                // Restore lighting
                data.RenderContext.SetLighting(lights);

                // Lighting is reapplied from the value read before the overlay pass, so the mesh
                // leaves lighting as it found it, then depth state is popped last to mirror the
                // push order.
                data.RenderContext.PopDepthStencilState();
            }
        }

        public void CompileSelectedFace(RenderContextBase renderContext, FaceElement faceData)
        {
            // The callback is DrawFace and the data handed to it is the face's triangle index
            // list, which DrawFace casts back to List<int>.
            DrawEntityCallBack selectedDelegate = DrawFace;
            renderContext.Compile(faceData.GraphicsData, selectedDelegate, faceData.Triangles);
        }

        public void DrawFace(RenderContextBase renderContext, object data)
        {
            // Each entry is an index into the mesh's whole triangle array, not a vertex index; an
            // empty list draws nothing and leaves the compiled data empty.
            List<int> triangles = (List<int>)data;
            if (triangles.Count == 0)
                return;

            // Every triangle contributes three unshared corners, so points and normals are sized
            // three times the triangle count, and normals match points one to one.
            Point3D[] ptList = new Point3D[triangles.Count * 3];
            Vector3D[] normalList = new Vector3D[ptList.Length];

            int j;
            // Only the first triangle of the mesh is tested, so all triangles are taken to be of
            // the same kind; Triangles[0] requires the mesh to have at least one triangle.
            if (Triangles[0] is ITriangleSupportsNormals)
            {
                j = 0;
                for (int i = 0; i < triangles.Count; ++i)
                {
                    // Per-vertex normals: each corner takes the normal whose index is stored in
                    // the triangle (N1..N3), which can differ from its vertex index.
                    IndexTriangle ind = _triangles[triangles[i]];

                    ptList[j] = Vertices[ind.V1];
                    ptList[j + 1] = Vertices[ind.V2];
                    ptList[j + 2] = Vertices[ind.V3];

                    // normal indices are stored in the triangle
                    ITriangleSupportsNormals supportsNormalsTriangle = (ITriangleSupportsNormals)ind;

                    normalList[j] = Normals[supportsNormalsTriangle.N1];
                    normalList[j + 1] = Normals[supportsNormalsTriangle.N2];
                    normalList[j + 2] = Normals[supportsNormalsTriangle.N3];

                    j += 3;
                }
            }
            else
            {
                j = 0;
                for (int i = 0; i < triangles.Count; ++i)
                {
                    IndexTriangle triangle = _triangles[triangles[i]];
                    // Without normal indices the normal array is indexed by triangle, so all three
                    // corners share Normals[t]; for triangles [4, 7] the normals become Normals[4]
                    // three times and Normals[7] three times.
                    int t = triangles[i];
                    ptList[j] = Vertices[triangle.V1];
                    ptList[j + 1] = Vertices[triangle.V2];
                    ptList[j + 2] = Vertices[triangle.V3];
                    normalList[j++] = Normals[t];
                    normalList[j++] = Normals[t];
                    normalList[j++] = Normals[t];
                }
            }

            // Passing no texture coordinates.
            renderContext.DrawTriangles(ptList, normalList, (PointF[])null, false);
        }

        #region NATIVE OPENGL

        /// <summary>
        /// Drawing selected faces.
        /// </summary>
        /// <param name="data">Rendering info.</param>
        private void DrawSelectedMesh(DrawParams data)
        {
            // On Direct3D the selected mesh is drawn through DrawUnselectedFaces instead of the
            // prepared buffers.
            if (data.direct3D)
            {
                DrawUnselectedFaces(data);
                return;
            }

            // Colored natures have a separate selected buffer; plain and smooth natures reuse
            // drawData because their color comes from the selection color already set.
            if (IsSpecialNature())
                data.RenderContext.Draw(drawSelectedData, primitiveType.Triangles);
            else
                data.RenderContext.Draw(drawData, primitiveType.Triangles);
        }

        private bool IsSpecialNature()
        {
            // Lists the four natures without per-vertex colors; ColorPlain, ColorSmooth,
            // MulticolorPlain and MulticolorSmooth, among others, make this true.
            return _meshNature != natureType.Plain && _meshNature != natureType.Smooth && _meshNature != natureType.RichPlain && _meshNature != natureType.RichSmooth;
        }

        #endregion

        protected internal override void DrawWireframe(DrawParams data)
        {

        }

        /// <summary>
        /// Draws the isocurves of the mesh, if applicable
        /// </summary>
        /// <param name="data">Drawing parameters</param>
        protected internal override void DrawIsocurves(DrawParams data)
        {
            // SetWireframeSelectionColor returns false in every case, so it only sets the
            // wireframe color and the faces below are always drawn.
            if (SetWireframeSelectionColor(data, SelectionMode)) return;

            DrawUnselectedFaces(data);
        }

        /// <summary>
        /// Draws shadow faces
        /// </summary>
        /// <param name="data">Render parameters</param>
        protected internal override void DrawForShadow(RenderParams data)
        {
            // Shadows use the same face geometry, with no color or selection handling.
            DrawUnselectedFaces(data);
        }

        protected internal override void DrawNormals(DrawParams data)
        {
            // The length comes from GetNormalLength; DrawNormalsScaled lets callers give their own
            // length.
            double length = GetNormalLength();

            DrawNormalsInternal(data, length);
        }

        internal void DrawNormalsScaled(DrawParams data, double length)
        {
            DrawNormalsInternal(data, length);
        }

        private void DrawNormalsInternal(DrawParams data, double length)
        {
            // Plain natures hold one normal per triangle, so normals are drawn per face; all other
            // natures index normals from the triangles and are drawn per vertex.
            switch (_meshNature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.RichPlain:
                    data.RenderContext.DrawNormals(vertices, _triangles, _normals, length);
                    break;
                default:
                    // Only the per-vertex branch checks for missing triangles.
                    if (_triangles != null)
                        data.RenderContext.DrawNormalsPerVertex(vertices, _triangles, _normals, length);
                    break;
            }
        }

        /// <summary>
        /// Draws the faces of this solid with a specified color, for selection purposes.
        /// </summary>
        /// <param name="data">Rendering info.</param>
        protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams data)
        {
            // Each triangle is drawn with its own false color so a picked pixel maps back to one
            // triangle index.
            for (int i = 0; i < Triangles.Length; ++i)
            {
                IndexTriangle tri = Triangles[i];
                // Registers triangle i under this entity in the id map and sets the draw color for
                // the current FalseColorIndex; -1 is passed as the last argument.
                data.Viewport.Environment.SetColorDrawForSelectionAndUpdateIdItemsMap<Environment.SelectedFace>(data, this, i, -1);
                // The normal given is a fixed axis, since only the false color matters in the
                // picking buffer.
                data.RenderContext.DrawTriangles(new[] { Vertices[tri.V1], Vertices[tri.V2], Vertices[tri.V3], }, Vector3D.AxisZ);
                // Advancing after each triangle keeps every false color distinct; the next entity
                // continues from the resulting index.
                data.FalseColorIndex++;
            }
        }

        protected internal override void DrawForSelection(GfxDrawForSelectionParams data)
        {
            DrawUnselectedFaces(data);
        }

        protected internal override void DrawForSelectionWireframe(GfxDrawForSelectionParams data)
        {
            // with isocurves on, the base wireframe is drawn instead of the mesh edges
            if (data.Isocurves)
            {
                // With isocurves on, the base entity's wireframe is used for picking instead of
                // the mesh edges.
                base.DrawForSelectionWireframe(data);
                return;
            }

            DrawEdges(data);
        }

        /// <summary>
        /// Sets the inside color as wireframe color when the entity is selected by sub-items.
        /// </summary>
        /// <param name="data">Drawing parameters</param>
        /// <param name="filterType">Filter type</param>
        /// <returns>Always false.</returns>
        internal static bool SetWireframeSelectionColor(DrawParams data, selectionFilterType filterType)
        {
            // Applies only when selected by sub-items (Entity flag not set); the inside color is
            // then used for lines so they differ from the outer selection color.
            if (!data.ForceGray && data.Selected && !FlagsHelper.IsSet(filterType, selectionFilterType.Entity))
            {
                data.RenderContext.SetColorWireframe(data.InsideColor, false);
            }
            // The return value is checked by callers as an early exit, but with false they always
            // go on to draw.
            return false;
        }

        /// <summary>
        /// Sets line weight for silhouettes
        /// </summary>
        /// <param name="data">Drawing parameters</param>
        protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams data)
        {
            // Example: thickness 1.5 with scale factor 2 gives 3 when the mesh is selected as a
            // whole; in face mode the selection is shown by face overlays, so lines keep their
            // weight.
            float thickness = data.SilhoThickness;

            // Increase thickness when selected
            if (data.Selected && !FlagsHelper.IsSet(SelectionMode, selectionFilterType.Face))
                thickness *= data.SelectionLineWeightScaleFactor;

            SetLineWeight(data, thickness);
        }

        /// <summary>
        /// Sets line weight for edges
        /// </summary>
        /// <param name="data">Drawing parameters</param>
        protected internal override void SetLineWeightForEdges(DrawEdgesParams data)
        {
            // Same rule as for silhouettes: only whole-entity selection widens the lines.
            float thickness = data.Thickness;

            // Increase thickness when selected
            if (data.Selected && !FlagsHelper.IsSet(SelectionMode, selectionFilterType.Face))
                thickness *= data.SelectionLineWeightScaleFactor;

            SetLineWeight(data, thickness);
        }

        /// <summary>
        /// Draws edges.
        /// </summary>
        /// <param name="data">Rendering info.</param>
        protected internal override void DrawEdges(DrawParams data)
        {
            // Edges are skipped when hidden, for lightweight meshes, or when the edge buffer has
            // not been built.
            if (_edgeStyle != edgeStyleType.Hidden && !LightWeight && drawEdgesData.IsValid())
            {
                if (SetWireframeSelectionColor(data, SelectionMode)) return;

                data.RenderContext.Draw(drawEdgesData, primitiveType.Lines);
            }
        }

        /// <summary>
        /// Draws the edges of this solid when hidden lines are removed.
        /// </summary>
        /// <param name="data">Rendering info.</param>
        protected internal override void DrawSilhouettes(DrawSilhouettesParams data)
        {
            // Lightweight meshes draw no silhouettes at all.
            if (LightWeight) return;

            // The edge topology is built on first use so the hidden-line pass has adjacency data
            // to work with.
            if (edgeTopology == null)
                UpdateEdgeTopology(false);

            if (SetWireframeSelectionColor(data, SelectionMode)) return;

            // The hidden-line view reads this mesh and the params to update its vertices.
            HiddenLinesView.UpdateHiddenLinesViewVertices(this, data);
        }
        #endregion

        #region Texture mapping

        public void ApplyMaterial(string matName, textureMappingType mappingMode, double scaleX, double scaleY)
        {
            // Refreshes boxMin and boxMax from the current vertices, since the next call reads
            // those fields as the mapping box.
            UpdateBoundingBox(null);

            ApplyMaterial(matName, mappingMode, scaleX, scaleY, boxMin, boxMax);
        }

        public void ApplyMaterial(string matName, textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax)
        {
            MaterialName = matName;
            // Color method byEntity makes the entity's own material apply rather than a layer or
            // parent one.
            ColorMethod = colorMethodType.byEntity;

            ApplyTextureMapping(mappingMode, scaleX, scaleY, boxMin, boxMax);
        }

        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY)
        {
            // Same bounding box refresh as ApplyMaterial, for callers that only change the
            // mapping.
            UpdateBoundingBox(null);

            ApplyTextureMapping(mappingMode, scaleX, scaleY, boxMin, boxMax);
        }

        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax)
        {
            // The identity transformation leaves points and normals unchanged during mapping.
            ApplyTextureMapping(mappingMode, scaleX, scaleY, boxMin, boxMax, new Identity());
        }

        public void ApplyTextureMapping(TextureMappingData mapping)
        {
            // A missing transformation in the mapping data falls back to identity, so the full
            // overload always receives a transformation.
            ApplyTextureMapping(mapping.MappingMode, mapping.ScaleX, mapping.ScaleY, mapping.Min, mapping.Max, mapping.Transformation ?? new Identity());
        }

        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax, Transformation transformation)
        {
            // Taken before any conversion; the rich arrays keep the same count and order, so
            // triangle indices stay valid.
            int triangleCount = _triangles.Length;

            #region Converting to rich mesh if necessary

            // Only natures that can hold texture indices are mapped; plain and smooth variants are
            // converted here, and natures not listed are left as they are.
            switch (_meshNature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                    // Plain, colored and multicolor plain triangles all become RichTriangle with
                    // the same vertices, and the nature becomes RichPlain, so per-triangle colors
                    // are not kept.
                    var richPlainTriangles = new RichTriangle[triangleCount];

                    for (int i = 0; i < triangleCount; i++)
                    {
                        var indexTriangle = _triangles[i];
                        richPlainTriangles[i] = new RichTriangle(indexTriangle.V1, indexTriangle.V2, indexTriangle.V3);
                    }

                    _triangles = richPlainTriangles;
                    _meshNature = natureType.RichPlain;

                    break;
                case natureType.Smooth:
                case natureType.ColorSmooth:
                case natureType.MulticolorSmooth:
                    var richSmoothTriangles = new RichSmoothTriangle[triangleCount];

                    for (int i = 0; i < triangleCount; i++)
                    {
                        var smoothTriangle = (SmoothTriangle)_triangles[i];
                        // Normal indices are copied and the three texture indices start at 0, to
                        // be set by the Map methods.
                        richSmoothTriangles[i] = new RichSmoothTriangle(smoothTriangle.V1, smoothTriangle.V2, smoothTriangle.V3, smoothTriangle.N1, smoothTriangle.N2, smoothTriangle.N3, 0, 0, 0);
                    }

                    _triangles = richSmoothTriangles;
                    _meshNature = natureType.RichSmooth;

                    break;
            }

            #endregion

            #region Verifying normal presence

            // Every Map method reads normals, so they are computed now if missing.
            if (_normals == null)
                UpdateNormals();

            #endregion

            // Three coordinates per triangle; the Map methods write entry 3*i + k for corner k of
            // triangle i and store that index in T1..T3.
            _texCoords = new PointF[_triangles.Length * 3];

            // The box defines the mapping frame: its center is the origin and its largest size
            // value is the unit for plate, cubic and cylindrical modes.
            var size = new Size3D(boxMin, boxMax);

            double max = size.Max;

            // scaleX and scaleY are used to scale the repetition of a texture
            // they are inverted to get the repetition factors
            float invScaleX = 1f / (float)scaleX;
            // A scale of 2 gives a repeat factor of 0.5, so the texture is stretched over twice
            // the distance; a scale of 0 gives float infinity, not an exception.
            float invScaleY = 1f / (float)scaleY;

            // Center example: box (0,0,0) to (10,4,2) gives center (5,2,1) and max 10, so a point
            // at x = 10 maps to (10 - 5) / 10 = 0.5.
            Point3D center = boxMin + (Point3D)size / 2.0;

            // An unknown mode leaves the coordinates at their default (0,0) after the conversion
            // above.
            switch (mappingMode)
            {
                case textureMappingType.Plate:
                    MapPlateTexture((float)max, invScaleX, invScaleY, center, transformation);
                    break;
                case textureMappingType.Cubic:
                    MapCubicTexture((float)max, invScaleX, invScaleY, center, transformation);
                    break;
                case textureMappingType.Cylindrical:
                    MapCylindricalTexture((float)max, invScaleX, invScaleY, center, transformation);
                    break;
                case textureMappingType.Spherical:
                    // Spherical mapping depends only on normals, so the box size and center are
                    // not passed.
                    MapSphericalTexture(invScaleX, invScaleY, transformation);
                    break;
            }

            // A pending RegenAndCompile is kept; otherwise a compile is scheduled so the new
            // coordinates reach the graphics data.
            if (RegenMode == regenType.NoRegen)
                RegenMode = regenType.CompileOnly;
        }

        public void RemoveTextureMapping()
        {
            // Without coordinates there is nothing to undo, so the nature and mapping data stay
            // untouched.
            if (TextureCoords == null)
                return;

            SetTextureMappingData(null);

            // The setter also updates RegenMode, which the Regen and assignment below then
            // override.
            TextureCoords = null;

            int triangleCount = _triangles.Length;

            #region Converting to plain or smooth mesh if necessary

            // RichPlain returns to Plain; a mesh that was ColorPlain or MulticolorPlain before
            // mapping comes back as Plain.
            if (MeshNature == natureType.RichPlain)
            {
                var plainTriangles = new IndexTriangle[triangleCount];

                for (int i = 0; i < triangleCount; i++)
                {
                    IndexTriangle richIndexTriangle = _triangles[i];
                    plainTriangles[i] = new IndexTriangle(richIndexTriangle.V1, richIndexTriangle.V2, richIndexTriangle.V3);
                }

                _triangles = plainTriangles;
                _meshNature = natureType.Plain;
            }

            else if (MeshNature == natureType.RichSmooth)
            {
                // RichSmooth returns to Smooth, keeping vertex and normal indices and dropping
                // texture indices.
                var smoothTriangles = new SmoothTriangle[triangleCount];

                for (int i = 0; i < triangleCount; i++)
                {
                    var rSmoothTriangle = (SmoothTriangle)_triangles[i];
                    smoothTriangles[i] = new SmoothTriangle(rSmoothTriangle.V1, rSmoothTriangle.V2, rSmoothTriangle.V3, rSmoothTriangle.N1, rSmoothTriangle.N2, rSmoothTriangle.N3);
                }

                _triangles = smoothTriangles;
                _meshNature = natureType.Smooth;
            }

            #endregion

            // Regenerates at once so the buffers match the new triangle type, then schedules a
            // compile.
            Regen(0d);

            RegenMode = regenType.CompileOnly;
        }

        public void RemoveMaterial()
        {
            // The material name is cleared first; the texture removal then converts the triangles
            // back.
            MaterialName = null;

            RemoveTextureMapping();
        }

        // Applies UVW plate mapping to texture coordinates
        private void MapPlateTexture(float max, float repeatX, float repeatY, Point3D center, Transformation transformation)
        {
            // Counts corners across all triangles, so after triangle i it equals 3 * (i + 1).
            int currentVertex = 0;

            // for each triangle
            for (int i = 0; i < _triangles.Length; i++)
            {
                // mapping normals and vertices are transformed to fit the transformation (if any)

                #region richSmoothTriangle

                if (_meshNature == natureType.RichSmooth)
                {
                    RichSmoothTriangle richSmoothTriangle = (RichSmoothTriangle)_triangles[i];

                    // Smooth triangles use a separate transformed normal per corner, so one
                    // triangle can receive projections from different planes.
                    Vector3D vn1 = transformation * _normals[richSmoothTriangle.N1];
                    Vector3D vn2 = transformation * _normals[richSmoothTriangle.N2];
                    Vector3D vn3 = transformation * _normals[richSmoothTriangle.N3];

                    Point3D pt1 = transformation * Vertices[richSmoothTriangle.V1];
                    Point3D pt2 = transformation * Vertices[richSmoothTriangle.V2];
                    Point3D pt3 = transformation * Vertices[richSmoothTriangle.V3];

                    // The index written into T1 lets the renderer find this corner's coordinate in
                    // _texCoords.
                    ComputePlateCoord(vn1, pt1, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputePlateCoord(vn2, pt2, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputePlateCoord(vn3, pt3, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }

                #endregion

                #region richTriangle

                else
                {
                    RichTriangle richTriangle = (RichTriangle)_triangles[i];

                    // Plain triangles index normals by triangle, so all three corners share one
                    // normal and one projection choice.
                    Vector3D vn = transformation * _normals[i];

                    Point3D pt1 = transformation * Vertices[richTriangle.V1];
                    Point3D pt2 = transformation * Vertices[richTriangle.V2];
                    Point3D pt3 = transformation * Vertices[richTriangle.V3];


                    ComputePlateCoord(vn, pt1, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputePlateCoord(vn, pt2, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputePlateCoord(vn, pt3, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }

                #endregion
            }
        }

        // Applies UVW cubic mapping to texture coordinates
        private void MapCubicTexture(float max, float repeatX, float repeatY, Point3D center, Transformation transformation)
        {
            // Mirrors MapPlateTexture with ComputeCubicCoord, so each corner is projected on the
            // box side its normal points to.
            int currentVertex = 0;

            // for each triangle
            for (int i = 0; i < _triangles.Length; i++)
            {
                // mapping normals and vertices are transformed to fit the transformation (if any)

                #region richSmoothTriangle

                if (_meshNature == natureType.RichSmooth)
                {
                    RichSmoothTriangle richSmoothTriangle = (RichSmoothTriangle)_triangles[i];

                    Vector3D vn1 = transformation * _normals[richSmoothTriangle.N1];
                    Vector3D vn2 = transformation * _normals[richSmoothTriangle.N2];
                    Vector3D vn3 = transformation * _normals[richSmoothTriangle.N3];

                    Point3D pt1 = transformation * Vertices[richSmoothTriangle.V1];
                    Point3D pt2 = transformation * Vertices[richSmoothTriangle.V2];
                    Point3D pt3 = transformation * Vertices[richSmoothTriangle.V3];

                    ComputeCubicCoord(vn1, pt1, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputeCubicCoord(vn2, pt2, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputeCubicCoord(vn3, pt3, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }

                #endregion

                #region richTriangle

                else
                {
                    RichTriangle richTriangle = (RichTriangle)_triangles[i];

                    Vector3D vn = transformation * _normals[i];

                    Point3D pt1 = transformation * Vertices[richTriangle.V1];
                    Point3D pt2 = transformation * Vertices[richTriangle.V2];
                    Point3D pt3 = transformation * Vertices[richTriangle.V3];

                    ComputeCubicCoord(vn, pt1, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputeCubicCoord(vn, pt2, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputeCubicCoord(vn, pt3, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }
                #endregion
            }

        }

        // Applies UVW cylindrical mapping to texture coordinates
        private void MapCylindricalTexture(float max, float repeatX, float repeatY, Point3D center, Transformation transformation)
        {
            // Only the largest size and the center passed in are used below, so this refreshes the
            // mesh box without changing the mapping frame.
            UpdateBoundingBox(null);

            // The starting direction below reads _normals[1], or _normals[0] when only one exists.
            // On RichPlain meshes it keeps that value for every triangle. On RichSmooth meshes it
            // is replaced per triangle by the sum of its three normals.
            int currentVertex = 0;

            // reference direction, updated per triangle for smooth meshes
            Vector3D vNoSrc = transformation * _normals[_normals.Length > 1 ? 1 : 0];

            // for each triangle
            for (int i = 0; i < _triangles.Length; i++)
            {
                // mapping normals and vertices are transformed to fit the transformation (if any)

                #region richSmoothTriangle

                if (_meshNature == natureType.RichSmooth)
                {
                    RichSmoothTriangle richSmoothTriangle = (RichSmoothTriangle)_triangles[i];

                    Vector3D normal1 = transformation * _normals[richSmoothTriangle.N1];
                    Vector3D normal2 = transformation * _normals[richSmoothTriangle.N2];
                    Vector3D normal3 = transformation * _normals[richSmoothTriangle.N3];

                    // The unnormalized sum of the three normals is used only for its Y sign in the
                    // seam test.
                    vNoSrc = normal1 + normal2 + normal3;

                    Point3D pt1 = transformation * Vertices[richSmoothTriangle.V1];
                    Point3D pt2 = transformation * Vertices[richSmoothTriangle.V2];
                    Point3D pt3 = transformation * Vertices[richSmoothTriangle.V3];

                    ComputeCylindricalCoord(normal1, pt1, vNoSrc, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputeCylindricalCoord(normal2, pt2, vNoSrc, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputeCylindricalCoord(normal3, pt3, vNoSrc, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }

                #endregion

                #region richTriangle

                else
                {
                    RichTriangle richTriangle = (RichTriangle)_triangles[i];

                    // Per-triangle normal for plain triangles, paired with the shared starting
                    // direction.
                    Vector3D vn = transformation * _normals[i];

                    Point3D pt1 = transformation * Vertices[richTriangle.V1];
                    Point3D pt2 = transformation * Vertices[richTriangle.V2];
                    Point3D pt3 = transformation * Vertices[richTriangle.V3];

                    ComputeCylindricalCoord(vn, pt1, vNoSrc, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputeCylindricalCoord(vn, pt2, vNoSrc, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputeCylindricalCoord(vn, pt3, vNoSrc, max, repeatX, repeatY, center, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }

                #endregion
            }


        }

        // Applies UVW spherical mapping to texture coordinates
        private void MapSphericalTexture(float repeatX, float repeatY, Transformation transformation)
        {
            // Spherical coordinates depend only on normal direction, so vertex positions are not
            // read.
            int currentVertex = 0;

            // for each triangle
            for (int i = 0; i < _triangles.Length; i++)
            {
                // mapping normals and vertices are transformed to fit the transformation (if any)

                #region richSmoothTriangle

                if (_meshNature == natureType.RichSmooth)
                {
                    RichSmoothTriangle richSmoothTriangle = (RichSmoothTriangle)_triangles[i];

                    Vector3D vn1 = transformation * _normals[richSmoothTriangle.N1];
                    Vector3D vn2 = transformation * _normals[richSmoothTriangle.N2];
                    Vector3D vn3 = transformation * _normals[richSmoothTriangle.N3];

                    // The summed normal is the direction whose Y sign decides the seam test for
                    // all three corners.
                    Vector3D vn = vn1 + vn2 + vn3;

                    // currentVertex is passed as the index argument, in addition to selecting the
                    // output slot.
                    ComputeSphericalCoord(currentVertex, vn1, vn, repeatX, repeatY, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputeSphericalCoord(currentVertex, vn2, vn, repeatX, repeatY, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputeSphericalCoord(currentVertex, vn3, vn, repeatX, repeatY, out _texCoords[currentVertex]);

                    ((RichSmoothTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }

                #endregion

                #region richTriangle

                else
                {
                    RichTriangle richTriangle = (RichTriangle)_triangles[i];

                    Vector3D vn = transformation * _normals[i];

                    // Plain triangles pass the same normal as both normal and direction, so all
                    // corners get one coordinate.
                    ComputeSphericalCoord(currentVertex, vn, vn, repeatX, repeatY, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T1 = currentVertex;

                    ++currentVertex;
                    ComputeSphericalCoord(currentVertex, vn, vn, repeatX, repeatY, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T2 = currentVertex;

                    ++currentVertex;
                    ComputeSphericalCoord(currentVertex, vn, vn, repeatX, repeatY, out _texCoords[currentVertex]);

                    ((RichTriangle)_triangles[i]).T3 = currentVertex;

                    ++currentVertex;
                }

                #endregion
            }

        }

        // Computes the plate texture coordinate of a vertex
        private static void ComputePlateCoord(Vector3D normal, Point3D point, float max, float repeatX, float repeatY, Point3D center, out PointF coord)
        {
            // elevation equals AngleFromXY plus π/2, so the tests below read as AngleFromXY at
            // least π/4 or at most -π/4.
            double elevation = Math.PI / 2 + normal.AngleFromXY;
            // Offsets are divided by the largest box size, so a box spans at most -0.5..0.5 on its
            // longest side before repeat and offset.
            float x = (float)(point.X - center.X) / max;
            float y = (float)(point.Y - center.Y) / max;

            // only faces looking up or down get the projection
            if (elevation >= 3 * Math.PI / 4 || elevation <= Math.PI / 4)
                coord = new PointF(x, y);
            else
                coord = default(PointF);

            // Other faces keep (0,0), which after this step lands at (0.5, 0.5); example for an
            // accepted face: x = 0.25 with repeatX 2 gives 0.25 * 2 + 0.5 = 1.0.
            coord.X *= repeatX;
            coord.Y *= repeatY;
            coord.X += 0.5f;
            coord.Y += 0.5f;
        }

        // Computes the cubic texture coordinate of a vertex, projecting on the box side faced by the normal
        private static void ComputeCubicCoord(Vector3D normal, Point3D point, float max, float repeatX, float repeatY, Point3D center, out PointF coord)
        {
            // Negative azimuths are shifted by 2π below so the sector tests work in the 0..2π
            // range.
            double azimuth = normal.AngleInXY;
            double elevation = Math.PI / 2 + normal.AngleFromXY;
            float x = (float)(point.X - center.X) / max;
            float y = (float)(point.Y - center.Y) / max;
            float z = (float)(point.Z - center.Z) / max;

            if (azimuth < 0)
                azimuth += 2 * Math.PI;

            // Lateral means AngleFromXY strictly between -π/4 and π/4; other normals use the top
            // or bottom projection.
            bool lateral = elevation > Math.PI / 4 && elevation < 3 * Math.PI / 4;

            // Azimuth sectors centered on 0, π/2, π and 3π/2 pick the side; for example azimuth
            // π/2 gives (1 - x, z), and the last two branches mirror y for the bottom face.
            if (lateral && (azimuth >= 7 * Math.PI / 4 || azimuth < Math.PI / 4))
                coord = new PointF(y, z);
            else if (lateral && azimuth >= Math.PI / 4 && azimuth < 3 * Math.PI / 4)
                coord = new PointF(1f - x, z);
            else if (lateral && azimuth >= 3 * Math.PI / 4 && azimuth < 5 * Math.PI / 4)
                coord = new PointF(1f - y, z);
            else if (lateral && azimuth >= 5 * Math.PI / 4 && azimuth < 7 * Math.PI / 4)
                coord = new PointF(x, z);
            else if (elevation >= 3 * Math.PI / 4)
                coord = new PointF(x, y);
            else
                coord = new PointF(x, 1f - y);

            // Same final step as plate: scale by the repeat factors, then shift by 0.5.
            coord.X *= repeatX;
            coord.Y *= repeatY;
            coord.X += 0.5f;
            coord.Y += 0.5f;
        }

        // Computes the cylindrical texture coordinate of a vertex
        private static void ComputeCylindricalCoord(Vector3D normal, Point3D point, Vector3D direction, float max, float repeatX, float repeatY, Point3D center, out PointF coord)
        {
            double elevation = Math.PI / 2 + normal.AngleFromXY;
            float x = (float)(point.X - center.X) / max;
            float y = (float)(point.Y - center.Y) / max;
            float z = (float)(point.Z - center.Z) / max;

            // Unlike plate mapping, the limits here are strict, so a normal at exactly π/4 from
            // the XY plane uses the wrapped side projection.
            if (elevation > 3 * Math.PI / 4)
            {
                coord = new PointF(x, y);
            }
            else if (elevation < Math.PI / 4)
            {
                coord = new PointF(x, 1f - y);
            }
            else
            {
                // Side faces wrap around the axis: U follows the azimuth and V follows height.
                double azimuth = normal.AngleInXY;

                if (azimuth < 0)
                    azimuth += 2 * Math.PI;

                // With repeatX 1, azimuth π gives π / 2π - 0.5 = 0, then 0 + 0.5 = 0.5, so U runs
                // from 0 to 1 around the axis.
                coord = new PointF((float)(azimuth / (2 * Math.PI) - 0.5), 0f);

                // seam correction
                if (Math.Abs(azimuth) < 0.001 && Math.Abs(normal.Y) < 0.001 && direction.Y < 0)
                    coord.X = 0.5f;

                // Height uses the Z offset scaled by the largest box size, like the plate
                // projection.
                coord.Y = z;
            }

            // Applied to all three branches, so cap faces are repeated and offset the same way.
            coord.X *= repeatX;
            coord.Y *= repeatY;
            coord.X += 0.5f;
            coord.Y += 0.5f;
        }

        // Computes the spherical texture coordinate of a vertex
        private static void ComputeSphericalCoord(int index, Vector3D normal, Vector3D direction, float repeatX, float repeatY, out PointF coord)
        {
            // The normal's azimuth alone gives U, so positions and the box do not matter for this
            // mode.
            double azimuth = normal.AngleInXY;

            if (azimuth < 0)
                azimuth += 2 * Math.PI;

            // With repeatX 1, U equals azimuth / 2π after the final 0.5 offset, for example 0.25
            // at azimuth π/2.
            coord = new PointF((float)(azimuth / (2 * Math.PI) - 0.5), 0f);

            // seam correction
            if (Math.Abs(azimuth) < 0.001 && Math.Abs(normal.Y) < 0.001 && direction.Y < 0)
                coord.X = 0.5f;

            // V follows elevation: AngleFromXY of 0 gives 0.5 / π... scaled as (π/2)/π - 0.5 = 0,
            // which becomes 0.5 after the offset.
            coord.Y = (float)((Math.PI / 2 + normal.AngleFromXY) / Math.PI - 0.5);

            coord.X *= repeatX;
            coord.Y *= repeatY;
            coord.X += 0.5f;
            coord.Y += 0.5f;
        }

        #endregion

        #region IO

        public override Point3D[] Vertices
        {
            get { return vertices; }
            set
            {
                // Assigning vertices re-derives the nature and discards normals and edges, since
                // both depend on the old geometry.
                vertices = value;

                InferNature();

                // Using the Normals and Edges properties goes through their setters; the Edges
                // setter's mode change is then overridden by RegenAndCompile.
                Normals = null;

                Edges = null;

                // RegenAndCompile also clears the octree through the RegenMode override.
                RegenMode = regenType.RegenAndCompile;
            }
        }

        public IndexTriangle[] Triangles
        {
            get { return _triangles; }
            set
            {
                // Same invalidation chain as Vertices: nature, normals, edges, then full regen and
                // octree reset.
                _triangles = value;

                InferNature();

                Normals = null;

                Edges = null;

                RegenMode = regenType.RegenAndCompile;
            }
        }

        public IndexLine[] Edges
        {
            get { return _edges; }

            set
            {
                // Edges alone need only a compile; a pending full regen is not downgraded.
                _edges = value;

                if (RegenMode == regenType.NoRegen)
                    RegenMode = regenType.CompileOnly;
            }
        }

        /// <summary>
        /// Gets or sets how the normals of adjacent triangles are averaged.
        /// Changing it discards the current normals.
        /// </summary>
        public Mesh.normalAveragingType NormalAveragingMode
        {
            get { return _normalAveraging; }

            set
            {
                // Normals are only dropped when the mode really changes, but a full regen is
                // scheduled either way.
                if (value != _normalAveraging)
                    _normals = null;

                _normalAveraging = value;
                RegenMode = regenType.RegenAndCompile;
            }
        }

        /// <summary>
        /// Gets or sets the angle between 2 adjacent faces of this solid used to identify if this edge is smooth or sharp. 
        /// A smooth edge will have faces with averaged normals, a sharp edge will have separate normals.
        /// </summary>
        public double SmoothingAngle
        {
            get { return _smoothingAngle; }
            set
            {
                _smoothingAngle = value;
                // Zero or negative input is replaced with π/6, so setting -1 stores about 0.5236.
                if (_smoothingAngle <= 0)
                    _smoothingAngle = Math.PI / 6;   // default 30°

                RegenMode = regenType.RegenAndCompile;
            }
        }

        public Mesh.edgeStyleType EdgeStyle
        {
            get { return _edgeStyle; }
            set
            {
                // Edge style affects the built edge buffers, hence the full regen.
                _edgeStyle = value;
                RegenMode = regenType.RegenAndCompile;
            }
        }

        /// <summary>
        /// Gets the normals.
        /// </summary>
        public Vector3D[] Normals
        {
            get { return _normals; }
            // Unlike the other geometry setters, this one does not change RegenMode.
            set { _normals = value; }
        }

        public natureType MeshNature
        {
            // Read-only; the nature changes only through InferNature or the texture mapping
            // conversions.
            get { return _meshNature; }
        }

        public PointF[] TextureCoords
        {
            get { return _texCoords; }
            set
            {
                _texCoords = value;

                // NoRegen becomes CompileOnly, and every other mode, CompileOnly included, becomes
                // RegenAndCompile.
                if (RegenMode == regenType.NoRegen)
                    RegenMode = regenType.CompileOnly;
                else
                    RegenMode = regenType.RegenAndCompile;
            }
        }

        public override regenType RegenMode
        {
            get
            {
                return base.RegenMode;
            }
            set
            {
                base.RegenMode = value;

                // Any full regen discards the octree, so ray tests never use one built for older
                // geometry; BuildOctree must be called again.
                if (RegenMode == regenType.RegenAndCompile)
                    octree = null;
            }
        }

        #endregion IO

        #region Octree

        /// <summary>
        /// Creates an octree for faster Ray & Mesh intersection
        /// </summary>
        /// <param name="maxNumTriangles">Maximum number of triangles per octant</param>
        public void BuildOctree(int maxNumTriangles = 1000)
        {
            // Octants are split until they hold at most maxNumTriangles; the tree is built now by
            // DoWork, not on first query.
            octree = new Octree(this, maxNumTriangles);
            octree.DoWork();
        }

        /// <summary>
        /// Clears mesh octree
        /// </summary>
        public void ClearOctree()
        {
            // A null octree drops the faster ray test path until BuildOctree is called again.
            octree = null;
        }

        #endregion Octree

        #endregion

        #region Fields

        internal TextureMappingData GetTextureMappingData()
        {
            // Set to null by RemoveTextureMapping.
            return textureMapping;
        }

        internal void SetTextureMappingData(TextureMappingData mapping)
        {
            textureMapping = mapping;
        }

        internal List<Environment.SelectionInfoSubItems> GetSelectionSubItems2()
        {
            // The same list is used when drawing face overlays and when querying face selection,
            // so both see the same state.
            return selectionSubItems;
        }

        #endregion Fields

        #region IFaceSelectable Members

        /// <summary>
        /// Gets the selected state of the given face index
        /// </summary>
        /// <param name="faceIndex">Face index</param>
        /// <param name="parents">List of block references that are parents of current entity</param>
        /// <returns>True if the current entity is selected</returns>
        public bool GetFaceSelection(int faceIndex, Stack<BlockReference> parents = null)
        {
            // Resolves selection for the given parent chain, so the same mesh inside different
            // block references can have different faces selected.
            return Environment.SelectionInfoItemBase.IsSubItemSelected<FaceElement>(this, Faces, GetSelectionSubItems2(), faceIndex, parents);
        }

        /// <summary>
        /// Gets the selected state of the given face index
        /// </summary>
        /// <param name="shellIndex">Unused</param>
        /// <param name="faceIndex">Face index</param>
        /// <param name="parents">List of block references that are parents of current entity</param>
        /// <returns>True if the current entity is selected</returns>
        public bool GetFaceSelection(int shellIndex, int faceIndex, Stack<BlockReference> parents = null)
        {
            // The overload with a shell index throws an EyeshotException with a looked-up message
            // for any arguments; the one-index overload is the working query.
            throw new EyeshotException(StringTable.Lookup(1541976811));
        }

        /// <summary>
        /// Sets the selected state of the given face index
        /// </summary>
        /// <param name="shellIndex">Unused</param>
        /// <param name="faceIndex">Face index</param>
        /// <param name="status">Selected state</param>
        /// <param name="parents">List of block references that are parents of current entity</param>
        public void SetFaceSelection(int shellIndex, int faceIndex, bool status, Stack<BlockReference> parents = null)
        {
            throw new EyeshotException(StringTable.Lookup(1541976811));
        }
        #endregion
    }
}
