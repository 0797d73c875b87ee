/*
 * Renders one viewport of the 3D workspace and turns text into screen textures and images.
 * DrawViewport sets up the frame: whether to use shadows, the visible entity batch, shadow
 * casters, the background, the depth clear and a save of the manipulator's camera state. It then
 * runs Draw3D through InvokeWithStereoPasses, which calls it once, or twice for an anaglyph
 * camera. Draw3D sets up lights and shaders, then draws the planar shadow, the entities, the
 * transparent pass, the grid, selection compositing and the bounding box. Progressive drawing runs
 * its one-time work only while FpsCounter is zero. The text helpers draw a string into a bitmap,
 * trim it, upload it as a temporary texture and draw it aligned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Base implementation of a 3d model viewer and editor.
	/// </summary>
    public abstract partial class Workspace : WorkspaceBase
		{
			/// <summary>
			/// Draws three textures near the centre and four XOR line segments around them, in a
			/// pwidth by pheight pixel space scaled by the system scaling level. XOR drawing means
			/// drawing the same lines again restores the pixels beneath.
			/// </summary>
			private void DrawCrosshairGuides(DrawParams myParams, int pwidth, int pheight)
			{
				renderContext.PushRasterizerState();
				renderContext.SetState(rasterizerStateType.CCW_PolygonFill_NoCullFace_NoPolygonOffset, false);
				renderContext.EnableXORForTexture(true, myParams.ShaderParams);
				System.Drawing.SizeF scale = devDept.Geometry.UtilityEx.GetScalingLevel();

				// pwidth / 2 is integer division, so odd widths round down. For example, pwidth
				// 800 and scale 1 give 400 - 102 = 298, and pheight 600 gives 300 - 8 + 8 = 300.
				float testText3DPositionTx = pwidth / 2 - 204 * scale.Width / 2;
				float testText3DPositionTy = pheight / 2 - 16 * scale.Height / 2 + 8 * scale.Height;
				
				// Without shader parameters, the shader that is already current is used for the
				// textures.
				if (myParams.ShaderParams != null)
				{
					renderContext.SetShader(shaderType.TextureBrushShadows, null, false);
					renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
				}
				// Receives the drawn bounds, which this method does not use.
				System.Drawing.Rectangle dummyRect;
				
				DrawTextureAligned(renderContext, TextureList[0], (int)testText3DPositionTx, (int)testText3DPositionTy, System.Drawing.ContentAlignment.BottomLeft, false, false, out dummyRect);

				// The two branches differ only in texture slot and horizontal offset; both sit 20
				// scaled pixels above the first texture.
				if (splashLogo.IsFullLogoPresent())
				{
					float eyeshotText3DPositionTx = pwidth / 2 - 265 * scale.Width / 2;
					float eyeshotText3DPositionTy = pheight / 2 - 16 * scale.Height / 2 - 20 * scale.Height;
					DrawTextureAligned(renderContext, TextureList[2], (int)eyeshotText3DPositionTx, (int)eyeshotText3DPositionTy, System.Drawing.ContentAlignment.BottomLeft, false, false, out dummyRect);
				}
				else
				{
					float eyeshotText3DPositionTx = pwidth / 2 - 140 * scale.Width / 2;
					float eyeshotText3DPositionTy = pheight / 2 - 16 * scale.Height / 2 - 20 * scale.Height;
					DrawTextureAligned(renderContext, TextureList[1], (int)eyeshotText3DPositionTx, (int)eyeshotText3DPositionTy, System.Drawing.ContentAlignment.BottomLeft, false, false, out dummyRect);
				}

				// Texture XOR is switched off before plain XOR is enabled for the lines, so the
				// two modes never overlap.
				renderContext.EnableXORForTexture(false, myParams.ShaderParams);
				renderContext.EnableXOR(true);

				renderContext.SetShader(shaderType.Lines, null, false);
				renderContext.SetLineSize(1, true, false);
				// Four segments of two xyz vertices each. Two are horizontal, running from 1/12 of
				// the width to the edge of a central gap; two are vertical, running from 1/12 of
				// the height to the edge of a gap. With pwidth 1200 and scale 1, the left segment
				// runs from x 100 to 460. The vertical gap uses scale.Width, not scale.Height.
				renderContext.DrawLines(new float[] {  pwidth / 12,          pheight / 2,				0,
											pwidth / 2 - 280 * scale.Width / 2, pheight / 2,				0,

											pwidth / 2 + 280 * scale.Width / 2, pheight / 2,				0,
											pwidth - pwidth / 12,     pheight / 2,				0,

											pwidth / 2,               pheight / 12,				0,
											pwidth / 2,               pheight / 2 - 30 * scale.Width,	0,
						
											pwidth / 2,               pheight / 2 + 30 * scale.Width,	0,
											pwidth / 2,               pheight - pheight / 12,	0
						});

				// Turns XOR off so that later drawing writes pixels normally.
				renderContext.EnableXOR(false);
			}

			/// <summary>
			/// Draws four XOR lines that form a frame. Two vertical lines sit at 1/10 of the width
			/// from each side, and two horizontal lines at 1/10 of the height. With 1000x600 the
			/// vertical lines are at x 100 and 900 and run from y 50 to 550.
			/// </summary>
			private void DrawCornerMarks(int pwidth, int pheight)
			{
				renderContext.EnableXOR(true);
				renderContext.SetLineSize(1, true, false);

				renderContext.DrawLines(new float[] {
											pwidth / 10,				pheight / 12,			0,
											pwidth / 10,				pheight - pheight / 12, 0,

											pwidth - pwidth / 10,		pheight / 12,			0,
											pwidth - pwidth / 10,		pheight - pheight / 12, 0,
										

											pwidth / 12,					pheight / 10,			0,
											pwidth - pwidth / 12,			pheight / 10,			0,

											pwidth / 12,					pheight - pheight / 10, 0,
											pwidth - pwidth / 12,		    pheight - pheight / 10, 0
						});

				renderContext.EnableXOR(false);
			}

		/// <summary>
		/// Wrapper of the base Draw3DScene method, 
		/// This method calls the Draw method of the <see cref="devDept.Graphics.Color3D"/> collections.
		/// Overriding this method allow further customization of the rendering process.
		/// This method is defined virtual so that code can be placed either before or after the call to Draw3DScene.
		/// </summary>
		/// <param name="myParams">Scene parameters.</param>
		protected virtual void Draw3D(DrawSceneParams myParams)
		{
			// Clears each shader's UpdatedInFrame flag, so this pass tracks again which shaders it
			// updates.
			if (myParams.RenderContext.Shaders != null)
			{
				foreach (KeyValuePair<shaderType, IShaderTechnique> pair in myParams.RenderContext.Shaders)
				{
					pair.Value.UpdatedInFrame = false;
				}
			}

			// The cast assumes the viewport in the parameters is a Viewport.
			var vp = (Viewport)myParams.Viewport;

			// Lights and camera matrices must be in place before the shader parameters below read
			// them.
			SetupSceneLighting(vp, myParams.PlanarReflections, myParams.ZoomRect, myParams.CameraEyePos, false);

			if (renderContext.ShadersSupported)
			{
				if (myParams.PlanarReflections)
				{
					// The reflection pass uses its own parameters and updates the per-frame
					// constant buffer at once. The environment map is passed only when environment
					// mapping is on.
					myParams.ShaderParams = BuildReflectionParams(myParams);
					myParams.ShaderParams.PrepareForRender(renderContext, RenderedDisplaySettings.EnvironmentMapping ? CurrentEnvironment : null);
					renderContext.GetShaderAndEnable(myParams.ShaderParams);
					renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
				} 
				else
				{
					// The normal pass prepares for rendering only in Rendered mode; other display
					// modes only enable the shader.
					myParams.ShaderParams = CreateShaderParameters(myParams);
					
					if(vp.DisplayMode == displayType.Rendered)
						myParams.ShaderParams.PrepareForRender(myParams.RenderContext, RenderedDisplaySettings.EnvironmentMapping ? CurrentEnvironment : null);
					
					myParams.RenderContext.GetShaderAndEnable(myParams.ShaderParams);
				}

				renderContext.UpdateShaders(myParams.ShaderParams);
			}
			
			var camera = vp.Camera;

			#region First step preparation

			vp.SetViewport();

			// Static selection compositing is set up only for a transparent selection colour, and
			// never during the reflection pass.
			if (HasSelectionColorTransparency() && !myParams.PlanarReflections)
				EnsureStaticSelectionCompositing();

			if (ControlData.isFsaaAvailable)
				renderContext.EnableMultisample(ControlData.AntiAliasing);

			camera.SetProjectionMatrixType(Camera.projectionMatrixType.Matrix44);

			// In progressive drawing, the model-view setup runs only on the first frame
			// (FpsCounter 0). With separate buffers, the CurrentOnscreenClear target is bound
			// around it, and the buffers are restored afterwards.
			if (!myParams.isProgressiveDrawing || FpsCounter == 0)
			{
				if (CanUseSeparateBuffers(myParams))
				{
					renderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.CurrentOnscreenClear);
				}

				vp.SetupModelViewMatrix(myParams.RenderContext, myParams.PlanarReflections, boundingBoxSettings.SceneBoxMin, boundingBoxSettings.SceneBoxMax, Entities.Count, GetHeight(), myParams.CameraEyePos);

				if (CanUseSeparateBuffers(myParams))
				{
					renderContext.ProgDrawCompositingBase.RestoreBuffers();
				}
			}
			#endregion
			
			#region Depth buffer only rendering

			renderContext.ProcessClippingPlanes(ClippingPlanes, false);

			camera.SetupModelView(true, myParams.PlanarReflections, myParams.CameraEyePos, false);

			// The planar shadow needs all of the following: the main pass, colour output, Playback
			// shadow mode, at least one entity, at least one viewport that is not wireframe, and a
			// vertical scene extent that is not negligible.
			if (!myParams.PlanarReflections && !myParams.ZBufferOnly && (GetDisplayModeSettings(vp.DisplayMode).ShadowMode == shadowType.Playback)
				&& myParams.Entities.Count > 0 && HasActiveDisplayModes() && IsSceneExtentSignificant())
			{
				if (!myParams.isProgressiveDrawing || FpsCounter == 0)
				{
					// Clipping planes are off while the shadow is drawn; their previous enabled
					// states are saved and put back below.
					bool[] previousClippingPlanesEnabledArray = Utility.TurnOffClippingPlanes(ClippingPlanes, myParams.RenderContext, -1);

					if (CanUseSeparateBuffers(myParams))
					{
						renderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.CurrentOnscreenClear);
					}

					planarShadowRenderer.DrawPlanarShadow(myParams.RenderContext, OrientationMode, GetDoubleValueTwo(), ComputePlanarReflectionPlane(), null, boundingBoxSettings.SceneBoxMin, boundingBoxSettings.SceneBoxMax);

					if (CanUseSeparateBuffers(myParams))
					{
						renderContext.ProgDrawCompositingBase.RestoreBuffers();
					}

					Utility.RestoreClippingPlanesStatus(ClippingPlanes, myParams.RenderContext, previousClippingPlanesEnabledArray);
				}
			}

			#endregion

			#region Draws meshes, blockreferences and other entities
			camera.ApplySceneTransformation();
			
			// Visibility is computed here only when DrawViewport has not already built a visible
			// batch with GetVisibleEntitiesBatch.
			if ((!CanUseSortedBatches(myParams)) && (!myParams.isProgressiveDrawing))
				ComputeEntitiesVisibility(CreateVisibilityParams(GetViewportIndex(vp), myParams.Entities), new FrustumParams(vp.GetFrustum(myParams.PlanarReflections), this, myParams.Blocks), myParams.Simplify, myParams.isProgressiveDrawing);
			
			// Matched by the PopModelView at the end of the method.
			renderContext.PushModelView();

			if (!myParams.PlanarReflections)
				vp.SetViewFrame(myParams.ViewFrame);

			// Depth and stencil are cleared on every non-progressive draw, but only on the first
			// progressive frame, so later batches keep the depth that was drawn before them.
			if(!myParams.isProgressiveDrawing || FpsCounter == 0)
				renderContext.ClearDepthStencil(myParams.ClearDepthBuffer,false,0);

			// With shadows on, the whole scene goes through DrawFixedPipelineScene; otherwise
			// lights are processed and the visible objects are drawn in a single final pass.
			if (myParams.DoShadows)
				DrawFixedPipelineScene(myParams);
			else
			{
				renderContext.ProcessLightAttributes(false, myParams.PlanarReflections);

				DrawObjects(myParams, false); // visible only

				if (myParams.ShowObjectManipulatorPreviewInScene)
				{
					// The in-scene manipulator preview uses the active viewport's camera
					// model-view, and the previous model-view is restored afterwards.
					myParams.RenderContext.PushModelView();
					myParams.RenderContext.SetModelView(GetActiveViewport().Camera);
					Manipulator.RenderDevTimeVisualization(myParams);
					myParams.RenderContext.PopModelView();
				}
			}

			renderContext.CloseTexture(true);
			#endregion

			// Runs a second pass for transparent entities only in Rendered, Shaded or Flat mode,
			// and never while drawing for depth. Rasterizer and shader state are pushed and popped
			// around it, and Flat mode also turns lighting off.
			if (AccurateTransparency)
			{
				if (vp.DisplayMode == displayType.Rendered || vp.DisplayMode == displayType.Shaded || vp.DisplayMode == displayType.Flat)
				{
					if (!renderContext.IsDrawingForDepth)
					{
						var ds = GetDisplayModeSettings(vp.DisplayMode);

						renderContext.PushRasterizerState();
						SetRasterizerState(ds, false);
						
						if (vp.DisplayMode == displayType.Flat)
							renderContext.SetLighting(false);

						renderContext.PushShader();

						DrawTransparentScene(myParams, Selection.Color);
						
						renderContext.PopShader();
						renderContext.PopRasterizerState();
					}
				}
			}

			// Scene entities, the selection update, disabling clip planes and the bounding box
			// happen only in the main pass, not in the reflection pass.
			if (!myParams.PlanarReflections)
				DrawSceneEntities(myParams);

			// In progressive drawing, the grid is drawn only with the last batch, so it appears
			// once on top of all the batches.
			if(!myParams.isProgressiveDrawing || myParams.isLastBatch)
				vp.DrawGrid(Grid.GridPlane.WallxZ, myParams.PlanarReflections, GetHeight());

			if (UsesStaticSelectionCompositing(vp))
			{
				if (!myParams.isProgressiveDrawing || myParams.isLastBatch)
				{
					if (!myParams.PlanarReflections)
						UpdateSelectionCompositing(vp);
				}
			}

			if(!myParams.PlanarReflections) renderContext.DisableClipPlanes();

			// The model-view is translated to the box minimum, and the box is drawn from the
			// origin with size max - min. For example, min (1,2,3) and max (4,6,3) give size
			// (3,4,0).
			if (!myParams.PlanarReflections && GetBoundingBoxSettings().Visible)
			{
				renderContext.PushModelView();
				var min = boundingBoxSettings.SceneBoxMin;
				var max = boundingBoxSettings.SceneBoxMax;
				renderContext.SetMatrices(camera.ProjectionMatrix, camera.ModelViewMatrix);
				renderContext.TranslateMatrixModelView(min.X, min.Y, min.Z);

				GetBoundingBoxSettings().Draw(vp, myParams.RenderContext, myParams.DrawScale, Point3D.Origin, new Point3D(max.X - min.X, max.Y - min.Y, max.Z - min.Z));
				renderContext.PopModelView();
			}

			renderContext.PopModelView();
			
			// Ends multisampling, and turns lighting off for whatever is drawn next.
			if (ControlData.IsAntiAliasingEnabled())
				renderContext.EnableMultisample(false);

			renderContext.SetLighting(false);
		}

		private void DrawSilhouetteOverlay(DrawSceneParams myParams)
		{
			// Does nothing when no silhouette compositing exists.
			renderContext.silhoCompositing?.DrawOnTopOfCurrentTarget(((Viewport)myParams.Viewport).GetBackgroundColor(), ClippingPlanes);
		}

		private bool AnyLightYieldsShadow()
		{
			// Returns true on the first light that is both active and yields a shadow; an empty
			// array gives false.
			for (int i = 0; i < lights.Length; i++)
			{
				if (lights[i].Active && lights[i].YieldShadow)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Tells whether <paramref name="entity"/>, drawn through <paramref name="parent"/>, is see-through:
		/// its material is transparent or, without a material, its colour has alpha below 255.
		/// </summary>
		internal static bool IsEntityTransparent(Entity entity, Entity parent, LayerKeyedCollection layers, MaterialKeyedCollection materials, Workspace workspace)
		{
			// A parent that is not a BlockReference is passed as null. A material decides first;
			// only without one does the colour's alpha count.
			Material material = entity.GetMaterial(parent as BlockReference, layers, materials);
			if (material != null)
				return material.IsTransparent();

			return entity.GetColor(parent as BlockReference, layers, workspace?.Document).A < byte.MaxValue;
		}

		/// <summary>
		/// Sorts entities according to their distance from camera to enable accurate transparency drawing.
		/// </summary>
		/// <param name="viewport">The viewport.</param>
		/// <param name="ents">The entities.</param>
		protected IList<Entity> SortEntitiesForTransparency(Viewport viewport, IList<Entity> ents)
		{
			IComparer<Entity> comparer;

			// Shaded mode sorts with EntityColorComparer, and other modes with
			// DepthTransparencySorter. Both are built from the camera location.
			if (viewport.DisplayMode == displayType.Shaded)
				comparer = new EntityColorComparer(viewport.Camera.Location, Layers, Materials);
			else
				comparer = new DepthTransparencySorter(viewport.Camera.Location, Layers, Materials);

			// Sorts a copy, so the caller's list keeps its order.
			List<Entity> sortedList = new List<Entity>(ents);
			sortedList.Sort(comparer);

			return sortedList;
		}

		/// <summary>
		/// Configures viewport.
		/// </summary>
		private void SetupSceneLighting(Viewport vp, bool planarReflections, RectangleF zoomWindow, CameraEyePosType viewportCamParamsMode, bool isForSelectionBox)
		{
			// Clears the matrices so that the setup below starts from none.
			renderContext.SetMatrices(null, null);

			// Outside reflections, the first call places stationary lights before the camera
			// projection is built, and the second call places moving lights afterwards. In the
			// reflection pass only the second call runs, and it places both kinds (see
			// GetLightDirectionIfNeeded).
			if (!planarReflections)
				SetActiveLightPositions(true, false);

			vp.Camera.SetupModelViewProjection(zoomWindow, true, false, planarReflections, viewportCamParamsMode, false);

			SetActiveLightPositions(false, planarReflections);

			vp.Camera.SetupModelView(true, planarReflections, viewportCamParamsMode, isForSelectionBox);

			renderContext.SetSceneAmbient(Utility.ColorToFloatArray(globalAmbient));
			renderContext.ProcessMaterial();

			// Normals are renormalized only while drawing inside a block reference.
			if (CurrentBlockReference != null)
				renderContext.NormalizeNormals(true);
			else
				renderContext.NormalizeNormals(false);
		}

		internal bool HasActiveDisplayModes()
		{
			// True as soon as one viewport is not wireframe; no viewports gives false.
			for (int i = 0; i < Viewports.Count; i++)
			{
				if (Viewports[i].displayMode != displayType.Wireframe)
					return true;
			}
			return false;
		}

		internal bool IsSceneExtentSignificant()
		{
			double extent = 0;

			// Measures the scene box along the up axis; any other orientation leaves the extent at
			// 0, so the result is false.
			if (OrientationMode == orientationType.YAxisUp)
				extent = boundingBoxSettings.SceneBoxMax.Y - boundingBoxSettings.SceneBoxMin.Y;
			else if (OrientationMode == orientationType.ZAxisUp)
				extent = boundingBoxSettings.SceneBoxMax.Z - boundingBoxSettings.SceneBoxMin.Z;

			// Compares against the largest box dimension. For example, height 0.5 and BoxSize.Max
			// 1000 give 0.0005, which is false.
			return extent / Entities.BoxSize.Max > 0.001;
		}

		/// <summary>
		/// we need to handle the case of stationary, moving light and reflections
		/// </summary>
		/// <param name="calledByDrawScene"></param>
		/// <param name="planarReflections">pass false before performing the actual reflections rendering, pass true when rendering reflections</param>
		internal void SetActiveLightPositions(bool calledByDrawScene, bool planarReflections)
		{
			// The array index i is the light slot passed to SetLightPosition, so inactive lights
			// keep their slot but are skipped.
			LightSettings[] lights= renderContext.ActiveLights;

			for (int i = 0; i < lights.Length; i++)
			{
				var ls = lights[i];

				if (!ls.Active)
					continue;

				float[] lightPos;
				float[] lightDir;

				if (!GetLightDirectionIfNeeded(ls, calledByDrawScene, planarReflections, out lightPos, out lightDir))
					continue;

				renderContext.SetLightPosition(i, ls.Type, lightPos, lightDir);
			}
		}

		private bool GetLightDirectionIfNeeded(LightSettings ls, bool calledByDrawScene, bool planarReflections, out float[] lightPosVector, out float[] lightDirVector)
		{
			// Stationary lights are placed on the draw-scene call outside reflections, or on the
			// other call inside reflections. Moving lights are placed only on the call that is not
			// from draw scene, with or without reflections. Any other combination returns false
			// and leaves the light where it is.
			if (ls.Stationary && ((calledByDrawScene && !planarReflections) || (!calledByDrawScene && planarReflections))
				|| (!ls.Stationary && !calledByDrawScene))
			{
				// Only the reflection pass gives the light the active camera's model-view matrix.
				ls.GetLightDirection(planarReflections ? ActiveCamera.ModelViewMatrix : null, out lightPosVector, out lightDirVector);
				
				return true;
			}

			// Both outputs must be assigned even when the light is skipped.
			lightPosVector = lightDirVector = null;
			return false;
		}

		/// <summary>
		/// Override to draw additional content.
		/// </summary>
		/// <param name="drawScale"></param>
		protected virtual void DrawShadow(float drawScale) { }

		/// <summary>
		/// Redraws contents in the back framebuffer.
		/// </summary>
		protected internal void PaintBackBuffer()
		{
			// Returns without painting when the control has no area, a repaint is pending, frames
			// are being counted, or the view is moving or being dragged.
			if (GetWidth() < 1 || GetHeight() < 1)
				return;

			if (HasPendingRepaint() || FpsCounter > 0 || IsMovingOrDragging())
				return;

			renderContext.MakeCurrent();

			// While the background is busy, the whole scene is redrawn, and the active viewport
			// index is saved and set back around ClearAndDraw. Otherwise, a non-negative progress
			// value repaints that viewport.
			if (IsBackgroundBusy)
			{
				int activeIndex = GetActiveViewportIndex();
				ClearAndDraw();
				SetActiveViewportIndex(activeIndex);

				if (Viewports.Count > 0)
					GetActiveViewport().SetProjection2D(true, true, 0f, 1f);
			} 
			else if (BackgroundProgressValue >= 0)
			{
				RenderViewport(BackgroundProgressValue);
			}

			// The frame and overlay layers are painted in both cases, with scale 1 and a buffer
			// swap requested.
			PaintBackBufferFrame(false);

			DrawOverlayLayers(new DrawSceneParams()
			{
				DrawScale = 1f,
				Viewport = GetActiveViewport(),
				SwapBuffer = true,
				DesignTime = false,
				RenderContext = renderContext,
				Blocks = GetAllBlocks()
			});
		}

		protected internal void SwapBuffers()
		{
			// The same guards as PaintBackBuffer, so a buffer is never swapped in the middle of an
			// interaction.
			if (HasPendingRepaint() || FpsCounter > 0 || IsMovingOrDragging())
				return;

			renderContext.SwapBuffers();
		}

		protected internal virtual void DrawViewport(DrawSceneParams myParams)
		{
			renderContext.SetLineSize(1, false, false);

			Viewport vp = (Viewport)myParams.Viewport;

			vp.Camera.UpdateConvergenceDistance();

			// DoShadows is reset on every call. It becomes true only for colour output with shadow
			// maps, Rendered mode and at least one light that yields a shadow.
			myParams.DoShadows = false;

			if (!myParams.ZBufferOnly)
				myParams.DoShadows = ShouldUseShadowMap() && vp.displayMode == displayType.Rendered && AnyLightYieldsShadow();


			vp.SetViewport(0.001f, 1.0f);

			var vpSize = vp.Size;
			
			// A viewport with zero width or height is skipped after its view range is set.
			if (vpSize.Width < 1 || vpSize.Height < 1)
				return;

			// Cleared so that Draw3D builds fresh shader parameters for this viewport.
			myParams.ShaderParams = null;
			
			if (vp.Camera.ProjectionMode == projectionType.Orthogonal)
				vp.Camera.AdjustNearAndFarPlanes();

			// For sorted batches or progressive drawing, the projection is set up first so the
			// frustum is current. The visible batch then replaces myParams.Entities for the rest
			// of the frame.
			if (CanUseSortedBatches(myParams) || myParams.isProgressiveDrawing)
			{
				vp.Camera.SetupModelViewProjection(myParams.ZoomRect, true, false, myParams.PlanarReflections, myParams.CameraEyePos, false);
				myParams.Entities = GetVisibleEntitiesBatch(CreateVisibilityParams(GetViewportIndex(vp), myParams.Entities), new FrustumParams(vp.GetFrustum(myParams.PlanarReflections), this, myParams.Blocks), myParams);
			}

			if (!myParams.ZBufferOnly)
			{
				if (myParams.DoShadows)
				{
					if (renderContext.ShadersSupported)
					{
						myParams.ShaderParams = CreateShaderParameters(myParams);
					}

					#region Calculates shadow maps

					// Realistic shadow maps are computed once, on the first progressive frame.
					// Afterwards every entity in the batch is marked visible and in the frustum
					// again.
					if (vp.DisplayMode == displayType.Rendered && RenderedDisplaySettings.ShadowMode == shadowType.Realistic
						&& (!myParams.isProgressiveDrawing || FpsCounter == 0))
					{
						DrawShadowCasters(myParams);
						
						if (CanUseSortedBatches(myParams) || myParams.isProgressiveDrawing)
						{
							for (int i = 0; i < myParams.Entities.Count; i++)
								myParams.Entities[i].visibleAndInFrustum = true;
						}

					}
					#endregion
				}
			}

			// The one-time frame setup runs on the first progressive frame only: separate buffers
			// are cleared to transparent black, the background is drawn, and the static selection
			// texture and depth are cleared. The back buffer is then copied into
			// CurrentOnscreenClear, and the other buffers are cleared.
			if (!myParams.isProgressiveDrawing || FpsCounter == 0)
			{
				if (FpsCounter == 0 && CanUseSeparateBuffers(myParams))
				{
					renderContext.ProgDrawCompositingBase.ClearAllBuffers(Color.FromArgb(0, 0, 0, 0), true, true);
				}

				if (!myParams.ZBufferOnly)
				{
					DrawViewportBackground(myParams);

					// Clears the static texture so that the selection buffer operations are performed on a clear texture
					if (UsesStaticSelectionCompositing(vp))
						renderContext.staticSelectionCompositing.Clear(vp.GetBackgroundColor(), ClippingPlanes);
				}
				
				renderContext.ClearDepthStencil(true, false, 0);

				if (FpsCounter == 0 && CanUseSeparateBuffers(myParams))
				{
					renderContext.ProgDrawCompositingBase.CopyBackBufferTo(ProgDrawCompositingBase.progDrawFrameBuffer.CurrentOnscreenClear, true, false);
					renderContext.ProgDrawCompositingBase.ClearAllBuffers(Color.Empty, false, true);
				}
			}

			double near, far;
			double[] prMatrix;
			// Saves the camera's near, far and projection matrix before the manipulator preview,
			// so they can be restored after Draw3D.
			PrepareManipulatorPreview(myParams, vp, out near, out far, out prMatrix);

			InvokeWithStereoPasses(new DrawCallback(Draw3D), myParams);

			if (myParams.ShowObjectManipulatorPreviewInScene)
				RestoreManipulatorPreview(myParams, vp, near, far, prMatrix);

			// Marks the camera's depth data as current after the draw.
			vp.Camera.ZBufferData.Dirty = false;

			vp.Camera.ResetProjectionMatrixStack();
		}

		private void PrepareManipulatorPreview(DrawSceneParams myParams, Viewport vp, out double near, out double far, out double[] prMatrix)
		{
			near = 0;
			far = 0;
			prMatrix = null;

			// The preview is drawn in the scene only when a manipulator exists, is visible, is not
			// set to draw on top, and this is the current viewport.
			myParams.ShowObjectManipulatorPreviewInScene = Manipulator != null && !Manipulator.ShowPreviewOnTop && Manipulator.Visible && myParams.IsCurrentViewport();

			if (myParams.ShowObjectManipulatorPreviewInScene)
			{
				near = vp.Camera.Near;
				far = vp.Camera.Far;
				prMatrix = new double[16];
				// Copies the 16 projection values into a separate array, so later changes to the
				// camera do not affect the saved copy.
				Array.Copy(vp.Camera.ProjectionMatrix, prMatrix, 16);

				Manipulator.Prepare(myParams);

				// Draws the preview once per stereo pass here; Draw3D draws it again inside the
				// scene.
				InvokeWithStereoPasses(new DrawCallback(Manipulator.RenderDevTimeVisualization), myParams);
			}
		}

		private void RestoreManipulatorPreview(DrawSceneParams myParams, Viewport vp, double near, double far, double[] prMatrix)
		{
			vp.Camera.Near = near;
			vp.Camera.Far = far;
			// Writes the saved values back into the camera's existing projection array.
			Array.Copy(prMatrix, vp.Camera.ProjectionMatrix, 16);
		}

		/// <summary>
		/// Draws the entities of <paramref name="myParams"/> (the visible ones) in one final pass
		/// with the shaders set up.
		/// </summary>
		private void DrawObjects(DrawSceneParams myParams, bool fromCamera)
		{
			// fromCamera is passed through unchanged, and the mode is always FinalDraw.
			DrawEntitiesPass(myParams, fromCamera, DrawMode.FinalDraw);
		}

		protected virtual void DrawViewportBackground(DrawSceneParams data)
		{
			Viewport vp = (Viewport)data.Viewport;

			// Always draws the background; planar reflections are added only in Rendered mode.
			vp.DrawBackground(data.RenderContext, GetHeight(), data.ZoomRect, false, 0f, GetActiveBackColor(), false);

			if (vp.DisplayMode == displayType.Rendered)
			{
				// Reflections need several things together: they are enabled, their intensity is
				// positive, the background is opaque and the context supports them.
				if (RenderedDisplaySettings.PlanarReflections && RenderedDisplaySettings.PlanarReflectionsIntensity > 0f && !data.TransparentBackground() && renderContext.ReflectionsSupported)
				{
					renderContext.PushMatrices();

					if (!data.isProgressiveDrawing || FpsCounter == 0)
					{
						// On the first frame, the background is copied into CurrentOnscreenClear
						// before reflections are drawn over it.
						if (CanUseSeparateBuffers(data))
							renderContext.ProgDrawCompositingBase.CopyBackBufferTo(ProgDrawCompositingBase.progDrawFrameBuffer.CurrentOnscreenClear, true, false);
					}

					// Clears depth so the reflection pass starts with an empty depth buffer; the
					// matrices pushed above are popped after it.
					renderContext.ClearDepthStencil(true, false, 0);

					InvokeWithStereoPasses(new DrawCallback(DrawPlanarReflections), data);

					renderContext.PopMatrices();
				}
			}
		}

		internal void InvokeWithStereoPasses(DrawCallback func, DrawSceneParams myParams)
		{
			// Anaglyph stereo runs only for perspective cameras. The left eye writes red, depth is
			// cleared, and the right eye writes green and blue. All channels are then enabled
			// again and the camera matrices are updated.
			if (myParams.Viewport.Camera.Anaglyph3D && myParams.Viewport.Camera.ProjectionMode == projectionType.Perspective)
			{
				SetAnaglyphLeftMask();

				myParams.CameraEyePos = CameraEyePosType.Left;

				func(myParams);

				SetAnaglyphRightMask();

				myParams.CameraEyePos = CameraEyePosType.Right;
				
				func(myParams);

				EndAnaglyphPass(myParams.Viewport.Camera);
			}
			else
			{
				// Every other case runs one pass from the centre eye position.
				myParams.CameraEyePos = CameraEyePosType.Center;

				func(myParams);
			}
			
			// The projection stack is reset after either path.
			myParams.Viewport.Camera.ResetProjectionMatrixStack();
				
		}

		internal ShaderParameters CreateShaderParameters(DrawSceneParams myParams)
		{
			// Environment mapping is on only in Rendered mode. A null CurrentTransformation
			// becomes identity, and DoShadows is copied from the draw parameters.
			var sp = new ShaderParameters( 
				renderContext,
				myParams.ViewFrame,
				myParams.Viewport.Camera,
				RenderedDisplaySettings.ShadowMode,
				RenderedDisplaySettings.RealisticShadowQuality,
				myParams.Viewport.Background,
				BackfaceSettings,
				myParams.Viewport.DisplayMode == displayType.Rendered ? RenderedDisplaySettings.EnvironmentMapping : false,
				myParams.DrawScale,
				myParams.ZoomRect,
				CurrentTransformation ?? new Identity())
			{ DoShadows = myParams.DoShadows };

			return sp;
		}

		void SetAnaglyphLeftMask()
		{
			renderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Alpha);
		}

		void SetAnaglyphRightMask()
		{
			renderContext.ClearDepthStencil(true, false, 0);

			renderContext.SetColorMask(colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
		}

		void EndAnaglyphPass(Camera camera)
		{
			renderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
			camera.UpdateMatrices();
		}

		internal string GetUniqueMaterialName(string name)
		{
			int i = 0;

			// A free name is returned as it is. Otherwise, numbers from 0 are appended to the
			// original name; for example, with "Steel" and "Steel0" taken, the result is "Steel1".
			if (!Materials.TryGetValue(name, out _))
				return name;

			while (Materials.TryGetValue(name + i.ToString(), out _))
				i++;

			return name + i.ToString();
		}

		/// <summary>
		/// Gets or sets the manipulator used to graphically position the selected entities.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[System.ComponentModel.Category("Workspace")]
		[System.ComponentModel.Description("Gets or sets the manipulator used to graphically position the selected entities.")]
		internal ObjectManipulator Manipulator 
		{
			get { return objectManipulator; }
			set
			{
				// Makes the context current before the old manipulator is disposed and the new one
				// compiles its interface elements, so graphics resources are handled in the right
				// context.
				if (renderContext != null)
					renderContext.MakeCurrent();

				if (objectManipulator != null)
					objectManipulator.Dispose();

				objectManipulator = value;
				// The new manipulator gets this workspace as owner and has its default layer name
				// checked before the scene updates.
				objectManipulator.OwnerWorkspace = this;

				objectManipulator.CheckAndFixDefaultLayerName(this);

				if (renderContext != null)
					CompileUserInterfaceElements();

				UpdateScene();
			}
		}


		/// <summary>
		/// Returns a <see cref="Bitmap"/> rendering of the design up to the specified size.
		/// </summary>
		public Bitmap GetPresetManagerThumbnail(int thumbnailSize)
		{
			// Renders at a size whose longer side is 512, keeping the aspect ratio, by resizing
			// the workspace for the capture and restoring it afterwards.
			var tNailSize = ScaleToMaxDimension(Size, 512);
			var mySize = Size;
			Size = tNailSize;

			IsMosaicReady = true;

			// Bpp 4 matches the 32-bit ARGB bitmap locked below.
			var myParams = new DrawSceneParams
			{
				DrawScale = 1f,
				LineWeightFactor = 1f,
				DrawOverlay = true,
				DesignTime = true,
				SwapBuffer = false,
				CaptureSurface = true,
				DrawAllUIElements = true,
				Thumbnail = true,
				Entities = Entities,
				Blocks = Blocks,
				RenderContext = renderContext,
				Bpp = 4
			};
			
			var bitmap = new Bitmap(tNailSize.Width, tNailSize.Height);
			var bitmapData = bitmap.LockBits(new Rectangle(0, 0, tNailSize.Width, tNailSize.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

			DrawSceneToLockedBitmap(myParams, 0, 0, tNailSize.Width, tNailSize.Height, bitmapData, null, true, new RenderContextBase.drawSceneFuncDelegate(DrawSceneInternal));

			// Unlock the bits.
			bitmap.UnlockBits(bitmapData);
			// Flips the captured image vertically before it is scaled down.
			bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);

			Size = mySize;
			// The requested size is capped at 256. For example, a 1600x900 workspace gives a
			// 512x288 capture and, with a request of 300, a 256x144 thumbnail.
			if (thumbnailSize > 256)
				thumbnailSize = 256;

			var thumbnail = new Bitmap(bitmap, ScaleToMaxDimension(Size, thumbnailSize));
			bitmap.Dispose();

			IsMosaicReady = false;

			return thumbnail;
		}

		internal static Size ScaleToMaxDimension(Size wsSize, int bitmapSize)
		{
			// The longer side becomes bitmapSize, and the other side follows the aspect ratio,
			// truncated. A square size takes the else branch. For example, 1000x400 at 256 gives
			// 256x102.
			int cx = wsSize.Width;
			int cy = wsSize.Height;

			var aspect = (double)cx / (double)cy;

			if (cx > cy)
			{
				cx = bitmapSize;
				cy = (int)((double)cx / aspect);
			}
			else
			{
				cy = bitmapSize;
				cx = (int)((double)cy * aspect);
			}

			return new Size(cx, cy);
		}

		Stack<BlockReference> GetFullParents(DrawParams drawParams)
		{
			return drawParams.FullParents;
		}
		
		/// <summary>
		/// Draws a text string in the workspace's display area using texture as a way to perform this operation.
		/// </summary>
		protected internal Size DrawText(int x, int y, string text, Font textFont, Color textColor, ContentAlignment textAlign)
		{
			// Uses a transparent fill and flips rows vertically, as the full overload does.
			return DrawText(x, y, text, textFont, textColor, Color.Empty, textAlign, RotateFlipType.RotateNoneFlipY);
		}

		/// <summary>
		/// Draws a text string in the workspace's display area using texture as a way to perform this operation.
		/// </summary>
		protected internal Size DrawText(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign)
		{
			return DrawText(x, y, text, textFont, textColor, fillColor, textAlign, RotateFlipType.RotateNoneFlipY);
		}

		/// <summary>
		/// Draws a text string in the workspace's display area using texture as a way to perform this operation.
		/// </summary>
		protected internal Size DrawText(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip)
		{
			// Returns the size of the rectangle the text was drawn into.
			RenderTextBounds(x, y, text, textFont, textColor, fillColor, textAlign, rotateFlip, out Rectangle myRect);
			
			return myRect.Size;
		}

		internal void RenderTextBounds(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, out Rectangle size)
		{
			// The text bitmap is created and disposed on every call.
			Bitmap bitmap = GetTextImage(text, textFont, textColor, fillColor, textAlign, rotateFlip, true);
			DrawTextureAt(bitmap, x, y, textAlign, out size);
			bitmap.Dispose();
		}

		private void DrawTextureAt(Bitmap bitmap, int x, int y, ContentAlignment textAlign, out Rectangle size)
		{
			// Creates a new texture with nearest filtering for each draw. Shader and blend state
			// are pushed and popped around it, and the texture is disposed afterwards.
			var texture = renderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, false, true, true, true);

			renderContext.PushShader();
			renderContext.PushBlendState();

			DrawTextureAligned(renderContext, texture, x, y, textAlign, false, true, out size);
			
			renderContext.PopBlendState();
			renderContext.PopShader();

			texture.Dispose();
		}

		/// <summary>
		/// Gets a text string in the workspace's display area as an image.
		/// </summary>
		/// <param name="text">Text to draw.</param>
		/// <param name="font">Font to use.</param>
		/// <param name="color">Font color.</param>
		/// <param name="fillColor">Fill color. Set fillColor to Color.Empty to make text background transparent.</param>
		/// <param name="textAlign">Alignment of the image.</param>
		/// <param name="rotateFlip">Apply RotateFlip to the image</param>
		/// <param name="antialias">Should the text antialias (same as font.smooth=ClearTypeGridFit</param>
		/// <returns>A bitmap containing the text.</returns>
		protected Bitmap GetTextImage(string text, Font font, Color color, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, bool antialias = true)
		{
			// Equal text and fill colours would make the text invisible, so this throws.
			if(color.ToArgb() == fillColor.ToArgb())
			{
				throw new EyeshotException("Text color and background color can't be equal.");
			}
			
			Bitmap bitmap = CreateTextBitmap(text, font, color, fillColor, GetControlHandle(), rotateFlip, antialias, false, default(Color), 0);

			// Trimming runs when the fill is not fully transparent or the alignment is not
			// left-sided. Left-aligned text on a transparent background keeps its full width.
			if (fillColor.A > 0 ||
				textAlign != ContentAlignment.BottomLeft && textAlign != ContentAlignment.MiddleLeft && textAlign != ContentAlignment.TopLeft)
				TrimBitmapRight(ref bitmap, fillColor);

			return bitmap;
		}

		/// <summary>
		/// Crops columns on both sides that hold only background. The background is zero alpha when
		/// the fill is transparent; otherwise it is an exact match of the fill colour.
		/// </summary>
		private static void TrimBitmapHorizontally(ref Bitmap bitmap, Color fillColor)
		{
			int start0;

			int max = 0;

			var pixelData = CopyBitmapPixels(bitmap, out int rowWidth, out int stride);

			int min = rowWidth;

			int pixel0 = 0;

			if (fillColor.A == 0)
			{
				// The loop counters x, min and max are byte offsets within a row; each pixel is 4
				// bytes, and alpha is the fourth byte.
				for (int y = 0; y < bitmap.Height; y++)
				{
					int start1 = pixel0 + 3;

					for (int x = 0; x < rowWidth; x += 4)
					{
						if (pixelData[start1] != 0)
						{
							if (x > max)
								max = x;

							if (x < min)
								min = x;
						}

						start1 += 4;
					}

					pixel0 += stride;
				}
			}
			else
			{

				for (int y = 0; y < bitmap.Height; y++)
				{
					start0 = pixel0;

					for (int x = 0; x < rowWidth; x += 4)
					{
						// Bytes are read in blue, green, red, alpha order.
						byte tb = pixelData[start0];
						byte tg = pixelData[start0 + 1];
						byte tr = pixelData[start0 + 2];
						byte ta = pixelData[start0 + 3];

						if (tr != fillColor.R || tg != fillColor.G || tb != fillColor.B || ta != fillColor.A)
						{
							if (x > max)
								max = x;

							if (x < min)
								min = x;
						}

						start0 += 4;
					}

					pixel0 += stride;
				}
			}

			// Converts bytes to pixel columns and widens the range by one on each side. For
			// example, ink in columns 10 to 50 gives min 9 and max 51, so the new width is 42 and
			// drawing at -9 moves column 9 to 0.
			min /= 4;
			max /= 4;
			min--;
			max++;

			if ((max > 0 && max < bitmap.Width) || (min > 0 && min < bitmap.Width))
			{
				var newBitmap = new Bitmap(max - min, bitmap.Height, bitmap.PixelFormat);

				var graphics = System.Drawing.Graphics.FromImage(newBitmap);
				graphics.DrawImage(bitmap, -min, 0);

				graphics.Dispose();
				bitmap.Dispose();
				bitmap = newBitmap;
			}
		}

		/// <summary>
		/// Crops columns on the right that hold only background, leaving padding of one sixth of
		/// the bitmap height. The background is tested as in TrimBitmapHorizontally.
		/// </summary>
		private void TrimBitmapRight(ref Bitmap bitmap, Color fillColor)
		{
			int start0;

			int max = 0;

			var pixelData = CopyBitmapPixels(bitmap, out int rowWidth, out int stride);

			int pixel0 = 0;

			if (fillColor.A == 0)
			{
				for (int y = 0; y < bitmap.Height; y++)
				{
					int start1 = pixel0 + 3;

					for (int x = 0; x < rowWidth; x += 4)
					{
						if (pixelData[start1] != 0)
						{
							if (x > max)
								max = x;
						}

						start1 += 4;
					}

					pixel0 += stride;
				}
			}
			else
			{
				for (int y = 0; y < bitmap.Height; y++)
				{
					start0 = pixel0;

					for (int x = 0; x < rowWidth; x += 4)
					{
						byte tb = pixelData[start0];
						byte tg = pixelData[start0 + 1];
						byte tr = pixelData[start0 + 2];
						byte ta = pixelData[start0 + 3];

						if (tr != fillColor.R || tg != fillColor.G || tb != fillColor.B || ta != fillColor.A)
						{
							if (x > max)
								max = x;
						}

						start0 += 4;
					}

					pixel0 += stride;
				}
			}

			// Converts the rightmost byte offset to a pixel column. For example, ink ending at
			// column 120 in a bitmap 30 high gives a width of 125.
			max /= 4;

			max += bitmap.Height / 6;

			// Crops only when the new width is positive and narrower than the bitmap; otherwise
			// the bitmap is returned as it is.
			if (max > 0 && max < bitmap.Width)
			{
				var newBitmap = new Bitmap(max, bitmap.Height, bitmap.PixelFormat);
				var graphics = System.Drawing.Graphics.FromImage(newBitmap);
				graphics.DrawImage(bitmap, 0, 0);

				graphics.Dispose();
				bitmap.Dispose();
				bitmap = newBitmap;
			}
		}
    }
}
