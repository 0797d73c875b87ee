using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Graphics;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The drawing side of an entity: its graphics data and the hooks the scene calls to
    /// compile and draw it. Entities draw their compiled graphics data; the variants
    /// (selected, wireframe, flat, hidden lines) draw it the same way unless a derived class
    /// draws them differently, and the extra layers (edges, normals, isocurves, selected
    /// vertices) are drawn only by entities that have them.
    /// </summary>
    public abstract partial class Entity
    {
        /// <summary>Draws the entity when selected in flat display mode.</summary>
        protected internal virtual void DrawFlatSelected(DrawParams data)
        {
            DrawFlat(data);
        }

        /// <summary>Sets the line size the edges are drawn with: the edge thickness, scaled when the entity is selected.</summary>
        protected internal virtual void SetLineWeightForEdges(DrawEdgesParams data)
        {
            float thickness = data.Thickness;
            if (data.Selected)
                thickness *= data.SelectionLineWeightScaleFactor;

            data.RenderContext.SetLineSize(thickness);
        }

        /// <summary>How the halo around the entity looks when it is selected.</summary>
        public haloType HaloMode { get; set; }

        /// <summary>Draws the entity while the view moves: as <see cref="Draw"/> unless a derived class draws less.</summary>
        protected internal virtual void DrawFast(DrawParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity in flat display mode while the view moves.</summary>
        protected internal virtual void DrawFlatFast(DrawParams data)
        {
            DrawFlat(data);
        }

        /// <summary>Draws the entity when selected in wireframe display mode.</summary>
        protected internal virtual void DrawWireframeSelected(DrawParams data)
        {
            DrawWireframe(data);
        }

        /// <summary>Draws the vertices, for entities whose vertices can be picked.</summary>
        protected internal virtual void DrawVertices(DrawParams data)
        {
        }

        /// <summary>Draws the entity into the depth buffer only.</summary>
        protected internal virtual void DrawForDepthPass(DrawParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity in rendered display mode while the view moves.</summary>
        protected internal virtual void RenderFast(RenderParams data)
        {
            Render(data);
        }

        /// <summary>Draws the entity in hidden lines display mode with its material while the view moves.</summary>
        protected internal virtual void DrawHiddenLinesMaterialFast(RenderParams data)
        {
            DrawHiddenLinesMaterial(data);
        }

        /// <summary>Draws the sub curves in their picking colours; the base has none.</summary>
        protected internal virtual void DrawForSelectionSubCurves(GfxDrawForSelectionParams data)
        {
        }

        /// <summary>Draws the contours in their picking colours; the base has none.</summary>
        protected internal virtual void DrawForSelectionSubContours(GfxDrawForSelectionParams data)
        {
        }

        /// <summary>Draws the sketch points in their picking colours; the base has none.</summary>
        protected internal virtual void DrawForSelectionSketchPoints(GfxDrawForSelectionParams data)
        {
        }

        /// <summary>Draws the sketch curves in their picking colours; the base has none.</summary>
        protected internal virtual void DrawForSelectionSketchCurves(GfxDrawForSelectionParams data)
        {
        }

        /// <summary>Moves the entity to the given animation time, for entities that are animated.</summary>
        protected internal virtual void Animate(int elapsed)
        {
        }

        /// <summary>The primitive the entity is drawn with in flat display mode: triangles for an entity with faces, else as in wireframe.</summary>
        internal virtual shaderPrimitiveType GetPrimitiveTypeForFlat(DrawParams data)
        {
            return IsSolid() || IsPolygonal() ? shaderPrimitiveType.Polygon : GetPrimitiveTypeForWireframe(data);
        }

        /// <summary>The primitive the entity is drawn with in hidden lines display mode: as in flat display mode.</summary>
        internal virtual shaderPrimitiveType GetPrimitiveTypeForHiddenLines(DrawParams data)
        {
            return GetPrimitiveTypeForFlat(data);
        }

        /// <summary>Whether the entity has no shader of its own for its standard attributes: a block reference draws its block's entities, each with its own.</summary>
        internal virtual bool ShaderForStandardAttributesIsNotSet()
        {
            return this is BlockReference;
        }

        /// <summary>The primitive the entity draws its standard attributes with: as in flat display mode.</summary>
        internal virtual shaderPrimitiveType ShaderForStandardAttributes(DrawParams data)
        {
            return GetPrimitiveTypeForFlat(data);
        }

        /// <summary>
        /// The colour a text is drawn in: the entity colour, the layer colour or the colour of the
        /// block reference above, as <see cref="ColorMethod"/> says.
        /// </summary>
        internal Color GetTextColorInternal(Stack<BlockReference> parents, LayerKeyedCollection layers, IWorkspace workspace)
        {
            switch (ColorMethod)
            {
                case colorMethodType.byLayer:
                    if (layers != null && LayerName != null && layers.TryGetValue(LayerName, out Layer layer))
                        return layer.Color;
                    break;
                case colorMethodType.byParent:
                    if (parents != null && parents.Count > 0)
                    {
                        Stack<BlockReference> above = devDept.Geometry.Utility.CloneStack(parents);
                        BlockReference parent = above.Pop();
                        return parent.GetTextColorInternal(above, layers, workspace);
                    }
                    break;
            }
            return Color;
        }

        /// <summary>
        /// The material the entity is rendered with: the layer's when the colour comes from the
        /// layer, else the entity's own; defaultMaterial when the collection has no such material.
        /// </summary>
        internal Material GetMaterial(MaterialKeyedCollection materials, LayerKeyedCollection layers, Material defaultMaterial = null)
        {
            string name = MaterialName;
            if (ColorMethod == colorMethodType.byLayer && layers != null && LayerName != null && layers.TryGetValue(LayerName, out Layer layer))
                name = layer.MaterialName;

            return materials != null && name != null && materials.TryGetValue(name, out Material material) ? material : defaultMaterial;
        }

        /// <summary>Whether the entity is drawn as a solid, with faces: true for entities that have faces.</summary>
        internal virtual bool IsSolid()
        {
            return this is IFace;
        }

        /// <summary>Whether the entity is a sketch entity, drawn in the sketch pass; not in the base.</summary>
        internal virtual bool isSketchEntity
        {
            get { return false; }
        }

        /// <summary>Whether the entity has what it needs to be drawn: a bounding box and valid geometry.</summary>
        internal virtual bool IsValidForDraw()
        {
            return boxMin != null && boxMax != null && IsValid();
        }

        /// <summary>The primitive the entity is drawn with in wireframe: points for a point entity, else lines.</summary>
        internal virtual shaderPrimitiveType GetPrimitiveTypeForWireframe(DrawParams data)
        {
            return entityNature == entityNatureType.Point ? shaderPrimitiveType.Point : shaderPrimitiveType.Line;
        }

        /// <summary>
        /// The compiled graphics of the entity, made on the first compile.
        /// </summary>
        internal EntityGraphicsData drawData;

        /// <summary>
        /// Makes the graphics data the entity compiles into, once.
        /// </summary>
        protected virtual void InitGraphicsData(RenderContextBase renderContext)
        {
            if (drawData == null)
                drawData = renderContext.CreateEntityGraphicsData(this);
        }

        /// <summary>
        /// Prepares the graphics data on the render context; nothing is left to do afterwards.
        /// </summary>
        public virtual void Compile(CompileParams data)
        {
            InitGraphicsData(data.RenderContext);
            RegenMode = regenType.NotNeeded;
        }

        /// <summary>Draws the compiled graphics data.</summary>
        protected internal virtual void Draw(DrawParams data)
        {
            data.RenderContext.Draw(drawData);
        }

        /// <summary>Draws the entity in its picking colour.</summary>
        protected internal virtual void DrawForSelection(GfxDrawForSelectionParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity in its picking colour in wireframe display mode.</summary>
        protected internal virtual void DrawForSelectionWireframe(GfxDrawForSelectionParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the faces in their picking colours; the base has no faces.</summary>
        protected internal virtual void DrawForSelectionFaces(GfxDrawForSelectionParams data)
        {
        }

        /// <summary>Draws the edges in their picking colours; the base has no edges.</summary>
        protected internal virtual void DrawForSelectionEdges(GfxDrawForSelectionParams data)
        {
        }

        /// <summary>Draws the vertices in their picking colours; the base picks no vertices.</summary>
        protected internal virtual void DrawForSelectionVertices(GfxDrawForSelectionParams data)
        {
        }

        /// <summary>The silhouette data for the hidden lines view; null for an entity without any.</summary>
        internal virtual SilhoWireData PreProcessSilhouettes(PreProcessSilhouettesParams data)
        {
            return null;
        }

        /// <summary>The silhouette data of the entity's exact geometry; null in the base.</summary>
        internal virtual SilhoWireData GetSilhouetteData(PreProcessSilhouettesParams data)
        {
            return null;
        }

        /// <summary>The silhouette data of the entity's tessellation; null in the base.</summary>
        internal virtual SilhoWireData GetMeshSilhouette(PreProcessSilhouettesParams data)
        {
            return null;
        }

        /// <summary>Draws the entity when selected.</summary>
        protected internal virtual void DrawSelected(DrawParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity in wireframe display mode.</summary>
        protected internal virtual void DrawWireframe(DrawParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity in flat display mode.</summary>
        protected internal virtual void DrawFlat(DrawParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity in hidden lines display mode.</summary>
        protected internal virtual void DrawHiddenLines(DrawParams data)
        {
            DrawWireframe(data);
        }

        /// <summary>Draws the entity in hidden lines display mode while the view moves.</summary>
        protected internal virtual void DrawHiddenLinesFast(DrawParams data)
        {
            DrawHiddenLines(data);
        }

        /// <summary>Draws the edges, for entities that have them.</summary>
        protected internal virtual void DrawEdges(DrawParams data)
        {
        }

        /// <summary>Draws the normals, for entities that have them.</summary>
        protected internal virtual void DrawNormals(DrawParams data)
        {
        }

        /// <summary>Draws the isoparametric curves, for entities that have them.</summary>
        protected internal virtual void DrawIsocurves(DrawParams data)
        {
        }

        /// <summary>Draws the selected vertices, for entities whose vertices can be selected.</summary>
        protected internal virtual void DrawSelectedVertices(DrawParams data)
        {
        }

        /// <summary>
        /// Sets the colour the selected faces of an entity are drawn with: the selection material
        /// in the selection colour, or the plain selection colour when there is no material.
        /// </summary>
        internal static void SetSelectionColorForSelection(DrawParams data)
        {
            if (data.SelectionMaterial != null)
                data.RenderContext.SetMaterial(data.SelectionMaterial, data.SelectionColor, true);
            else
                data.RenderContext.SetMaterialFrontAmbientAndDiffuse(data.SelectionColor, true);
        }

        /// <summary>
        /// Sets the colour the unselected faces of a partly selected entity are drawn with: the
        /// entity's own (inside) material, or the inside colour when there is no material.
        /// </summary>
        internal static void SetEntityColorForSelection(DrawParams data)
        {
            if (data.InsideMaterial != null)
                data.RenderContext.SetMaterial(data.InsideMaterial, data.InsideColor, false);
            else
                data.RenderContext.SetMaterialFrontAmbientAndDiffuse(data.InsideColor, true);
        }

        /// <summary>Lets an entity change the shader settings before it is drawn.</summary>
        protected internal virtual void SetShader(DrawParams data)
        {
        }

        /// <summary>Draws the entity in rendered display mode.</summary>
        protected internal virtual void Render(RenderParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity into the shadow map.</summary>
        protected internal virtual void DrawForShadow(RenderParams data)
        {
            Draw(data);
        }

        /// <summary>Draws the entity in hidden lines display mode with its material.</summary>
        protected internal virtual void DrawHiddenLinesMaterial(RenderParams data)
        {
            DrawHiddenLines(data);
        }

        /// <summary>Draws the silhouettes, for entities that have them.</summary>
        protected internal virtual void DrawSilhouettes(DrawSilhouettesParams data)
        {
        }

        /// <summary>Sets the width the lines of the entity are drawn with.</summary>
        public virtual void SetLineWeight(RenderContextBase renderContext, float weight)
        {
            renderContext.SetLineSize(weight);
        }

        /// <summary>Lets an entity set the line weight of its silhouettes; the base keeps the current one.</summary>
        protected internal virtual void SetLineWeightForSilhouettes(DrawSilhouettesParams data)
        {
        }

        /// <summary>Lets an entity set the line weight of its edges; the base keeps the current one.</summary>
        protected internal virtual void SetLineWeightForEdges(DrawParams data)
        {
        }

        /// <summary>Draws the direction, for entities that have one.</summary>
        protected internal virtual void DrawDirection(DrawParams data)
        {
        }

        /// <summary>Draws the control points, for entities that have them.</summary>
        internal virtual void DrawControlPoints(RenderContextBase renderContext)
        {
        }

        /// <summary>Draws the control polygon, for entities that have one.</summary>
        internal virtual void DrawControlPolygon(RenderContextBase renderContext)
        {
        }

        /// <summary>Computes the offset along the camera axes the entity needs; none in the base.</summary>
        protected internal virtual void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams data)
        {
        }

        /// <summary>
        /// Gets the line type the entity is drawn with, taken from the entity or from its layer as
        /// <see cref="LineTypeMethod"/> says; null when that name is not in <paramref name="lineTypes"/>.
        /// </summary>
        internal LinePattern GetLineType(LineTypeKeyedCollection lineTypes, LayerKeyedCollection layers)
        {
            string name = null;
            switch (LineTypeMethod)
            {
                case colorMethodType.byEntity:
                    name = LineTypeName;
                    break;
                case colorMethodType.byLayer:
                    if (layers != null && LayerName != null && layers.TryGetValue(LayerName, out Layer layer))
                        name = layer.LineTypeName;
                    break;
            }
            return name != null && lineTypes != null && lineTypes.TryGetValue(name, out LinePattern lineType) ? lineType : null;
        }

        /// <summary>Draws the index of each vertex beside it, over a wireframe scene: every vertex in the view frame is labelled.</summary>
        internal virtual void DrawOnScreenWireframe(DrawOnScreenWireframeParams data)
        {
            DrawVertexIndices(data, null);
        }

        /// <summary>Draws the index of each vertex beside it, over a shaded scene: vertices outside the borders or behind the depth read back are skipped.</summary>
        internal virtual void DrawOnScreen(DrawOnScreenParams data)
        {
            DrawVertexIndices(data, data);
        }

        private void DrawVertexIndices(DrawOnScreenWireframeParams data, DrawOnScreenParams depthData)
        {
            if (_vertices == null || data.DigitsTexture == null)
                return;

            double[] m = data.Camera.GetModelViewProjectionMatrix(false);
            int[] viewFrame = data.ViewFrame;

            for (int i = 0; i < _vertices.Length; i++)
            {
                Point3D v = _vertices[i];
                double cx = m[0] * v.X + m[4] * v.Y + m[8] * v.Z + m[12];
                double cy = m[1] * v.X + m[5] * v.Y + m[9] * v.Z + m[13];
                double cz = m[2] * v.X + m[6] * v.Y + m[10] * v.Z + m[14];
                double cw = m[3] * v.X + m[7] * v.Y + m[11] * v.Z + m[15];

                if (cw <= 0)
                    continue;

                // Pixels from the bottom left corner of the view frame, depth from 0 (near) to 1 (far).
                double x = (cx / cw + 1) / 2 * viewFrame[2];
                double y = (cy / cw + 1) / 2 * viewFrame[3];
                double z = (cz / cw + 1) / 2;

                if (x < 0 || y < 0 || x >= viewFrame[2] || y >= viewFrame[3])
                    continue;

                if (depthData != null)
                {
                    if (x < depthData.LeftBorder || x > depthData.RightBorder || y < depthData.BottomBorder || y > depthData.TopBorder)
                        continue;

                    // The depth read back holds one value per pixel, row by row from the bottom,
                    // scaled from 0 to Stride; a vertex behind it is hidden.
                    if (depthData.DepthValues != null && depthData.Stride > 0)
                    {
                        double depth = (ushort)depthData.DepthValues[(int)y * viewFrame[2] + (int)x] / (double)depthData.Stride;
                        if (z > depth + 1e-3)
                            continue;
                    }
                }

                PointF location = new PointF((float)(viewFrame[0] + x), (float)(viewFrame[1] + y));
                data.DigitsTexture.Draw(data.RenderContext, GetDigits(i), ref location, false);
            }
        }
    }
}
