using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Diagnostic;
using System.Diagnostics;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;


namespace devDept.Eyeshot.Control
{
	/// <summary>Base class for all Workspace Controls.</summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
        #region Simulation
        
        internal void SetSimulationTimeLine(SimulationTimeLine timeLine)
        {
            SimulationTimeline = timeLine;
            SimulationTimeline.ParentWorkspace = (Manufacture)this;
        }

        private bool IsSimulationActive()
        {
            return SimulationTimeline.IsSimulationInProgress();
        }

        private void CreateSimulationTimeLine()
        {
            SimulationTimeline = new SimulationTimeLine();
            SimulationTimeline.ParentWorkspace = (Manufacture)this;
            UpdateScene();
        }
        #endregion Simulation

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        /// <summary>Gets or sets a value indicating whether to show mesh normals</summary>
        public bool ShowNormals
		{
			set 
			{
                IsSimulationRunning = value;
			}
			get
			{
				return IsSimulationRunning;
			}
		}

        [Browsable(false)]
        /// <summary>Gets the frames per second computed. This is exclusively a run-time property.</summary>
        public float FramesPerSecond { get { return fps; } }

        /// <summary>Gets or sets a value indicating whether to use wires compilation.</summary>
		[Browsable(false),DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public bool CompileWires
		{
			set
			{
				// Wire compilation is fixed once the window handle, and with it the rendering
				// context, exists. It can only be set before the control is created.
				if (IsHandleCreated)
				{
                    //Serious error, stop execution immediately raising an exception
					string errorMessage = "Cannot change this value when OpenGL is already running.";
					Logger.Instance.Error(InstanceId, errorMessage, null);
                    throw new EyeshotException(errorMessage);
				}
				else
				{
					this.compileWires = value;
				}
			}
			get
			{
				return this.compileWires;
			}
		}

        /// <summary>Sets the FileSerializer to use when copying or pasting between the application instances.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public Type FileSerializerForCopyAndPaste
        {
            set { ControlType = value; }
            get { return ControlType; }
        }

        internal static Microsoft.Win32.RegistryKey OpenRegistryKey(Microsoft.Win32.RegistryKey key, bool create)
        {
            try
            {
                Microsoft.Win32.RegistryKey devDeptOrgSubKey;
                if (create)
                    devDeptOrgSubKey = key.CreateSubKey("SOFTWARE\\Wow6432Node\\devDept");
                else
                {
                    // Look first under the native view, then under the 32-bit redirected node, so
                    // a value written by either bitness is found.
                    devDeptOrgSubKey = key.OpenSubKey("SOFTWARE\\devDept");
                    if (devDeptOrgSubKey == null)
                    {
                        devDeptOrgSubKey = key.OpenSubKey("SOFTWARE\\Wow6432Node\\devDept");
                    }
                }

                return devDeptOrgSubKey;
            }
            catch (Exception)
            {
                // Any registry failure, such as access denied, yields null instead of an
                // exception. Callers must handle a null key.
                return null;
            }
        }

        internal static string ReadRegistryValue(string section, Version version)
        {
            // The using block accepts a null key, so a missing devDept key is handled by the catch
            // below rather than here.
            using (Microsoft.Win32.RegistryKey devDeptOrgSubKey = OpenRegistryKey(Microsoft.Win32.Registry.LocalMachine, false)) //HKEY_LOCAL_MACHINE
            {
                try
                {
                    // The value name is the section plus ".v" and the major version, e.g.
                    // "CompanyName" with version 5.2 reads "CompanyName.v5". If the key could not
                    // be opened it is null, GetValue throws, and null is returned.
                    return (string)devDeptOrgSubKey.GetValue(section + ".v" + version.Major);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        internal static string GetPrimaryInstallPath(Version version)
        {
            // The value is read once and cached in a static field. An empty or missing registry
            // value leaves the cache empty, so the registry is read again on the next call.
            if (string.IsNullOrEmpty(DefaultVertexShaderPath))
                DefaultVertexShaderPath = ReadRegistryValue("CompanyName", version);
            return DefaultVertexShaderPath;
        }

        internal static string GetSecondaryInstallPath(Version version)
        {
            // Same caching rule as GetPrimaryInstallPath: the registry is only read while the
            // cached string is null or empty.
            if (string.IsNullOrEmpty(DefaultPixelShaderPath))
                DefaultPixelShaderPath = ReadRegistryValue("SerialNumber", version);
            return DefaultPixelShaderPath;
        }

        void DrawFixedPipelineScene(DrawSceneParams param)
        {
            if (renderContext.ShadersSupported)
            {
                DrawShadowPasses(param);
            }
            else
            {
                // Without shader support the scene and then its shadow splits are drawn here. Entities are then marked
                // visible for sorted batches or progressive drawing, so later passes do not skip
                // them.
                DrawScene3(param);
                DrawShadowSplits(param, GetDisplayModeSettings(param.Viewport.DisplayMode));

                if (CanUseSortedBatches(param) || param.isProgressiveDrawing)
                {
                    foreach (Entity ent in param.Entities)
                        ent.visibleAndInFrustum = true;
                }
            }
        }

        void DrawShadowPasses(DrawSceneParams param)
        {
            this.renderContext.ProcessLightAttributes(false, param.PlanarReflections);
          
            param.RenderContext.SetupPolygonOffset(true);
            renderContext.EnableShadowMap(0);
            
            int nPasses;
            int[] shaderPasses;
            param.RenderContext.ComputeShaderShadowPasses(out nPasses, out shaderPasses);
            
            // Only the first pass is flagged as first. Later passes are told they are not first so
            // they can blend onto what it drew.
            param.ShaderParams.FirstPass = true;
            param.ShaderParams.NumberOfPasses = nPasses;

            bool storedEnvMapping = RenderedDisplaySettings.EnvironmentMapping;
            Viewport viewport = (Viewport)param.Viewport;
            // With planar reflections, use shaders without environment mapping so reflections are
            // not mapped twice.
            Dictionary<shaderType, IShaderTechnique> shadersListToUse = param.PlanarReflections ? viewport.GetRenderingQualityShadersWithoutEnvironmentMapping() : StandardShaders;
            for (int i = 0; i < nPasses; ++i)
            {
                if(CurrentTransformation != null)
                    param.ShaderParams.BlockRefTransform = CurrentTransformation;

                renderContext.PrepareShadersForShadowPass(i, shaderPasses, shadersListToUse, param.ShaderParams);
                DrawEntitiesPass(param, false, DrawMode.InitializationAndAlphaAccumulation);
                param.ShaderParams.FirstPass = false;                              
                
                // Environment mapping is applied only in the first pass. It is turned off for
                // every later pass and restored after the loop.
                RenderedDisplaySettings.EnvironmentMapping = false;
            }
            // Restore the setting the user had, because the loop has switched it off.
            RenderedDisplaySettings.EnvironmentMapping = storedEnvMapping;

            ShadowMapData.DisableBlending(param.RenderContext);
            // Undo per-pass state: shadow map off, each light back to its own Active flag, polygon
            // offset reset, and textures closed.
            RestoreRenderState(param.RenderContext);
        }

        void RestoreRenderState(RenderContextBase renderContext)
        {
            renderContext.DisableShadowMap();
            for (int i = 0; i < renderContext.ActiveLights.Length; ++i)
                renderContext.SetLightStatus(i, renderContext.ActiveLights[i].Active);
            renderContext.SetupPolygonOffset(true);
            renderContext.CloseTexture(true);
        }

        void DrawShadowSplits(DrawSceneParams param, DisplayModeSettings displayModeSettings)
        {
            bool wiresOrEdges = RenderedDisplaySettings.ShowEdges || RenderedDisplaySettings.ShowInternalWires;
            bool firstDraw = true;
            
            //Draw Shadows
            SetShadowPolygonOffset(false, wiresOrEdges);
            Viewport viewport = (Viewport)param.Viewport;
            // Keep the real near and far planes. Each split overwrites them and they must be
            // restored after the loop.
            double cameraNear = viewport.Camera.Near, cameraFar = viewport.Camera.Far;
            for (int split = 0; split < this.renderContext.NumberOfSplits; ++split)
            {                
                viewport.Camera.useNearOfFirstShadowSplitForSelected = true;
                if (!renderContext.frustumData.SpotLight)
                {
                    // Split n covers the range from split n-1 to split n, and split 0 starts at
                    // the camera near plane. For example, with split positions 10 and 50 the
                    // splits are near–10 and 10–50.
                    viewport.Camera.Near = (split == 0 ? cameraNear : renderContext.GetShadowMapSplitPosition(split - 1));
                    viewport.Camera.Far = (renderContext.GetShadowMapSplitPosition(split));                    
                }

                if (!renderContext.frustumData.SpotLight)
                    viewport.SetViewport(renderContext.GetShadowMapSplitDepth(split), renderContext.GetShadowMapSplitDepth(split+1));
                else viewport.SetViewport(0.001f, 1);//min, max depth values

                viewport.SetTransform(GetHeight(), param.ZoomRect, true);

                // With one split the visibility computed for the main view still applies. With
                // more, each sub-frustum needs its own test.
                if (renderContext.NumberOfSplits > 1)
                {
                    ComputeEntitiesVisibility(CreateVisibilityParams(GetViewportIndex(viewport), param.Entities), param.PlanarReflections, param.Blocks, param.Simplify, param.isProgressiveDrawing);
                }

                this.renderContext.ProcessLightAttributes(true, param.PlanarReflections);
                renderContext.UpdateConstantBufferPerFrame(null);
                DrawShadowSplit(param, displayModeSettings, firstDraw, split, AccurateTransparency ? DrawMode.InitializationAndAlphaAccumulation : DrawMode.FinalDraw);
                
                //Forcing reset to false in case more than one split is used
                inShadowPass = false;
                // Returning here skips the camera restore below. In the spot light case the near
                // and far planes were never changed, but the projection and frustum stay as they
                // were set for the split.
                if (renderContext.frustumData.SpotLight)
                    return;
            }

            viewport.Camera.useNearOfFirstShadowSplitForSelected = false;
            viewport.Camera.Near = cameraNear;
            viewport.Camera.Far = cameraFar;
            viewport.SetTransform(GetHeight(), param.ZoomRect, true);
            // The restored frustum spans from the minimum depth to the end of the last split.
            viewport.SetViewport(0.001f, renderContext.GetShadowMapSplitDepth(renderContext.NumberOfSplits));
        }

        void DrawShadowSplit(DrawSceneParams param, DisplayModeSettings displayModeSettings, bool firstDraw, int split, DrawMode transParameters)
        {
            //Deactivate all shaders from the pipeline to compute the shadow map
            renderContext.PushShader();
            renderContext.SetShader(shaderType.None, null, false);
            DrawEntitiesPass(param, firstDraw, transParameters);
            renderContext.PopShader();
            inShadowPass = true;

            bool stored = false;
            // Environment mapping is suspended while multiple lights cast shadows, then restored.
            if (RenderContextBase.MultipleLightsWithShadows)
            {
                stored = RenderedDisplaySettings.EnvironmentMapping;
                RenderedDisplaySettings.EnvironmentMapping = false;
            }
            DrawLightShadows(param, split, firstDraw, transParameters);
            if(RenderContextBase.MultipleLightsWithShadows)
                RenderedDisplaySettings.EnvironmentMapping = stored;            
        }

        void DrawLightShadows(DrawSceneParams param, int split, bool firstDraw, DrawMode transParameters)
        {
            renderContext.PushDepthStencilState();
            renderContext.SetState(depthStencilStateType.DepthTestLEqualWriteOn | depthStencilStateType.StencilOn);

            renderContext.PrepareLightsForShadow(param.PlanarReflections);
            LightSettings[] tmp = renderContext.ActiveLights;

            for (int i = 0; i < tmp.Length; ++i)
            {
                if (tmp[i].Active && tmp[i].YieldShadow)
                {                   
                    // With multiple shadow lights, each light is switched on alone for its pass.
                    // Otherwise only the first active shadow-casting light is drawn, and the loop
                    // breaks.
                    if(RenderContextBase.MultipleLightsWithShadows)
                        renderContext.SetLightStatus(i, true);                   
                    renderContext.EnableShadowMapForSplitNoShaders(split);
                    DrawEntitiesPass(param, firstDraw, transParameters);
                    // Turn the light off after its pass so the next light's pass is lit by that
                    // light only.
                    renderContext.SetLightStatus(i, false);

                    if (!RenderContextBase.MultipleLightsWithShadows)
                        break;
                }
            }
            param.RenderContext.DisableShadowMap();
            renderContext.PopDepthStencilState();
        }        

        bool ShouldUseShadowMap()
        {
            return renderContext.SupportShadows && (RenderedDisplaySettings.ShadowMode == shadowType.Realistic);
        }
        /// <summary>Create shadow map, including split shadow maps if necessary</summary>
        void DrawShadowCasters(DrawSceneParams param)
        {
            bool force = false;
            // The shadow maps are resized to the control size and the quality setting before any
            // map is drawn.
            renderContext.ResizeShadowMaps(Size, RenderedDisplaySettings.RealisticShadowQuality, ref force);
            Viewport viewport = (Viewport)param.Viewport;
            SetupSceneLighting(viewport, false, RectangleF.Empty, CameraEyePosType.Center, true);
            // Polygon offset is used only when backfaces take the object material, to keep the
            // offset for those faces consistent.
            if (BackfaceOptions.ColorMethod == devDept.Graphics.backfaceColorMethodType.UseObjectMaterial)
                renderContext.SetState(rasterizerStateType.CullClockWise | rasterizerStateType.FillSolid | rasterizerStateType.PolygonOffsetOn);
            else renderContext.SetState(rasterizerStateType.CullClockWise | rasterizerStateType.FillSolid);
            Point3D min, max;
            // The bounds are passed as max then min. The call returns them ordered in min and max.
            Utility.GetBoundingBoxTransformed(null, GetBoundingBoxSettings().Max, GetBoundingBoxSettings().Min, out min, out max);
            
            RenderParams renderParam = new RenderParams(viewport, param.Blocks, param.ShaderParams);
            // The shadow render uses zero line weight, no selection state and no reflections, so
            // casters draw with their plain geometry.
            renderParam.LineWeightFactor = 0;
            renderParam.SelectionLineWeightScaleFactor = 1;
            renderParam.Attributes = new GfxAttributesRendered(Layers);
            renderParam.ParentSelected = false;
            renderParam.SelectionStatus = selectionStatusType.None;
            renderParam.PlanarReflections = false;
            renderParam.shouldUseSeparateBuffers = param.shouldUseSeparateBuffers;
            
            DrawEntitiesParams drawShParam = new DrawEntitiesParams(this, param.Entities, renderParam, param.Simplify);
            drawShParam.DrawParams.ForceGray = false;
            drawShParam.layers = Layers;
            drawShParam.Blocks = param.Blocks;
            drawShParam.isProgressiveDrawing = param.isProgressiveDrawing;
            drawShParam.shouldUseSeparateBuffers = param.shouldUseSeparateBuffers;

            drawShParam.gfxShadowParams = new ShadowMapData.GfxShadowParams
            {
                entMin = min, entMax = max, activeLights = renderContext.ActiveLights, shaders = renderContext.ShadersSupported,
                renderContext = renderContext, camera = viewport.Camera, viewFrame = viewport.GetViewFrame(),
            };
            drawShParam.animating = IsAnimating();
            drawShParam.defaultMaterial = GetDefaultMaterial();
            drawShParam.boundingBox = GetBoundingBoxSettings();

            CreateShadowMaps(drawShParam, GetViewportIndex(viewport));
            // Clear depth after the maps are built, so the view pass does not test against depth
            // from the shadow render.
            renderContext.ClearDepthStencil(true, false, 0);          
        }

        internal bool CreateShadowMapForLight(int splitViewportIndex, int light, bool callDrawForShadowMap, DrawEntitiesParams drawEntitiesParams)
        {
            return renderContext.CreateShadowMap(light, callDrawForShadowMap, drawEntitiesParams.gfxShadowParams, ClippingPlanes, renderContext.ActiveLights, DrawForShadowMapCallback,
                new DrawForShadowMapParams { computeEntitiesVisibilityParams = CreateVisibilityParams(splitViewportIndex, drawEntitiesParams.entList), drawShadowParams = drawEntitiesParams }
            );                
        }

        internal bool CreateShadowMaps(DrawEntitiesParams drawEntitiesParams, int splitViewproInd)
        {
            bool first = true;
            Viewport viewport = Viewports[splitViewproInd];
            renderContext.InitShadowMapData(viewport.Camera, null, viewport.GetViewFrame());
            if (!RenderContextBase.MultipleLightsWithShadows) 
            {
                // In single-light mode only the first shadow-casting light gets a map. If there is
                // none, nothing is created and true is returned.
                int light = drawEntitiesParams.GetFirstShadowLight();
                if (light >= 0) 
                    return CreateShadowMapForLight(splitViewproInd, light, true, drawEntitiesParams);
            }
            else
            {
                for (int i = 0; i < drawEntitiesParams.gfxShadowParams.activeLights.Length; ++i) 
                {
                    if (drawEntitiesParams.gfxShadowParams.activeLights[i].YieldShadow)
                    {
                        // Only the first map created calls draw. The maps after it pass false, and
                        // the first failure stops the loop and returns false.
                        if (!CreateShadowMapForLight(splitViewproInd, i, first, drawEntitiesParams))
                            return false;
                        first = false;
                    } 
                }
            }           
            return true;
        }

        bool DrawForShadowMapCallback(PlaneEquation[] sides, object param)
        {
            DrawForShadowMapParams drawForMapParam = (DrawForShadowMapParams)param;
            // Visibility is recomputed against the light frustum planes, not against the camera
            // frustum.
            ComputeEntitiesVisibility(drawForMapParam.computeEntitiesVisibilityParams, new FrustumParams(Array.ConvertAll(sides, side => new Plane(side)), this, drawForMapParam.drawShadowParams.Blocks), drawForMapParam.drawShadowParams.simplify, drawForMapParam.drawShadowParams.isProgressiveDrawing);
            DrawEntitiesParams parameters = drawForMapParam.drawShadowParams;
            parameters.DrawParams.Attributes = new GfxAttributesRendered(Layers);
            // Start with an empty parent stack and fresh attributes so no block state is carried
            // over from an earlier callback.
            parameters.DrawParams.Parents = new Stack<BlockReference>();

            if(parameters.DrawParams.Transformation != null)
                renderContext.MultMatrixModelView(parameters.DrawParams.Transformation);

            return DrawEntitiesForShadowMap(parameters);
        }

        internal bool DrawEntitiesForShadowMap(DrawEntitiesParams drawEntitiesParams)
        {
            // Draw entity List
            GfxAttributesRendered valueToReset = (GfxAttributesRendered)drawEntitiesParams.DrawParams.Attributes.Clone();
            bool solved = true;
            Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);
            for (int i = 0; i < drawEntitiesParams.entList.Count; i++)
            {
                Entity ent = drawEntitiesParams.entList[i];
                if (!IsEntityDrawable(drawEntitiesParams.simplify, ent, parents))
                    continue;
                if (ent.IsValidForDraw())
                {
                    //Reset our attributes from passed by reference object
                    drawEntitiesParams.DrawParams.Attributes.Assign(valueToReset);
                    drawEntitiesParams.DrawParams.Attributes.ApplyEntityColor(ent, drawEntitiesParams.layers[ent.LayerName], ((RenderParams)drawEntitiesParams.DrawParams).materials);

                    if(ent is BlockReference)
                        solved &= ((BlockReference)ent).DrawTrianglesForShadowMap(drawEntitiesParams);
                    else if (((GfxAttributesRendered)drawEntitiesParams.DrawParams.Attributes).GetRenderMaterial(Materials, drawEntitiesParams.defaultMaterial).Diffuse.A == 255)//better to disable alpha for shadowmaps
                        ent.DrawForShadow((RenderParams)drawEntitiesParams.DrawParams);
                }
            }
            return solved;
        }

        internal void DrawEntitiesForDepthPass(DrawEntitiesParams drawEntitiesParams)
        {
            // Uses the context carried in the params, which may differ from the control's own
            // renderContext.
            RenderContextBase renderContext = drawEntitiesParams.DrawParams.RenderContext;

            // Draw entity List
            GfxAttributesRendered valueToReset = (GfxAttributesRendered)drawEntitiesParams.DrawParams.Attributes.Clone();

            Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);

            //we need specifically to preserve the active wire color
            Color backupWireColor = renderContext.CurrentWireColor;

            for (int i = 0; i < drawEntitiesParams.entList.Count; i++)
            {
                Entity ent = drawEntitiesParams.entList[i];
                
                if (!IsEntityDrawable(drawEntitiesParams.simplify, ent, parents))
                    continue;

                if (ent.IsValidForDraw())
                {
                    //Reset our attributes from passed by reference object
                    drawEntitiesParams.DrawParams.Attributes.Assign(valueToReset);
                    drawEntitiesParams.DrawParams.Attributes.ApplyEntityColor(ent, drawEntitiesParams.layers[ent.LayerName], ((RenderParams)drawEntitiesParams.DrawParams).materials);

                    if (ent is BlockReference)
                        ((BlockReference)ent).Draw(drawEntitiesParams, DrawEntitiesForDepthPass);

                    else if (((GfxAttributesRendered)drawEntitiesParams.DrawParams.Attributes).GetRenderMaterial(Materials, drawEntitiesParams.defaultMaterial).Diffuse.A < 255)
                    {
                        //avoid drawing transparent elements for DepthPass
                    }

                    else
                    {
                        UpdateForceGray(drawEntitiesParams.DrawParams, ent);
                        if (!drawEntitiesParams.DrawParams.ForceGray)
                        {                            
                            renderContext.SetShader(shaderType.VFragWireframe, null, true);
                            Color wiredColor = Color.White;
                            Color unsetColor = Color.Empty;
                            
                            if (ent.IsPolygonal())
                            {
                                // Polygonal entities get an empty wire color, while points and
                                // lines get white below. The color is changed only when it
                                // differs, to avoid redundant state changes.
                                if (renderContext.CurrentWireColor != unsetColor)
                                    renderContext.SetColorWireframe(unsetColor, false);
                                
                                //we assume that the entity is drawed with a shader for fragments that actually does not draw anything
                                ent.DrawForDepthPass(drawEntitiesParams.DrawParams);
                            }
                            else
                            {
                                bool needToRestoreShaderAndRasterizer = false;
                                switch (ent.entityNature)
                                {
                                    case devDept.Eyeshot.Entities.entityNatureType.Point:
                                        // Point and line size changes go on pushed state, which is
                                        // popped after the draw so the size does not leak to the
                                        // next entity.
                                        renderContext.PushRasterizerState();
                                        renderContext.PushShader();
                                        renderContext.SetPointSize(drawEntitiesParams.DrawParams.Attributes.LineWeight, true, false);
                                        needToRestoreShaderAndRasterizer = true;
                                        break;
                                    case devDept.Eyeshot.Entities.entityNatureType.Wire:
                                        renderContext.PushRasterizerState();
                                        renderContext.PushShader();
                                        renderContext.SetLineSize(drawEntitiesParams.DrawParams.Attributes.LineWeight, true, false);
                                        needToRestoreShaderAndRasterizer = true;
                                        break;
                                }
                                if (renderContext.CurrentWireColor != wiredColor)
                                    renderContext.SetColorWireframe(wiredColor, false);

                                ent.DrawForDepthPass(drawEntitiesParams.DrawParams);
                                // Flush buffered lines before popping state, so they draw with
                                // this entity's size and color.
                                renderContext.EndDrawBufferedLines();
                                if (needToRestoreShaderAndRasterizer)
                                {
                                    renderContext.PopRasterizerState();
                                    renderContext.PopShader();
                                }
                            }
                        }
                    }
                }
            }
            renderContext.SetColorWireframe(backupWireColor, false);
        }

        #region Workspace
        /// <summary>Executes a the background work unit.</summary>
        public void DoWork(WorkUnit workUnit)
        {
            // Runs the unit synchronously on the calling thread and completes it at once. No
            // events are raised and IsBusy is not affected.
            workUnit.DoWork();
            workUnit.WorkCompleted(this);
        }

        /// <summary>Gets a value indicating whether the background work is in progress.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy
		{
			get { return backgroundWorker.IsBusy; }
		}

        [ DebuggerBrowsable(DebuggerBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IsWritingFileAsync
        {
            get
            {
                return CurrentWorkUnit is WriteFileAsync;
            }
        }

        /// <summary>Starts a background work.</summary>
        /// <param name="workUnit">Work unit to execute.</param>
		public void StartWork(WorkUnit workUnit)
		{
			// Only one job can run at a time. A second StartWork while busy throws instead of
			// queuing.
			if (!backgroundWorker.IsBusy)
			{
				ProgressIndicator.ViewportIndex = GetActiveViewportIndex();
				ProgressIndicator.SetVisibility(ProgressIndicator.Visible);
                ProgressIndicator.SetCancel(CancelWork,this.Font);
				ProgressIndicator.Value = 0;
				ProgressIndicator.Text = string.Empty;
				// The cancel button goes on the toolbar when the indicator is hidden or uses a
				// circular or speedometer style. OnBackgroundWorkCompleted removes it under the
				// same condition, so the two tests must stay identical.
				if (!ProgressIndicator.Visible || ProgressIndicator.StyleMode == ProgressBar.styleType.Circular || ProgressIndicator.StyleMode == ProgressBar.styleType.Speedometer)
					GetActiveViewport().GetToolBar().Buttons.Add(ProgressIndicator.CancelButton);

				// CurrentWorkUnit must be set before RunWorkerAsync, because
				// OnBackgroundWorkCompleted and IsWritingFileAsync read it rather than the event
				// argument.
				CurrentWorkUnit = workUnit;
				CurrentWorkUnit.ResetProgress();

                if (CurrentWorkUnit is WriteFile)
                    ((WriteFile)CurrentWorkUnit).PrepareEnvironmentData();

                // Dispose the event left by the previous job before creating a new one. The worker
                // always sets the current field, so only one event is live per job.
                if (autoResetEvent != null)
                {
                    autoResetEvent.Dispose();
                    autoResetEvent = null;
                }

                bool isReadFile = CurrentWorkUnit is ReadFile;
                // A ReadFile job starts with the event already signaled, so a wait on it does not
                // block before the worker runs. Other jobs start unsignaled and are released only
                // when OnBackgroundDoWork reaches its finally block.
                autoResetEvent = new AutoResetEvent(isReadFile); // set as initial signaled if it is a readfile

                backgroundWorker.RunWorkerAsync(workUnit);
            }
            else throw new EyeshotException("The background work is in progress.");
        }

        /// <summary>Cancels the background work.</summary>
        public void CancelWork()
        {
            if (IsBusy)
            {
                // Cancellation is requested only. The worker must poll for it, and completion is
                // still reported through OnBackgroundWorkCompleted.
                ProgressBar.AllowCancel(true);
                backgroundWorker.CancelAsync();
            }
        }

        /// <summary>Creates the thread for the background work.</summary>
        private void OnBackgroundDoWork(Object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
                WorkUnit worUnit = (WorkUnit)e.Argument;
                try
                {
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();

                    worUnit.DoWork(worker, e);
                    stopwatch.Stop();
                    // The time is recorded only when DoWork returns normally. If it throws,
                    // ExecutionTime keeps its previous value.
                    worUnit.ExecutionTime = stopwatch.ElapsedMilliseconds;
                }
                finally
            {
                // Signal in finally so that anything waiting on autoResetEvent is released even
                // when DoWork throws or is cancelled. Otherwise a waiter could block forever after
                // a failed job.
                autoResetEvent.Set();
            }
        }

        internal void RefreshDisplay()
        {
            // With hardware acceleration the back buffer is painted and swapped at once. Otherwise
            // a repaint is queued.
            if (ControlData.isHardwareAccelerated)
            {
                PaintBackBuffer();
                SwapBuffers();
            }
            else
            {
                Invalidate();
            }
        }

        internal void OnBackgroundWorkCompleted(object sender,RunWorkerCompletedEventArgs e)
        {
			ProgressIndicator.ViewportIndex = 0;
			// Must match the condition in StartWork that added the cancel button.
			if (!ProgressIndicator.Visible || ProgressIndicator.StyleMode == ProgressBar.styleType.Circular || ProgressIndicator.StyleMode == ProgressBar.styleType.Speedometer)
				GetActiveViewport().RemoveProgressCancelButton();
			ProgressIndicator.SetControl(this);
			// Error is checked before Cancelled, so a job that throws after cancel was requested
			// is reported as failed, not cancelled.
			if (e.Error != null)
			{
				CurrentWorkUnit.WorkFailed(this);
				FireWorkFailed(new WorkFailedEventArgs(CurrentWorkUnit, e.Error));
			}
			else if (e.Cancelled)
			{
				CurrentWorkUnit.WorkCancelled(this);
				FireWorkCancelled(new WorkUnitEventArgs(CurrentWorkUnit));
			}
			else
			{
				CurrentWorkUnit.WorkCompleted(this);
				// Force the progress to 100 on success, since the work unit may finish without
				// having reported it.
				FireProgressChanged(new WorkUnit.ProgressChangedEventArgs(100));
				FireWorkCompleted(new WorkCompletedEventArgs(CurrentWorkUnit));

            }

			// Clear the unit only if no new job has started. A completion handler may call
			// StartWork again, and that new unit must not be dropped.
			if (!IsBusy)
				CurrentWorkUnit = null;

			// If the control is not ready after the job, clear it and repaint so any partial
			// output is not left on screen.
			if (!IsReady())
				ClearAndRepaint();
		}

		/// <summary>Occurs when the background work has completed.</summary>
		[Description("Occurs when the background work has completed."), Category("Workspace")]
		public event WorkUnit.WorkCompletedEventHandler WorkCompleted;

		/// <summary>Occurs when the background work is cancelled.</summary>
		[Description("Occurs when the background work is cancelled."), Category("Workspace")]
		public event WorkUnit.WorkCancelledEventHandler WorkCancelled;

		/// <summary>Occurs when the background work has failed.</summary>
		[Description("Occurs when the background work has failed."), Category("Workspace")]
		public event WorkUnit.WorkFailedEventHandler WorkFailed;

        /// <summary>Raises the WorkCompleted event.</summary>
        protected void FireWorkCompleted(WorkCompletedEventArgs e)
        {
            if (WorkCompleted != null)
                WorkCompleted(this, e);
        }

        /// <summary>Raises the WorkCancelled event.</summary>
        protected void FireWorkCancelled(WorkUnitEventArgs e)
        {
            if (WorkCancelled != null)
                WorkCancelled(this, e);
        }

        /// <summary>Raises the WorkFailed event.</summary>
        protected void FireWorkFailed(WorkFailedEventArgs e)
        {
            if (WorkFailed != null)
                WorkFailed(this, e);
        }
		#endregion

        #region RenderToBitmap

        internal bool HasOffscreenContext()
        {
            // The presence of the redraw timer is the marker for an offscreen context.
            return RedrawTimer != null;
        }

        /// <summary>Creates a bitmap of the specified size from the rendering of the visible entities.</summary>
        /// <param name="bitmapSize">Specifies the resulting bitmap size.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(Size bitmapSize)
        {
            return RenderToBitmap(bitmapSize, true, true);
        }

        /// <summary>Creates a bitmap of the specified size from the rendering of the visible entities.</summary>
        /// <param name="bitmapSize">Specifies the resulting bitmap size.</param>
        /// <param name="drawBackground">Specifies whether to draw the background.</param>
        /// <param name="hdwAcceleration">Specifies whether to use hardware acceleration.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(Size bitmapSize, bool drawBackground, bool hdwAcceleration = true)
        {
            // A line weight factor of 0 is passed on by all the overloads that omit it.
            return RenderToBitmap(bitmapSize, 0f, drawBackground, hdwAcceleration);
        }

        /// <summary>Creates a bitmap of the specified size from the rendering of the visible entities.</summary>
        /// <param name="bitmapSize">Specifies the resulting bitmap size.</param>
        /// <param name="lineWeightFactor">Specifies the factor to multiply each entity line weight.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        /// <param name="drawBackground">Specifies whether to draw the background.</param>
        /// <param name="hdwAcceleration">Specifies whether to use hardware acceleration.</param>
        public Bitmap RenderToBitmap(Size bitmapSize, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            return GetActiveViewport().RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);           
        }

        internal void DrawTextureToBuffer(TextureBase texture, Rectangle rectangle, bool hdwAcceleration, bool drawBackground, float lineWeightFactor)
        {
            GetActiveViewport().StartDrawToBufferExternalTextureWithRect(texture, rectangle, lineWeightFactor, hdwAcceleration, drawBackground, false);
        }
       
        /// <summary>Creates a bitmap of the specified size from the rendering of the visible entities.</summary>
        /// <param name="rectangle">Specifies the rectangle to crop.</param>
        /// <param name="bitmapSize">Specifies the resulting bitmap size.</param>
        /// <param name="drawBackground">Specifies whether to draw the background.</param>
        /// <param name="hdwAcceleration">Specifies whether to use hardware acceleration.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, bool drawBackground, bool hdwAcceleration)
        {
            return RenderToBitmap(rectangle, bitmapSize, 0f, drawBackground, hdwAcceleration);
        }

        /// <summary>Creates a bitmap of the specified size from the rendering of the visible entities.</summary>
        /// <param name="rectangle">Specifies the rectangle to crop.</param>
        /// <param name="bitmapSize">Specifies the resulting bitmap size.</param>
        /// <param name="lineWeightFactor">Specifies the factor to multiply each entity line weight.</param>
        /// <param name="drawBackground">Specifies whether to draw the background.</param>
        /// <param name="hdwAcceleration">Specifies whether to use hardware acceleration.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            return GetActiveViewport().RenderToBitmap(rectangle, bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration, false);
        }

        /// <summary>Creates a bitmap the size of the client area of the workspace from the rendering of the visible entities.</summary>
        /// <param name="drawScaleFactor">Specifies the scale factor used to enlarge the bitmap. 1 means the size of the control.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(float drawScaleFactor)
        {
            return RenderToBitmap(drawScaleFactor, true, true);
        }

        /// <summary>Creates a bitmap the size of the client area of the workspace from the rendering of the visible entities.</summary>
        /// <param name="drawScaleFactor">Specifies the scale factor used to enlarge the bitmap. 1 means the size of the control.</param>
        /// <param name="drawBackground">Specifies whether to draw the background.</param>
        /// <param name="hdwAcceleration">Specifies whether to use hardware acceleration.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(float drawScaleFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            return RenderToBitmap(drawScaleFactor, 0f, drawBackground, hdwAcceleration);
        }

        /// <summary>Creates a bitmap the size of the client area of the workspace from the rendering of the visible entities.</summary>
        /// <param name="drawScaleFactor">Specifies the scale factor used to enlarge the bitmap. 1 means the size of the control.</param>
        /// <param name="lineWeightFactor">Specifies the factor to multiply each entity line weight.</param>
        /// <param name="drawBackground">Specifies whether to draw the background.</param>
        /// <param name="hdwAcceleration">Specifies whether to use hardware acceleration.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(float drawScaleFactor, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            // Viewports are ensured only in this overload before the active one is used.
            EnsureViewports();
            return GetActiveViewport().RenderToBitmap(drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
        }

        /// <summary>Creates a bitmap from the rendering of the visible entities.</summary>
        /// <param name="rectangle">Specifies the rectangle to crop.</param>
        /// <param name="drawScaleFactor">Specifies the scale factor used to enlarge the bitmap. 1 means the size of the control.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(Rectangle rectangle, float drawScaleFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            return RenderToBitmap(rectangle, drawScaleFactor, 0f, drawBackground, hdwAcceleration);
        }

