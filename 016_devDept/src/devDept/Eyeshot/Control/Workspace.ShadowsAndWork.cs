/*
 * Renders shadow maps and depth-only passes for the workspace's entities, runs work units on a
 * background worker with progress-bar feedback, and drives a timer-based entity animation plus
 * raster and vector export helpers. For shadows, PrepareShadowMaps builds the draw parameters and
 * calls GenerateShadowMaps, which asks the render context to create one map per shadowed light;
 * the context calls back into DrawShadowMapPass for each split frustum. DrawSceneWithShadows then
 * draws the receiving objects once per shadowing light through RenderShadowMaps. For background
 * work, StartWork arms the progress bar and a signal event before RunWorkerAsync, and the worker's
 * DoWork, ProgressChanged and RunWorkerCompleted handlers take the shared workUnit field through
 * its life. The animation timer ticks on a pool thread, shares the RedrawTimer and counters with
 * StopAnimation under syncRoot, and sends repaints back to the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Forms;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using PlaneEquation = devDept.Geometry.PlaneEquation;
using Point3D = devDept.Geometry.Point3D;
using Point4D = devDept.Geometry.Point4D;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Size = System.Drawing.Size;
using Utility = devDept.Geometry.Utility;
using Vector3D = devDept.Geometry.Vector3D;
using devDept.Graphics;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;


namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Main Eyeshot control.
	/// Inherits WorkspaceBase and adds methods etc needed for Workspace specific for this framework.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
        /// <summary>
        /// Entire shadow creation process
        /// </summary>
        private void DrawSceneWithShadows(DrawSceneParams drawSceneParams, DisplayModeSettings displayModeSettings, bool draw2DShadow, int viewportIndex, DrawPassFlags renderPassTypeProvider)
		{
			// Saves the current shader so the flat shader set below for the shadow pass does not
			// leak into the rest of the scene draw.
			ActiveRenderContext.PushShader();

			// Drawing shadow for 3d entities.
			ActiveRenderContext.SetShader(shaderType.Flat, null, false);
			// Draws the entities with the flat shader, passing the 2D-shadow flag and pass flags
			// through to the entity drawing.
			DrawEntitiesWithFlags(drawSceneParams, draw2DShadow, renderPassTypeProvider);
			ActiveRenderContext.PopShader();

            // Set before the shadow-map passes so they handle only polygonal geometry; this method
            // does not reset it.
            skipNonPolygonal = true;
            // Holds the EnvironmentMapping setting so it can be restored after the shadow passes;
            // it stays false when multiple shadowed lights are off, and then nothing is restored.
            var GL_MULTIPLE_LIGHTS_WITH_SHADOWS = false;

            if (RenderContextBase.MultipleLightsWithShadows)
            {
                // With several shadowed lights, environment mapping is switched off for the
                // duration of RenderShadowMaps and put back right after it.
                GL_MULTIPLE_LIGHTS_WITH_SHADOWS = RenderedSettings.EnvironmentMapping;
                RenderedSettings.EnvironmentMapping = false;
            }

            // Draws the objects that receive shadows, one pass per shadowing light in multi-light
            // mode, or only the first such light otherwise.
            RenderShadowMaps(drawSceneParams, viewportIndex, draw2DShadow, renderPassTypeProvider);
                        
            if (RenderContextBase.MultipleLightsWithShadows)
                RenderedSettings.EnvironmentMapping = GL_MULTIPLE_LIGHTS_WITH_SHADOWS;
        }

        /// <summary>
        /// Draws the objects that receive the shadow of each shadow casting light
        /// </summary>
        private void RenderShadowMaps(DrawSceneParams drawSceneParams, int viewport, bool draw2DShadow, DrawPassFlags renderPassTypeProvider)
		{
			// Pushed here and popped at the end of the method, so the depth-bias change below
			// stays local to the shadow passes.
			ActiveRenderContext.PushDepthStencilState();
			ActiveRenderContext.SetState(depthStencilStateType.UseCustomDepthBias, false);
			// Readies the context's lights for the shadow passes, taking the scene's
			// planar-reflection setting into account.
			ActiveRenderContext.PrepareLightsForShadow(drawSceneParams.PlanarReflections);

            LightSettings[] activeLights = ActiveRenderContext.ActiveLights;

            for (int i = 0; i < activeLights.Length; i++)
            {
                // A light takes part only when it is both active and marked to yield a shadow.
                if (activeLights[i].Active && activeLights[i].YieldShadow)
                {
                    // In multi-light mode the light is switched on just for its own pass, so each
                    // pass lights the receivers with one shadowing light.
                    if (RenderContextBase.MultipleLightsWithShadows)    
                        ActiveRenderContext.SetLightStatus(i, true);

                    // Binds the shadow map built earlier by GenerateShadowMaps for this viewport
                    // before the receivers are drawn.
                    ActiveRenderContext.EnableShadowMapForSplitNoShaders(viewport);

                    DrawObjectsInShadow(drawSceneParams, draw2DShadow, RenderedDisplay, drawSceneParams.Entities, renderPassTypeProvider);

                    // The light is switched off after its pass in both modes, so the next pass
                    // starts with it dark.
                    ActiveRenderContext.SetLightStatus(i, false);

                    // In single-light mode only the first active, shadow-yielding light is used,
                    // matching the single map that GenerateShadowMaps builds.
                    if(!RenderContextBase.MultipleLightsWithShadows)
                        break;
                }
            }

            // Unbinds the shadow map through the scene's render context before the saved
            // depth-stencil state is restored.
            drawSceneParams.RenderContext.DisableShadowMap();
			ActiveRenderContext.PopDepthStencilState();
		}

        private bool AreShadowsEnabled()
        {
            // True only when the context can render shadows and the rendered settings ask for
            // shadow mapping; any other shadow mode gives false.
            return ActiveRenderContext.SupportShadows && RenderedSettings.ShadowMode == shadowType.ShadowMap;
        }

        /// <summary>
        /// PrepareShadowMaps
        /// <para>
        /// Prepare data for shadow map and draw
        /// </para>
        /// </summary>
        private void PrepareShadowMaps(DrawSceneParams drawSceneParams)
        {
            // check if shadow map size has changed
            // resize shadow maps accordingly
            var adaptiveQuality = false;
            // Resizes the shadow maps to the control's current size and the configured shadow
            // quality before any map is drawn.
            ActiveRenderContext.ResizeShadowMaps(Size, RenderedSettings.RealisticShadowQuality, ref adaptiveQuality);

            var shadowViewport = (Viewport) drawSceneParams.Viewport;

            // Lights the viewport for the shadow pass with the default eye position and an empty
            // rectangle.
            SetupViewportLighting(shadowViewport, false, RectangleF.Empty, CameraEyePosType.Default, true);

            // With back faces set to be culled, the depth pass culls too; with any other backface
            // method both faces are rasterized so back faces still write depth into the map.
            if (Backface2.ColorMethod == backfaceColorMethodType.Cull)
                ActiveRenderContext.SetState(rasterizerStateType.CustomDepthBuffered, false);
            else
                ActiveRenderContext.SetState(rasterizerStateType.CustomDepthBuffered_NoCull, false);

            // Takes the scene's extents from the bounding-box options with no transformation; they
            // are handed to the context in gfxShadowParams to size the light's view.
            Utility.GetBoundingBoxTransformed(null, BoundingBoxOptions.Min, BoundingBoxOptions.Max, out var entMin, out var entMax);

            var renderParams = new RenderParams(shadowViewport, drawSceneParams.Blocks, drawSceneParams.ShaderParams);
            // A zero line-weight factor and an unselected, unreflected state keep the shadow pass
            // free of selection and reflection styling.
            renderParams.LineWeightFactor = 0;
            renderParams.SelectionLineWeightScaleFactor = 1;
            renderParams.Attributes = new GfxAttributesRendered(this.Layers);
            renderParams.ParentSelected = false;
            renderParams.SelectionStatus = selectionStatusType.Unselected;
            renderParams.PlanarReflections = false;
            renderParams.shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers;

            // The same RenderParams object is used as DrawParams, so later casts back to
            // RenderParams in the draw loops succeed.
            var drawParams = renderParams as DrawParams;

            var entityShadowParams = new DrawEntitiesParams(this, drawSceneParams.Entities, drawParams, drawSceneParams.Simplify);
            entityShadowParams.DrawParams.ForceGray = false;
            entityShadowParams.layers = this.Layers;
            entityShadowParams.Blocks = drawSceneParams.Blocks;
			entityShadowParams.isProgressiveDrawing = drawSceneParams.isProgressiveDrawing;
            entityShadowParams.shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers;

            // Bundles everything the render context needs to build the light views: scene extents,
            // active lights, shader support, the context itself, and the viewport's camera and
            // view frame.
            entityShadowParams.gfxShadowParams = new ShadowMapData.GfxShadowParams
            {
                entMin = entMin,
                entMax = entMax,
                activeLights = ActiveRenderContext.ActiveLights,
                shaders = ActiveRenderContext.ShadersSupported,
                renderContext = ActiveRenderContext,
                camera = shadowViewport.Camera,
                viewFrame = shadowViewport.GetViewFrame()
            };

            // Records whether the animation timer is running, read later from the draw parameters.
            entityShadowParams.animating = IsAnimationRunning();
            entityShadowParams.defaultMaterial = DefaultMaterial;
            entityShadowParams.boundingBox = BoundingBoxConfig;

            // Builds the maps for the viewport whose index matches shadowViewport; its boolean
            // result is not used here.
            GenerateShadowMaps(entityShadowParams, IndexOfViewport(shadowViewport));

            // Clears the depth-stencil buffer after the shadow maps are generated.
            ActiveRenderContext.ClearDepthStencil(true, false, 0);
        }

        /// <summary>
        /// Hands one light's shadow map creation to the render context; the context calls
        /// DrawShadowMapPass with each split frustum's planes and the DrawForShadowMapParams bundle
        /// as its data, and the result tells whether creation succeeded. The first flag marks the
        /// first map built in a GenerateShadowMaps run.
        /// </summary>
        internal bool CreateShadowMap(int viewportIndex, int lightIndex, bool first, DrawEntitiesParams drawEntitiesParams)
        {
            return ActiveRenderContext.CreateShadowMap(
                lightIndex, 
                first, 
                drawEntitiesParams.gfxShadowParams, 
                clippingPlanes2,
                ActiveRenderContext.ActiveLights, 
                new DrawForShadowMapDelegate(DrawShadowMapPass), 
                new DrawForShadowMapParams
                {
                    computeEntitiesVisibilityParams = CreateVisibilityParams(viewportIndex, drawEntitiesParams.entList), 
                    drawShadowParams = drawEntitiesParams
                }
            );
        }

        internal bool GenerateShadowMaps(DrawEntitiesParams drawSceneParams, int viewportIndex)
        {
            bool first = true;
            var viewport = Viewports[viewportIndex];
            // Gives the context the camera and view frame of the chosen viewport before any map is
            // created.
            ActiveRenderContext.InitShadowMapData(viewport.Camera, null, viewport.GetViewFrame());

            if (!RenderContextBase.MultipleLightsWithShadows)
            {
                // Single-light mode builds one map for the first shadow light; with none (index
                // below zero) nothing is built and the method still returns true.
                int shadowedLightIndex = drawSceneParams.GetFirstShadowLight();

                if (shadowedLightIndex >= 0)
                {
                    return CreateShadowMap(viewportIndex, shadowedLightIndex, true, drawSceneParams);
                }
            }
            else
            {
                // Multi-light mode builds a map for every light flagged YieldShadow; the Active
                // flag is not checked in this loop.
                for (int i = 0; i < drawSceneParams.gfxShadowParams.activeLights.Length; i++)
                {
                    if (drawSceneParams.gfxShadowParams.activeLights[i].YieldShadow)
                    {
                        // Stops at the first light whose map could not be created and returns
                        // false, so later lights get no map.
                        if (!CreateShadowMap(viewportIndex, i, first, drawSceneParams))
                        {
                            return false;
                        }

                        // Only the first map built carries first = true; e.g. with shadow lights
                        // at indices 1 and 3, light 1 gets true and light 3 false.
                        first = false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Callback invoked by the render context for each split of the shadow frustum; data is the
        /// DrawForShadowMapParams built in CreateShadowMap.
        /// </summary>
        private bool DrawShadowMapPass(PlaneEquation[] splitFrustumPlanes, object data)
        {
            var _data = (DrawForShadowMapParams)data;

            // Uses the split's frustum planes as the visibility volume, so entities are marked
            // visible only inside this split.
            var efficientSelectVisibilityParams = new FrustumParams(splitFrustumPlanes, this, _data.drawShadowParams.Blocks);

            ComputeEntitiesVisibility(_data.computeEntitiesVisibilityParams, efficientSelectVisibilityParams, _data.drawShadowParams.simplify, _data.drawShadowParams.isProgressiveDrawing);

            DrawEntitiesParams drawEntitiesParams = _data.drawShadowParams;

            // Fresh attributes and an empty parent stack make each split start from the top-level
            // entities, not from where the previous split's block recursion left off.
            drawEntitiesParams.DrawParams.Attributes = new GfxAttributesRendered(this.Layers);
            drawEntitiesParams.DrawParams.Parents = new Stack<BlockReference>();

            // Applies the optional transformation on top of the current model-view before the
            // entities are drawn.
            if (drawEntitiesParams.DrawParams.Transformation != null)
                ActiveRenderContext.MultMatrixModelView(drawEntitiesParams.DrawParams.Transformation);

            return DrawEntitiesForShadow(drawEntitiesParams);
        }

        internal bool DrawEntitiesForShadow(DrawEntitiesParams drawSceneParams)
        {
            Entity ent;
            int i;

            // Baseline attributes restored before each entity so one entity's propagated layer or
            // material settings never carry over to the next.
            GfxAttributesRendered defAttr = (GfxAttributesRendered)drawSceneParams.DrawParams.Attributes.Clone();

            bool result = true;

            // Parent block references are used for visibility tests when this call is drawing
            // inside a block.
            Stack<BlockReference> parentBlockReferences = GetFullParents(drawSceneParams.DrawParams);

            for (i = 0; i < drawSceneParams.entList.Count; i++)
            {
                ent = drawSceneParams.entList[i];

                if (!IsEntityVisible(
                        drawSceneParams.simplify,
                        ent,
                        parentBlockReferences) ||
                    !ent.IsValidForDraw())
                {
                    continue;
                }

                drawSceneParams.DrawParams.Attributes.Assign(defAttr);
                // Resolves the entity's effective attributes from the entity itself, its layer and
                // the material table.
                drawSceneParams.DrawParams.Attributes.Propagate(ent, drawSceneParams.layers[ent.LayerName], ((RenderParams)drawSceneParams.DrawParams).materials);

                // Block references draw their own content for the shadow map; the combined result
                // turns false if any of them fails.
                if (ent is BlockReference blockReference)
                {
                    result &= blockReference.DrawTrianglesForShadowMap(drawSceneParams);
                }
                else
                {
                    Material mat =
                        ((GfxAttributesRendered)drawSceneParams.DrawParams.Attributes).GetMaterial(
                            Materials, drawSceneParams.defaultMaterial);

                    // Entities whose material is not fully opaque cast no shadow; e.g. a diffuse
                    // alpha of 128 skips the entity.
                    if (mat.Diffuse.A != byte.MaxValue)
                        continue;

                    ((IEntityInternal)ent).DrawForShadow((RenderParams)drawSceneParams.DrawParams);
                }
            }

            // Stays true unless a block reference reported a failure; skipped or plain entities do
            // not change it.
            return result;
        }

        /// <summary>
        /// Draws the opaque entities in the depth pass
        /// </summary>
        internal void DrawEntitiesDepthPass(DrawEntitiesParams drawEntitiesParams)
        {
            // Draws only opaque, non-gray entities into the depth buffer; block references recurse
            // through this same method as the draw callback.
            RenderContextBase renderContext = ((GraphicsEnvironmentParams)drawEntitiesParams.DrawParams).RenderContext;
            Entity ent;
            int i;
            bool stateChanged;
            Color nonPolygonalColor, polygonalColor;

            GfxAttributesRendered defAttr = (GfxAttributesRendered)drawEntitiesParams.DrawParams.Attributes.Clone();

            Stack<BlockReference> parentBlockReferences = GetFullParents(drawEntitiesParams.DrawParams);

            // Kept so the wireframe color can be restored after the loop changes it for each
            // entity.
            Color previousWireColor = renderContext.CurrentWireColor;

            for (i = 0; i < drawEntitiesParams.entList.Count; i++)
            {
                ent = drawEntitiesParams.entList[i];

                if (!IsEntityVisible(
                        drawEntitiesParams.simplify,
                        ent,
                        parentBlockReferences) ||
                    !ent.IsValidForDraw())
                {
                    continue;
                }

                drawEntitiesParams.DrawParams.Attributes.Assign(defAttr);
                drawEntitiesParams.DrawParams.Attributes.Propagate(ent, drawEntitiesParams.layers[ent.LayerName], ((RenderParams)drawEntitiesParams.DrawParams).materials);

                if (ent is BlockReference blockReference)
                {
                    // Nested entities are drawn by calling this method again for the block's
                    // content, so the same opacity and gray filters apply inside blocks.
                    blockReference.Draw(drawEntitiesParams, new WorkspaceDrawCallback(DrawEntitiesDepthPass));
                    continue;
                }

                Material mat =
                    ((GfxAttributesRendered)drawEntitiesParams.DrawParams.Attributes).GetMaterial(
                        Materials, drawEntitiesParams.defaultMaterial);

                // Transparent entities are left out of the depth pass; only a diffuse alpha of 255
                // passes.
                if (mat.Diffuse.A < byte.MaxValue)
                    continue;

                // Updates the ForceGray flag for this entity; entities drawn gray are skipped in
                // the depth pass.
                UpdateForceGray(drawEntitiesParams.DrawParams, ent);

                if (drawEntitiesParams.DrawParams.ForceGray)
                    continue;

                // Set for each entity, so state pushed and popped for points or wires below is
                // restored to the depth-pass shader.
                renderContext.SetShader(shaderType.DepthPass, null, true);

                nonPolygonalColor = Color.White;
                // Polygonal entities draw with the empty color and non-polygonal ones with white;
                // the color is set only when it differs from the current one, avoiding redundant
                // state changes.
                polygonalColor = Color.Empty;

                if (ent.IsPolygonal())
                {
                    if (renderContext.CurrentWireColor != polygonalColor)
                        renderContext.SetColorWireframe(polygonalColor, false);

                    ent.DrawForDepthPass((RenderParams)drawEntitiesParams.DrawParams);
                }
                else
                {
                    stateChanged = false;

                    switch (ent.entityNature)
                    {
                        // Points and wires push rasterizer and shader state before setting a size
                        // from the entity's line weight; stateChanged makes sure only those cases
                        // pop it.
                        case entityNatureType.Point:
                            renderContext.PushRasterizerState();
                            renderContext.PushShader();
                            renderContext.SetPointSize(drawEntitiesParams.DrawParams.Attributes.LineWeight, true, false);
                            stateChanged = true;
                            break;

                        case entityNatureType.Wire:
                            renderContext.PushRasterizerState();
                            renderContext.PushShader();
                            renderContext.SetLineSize(drawEntitiesParams.DrawParams.Attributes.LineWeight, true, false);
                            stateChanged = true;
                            break;
                    }

                    if (renderContext.CurrentWireColor != nonPolygonalColor)
                        renderContext.SetColorWireframe(nonPolygonalColor, false);

                    ent.DrawForDepthPass((RenderParams)drawEntitiesParams.DrawParams);

                    // Flushes any buffered lines before the pushed state for points or wires is
                    // popped.
                    renderContext.EndDrawBufferedLines();

                    if (stateChanged)
                    {
                        renderContext.PopRasterizerState();
                        renderContext.PopShader();
                    }
                }
            }

            // Restores the wire color saved before the loop, whatever color the last entity left.
            renderContext.SetColorWireframe(previousWireColor, false);
        }

        /// <summary>
        /// Supplies the UI-automation peer for this control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new EnvironmentAutomationPeer(this);
		}

		#region Work Machinery


		#region properties
		/// <summary>
		/// Gets a value indicating whether The background operation is running.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is busy; otherwise, <c>false</c>.
		/// </value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsBusy => backgroundWorker.IsBusy;

        /// <summary>
        /// True only while the current work unit is an asynchronous file writer.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IsWritingFileAsync => workUnit != null && workUnit is WriteFileAsync;
        #endregion
        #region methods

		/// <summary>
		/// Executes the work synchronously.
		/// </summary>
		/// <param name="workUnit">The work unit.</param>
		public void DoWork(WorkUnit workUnit)
		{
			// Runs on the calling thread; WorkCompleted is called only if DoWork returns without
			// throwing, and no progress bar or events are involved.
			workUnit.DoWork();
			workUnit.WorkCompleted(this);
		}

		/// <summary>
		/// Starts the work.
		/// </summary>
		/// <param name="workUnit">The work unit.</param>
		public void StartWork(WorkUnit workUnit)
		{
			// Only one unit can run at a time; calling this while the worker is busy throws.
			if (!backgroundWorker.IsBusy)
			{
				progressBar.ViewportIndex = ActiveViewportIndex;
				progressBar.SetButtonsVisible(progressBar.Visible);

                // The cancel button on the progress bar calls CancelWork.
                progressBar.SetCancelHandler(new CompletionHandler(CancelWork), GetFont());

				progressBar.Value = 0;
				progressBar.Text = ResourceStrings.GetString(-564578);

				// When the progress bar is hidden or uses the circular or speedometer style, the
				// cancel button goes to the viewport's taskbar; OnBackgroundRunCompleted checks
				// the same condition to remove it.
				if (progressBar.Visible == false || progressBar.StyleMode == ProgressBar.styleType.Circular || progressBar.StyleMode == ProgressBar.styleType.Speedometer)
				{
					ActiveViewport().GetTaskbarInterface().Buttons.Add(progressBar.CancelButton);
				}

				// Stored in the field so the completion handler and IsWritingFileAsync can reach
				// the running unit.
				this.workUnit = workUnit;
				this.workUnit.ResetProgress();
                
                if (this.workUnit is WriteFile writeFile)
                    writeFile.PrepareEnvironmentData();

				// Any signal left from a previous run is disposed before a new one is made.
				if (workUnitSignal != null)
				{
					workUnitSignal.Dispose();
					workUnitSignal = null;
				}

				bool rebuildingFromFile = this.workUnit is ReadFile;
				// Created already signaled for file readers and unsignaled for other units;
				// OnBackgroundDoWork sets it when the worker ends.
				workUnitSignal = new AutoResetEvent(rebuildingFromFile);

				// The unit travels as the worker argument and is read back in OnBackgroundDoWork.
				backgroundWorker.RunWorkerAsync(this.workUnit);
			}
			else
			{
				throw new EyeshotException(ResourceStrings.GetString(-580193));
			}
		}

		/// <summary>
		/// Cancels the work.
		/// </summary>
		public void CancelWork()
		{
			// Does nothing when no work is running; otherwise shows the cancelling visuals and
			// requests cancellation, which the unit must observe itself.
			if (IsBusy)
			{
				ProgressBar.HideCancellingVisuals(true);
				backgroundWorker.CancelAsync();
			}
		}
		#endregion
		#region events
		/// <summary>
		/// Main method that executes a <see cref="WorkUnit"/>.
		/// It is called when calling <see cref="StartWork"/>.
		/// </summary>
		private void OnBackgroundDoWork(object sender, DoWorkEventArgs e)
		{
            // Runs on the worker thread and receives the unit passed to RunWorkerAsync.
            BackgroundWorker worker = sender as BackgroundWorker;
			WorkUnit workUnit = (WorkUnit)e.Argument;
			try
			{
                // Acquisisce informazioni solo se non si tratta di rigenerazione
                if (workUnit is not Regeneration)
                {
                    // File readers and writers count as async usage; every other unit that is not
                    // a regeneration counts as progressive.
                    var moduleType = workUnit is ReadFileAsync || workUnit is WriteFileAsync ? Diagnostic.Telemetry.moduleType.Async : Diagnostic.Telemetry.moduleType.Progressive;
                    Diagnostic.Telemetry.Instance.AddUsage(workUnit, moduleType);
                }

                // Misura tempo di sviluppo
                Stopwatch executionTime = new Stopwatch();
                executionTime.Start();
                // The worker and event args let the unit report progress and honor cancellation.
                workUnit.DoWork(worker, e);
                executionTime.Stop();
                // Recorded only when DoWork returns; an exception skips it and reaches
                // RunWorkerCompleted as e.Error.
                workUnit.ExecutionTime = executionTime.ElapsedMilliseconds;
			}
			finally
			{
				// In finally, so the signal is raised whether the unit finished, was cancelled or
				// threw.
				workUnitSignal.Set();
			}
		}

		/// <summary>
		/// Handles the ProgressChanged event of the <see cref="BackgroundWorker"/> class.
		/// It is used to notify the work progress when calling <see cref="WorkUnit.NotifyProgress(int, string)"/>.
		/// </summary>
		internal void OnBackgroundProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Progress reports that arrive after cancellation was requested are dropped, so the
			// bar does not move while cancelling.
			if (backgroundWorker.CancellationPending)
				return;

			progressBar.Value = e.ProgressPercentage;
			// Rich user state carries text and a continuous-mode flag; otherwise the user state is
			// read as plain text.
			var userState = e.UserState as WorkUnitUserState;

            if (userState != null)
            {
                progressBar.Text = userState.Text;
                progressBar.SetContinuous(userState.Continuous);
            }
            else
            {
                progressBar.Text = (string)e.UserState;
            }

            // Repaints right away only when the progress bar asks for a forced status update.
            if (progressBar.ForceUpdateStatus())
			{
				RefreshDisplay();
			}

			// Relays the same percentage and text to subscribers of the control's progress event.
			FireProgressChanged(new WorkUnit.ProgressChangedEventArgs(e.ProgressPercentage, progressBar.Text));
		}

		internal void RefreshDisplay()
		{
			// With hardware acceleration the back buffer is painted and swapped at once; otherwise
			// the control is invalidated and repainted later.
			if (ControlInfo.isHardwareAccelerated)
			{
				PaintBackBuffer();
				SwapBuffers();
			}
			else
			{
				Invalidate();
			}
		}

		/// <summary>
		/// Handles the RunWorkerCompleted event of the <see cref="BackgroundWorker"/> class.
		/// It occurs after <see cref="ReadFileAsync.DoWork()"/>, <see cref="WriteFileAsync.DoWork()"/> and <see cref="RegenerationAsync.DoWork()"/> have completed,
		/// due to an exception, cancellation, or normal completion.
		/// </summary>
		internal void OnBackgroundRunCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		  // Runs for success, failure and cancellation alike, so the progress bar and taskbar
		  // cleanup happen in every case.
		  progressBar.ViewportIndex = 0;

			if (progressBar.Visible == false || progressBar.StyleMode == ProgressBar.styleType.Circular || progressBar.StyleMode == ProgressBar.styleType.Speedometer)
			{
				ActiveViewport().RemoveToolBarButton();
			}

			progressBar.ReleaseOwner(this);

            // An error takes priority over cancellation, and success is assumed only when neither
            // is set.
            if (e.Error != null)
            {
                // An error has occurred in the work unit execution.
                workUnit.WorkFailed(this);
                FireWorkFailed(new WorkFailedEventArgs(workUnit, e.Error));
            }
            else if (e.Cancelled)
            {
                // The work has been cancelled.
                workUnit.WorkCancelled(this);
	            // Cancellation calls the unit's own handler first, then raises the control's
	            // event.
	            FireWorkCancelled(new WorkUnitEventArgs(workUnit));
            }
            else
            {
                // The work has been completed.
                workUnit.WorkCompleted(this);

                // If the this is the viewing thread after the work completed signal "100% completed".
                FireProgressChanged(new WorkUnit.ProgressChangedEventArgs(100));

                // Raises the WorkCompleted event.

                FireWorkCompleted(new WorkCompletedEventArgs(workUnit));
            }

            // By the time this handler runs the worker is no longer busy, so the field is cleared
            // unless a handler above started a new unit, which must not be lost.
            if (!IsBusy)
				workUnit = null;

			// The view is refreshed after every outcome unless the control is printing.
			if (!IsPrinting)
				RefreshView();
		}

		/// <summary>
		/// Occurs when the background work has completed.
		/// </summary>
		[Category("Workspace"), Description("Occurs when the background work has completed.")]
		public event WorkUnit.WorkCompletedEventHandler WorkCompleted;

		/// <summary>
		/// Occurs when the background work is cancelled.
		/// </summary>
		[Category("Workspace"), Description("Occurs when the background work is cancelled.")]
		public event WorkUnit.WorkCancelledEventHandler WorkCancelled;

		/// <summary>
		/// Occurs when the background work has failed.
		/// </summary>
		[Category("Workspace"), Description("Occurs when the background work has failed.")]
		public event WorkUnit.WorkFailedEventHandler WorkFailed;
		#endregion
		#region event firing methods
		/// <summary>
		/// Raises the <see cref="WorkCompleted"/> event
		/// when the work has been completed.
		/// </summary>
		protected void FireWorkCompleted(WorkCompletedEventArgs e)
		{
			// Raised only when there are subscribers; with none, nothing happens.
			if (WorkCompleted != null)
				WorkCompleted(this, e);
		}

		/// <summary>
		/// Raises the <see cref="WorkCancelled"/> event
		/// when the work has been cancelled.
		/// </summary>
		protected void FireWorkCancelled(WorkUnitEventArgs e)
		{
			// Raised only when there are subscribers.
			if (WorkCancelled != null)
				WorkCancelled(this, e);
		}

		/// <summary>
		/// Raises the <see cref="WorkFailed"/> event
		/// when the work has failed to be completed.
		/// </summary>
		protected void FireWorkFailed(WorkFailedEventArgs e)
		{
			// Raised only when there are subscribers.
			if (WorkFailed != null)
				WorkFailed(this, e);
		}
		#endregion

		#endregion
		#region Animation

		/// <summary>
		/// Same test as IsAnimationRunning: a live timer means an animation is running.
		/// </summary>
		internal bool HasAnimationTimer()
		{
			return RedrawTimer != null;
		}

		public Bitmap RenderToBitmap(Size bitmapSize)
		{
			// Defaults to drawing the background.
			return RenderToBitmap(bitmapSize, true);
		}

		public Bitmap RenderToBitmap(Size bitmapSize, bool drawBackground, bool hdwAcceleration = true)
		{
			// Defaults the line weight factor to 0.
			return RenderToBitmap(bitmapSize, 0, drawBackground, hdwAcceleration);		
		}

		public Bitmap RenderToBitmap(Size bitmapSize, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
		{
			// Renders through the active viewport.
			return ActiveViewport().RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		internal void DrawTexture2(TextureBase texture, Rectangle bounds, bool drawBorder, bool useLinearFilter, float zValue)
		{
			// Draws the texture on screen through the active viewport at the given depth.
			ActiveViewport().DrawTextureOnScreen(texture, bounds, zValue, drawBorder, useLinearFilter, false);
		}


		public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, bool drawBackground, bool hdwAcceleration)
		{
			// Defaults the line weight factor to 0 for the rectangle overload.
			return RenderToBitmap(rectangle, bitmapSize, 0, drawBackground, hdwAcceleration);
		}

		public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, float lineWeightFactor, bool drawBackground, bool hdwAcceleration=true)
		{
			// The extra false is passed to the viewport's rectangle overload.
			return ActiveViewport().RenderToBitmap(rectangle, bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration, false);
		}

		public Bitmap RenderToBitmap(float drawScaleFactor)
		{
			// Defaults to drawing the background.
			return RenderToBitmap(drawScaleFactor, true);
		}

		public Bitmap RenderToBitmap(float drawScaleFactor, bool drawBackground, bool hdwAcceleration = true)
		{
			// Defaults the line weight factor to 0.
			return RenderToBitmap(drawScaleFactor, 0, drawBackground, hdwAcceleration);
		}

		public Bitmap RenderToBitmap(float drawScaleFactor, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
		{
			// Makes sure viewports exist before the active one is used.
			EnsureViewportsExist();

			return ActiveViewport().RenderToBitmap(drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		public Bitmap RenderToBitmap(Rectangle rectangle, float drawScaleFactor, bool drawBackground, bool hdwAcceleration = true)
		{
			return RenderToBitmap(rectangle, drawScaleFactor, 0, drawBackground, hdwAcceleration);
		}
						
		public Bitmap RenderToBitmap(Rectangle rectangle, float drawScaleFactor, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
		{
			// The integer rectangle is converted to floating point for the viewport call.
			return ActiveViewport().RenderToBitmap((RectangleF)rectangle, drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		public void WriteToFileRaster(float drawScaleFactor, string filePath, ImageFormat format)
		{
			// Defaults to drawing the background.
			WriteToFileRaster(drawScaleFactor, filePath, format, true);
		}

		public void WriteToFileRaster(float drawScaleFactor, string filePath, ImageFormat format, bool drawBackground, bool hdwAcceleration = true)
		{
			// Defaults the line weight factor to 0.
			WriteToFileRaster(drawScaleFactor, 0, filePath, format, drawBackground, hdwAcceleration);
		}

		public void WriteToFileRaster(float drawScaleFactor, float lineWeightFactor, string filePath, ImageFormat format, bool drawBackground, bool hdwAcceleration = true)
		{
			// Writes the raster image through the active viewport.
			ActiveViewport().WriteToFileRaster(drawScaleFactor, lineWeightFactor, filePath, format, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Exports a hidden-lines vector drawing of the active viewport to a file, scaled to fit or
		/// at the current scale.
		/// </summary>
		public void WriteToFileVector(bool fit, string filePath, bool async = true)
		{
			EnsureViewportsExist();

			// Silhouettes use a 3-pixel black pen, edges and wires 1-pixel pens.
			System.Drawing.Pen silhouettePen = new System.Drawing.Pen(Color.Black, 3);
			System.Drawing.Pen edgePen = new System.Drawing.Pen(Color.Black, 1);
			System.Drawing.Pen wirePen = new System.Drawing.Pen(Color.Black, 1);
			HiddenLinesViewOnFile hlv = new HiddenLinesViewOnFile(new HiddenLinesViewSettingsEx(ActiveViewport(), this, fit ? hiddenLinesViewType.fitDrawing : hiddenLinesViewType.mantainScale, null) { PenSilhouette = silhouettePen, PenEdge = edgePen, PenWire = wirePen }, filePath);
            // Asynchronous export goes through StartWork, so it throws if other work is running;
            // otherwise it runs on the calling thread.
            if (async)
			    StartWork(hlv);
            else
                DoWork(hlv);

		}

		/// <summary>
		/// Determines whether the animation is running.
		/// </summary>
		/// <returns></returns>
		internal bool IsAnimationRunning()
		{
			// The timer reference alone marks a running animation; StopAnimation nulls it.
			return RedrawTimer != null;
		}

		/// <summary>
        /// Starts the animation timer.
        /// </summary>
        internal void StartAnimation(int? _timerInterval, int? _animationTime)
        {
	        // Lifted comparisons on null are false, so a missing value keeps the stored interval;
	        // -1 is accepted and, as a timer period, means a single tick.
	        if (_timerInterval >= -1)
		        PixelHeight = (int)_timerInterval;

	        // Only a positive animation time sets a limit; null or non-positive values keep the
	        // previous one.
	        if (_animationTime > 0)
		        workProgress = (int)_animationTime;

	        // A second start while a timer exists only updates the values above and creates no new
	        // timer.
	        if( RedrawTimer == null )
            {
                // Create a timer that tracks how often we should redraw our
                // scene.
                RedrawTimer = new System.Threading.Timer(OnAnimationTimerTick, null, 0, PixelHeight);
            }

        }

        /// <summary>
        /// Stops the animation timer.
        /// </summary>
        internal void StopAnimation(bool skipRefresh = false)
        {
            // Locked so a tick in progress cannot animate entities while the timer is being torn
            // down.
            lock (syncRoot)
            {
                if (RedrawTimer != null)
                {
                    RedrawTimer.Dispose();
                    RedrawTimer = null;
                }

                // Resets the limit to -1, disabling the automatic stop, and the counter to 0 so
                // the next start begins from zero.
                workProgress = -1;
                PixelDepth = 0;

	            // Timer callbacks pass skipRefresh and schedule their own invalidation on the
	            // dispatcher instead.
	            if (!skipRefresh)
		            Invalidate();
            }
        }

        /// <summary>
        /// Advances the animation whenever the timer ticks and asks the control to redraw.
        /// </summary>
        /// <param name="stateInfo">Object containing application-defined information about the tick event.</param>
        protected virtual void OnAnimationTimerTick(object stateInfo)
        {
	        // Advances the counter by PixelWidth each tick; e.g. with PixelWidth 10 and
	        // workProgress 100, starting from 0, the animation stops on the 11th tick at 110.
	        PixelDepth += PixelWidth;

	        if (workProgress > 0)
	        {
		        if (PixelDepth > workProgress)
		        {
					// Stops without refreshing because this runs on a timer thread; the repaint is
					// posted to the UI dispatcher.
					StopAnimation(true);
					Dispatcher.BeginInvoke(new System.Action(Invalidate));
					return;
		        }
	        }


			// Kicks off refresh of all the entities that need animation
	        lock (syncRoot)
	        {
		        // A Threading.Timer callback can still run after Dispose, so a tick that arrives
		        // after StopAnimation does nothing.
		        if (RedrawTimer == null)
			        return;

				// Every entity of every block in both block collections receives the current
				// counter value.
				for (int i = 0; i < Blocks.Count; i++)
				{
					for (int j = 0; j < Blocks[i].Entities.Count; j++)
					{
						((IEntityInternal)Blocks[i].Entities[j]).Animate(PixelDepth);
					}
				}

				for (int i = 0; i < Blocks2.Count; i++)
				{
					for (int j = 0; j < Blocks2[i].Entities.Count; j++)
					{
						((IEntityInternal)Blocks2[i].Entities[j]).Animate(PixelDepth);
					}
				}
	        }

	        // Forces the control to redraw on the UI thread.
	        if (!Dispatcher.CheckAccess())
	        {
		        Dispatcher.BeginInvoke(new System.Action(Invalidate));
	        }
	        else
	        {
		        Invalidate();
	        }
        }

		#region Image/Vector
		/// <summary>
		/// Copies the current view to clipboard.
		/// </summary>
		public void CopyToClipboardRaster(Size bitmapSize)
		{
			// Defaults to drawing the background.
			CopyToClipboardRaster(bitmapSize, true);
		}

		public void CopyToClipboardRaster(Size bitmapSize, bool drawBackground, bool hdwAcceleration = true)
		{
			// Defaults the line weight factor to 0.
			CopyToClipboardRaster(bitmapSize, 0, drawBackground, hdwAcceleration);
		}

		public void CopyToClipboardRaster(Size bitmapSize, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
		{
			Bitmap bmp = RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
			// The bitmap is disposed once the clipboard call returns.
			Clipboard.SetImage(bmp);
			bmp.Dispose();
		}

		/// <summary>
		/// Copies the current view to clipboard.
		/// </summary>
		public void CopyToClipboardRaster()
		{
			// Copies at scale 1.
			CopyToClipboardRaster(1);
		}

		/// <summary>
		/// Copies the current view to clipboard.
		/// </summary>
		public void CopyToClipboardRaster(float drawScale)
		{
			// Defaults the line weight factor to 0.
			CopyToClipboardRaster(drawScale, 0);
		}

		public void CopyToClipboardRaster(float drawScale, float lineWeightFactor)
		{
			// Always draws the background and requests hardware acceleration.
			ActiveViewport().CopyToClipboardRaster(drawScale, lineWeightFactor, true, true);
		}

		/// <summary>
		/// Copies the current view to clipboard.
		/// </summary>
		public void CopyToClipboardVector(bool fit)
		{
			// Makes sure viewports exist before the active one is used.
			EnsureViewportsExist();

			// The silhouette pen is 4 pixels wide here, against 3 for file export.
			System.Drawing.Pen silhouettePen = new System.Drawing.Pen(Color.Black, 4);
			System.Drawing.Pen edgePen = new System.Drawing.Pen(Color.Black, 1);
			System.Drawing.Pen wirePen = new System.Drawing.Pen(Color.Black, 1);
			HiddenLinesViewOnClipboard hlv = new HiddenLinesViewOnClipboard(new HiddenLinesViewSettingsEx(ActiveViewport(), this, fit ? hiddenLinesViewType.fitDrawing : hiddenLinesViewType.mantainScale, null) { PenSilhouette = silhouettePen, PenEdge = edgePen, PenWire = wirePen });
			// Always runs as background work, so this throws if another unit is running.
			StartWork(hlv);
		}
		#endregion

        /// <summary>
        /// Samples the curves starting at startIndex into a closed point contour using fast
        /// flat-mesh sampling, optionally reversed.
        /// </summary>
        [Obsolete("Use Mesh.CreatePlanar() method instead.")]
		public static Point3D[] MakeLoop(System.Collections.Generic.IList<ICurve> curveList, int startIndex, double chordalError, bool reverse)
		{
            return BuildContourPoints(curveList, startIndex, chordalError, SamplingMode.FastFlatMesh, reverse);
		}

		#endregion
    }
}
