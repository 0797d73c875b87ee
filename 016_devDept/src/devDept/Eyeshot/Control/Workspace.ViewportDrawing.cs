/*
 * Renders one workspace frame through the shared render context `thumbnailSource`.
 * `PaintBackBuffer` and `SwapBuffers` are the entry points. `DrawViewport` decides shadows,
 * fetches the visible-entity batch, clears and paints the background and planar reflections, then
 * hands `Draw3D` to `InvokeDrawPasses`, which runs it once, or twice for anaglyph stereo. `Draw3D`
 * sets lights and shaders and draws ground, shadow grid, entities, transparent back faces, grid
 * and bounding box, pushing and popping modelview state around its work. `DrawOverlayBlended` then
 * draws screen-space items on top with alpha blending. `progDrawPassNumber` restricts clears,
 * ground and shadow maps to the first progressive pass.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Serialization;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using devDept.Eyeshot.Translators;
using System.Collections;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Private Methods

		/// <summary>
		/// Drops the Z coordinate of each point, so the result has the same length as the input;
		/// (1, 2, 3) becomes (1, 2), and an empty array yields an empty array.
		/// </summary>
		private Point2D[] ToPoint2DArray(Point3D[] myPoints)
		{
			var res = new Point2D[myPoints.Length];

			for (int i = 0; i < myPoints.Length; i++)
				res[i] = new Point2D(myPoints[i].X, myPoints[i].Y);

			return res;
		}

		/// <summary>
		/// Writes the zoom rectangle into the stencil with the default depth-stencil state. It then
		/// switches to the stencil-processing state and enables the stencil compare, so drawing
		/// that follows is tested against what the quad wrote.
		/// </summary>
		private void DrawStencilRectangle(Rectangle zoomRect)
		{
			thumbnailSource.PrepareStencilForDrawing();
			thumbnailSource.SetState(depthStencilStateType.Default);
			thumbnailSource.DrawQuad(zoomRect);
			thumbnailSource.SetState(depthStencilStateType.ProcessStencilForDefaultDrawing);
			thumbnailSource.EnableStencilCompare();
		}


		/// <summary>
		/// Draws the screen-space items that sit above the 3D scene: the bounding box, its label,
		/// the manipulator's transform label, viewport labels, legends and vertex numbers. It
		/// mutates `myParams.Entities` when vertex numbers are shown.
		/// </summary>
		private void DrawOverlays(DrawSceneParams myParams, bool isCurrentViewport)
		{
			var viewport = (Viewport)myParams.Viewport;

			// The on-screen bounding box is drawn with an adjusted near plane;
			// `RecomputeCameraMatrix` on the next lines rebuilds the camera matrix from the view
			// frame afterwards.
			viewport.SetNearPlaneAdjustment(0, 0.001f);
			boundingBoxSettings.DrawOnScreen(thumbnailSource, viewport.Camera.GetModelViewProjectionMatrix(), myParams.ViewFrame);
			viewport.RecomputeCameraMatrix(myParams.ViewFrame);

			if (boundingBoxSettings.Visible)
				boundingBoxSettings.DrawLabel(myParams);

			// Multisampling is switched off for the labels and back on further down under the same
			// condition, so the two checks must stay identical or the state is left changed.
			if (platformDependent.isFsaaAvailable && AntiAliasing)
				thumbnailSource.EnableMultisample(false);

			thumbnailSource.SetLineSize(1, false);

			if (objectManipulator.Visible && objectManipulator.ShowTransformationLabel)
			{
				double[] clipMatrix = objectManipulator.GetClippingMatrix(viewport.Camera.GetModelViewProjectionMatrix());

				objectManipulator.UpdateTransformLabel(thumbnailSource, clipMatrix, myParams.ViewFrame);

				// When smooth UI compositing is available, the label is drawn into the multisample
				// target. `SetMSTarget` and `ResetTarget` must always be paired.
				bool antiAliasing = IsSmoothUICompositingAvailable();
				if (antiAliasing)
					thumbnailSource.smoothUICompositing.SetMSTarget();

				// The manipulator label is drawn only for a normal frame, not when rendering
				// through a zoom rectangle.
				if (myParams.ZoomRect.IsEmpty)
					objectManipulator.DrawLabel(myParams);

				if (antiAliasing)
					thumbnailSource.smoothUICompositing.ResetTarget();
			}

			if (myParams.DrawLabels)
				viewport.DrawLabels(thumbnailSource, myParams.DrawScale);

			if (platformDependent.isFsaaAvailable && AntiAliasing)
				thumbnailSource.EnableMultisample(true);

			// Legends

			int panRectX = 0;
			int panRectY = 0;
			float panRectPos = 0;

			if (myParams.DrawLegends)
			{
				// When a zoom rectangle is used, computes the pixel offset for the legends. For
				// example, with a view frame of width 800 and height 600 and a zoom rectangle
				// X=400, Y=0, W=400, H=300: aspect = 2, panRectPos = 0, panRectX = round(1 × 800)
				// = 800, and panRectY = round((2 − 0 − 1) × 600) = 600.
				if (!myParams.ZoomRect.IsEmpty)
				{
					// Already scaled and translated frame info
					float aspect = myParams.ViewFrame[3] / myParams.ZoomRect.Height;
					panRectPos = myParams.ZoomRect.Y / myParams.ZoomRect.Height;
					panRectX = (int)Math.Round(myParams.ZoomRect.X / myParams.ZoomRect.Width * myParams.ViewFrame[2]);
					panRectY = (int)Math.Round((aspect - panRectPos - 1) * myParams.ViewFrame[3]);
				}

				foreach (var legend in viewport.Legends)
				{
					if (legend.IsActive(isCurrentViewport, myParams.IsDesignMode) && legend.Visible)
					{
						if (myParams.ZoomRect.IsEmpty)
						{
							legend.Draw(this, viewport);
						}
						else
						{
							// For the scaled path, the pan matrices are saved and the legend
							// positions are recomputed with the draw scale and offset. After
							// drawing, the positions are recomputed again with zero scale and no
							// offset, and then the matrices are restored.
							viewport.PanMatrices.Push();

							legend.CalculateLegendAndColorsPos(myParams.DrawScale, new Point(panRectX, panRectY), false);
							legend.DrawScaled(this, viewport, myParams.DrawScale, myParams.ViewportScaleRatio);
							legend.CalculateLegendAndColorsPos(0, Point.Empty, true);

							viewport.PanMatrices.Pop();
						}
					}
				}
			}



			// Draw vertex numbers
			if (viewport.ShowVertexNumbers)
			{
				// Replaces the batch with every workspace entity, so vertex numbers are considered
				// for all entities, not only the visible batch; the caller's params keep this
				// change.
				myParams.Entities = Entities;
				DrawVertexIndices(myParams);
			}
		}

		/// <summary>
		/// Draws the vertex numbers of the visible entities.
		/// </summary>
		protected virtual void DrawVertexIndices(DrawSceneParams mySceneParams)
		{
			// Load texture only once
			if (numbersTexture == null)
				CreateVertexIndexMosaic();

			thumbnailSource.SetShader(shaderType.NoShader);

			// XOR texture drawing is turned on here and off at the end, and the depth-stencil
			// state is pushed and switched to DisableZ. Both must be undone in the matching order
			// at the end of the method.
			thumbnailSource.EnableXORForTexture(true, mySceneParams.ShaderParams);

			thumbnailSource.PushDepthStencilState();
			thumbnailSource.SetState(depthStencilStateType.DisableZ);

			int[] viewFrame = mySceneParams.ViewFrame;

			Transformation worldMatrix = null;

			// A world matrix is applied only while drawing inside a block, and only when the
			// parent stack is non-empty; the top entry's accumulated parent transform is used.
			if (CurrentTransformation != null)
			{
				// When drawing from a block we need to apply the accumulated transformations of the containing blocks
				var args = new DrawParams(mySceneParams.Viewport, mySceneParams.Blocks, null);

				Stack<BlockReference> stack;

                var parameters = new DrawEntitiesParams(this, mySceneParams.Entities, args, false);
                {
                    stack = GetAccumulatedParentsTransforms(parameters.DrawParams);
				}

				if (stack.Count > 0)
					worldMatrix = stack.Peek().AccumulatedParentsTransform;
			}

			// In wireframe mode no depth buffer is read, so zero depth data and a zero clipping
			// box are passed and entities use `DrawOnScreenWireframe`.
			if (mySceneParams.Viewport.DisplayMode == displayType.Wireframe)
			{
				DrawOnScreenParams parms = new DrawOnScreenParams(
					render: thumbnailSource,
					camera: mySceneParams.Viewport.Camera,
					zBufferData: null,
					bytesPixel: 0,
					viewFrame: viewFrame,
					numbersMosaicTexture: numbersTexture,
					bboxBottomLeftX: 0,
					bboxTopRightX: 0,
					bboxBottomLeftY: 0,
					bboxTopRightY: 0,
					transformationMatrix: worldMatrix);

				for (int i = 0; i < mySceneParams.Entities.Count; i++)
				{
					var ent = mySceneParams.Entities[i];
					if (ent.IsVisible(mySceneParams.Workspace.Layers))
						ent.DrawOnScreenWireframe(parms);
				}
			}
			else
			{
				// Other display modes read the depth buffer for the whole view frame and pass it,
				// with its bytes per pixel, to each entity's `DrawOnScreen`.
				var depthValues = thumbnailSource.ReadDepthValues(viewFrame, out var bytesPixel);
								
				// Half the point size, rounded up, insets the box on every side. With point size 5
				// and an 800×600 frame: ptsize = 3, so X runs 3..797 and Y runs 3..597.
				int ptsize = (int)Math.Ceiling(Camera.ViewportPointSize / 2d);

				int bboxBottomLeftX = ptsize;
				int bboxTopRightX = viewFrame[2] - ptsize;
				int bboxBottomLeftY = ptsize;
				int bboxTopRightY = viewFrame[3] - ptsize;

				DrawOnScreenParams parms = new DrawOnScreenParams(
					render: thumbnailSource,
					camera: mySceneParams.Viewport.Camera,
					zBufferData: depthValues,
					bytesPixel: bytesPixel,
					viewFrame: viewFrame,
					numbersMosaicTexture: numbersTexture,
					bboxBottomLeftX: bboxBottomLeftX,
					bboxTopRightX: bboxTopRightX,
					bboxBottomLeftY: bboxBottomLeftY,
					bboxTopRightY: bboxTopRightY,
					transformationMatrix: worldMatrix);

				for (int i = 0; i < mySceneParams.Entities.Count; i++)
				{
					var ent = mySceneParams.Entities[i];
					if (ent.IsVisible(mySceneParams.Workspace.Layers))
						ent.DrawOnScreen(parms);
				}
			}


			// Called once after every entity has queued its numbers, and before the depth-stencil
			// state is popped.
			thumbnailSource.DrawCurrentBuffer();

			thumbnailSource.PopDepthStencilState();

			thumbnailSource.EnableXORForTexture(false, mySceneParams.ShaderParams);
		}

		/// <summary>
		/// Renders the digits 0–9 as white text bitmaps flipped on Y, adjusts each bitmap's alpha,
		/// and packs them into one texture mosaic. It runs lazily on the first vertex-number draw.
		/// </summary>
		private void CreateVertexIndexMosaic()
		{
			int i;

			var bitmaps = new Bitmap[10];
			using (var numbersFont = new Font("Microsoft Sans Serif", 8.25f))
			{
				for (i = 0; i < 10; i++)
				{
					bitmaps[i] = GetBitmapFromText(i.ToString(), numbersFont, Color.White, Color.Empty, IntPtr.Zero, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0);
					SetBitmapAlpha(ref bitmaps[i], Color.FromArgb(0, Color.Black));
				}
			}

			// A 2×5 grid gives exactly ten cells, one per digit. The bitmaps are disposed right
			// after the mosaic is built.
			numbersTexture = new TextureMosaic(thumbnailSource, 2, 5, bitmaps);

			for (i = 0; i < 10; i++)
				bitmaps[i].Dispose();
		}

		/// <summary>
		/// Sets alpha blending, draws `DrawOverlays`, then origin symbols, the coordinate icon
		/// labels, magnifier, scale bar, quick buttons and toolbars, and finally restores the
		/// default blend state.
		/// </summary>
		protected virtual void DrawOverlayBlended(DrawSceneParams myParams, bool isCurrentViewport)
		{
			thumbnailSource.SetState(blendStateType.BlendOverAlpha);

			var viewport = (Viewport)myParams.Viewport;

			DrawOverlays(myParams, isCurrentViewport);

			thumbnailSource.SetShader(shaderType.NoShader);

			bool antiAliasing = IsSmoothUICompositingAvailable();
			if (antiAliasing)
				thumbnailSource.smoothUICompositing.SetMSTarget();

			// Origin symbols and coordinate-system icon labels follow the same `DrawLabels` switch
			// as the viewport labels, and are drawn into the multisample target when available.
			if (myParams.DrawLabels)
			{
				foreach (var os in viewport.OriginSymbols)
				{
					if (os.Visible)
					{
						os.UpdateScreenPosition(myParams);
						os.DrawOnScreen(myParams.RenderContext, myParams.DrawScale);
					}
				}

				if (viewport.CoordinateSystemIcon != null && viewport.CoordinateSystemIcon.Visible)
				{
					viewport.CoordinateSystemIcon.UpdateOnScreenPosition(myParams);
					viewport.CoordinateSystemIcon.DrawLabels(myParams);
				}
			}

			if (antiAliasing)
				thumbnailSource.smoothUICompositing.ResetTarget();

			// The magnifier is drawn in a 2D setup for the control height and zoom rectangle,
			// inside a matrix push/pop so the 3D matrices survive.
			if (viewport.Magnifier != null && viewport.Magnifier.Visible)
			{
				thumbnailSource.PushMatrices();
				viewport.SetupViewportForDrawing2D(GetHeight(), myParams.ZoomRect, true);
				viewport.Magnifier.Draw(myParams);
				thumbnailSource.PopMatrices();
			}


			bool doZoom = !myParams.ZoomRect.IsEmpty;

			if (viewport.ScaleBar != null && viewport.ScaleBar.Visible)
			{
				// The scale bar is skipped when rendering through a zoom rectangle, unless
				// `DrawAllUIElements` asks for every UI element.
				if (!doZoom || myParams.DrawAllUIElements)
				{
					thumbnailSource.PushMatrices();
					viewport.SetupViewportForDrawing2D(GetHeight(), myParams.ZoomRect, true);

					viewport.ScaleBar.Draw(myParams);
					thumbnailSource.PopMatrices();
				}
			}

			// Quick buttons and toolbars are drawn only for a frame that will be swapped, in
			// design mode, or when all UI elements are requested; toolbars also need to be visible
			// and active for this viewport.
			if (myParams.SwapBuffer || myParams.IsDesignMode || myParams.DrawAllUIElements)
			{
				if (antiAliasing)
					thumbnailSource.smoothUICompositing.SetMSTarget();

				//QuickButtons
				if (mQuickBtns.IsVisible())
					mQuickBtns.Draw(myParams);

				//ToolBars
				foreach (var toolBar in viewport.ToolBars)
				{
					if (toolBar.Visible && toolBar.IsActive(isCurrentViewport, myParams.IsDesignMode))
						toolBar.Draw(myParams);
				}

				if (antiAliasing)
					thumbnailSource.smoothUICompositing.ResetTarget();
			}

			thumbnailSource.SetState(blendStateType.Default);
		}

		/// <summary>
		/// Paints with GDI+ over the finished frame: an optional border and up to four corner
		/// images.
		/// </summary>
		private void DrawCornerBorder(System.Drawing.Graphics g)
		{
			int cornerRadius = Shadow.CornerRadius;


			// Draws the border on every side of the control.
			if (Shadow.Visible)
			{
				// `Graphics.DrawRectangle` covers width+1 by height+1 pixels, so width−1 and
				// height−1 keep the outline inside the control.
				using (var pen = new Pen(RenderContextUtility.ConvertColor(GetViewportBorder().Color)))
					g.DrawRectangle(pen, 0, 0, GetWidth() - 1, GetHeight() - 1);
			}

			// Draws Control rounded corners.
			if (cornerRadius > 0)
			{
				// Each corner image is placed cornerRadius pixels in from its edges; with width
				// 400 and radius 8, the top-right image starts at x = 392. Missing images are
				// skipped.
				if (mControlCornerGraphicsTopLeft != null)
					g.DrawImage(mControlCornerGraphicsTopLeft, 0, 0);
				if (mControlCornerGraphicsTopRight != null)
					g.DrawImage(mControlCornerGraphicsTopRight, GetWidth() - cornerRadius, 0);
				if (mControlCornerGraphicsBottomRight != null)
					g.DrawImage(mControlCornerGraphicsBottomRight, GetWidth() - cornerRadius, GetHeight() - cornerRadius);
				if (mControlCornerGraphicsBottomLeft != null)
					g.DrawImage(mControlCornerGraphicsBottomLeft, 0, GetHeight() - cornerRadius);
			}
		}



		/// <summary>
		/// Main scene drawing.
		/// </summary>
		/// <param name="myParams"></param>
		protected virtual void Draw3D(DrawSceneParams myParams)
		{
			// Clears every shader's `UpdatedInFrame` flag at the start of each pass.
			if (myParams.RenderContext.Shaders != null)
			{
				foreach (var k in myParams.RenderContext.Shaders)
					k.Value.UpdatedInFrame = false;
			}

			var viewport = (Viewport)myParams.Viewport;

			// Lights and camera matrices are set before shader parameters are built, because the
			// parameters take the camera from the params.
			SetupViewportLighting(viewport, myParams.PlanarReflections, myParams.ZoomRect, myParams.CameraEyePos, false);

			if (thumbnailSource.ShadersSupported)
			{
				// The reflection pass builds reflection shader parameters, enables them on
				// `thumbnailSource` and updates the per-frame constant buffer. The normal pass
				// prepares for render only in Rendered mode. An environment map is passed only
				// when environment mapping is on.
				if (myParams.PlanarReflections)
				{
					myParams.ShaderParams = CreateReflectionShaderParameters(myParams);
					myParams.ShaderParams.PrepareForRender(thumbnailSource, renderedSettings.EnvironmentMapping ? environmentMap : null);
					thumbnailSource.GetShaderAndEnable(myParams.ShaderParams);
					thumbnailSource.UpdateConstantBufferPerFrame(myParams.ShaderParams);
				}
				else
				{
					myParams.ShaderParams = CreateShaderParameters(myParams);

					if (viewport.DisplayMode == displayType.Rendered)
						myParams.ShaderParams.PrepareForRender(myParams.RenderContext, renderedSettings.EnvironmentMapping ? environmentMap : null);

					myParams.RenderContext.GetShaderAndEnable(myParams.ShaderParams);
				}

				thumbnailSource.UpdateShaders(myParams.ShaderParams);
			}

			viewport.SetNearPlaneAdjustment();

			// Static selection compositing is prepared only for transparent selection and never
			// during the reflection pass.
			if (HasTransparentSelection() && !myParams.PlanarReflections)
				EnsureStaticSelectionCompositing();

			var camera = viewport.Camera;

			if (platformDependent.isFsaaAvailable)
				thumbnailSource.EnableMultisample(platformDependent.AntiAliasing);


			camera.SetProjectionMatrixType(Camera.projectionMatrixType.Traditional);


			// The ground is drawn once per frame, either without progressive drawing or on its
			// first pass. With separate buffers it goes into the Init buffer, and the buffers are
			// restored afterwards.
			if (!myParams.isProgressiveDrawing || progDrawPassNumber == 0)
			{
				if (ShouldUseSeparateBuffers(myParams))
					thumbnailSource.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.Init);

				viewport.DrawGround(
					myParams.RenderContext,
					myParams.PlanarReflections,
					sceneExtents.Min,
					sceneExtents.Max,
					Entities.Count,
					GetHeight(),
					myParams.CameraEyePos);

				if (ShouldUseSeparateBuffers(myParams))
					thumbnailSource.ProgDrawCompositingBase.RestoreBuffers();
			}


			// Activate Clipping Planes.
			thumbnailSource.ProcessClippingPlanes(clippingPlanes, false);

			// Sets up modelview and normal matrices.
			viewport.Camera.SetupModelView(true, myParams.PlanarReflections, myParams.CameraEyePos, false);

			// Draws Shadow Grid.
			if (!myParams.PlanarReflections && !myParams.ZBufferOnly && GetDisplayModeSettings(viewport.DisplayMode).ShadowType == shadowType.Planar && myParams.Entities.Count > 0 && IsShadowPlaneVisible())
			{
				if (!myParams.isProgressiveDrawing || progDrawPassNumber == 0)
				{
					// Clipping planes are turned off while the shadow grid is drawn and then
					// restored from the saved status.
					var clippingInfo = devDept.Geometry.Utility.TurnOffClippingPlanes(clippingPlanes, myParams.RenderContext);

					if (ShouldUseSeparateBuffers(myParams))
						thumbnailSource.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.Init);

					mShadowGrid.Draw(
						myParams.RenderContext,
						mLightDirection,
						mVertexInShadow,
						GetReflectionPlane(),
						null,
						sceneExtents.Min,
						sceneExtents.Max);

					if (ShouldUseSeparateBuffers(myParams))
						thumbnailSource.ProgDrawCompositingBase.RestoreBuffers();

					devDept.Geometry.Utility.RestoreClippingPlanesStatus(clippingPlanes, myParams.RenderContext, clippingInfo);
				}

			}


			viewport.Camera.ApplySceneTransformation();

			// Visibility is computed here only for unsorted, non-progressive drawing. Otherwise
			// `DrawViewport` has already filled the batch through `GetVisibleEntitiesBatch`.
			if (!UsesSortedBatching(myParams) && !myParams.isProgressiveDrawing)
				ComputeEntitiesVisibility(CreateVisibilityParams(GetEntitiesToDraw(viewport), myParams.Entities), new FrustumParams(viewport.GetModelViewProjectionMatrix(myParams.PlanarReflections), this, myParams.Blocks), myParams.Simplify, myParams.isProgressiveDrawing);

			// Pairs with the final `PopModelView`, so the scene transformation and view frame
			// applied below do not outlive this pass.
			thumbnailSource.PushModelView();

			if (!myParams.PlanarReflections)
				viewport.ApplyViewFrame(myParams.ViewFrame);

			// Depth and stencil are cleared only on the first progressive pass, so later passes
			// keep depth from earlier ones.
			if (!myParams.isProgressiveDrawing || progDrawPassNumber == 0)
				thumbnailSource.ClearDepthStencil(myParams.ClearDepthBuffer, false, 0);

			// With shadows, `DrawScene3` does the entity drawing. Otherwise light attributes are
			// processed and entities drawn, and the in-scene manipulator preview is drawn with the
			// active viewport camera's modelview, pushed and popped around it.
			if (myParams.DoShadows)
			{
				DrawScene3(myParams);
			}
			else
			{
				thumbnailSource.ProcessLightAttributes(false, myParams.PlanarReflections);
				DrawSceneEntities(myParams, false);

				if (myParams.ShowObjectManipulatorPreviewInScene)
				{
					myParams.RenderContext.PushModelView();
					myParams.RenderContext.SetModelView(ActiveViewport().Camera);
					objectManipulator.DrawPreviewInScene(myParams);
					myParams.RenderContext.PopModelView();
				}
			}

			thumbnailSource.CloseTexture(true);

			// Accurate transparency adds a back-face pass for Rendered, Shaded and HiddenLines. It
			// is skipped while drawing for depth, and rasterizer and shader states are pushed and
			// popped around it.
			if (AccurateTransparency && (viewport.DisplayMode == displayType.Rendered || viewport.DisplayMode == displayType.Shaded ||
				 viewport.DisplayMode == displayType.HiddenLines))
			{
				if (!thumbnailSource.IsDrawingForDepth)
				{
					// Draw only transparent entities.
					var displayModeSettings = GetDisplayModeSettings(viewport.DisplayMode);
					thumbnailSource.PushRasterizerState();
					SetRasterizerState(displayModeSettings, false);

					// HiddenLines mode draws this pass unlit.
					if (viewport.DisplayMode == displayType.HiddenLines)
						thumbnailSource.SetLighting(false);

					thumbnailSource.PushShader();
					DrawEntitiesBackFaces(myParams, Selection.Color);
					thumbnailSource.PopShader();
					thumbnailSource.PopRasterizerState();
				}
			}

			if (!myParams.PlanarReflections)
			{
				DrawScene4(myParams);
			}

			// The grid is drawn once: without progressive drawing, or on its last batch.
			if (!myParams.isProgressiveDrawing || myParams.isLastBatch)
				viewport.DrawGrid(Grid.planeType.XY, myParams.PlanarReflections, GetHeight());

			// The static selection map is drawn only when its compositing is usable, on the final
			// batch, and not during the reflection pass.
			if (CanUseStaticSelectionCompositing(viewport))
			{
				if (!myParams.isProgressiveDrawing || myParams.isLastBatch)
				{
					if (!myParams.PlanarReflections)
					{
						Map(viewport);
					}
				}
			}

			// Deactivate Clipping Planes.
			if (!myParams.PlanarReflections)
				thumbnailSource.DisableClipPlanes();

			#region Draws the bounding box

			// Translates to the scene's min corner and draws the box from the origin with size max
			// − min. For example, min (1,2,3) and max (4,6,8) give size (3,4,5).
			if (!myParams.PlanarReflections && boundingBoxSettings.Visible)
			{
				thumbnailSource.PushModelView();
				var min = sceneExtents.Min;
				var max = sceneExtents.Max;

				thumbnailSource.SetMatrices(viewport.Camera.ProjectionMatrix, viewport.Camera.ModelViewMatrix);
				thumbnailSource.TranslateMatrixModelView(min.X, min.Y, min.Z);


				boundingBoxSettings.Draw(
					viewport,
					myParams.RenderContext,
					myParams.DrawScale,
					Point3D.Origin,
					new Point3D(max.X - min.X, max.Y - min.Y, max.Z - min.Z));

				thumbnailSource.PopModelView();
			}

			#endregion

			// Restores modelview matrix.
			thumbnailSource.PopModelView();

			// Multisampling and lighting are switched off so the overlay drawing that follows
			// starts from that state.
			if (platformDependent.IsAntiAliasingEnabled())
				thumbnailSource.EnableMultisample(false);

			thumbnailSource.SetLighting(false);
		}

		private void DrawSilhouette(DrawSceneParams myParams)
		{
			// Does nothing when no silhouette compositing object exists.
			thumbnailSource.silhoCompositing?.DrawOnTopOfCurrentTarget(((Viewport)myParams.Viewport).GetBackgroundColor(), clippingPlanes);
		}

		private bool HasShadowYieldingLight()
		{
			// Returns true as soon as any light is both active and shadow-yielding; an empty array
			// gives false.
			for (int i = 0; i < lightSettings.Length; i++)
			{
				if (lightSettings[i].Active && lightSettings[i].YieldShadow)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns a new sorted list and leaves the input list unchanged. The comparer is chosen by
		/// display mode: Shaded uses the ortho comparer, and every other mode uses the perspective
		/// comparer.
		/// </summary>
		protected IList<Entity> SortEntitiesForTransparency(Viewport viewport, IList<Entity> ents)
		{
			EntityComparerBase comparer;

			if (viewport.DisplayMode == displayType.Shaded)
				comparer = new TransparencyComparerOrtho(viewport.Camera.Location, Layers, materials);
			else
				comparer = new TransparencyComparerPerspective(viewport.Camera.Location, Layers, materials);

			var sorted = new List<Entity>(ents);
			sorted.Sort(comparer);

			return sorted;
		}

		/// <summary>
		/// The order matters. Matrices are cleared and stationary lights are placed before the
		/// camera projection and modelview are set up, except during reflections. The remaining
		/// lights are placed afterwards, and then the modelview is set. Normals are normalized only
		/// when a block reference is current.
		/// </summary>
		private void SetupViewportLighting(Viewport viewport, bool planarReflections, RectangleF zoomRect, CameraEyePosType cameraEyePos, bool applySceneTransformation)
		{
			thumbnailSource.SetMatrices((double[])null, (double[])null);

			if (!planarReflections)
				UpdateActiveLights(true, false);

			viewport.Camera.SetupModelViewProjection(zoomRect, true, false, planarReflections, cameraEyePos, false);

			UpdateActiveLights(false, planarReflections);

			viewport.Camera.SetupModelView(true, planarReflections, cameraEyePos, applySceneTransformation);

			thumbnailSource.SetSceneAmbient(devDept.Geometry.Utility.ColorToFloatArray(ambientLight));
			thumbnailSource.ProcessMaterial();

			if (CurrentBlockReference != null)
			{
				thumbnailSource.NormalizeNormals(true);
				return;
			}

			thumbnailSource.NormalizeNormals(false);
		}

		/// <summary>
		/// Compares the scene height along the light's up axis with the largest box size. For
		/// example, a height of 0.05 with a box size of 100 gives 0.0005, so the plane counts as
		/// not visible. Other orientations leave height 0, which gives false.
		/// </summary>
		internal bool IsShadowPlaneVisible()
		{
			double height = 0;

			orientationType orientation = mLightDirection;

			if (orientation == orientationType.UpAxisY)
				height = sceneExtents.Max.Y - sceneExtents.Min.Y;
			else if (orientation == orientationType.UpAxisZ)
				height = sceneExtents.Max.Z - sceneExtents.Min.Z;

			return height / Entities.BoxSize.Max > 0.001;
		}

		private bool TryGetLightDirection(LightSettings light, bool stationaryPass, bool planarReflections, out float[] position, out float[] direction)
		{
			// Stationary lights are placed in the stationary pass of a normal frame, or in the
			// second pass when reflecting, since that pass is skipped then. Non-stationary lights
			// are placed only in the second pass. During reflections, the unreflected camera's
			// modelview is used.
			if (light.Stationary && (stationaryPass && !planarReflections || !stationaryPass && planarReflections) || !light.Stationary && !stationaryPass)
			{
				light.GetLightDirection(planarReflections ? mOriginalCamera.ModelViewMatrix : null, out position, out direction);
				return true;
			}

			position = direction = null;
			return false;
		}

		internal void UpdateActiveLights(bool stationaryPass, bool planarReflections)
		{
			LightSettings[] lights = thumbnailSource.ActiveLights;

			// The array index is passed as the light slot, so slot numbers follow `ActiveLights`
			// order.
			for (int i = 0; i < lights.Length; i++)
			{
				LightSettings light = lights[i];

				if (light.Active && TryGetLightDirection(light, stationaryPass, planarReflections, out var position, out var direction))
					thumbnailSource.SetLightPosition(i, light.Type, position, direction);
			}
		}

		/// <inheritdoc/>
		protected virtual void DrawShadow(float drawScale)
		{
		}


		#endregion

		#region Public Methods

		/// <summary>
		/// Redraws the back buffer outside the normal paint path. It returns early for a zero-sized
		/// control, suspended rendering, a progressive pass in progress, navigation, or no render
		/// context.
		/// </summary>
		internal protected void PaintBackBuffer()
		{
			if (GetWidth() < 1 || GetHeight() < 1)
				return;

			if (IsRenderingSuspended() || progDrawPassNumber > 0 || IsBusyNavigating())
				return;

			if (thumbnailSource == null)
				return;

			thumbnailSource.MakeCurrent();

			if (allViewports)
			{
				// `BeginFrame` can change the active viewport index, so it is saved and restored
				// around the call.
				var oldActiveViewport = ActiveViewportIndex;
				BeginFrame();
				ActiveViewportIndex = oldActiveViewport;

				if (viewports.Count > 0)
					ActiveViewport().SetBack(0, 1);
			}
			else if (singleViewportIndex >= 0)
			{
				BeginViewportFrame(singleViewportIndex);
			}

			thumbnailSource.BeginDraw();

			RepaintBackBuffer(false);

			// Draws at scale 1 into the swap-bound buffer, using all blocks and the active
			// viewport.
			DrawSceneParams myParams = new DrawSceneParams()
			{
				DrawScale = 1,
				Viewport = ActiveViewport(),
				SwapBuffer = true,
				IsDesignMode = false,
				RenderContext = thumbnailSource,
				Blocks = GetAllBlocks()
			};

			DrawScene2(myParams);
		}

		/// <summary>
		/// Swaps the screen and back buffers.
		/// </summary>
		internal protected void SwapBuffers()
		{
			// Uses the same guards as `PaintBackBuffer`, so a swap never shows a partially drawn
			// progressive frame.
			if (IsRenderingSuspended() || progDrawPassNumber > 0 || IsBusyNavigating())
				return;

			if (thumbnailSource == null)
				return;

			thumbnailSource.SwapBuffers();
		}


		internal protected virtual void DrawViewport(DrawSceneParams myParams)
		{
			thumbnailSource.SetLineSize(1, false);

			Viewport viewport = (Viewport)myParams.Viewport;

			viewport.Camera.UpdateConvergenceDistance();

			myParams.DoShadows = false;

			if (!myParams.ZBufferOnly)
			{
				// Shadows need shadows enabled, Rendered mode and at least one active
				// shadow-yielding light; z-buffer-only drawing never uses them.
				myParams.DoShadows = GetShadows() && viewport.displayMode == displayType.Rendered && HasShadowYieldingLight();
			}

			viewport.SetNearPlaneAdjustment(0.001f, 1);

			// Activates context control for this viewport camera.
			Size viewportSize = viewport.Size;

			// A viewport with no area is skipped, after the shadow flag and near plane have
			// already been set.
			if (viewportSize.Width < 1 || viewportSize.Height < 1)
				return;

			myParams.ShaderParams = null;

			if (viewport.Camera.ProjectionMode == projectionType.Orthographic)
				viewport.Camera.AdjustNearAndFarPlanes();

			// For sorted batching or progressive drawing, the projection is built first, because
			// the batch is filtered against the frustum from that matrix.
			if (UsesSortedBatching(myParams) || myParams.isProgressiveDrawing)
			{
				viewport.Camera.SetupModelViewProjection(myParams.ZoomRect, true, false, myParams.PlanarReflections, myParams.CameraEyePos, false);

				// refill visible entities list if main scene
				myParams.Entities = GetVisibleEntitiesBatch(CreateVisibilityParams(GetEntitiesToDraw(viewport), myParams.Entities), new FrustumParams(viewport.GetModelViewProjectionMatrix(myParams.PlanarReflections), true, this), myParams);
			}

			if (!myParams.ZBufferOnly)
			{
				// Render shadow maps.
				if (myParams.DoShadows)
				{
					if (thumbnailSource.ShadersSupported)
					{
						myParams.ShaderParams = CreateShaderParameters(myParams);
					}

					if (viewport.DisplayMode == displayType.Rendered && renderedSettings.ShadowMode == shadowType.Realistic)
					{
						// Only once or if new frame

						if (!myParams.isProgressiveDrawing || progDrawPassNumber == 0)
						{
							// Shadow maps are rendered once per frame. Afterwards every entity in
							// the batch is marked visible and in the frustum again.
							RenderShadowMaps(myParams);

							if (UsesSortedBatching(myParams) || myParams.isProgressiveDrawing)
							{
								for (int i = 0; i < myParams.Entities.Count; ++i)
									myParams.Entities[i].visibleAndInFrustum = true;
							}
						}
					}
				}
			}



			if (!myParams.isProgressiveDrawing || progDrawPassNumber == 0)
			{
				// On the first pass with separate buffers, every buffer is cleared to transparent
				// black. After the background and depth clear, the back buffer is copied into the
				// Init buffer and the other buffers are cleared.
				if (progDrawPassNumber == 0 && ShouldUseSeparateBuffers(myParams))
					thumbnailSource.ProgDrawCompositingBase.ClearAllBuffers(System.Drawing.Color.FromArgb(0, 0, 0, 0), true, true);
				

				if (!myParams.ZBufferOnly)
				{
					DrawViewportBackground(myParams);

					if (CanUseStaticSelectionCompositing(viewport))
					{
						thumbnailSource.staticSelectionCompositing.Clear(viewport.GetBackgroundColor(), clippingPlanes);
					}
				}
				thumbnailSource.ClearDepthStencil(true, false, 0);

				if (progDrawPassNumber == 0 && ShouldUseSeparateBuffers(myParams))
				{
					thumbnailSource.ProgDrawCompositingBase.CopyBackBufferTo(ProgDrawCompositingBase.progDrawFrameBuffer.Init, true, false);
					thumbnailSource.ProgDrawCompositingBase.ClearAllBuffers(System.Drawing.Color.Empty, false, true);
				}
			}



			// Draws the in-scene manipulator preview before the main scene and snapshots the
			// projection so it can be restored afterwards.
			PrepareManipulatorPreview(
				myParams,
				viewport,
				out double cameraClippingPlanesNear,
				out double cameraClippingPlanesFar,
				out double[] previousProjMatForManipulatorSnapshot);

			// main scene rendering
			InvokeDrawPasses(Draw3D, myParams);

			if (myParams.ShowObjectManipulatorPreviewInScene)
				RestoreProjectionState(myParams, viewport, cameraClippingPlanesNear, cameraClippingPlanesFar, previousProjMatForManipulatorSnapshot);

			// Marks the camera's depth data as current and drops any projection matrices pushed
			// during the passes.
			viewport.Camera.ZBufferData.Dirty = false;
			viewport.Camera.ResetProjectionMatrixStack();
		}

		/// <summary>
		/// Called only when the preview flag is set, the same condition under which
		/// `PrepareManipulatorPreview` filled the 16-element snapshot.
		/// </summary>
		private void RestoreProjectionState(
			DrawSceneParams myParams,
			Viewport viewport,
			double cameraClippingPlanesNear,
			double cameraClippingPlanesFar,
			double[] previousProjMatForManipulatorSnapshot)
		{
			viewport.Camera.Near = cameraClippingPlanesNear;
			viewport.Camera.Far = cameraClippingPlanesFar;
			Array.Copy(previousProjMatForManipulatorSnapshot, viewport.Camera.ProjectionMatrix, 16);
		}

		private void PrepareManipulatorPreview(DrawSceneParams myParams, Viewport viewport, out double cameraClippingPlanesNear, out double cameraClippingPlanesFar, out double[] previousProjMatForManipulatorSnapshot)
		{
			cameraClippingPlanesNear = 0;
			cameraClippingPlanesFar = 0;
			previousProjMatForManipulatorSnapshot = null;


			// The preview is drawn in the scene only for the current viewport, when a manipulator
			// exists, is visible and is not set to draw on top. Otherwise the outputs stay 0, 0
			// and null.
			myParams.ShowObjectManipulatorPreviewInScene = objectManipulator != null && !objectManipulator.ShowPreviewOnTop && objectManipulator.Visible && myParams.IsCurrentViewport();

			if (myParams.ShowObjectManipulatorPreviewInScene)
			{
				// Saves Projection Data.
				cameraClippingPlanesNear = viewport.Camera.Near;
				cameraClippingPlanesFar = viewport.Camera.Far;
				previousProjMatForManipulatorSnapshot = new double[16];
				Array.Copy(viewport.Camera.ProjectionMatrix, previousProjMatForManipulatorSnapshot, 16);

				objectManipulator.PrepareForDrawingInScene(viewport, myParams.ZoomRect, myParams.CameraEyePos);

				InvokeDrawPasses(objectManipulator.DrawPreviewInScene, myParams);
			}
		}

		/// <summary>
		/// Paints the background and then, in Rendered mode, the planar reflection of the scene
		/// under the floor.
		/// </summary>
		protected virtual void DrawViewportBackground(DrawSceneParams data)
		{
			Viewport viewport = (Viewport)data.Viewport;

			// Background Setup.
			viewport.DrawBackground(
				data.RenderContext,
				GetHeight(),
				data.ZoomRect,
				false,
				0,
				GetViewportFrustumColor(),
				false);

			// Reflections
			if (viewport.DisplayMode == displayType.Rendered)
			{
				// Reflections need planar reflections on, an intensity above 0, an opaque
				// background and support in the render context.
				if (renderedSettings.PlanarReflections && renderedSettings.PlanarReflectionsIntensity > 0 && !data.TransparentBackground()
					 && thumbnailSource.ReflectionsSupported)
				{
					thumbnailSource.PushMatrices();

					if (!data.isProgressiveDrawing || progDrawPassNumber == 0)
					{
						if (ShouldUseSeparateBuffers(data))
							thumbnailSource.ProgDrawCompositingBase.CopyBackBufferTo(ProgDrawCompositingBase.progDrawFrameBuffer.Init, true, false);
					}

					thumbnailSource.ClearDepthStencil(true, false, 0);

					InvokeDrawPasses(delegate (DrawSceneParams a)
					{
						var camera = a.Viewport.Camera;
						var v = (Viewport)a.Viewport;

						// Reflection Plane
						a.PlanarReflectionsPlane = GetReflectionPlane();

						if (camera.ProjectionMode == projectionType.Perspective)
						{
							// if the camera is below the floor, reflections are not drawn
							if (a.PlanarReflectionsPlane.DistanceTo(camera.Location) < 0)
								return;
						}
						else if (Vector3D.Dot(a.PlanarReflectionsPlane.AxisZ, camera.ViewNormal) < 0)
						{
							return;
						}

						// Performs reflection.
						camera.UpdateMatrices();
						// The unreflected camera is cloned first, because `TryGetLightDirection`
						// uses its modelview for stationary lights during the reflected pass.
						mOriginalCamera = (Camera)camera.Clone();
						camera.Reflect(a.PlanarReflectionsPlane);

						// Mirroring reverses triangle winding, so clockwise front faces are used
						// while the reflected scene is drawn.
						thumbnailSource.FrontFaceCW = true;

						a.ShaderParams = null; // forcing creation of new shaders for planar reflections

						bool didPushShader = false;
						if (thumbnailSource.ShadersSupported)
						{
							// Planar-reflection shaders are created on first use; the standard
							// shaders are set again and the shader popped after the reflected
							// pass.
							if (v.GetPlanarReflectionsShaders() == null)
							{
								v.CreatePlanarReflectionsShaders();
							}
							thumbnailSource.CheckShadersAndLights(v.GetPlanarReflectionsShaders(), renderedSettings.RealisticShadowQuality, ActiveViewport().Background);
							didPushShader = true;
							thumbnailSource.PushShader();
							thumbnailSource.SetShaders(v.GetPlanarReflectionsShaders(), true);
						}

						// Draws reflected scene.
						a.PlanarReflections = true;
						Draw3D(a);
						a.PlanarReflections = false;

						if (thumbnailSource.ShadersSupported)
						{
							thumbnailSource.SetShaders(StandardShaders, false, a.ShaderParams);
							thumbnailSource.PopShader();
						}

						thumbnailSource.FrontFaceCW = false;

						// Restores Camera next to reflection.
						camera.Reflect(a.PlanarReflectionsPlane);
						camera.UpdateMatrices();

						thumbnailSource.ClearDepthStencil(true, false, 0);

						// Draws semi-transparent floor over the reflections if shader technique has not been chosen
						if (!didPushShader)
						{
							thumbnailSource.SetState(blendStateType.BlendOverAlpha);

							var clippingInfo = devDept.Geometry.Utility.TurnOffClippingPlanes(clippingPlanes, thumbnailSource);

							v.DrawBackground(thumbnailSource, GetHeight(), a.ZoomRect, true, renderedSettings.PlanarReflectionsIntensity, GetViewportFrustumColor(), false);

							devDept.Geometry.Utility.RestoreClippingPlanesStatus(clippingPlanes, thumbnailSource, clippingInfo);

							thumbnailSource.SetState(blendStateType.Default);
						}

					}, data);
					thumbnailSource.PopMatrices();
				}
			}
		}


		/// <summary>
		/// Sets the CameraEyePos member and calls the drawing method with the Camera looking through
		///	the left and then the right eye if in Anaglyph 3D mode.
		/// </summary>
		/// <param name="drawMethod">Drawing method to call.</param>
		/// <param name="myParams">Drawing parameters.</param>
		internal void InvokeDrawPasses(DrawPassCallback drawMethod, DrawSceneParams myParams)
		{
			// Stereo is used only for perspective cameras. The left eye writes red and alpha, the
			// right eye clears depth and writes green, blue and alpha, and `FinalizeAnaglyph` ends
			// the two passes.
			if (myParams.Viewport.Camera.Anaglyph3D && myParams.Viewport.Camera.ProjectionMode == projectionType.Perspective)
			{
				// Anaglyph 3D
				BeginAnaglyphLeftPass();

				myParams.CameraEyePos = CameraEyePosType.CEP_L;
				drawMethod(myParams);

				BeginAnaglyphRightPass();

				myParams.CameraEyePos = CameraEyePosType.CEP_R;
				drawMethod(myParams);

				FinalizeAnaglyph(myParams.Viewport.Camera);
			}
			else
			{
				// Normal
				myParams.CameraEyePos = CameraEyePosType.Mono;
				drawMethod(myParams);
			}

			// Runs after either path, so each caller starts from a clean projection stack.
			myParams.Viewport.Camera.ResetProjectionMatrixStack();
		}

		/// <summary>
		/// Creates ShaderParameters object with parameters needed by shaders.
		/// </summary>
		internal ShaderParameters CreateShaderParameters(DrawSceneParams drawParameters)
		{
			// Environment mapping is passed only in Rendered mode. The current block
			// transformation is used, or identity when there is none, and `DoShadows` is copied
			// from the params.
			return new ShaderParameters(
				thumbnailSource,
				drawParameters.ViewFrame,
				drawParameters.Viewport.Camera,
				renderedSettings.ShadowMode,
				renderedSettings.RealisticShadowQuality,
				drawParameters.Viewport.Background,
				backfaceSettings,
				drawParameters.Viewport.DisplayMode == displayType.Rendered ? renderedSettings.EnvironmentMapping : false,
				drawParameters.DrawScale,
				drawParameters.ZoomRect,
				CurrentTransformation ?? new Identity())
			{ DoShadows = drawParameters.DoShadows };
		}


		/// <summary>
		/// First anaglyph pass: restricts writes to the red and alpha channels.
		/// </summary>
		private void BeginAnaglyphLeftPass()
		{
			// Draws into Red and Alpha channels.
			thumbnailSource.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Alpha);
		}

		/// <summary>
		/// Depth is cleared so the second eye's geometry is not hidden by the first eye's depth
		/// values.
		/// </summary>
		private void BeginAnaglyphRightPass()
		{
			// Erases depth buffer.
			thumbnailSource.ClearDepthStencil(true, false, 0);

			// Draws into Green, Blue and Alpha channels.
			thumbnailSource.SetColorMask(colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
		}

		#endregion
	}
}
