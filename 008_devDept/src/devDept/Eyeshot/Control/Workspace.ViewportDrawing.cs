/*
 * Renders one viewport's 3D frame and the 2D overlays drawn on top of it, all through the shared
 * renderContext. PaintBackBuffer repaints viewports, calls PaintBackBuffer2 and then DrawOverlays.
 * DrawViewport prepares shadows, visible-entity batches and the background, then runs Draw3D once
 * per stereo pass through InvokeWithStereoPasses. DrawViewportBackground can run Draw3D again with
 * a mirrored camera to produce planar reflections. DrawOverlayBlended and DrawViewportOverlays add
 * labels, legends, icons, toolbars and vertex indices on top of the scene. These methods change
 * shared render-context state (shaders, depth/stencil and rasterizer stacks, XOR, multisampling,
 * line size), and progressiveDrawingStep decides which steps run only at the start of progressive
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents the graphics component where 3D scene is rendered.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Methods

		/// <summary>
		/// Draws the label-type overlays of one viewport: bounding box label, manipulator
		/// transformation label, viewport labels, legends and vertex indices. DrawOverlayBlended
		/// calls it only when the zoom rectangle is empty.
		/// </summary>
		private void DrawViewportOverlays (DrawSceneParams myParams, bool isCurrentViewport)
		{
			var viewport = (Viewport) myParams.Viewport;
		  
			// Overlays use depth range 0 to 0.001, while DrawViewport renders the scene into 0.001
			// to 1. Overlay depth values therefore always lie in front of scene depth values.
			viewport.SetDepthRange (0, 0.001f);

			// The bounding box settings get the current camera model-view-projection matrix and
			// view frame before DrawLabel, so the label is projected with the same camera as the
			// scene.
			GetBoundingBoxSettings ().SetRenderContext (renderContext, viewport.Camera.GetModelViewProjectionMatrix (false), myParams.ViewFrame);

			viewport.UseCameraViewOrientation (myParams.ViewFrame);

			if (GetBoundingBoxSettings ().Visible)
				GetBoundingBoxSettings ().DrawLabel (myParams);

			// Multisampling is switched off while labels are drawn and switched back on further
			// down under the same condition. Both conditions must stay identical, or multisampling
			// is left in the wrong state for the next frame.
			if (antiAliasingSettings.isFsaaAvailable && AntiAliasing)
			{
				renderContext.EnableMultisample(false);
			}

			renderContext.SetLineSize(1.0f, false, false);

			if (ActiveManipulator.Visible && ActiveManipulator.ShowTransformationLabel)
			{
				// The manipulator label is projected with a matrix that GetMVPMatrix builds from
				// the camera matrix, not with the plain camera matrix.
				double[] mvp = ActiveManipulator.GetMVPMatrix(viewport.Camera.GetModelViewProjectionMatrix (false));

				ActiveManipulator.SetRenderContext(renderContext, mvp, myParams.ViewFrame);

				// Availability is read once and kept, so SetMSTarget and ResetTarget are paired
				// even if DrawLabel changes what IsSmoothUICompositingAvailable would return.
				bool smooth = IsSmoothUICompositingAvailable ();
				if (smooth)
				{
                    renderContext.smoothUICompositing.SetMSTarget();
				}
				
				ActiveManipulator.DrawLabel(myParams);

				if (smooth)
				{
                    ((CompositingBase)renderContext.smoothUICompositing).ResetTarget();
				}
			}

			// Viewport labels are drawn after the manipulator label and before multisampling is
			// turned back on.
			viewport.DrawLabels (renderContext);

			if (antiAliasingSettings.isFsaaAvailable && AntiAliasing)
			{
				renderContext.EnableMultisample(true);
			}

			// draws legends
            foreach (Legend legend in viewport.Legends)
				if (legend.IsVisible(isCurrentViewport, hasFocus) && legend.Visible)
					legend.Draw(this, viewport);

			if (viewport.ShowVertexIndices)
			{
			    // DrawVertexIndices walks myParams.Entities, so the workspace entity list is
			    // stored there first. The assignment stays in myParams after this call returns.
			    myParams.Entities = Entities;
				DrawVertexIndices(myParams);
			}
		}

        /// <summary>
        /// Additional frame rendering function for custom code. Draws vertices indices if requested by Viewport.ShowVertexIndices property.
        /// </summary>
        protected virtual void DrawVertexIndices(DrawSceneParams mySceneParams)
        {
            // The digit texture mosaic is built on first use and then reused for later frames
            // through vertexIndicesTexture.
            if (vertexIndicesTexture == null)
                CreateIndexLabelMosaic();

            // Sets the UI shader, XOR texture drawing and a disabled depth test for the index
            // labels. The depth/stencil push here is matched by the pop at the end of this method.
            renderContext.SetShader(shaderType.UIElements, null, false);

            renderContext.EnableXORForTexture (true, mySceneParams.ShaderParams);
            renderContext.PushDepthStencilState();
            renderContext.SetState<depthStencilStateType>(depthStencilStateType.DepthTestDisabled);

            int[] viewFrame = mySceneParams.ViewFrame;

            Entity entity;

            // In wireframe mode each entity gets no depth buffer copy (null and count 0) and four
            // zero margins. Other modes read the depth values first and pass them to each entity.
            if (mySceneParams.Viewport.DisplayMode == displayType.Wireframe)
            {
                var myScreenParams = new DrawOnScreenParams (
                    renderContext, mySceneParams.Viewport.Camera, null, 0, viewFrame, vertexIndicesTexture,
                    0,0,0,0);

                for (var i = 0; i < mySceneParams.Entities.Count; i++)
                {
                    entity = mySceneParams.Entities[i];
                    // Visibility is tested against the active viewport's index and the workspace
                    // layers, not against the viewport carried in mySceneParams.
                    if (entity.IsVisible(GetActiveViewportIndex(), mySceneParams.Workspace.Layers))
                    {
                        entity.DrawOnScreenWireframe(myScreenParams);
                    }
                }
            }
            else
            {
                DrawOnScreenParams myParams;
                // Depth values of the whole view frame are read once here and shared by every
                // entity in the loop below, rather than read per entity.
                short[] alreadyReadDepthValues = renderContext.ReadDepthValues (viewFrame, out int depthValuesCount);
                // Example: with Camera.ViewportPointSize 5, marginLeft = ceil(2.5) = 3. For a view
                // frame 800 wide and 600 high, marginBottom = 800 - 3 = 797 and marginTop = 600 -
                // 3 = 597. These are passed in the order right, bottom, left, top.
                int marginLeft = (int)Math.Ceiling(Camera.ViewportPointSize / 2.0);
                int marginRight = marginLeft;
                int marginBottom = viewFrame[2] - marginLeft;
                int marginTop = viewFrame[3] - marginLeft;

                myParams = new DrawOnScreenParams(
                    renderContext, mySceneParams.Viewport.Camera, alreadyReadDepthValues, depthValuesCount, viewFrame, vertexIndicesTexture,
                    marginRight, marginBottom, marginLeft, marginTop);

                for (var i = 0; i < mySceneParams.Entities.Count; i++)
                {
                    entity = mySceneParams.Entities[i];
                    if (entity.IsVisible (GetActiveViewportIndex (), mySceneParams.Workspace.Layers))
                    {
                        entity.DrawOnScreen (myParams);
                    }
                }
            }

            // The labels are drawn here, while the depth test is still disabled and XOR is still
            // on. Only after that are those states restored.
            renderContext.DrawCurrentBuffer();

            renderContext.PopDepthStencilState();
            renderContext.EnableXORForTexture (false, mySceneParams.ShaderParams);
        }

        /// <summary>
        /// Renders the ten digits 0 to 9 as white text bitmaps on an empty background and crops
        /// each to its content. It packs them into a 2 by 5 texture mosaic, where textImages[i]
        /// holds digit i, and then disposes the bitmaps.
        /// </summary>
        private void CreateIndexLabelMosaic()
        {
            int i;
            var textImages = new Bitmap[10];
            
            // An 8.25-point font is created for the digits and disposed once all ten bitmaps are
            // rendered.
            using (var textFont = new System.Drawing.Font ("Verdana", 8.25f))
            {
                for (i = 0; i < 10; i++)
                {
                    // Rotate180FlipX is equivalent to a vertical flip, so every digit bitmap is
                    // stored upside down.
                    textImages[i] = RenderTextBitmap(i.ToString(), textFont, Color.White, Color.Empty, IntPtr.Zero, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                    // Crops away the surrounding fully transparent pixels so each tile holds only
                    // the glyph.
                    CropBackground(ref textImages[i], Color.FromArgb(0, Color.Black));
                }
            }
            
            // The mosaic is created from all ten images before any of them is disposed. It must be
            // built first, because the loop below frees every bitmap.
            vertexIndicesTexture = new TextureMosaic(renderContext, 2, 5, textImages);
            for (i=0; i < 10; i++)
                textImages[i].Dispose ();
        }
	
	    /// <summary> Draws the blended overlay elements of the viewport: labels, origin symbols, coordinate system icon and toolbars. </summary>
        /// <param name="myParams">Data to pass to graphics pipeline.</param>
        /// <param name="isCurrentViewport">True if viewport contains mouse focus, false if mouse cursor is not hovering on viewport</param>
        protected virtual void DrawOverlayBlended(DrawSceneParams myParams, bool isCurrentViewport)
        {
            // Blending is set for UI at the start and switched to the interpolative UI setting at
            // the end of this method. Later drawing sees the latter.
            renderContext.SetState<blendStateType>(blendStateType.AlphaBlendingSettingsForUI);

            var myViewport = (Viewport) myParams.Viewport;
            // With a non-empty zoom rectangle, the labels, origin symbols and coordinate system
            // icon are skipped. The overlay icon, transformation icon and toolbars are still
            // handled below.
            if (myParams.ZoomRect.IsEmpty)
            {
                DrawViewportOverlays(myParams, isCurrentViewport);
                // The UI shader is selected again so the origin symbols do not depend on whatever
                // shader DrawViewportOverlays left bound.
                renderContext.SetShader(shaderType.UIElements, null, false);

                // Read once so that SetMSTarget and the later ResetTarget in this block stay
                // paired.
                var smoothLevel = IsSmoothUICompositingAvailable();

                if (smoothLevel)
                {
                    renderContext.smoothUICompositing.SetMSTarget();
                }

                foreach (var originSymbol in myViewport.OriginSymbols)
                {
                    if (originSymbol.Visible)
                    {
                        originSymbol.IsSmall(myParams);
                        originSymbol.DrawAndDrawLabels(myParams.RenderContext);
                    }
                }

                // The coordinate system icon may be null; only a non-null, visible icon gets its
                // render state set and its labels drawn.
                if (myViewport.CoordinateSystemIcon != null && myViewport.CoordinateSystemIcon.Visible)
                {
                    myViewport.CoordinateSystemIcon.SetRenderContextState(myParams);
                    myViewport.CoordinateSystemIcon.DrawLabels(myParams);
                }

                if (smoothLevel)
                {
                    ((CompositingBase)renderContext.smoothUICompositing).ResetTarget();
                }
            }

            // The overlay icon is drawn whether or not a zoom rectangle is active.
            if (myViewport.OverlayIcon != null)
                if (myViewport.OverlayIcon.Visible)
                    myViewport.OverlayIcon.Draw(myParams);

            // The transformation icon and toolbars are drawn only when the frame will be swapped,
            // at design time, or when DrawAllUIElements is set. PaintBackBuffer passes SwapBuffer
            // true, so a normal repaint includes them.
            if (myParams.SwapBuffer || myParams.DesignTime || myParams.DrawAllUIElements)
            {
                // Read separately from the earlier block, so multisample targeting here does not
                // depend on whether the zoom-rectangle branch ran.
                var smoothLevel = IsSmoothUICompositingAvailable();

                if (smoothLevel)
                {
                    renderContext.smoothUICompositing.SetMSTarget();
                }

                if (transformationIcon.ResizeTransformationIconNeedsDrawing())
                    transformationIcon.Draw(myParams);

                // A toolbar needs both its Visible flag and IsVisible, which depends on whether
                // the mouse is over this viewport and on control focus.
                foreach (ToolBar toolBar in myViewport.ToolBars)
                    if (toolBar.Visible && toolBar.IsVisible(isCurrentViewport, hasFocus))
                        toolBar.Draw(myParams);

                if (smoothLevel)
                {
                    ((CompositingBase)renderContext.smoothUICompositing).ResetTarget();
                }
            }
            renderContext.SetState<blendStateType>(blendStateType.InterpolativeAlphaBlendingForUI);
        }

        /// <summary>
        /// Draws the control border and the rounded corner images.
        /// </summary>
        /// <param name="g">g is the graphics module.</param>
        private void DrawBorderAndCorners(System.Drawing.Graphics g)
        {
            // Example: control 400 by 300 with radius 8 puts the top-right image at (392, 0), the
            // bottom-right at (392, 292) and the bottom-left at (0, 292). The top-left image is
            // always drawn at (0, 0).
            var cornerRadii = BorderOptions.CornerRadius;
            if (BorderOptions.Visible)
            {
                using (Pen pen = new Pen(RenderContextUtility.ConvertColor(GetViewportBorderSettings().Color)))
                {
                    // Width and height are reduced by 1 because a one-pixel pen rectangle covers x
                    // to x+width. The border must end on the last pixel column and row inside the
                    // control.
                    g.DrawRectangle(pen, 0, 0, ControlWidth() - 1, ControlHeight() - 1);
                }
            }

            // Draw rounded corners

            if (cornerRadii > 0)
            {
                // A radius of 0 or less skips all corner images. Each image is also skipped on its
                // own when null.
                if (upLeftCorn != null)
                    g.DrawImage(upLeftCorn, 0, 0);

                if (PreviewBitmap != null)
                    g.DrawImage(PreviewBitmap, ControlWidth() - cornerRadii, 0);

                if (downRightCorn != null)
                    g.DrawImage(downRightCorn, ControlWidth() - cornerRadii, ControlHeight() - cornerRadii);

                if (downLeftCorn != null)
                    g.DrawImage(downLeftCorn, 0, ControlHeight() - cornerRadii);
            }
        }

        /// <summary>
        /// Draws the rotation arrow icons and the guide lines in the middle of the screen.
        /// </summary>
        /// <param name="myParams">Data passed to the graphics pipeline.</param>
        /// <param name="width">Width of the drawing area.</param>
        /// <param name="height">Height of the drawing area.</param>
        private void DrawOrientationIcons(DrawParams myParams, int width, int height)
        {
            // Switches to shape rasterizer mode with XOR texture drawing so the arrow icons invert
            // the pixels beneath them.
            renderContext.PushRasterizerState();
            renderContext.SetState(rasterizerStateType.ShapeMode, false);
            renderContext.EnableXORForTexture (true, myParams.ShaderParams);
            // Offsets are scaled by the screen scaling level. width / 2 is integer division, so a
            // width of 801 gives 400.
            System.Drawing.SizeF scale = devDept.Geometry.UtilityEx.GetScalingLevel();
            // Example: width 800, height 600, scale 1 gives locationX = 400 - 102 = 298 and
            // locationY = 300 - 8 + 8 = 300 for the first arrow.
            float locationX = width / 2 - 204 * scale.Width / 2;
            float locationY = height / 2 - 16 * scale.Height / 2 + 8 * scale.Height;

            // Shader constants are uploaded only when the parameters are not null. Otherwise the
            // textures are drawn with whatever shader is already bound.
            var shaderParametersForRotationIcon = myParams.ShaderParams;
            if (shaderParametersForRotationIcon != null)
            {
                renderContext.SetShader(shaderType.UIElements, null, false);
                renderContext.UpdateConstantBufferPerFrame(shaderParametersForRotationIcon);
            }

            Rectangle textureRect;
            DrawTextureAligned(renderContext, arrowImage[0], (int)locationX, (int)locationY, ContentAlignment.BottomLeft, false, false, out textureRect);
            // The second arrow is arrowImage[2], offset by 265 scaled units, or arrowImage[1],
            // offset by 140. Example: width 800, height 600, scale 1 gives (267, 272) for the
            // alternate icon and (330, 272) for the default one.
            if (navigationSettings.UseAlternateRotationIcon())
            {
                locationX = width / 2 - 265 * scale.Width / 2;
                locationY = height / 2 - 16 * scale.Height / 2 - 20 * scale.Height;
                DrawTextureAligned(renderContext, arrowImage[2], (int)locationX, (int)locationY, ContentAlignment.BottomLeft, false, false, out textureRect);
            }
            else
            {
                locationX = width / 2 - 140 * scale.Width / 2;
                locationY = height / 2 - 16 * scale.Height / 2 - 20 * scale.Height;
                DrawTextureAligned(renderContext, arrowImage[1], (int)locationX, (int)locationY, ContentAlignment.BottomLeft, false, false, out textureRect);
            }
            // XOR texture drawing is replaced by XOR line drawing for the guide lines, which are
            // drawn with the multisample shape shader and a one-pixel line.
            renderContext.EnableXORForTexture (false, myParams.ShaderParams);
            renderContext.EnableXOR(true);
            renderContext.SetShader(shaderType.ShapeModeExternalMosaicAllFsaa, null, false);
            renderContext.SetLineSize(1, true, false);

            // Eight points form four segments with a gap around the centre. Example: width 800,
            // height 600, scale 1 gives left 66 to 260 and right 540 to 734 on y 300, and up 50 to
            // 270 and down 330 to 550 on x 400. The terms width/12 and height/12 use integer
            // division.
            renderContext.DrawLines(new float[]
            {
                width/12,     // X 0
                height/2,      // Y
                0,          // Z

                (width/2 - 280*scale.Width/2), // X 2
                height/2,
                0,

                width/2 + 280*scale.Width/2,   // X 4
                height/2,
                0,

                width-width/12,  // X 6
                height/2,
                0,

                (width)/2,     // X 8
                height/12,
                0,

                (width)/2,
                height/2 - 30*scale.Width,
                0,

                (width)/2,
                height/2 + 30*scale.Width,
                0,

                (width)/2,    // X 14
                height-height/12,
                0
            }
            );//	   left					right 					up						down

            // XOR is turned off again so later drawing is not inverted.
            renderContext.EnableXOR(false);
        }

        /// <summary>
        /// Draws the corner marks of the drawing area.
        /// </summary>
        /// <param name="width">Width of the drawing area.</param>
        /// <param name="height">Height of the drawing area.</param>
        private void DrawCornerMarks(int width, int height)
        {
            // Draws four XOR lines, one line per point pair, so each mark inverts the pixels under
            // it and stays visible on any background.
            renderContext.EnableXOR(true);
            renderContext.SetLineSize(1, true, false);

            // Example: width 800, height 600 gives vertical lines at x 80 and x 720 from y 50 to y
            // 550, and horizontal lines at y 60 and y 540 from x 66 to x 734. The divisions are
            // integer divisions.
            renderContext.DrawLines(new float[]
            {
                width/10,     // X 0
                height/12,      // Y
                0,          // Z

                width/10,
                height-height/12,
                0,

                width-width/10,
                height/12,
                0,

                width-width/10,
                height-height/12,
                0,

                width/12,
                height/10,
                0,

                width-width/12,
                height/10,
                0,

                width/12,
                height-height/10,
                0,

                width-width/12,
                height-height/10,
                0,
            }
            );

            renderContext.EnableXOR(false);
        }

        /// <summary>
        /// Renders the 3D content of one pass. It sets up the camera and shaders, draws the
        /// background projection, planar shadow plane, entities, transparent pass, scene layers,
        /// background, selection halo and bounding box. InvokeWithStereoPasses calls it once per
        /// eye, and DrawViewportBackground calls it with PlanarReflections set for the mirrored
        /// pass.
        /// </summary>
        protected virtual void Draw3D(DrawSceneParams myParams)
        {
            // Every shader's UpdatedInFrame flag is cleared so that updates made during this pass
            // are tracked from scratch.
            if (myParams.RenderContext.Shaders != null)
                foreach (var shader in myParams.RenderContext.Shaders)
                    shader.Value.UpdatedInFrame = false;


            var camera = (Viewport)myParams.Viewport;
            SetupViewportCamera(camera, myParams.PlanarReflections, myParams.ZoomRect, myParams.CameraEyePos, false);

            if (renderContext.ShadersSupported)
            {
                // The reflection pass builds reflection shader parameters and uploads per-frame
                // constants at once. The normal pass prepares for rendering only in Rendered mode.
                // Both paths end with UpdateShaders.
                if (myParams.PlanarReflections)
                {
                    myParams.ShaderParams = CreateReflectionShaderParameters(myParams);
                    // The environment is passed only when environment mapping is enabled;
                    // otherwise null is passed.
                    myParams.ShaderParams.PrepareForRender(renderContext, RenderedDisplaySettings.EnvironmentMapping ? Environment : null);
                    renderContext.GetShaderAndEnable(myParams.ShaderParams);
                    renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
                }
                else
                {
                    myParams.ShaderParams = CreateShaderParams(myParams);
                    if (camera.DisplayMode == displayType.Rendered)
                        myParams.ShaderParams.PrepareForRender(myParams.RenderContext, RenderedDisplaySettings.EnvironmentMapping ? Environment : null);
                    myParams.RenderContext.GetShaderAndEnable(myParams.ShaderParams);
                }
                renderContext.UpdateShaders(myParams.ShaderParams);
            }

            camera.SetDepthRange();

            // Static selection compositing is set up only for the normal pass, never for the
            // reflection pass.
            if (HasStaticSelectionTransparency() && !myParams.PlanarReflections)
                EnsureStaticSelectionCompositing();
            
            var cam = camera.Camera;

            // Multisampling follows the AntiAliasing setting here and is turned off at the end of
            // this method when anti-aliasing is enabled.
            if (antiAliasingSettings.isFsaaAvailable)
                renderContext.EnableMultisample(antiAliasingSettings.AntiAliasing);

            cam.SetProjectionMatrixType(Camera.projectionMatrixType.Scene);
         
            // Draws the background only on the first step of progressive drawing
            if (!myParams.isProgressiveDrawing || progressiveDrawingStep == 0)
            {
                // ShouldDrawSeparately is evaluated twice around the background projection. It
                // must give the same answer both times so that BindTarget and RestoreBuffers stay
                // paired.
                if (ShouldDrawSeparately(myParams))
                {
                    renderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.Scene);
                }

                camera.SetBackgroundProjectionMatrix(myParams.RenderContext, myParams.PlanarReflections, boundingBox.Min, boundingBox.Max, Entities.Count, ControlHeight(), myParams.CameraEyePos);

                if (ShouldDrawSeparately(myParams))
                {
                    renderContext.ProgDrawCompositingBase.RestoreBuffers();
                }
            }

            renderContext.ProcessClippingPlanes(ClippingPlanes, false);

            cam.SetupModelView(true, myParams.PlanarReflections, myParams.CameraEyePos, false);

            // The planar shadow plane is drawn only if all of these hold: this is not the
            // reflection pass, not depth-only, and the display mode's shadow mode is Planar. There
            // must also be at least one entity, some viewport must not be Wireframe, the vertical
            // extent must pass IsExtentAboveTolerance, and SimplifyOnFastZPR must be false.
            if (!myParams.PlanarReflections && !myParams.ZBufferOnly &&
                GetDisplayModeSettings(camera.DisplayMode).ShadowMode == shadowType.Planar &&
                myParams.Entities.Count > 0 && AnyViewportHasDisplayMode() && IsExtentAboveTolerance() &&
                !SimplifyOnFastZPR(myParams))
            {
                if (!myParams.isProgressiveDrawing || progressiveDrawingStep == 0)
                {
                    // Clipping planes are turned off so the shadow plane is not clipped. The saved
                    // status is restored after drawing.
                    bool[] clippingStatus = Utility.TurnOffClippingPlanes(ClippingPlanes, myParams.RenderContext, -1);

                    if (ShouldDrawSeparately(myParams))
                        renderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.Scene);

                    GridLayer.DrawShadowPlane(myParams.RenderContext, sceneOrientation, GetScaleFactor(), GetReflectionPlane(), null, boundingBox.Min, boundingBox.Max);

                    if (ShouldDrawSeparately(myParams))
                        renderContext.ProgDrawCompositingBase.RestoreBuffers();

                    Utility.RestoreClippingPlanesStatus(ClippingPlanes, myParams.RenderContext, clippingStatus);
                }
            }

            cam.ApplySceneTransformation();

            // Visibility is computed here only when DrawViewport did not already select a visible
            // batch. DrawViewport does that when CanSimplifyEntities is true or drawing is
            // progressive.
            if (!CanSimplifyEntities(myParams) && !myParams.isProgressiveDrawing && !SimplifyOnFastZPR(myParams))
                ComputeEntitiesVisibility(CreateVisibilityParams(IndexOfViewport(camera), myParams.Entities), new FrustumParams(camera.ShouldCameraFocusPlaneBeUsed(myParams.PlanarReflections), this, myParams.Blocks), myParams.Simplify, myParams.isProgressiveDrawing);

            // This model-view push is matched by the final PopModelView near the end of this
            // method.
            renderContext.PushModelView();

            if (!myParams.PlanarReflections)
                camera.InizializeBackgroundTransformation(myParams.ViewFrame);

            // Depth and stencil are cleared only on the first progressive step, so later batches
            // are depth tested against the batches already drawn.
            if (!myParams.isProgressiveDrawing || progressiveDrawingStep == 0)
                renderContext.ClearDepthStencil(myParams.ClearDepthBuffer, false, 0);

            // DoShadows comes from DrawViewport. The shadow path uses RenderSceneFixedFunction;
            // otherwise lights are processed and entities drawn one by one.
            if (myParams.DoShadows && !SimplifyOnFastZPR(myParams))
                RenderSceneFixedFunction(myParams);
            else
            {
                renderContext.ProcessLightAttributes(false, myParams.PlanarReflections);
                DrawSceneEntityByEntity(myParams, false);
            }
            
            renderContext.CloseTexture(true);

            // The transparent pass runs only for Rendered, Shaded and Flat modes and never while
            // drawing for depth. Rasterizer state and shader are pushed and popped around it, and
            // Flat mode turns lighting off first.
            if (AccurateTransparency && ((camera.DisplayMode == displayType.Rendered
                || camera.DisplayMode == displayType.Shaded
                || camera.DisplayMode == displayType.Flat)))
            {
                if (!renderContext.IsDrawingForDepth)
                {
                    var visSettings = GetDisplayModeSettings(camera.DisplayMode);

                    renderContext.PushRasterizerState();

                    SetRasterizerStateForDisplay(visSettings, false);

                    if (camera.DisplayMode == displayType.Flat)
                        renderContext.SetLighting(false);

                    renderContext.PushShader();
                    DrawTransparentScene(myParams, Selection.Color);
                    renderContext.PopShader();

                    renderContext.PopRasterizerState();
                }
            }
            
            if (!SimplifyOnFastZPR(myParams) && !myParams.PlanarReflections)
                DrawSceneLayers(myParams);

            // The Background-type grid is drawn after the entities, once per non-progressive frame
            // or on the last progressive batch.
            if (!myParams.isProgressiveDrawing || myParams.isLastBatch)
                camera.DrawBackground(Grid.backgroundType.Background, myParams.PlanarReflections, ControlHeight());
            
            // The selection halo is drawn only once per frame, on the last batch, and never in the
            // reflection pass.
            if (UseStaticSelectionCompositing(camera))
            {
                if (!myParams.isProgressiveDrawing || myParams.isLastBatch)
                {
                    if (!myParams.PlanarReflections)
                    {
                        DrawSelectionHalo(camera);
                    }
                }
            }

            if(!myParams.PlanarReflections)
                renderContext.DisableClipPlanes();

            // The bounding box is drawn in its own model-view push, translated to its min corner.
            // Example: min (1,2,3) and max (4,6,8) translate to (1,2,3) and draw a box from the
            // origin to (3,4,5).
            if (!myParams.PlanarReflections && GetBoundingBoxSettings().Visible)
            {
                renderContext.PushModelView();
                var min = boundingBox.Min;
                var max = boundingBox.Max;
                renderContext.SetMatrices(cam.ProjectionMatrix, cam.ModelViewMatrix);
                renderContext.TranslateMatrixModelView(min.X, min.Y, min.Z);
                GetBoundingBoxSettings().Draw(camera, myParams.RenderContext, myParams.DrawScale, Point3D.Origin, new Point3D(
                        max.X - min.X,
                        max.Y - min.Y,
                        max.Z - min.Z
                ));
                renderContext.PopModelView();
            }
                
            renderContext.PopModelView();

            // Multisampling is left off when anti-aliasing is enabled, and lighting is left off,
            // for whatever is drawn after this pass.
            if (antiAliasingSettings.IsAntiAliasingEnabled())
                renderContext.EnableMultisample(false);

            renderContext.SetLighting(false);
        }

        /// <summary>
        /// The cast of a null silhoCompositing is null, so the null-conditional call then draws no
        /// silhouettes.
        /// </summary>
        private void DrawSilhouetteOnTarget(DrawSceneParams myParams)
        {
            ((CompositingBase)renderContext.silhoCompositing)?.DrawOnTopOfCurrentTarget(((Viewport)myParams.Viewport).GetSilhouetteData(), ClippingPlanes);
        }

        /// <summary>
        /// Returns true as soon as one light in LightSources is both active and yields shadow. It
        /// returns false when there are no lights.
        /// </summary>
        private bool HasYieldingShadowLight()
        {
            for (int i = 0; i < LightSources.Length; i++)
            {
                if (LightSources[i].Active && LightSources[i].YieldShadow)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sorts the entities for transparent drawing, using the camera location of the viewport.
        /// </summary>
        /// <param name="viewport">The viewport.</param>
        /// <param name="ents">The entities to sort.</param>
        /// <returns>A new sorted list of entities.</returns>
        protected IList<Entity> SortEntitiesForTransparency(Viewport viewport, IList<Entity> ents)
        {
            // Shaded mode sorts with OrderedEntityComparer and other modes with
            // TransparencyEntityComparer. Both use the camera location, layers and materials.
            EntityComparerBase comparer;
            if (viewport.DisplayMode == displayType.Shaded)
                comparer = new OrderedEntityComparer(viewport.Camera.Location, Layers, WorkspaceMaterials);
            else
                comparer = new TransparencyEntityComparer(viewport.Camera.Location, Layers, WorkspaceMaterials);

            // The entities are copied into a new list so the caller's list keeps its order.
            // List.Sort is unstable, so entities that compare equal may come out in any order.
            var sorted = new List<Entity>(ents);
            sorted.Sort(comparer);
            return sorted;
        }

        private void SetupViewportCamera(Viewport viewport, bool planarReflections, RectangleF zoomRect, CameraEyePosType eyePos, bool setupFlag)
        {
            renderContext.SetMatrices((double[])null, (double[])null);

            // Lights are positioned in two passes. In a normal pass the first call sets stationary
            // lights and the second sets non-stationary lights, both with a null matrix. In a
            // reflection pass the first call is skipped, and the second sets stationary and
            // non-stationary lights alike using ActiveCamera's model-view matrix.
            if (!planarReflections)
                SetActiveLightPositions(true, false);

            viewport.Camera.SetupModelViewProjection(zoomRect, true, false, planarReflections, eyePos, false);

            SetActiveLightPositions(false, planarReflections);

            viewport.Camera.SetupModelView(true, planarReflections, eyePos, setupFlag);

            // Ambient light and materials are applied after the camera and lights are set.
            renderContext.SetSceneAmbient(Utility.ColorToFloatArray(AmbientLightColor));
            renderContext.ProcessMaterial();

            // Normals are normalized while a block reference is current and not normalized
            // otherwise.
            if (CurrentBlockReference != null)
                renderContext.NormalizeNormals(true);
            else
                renderContext.NormalizeNormals(false);
        }

        /// <summary>
        /// Returns true if at least one viewport's actual display mode is not Wireframe. It returns
        /// false when there are no viewports.
        /// </summary>
        internal bool AnyViewportHasDisplayMode()
        {
            for (int i = 0; i < Viewports2.Count; i++)
            {
                if (Viewports2[i].ActualDisplayMode != displayType.Wireframe)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Measures the scene's height along the up axis relative to the largest box size.
        /// Orientations other than UpAxisY and UpAxisZ keep extent 0.
        /// </summary>
        internal bool IsExtentAboveTolerance()
        {
            double extent = 0;
            var orientation = sceneOrientation;

            if (orientation == orientationType.UpAxisY)
                extent = boundingBox.Max.Y - boundingBox.Min.Y;
            else if (orientation == orientationType.UpAxisZ)
                extent = boundingBox.Max.Z - boundingBox.Min.Z;

            // Example: a perfectly flat scene has extent 0, so the ratio is 0 and must exceed
            // TOL3. When BoxSize.Max is also 0, 0 / 0 gives NaN and the comparison is false.
            return extent / Entities.BoxSize.Max > Utility.TOL3;
        }

        private bool TryGetLightDirection(LightSettings light, bool stationaryPass, bool useActiveCamera, out float[] position, out float[] direction)
        {
            position = null;
            direction = null;

            // Truth table: stationary lights qualify in the pass (stationary, no camera) and in
            // the pass (not stationary, camera). Non-stationary lights qualify whenever
            // stationaryPass is false. The pass (stationary, camera) selects no light.
            if (light.Stationary && (stationaryPass && !useActiveCamera || !stationaryPass && useActiveCamera) || !light.Stationary && !stationaryPass)
            {
                // The active camera's model-view matrix is passed only when useActiveCamera is
                // true; otherwise null is passed.
                light.GetLightDirection(useActiveCamera ? ActiveCamera.ModelViewMatrix : null, ref position, ref direction);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The loop index i is the light slot passed to SetLightPosition. Inactive lights, and
        /// lights the pass filters out, keep whatever position they had before.
        /// </summary>
        internal void SetActiveLightPositions(bool stationaryPass, bool useActiveCamera)
        {
            LightSettings[] lights = renderContext.ActiveLights;

            for (int i = 0; i < lights.Length; i++)
            {
                LightSettings light = lights[i];

                if (light.Active && TryGetLightDirection(light, stationaryPass, useActiveCamera, out float[] position, out float[] direction))
                    renderContext.SetLightPosition(i, light.Type, position, direction);
            }
        }

        /// <summary>
        /// This is used to draw shadow.
        /// </summary>
        protected virtual void DrawShadow(float drawScale)
        {
        }

        /// <summary>
        /// Paints the viewports on the back buffer and draws the overlays of the active viewport.
        /// </summary>
        protected internal void PaintBackBuffer()
        {
            // A zero-sized control paints nothing.
            if (ControlWidth() < 1 || ControlHeight() < 1)
                return;

            // Painting is skipped after a paint error, while a progressive draw is past its first
            // step, or while moving or busy. SwapBuffers uses the same guard.
            if (IsErrorInPaint() || progressiveDrawingStep > 0 || IsMovingOrBusy())
                return;

            renderContext.MakeCurrent();

            // While the worker is busy, every viewport is repainted. The active viewport index is
            // saved and set back afterwards, and the active viewport's objects are updated when
            // any viewport exists.
            if (IsWorkerBusy)
            {
                int activeIndex = GetActiveViewportIndex();

                PaintAllViewports();

                SetActiveViewportIndex (activeIndex);

                if (Viewports2.Count > 0)
                    GetActiveViewport().UpdateViewportObjects(true, true, 0, 1);
            }
            else if (pendingViewportIndex >= 0)
                PaintViewport (pendingViewportIndex);

            renderContext.BeginDraw();

            PaintBackBuffer2 (false);

            // Overlays are drawn with SwapBuffer true, so DrawOverlayBlended also draws toolbars
            // and the transformation icon in this repaint.
            DrawOverlays(new DrawSceneParams
            {
                DrawScale = 1.0f,
                Viewport = GetActiveViewport(),
                SwapBuffer = true,
                DesignTime = false,
                RenderContext = renderContext,
                Blocks = GetMergedBlocks()
            });
        }

        /// <summary>
        /// Defines the function to call to swap buffers.
        /// </summary>
        protected internal void SwapBuffers()
        {
            // Swapping is skipped under the same conditions as PaintBackBuffer, so a frame that
            // was not painted is not presented.
            if (IsErrorInPaint() || progressiveDrawingStep > 0 || IsMovingOrBusy())
                return;
            
            renderContext.SwapBuffers();
        }

        /// <summary>
        /// Prepares the viewport (visibility, shadows, background) and draws its 3D scene.
        /// </summary>
        /// <param name="myParams">Data to pass down to graphics pipeline.</param>
        protected internal virtual void DrawViewport(DrawSceneParams myParams)
        {
            renderContext.SetLineSize(1, false, false);
            var camera = (Viewport)myParams.Viewport;

            Camera proj = camera.Camera;

            proj.UpdateConvergenceDistance();

            // DoShadows is reset first. It becomes true only outside depth-only drawing, with
            // shadows enabled, in Rendered actual display mode, and with an active light that
            // yields shadow.
            myParams.DoShadows = false;

            if (!myParams.ZBufferOnly)
                myParams.DoShadows = AreShadowsEnabled() && camera.ActualDisplayMode == displayType.Rendered && HasYieldingShadowLight();

            // Scene depth uses 0.001 to 1, leaving 0 to 0.001 for the overlays drawn by
            // DrawViewportOverlays.
            camera.SetDepthRange(0.001f, 1.0f);

            // A viewport smaller than one pixel returns after DoShadows and the depth range are
            // already set, without drawing.
            if (camera.Size.Width < 1 || camera.Size.Height < 1)
                return;

            myParams.ShaderParams = null;

            if (proj.ProjectionMode == projectionType.Orthographic)
                proj.AdjustNearAndFarPlanes();

            // When simplifying or drawing progressively, the model-view-projection is set up first
            // so the frustum test uses the current camera. Then myParams.Entities is replaced by
            // the visible batch.
            if (CanSimplifyEntities(myParams) || myParams.isProgressiveDrawing)
            {
                proj.SetupModelViewProjection(myParams.ZoomRect, true, false, myParams.PlanarReflections, myParams.CameraEyePos, false);
                myParams.Entities = (IList<Entity>)GetVisibleEntitiesBatch(CreateVisibilityParams(IndexOfViewport(camera), myParams.Entities), new FrustumParams(camera.ShouldCameraFocusPlaneBeUsed(myParams.PlanarReflections), true, this), myParams);
            }

            if (!myParams.ZBufferOnly && myParams.DoShadows)
            {
                if (renderContext.ShadersSupported)
                    myParams.ShaderParams = CreateShaderParams(myParams);

                if (camera.DisplayMode == displayType.Rendered)
                {
                    if(RenderedDisplaySettings.ShadowMode == shadowType.Realistic && !SimplifyOnFastZPR(myParams))
                    {
                        if (!myParams.isProgressiveDrawing || progressiveDrawingStep == 0)
                        {
                            // Realistic shadow maps are rendered only on the first progressive
                            // step. Afterwards every entity of the batch is marked
                            // visibleAndInFrustum.
                            RenderShadowMaps(myParams);
                        
                            if (CanSimplifyEntities(myParams) || myParams.isProgressiveDrawing)
                            {
                                for (var k = 0; k < myParams.Entities.Count; k++)
                                    myParams.Entities[k].visibleAndInFrustum = true;
                            }
                        }
                    }
                }
            }

            if (!myParams.isProgressiveDrawing || progressiveDrawingStep == 0)
            {

                // At step 0 with separate drawing, all progressive buffers are cleared to fully
                // transparent black before the background is drawn.
                if (progressiveDrawingStep == 0 && ShouldDrawSeparately(myParams))
                    renderContext.ProgDrawCompositingBase.ClearAllBuffers(Color.FromArgb(0, 0, 0, 0), true, true);
            
                if (!myParams.ZBufferOnly)
                {
                    DrawViewportBackground(myParams);

                    if (UseStaticSelectionCompositing(camera))
                        renderContext.staticSelectionCompositing.Clear(new Rectangle(camera.Location, camera.Size), ClippingPlanes);
                }

                // Depth and stencil are cleared after the background, so the background writes no
                // depth that the entities would test against.
                renderContext.ClearDepthStencil(true, false, (byte)0);

                if (progressiveDrawingStep == 0 && ShouldDrawSeparately(myParams))
                {
                    // The background now in the back buffer is copied into the Scene buffer, and
                    // then the buffers are cleared again with Color.Empty.
                    renderContext.ProgDrawCompositingBase.CopyBackBufferTo(ProgDrawCompositingBase.progDrawFrameBuffer.Scene, true, false);
                    renderContext.ProgDrawCompositingBase.ClearAllBuffers(Color.Empty, false, true);
                }
            }

            // SmallParams is created only when CanUseSmallSizeStill allows it for the current
            // Simplify value.
            if(CanUseSmallSizeStill(myParams.Simplify))
                myParams.SmallParams = new IsSmallParams(camera);

            // Draw3D runs once, or twice for anaglyph perspective views. Afterwards the z-buffer
            // data is marked clean and the projection matrix stack is reset.
            InvokeWithStereoPasses(Draw3D, myParams);

            proj.ZBufferData.Dirty = false;

            proj.ResetProjectionMatrixStack();
        }

        /// <summary>
        /// Draws the background.
        /// </summary>
        /// <param name="data">Data passed to graphics pipeline.</param>
        protected virtual void DrawViewportBackground(DrawSceneParams data)
        {
            var camera = (Viewport)data.Viewport;
            
            // The normal background is always drawn. The reflection pass below adds to it only in
            // Rendered mode with reflections enabled, a positive intensity, an opaque background
            // and reflection support.
            camera.DrawBackground(data.RenderContext, ControlHeight(),
                                  data.ZoomRect, false, 0, GetParentBackColor(), false);

            if (camera.DisplayMode == displayType.Rendered &&
                RenderedDisplaySettings.PlanarReflections &&
                RenderedDisplaySettings.PlanarReflectionsIntensity > 0 &&
                !data.TransparentBackground() && renderContext.ReflectionsSupported)
            {
                // Matrices are pushed before the reflection pass and popped at the end, even when
                // SimplifyOnFastZPR skips the pass.
                renderContext.PushMatrices();

                if (!SimplifyOnFastZPR(data))
                {
                    if (!data.isProgressiveDrawing || progressiveDrawingStep == 0)
                    {
                        if (ShouldDrawSeparately(data))
                        {
                            renderContext.ProgDrawCompositingBase.CopyBackBufferTo(ProgDrawCompositingBase.progDrawFrameBuffer.Scene, true, false);
                        }
                    }

                    renderContext.ClearDepthStencil(true, false, (byte)0);
                    // The reflection is rendered through InvokeWithStereoPasses, so anaglyph views
                    // get one mirrored pass per eye.
                    InvokeWithStereoPasses(
                        params1 =>
                        {
                            var cam = params1.Viewport.Camera;

                            var viewport = (Viewport)params1.Viewport;

                            params1.PlanarReflectionsPlane = GetReflectionPlane();

                            // The reflection is skipped when the camera looks at the plane from
                            // behind. In perspective that means the camera location has a negative
                            // distance to the plane; in orthographic it means the plane normal and
                            // the view normal have a negative dot product.
                            if (cam.ProjectionMode == projectionType.Perspective)
                            {
                                if (params1.PlanarReflectionsPlane.DistanceTo(cam.Location) < 0)
                                    return;
                            }
                            else
                            {
                                if (Vector3D.Dot(params1.PlanarReflectionsPlane.AxisZ, cam.ViewNormal) < 0)
                                    return;
                            }

                            cam.UpdateMatrices();

                            // ActiveCamera becomes a copy of the camera before mirroring.
                            // SetupViewportCamera then positions lights with this copy's
                            // model-view matrix during the reflection pass.
                            ActiveCamera = (Camera)cam.Clone();


                            // Reflecting across a plane twice gives back the original, so the
                            // second Reflect after drawing restores the camera. Mirroring reverses
                            // triangle winding, which is why FrontFaceCW is true only while the
                            // mirrored scene is drawn.
                            cam.Reflect(params1.PlanarReflectionsPlane);

                            renderContext.FrontFaceCW = true;

                            params1.ShaderParams = null;

                            var toBeDisabled = false;

                            if (renderContext.ShadersSupported)
                            {
                                if (viewport.GetReflectionShaders() == null)
                                    viewport.CreateReflectionShaders();

                                renderContext.CheckShadersAndLights(viewport.GetReflectionShaders(), RenderedDisplaySettings.RealisticShadowQuality, GetActiveViewport().Background);

                                // toBeDisabled becomes true only on the shader path. The
                                // intensity-blended background at the end is drawn only when
                                // shaders are not supported.
                                toBeDisabled = true;

                                renderContext.PushShader();
                                renderContext.SetShaders(viewport.GetReflectionShaders(), true, null);
                            }

                            // PlanarReflections is true only for this Draw3D call, so later passes
                            // using params1 run as normal passes.
                            params1.PlanarReflections = true;
                            Draw3D(params1);
                            params1.PlanarReflections = false;

                            if (renderContext.ShadersSupported)
                            {
                                // The standard shaders are set back before the shader pushed above
                                // is popped.
                                renderContext.SetShaders(StandardShaders, false, params1.ShaderParams);
                                renderContext.PopShader();
                            }



                            renderContext.FrontFaceCW = false;
                            cam.Reflect(params1.PlanarReflectionsPlane);
                            cam.UpdateMatrices();

                            // Depth is cleared so the real scene drawn afterwards is not hidden by
                            // the mirrored scene's depth.
                            renderContext.ClearDepthStencil(true, false, (byte)0);

                            if (!toBeDisabled)
                            {
                                renderContext.SetState<blendStateType>(blendStateType.AlphaBlendingSettingsForUI);
                                // The reflection background is blended with
                                // PlanarReflectionsIntensity while clipping planes are off. The
                                // clipping planes and UI blending are restored afterwards.
                                var statusClip = Utility.TurnOffClippingPlanes(ClippingPlanes, renderContext, -1);

                                viewport.DrawBackground(renderContext, ControlHeight(), params1.ZoomRect, true, RenderedDisplaySettings.PlanarReflectionsIntensity, GetParentBackColor(), false);

                                Utility.RestoreClippingPlanesStatus(ClippingPlanes, renderContext, statusClip);
                                renderContext.SetState<blendStateType>(blendStateType.InterpolativeAlphaBlendingForUI);
                            }
                        }
                        , data);
                }

                renderContext.PopMatrices();
            }
        }

        /// <summary>
        /// Calls the rendering function once, or twice (left and right eye) for anaglyph stereoscopic visualization.
        /// </summary>
        /// <param name="renderingFunction">Frame rendering function.</param>
        /// <param name="myParams">Data to drive rendering into graphics pipeline.</param>
        internal void InvokeWithStereoPasses(DrawSceneCallback renderingFunction, DrawSceneParams myParams)
        {
            // Anaglyph is used only for perspective cameras. The left eye writes red and alpha,
            // and the right eye clears depth and writes green, blue and alpha. The projection
            // matrix stack is reset after either path.
            if (myParams.Viewport.Camera.Anaglyph3D && myParams.Viewport.Camera.ProjectionMode == projectionType.Perspective)
            {
                BeginAnaglyphLeftPass();
                myParams.CameraEyePos = CameraEyePosType.Left;
                renderingFunction(myParams);
                BeginAnaglyphRightPass();
                myParams.CameraEyePos = CameraEyePosType.Right;
                renderingFunction(myParams);
                EndAnaglyphPass(myParams.Viewport.Camera);
            }
            else
            {
                myParams.CameraEyePos = CameraEyePosType.Both;
                renderingFunction(myParams);
            }
            
            myParams.Viewport.Camera.ResetProjectionMatrixStack();
        }

        /// <summary>
        /// Creates the shader parameters for the scene.
        /// </summary>
        protected ShaderParameters CreateShaderParams(DrawSceneParams myParams)
        {
            // Environment mapping is passed only for Rendered display mode, and a null
            // CurrentTransformation is replaced by an Identity transformation.
            return new ShaderParameters(renderContext, myParams.ViewFrame,
                                myParams.Viewport.Camera,
                                RenderedDisplaySettings.ShadowMode,
                                RenderedDisplaySettings.RealisticShadowQuality,
                                myParams.Viewport.Background,
                                Backface,
                                myParams.Viewport.DisplayMode == displayType.Rendered ? RenderedDisplaySettings.EnvironmentMapping : false,
                                myParams.DrawScale,
                                myParams.ZoomRect,
                                CurrentTransformation ??
                                new Identity()) { DoShadows = myParams.DoShadows };
        }

        /// <summary>
        /// Sets the color mask for the left eye pass of the anaglyph stereoscopic visualization.
        /// </summary>
        private void BeginAnaglyphLeftPass()
        {
            renderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Alpha);
        }

        /// <summary>
        /// Clears the depth buffer and sets the color mask for the right eye pass of the anaglyph stereoscopic visualization.
        /// </summary>
        private void BeginAnaglyphRightPass()
        {
            // Depth is cleared so the right-eye image is not occluded by depth left from the
            // left-eye pass.
            renderContext.ClearDepthStencil(true, false, (byte)0);
            renderContext.SetColorMask(colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
        }

        /// <summary>
        /// Restores the full color mask and updates the camera matrices.
        /// </summary>
        private void EndAnaglyphPass(Camera camera)
        {
            // All four color channels are written again after the anaglyph passes, and the camera
            // matrices are updated.
            renderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
            camera.UpdateMatrices();
        }

        /// <summary>
        /// Gets a material name that is not yet used in the material collection.
        /// </summary>
        /// <param name="name">The proposed name.</param>
        /// <returns>The proposed name, or the name followed by the first free number.</returns>
        internal string GetUniqueMaterialName(string name)
        {
            // Example: with "Steel" and "Steel0" taken and "Steel1" free, the result is "Steel1".
            // The first suffix tried is 0, and a free name is returned unchanged.
            if (!WorkspaceMaterials.TryGetValue(name, out _))
                return name;

            var index = 0;
            while (WorkspaceMaterials.TryGetValue(name + index.ToString(), out _))
                index++;

            return name + index.ToString();
        }

        #endregion
    }
}
