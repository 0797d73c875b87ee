/*
 * Applies colors and materials to entities for the rendered, wireframe, textured, material, flat
 * and unlit drawing paths, and resolves an entity's color, transparency and line weight through
 * its byEntity, byParent or byLayer method. DrawViewport2 draws the per-viewport overlay pass
 * after the scene. It can switch the viewport to Flat display for the selection z-buffer, then
 * draws origin symbols, the manipulator, view cube, size indicator, rotation center, zoom
 * rectangle, diagnostic and fps textures, overlays, the magnifier and an optional black quad. When
 * smooth UI compositing is available, UI drawing goes into a multisample target between
 * SetMSTarget/ResetTarget pairs, and that target is composited over the viewport frame buffer near
 * the end. DrawTempEntities turns temporary entities into meshes, triangles or segments, and
 * restores the render context's line width, point size, wire color and blend state afterward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Diagnostic;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Uses the selection material when selected and the high-quality render material
        /// otherwise. With setInside, both materials are stored on the draw params and
        /// UseCallerMaterial makes inner parts use them instead of their own colors.
        /// </summary>
        private void ApplyRenderedColor(RenderParams renderParams, devDept.Eyeshot.Entities.entityNatureType nature, Color color, bool selected, bool setInside)
        {
            SetCameraProjection(((DrawParams)renderParams).Viewport.Camera, selected);
            Material material = selected ? ((DrawParams)renderParams).SelectionMaterial : renderParams.hqrData.Material;
            if (setInside)
            {
                ((DrawParams)renderParams).InsideSelectionMaterial = material;
                ((DrawParams)renderParams).InsideMaterial = renderParams.hqrData.Material;
                ((DrawParams)renderParams).ColorMode = colorType.UseCallerMaterial;
            }
            ((GraphicsEnvironmentParams)renderParams).RenderContext.SetColorRenderedInternal(nature, material, selected, renderParams);
        }

        /// <summary>
        /// Sets the wire color to the selection color or the entity color. The inside colors and
        /// color mode change only when selected, so an unselected call leaves whatever inside
        /// values were set before.
        /// </summary>
        private void ApplyWireframeSelectionColor(DrawParams drawParams, Color color, bool selected)
        {
            renderContext.SetColorWireframe(selected ? drawParams.WireSelectionColor : color);
            drawParams.Selected = selected;
            if (selected)
            {
                drawParams.InsideSelectionColor = drawParams.WireSelectionColor;
                drawParams.InsideColor = color;
                drawParams.ColorMode = colorType.DefaultColor;
            }
        }

        /// <summary>
        /// For an unselected textured material, the shader depends on the alpha map: per_pixelWire
        /// when one exists, per_pixelWireNoTex otherwise. The texture is bound before any color is
        /// set. When unselected, only the front ambient color is set from the diffuse.
        /// </summary>
        private void ApplyTexturedMaterialColor(ShaderParameters shaderParams, DrawParams drawParams, devDept.Eyeshot.Entities.entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInside)
        {
            SetCameraProjection(drawParams.Viewport.Camera, selected);
            if (!selected && material.TextureImage != null)
            {
                renderContext.SetShader(material.AlphaMapImage != null ? shaderType.per_pixelWire : shaderType.per_pixelWireNoTex, shaderParams);
                material.SetTexture(renderContext);
            }
            if (selected)
            {
                Color diffuse = material.Diffuse;
                // FromArgb(alpha, color) keeps the selection RGB and takes the material's alpha,
                // so a transparent material stays transparent when highlighted. For example,
                // diffuse alpha 128 with a red selection color gives ARGB(128, 255, 0, 0).
                Color color = Color.FromArgb(diffuse.A, selectionColor);
                if (setInside)
                {
                    drawParams.InsideColor = material.Diffuse;
                    drawParams.InsideSelectionColor = color;
                    drawParams.ColorMode = colorType.UseCallerShaderAndEntityNatureColorWireframe;
                }
                ((GraphicsEnvironmentParams)drawParams).RenderContext.SetColorWireframe(color);
            }
            else
            {
                ((GraphicsEnvironmentParams)drawParams).RenderContext.SetMaterialFrontAmbient(material.Diffuse);
            }
        }

        /// <summary>
        /// Uses the same texture setup as ApplyTexturedMaterialColor. An unselected material here
        /// sets both front ambient/diffuse and back diffuse from its diffuse color. Selection uses
        /// the DefaultColorShaderOrEntityNatureColorWireframe mode.
        /// </summary>
        private void ApplyMaterialColors(ShaderParameters shaderParams, DrawParams drawParams, devDept.Eyeshot.Entities.entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInside)
        {
            SetCameraProjection(drawParams.Viewport.Camera, selected);
            if (!selected && material.TextureImage != null)
            {
                renderContext.SetShader(material.AlphaMapImage != null ? shaderType.per_pixelWire : shaderType.per_pixelWireNoTex, shaderParams);
                material.SetTexture(renderContext);
            }
            Color color;
            if (!selected)
            {
                color = material.Diffuse;
            }
            else
            {
                Color diffuse = material.Diffuse;
                color = Color.FromArgb(diffuse.A, selectionColor);
            }
            // color2 holds the same value as color. It is used for both the selected and
            // unselected branches below.
            Color color2 = color;
            if (selected)
            {
                ((GraphicsEnvironmentParams)drawParams).RenderContext.SetColorWireframe(color2);
                if (setInside)
                {
                    drawParams.InsideSelectionColor = color2;
                    drawParams.InsideColor = material.Diffuse;
                    drawParams.ColorMode = colorType.DefaultColorShaderOrEntityNatureColorWireframe;
                }
            }
            else
            {
                ((GraphicsEnvironmentParams)drawParams).RenderContext.SetMaterialFrontAmbientAndDiffuse(color2);
                ((GraphicsEnvironmentParams)drawParams).RenderContext.SetMaterialBackDiffuse(color2);
            }
        }

        /// <summary>
        /// Colors come from entityColor alone, and the material argument is not read. Unselected
        /// entities get the color as front ambient/diffuse and back diffuse. Selected ones get it
        /// as the wire color.
        /// </summary>
        private void ApplyFlatColor(ShaderParameters shaderParams, DrawParams drawParams, devDept.Eyeshot.Entities.entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInside)
        {
            SetCameraProjection(drawParams.Viewport.Camera, selected);
            // Alpha comes from the entity color. A half-transparent entity (alpha 127) selected
            // with blue becomes ARGB(127, 0, 0, 255).
            Color color = selected ? Color.FromArgb(entityColor.A, selectionColor) : entityColor;
            if (selected)
            {
                renderContext.SetColorWireframe(color);
                if (setInside)
                {
                    drawParams.InsideColor = entityColor;
                    drawParams.InsideSelectionColor = color;
                    drawParams.ColorMode = colorType.DefaultColorShaderOrEntityNatureColorWireframe;
                }
            }
            else
            {
                renderContext.SetMaterialFrontAmbientAndDiffuse(color);
                renderContext.SetMaterialBackDiffuse(color);
            }
        }

        /// <summary>
        /// Lighting is switched off and the wire color is set in both states. The inside values are
        /// written only when selected and setInside are both true. The non-short-circuit &amp; on
        /// two bools gives the same result as &amp;&amp;.
        /// </summary>
        private void ApplyUnlitColor(ShaderParameters shaderParams, DrawParams drawParams, devDept.Eyeshot.Entities.entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInside)
        {
            SetCameraProjection(drawParams.Viewport.Camera, selected);
            Color color = selected ? Color.FromArgb(entityColor.A, selectionColor) : entityColor;
            ((GraphicsEnvironmentParams)drawParams).RenderContext.SetLighting(false);
            renderContext.SetColorWireframe(color);
            if (selected & setInside)
            {
                drawParams.InsideColor = entityColor;
                drawParams.InsideSelectionColor = color;
                drawParams.ColorMode = colorType.DefaultColor;
            }
        }

        /// <summary>
        /// A resolved material decides transparency by itself. Without one, any color alpha below
        /// 255 counts as transparent, so alpha 254 returns true. The parent must be null or a
        /// BlockReference, because the explicit cast throws InvalidCastException for other entity
        /// types.
        /// </summary>
        internal static bool IsEntityTransparent(Entity entity, Entity parent, LayerKeyedCollection layers, MaterialKeyedCollection materials, Workspace workspace)
        {
            Material material = entity.GetMaterial((BlockReference)parent, layers, materials);
            if (material != null)
            {
                return material.IsTransparent();
            }
            // A null workspace passes a null document to GetColor through the ?. operator.
            return entity.GetColor((BlockReference)parent, layers, workspace?.Document).A < byte.MaxValue;
        }

        /// <summary>
        /// Resolution climbs at most one level. The parent is resolved with a null parent of its
        /// own, so a byParent parent falls back to its own layer color.
        /// </summary>
        internal static Color ResolveEntityColor(Entity entity, Entity parent, LayerKeyedCollection layers, MaterialKeyedCollection materials)
        {
            //Entity specific
            switch (entity.ColorMethod)
            {
                case colorMethodType.byEntity:
                    // A non-empty material name takes precedence over the entity's Color. The
                    // material is looked up by name in the given collection, and its diffuse color
                    // is returned.
                    if (string.IsNullOrEmpty(entity.MaterialName))
                        return entity.Color;
                    else
                        return materials.GetItemFast(entity.MaterialName).Diffuse;
                case colorMethodType.byParent:
                    // Without a parent, byParent behaves like byLayer and uses the entity's own
                    // layer.
                    if (parent != null)
                        return ResolveEntityColor(parent, null, layers, materials);
                    else
                        return ResolveLayerColor(layers.GetItemFast(entity.LayerName), materials);
                // Covers byLayer and any other ColorMethod value.
                default: //byLayer
                    return ResolveLayerColor(layers.GetItemFast(entity.LayerName), materials);
            }
        }

        internal static Color ResolveEntityColor(Entity entity, Entity parent, LayerKeyedCollection layers, Material material)
        {
            // This builds a one-item collection so the collection-based overload can be reused.
            // The material is added whenever one is given.
            MaterialKeyedCollection materials = new MaterialKeyedCollection();
            if (material != null)
                materials.Add(material);

            // The collection-based overload does the actual resolution, so both overloads follow
            // the same byEntity/byParent/byLayer rules.
            return ResolveEntityColor(entity, parent, layers, materials);
        }

        /// <summary>
        /// A layer with a material name returns that material's diffuse color. Otherwise it returns
        /// the layer's Color. The layer argument must be non-null, since its MaterialName is read
        /// directly.
        /// </summary>
        static private Color ResolveLayerColor(Layer layer, MaterialKeyedCollection materials)
        {
            if (string.IsNullOrEmpty(layer.MaterialName))
                return layer.Color;
            else
                return materials[layer.MaterialName].Diffuse;
        }

        /// <summary>
        /// Instance method to retrieve an entity's desired lineWeight.
        /// </summary>
        /// <param name="ent">Entity.</param>
        /// <param name="parent">Entity's parent.</param>
        /// <param name="layers">LayerKeyedCollection to which entity belong to.</param> 
        protected static float GetEntityLineWeight(Entity ent, Entity parent, LayerKeyedCollection layers)
        {
            // The layer weight is read first for every method, so the entity's layer must exist in
            // layers even when the method is byEntity.
            float lineWeight = layers[ent.LayerName].LineWeight; //default

            //Entity specific
            switch (ent.LineWeightMethod)
            {
                // byEntity replaces the layer value with the entity's own LineWeight.
                case colorMethodType.byEntity:
                    lineWeight = ent.LineWeight;
                    break;

                // byParent recurses once with a null parent. A missing parent, or a byParent
                // parent, ends up with a layer weight. byLayer and other values keep the layer
                // weight.
                case colorMethodType.byParent:
                    if (parent != null)
                        lineWeight = GetEntityLineWeight(parent, null, layers);
                    break;
            }

            return lineWeight;
        }

        #region DrawOMWithPreview
        /// <summary>
        /// Forces both selection colors opaque while the manipulator draws, then restores them. For
        /// example, a selection color with alpha 100 is drawn at alpha 255. The colors are restored
        /// before the compositing target is reset.
        /// </summary>
        protected internal virtual void DrawOMWithPreview(DrawSceneParams data)
        {
            ActiveManipulator.ParentViewport = (Viewport)data.Viewport;
            ((Viewport)data.Viewport).SetViewportForOrthographicCamera(0.001f, 1f);

            Color selectionColor = Selection.Color;
            Color dynamicSelectionColor = Selection.ColorDynamic;
            // FromArgb(255, color) keeps RGB and replaces only alpha.
            Selection.Color = Color.FromArgb(255, selectionColor);
            Selection.ColorDynamic = Color.FromArgb(255, dynamicSelectionColor);

            ActiveManipulator.Prepare(data);
            ActiveManipulator.UpdateScreenToWorld((Viewport)data.Viewport, data.ViewFrame);
            
            bool targetChanged = false;
            // targetChanged records whether the multisample target was set, so it is reset only in
            // that case.
            if (IsSmoothUICompositingAvailable())
            {
                renderContext.smoothUICompositing.SetMSTarget();
                targetChanged = true;
            }

            ActiveManipulator.DrawInternal(data);

            Selection.Color = selectionColor;
            Selection.ColorDynamic = dynamicSelectionColor;

            if (targetChanged)
                renderContext.smoothUICompositing.ResetTarget();
        }
        #endregion

        /// <summary>
        /// The halo uses the inner and outer halo colors, the selection color, and the selection
        /// color passed through ScaleColorBrightness with factor 0.3. It also takes separate
        /// polygon and wire widths. The result is drawn over the current target with the workspace
        /// clipping planes.
        /// </summary>
        internal void DrawSelectionHalo(Viewport viewport)
        {
            renderContext.staticSelectionCompositing.Update(Selection.HaloInnerColor, Selection.HaloOuterColor, Selection.Color, ScaleColorBrightness(Selection.Color, 0.3), Selection.HaloWidthPolygons, Selection.HaloWidthWires);
            renderContext.staticSelectionCompositing.DrawOnTopOfCurrentTarget(viewport.GetFrameBufferObject(), ClippingPlanes);
        }

        bool IsCenterVisibleForRotation(Viewport viewport)
        {
            // && binds tighter than ||, so the test is (rotating and moving, or a shortcut active)
            // and ShowCenter. With a shortcut active but ShowCenter false, the result is false.
            return (currentAction == actionType.Rotate && Moving || IsShortcutActive) && viewport.Rotate.ShowCenter;
        }

        bool IsViewportCenterVisible(Viewport viewport)
        {
            // Mouse3D camera rotation shows the center even when ShowCenter is false, since it is
            // OR-ed outside that test.
            return IsCenterVisibleForRotation(viewport) || Mouse3D.IsRotatingCamera();
        }

        void DrawRotationCenter(Viewport viewport, ShaderParameters info)
        {
            // Only the active viewport draws the icon.
            if (viewport != GetActiveViewport() || (!IsViewportCenterVisible(viewport)))
                return;

            // The texture is created on first use and reused on later frames.
            if (rotationCenterTexture == null)
                CreateRotationCenterTexture();

            viewport.DrawRotationCenterIcon(renderContext, info, rotationCenterTexture);
        }

        internal void DrawViewport2(DrawSceneParams data)
        {
            Viewport viewport = (Viewport)data.Viewport;            
            // Nothing is drawn, and no state is changed, for a null viewport.
            if (viewport == null)
                return;

            // Smooth UI compositing is not set up during a planar reflections pass.
            if (IsPaintEnabled() && !data.PlanarReflections)
                EnsureSmoothUICompositing();

            if (IsSmoothUICompositingAvailable())
                renderContext.smoothUICompositing.Clear();

            bool targetChanged;
            // y is the top margin for the fps counter. It starts at 10 and grows to 30 when the
            // diagnostic overlay takes the first row.
            int y = 10;
            bool changeSettings = false;
            DisplayModeSettingsFlat flatBackup = null;
            BackfaceSettings backfaceBackup = null;
            displayType dm = viewport.DisplayMode;
            // Dynamic selection compositing is considered only when there are origin symbols, a
            // visible manipulator or added notifications. The same condition guards the drawing
            // block below.
            if (viewport.OriginSymbols != null || ActiveManipulator.Visible || notifications.AddedItems.Count > 0)
            {
                if (HasDynamicSelectionTransparency() && !data.PlanarReflections)
                    EnsureDynamicSelectionCompositing();

                // The display mode switches to Flat with temporary edge and backface settings, and
                // the backups and dm are kept for restoring later. isInternalDisplayModeChange is
                // true only during the assignment.
                if (UseDynamicSelectionCompositing(viewport))
                {
                    DisplayModeSettings disp = GetDisplayModeSettings(viewport.usedDisplayMode);
                    ApplyTemporaryDisplayMode(disp, false, out flatBackup, out backfaceBackup);
                    isInternalDisplayModeChange = true;
                    viewport.DisplayMode = displayType.Flat;
                    isInternalDisplayModeChange = false;
                    changeSettings = true;
                }
            }

            // Shader params are created only when missing and when shaders are supported.
            // Otherwise they stay null.
            if (data.ShaderParams == null && renderContext.ShadersSupported)
                data.ShaderParams = CreateShaderParams(data);

            bool currentViewport = data.IsCurrentViewport();
            viewport.SetViewport(true, currentViewport, 0, 0.001f);

            // During progressive drawing, the halo is drawn for every batch except the last, and
            // clip planes are disabled after it.
            if (UseStaticSelectionCompositing(viewport) && data.isProgressiveDrawing && !data.isLastBatch)
            {
                DrawSelectionHalo(viewport);
                data.RenderContext.DisableClipPlanes();
            }

            data.RenderContext.SetLineSize(1, false, false);
            data.RenderContext.SetState(rasterizerStateType.CullBack);

            // A non-empty ZoomRect means a zoom-window draw. The manipulator and view cube are
            // then skipped unless DrawAllUIElements is set.
            bool isZooming = !data.ZoomRect.IsEmpty;
            targetChanged = false;

            if (viewport.OriginSymbols != null || ActiveManipulator.Visible || notifications.AddedItems.Count > 0)
            {
                // The camera is set up before the selection z-buffer, which depends on it.
                SetupViewportCamera(viewport, false, data.ZoomRect, CameraEyePosType.BottomLeft, true);

                DrawSelectionZBuffer(viewport, data.Blocks);

                // The Flat mode lasts only for DrawSelectionZBuffer. Origin symbols and the
                // manipulator are drawn with the original display mode and settings.
                if (changeSettings)
                {
                    RestoreDisplayMode(flatBackup, backfaceBackup);
                    isInternalDisplayModeChange = true;
                    viewport.DisplayMode = dm;
                    isInternalDisplayModeChange = false;
                }

                if (IsSmoothUICompositingAvailable())
                {
                    renderContext.smoothUICompositing.SetMSTarget();
                    targetChanged = true;
                }

                // This if guards the whole foreach, even without braces.
                if (viewport.OriginSymbols != null)
                foreach (OriginSymbol os in viewport.OriginSymbols)
                {
                    if (!os.Visible) continue;

                    // CameraEyePos is reset before each symbol draws.
                    data.CameraEyePos = CameraEyePosType.BottomLeft;
                    os.DrawInternal(data);
                }

                // The target is reset before the manipulator, because DrawOMWithPreview sets and
                // resets the multisample target itself.
                if (targetChanged)
                    renderContext.smoothUICompositing.ResetTarget();

                if (ActiveManipulator.Visible && (!isZooming || data.DrawAllUIElements))
                {
                    if (ActiveManipulator.IsSelectedAndEnabled(currentViewport, hasFocus))
                    {
                        // The manipulator gets freshly created shader params, which replace those
                        // in data for the rest of this method.
                        data.ShaderParams = CreateShaderParams(data);

                        InvokeWithStereoPasses(new DrawSceneCallback(DrawOMWithPreview), data);
                    }
                }
            }

            // A second compositing window covers the view cube and the viewport size indicator.
            targetChanged = false;

            if (IsSmoothUICompositingAvailable())
            {
                renderContext.smoothUICompositing.SetMSTarget();
                targetChanged = true;
            }

            if (viewport.ViewCubeIcon != null && viewport.ViewCubeIcon.Visible && viewport.ViewCubeIcon.IsSelectedAndEnabled(currentViewport, hasFocus) && (!isZooming || data.DrawAllUIElements))
            {
                // The viewport is set again before each element is drawn.
                viewport.SetViewport(true, currentViewport, 0, 0.001f);
                viewport.ViewCubeIcon.DrawInternal(data);
            }

            if (viewport.ViewportSize != null && viewport.ViewportSize.Visible)
            {
                viewport.SetViewport(true, currentViewport, 0, 0.001f);
                viewport.ViewportSize.DrawInternal(data);
            }

            if (targetChanged)
                renderContext.smoothUICompositing.ResetTarget();

            // The screen rectangle is refreshed from the control height and zoom rectangle before
            // the rotation center and zoom rectangle are drawn.
            viewport.UpdateScreenRect(ControlHeight(), data.ZoomRect);
            DrawRotationCenter(viewport, data.ShaderParams);
            renderContext.SetLighting(false);
            // The rotation center is drawn before this line; the zoom rectangle that follows is
            // drawn unlit, with the directWireCol shader and no depth test.
            renderContext.SetShader(shaderType.directWireCol, null);

            renderContext.SetState(depthStencilStateType.None);

            if (IsCameraMoving && currentViewport)
                viewport.DrawZoomRect(renderContext, viewport, SelectionBoxColors, viewport.Size.Height, currentAction, LastMousePoint, LastMouseDownPoint);

            renderContext.SetState(depthStencilStateType.None);            
            renderContext.SetShader(shaderType.directEnvBackground);

            // The diagnostic and fps textures are drawn only on a buffer swap and only in the
            // current viewport.
            if (data.SwapBuffer)
            {
                if (currentViewport)
                {
                    // The diagnostic overlay needs DisplayDiagnosticInfo, plus either a non-zero
                    // trace level or backbuffer capture.
                    if (Logger.Instance.DisplayDiagnosticInfo && (Logger.Instance.TraceLevel != 0 || Logger.Instance.CaptureBackbufferImages))
                    {
                        this.DrawDiagnosticOverlay(data);
                        // Adds vertical space occupied by RefreshImage
                        y += 20;
                    }

                    // The fps counter is drawn when IsOrientationLocked is true, below the
                    // diagnostic row if that row was drawn.
                    if (IsOrientationLocked)
                        this.DrawFpsCounter(data, y);
                }
            }

            renderContext.SetShader(shaderType.SolidColor);
            viewport.DrawOverlay(data);
            DrawOverlayBlended(data, currentViewport);

            // The multisample UI target is composited over the viewport frame buffer without
            // clipping planes.
            if (IsSmoothUICompositingAvailable())
                renderContext.smoothUICompositing.DrawOnTopOfCurrentTarget(viewport.GetFrameBufferObject(), null);

            MagnifyingGlass.DrawMagnifier(this, data);
            // With several viewports, depth stays read-only LessEqual after the magnifier.
            if (HasMultipleViewports())
                renderContext.SetState(depthStencilStateType.ReadOnlyLessEqual);            

            // The black quad covers the whole viewport and is drawn opaque with no blending. It is
            // skipped for a transparent background, but depth returns to LessEqual in both cases.
            if (IsBlackBackgroundRequired())
            {
                if (!data.TransparentBackground())
                {
                    renderContext.PushBlendState();
                    renderContext.SetState(blendStateType.opaqueNoBlend);

                    renderContext.SetShader(shaderType.directWireCol);

                    renderContext.SetState(depthStencilStateType.None);
                    renderContext.SetColorWireframe(Color.Black);
                    renderContext.DrawQuad(new RectangleF(0f, 0f, (float)viewport.Size.Width, (float)viewport.Size.Height));

                    renderContext.PopBlendState();
                }

                renderContext.SetState(depthStencilStateType.LessEqual);
            }
        }

        /// <summary>
        /// The backups are new objects built from the current values before anything changes. With
        /// hideEdges false, as it is called here, edges stay on with the given thickness, are
        /// colored by ambient material, and silhouettes are turned off. Internal wires are always
        /// hidden, and the backface gets a fixed color.
        /// </summary>
        void ApplyTemporaryDisplayMode(DisplayModeSettings settings, bool hideEdges, out DisplayModeSettingsFlat flatBackup, out BackfaceSettings backfaceBackup)
        {
            flatBackup = new DisplayModeSettingsFlat(FlatDisplaySettings.ShowEdges, FlatDisplaySettings.EdgeColorMethod, FlatDisplaySettings.EdgeColor, FlatDisplaySettings.EdgeThickness, FlatDisplaySettings.SilhouetteThickness, FlatDisplaySettings.SilhouettesDrawingMode, FlatDisplaySettings.ShowInternalWires, FlatDisplaySettings.ColorMethod);
            backfaceBackup = new BackfaceSettings(Backface.ColorMethod, Backface.Color);

            FlatDisplaySettings.ShowEdges = !hideEdges;
            FlatDisplaySettings.ShowInternalWires = false;

            if (!hideEdges)
            {
                FlatDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType.None;
                FlatDisplaySettings.EdgeThickness = settings.EdgeThickness;
                FlatDisplaySettings.EdgeColorMethod = edgeColorMethodType.byAmbientMaterial;
            }

            Backface.ColorMethod = backfaceColorMethodType.Color;
            Backface.Color = RenderContextBase.selectionWithThickHaloBackColor;
        }

        void RestoreDisplayMode(DisplayModeSettingsFlat flatBackup, BackfaceSettings backfaceBackup)
        {
            // The backup objects themselves are assigned back, replacing the current settings
            // objects rather than copying values into them.
            FlatDisplaySettings = flatBackup;
            Backface = backfaceBackup;
        }

        void CreateRotationCenterTexture()
        {
            // Nearest filtering in both directions keeps the icon pixels sharp.
            rotationCenterTexture = renderContext.CreateTexture2D(ConstraintImageLoader.LoadRotationCenterImage(), textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, false, true, true);
        }

        /// <summary>
        /// The texture holds sub-images: index 0 is the fps indicator, index 1 is the closing
        /// image, and digits start at index 2. For example, an fps value of 60 becomes [0, 8, 2, 1]
        /// when GetDigits yields 6 and 0. Math.Round uses banker's rounding, so 60.5 rounds to 60.
        /// </summary>
        void DrawFpsCounter(DrawSceneParams data, int topMargin)
        {
            if (fpsTexture == null)
            {
                // A missing texture only logs a warning, so the rest of the frame still draws.
                Logger.Instance.Warn(InstanceId, "Cannot display fps: no texture available.");
                return;
            }

            float pixel = 10;
            // x is 10 pixels from the left, and y is the viewport height minus the margin. For a
            // 600-pixel-high viewport with margin 10, y is 590. The point is then aligned top-left
            // for the texture size.
            PointF pos = new PointF(pixel, data.Viewport.Size.Height - topMargin);
            ComputeAlignedPosition(renderContext, pos.X, pos.Y, (int)fpsTexture.imagesSize[0].Width, (int)fpsTexture.imagesSize[0].Height, ContentAlignment.TopLeft, out float x, out float y);
            pos = new PointF(x, y);

            // XOR drawing is enabled only around the texture draw and disabled right after it.
            renderContext.EnableXORForTexture(true, data.ShaderParams);
            List<int> digits = new List<int>(12);
            digits.Add(0); // for fps indicator!
            int i, offset = 2; // digits inside texture 
            int[] fpsDigits = Entity.GetDigits((int)Math.Round(fps));
            for (i = 0; i < fpsDigits.Length; i++)
                fpsDigits[i] += offset;
            digits.AddRange(fpsDigits);
            digits.Add(offset - 1); // last subimage

            fpsTexture.Draw(renderContext, digits.ToArray(), ref pos, alphaBlending: false);
            renderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        /// <summary>
        /// Sub-images 0, 1 and 2 come first, then the active viewport index digits shifted by 3.
        /// For example, index 1 maps to sub-image 4. The overlay sits at a fixed 10-pixel top
        /// margin, which is why the fps counter moves down by 20.
        /// </summary>
        void DrawDiagnosticOverlay(DrawSceneParams data)
        {
            if (MosaicTextureBackup == null)
            {
                Logger.Instance.Warn(InstanceId, "Cannot display refreshImage: no texture available.");
                return;
            }

            float pixel = 10;
            PointF pos = new PointF(pixel, data.Viewport.Size.Height - 10);
            ComputeAlignedPosition(renderContext, pos.X, pos.Y, (int)MosaicTextureBackup.imagesSize[0].Width, (int)MosaicTextureBackup.imagesSize[0].Height, ContentAlignment.TopLeft, out float x, out float y);
            pos = new PointF(x, y);

            renderContext.EnableXORForTexture(true, data.ShaderParams);
            // The per-frame constant buffer is updated before this texture draw.
            renderContext.UpdateConstantBufferPerFrame(data.ShaderParams);

            List<int> digits = new List<int>(2);
            digits.Add(0); // first character
            digits.Add(1); // for refresh indicator!
            digits.Add(2); // last character 
            int i, offset = 3;
            int[] fpsDigits = Entity.GetDigits(GetActiveViewportIndex());
            for (i = 0; i < fpsDigits.Length; i++)
                fpsDigits[i] += offset;
            digits.AddRange(fpsDigits);
           
            MosaicTextureBackup.Draw(renderContext, digits.ToArray(), ref pos, alphaBlending: false);            
            renderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        internal bool IsValidMouseTarget(IUserInterfaceElementBase element, object target)
        {
            // The target is compared as an object reference. A null element or a Viewport element
            // accepts any target.
            return element == null || element is Viewport || target == (object)element;
        }

        internal virtual void DrawTempEntities(DrawSceneParams data)
        {
            ((Viewport)data.Viewport).SetViewport(true, true, 0, 0.001f);

            // The current wire color, line width and point size are saved and restored at the end,
            // along with the pushed blend state.
            Color previousColor = data.RenderContext.CurrentWireColor;
            float previousLineWidth = data.RenderContext.CurrentLineWidth;
            float previousPointSize = data.RenderContext.CurrentPointSize;

            data.RenderContext.PushBlendState();
            data.RenderContext.SetState(blendStateType.Blend);

            // There is one slot per temporary entity. Invisible and unsupported entities leave
            // their slots null and are skipped.
            Entity[][] meshes = new Entity[TempEntities.Count][];
            Point3D[][][] triangles = new Point3D[TempEntities.Count][][];
            Point3D[][][] lines = new Point3D[TempEntities.Count][][];

            for (int i = 0; i < TempEntities.Count; i++)
            {
                Entity ent = TempEntities[i];
                if (!ent.Visible)
                    continue;

                if (ent is IFace)
                {
                    // Missing normals and edges are computed on the tessellation meshes. Each edge
                    // then becomes two cloned vertices.
                    meshes[i] = ((IFace)ent).GetTessellation();
                    lines[i] = new Point3D[meshes[i].Length][];
                    for (int j = 0; j < meshes[i].Length; j++)
                    {
                        Mesh mesh = (Mesh)meshes[i][j];
                        if (mesh.Normals == null)
                            mesh.UpdateNormals();
                        if (mesh.Edges == null)
                            mesh.ComputeEdges();
                        if (mesh.Edges != null)
                        {
                            // Two points per edge, so a mesh with 3 edges gives 6 points, which
                            // DrawLines draws as separate segments.
                            lines[i][j] = new Point3D[mesh.Edges.Length * 2];
                            int k = 0;
                            foreach (IndexLine edge in mesh.Edges)
                            {
                                lines[i][j][k++] = (Point3D)mesh.Vertices[edge.V1].Clone();
                                lines[i][j][k++] = (Point3D)mesh.Vertices[edge.V2].Clone();
                            }
                        }
                    }
                }
                else if (ent is Dimension)
                {
                    Dimension dim = (Dimension)ent;
                    // Text triangles are copied with tolerance 0.01 into new arrays. Only the
                    // primary line set goes into lines[i][0], and the second GetLines output is
                    // not drawn here.
                    Point3D[][] textTriangles = dim.GetTriangles(0.01, this);
                    triangles[i] = new Point3D[textTriangles.Length][];
                    for (int j = 0; j < textTriangles.Length; j++)
                    {
                        triangles[i][j] = new Point3D[textTriangles[j].Length];
                        Array.Copy(textTriangles[j], triangles[i][j], textTriangles[j].Length);
                    }
                    lines[i] = new Point3D[1][];
                    Point3D[][] otherLines;
                    dim.GetLines(0.01, this, true, out lines[i][0], out otherLines);
                }
                else if (ent is Text)
                {
                    // Text becomes meshes only, so it gets no lines.
                    meshes[i] = ((Text)ent).ConvertToMesh(data.Workspace, true);
                }
                else if (ent is ICurve)
                {
                    if (ent is devDept.Eyeshot.Entities.Point)
                    {
                        // A Point keeps its single vertex, which is drawn below as a point instead
                        // of a line.
                        lines[i] = new Point3D[][] { new Point3D[] { ent.Vertices[0] } };
                    }
                    else
                    {
                        // Consecutive vertices become independent segment pairs: 2n-2 points for n
                        // vertices. For example, 4 vertices give 6 points (v0v1, v1v2, v2v3). At
                        // least one vertex is needed, because zero gives a negative array size.
                        Point3D[] segments = new Point3D[ent.Vertices.Length * 2 - 2];
                        int k = 0;
                        for (int j = 0; j < ent.Vertices.Length - 1; j++)
                        {
                            segments[k++] = ent.Vertices[j];
                            segments[k++] = ent.Vertices[j + 1];
                        }
                        lines[i] = new Point3D[][] { segments };
                    }
                }
                else
                {
                    continue;
                }

                // The entity color applies to both the filled part and the lines.
                data.RenderContext.SetColorWireframe(ent.Color);

                if (meshes[i] != null)
                {
                    foreach (Entity part in meshes[i])
                    {
                        Mesh mesh = part as Mesh;
                        if (mesh != null)
                        {
                            if (mesh.Normals == null)
                                mesh.UpdateNormals();
                            // Planar drawing passes only the first normal for all the triangles.
                            data.RenderContext.DrawTrianglesPlanar(mesh.Vertices, mesh.Triangles, mesh.Normals[0]);
                        }
                        else
                        {
                            FastMesh fastMesh = part as FastMesh;
                            if (fastMesh != null)
                            {
                                // A FastMesh is drawn from its index, point and normal arrays
                                // through indexed triangles.
                                VBOParams vboParams = new VBOParams();
                                vboParams.indices = fastMesh.TriangleArray;
                                vboParams.vertices = fastMesh.PointArray;
                                vboParams.normals = fastMesh.NormalArray;
                                data.RenderContext.DrawIndexedTriangles(vboParams);
                            }
                        }
                    }
                }
                else if (triangles[i] != null)
                {
                    foreach (Point3D[] tris in triangles[i])
                        data.RenderContext.DrawTriangles(tris);
                }

                if (lines[i] == null)
                    continue;

                // Point size comes from LineWeight. Direct3D draws a per-vertex colored point with
                // the shader pushed and popped around it, and other backends draw a buffered
                // point.
                if (ent is devDept.Eyeshot.Entities.Point)
                {
                    Point3D location = lines[i][0][0];
                    data.RenderContext.SetPointSize(ent.LineWeight, false, false);
                    if (data.RenderContext.IsDirect3D)
                    {
                        data.RenderContext.PushShader();
                        data.RenderContext.SetShader(shaderType.directWirePerVertexCol, null);
                        data.RenderContext.DrawPointsRGB(new PointRGB[] { new PointRGB(location.X, location.Y, location.Z, ent.Color) });
                        data.RenderContext.PopShader();
                    }
                    else
                    {
                        data.RenderContext.DrawBufferedPoint(location);
                    }
                }
                else
                {
                    // Line width comes from LineWeight. Null entries are skipped, such as a
                    // tessellation mesh left without edges.
                    data.RenderContext.PushShader();
                    data.RenderContext.SetLineSize(ent.LineWeight, true, false);
                    foreach (Point3D[] segment in lines[i])
                    {
                        if (segment != null)
                            data.RenderContext.DrawLines(segment);
                    }
                    data.RenderContext.PopShader();
                }
            }

            data.RenderContext.SetLineSize(previousLineWidth, true, false);
            data.RenderContext.SetPointSize(previousPointSize, false, false);
            data.RenderContext.SetColorWireframe(previousColor);
            data.RenderContext.PopBlendState();
        }

        /// <summary>
        /// Empty here. Derived classes may override it to add their own overlay drawing.
        /// </summary>
        protected virtual void DrawOverlay(DrawSceneParams data)
        {
        }

        private Point2D ToPoint2D(Point3D point)
        {
            // The Z coordinate is dropped.
            return new Point2D(point.X, point.Y);
        }

        private Point2D[] ToPoint2D(Point3D[] points)
        {
            // The result has the same length and order as the input, with each Z dropped.
            Point2D[] result = new Point2D[points.Length];
            for (int i = 0; i < points.Length; i++)
                result[i] = new Point2D(points[i].X, points[i].Y);
            return result;
        }

        /// <summary>
        /// The order matters. The quad writes the stencil with no depth test, then read-only depth
        /// and stencil compare limit the draws that follow.
        /// </summary>
        private void DrawStencilQuad(Rectangle rect)
        {
            renderContext.PrepareStencilForDrawing();
            renderContext.SetState(depthStencilStateType.None);
            renderContext.DrawQuad(rect);
            renderContext.SetState(depthStencilStateType.ReadOnlyLessEqual);
            renderContext.EnableStencilCompare();
        }

        private void DrawStencilMask(DrawParams data, int width, int height)
        {
            // Redraws when the state asks for it, when not using the mask and nothing is cached,
            // or when using the mask and it is not yet drawn. For example, useStencilMask true
            // with stencilMaskDrawn false redraws.
            if (stencilMaskState.NeedsRedraw() || (!useStencilMask && !stencilMaskCached || useStencilMask && !stencilMaskDrawn))
            {
                // The blend and depth-stencil states are pushed so the icons and corner marks
                // leave them unchanged.
                renderContext.PushBlendState();
                renderContext.PushDepthStencilState();
                renderContext.SetState(blendStateType.Blend);
                renderContext.SetState(depthStencilStateType.None);
                DrawOrientationIcons(data, width, height);
                DrawCornerMarks(width, height);
                renderContext.PopDepthStencilState();
                renderContext.PopBlendState();
            }
        }
    }
}
