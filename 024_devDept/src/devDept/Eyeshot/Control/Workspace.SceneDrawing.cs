/*
 * Drives the 3D scene pass for each frame. It picks a drawing routine from the viewport's
 * effective display mode, draws clipping-plane caps, edges and silhouettes, and can split large
 * scenes into timed batches for progressive drawing. The progressive path keeps state between
 * calls: VisibleEntities and HiddenEntities hold the flattened and the sorted entity lists,
 * progressiveStartIndex marks where the next batch resumes, and progressiveBatchSize,
 * DroppedFrameCount and FrameTimes tune the batch size against the CameraAnimationTime budget.
 * Opaque passes can render into off-screen buffers through DrawWithFrozenBuffers, and
 * BlendProgressiveBuffers later merges those buffers by depth. Once a progressive transparency
 * pass starts, transparencyPassStarted blocks the separate buffers until ResetProgressiveCounters
 * clears it.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Graphics;
using devDept.Eyeshot.Translators;
using System.Collections;
using System.Linq;
using System.Drawing.Drawing2D;
using static devDept.Eyeshot.Environment;
using Point = System.Drawing.Point;
using ComputeEntitiesVisibilityParams = devDept.Eyeshot.Environment.ComputeEntitiesVisibilityParams<devDept.Eyeshot.Entities.Entity>;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace
    {
		#region Methods

		#region Public

		/// <summary>Gets or sets whether transparent entities are drawn with the accurate method.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AccurateTransparency
		{
			// Both accessors read and write IsManipulating, so the AccurateTransparency check in
			// UseFastTransparency sees whatever IsManipulating holds.
			get { return IsManipulating; }
			set { IsManipulating = value; }
		}
		#endregion
		
		#region Private, Protected, Internal

		/// <summary>
		/// Builds the shader parameters for the planar-reflection pass. Besides the camera, shadow,
		/// background and environment settings, it passes d (the distance from the reflection plane
		/// to the maximum corner of the scene bounding box), the draw scale divided by the viewport
		/// scale ratio, and the current transformation or an identity when none is set.
		/// </summary>
		private ShaderParameters BuildReflectionParams(DrawSceneParams drawSceneParams)
        {
            // solid bounding box transformed
            Point3D boxMin = boundingBoxSettings.Min;
            Point3D boxMax = boundingBoxSettings.Max;
            // The corners go through GetBoundingBoxTransformed with a null transformation and are
            // overwritten in place, so the distance below uses the returned maximum corner.
            Utility.GetBoundingBoxTransformed(null, boxMin, boxMax, out boxMin, out boxMax);
            float d = (float)drawSceneParams.PlanarReflectionsPlane.DistanceTo(boxMax);
            Viewport vp = (Viewport)drawSceneParams.Viewport;
            return new ReflectionShaderParameters(renderContext, drawSceneParams.ViewFrame, vp.Camera, RenderedDisplaySettings.ShadowMode, RenderedDisplaySettings.RealisticShadowQuality,
                                                       vp.Background, BackfaceSettings, RenderedDisplaySettings.EnvironmentMapping, drawSceneParams.DrawScale / drawSceneParams.ViewportScaleRatio,
                                                       drawSceneParams.ZoomRect, GetActiveBackColor(), RenderedDisplaySettings.PlanarReflectionsIntensity, drawSceneParams.PlanarReflectionsPlane,
                                                       d, CurrentTransformation ?? new Identity());
        }

        /// <summary>
        /// Returns, in degrees, the screen direction of a one-pixel vertical step after it is
        /// mirrored by the plane. Two screen points one pixel apart at the viewport centre are
        /// lifted onto the near plane, the direction between them is reflected, and a point along
        /// it is projected back to the screen. For the unit screen vector (x, y) from the centre:
        /// (0, 1) gives 180 - 0 - 180 = 0, (0, -1) gives 180, (0.707, 0.707) gives 180 - 45 - 180 =
        /// -45, and y of 0 gives 0.
        /// </summary>
        private double ComputeReflectionAngle(Viewport vp, Camera cam, Plane plane)
        {
            Plane nearPlane = cam.NearPlane;

            int centerX = GetWidth() / 2;
            int centerY = GetHeight() / 2;
            int[] viewFrame = vp.GetViewFrame();

            // Calculate reflection d2
            cam.ScreenToPlaneInternal(new Point(centerX, centerY + 1), nearPlane.Equation, GetHeight(), viewFrame, out Point3D camPoint2);
            cam.ScreenToPlaneInternal(new Point(centerX, centerY), nearPlane.Equation, GetHeight(), viewFrame, out Point3D camPoint1);

            // This is the direction from the point at centerY + 1 to the centre point. It is
            // normalized so that the offset added to camPoint1 below is exactly one world unit
            // long.
            Vector3D d1 = Vector3D.Subtract(camPoint1, camPoint2);
            d1.Normalize();
            Vector3D d2 = plane.Reflect(d1);

            // Stepping one unit from the centre point along the mirrored direction gives a point
            // whose screen position shows where the reflected direction points.
            Point3D imgPoint = camPoint1 + d2;
            Point2D worldPoint = cam.WorldToScreen(imgPoint.X, imgPoint.Y, imgPoint.Z, viewFrame);

            // worldPoint and imgPoint and are in Standard mode coordinates while centerX and centerY are in OpenGL mode (lower left as origin)
            Point br = vp.Port2CtrlRect(new Point((int)worldPoint.X, (int)worldPoint.Y));

            // Calculate angle
            Vector3D newOrientation = new Vector3D(br.X - centerX, br.Y - centerY, 0);
            newOrientation.Normalize();
            double imgXValue = newOrientation.X;
            double imgYValue = newOrientation.Y;
            double imgAngle = 0.0;
            // A zero y component would divide by zero in Atan(x / y), so purely horizontal
            // directions keep the default angle of 0.
            if (imgYValue != 0)
            {
                imgAngle = 180 - (Utility.RadToDeg(Math.Atan(imgXValue / imgYValue)));
                // Atan only spans -90 to 90 degrees. Subtracting 180 for positive y moves those
                // directions to the other half of the circle, so the up and down screen vectors
                // end up 180 degrees apart.
                if (imgYValue > 0)
                    imgAngle -= 180;
            }
            return imgAngle;
        }

      /// <summary>
      /// Compositing needs a positive GetIntegerValue() and never applies to a Drawing workspace.
      /// UpdateFrameBudget derives the frame budget from the same value.
      /// </summary>
      private bool ShouldCompositeFrame()
		{
			return GetIntegerValue() > 0 && this is not Drawing;
		}

		/// <summary>
		/// Fast transparency needs all of these: compositing on, exactly one viewport, a render
		/// context, no running animation, a display mode other than hidden lines, anti-aliasing
		/// unavailable or off, AccurateTransparency off and shader support. When all of them hold,
		/// the result follows IsFpsVisible; otherwise it is false.
		/// </summary>
		internal bool UseFastTransparency()
		{
			if (ShouldCompositeFrame() && Viewports.Count == 1 && renderContext != null && !IsAnimating() && GetActiveViewport().EffectiveDisplayMode != displayType.HiddenLines)
			{
				if (!IsAntiAliasingAvailable || !AntiAliasing)
				{ 
					if (!AccurateTransparency && renderContext.ShadersSupported)
						return IsFpsVisible;
				}
			}

			return false;
		}

		/// <summary>
		/// Refreshes the sorted list each frame, and does nothing when compositing is off or an
		/// animation runs. The flattened tree is rebuilt only when it is missing or entities are
		/// dirty, but HiddenEntities is refiltered and resorted on every call, passing 1 to
		/// RemoveSmallEntities where InitializeSortedEntities passes 0.
		/// </summary>
		private void UpdateSortedEntities()
		{
			if (!ShouldCompositeFrame())
				return;

			if (IsAnimating())
				return;

			if (VisibleEntities == null || HasDirtyEntities())
				VisibleEntities = FlattenTree();

			HiddenEntities = RemoveSmallEntities(VisibleEntities, 1);
			SortByScreenSize(ref HiddenEntities);
		}

		/// <summary>
		/// Unlike UpdateSortedEntities, this rebuilds both lists only when VisibleEntities is
		/// missing or dirty. It ignores compositing and animation, so a clean cached list is reused
		/// as it is.
		/// </summary>
		private void InitializeSortedEntities()
		{		
			if (VisibleEntities == null || HasDirtyEntities())
			{
				VisibleEntities = FlattenTree();
					
				HiddenEntities = RemoveSmallEntities(VisibleEntities, 0);
                SortByScreenSize(ref HiddenEntities);
			}
		}

		/// <summary>
		/// Replaces the list with a new sorted copy, which is why the parameter is passed by ref.
		/// OrderByDescending is a stable sort, so entities with equal keys keep their previous
		/// relative order.
		/// </summary>
		private protected virtual void SortByScreenSize(ref List<Entity> entList)
		{
			// With fast transparency, the entity farthest from the active viewport's camera comes
			// first, and IsFpsReady is cleared.
			if (UseFastTransparency())
			{
				IsFpsReady = false;
				Viewport vp = GetActiveViewport();
				entList = entList.OrderByDescending(p => p.DistanceFromCamera(vp)).ToList();
			}
			else
				// Drawing Entities big to small
				entList = entList.OrderByDescending(p => p.screenSize).ToList();
		}	

		/// <summary>
		/// Sets the frame budget in milliseconds: a value of 25 gives 1000 / 25 = 40 ms. A value of
		/// 0 gives double.MaxValue, so no measured frame can exceed the budget.
		/// </summary>
		private void UpdateFrameBudget()
		{
			CameraAnimationTime = GetIntegerValue() == 0 ? double.MaxValue : 1000d / GetIntegerValue();
		}

		/// <summary>
		/// Each Ensure method creates its compositing object on the render context the first time
		/// it is needed and leaves an existing one untouched.
		/// </summary>
		private void EnsureProgDrawCompositing()
		{
			if (renderContext.ProgDrawCompositingBase == null)
				renderContext.InitProgDrawCompositing();
		}

        private void EnsureDynamicSelectionCompositing()
        {
            if (renderContext.dynamicSelectionCompositing == null)
                renderContext.InitDynamicSelectionCompositing();
        }

        private void EnsureStaticSelectionCompositing()
        {
            if (renderContext.staticSelectionCompositing == null)
                renderContext.InitStaticSelectionCompositing();
        }

        /// <summary>
        /// The HBAO choice is read only when the ambient occlusion compositing is first created;
        /// changing ScreenSpaceMethod later does not rebuild it here.
        /// </summary>
        private void EnsureAoCompositing()
        {
            if (renderContext.aoCompositing == null)
                renderContext.InitAoCompositing(AmbientOcclusionOptions.ScreenSpaceMethod == AmbientOcclusionSettings.ScreenSpaceMethodType.HBAO);
        }

        private void EnsureSilhoCompositing()
        {
            if (renderContext.silhoCompositing == null)
                renderContext.InitSilhoCompositing();
        }

        private void EnsureSmoothUICompositing()
        {
            if (renderContext.smoothUICompositing == null)
                renderContext.InitSmoothUICompositing();
        }

		/// <summary>
		/// Setting progressiveBatchSize to -1 makes GetVisibleEntitiesBatch reseed it with at most
		/// 20000 entities. DroppedFrameCount of 0 makes UpdateProgressiveBatchSize recompute the
		/// size from the next measured frame time, and clearing FrameTimes drops the old averaging
		/// window.
		/// </summary>
		private void ResetProgressiveState()
		{
			progressiveBatchSize = -1;
			DroppedFrameCount = 0;
			FrameTimes.Clear();
		}

		/// <summary>
		/// Restarts a progressive pass: the next batch scans from the first entity, and clearing
		/// transparencyPassStarted lets CanUseSeparateBuffers return true again.
		/// </summary>
		private void ResetProgressiveCounters()
		{
			FpsCounter = 0;
			progressiveStartIndex = 0;
			transparencyPassStarted = false;
		}

		/// <summary>
		/// Adapts the batch size to the time FrameTimer measured for the last frame, and only when
		/// sorted batches are possible. The first measured frame scales the size directly: 10000
		/// entities in 80 ms with a 40 ms budget give ceil(10000 / 80 * 40) = 5000. Later frames
		/// change the size only when the batch was full or over budget, using the average of up to
		/// five recent times.
		/// </summary>
		private void UpdateProgressiveBatchSize(DrawSceneParams drawSceneParams)
		{
			TimeSpan st = FrameTimer.Elapsed;
			double ms = st.TotalMilliseconds;
			if (CanUseSortedBatches(drawSceneParams))
			{
				int entitiesCount = drawSceneParams.Entities.Count;
				if (DroppedFrameCount == 0)
				{
					progressiveBatchSize = (int)Math.Ceiling(entitiesCount / ms * CameraAnimationTime);				
				}
				else if (entitiesCount == progressiveBatchSize || ms > CameraAnimationTime)
				{
					// Keeps a sliding window of at most five frame times: the oldest is dropped
					// before the new one is added.
					if (FrameTimes.Count >= 5)
						FrameTimes.Dequeue();

					FrameTimes.Enqueue(ms);

					double avg = FrameTimes.Average();

					// While DroppedFrameCount is at most 5 the size always adjusts. After that it
					// adjusts only when the average is more than 10 percent away from the budget,
					// so a batch close to the target stays unchanged.
					if (DroppedFrameCount <= 5 || Math.Abs(avg - CameraAnimationTime) > CameraAnimationTime * 0.1)
					{
						// Each step is at most 10 percent of the batch, scaled by the relative
						// error. A batch of 5000 with a 30 ms average against a 40 ms budget grows
						// by ceil(5000 * 0.1 * 0.25) = 125 to 5125. A 50 ms average shrinks it by
						// ceil(5000 * 0.1 * 0.2) = 100 to 4900.
						if (avg < CameraAnimationTime)
						{
							// Too fast, increase entities for next batch
							progressiveBatchSize += (int)Math.Ceiling(progressiveBatchSize * 0.1f * ((CameraAnimationTime - avg) / CameraAnimationTime));
						}
						else
						{
							// Too slow, reduce entities for next batch
							progressiveBatchSize -= (int)Math.Ceiling(progressiveBatchSize * 0.1f * (1.0 - (CameraAnimationTime / avg)));
						}
					}

					// A size of 0 would make GetVisibleEntitiesBatch take the whole list in one
					// batch, so it is raised to 1. The upper limit is the number of sorted
					// entities.
					if (progressiveBatchSize == 0)
						progressiveBatchSize = 1;

					if (progressiveBatchSize > HiddenEntities.Count)
						progressiveBatchSize = HiddenEntities.Count;
				}

				// Counts every measured frame, including the one that seeds the size, so the next
				// call takes the adjusting branch.
				DroppedFrameCount++;
			}
		}

		/// <summary>
		/// Returns the next run of in-frustum entities, at most batchSize of them, and sets
		/// visibleAndInFrustum on each entity it inspects. In progressive mode the scan resumes at
		/// progressiveStartIndex and stores where the next batch should start. isLastBatch becomes
		/// true when the scan reaches the end of the list or finds fewer entities than a batch
		/// holds. Example: with 50 entities, batch 20 and all visible, the first call stops at
		/// index 19, stores 20 and returns 20 entities; the third call returns the last 10 and
		/// marks the last batch.
		/// </summary>
		private Entity[] GetVisibleEntitiesBatch(ComputeEntitiesVisibilityParams visibilityParams, FrustumParams ffrustum, DrawSceneParams drawSceneParams)
		{
            // When frustum culling cannot be prepared, or there are no entities, the pass ends
            // here with an empty batch.
            if (!PrepareFrustumCulling(visibilityParams, ffrustum) || visibilityParams.entities.Count == 0)
            {
                drawSceneParams.isLastBatch = true;
                return new Entity[0];
            }

			// -1 marks a size that has not been seeded yet, as set by ResetProgressiveState.
			if (progressiveBatchSize == -1)
				progressiveBatchSize = Math.Min(visibilityParams.entities.Count, 20000);

			int startIterationAt = drawSceneParams.isProgressiveDrawing ? progressiveStartIndex : 0;
			// A size of 0 or less means no limit: the whole list fits in one batch.
			int batchSize = progressiveBatchSize > 0 ? progressiveBatchSize : visibilityParams.entities.Count;
			Entity[] partialEntList1 = new Entity[batchSize];
			int numPartial1 = 0;
			for (int i = startIterationAt; i < visibilityParams.entities.Count; i++)
			{
				// Without a frustum, every inspected entity counts as visible.
				visibilityParams.entities[i].visibleAndInFrustum = ffrustum.Frustum != null ? visibilityParams.entities[i].IsInFrustum(ffrustum) : true;

				if (visibilityParams.entities[i].visibleAndInFrustum)
					partialEntList1[numPartial1++] = visibilityParams.entities[i];

				if (numPartial1 == batchSize)
				{
					// Outside progressive mode, the first full batch ends the call, so entities
					// after it are neither inspected nor returned.
					if (!drawSceneParams.isProgressiveDrawing)
						break;

					progressiveStartIndex = i + 1;
					// If the batch filled up on the last entity of the list, this batch is also
					// the last one.
					drawSceneParams.isLastBatch = progressiveStartIndex == visibilityParams.entities.Count;
					break;
				}
			}

			// A short batch means the list was exhausted. The array is trimmed so callers see only
			// the filled slots.
			if (numPartial1 < batchSize)
			{
				if (drawSceneParams.isProgressiveDrawing)
					drawSceneParams.isLastBatch = true;

				Array.Resize(ref partialEntList1, numPartial1);
			}

			return partialEntList1;
		}

		/// <summary>Draws scene to the internal drawing context.</summary>
		internal void DrawScene3(DrawSceneParams drawSceneParams)
		{
            // Default Shader
            renderContext.SetShader(shaderType.Defaults, drawSceneParams.ShaderParams);
            renderContext.UpdateConstantBufferPerFrame(drawSceneParams.ShaderParams);

         Viewport vp = (Viewport)drawSceneParams.Viewport;
			var displayModeSettings = GetDisplayModeSettings(vp.EffectiveDisplayMode);
			
			// In hidden-lines mode with dashed hidden lines, nothing is drawn here. Otherwise
			// edges come first through DrawSceneEntities, and silhouettes come second inside a
			// shader push and pop, so the shader that was bound before them is restored
			// afterwards.
			if (vp.EffectiveDisplayMode != displayType.HiddenLines || !HiddenLines.DashedHiddenLines)
			{
				renderContext.SetState(depthStencilStateType.DepthTestLess);
 
				DrawSceneEntities(drawSceneParams, displayModeSettings, false);

				if (CanDrawEdges(vp, drawSceneParams.PlanarReflections, drawSceneParams.Simplify, displayModeSettings))
				{
					renderContext.PushShader();
					DrawSceneEdges(drawSceneParams, displayModeSettings, false);
					renderContext.PopShader();
				}
			}

			// Leaves the rasterizer in the Quality state for whatever draws next.
			renderContext.SetState(rasterizerStateType.Quality);
		}

		/// <summary>
		/// Sorted batches need the simplified drawing path, compositing turned on, and a
		/// HiddenEntities list already built by one of the sorting methods.
		/// </summary>
		private bool CanUseSortedBatches(DrawSceneParams drawSceneParams)
		{
			return drawSceneParams.Simplify && ShouldCompositeFrame() && HiddenEntities != null;
		}

		/// <summary>
		/// Silhouettes are skipped in reflection passes. Otherwise they need
		/// ShouldDrawDashedSilhouettes to be true, and in flat mode they also need the EdgeColor
		/// method.
		/// </summary>
		private bool CanDrawEdges(Viewport vp, bool drawReflections, bool simplify, DisplayModeSettings displayModeSettings)
		{
            return !drawReflections &&
                   (ShouldDrawDashedSilhouettes(displayModeSettings, simplify) &&
                      (vp.DisplayMode != displayType.Flat ||
                        displayModeSettings.EdgeColorMethod == edgeColorMethodType.EdgeColor));
		}

		/// <summary>Draws entities using the entire program progressive drawing process.</summary>		
		/// <param name="drawSceneParams">Scene params.</param>
		/// <param name="fromCamera">Draw to camera framebuffer.</param>
		/// <param name="whatToDraw">What type of entities to draw.</param>
		internal void DrawEntitiesPass(DrawSceneParams drawSceneParams, bool fromCamera, DrawMode whatToDraw)
		{
			// Takes the settings from the viewport's DisplayMode, while the overload below picks
			// the drawing routine from EffectiveDisplayMode.
			DrawEntitiesPass(drawSceneParams, fromCamera, whatToDraw, GetDisplayModeSettings(drawSceneParams.Viewport.DisplayMode));
		}

		/// <summary>Draws the entities in the display mode of the viewport: the clipping plane caps
		/// first, then the pass of the mode.</summary>
		/// <param name="drawSceneParams">Scene params.</param>
		/// <param name="fromCamera">Draw to camera framebuffer.</param>
		/// <param name="whatToDraw">What type of entities to draw.</param>
		/// <param name="displayModeSettings">The settings of the display mode.</param>
		internal void DrawEntitiesPass(DrawSceneParams drawSceneParams, bool fromCamera, DrawMode whatToDraw, DisplayModeSettings displayModeSettings)
		{
			// Caps come first. DrawClippingPlaneCaps saves and restores the rasterizer,
			// depth-stencil and shader state, so the settings applied below are not changed by it.
			DrawClippingPlaneCaps(drawSceneParams);

			// Points are sized at four times the line weight factor: a factor of 1.5 gives points
			// of size 6 and lines of size 1.5.
			renderContext.SetPointSize(4f * drawSceneParams.LineWeightFactor, false, false);
			renderContext.SetLineSize(drawSceneParams.LineWeightFactor, false, false);
			renderContext.InitializeCurrentWireColor();
			renderContext.SetState(depthStencilStateType.DepthTestLess);
			renderContext.PushRasterizerState();

			// Wireframe goes through DrawShadedEntities, Flat through DrawBackfaceEntities, Shaded
			// and Rendered through DrawWireEntities with different attribute types, and
			// HiddenLines through DrawHiddenLines. Any other mode draws only the caps.
			switch (((Viewport)drawSceneParams.Viewport).EffectiveDisplayMode)
			{
				case displayType.Wireframe:
					DrawShadedEntities(drawSceneParams, whatToDraw, CreateGfxAttributes<GfxAttributesWire>());
					break;
				case displayType.Flat:
					DrawBackfaceEntities(drawSceneParams, displayModeSettings, fromCamera, whatToDraw, CreateGfxAttributes<GfxAttributesMaterialFlat>());
					break;
				case displayType.Shaded:
					DrawWireEntities(drawSceneParams, displayModeSettings, fromCamera, whatToDraw, CreateGfxAttributes<GfxAttributesWire>());
					break;
				case displayType.Rendered:
					DrawWireEntities(drawSceneParams, displayModeSettings, fromCamera, whatToDraw, CreateGfxAttributes<GfxAttributesRendered>());
					break;
				case displayType.HiddenLines:
					DrawHiddenLines(drawSceneParams, whatToDraw, displayModeSettings, drawSceneParams.Entities);
					break;
			}

			renderContext.PopRasterizerState();
		}

		/// <summary>
		/// Draws the edges of the entities when the display mode shows them, in the edge color (or
		/// the entity color with <see cref="edgeColorMethodType.EntityColor"/>), the dashed hidden
		/// ones in the dashed hidden-lines thickness.
		/// </summary>
		private void DrawSceneEntities(DrawSceneParams drawSceneParams, DisplayModeSettings displayModeSettings, bool dashed)
		{
			// Lighting is switched off and the wire color reset before the early return below, so
			// callers get this state even when no edges are drawn.
			renderContext.SetLighting(false);
			renderContext.InitializeCurrentWireColor();

			if (drawSceneParams.PlanarReflections || !displayModeSettings.ShowEdges)
				return;

			// The thickness is scaled by LineWeightFactor: an edge thickness of 2 with a factor of
			// 1.5 gives 3.
			float thickness = dashed ? HiddenLinesOptions.DashedHiddenLinesThickness : displayModeSettings.EdgeThickness;
			var dp = new DrawEdgesParams(thickness * drawSceneParams.LineWeightFactor)
			{
				Viewport = drawSceneParams.Viewport,
				Blocks = drawSceneParams.Blocks,
				ShaderParams = drawSceneParams.ShaderParams,
				RenderContext = renderContext,
				LineWeightFactor = drawSceneParams.LineWeightFactor,
				Attributes = displayModeSettings.EdgeColorMethod == edgeColorMethodType.EntityColor ? CreateGfxAttributes<GfxAttributesWire>() : new GfxAttributes(displayModeSettings.EdgeColor),
				ParentSelected = false,
				SelectionStatus = drawSceneParams.SelectionStatus,
				PlanarReflections = drawSceneParams.PlanarReflections
			};

			DrawEdgeEntities(new DrawEntitiesParams(this, drawSceneParams.Entities, dp, drawSceneParams.Simplify));
		}

		/// <summary>
		/// Draws edges recursively: block references call back into this method for their own
		/// entities. GetFullParents supplies the chain of parent references that IsEntityDrawable
		/// checks.
		/// </summary>
		private void DrawEdgeEntities(DrawEntitiesParams drawEntitiesParams)
		{
			// The attributes are copied once and reassigned before each entity, because
			// ApplyEntityColor changes them and one entity's color must not carry over to the
			// next.
			GfxAttributes originalAttributes = (GfxAttributes)drawEntitiesParams.DrawParams.Attributes.Clone();
			Stack<BlockReference> blockReferenceList = GetFullParents(drawEntitiesParams.DrawParams);

			for (int i = 0; i < drawEntitiesParams.entList.Count; i++)
			{
				Entity ent = drawEntitiesParams.entList[i];
				if (!IsEntityDrawable(drawEntitiesParams.simplify, ent, blockReferenceList))
					continue;

				drawEntitiesParams.DrawParams.Attributes.Assign(originalAttributes);
				drawEntitiesParams.DrawParams.Attributes.ApplyEntityColor(ent, Layers[ent.LayerName], Materials);

				if (ent is BlockReference blockRef)
				{
					// The block draws its children through this same method, and the loop then
					// moves on without drawing edges for the reference itself.
					blockRef.Draw(drawEntitiesParams, DrawEdgeEntities);
					continue;
				}

				UpdateForceGray(drawEntitiesParams.DrawParams, ent);
				bool selected = ResolveSelectionState(IsSelectedForDraw(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, ent), drawEntitiesParams.DrawParams);
				drawEntitiesParams.DrawParams.Selected = selected;

				// Entities rejected by the frozen filter or the sketch check are skipped, but only
				// after their selection state has been stored on the draw params.
				if (ApplyFrozenFilter(ent, drawEntitiesParams) || IsSketchMismatch(ent, drawEntitiesParams))
					continue;

				ent.SetLineWeightForEdges(drawEntitiesParams.DrawParams);
				SetCameraProjection(drawEntitiesParams.DrawParams.Viewport.Camera, selected);
				ApplyWireframeSelection(drawEntitiesParams.DrawParams,
					drawEntitiesParams.DrawParams.Attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, ent, true, drawEntitiesParams.shouldUseSeparateBuffers),
					drawEntitiesParams.DrawParams.WireSelectionColor,
					selected);

				ent.DrawEdges(drawEntitiesParams.DrawParams);
			}

			// Flushes buffered lines once per call, so each recursive call made for a block also
			// flushes its own lines.
			EndBufferedLines();
		}

		/// <summary>
		/// Draws the silhouettes of the entities, in the edge color darkened as the silhouette
		/// compositing does, <see cref="DisplayModeSettings.SilhouetteThickness"/> thick.
		/// </summary>
		private void DrawSceneEdges(DrawSceneParams drawSceneParams, DisplayModeSettings displayModeSettings, bool dashed)
		{
			// The constructor gets no thickness. The thickness comes from SilhoThickness scaled by
			// LineWeightFactor, and dashed mode keeps the hidden segments.
			var dp = new DrawSilhouettesParams(null)
			{
				Viewport = drawSceneParams.Viewport,
				Blocks = drawSceneParams.Blocks,
				ShaderParams = drawSceneParams.ShaderParams,
				RenderContext = renderContext,
				LineWeightFactor = drawSceneParams.LineWeightFactor,
				Attributes = new GfxAttributes(ScaleColor(displayModeSettings.EdgeColor, 0.8)),
				ParentSelected = false,
				SelectionStatus = drawSceneParams.SelectionStatus,
				PlanarReflections = drawSceneParams.PlanarReflections,
				SilhoThickness = displayModeSettings.SilhouetteThickness * drawSceneParams.LineWeightFactor,
				KeepHiddenSegments = dashed
			};

			DrawSilhouetteEntities(new DrawEntitiesParams(this, drawSceneParams.Entities, dp, drawSceneParams.Simplify));
		}

		/// <summary>
		/// Draws a filled cap for each active capping plane using a stencil count. With only that
		/// plane turned off, back faces of the entities set the stencil to 1 and front faces
		/// decrement it, so pixels where the cut exposes an inside keep 1, and only those pixels
		/// receive the cap mesh in CappingColor. Reflection passes and object-manipulator previews
		/// get no caps.
		/// </summary>
		private void DrawClippingPlaneCaps(DrawSceneParams drawSceneParams)
		{
			if (drawSceneParams.PlanarReflections || drawSceneParams.ObjectManipulatorDrawPreview)
				return;

			// The initial active flags are kept so the planes can be restored after each cap, and
			// so the toggle below acts only on planes that started out active.
			bool[] clippingPlanesInitialStatus = UtilityEx.GetClippingPlanesActive(ClippingPlanes, drawSceneParams.RenderContext);

			renderContext.PushRasterizerState();
			renderContext.PushDepthStencilState();

			renderContext.PushShader();
			renderContext.SetShader(shaderType.Defaults);
			for (int i = 0; i < ClippingPlanes.Length; i++)
			{
				ClippingPlane clippingPlane = (ClippingPlane)ClippingPlanes[i];

				// Caps are also skipped while the dynamic halo pass is being drawn.
				if (clippingPlane.Active && clippingPlane.Capping && clippingPlane.clippingPlaneMesh != null && !drawSceneParams.isDrawingDynamicWithHalo)
				{
					// Clearing depth and stencil for each plane keeps each cap's stencil count
					// apart from the previous plane's count.
					renderContext.ClearDepthStencil(false);

					Utility.TurnOffClippingPlanes(ClippingPlanes, drawSceneParams.RenderContext, i);

					RenderParams renderParameters = new RenderParams(drawSceneParams.Viewport, drawSceneParams.Blocks);

					// Slices clipped entities
					renderContext.SetColorMask(colorMaskFlags.None);
					// Culling front faces draws only back faces, and color writes are off, so this
					// pass changes only depth and the stencil, which becomes 1 where a face passes
					// the depth test.
					renderContext.SetRasterizerState(rasterizerPolygonDrawingType.Solid, rasterizerCullFaceType.Front);
					renderContext.SetState(depthStencilStateType.DepthTestLess | depthStencilStateType.Set1StencilBufferIfPixelPasses);
					foreach (Entity ent in drawSceneParams.Entities)
					{
						if (IsEntityDrawable(drawSceneParams.Simplify, ent, new Stack<BlockReference>()))
							ent.DrawForShadow(renderParameters);
					}

					// Front faces then decrement the stencil, cancelling the pixels where a closed
					// surface is seen from outside.
					renderContext.SetRasterizerState(rasterizerPolygonDrawingType.Solid, rasterizerCullFaceType.Back);
					renderContext.SetState(depthStencilStateType.DepthTestLess | depthStencilStateType.Dec1StencilBufferIfPixelPasses);
					foreach (Entity ent in drawSceneParams.Entities)
					{
						if (IsEntityDrawable(drawSceneParams.Simplify, ent, new Stack<BlockReference>()))
							ent.DrawForShadow(renderParameters);
					}

					renderContext.SetColorMask(colorMaskFlags.All);
					// The cap is drawn only where the stencil equals 1, with color writes turned
					// back on.
					renderContext.SetState(depthStencilStateType.DepthTestLess | depthStencilStateType.StencilTestEqual | depthStencilStateType.Ref1StencilBufferIfPixelPasses);

					renderContext.SetLighting(false);

					renderContext.SetColorWireframe(clippingPlane.CappingColor);

					// Inverts Active on each plane that started active with capping on.
					// ProcessClippingPlanesVisibility then applies those flags before the cap mesh
					// is drawn.
					for (int j = 0; j < ClippingPlanes.Length; j++)
					{
						if (clippingPlanesInitialStatus[j] && ((ClippingPlane)ClippingPlanes[j]).Capping)
							ClippingPlanes[j].Active = !ClippingPlanes[j].Active;
					}

					renderContext.ProcessClippingPlanesVisibility(ClippingPlanes, true);

					renderContext.SetRasterizerState(rasterizerPolygonDrawingType.Solid, rasterizerCullFaceType.None);

					// The cap mesh lies in the XY plane, and Align3D maps XY onto the clipping
					// plane. Culling is off so the cap shows from either side.
					Align3D rM = new Align3D(Plane.XY, clippingPlane.Plane);

					renderContext.PushModelView();
					renderContext.MultMatrixModelView(rM);
					clippingPlane.clippingPlaneMesh.DrawForShadow(renderParameters);

					renderContext.PopModelView();
					// Restores every plane's initial active flag before the next plane is
					// processed.
					Utility.RestoreClippingPlanesStatus(ClippingPlanes, drawSceneParams.RenderContext, clippingPlanesInitialStatus);
				}		
			}
            
			renderContext.PopShader();
			renderContext.PopDepthStencilState();
			renderContext.PopRasterizerState();
		}


		/// <summary>
		/// Inside a block reference, the new attributes copy the parents' accumulated attributes;
		/// otherwise they start from the document default color and the layer table.
		/// </summary>
		private T CreateGfxAttributes<T>() where T : GfxAttributes, new()
		{
			T attributes = new T();

			if (CurrentBlockReference != null)
				attributes.Assign(CurrentBlockReference.AccumulatedParentsAttributes);
			else
				attributes.Init(this.Document.DefaultColor, Layers);

			return attributes;
		}

		/// <summary>
		/// Runs MinDepth over the Frozen, Polygons and Wire buffers. On non-Direct3D contexts the
		/// clipping planes are turned off for the call and restored afterwards.
		/// </summary>
		private void ResolveMinDepth()
		{
			bool[] originalStatus = null;

			if (!renderContext.IsDirect3D)
				originalStatus = Utility.TurnOffClippingPlanes(ClippingPlanes, renderContext);

			renderContext.ProgDrawCompositingBase.MinDepth(ProgDrawCompositingBase.progDrawFrameBuffer.Frozen, ProgDrawCompositingBase.progDrawFrameBuffer.Polygons, ProgDrawCompositingBase.progDrawFrameBuffer.Wire);

			if (!renderContext.IsDirect3D)
				Utility.RestoreClippingPlanesStatus(ClippingPlanes, renderContext, originalStatus);
		}

		/// <summary>
		/// Runs the callback at most twice. The first run goes into the Wire buffer (for wires, UI
		/// or wireframe entities) or into the Polygons buffer, and the callback sets frozenFound.
		/// Only when frozenFound is set does a second run, with drawFrozen on, target Deg or
		/// Frozen. The buffers are restored after each run.
		/// </summary>
		private void DrawWithFrozenBuffers(DrawEntitiesParams drawEntitiesParams, WorkspaceDrawCallback workspaceDrawCallback, bool wiresOrUi)
		{
			// First pass with depth testing on except for frozen entities. Needed for progressive drawing.
			renderContext.ProgDrawCompositingBase.BindTarget(wiresOrUi || drawEntitiesParams.isDrawingWireframeEntities ? ProgDrawCompositingBase.progDrawFrameBuffer.Wire : ProgDrawCompositingBase.progDrawFrameBuffer.Polygons);

			// Cleared before the first run so that a value left over from an earlier call cannot
			// trigger the second run.
			drawEntitiesParams.frozenFound = false;
			workspaceDrawCallback(drawEntitiesParams);

			renderContext.ProgDrawCompositingBase.RestoreBuffers();

			// Second pass of degenerate Entities only for frozen Entities.
			if (!drawEntitiesParams.frozenFound)
				return;

			drawEntitiesParams.drawFrozen = true;
			renderContext.ProgDrawCompositingBase.BindTarget(wiresOrUi || drawEntitiesParams.isDrawingWireframeEntities ? ProgDrawCompositingBase.progDrawFrameBuffer.Deg : ProgDrawCompositingBase.progDrawFrameBuffer.Frozen);
			workspaceDrawCallback(drawEntitiesParams);

			// drawFrozen is cleared so later passes that reuse these params draw normally.
			drawEntitiesParams.drawFrozen = false;

			renderContext.ProgDrawCompositingBase.RestoreBuffers();
		}

		/// <summary>
		/// Merges the progressive off-screen buffers into the frame, and does nothing until
		/// ProgDrawCompositingBase exists. The depth-wise blend of Polygons, Wire, Frozen and Deg
		/// runs after the active polygons and wires are drawn, and the viewport camera matrices are
		/// then set again for the control height.
		/// </summary>
		private void BlendProgressiveBuffers(DrawSceneParams drawSceneParams, bool mergeAndParticipateWireframe, bool mergeAndParticipateColor, bool progressiveMergeColorOffscreenBuffers)
		{
			if (renderContext.ProgDrawCompositingBase == null)
				return;

			// Turn off Clipping planes affecting solid color merge		
			bool[] originalStatus = null;

			if (!renderContext.IsDirect3D)
				originalStatus = Utility.TurnOffClippingPlanes(ClippingPlanes, renderContext);

			if (mergeAndParticipateWireframe)
				renderContext.ProgDrawCompositingBase.DrawActivePolygons();

			if (mergeAndParticipateColor)
				renderContext.ProgDrawCompositingBase.DrawActiveWires();

			// This step must be processed at the last time
			if (progressiveMergeColorOffscreenBuffers)
            {
                renderContext.ProgDrawCompositingBase.BlendDepthWise(
                    ProgDrawCompositingBase.progDrawFrameBuffer.Polygons, 
                    ProgDrawCompositingBase.progDrawFrameBuffer.Wire, 
                    ProgDrawCompositingBase.progDrawFrameBuffer.Frozen, 
                    ProgDrawCompositingBase.progDrawFrameBuffer.Deg);

                ((Viewport)drawSceneParams.Viewport).SetCameraMatrices(GetHeight(), true);
            }

			if (!renderContext.IsDirect3D)
				Utility.RestoreClippingPlanesStatus(ClippingPlanes, renderContext, originalStatus);		
		}

		/// <summary>
		/// Separate buffers are used only when the scene requests them, before a progressive
		/// transparency pass has started, and outside object-manipulator previews.
		/// </summary>
		private bool CanUseSeparateBuffers(DrawSceneParams drawSceneParams)
		{
         return drawSceneParams.shouldUseSeparateBuffers && !transparencyPassStarted && !drawSceneParams.ObjectManipulatorDrawPreview;
      }

      /// <summary>
      /// Blending waits for the last batch and also requires that a silhouette pass was requested.
      /// </summary>
      private bool ShouldBlendSeparateBuffers(DrawSceneParams drawSceneParams)
		{
         return drawSceneParams.shouldUseSeparateBuffers && drawSceneParams.isLastBatch && !drawSceneParams.ObjectManipulatorDrawPreview && IsSilhouettePassRequested();
      }

		/// <summary>
		/// Draws the opaque part and then the transparent part, as the whatToDraw flags select.
		/// Either pass may replace entList, so it is restored after each one. transparencyFound and
		/// selectionFound are OR-ed into the scene params, so results from several calls add up.
		/// </summary>
		private void DrawWireEntities(DrawSceneParams drawSceneParams, DisplayModeSettings displayModeSettings, bool applyConstantOffset, DrawMode whatToDraw, GfxAttributesWire forceGrayForWires)
		{
			PrepareSceneShaders(drawSceneParams, displayModeSettings, applyConstantOffset);

			// Draw items that participate in shaded and shaded edge modes.
			var dpi = new DrawParams((Viewport)drawSceneParams.Viewport, drawSceneParams.Blocks, drawSceneParams.ShaderParams)
			{
				LineWeightFactor = drawSceneParams.LineWeightFactor,
				Attributes = forceGrayForWires,
				ParentSelected = false,
				SelectionStatus = drawSceneParams.SelectionStatus,
				PlanarReflections = drawSceneParams.PlanarReflections,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers
			};
			var drawEntitiesParams = new DrawEntitiesParams(this, drawSceneParams.Entities, dpi, drawSceneParams.Simplify)
			{
				DrawParams = { ColorMode = colorType.UsedColor },
				isProgressiveDrawing = drawSceneParams.isProgressiveDrawing,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers
			};
			var backupEntList = drawEntitiesParams.entList;
			var forceGray = drawEntitiesParams.DrawParams.ForceGray;
			
			if ((whatToDraw & DrawMode.opaque) == DrawMode.opaque)
			{
				// Opaque entities take the two-run frozen buffer path only when
				// CanUseSeparateBuffers allows it.
				if (CanUseSeparateBuffers(drawSceneParams))
					DrawWithFrozenBuffers(drawEntitiesParams, DrawTransparentPass, false);
				else
					DrawTransparentPass(drawEntitiesParams);

				drawEntitiesParams.entList = backupEntList;
				drawSceneParams.transparencyFound |= drawEntitiesParams.transparencyFound;
			}
			if ((whatToDraw & DrawMode.transparent) == DrawMode.transparent)
			{
				// In progressive mode, this flag makes CanUseSeparateBuffers return false for the
				// rest of the pass.
				if (drawSceneParams.isProgressiveDrawing)
					transparencyPassStarted = true;
				
				// The fast per-entity callback is used only with hardware acceleration and a
				// backface color method other than useNormalColor.
				if (ControlData.isHardwareAccelerated && BackfaceSettings.ColorMethod != backfaceColorMethodType.useNormalColor)
					drawEntitiesParams.drawFastTransparencyEntityCallBack = DrawFastEntity;
				else
					drawEntitiesParams.drawFastTransparencyEntityCallBack = DrawFullEntity;

				DrawTransparentEntities(drawEntitiesParams, DrawFastTransparentSelectedPass);
				drawEntitiesParams.entList = backupEntList;
			}

			drawSceneParams.selectionFound |= drawEntitiesParams.selectionFound;
		}

		/// <summary>
		/// Returns true when at least one current block reference exists.
		/// </summary>
		private bool HasPendingOverlays()
		{
			if (GetCurrentBlockReferences().Count == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Sketch entities are collected from the whole Entities collection, dimensions first and
		/// then the rest. They are drawn with a depth test that always passes, so they show over
		/// the scene, and the depth-stencil state is pushed and popped around the pass.
		/// </summary>
		private void DrawSketchEntities(DrawSceneParams drawSceneParams, GfxAttributesWire forceGray)
		{
            // Draw items that participate in shaded and shaded edge modes.
            var dpi = new DrawParams((Viewport)drawSceneParams.Viewport, drawSceneParams.Blocks, drawSceneParams.ShaderParams)
			{
				LineWeightFactor = drawSceneParams.LineWeightFactor,
				Attributes = forceGray,
				ParentSelected = false,
				SelectionStatus = drawSceneParams.SelectionStatus,
				PlanarReflections = drawSceneParams.PlanarReflections,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers
			};

			List<Entity> sketchEntities = new List<Entity>(this.Entities.Count);
			sketchEntities.AddRange(this.Entities.Where(f => f.isSketchEntity && f is devDept.Eyeshot.Entities.Dimension));
			sketchEntities.AddRange(this.Entities.Where(f => f.isSketchEntity && f is not devDept.Eyeshot.Entities.Dimension));

			var drawEntitiesParams = new DrawEntitiesParams(this, sketchEntities, dpi, drawSceneParams.Simplify)
			{
				DrawParams = { ColorMode = colorType.White },
				isProgressiveDrawing = drawSceneParams.isProgressiveDrawing,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers,
            };

			renderContext.SetLighting(false);

         renderContext.PushDepthStencilState();
         renderContext.SetState(depthStencilStateType.DepthTestAlwaysPass);

			drawEntitiesParams.isDrawingSketchEntities = true;
			DrawWireframeTransparencyPass(drawEntitiesParams);
			drawEntitiesParams.isDrawingSketchEntities = false;

      renderContext.PopDepthStencilState();
    }

		/// <summary>
		/// Used for Wireframe mode, with lighting off. The opaque part goes through
		/// DrawWireframeTransparencyPass. Translucent wireframes are drawn with premultiplied
		/// blending and depth writes off, and afterwards Overlay blending and depth writes are
		/// turned back on.
		/// </summary>
		private void DrawShadedEntities(DrawSceneParams drawSceneParams, DrawMode whatToDraw, GfxAttributesWire forceGray)
		{
            // Draw items that participate in shaded and shaded edge modes.
            var dpi = new DrawParams((Viewport)drawSceneParams.Viewport, drawSceneParams.Blocks, drawSceneParams.ShaderParams)
			{
				LineWeightFactor = drawSceneParams.LineWeightFactor,
				Attributes = forceGray,
				ParentSelected = false,
				SelectionStatus = drawSceneParams.SelectionStatus,
				PlanarReflections = drawSceneParams.PlanarReflections,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers
			};
			var drawEntitiesParams = new DrawEntitiesParams(this, drawSceneParams.Entities, dpi, drawSceneParams.Simplify)
			{
				DrawParams = { ColorMode = colorType.White },
				isProgressiveDrawing = drawSceneParams.isProgressiveDrawing,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers
			};

			renderContext.SetLighting(false);

			var backupEntList = drawEntitiesParams.entList;
			var forceGray2 = drawEntitiesParams.DrawParams.ForceGray;

			if ((whatToDraw & DrawMode.opaque) == DrawMode.opaque)
			{
				if (CanUseSeparateBuffers(drawSceneParams))
					DrawWithFrozenBuffers(drawEntitiesParams, DrawWireframeTransparencyPass, false);
				else
					DrawWireframeTransparencyPass(drawEntitiesParams);
			}

			// The list is restored and transparencyFound merged even when the opaque pass was
			// skipped.
			drawEntitiesParams.entList = backupEntList;
			drawSceneParams.transparencyFound |= drawEntitiesParams.transparencyFound;			
			
			if ((whatToDraw & DrawMode.transparent) == DrawMode.transparent)
			{
				renderContext.SetState(depthStencilStateType.DepthTestLess | depthStencilStateType.DepthWriteDisable);
				renderContext.SetState(blendStateType.Premultiplied);

				if (drawSceneParams.isProgressiveDrawing)
					transparencyPassStarted = true;

				DrawTranslucentWireframes(drawEntitiesParams);
				drawEntitiesParams.entList = backupEntList;

				renderContext.SetState(blendStateType.Overlay);
				renderContext.SetState(depthStencilStateType.DepthTestLess | depthStencilStateType.DepthWriteEnable);
			}

          drawSceneParams.selectionFound |= drawEntitiesParams.selectionFound;
      }

		/// <summary>
		/// Used for Flat mode. With the multicolor backface method, the lights are set up first and
		/// a state callback for each primitive type is installed; other methods use
		/// ApplyPrimitiveStates with shader lighting off. The saved light flags are restored at the
		/// end.
		/// </summary>
		private void DrawBackfaceEntities(DrawSceneParams drawSceneParams, DisplayModeSettings displayModeSettings, bool applyConstantOffset, DrawMode whatToDraw, GfxAttributesWire forceGray)
		{
			renderContext.InitializePreviousColors();

			SetRasterizerState(displayModeSettings, applyConstantOffset);

			var dpi = new DrawParams((Viewport)drawSceneParams.Viewport, drawSceneParams.Blocks, drawSceneParams.ShaderParams)
			{
				LineWeightFactor = drawSceneParams.LineWeightFactor,
				Attributes = forceGray,
				ParentSelected = false,
				SelectionStatus = drawSceneParams.SelectionStatus,
				PlanarReflections = drawSceneParams.PlanarReflections,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers,
				IsDrawingForHaloDynamic = drawSceneParams.isDrawingDynamicWithHalo,
				IsDrawingForHaloStatic = drawSceneParams.isDrawingStaticWithHalo
			};

			var drawEntitiesParams = new DrawEntitiesParams(this, drawSceneParams.Entities, dpi, drawSceneParams.Simplify)
			{
				DrawParams =
				{
					BackFaceColorMethod = BackfaceSettings.ColorMethod
				},
				isProgressiveDrawing = drawSceneParams.isProgressiveDrawing,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers,
                isDrawingDynamicWithHalo = drawSceneParams.isDrawingDynamicWithHalo,
                isDrawingStaticWithHalo = drawSceneParams.isDrawingStaticWithHalo
			};

			bool[] originalStatus = null;

			// Set colors for multicolor backface
			if (this.BackfaceSettings.ColorMethod == backfaceColorMethodType.useMulticolor)
			{
				SetupBackfaceLighting(drawSceneParams.ShaderParams, ref originalStatus);

				// Polygons that are multicolor, without the rd flag and not drawn for a halo, are
				// unlit and use the NoLights shader. All other polygons are lit with ambient and
				// diffuse colors and the material shader. Lines and points are always unlit and
				// use thick lines or thick points.
				drawEntitiesParams.SetStatesFunc = delegate(shaderPrimitiveType primitive, DrawParams drawParams, Color color, string name, Color backColor, bool multicolor, bool rd)
				{
					switch (primitive)
					{
						default:
							break;
						case shaderPrimitiveType.Polygon:
							if (multicolor && !rd && !drawParams.IsDrawingForHalo)
							{
								renderContext.SetLighting(false);

								renderContext.SetShader(shaderType.NoLights, null, false);

								SetCameraProjection(((Viewport)drawParams.Viewport).Camera, multicolor);

								ApplyWireframeSelection(drawParams, color, backColor, multicolor);
							}
							else
							{
								renderContext.SetLighting(true);

								ApplyAmbientDiffuseSelection(drawParams, color, backColor, multicolor);

								SetMaterialShader(name, true, multicolor);
							}

							break;
						case shaderPrimitiveType.Line:
							renderContext.SetLighting(false);
							renderContext.SetShader(shaderType.NoLights, null, false);
							renderContext.EnableThickLines();

							SetCameraProjection(((Viewport)drawParams.Viewport).Camera, multicolor);

							ApplyWireframeSelection(drawParams, color, backColor, multicolor);
							break;
						case shaderPrimitiveType.Pt:
							renderContext.SetLighting(false);
							renderContext.SetShader(shaderType.NoLights, null, false);
							renderContext.EnableThickPoints();

							SetCameraProjection(((Viewport)drawParams.Viewport).Camera, multicolor);

							ApplyWireframeSelection(drawParams, color, backColor, multicolor);
							break;
					}
				};
			}
			else
			{
				renderContext.SetLighting(false);
				drawEntitiesParams.SetStatesFunc = ApplyPrimitiveStates;

				if (renderContext.ShadersSupported)
					drawEntitiesParams.DrawParams.ShaderParams.Lighting = false;
			}

			var backupEntList = drawEntitiesParams.entList;
			var forceGray2 = drawEntitiesParams.DrawParams.ForceGray;

			if ((whatToDraw & DrawMode.opaque) == DrawMode.opaque)
			{
				// The separate-buffer path swaps in its own state callbacks, the lit one for
				// multicolor and the overlay one otherwise, replacing those installed above.
				if (CanUseSeparateBuffers(drawSceneParams))
				{
					if (BackfaceSettings.ColorMethod == backfaceColorMethodType.useMulticolor)
						drawEntitiesParams.SetStatesFunc = ApplyPrimitiveStatesLit;
					else
						drawEntitiesParams.SetStatesFunc = ApplyPrimitiveStatesOverlay;

					DrawWithFrozenBuffers(drawEntitiesParams, DrawFlatPass, false);
				}
				else
					DrawFlatPass(drawEntitiesParams);

				drawEntitiesParams.entList = backupEntList;
				drawSceneParams.transparencyFound |= drawEntitiesParams.transparencyFound;
			}
			if ((whatToDraw & DrawMode.transparent) == DrawMode.transparent)
			{
				if (drawSceneParams.isProgressiveDrawing)
					transparencyPassStarted = true;

				if (ControlData.isHardwareAccelerated && BackfaceSettings.ColorMethod != backfaceColorMethodType.useNormalColor)
					drawEntitiesParams.drawFastTransparencyEntityCallBack = DrawFlatFastEntity;
				else
					drawEntitiesParams.drawFastTransparencyEntityCallBack = delegate (DrawParams p, Entity e, GfxAttributesWire forceGr) { e.DrawFlat(p); };

				// The transparent pass installs the state callbacks again, because the opaque pass
				// may have replaced them. Without multicolor, the rasterizer is set to Quality
				// first.
				if (BackfaceSettings.ColorMethod == backfaceColorMethodType.useMulticolor)
					drawEntitiesParams.SetStatesFunc = ApplyPrimitiveStatesLit;
				else
				{
					RasterizerState = rasterizerStateType.Quality;
					drawEntitiesParams.SetStatesFunc = ApplyPrimitiveStatesOverlay;
				}

				DrawTransparentEntities(drawEntitiesParams, DrawFastTransparentPass);
				drawEntitiesParams.entList = backupEntList;
			}

			drawSceneParams.selectionFound |= drawEntitiesParams.selectionFound;

			// originalStatus can only be set by the multicolor setup above, so the lights are
			// restored only in that case.
			if (originalStatus != null)
				RestoreMulticolorLighting(drawSceneParams.ShaderParams, originalStatus);
		}

		/// <summary>
		/// Puts back the scene ambient from globalAmbient, ends multicolor drawing and reapplies
		/// each light's saved active flag. originalStatus needs at least one entry for each light
		/// in ActiveLights.
		/// </summary>
		private void RestoreMulticolorLighting(ShaderParameters roShP, bool[] originalStatus)
		{
			renderContext.SetSceneAmbient(Utility.ColorToFloatArray(globalAmbient));
			renderContext.EndDrawMulticolorWithAmbientAndDiffuse(roShP);

			for (int i = 0; i < renderContext.ActiveLights.Length; i++)
			{
				renderContext.ActiveLights[i].Active = originalStatus[i];
				renderContext.SetLightStatus(i, originalStatus[i]);
			}
		}


		#endregion		
		
		#endregion
    }
}
