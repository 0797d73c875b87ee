/*
 * Renders the overlay passes of a workspace scene and holds the per-entity loops and render-state
 * helpers those passes use. DrawScene4 resets the state on thumbnailSource and then runs up to
 * three optional overlays: vertices, normals and curve directions. Each overlay builds a
 * DrawParams and DrawEntitiesParams pair and hands it to a loop that walks the entity list, checks
 * visibility and selection, sets colors and asks each entity to draw itself. When progressive
 * drawing uses separate buffers, a pass is first redirected to the Main frame buffer and restored
 * afterwards. When halo selection compositing is usable, a pass is repeated into a halo
 * compositing target. The rsCurrent field, set by SetRasterizerState, and the
 * drawingCurveDirection flag are state shared between these methods.
 */
namespace devDept.Eyeshot.Control {
    public abstract partial class Workspace : WorkspaceBase, devDept.Eyeshot.IWorkspace, devDept.Eyeshot.IWorkspaceInternal, devDept.ISupportWorkManager {
        /// <summary>
        /// Starts by putting thumbnailSource into an unlit state: lighting off, the NoLights
        /// shader, depth test "less" with depth writes, and black wire color. Every overlay
        /// therefore begins from the same state, whatever the main scene pass left behind. Each
        /// overlay is then gated on its own setting. The vertex overlay runs when the viewport
        /// shows vertices or any vertex is selected. The normals overlay runs when showNormals is
        /// set. The curve-direction overlay runs when showCurveDirection is set.
        /// </summary>
        internal virtual void DrawScene4(devDept.Eyeshot.Environment.DrawSceneParams myParams) {
            Viewport viewport = ((Viewport)(myParams.Viewport));
            bool simplify = myParams.Simplify;
            thumbnailSource.SetLighting(false);
            thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
            thumbnailSource.SetState(devDept.Graphics.depthStencilStateType.DepthTestLess_DepthWriteOn, false);
            thumbnailSource.SetColorWireframe(System.Drawing.Color.Black, false);
            bool hasSelectionForVertices = HasVertexSelection(myParams);
            // The non-short-circuit | is harmless here because both operands are plain booleans
            // already computed. This path always passes the Static selection status.
            if (viewport.ShowVertices | hasSelectionForVertices) {
                DrawSelectionVertices(myParams, hasSelectionForVertices, devDept.Eyeshot.selectionStatusType.Static);
            }
            if (showNormals) {
                // The contrast color comes from ActiveViewport(), not from the viewport in
                // myParams. The normals use the same line width and color for every entity.
                System.Drawing.Color frameColor = ActiveViewport().Background.GetContrastColor();
                thumbnailSource.SetLineSize(1f, false, false);
                thumbnailSource.SetColorWireframe(frameColor, false);
                // The normals pass passes null shader params and disables simplification (false in
                // the next constructor). Every visible entity is therefore checked in full, even
                // when the scene was drawn simplified.
                devDept.Eyeshot.DrawParams dpPri = new devDept.Eyeshot.DrawParams(viewport, myParams.Blocks, null) { LineWeightFactor = 1f, SelectionLineWeightScaleFactor = 1f, Attributes = new devDept.Eyeshot.GfxAttributes(frameColor), ParentSelected = false, SelectionStatus = myParams.SelectionStatus, PlanarReflections = false };
                devDept.Eyeshot.Environment.DrawEntitiesParams decParams = new devDept.Eyeshot.Environment.DrawEntitiesParams(this, myParams.Entities, dpPri, false);
                // The same three-part test appears in every overlay. Only a progressive, non-final
                // batch that uses separate buffers binds the Main frame buffer before drawing and
                // restores the previous buffers afterwards. Any other case draws into whatever
                // target is already bound.
                if (ShouldUseSeparateBuffers(myParams) && !myParams.isLastBatch && myParams.isProgressiveDrawing) {
                    myParams.RenderContext.ProgDrawCompositingBase.BindTarget(devDept.Graphics.ProgDrawCompositingBase.progDrawFrameBuffer.Main);
                    DrawNormals2(decParams);
                    myParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
                }
                else
                {
                    DrawNormals2(decParams);
                }
            }
            if (showCurveDirection) {
                devDept.Eyeshot.GfxAttributes gfxAttributes;
                // In hidden-lines mode with a single color, curve directions take the hidden-line
                // wire color. In every other case the color is resolved through GfxAttributesColor
                // from the document default color and the layers.
                if (viewport.DisplayMode == devDept.Eyeshot.displayType.HiddenLines && HiddenLines2.ColorMethod == devDept.Eyeshot.hiddenLinesColorMethodType.SingleColor) {
                    gfxAttributes = new devDept.Eyeshot.GfxAttributes(HiddenLines2.WireColor);
                } else {
                    gfxAttributes = new devDept.Eyeshot.GfxAttributesColor(Document.DefaultColor, Layers);
                }
                devDept.Eyeshot.DrawParams dpPri = new devDept.Eyeshot.DrawParams(viewport, myParams.Blocks, myParams.ShaderParams) { LineWeightFactor = 1f, Attributes = gfxAttributes, ParentSelected = false, SelectionStatus = myParams.SelectionStatus, PlanarReflections = false };
                devDept.Eyeshot.Environment.DrawEntitiesParams decParams = new devDept.Eyeshot.Environment.DrawEntitiesParams(this, myParams.Entities, dpPri, simplify);
                thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
                // The flag stays true through both the normal and the halo draw of curve
                // directions. It is cleared only at the end of this block.
                drawingCurveDirection = true;
                if (ShouldUseSeparateBuffers(myParams) && !myParams.isLastBatch && myParams.isProgressiveDrawing) {
                    myParams.RenderContext.ProgDrawCompositingBase.BindTarget(devDept.Graphics.ProgDrawCompositingBase.progDrawFrameBuffer.Main);
                    DrawEntities(decParams);
                    myParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
                }
                else
                {
                    DrawEntities(decParams);
                }
                // A second draw goes into the halo compositing target when compositing is usable
                // for the current status. Static status requires static compositing, and Dynamic
                // status requires dynamic compositing. The flags set below mark this draw as the
                // halo pass. IsDrawingHaloSelection then returns false, so ShouldDrawEntity can
                // report the selected entities as drawable here. For example, with Static status
                // and static compositing available, IsDrawingForHaloStatic becomes true and the
                // static compositing target is used.
                if ((myParams.SelectionStatus == devDept.Eyeshot.selectionStatusType.Static && CanUseStaticSelectionCompositing(viewport)) || (myParams.SelectionStatus == devDept.Eyeshot.selectionStatusType.Dynamic && CanUseDynamicSelectionCompositing(viewport))) {
                    decParams.DrawParams.WireSelectionColor = devDept.Graphics.RenderContextBase.selectionWithoutHaloColor;
                    decParams.DrawParams.IsDrawingForHaloStatic = decParams.isDrawingStaticWithHalo = myParams.SelectionStatus == devDept.Eyeshot.selectionStatusType.Static;
                    decParams.DrawParams.IsDrawingForHaloDynamic = decParams.isDrawingDynamicWithHalo = myParams.SelectionStatus == devDept.Eyeshot.selectionStatusType.Dynamic;
                    // The dynamic target is chosen only when the dynamic halo flag was just set.
                    // Otherwise the static target is used.
                    devDept.Graphics.HaloSelectionCompositingBase haloSelectionCompositing = decParams.isDrawingDynamicWithHalo ? thumbnailSource.dynamicSelectionCompositing : thumbnailSource.staticSelectionCompositing;
                    haloSelectionCompositing.SetTarget();
                    DrawEntities(decParams);
                    ((devDept.Graphics.CompositingBase)haloSelectionCompositing).ResetTarget();
                }
                drawingCurveDirection = false;
            }
        }
        /// <summary>
        /// Draws vertices with the thick-point state, in a color that contrasts with the active
        /// background. When no vertex is selected, DrawParams gets the None status, and
        /// DrawVertices then takes its all-vertices path. Otherwise DrawVertices delegates to
        /// DrawSelectedEntityVertices. The method ends by restoring the NoLights shader, because
        /// ApplyPointState switched to the thick-points shader.
        /// </summary>
        private void DrawSelectionVertices(devDept.Eyeshot.Environment.DrawSceneParams myParams, bool hasSelectionForVertices, devDept.Eyeshot.selectionStatusType selectionStatus) {
            ApplyPointState((Viewport)myParams.Viewport);
            System.Drawing.Color contrastColor = ActiveViewport().Background.GetContrastColor();
            devDept.Eyeshot.GfxAttributes gfxAttributes = new devDept.Eyeshot.GfxAttributes(contrastColor);
            // Example: when hasSelectionForVertices is false, the status stored here is None even
            // though the caller passed Static.
            devDept.Eyeshot.DrawParams dpPri = new devDept.Eyeshot.DrawParams(myParams.Viewport, myParams.Blocks, null) { LineWeightFactor = 1f, SelectionLineWeightScaleFactor = 1f, Attributes = gfxAttributes, ParentSelected = false, SelectionStatus = hasSelectionForVertices ? selectionStatus : devDept.Eyeshot.selectionStatusType.None, PlanarReflections = false };
            devDept.Eyeshot.Environment.DrawEntitiesParams decParams = new devDept.Eyeshot.Environment.DrawEntitiesParams(this, myParams.Entities, dpPri, false);
            decParams.DrawParams.ColorMode = devDept.Eyeshot.colorType.Normal;
            // The selection color and the inside selection color both follow the requested status:
            // the dynamic color for Dynamic, the static color otherwise.
            decParams.DrawParams.InsideSelectionColor = decParams.DrawParams.SelectionColor = selectionStatus == devDept.Eyeshot.selectionStatusType.Dynamic ? Selection.ColorDynamic : Selection.Color;
            if (ShouldUseSeparateBuffers(myParams) && !myParams.isLastBatch && myParams.isProgressiveDrawing) {
                myParams.RenderContext.ProgDrawCompositingBase.BindTarget(devDept.Graphics.ProgDrawCompositingBase.progDrawFrameBuffer.Main);
                DrawVertices(decParams);
                myParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
            }
            else
            {
                DrawVertices(decParams);
            }
            // This test uses the selectionStatus argument, not the status stored in DrawParams.
            // The halo pass therefore runs whenever compositing is usable for that status, even if
            // DrawParams still holds None.
            devDept.Eyeshot.IViewportInternal viewportInternal = myParams.viewportInternal;
            if ((selectionStatus == devDept.Eyeshot.selectionStatusType.Static && CanUseStaticSelectionCompositing(viewportInternal)) || (selectionStatus == devDept.Eyeshot.selectionStatusType.Dynamic && CanUseDynamicSelectionCompositing(viewportInternal))) {
                decParams.DrawParams.IsDrawingForHaloStatic = decParams.isDrawingStaticWithHalo = selectionStatus == devDept.Eyeshot.selectionStatusType.Static;
                decParams.DrawParams.IsDrawingForHaloDynamic = decParams.isDrawingDynamicWithHalo = selectionStatus == devDept.Eyeshot.selectionStatusType.Dynamic;
                devDept.Graphics.HaloSelectionCompositingBase haloSelectionCompositing = decParams.isDrawingDynamicWithHalo ? thumbnailSource.dynamicSelectionCompositing : thumbnailSource.staticSelectionCompositing;
                haloSelectionCompositing.SetTarget();
                System.Drawing.Color newContrastColor;
                System.Drawing.Color newFrameColor;
                // The two colors are saved through out parameters and handed back to
                // SetSelectionColors right after the halo draw. The DrawVertices call in between
                // is bracketed by this save and restore.
                SaveSelectionColors(out newContrastColor, out newFrameColor);
                decParams.DrawParams.SelectionColor = selectionStatus == devDept.Eyeshot.selectionStatusType.Dynamic ? Selection.ColorDynamic : Selection.Color;
                DrawVertices(decParams);
                SetSelectionColors(newContrastColor, newFrameColor);
                ((devDept.Graphics.CompositingBase)haloSelectionCompositing).ResetTarget();
            }
            thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
        }
        /// <summary>
        /// Point size is the viewport's PointSize scaled by the vertical scaling level. For
        /// example, a PointSize of 4 at a height scaling of 1.5 gives 6. The rasterizer state
        /// renders polygons as points, with no culling and no polygon offset.
        /// </summary>
        private void ApplyPointState(Viewport viewport) {
            thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLightsThickPoints, null, false);
            thumbnailSource.SetPointSize(viewport.PointSize * GetScalingLevel().Height, false, false);
            thumbnailSource.SetState(devDept.Graphics.rasterizerStateType.CCW_PolygonPoint_NoCullFace_NoPolygonOffset, false);
        }
        /// <summary>
        /// Identical to ApplyPointState except for the shader: it selects the smooth-points variant
        /// instead of the thick-points one.
        /// </summary>
        private void ApplySmoothPointState(Viewport viewport) {
            thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLightsSmoothPoints, null, false);
            thumbnailSource.SetPointSize(viewport.PointSize * GetScalingLevel().Height, false, false);
            thumbnailSource.SetState(devDept.Graphics.rasterizerStateType.CCW_PolygonPoint_NoCullFace_NoPolygonOffset, false);
        }
        /// <summary>
        /// Draws direction markers for each visible entity that PrepareEntityDrawing accepts. The
        /// attributes are cloned once before the loop and passed to PrepareEntityDrawing together
        /// with this method as a delegate. Lighting is turned off at the start. For each drawn
        /// entity, the line color, the per-entity line weight and the render context on DrawParams
        /// are set before DrawDirection is called.
        /// </summary>
        private void DrawEntities(devDept.Eyeshot.Environment.DrawEntitiesParams myParams) {
            devDept.Eyeshot.DrawParams dp = myParams.DrawParams;
            devDept.Eyeshot.Entities.Entity ent;
            thumbnailSource.SetLighting(false);
            devDept.Eyeshot.GfxAttributes gfxAttributes0 = ((devDept.Eyeshot.GfxAttributes)dp.Attributes.Clone()); bool newForceGray;
            System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack = GetBlockReferenceStack(dp);
            for (int i = 0; i < myParams.entList.Count; i++) {
                ent = myParams.entList[i];
                // The && short-circuits, so PrepareEntityDrawing runs only for entities that
                // passed the visibility test.
                if (IsEntityVisible(myParams.simplify, ent, brStack) && PrepareEntityDrawing(myParams, ent, gfxAttributes0, DrawEntities)) {
                    bool parentSelected = IsSelectedOrParentSelected(dp.ParentSelected, dp, ent);
                    // newForceGray is true only for a selected entity outside halo suppression
                    // (see ShouldDrawEntity). It then drives the camera, the color and the halo
                    // skip for that entity.
                    newForceGray = ShouldDrawEntity(parentSelected, dp);
                    if (!ShouldDrawHalo(newForceGray, myParams)) {
                        UpdateCameraForSelection(dp.Viewport.Camera, newForceGray);
                        SetLineColor(dp, dp.Attributes.GetColor(), newForceGray);
                        thumbnailSource.SetLineSize(GetEntityLineWeight(ent, null, Layers), true, false);
                        ((devDept.Graphics.GraphicsEnvironmentParams)dp).RenderContext = thumbnailSource;
                        ent.DrawDirection(dp);
                    }
                }
            }
        }
        /// <summary>
        /// Takes a fast path and returns the cached visibleAndInFrustum flag only when four things
        /// hold. Simplification is requested, simplifyData exists, the entity is not
        /// AttributeReferenceData, and no block reference is current. Any other case runs the full
        /// IsVisibleAndInFrustum test against the block-reference stack, the layers and the
        /// attribute-reference visibility mode. For example, with simplify false the full test
        /// always runs.
        /// </summary>
        private bool IsEntityVisible(bool simplify, devDept.Eyeshot.Entities.Entity entity, System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack) {
            bool result;
            if (simplify && simplifyData is not null && ((object)entity is not devDept.Eyeshot.Entities.AttributeReferenceData) && (CurrentBlockReference is null)) {
                result = entity.visibleAndInFrustum;
            }
            else {
                result = entity.IsVisibleAndInFrustum(brStack, Layers, AttributeReferenceVisibilityMode);
            }
            return result;
        }
        /// <summary>
        /// A selected parent makes the child count as selected without asking the entity. Because
        /// of the short-circuit, IsSelected is evaluated only when parentSelected is false.
        /// </summary>
        internal bool IsSelectedOrParentSelected<T>(bool parentSelected, T dp, devDept.Eyeshot.Entities.Entity ent) where T : devDept.Eyeshot.DrawParams => parentSelected || ent.IsSelected(dp.Parents, dp.SelectionStatus);

        /// <summary>
        /// True only when the entity counts as selected, DrawParams is not forcing gray, and the
        /// pass is not being left to the halo compositing pass.
        /// </summary>
        internal bool ShouldDrawEntity<T>(bool parentSelected, T dp) where T : devDept.Eyeshot.DrawParams => parentSelected && !dp.ForceGray && !IsDrawingHaloSelection<T>(dp);

        /// <summary>
        /// True when compositing is usable for the current status but this DrawParams is not the
        /// halo pass itself. Example: with Static status, static compositing usable and
        /// IsDrawingForHaloStatic false, the result is true, so selected entities are held back
        /// from the normal pass. Once the halo pass sets IsDrawingForHaloStatic, the result becomes
        /// false.
        /// </summary>
        private bool IsDrawingHaloSelection<T>(T dp) where T : devDept.Eyeshot.DrawParams {
            devDept.Eyeshot.IViewportInternal iViewportInternal = dp.viewportInternal;
            bool result = (!dp.IsDrawingForHaloStatic && CanUseStaticSelectionCompositing(iViewportInternal) && dp.SelectionStatus == devDept.Eyeshot.selectionStatusType.Static) || (!dp.IsDrawingForHaloDynamic && CanUseDynamicSelectionCompositing(iViewportInternal) && dp.SelectionStatus == devDept.Eyeshot.selectionStatusType.Dynamic);
            return result;
        }
        /// <summary>
        /// The order matters. Previous colors are reinitialized first. The rasterizer state is then
        /// chosen, which also updates rsCurrent. Last, either the shader is enabled and its
        /// per-frame constant buffer filled, or, without shader support, the texture environment
        /// mode is reset.
        /// </summary>
        private void PrepareShaders(devDept.Eyeshot.Environment.DrawSceneParams myParams, DisplayModeSettings rsBasedOnDisplayMode, bool reverseCull) {
            thumbnailSource.InitializePreviousColors();
            SetRasterizerState(rsBasedOnDisplayMode, reverseCull);
            if (thumbnailSource.ShadersSupported) {
                thumbnailSource.GetShaderAndEnable(myParams.ShaderParams);
                thumbnailSource.UpdateConstantBufferPerFrame(myParams.ShaderParams);
            }
            else
            {
                thumbnailSource.ResetTextureEnvMode();
            }
        }
        /// <summary>
        /// True when the display-mode settings show edges or internal wires.
        /// </summary>
        private bool HasEdges(DisplayModeSettings rsBasedOnDisplayMode) => rsBasedOnDisplayMode.ShowEdges || (rsBasedOnDisplayMode != null && rsBasedOnDisplayMode.ShowInternalWires);
        /// <summary>
        /// Picks one of four fill states from two tests. Back faces are culled only when the
        /// backface color method is Cull. Polygon offset is used when reverseCull is set or edges
        /// are shown. For example, Cull with edges shown gives CullFaceBack_PolygonOffset, and a
        /// non-Cull method without edges gives NoCullFace_NoPolygonOffset. The result is kept in
        /// rsCurrent so that SetStatesForPrimitive can reapply it for mesh primitives.
        /// </summary>
        private void SetRasterizerState(DisplayModeSettings rsBasedOnDisplayMode, bool reverseCull) {
            bool backfaceColor = (Backfaces.ColorMethod == devDept.Graphics.backfaceColorMethodType.Cull);
            bool showEdgesInsideFaces = (reverseCull || HasEdges(rsBasedOnDisplayMode));
            if (backfaceColor) {
                if (showEdgesInsideFaces) {
                    rsCurrent = devDept.Graphics.rasterizerStateType.CCW_PolygonFill_CullFaceBack_PolygonOffset;
                }
                else
                {
                    rsCurrent = devDept.Graphics.rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset;
                }
            }
            else if (showEdgesInsideFaces)
            {
                rsCurrent = devDept.Graphics.rasterizerStateType.CCW_PolygonFill_NoCullFace_PolygonOffset;
            }
            else
            {
                rsCurrent = devDept.Graphics.rasterizerStateType.CCW_PolygonFill_NoCullFace_NoPolygonOffset;
            }
            thumbnailSource.SetState(rsCurrent, false);
        }
        /// <summary>
        /// Pops the model-view matrix pushed by PreRemoveJitteringForFastZPR. The two calls must be
        /// paired on the same render context, or the model-view stack goes out of balance.
        /// </summary>
        protected void PostRemoveJitteringForFastZPR(devDept.Graphics.RenderContextBase renderContext) {
            renderContext.PopModelView();
        }
        /// <summary>
        /// Pushes the model-view matrix before any change. If removeSceneTransformation is true,
        /// the camera's scene transformation is also removed. Only the push is undone by
        /// PostRemoveJitteringForFastZPR.
        /// </summary>
        protected void PreRemoveJitteringForFastZPR(devDept.Eyeshot.Environment.DrawSceneParams myParams, bool removeSceneTransformation = false) {
            myParams.RenderContext.PushModelView();
            if (removeSceneTransformation) {
                myParams.Viewport.Camera.RemoveSceneTransformation();
            }
        }
        /// <summary>
        /// Maps each display mode to its settings object. Any value not listed falls back to the
        /// Shaded settings.
        /// </summary>
        internal DisplayModeSettings GetDisplayModeSettings(devDept.Eyeshot.displayType displayMode) {
            switch (displayMode) {
                case devDept.Eyeshot.displayType.Wireframe:
                    return Wireframe;
                case devDept.Eyeshot.displayType.Flat:
                    return Flat;
                case devDept.Eyeshot.displayType.Shaded:
                    return Shaded;
                case devDept.Eyeshot.displayType.Rendered:
                    return Rendered;
                case devDept.Eyeshot.displayType.HiddenLines:
                    return HiddenLines;
                default:
                    return Shaded;
            }
        }
        /// <summary>
        /// With a selection status other than None, all work goes to DrawSelectedEntityVertices and
        /// this loop is skipped. Otherwise each visible entity accepted by PrepareEntityDrawing has
        /// its gray state updated and its selection resolved. It is then given unlit colors, which
        /// take force-gray, separate-buffer use and the selection color into account, and draws its
        /// vertices. An entity is skipped when the halo pass will draw it instead.
        /// </summary>
        protected virtual void DrawVertices(devDept.Eyeshot.Environment.DrawEntitiesParams myParams) {
            devDept.Eyeshot.Entities.Entity ent;
            if (myParams.DrawParams.SelectionStatus != devDept.Eyeshot.selectionStatusType.None) {
                DrawSelectedEntityVertices(myParams);
                return;
            }
            devDept.Eyeshot.GfxAttributes gfxAttributes0 = ((devDept.Eyeshot.GfxAttributes)myParams.DrawParams.Attributes.Clone()); bool newForceGray;
            System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack = GetBlockReferenceStack(myParams.DrawParams);
            for (int i = 0; i < myParams.entList.Count; i++)
            {
                ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(brStack, Layers, AttributeReferenceVisibilityMode) && PrepareEntityDrawing(myParams, ent, gfxAttributes0, DrawVertices))
                {
                    UpdateForceGray(myParams.DrawParams, ent);
                    bool parentSelected = IsSelectedOrParentSelected(myParams.DrawParams.ParentSelected, myParams.DrawParams, ent);
                    newForceGray = ShouldDrawEntity(parentSelected, myParams.DrawParams);
                    // The flag is OR-accumulated, so one selected entity marks the whole pass as
                    // having found a selection.
                    myParams.selectionFound |= parentSelected;
                    if (!ShouldDrawHalo(newForceGray, myParams))
                    {
                        UpdateCameraForSelection(myParams.DrawParams.Viewport.Camera, newForceGray);
                        SetUnlitColors(
                            myParams.DrawParams,
                            myParams.DrawParams.Attributes.GetColor(
                                    myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers), myParams.DrawParams.SelectionColor, newForceGray);
                        ((devDept.Eyeshot.Entities.IEntityInternal)ent).DrawVertices(myParams.DrawParams);
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same per-entity steps as DrawVertices. It differs in two ways: it passes
        /// itself to PrepareEntityDrawing, and it asks each entity for DrawSelectedVertices. The
        /// entity therefore decides which of its vertices count as selected.
        /// </summary>
        private void DrawSelectedEntityVertices(devDept.Eyeshot.Environment.DrawEntitiesParams myParams) {
            devDept.Eyeshot.Entities.Entity ent;
            devDept.Eyeshot.GfxAttributes gfxAttributes0 = ((devDept.Eyeshot.GfxAttributes)myParams.DrawParams.Attributes.Clone()); bool newForceGray;
            System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack = GetBlockReferenceStack(myParams.DrawParams);
            for (int i = 0; i < myParams.entList.Count; i++)
            {
                ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(brStack, Layers, AttributeReferenceVisibilityMode) && PrepareEntityDrawing(myParams, ent, gfxAttributes0, DrawSelectedEntityVertices))
                {
                    UpdateForceGray(myParams.DrawParams, ent);
                    bool parentSelected = IsSelectedOrParentSelected(myParams.DrawParams.ParentSelected, myParams.DrawParams, ent);
                    newForceGray = ShouldDrawEntity(parentSelected, myParams.DrawParams);
                    myParams.selectionFound |= parentSelected;
                    if (!ShouldDrawHalo(newForceGray, myParams))
                    {
                        UpdateCameraForSelection(myParams.DrawParams.Viewport.Camera, newForceGray);
                        SetUnlitColors(
                            myParams.DrawParams,
                            myParams.DrawParams.Attributes.GetColor(
                                    myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers), myParams.DrawParams.SelectionColor, newForceGray);
                        ent.DrawSelectedVertices(myParams.DrawParams);
                    }
                }
            }
        }
        /// <summary>
        /// Walks only visible entities and does no color or selection handling of its own. A block
        /// reference first draws its contents through this same method, passed as a delegate, which
        /// recurses into nested blocks. DrawNormals is then also called on the block reference
        /// itself.
        /// </summary>
        private void DrawNormals2(devDept.Eyeshot.Environment.DrawEntitiesParams myParams) {
            System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack = GetBlockReferenceStack(myParams.DrawParams);
            for (int i = 0; i < myParams.entList.Count; i++)
            {
                devDept.Eyeshot.Entities.Entity ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(brStack, Layers, AttributeReferenceVisibilityMode))
                {
                    // A block reference is not excluded after the recursive draw, so it reaches
                    // the DrawNormals call below as well.
                    if (ent is devDept.Eyeshot.Entities.BlockReference)
                    {
                        ((devDept.Eyeshot.Entities.BlockReference)ent).Draw(myParams, DrawNormals2);
                    }
                    ((devDept.Eyeshot.Entities.IEntityInternal)ent).DrawNormals(myParams.DrawParams);
                }
            }
        }
        /// <summary>
        /// True only for entities whose nature is Polygon, Surface or Solid. Any other nature
        /// returns false.
        /// </summary>
        private bool IsFaceBasedEntity(devDept.Eyeshot.Entities.Entity ent) => ent.entityNature == devDept.Eyeshot.Entities.entityNatureType.Polygon || ent.entityNature == devDept.Eyeshot.Entities.entityNatureType.Surface || ent.entityNature == devDept.Eyeshot.Entities.entityNatureType.Solid;
        /// <summary>
        /// This method and the dispatchers below are static one-line forwarders with the same
        /// (Entity, DrawForSelectionParams) signature, so any of them fits one delegate type. Each
        /// calls a different selection-drawing method on the entity.
        /// </summary>
        internal static void DrawForSelectionEntity(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ((devDept.Eyeshot.Entities.IEntityInternal)ent).DrawForSelection(myParams);
        }
        internal static void DispatchSelectionFaces(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionFaces(myParams);
        }
        internal static void DispatchSelectionEdges(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionEdges(myParams);
        }
        internal static void DispatchSelectionVertices(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionVertices(myParams);
        }
        internal static void DispatchSelectionSubCurves(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionSubCurves(myParams);
        }
        internal static void DispatchSelectionSubContours(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionSubContours(myParams);
        }
        internal static void DispatchSelectionSketchPoints(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionSketchPoints(myParams);
        }
        internal static void DispatchSelectionSketchCurves(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionSketchCurves(myParams);
        }
        internal static void DispatchSelectionWireframe(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Environment.DrawForSelectionParams myParams) {
            ent.DrawForSelectionWireframe(myParams);
        }
        /// <summary>
        /// Draws visible entities as wireframe. SetWireframeAttributes may replace ent and update
        /// parentSelected through its ref parameters, and parentSelected carries over between
        /// iterations. Frozen entities and excluded sketch entities are not drawn. EndBufferedLines
        /// runs once after the loop.
        /// </summary>
        private void DrawWireSelection(devDept.Eyeshot.Environment.DrawEntitiesParams myParams) {
            devDept.Eyeshot.Entities.Entity ent;
            devDept.Eyeshot.Environment.GfxAttributesWire gfxAttributes0 = ((devDept.Eyeshot.Environment.GfxAttributesWire)myParams.DrawParams.Attributes.Clone());
            int limit = myParams.entList.Count;
            bool parentSelected = false;
            System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack = GetBlockReferenceStack(myParams.DrawParams);
            for (int i = 0; i < limit; i++) {
                ent = myParams.entList[i];
                if (IsEntityVisible(myParams.simplify, ent, brStack) && SetWireframeAttributes(myParams, gfxAttributes0, ref ent, ref parentSelected, DrawWireSelection))
                {
                    // The color is resolved before the frozen and sketch checks, because the
                    // transparency test below needs it.
                    var color = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers);
                    if (!IsFrozenEntity(ent, myParams) && !IsSketchEntityExcluded(ent, myParams)) {
                        // Example: an entity with alpha 128 and AccurateTransparency off sets
                        // transparencyFound and is skipped here. The exception is when separate
                        // buffers are in use and IsGrayMinFr holds for the entity; it is then
                        // drawn now. Opaque entities with alpha 255 always fall through to
                        // DrawWireframeEntity.
                        if (color.A != 255 && !AccurateTransparency) {
                            if (!(myParams.shouldUseSeparateBuffers && devDept.Eyeshot.NestedEntity.IsGrayMinFr(ent))) {
                                myParams.transparencyFound = true;
                                continue;
                            }
                        }
                        DrawWireframeEntity(myParams, parentSelected, ent, color);
                    }
                }
            }
            EndBufferedLines();
        }
        /// <summary>
        /// Draws flat-shaded entities starting at GetStartIndex rather than at zero.
        /// ShouldDrawFlatEntity is called with the transparency check enabled, so transparent
        /// entities are flagged and left out of this pass. Selected or force-gray entities go
        /// through DrawFlatSelected, and every other entity through DrawFlat. The texture length is
        /// reset to zero after the loop, so no entity's value outlives the pass.
        /// </summary>
        private void DrawFlatEntities(devDept.Eyeshot.Environment.DrawEntitiesParams myParams) {
            devDept.Eyeshot.Entities.Entity ent;
            devDept.Eyeshot.Environment.GfxAttributesWire gfxAttributes0 = ((devDept.Eyeshot.Environment.GfxAttributesWire)myParams.DrawParams.Attributes.Clone());
            int limit = myParams.entList.Count;
            bool parentSelected = false;
            System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack = GetBlockReferenceStack(myParams.DrawParams);
            for (int i = GetStartIndex(myParams); i < limit; i++) {
                ent = myParams.entList[i];
                if (IsEntityVisible(myParams.simplify, ent, brStack) && SetWireframeAttributes(myParams, gfxAttributes0, ref ent, ref parentSelected, DrawFlatEntities) && ShouldDrawFlatEntity(myParams, parentSelected, ent, true)) {
                    // Runs for every entity that passed the three tests, before the frozen, sketch
                    // and halo exclusions.
                    ApplyTextureLength(myParams, ent);
                    if (!IsFrozenEntity(ent, myParams) && !IsSketchEntityExcluded(ent, myParams) && !ShouldDrawHalo(parentSelected, myParams)) {
                        if ((parentSelected || myParams.DrawParams.ForceGray)) {
                            if (myParams.isDrawingWithHalo) {
                                // Only the back color is applied, as the back ambient material
                                // color. The front halo color returned here is not used in this
                                // branch.
                                GetHaloColors(ent, out System.Drawing.Color colorWithHalo, out System.Drawing.Color colorWithHaloBack);
                                thumbnailSource.SetMaterialBackAmbient(colorWithHaloBack, false);
                            }
                            ((devDept.Eyeshot.Entities.IEntityInternal)ent).DrawFlatSelected(myParams.DrawParams);
                        }
                        else
                            ((devDept.Eyeshot.Entities.IEntityInternal)ent).DrawFlat(myParams.DrawParams);
                    }
                }
            }
            thumbnailSource.SetTextureLength(0f);
            EndBufferedLines();
        }
        /// <summary>
        /// Every path ends with a texture length set, so an entity without a textured material
        /// never inherits the previous entity's length. When the entity uses the material texture
        /// length, the material named in the attributes is looked up if the name is non-empty. That
        /// material is then given to the entity's GetMaterial together with Materials and Layers.
        /// The texture length comes from the resolved material only if it has a texture; in any
        /// other case it is zero.
        /// </summary>
        private void ApplyTextureLength(devDept.Eyeshot.Environment.DrawEntitiesParams myParams, devDept.Eyeshot.Entities.Entity ent) {
            if (ent.UseMaterialTextureLength) {
                devDept.Eyeshot.Material mat = null;
                if (!string.IsNullOrEmpty(myParams.DrawParams.Attributes.MaterialName)) {
                    mat = ((devDept.Eyeshot.EyeshotKeyedCollection<devDept.Eyeshot.Material>)Materials)[myParams.DrawParams.Attributes.MaterialName];
                }
                devDept.Eyeshot.Material matLocal = ent.GetMaterial(Materials, Layers, mat);
                if (matLocal?.Texture != null) {
                    SetTextureLengthForMaterial(matLocal?.Name);
                }
                else
                {
                    RenderContext.SetTextureLength(0f);
                }
            }
            else
            {
                RenderContext.SetTextureLength(0f);
            }
        }
        /// <summary>
        /// Draws only transparent entities, starting at GetStartIndex. Calling ShouldDrawFlatEntity
        /// with the check disabled makes it return false for opaque entities. An entity must also
        /// pass four exclusions: frozen, excluded sketch entity, halo, and skipped in the Z-buffer
        /// pass. Visibility uses the full test, with no simplified fast path. Each accepted entity
        /// gets its texture length and is handed to the caller-supplied callback, together with its
        /// wire attributes.
        /// </summary>
        private void DrawFastTransparency(devDept.Eyeshot.Environment.DrawEntitiesParams myParams) {
            devDept.Eyeshot.Entities.Entity ent;
            devDept.Eyeshot.Environment.GfxAttributesWire gfxAttributes0 = ((devDept.Eyeshot.Environment.GfxAttributesWire)myParams.DrawParams.Attributes.Clone());
            int limit = myParams.entList.Count;
            bool parentSelected = false;
            System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> brStack = GetBlockReferenceStack(myParams.DrawParams);
            for (int i = GetStartIndex(myParams); i < limit; i++) {
                ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(brStack, Layers, AttributeReferenceVisibilityMode) && SetWireframeAttributes(myParams, gfxAttributes0, ref ent, ref parentSelected, DrawFastTransparency) && ShouldDrawFlatEntity(myParams, parentSelected, ent, false) && !IsFrozenEntity(ent, myParams) && !IsSketchEntityExcluded(ent, myParams) && !ShouldDrawHalo(parentSelected, myParams) && !IsSkippedInZBufferPass(ent, myParams)) {
                    ApplyTextureLength(myParams, ent);
                    myParams.drawFastTransparencyEntityCallBack.Invoke(myParams.DrawParams, ent, ((devDept.Eyeshot.Environment.GfxAttributesWire)myParams.DrawParams.Attributes));
                }
            }
            RenderContext.SetTextureLength(0f);
            EndBufferedLines();
        }
        /// <summary>
        /// An empty virtual hook, called from ShouldDrawFlatEntity before the transparency and
        /// color decisions. Through its ref parameter an override can change parentSelected for
        /// that entity.
        /// </summary>
        internal virtual void ProcessEntityDrawing(devDept.Eyeshot.Environment.DrawEntitiesParams myParams, devDept.Eyeshot.Entities.Entity ent, ref bool parentSelected) {
        }
        /// <summary>
        /// Maps the entity's halo mode to a front color and a back color. Thin and Thick each have
        /// their own pair. None, and any value not listed, use the without-halo color for both
        /// outputs.
        /// </summary>
        private static void GetHaloColors(devDept.Eyeshot.Entities.Entity ent, out System.Drawing.Color colorWithHalo, out System.Drawing.Color colorWithHaloBack) {
            switch (ent.HaloMode) {
                case devDept.Eyeshot.Entities.haloType.None:
                    colorWithHalo = devDept.Graphics.RenderContextBase.selectionWithoutHaloColor;
                    colorWithHaloBack = devDept.Graphics.RenderContextBase.selectionWithoutHaloColor;
                    break;
                case devDept.Eyeshot.Entities.haloType.Thin:
                    colorWithHalo = devDept.Graphics.RenderContextBase.selectionWithHaloColor;
                    colorWithHaloBack = devDept.Graphics.RenderContextBase.selectionWithHaloBackColor;
                    break;
                case devDept.Eyeshot.Entities.haloType.Thick:
                    colorWithHalo = devDept.Graphics.RenderContextBase.selectionWithThickHaloColor;
                    colorWithHaloBack = devDept.Graphics.RenderContextBase.selectionWithThickHaloBackColor;
                    break;
                default:
                    colorWithHalo = devDept.Graphics.RenderContextBase.selectionWithoutHaloColor;
                    colorWithHaloBack = devDept.Graphics.RenderContextBase.selectionWithoutHaloColor;
                    break;
            }
        }
        /// <summary>
        /// Decides whether the flat or transparency pass draws the entity and, if so, sets its
        /// states. An entity counts as transparent when its alpha is not 255 or its named material
        /// is transparent. UpdatePictureTransparency and the ProcessEntityDrawing hook may adjust
        /// this. With separate buffers, IsGrayMinFr entities are not treated as transparent. With
        /// halo drawing, selected entities are not treated as transparent.
        /// </summary>
        private bool ShouldDrawFlatEntity(devDept.Eyeshot.Environment.DrawEntitiesParams myParams, bool parentSelected, devDept.Eyeshot.Entities.Entity ent, bool disableTransparencyCheck) {
            bool transparency;
            System.Drawing.Color color = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers);
            string material = myParams.DrawParams.Attributes.MaterialName;
            transparency = color.A != 255 || (!string.IsNullOrEmpty(material) && ((devDept.Eyeshot.EyeshotKeyedCollection<devDept.Eyeshot.Material>)Materials)[myParams.DrawParams.Attributes.MaterialName].IsTransparent());
            UpdatePictureTransparency(ent, ref transparency);
            ProcessEntityDrawing(myParams, ent, ref parentSelected);
            if (myParams.shouldUseSeparateBuffers) {
                transparency &= !devDept.Eyeshot.NestedEntity.IsGrayMinFr(ent);
            }
            if (myParams.isDrawingWithHalo) {
                transparency = transparency && !parentSelected;
            }
            // In the flat pass (true), a transparent entity is deferred unless
            // AccurateTransparency is on and the entity is not polygonal. For example, alpha 100
            // with AccurateTransparency on and a non-polygonal entity still returns true. In the
            // transparency pass (false), an opaque entity returns false.
            if (disableTransparencyCheck) {
                if (transparency && (!AccurateTransparency || ent.IsPolygonal())) {
                    myParams.transparencyFound = true;
                    return false;
                }
            }
            else if (!transparency)
            {
                return false;
            }
            // Only a selected polygonal entity uses SelectionColor as its frame color; every other
            // entity uses WireSelectionColor. When drawing with halo, a selected entity takes the
            // front halo color for its mode instead.
            System.Drawing.Color frameColor = (parentSelected && ent.IsPolygonal()) ? myParams.DrawParams.SelectionColor : myParams.DrawParams.WireSelectionColor;
            if (parentSelected && myParams.isDrawingWithHalo) {
                GetHaloColors(ent, out frameColor, out _);
            }
            // The primitive type is stored in the shader params only when shaders are supported.
            // Without shader support, the texture is closed instead.
            devDept.Graphics.shaderPrimitiveType primitiveType = ent.GetPrimitiveTypeForFlat(myParams.DrawParams);
            if (thumbnailSource.ShadersSupported) {
                myParams.DrawParams.ShaderParams.PrimitiveType = primitiveType;
            }
            if (!thumbnailSource.ShadersSupported) {
                thumbnailSource.CloseTexture(false);
            }
            // The caller-chosen state function receives the primitive type, colors, material,
            // frame color and selection flags. The method returns true only after this call, which
            // tells the caller to draw the entity.
            myParams.SetStatesFunc(primitiveType, myParams.DrawParams, color, material, frameColor, parentSelected, ent.SelectedInternal());
            return true;
        }
        /// <summary>
        /// One candidate for SetStatesFunc, since its signature matches. A mesh reapplies the
        /// rasterizer state saved in rsCurrent and an unlit shader chosen for the material. Lines
        /// switch to thick lines and points to thick points. Any other type changes no state here.
        /// Wire colors are set afterwards in every case.
        /// </summary>
        private void SetStatesForPrimitive(devDept.Graphics.shaderPrimitiveType primitiveType, devDept.Eyeshot.DrawParams dp, System.Drawing.Color attributesColor, string materialName, System.Drawing.Color selectionColor, bool parentSelected, bool selectedInternal) {
            switch (primitiveType) {
                case devDept.Graphics.shaderPrimitiveType.Mesh:
                    thumbnailSource.SetState(rsCurrent, false);
                    SetShaderForMaterial(materialName, false, parentSelected);
                    break;
                case devDept.Graphics.shaderPrimitiveType.LineList:
                    thumbnailSource.EnableThickLines();
                    break;
                case devDept.Graphics.shaderPrimitiveType.PointList:
                    thumbnailSource.EnableThickPoints();
                    break;
            }
            SetWireColors(dp, attributesColor, selectionColor, parentSelected);
        }
        /// <summary>
        /// Starts from Standard when lighting is on and NoLights when it is off. A textured variant
        /// is chosen only when the name is non-empty, the entity is not selected, and the material
        /// has a texture image. So a selected entity is never textured here. The material's texture
        /// is bound before the shader is set. Example: lighting off with a texture and an alpha map
        /// gives NoLightsTextureAlphaMap.
        /// </summary>
        private void SetShaderForMaterial(string materialName, bool lighting, bool parentSelected) {
            devDept.Graphics.shaderType shader = lighting ? devDept.Graphics.shaderType.Standard : devDept.Graphics.shaderType.NoLights;
            if (!string.IsNullOrEmpty(materialName) && !parentSelected) {
                devDept.Eyeshot.Material mat = ((devDept.Eyeshot.EyeshotKeyedCollection<devDept.Eyeshot.Material>)Materials)[materialName];
                if (mat.TextureImage != null) {
                    mat.SetTexture(thumbnailSource);
                    if (mat.AlphaMapImage != null) {
                        shader = lighting ? devDept.Graphics.shaderType.StandardTextureAlphaMap : devDept.Graphics.shaderType.NoLightsTextureAlphaMap;
                    }
                    else
                    {
                        shader = lighting ? devDept.Graphics.shaderType.StandardTexture : devDept.Graphics.shaderType.NoLightsTexture;
                    }
                }
            }
            thumbnailSource.SetShader(shader, null, false);
        }
        /// <summary>
        /// Sets states for a lit draw of one primitive. A mesh is lit unless it is selected through
        /// its parent, not internally selected, and not drawn for halo. In that case it is drawn
        /// unlit in its selection colors, with the camera updated for selection. Lines and points
        /// are always unlit and thick. Any other primitive type returns without changing state.
        /// </summary>
        private void DrawLitPrimitive(devDept.Graphics.shaderPrimitiveType primitiveType, devDept.Eyeshot.DrawParams dp, System.Drawing.Color attributesColor, string materialName, System.Drawing.Color selectionColor, bool parentSelected, bool selectedInternal) {
            switch (primitiveType) {
                // The default label sits first, but C# matches case labels regardless of their
                // order, so only unlisted types reach it.
                default: return;
                case devDept.Graphics.shaderPrimitiveType.Mesh:
                    if (parentSelected && !selectedInternal && !dp.IsDrawingForHalo) {
                        thumbnailSource.SetLighting(false);
                        thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
                        UpdateCameraForSelection(dp.Viewport.Camera, parentSelected);
                        SetUnlitColors(dp, attributesColor, selectionColor, parentSelected);
                    }
                    else
                    {
                        thumbnailSource.SetLighting(true);
                        SetLitColors(dp, attributesColor, selectionColor, parentSelected);
                        SetShaderForMaterial(materialName, true, parentSelected);
                    }
                    break;
                case devDept.Graphics.shaderPrimitiveType.LineList:
                    thumbnailSource.SetLighting(false);
                    thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
                    thumbnailSource.EnableThickLines();
                    UpdateCameraForSelection(dp.Viewport.Camera, parentSelected);
                    SetUnlitColors(dp, attributesColor, selectionColor, parentSelected);
                    break;
                case devDept.Graphics.shaderPrimitiveType.PointList:
                    thumbnailSource.SetLighting(false);
                    thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
                    thumbnailSource.EnableThickPoints();
                    UpdateCameraForSelection(dp.Viewport.Camera, parentSelected);
                    SetUnlitColors(dp, attributesColor, selectionColor, parentSelected);
                    break;
            }
        }
        /// <summary>
        /// The flat-shading counterpart of DrawLitPrimitive. It sets wire colors for unlit
        /// primitives and flat colors for lit meshes, and it makes no camera update. The halo flag
        /// plays no part in choosing between lit and unlit meshes. A lit mesh also gets its
        /// attribute color as the back diffuse material color, so its back faces take that color as
        /// well.
        /// </summary>
        private void DrawFlatPrimitive(devDept.Graphics.shaderPrimitiveType primitiveType, devDept.Eyeshot.DrawParams dp, System.Drawing.Color attributesColor, string materialName, System.Drawing.Color selectionColor, bool parentSelected, bool selectedInternal) {
            switch (primitiveType) {
                default: return;
                case devDept.Graphics.shaderPrimitiveType.Mesh:
                    if (parentSelected && !selectedInternal) {
                        thumbnailSource.SetLighting(false);
                        thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
                        SetWireColors(dp, attributesColor, selectionColor, parentSelected);
                    }
                    else
                    {
                        thumbnailSource.SetLighting(true);
                        SetFlatColors(dp, attributesColor, selectionColor, parentSelected);
                        SetShaderForMaterial(materialName, true, parentSelected);
                        thumbnailSource.SetMaterialBackDiffuse(attributesColor, false);
                    }
                    break;
                case devDept.Graphics.shaderPrimitiveType.LineList:
                    thumbnailSource.SetLighting(false);
                    thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
                    thumbnailSource.EnableThickLines();
                    SetWireColors(dp, attributesColor, selectionColor, parentSelected);
                    break;
                case devDept.Graphics.shaderPrimitiveType.PointList:
                    thumbnailSource.SetLighting(false);
                    thumbnailSource.SetShader(devDept.Graphics.shaderType.NoLights, null, false);
                    thumbnailSource.EnableThickPoints();
                    SetWireColors(dp, attributesColor, selectionColor, parentSelected);
                    break;
            }
        }
        /// <summary>
        /// Chooses between the entity's selected and normal draw only by parentSelected. Any color
        /// or state setup must already be in place before this call.
        /// </summary>
        private void DrawEntity(devDept.Eyeshot.DrawParams dp, devDept.Eyeshot.Entities.Entity ent, bool parentSelected, devDept.Eyeshot.Environment.GfxAttributesWire gfxAttributes0) {
            if (parentSelected) {
                ((devDept.Eyeshot.Entities.IEntityInternal)ent).DrawSelected(dp);
            }
            else
            {
                ((devDept.Eyeshot.Entities.IEntityInternal)ent).Draw(dp);
            }
        }
    }
}
