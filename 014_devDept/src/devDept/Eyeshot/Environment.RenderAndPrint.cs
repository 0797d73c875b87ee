using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using Base=devDept.Geometry;
using System.Drawing.Printing;
using System.Globalization;
using System.Collections.Generic;

namespace devDept.Eyeshot {
	/// <summary>
	/// Base class that manages an OpenGL environment containing entities.
	/// </summary>
	public abstract partial class Environment {

		/// <summary>
		/// Draws the current Viewport. This method is actually overridden in control derived classes.
		/// </summary>
		protected virtual void Draw3D(DrawSceneParams myParams) {

			// Marks every shader as not yet updated in this frame so each one is refreshed once
			// during the frame.
			if(myParams.RenderContext.Shaders != null) {
				foreach(var shaderData in myParams.RenderContext.Shaders) shaderData.Value.UpdatedInFrame = false;
			}

			SetupCameraAndLights(myParams.Viewport, myParams.PlanarReflections, myParams.ZoomRect, myParams.CameraEyePos, false);

			// shader setup
			if (renderContext.ShadersSupported) {

				// The reflection pass uses its own shader parameters and uploads per-frame
				// constants right away; the normal pass uses the regular parameters.
				if (myParams.PlanarReflections) {
					myParams.ShaderParams = CreateReflectionShaderParameters(myParams);
					myParams.ShaderParams.PrepareForRender(renderContext, GetRenderedDisplayModeSettings().EnvironmentMapping ? GraphicsEnvironment : null);
					renderContext.GetShaderAndEnable(myParams.ShaderParams);
					renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
				} else {
					myParams.ShaderParams = CreateShaderParams(myParams);

					// environment mapping only in rendered mode
					if (myParams.Viewport.DisplayMode == displayType.Rendered) {
						myParams.ShaderParams.PrepareForRender(myParams.RenderContext, GetRenderedDisplayModeSettings().EnvironmentMapping ? GraphicsEnvironment : null);
					}

					myParams.RenderContext.GetShaderAndEnable(myParams.ShaderParams);
				}

				renderContext.UpdateShaders(myParams.ShaderParams);
			}

			myParams.Viewport.ClearBackground();

			Camera camera = myParams.Viewport.Camera;

			if (controlData.isFsaaAvailable) {
				renderContext.EnableMultisample(controlData.AntiAliasing);
			}

			// The frame and planar shadow are drawn in wireframe camera mode; RestoreRenderMode
			// below ends that mode, so the two calls must stay paired around this block.
			camera.ChangeRenderMode(Camera.CameraSetupFlags.Wireframe);

			// Draws the viewport itself without any object
			myParams.Viewport.DrawFrame(myParams.RenderContext, myParams.PlanarReflections, EntityList.BoxMin, EntityList.BoxMax, EntityList.Count, GetControlHeight(), myParams.CameraEyePos);

			// process clipping planes
			renderContext.ProcessClippingPlanes(clippingPlanes, false);

			IList<Entity> entitiesTobeDrawn = Entities.GetDrawableEntities();

			// If planar shadows are enabled, they are drawn with all the clipping planes disabled
			myParams.Viewport.Camera.SetupModelView(true, myParams.PlanarReflections, myParams.CameraEyePos, false);
			// Planar shadows are drawn only in the normal pass (not in reflections or depth-only
			// drawing), with drawable entities present, at least one non-wireframe viewport, a
			// model tall enough, and no fast-ZPR simplification.
			if (!myParams.PlanarReflections && myParams.ZBufferOnly == false && GetDisplaySettings(myParams.Viewport.DisplayMode).ShadowMode == shadowType.Planar && entitiesTobeDrawn.Count > 0 && HasRenderedViewport() && IsDepthAboveThreshold() && !SimplifyOnFastZPR(myParams)) {

				// Clipping planes are turned off for the shadow and their previous states restored
				// afterwards, so the shadow is never clipped.
				bool[] clipPlaneEnabled = Base.UtilityEx.IsolateClippingPlane(clippingPlanes, myParams.RenderContext, -1);

				RenderSettings.DrawPlanarShadow(myParams.RenderContext, Orientation, GetDepthScale(), ComputeReflectionPlane(), null, Entities.BoxMin, Entities.BoxMax);

				Base.UtilityEx.ApplyClippingPlaneStates(clippingPlanes, myParams.RenderContext, clipPlaneEnabled);
			}
			myParams.Viewport.Camera.RestoreRenderMode();


			// Computes entities visibility
			if (!SimplifyOnFastZPR(myParams)) {
				// Visibility is skipped on simplified fast ZPR frames, so entities keep the
				// visibility from the last full frame.
				ComputeEntitiesVisibility(GetComputeEntitiesVisibilityParams(IndexOfViewport(myParams.Viewport), entitiesTobeDrawn), new FrustumParams(myParams.Viewport.GetFrustumLines(myParams.PlanarReflections), this), (Turbo.Enabled));
			}

			// Paired with the PopModelView at the end of the method; everything in between may
			// change the model-view matrix.
			renderContext.PushModelView();

			// The reflection pass keeps the projection set up by the camera; only the normal pass
			// applies the view frame projection.
			if (!myParams.PlanarReflections) myParams.Viewport.SetProjection(myParams.ViewFrame);

			renderContext.ClearDepthStencil(myParams.ClearDepthBuffer, false, 0);
			DrawSceneEntities(myParams);
			// Shadow maps are drawn only when enabled for this draw and not simplified; otherwise
			// lighting is set up without shadow attributes.
			if (myParams.DoShadows && !SimplifyOnFastZPR(myParams)) {
				DrawScene2(myParams);
			} else {
				// Makes sure we don't use shaders with shadow maps disabled.
				renderContext.ProcessLightAttributes(false, myParams.PlanarReflections);
				DrawEntitiesByDisplayMode(myParams, myParams.ZBufferOnly, DrawPass.All, false);
			}
			renderContext.CloseTexture(true);

			// With accurate transparency the selected entities are drawn again in a separate pass
			// in the shaded display modes, between rasterizer and shader push/pop pairs so the
			// pass leaves no state behind.
			if(AccurateTransparency && (myParams.Viewport.DisplayMode == displayType.Rendered || myParams.Viewport.DisplayMode == displayType.Shaded || myParams.Viewport.DisplayMode == displayType.Flat)) {
				// Skipped when drawing only for depth.
				if(!renderContext.IsDrawingForDepth) {
					DisplayModeSettings displaySettings = GetDisplaySettings(myParams.Viewport.DisplayMode);
					renderContext.PushRasterizerState();
					SetRasterizerState(displaySettings, false);
					// Flat mode draws the selection without lighting.
					if(myParams.Viewport.DisplayMode == displayType.Flat)
						renderContext.SetLighting(false);
					renderContext.PushShader();
					DrawSelected(myParams, SelectionColor);
					renderContext.PopShader();
					renderContext.PopRasterizerState();
				}
			}

			// The final scene pass is skipped in reflection passes and on simplified fast-ZPR
			// frames.
			if (!SimplifyOnFastZPR(myParams) && !myParams.PlanarReflections) DrawScene3(myParams);

			myParams.Viewport.SetGridFloor(Grid.GridLayer.XY, myParams.PlanarReflections, GetControlHeight());

			// Clip planes stay enabled in the reflection pass and are disabled only after the
			// normal pass.
			if (!myParams.PlanarReflections) {
				renderContext.DisableClipPlanes();
			}

			//  DRAW ORIGIN SYMBOL
			if (!myParams.PlanarReflections && GetBoundingBox().Visible) {
				renderContext.PushModelView();
				Base.Point3D boxmin = EntityList.BoxMin;
				Base.Point3D boxmax = EntityList.BoxMax;
				renderContext.SetMatrices(myParams.Viewport.Camera.ProjectionMatrix, myParams.Viewport.Camera.ModelViewMatrix);
				// The bounding box is drawn from the origin with the box extents, translated to
				// the box minimum.
				renderContext.TranslateMatrixModelView(boxmin.X, boxmin.Y, boxmin.Z);
				GetBoundingBox().Draw(myParams.Viewport, myParams.RenderContext, myParams.DrawScale, Base.Point3D.Origin, new Base.Point3D(boxmax.X - boxmin.X, boxmax.Y - boxmin.Y, boxmax.Z - boxmin.Z));
				renderContext.PopModelView();
			}

			renderContext.PopModelView();

			// Multisampling is turned off so later drawing, such as overlays, is not affected.
			if(controlData.IsAntiAliasingEnabled()) {
				renderContext.EnableMultisample(false);
			}

			renderContext.SetLighting(false);
		}