        /// <summary>Creates a bitmap from the rendering of the visible entities.</summary>
        /// <param name="rectangle">Specifies the rectangle to crop.</param>
        /// <param name="drawScaleFactor">Specifies the scale factor used to enlarge the bitmap. 1 means the size of the control.</param>
        /// <param name="lineWeightFactor">Specifies the factor to multiply each entity line weight.</param>
        /// <param name="drawBackground">Specifies whether to draw the background.</param>
        /// <param name="hdwAcceleration">Specifies whether to use hardware acceleration.</param>
        /// <returns>Bitmap containing the entity rendering.</returns>
        public Bitmap RenderToBitmap(Rectangle rectangle, float drawScaleFactor, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            return GetActiveViewport().RenderToBitmap((RectangleF)rectangle, drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
        }
        /// <summary>Creates a bitmap the size of the client area of the control from the rendering of the visible entities and saves the image to the specified file.</summary>
        /// <param name="drawScaleFactor">Specifies the scale factor used to enlarge the bitmap. 1 means the size of the control.</param>
        /// <param name="filePath">A string representing the path of the file where the image will be saved.</param>
        /// <param name="format">ImageFormat to use for image saving.</param>
        public void WriteToFileRaster(float drawScaleFactor, string filePath, ImageFormat format)
        {
            WriteToFileRaster(drawScaleFactor, filePath, format, true, true);
        }       

        #endregion
    }
}
