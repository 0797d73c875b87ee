using System.Collections.Generic;
using System.Drawing;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region TryPrepareEntity
        /// <summary>
        /// Sets the shader and the matrix/color state for one entity according to the primitive
        /// type it reports for hidden lines, and returns false when the transparency filter rejects
        /// it. The filter runs before any shader or state change, so a rejected entity leaves the
        /// render state as it was. Primitive types other than the three handled cases change
        /// nothing and return true.
        /// </summary>
        private bool TryPrepareEntity(DrawEntitiesParams p, bool drawTransparent, Entity ent, bool twoDim)
        {
            // The cast requires the attributes to be GfxAttributesHDLWiresSingleColor; any other
            // attribute type throws here.
            GfxAttributesHDLWiresSingleColor atts = (GfxAttributesHDLWiresSingleColor)p.DrawParams.Attributes;

            shaderPrimitiveType primitiveType = ent.GetPrimitiveTypeForHiddenLines(p.DrawParams);
            Material matPoly = null;
            // A material is looked up only for triangle primitives and only when p.UseMaterial is
            // set; for lines and points matPoly stays null.
            if (p.UseMaterial && primitiveType == shaderPrimitiveType.TrianglesNoIndices)
                matPoly = ((GfxAttributesColor)atts).GetMaterial(WorkspaceMaterials, GetDefaultMaterial(), p.DrawParams.ForceGray, this, ent);
            // With UseMaterial on, a non-text polygon keeps this opaque white, so its transparency
            // is decided by the material alone.
            Color col = Color.White;

            switch (primitiveType)
            {
                case shaderPrimitiveType.TrianglesNoIndices:
                    #region polys
                    // Text is drawn as triangles but colored like a wire: wire color, shader anwi,
                    // text matrix setup and WireSelectionColor for highlighting, whereas other
                    // polygons use shader anwr and SelectionColor.
                    if (ent is Text)
                    {
                        if (p.UseMaterial)
                            matPoly = ((GfxAttributesColor)atts).GetMaterial(WorkspaceMaterials, GetDefaultMaterial(), p.DrawParams.ForceGray, this, ent);
                        col = atts.GetWireColor(p.DrawParams.ForceGray, this, ent);
                        if (!PassesTransparencyFilter(p, ent, twoDim, col, matPoly))
                            return false;
                        em.SetShader(anwi, null, false);
                        p.SetMatrixAndColorForText(p.ShaderParams, p.DrawParams, ent.entityNature, col, matPoly, drawTransparent, p.DrawParams.WireSelectionColor, ent.SelectedInternal());
                    }
                    else
                    {
                        // Without materials the polygon color comes from the attributes; the final
                        // false and shouldUseSeparateBuffers are passed through as given.
                        if (!p.UseMaterial)
                            col = ((GfxAttributes)atts).GetColor(p.DrawParams.ForceGray, this, ent, false, p.shouldUseSeparateBuffers);
                        if (!PassesTransparencyFilter(p, ent, twoDim, col, matPoly))
                            return false;
                        em.SetShader(anwr, null, false);
                        p.SetMatrixAndColorForPolygons(p.ShaderParams, p.DrawParams, ent.entityNature, col, matPoly, drawTransparent, p.DrawParams.SelectionColor, ent.SelectedInternal());
                    }
                    #endregion
                    break;

                case shaderPrimitiveType.LinesNoIndices:
                    #region no indices lines
                    col = atts.GetWireColor(p.DrawParams.ForceGray, this, ent);
                    if (!PassesTransparencyFilter(p, ent, twoDim, col, matPoly))
                        return false;
                    // Lines get thick-line support and no material, so their transparency depends
                    // only on the alpha of the wire color.
                    em.EnableThickLines();
                    p.SetMatrixAndColorForWire(p.ShaderParams, p.DrawParams, ent.entityNature, col, null, drawTransparent, p.DrawParams.WireSelectionColor, ent.SelectedInternal());
                    #endregion
                    break;

                case shaderPrimitiveType.PointsNoIndices:
                    #region no indices points
                    col = atts.GetWireColor(p.DrawParams.ForceGray, this, ent);
                    if (!PassesTransparencyFilter(p, ent, twoDim, col, matPoly))
                        return false;
                    // Points are drawn unlit with thick-point support before their wire color and
                    // matrix are applied.
                    em.SetLighting(false);
                    em.EnableThickPoints();
                    p.SetMatrixAndColorForWire(p.ShaderParams, p.DrawParams, ent.entityNature, col, null, drawTransparent, p.DrawParams.WireSelectionColor, ent.SelectedInternal());
                    #endregion
                    break;
            }

            return true;
        }

        /// <summary>
        /// Decides whether an entity belongs to the pass being drawn. With twoDim true, opaque
        /// entities pass, and transparent ones are held back and flagged in p.transparencyFound
        /// unless AccurateTransparency is on and the entity is not polygonal. With twoDim false
        /// only transparent entities pass.
        /// </summary>
        private bool PassesTransparencyFilter(DrawEntitiesParams p, Entity ent, bool twoDim, Color col, Material matPoly)
        {
            // Transparent means a color alpha below 255 or a transparent material, e.g. alpha 128
            // with no material gives true, while alpha 255 with a null material gives false.
            bool transparency = col.A != 255 || (matPoly != null && matPoly.IsTransparent());
            // The flag is passed by reference, so the viewport check can change the value computed
            // above.
            CheckTransparencyInViewports(ent, ref transparency);

            if (twoDim)
            {
                // Example: AccurateTransparency off and a transparent line is deferred; with it
                // on, the same line passes here and only transparent polygonal entities are
                // deferred.
                if (transparency && (!AccurateTransparency || ent.IsPolygonal()))
                {
                    // Recording the deferral lets the caller know a later transparent pass is
                    // needed.
                    p.transparencyFound = true;
                    return false;
                }
            }
            // draws transparent entities only
            else if (!transparency)
                return false;

            return true;
        }
        #endregion

        #region DrawHiddenLinesPass
        /// <summary>
        /// Draws the hidden-line representation of each entity in p.entList, recursing into block
        /// references through ApplyWireEntityAttributes with this same method as the callback.
        /// </summary>
        private void DrawHiddenLinesPass(DrawEntitiesParams p)
        {
            // The clone is the reset point for each entity, so attributes propagated from one
            // entity do not leak into the next.
            GfxAttributesHDLWiresSingleColor backup = (GfxAttributesHDLWiresSingleColor)p.DrawParams.Attributes.Clone();
            // The count is read once; entities appended to the list during the loop are not
            // visited.
            int entitiesCount = p.entList.Count;
            // The full parent stack is passed to IsEntityDrawable for every entity of this level.
            Stack<BlockReference> bu = GetFullParentStack(p.DrawParams);

            Entity entitiy;
            for (int i = 0; i < entitiesCount; ++i)
            {
                entitiy = p.entList[i];
                bool callChild;
                // For a block reference ApplyWireEntityAttributes draws the children itself and
                // returns false, so the reference is never drawn directly here.
                if (IsEntityDrawable(p.simplify, entitiy, bu, p.smallParams) &&
                    ApplyWireEntityAttributes(p, entitiy, backup, DrawHiddenLinesPass))
                {
                    // The preparation call can replace entitiy through ref and reports through
                    // callChild; when it returns false the entity is not drawn.
                    if (DrawEntitiesEntityPreparationForBuffered(p, out callChild, ref entitiy, true))
                    {
                        // The material variant is used only when callChild is false and the color
                        // method is ModelMaterial; in that case DrawParams must be a RenderParams
                        // or the cast throws.
                        if (!callChild && HiddenLinesConfig.ColorMethod == hiddenLinesColorMethodType.ModelMaterial)
                            entitiy.DrawHiddenLinesMaterial((RenderParams)p.DrawParams);
                        else
                            entitiy.DrawHiddenLines(p.DrawParams);
                    }
                }
            }
            // Called once after the whole list, including any recursion done above.
            CheckForEndDrawEntities();
        }
        #endregion

        #region DrawSilhouettesPass
        /// <summary>
        /// Draws silhouettes for each drawable entity, resetting and propagating attributes inline
        /// and recursing into block references with this method as the callback.
        /// </summary>
        private void DrawSilhouettesPass(DrawEntitiesParams p)
        {
            Entity entitiy;
            bool twoDim;
            GfxAttributes backup = (GfxAttributes)p.DrawParams.Attributes.Clone();
            int entitiesCount = p.entList.Count;
            Stack<BlockReference> bu = GetFullParentStack(p.DrawParams);

            for (int i = 0; i < entitiesCount; ++i)
            {
                entitiy = p.entList[i];

                if (IsEntityDrawable(p.simplify, entitiy, bu, p.smallParams))
                {
                    // Restoring the backup first keeps the propagation relative to the attributes
                    // the pass started with.
                    p.DrawParams.Attributes.Assign(backup);
                    p.DrawParams.Attributes.Propagate(entitiy, Layers[entitiy.LayerName], WorkspaceMaterials);
                    if (entitiy is BlockReference)
                        ((BlockReference)entitiy).Draw(p, DrawSilhouettesPass);
                    else
                    {
                        #region normal entities
                        bool parentSelected = IsEntitySelected(p.DrawParams.ParentSelected, p.DrawParams, entitiy);
                        // Highlighting is dropped when static selection compositing is used, so
                        // selected entities then keep their normal color in this pass.
                        twoDim = ShouldDrawHighlight(parentSelected, p.DrawParams);
                        twoDim &= !UseStaticSelectionCompositing(p.DrawParams.viewportInternal); // don't draw in selection color
                        // Stored on the draw parameters so the entity's silhouette code sees the
                        // same highlight decision.
                        p.DrawParams.Selected = twoDim;

                        // Skipped and hidden entities still had their attributes propagated above
                        // but draw nothing.
                        if (!IsEntitySkipped(entitiy, p) && !IsEntityHidden(entitiy, p))
                        {
                            // Requires p.DrawParams to be DrawSilhouettesParams; the same cast is
                            // used for the draw call below.
                            entitiy.SetLineWeightForSilhouettes((DrawSilhouettesParams)p.DrawParams);
                            SetCameraProjection(p.DrawParams.Viewport.Camera, twoDim);
                            Color col = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this, entitiy, true, p.shouldUseSeparateBuffers);
                            // Silhouettes use WireSelectionColor for highlighting, the same as the
                            // isocurve passes.
                            SetWireframeColor(p.DrawParams, col, p.DrawParams.WireSelectionColor, twoDim);
                            entitiy.DrawSilhouettes((DrawSilhouettesParams)p.DrawParams);
                        }
                        #endregion
                    }
                }
            }
        }
        #endregion

        #region DrawTransparentScene
        /// <summary>
        /// Draws the semi-transparent scene collected in SceneData. It turns on alpha blending
        /// without depth writes, sets up lighting and material setters for the display mode,
        /// prepares shaders, picks the scene-node drawer and the projection callback, and runs
        /// SceneData.DrawEntitiesBuffered between GLBeginDrawTriangles and DrawCurrentBuffer. The
        /// teardown at the end undoes the shadow map, texture, environment, shader parameter,
        /// color-material and blend changes made here.
        /// </summary>
        private void DrawTransparentScene(DrawSceneParams p, Color backColor)
        {
            RenderContextBase rc;
            Viewport viewport = (Viewport)p.Viewport;
            // rc is the em of the viewport's owner workspace; some calls go through rc and others
            // through this workspace's em.
            rc = viewport.ownerWorkspace.em;
            SetCameraProjection(viewport.Camera, false);
            rc.SetMaterialFrontAmbient(GetDefaultMaterial().Ambient, false);
            rc.SetMaterialBackAmbient(GetDefaultMaterial().Ambient, false);

            // The color-material mode is only set without shader support and outside Flat mode; in
            // HiddenLines mode only when hidden-line lighting is on.
            if (!em.ShadersSupported && p.Viewport.DisplayMode != displayType.Flat)
            {
                if (p.Viewport.DisplayMode != displayType.HiddenLines || HiddenLines.Lighting)
                {
                    // AmbientMaterialColor maps to Diffuse tracking, while DiffuseMaterialColor
                    // and Black both map to AmbientAndDiffuse.
                    switch (BackfaceOptions.ColorMethod)
                    {
                        case backfaceColorMethodType.AmbientMaterialColor:
                            rc.ColorMaterialMode = colorMaterialType.Diffuse;
                            break;
                        case backfaceColorMethodType.DiffuseMaterialColor:
                            rc.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
                            break;
                        case backfaceColorMethodType.Black:
                            rc.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
                            break;
                    }
                }
            }
            // Blending is enabled with depth writes off for the whole pass and reset to Standard
            // at the end.
            em.SetState(blendStateType.AlphaBlend_DisableDepthMask);

            // prepares function pointers
            if (SceneData == null)
                ProcessSemiTransparent();

            // The setters are reset on every call; SetupMulticolorMaterials, called in the switch
            // below, replaces them, so it must run after these two lines.
            SceneData.SetColorMaterial = new PassRenderState.ColorSetter(em.SetColorMaterial);
            SceneData.SetMaterialBackDiffuse = new PassRenderState.ColorSetter(em.SetMaterialBackDiffuse);

            PassRenderState.PassDrawer cc;
            displayType dpType;
            IEnvironment env;
            bool[] textureUnitsEnabled = null;
            bool prevVBOValue = false;
            shaderType currentShader_flat, currentShader_matrix;
            PassRenderState.ProjectionCallback setMatrix;

            // Keeps the caller's shader parameters (possibly null) so any set created below is
            // used only by this pass and dropped at the end.
            ShaderParameters backupParameters = p.ShaderParams;
            if (em.ShadersSupported)
            {
                // Parameters are created only when shaders are supported and none were given,
                // using the reflection variant when planar reflections are on.
                if (p.ShaderParams == null)
                    p.ShaderParams = p.PlanarReflections ? CreateReflectionShaderParameters(p) : CreateShaderParams(p);

                // The environment is handed over only when environment mapping is enabled in the
                // rendered settings.
                p.ShaderParams.PrepareForTransparency(p.RenderContext, RenderedDisplaySettings.EnvironmentMapping ? Environment : null);
                if (p.DoShadows)
                {
                    // prevVBOValue records that the shadow map was enabled, so it is disabled
                    // after drawing.
                    prevVBOValue = true;
                    em.EnableShadowMap(0); // activates texture unit
                }
            }

            // This first switch only configures lighting and multicolor; the drawer is chosen in a
            // second switch below.
            dpType = viewport.currentDisplayMode;
            switch (dpType)
            {
                case displayType.Flat:
                    #region Flat
                    // Flat mode uses backface lighting and multicolor materials only for
                    // DiffuseMaterialColor backfaces; otherwise lighting is switched off both in
                    // em and in the shader parameters.
                    if (Backface.ColorMethod == backfaceColorMethodType.DiffuseMaterialColor)
                    {
                        // textureUnitsEnabled is filled here; when it is non-null at the end, the
                        // light states are restored.
                        BeginBackfaceLighting(p.ShaderParams, ref textureUnitsEnabled);
                        SetupMulticolorMaterials(p);
                    }
                    else
                    {
                        em.SetLighting(false);

                        if (p.ShaderParams != null)
                        {
                            p.ShaderParams.Lighting = false;
                            p.ShaderParams.Multicolor = false;
                            p.ShaderParams.MulticolorNoLightsWithNormals = true;
                        }
                    }
                    #endregion
                    break;
                case displayType.HiddenLines:
                    #region HiddenLines
                    // In HiddenLines mode the multicolor setup is used only when lighting is off
                    // and backfaces use DiffuseMaterialColor; otherwise lighting follows the
                    // hidden-line setting.
                    if (!HiddenLinesConfig.Lighting && Backface.ColorMethod == backfaceColorMethodType.DiffuseMaterialColor)
                    {
                        SetupMulticolorMaterials(p);
                    }
                    else
                    {
                        em.SetLighting(HiddenLinesConfig.Lighting);

                        if (p.ShaderParams != null)
                        {
                            p.ShaderParams.Lighting = HiddenLinesConfig.Lighting;
                            if (!HiddenLinesConfig.Lighting)
                            {
                                p.ShaderParams.Multicolor = false;
                                p.ShaderParams.MulticolorNoLightsWithNormals = true;
                            }
                        }
                    }
                    #endregion
                    break;
                default:
                    // Every other display mode draws the transparent scene lit.
                    em.SetLighting(true);
                    break;
            }
            #region prepares textures, shaders, ...
            // Without shader parameters both shader slots keep the shader that is already current.
            currentShader_flat = em.CurrentShader;
            currentShader_matrix = em.CurrentShader;
            if (p.ShaderParams != null)
            {
                // Two shaders are obtained from the same parameters, the second after Texture2D is
                // turned on; each enable is followed by a per-frame constant buffer update.
                currentShader_flat = em.GetShaderAndEnable(p.ShaderParams);
                em.UpdateConstantBufferPerFrame(p.ShaderParams);
                p.ShaderParams.Texture2D = true;
                currentShader_matrix = em.GetShaderAndEnable(p.ShaderParams);
                em.UpdateConstantBufferPerFrame(p.ShaderParams);
            }

            // Per-frame SceneData fields are reset before drawing.
            SceneData.ProjectionMatrixChange = Color.Empty;
            SceneData.SetBackfaceColor(BackfaceOptions.Color);
            SceneData.FogDistance = 0.0f;

            env = null;
            // The environment is closed at the end only if it was picked here, which happens only
            // in Rendered mode with environment mapping.
            if (viewport.currentDisplayMode == displayType.Rendered && RenderedDisplaySettings.EnvironmentMapping)
                env = Environment;

            // The projection callback follows the camera's projection mode: perspective or
            // orthographic.
            if (viewport.Camera.ProjectionMode == projectionType.Perspective)
                setMatrix = new PassRenderState.ProjectionCallback(PassRenderState.SetMatrixPers);
            else
                setMatrix = new PassRenderState.ProjectionCallback(PassRenderState.SetMatrixOrtho);

            cc = null;
            dpType = viewport.currentDisplayMode;
            // The drawer is ActiveSceneNode or HoverSceneNode depending on the mode and its color
            // method; modes not listed leave cc null.
            switch (dpType)
            {
                case displayType.Shaded:
                    cc = ActiveSceneNode;
                    break;
                case displayType.Rendered:
                    cc = HoverSceneNode;
                    break;
                case displayType.HiddenLines:
                    if (HiddenLinesConfig.ColorMethod == hiddenLinesColorMethodType.ModelMaterial)
                        cc = HoverSceneNode;
                    else
                        cc = ActiveSceneNode;
                    break;
                case displayType.Flat:
                    if (FlatDisplayConfig.ColorMethod == flatColorMethodType.EntityColor)
                        cc = HoverSceneNode;
                    else
                        cc = ActiveSceneNode;
                    break;
            }
            #endregion

            // Per-object constants are updated once before the buffered draw.
            rc.UpdateConstantBufferPerObject();

            // SceneData takes both shaders and the parameters so that the buffered draw can switch
            // between them.
            SceneData.FlatShader = currentShader_flat;
            SceneData.MatrixShader = currentShader_matrix;
            SceneData.ShaderParameters = p.ShaderParams;

            // All transparent triangles are batched between these begin and draw calls.
            rc.GLBeginDrawTriangles();
            SceneData.DrawEntitiesBuffered(
                viewport,
                cc,
                setMatrix,
                env,
                backColor,
                Backface);
            rc.DrawCurrentBuffer();

            // The multicolor state is ended whether or not it was begun above.
            em.EndDrawMulticolorWithAmbientAndDiffuse(p.ShaderParams);
            if (textureUnitsEnabled != null)
                RestoreLightStates(p.ShaderParams, textureUnitsEnabled);
            em.CloseTexture(false);
            if (env != null)
                em.CloseEnvironment();

            if (prevVBOValue)
                em.DisableShadowMap();

            // Restoring the saved parameters discards any set created for this pass.
            p.ShaderParams = backupParameters; // reverts to previous shader parameters
            // Color-material mode and blend state are reset last, undoing the settings made at the
            // start.
            rc.ColorMaterialMode = colorMaterialType.None;
            em.SetState(blendStateType.Standard);
        }
        #endregion

        #region SetupMulticolorMaterials, DrawEdgesPass
        /// <summary>
        /// Begins multicolor drawing and points the SceneData material setters at the
        /// ambient-and-diffuse variants, so one color drives both components of the front and back
        /// material.
        /// </summary>
        private void SetupMulticolorMaterials(DrawSceneParams p)
        {
            em.BeginDrawMulticolorWithAmbientAndDiffuse(p.ShaderParams);
            // Direct3D or the fixed-function path uses em's front setter directly; shader-based
            // OpenGL uses SceneData's NotMulticolor setter.
            if (em.IsDirect3D || !em.ShadersSupported)
                SceneData.SetColorMaterial = new PassRenderState.ColorSetter(em.SetMaterialFrontAmbientAndDiffuse);
            else
                SceneData.SetColorMaterial = new PassRenderState.ColorSetter(SceneData.SetMaterialFrontAmbientAndDiffuseNotMulticolor);

            SceneData.SetMaterialBackDiffuse = new PassRenderState.ColorSetter(em.SetMaterialBackAmbientAndDiffuse);

            // On shader-based OpenGL the multicolor flag is cleared again after
            // BeginDrawMulticolorWithAmbientAndDiffuse.
            if (p.ShaderParams != null && !em.IsDirect3D)
                p.ShaderParams.Multicolor = false;
        }

        /// <summary>
        /// Draws entity edges, recursing into block references through ApplyEntityAttributes with
        /// this method as the callback.
        /// </summary>
        private void DrawEdgesPass(DrawEntitiesParams p)
        {
            Entity entitiy;
            bool twoDim, parentSelected;
            GfxAttributes backup = (GfxAttributes)p.DrawParams.Attributes.Clone();
            int entitiesCount = p.entList.Count;
            Stack<BlockReference> bu = GetFullParentStack(p.DrawParams);
            // The silhouettes mode is read once for the pass; EdgesSilhouettes forces the Vector
            // projection for every entity.
            bool edgesSilhou = GetDisplayModeSettings(p.DrawParams.Viewport.DisplayMode).SilhouettesDrawingMode == silhouettesDrawingType.EdgesSilhouettes;

            for (int i = 0; i < entitiesCount; ++i)
            {
                entitiy = p.entList[i];

                if (IsEntityDrawable(p.simplify, entitiy, bu, p.smallParams) &&
                    ApplyEntityAttributes(p, entitiy, backup, DrawEdgesPass))
                {
                    #region normal entities
                    parentSelected = IsEntitySelected(p.DrawParams.ParentSelected, p.DrawParams, entitiy);
                    twoDim = ShouldDrawHighlight(parentSelected, p.DrawParams);
                    p.DrawParams.Selected = twoDim;
                    // selectionFound accumulates over the list, so one selected entity leaves it
                    // true for the caller.
                    p.selectionFound |= parentSelected;

                    // Edges are also suppressed when IsSilhouetteInhibited says so for the
                    // highlight state.
                    if (!IsEntitySkipped(entitiy, p) && !IsEntityHidden(entitiy, p) && !IsSilhouetteInhibited(twoDim, p))
                    {
                        entitiy.SetLineWeightForEdges(p.DrawParams);
                        // Example: an unselected entity in EdgesSilhouettes mode still gets the
                        // Vector matrix, because edgesSilhou is true.
                        SetCameraProjection(p.DrawParams.Viewport.Camera, twoDim | edgesSilhou);
                        Color col = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this, entitiy, true, p.shouldUseSeparateBuffers);
                        // Edges highlight with SelectionColor, not WireSelectionColor as the
                        // silhouette pass does.
                        SetWireframeColor(p.DrawParams, col, p.DrawParams.SelectionColor, twoDim);
                        entitiy.DrawEdges(p.DrawParams);
                    }
                    #endregion
                }
            }
            CheckForEndDrawEntities();
        }
        #endregion

        #region DrawEdgesInDrawing
        /// <summary>
        /// Edge pass for drawings: only entities with linear nature are drawn, the list starts
        /// after the entries counted by the enclosing VectorView, and entities directly inside a
        /// VectorView are never highlighted.
        /// </summary>
        private void DrawEdgesInDrawing(DrawEntitiesParams p)
        {
            Entity entitiy;
            GfxAttributes backup = (GfxAttributes)p.DrawParams.Attributes.Clone();
            int entitiesCount = p.entList.Count;
            Stack<BlockReference> bu = GetFullParentStack(p.DrawParams);

            bool parentSelected, twoDim;
            // Example: inside a VectorView with hdlCount 40, entries 0 to 39 are not visited;
            // outside a VectorView the start is 0.
            int start = GetVectorViewHdlCount(p);
            bool edgesSilhou = GetDisplayModeSettings(p.DrawParams.Viewport.DisplayMode).SilhouettesDrawingMode == silhouettesDrawingType.EdgesSilhouettes;

            for (int i = start; i < entitiesCount; ++i)
            {
                entitiy = p.entList[i];

                if (IsEntityDrawable(p.simplify, entitiy, bu, p.smallParams) &&
                    HasLinearNature(entitiy) &&
                    ApplyEntityAttributes(p, entitiy, backup, DrawEdgesInDrawing))
                {
                    #region normal entities
                    // Only the innermost parent is checked, by peeking at the top of the parent
                    // stack.
                    bool insideVectorView = p.Workspace is Drawing && p.DrawParams.Parents.Count > 0 && p.DrawParams.Parents.Peek() is VectorView;
                    parentSelected = IsEntitySelected(p.DrawParams.ParentSelected, p.DrawParams, entitiy);
                    // Highlighting is suppressed inside a VectorView, but selectionFound below
                    // still records a selected parent.
                    twoDim = !insideVectorView && ShouldDrawHighlight(parentSelected, p.DrawParams);
                    p.DrawParams.Selected = twoDim;
                    p.selectionFound |= parentSelected;

                    if (!IsEntitySkipped(entitiy, p) && !IsEntityHidden(entitiy, p) && !IsSilhouetteInhibited(twoDim, p))
                    {
                        entitiy.SetLineWeightForEdges(p.DrawParams);
                        SetCameraProjection(p.DrawParams.Viewport.Camera, (twoDim | edgesSilhou));
                        Color col = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this, entitiy, true, p.shouldUseSeparateBuffers);
                        ApplyWireframeSelectionColor(p.DrawParams, col, twoDim);
                        entitiy.DrawEdges(p.DrawParams);
                    }
                    #endregion
                }
            }
            CheckForEndDrawEntities();
        }
        #endregion

        #region DrawIsocurvesPass
        /// <summary>
        /// Draws isocurves of linear-nature entities. Here the projection and wireframe color are
        /// set before the skipped and hidden checks, so they are applied even for entities that
        /// draw nothing.
        /// </summary>
        private void DrawIsocurvesPass(DrawEntitiesParams p)
        {
            Entity entitiy;
            GfxAttributes backup = (GfxAttributes)p.DrawParams.Attributes.Clone();
            int entitiesCount = p.entList.Count;
            Stack<BlockReference> bu = GetFullParentStack(p.DrawParams);
            bool edgesSilhou = GetDisplayModeSettings(p.DrawParams.Viewport.DisplayMode).SilhouettesDrawingMode == silhouettesDrawingType.EdgesSilhouettes;

            for (int i = 0; i < entitiesCount; ++i)
            {
                entitiy = p.entList[i];

                if (IsEntityDrawable(p.simplify, entitiy, bu, p.smallParams) && 
                    HasLinearNature(entitiy) &&
                    ApplyEntityAttributes(p, entitiy, backup, DrawIsocurvesPass))
                {
                    #region normal entities
                    bool parentSelected = IsEntitySelected(p.DrawParams.ParentSelected, p.DrawParams, entitiy);
                    bool twoDim = ShouldDrawHighlight(parentSelected, p.DrawParams);
                    // As in the silhouette pass, static selection compositing disables the
                    // highlight color.
                    twoDim &= !UseStaticSelectionCompositing(p.DrawParams.viewportInternal);
                    SetCameraProjection(p.DrawParams.Viewport.Camera, twoDim | edgesSilhou);
                    Color col = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this, entitiy, true, p.shouldUseSeparateBuffers);
                    SetWireframeColor(p.DrawParams, col, p.DrawParams.WireSelectionColor, twoDim);

                    if (!IsEntitySkipped(entitiy, p) && !IsEntityHidden(entitiy, p))
                    {
                        // Polygonal entities and text use the fill shader with a closed, one-sided
                        // wireframe rasterizer state; other entities use thick lines in polygon
                        // line mode.
                        if (entitiy.IsPolygonal() || entitiy is Text)
                        {
                            em.SetShader(shaderType.WireStandardFill_VS_PS, null, false);

                            em.SetState(rasterizerStateType.WireframeOneSidedCCWLinesClosed, false);
                        }
                        else
                            em.EnableThickLinesInPolygonLineMode();

                        entitiy.DrawIsocurves(p.DrawParams);
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region DrawFlatIsocurvesPass
        /// <summary>
        /// Same as DrawIsocurvesPass, but it starts after the VectorView's counted entries and
        /// calls the flat variant of the isocurve draw.
        /// </summary>
        private void DrawFlatIsocurvesPass(DrawEntitiesParams p)
        {
            Entity entitiy;
            bool twoDim, parentSelected;
            GfxAttributes backup = (GfxAttributes)p.DrawParams.Attributes.Clone();
            int entitiesCount = p.entList.Count;
            Stack<BlockReference> bu = GetFullParentStack(p.DrawParams);
            int start = GetVectorViewHdlCount(p);
            bool edgesSilhou = GetDisplayModeSettings(p.DrawParams.Viewport.DisplayMode).SilhouettesDrawingMode == silhouettesDrawingType.EdgesSilhouettes;

            for (int i = start; i < entitiesCount; ++i)
            {
                entitiy = p.entList[i];

                if (IsEntityDrawable(p.simplify, entitiy, bu, p.smallParams) && 
                    HasLinearNature(entitiy) &&
                    ApplyEntityAttributes(p, entitiy, backup, DrawFlatIsocurvesPass))
                {
                    #region normal entities
                    parentSelected = IsEntitySelected(p.DrawParams.ParentSelected, p.DrawParams, entitiy);
                    twoDim = ShouldDrawHighlight(parentSelected, p.DrawParams);
                    twoDim &= !UseStaticSelectionCompositing(p.DrawParams.viewportInternal); // don't draw in selection color
                    SetCameraProjection(p.DrawParams.Viewport.Camera, twoDim | edgesSilhou);
                    Color col = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this, entitiy, true, p.shouldUseSeparateBuffers);
                    SetWireframeColor(p.DrawParams, col, p.DrawParams.WireSelectionColor, twoDim);

                    if (!IsEntitySkipped(entitiy, p) && !IsEntityHidden(entitiy, p))
                    {
                        if (entitiy.IsPolygonal() || entitiy is Text)
                        {
                            em.SetShader(shaderType.WireStandardFill_VS_PS, null, false);

                            em.SetState(rasterizerStateType.WireframeOneSidedCCWLinesClosed, false);
                        }
                        else
                            em.EnableThickLinesInPolygonLineMode();

                        entitiy.DrawIsocurvesForFlat(p.DrawParams);
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region GetVectorViewHdlCount, GetOutOfScopeHdlCount
        /// <summary>
        /// Returns the hdlCount of the innermost parent when the workspace is a Drawing and that
        /// parent is a VectorView; otherwise 0, which makes the loops above start at the first
        /// entity.
        /// </summary>
        private static int GetVectorViewHdlCount(DrawEntitiesParams p)
        {
            if (p.Workspace is Drawing && p.DrawParams.Parents.Count > 0)
            {
                VectorView vectorViewParent = p.DrawParams.Parents.Peek() as VectorView;
                if (vectorViewParent != null)
                    return vectorViewParent.hdlCount;
            }
            return 0;
        }

        /// <summary>
        /// Like GetVectorViewHdlCount, but returns the count only when that VectorView is not in
        /// scope; otherwise 0.
        /// </summary>
        private static int GetOutOfScopeHdlCount(DrawEntitiesParams p)
        {
            if (p.Workspace is Drawing && p.DrawParams.Parents.Count > 0)
            {
                VectorView vectorViewParent = p.DrawParams.Parents.Peek() as VectorView;
                if (vectorViewParent != null && !vectorViewParent.inScope)
                    return vectorViewParent.hdlCount;
            }

            return 0;
        }
        #endregion

        #region ApplyEntityAttributes
        /// <summary>
        /// Resets and propagates the attributes for one entity. For a block reference it draws the
        /// children with the given callback and returns false so the caller skips the reference
        /// itself; for other entities it returns true.
        /// </summary>
        private bool ApplyEntityAttributes(DrawEntitiesParams p, Entity entity, GfxAttributes backup, WorkspaceDrawCallback callChild)
        {
            // Assign must come before Propagate so the entity's attributes are layered on the
            // pass's starting state rather than on the previous entity's.
            p.DrawParams.Attributes.Assign(backup);
            p.DrawParams.Attributes.Propagate(entity, Layers[entity.LayerName], WorkspaceMaterials);
            if (entity is BlockReference)
            {
                ((BlockReference)entity).Draw(p, callChild);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps and result as ApplyEntityAttributes: reset to the backup, propagate from the
        /// entity and its layer, and delegate block references to the callback.
        /// </summary>
        private bool ApplyEntityAttributesWithLayer(DrawEntitiesParams p, Entity entity, GfxAttributes backup, WorkspaceDrawCallback callChild)
        {
            p.DrawParams.Attributes.Assign(backup);
            p.DrawParams.Attributes.Propagate(entity, Layers[entity.LayerName], WorkspaceMaterials);
            if (entity is BlockReference)
            {
                ((BlockReference)entity).Draw(p, callChild);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares standard parameters for child drawing.
        /// </summary>
        /// <returns>Returns bool of whether or not further prepared drawing.</returns>
        private bool ApplyWireEntityAttributes(DrawEntitiesParams p, Entity entity, GfxAttributesWire backup, WorkspaceDrawCallback callChild)
        {
            // The wire backup is cast to GfxAttributes before Assign; a backup that is not a
            // GfxAttributes throws here.
            p.DrawParams.Attributes.Assign((GfxAttributes)backup);
            p.DrawParams.Attributes.Propagate(entity, Layers[entity.LayerName], WorkspaceMaterials);
            if (entity is BlockReference)
            {
                // Normal normalization is switched on only while the block's children are drawn
                // and switched off afterwards.
                em.NormalizeNormals(true);
                ((BlockReference)entity).Draw(p, callChild);
                em.NormalizeNormals(false);
                return false;
            }
            return true;
        }
        #endregion

        #region SetCameraProjection
        /// <summary>
        /// Highlighted drawing uses the Vector projection matrix and everything else the Normal
        /// one; every color helper below goes through this choice.
        /// </summary>
        private void SetCameraProjection(Camera cam, bool twoDim)
        {
            cam.SetProjectionMatrixType(twoDim ? Camera.projectionMatrixType.Vector : Camera.projectionMatrixType.Normal);
        }
        #endregion

        #region SetAmbientColorForInside, SetAmbientAndDiffuseForInside
        /// <summary>
        /// Sets the front ambient to the selection color when highlighted; only in that case are
        /// the original and selection colors recorded with the AmbientSingleColor mode.
        /// </summary>
        private void SetAmbientColorForInside(DrawParams p, Color col, Color selectionColor, bool twoDim)
        {
            SetCameraProjection(p.Viewport.Camera, twoDim);
            p.RenderContext.SetMaterialFrontAmbient(twoDim ? selectionColor : col, false);
            if (twoDim)
            {
                p.InsideColor = col;
                p.InsideSelectionColor = selectionColor;
                p.ColorMode = colorType.AmbientSingleColor;
            }
        }

        /// <summary>
        /// The selection color takes the entity color's alpha, e.g. alpha 100 with a red selection
        /// gives ARGB(100, red), so highlighted transparent entities stay transparent.
        /// </summary>
        private void SetAmbientAndDiffuseForInside(DrawParams p, Color col, Color selectionColor, bool twoDim)
        {
            SetCameraProjection(p.Viewport.Camera, twoDim);
            Color finalCol = twoDim ? Color.FromArgb(col.A, selectionColor) : col;
            p.RenderContext.SetMaterialFrontAmbientAndDiffuse(finalCol, false);
            if (twoDim)
            {
                p.InsideSelectionColor = finalCol;
                p.InsideColor = col;
                p.ColorMode = colorType.AmbientAndDiffuseNoMaterials;
            }
        }
        #endregion

        #region SetWireframeColor
        /// <summary>
        /// Unlike the other helpers it does not touch the camera projection; callers set it first.
        /// It also writes p.Selected, so the last call decides that flag.
        /// </summary>
        private void SetWireframeColor(DrawParams p, Color wireCol, Color wireSelectionColor, bool twoDim)
        {
            Color c = twoDim ? wireSelectionColor : wireCol;
            p.RenderContext.SetColorWireframe(c, false);
            p.Selected = twoDim;

            if (twoDim)
            {
                // The unhighlighted wire color and the selection color are kept in the Inside
                // fields with the hidden-lines wireframe mode.
                p.InsideColor = wireCol;
                p.InsideSelectionColor = wireSelectionColor;
                p.ColorMode = colorType.WireframeSingleColorForHiddenLines;
            }
        }

        /// <summary>
        /// Same as SetWireframeColor but sets the projection itself, keeps the entity alpha in the
        /// selection color and leaves p.Selected unchanged.
        /// </summary>
        private void SetWireframeColorForInside(DrawParams p, Color col, Color selectionColor, bool twoDim)
        {
            SetCameraProjection(p.Viewport.Camera, twoDim);
            Color finalCol = twoDim ? Color.FromArgb(col.A, selectionColor) : col;
            p.RenderContext.SetColorWireframe(finalCol, false);
            if (twoDim)
            {
                p.InsideColor = col;
                p.InsideSelectionColor = finalCol;
                p.ColorMode = colorType.WireframeSingleColorForHiddenLines;
            }
        }
        #endregion

        #region SetShadedColor
        /// <summary>
        /// Sets the projection and the shaded color; the Inside fields are filled only when the
        /// entity is both highlighted and selected, with the selection color carrying the entity
        /// alpha.
        /// </summary>
        private void SetShadedColor(ShaderParameters shaderParams, DrawParams p, entityNatureType ent, Color col, Material mat, bool twoDim, Color selectionColor, bool selected)
        {
            p.Viewport.Camera.SetProjectionMatrixType(twoDim ? Camera.projectionMatrixType.Vector : Camera.projectionMatrixType.Normal);
            em.SetColorShadedInternal(ent, twoDim ? selectionColor : col, twoDim, Backface);
            if (twoDim && selected)
            {
                p.InsideSelectionColor = Color.FromArgb(col.A, selectionColor);
                p.InsideColor = col;
                p.ColorMode = colorType.TessellationNoMaterials;
            }
        }

        /// <summary>
        /// Unlike SetShadedColor, this records the Inside fields whenever twoDim is true and passes
        /// the alpha-adjusted selection color to em.
        /// </summary>
        private void SetShadedInternalColor(DrawParams p, entityNatureType ent, Color col, bool twoDim, Color selectionColor)
        {
            p.Viewport.Camera.SetProjectionMatrixType(twoDim ? Camera.projectionMatrixType.Vector : Camera.projectionMatrixType.Normal);
            Color finalCol = twoDim ? Color.FromArgb(col.A, selectionColor) : col;
            if (twoDim)
            {
                p.InsideSelectionColor = finalCol;
                p.InsideColor = col;
                p.ColorMode = colorType.TessellationNoMaterials;
            }
            em.SetColorShadedInternal(ent, finalCol, twoDim, Backface);
        }
        #endregion
        
        #region SetShadedMaterial, SetRenderedColor
        /// <summary>
        /// Only meshes and surfaces get lighting and a material; for other natures only the
        /// projection is set. With a null material nothing more is done.
        /// </summary>
        private void SetShadedMaterial(ShaderParameters shaderParams, DrawParams p, entityNatureType ent, Color col, Material mat, bool twoDim, Color selectionColor, bool selected)
        {
            p.Viewport.Camera.SetProjectionMatrixType(twoDim ? Camera.projectionMatrixType.Vector : Camera.projectionMatrixType.Normal);
            if (ent == entityNatureType.Mesh || ent == entityNatureType.Surface)
            {
                em.SetLighting(true);
                if (mat != null)
                {
                    if (twoDim)
                    {
                        // The shared selection material's diffuse is changed only for this call
                        // and restored right after, e.g. a material alpha of 80 gives a selection
                        // diffuse of ARGB(80, selectionColor) during SetMaterial.
                        Color c = p.SelectionMaterial.Diffuse;
                        p.SelectionMaterial.Diffuse = Color.FromArgb(mat.Diffuse.A, selectionColor);
                        em.SetMaterial(p.SelectionMaterial, twoDim, p);
                        p.SelectionMaterial.Diffuse = c;
                        if (selected)
                        {
                            // The shared selection material object is stored, not a copy, so it
                            // holds the restored diffuse once this method returns.
                            p.InsideSelectionMaterial = p.SelectionMaterial;
                            p.InsideMaterial = mat;
                            p.ColorMode = colorType.TessellationWithMaterials;
                        }
                    }
                    else
                    {
                        // A textured material switches to the textured shader before the material
                        // is applied.
                        if (mat.TextureImage != null)
                            em.SetShader(shaderType.ColorAndMaterialTopTextVSTess, shaderParams, false);

                        em.SetMaterial(mat, twoDim, p);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the rendered material for an entity, using the selection material with the alpha
        /// of p.hqrData.Material's diffuse when highlighted.
        /// </summary>
        private void SetRenderedColor(RenderParams p, entityNatureType ent, Color col, bool twoDim, bool selected)
        {
            p.Viewport.Camera.SetProjectionMatrixType(twoDim ? Camera.projectionMatrixType.Vector : Camera.projectionMatrixType.Normal);
            if (twoDim)
            {
                // The selection diffuse is saved here and restored at the end of this branch, so
                // the alpha change affects only this entity.
                Color backColAlpha = p.SelectionMaterial.Diffuse;
                p.SelectionMaterial.Diffuse = Color.FromArgb(p.hqrData.Material.Diffuse.A, p.SelectionMaterial.Diffuse);
                p.RenderContext.SetColorRenderedInternal(ent, p.SelectionMaterial, twoDim, p);
                if (selected)
                {
                    // A clone is stored because the shared selection material's diffuse is
                    // restored below, and the Inside copy must keep the adjusted alpha.
                    p.InsideSelectionMaterial = (Material)p.SelectionMaterial.Clone();
                    p.InsideMaterial = p.hqrData.Material;
                    p.ColorMode = colorType.TessellationWithMaterials;
                }
                p.SelectionMaterial.Diffuse = backColAlpha;
            }
            else
                p.RenderContext.SetColorRenderedInternal(ent, p.hqrData.Material, twoDim, p);
        }
        #endregion
    }
}
