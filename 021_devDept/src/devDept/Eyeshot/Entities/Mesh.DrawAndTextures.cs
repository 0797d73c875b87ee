/*
 * Renders a Mesh entity in the various display modes and converts its triangles when a texture
 * mapping is applied or removed. The compile methods record triangle and edge calls, chosen by
 * _meshNature, into the drawData, drawSelectedData and drawEdgesData graphics objects. The Draw,
 * Render, DrawFlat, DrawHiddenLines and related overrides then replay one of those objects. For
 * non-plain natures several modes replay drawSelectedData, which is compiled with the plain or
 * smooth calls instead of the colour ones. Face-level selection goes through
 * DrawSelectionHighlight, which draws the whole mesh and then each selected face's own compiled
 * data on top. The texturing methods swap the triangle array for Rich triangle types, fill
 * _texCoords with three entries per triangle and adjust RegenMode.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Mesh entity.
    /// </summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
    {
        #region Draw and Compile

        // Draws object entities.
        protected virtual void DrawEntity(RenderContextBase context, object myParams)
        {
            // Picks the context call that matches the triangle layout in _triangles. Only the two
            // Rich natures pass _texCoords, so they are the only ones drawn with texture
            // coordinates. A nature with no case here records nothing.
            switch (_meshNature)
            {
                case natureType.Plain:
                    context.DrawPlainTriangles(_triangles, opa, _normals);
                    break;
                case natureType.Smooth:
                    context.DrawSmoothTriangles(_triangles, opa, _normals);
                    break;
                case natureType.ColorPlain:
                    context.DrawColorPlainTriangles(_triangles, opa, _normals);
                    break;
                case natureType.ColorSmooth:
                    context.DrawColorSmoothTriangles(_triangles, opa, _normals);
                    break;
                case natureType.MulticolorPlain:
                    context.DrawMulticolorPlainTriangles(_triangles, opa, _normals);
                    break;
                case natureType.MulticolorSmooth:
                    context.DrawMulticolorSmoothTriangles(_triangles, opa, _normals);
                    break;
                case natureType.RichPlain:
                    context.DrawRichPlainTriangles(_triangles, opa, _normals, _texCoords);
                    break;
                case natureType.RichSmooth:
                    context.DrawRichSmoothTriangles(_triangles, opa, _normals, _texCoords);
                    break;
            }
        }

        /// <summary>
        /// Records a RichSmoothTriangles draw into drawData. The four floats are packed into an
        /// array and passed as the callback's state, so the callback reads them from its argument
        /// rather than from captured locals; the array order fixes which value becomes first
        /// through fourth.
        /// </summary>
        internal void CompileRichSmoothTriangles(CompileParams data, float value1, float value2, float value3, float value4)
        {
            data.RenderContext.Compile(drawData, (context, state) =>
            {
                float[] values = (float[])state;
                float first = values[0];
                float second = values[1];
                float third = values[2];
                float fourth = values[3];
                context.DrawRichSmoothTriangles(_triangles, opa, first, second, third, fourth);
            }, new float[] { value1, value2, value3, value4 });
        }

        /// <summary>
        /// Passes the length straight to the render context together with opa; of the DrawParams,
        /// only its RenderContext is used.
        /// </summary>
        internal void DrawSurfaceNormals(DrawParams data, double length)
        {
            data.RenderContext.DrawSurfaceNormals(opa, length);
        }

        /// <summary>
        /// A None edge style or a null _edges clears _edges and disposes drawEdgesData, so
        /// DrawEdges later finds the data invalid and draws nothing. Otherwise ampFactor picks the
        /// callback: exactly 0.0 records plain index lines, and any other value records displaced
        /// lines with ampFactor carried in EdgeCallData.Tolerance.
        /// </summary>
        protected internal void CompileEdges(double ampFactor, CompileParams data)
        {
            if (_edgeStyle == edgeStyleType.None || _edges == null)
            {
                _edges = null;
                drawEdgesData.Dispose();
            }
            else
            {
                if (ampFactor == 0.0)
                {
                    var mesh = this;
                    data.RenderContext.Compile(drawEdgesData, mesh.DrawEdgeLines, new EdgeCallData { Tolerance = ampFactor, Edges2 = _edges });
                }
                else
                {
                    data.RenderContext.Compile(drawEdgesData, DrawDisplacedEdges, new EdgeCallData { Tolerance = ampFactor, Edges2 = _edges });
                }
            }
        }

        /// <summary>
        /// Callback for the non-zero ampFactor case. It skips the call when the edge array is
        /// empty, and it passes Tolerance (the ampFactor given to CompileEdges) as the displacement
        /// amount.
        /// </summary>
        private void DrawDisplacedEdges(RenderContextBase context, object state)
        {
            var callData = (EdgeCallData)state;
            if (callData.Edges2.Length != 0)
            {
                context.DrawIndexLinesWithDisplacement(callData.Edges2, opa, callData.Tolerance, false);
            }
        }

        /// <summary>
        /// Callback for the ampFactor of 0.0 case; it draws the stored edge indices against opa
        /// with no displacement and no empty check.
        /// </summary>
        private void DrawEdgeLines(RenderContextBase context, object state)
        {
            context.DrawIndexLines(((EdgeCallData)state).Edges2, opa);
        }

        /// <summary>
        /// True only when all four conditions hold: the entity is selected, it is not drawn forced
        /// gray, its parent is not the selected item, and the selection filter includes Face. Every
        /// face-aware draw path uses it to choose DrawSelectionHighlight.
        /// </summary>
        internal static bool IsFaceSelectionActive(DrawParams data, selectionFilterType selectionMode)
        {
            return !data.ForceGray && !data.ParentSelected && data.Selected && selectionMode.IsSet(selectionFilterType.Face);
        }

        /// <summary>
        /// Fills drawSelectedData, which Draw, DrawByNature and DrawSelectedOrPlain replay for
        /// natures other than Plain and Smooth.
        /// </summary>
        protected virtual void CompileSelected(CompileParams data)
        {
            data.RenderContext.Compile(drawSelectedData, DrawSelectedTriangles);
        }

        /// <summary>
        /// Colour and Rich plain natures are drawn with the no-colours plain call, and every other
        /// nature goes through the smooth call. The result is geometry without per-vertex colours
        /// or texture coordinates.
        /// </summary>
        private void DrawSelectedTriangles(RenderContextBase context, object state)
        {
            switch (_meshNature)
            {
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.RichPlain:
                    context.DrawPlainTrianglesNoColors(_triangles, opa, _normals);
                    break;
                default:
                    context.DrawSmoothTriangles(_triangles, opa, _normals);
                    break;
            }
        }

        /// <summary>
        /// Three paths. With face selection active, the selected faces are highlighted. Dynamic
        /// pick-by-visibility, when simplified or in HiddenLines display mode, replays drawData for
        /// Plain and Smooth and drawSelectedData for the other natures. Every other case replays
        /// drawData.
        /// </summary>
        protected internal override void Draw(DrawParams data)
        {
            if (IsFaceSelectionActive(data, SelectionMode))
            {
                DrawSelectionHighlight(data, this, Faces, GetSelectionSubItems(), DrawSelectedOrPlain);
            }
            else if ((data.Simplify && data.ActionMode == actionType.SelectVisibleByPickDynamic)
                || (data.ActionMode == actionType.SelectVisibleByPickDynamic && data.Viewport.DisplayMode == displayType.HiddenLines))
            {
                var natureType = _meshNature;

                switch (natureType)
                {
                    case natureType.Plain:
                    case natureType.Smooth:
                        data.RenderContext.Draw(drawData);
                        break;
                    default:
                        data.RenderContext.Draw(drawSelectedData);
                        break;
                }
            }
            else
            {
                data.RenderContext.Draw(drawData);
            }
        }

        /// <summary>
        /// Partner of ApplyColorMaterial: for the four colour natures it switches colour material
        /// off again, and for other natures it changes nothing.
        /// </summary>
        private void ResetColorMaterial(DrawParams data)
        {
            var natureType = _meshNature;

            switch (natureType)
            {
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.ColorSmooth:
                case natureType.MulticolorSmooth:
                    data.RenderContext.ColorMaterialMode = colorMaterialType.off;
                    break;
            }
        }

        /// <summary>
        /// For the Color and Multicolor natures it turns colour material on for specular and
        /// diffuse, so per-vertex colours feed the material. Callers pair it with
        /// ResetColorMaterial after drawing.
        /// </summary>
        private void ApplyColorMaterial(DrawParams data)
        {
            var natureType = _meshNature;

            switch (natureType)
            {
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.ColorSmooth:
                case natureType.MulticolorSmooth:
                    data.RenderContext.ColorMaterialMode = colorMaterialType.specularAndDiffuse;
                    break;
            }
        }

        /// <summary>
        /// Under Direct3D, drawData is replayed for every nature. Otherwise only Plain and Smooth
        /// use drawData, and all other natures, the Rich ones included, use drawSelectedData.
        /// </summary>
        private void DrawByNature(DrawParams data)
        {
            if (data.direct3D) data.RenderContext.Draw(drawData);
            else
            {
                var natureType = _meshNature;

                switch (natureType)
                {
                    case natureType.Plain:
                    case natureType.Smooth:
                        data.RenderContext.Draw(drawData);
                        break;
                    default:
                        data.RenderContext.Draw(drawSelectedData);
                        break;
                }
            }
        }

        /// <summary>Applies attributes to the current context</summary>
        protected internal override void SetShader(DrawParams data)
        {
            // Nothing is done when the context has no shaders.
            if (data.RenderContext.Shaders == null) return;

            bool applied = false;
            // sp refers to data.ShaderParams, so the changes below are seen by base.SetShader and
            // have to be undone afterwards.
            var sp = data.ShaderParams;

            bool texture2D = false;
            bool withNormals = sp.withNormals;

            // Colour natures that are neither forced gray nor selected turn off 2D texturing, use
            // vertex multicolour and force normals on. The current Texture2D and withNormals are
            // saved first for restoring.
            if (!data.ForceGray && !data.Selected)
            {
                switch (_meshNature)
                {
                    case natureType.ColorPlain:
                    case natureType.MulticolorPlain:
                    case natureType.ColorSmooth:
                    case natureType.MulticolorSmooth:
                        {
                            texture2D = sp.Texture2D;
                            withNormals = sp.withNormals;
                            sp.Texture2D = false;
                            sp.MulticolorMode = multiColorType.vertex;
                            sp.withNormals = true;

                            applied = true;
                        }
                        break;
                }
            }


            // Selected is saved before being overridden. The colour branch needs !data.Selected,
            // so at most one of the two branches runs and texture2D is captured only once.
            var orig = sp.Selected;
            if (data.Selected)
            {
                texture2D = sp.Texture2D;
                sp.Texture2D = false;
                sp.Selected = true;

                applied = true;
            }

            // The base implementation applies the shader with the temporarily modified parameters.
            base.SetShader(data);

            // Puts the saved Texture2D, Selected and withNormals back, sets MulticolorMode to off,
            // and reapplies the block-reference transform from the shader parameters.
            if (applied)
            {
                sp.MulticolorMode = multiColorType.off;
                sp.Texture2D = texture2D;
                sp.Selected = orig;
                sp.withNormals = withNormals;
                data.RenderContext.SetBlockRefTransform(data.ShaderParams.BlockRefTansformMatrix);
            }
        }

        protected internal override void Render(RenderParams data)
        {
            // ApplyColorMaterial and ResetColorMaterial bracket the whole draw, so colour material
            // is on only while this mesh is drawn.
            ApplyColorMaterial(data);

            if (IsFaceSelectionActive(data, SelectionMode))
            {
                DrawSelectionHighlight(data, this, Faces, GetSelectionSubItems(), DrawSelectedOrPlain);
            }
            else
            {
                data.RenderContext.Draw(drawData);
            }

            // For multicoloured meshes that are not selected, the diffuse colour is reset after
            // drawing.
            if (IsMulticolored() && !Selected) data.RenderContext.ResetColorDiffuse();

            ResetColorMaterial(data);
        }

        protected internal override void DrawHiddenLinesMaterial(RenderParams data)
        {
            // Multicoloured meshes use this class's hidden-lines drawing, and all others fall back
            // to the base material path.
            if (IsMulticolored()) DrawHiddenLines(data);
            else base.DrawHiddenLinesMaterial(data);
        }

        protected internal override void DrawHiddenLines(DrawParams data)
        {
            var isMulticolored = IsMulticolored();

            // Shaders are set only for multicoloured, unselected meshes whose hidden-lines colour
            // method is not use3dMaterial; the same flag later decides whether the diffuse colour
            // is reset.
            bool useShaders = isMulticolored && !data.Selected && data.Viewport.uoe.HiddenLines2.ColorMethod != backfaceColorMethodType.use3dMaterial;
            if (useShaders) SetShader(data);

            if (IsFaceSelectionActive(data, SelectionMode))
            {
                DrawSelectionHighlight(data, this, Faces, GetSelectionSubItems(), DrawSelectedOrPlain);
                return;
            }
            else
            {
                // For multicoloured meshes the colour source depends on the settings. Selection or
                // use3dMaterial draws by nature. A paintedAsBack backface colour method uses
                // diffuse colour material for this one draw. Every other case applies and then
                // resets colour material.
                if (isMulticolored) //Use CC shader when type is HiddenLines
                {
                    if (data.Selected || data.Viewport.uoe.HiddenLines2.ColorMethod == backfaceColorMethodType.use3dMaterial)
                    {
                        DrawByNature(data);
                    }
                    else if (data.Viewport.uoe.Backface.ColorMethod == backfaceColorMethodType.paintedAsBack)
                    {
                        data.RenderContext.ColorMaterialMode = colorMaterialType.diffuse;
                        data.RenderContext.Draw(drawData);
                        data.RenderContext.ColorMaterialMode = colorMaterialType.off;
                    }
                    else
                    {
                        ApplyColorMaterial(data);
                        data.RenderContext.Draw(drawData);
                        ResetColorMaterial(data);
                    }
                }
                else
                {
                    data.RenderContext.Draw(drawData);
                }
            }

            if (useShaders) data.RenderContext.ResetColorDiffuse();
        }

        protected internal override void DrawFlat(DrawParams data)
        {
            // Same branching as DrawHiddenLines without the hidden-lines colour-method check. Note
            // that it tests the entity's Selected property, not data.Selected.
            var isMulticolored = IsMulticolored();
            var useShaders = isMulticolored && !Selected;
            if (useShaders) SetShader(data);

            if (IsFaceSelectionActive(data, SelectionMode))
            {
                DrawSelectionHighlight(data, this, Faces, GetSelectionSubItems(), DrawSelectedOrPlain);
                return;
            }
            else
            {
                if (isMulticolored)
                {
                    if (data.Viewport.uoe.Backface.ColorMethod == backfaceColorMethodType.paintedAsBack)
                    {
                        data.RenderContext.ColorMaterialMode = colorMaterialType.diffuse;
                        data.RenderContext.Draw(drawData);
                        data.RenderContext.ColorMaterialMode = colorMaterialType.off;
                    }
                    else
                    {
                        ApplyColorMaterial(data);
                        data.RenderContext.Draw(drawData);
                        ResetColorMaterial(data);
                    }
                }
                else
                {
                    data.RenderContext.Draw(drawData);
                }
            }

            if (useShaders) data.RenderContext.ResetColorDiffuse();

        }

        protected internal override void DrawSelected(DrawParams data)
        {
            // With face selection active, the faces are highlighted. Otherwise the mesh is drawn
            // through DrawSelectedOrPlain.
            if (IsFaceSelectionActive(data, SelectionMode))
                DrawSelectionHighlight(data, this, Faces, GetSelectionSubItems(), DrawSelectedOrPlain);
            else
                DrawSelectedOrPlain(data);
        }

        /// <summary>
        /// First draws the whole item through drawCallback: for a Temporary selection under the
        /// default blend state, and otherwise with the entity's selection colour. The
        /// selection-info record is then found and each flagged sub-item's face is drawn in the
        /// selection colour with depth testing disabled on pass one. Sub-item i is matched to
        /// faces[i], so both lists must share the same order. Blend, shader, depth-stencil and
        /// lighting state are each restored in reverse order of saving.
        /// </summary>
        internal static void DrawSelectionHighlight(DrawParams data, ISelectableItem item, EyeshotDisposableCollection<Mesh.FaceElement> faces, List<Environment.SelectionInfoSubItems> subItems, DrawCallback drawCallback)
        {
            if (data.SelectionStatus == selectionStatusType.Temporary)
            {
                data.RenderContext.PushBlendState();
                data.RenderContext.SetState(blendStateType.Default);
                drawCallback(data);
                data.RenderContext.PopBlendState();
            }
            else
            {
                data.RenderContext.PushShader();
                SetEntityColorForSelection(data);
                drawCallback(data);
                data.RenderContext.PopShader();
            }

            // When the only parent is a BlockInstance, the sub-item list comes from that
            // instance's fop() result; otherwise the subItems argument is used.
            Environment.SelectionInfoSubItems selectionInfoSubItems = Environment.SelectionInfoItemBase.FindInstance<Environment.SelectionInfoSubItems>(data.Parents, item, null, (data.Parents.Count == 1 && data.Parents.Peek() is BlockInstance ? ((BlockInstance)data.Parents.Peek()).fop() : subItems));

            if (selectionInfoSubItems != null)
            {
                data.RenderContext.PushDepthStencilState();

                // The state is set only if it differs, which avoids a redundant state change.
                if (data.RenderContext.CurrentDepthStencilState != depthStencilStateType.NoDepthTestOnPass1) data.RenderContext.SetState(depthStencilStateType.NoDepthTestOnPass1);

                // Lighting is saved here and restored after the face loop, since the selection
                // colour setup may change it.
                bool backupLightingState = data.RenderContext.LightingEnabled();

                data.RenderContext.PushShader();
                SetSelectionColorForSelection(data);
                for (int i = 0; i < selectionInfoSubItems.SubItems.Length; ++i)
                {
                    if (selectionInfoSubItems.SubItems[i].IsFlagSet(data.SelectionStatus))
                        data.RenderContext.Draw(faces[i].GraphicsData);
                }
                data.RenderContext.PopShader();

                data.RenderContext.SetLighting(backupLightingState);
                data.RenderContext.PopDepthStencilState();
            }
        }

        /// <summary>
        /// Records DrawFace into the face's own graphics data, passing the face's triangle index
        /// list as state; DrawSelectionHighlight later replays this data.
        /// </summary>
        public void CompileSelectedFace(RenderContextBase renderContext, FaceElement faceData)
        {
            renderContext.Compile(faceData.GraphicsData, DrawFace, faceData.Triangles);
        }

        /// <summary>
        /// Expands the listed triangles into a flat vertex array with matching normals, three
        /// entries per triangle, and draws them without colours. An empty list draws nothing. For
        /// example, triangles {4, 9} fill verts[0..2] from triangle 4 and verts[3..5] from triangle
        /// 9.
        /// </summary>
        public void DrawFace(RenderContextBase renderContext, object data)
        {
            List<int> triangles = (List<int>)data;

            if (triangles.Count == 0)
                return;

            var verts = new Point3D[triangles.Count * 3];
            var normals = new Vector3D[verts.Length];

            int c;

            // Only the first triangle's type is checked, and the choice applies to the whole mesh.
            // When it supports normals, each vertex takes the normal referenced by N1, N2 or N3;
            // otherwise Normals is indexed by triangle, so all three vertices share the face
            // normal.
            if (Triangles[0] is ITriangleSupportsNormals)
            {
                int j = 0;
                for (int i = 0; i < triangles.Count; ++i)
                {
                    IndexTriangle it = _triangles[triangles[i]];
                    verts[j] = Vertices[it.V1];
                    verts[j + 1] = Vertices[it.V2];
                    verts[j + 2] = Vertices[it.V3];
                    ITriangleSupportsNormals normalTriangle = (ITriangleSupportsNormals)it;
                    normals[j++] = Normals[normalTriangle.N1];
                    normals[j++] = Normals[normalTriangle.N2];
                    normals[j++] = Normals[normalTriangle.N3];
                }
            }
            else
            {
                c = 0;
                for (int i = 0; i < triangles.Count; ++i)
                {
                    IndexTriangle it = _triangles[triangles[i]];

                    int triIdx = triangles[i];


                    verts[c] = Vertices[it.V1];
                    verts[c + 1] = Vertices[it.V2];
                    verts[c + 2] = Vertices[it.V3];
                    normals[c++] = Normals[triIdx];
                    normals[c++] = Normals[triIdx];
                    normals[c++] = Normals[triIdx];
                }
            }

            renderContext.DrawTriangles(verts, normals, null);
        }

        /// <summary>
        /// Under Direct3D it defers to DrawByNature. Otherwise multicoloured meshes replay
        /// drawSelectedData and all others replay drawData; the Rich natures count as not
        /// multicoloured here.
        /// </summary>
        private void DrawSelectedOrPlain(DrawParams data)
        {
            if (data.direct3D) DrawByNature(data);
            else
            {
                if (IsMulticolored()) data.RenderContext.Draw(drawSelectedData);
                else data.RenderContext.Draw(drawData);
            }
        }

        /// <summary>
        /// True for any nature other than Plain, Smooth, RichPlain and RichSmooth, which in this
        /// file means ColorPlain, ColorSmooth, MulticolorPlain and MulticolorSmooth.
        /// </summary>
        private bool IsMulticolored()
        {
            return _meshNature != natureType.Plain && _meshNature != natureType.Smooth && _meshNature != natureType.RichPlain && _meshNature != natureType.RichSmooth;
        }

        protected internal override void DrawWireframe(DrawParams data)
        {

        }

        protected internal override void DrawIsocurves(DrawParams data)
        {
            // The wireframe selection colour is applied, the check is false in every case, and the
            // mesh is then drawn by nature.
            if (ApplyWireframeSelectionColor(data, SelectionMode))
            {
                return;
            }

            DrawByNature(data);
        }

        protected internal override void DrawForShadow(RenderParams data)
        {
            DrawByNature(data);
        }

        protected internal override void DrawNormals(DrawParams data)
        {
            // Uses the length from GetNormalLength; DrawNormalsWithLength is the variant that
            // takes a length from the caller.
            double length = GetNormalLength();
            DrawNormalsByNature(data, length);
        }

        internal void DrawNormalsWithLength(DrawParams data, double length)
        {
            DrawNormalsByNature(data, length);
        }

        /// <summary>
        /// Plain natures draw one normal per triangle. Smooth natures draw per-vertex normals, and
        /// only that branch returns when _triangles is null.
        /// </summary>
        private void DrawNormalsByNature(DrawParams data, double length)
        {
            var natureType = _meshNature;

            switch (natureType)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.RichPlain:
                    data.RenderContext.DrawNormals(opa, _triangles, _normals, length);
                    break;
                default:
                    if (_triangles == null) return;
                    data.RenderContext.DrawNormalsPerVertex(opa, _triangles, _normals, length);
                    break;
            }
        }

        #endregion Draw and Compile

        #region Selection

        /// <summary>
        /// Sets the wireframe colour to InsideColor when the entity is selected, not forced gray,
        /// and the filter excludes Entity. It returns false in every case, so callers always
        /// continue drawing.
        /// </summary>
        internal static bool ApplyWireframeSelectionColor(DrawParams data, selectionFilterType selectionMode)
        {
            if (!data.ForceGray && data.Selected && !selectionMode.IsSet(selectionFilterType.Entity))
            {
                data.RenderContext.SetColorWireframe(data.InsideColor);
            }

            return false;
        }

        /// <summary>
        /// Each triangle is drawn in its own false colour, and the map is updated with the triangle
        /// index i. FalseColorIndex advances once per triangle, so a mesh of n triangles uses n
        /// consecutive indices. A fixed Z-axis normal is passed for every triangle.
        /// </summary>
        protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams data)
        {

            for (int i = 0; i < Triangles.Length; i++)
            {
                var triangle = Triangles[i];
                data.Viewport.uoe.SetColorDrawForSelectionAndUpdateIdItemsMap<Environment.SelectedFace>(data, this, i);

                data.RenderContext.DrawTriangles(new Point3D[] { Vertices[triangle.V1], Vertices[triangle.V2], Vertices[triangle.V3] }, Vector3D.AxisZ);

                ++data.FalseColorIndex;
            }
        }

        protected internal override void DrawForSelection(GfxDrawForSelectionParams data)
        {
            DrawByNature(data);
        }

        /// <summary>
        /// Selected meshes not in face-selection mode get thicker silhouettes. For example, a
        /// thickness of 2 with a scale factor of 1.5 becomes 3 before being passed to oqm.
        /// </summary>
        protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams data)
        {
            float silhoThickness = data.SilhoThickness;
            if (data.Selected && !SelectionMode.IsSet(selectionFilterType.Face))
                silhoThickness *= data.SelectionLineWeightScaleFactor;

            oqm(data, silhoThickness);
        }

        /// <summary>
        /// Same scaling rule as for silhouettes, applied to the edge thickness.
        /// </summary>
        protected internal override void SetLineWeightForEdges(DrawEdgesParams data)
        {
            float thickness = data.Thickness;
            if (data.Selected && !SelectionMode.IsSet(selectionFilterType.Face))
                thickness *= data.SelectionLineWeightScaleFactor;

            oqm(data, thickness);
        }

        /// <summary>
        /// Edges are drawn only when the edge style is not None, the mesh is not LightWeight, and
        /// drawEdgesData still holds compiled data, which CompileEdges disposes when there are no
        /// edges.
        /// </summary>
        protected internal override void DrawEdges(DrawParams data)
        {
            if (_edgeStyle != edgeStyleType.None)
            {
                if (!LightWeight)
                {
                    if (drawEdgesData.IsValid())
                    {
                        if (ApplyWireframeSelectionColor(data, SelectionMode))
                        {
                            return;
                        }

                        data.RenderContext.Draw(drawEdgesData);
                    }
                }
            }
        }

        protected internal override void DrawForSelectionWireframe(GfxDrawForSelectionParams data)
        {
            // Selection by isocurves uses the base implementation; otherwise the compiled edges
            // are drawn for selection.
            if (data.Isocurves)
                base.DrawForSelectionWireframe(data);
            else
                DrawEdges(data);
        }

        /// <summary>
        /// LightWeight meshes skip silhouettes. A null oph triggers RefreshEdgeCache(false) before
        /// HiddenLinesView.rov is called.
        /// </summary>
        protected internal override void DrawSilhouettes(DrawSilhouettesParams data)
        {
            if (LightWeight)
            {
                return;
            }

            if (oph == null) RefreshEdgeCache(false);

            if (ApplyWireframeSelectionColor(data, SelectionMode))
            {
                return;
            }

            HiddenLinesView.rov(this, data);
        }

        #endregion

        #region Texturing

        // useful to create RichTriangles from an imported mesh
        public void ApplyMaterial(string matName, textureMappingType mappingMode, double scaleX, double scaleY)
        {
            // UpdateBoundingBox runs before opc and opd are read and passed as the mapping box.
            UpdateBoundingBox(null);
            ApplyMaterial(matName, mappingMode, scaleX, scaleY, opc, opd);
        }

        /// <summary>
        /// Applies a material to the Mesh.
        /// </summary>
        public void ApplyMaterial(string matName, textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax)
        {
            // Setting ColorMethod to byEntity makes the entity's own material setting apply before
            // the texture coordinates are generated.
            MaterialName = matName;
            ColorMethod = colorMethodType.byEntity;

            ApplyTextureMapping(mappingMode, scaleX, scaleY, boxMin, boxMax);
        }

        // useful to create RichTriangles from an imported mesh
        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY)
        {
            // Same bounding-box refresh as ApplyMaterial, with opc and opd then passed as boxMin
            // and boxMax.
            UpdateBoundingBox(null);
            ApplyTextureMapping(mappingMode, scaleX, scaleY, opc, opd);
        }

        /// <summary>
        /// Applies a texture mapping to the Mesh.
        /// </summary>
        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax)
        {
            // No transformation is wanted here, so an Identity transformation is supplied.
            ApplyTextureMapping(mappingMode, scaleX, scaleY, boxMin, boxMax, new Identity());
        }

        /// <summary>
        /// Applies a texture mapping to the Mesh.
        /// </summary>
        public void ApplyTextureMapping(TextureMappingData mapping)
        {
            // A null Transformation in the mapping data is replaced with Identity.
            ApplyTextureMapping(mapping.MappingMode, mapping.ScaleX, mapping.ScaleY, mapping.Min, mapping.Max, mapping.Transformation ?? new Identity());
        }

        // useful to create RichTriangles from an imported mesh
        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax, Transformation transformation)
        {
            // Plain-type natures are rebuilt as RichTriangle and smooth-type natures as
            // RichSmoothTriangle, keeping the vertex and normal indices. The smooth conversion
            // casts each triangle to SmoothTriangle. Meshes already Rich keep their triangles, and
            // only the coordinates are recomputed.
            int triCount = _triangles.Length;
            switch (_meshNature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                    {
                        var tmp = new RichTriangle[triCount];

                        for (int i = 0; i < triCount; i++)
                        {
                            var tri = _triangles[i];
                            tmp[i] = new RichTriangle(tri.V1, tri.V2, tri.V3);
                        }

                        _triangles = tmp;
                        _meshNature = natureType.RichPlain;
                        break;
                    }

                case natureType.Smooth:
                case natureType.ColorSmooth:
                case natureType.MulticolorSmooth:
                    {
                        var tmp = new RichSmoothTriangle[triCount];

                        for (int i = 0; i < triCount; i++)
                        {
                            var tri = (SmoothTriangle)_triangles[i];
                            // The three trailing zeros are the initial texture indices; the
                            // mapping methods below overwrite them.
                            tmp[i] = new RichSmoothTriangle(tri.V1, tri.V2, tri.V3, tri.N1, tri.N2, tri.N3, 0, 0, 0);
                        }

                        _triangles = tmp;
                        _meshNature = natureType.RichSmooth;
                        break;
                    }
            }

            // Normals are computed if missing, because the Plate and Cubic mappings read _normals.
            if (_normals == null) UpdateNormals();

            // One texture coordinate per triangle corner; for 10 triangles, triangle i uses
            // entries 3i, 3i+1 and 3i+2 of 30.
            _texCoords = new PointF[_triangles.Length * 3];

            Size3D boxSize = new Size3D(boxMin, boxMax);
            double maxSize = boxSize.Max;

            // Scales are inverted here. For example, scaleX 2 gives 0.5 and scaleY 0.25 gives 4,
            // and the mapping methods receive these reciprocals.
            float scale_x = 1f / (float)scaleX;
            float scale_y = 1f / (float)scaleY;

            // The centre is boxMin plus half the box size, and it is passed as the reference point
            // to the Plate and Cubic projections.
            Point3D center = boxMin + (Point3D)boxSize / 2.0;

            // A mapping mode with no case leaves _texCoords at its default values. Spherical uses
            // neither the box size nor the centre.
            switch (mappingMode)
            {
                case textureMappingType.Plate:
                    MapPlateTextureCoords((float)maxSize, scale_x, scale_y, center, transformation);
                    break;

                case textureMappingType.Cubic:
                    MapCubicTextureCoords((float)maxSize, scale_x, scale_y, center, transformation);
                    break;

                case textureMappingType.Cylindrical:
                    ComputeFaceTextureCoords((float)maxSize, scale_x, scale_y, center, transformation);
                    break;

                case textureMappingType.Spherical:
                    ComputeSmoothTextureCoords(scale_x, scale_y, transformation);
                    break;
            }

            // A pending RegenOnly becomes CompileOnly; other regen modes are left unchanged.
            if (RegenMode == regenType.RegenOnly) RegenMode = regenType.CompileOnly;
        }

        // useful to create RichTriangles from an imported mesh
        /// <summary>
        /// Removes the texture mapping from the mesh.
        /// </summary>
        public void RemoveTextureMapping()
        {
            // Does nothing when there are no texture coordinates. Otherwise it clears the mapping
            // data and coordinates, converts RichPlain back to IndexTriangle and Plain, and
            // RichSmooth back to SmoothTriangle and Smooth, keeping vertex and normal indices. It
            // then regenerates and sets CompileOnly.
            if (TextureCoords != null)
            {
                SetTextureMappingData(null);
                TextureCoords = null;

                int triCount = _triangles.Length;
                if (MeshNature == natureType.RichPlain)
                {
                    var tmp = new IndexTriangle[triCount];

                    for (int i = 0; i < triCount; i++)
                    {
                        var tri = _triangles[i];
                        tmp[i] = new IndexTriangle(tri.V1, tri.V2, tri.V3);
                    }

                    _triangles = tmp;
                    _meshNature = natureType.Plain;
                }
                else if (MeshNature == natureType.RichSmooth)
                {
                    var tmp = new SmoothTriangle[triCount];

                    for (int i = 0; i < triCount; i++)
                    {
                        var tri = (SmoothTriangle)_triangles[i];
                        tmp[i] = new SmoothTriangle(tri.V1, tri.V2, tri.V3, tri.N1, tri.N2, tri.N3);
                    }

                    _triangles = tmp;
                    _meshNature = natureType.Smooth;
                }

                // Regen runs after the triangle array has been replaced, so it works on the
                // non-Rich triangles.
                Regen(0);
                RegenMode = regenType.CompileOnly;
            }
        }

        // useful to create RichTriangles from an imported mesh
        /// <summary>
        /// Removes the material from the mesh.
        /// </summary>
        public void RemoveMaterial()
        {
            // The material name is cleared first; the texture removal that follows only converts
            // the triangles when coordinates exist.
            MaterialName = null;
            RemoveTextureMapping();
        }

        /// <summary>
        /// Fills _texCoords in triangle order by a radial projection of each transformed vertex and
        /// normal, and stores each index in the triangle's T1 to T3. RichSmooth uses each vertex's
        /// own normal through N1 to N3. RichPlain uses the triangle's normal _normals[i] for all
        /// three corners. The running index j advances three per triangle, matching the array size
        /// set by ApplyTextureMapping.
        /// </summary>
        private void MapPlateTextureCoords(float maxSize, float scaleX, float scaleY, Point3D center, Transformation transformation)
        {
            int j = 0;
            for (int i = 0; i < _triangles.Length; ++i)
            {
                if (_meshNature == natureType.RichSmooth)
                {
                    RichSmoothTriangle tempTriangle = (RichSmoothTriangle)_triangles[i];

                    Vector3D n1 = transformation * _normals[tempTriangle.N1];
                    Vector3D n2 = transformation * _normals[tempTriangle.N2];
                    Vector3D n3 = transformation * _normals[tempTriangle.N3];

                    Point3D v1 = transformation * opa[tempTriangle.V1];
                    Point3D v2 = transformation * opa[tempTriangle.V2];
                    Point3D v3 = transformation * opa[tempTriangle.V3];

                    ProjectTextureRadial(n1, v1, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T1 = j++;
                    ProjectTextureRadial(n2, v2, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T2 = j++;
                    ProjectTextureRadial(n3, v3, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T3 = j++;
                }
                else
                {
                    RichTriangle tempTriangle = (RichTriangle)_triangles[i];

                    Vector3D n = transformation * _normals[i];
                    Point3D v1 = transformation * opa[tempTriangle.V1];
                    Point3D v2 = transformation * opa[tempTriangle.V2];
                    Point3D v3 = transformation * opa[tempTriangle.V3];

                    ProjectTextureRadial(n, v1, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T1 = j++;
                    ProjectTextureRadial(n, v2, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T2 = j++;
                    ProjectTextureRadial(n, v3, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T3 = j++;
                }
            }
        }

        /// <summary>
        /// Same walk and index assignment as MapPlateTextureCoords, but each corner goes through
        /// the box projection, which takes the transformed normal, so triangles facing different
        /// ways can get coordinates from different box sides.
        /// </summary>
        private void MapCubicTextureCoords(float maxSize, float scaleX, float scaleY, Point3D center, Transformation transformation)
        {
            int j = 0;
            for (int i = 0; i < _triangles.Length; ++i)
            {
                if (_meshNature == natureType.RichSmooth)
                {
                    RichSmoothTriangle tempTriangle = (RichSmoothTriangle)_triangles[i];

                    Vector3D n1 = transformation * _normals[tempTriangle.N1];
                    Vector3D n2 = transformation * _normals[tempTriangle.N2];
                    Vector3D n3 = transformation * _normals[tempTriangle.N3];

                    Point3D v1 = transformation * opa[tempTriangle.V1];
                    Point3D v2 = transformation * opa[tempTriangle.V2];
                    Point3D v3 = transformation * opa[tempTriangle.V3];

                    ProjectTextureBox(n1, v1, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T1 = j++;
                    ProjectTextureBox(n2, v2, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T2 = j++;
                    ProjectTextureBox(n3, v3, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T3 = j++;
                }
                else
                {
                    RichTriangle tempTriangle = (RichTriangle)_triangles[i];

                    Vector3D n = transformation * _normals[i];

                    Point3D v1 = transformation * opa[tempTriangle.V1];
                    Point3D v2 = transformation * opa[tempTriangle.V2];
                    Point3D v3 = transformation * opa[tempTriangle.V3];

                    ProjectTextureBox(n, v1, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T1 = j++;
                    ProjectTextureBox(n, v2, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T2 = j++;
                    ProjectTextureBox(n, v3, maxSize, scaleX, scaleY, center, out _texCoords[j]);
                    tempTriangle.T3 = j++;
                }
            }
        }

        #endregion
    }
}