		private bool HasShadowCastingLight() {
			for (int i = 0; i < Lights.Length; i++) {
				if (Lights[i].Active && Lights[i].YieldShadow) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sorts ents depending on viewport Camera Position and BackFace property..
		/// </summary>
		/// <param name="viewport">Viewport used</param>
		/// <param name="ents">List of entities that needs ordering</param>
		protected IList<Entity> SortEntitiesForTransparency(Viewport viewport, IList<Entity> ents) {
			IComparer<Entity> trComparer;
			if(viewport.DisplayMode == displayType.Shaded)
				trComparer = new ShadedDepthComparer(viewport.Camera.Location, Layers, GetMaterials());
			else
				trComparer = new WireDepthComparer(viewport.Camera.Location, Layers, GetMaterials());
			List<Entity> list = new List<Entity>(ents);
			list.Sort(trComparer);
			return list;
		}

		private void SetupCameraAndLights(Viewport viewport, bool isInReflectiveMode, RectangleF zoomRect, CameraEyePosType cameraEyePos, bool betweenDrawMode) {
	
			renderContext.SetMatrices(null, null);

			// The first update runs before the camera's model-view is set up, so lights that must
			// not follow the camera are placed first; the second update, after the camera setup,
			// places the rest.
			if (!isInReflectiveMode) {
				UpdateLightPositions(true, false);
			}

			viewport.Camera.SetupModelViewProjection(zoomRect, true, false, isInReflectiveMode, cameraEyePos, false);

			UpdateLightPositions(false, isInReflectiveMode);

			viewport.Camera.SetupModelView(true, isInReflectiveMode, cameraEyePos, betweenDrawMode);

			renderContext.SetSceneAmbient(Base.Utility.ColorToFloatArray(AmbientColor));
			renderContext.ProcessMaterial();

			// Normals are renormalized only while a block reference is open, since its
			// transformation can scale the geometry.
			if (this.Entities.CurrentBlockReference != null) {
				renderContext.NormalizeNormals(true);
			}
			else {
				renderContext.NormalizeNormals(false);
			}
		}

		internal bool HasRenderedViewport() {
			for (int i = 0; i < GetViewports().Count; i++) {
				if (GetViewports()[i].DisplayMode != displayType.Wireframe) {
					return true;
				}
			}
			return false;
		}

		internal bool IsDepthAboveThreshold() {
			double heightDifference = 0;

			// Only the Y-up and Z-up orientations measure a height; any other orientation leaves
			// the difference at 0, so the ratio is 0 and planar shadows are skipped.
			switch (Orientation) {
				case orientationType.UpAxisY:
					heightDifference = EntityList.BoxMax.Y - EntityList.BoxMin.Y;
					break;
				case orientationType.UpAxisZ:
					heightDifference = EntityList.BoxMax.Z - EntityList.BoxMin.Z;
					break;
			}

			// Divides by the largest box extent; the ratio is vertical extent over largest extent,
			// so a box 10 tall and 40 wide gives 0.25, compared against DepthRatioThreshold. An
			// empty or flat box with zero size yields NaN or infinity here.
			double heightRatioToSize = heightDifference / EntityList.BoxSize.Max;

			return heightRatioToSize > DepthRatioThreshold;
		}

		private bool TryGetLightDirection(LightSettings light, bool isInReflectiveMode, bool reflExv, out float[] position, out float[] direction) {
			// A stationary light is positioned in the reflective pass without reflExv, or in the
			// normal pass with reflExv; a moving light only when not reflective. Every other
			// combination leaves the light where it was.
			if ( ( ( light.Stationary && ( isInReflectiveMode && !reflExv ) || ( !isInReflectiveMode && reflExv ) ) ) || 
				  ( !light.Stationary && !isInReflectiveMode ) ) {
				// With reflExv the direction is taken through the light camera's model-view
				// matrix, otherwise with no matrix.
				light.GetLightDirection(reflExv ? LightCamera.ModelViewMatrix : null, out position, out direction);
				return true;
			}

			// Both out values must be assigned before returning, so they are set to null when the
			// light is not updated in this pass.
			position = direction = null;
			return false;
		}

		internal void UpdateLightPositions(bool isInReflectiveMode, bool reflExv) {
			var activeLights = renderContext.ActiveLights;
			for (int i = 0; i < activeLights.Length; i++) {

				LightSettings light = activeLights[i];
				if (light.Active) {
					float[] position;
					float[] direction;
					if (TryGetLightDirection(light, isInReflectiveMode, reflExv, out position, out direction)) {
						renderContext.SetLightPosition(i, light.Type, position, direction);
					}
				}
			}
		}

		/// <summary>
		/// Draws the geometry that goes below the Viewport and projects the shadow.
		/// </summary>
		protected virtual void DrawShadow(float drawScale) { }

		#region Public Methods

		/// <summary>
		/// The BackBuffer is the Bitmap image onto which all the Entities contained in the Environment are drawn. On demand a refresh of the image can be achieved by calling 'Refresh'.
		/// </summary>
		internal protected void PaintBackBuffer() {

			// A control smaller than one pixel on either side has nothing to draw.
			if(GetControlWidth() < 1 || GetControlHeight() < 1) {
				return;
			}

			if(IsErrorInPaint()) {
				return;
			}

			// Without this check exceptions are thrown while switching between solutions
			if(renderContext != null) {
				renderContext.MakeCurrent();
			}

			// When cycling viewports all are redrawn, which changes the active index, so it is
			// saved and restored, and the active viewport is maximized again.
			if(CycleViewports) {
				int activeViewport = GetActiveViewportIndex();
				RedrawAll();
				SetActiveViewportIndex(activeViewport);

				if(GetViewports().Count > 0) {
					GetViewports()[GetActiveViewportIndex()].Maximize(true, true, 0f, 1f);
				}
			} else if(LastIndex >= 0) {
				RedrawViewport(LastIndex);
			}

			renderContext.BeginDraw();
			CopyBackBuffer();

			// The overlay is always drawn on the active viewport after the back buffer copy.
			DrawOverlayPass(new DrawSceneParams {DrawScale = 1f, Viewport = GetViewports()[GetActiveViewportIndex()], IsDrawing = true, IsOverlayActive = false, RenderContext = this.renderContext });

		}

		/// <summary>
		/// Swap (double) buffers. Typically called by Repaint.
		/// </summary>
		internal protected void SwapBuffers() {

			if(IsErrorInPaint()) {
				return;
			}

			renderContext.SwapBuffers();
		}

		/// <summary>
		/// Draws the content of a Viewport.
		/// </summary>
		/// <remarks>It is mostly an internal use method. Use RenderToBitmap instead.</remarks>
		protected internal virtual void DrawViewport(DrawSceneParams myParams) {

			renderContext.SetLineSize(1.0f, false, false);

			Viewport viewport = myParams.Viewport;

			GetActiveCamera().ResetLastCameraChanged();

			// Shadows are reset for each viewport and enabled only for rendered viewports with
			// shadow maps and at least one active shadow-casting light, never in depth-only
			// drawing.
			myParams.DoShadows = false;

			if(!myParams.ZBufferOnly) {
				// flag active only for Realistic Shadows
				myParams.DoShadows = IsShadowMapEnabled() && viewport.DisplayMode == displayType.Rendered && HasShadowCastingLight();
			}

			// Viewports smaller than one pixel (possible during rearrangement) return here before
			// any drawing.
			viewport.SetViewportInsideArea(0.001f, 1f);

			// Skip invalid viewports, can have size 0 due to rearrangement
			if (viewport.Size.Width < 1 || viewport.Size.Height < 1)
				return;

			// Cleared so no shader parameters from a previous viewport are reused.
			myParams.ShaderParams = null;

			if (viewport.Camera.ProjectionMode == projectionType.Orthographic)
				viewport.Camera.AdjustZoom();

			//Generates the shadow maps before drawing the viewport so the maps can be shared between viewports
			if (!myParams.ZBufferOnly && myParams.DoShadows ) {

				if (renderContext.ShadersSupported) {
					//prepares shader params needed in the next steps
					myParams.ShaderParams = CreateShaderParams(myParams);
				}

				if (GetActiveDisplayMode() == displayType.Rendered && GetRenderedDisplayModeSettings().ShadowMode == shadowType.Realistic && !SimplifyOnFastZPR(myParams)) {
					PrepareShadowMaps(viewport, myParams.Simplify, myParams.ShaderParams);
				}
			}

			if (!myParams.ZBufferOnly) {
				DrawViewportBackground(myParams);
			}

			// Clear the Depth and Stencil buffers
			renderContext.ClearDepthStencil(true, false, 0);

			DrawWithEyeChannels(new DrawSceneCallback(Draw3D), myParams);

			viewport.Camera.GetFrustum().Dirty = false;
			viewport.Camera.RestoreLogicalSettings();
		}

		/// <summary>
		/// Overridable method that is called in DrawViewport before calling Draw3D
		/// </summary>
		protected virtual void DrawViewportBackground(DrawSceneParams data) {

			data.Viewport.DrawBackground(data.RenderContext, GetControlHeight(), data.ZoomRect, false, 0f, ParentBackColor(), false);

			// If reflective option is activated entities must be re-drawn 'upside down' to create the reflective effect.
			// This portion of the rendering is actually skipped when the viewport is not in Rendered mode, when the graphics board 
			// doesn't support reflections, or when the PlanarReflectionsIntensity property is set to 0.
			if (data.Viewport.DisplayMode == displayType.Rendered && GetRenderedDisplayModeSettings().PlanarReflections && GetRenderedDisplayModeSettings().PlanarReflectionsIntensity > 0f && !data.HasSolidBackground() && renderContext.ReflectionsSupported) {

				// Matrices are pushed and popped around the reflection pass so the main pass
				// starts from the same camera state.
				renderContext.PushMatrices();
				if (!SimplifyOnFastZPR(data)) {
					renderContext.ClearDepthStencil(true, false, 0);
					DrawWithEyeChannels(new DrawSceneCallback(DrawPlanarReflections), data);
				}

				renderContext.PopMatrices();
			}
		}

		/// <summary>
		/// Draws depending on 3D Anaglyph
		/// </summary>
		internal void DrawWithEyeChannels(DrawSceneCallback d, DrawSceneParams data) {
			Camera camera = data.Viewport.Camera;
			// Anaglyph stereo draws twice only in perspective: left eye into red, right eye into
			// green and blue. Orthographic views draw once from the center.
			if (camera.Anaglyph3D && camera.ProjectionMode == projectionType.Perspective) {
				BeginLeftEyePass();

				data.CameraEyePos = CameraEyePosType.Left;
				// Each eye pass is drawn with its own camera eye position set just before the
				// callback.
				d(data);

				BeginRightEyePass();

				data.CameraEyePos = CameraEyePosType.Right;
				d(data);

				EndStereoPass(camera);
			} else {
				data.CameraEyePos = CameraEyePosType.Center;
				d(data);
			}
			// Camera logical settings are restored after any eye pass, so the stereo offset does
			// not persist.
			data.Viewport.Camera.RestoreLogicalSettings();
		}

		/// <summary>
		/// Shader parameters based on environment settings
		/// </summary>
		protected ShaderParameters CreateShaderParams(DrawSceneParams myParams) {

			ShaderParameters shadParam =
				new ShaderParameters(renderContext, myParams.ViewFrame, myParams.Viewport.Camera,
					GetRenderedDisplayModeSettings().ShadowMode, GetRenderedDisplayModeSettings().RealisticShadowQuality,
					myParams.Viewport.Background, GetBackfaceSettings(),
					(myParams.Viewport.DisplayMode == displayType.Rendered) ? GetRenderedDisplayModeSettings().EnvironmentMapping : false, myParams.DrawScale, myParams.ZoomRect, Entities.CurrentTransformation ?? new devDept.Geometry.Identity());

			return shadParam;
		}


		#region SetColorMask

		private void BeginLeftEyePass() {
			renderContext.SetColorMask(colorMaskFlags.red | colorMaskFlags.alpha);
		}

		private void BeginRightEyePass() {
			// The depth buffer is cleared before the right eye pass so the left eye's depth does
			// not hide right-eye geometry.
			renderContext.ClearDepthStencil(true, false, 0);

			renderContext.SetColorMask(colorMaskFlags.green | colorMaskFlags.blue | colorMaskFlags.alpha);
		}

		private void EndStereoPass(Camera camera) {
			renderContext.SetColorMask(colorMaskFlags.all);
			// Matrices are recomputed after the stereo passes so later drawing uses the center
			// camera.
			camera.UpdateMatrices();
		}
		#endregion

		#region Compute size for buffers

		/// <summary>
		/// This evaluates the size of buffers by returning an int: Size is counted like this:
		/// 1: Number of Viewport
		/// *if Viewport.DisplayMode= Rendered
		///		*if PlanarReflections is activated and Intensity is not 0, then
		///			1: BackBuffer copy for reflections
		///		* if RealisticShadows and Shadowmode and viewport are "rendered"
		///			1: for each light that's active/yields shadows (only the first one if multiple lights with shadows are not supported), multiplied by the number of shadow map splits.
		///			*if shaders are not supported, 2 * count - 1 more are added for reflections (when active) and for the shadows.
		/// </summary>
		private int GetRenderPassCount(Viewport viewport, out int isInReflectiveMode, out int reflExv) {
			// Both counters start at 0 so non-rendered viewports report one pass and no extra
			// passes.
			isInReflectiveMode = reflExv = 0;
			int val = 1; // base for viewports

			if (viewport.DisplayMode != displayType.Rendered)
				return val;

			if (GetRenderedDisplayModeSettings().PlanarReflections && GetRenderedDisplayModeSettings().PlanarReflectionsIntensity > 0f)
				isInReflectiveMode = 1;

			if (GetRenderedDisplayModeSettings().ShadowMode == shadowType.Realistic && renderContext.SupportShadows) {
				int numActive = 0;
				for (int i = 0; i < Lights.Length; i++) {
					if (Lights[i].Active && Lights[i].YieldShadow) {
						// Without support for multiple shadow lights, only the first active
						// shadow-casting light is counted.
						numActive++;
						// we satisfy the minimum requirements for the active lights
						if (!RenderContextBase.MultipleLightsWithShadows)
							break;
					}
				}

				int numSplits = renderContext.GetNumberOfShadowMapSplits(GetRenderedDisplayModeSettings().RealisticShadowQuality, Lights);
				// Each counted light needs one pass per shadow map split, so 2 lights with 3
				// splits add 6 passes.
				numActive *= numSplits;

				val += numActive;

				// Without shaders each shadow pass needs extra passes: 2 * numActive - 1, so 6
				// shadow passes add 11 to reflExv and, with reflections on, 11 more to
				// isInReflectiveMode.
				if (!renderContext.ShadersSupported && numActive > 0) {
					if (GetRenderedDisplayModeSettings().PlanarReflections) {
						isInReflectiveMode += 2 * numActive - 1;
					}
					reflExv += (2 * numActive - 1);
				}
			}

			// The total is base plus shadow passes plus both extra counts; the same values are
			// also returned through the out parameters.
			return val + isInReflectiveMode + reflExv;
		}
		#endregion

		internal string MakeUniqueMaterialName(string defaultName) {
			Material m;
			if(!Materials.TryGetValue(defaultName, out m)) {
				return defaultName;
			}
			// Appends the first free counter: if "Mat" and "Mat0" exist, "Mat1" is returned. The
			// bare name is returned unchanged when it is free.
			int i = 0;
			while(Materials.TryGetValue(defaultName + i.ToString(), out m)) {
				i++;
			}
			return defaultName + i.ToString();
		}

		internal ObjectManipulator GetObjectManipulator() {
			return objectManipulator;
		}

		internal void SetObjectManipulator(ObjectManipulator manipulator) {
			if(renderContext != null) {
				renderContext.MakeCurrent();
			}

			if(objectManipulator != null) {
				objectManipulator.Dispose();
			}

			objectManipulator = manipulator;
			objectManipulator.Owner = this;
			objectManipulator.CheckAndFixDefaultLayerName(this);

			// Without this check exceptions are thrown while switching between solutions
			if(renderContext != null) {
				CompileUserInterfaceElements();
			}

			this.UpdateEnvironment();
		}

		/// <summary>
		/// Gets a thumbnail of the Environment.
		/// </summary>
		/// <param name="thumbnailSize">Biggest dimension of the Bitmap.</param>
		/// <remarks>
		/// <para>The resulting Bitmap can have a maximum side of 256 pixels.</para>
		/// </remarks>
		public Bitmap GetThumbnail(int thumbnailSize) {

			Size contextSize = this.Size;

			// The control size is divided by the display scaling level so the offscreen surface
			// works in unscaled pixels.
			int surfaceWidth  = (int) (contextSize.Width  / Base.Utility.GetScalingLevel().Width);
			int surfaceHeight = (int) (contextSize.Height / Base.Utility.GetScalingLevel().Height);

			// The scene is rendered at up to 512 pixels on the longest side and downscaled
			// afterwards, giving a sharper thumbnail than rendering directly at thumbnail size.
			Size bigBmpSize = ScaleSizeToMax(new Size(surfaceWidth, surfaceHeight), 512);
			double oldWidth  = Width;
			double oldHeight = Height;

			Size = bigBmpSize;

			// Size is read back after assignment because the control may adjust the requested
			// size; the bitmap must match the size actually used.
			bigBmpSize = Size;
			IsThumbnailing = true;

			DrawSceneParams myParams = new DrawSceneParams {
				DrawScale = 1f,
				LineWeightFactor = 1f,
				DrawOverlay = true,
				IsOverlayActive = true,
				IsDrawing = false,
				IsPlanarPass = true,
				DrawAllUIElements = true,
				IsSelectionPass = true,
				Entities = EntityList,
				RenderContext = this.renderContext,
			};

			Bitmap bigBmp = new Bitmap(bigBmpSize.Width, bigBmpSize.Height);
			// The pixel format must match the bytes per pixel the renderer writes: 4 bytes means
			// ARGB, otherwise 24-bit RGB.
			BitmapData bigBmpData = bigBmp.LockBits(new Rectangle(0, 0, bigBmpSize.Width, bigBmpSize.Height), ImageLockMode.WriteOnly, myParams.Bpp == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);

			this.RenderToBitmapData(myParams, 0, 0, bigBmpSize.Width, bigBmpSize.Height, bigBmpData, null, true, new RenderContextBase.drawSceneFuncDelegate(DrawSceneWithParams));

			bigBmp.UnlockBits(bigBmpData);
			// The rendered rows arrive bottom-up, so the image is flipped vertically to be
			// upright.
			bigBmp.RotateFlip(RotateFlipType.Rotate180FlipX);

			// The original size is restored and a resize is raised so the viewport rebuilds its
			// buffers for on-screen drawing.
			Width  = oldWidth;
			Height = oldHeight;
			OnResize(new EventArgs());

			// The thumbnail side is capped at 256 pixels.
			if(thumbnailSize > 256) {
				thumbnailSize = 256;
			}

			// The thumbnail keeps the aspect of the rendered size, with its longest side equal to
			// thumbnailSize.
			Bitmap thumbnail = new Bitmap(bigBmp, ScaleSizeToMax(Size, thumbnailSize));

			bigBmp.Dispose();

			IsThumbnailing = false;

			return thumbnail;
		}

		/// <summary>
		/// Returns the size scaled so that its biggest side equals maxSize
		/// </summary>
		internal static Size ScaleSizeToMax(Size size, int maxSize) {
			int width = size.Width;
			int height = size.Height;

			// Aspect ratio drives the other side. For 800x600 scaled to 256 the result is 256x192;
			// for 600x800 it is 192x256. A zero height gives an infinite or NaN ratio.
			double sizeRatio = (double)width / (double)height;
			// Square sizes take the else branch, so both sides become maxSize.
			if (width > height) {
				width = maxSize;
				height = (int)(width / sizeRatio);
			} else {
				height = maxSize;
				width = (int)(height * sizeRatio);
			}

			return new Size(width, height);
		}

		private Stack<BlockReference> GetParentBlockStack(DrawParams drawParams) {
			if (this.Entities.IsOpenCurrentBlockReference) {
				// Building a Stack from a Stack enumerates top-first and reverses the order; the
				// second copy below reverses it back. The open block's parent is pushed on top
				// between the two copies.
				Stack<BlockReference> parentsCurrBlock = new Stack<BlockReference>(drawParams.Parents);
				parentsCurrBlock.Push(this.Entities.Parents.Peek());
				return new Stack<BlockReference>(parentsCurrBlock);
			} else {
				return drawParams.FullParents;
			}
		}

		#endregion

		#region Animation
		/// <summary>
		/// Gets and sets the turbo mode settings.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TurboSettings Turbo {
			get {
				return TurboConfig;
			}
			set {
				TurboConfig = value;
			}
		}

		#endregion

		#region Printing
		/// <summary>
		/// Gets or sets the Print resolution (dpi).
		/// </summary>
		[Category("Environment - Printing"), Description("Print resolution (dpi)")]
		public int PrintResolution {
			get {
				return printResolution;
			}

			set {
				printResolution = value;
			}
		}

		/// <summary>
		/// Evaluates whether PrintResolution has been set in order to store its value.
		/// </summary>
		private bool IsPrintResolutionDefault() {
			// The designer stores PrintResolution only when it differs from the default of 200.
			return printResolution != 200;
		}

		/// <summary>
		/// Presets PrintResolution to its default value.
		/// </summary>
		private void ResetPrintResolution() {
			printResolution = 200;
		}

		/// <summary>
		/// Gets or sets the Print document name. It also appears during print preview preparation.
		/// </summary>
		[Category("Environment - Printing"), Description("Print document name. It also appears during print preview preparation.")]
		public string PrintDocumentName {
			get {
				return PrintDoc.DocumentName;
			}

			set {
				PrintDoc.DocumentName = value;
			}
		}

		/// <summary>
		/// Evaluates whether PrintDocumentName has been set in order to store its value.
		/// </summary>
		private bool HasCustomDocumentName() {
			return PrintDoc.DocumentName != ResourceStrings.GetString(1541968874);
		}

		/// <summary>
		/// Presets PrintDocumentName to its default value.
		/// </summary>
		private void ResetDocumentName() {
			PrintDoc.DocumentName = ResourceStrings.GetString(1541968874);
		}
		#endregion

		internal bool IsAnimationRunning() {
			return AnimationTimer != null;
		}

		#region View From OpenGL Buffer

		/// <summary>
		/// [Accurate but slow]
		///	Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <param name="bitmapSize">Size of the Bitmap to create.</param>
		/// <returns>Returns a Bitmap object.</returns>
		/// <remarks>
		/// Normally a blank area occupies the right side of the Bitmap image. 
		/// This is due to the fact that OpenGL requires a fixed size scaling factor along the X and Y axes for an image. From this ratio is derived the minimum size of the area actually occupied by the graphic.
		/// Call 'CropBitmap' to remove this blank space.
		/// </remarks>
		public Bitmap RenderToBitmap(Size bitmapSize) {
			return RenderToBitmap(bitmapSize, true, true);
		}

		/// <summary>
		///	[Accurate but slow]
		///	Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <param name="bitmapSize">Size of the Bitmap to create.</param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or be transparent.</param>
		/// <returns>Returns a Bitmap object.</returns>
		public Bitmap RenderToBitmap(Size bitmapSize, bool drawBackground, bool hdwAcceleration = true) {
			return RenderToBitmap(bitmapSize, 0.0, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// [Accurate but slow]
		///	Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <param name="bitmapSize">Size of the Bitmap to create.</param>
		/// <param name="lineWeightFactor">Factor to used when generating line weights. Used mostly to simulate printed results.</param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or be transparent.</param>
		/// <param name="hdwAcceleration">When false, forces the software rendering mode.</param>
		/// <returns>Returns a Bitmap object.</returns>
		public Bitmap RenderToBitmap(Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
			return GetViewports()[GetActiveViewportIndex()].RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		internal void DrawTextureOnViewport(TextureBase highResTex, Rectangle source, bool alpha, bool highResDraw, double lineWeightFactor) {
			GetViewports()[GetActiveViewportIndex()].UpdateThumbnail(highResTex, source, lineWeightFactor, alpha, highResDraw, false);
		}

		/// <summary>
		/// [Speedy]
		///	Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <remarks>Call 'CropBitmap' to avoid resulting have blank spaces.</remarks>
		/// <param name="rectangle">Rectangle containing the source Environment to be copied into the Bitmap.</param>
		/// <param name="bitmapSize">Size of the Bitmap to create.</param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or be transparent.</param>
		/// <returns>Returns a Bitmap object.</returns>
		public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, bool drawBackground, bool hdwAcceleration) {
			return RenderToBitmap(rectangle, bitmapSize, 0.0, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// [Speedy]
		///	Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <remarks>Call 'CropBitmap' to avoid resulting have blank spaces.</remarks>
		/// <param name="rectangle">Rectangle containing the source Environment to be copied into the Bitmap.</param>
		/// <param name="bitmapSize">Size of the Bitmap to create.</param>
		/// <param name="lineWeightFactor">Factor to used when generating line weights. Used mostly to simulate printed results.</param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or be transparent.</param>
		/// <param name="hdwAcceleration">When false, forces the software rendering mode.</param>
		/// <returns>Returns a Bitmap object.</returns>
		public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
			return GetViewports()[GetActiveViewportIndex()].RenderToBitmap(rectangle, bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration, false);
		}

		/// <summary>
		/// [Accurate but slow]
		/// Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <remarks>
		/// Normally a blank area occupies the right side of the Bitmap image. This is due to the fact that OpenGL requires a fixed size scaling factor along the X and Y axes for an image. From this ratio is derived the minimum size of the area actually occupied by the graphic.
		/// Call 'CropBitmap' to remove this blank space.
		/// </remarks>
		/// <param name="drawScaleFactor">Factor used to set the line thickness and size of the Entities.
		/// The effect of drawScaleFactor mimics the Zoom functionality. A value of 1 means no apparent change, a value &lt; 1 makes the Entities smaller, thinner and the lines dimmer, a value &gt; 1 magnifies the Bitmap and the line thickness.
		/// </param>
		public Bitmap RenderToBitmap(double drawScaleFactor) {
			return RenderToBitmap(drawScaleFactor, true, true);
		}

		/// <summary>
		/// [Accurate but slow]
		/// Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <remarks>
		/// Normally a blank area occupies the right side of the Bitmap image. This is due to the fact that OpenGL requires a fixed size scaling factor along the X and Y axes for an image. From this ratio is derived the minimum size of the area actually occupied by the graphic.
		/// Call 'CropBitmap' to remove this blank space.
		/// </remarks>
		/// <param name="drawScaleFactor">Factor used to set the line thickness and size of the Entities.
		/// The effect of drawScaleFactor mimics the Zoom functionality. A value of 1 means no apparent change, a value &lt; 1 makes the Entities smaller, thinner and the lines dimmer, a value &gt; 1 magnifies the Bitmap and the line thickness.
		/// </param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or be transparent.</param>
		/// <returns>Returns a Bitmap object.</returns>
		public Bitmap RenderToBitmap(double drawScaleFactor, bool drawBackground, bool hdwAcceleration = true) {
			return RenderToBitmap(drawScaleFactor, 0.0, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// [Accurate but slow]
		///	Renders the Environment and copies the graphic content to a Bitmap object.
		/// </summary>
		/// <remarks>
		/// Normally a blank area occupies the right side of the Bitmap image. 
		/// This is due to the fact that OpenGL requires a fixed size scaling factor along the X and Y axes for an image. From this ratio is derived the minimum size of the area actually occupied by the graphic.
		/// Call 'CropBitmap' to remove this blank space.
		/// </remarks>
		/// <param name="drawScaleFactor">Factor used to set the line thickness and size of the Entities.
		/// The effect of drawScaleFactor mimics the Zoom functionality. A value of 1 means no apparent change, a value &lt; 1 makes the Entities smaller, thinner and the lines dimmer, a value &gt; 1 magnifies the Bitmap and the line thickness.
		/// </param>
		/// <param name="lineWeightFactor">Factor to used when generating line weights. Used mostly to simulate printed results.</param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or be transparent.</param>
		/// <param name="hdwAcceleration">When false, forces the software rendering mode.</param>
		/// <returns>Returns a Bitmap object.</returns>
		public Bitmap RenderToBitmap(double drawScaleFactor, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
			CheckViewports();
			return GetViewports()[GetActiveViewportIndex()].RenderToBitmap(drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// [Speedy]
		///	Renders the environment and copies the graphic content to a Bitmap object
		/// </summary>
		/// <remarks>Call 'CropBitmap' to avoid resulting Bitmap to have blank spaces.</remarks>
		/// <param name="rectangle">Rectangle containing the source environment to be copied into the Bitmap</param>
		/// <param name="drawScaleFactor">Factor used to set the line thickness and size of the Entities.
		/// The effect of drawScaleFactor mimics the Zoom function. A value of 1 means no apparent change, a value &lt; 1 makes the Entities smaller, thinner and the lines dimmer, a value &gt; 1 magnifies the Bitmap and the line thickness.
		/// </param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or to be transparent</param>
		public Bitmap RenderToBitmap(Rectangle rectangle, double drawScaleFactor, bool drawBackground, bool hdwAcceleration = true) {
			return RenderToBitmap(rectangle, drawScaleFactor, 0.0, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// [Speedy]
		/// Renders the environment and copies the graphic content to a Bitmap object
		/// </summary>
		/// <remarks>Call 'CropBitmap' to avoid resulting Bitmap to have blank spaces.</remarks>
		/// <param name="rectangle">Rectangle containing the source Environment to be copied into the Bitmap</param>
		/// <param name="drawScaleFactor">Factor used to set the line thickness and size of the Entities.
		/// The effect of drawScaleFactor mimics the Zoom function. A value of 1 means no apparent change, a value &lt; 1 makes the Entities smaller, thinner and the lines dimmer, a value &gt; 1 magnifies the Bitmap and the line thickness.
		/// </param>
		/// <param name="lineWeightFactor">Factor to used when generating line weights. Used mostly to simulate printed results.</param>
		/// <param name="drawBackground">Indicates whether the Bitmap should have a background or to be transparent</param>
		/// <param name="hdwAcceleration">When false, forces the software rendering mode.</param>
		public Bitmap RenderToBitmap(Rectangle rectangle, double drawScaleFactor, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
			return GetViewports()[GetActiveViewportIndex()].RenderToBitmap((RectangleF)rectangle, drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		#endregion

		#region Save Image File

		/// <summary>
		///	Saves a raster image to file
		/// </summary>
		/// <param name="drawScaleFactor">Draw Scale Factor</param>
		/// <param name="fileName">File Name</param>
		/// <param name="format">Format</param>
		public void WriteToFileRaster(float drawScaleFactor, string fileName, ImageFormat format) {
			WriteToFileRaster(drawScaleFactor, fileName, format, true, true);
		}

		/// <summary>
		///	Saves a raster image to file
		/// </summary>
		/// <param name="drawScaleFactor">Draw Scale Factor</param>
		/// <param name="fileName">File Name</param>
		/// <param name="format">Format</param>
		/// <param name="drawBackground">Draw Background</param>
		public void WriteToFileRaster(float drawScaleFactor, string fileName, ImageFormat format, bool drawBackground, bool hdwAcceleration = true) {
			WriteToFileRaster(drawScaleFactor, 0.0, fileName, format, drawBackground, hdwAcceleration);
		}

		/// <summary>
		///	Saves a raster image to file
		/// </summary>
		/// <param name="drawScaleFactor">Draw Scale Factor</param>
		/// <param name="lineWeightFactor">Line Weight Factor</param>
		/// <param name="fileName">File Name</param>
		/// <param name="format">Format</param>
		/// <param name="drawBackground">Draw Background</param>
		/// <param name="hdwAcceleration">When false, forces the software rendering mode.</param>
		public void WriteToFileRaster(float drawScaleFactor, double lineWeightFactor, string fileName, ImageFormat format, bool drawBackground, bool hdwAcceleration = true) {
			GetViewports()[GetActiveViewportIndex()].WriteViewportToFileRaster(this, drawScaleFactor, lineWeightFactor, fileName, format, drawBackground, hdwAcceleration, new RenderContextBase.drawSceneFuncDelegate(DrawSceneWithParams));
		}

		/// <summary>
		///	Saves a vector image to file
		/// </summary>
		/// <param name="fit">Fit</param>
		/// <param name="fileName">File Name</param>
		public void WriteToFileVector(bool fit, string fileName) {
			CheckViewports();

			Pen penFace = new Pen(System.Drawing.Color.Black, 3);
			Pen penSharp = new Pen(System.Drawing.Color.Black, 1);
			Pen penFeet = new Pen(System.Drawing.Color.Black, 1);

			HiddenLinesViewOnFile mkHiddenLinesFile = new HiddenLinesViewOnFile(new HiddenLinesViewSettings(GetViewports()[GetActiveViewportIndex()], this, Entities.BoundingBoxEx, fit, penFace, penSharp, penFeet, false), fileName);

			StartWork(mkHiddenLinesFile);
		}

		#endregion

		#region Animation
		/// <summary>
		/// Starts the animation timer
		/// </summary>
		internal void StartAnimation() {
			// Only one timer exists at a time; a second start while running is ignored, including
			// any new interval.
			if (AnimationTimer != null) {
				return;
			}

			// The first tick fires immediately (due time 0), then repeats every animation interval
			// in milliseconds.
			AnimationTimer = new System.Threading.Timer(OnAnimationTimerTick, null, 0, GetAnimationInterval());
		}

		internal bool HasAnimationTimer() {
			return AnimationTimer != null;
		}

		internal void StartAnimation(int timeStep) {
			SetAnimationInterval(timeStep);
			StartAnimation();
		}

		internal void StartAnimation(int timeStep, int maxAnimationTime) {
			// A limit of 0 or less keeps the previous limit, which StopAnimation resets to -1,
			// meaning no limit.
			if (maxAnimationTime > 0) {
				animationFrameLimit = maxAnimationTime;
			}
			StartAnimation(timeStep);
		}

		internal void StopAnimation() {
			// lock so the execution in OnAnimationTimerTick completes before the Timer being destroyed
			lock (AnimationLock) {
				if (AnimationTimer != null) {
					AnimationTimer.Dispose();
					AnimationTimer = null;
				}
				// The limit and tick are reset so the next start counts from zero with no limit
				// unless one is given again.
				animationFrameLimit = -1;
				SetAnimationTick(0);
			}
		}

		internal int GetAnimationStep() {
			return animationStep;
		}

		internal void SetAnimationStep(int value) {
			animationStep = value;
		}

		internal int GetAnimationInterval() {
			return animationInterval;
		}

		internal void SetAnimationInterval(int value) {
			animationInterval = value;
		}

		internal int GetAnimationTick() {
			return animationTick;
		}

		internal void SetAnimationTick(int value) {
			animationTick = value;
		}

		/// <summary>
		/// Called as callback from timer.
		/// </summary>
		protected virtual void OnAnimationTimerTick(object stateInfo) {

			// The tick advances by the step before the limit check, so the last frame animated is
			// the last one at or below the limit.
			SetAnimationTick(GetAnimationTick() + GetAnimationStep());
			// StopAnimation takes the lock itself, so it is called outside the locked block.
			if (animationFrameLimit > 0 && GetAnimationTick() > animationFrameLimit) {
				StopAnimation();
				return;
			}

			lock (AnimationLock) {
				// A tick already queued by the timer can run after StopAnimation; the null check
				// makes it do nothing.
				if (AnimationTimer == null) {
					return;
				}

				// Entities in the model, in blocks and in temporary blocks all receive the same
				// tick so they stay in step.
				foreach (Entity ent in EntityList.baseList) {
					ent.Animate(GetAnimationTick());
				}

				foreach (Block block in Blocks) {
					foreach (Entity ent in block.Entities) {
						ent.Animate(GetAnimationTick());
					}
				}

				foreach (Block block in TempBlocks()) {
					foreach (Entity ent in block.Entities) {
						ent.Animate(GetAnimationTick());
					}
				}
			}

			// The timer callback runs on a pool thread, so the redraw is marshalled to the
			// dispatcher thread when needed.
			if(!this.Dispatcher.CheckAccess()) {
				this.Dispatcher.Invoke(new Action(InvalidateView));
			} else {
				this.Invalidate();
			}
		}
		#endregion Animation

		#region Printing
		/// <summary>
		/// Opens a PageSetupDialog to set page layout and margins.
		/// </summary>
		/// <param name="allowMargins">Whether or not to allow margins setup.</param>
		/// <param name="showDialog">Whether to show the setup dialog or not.</param>
		/// <param name="defaultMargins">Optional default margin values.</param>
		/// <param name="paperSize">Paper size.</param>
		/// <param name="landscape">True for landscape orientation.</param>
		public bool PageSetup(bool allowMargins = false, bool showDialog = true, int? defaultMargins = null, PaperSize paperSize = null, bool? landscape = null) {

			if(paperSize != null) {
				PrintDoc.DefaultPageSettings.PaperSize = paperSize;
			}

			if(landscape != null) {
				PrintDoc.DefaultPageSettings.Landscape = (bool)landscape;
			}

			System.Windows.Forms.PageSetupDialog pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
			pageSetupDialog.Document = PrintDoc;
			pageSetupDialog.AllowMargins = allowMargins;
			// Printing is marked in progress only when margins are not editable in the dialog.
			PrintInProgress = !allowMargins;

			// pageSetupDialog was the only printing dialog supporting visualization of non-printable area but doesn't respect previously set margins.
			// With this code we can make it display previously set margins.
			System.Windows.Forms.DialogResult result;
			// The current margins are kept to be restored if the dialog is cancelled.
			Margins margins = pageSetupDialog.Document.DefaultPageSettings.Margins;
			// One value sets all four margins.
			if(defaultMargins != null) {
				pageSetupDialog.Document.DefaultPageSettings.Margins.Left =
				pageSetupDialog.Document.DefaultPageSettings.Margins.Right =
				pageSetupDialog.Document.DefaultPageSettings.Margins.Top =
				pageSetupDialog.Document.DefaultPageSettings.Margins.Bottom = (int)defaultMargins;
			}

			if(showDialog) {
				result = pageSetupDialog.ShowDialog();
			} else {
				pageSetupDialog.Document.DefaultPageSettings.Margins = pageSetupDialog.Document.DefaultPageSettings.Margins;
				result = System.Windows.Forms.DialogResult.OK;
			}

			if(result != System.Windows.Forms.DialogResult.OK) {
				pageSetupDialog.Document.DefaultPageSettings.Margins = margins;
			} else {
				// On metric systems the dialog's margins are converted from display units
				// (hundredths of an inch) to tenths of a millimeter.
				if(RegionInfo.CurrentRegion.IsMetric) {
					pageSetupDialog.Document.DefaultPageSettings.Margins = PrinterUnitConvert.Convert(pageSetupDialog.Document.DefaultPageSettings.Margins, PrinterUnit.Display, PrinterUnit.TenthsOfAMillimeter);
				}

				PrintDoc = pageSetupDialog.Document;
			}

			// Returns true only when the dialog was confirmed or not shown.
			return result == System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// Sets printer settings.
		/// </summary>
		public void SetPrinterSettings(PrinterSettings printerSettings, bool showDialog = true) {
			PrintDoc.PrinterSettings = printerSettings;
			// The showDialog flag is stored as PaperPreviewEnabled, not used to show a dialog
			// here.
			PaperPreviewEnabled = showDialog;
		}

		/// <summary>
		/// Shows the PrintPreviewDialog.
		/// </summary>
		/// <param name="printPreviewDlgClientSize">Size of the PrintPreviewDialog.</param>
		/// <param name="extents">When true, draws the model extents.</param>
		public void PrintPreview(Size printPreviewDlgClientSize, bool extents = false) {
			StartHiddenLinesOutput(printPreviewDlgClientSize, true, extents);
		}

		internal virtual void StartHiddenLinesOutput(Size printPreviewDlgClientSize, bool printPreview, bool extents) {
			CheckViewports();

			HiddenLinesView mkHiddenLinesOnPaper;

			if(printPreview) {
				mkHiddenLinesOnPaper = new HiddenLinesViewOnPaperPreview(new HiddenLinesViewSettings(GetViewports()[GetActiveViewportIndex()], this, Entities.BoundingBoxEx, extents), printPreviewDlgClientSize);
			} else {
				mkHiddenLinesOnPaper = new HiddenLinesViewOnPaper(new HiddenLinesViewSettings(GetViewports()[GetActiveViewportIndex()], this, Entities.BoundingBoxEx, extents));
			}

			StartWork(mkHiddenLinesOnPaper);
		}

		/// <summary>
		/// Prints.
		/// </summary>
		/// <param name="extents">When true, draws the model extents.</param>
		public void Print(bool extents = false) {
			// Printing passes an empty size, since only the preview needs a dialog client size.
			StartHiddenLinesOutput(default(Size), false, extents);
		}
		#endregion Printing
	}
}
