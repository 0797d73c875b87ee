/*
 * Draws everything that sits on top of the rendered scene in one viewport, such as origin symbols,
 * the object manipulator, view cube, rotation center, selection box, diagnostic counters, labels,
 * legends, toolbars and license or state mosaics. DrawScene2 is the entry point and fixes the
 * order. It hands off to DrawOverlayBlended, which runs DrawLabelsAndLegends first. Most steps
 * share the RenderContext state, so each one sets its own shader, blend and depth-stencil state or
 * pushes and pops it. Steps that use smooth UI compositing bracket their drawing with SetMSTarget
 * and ResetTarget, and DrawScene2 later lays that target over the viewport. DrawTempEntities,
 * DrawVertexIndices and DrawBorderAndCorners are separate passes for rubberband entities, vertex
 * numbers and the GDI+ border.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Font = System.Drawing.Font;
using Point = devDept.Eyeshot.Entities.Point;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Rectangle = System.Drawing.Rectangle;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
        /// <summary>
        /// Runs the whole overlay pass for the viewport in myParams, after the scene itself has
        /// been drawn. Each later step relies on state left by the earlier ones, so reordering
        /// calls changes what ends up on top.
        /// </summary>
        internal void DrawScene2(DrawSceneParams myParams)
        {
            Viewport vp = (Viewport) myParams.Viewport;
            // A null viewport ends the pass with nothing drawn, including no compositing clear.
            if (vp == null)
                return;

            // Planar reflection passes never create the smooth UI compositing resources here.
            if (IsReadyToDraw() && !myParams.PlanarReflections)
                EnsureSmoothUICompositing();

            //Clear Smooth UI Compositing Background
            if (IsSmoothUICompositingAvailable())
                RenderContext.smoothUICompositing.Clear();

	        // Both backups stay null unless the display settings are overridden below, and the
	        // null check before the restore depends on that.
	        DisplayModeSettingsFlat dmSettingsBackup = null;
	        BackfaceSettings backupBackFaceSettings = null;

	        // Captured before the viewport may be forced to Flat, so the user's mode can be put
	        // back after the selection overlay.
	        displayType originalDisplayMode = vp.DisplayMode;

            // The same condition guards the restore block further down, so every override made
            // here is undone in the same pass.
            if (vp.OriginSymbols != null || Manipulator.Visible || mediator.AddedItems.Count > 0)
            {
                if (HasDynamicSelectionColorTransparency() && !myParams.PlanarReflections)
                    EnsureDynamicSelectionCompositing();

                // With dynamic selection compositing, the selection overlay is drawn in Flat mode
                // using the edge thickness from the virtual tripod's display mode settings.
                // Silhouettes and internal wires are turned off for it.
                if (UsesDynamicSelectionCompositing(vp))
                {
                    DisplayModeSettings defaultVirtualTripodDmSettings = GetDisplayModeSettings(vp.VirtualTripodDisplayMode);

                    SaveAndOverrideDisplaySettings(defaultVirtualTripodDmSettings, false, out dmSettingsBackup, out backupBackFaceSettings);
                    IsActionPending = true;
                    vp.DisplayMode = displayType.Flat;
                    IsActionPending = false;
                }   
            }

            //Manage default shaders.
            if (myParams.ShaderParams == null && RenderContext.ShadersSupported)
                myParams.ShaderParams = CreateShaderParameters(myParams);

            //Check if it is the current viewport.
            bool isCurrentViewport = myParams.IsCurrentViewport();
            // Sets a 2D projection with a depth range of 0 to 0.001. The same call is repeated
            // before the view cube and camera wheel, because the drawing in between can change the
            // projection.
            vp.SetProjection2D(true, isCurrentViewport, 0f, 0.001f);

            // During progressive drawing, the static selection halo is composited for every batch
            // except the last, and clip planes are then turned off for the rest of the overlays.
            if (UsesStaticSelectionCompositing(vp) && myParams.isProgressiveDrawing && !myParams.isLastBatch)
            {
                UpdateSelectionCompositing(vp);
                myParams.RenderContext.DisableClipPlanes();
            }

            myParams.RenderContext.SetLineSize(1f, false, false);
            myParams.RenderContext.SetState(rasterizerStateType.RasterizerCullBackPntLineAA, false);

            // A non-empty ZoomRect marks a zoomed or partial render. In that case the manipulator
            // and view cube are drawn only when DrawAllUIElements asks for every UI element.
            bool isZoomingActive = !myParams.ZoomRect.IsEmpty;

            bool isSmoothUICompositingInUse = false;

            if (vp.OriginSymbols != null || Manipulator.Visible || mediator.AddedItems.Count > 0)
            {
                // Lighting is set up for a front-top eye before the selection overlay, and the
                // same eye position is later given to each origin symbol.
                SetupSceneLighting(vp, false, myParams.ZoomRect, CameraEyePosType.FrontTop, true);
                DrawSelectionOverlay(vp, myParams.Blocks);

                // The settings are restored right after the selection overlay, so origin symbols
                // and the manipulator draw with the user's own display mode.
                if (dmSettingsBackup != null)
                {
                    RestoreDisplaySettings(dmSettingsBackup, backupBackFaceSettings);
                    IsActionPending = true;
                    vp.DisplayMode = originalDisplayMode;
                    IsActionPending = false;
                }

                if (IsSmoothUICompositingAvailable())
                {
                    RenderContext.smoothUICompositing.SetMSTarget();
                    isSmoothUICompositingInUse = true;
                }

                if (vp.OriginSymbols != null)
                foreach (OriginSymbol originSymbol in vp.OriginSymbols)
                {
                    if (!originSymbol.Visible)
                        continue;

                    // CameraEyePos is written into the shared params and not reset, so later steps
                    // see FrontTop too.
                    myParams.CameraEyePos = CameraEyePosType.FrontTop;
                    originSymbol.DrawInternal(myParams);
                }

                if (isSmoothUICompositingInUse)
                    RenderContext.smoothUICompositing.ResetTarget();

                if (Manipulator.Visible)
                {
                    if (!isZoomingActive || myParams.DrawAllUIElements)
                    {
                        // The manipulator is drawn only if its own visibility rules for the
                        // current viewport and focus allow it.
                        if (Manipulator.ControlOverridesMe(isCurrentViewport, hasFocus))
                        {
                            // Shader parameters are built again just before the manipulator pass,
                            // replacing the ones used so far in this frame. DrawOMWithPreview is
                            // passed in as the callback for the stereo passes.
                            myParams.ShaderParams = CreateShaderParameters(myParams);
                            InvokeWithStereoPasses(DrawOMWithPreview, myParams);
                        }
                    }
                }
            }

            // The flag is cleared here because a second compositing bracket starts for the view
            // cube and camera wheel.
            isSmoothUICompositingInUse = false;

            if (IsSmoothUICompositingAvailable())
            {
                RenderContext.smoothUICompositing.SetMSTarget();
                isSmoothUICompositingInUse = true;
            }

            if (vp.ViewCubeIcon != null && vp.ViewCubeIcon.Visible && vp.ViewCubeIcon.ControlOverridesMe(isCurrentViewport, hasFocus))
            {
                if (!isZoomingActive || myParams.DrawAllUIElements)
                {
                    vp.SetProjection2D(true, isCurrentViewport, 0f, 0.001f);
                    vp.ViewCubeIcon.DrawInternal(myParams);
                }
            }

            if (vp.cameraAnimationWheelIcon != null && vp.cameraAnimationWheelIcon.Visible)
            {
                vp.SetProjection2D(true, isCurrentViewport, 0f, 0.001f);
                vp.cameraAnimationWheelIcon.DrawInternal(myParams);
            }

            if (isSmoothUICompositingInUse)
                RenderContext.smoothUICompositing.ResetTarget();

            // Switches to the transform used by the rotation center and the selection box, which
            // depends on the control height and the zoom rectangle.
            vp.SetTransform(GetHeight(), myParams.ZoomRect, false);

            DrawRotateCenter(vp, myParams.ShaderParams);
            RenderContext.SetLighting(false);
            RenderContext.SetShader(shaderType.NoLights, null, false);

            RenderContext.SetState(depthStencilStateType.Default, false);

            // The selection box is drawn only while dragging in the current viewport, from the
            // mouse-down point to the last mouse position.
            if (isDragging && isCurrentViewport)
                vp.DrawSelectionBox(RenderContext, vp, SelectionBoxColors, vp.Size.Height, currentAction,
                    MouseDownPosition, LastMousePosition);

            RenderContext.SetState(depthStencilStateType.Default, false);
            RenderContext.SetShader(shaderType.TextureMosaic, null, false);

            // Diagnostic counters appear only in the current viewport, and only on passes that
            // swap buffers.
            if (myParams.SwapBuffer)
            {
                if (isCurrentViewport)
                {
                    // Both texts are anchored at a Y equal to the viewport height minus an offset.
                    // Height 600 puts the backbuffer label at 590, and the frame counter at 590 as
                    // well, or at 570 when the label is shown.
                    int fpsPosYOffset = 10;

                    if (Logger.Instance.DisplayDiagnosticInfo )
                    {
                        if (Logger.Instance.TraceLevel != System.Diagnostics.TraceLevel.Off || Logger.Instance.CaptureBackbufferImages)
                        {
                            DrawBackbufferLabel(myParams);
                            fpsPosYOffset += 20;
                        }
                    }

                    if (showFps)
                        DrawFramesPerSecond(myParams, fpsPosYOffset);
                }
            }

            RenderContext.SetShader(shaderType.NoShading, null, false);

            // The viewport's own overlays run before the blended overlays. The composited UI is
            // then laid over the result, followed by the magnifying glass and the post-overlay
            // hook.
            vp.PreDrawOverlay(myParams);
            vp.DrawOverlay(myParams);

            DrawOverlayBlended(myParams, isCurrentViewport);

            if (IsSmoothUICompositingAvailable())
            {
                // When zoomed, the composite rectangle keeps the viewport origin but takes the
                // size of the whole control.
                Rectangle viewportRect = myParams.ZoomRect.IsEmpty ? vp.GetViewportRectangle() : new Rectangle(vp.GetViewportRectangle().Location, RenderContext.ControlData.ControlSize);

                RenderContext.smoothUICompositing.DrawOnTopOfCurrentTarget(viewportRect, null);
            }

            MagnifyingGlass.Draw(this, myParams);

            // When stencil passes can be used, PostDrawOverlay runs with the stencil-equal test
            // turned on.
            if (CanUseStencilPasses())
                RenderContext.SetState(depthStencilStateType.StencilTestEnable | depthStencilStateType.StencilEqual, false);

            vp.PostDrawOverlay(myParams);

            // A mosaic is drawn at the top right only on a dirty view in the current viewport that
            // swaps buffers. MosaicC is used when LicenseManager.IsOffline is true. Otherwise
            // MosaicD is used, and only when IsSceneDirty is also true.
            if (IsViewDirty && isCurrentViewport && myParams.SwapBuffer)
            {
                if (LicenseManager.IsOffline)
                {
                    DrawMosaicAtTopRight(MosaicC, myParams);
                }
                else if (IsSceneDirty)
                {
                    DrawMosaicAtTopRight(MosaicD, myParams);
                }
            }
        }

        /// <summary>
        /// Copies eight values of the current FlatDisplaySettings, plus the backface color method
        /// and color, into new objects returned through the out parameters, then changes the live
        /// settings. With showTheit set to true, edges are hidden and the silhouette, thickness and
        /// edge color settings stay as they were. With showTheit set to false, edges are shown
        /// using the thickness from newDisplayModeSettings and the entity color, and silhouettes
        /// are turned off. Backfaces always switch to one color, the thick-halo back color.
        /// </summary>
        private void SaveAndOverrideDisplaySettings(DisplayModeSettings newDisplayModeSettings, bool showTheit, out DisplayModeSettingsFlat dmSettingsBackup, out BackfaceSettings backFaceSetBackup)
	    {
            dmSettingsBackup = new DisplayModeSettingsFlat(FlatDisplaySettings.ShowEdges,
	            FlatDisplaySettings.EdgeColorMethod,
	            FlatDisplaySettings.EdgeColor,
	            FlatDisplaySettings.EdgeThickness,
	            FlatDisplaySettings.SilhouetteThickness,
	            FlatDisplaySettings.SilhouettesDrawingMode,
	            FlatDisplaySettings.ShowInternalWires,
	            FlatDisplaySettings.ColorMethod);

            backFaceSetBackup = new BackfaceSettings(BackfaceSettings.ColorMethod, BackfaceSettings.Color);
            
            FlatDisplaySettings.ShowEdges = !showTheit;
            FlatDisplaySettings.ShowInternalWires = false;

            if (!showTheit)
            {
                FlatDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType.Never;
                FlatDisplaySettings.EdgeThickness = newDisplayModeSettings.EdgeThickness;
                FlatDisplaySettings.EdgeColorMethod = edgeColorMethodType.EntityColor;
            }

            BackfaceSettings.ColorMethod = backfaceColorMethodType.SingleColor;
            BackfaceSettings.Color =  RenderContextBase.selectionWithThickHaloBackColor;
		}

	    private void RestoreDisplaySettings(DisplayModeSettingsFlat dmSettingsBackup, BackfaceSettings backupBackFaceSettings)
	    {
	        // Puts the backup objects back as a whole rather than copying values into the live
	        // ones. Any reference still held to the overridden instances keeps the overridden
	        // values.
	        FlatDisplaySettings = dmSettingsBackup;
            BackfaceSettings = backupBackFaceSettings;
	    }

        /// <summary>
        /// Draws the static selection halo over the current target, with the selection color at
        /// 0.3 brightness as its fourth color.
        /// </summary>
        internal void UpdateSelectionCompositing(Viewport viewport)
        {
            // Update takes the inner and outer halo colors, the selection color and its darkened
            // copy, and separate halo widths for polygons and wires. The composite is then drawn
            // over the viewport rectangle, with ClippingPlanes passed along.
            renderContext.staticSelectionCompositing.Update(Selection.HaloInnerColor, Selection.HaloOuterColor, Selection.Color, ScaleColor(Selection.Color, 0.3), Selection.HaloWidthPolygons, Selection.HaloWidthWires);
            ((CompositingBase)renderContext.staticSelectionCompositing).DrawOnTopOfCurrentTarget(viewport.GetViewportRectangle(), ClippingPlanes);
        }

        /// <summary>
        /// Draws the object manipulator with fully opaque selection colors, keeping their RGB. The
        /// original colors are put back after the manipulator is drawn.
        /// </summary>
        protected internal virtual void DrawOMWithPreview(DrawSceneParams data)
        {
            // The manipulator is tied to this viewport and drawn with a depth range of 0.001 to 1.
            Manipulator.ParentViewport = (Viewport)data.Viewport;
            ((Viewport)data.Viewport).SetViewport(0.001f, 1f);

            Color selectionColor = Selection.Color;
            Color dynamicSelectionColor = Selection.ColorDynamic;
            Selection.Color = Color.FromArgb(255, selectionColor);
            Selection.ColorDynamic = Color.FromArgb(255, dynamicSelectionColor);

            // Prepare comes before UpdateScreenToWorld, and both run before DrawInternal while the
            // opaque selection colors are in place.
            Manipulator.Prepare(data);
            Manipulator.UpdateScreenToWorld((Viewport)data.Viewport, data.ViewFrame);

            bool isSmoothUICompositingInUse = false;
            if (IsSmoothUICompositingAvailable())
            {
                RenderContext.smoothUICompositing.SetMSTarget();
                isSmoothUICompositingInUse = true;
            }

            Manipulator.DrawInternal(data);

            Selection.Color = selectionColor;
            Selection.ColorDynamic = dynamicSelectionColor;

            if (isSmoothUICompositingInUse)
                RenderContext.smoothUICompositing.ResetTarget();
        }

        /// <summary>
        /// Draws the rotation center, only in the active viewport and only while it is shown: during
        /// a rotation drag or a navigation shortcut when the viewport's ShowCenter is set, or while
        /// the 3D mouse rotates the camera. The icon texture is made on first use.
        /// </summary>
        private void DrawRotateCenter(Viewport viewport, ShaderParameters shaderParams)
        {
            if (viewport != GetActiveViewport())
                return;

            // Because && binds tighter than ||, ShowCenter gates only the drag and shortcut cases.
            // A rotating 3D mouse shows the center whatever ShowCenter is set to.
            bool visible = (currentAction == actionType.Rotate && Moving || IsShortcutEnabled) && viewport.Rotate.ShowCenter || Mouse3D.IsRotatingCamera();
            if (!visible)
                return;

            // The cursor texture is built once, on first need, and then reused for later frames.
            if (CursorTexture == null)
                CreateOverlayTexture();

            viewport.DrawRotationCenterIcon(renderContext, shaderParams, CursorTexture);
        }

        private void CreateOverlayTexture()
        {
            // The overlay image is uploaded with nearest filtering for both minification and
            // magnification.
            CursorTexture = RenderContext.CreateTexture2D(OverlayImage.Create(), textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, false, true, true);
        }

        /// <summary>
        /// Draws the rounded frame rate as a row of MosaicA images at the bottom-left area of the
        /// viewport, offset by posYOffset. If the mosaic is missing, a warning is logged and
        /// nothing is drawn.
        /// </summary>
        private void DrawFramesPerSecond(DrawSceneParams data, int posYOffset)
        {
            if (MosaicA == null)
            {
                Logger.Instance.Warn(InstanceId, "fpsMosaic has not been initialized.");
                return;
            }

            const float userDefinedPosX = 10;
            Size size = data.Viewport.Size;
            PointF pos = new PointF(userDefinedPosX, size.Height - posYOffset);

            // The pixel position is aligned using the size of the first mosaic image, top-left
            // aligned.
            ComputeAlignedRasterPos(RenderContext, pos.X, pos.Y, (int)MosaicA.imagesSize[0].Width, (int)MosaicA.imagesSize[0].Height, ContentAlignment.TopLeft, out var posX, out var posY);

            pos = new PointF(posX, posY);

            // XOR texturing is on only for the duration of the mosaic draw and is switched off
            // again at the end.
            RenderContext.EnableXORForTexture(true, data.ShaderParams);

            List<int> fpsTextures = new List<int>(12);

            // The image list always starts with image 0, holds one image per digit shifted by 2,
            // and ends with image 1. So images 2 to 11 stand for the digits 0 to 9.
            fpsTextures.Add(0);
            int numOffset = 2;

            // Math.Round rounds halves to even by default, so 58.6 becomes 59 and 58.5 becomes 58.
            // For 59 the list becomes 0, 7, 11, 1.
            int[] digits = Entity.GetDigits((int)Math.Round((double)fps));

            for (int i = 0; i < digits.Length; i++)
                digits[i] += numOffset;

            fpsTextures.AddRange(digits);
            fpsTextures.Add(numOffset - 1);
            MosaicA.Draw(RenderContext, fpsTextures.ToArray(), ref pos, false);

            RenderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        /// <summary>
        /// Draws images 0, 1 and 2 of MosaicB followed by the active viewport index. Digits are
        /// shifted by 3, so images 3 to 12 stand for 0 to 9, and index 1 gives 0, 1, 2, 4.
        /// </summary>
        private void DrawBackbufferLabel(DrawSceneParams data)
        {
            if (MosaicB == null)
            {
                Logger.Instance.Warn(InstanceId, "profilerInfoMosaic has not been initialized.");
                return;
            }

            const float userDefinedPosX = 10;
            Size size = data.Viewport.Size;
            PointF pos = new PointF(userDefinedPosX, size.Height - 10);

            ComputeAlignedRasterPos(RenderContext, pos.X, pos.Y, (int)MosaicB.imagesSize[0].Width, (int)MosaicB.imagesSize[0].Height, ContentAlignment.TopLeft, out var posX, out var posY);

            pos = new PointF(posX, posY);

            RenderContext.EnableXORForTexture(true, data.ShaderParams);

            // The per-frame constant buffer is refreshed here before the mosaic draw, unlike in
            // DrawFramesPerSecond.
            RenderContext.UpdateConstantBufferPerFrame(data.ShaderParams);

            List<int> fpsTextures = new List<int>(2);

            fpsTextures.Add(0);
            fpsTextures.Add(1);
            fpsTextures.Add(2);
            int numOffset = 3;

            int[] digits = Entity.GetDigits(GetActiveViewportIndex());
            for (int i = 0; i < digits.Length; i++)
                digits[i] += numOffset;

            fpsTextures.AddRange(digits);
            MosaicB.Draw(RenderContext, fpsTextures.ToArray(), ref pos, false);

            RenderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        /// <summary>
        /// Draws the first image of a mosaic anchored 10 pixels in from the top-right corner,
        /// aligned bottom-right. A null mosaic logs a warning and draws nothing.
        /// </summary>
        private void DrawMosaicAtTopRight(TextureMosaic mosaic, DrawSceneParams data)
        {
            if (mosaic == null)
            {
                Logger.Instance.Warn(InstanceId, "mosaic has not been initialized.");
                return;
            }

            Size size = data.Viewport.Size;
            PointF pos = new PointF(size.Width - 10, 10);

            ComputeAlignedRasterPos(RenderContext, pos.X, pos.Y, (int)mosaic.imagesSize[0].Width, (int)mosaic.imagesSize[0].Height, ContentAlignment.BottomRight, out var posX, out var posY);

            pos = new PointF(posX, posY);

            // The blend state is pushed and popped around the draw, so the caller's blending is
            // left unchanged.
            RenderContext.PushBlendState();
            RenderContext.SetState(blendStateType.EnableDisableBlend, false);

            // A new one-element int array holds 0, so only the mosaic's first image is drawn.
            mosaic.Draw(RenderContext, new int[1], ref pos, false);
            RenderContext.PopBlendState();
        }

        internal bool IsViewportOrSelf(IUserInterfaceElement element, object activeElement)
	    {
	        // Returns true for a null element, for any Viewport, or when the element is the same
	        // reference as activeElement.
	        return element == null || element is Viewport || activeElement == element;
	    }

	    /// <summary>
        /// Draws the temporary entities used for rubberband modifications and transformations.
        /// </summary>
		internal virtual void DrawTempEntities(DrawSceneParams data)
        {
            ((Viewport)data.Viewport).SetProjection2D(true, true, 0f, 0.001f);

            int i;
            Entity e;
            Point3D[][][] tessellation;
            Point3D[][][] textTriangles;
            Mesh m;
            Entity[][] meshes;
            int j;
            // Wire color, line width and point size are saved here and put back at the end,
            // because each entity below sets its own.
            Color col = data.RenderContext.CurrentWireColor;
            float curLw = data.RenderContext.CurrentLineWidth;
            float curPS = data.RenderContext.CurrentPointSize;

            data.RenderContext.PushBlendState();

            data.RenderContext.SetState(blendStateType.EnableDisableBlend, false);

            // Three arrays are filled in parallel by entity index. IFace entities fill meshes and
            // tessellation, dimensions fill textTriangles and tessellation, text fills only
            // meshes, and curves fill only tessellation.
            meshes = new Entity[TempEntities.Count][];
            textTriangles = new Point3D[TempEntities.Count][][];
            tessellation = new Point3D[TempEntities.Count][][];
            for (i = 0; i < TempEntities.Count; i++)
            {
                e = TempEntities[i];
                if (e.Visible)
                {
                    switch (e)
                    {
                        case IFace _:
                            // The tessellation entries are cast to Mesh here. Each mesh edge
                            // becomes a line-list pair of cloned vertices, so 3 edges give 6
                            // points.
                            meshes[i] = ((IFace)e).GetTessellation();
                            tessellation[i] = new Point3D[meshes[i].Length][];

                            for (j = 0; j < meshes[i].Length; j++)
                            {
                                m = (Mesh)meshes[i][j];

                                // Normals and edges are computed on demand, which changes the
                                // tessellated mesh itself. A mesh whose edges stay null leaves a
                                // null entry that the line drawing skips.
                                if (m.Normals == null)
                                    m.UpdateNormals();

                                if (m.Edges == null)
                                {
                                    m.ComputeEdges();
                                }

                                if (m.Edges != null)
                                {
                                    tessellation[i][j] = new Point3D[m.Edges.Length * 2];

                                    for (int k = 0, iPnt = 0; k < m.Edges.Length; k++)
                                    {
                                        IndexLine ln = m.Edges[k];
                                        tessellation[i][j][iPnt++] = (Point3D)m.Vertices[ln.V1].Clone();
                                        tessellation[i][j][iPnt++] = (Point3D)m.Vertices[ln.V2].Clone();
                                    }
                                }
                            }
                            break;
                        case Dimension _:
                        {
                            var dim = (Dimension)e;
                            // The triangles and the lines are both taken with a 0.01 tolerance.
                            // The triangles are copied into new arrays, and only the first output
                            // of GetLines is kept.
                            Point3D[][] tTriangles = dim.GetTriangles(0.01, this);

                            textTriangles[i] = new Point3D[tTriangles.Length][];

                            for (j = 0; j < tTriangles.Length; j++)
                            {
                                textTriangles[i][j] = new Point3D[tTriangles[j].Length];
                                Array.Copy(tTriangles[j], textTriangles[i][j], tTriangles[j].Length);
                            }

                            tessellation[i] = new Point3D[1][];
                            Point3D[][] dummySegmentCoordinatesList;
                            dim.GetLines(0.01, this, true, out tessellation[i][0], out dummySegmentCoordinatesList);

                            break;
                        }
                        case Text _:
                            // The converted mesh is drawn by the mesh switch below, which handles
                            // both Mesh and FastMesh results.
                            meshes[i] = ((Text)e).ConvertToMesh(data.Workspace, true);
                            break;
                        default:
                        {
                            // Visible entities that are not curves skip everything, including the
                            // color change and the drawing.
                            if (!(e is ICurve))
                                continue;

                            if (e is Point)
                            {
                                tessellation[i] = new Point3D[1][];
                                tessellation[i][0] = new Point3D[1];
                                tessellation[i][0][0] = e.Vertices[0];
                            }
                            else
                            {
                                tessellation[i] = new Point3D[1][];

                                // Turns a polyline into a line list by repeating each inner
                                // vertex. For example, 4 vertices give 6 points: the pairs 0-1,
                                // 1-2 and 2-3.
                                tessellation[i][0] = new Point3D[e.Vertices.Length * 2 - 2];
                                int count = 0;
                                for (j = 0; j < e.Vertices.Length - 1; j++)
                                {
                                    tessellation[i][0][count++] = e.Vertices[j];
                                    tessellation[i][0][count++] = e.Vertices[j + 1];
                                }
                            }

                            break;
                        }
                    }

                    data.RenderContext.SetColorWireframe(e.Color, false);

                    // Meshes take priority over text triangles. Dimensions have no mesh, so their
                    // triangles are drawn, and their lines are drawn afterwards like any other
                    // tessellation.
                    if (meshes[i] != null)
                    {
                        for (j = 0; j < meshes[i].Length; j++)
                        {
                            switch (meshes[i][j])
                            {
                                case Mesh _:
                                {
                                    var m1 = (Mesh)meshes[i][j];
                                    if (m1.Normals == null)
                                        m1.UpdateNormals();

                                    // The whole mesh is drawn as planar, using its first normal.
                                    data.RenderContext.DrawTrianglesPlanar(m1.Vertices, m1.Triangles, m1.Normals[0]);
                                    break;
                                }

                                case FastMesh _:
                                {
                                    var m1 = (FastMesh)meshes[i][j];
                                    VBOParams vboParams = new VBOParams
                                    {
                                        indices = m1.TriangleArray, vertices = m1.PointArray, normals = m1.NormalArray
                                    };

                                    data.RenderContext.DrawIndexedTriangles(vboParams);
                                    break;
                                }
                            }
                        }
                    }
                    else if (textTriangles[i] != null)
                    {
                        for (int p = 0; p < textTriangles[i].GetLength(0); p++)
                            data.RenderContext.DrawTriangles(textTriangles[i][p]);
                    }

                    if (tessellation[i] == null)
                        continue;

                    // A point's size comes from its LineWeight. On Direct3D it is drawn with its
                    // color through the vertical gradient quad shader, and otherwise as a buffered
                    // point.
                    if (e is Point)
                    {
                        data.RenderContext.SetPointSize(e.LineWeight, false, false);

                        if (data.RenderContext.IsDirect3D)
                        {
                            data.RenderContext.PushShader();
                            data.RenderContext.SetShader(shaderType.VectorWithQuadsVerticalGradient, null, false);
                            data.RenderContext.DrawPointsRGB(new[]
                            {
                                new PointRGB(tessellation[i][0][0].X, tessellation[i][0][0].Y, tessellation[i][0][0].Z, e.Color)
                            });
                            data.RenderContext.PopShader();
                        }
                        else
                        {
                            data.RenderContext.DrawBufferedPoint(tessellation[i][0][0]);
                        }
                    }
                    else
                    {
                        // LineWeight sets the line size for all of this entity's line lists. The
                        // shader is pushed and popped around them.
                        data.RenderContext.PushShader();
                        data.RenderContext.SetLineSize(e.LineWeight, true, false);
                        for (int k = 0; k < tessellation[i].GetLength(0); k++)
                        {
                            if (tessellation[i][k] != null)
                                data.RenderContext.DrawLines(tessellation[i][k]);
                        }

                        data.RenderContext.PopShader();
                    }
                }
            }

            // Restores the values saved on entry and pops the blend state pushed before the loop.
            data.RenderContext.SetLineSize(curLw, true, false);
            data.RenderContext.SetPointSize( curPS, false, false );
            data.RenderContext.SetColorWireframe( col, false );
            data.RenderContext.PopBlendState();
        }

        /// <summary>
        /// An empty hook that subclasses can override.
        /// </summary>
        protected virtual void DrawOverlay(DrawSceneParams data)
        {
        }

        /// <summary>
        /// Drops the Z coordinate.
        /// </summary>
        private devDept.Geometry.Point2D ToPoint2D(Point3D p)
        {
            return new devDept.Geometry.Point2D(p.X, p.Y);
        }

        /// <summary>
        /// Builds a new array of the same length and drops Z from each point.
        /// </summary>
        private devDept.Geometry.Point2D[] ToPoint2D(Point3D[] p)
        {
            devDept.Geometry.Point2D[] retPts = new devDept.Geometry.Point2D[p.Length];
            for (int i = 0; i < p.Length; i++)
                retPts[i] = new devDept.Geometry.Point2D(p[i].X, p[i].Y);

            return retPts;
        }

	    /// <summary>
	    /// Prepares the stencil and draws the viewport quad with the default depth-stencil state.
	    /// It then switches to the stencil-equal test and enables the compare.
	    /// </summary>
	    private void ApplyStencilMask(Rectangle viewportRectangle)
	    {
	        RenderContext.PrepareStencilForDrawing();

	        RenderContext.SetState(depthStencilStateType.Default, false);
	        RenderContext.DrawQuad(viewportRectangle);

	        RenderContext.SetState(depthStencilStateType.StencilTestEnable | depthStencilStateType.StencilEqual, false);

	        RenderContext.EnableStencilCompare();
	    }

	    private void DrawWithStencilState( DrawParams data, int w, int h )
		{
            // Does nothing before the workspace is initialized.
            if (!IsInitialized)
                return;
            
			// Blend and depth-stencil state are pushed, then popped in reverse order after the
			// crosshair guides and corner marks.
			RenderContext.PushBlendState();
            RenderContext.PushDepthStencilState();

			RenderContext.SetState(blendStateType.EnableDisableBlend, false);
			RenderContext.SetState( depthStencilStateType.Default, false );

			DrawCrosshairGuides( data, w, h );
			DrawCornerMarks( w, h );

			RenderContext.PopDepthStencilState();
			RenderContext.PopBlendState();
		}

        /// <summary>
        /// Draws the bounding box label, the manipulator label, viewport labels, legends and, when
        /// asked for, vertex indices, all in pixel projection.
        /// </summary>
        private void DrawLabelsAndLegends(DrawSceneParams myParams, bool isCurrentViewport)
        {
            Viewport vp = (Viewport)myParams.Viewport;
            vp.SetPixelProjection(0f, 0.001f);

            // Label positions are computed and updated on every call, even when the bounding box
            // is hidden.
            GetBoundingBoxSettings().ComputeLabelPosition(RenderContext, vp.Camera.GetModelViewProjectionMatrix(false), myParams.ViewFrame);
            vp.UpdateLabelsScreenPosition(myParams.ViewFrame);

            if (GetBoundingBoxSettings().Visible)
                GetBoundingBoxSettings().DrawLabel(myParams);

            // Multisampling is off while the manipulator and viewport labels are drawn, and is
            // turned back on afterwards.
            if (ControlData.isFsaaAvailable && AntiAliasing)
                RenderContext.EnableMultisample(false);

            RenderContext.SetLineSize(1f, false, false);

            if (Manipulator.Visible && Manipulator.ShowTransformationLabel)
            {
                double[] labelPosition = Manipulator.GetLabelPosition(vp.Camera.GetModelViewProjectionMatrix(false));
                Manipulator.ComputeLabelPosition(RenderContext, labelPosition, myParams.ViewFrame);

                bool useCompositing = IsSmoothUICompositingAvailable();

                if (useCompositing)
                    RenderContext.smoothUICompositing.SetMSTarget();

                // The manipulator label is skipped for zoomed renders, although its position is
                // still computed.
                if (myParams.ZoomRect.IsEmpty)
                    Manipulator.DrawLabel(myParams);

                if (useCompositing)
                    RenderContext.smoothUICompositing.ResetTarget();
            }

            if (myParams.DrawLabels)
                vp.DrawLabels(RenderContext, myParams.DrawScale);

            if (ControlData.isFsaaAvailable && AntiAliasing)
                RenderContext.EnableMultisample(true);

            int offsetX = 0;
            int offsetY = 0;

            if (myParams.DrawLegends)
            {
                if (!myParams.ZoomRect.IsEmpty)
                {
                    // For zoomed renders, legends are shifted by the zoom offset. With a view
                    // frame of 800 by 600 and a zoom rectangle at X 400, Y 0, with width 400 and
                    // height 300, scaleY is 2 and relativeY is 0. That gives an offsetX of 800 and
                    // an offsetY of 600.
                    float scaleY = myParams.ViewFrame[3] / myParams.ZoomRect.Height;
                    float relativeY = myParams.ZoomRect.Y / myParams.ZoomRect.Height;
                    offsetX = (int)Math.Round((double)(myParams.ZoomRect.X / myParams.ZoomRect.Width * myParams.ViewFrame[2]));
                    offsetY = (int)Math.Round((double)((scaleY - relativeY - 1f) * myParams.ViewFrame[3]));
                }

                foreach (Legend legend in vp.Legends)
                {
                    if (legend.ControlOverridesMe(isCurrentViewport, hasFocus) && legend.Visible)
                    {
                        if (myParams.ZoomRect.IsEmpty)
                        {
                            legend.Draw(this, vp);
                        }
                        else
                        {
                            // The offset is set for the scaled draw only and is reset to zero
                            // right after, so the next normal draw is not shifted.
                            legend.SetDrawOffset(myParams.DrawScale, new System.Drawing.Point(offsetX, offsetY), false);
                            legend.DrawScaled(this, vp, myParams.DrawScale, myParams.ViewportScaleRatio);
                            legend.SetDrawOffset(0f, System.Drawing.Point.Empty, true);
                        }
                    }
                }
            }

            if (vp.ShowVertexIndices)
            {
                // Vertex indices are drawn for the workspace's own entities, which are put into
                // the params first.
                myParams.Entities = Entities;
                DrawVertexIndices(myParams);
            }
        }

		/// <summary>
		/// Draws vertex numbers using the digit mosaic, which is built on first use, with XOR
		/// texturing and the stencil test on. Wireframe mode draws them without depth data. Other
		/// modes read the depth buffer so each entity can test its numbers against it.
		/// </summary>
		protected virtual void DrawVertexIndices( DrawSceneParams mySceneParams )
		{
		    if (FallbackMosaic == null)
		        CreateDigitMosaic();

            RenderContext.SetShader(shaderType.TextureMosaic, null, false);
            RenderContext.EnableXORForTexture(true, mySceneParams.ShaderParams);
            RenderContext.PushDepthStencilState();
            RenderContext.SetState( depthStencilStateType.Default | depthStencilStateType.StencilTestEnable, false );

            int[] viewFrame = mySceneParams.ViewFrame;
            if (mySceneParams.Viewport.DisplayMode == displayType.Wireframe)
            {
                DrawOnScreenParams myParams = new DrawOnScreenParams(RenderContext,
                    mySceneParams.Viewport.Camera,
                    null,
                    0,
                    viewFrame,
                    FallbackMosaic, 0, 0, 0, 0);

                // Draws all entities.
                for (int i = 0; i < mySceneParams.Entities.Count; i++)
                {
                    Entity e = mySceneParams.Entities[i];

                    if (e.IsVisible(mySceneParams.Workspace.Layers))
                        e.DrawOnScreenWireframe(myParams);
                }
            }
            else
            {
                // Reads the depth values for the whole view frame, along with the largest unsigned
                // short value used to scale them.
                short[] depths = RenderContext.ReadDepthValues(viewFrame, out var maxUnsignedShortValue);

                // Expand the whole viewport by the point size.
                int pointSize = (int)Math.Ceiling(Camera.ViewportPointSize / 2d);

                int minCheckX = pointSize;
                int maxCheckX = viewFrame[2] - pointSize;
                int minCheckY = pointSize;
                int maxCheckY = viewFrame[3] - pointSize;

                DrawOnScreenParams myParams = new DrawOnScreenParams(RenderContext,
                    mySceneParams.Viewport.Camera,
                    depths,
                    maxUnsignedShortValue,
                    viewFrame,
                    FallbackMosaic,
                    minCheckX, maxCheckX, minCheckY, maxCheckY);

                // Draws all entities.
                for (int i = 0; i < mySceneParams.Entities.Count; i++)
                {
                    Entity e = mySceneParams.Entities[i];

                    // Only entities visible on the workspace layers draw their indices.
                    // DrawCurrentBuffer then flushes what they queued.
                    if (e.IsVisible(mySceneParams.Workspace.Layers))
                        e.DrawOnScreen(myParams);
                }
            }

		    RenderContext.DrawCurrentBuffer();

            RenderContext.PopDepthStencilState();

            RenderContext.EnableXORForTexture(false, mySceneParams.ShaderParams);
        }

        /// <summary>
        /// Builds FallbackMosaic from ten white digit bitmaps, where image i holds digit i. Each
        /// bitmap is flipped with Rotate180FlipX and trimmed horizontally against transparent
        /// black.
        /// </summary>
        private void CreateDigitMosaic()
        {
            Bitmap[] images = new Bitmap[10];
            Font font = new Font("Microsoft Sans Serif", 8.25f);
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    images[i] = CreateTextBitmap(i.ToString(), font, Color.White, Color.Empty, IntPtr.Zero, RotateFlipType.Rotate180FlipX, true, false, Color.Empty, 0);
                    TrimBitmapHorizontally(ref images[i], Color.FromArgb(0, Color.Black));
                }
            }
            finally
            {
                // The font is disposed even if making a bitmap throws.
                font.Dispose();
            }

            FallbackMosaic = new TextureMosaic(RenderContext, 2, 5, images);

            // The bitmaps are disposed once the mosaic has been built from them.
            for (int i = 0; i < 10; i++)
                images[i].Dispose();
        }

        /// <summary>
        /// Called after the entities, to draw any transparent elements.
        /// </summary>
        protected virtual void DrawOverlayBlended(DrawSceneParams myParams, bool isCurrentViewport)
        {
            // Blending is on for the whole method and set back to the default state at its end.
            RenderContext.SetState(blendStateType.EnableDisableBlend, false);

            Viewport vp = (Viewport)myParams.Viewport;
            // Labels and legends are drawn first, and handle their own compositing bracket.
            DrawLabelsAndLegends(myParams, isCurrentViewport);

            RenderContext.SetShader(shaderType.TextureMosaic, null, false);

            bool isSmoothUICompositingInUse = false;

            if (IsSmoothUICompositingAvailable())
            {
                RenderContext.smoothUICompositing.SetMSTarget();
                isSmoothUICompositingInUse = true;
            }

            //Draw labels.
            if (myParams.DrawLabels)
            {
                // Origin
                if (vp.OriginSymbols != null)
                foreach (OriginSymbol originSymbol in vp.OriginSymbols)
                {
                    if (!originSymbol.Visible)
                        continue;

                    // Each origin symbol gets the shader parameters before its label is drawn at
                    // the pass's draw scale.
                    originSymbol.Setter_ShaderParams(myParams);
                    originSymbol.DrawLabel(myParams.RenderContext, myParams.DrawScale);
                }

                if (vp.CoordinateSystemIcon != null && vp.CoordinateSystemIcon.Visible)
                {
                    vp.CoordinateSystemIcon.SetModelView(myParams);
                    vp.CoordinateSystemIcon.DrawLabels(myParams);
                }
            }

            if (isSmoothUICompositingInUse)
                RenderContext.smoothUICompositing.ResetTarget();

            if (vp.SelectionMarquee != null && vp.SelectionMarquee.Visible)
            {
                // The marquee and the scale bar each draw with pushed matrices and the transform
                // from SetTransform called with true. The matrices are popped afterwards.
                RenderContext.PushMatrices();
                vp.SetTransform(GetHeight(), myParams.ZoomRect, true);
                vp.SelectionMarquee.Draw(myParams);

                RenderContext.PopMatrices();
            }

            //Manage ScaleBar
            if (vp.ScaleBar != null && vp.ScaleBar.Visible)
            {
                RenderContext.PushMatrices();
                vp.SetTransform(GetHeight(), myParams.ZoomRect, true);
                vp.ScaleBar.Draw(myParams);
                RenderContext.PopMatrices();
            }

            // Toolbars and the touch-mode progress indicator appear only on swapping, design-time
            // or draw-all passes.
            if (myParams.SwapBuffer || myParams.DesignTime || myParams.DrawAllUIElements)
            {
                if (IsSmoothUICompositingAvailable())
                {
                    RenderContext.smoothUICompositing.SetMSTarget();
                    isSmoothUICompositingInUse = true;
                }

                //Manage ToolBar
                if(ProgressIndicator.TouchModeEnabled())
                    ProgressIndicator.Draw(myParams);

                foreach (ToolBar toolBar in vp.ToolBars)
                {
                    if(toolBar.Visible && toolBar.ControlOverridesMe(isCurrentViewport, hasFocus))
                        toolBar.Draw(myParams);
                }

                if (isSmoothUICompositingInUse)
                    RenderContext.smoothUICompositing.ResetTarget();
            }

            RenderContext.SetState(blendStateType.Default, false);
        }

		private void DrawBorderAndCorners(System.Drawing.Graphics graphics)
		{
			// Returns at once when docked to fill, so no border or corners are painted.
			int cornerRadius = BorderOptions.CornerRadius;

			if( (Dock == DockStyle.Fill)) return;

            if (BorderOptions.Visible)
            {
                using (Pen pen = new Pen(RenderContextUtility.ConvertColor(GetBorderSettings().Color)))
                {
                    // The width and height are reduced by 1 because a GDI+ DrawRectangle of a
                    // given size covers one extra pixel on the right and bottom.
                    graphics.DrawRectangle(pen, 0, 0, GetWidth() - 1, GetHeight() - 1);
                }
            }

            // Corner bitmaps are drawn only when the radius is positive. Each one is offset from
            // the right or bottom edge by the radius.
            if (cornerRadius > 0)
            {
                //Upper-left corner
                if (HoverBitmap != null)
                    graphics.DrawImage(HoverBitmap, 0, 0);

                //Upper-right corner
                if (CursorBitmap != null)
                    graphics.DrawImage(CursorBitmap, GetWidth() - cornerRadius, 0);

                //Lower-right corner
                if (OverlayBitmap != null)
                    graphics.DrawImage(OverlayBitmap, GetWidth() - cornerRadius, GetHeight() - cornerRadius);

                //Lower-left corner
                if (LogoBitmap != null)
                    graphics.DrawImage(LogoBitmap, 0, GetHeight() - cornerRadius);
            }
        }
    }
}
