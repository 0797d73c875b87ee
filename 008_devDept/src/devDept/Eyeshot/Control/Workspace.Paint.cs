/*
 * Loads the bundled sample scenes into each kind of workspace, drives the viewport toolbars, and
 * renders the 3D scene into one or more viewports. A paint goes from MarkForRedraw or PaintFrame
 * through RenderScene, which builds a DrawSceneParams, picks the entity list in
 * PrepareSceneEntities, clears the background, draws each viewport and ends in FinishDrawing with
 * overlays and the buffer swap. The methods share state: IsWorkerBusy marks the non-active
 * viewports as stale, lastViewportActive records the last viewport painted alone, and
 * progressiveScene counts progressive-drawing batches. The render context must be made current
 * before any drawing call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using System.Windows.Media;
using Brushes = System.Drawing.Brushes;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using MouseButtons = System.Windows.Forms.MouseButtons;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		/// <summary>
		/// For every BlockReference in the list, each attribute reference flagged for
		/// synchronization is refreshed from the Attribute definition in its block whose Tag equals
		/// the dictionary key. References with no matching definition are left unchanged, and the
		/// block is looked up only when a flagged attribute exists.
		/// </summary>
		internal static void SyncBlockAttributes(BlockKeyedCollection blocks, IList<Entity> entities)
		{
			foreach (Entity item in entities)
			{
				if (item is BlockReference block)
				{
					foreach (KeyValuePair<string, AttributeReference> attribPair in block.Attributes)
					{
						AttributeReference att = attribPair.Value;
						if (att.needsSynchronization)
						{
							Entity attDef = blocks[block.BlockName].Entities.FirstOrDefault(
								e1 => e1 is Entities.Attribute a && a.Tag == attribPair.Key);

							if (attDef != null)
								att.SynchronizeAttributes(attDef as Entities.Attribute);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null here, so the toolbar helpers below do nothing unless a derived workspace
		/// overrides this.
		/// </summary>
		internal virtual ToolBar GetViewportToolBar(Viewport viewport)
		{
			return null;
		}

		/// <summary>
		/// Returns null here, so AddToolBar returns at once unless a derived workspace supplies a
		/// toolbar.
		/// </summary>
		internal virtual ToolBar CreateDefaultToolBar()
		{
			return null;
		}

		internal void AddToolBar(Viewport viewport)
		{
			var toolBar = CreateDefaultToolBar();

			if (toolBar == null)
				return;

			// An empty or missing collection is replaced by one holding only the default toolbar.
			// Otherwise it is inserted at index 1, which exists in this branch, so the first
			// toolbar stays at index 0 and a second copy is never added.
			if (viewport.ToolBars == null || viewport.ToolBars.Count == 0)
				viewport.ToolBars = new ObservableCollection<ToolBar> { toolBar };
			else if (GetViewportToolBar(viewport) == null)
				viewport.ToolBars.Insert(1, toolBar);

			// A new toolbar starts in the idle state: start shown, pause hidden.
			SetStartButtonVisibility(viewport, true);
		}

		/// <summary>
		/// True shows the start button and hides the pause button; false does the opposite. A
		/// toolbar without one of these buttons just skips that button.
		/// </summary>
		internal void SetStartButtonVisibility(Viewport viewport, bool result)
		{
			var toolBar = GetViewportToolBar(viewport);

			if (toolBar != null)
			{
				ToolBarButton[] buttons = toolBar.Buttons.ToArray();

				ToolBarButton playButton = buttons.FirstOrDefault(b => b is StartToolBarButton);
				if (playButton != null)
					playButton.Visible = result;

				ToolBarButton pauseButton = buttons.FirstOrDefault(b => b is PauseToolBarButton);
				if (pauseButton != null)
					pauseButton.Visible = !result;
			}
		}

		/// <summary>
		/// Pause buttons always get the opposite state of the others, so when result is true every
		/// button except pause is enabled.
		/// </summary>
		private protected void SetToolBarButtonsEnabled(Viewport viewport, bool result)
		{
			var toolBar = GetViewportToolBar(viewport);

			if (toolBar != null)
			{
				foreach (ToolBarButton button in toolBar.Buttons)
				{
					if (button is PauseToolBarButton)
						button.Enabled = !result;
					else
						button.Enabled = result;
				}
			}
		}

		internal void InitializeComponents()
		{
			components = new System.ComponentModel.Container();
			PrintJob = new System.Drawing.Printing.PrintDocument();
			// The print document forwards each page to OnPrintPage.
			PrintJob.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintPage);
			//backgroundWorker
			backgroundWorker = new System.ComponentModel.BackgroundWorker();
			// The worker handlers are kept in fields as well as attached below.
			doWorkHandler = new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorkerDoWork);

			this.progressChangedHandler = new System.ComponentModel.ProgressChangedEventHandler(this.OnWorkerProgressChanged);

			this.runWorkerCompletedHandler = new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnWorkerRunCompleted);

			backgroundWorker.WorkerReportsProgress = true;
			backgroundWorker.WorkerSupportsCancellation = true;
			backgroundWorker.DoWork += doWorkHandler;
			backgroundWorker.ProgressChanged += progressChangedHandler;
			backgroundWorker.RunWorkerCompleted += runWorkerCompletedHandler;

			// NaN width and height leave sizing to the layout, and Stretch.Fill fills the space
			// given.
			this.Height = Double.NaN;
			this.Width = Double.NaN;
			this.Stretch = Stretch.Fill;
		}

		/// <summary>
		/// Creates default entities.
		/// </summary>
		internal static void LoadSample(Workspace workspace)
		{
			// Drawing, Manufacture and Simulation are tested first. Any other workspace is passed
			// on as a Design, with no drawing to fill.
			if (workspace is Drawing drawing)
				LoadDrawingSample(drawing);
			else if (workspace is Manufacture manufacture)
				LoadManufactureSample(manufacture);
			else if (workspace is Simulation simulation)
				LoadSimulationSample(simulation);
			else
				LoadDesignSample(workspace as Design, null);
		}

		internal static void LoadDrawingSample(Drawing drawing)
		{
			try
			{
				// The reader below needs a render context, so the control is created first if it
				// has none.
				if (drawing.renderContext == null)
					drawing.CreateControl();

				if (drawing.Sheets == null)
					drawing.Sheets = new SheetKeyedCollection();

				// The embedded sample is read into memory and DoWork runs on the calling thread.
				// The camera stored in the file is ignored for drawings.
				devDept.Eyeshot.Translators.ReadFile readFile = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(ConstraintImageLoader.GetDesignSample()), false, contentType.GeometryAndTessellation);
				readFile.RestoreCamera = false;
				readFile.DoWork();
				((ReadFileAsyncWithDrawing)readFile).AddTo(drawing);

				// Shows the first sheet of the loaded sample and queues a repaint.
				drawing.ActiveSheetIndex = 0;
				drawing.Invalidate();
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so a failed load can leave the drawing
				// partly filled.
				Logger.Instance.Error(drawing.InstanceId, ResourceStrings.GetString(984986074), ex);
			}
		}

		internal static void LoadDesignSample(Design design, Drawing drawing)
		{
			try
			{
				// The Tag flag is read and cleared, so it takes effect on one load only and also
				// decides whether the stored camera is used.
				bool restoreCamera = ConsumeSampleFlag(design, true);

				// Labels, entities and materials are cleared first, so the sample replaces the
				// current content instead of adding to it.
				design.ActiveViewport.Labels.Clear();

				design.Entities.Clear();
				design.Materials.Clear();

				if (drawing != null)
				{
					drawing.Clear();
				}

				devDept.Eyeshot.Translators.ReadFile readFile = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(ConstraintImageLoader.GetDesignSample()), false, contentType.GeometryAndTessellation);
				readFile.RestoreCamera = restoreCamera;
				readFile.DoWork();
				((ReadFileAsync)readFile).AddTo(design);

				if (restoreCamera)
				{
					HideHelperLighting(design);
				}

				// The same reader also fills the linked drawing, so both show content from the one
				// sample file.
				if (drawing != null)
				{
					((ReadFileAsyncWithDrawing)readFile).AddTo(drawing);
					drawing.Invalidate();
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(design.InstanceId, ResourceStrings.GetString(984986096), ex);
			}
		}

		private static bool ConsumeSampleFlag(Workspace workspace, bool setToNull)
		{
			// Only a Tag whose string form equals the resource string counts. A null Tag gives
			// false.
			bool restoreCamera = (bool)(workspace.Tag != null && workspace.Tag.ToString().Equals(ResourceStrings.GetString(984986000)));

			// Every caller shown passes true, so the flag is consumed on each read.
			if (setToNull)
			{
				workspace.Tag = null;
			}

			return restoreCamera;
		}

		private static void HideHelperLighting(Design design)
		{
			// Gives the grid fixed limits instead of auto size: -100 to 100 on both axes with step
			// 10, so 20 by 20 cells. Each helper object is null-checked, and lighting is turned
			// off on all of them.
			if (design.ActiveViewport.Grid != null)
			{
				design.ActiveViewport.Grid.AutoSize = false;
				design.ActiveViewport.Grid.Min = new Point2D(-100, -100);
				design.ActiveViewport.Grid.Max = new Point2D(100, 100);
				design.ActiveViewport.Grid.Step = 10;
				design.ActiveViewport.Grid.Lighting = false;
			}

			if (design.ActiveViewport.OriginSymbol != null)
			{
				design.ActiveViewport.OriginSymbol.Lighting = false;
			}

			if (design.ActiveViewport.CoordinateSystemIcon != null)
			{
				design.ActiveViewport.CoordinateSystemIcon.Lighting = false;
			}

			if (design.ActiveViewport.ViewCubeIcon != null)
			{
				design.ActiveViewport.ViewCubeIcon.Lighting = false;
			}
		}

		internal static void LoadManufactureSample(Manufacture manufacture)
		{
			try
			{
				bool restoreCamera = ConsumeSampleFlag(manufacture, true);

				manufacture.ActiveViewport.Labels.Clear();

				manufacture.Entities.Clear();
				manufacture.Materials.Clear();

				devDept.Eyeshot.Translators.ReadFile readFile = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(ConstraintImageLoader.GetManufactureSample()), false, contentType.GeometryAndTessellation);
				readFile.RestoreCamera = restoreCamera;
				readFile.DoWork();
				((ReadFileAsync)readFile).AddTo(manufacture);

				// Manufacture adds to the shared adjustments: the origin symbol is hidden and the
				// grid is shown.
				if (restoreCamera)
				{
					HideHelperLighting(manufacture);

					if (manufacture.ActiveViewport.OriginSymbol != null)
						manufacture.ActiveViewport.OriginSymbol.Visible = false;

					if (manufacture.ActiveViewport.Grid != null)
						manufacture.ActiveViewport.Grid.Visible = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(manufacture.InstanceId, ResourceStrings.GetString(984986036), ex);
			}
		}

		internal static void LoadSimulationSample(Simulation simulation)
		{
			try
			{
				bool restoreCamera = ConsumeSampleFlag(simulation, true);

				simulation.ActiveViewport.Labels.Clear();

				simulation.Entities.Clear();
				simulation.Materials.Clear();

				devDept.Eyeshot.Translators.ReadFile readFile = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(ConstraintImageLoader.GetSimulationSample()), false, contentType.GeometryAndTessellation);
				readFile.RestoreCamera = restoreCamera;
				readFile.DoWork();
				((ReadFileAsync)readFile).AddTo(simulation);

				if (restoreCamera)
				{
					// The simulation sample is shown shaded without shadows.
					simulation.ActiveViewport.DisplayMode = displayType.Shaded;

					simulation.Shaded.ShadowMode = shadowType.None;

					// Makes sure at least one legend exists, so Legends[0] below is always in
					// range.
					if (simulation.ActiveViewport.Legends == null || simulation.ActiveViewport.Legends.Count == 0)
						simulation.ActiveViewport.Legends = new ObservableCollection<Legend> { new Legend() };

					simulation.ActiveViewport.Legends[0].Lighting = false;

					if (simulation.ActiveViewport.Histogram != null)
						simulation.ActiveViewport.Histogram.Visible = true;

					HideHelperLighting(simulation);
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(simulation.InstanceId, ResourceStrings.GetString(984986036), ex);
			}
		}

		internal void RefreshDrawing()
		{
			// Marks the whole scene dirty, then paints every viewport right away instead of
			// waiting for the queued paint.
			Invalidate();
			PaintAllViewports();
		}

		public void Invalidate()
		{
			// The redraw mark is set before invalidating, so the next paint renders all viewports
			// rather than reusing the back buffer.
			MarkForRedraw();
			base.Invalidate();
		}

		public override void Refresh()
		{
			MarkForRedraw();
			base.Refresh();
		}

		internal void MarkForRedraw()
		{
			// Busy tells PaintFrame that the non-active viewports are stale. -1 means no viewport
			// was painted alone, and the reset restarts progressive drawing from its first batch.
			IsWorkerBusy = true;
			lastViewportActive = -1;
			ResetProgressiveState();
		}

		internal void RedrawActiveViewport()
		{
			PaintFrame(GetActiveViewportIndex());
		}

		internal void PaintFrame(int vpn)
		{
			// Only after MarkForRedraw are the other viewports rendered again. With four viewports
			// and vpn 2, viewports 0, 1 and 3 are rendered here and viewport 2 waits for the
			// queued paint.
			if (IsWorkerBusy)
				RenderOtherViewports(vpn);

			ResetProgressiveState();
			lastViewportActive = vpn;
			IsWorkerBusy = false;

			base.Invalidate();
		}

		private void RenderOtherViewports(int vpn)
		{
			if (Viewports.Count == 0 || renderContext == null)
				return;

			// Rendering calls need this control's context current on the thread.
			renderContext.MakeCurrent();

			if (!IsErrorInPaint())
			{
				for (int i = 0; i < Viewports2.Count; i++)
				{
					if (i != vpn)
					{
						// Invalidating the Z range makes each camera recompute its near and far
						// planes for the current scene.
						Viewports2[i].Camera.InvalidateZRange(true);

						RenderScene(Viewports2[i], 1, GetScaleFactor2(), RectangleF.Empty, false, false, false, true, false, null, true);
					}
				}
			}

			//begin of progressive drawing
			if (progressiveScene == 0)
			{
				// The rendered surface and its depth are captured only when no progressive batch
				// is under way.
				ReadBackBuffer(true, false);
			}

			IsWorkerBusy = false;
		}

		internal void PaintAllViewports()
		{
			if (Viewports.Count == 0 || renderContext == null)
			{
				return;
			}

			renderContext.MakeCurrent();

			renderContext.BeginDraw();
			// Clears the whole surface to white before PaintScene renders every viewport.
			renderContext.ClearColor(Color.White);

			PaintScene(-1);

			IsWorkerBusy = false;
		}

		internal void PaintViewport(int vpn)
		{
			renderContext.BeginDraw();

			// With several viewports the cached back buffer is painted first, so the other
			// viewports show from the cache while only vpn is rendered again.
			if (vpn != -1 && Viewports2.Count > 1)
			{
				PaintBackBuffer2(false);
			}

			IsWorkerBusy = false;

			PaintScene(vpn);

			lastViewportActive = -1;
		}

		/// <summary>
		/// Sizes under 2 pixels in either direction are rejected: 1 by 500 fails, 2 by 2 passes.
		/// </summary>
		internal static bool IsSizeValid(Size size)
		{
			if (size.Width < 2 || size.Height < 2)
				return false;

			return true;
		}

		private void PaintScene(int vpn)
		{
			if (!IsSizeValid(this.Size))
				return;

			// -1 stands for all viewports. RenderScene then gets a null viewport and draws the
			// whole control.
			if (vpn == -1)
			{
				for (int i = 0; i < Viewports2.Count; i++)
				{
					Viewports2[i].Camera.InvalidateZRange(true);
				}
			}
			else
			{
				Viewport viewport = Viewports2[vpn];

				if (viewport == null)
				{
					return;
				}

				viewport.Camera.InvalidateZRange(true);
			}

			if (!IsErrorInPaint())
			{
				RenderScene(vpn == -1 ? null : Viewports2[vpn], 1, GetScaleFactor2(), RectangleF.Empty, false, false, false, true, false, null, true);
			}

			//begin of progressive drawing
			if (progressiveScene == 0)
			{
				ReadBackBuffer(true, false);
			}

			//update depth if needed
			if (renderContext.NeedsToCaptureDepth())
			{
				renderContext.BeginDrawForDepth();

				Viewport activeViewport = GetActiveViewport();
				activeViewport.Camera.useProjectionMatrixForSelected = false;
				RenderScene(activeViewport, 1, GetScaleFactor2(), RectangleF.Empty, false, false, false, true, true, null, true);
				activeViewport.Camera.useProjectionMatrixForSelected = true;

				renderContext.EndDrawForDepth();
			}
		}

		private void ReadBackBuffer(bool captureDepth, bool onlyDepth)
		{
			// Nothing is read while the control or the active viewport has no area. The read
			// covers the whole control size, not just one viewport.
			if (ControlWidth() <= 0 || ControlHeight() <= 0) return;

			Size size = GetActiveViewport().Size;

			if (size.Width <= 0 || size.Height <= 0) return;

			renderContext.ReadSurface(this.Size, captureDepth, multiSampleAndFsaa.IsAntiAliasingEnabled());
		}

		internal void PaintEntitiesWithBlend(Viewport viewport, IList<Entity> entities)
		{
			if (renderContext == null)
				return;

			renderContext.MakeCurrent();

			// Blending is forced opaque and locked, so the render below cannot change it. The
			// usual alpha state is restored after the unlock.
			renderContext.SetState(blendStateType.Opaque);
			renderContext.LockBlendState(true);

			// Passing the entity list makes PrepareSceneEntities keep it as given. The flags ask
			// for a depth-only pass with no overlay and no swap.
			RenderScene(viewport, 1, GetScaleFactor2(), RectangleF.Empty, false, false, false, false, true, entities, true);

			renderContext.LockBlendState(false);
			renderContext.SetState(blendStateType.Alpha);
		}

		internal void PaintBackBuffer2(bool clearBlendedEntities)
		{
			if (ControlWidth() <= 0 || ControlHeight() <= 0 || IsErrorInPaint())
				return;

			// Sets alpha blending, then copies the stored back buffer over the whole control using
			// the active camera.
			renderContext.SetState(blendStateType.Alpha);
			renderContext.PaintBackBuffer(this.Size, GetActiveViewport().Camera, multiSampleAndFsaa.IsAntiAliasingEnabled());
		}

		protected void DrawScene(Viewport viewport, float drawScale, float lineWeightFactor, RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool designTime)
		{
			// Draws without capturing the surface and as a full color pass. The null entity list
			// lets PrepareSceneEntities pick the list.
			RenderScene(viewport, drawScale, lineWeightFactor, zoomRect, drawOverlay, swapBuffer, designTime, false, false, null, true);
		}

		internal void RenderScene(Viewport viewport, float drawScale, float lineWeightFactor, RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool designTime, bool captureSurface, bool zBufferOnly, IList<Entity> entities, bool updateProjectionMatrix)
		{
			// A projection update starts progressive drawing over, because batches already drawn
			// no longer match the view.
			if (updateProjectionMatrix)
				ResetProgressiveState();

			var myParams = new DrawSceneParams()
			{
				Viewport = viewport,
				DrawScale = drawScale,
				LineWeightFactor = lineWeightFactor,
				DrawOverlay = drawOverlay,
				DesignTime = designTime,
				SwapBuffer = swapBuffer,
				ZoomRect = zoomRect,
				CaptureSurface = captureSurface,
				ZBufferOnly = zBufferOnly,
				Entities = entities,
				Blocks = GetMergedBlocks(),
				RenderContext = renderContext,
				Simplify = IsMovingOrBusy(),
				isSketchActive = this is Design dsg ? dsg.SketchManager.Editing : false,
			};

			RenderScene(myParams);
		}

		internal bool CanUseSmallSizeStill(bool simplify)
		{
			// Needs all of these: no shader transparency, a positive SmallSizeStill on the active
			// viewport, no simplification, Turbo off, and a Design workspace.
			return !UseShaderTransparency() && GetActiveViewport().SmallSizeStill > 0 && !simplify && !Turbo.Enabled && this is Design;
		}

		internal void RenderScene(object parameters)
		{
			if (IsErrorInPaint())
				return;

			// The parameter is typed as object, so anything other than a DrawSceneParams fails at
			// this cast.
			DrawSceneParams myParams = (DrawSceneParams)parameters;

			renderContext.MakeCurrent();

			// The error state is checked again after MakeCurrent, before any drawing starts.
			if (IsErrorInPaint())
				return;

			myParams.RenderContext.BeginDraw();

			UpdateBoundingBoxIfDirty();

			PrepareSceneEntities(myParams);

			// The watch starts after entity preparation, so the time fed to UpdateBatchSize covers
			// drawing only.
			drawWatch.Restart();

			renderContext.UpdateActiveLights(LightSources);

			// A null viewport means a whole-control paint, so the background is cleared once here
			// for all viewports.
			if (myParams.Viewport == null)
				DrawBackground(myParams);

			if (Viewports2.Count > 0)
			{
				if (UseShaders && renderContext.ShadersSupported)
					myParams.RenderContext.CheckShadersAndLights(StandardShaders, RenderedDisplaySettings.RealisticShadowQuality, GetActiveViewport().Background);

				// Full pass: at design time every viewport goes through DrawAllViewports.
				// Otherwise the non-active viewports are drawn first and the active one last.
				if (myParams.Viewport == null || (IsWorkerBusy && myParams.SwapBuffer))
				{
					if (myParams.DesignTime)
					{
						DrawAllViewports(myParams);
					}
					else
					{
						for (int vp = 0; vp < Viewports2.Count; vp++)
						{
							if (vp != GetActiveViewportIndex())
							{
								myParams.Viewport = Viewports2[vp];
								DrawViewport(myParams);
							}
						}

						myParams.Viewport = GetActiveViewport();
						DrawViewport(myParams);
					}
				}
				else
				{
					// Partial pass: with several viewports the cached buffer supplies the others
					// and only the requested viewport is drawn.
					if (Viewports2.Count > 1 && !myParams.CaptureSurface && myParams.SwapBuffer)
						PaintBackBuffer2(false);

					DrawViewport(myParams);
				}
			}

			FinishDrawing(myParams);
		}

		private void PrepareSceneEntities(DrawSceneParams myParams)
		{
			// An entity list from the caller is used as given, and all progressive settings are
			// skipped.
			if (myParams.Entities != null)
				return;

			// Progressive drawing needs shader transparency, no simplification, a color pass, run
			// time and a clean flatten cache. While the camera moves with transparency on,
			// separate buffers stay on but progressive drawing is off.
			myParams.isProgressiveDrawing = UseShaderTransparency() && !myParams.Simplify && !myParams.ZBufferOnly && !myParams.DesignTime && !flattenCacheDirty;
			myParams.shouldUseSeparateBuffers = UseShaderTransparency() && !myParams.ZBufferOnly && !myParams.DesignTime;

			if (myParams.shouldUseSeparateBuffers)
				EnsureProgDrawCompositing();

			//begin of progressive drawing
			if (myParams.isProgressiveDrawing || flattenCacheDirty)
			{
				if (myParams.shouldUseSeparateBuffers)
				{
					if (flattenCacheDirty)
						ResetFlattenCache(true);

					// Entity sorting, including the transparency sort, is done only at the first
					// batch, so later batches draw in the same order.
					if (progressiveScene == 0)
					{
						RefreshSortedEntities();
						if (needsTransparencySort)
						{
							SortEntitiesForTransparency2();
							needsTransparencySort = false;
						}
					}
				}
			}

			// An empty scene gets an empty list instead of null.
			if (sceneIsEmpty)
			{
				myParams.Entities = new List<Entity>();
				return;
			}

			// Simplified or separate-buffer passes use HiddenEntities when that list is set;
			// otherwise the visible entity list is used.
			if (myParams.Simplify || myParams.shouldUseSeparateBuffers)
			{
				if (HiddenEntities != null)
				{
					myParams.Entities = HiddenEntities;
					return;
				}
			}

			myParams.Entities = GetVisibleEntityList();
		}

		protected internal virtual void DrawBackground(DrawSceneParams myParams)
		{
			Color c = GetParentBackColor();
			// The color is cleared only on a non-progressive pass or on batch 0, so later batches
			// add to the pixels already drawn. Separate buffers are cleared to transparent black.
			if (!myParams.isProgressiveDrawing || progressiveScene == 0)
			{
				renderContext.ClearColor(c);

				if (ShouldDrawSeparately(myParams))
					renderContext.ProgDrawCompositingBase.ClearAllBuffers(Color.FromArgb(0, 0, 0, 0), true, true);
			}
			else if (myParams.isProgressiveDrawing && IsSelectionLocked)
			{
				// When a later batch runs with the selection locked, the back buffer is painted
				// back instead of clearing.
				PaintBackBuffer2(true);
			}
		}

		private void FinishDrawing(DrawSceneParams myParams)
		{
			if (IsErrorInPaint())
				return;

			if (myParams.isProgressiveDrawing)
			{
				// A progressive batch is read back unless it is a lone first batch that is also
				// the last. Batches that are not last read depth only.
				if (progressiveScene != 0 || !myParams.isLastBatch)
				{
					ReadBackBuffer(true, !myParams.isLastBatch);
					MagnifyingGlass.setMagnifyingGlassUpdate(true);
				}
			}

			if (myParams.DrawOverlay)
			{
				// A Mouse3D highlight is cleared before the overlays are drawn.
				if (this.Mouse3D.IsHighlighting())
				{
					this.Mouse3D.SetHighlight(null);
				}

				DrawOverlays(myParams);
			}

			drawWatch.Stop();
			UpdateBatchSize(myParams);

			renderContext.EndDraw(myParams.SwapBuffer);

			//end of progressive drawing
			if (myParams.isProgressiveDrawing)
			{
				// On the last batch the state is reset. If several batches ran, the mouse hover is
				// replayed, so the pick preview or magnifier matches the finished image.
				if (myParams.isLastBatch)
				{
					bool oldstate = (progressiveScene != 0);
					ResetProgressiveState();

					if (oldstate)
					{
						ReplayMouseHover((Viewport)myParams.Viewport);
					}
				}
				else
				{
					// Otherwise the counter goes up and a repaint is queued to draw the next
					// batch. Batch 0 may also start composition rendering.
					if (progressiveCapture && progressiveScene == 0)
						StartCompositionRendering();

					progressiveScene++;
					base.Invalidate();
				}
			}
		}

		private void ReplayMouseHover(Viewport activeViewport)
		{
			// Runs only in dynamic pick selection or magnifying glass mode.
			if ((ActionMode != actionType.SelectVisibleByPickDynamic) && (ActionMode != actionType.MagnifyingGlass))
				return;

			Point aa = GetMouseClientPosition();
			// Builds a mouse event with no buttons at the current cursor, as if the mouse had just
			// moved there.
			MouseEventArgs mouseEvent = new MouseEventArgs(MouseButtons.None, 0, aa.X, aa.Y, 0);

			// Nothing happens when the cursor is outside the viewport or over its UI.
			if (!activeViewport.Contains(mouseEvent.Location) || IsMouseOverUi(activeViewport, mouseEvent))
				return;

			bool needsRedraw = false;

			if (ActionMode == actionType.SelectVisibleByPickDynamic)
				needsRedraw = ProcessPickSelection(mouseEvent, false, activeViewport, ref needsRedraw);
			else
			{
				MagnifyingGlass.setMagnifyingGlassUpdate(false);
				MagnifyingGlass.UpdateAt(this, mouseEvent.Location);
				needsRedraw = true;
			}

			// The result is shown from the back buffer and swapped, without a full scene render.
			if (needsRedraw)
			{
				PaintBackBuffer();
				SwapBuffers();
			}
		}

		internal bool IsSmoothUICompositingAvailable()
		{
			return renderContext.smoothUICompositing != null && renderContext.smoothUICompositing.IsAvailable();
		}

		private bool IsPaintEnabled()
		{
			return true;
		}

		private static bool IsSketchEditing(IViewportInternal viewport)
		{
			return viewport.parent is Design design && design.SketchManager.Editing;
		}

		internal bool UseSelectionCompositing(IViewportInternal viewport)
		{
			// Either selection color needs alpha below 255, accurate transparency off, a display
			// mode other than Rendered, no sketch editing and an available compositor. A selection
			// alpha of 128 qualifies; 255 does not.
			return UseStaticSelectionCompositing(viewport) || UseDynamicSelectionCompositing(viewport);
		}

		internal bool UseDynamicSelectionCompositing(IViewportInternal viewport)
		{
			return HasDynamicSelectionTransparency() && !AccurateTransparency && viewport.DisplayMode != displayType.Rendered && !IsSketchEditing(viewport) && renderContext.dynamicSelectionCompositing != null && renderContext.dynamicSelectionCompositing.IsAvailable();
		}

		internal bool UseStaticSelectionCompositing(IViewportInternal viewport)
		{
			return HasStaticSelectionTransparency() && !AccurateTransparency && viewport.DisplayMode != displayType.Rendered && !IsSketchEditing(viewport) && renderContext.staticSelectionCompositing != null && renderContext.staticSelectionCompositing.IsAvailable();
		}

		internal bool UseAmbientOcclusionCompositing()
		{
			return IsAmbientOcclusionEnabled() && renderContext.aoCompositing != null && renderContext.aoCompositing.IsAvailable();
		}

		internal bool UseSilhouetteCompositing()
		{
			return renderContext.silhoCompositing != null && renderContext.silhoCompositing.IsAvailable();
		}

		private bool IsAmbientOcclusionEnabled()
		{
			return AmbientOcclusion?.Enabled ?? false;
		}

		private bool HasDynamicSelectionTransparency()
		{
			return Selection.ColorDynamic.A < 255;
		}

		private bool HasStaticSelectionTransparency()
		{
			return Selection.Color.A < 255;
		}

		private void DrawOverlays(DrawSceneParams myParams)
		{
			// Nothing is drawn for a zero-sized control, or in design mode with no viewports.
			if (ControlWidth() < 1 || ControlHeight() < 1 || IsDesignMode() && Viewports2.Count == 0)
				return;

			Viewport viewportForZoomRect = (Viewport)myParams.Viewport;

			isDrawingOverlay = true;

			renderContext.SetState(depthStencilStateType.Default);

			renderContext.SetState(rasterizerStateType.CCW_CullBack, false);
			renderContext.SetShader(shaderType.VertexColor, null);

			// Temporary entities are drawn with the active viewport camera before switching to 2D
			// projection.
			if (TempEntities.Count > 0 && myParams.Viewport != null)
			{
				SetupViewportCamera(GetActiveViewport(), false, myParams.ZoomRect, CameraEyePosType.Both, true);
				DrawTempEntities(myParams);
			}

			RectangleF currZoomRect = myParams.ZoomRect;
			// Sets a pixel-space orthographic projection over the whole control for the sketch and
			// overlay drawing.
			ApplyViewportProjection(currZoomRect, new int[] { 0, 0, Size.Width, Size.Height }, Size, viewportForZoomRect);

			DrawSketchOverlay(myParams);
			DrawOverlay(myParams);

			if (multiSampleAndFsaa.isFsaaAvailable && AntiAliasing)
				renderContext.EnableMultisample(true);

			// A paint of one viewport without swapping draws only that viewport's overlay.
			// Otherwise every viewport gets one, and at design time non-active viewports are also
			// dimmed.
			if (!myParams.SwapBuffer && myParams.Viewport != null)
			{
				DrawViewport2(myParams);
			}
			else
			{
				for (int i = 0; i < Viewports.Count; i++)
				{
					myParams.Viewport = Viewports[i];
					DrawViewport2(myParams);

					if (myParams.DesignTime && i != GetActiveViewportIndex() && !myParams.Thumbnail)
						DrawViewportHighlight(Viewports2[i]);
				}
			}

			RectangleF currZoomRect2 = myParams.ZoomRect;
			// The projection is set again after the per-viewport pass, so the stencil mask and
			// text below use control pixel space whatever that pass left.
			ApplyViewportProjection(currZoomRect2, new int[] { 0, 0, Size.Width, Size.Height }, Size, viewportForZoomRect);

			if (!myParams.Thumbnail)
			{
				int viewportWidth = ControlWidth();
				int viewportHeight = ControlHeight();

				// A non-empty rectangle sets the stencil size instead of the control size.
				if (!myParams.Rectangle.IsEmpty)
				{
					viewportWidth = (int)myParams.Rectangle.Width;
					viewportHeight = (int)myParams.Rectangle.Height;
				}

				DrawStencilMask(new DrawParams(myParams.Viewport, myParams.Blocks), viewportWidth, viewportHeight);
			}

			if (!myParams.IsUIElement)
			{
				BackgroundSettings background = GetActiveViewport().Background;

				// if we are on an empty design we draw some text
				if (sceneIsEmpty)
				{
					// Text offsets follow display scaling: at 150 percent the 30 and 50 pixel
					// offsets become 45 and 75.
					SizeF scalingLevel = UtilityEx.GetScalingLevel();

					Color color = Color.FromArgb(127, background.GetContrastColor());

					DrawText((int)(30 * scalingLevel.Width), ControlHeight() - (int)(50 * scalingLevel.Height), ResourceStrings.GetString(984986195), new Font(ResourceStrings.GetString(984986220), 14), color, Color.Empty, ContentAlignment.TopLeft);
					string add = ResourceStrings.GetString(984986141) + Environment.NewLine + ResourceStrings.GetString(984986165) + Environment.NewLine + ResourceStrings.GetString(984986309);
					DrawText((int)(30 * scalingLevel.Width), ControlHeight() - (int)(80 * scalingLevel.Height), add, new Font(ResourceStrings.GetString(984985860), 14), color, Color.Empty, ContentAlignment.TopLeft);
				}

				if (myParams.RenderContext.Shaders != null)
				{
					// reset show of shaders
					foreach (var shader in myParams.RenderContext.Shaders)
						shader.Value.UpdatedInFrame = false;
				}

				// Borders are drawn only for a normal paint, not for a zoom-rectangle pass, and
				// their bitmaps are rebuilt only when the options ask for it.
				if (BorderOptions != null && myParams.ZoomRect.IsEmpty)
				{
					if (BorderOptions.NeedsUpdate())
						UpdateBorderBitmaps();

					for (int i = 0; i < Viewports.Count; i++)
						Viewports2[i].DrawBorder(BorderOptions.CornerRadius, BorderOptions.Visible, SnapshotBitmap, BorderCornerBitmap, PreviewBitmap, BorderShadowBitmap, BorderEdgeBitmap);
				}
			}

			if (multiSampleAndFsaa.isFsaaAvailable && AntiAliasing)
				renderContext.EnableMultisample(false);

			// Restores depth testing without depth writes and the full-control viewport with depth
			// range 0.001 to 1, the state the rest of the frame expects.
			renderContext.SetState(depthStencilStateType.Enabled | depthStencilStateType.TestOnlyLess | depthStencilStateType.NoWriteDepthBuffer);
			renderContext.SetViewport(new[] { 0, 0, ControlWidth(), ControlHeight() }, 0.001f, 1f);

			isDrawingOverlay = false;

			vpsAndPrsForBlending.Clear();
		}

		private void DrawSketchOverlay(DrawSceneParams drawSceneParams)
		{
			if (this is Design design && design.SketchManager.Editing)
				design.SketchManager.DrawOverlay(drawSceneParams);
		}

		private bool HasMultipleViewports()
		{
			return Viewports.Count > 1;
		}

		internal void ApplyViewportProjection(RectangleF currZoomRect, int[] viewport, Size size, Viewport viewportForZoomRect)
		{
			// Overlays get the depth slice from 0 to 0.001, in front of the scene's range set at
			// the end of DrawOverlays.
			renderContext.SetViewport(viewport, 0f, 0.001f);
			double[] projectionOrtho = devDept.Eyeshot.Camera.myOrtho(renderContext, 0, size.Width, 0, size.Height, -1, 1);

			// A zoom rectangle narrows the projection with a pick matrix built from the given
			// viewport's size, so overlays match the zoomed scene.
			if (!currZoomRect.IsEmpty && viewportForZoomRect != null)
				projectionOrtho = devDept.Eyeshot.Camera.ApplyPickMatrix(renderContext.ComputePickMatrix(currZoomRect, new Size(viewportForZoomRect.Size.Width, viewportForZoomRect.Size.Height), new[] { 0, 0, viewportForZoomRect.Size.Width, viewportForZoomRect.Size.Height }), projectionOrtho);

			renderContext.SetMatrices(projectionOrtho, null);
		}

		private void DrawAllViewports(DrawSceneParams myParams)
		{
			if (Viewports2.Count == 0)
				return;

			// An out-of-range active index is clamped to the last viewport: with 2 viewports,
			// index 5 becomes 1.
			if (GetActiveViewportIndex() >= Viewports2.Count)
				SetActiveViewportIndex(Viewports2.Count - 1);

			DrawBackground(myParams);
			// Design-time paints are always full color passes.
			myParams.ZBufferOnly = false;
			myParams.Simplify = false;

			Viewport vp = (Viewport)myParams.Viewport;

			for (int i = 0; i < Viewports2.Count; i++)
			{
				// Each viewport is resized to the current control height before drawing.
				Viewports2[i].UpdateSize(ControlHeight(), true);

				if (i != GetActiveViewportIndex())
				{
					// Depth is cleared before each viewport, so one viewport's geometry never
					// hides another's.
					renderContext.ClearDepthStencil(true, false, 0);

					myParams.Viewport = Viewports2[i];

					DrawViewport(myParams);
				}
			}

			renderContext.ClearDepthStencil(true, false, 0);
			myParams.Viewport = GetActiveViewport();
			DrawViewport(myParams);

			// The caller's viewport is put back in the parameters, because DrawOverlays reads it
			// later.
			myParams.Viewport = vp;
		}

		private void DrawViewportHighlight(Viewport viewport)
		{
			viewport.ApplyViewport(ControlHeight());

			RenderContextBase renderContext = viewport.owner.renderContext;
			renderContext.SetLighting(false);

			renderContext.SetState(depthStencilStateType.Disabled);

			// A half-transparent quad in the background color is added over the viewport to dim
			// it, with lighting and depth testing off. Alpha blending is restored afterwards.
			renderContext.SetColorWireframe(Color.FromArgb(127, GetParentBackColor()), false);
			Size size = viewport.Size;
			this.renderContext.SetState(blendStateType.Additive);
			renderContext.DrawQuad(new RectangleF(0, size.Height, size.Width, size.Height));
			this.renderContext.SetState(blendStateType.Alpha);
		}
	}
}
