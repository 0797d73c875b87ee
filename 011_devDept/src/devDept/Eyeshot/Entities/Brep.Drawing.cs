/*
 * Draws a Brep in shaded, wireframe, hidden-line and silhouette modes, records which faces, edges
 * and vertices are selected for each block instance, and turns the Brep into triangle meshes. Draw
 * picks one path: face-material drawing, selection drawing, plain buffer drawing, or drawing with
 * per-buffer override colors. The selection paths look up the selection entry for the current
 * parent chain and draw selected and unselected sub-items separately. The onlyEverUseEntityColor
 * field is set only while the hidden-line passes run, and it makes face drawing ignore per-face
 * materials. The tessellation methods and ConvertToMesh work on clones, merge the per-face meshes
 * into the first one and weld them.
 */
using System;
using System.Collections;
using System.Drawing;
using devDept.Serialization;
using devDept.Geometry;
using devDept.Graphics;
using System.Collections.Generic;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Meshing;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;
using Svg;
using System.Text;
using System.Reflection.Emit;
using System.Linq;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ISelectableSubItems, IFaceSelectable
    {
        #region DrawSelected
        /// <summary>
        /// Draws the Brep while it is selected. Sub-item highlighting runs only when the entity is
        /// not gray-forced, the selection is not on a parent reference, and SelectionMode is a
        /// sub-item mode. Otherwise every graphics buffer is drawn as it is. Outer faces and inner
        /// face arrays are handled separately because their selection is kept in two different
        /// collections.
        /// </summary>
        protected internal override void DrawSelected(DrawParams data)
        {

            if (data.ForceGray == false && data.ParentSelected == false && SelectionMode != selectionFilterType.Entity)
            {
                // Selection is stored per instance, so the lookup uses the parent block reference
                // chain. A null result means this instance has no face selection recorded.
                var sii = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(data.Parents, this, null, FacesSelectionInfo);
                // SubItems of this entry is indexed like inners, so entry i holds the per-face
                // flags for inners[i].
                var sia = SelectionInfoItemBase.FindInstance<SelectionInfoSubItemsArray>(data.Parents, this, null, InnerFacesSelectionInfo);

                // With no recorded selection, the temporary and halo passes draw nothing for these
                // faces, because only highlighted parts belong in those passes. The permanent pass
                // draws all of them in the entity color set for selection.
                if (sii != null)
                    DrawFacesForSelection(data, faceArray, sii.SubItems);
                else if (data.SelectionStatus != selectionStatusType.Temporary && !data.IsDrawingForHalo)
                {
                    SetEntityColorForSelection(data);

                    DrawFaces(data, faceArray);
                }

                if (sia != null)
                {
                    for (int i = 0; i < inners.Length; i++)
                        DrawFacesForSelection(data, inners[i], sia.SubItems[i]);
                }
                else if (data.SelectionStatus != selectionStatusType.Temporary && !data.IsDrawingForHalo)
                {
                    SetEntityColorForSelection(data);

                    for (int i = 0; i < inners.Length; i++)
                        DrawFaces(data, inners[i]);
                }
            }
            else
                DrawAllGraphics(data);
        }
        #endregion

        #region DrawFacesForSelection(DrawParams data, Face[] faceCache, SelectionInfo[] selectionInfo)
        /// <summary>
        /// Draws one face array with its selected faces highlighted. selectionInfo is read with the
        /// same index as faceCache, so it needs at least as many entries. The two state pushes in
        /// the temporary pass are matched by the pop at the end under the same condition, so both
        /// checks must stay identical.
        /// </summary>
        void DrawFacesForSelection(DrawParams data, Face[] faceCache, SelectionInfo[] selectionInfo)
        {
            // we push a BlendState to change the color mask for the stencil buffer (color will not be written)
            if (data.SelectionStatus == selectionStatusType.Temporary && !data.IsDrawingForHalo)
            {
                data.RenderContext.PushBlendState();
                data.RenderContext.SetState(blendStateType.ColorMaskOff, false);

                foreach (Face face in faceArray)
                    face.Draw(data, cachedScale);


                data.RenderContext.PopBlendState();

                // This depth-stencil state stays pushed until the end of the method, so the
                // highlighted faces below are drawn under it.
                data.RenderContext.PushDepthStencilState();
                // this is used to emphasize the selected items by compensating the depth buffer
                data.RenderContext.SetState(depthStencilStateType.DepthTestLessEqual, false);
            }

            // A face gets the selection color only when its flag matches the pass being drawn. For
            // example, in a Permanent pass a face flagged only Temporary is skipped here.
            SetSelectionColorForSelection(data);

            for (int i = 0; i < faceCache.Length; i++)
            {
                if (selectionInfo[i].IsFlagSet(data.SelectionStatus))
                    faceCache[i].Draw(data, cachedScale);
            }

            // In the permanent, non-halo pass the remaining faces are then drawn normally, so the
            // whole array appears with only the selected faces in the selection color.
            if (data.SelectionStatus != selectionStatusType.Temporary && !data.IsDrawingForHalo)
            {
                SetEntityColorForSelection(data);

                // The texture length is taken from the inside material while these faces draw, and
                // is set back to 0 afterwards.
                if (data.RenderContext.ShadersSupported && data.ShaderParams.Texture2D)
                    data.RenderContext.SetTextureLength(data.InsideMaterial.TextureLength);

                for (int i = 0; i < faceCache.Length; i++)
                {
                    if (selectionInfo[i].IsFlagSet(data.SelectionStatus))
                        continue;

                    // A face with its own material name or color keeps it, unless
                    // onlyEverUseEntityColor is set during hidden-line drawing.
                    if ((faceCache[i].MaterialName != null || faceCache[i].Color != null) && !onlyEverUseEntityColor)
                        faceCache[i].DrawWithMaterial(data, cachedScale);
                    else
                        faceCache[i].Draw(data, cachedScale);
                }

                if (data.ShaderParams != null && data.ShaderParams.Texture2D)
                    data.RenderContext.SetTextureLength(0);
            }

            if (data.SelectionStatus == selectionStatusType.Temporary && !data.IsDrawingForHalo)
            {
                data.RenderContext.PopDepthStencilState();
            }
        }
        #endregion

        #region static bool IsAnyItemSelected(SelectionInfo[] siArr)
        /// <summary>
        /// Returns true at the first entry carrying the Permanent or Temporary flag. An empty array
        /// returns false.
        /// </summary>
        internal static bool IsAnyItemSelected(SelectionInfo[] siArr)
        {
            foreach (var selectionInfo in siArr)
            {
                if (selectionInfo.IsFlagSet(selectionStatusType.Permanent) || selectionInfo.IsFlagSet(selectionStatusType.Temporary))
                    return true;
            }

            return false;
        }
        #endregion

        #region DrawWithFaceMaterial
        /// <summary>
        /// Draws the outer faces, then each inner array, through DrawFaces, so faces with their own
        /// material or color keep it. Gray-forced drawing bypasses the faces and draws the graphics
        /// buffers instead.
        /// </summary>
        protected internal void DrawWithFaceMaterial(DrawParams data)
        {
            if (data.ForceGray == false)
            {
                DrawFaces(data, faceArray);

                for (int i = 0; i < inners.Length; i++)
                {
                    DrawFaces(data, inners[i]);
                }
            }
            else
                DrawAllGraphics(data);
        }
        #endregion

        #region ResetSelectionMode

        /// <summary>Resets SelectionMode to Entity if no faces or edges are selected.</summary>
        public void ResetSelectionMode()
        {
            // Faces are checked through IsAnyFaceSelected, while edges and vertices are checked
            // through their per-instance collections. If any of them is still selected, the mode
            // is left unchanged.
            if (!IsAnyFaceSelected() && !SelectionInfoSubItems.IsAnySelected(EdgesSelectionInfo) && !SelectionInfoSubItems.IsAnySelected(VerticesSelectionInfo))
                SelectionMode = selectionFilterType.Entity;
        }
        #endregion

        #region SetEdgeSelection(int edgeIndex, bool status, Stack<BlockReference> parents = null)
        /// <summary>
        /// Selects the edge
        /// </summary>
        /// <param name="status">if true selects edgeIndex, if false unselects edgeIndex.</param>
        public void SetEdgeSelection(int edgeIndex, bool status, Stack<BlockReference> parents = null)
        {
            // Edges is passed together with EdgesSelectionInfo, so edgeIndex is read against the
            // edge array. The per-instance entry is chosen by parents.
            SelectionInfoSubItems.SetSubItemSelected(selectionFilterType.Edge, edgeIndex, status, this, Edges, EdgesSelectionInfo, parents);
        }
        #endregion

        #region GetEdgeSelection(int edgeIndex, Stack<BlockReference> parents = null)
        /// <summary>
        /// Gets the selection state of a given edge
        /// </summary>
        /// <param name="edgeIndex">Index of the edge</param>
        /// <param name="parents">If null assumes reference at root level in Blocks.Reference</param>
        /// <returns>True is the edge is selected</returns>
        public bool GetEdgeSelection(int edgeIndex, Stack<BlockReference> parents = null)
        {
            return SelectionInfoItemBase.IsSubItemSelected(this, Edges, EdgesSelectionInfo, edgeIndex, parents);
        }
        #endregion

        #region ClearEdgesSelection(Stack<BlockReference> parents)
        /// <summary>Clears selection of edges for the item found in parents.</summary>
        public void ClearEdgesSelection(Stack<BlockReference> parents)
        {
            // The new SelectionInfoSubItems serves only as a key to find the entry for this entity
            // under parents. A negative index means there is no entry, and nothing changes.
            int edgeIndex = SelectedItemBase.IndexOfItem(new SelectionInfoSubItems(parents, this), EdgesSelectionInfo);

            if (edgeIndex >= 0)
            {
                EdgesSelectionInfo.RemoveAt(edgeIndex);
                // The flattened-tree dirty flag is raised only when an entry was actually removed.
                isDirtyForFlattenTree = true;
            }
        }
        #endregion

        #region ClearEdgesSelectionForAllInstances()
        /// <summary>Clears selection of edges for all instances.</summary>
        public void ClearEdgesSelectionForAllInstances()
        {
            // The check runs before clearing, because afterwards nothing would be reported as
            // selected. Clearing a collection with nothing selected leaves the dirty flag
            // untouched.
            if (IsAnyEdgeSelected())
                isDirtyForFlattenTree = true;

            EdgesSelectionInfo.Clear();
        }
        #endregion

        #region SetVertexSelection(int vertexIndex, bool status, Stack<BlockReference> parents = null)
        /// <summary>Sets the selection state of the vertex at vertexIndex.</summary>
        public void SetVertexSelection(int vertexIndex, bool status, Stack<BlockReference> parents = null)
        {
            // Vertices is passed together with VerticesSelectionInfo, so vertexIndex is read
            // against the vertex array. The per-instance entry is chosen by parents.
            SelectionInfoSubItems.SetSubItemSelected(selectionFilterType.Vertex, vertexIndex, status, this, Vertices, VerticesSelectionInfo, parents);
        }
        #endregion

        #region GetVertexSelection(int vertexIndex, Stack<BlockReference> parents = null)
        /// <summary>
        /// Gets the selection state of a given Vertex
        /// </summary>
        /// <param name="vertexIndex">Index of the Vertex</param>
        /// <param name="parents">If null assumes reference at root level in Blocks.Reference</param>
        /// <returns>True is the Vertex is selected</returns>
        public bool GetVertexSelection(int vertexIndex, Stack<BlockReference> parents = null)
        {
            return SelectionInfoItemBase.IsSubItemSelected(this, Vertices, VerticesSelectionInfo, vertexIndex, parents);
        }
        #endregion

        #region ClearVerticesSelection(Stack<BlockReference> parents)
        /// <summary>Clears selection of vertices for the item found in parents.</summary>
        public void ClearVerticesSelection(Stack<BlockReference> parents)
        {
            // Same lookup as for edges. The temporary entry is only a key, and a negative index
            // leaves the collection unchanged.
            int vertexIndex = SelectedItemBase.IndexOfItem(new SelectionInfoSubItems(parents, this), VerticesSelectionInfo);

            if (vertexIndex >= 0)
            {
                VerticesSelectionInfo.RemoveAt(vertexIndex);
                isDirtyForFlattenTree = true;
            }
        }
        #endregion

        #region ClearVerticesSelectionForAllInstances()

        /// <summary>Clears selection of vertices for all instances.</summary>
        public void ClearVerticesSelectionForAllInstances()
        {
            // The check runs before clearing, so the dirty flag is raised only if a vertex was
            // selected.
            if (IsAnyVertexSelected())
                isDirtyForFlattenTree = true;

            VerticesSelectionInfo.Clear();
        }
        #endregion

        #region void ClearEdgesSelection(selectionStatusType status)
        /// <summary>
        /// Resets the given status flag in every edge selection entry of this entity. Only a
        /// Permanent reset returns SelectionMode from Edge to Entity; a Temporary reset leaves the
        /// mode alone.
        /// </summary>
        internal void ClearEdgesSelection(selectionStatusType status)
        {
            SelectionInfoSubItems.ResetSelection(status, this, EdgesSelectionInfo);

            if (status == selectionStatusType.Permanent && SelectionMode == selectionFilterType.Edge)
                SelectionMode = selectionFilterType.Entity;
        }
        #endregion

        #region void ClearVerticesSelection(selectionStatusType status)
        /// <summary>
        /// Same as the edge version. Only a Permanent reset moves SelectionMode from Vertex back to
        /// Entity.
        /// </summary>
        internal void ClearVerticesSelection(selectionStatusType status)
        {
            SelectionInfoSubItems.ResetSelection(status, this, VerticesSelectionInfo);

            if (status == selectionStatusType.Permanent && SelectionMode == selectionFilterType.Vertex)
                SelectionMode = selectionFilterType.Entity;
        }
        #endregion

        #region Obsolete
        /// <summary>To be deleted. Use SetEdgeSelection().</summary>
        [Obsolete("Use SetEdgeSelection()")]
        public void SelectEdge(int edgeIndex, bool selectionState, Stack<BlockReference> parents = null)
        {
            SelectionInfoSubItems.SetSubItemSelected(selectionFilterType.Edge, edgeIndex, selectionState, this, Edges, EdgesSelectionInfo, parents);
        }

        /// <summary>To be deleted. Use SetVertexSelection().</summary>
        [Obsolete("Use SetVertexSelection()")]
        public void SelectVertex(int vertexIndex, bool selectionState, Stack<BlockReference> parents = null)
        {
            SelectionInfoSubItems.SetSubItemSelected(selectionFilterType.Vertex, vertexIndex, selectionState, this, Vertices, VerticesSelectionInfo, parents);
        }
        #endregion

        #region Miscellaneous
        /// <summary>
        /// Picking draws every graphics buffer, with no per-face choice of color.
        /// </summary>
        protected internal override void DrawForSelection(GfxDrawForSelectionParams data)
        {
            DrawAllGraphics(data);
        }

        /// <summary>
        /// While the base hidden-line drawing runs, onlyEverUseEntityColor makes DrawFaces and
        /// DrawFacesForSelection ignore per-face materials and colors. It also makes Draw pick
        /// DrawAllGraphics over DrawColoredGraphics. The flag is cleared right after the base call.
        /// </summary>
        protected internal override void DrawHiddenLines(DrawParams data)
        {
            if (data.viewportInternal.parent.HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityColor)
            {
                onlyEverUseEntityColor = true;
                base.DrawHiddenLines(data);
                onlyEverUseEntityColor = false;
            }
            else
                base.DrawHiddenLines(data);
        }

        /// <summary>
        /// Same flag wrapping as DrawHiddenLines, applied to the fast hidden-line path.
        /// </summary>
        protected internal override void DrawHiddenLinesFast(DrawParams data)
        {
            if (data.viewportInternal.parent.HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityColor)
            {
                onlyEverUseEntityColor = true;
                base.DrawHiddenLinesFast(data);
                onlyEverUseEntityColor = false;
            }
            else
                base.DrawHiddenLinesFast(data);
        }

        /// <summary>
        /// Shadow drawing uses every graphics buffer and makes no color changes.
        /// </summary>
        protected internal override void DrawForShadow(RenderParams data)
        {
            DrawAllGraphics(data);
        }

        /// <summary>
        /// Draws each valid graphics buffer. A buffer paired with an override color is drawn in
        /// that color, and the wire color, front and back diffuse and front ambient in use before
        /// it are put back afterwards. For example, with buffers (A, null), (B, red), (C, null), A
        /// and C draw in the current colors and B draws in red.
        /// </summary>
        void DrawColoredGraphics(DrawParams data)
        {
            Color? previousWireColor = null;
            Color? previousFrontDiffuse = null;
            Color? previousBackDiffuse = null;
            Color? previousAmbient = null;
            // The saved values are overwritten for each overridden buffer, so every restore
            // returns to the state just before that buffer.
            foreach ((EntityGraphicsData graphicsData, Color? overrideColor) in graphicsBuffers)
            {
                if (!graphicsData.IsValid()) continue;
                if (overrideColor.HasValue)
                {
                    previousWireColor = data.RenderContext.CurrentWireColor;
                    previousFrontDiffuse = data.RenderContext.CurrentMaterial.Diffuse;
                    previousBackDiffuse = data.RenderContext.CurrentBackMaterial.Diffuse;
                    previousAmbient = data.RenderContext.CurrentMaterial.Ambient;
                    SetEntityColorForFace(data, overrideColor.Value);
                }
                data.RenderContext.Draw(graphicsData);
                if (overrideColor.HasValue)
                {
                    data.RenderContext.SetColorWireframe(previousWireColor.Value);
                    data.RenderContext.SetMaterialFrontDiffuse(previousFrontDiffuse.Value, false);
                    data.RenderContext.SetMaterialBackDiffuse(previousBackDiffuse.Value);
                    data.RenderContext.SetMaterialFrontAmbient(previousAmbient.Value, false);
                }
            }
        }
        void DrawAllGraphics(DrawParams data)
        {
            foreach ((EntityGraphicsData graphicsData, Color? overrideColor) in graphicsBuffers)
            {
                // Buffers that fail IsValid are skipped; the override colors are ignored here.
                if (!graphicsData.IsValid()) continue;
                data.RenderContext.Draw(graphicsData);
            }
        }

        /// <summary>
        /// The order decides the look. Faces with materials come first, then selection, then gray
        /// or entity-only color, and otherwise the colored buffers. So when anyFaceHasMaterial is
        /// set, DrawSelected is never reached from here.
        /// </summary>
        protected internal override void Draw(DrawParams data)
        {
            if (anyFaceHasMaterial)
                DrawWithFaceMaterial(data);
            else if (data.Selected)
                DrawSelected(data);
            else if (data.ForceGray || onlyEverUseEntityColor)
                DrawAllGraphics(data);
            else
                DrawColoredGraphics(data);
        }

        /// <summary>
        /// For each face, its own material or color wins unless onlyEverUseEntityColor is set.
        /// Otherwise the face draws in the current color. Both calls receive cachedScale.
        /// </summary>
        void DrawFaces(DrawParams data, Face[] facesCacheArray)
        {
            foreach (Face face in facesCacheArray)
            {
                if ((face.MaterialName != null || face.Color != null) && !onlyEverUseEntityColor)
                    face.DrawWithMaterial(data, cachedScale);
                else
                    face.Draw(data, cachedScale);
            }
        }

        #endregion

        #region DrawWireframe

        /// <summary>
        /// Draws edges of the Brep if showEdges is false in parent Viewport Wireframe mode.
        /// Passes the border edges to DrawEdges() for drawing and may be overridden to alter behavior.
        /// </summary>
        protected internal override void DrawWireframe(DrawParams data)
        {
            // Edges are drawn here only when the workspace wireframe ShowEdges is off.
            if (!((IWorkspaceInternal)data.viewportInternal.parent).Wireframe.ShowEdges)
            {
                RenderContextBase renderContext = data.RenderContext;
                // Keeps the RGB of the current wire color and forces alpha to 255, so edges are
                // opaque. The line width is LineWeight times LineWeightFactor, for example 2 * 1.5
                // = 3.
                renderContext.SetColorWireframe(Color.FromArgb(255, renderContext.CurrentWireColor));
                renderContext.SetLineSize(data.Attributes.LineWeight * data.LineWeightFactor);
                DrawEdges(data);
            }
        }
        #endregion

        #region DrawEdges(DrawParams data)
        /// <summary>
        /// Per-edge highlighting needs the entity itself selected, not through a parent, with no
        /// gray forcing and a sub-item SelectionMode. Otherwise the edge buffer graphicsData is
        /// drawn in a single call.
        /// </summary>
        protected internal override void DrawEdges(DrawParams data)
        {
            if (data.ForceGray == false && data.ParentSelected == false && data.Selected && SelectionMode != selectionFilterType.Entity)
                DrawSelectedEdges(data);
            else
                data.RenderContext.Draw(graphicsData);
        }

        void DrawSelectedEdges(DrawParams data)
        {
            // selectionColorSet starts unset, so the first edge applies its color and line size
            // whether it is selected or not; afterwards they change only where selected and
            // unselected edges alternate.
            bool? selectionColorSet = null;
            var sii = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(data.Parents, this, null, EdgesSelectionInfo);

            if (sii != null)
            {
                // The line width from before the loop is restored after it, because selected edges
                // widen it.
                float lineSize = data.RenderContext.CurrentLineWidth;

                // sii.SubItems is read with the same index as Edges, so it needs at least
                // Edges.Length entries.
                for (int i = 0; i < Edges.Length; i++)
                {
                    if (sii.SubItems[i].IsFlagSet(data.SelectionStatus))
                    {
                        if (selectionColorSet != true)
                        {
                            // For example, EdgeThickness 2 with SelectionLineWeightScaleFactor 1.5
                            // draws selected edges 3 wide and unselected ones 2 wide.
                            data.RenderContext.SetLineSize(data.EdgeThickness * data.SelectionLineWeightScaleFactor);
                            data.RenderContext.SetColorWireframe(data.InsideSelectionColor);
                            selectionColorSet = true;
                        }
                    }
                    else
                    {
                        // Temporary and halo passes draw only the selected edges.
                        if (data.SelectionStatus == selectionStatusType.Temporary || data.IsDrawingForHalo)
                            continue;

                        if (selectionColorSet != false)
                        {
                            data.RenderContext.SetColorWireframe(data.InsideColor);
                            data.RenderContext.SetLineSize(data.EdgeThickness);
                            selectionColorSet = false;
                        }
                    }

                    ((Entity)Edges[i].Curve).Draw(data);
                }

                data.RenderContext.SetLineSize(lineSize);
            }
            else
            {
                // With no recorded edge selection, the temporary and halo passes draw nothing. The
                // permanent pass draws every edge of edgeItems at EdgeThickness in the entity
                // color set for selection.
                if (data.SelectionStatus == selectionStatusType.Temporary || data.IsDrawingForHalo)
                    return;

                SetEntityColorForSelection(data);
                data.RenderContext.SetLineSize(data.EdgeThickness);

                foreach (Edge edge in edgeItems)
                    ((Entity)edge.Curve).Draw(data);
            }
        }
        #endregion

        #region DrawSelectedVertices

        /// <summary>
        /// Draws this instance's vertices as points. Nothing is drawn when no vertex selection
        /// entry exists for the parent chain.
        /// </summary>
        protected internal override void DrawSelectedVertices(DrawParams data)
        {
            List<Point3D> insideVertices = new List<Point3D>();
            List<Point3D> outsideVertices = new List<Point3D>();

            var sii = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(data.Parents, this, null, VerticesSelectionInfo);

            if (sii != null)
            {
                // When a selection status is given, only the vertices carrying that flag are
                // drawn, as highlighted points; with None every vertex is drawn, split into
                // selected and unselected.
                if (data.SelectionStatus != selectionStatusType.None)
                {
                    // When gray-forced or not selected, no highlighted vertices are collected in
                    // this case.
                    if (!data.ForceGray && data.Selected)
                    {
                        for (int i = 0; i < Vertices.Length; i++)
                        {
                            if (sii.SubItems[i].IsFlagSet(data.SelectionStatus))
                                insideVertices.Add(Vertices[i]);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        // Any flag at all, Permanent or Temporary, counts as selected here.
                        if (sii.SubItems[i].flags != selectionStatusType.None)
                            insideVertices.Add(Vertices[i]);
                        else
                            outsideVertices.Add(Vertices[i]);
                    }
                }

                // Selected points are drawn with blending off in InsideSelectionColor. The flag
                // then sets InsideColor before the unselected points, so the selection color does
                // not carry over to them. When no point was highlighted, the current wire color is
                // kept.
                bool pushedBlendState = false;
                if (insideVertices.Count > 0)
                {
                    pushedBlendState = true;
                    data.RenderContext.PushBlendState();
                    data.RenderContext.SetState(blendStateType.NoBlend, false);
                    data.RenderContext.SetColorWireframe(data.InsideSelectionColor, false);
                    data.RenderContext.DrawPoints(insideVertices.ToArray());
                    data.RenderContext.PopBlendState();
                }

                if (pushedBlendState)
                    data.RenderContext.SetColorWireframe(data.InsideColor, false);

                if (outsideVertices.Count > 0)
                    data.RenderContext.DrawPoints(outsideVertices.ToArray());
            }
        }
        #endregion

        #region GetSilhouetteData(PreProcessSilhouettesParams data)
        /// <summary>
        /// Builds hidden-line silhouette data from face candidates. For an orthographic view of a
        /// closed Brep, candidates are first collected with the infinitely-long-perpendicular-axis
        /// option. If that yields nothing, collection is repeated without the option. Returns null
        /// when neither attempt gives a result.
        /// </summary>
        internal override SilhoWireData GetSilhouetteData(PreProcessSilhouettesParams data)
        {
            bool considerInfinitelyLongPerpendicularAxis = data.Camera.ProjectionMode == projectionType.Orthographic && IsClosed;

            Vector3D viewDir = data.Camera.ViewNormal;

            // The view normal is cloned and moved into the entity's frame with the inverse of the
            // frustum transformation. Cloning keeps the camera vector and the shared
            // transformation unchanged.
            if (considerInfinitelyLongPerpendicularAxis && data.FrustumParams.Transformation != null)
            {
                viewDir = (Vector3D)viewDir.Clone();
                var back = (Transformation)data.FrustumParams.Transformation.Clone();
                back.Invert();
                viewDir.TransformBy(back);
            }

            MeshBuffer res = CollectFaceCandidates(data.KeepHiddenSegments, considerInfinitelyLongPerpendicularAxis, viewDir);

            // The retry happens only when the first call used the option, so a failed call without
            // the option is not repeated.
            if (res == null & considerInfinitelyLongPerpendicularAxis)
                res = CollectFaceCandidates(data.KeepHiddenSegments, false, viewDir);

            if (res != null)
                return HiddenLinesView.CreateSilhoWireData<Point3D>(this, data.Parents, res.Vertices, res.Polygons, res.Edges, IsClosed, 0);

            return null;
        }
        #endregion GetSilhouetteData

        #region GetMeshSilhouette(PreProcessSilhouettesParams data)
        /// <summary>
        /// Uses the triangles of the hidden-lines fast mesh and passes no free edges. When there is
        /// no fast mesh, it returns a HiddenLineWireData built with null rather than null itself.
        /// </summary>
        internal override SilhoWireData GetMeshSilhouette(PreProcessSilhouettesParams data)
        {
            FastMesh fastMesh = GetHiddenLinesFastMesh(true); devDept.Geometry.IndexLine[] freeEdges = null;

            if (fastMesh is object)
                return HiddenLinesView.CreateSilhoWireData(this, data.Parents, fastMesh.PointArray, fastMesh.TriangleArray, freeEdges, IsClosed, 0);

            return new HiddenLineWireData(this, null);
        }
        #endregion GetMeshSilhouette

        #region void SetLineWeightForSilhouettes(DrawSilhouettesParams data)
        /// <summary>
        /// For example, with SilhoThickness 2 and EdgeThickness 1, a non-standard mode gives weight
        /// 1. If the entity is selected with the Entity flag set and a factor of 2, the weight
        /// becomes 2.
        /// </summary>
        protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams data)
        {
            float weigth = data.SilhoThickness;

            if (SilhouettesDrawingMode is not silhouettesDrawingType.Standard)
                weigth = data.EdgeThickness;

            if (data.Selected && FlagsHelper.IsSet(SelectionMode, selectionFilterType.Entity))
                weigth *= data.SelectionLineWeightScaleFactor;

            SetLineWeight(data.RenderContext, weigth);
        }
        #endregion SetLineWeightForSilhouettes

        #region DrawSilhouettes(DrawSilhouettesParams data)
        protected internal override void DrawSilhouettes(DrawSilhouettesParams data)
        {
            // Nothing is drawn when the mesh helper skips wireframe for this selection mode, or
            // while a regeneration is still pending.
            if (Mesh.ShouldSkipWireframe(data, SelectionMode) || RegenMode != regenType.NotNeeded)
                return;

            // SkipBorderEdges lives in the shared data. It is saved and restored so that the
            // non-standard override does not carry over to the next entity drawn.
            var storeSkipBorderEdges = data.SkipBorderEdges;

            if (SilhouettesDrawingMode is not silhouettesDrawingType.Standard)
                data.SkipBorderEdges = true;

            HiddenLinesView.DrawSilhouetteEdges(this, data);
            data.SkipBorderEdges = storeSkipBorderEdges;
        }
        #endregion DrawSilhouettes


        /// <summary>
        /// Tessellates a clone into one welded triangle mesh, trimming each face mesh by its
        /// boundary curves. Returns false, with all out arrays null, when edge and face
        /// tessellation fails or any trim fails. Timing lines are appended to b.
        /// </summary>
        internal bool TryTessellateWithoutProgress(SizesOnCurve[] sizes, VolumeMesher volMesher, BackgroundWorker bw, DoWorkEventArgs e, string log, StringBuilder b, out Point3D[] vertices, out IndexTriangle[] triangles, out int[] subdomains)
        {
            Brep copySolid = (Brep)Clone();
            // Only the clone is rebuilt and tessellated, so this Brep stays unchanged.
            copySolid.Rebuild(0.0, false);

            vertices = null;
            triangles = null;
            subdomains = null;

            if (!copySolid.TessellateEdgesAndFaces(sizes, volMesher, null, null, log, b, out var faceMeshes))
                return false;

            var totMesh = new List<Mesh>();
            var subdomainList = new List<int>();

            // faceMeshes is read with one running index, outer faces first and then each inner
            // array in order. That matches the order in which the faces are visited here.
            var index = 0;
            foreach (var face in copySolid.Faces)
            {
                if (!AddFaceMesh(face, faceMeshes[index++], totMesh, subdomainList))
                    return false;
            }

            foreach (var faceArray in copySolid.Inners)
            {
                foreach (var face in faceArray)
                {
                    if (!AddFaceMesh(face, faceMeshes[index++], totMesh, subdomainList))
                        return false;
                }
            }

            var sw = new Stopwatch();
            sw.Start();

            // Welding the faces
            var mesh1 = totMesh[0];
            // totMesh[0] needs at least one face mesh. Each mesh gets its free edges computed
            // before merging, and null or vertex-less meshes after the first are skipped.
            mesh1.EdgeStyle = Mesh.edgeStyleType.Free;
            mesh1.ComputeEdges();
            for (int j = 1; j < totMesh.Count; j++)
            {
                var mesh2 = totMesh[j];
                if (mesh2 != null && mesh2.Vertices.Length > 0)
                {
                    mesh2.EdgeStyle = Mesh.edgeStyleType.Free;
                    mesh2.ComputeEdges();
                    mesh1.MergeWith(mesh2, false, false);
                }
            }

            sw.Stop();
            // ElapsedMilliseconds / 1000.0 gives seconds, for example 1250 ms is logged as 1.25s.
            b.AppendLine($"Mergin time:{sw.ElapsedMilliseconds / 1000.0}s");

            sw.Reset();
            sw.Start();
            var avgLen = GetMinimumEdgeLength(mesh1);
            sw.Stop();
            b.AppendLine($"Min edge legth time:{sw.ElapsedMilliseconds / 1000.0}s");

            sw.Reset();
            sw.Start();
            // The weld tolerance is a tenth of the shortest edge of the merged mesh, for example
            // 0.4 gives 0.04. Because every edge is at least 0.4 long, no edge has both ends
            // within the tolerance.
            mesh1.WeldFreeEdgesQuadratic(avgLen / 10.0);
            sw.Stop();
            b.AppendLine($"Weld time:{sw.ElapsedMilliseconds / 1000.0}s");

            // The returned arrays are those of the merged first mesh.
            vertices = mesh1.Vertices;
            triangles = mesh1.Triangles;
            // subdomains holds one entry per triangle, taken from each face's Subdomain in face
            // order. It counts the trimmed face-mesh triangles.
            subdomains = null;
            if (subdomainList.Count > 0)
                subdomains = subdomainList.ToArray();

            return true;
        }

        /// <summary>
        /// Same pipeline, but bw and e are passed to tessellation, face meshes are used untrimmed,
        /// and the merged mesh is welded with Weld instead of WeldFreeEdgesQuadratic. Once
        /// tessellation succeeds it returns true.
        /// </summary>
        internal bool TryTessellateWithProgress(SizesOnCurve[] sizes, VolumeMesher volMesher, BackgroundWorker bw, DoWorkEventArgs e, string log, StringBuilder b, out Point3D[] vertices, out IndexTriangle[] triangles, out int[] subdomains)
        {
            Brep copySolid = (Brep)Clone();
            copySolid.Rebuild(0.0, false);

            vertices = null;
            triangles = null;
            subdomains = null;

            if (!copySolid.TessellateEdgesAndFaces(sizes, volMesher, bw, e, log, b, out var faceMeshes))
                return false;

            var totMesh = new List<Mesh>();
            var subdomainList = new List<int>();

            var index = 0;
            foreach (var face in copySolid.Faces)
            {
                AppendFaceMesh(face, faceMeshes[index++], totMesh, subdomainList);
            }

            foreach (var faceArray in copySolid.Inners)
            {
                foreach (var face in faceArray)
                {
                    AppendFaceMesh(face, faceMeshes[index++], totMesh, subdomainList);
                }
            }

            var sw = new Stopwatch();
            sw.Start();

            // Welding the faces
            var mesh1 = totMesh[0];
            mesh1.EdgeStyle = Mesh.edgeStyleType.Free;
            mesh1.ComputeEdges();
            for (int j = 1; j < totMesh.Count; j++)
            {
                var mesh2 = totMesh[j];
                if (mesh2 != null && mesh2.Vertices.Length > 0)
                {
                    mesh2.EdgeStyle = Mesh.edgeStyleType.Free;
                    mesh2.ComputeEdges();
                    mesh1.MergeWith(mesh2, false, false);
                }
            }

            sw.Stop();
            b.AppendLine($"Mergin time:{sw.ElapsedMilliseconds / 1000.0}s");

            sw.Reset();
            sw.Start();
            var avgLen = GetMinimumEdgeLength(mesh1);
            sw.Stop();
            b.AppendLine($"Min edge legth time:{sw.ElapsedMilliseconds / 1000.0}s");

            sw.Reset();
            sw.Start();
            mesh1.Weld(avgLen / 10.0, false);
            sw.Stop();
            b.AppendLine($"Weld time:{sw.ElapsedMilliseconds / 1000.0}s");

            vertices = mesh1.Vertices;
            triangles = mesh1.Triangles;
            subdomains = null;
            if (subdomainList.Count > 0)
                subdomains = subdomainList.ToArray();

            return true;
        }

        /// <summary>
        /// Collects the curve of every oriented edge in every loop, through its CurveIndex into
        /// Edges, then trims the face mesh against the face's first parametric surface. The list
        /// capacity is only a starting size. When trimming yields null it returns false and leaves
        /// totMesh and subdomainList unchanged.
        /// </summary>
        bool AddFaceMesh(Brep.Face face, Mesh faceMesh, List<Mesh> totMesh, List<int> subdomainList)
        {
            var curvesToTrim = new List<ICurve>(face.Loops.Length);

            foreach (var loop in face.Loops)
            {
                foreach (var orientedEdge in loop.Segments)
                    curvesToTrim.Add(Edges[orientedEdge.CurveIndex].Curve);
            }

            var mesh = Surface.TrimMesh(face.Parametric[0], faceMesh, curvesToTrim, null);

            if (mesh == null)
                return false;

            totMesh.Add(mesh);

            // Adds one subdomain entry per trimmed triangle. For example, 40 triangles on a face
            // with Subdomain 3 add forty 3s, in the same order the meshes enter totMesh.
            var numTri = mesh.Triangles.Length;
            var zeros = new int[numTri];
            for (int k = 0; k < numTri; k++)
                zeros[k] = face.Subdomain;

            subdomainList.AddRange(zeros);
            return true;
        }

        /// <summary>
        /// Same bookkeeping as AddFaceMesh without trimming: the face mesh is added as given, with
        /// one Subdomain entry per triangle.
        /// </summary>
        static void AppendFaceMesh(Brep.Face face, Mesh faceMesh, List<Mesh> totMesh, List<int> subdomainList)
        {
            totMesh.Add(faceMesh);

            var numTri = faceMesh.Triangles.Length;
            var zeros = new int[numTri];
            for (int k = 0; k < numTri; k++)
                zeros[k] = face.Subdomain;

            subdomainList.AddRange(zeros);
        }

        /// <summary>
        /// Returns the shortest edge length in the mesh. Edges come without duplicates, listed
        /// under their first vertex, and distances are compared squared so only one square root is
        /// taken. A mesh with no edges returns the square root of double.MaxValue.
        /// </summary>
        static double GetMinimumEdgeLength(Mesh mesh)
        {
            Geometry.Utility.GetEdgesWithoutDuplicates(mesh.Triangles, mesh.Vertices.Length, out LinkedList<SharedEdge>[] triByVertex);

            var minEdgeLenSq = double.MaxValue;

            for (int j = 0; j < triByVertex.Length; j++)
            {
                foreach (var se in triByVertex[j])
                {
                    var edgeLenSq = Point3D.DistanceSquared(mesh.Vertices[j], mesh.Vertices[se.V2]);
                    if (edgeLenSq < minEdgeLenSq)
                    {
                        minEdgeLenSq = edgeLenSq;
                    }
                }
            }
            return Math.Sqrt(minEdgeLenSq);
        }

        /// <summary>Converts the Brep to a single mesh.</summary>
        /// <param name="deviation">Max distance of mesh from model. Set to 0 to return the mesh originally generated by the entity.</param>
        public Mesh ConvertToMesh(double deviation = 0, double angle = 0, Mesh.natureType nature = Mesh.natureType.Smooth, bool weld = true)
        {
            // Passes 0 for weldMaxGap, which makes the overload below use the tolerance derived
            // from the bounding box.
            return ConvertToMesh(deviation, angle, nature, weld, 0);
        }

        /// <param name="deviation">Max distance of mesh from model. Set to 0 to return the mesh originally generated by the entity.</param>
        /// <param name="angle">This change the shading of the mesh by adding average normals.</param>
        /// <param name="weldNow">Weld now or in further mergings of meshes</param>
        /// <param name="weldMaxGap">If 0 uses default tolerance</param>
        /// <param name="materials">If you need to connvert to mesh all the different materials</param>
        public Mesh ConvertToMesh(double deviation, double angle, Mesh.natureType meshNature, bool weldNow, double weldMaxGap, MaterialKeyedCollection materials = null, linearUnitsType blockUnits = linearUnitsType.Unitless, Color? actualColor = null)
        {
            // With deviation 0 the existing per-face tessellation is reused. Only the first face
            // is checked for a Tessellation before all faces are collected.
            if (deviation == 0)
            {
                if (faceArray.Length == 0)
                    return null;

                if (faceArray[0].Tessellation is null)
                    throw new EyeshotException("The entity must have been regenerated with the property KeepTesselation = true");

                var meshArray = new List<Mesh>(faceArray.Length);

                // Loop Faces
                AppendSilhouetteMeshes(faceArray, meshArray, meshNature, this, false, materials, blockUnits, actualColor);

                // Loop Inners
                for (int i = 0; i < inners.Length; i++)
                {
                    AppendSilhouetteMeshes(inners[i], meshArray, meshNature, this, false, materials, blockUnits, actualColor);
                }

                // A null first mesh returns null. Later null or empty meshes are skipped during
                // merging.
                var mesh1 = meshArray[0];
                if (mesh1 is null)
                    return null;

                // Welding the faces
                for (int i = 1; i < meshArray.Count; i++)
                {
                    var mesh2 = meshArray[i];
                    if (mesh2 != null && mesh2.Vertices.Length > 0)
                        mesh1.MergeWith(mesh2, false, false);
                }

                // This disables wireframe of model drawn without Regen/Compile.
                mesh1.Edges = null;
                mesh1.EdgeStyle = Mesh.edgeStyleType.Sharp;
                mesh1.RegenMode = regenType.RegenAndCompile;

                if (weldNow)
                {
                    // The tolerance is weldMaxGap when it is positive, otherwise the box diagonal
                    // times weldingMaxGapScale. For example, weldMaxGap 0.01 welds points within
                    // 0.01 whatever the box size.
                    var weldTol = BoxSize.Diagonal * Geometry.Utility.weldingMaxGapScale;
                    if (weldMaxGap > 0)
                        weldTol = weldMaxGap;
                    mesh1.Weld(weldTol, false);
                }

                return mesh1;
            }
            else
            {
                // Any other deviation regenerates a clone with deviation and angle, so this Brep's
                // tessellation is left unchanged. The call below passes deviation 0, so it takes
                // the first branch and recursion stops after one level. Angle goes as 0 because
                // that branch does not use it.
                Brep clonedBrep = (Brep)Clone();
                clonedBrep.Regen(new RegenParams(deviation, angle));
                // The recursive call carries weldMaxGap, materials, blockUnits and actualColor
                // into the regenerated case.
                return clonedBrep.ConvertToMesh(0, 0, meshNature, weldNow, weldMaxGap, materials, blockUnits, actualColor);
            }
        }
    }
}
