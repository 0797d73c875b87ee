/*
 * Paints the workspace control and fills it with sample content at design time. Sample loaders
 * read an embedded binary model into a Drawing, Manufacture, Simulation or Design. Invalidate and
 * Refresh mark the scene dirty through IsBackgroundBusy, BackgroundProgressValue and the
 * progressive counters, and RedrawAtIndex and RenderViewport consume that state. Each frame goes
 * through DrawSceneInternal: PrepareEntities picks the entity list, DrawBackground clears,
 * DrawViewport draws each viewport, and FinishDrawing either schedules the next progressive batch
 * or finishes the frame. FinishDrawing also draws overlays in a reserved depth range. Planar
 * reflections are drawn by mirroring the camera about a ground plane and mirroring it back
 * afterwards.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Eyeshot.Translators;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using System.Drawing.Drawing2D;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		internal void InitializeComponents()
		{
            this.Components = new System.ComponentModel.Container();
			// Control setup: it creates the component container, the state object and a background
			// worker that reports progress and can be cancelled. The progress delegate feeds the
			// progress indicator and is wired before any work can start.
			this.CpcState = new CpcState2();

			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.doWorkHandler = new DoWorkEventHandler(OnBackgroundDoWork);
            this.BackgroundProgress = delegate (Object sender, ProgressChangedEventArgs e)
            {
                // Progress reports that arrive after cancellation was requested are dropped, so a
                // cancelled job cannot overwrite the indicator.
                if (backgroundWorker.CancellationPending)
                    return;

                ProgressIndicator.Value = e.ProgressPercentage;

                // UserState is expected to be either a WorkUnitUserState, which also carries the
                // continuous flag, or a plain string used as the indicator text.
                WorkUnitUserState userState = e.UserState as WorkUnitUserState;
                if (userState != null)
                {
                    ProgressIndicator.Text = userState.Text;
                    ProgressIndicator.SetContinuous(userState.Continuous);
                }
                else
                    ProgressIndicator.Text = (string)e.UserState;

                // The scene is repainted only when the indicator asks for it, not on every report.
                if (ProgressIndicator.ShouldWorkHaveRefereshed())
                {
                    RefreshDisplay();
                }

                FireProgressChanged(new WorkUnit.ProgressChangedEventArgs(e.ProgressPercentage, ProgressIndicator.Text));
            };
            this.BackgroundWorkCompleted = new RunWorkerCompletedEventHandler(OnBackgroundWorkCompleted);
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += doWorkHandler;
            this.backgroundWorker.ProgressChanged += BackgroundProgress;
            this.backgroundWorker.RunWorkerCompleted += BackgroundWorkCompleted;

            // The default size of 200 by 200 is well above the 2-pixel minimum that IsValidSize
            // requires, so a new control can render straight away.
            this.Size = new System.Drawing.Size(200, 200);

		}
		internal static void RunEyeshotToolsForSupport()
		{
			// UseShellExecute is set so the address is opened by the system's default handler
			// rather than started as an executable.
			Process.Start (new ProcessStartInfo() { FileName = "https://www.eyeshot.net/useful-tools#debug-info", UseShellExecute = true });
		}
		internal static void LoadDefaultContent(Workspace ws)
		{
			// The workspace's runtime type is tested in this order: Drawing, then Manufacture,
			// then Simulation. Any other workspace is treated as a Design.
			var drawing = ws as Drawing;
			if (drawing != null)
			{
				LoadDrawingSample(drawing);
			}
			else
			{
				var manufacture = ws as Manufacture;
				if (manufacture != null)
				{
					LoadManufactureSample(manufacture);
				}
				else
				{
					var simulation = ws as Simulation;
					if (simulation != null)
						LoadSimulationSample(simulation);
					else
						LoadDesignSample(ws as Design, null);
				}
			}

			if (ws.Parent != null)
			{
				// The alpha is forced to 255 because the parent colour may be translucent and the
				// scene background must be opaque.
				ws.BackColor = Color.FromArgb(255, ws.Parent.BackColor);
				ws.UpdateDesignModeScene();
			}
		}
		internal static void LoadDrawingSample(Drawing dwg)
		{
			try
			{
				// A render context is needed before the file can be added, so the control is
				// created first if it has none.
				if (dwg.renderContext == null)
					dwg.CreateControl();

				if (dwg.Sheets == null)
					dwg.Sheets = new SheetKeyedCollection();

				// The drawing sample never restores the saved camera; the view is set to Top after
				// loading instead.
				ReadFile rf = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(Properties.Resources.EyeshotDesignSample2024), false, contentType.Binary) { RestoreCamera = false };
				rf.DoWork();
				rf.AddTo(dwg);
				// The first sheet is made active so the loaded content shows straight away.
				dwg.ActiveSheetIndex = 0;
				dwg.Invalidate();

				dwg.SetView(viewType.Top, true, false);
			}
			catch (Exception ex)
			{
				Diagnostic.Logger.Instance.Error(dwg.InstanceId, "Could not load Sample Drawing", ex);
			}
		}
		internal static void LoadDesignSample(Design ds, Drawing dwg)
		{
			try
			{
				// The tag marker is read and cleared at once, so only the first load after the
				// marker was set restores the saved camera and applies the grid defaults.
				bool restoreCamera = TakeCameraRestoreFlag(ds, true);

				ds.ActiveViewport.Labels.Clear();
				ds.Entities.Clear();
				ds.Materials.Clear();
				// When a drawing is passed, it is cleared together with the design because the
				// same file is added to both below.
				if (dwg != null)
					dwg.Clear();

				ReadFile rf = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(Properties.Resources.EyeshotDesignSample2024), false, contentType.Binary) { RestoreCamera = restoreCamera };
				rf.DoWork();
				rf.AddTo(ds);

				if (restoreCamera)
				{
					ApplyDesignGridDefaults(ds);
				}

				if (dwg != null)
				{
					// The same ReadFile result is added a second time, this time to the drawing,
					// after it has already been added to the design.
					rf.AddTo(dwg);
					dwg.Invalidate();
				}
			}
			catch (Exception ex)
			{
				Diagnostic.Logger.Instance.Error(ds.InstanceId, "Could not load Sample Design", ex);
			}
		}
		private static bool TakeCameraRestoreFlag(Workspace ws, bool removeTag)
		{
			// The flag is true only when the tag's text matches the marker exactly. A null tag or
			// any other value gives false.
			bool onRuntimeSampleLoad = ws.Tag != null && ws.Tag.ToString().Equals("EyeshotSampleLoadedOnRuntime");
			if (removeTag)
				ws.Tag = null;
			return onRuntimeSampleLoad;
		}
		private static void ApplyDesignGridDefaults(Design ds)
		{
			if (ds.ActiveViewport.Grid != null)
			{
				// AutoSize is turned off so the fixed extents below stay in place. From -100 to
				// 100 with a step of 10 gives 20 cells on each axis.
				ds.ActiveViewport.Grid.AutoSize = false;
				ds.ActiveViewport.Grid.Min = new Point2D(-100, -100);
				ds.ActiveViewport.Grid.Max = new Point2D(100, 100);
				ds.ActiveViewport.Grid.Step = 10;
				// Lighting is turned off on the grid and on the viewport symbols so they keep flat
				// colours in shaded views.
				ds.ActiveViewport.Grid.Lighting = false;
			}
			if (ds.ActiveViewport.OriginSymbol != null)
				ds.ActiveViewport.OriginSymbol.Lighting = false;
			if (ds.ActiveViewport.CoordinateSystemIcon != null)
				ds.ActiveViewport.CoordinateSystemIcon.Lighting = false;
			if (ds.ActiveViewport.ViewCubeIcon != null)
				ds.ActiveViewport.ViewCubeIcon.Lighting = false;
		}
		internal static void LoadManufactureSample(Manufacture mf)
		{
			try
			{
				// Same clear-and-load order as the design sample, but with the manufacture
				// resource.
				bool restoreCamera = TakeCameraRestoreFlag(mf, true);

				mf.ActiveViewport.Labels.Clear();
				mf.Entities.Clear();
				mf.Materials.Clear();

				ReadFile rf = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(Properties.Resources.EyeshotManufactureSample2024), false, contentType.Binary) { RestoreCamera = restoreCamera };
				rf.DoWork();
				rf.AddTo(mf);
				if (restoreCamera)
				{
					ApplyDesignGridDefaults(mf);

					// On top of the design grid defaults, the manufacture sample hides the origin
					// symbol and makes sure the grid is shown.
					if (mf.ActiveViewport.OriginSymbol != null)
						mf.ActiveViewport.OriginSymbol.Visible = false;
					if (mf.ActiveViewport.Grid != null)
						mf.ActiveViewport.Grid.Visible = true;
				}
			}
			catch (Exception ex)
			{
				Diagnostic.Logger.Instance.Error(mf.InstanceId, "Could not load Sample Manufacture", ex);
			}
		}
		internal static void LoadSimulationSample(Simulation sim)
		{
			try
			{
				bool restoreCamera = TakeCameraRestoreFlag(sim, true);

				sim.ActiveViewport.Labels.Clear();
				sim.Entities.Clear();
				sim.Materials.Clear();

				ReadFile rf = new devDept.Eyeshot.Translators.ReadFile(new MemoryStream(Properties.Resources.EyeshotSimulationSample2024), false, contentType.Binary) { RestoreCamera = restoreCamera };
				rf.DoWork();
				rf.AddTo(sim);
				if (restoreCamera)
				{
					// The simulation sample forces a shaded view with no shadows so result colours
					// read clearly.
					sim.ActiveViewport.DisplayMode= displayType.Shaded;
					sim.ShadedDisplaySettings.ShadowMode = shadowType.None;

					// At least one legend is created when the array is null or empty, because
					// index 0 is used on the next line.
					if (sim.ActiveViewport.Legends == null || sim.ActiveViewport.Legends.Length == 0)
						sim.ActiveViewport.Legends = new Legend[] { new Legend() };
					sim.ActiveViewport.Legends[0].Lighting = false;
					if (sim.ActiveViewport.Histogram != null)
					sim.ActiveViewport.Histogram.Visible = true;

					ApplyDesignGridDefaults(sim);
				}
			}
			catch (Exception ex)
			{
				Diagnostic.Logger.Instance.Error(sim.InstanceId, "Could not load Sample Simulation", ex);
			}
		}
		internal void ClearAndRepaint()
		{
			// Marks the scene dirty through the overriding Invalidate, then redraws every viewport
			// at once instead of waiting for the paint message.
			Invalidate();
			ClearAndDraw();
		}

		/// <summary>
		/// Invalidates and schedule a redraw.
		/// </summary>
		public new void Invalidate()
		{
			MarkDirty();

			base.Invalidate();
		}
		/// <summary>
		/// Invalidates and schedule a redraw.
		/// </summary>
		public override void Refresh()
		{
			MarkDirty();

			base.Refresh();
		}
		internal void MarkDirty()
		{
			// A dirty scene means every viewport must be redrawn; -1 in BackgroundProgressValue
			// means no single viewport is pending.
			IsBackgroundBusy = true;
			BackgroundProgressValue = -1;
			ResetProgressiveCounters();
		}
		internal void RedrawCurrent()
		{
			// Redraws only the active viewport, and the others too when the scene was marked
			// dirty.
			RedrawAtIndex(GetActiveViewportIndex());
		}
		internal void RedrawAtIndex(int itemWithin)
		{
			// If the scene is dirty, the viewports other than the target are redrawn first so they
			// do not keep stale images.
			if (IsBackgroundBusy)
			{
				RefreshOtherViewports(itemWithin);
			}

			ResetProgressiveCounters();
			BackgroundProgressValue = itemWithin;
			IsBackgroundBusy = false;
			// base.Invalidate is used on purpose: the overriding Invalidate would call MarkDirty
			// and set IsBackgroundBusy back to true.
			base.Invalidate();
		}
		private void RefreshOtherViewports(int itemWithin)
		{
			if (viewports.Count == 0 || renderContext == null)
				return;

			// The GL context must be current before any draw call; with no viewports or no
			// context, nothing is drawn.
			renderContext.MakeCurrent();

			if (!HasPendingRepaint())
			{
				for (int i = 0; i < Viewports.Count; i++)
				{
					if (i != itemWithin)
					{
						Viewports[i].Camera.InvalidateZRange(true);
						DrawSceneInternal(Viewports[i], 1, GetLineWeightScale(), System.Drawing.RectangleF.Empty, false, false, false, true, false, null, true);
					}
				}
			}

			// The surface is read back only outside a progressive sequence, where FpsCounter is 0.
			if (FpsCounter == 0)
			{
				ReadSurfaceBuffer(true, false);
			}

			IsBackgroundBusy = false;
		}
		internal void ClearAndDraw()
		{
			if (viewports.Count == 0 || renderContext == null)
				return;

			renderContext.MakeCurrent();
			// Clears to white and then renders all viewports, since -1 selects every viewport in
			// RenderViewports.
			renderContext.ClearColor(Color.White);

			RenderViewports(-1);

			IsBackgroundBusy = false;
		}
		internal void RenderViewport(int itemWithin)
		{
			// For one viewport out of several, the saved back buffer is painted first so the other
			// viewports keep their last image and only the target is redrawn.
			if (itemWithin != -1 && Viewports.Count > 1)
			{
				PaintBackBufferFrame(false);
			}
			else
			{
				IsBackgroundBusy = false;
			}

			RenderViewports(itemWithin);

			// Clears the pending viewport index after drawing.
			BackgroundProgressValue = -1;
		}
		internal static bool IsValidSize(Size controlSize)
		{
			// A size below 2 pixels on either side is rejected; for example, 1 by 300 returns
			// false and nothing is rendered.
			if (controlSize.Width < 2 || controlSize.Height < 2)
				return false;
			else
				return true;
		}
		private void RenderViewports(int itemWithin)
		{
			if (!IsValidSize(Size))
				return;

			// -1 means all viewports: every camera's depth range is recomputed and
			// DrawSceneInternal receives a null viewport.
			if (itemWithin == -1)
			{
				for (int i = 0; i < Viewports.Count; i++)
				{
					Viewports[i].Camera.InvalidateZRange(true);
				}
			}
			else
			{
				Viewport v = Viewports[itemWithin];
                if (v == null)
                    return;

				v.Camera.InvalidateZRange(true);
            }

			if (!HasPendingRepaint())
			{
				DrawSceneInternal(itemWithin == -1 ? null : Viewports[itemWithin], 1, GetLineWeightScale(), System.Drawing.RectangleF.Empty, false, false, false, true, false, null, true);
			}

			if (FpsCounter == 0)
				ReadSurfaceBuffer(true, false);

			// When the context needs depth for later use, the active viewport is drawn a second
			// time in z-only mode. useProjectionMatrixForSelected is switched off for that pass
			// and switched back on afterwards.
			if (renderContext.NeedsToCaptureDepth())
			{
				renderContext.BeginDrawForDepth();

				Viewport activeViewport = GetActiveViewport();
				activeViewport.Camera.useProjectionMatrixForSelected = false;
				DrawSceneInternal(activeViewport, 1, GetLineWeightScale(), System.Drawing.RectangleF.Empty, false, false, false, true, true, null, true);
				activeViewport.Camera.useProjectionMatrixForSelected = true;

				renderContext.EndDrawForDepth();
			}
        }
		private void ReadSurfaceBuffer(bool assignDepthMap, bool intermediate)
		{
			// Returns early when the control or the active viewport has zero width or height. The
			// read itself uses the whole control size.
			if (GetWidth() <= 0 || GetHeight() <= 0)
				return;

			Size imgSize = GetActiveViewport().Size;

			if (imgSize.Width <= 0 || imgSize.Height <= 0)
				return;

			renderContext.ReadSurface(Size, assignDepthMap, ControlData.IsAntiAliasingEnabled());
		}
		internal void DrawViewportEntities(Viewport viewport, IList<Entity> entityList)
		{
			if (renderContext == null)
				return;

			renderContext.MakeCurrent();

			// Blending is set to Overlap and locked so the draw call inside cannot change it. It
			// is then unlocked and reset to NoBlend.
			renderContext.SetState(blendStateType.Overlap, false);
			renderContext.LockBlendState(true);

			// These flags select a z-buffer-only pass over the given entity list, without swapping
			// buffers or capturing the surface.
			DrawSceneInternal(viewport, 1, GetLineWeightScale(), System.Drawing.RectangleF.Empty, false, false, false, false, true, entityList, true);

			renderContext.LockBlendState(false);
			renderContext.SetState(blendStateType.NoBlend, false);
		}
		internal void PaintBackBufferFrame(bool assignDepthMap)
		{
			// Skipped when the control has no area or a newer repaint is already waiting, because
			// the saved image would be stale.
			if (GetWidth() <= 0 || GetHeight() <= 0 || HasPendingRepaint())
				return;

			renderContext.SetState(blendStateType.NoBlend, false);

			renderContext.PaintBackBuffer(Size, GetActiveViewport().Camera, ControlData.IsAntiAliasingEnabled());
		}
		protected void DrawScene(Viewport viewport, float drawScale, float lineWeightFactor, System.Drawing.RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool designTime)
		{
			DrawSceneInternal(viewport, drawScale, lineWeightFactor, zoomRect, drawOverlay, swapBuffer, designTime, false, false, null, true);
		}
		internal void DrawSceneInternal(Viewport viewport, float drawScale, float lineWeightFactor, System.Drawing.RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool designTime, bool captureSurface, bool zBufferOnly, IList<Entity> entityList, bool updateSceneMethodAndViewportLists)
		{
			// A new frame that is not a progressive continuation (FpsCounter 0) starts with fresh
			// progressive counters.
			if (updateSceneMethodAndViewportLists && FpsCounter == 0)
				ResetProgressiveCounters();

			DrawSceneParams scParams = new DrawSceneParams()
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
				Entities = entityList,
				Blocks = GetAllBlocks(),
				RenderContext = renderContext,
				Simplify = IsMovingOrDragging() || IsRendering,
				isSketchActive = this is Design ds && ds.CurrentSketch != null
			};

			DrawSceneInternal((object)scParams);
		}
		internal void DrawSceneInternal(object o)
		{
			// HasPendingRepaint is checked both before and after making the context current, so a
			// newer request stops the frame before any state is touched.
			if (HasPendingRepaint())
				return;

			DrawSceneParams myParams = (DrawSceneParams)o;

			renderContext.MakeCurrent();

			if (HasPendingRepaint())
				return;

			// The bounding box is refreshed before drawing because later steps, such as the planar
			// reflection elevation, read it.
			UpdateBoundingBoxIfDirty();

			PrepareEntities(myParams);

			FrameTimer.Restart();

			renderContext.UpdateActiveLights(lights);

			// A null viewport means a full frame, so the background is cleared once for all
			// viewports.
			if (myParams.Viewport == null)
				DrawBackground(myParams);

			if (Viewports.Count > 0)
			{
				if (IsMouseCaptured && myParams.Entities.Count > 0)
				{
					Exception exc = null;
					EventLogger.GetInstance().Fire(EventLogger.GetChannel(), "*G8no@Uie'", new object[] { exc });
				}

				if (UseShaders && renderContext.ShadersSupported)
				{
					myParams.RenderContext.CheckShadersAndLights(StandardShaders, RenderedDisplaySettings.RealisticShadowQuality, GetActiveViewport().Background);
				}

				// Every viewport is redrawn when none was specified, or when the scene is dirty
				// and the buffers will be swapped. The active viewport is drawn last.
				if (myParams.Viewport == null || (IsBackgroundBusy && myParams.SwapBuffer))
				{
					if (myParams.DesignTime)
						DrawAllViewportsDesignTime(myParams);
					else
					{
						for (int i = 0; i < Viewports.Count; i++)
						{
							if (i != GetActiveViewportIndex())
							{
								myParams.Viewport = Viewports[i];
								DrawViewport(myParams);
							}
						}
						myParams.Viewport = GetActiveViewport();
						DrawViewport(myParams);
					}
				}
				else
				{
					// A single-viewport redraw in a multi-viewport layout starts from the saved
					// back buffer, unless the surface is being captured or the buffers are not
					// swapped.
					if (Viewports.Count > 1 && !myParams.CaptureSurface && myParams.SwapBuffer)
						PaintBackBufferFrame(false);

					DrawViewport(myParams);
				}
			}

			FinishDrawing(myParams);
		}
		private void PrepareEntities(DrawSceneParams myParams)
		{
			// While rendering is enabled, an empty list is drawn.
			if (IsRenderingEnabled)
			{
				myParams.Entities = new List<Entity>();
				return;
			}

			// A list supplied by the caller, as in DrawViewportEntities, is used unchanged.
			if (myParams.Entities != null)
				return;

			// Progressive drawing spreads one frame over several paints. It needs fast
			// transparency and is off for simplified, z-only and design-time passes and while
			// IsMosaicReady is set.
			myParams.isProgressiveDrawing = UseFastTransparency() && !myParams.Simplify && !myParams.ZBufferOnly && !myParams.DesignTime && !IsMosaicReady;
			myParams.shouldUseSeparateBuffers = UseFastTransparency() && !myParams.ZBufferOnly && !myParams.DesignTime;

			if (myParams.shouldUseSeparateBuffers)
				EnsureProgDrawCompositing();

			// The sorted entity list is rebuilt only on the first batch (FpsCounter 0). It is
			// re-sorted only once after IsFpsReady is set, because the flag is then cleared.
			if (myParams.isProgressiveDrawing || IsMosaicReady)
			{
				if (myParams.shouldUseSeparateBuffers)
				{
					if (IsMosaicReady)
					{
						ClearFlattenedTree(true);
					}

					if (FpsCounter == 0)
					{
						InitializeSortedEntities();

						if (IsFpsReady)
						{
							UpdateSortedEntities();
							IsFpsReady = false;
						}
					}
				}
			}

			// Simplified or separate-buffer passes use HiddenEntities when it is set; otherwise
			// the active entities are used.
			if (myParams.Simplify || myParams.shouldUseSeparateBuffers)
			{
				if (HiddenEntities != null)
				{
					myParams.Entities = HiddenEntities;
					return;
				}
			}

			myParams.Entities = GetActiveEntities();
		}

		/// <summary>
		/// Gets the back color of the parent control, or transparent black when there is no parent:
		/// the scene is cleared with it and the rounded corners are filled with it.
		/// </summary>
		internal Color GetActiveBackColor()
		{
			return Parent != null ? Parent.BackColor : Color.FromArgb(0, 0, 0, 0);
		}

		/// <summary>
		/// It draws the background of the viewport/viewports
		/// </summary>
		/// <param name="myParams"></param>
		protected internal virtual void DrawBackground(DrawSceneParams myParams)
		{
			System.Drawing.Color backColor = GetActiveBackColor();

			// The colour buffer is cleared only for a non-progressive frame or the first batch.
			// Later batches draw over the earlier ones.
			if (!myParams.isProgressiveDrawing || FpsCounter == 0)
			{
				renderContext.ClearColor(backColor);

				// With separate buffers, the compositing buffers are also cleared to transparent
				// black, and nothing else is done for the background.
				if (CanUseSeparateBuffers(myParams))
				{
					renderContext.ProgDrawCompositingBase.ClearAllBuffers(Color.FromArgb(0, 0, 0, 0), true, true);
					return;
				}
			}
			else if (myParams.isProgressiveDrawing && transparencyPassStarted)
			{
				// Once the transparency pass has started, a later batch restores the saved image,
				// including depth, before drawing more.
				PaintBackBufferFrame(true);
			}
		}
		private void FinishDrawing(DrawSceneParams myParams)
		{
			if (HasPendingRepaint())
				return;

			// The surface is read back after a progressive batch unless it is a single-batch
			// frame. Intermediate batches are flagged so the magnifier knows its buffer changed.
			if (myParams.isProgressiveDrawing)
			{
				if (FpsCounter != 0 || !myParams.isLastBatch)
				{
					ReadSurfaceBuffer(true, !myParams.isLastBatch);
					MagnifyingGlass.SetBufferChanged(true);
				}
			}

			if (myParams.DrawOverlay)
			{
                // Before overlays are drawn, the opacity of entities selected with the 3D mouse is
                // reset.
                if (this.Mouse3D.is3DMouseSelectedEntitiesVisible())
                {
                    this.Mouse3D.Reset3DMouseSelectedEntitiesOpacity(null);
                }

                DrawOverlayLayers(myParams);
			}

			FrameTimer.Stop();

			// The batch size is updated after the timer stops, so it can use this frame's draw
			// time.
			UpdateProgressiveBatchSize(myParams);

			renderContext.EndDraw(myParams.SwapBuffer);

			if (myParams.isProgressiveDrawing)
			{
				// Example: a frame that needs three batches draws batch 1 with FpsCounter 0,
				// increments it to 1 and invalidates, then does the same for batch 2. On batch 3,
				// the last one, the counter is 2, so selection is replayed.
				if (myParams.isLastBatch)
				{
					// Read this before ResetProgressiveCounters, because that call sets
					// FpsCounter back to 0. Selection is replayed only when the frame needed
					// more than one batch.
					bool shouldReplaySelection = FpsCounter != 0;

					ResetProgressiveCounters();

					if (shouldReplaySelection)
					{
						ReplayMouseSelection((Viewport)myParams.Viewport);
					}
				}
				else
				{
					FpsCounter++;

					// base.Invalidate queues the next batch without MarkDirty, which would reset
					// the counters and restart the frame.
					base.Invalidate();
				}
			}
		}
		private void ReplayMouseSelection(Viewport viewport)
		{
			// Replay happens only in dynamic pick selection or magnifying-glass mode, using the
			// current pointer position as a button-less mouse event.
			if (ActionMode != actionType.SelectVisibleByPickDynamic && ActionMode != actionType.MagnifyingGlass)
				return;

			System.Drawing.Point mousePt = GetClientMousePosition();
			System.Windows.Forms.MouseEventArgs mouseEventArgs = new System.Windows.Forms.MouseEventArgs(MouseButtons.None, 0, mousePt.X, mousePt.Y, 0);

			// Nothing is replayed when the pointer is outside the viewport or over an overlay
			// element.
			if (!viewport.Contains(mouseEventArgs.Location) || IsMouseOverOverlay(viewport, mouseEventArgs))
				return;

			bool selectionChanged = false;
			if (ActionMode == actionType.SelectVisibleByPickDynamic)
			{
				selectionChanged = HandleSelectionClick(mouseEventArgs, false, viewport, ref selectionChanged);
			}
			else
			{
				MagnifyingGlass.SetBufferChanged(false);
				MagnifyingGlass.PerformPreliminaryOperations(this, mouseEventArgs.Location);
				selectionChanged = true;
			}

			// When something changed, the saved frame is repainted and swapped so the highlight or
			// magnifier shows without a full redraw.
			if (selectionChanged)
			{
				PaintBackBuffer();
				SwapBuffers();
			}
		}
		internal bool IsSmoothUICompositingAvailable()
		{
			return renderContext.smoothUICompositing != null && renderContext.smoothUICompositing.IsAvailable();
		}
		private bool IsReadyToDraw()
		{
			return true;
		}
		private static bool IsSketchViewport(IViewportInternal vpInternal)
		{
			return vpInternal.parent is Design ds && ds.CurrentSketch != null;
		}
		internal bool UsesCompositing(IViewportInternal vpInternal)
		{
			// True when either the static or the dynamic selection colour needs compositing.
			return UsesStaticSelectionCompositing(vpInternal) || UsesDynamicSelectionCompositing(vpInternal);
		}
		internal bool UsesDynamicSelectionCompositing(IViewportInternal vpInternal)
		{
			// Compositing is used only for a translucent selection colour (alpha below 255, for
			// example 128) without accurate transparency, outside wireframe and sketch views, and
			// when the compositing pass exists and is available.
			return HasDynamicSelectionColorTransparency()
				&& !AccurateTransparency
				&& vpInternal.DisplayMode != displayType.Wireframe
				&& !IsSketchViewport(vpInternal)
				&& renderContext.dynamicSelectionCompositing != null
				&& renderContext.dynamicSelectionCompositing.IsAvailable();
		}
		internal bool UsesStaticSelectionCompositing(IViewportInternal vpInternal)
		{
			return HasSelectionColorTransparency()
				&& !AccurateTransparency
				&& vpInternal.DisplayMode != displayType.Wireframe
				&& !IsSketchViewport(vpInternal)
				&& renderContext.staticSelectionCompositing != null
				&& renderContext.staticSelectionCompositing.IsAvailable();
		}
		internal bool IsAmbientOcclusionAvailable()
		{
			// Ambient occlusion and silhouettes also need depth for post-processing to be
			// available at the current control size.
			return renderContext.aoCompositing != null && renderContext.aoCompositing.IsAvailable() && renderContext.DepthForPostProcessingAvailable(ControlData.ControlSize);
		}
		internal bool IsSilhouetteAvailable()
		{
			return renderContext.silhoCompositing != null && renderContext.silhoCompositing.IsAvailable() && renderContext.DepthForPostProcessingAvailable(ControlData.ControlSize);
		}
		private bool IsAmbientOcclusionEnabled()
		{
			// A missing AmbientOcclusion object counts as disabled.
			return AmbientOcclusion?.Enabled ?? false;
		}
		private bool HasDynamicSelectionColorTransparency()
		{
			return Selection.ColorDynamic.A < 255;
		}
		private bool HasSelectionColorTransparency()
		{
			return Selection.Color.A < 255;
		}
		private void DrawOverlayLayers(DrawSceneParams myParams)
		{
			if (GetWidth() < 1 || GetHeight() < 1 || IsDesignMode() && Viewports.Count == 0)
				return;

			Viewport viewport = (Viewport)myParams.Viewport;

			// IsCameraAnimating stays true while overlays are drawn and is cleared at the end of
			// this method.
			IsCameraAnimating = true;

			// Setting default render states
			renderContext.SetState(depthStencilStateType.DepthTestOff, false);
			renderContext.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset, false);
			renderContext.SetShader(shaderType.NoLights, null, false);

			if (TempEntities.Count > 0 && myParams.Viewport != null)
			{
				// Temporary entities are lit with the active viewport's lighting before being
				// drawn, and only when a specific viewport is being drawn.
				SetupSceneLighting(GetActiveViewport(), false, myParams.ZoomRect, CameraEyePosType.RealCameraOrAnotherLocationIfTemporalRotationIsActualized, true);

				DrawTempEntities(myParams);
			}

			// Overlays use an orthographic projection over the whole control. A pick matrix is
			// applied when a zoom rectangle is set.
			SetupViewportMatrices(myParams.ZoomRect, new int[] { 0, 0, Size.Width, Size.Height }, Size, viewport, !myParams.ZoomRect.IsEmpty);

			DrawSketchOverlay(myParams);

			DrawOverlay(myParams);

			if (ControlData.isFsaaAvailable && AntiAliasing)
				renderContext.EnableMultisample(true);

			// A non-swapping single-viewport draw runs the second pass only for that viewport.
			// Otherwise it runs for every viewport, and at design time every non-active viewport
			// gets a dimming backdrop.
			if (!myParams.SwapBuffer && myParams.Viewport != null)
			{
				DrawScene2(myParams);
			}
			else
			{
				for (int i = 0; i < viewports.Count; i++)
				{
					myParams.Viewport = viewports[i];
					DrawScene2(myParams);

					if (myParams.DesignTime && i != GetActiveViewportIndex() && !myParams.Thumbnail)
						DrawThumbnailBackdrop(Viewports[i]);
				}
			}

			// The full-control overlay matrices are applied again after the per-viewport pass,
			// before the stencil-based drawing.
			SetupViewportMatrices(myParams.ZoomRect, new int[] { 0, 0, Size.Width, Size.Height }, Size, viewport, !myParams.ZoomRect.IsEmpty);

			if (!myParams.Thumbnail)
			{
				int width = GetWidth();
				int height = GetHeight();

				// A non-empty rectangle in the parameters replaces the control size for the
				// stencil pass.
				if (!myParams.Rectangle.IsEmpty)
				{
					width = (int)myParams.Rectangle.Width;
					height = (int)myParams.Rectangle.Height;
				}

				DrawWithStencilState(new DrawParams(myParams.Viewport, myParams.Blocks, null), width, height);
			}

			if (!myParams.IsUIElement)
			{
				BackgroundSettings background = GetActiveViewport().Background;

				if (IsRenderingEnabled)
				{
					// Text offsets of 30 and 50 or 80 pixels are multiplied by the display
					// scaling, so the text keeps its place on high-DPI screens.
					SizeF upperLeftCornerScalingLevel = GetScalingLevel();

					DrawText((int)(30f * upperLeftCornerScalingLevel.Width), GetHeight() - (int)(50f * upperLeftCornerScalingLevel.Height), "QmlsbCBHYXRlcyBpcyBhIHZhbXBpcmU=",
						new Font("Tahoma", 14), System.Drawing.Color.FromArgb(127, background.GetContrastColor()), System.Drawing.Color.Empty, System.Drawing.ContentAlignment.TopLeft);
					DrawText((int)(30f * upperLeftCornerScalingLevel.Width), GetHeight() - (int)(80f * upperLeftCornerScalingLevel.Height), OverlayResources.NoticeText, new Font("Tahoma", 14), System.Drawing.Color.FromArgb(127, background.GetContrastColor()), System.Drawing.Color.Empty, System.Drawing.ContentAlignment.TopLeft);
				}

				// Each shader's per-frame update flag is cleared, so the next frame starts with
				// all shaders marked as not yet updated.
				if (myParams.RenderContext.Shaders != null)
				{
					foreach (var shader in myParams.RenderContext.Shaders)
					{
						shader.Value.UpdatedInFrame = false;
					}
				}

				if (BorderOptions != null && myParams.ZoomRect.IsEmpty)
				{
					// Corner images are rebuilt when a change in screen resolution is detected,
					// before being passed to every viewport.
					if (BorderOptions.detectScreenResolutionChangesIfApplicable() == true)
					{
						BuildCornerImages();
					}

					for (int i = 0; i < viewports.Count; i++)
					{
						Viewports[i].SetScalebar(BorderOptions.CornerRadius, BorderOptions.Visible, SnapshotBitmap, HoverBitmap, CursorBitmap, LogoBitmap, OverlayBitmap);
					}
				}
			}

			if (ControlData.isFsaaAvailable && AntiAliasing)
				renderContext.EnableMultisample(false);

			// Restores normal depth testing and the scene depth range of 0.001 to 1. The overlays
			// used the range 0 to 0.001, so they were drawn in front of the scene.
			renderContext.SetState(depthStencilStateType.DepthTestLessEqualWrite, false);

			renderContext.SetViewport(new int[] { 0, 0, GetWidth(), GetHeight() }, 0.001f, 1f);
			IsCameraAnimating = false;

			toolbarEntities.Clear();
		}
		/// <summary>
		/// Entities drawn for the toolbars during a frame; emptied when the frame's overlay is done.
		/// </summary>
		private readonly List<Entity> toolbarEntities = new List<Entity>();
		private void DrawSketchOverlay(DrawSceneParams myParams)
		{
			if (this is Design ds && ds.CurrentSketch != null)
				ds.SketchManager.DrawOverlay(myParams);
		}
		private bool CanUseStencilPasses()
		{
			// Stencil passes are used only with more than one viewport and a stencil buffer.
			return viewports.Count > 1 && renderContext.HasStencil();
		}
		internal void SetupViewportMatrices(System.Drawing.RectangleF zoomRect, int[] viewportRect, System.Drawing.Size drawingSize, Viewport viewport, bool applyPickMatrix)
		{
			// The depth range 0 to 0.001 is kept for overlays; the scene uses 0.001 to 1.
			renderContext.SetViewport(viewportRect, 0f, 0.001f);

			double[] ortho = devDept.Eyeshot.Camera.myOrtho(renderContext, 0, drawingSize.Width, 0, drawingSize.Height, -1, 1);

			if (applyPickMatrix)
				ortho = devDept.Eyeshot.Camera.ApplyPickMatrix(renderContext.ComputePickMatrix(zoomRect, new System.Drawing.Size(viewport.Size.Width, viewport.Size.Height), new int[] { 0, 0, viewport.Size.Width, viewport.Size.Height }), ortho);

			renderContext.SetMatrices(ortho, null);
		}
		private void DrawAllViewportsDesignTime(DrawSceneParams myParams)
		{
			if (Viewports.Count == 0)
				return;

			// An active index past the end is clamped to the last viewport. Example: with 2
			// viewports and index 3, the index becomes 1.
			if (GetActiveViewportIndex() >= Viewports.Count)
				SetActiveViewportIndex(Viewports.Count - 1);

			DrawBackground(myParams);

			myParams.ZBufferOnly = false;
			myParams.Simplify = false;

			Viewport currentViewport = (Viewport)myParams.Viewport;

			for (int i = 0; i < Viewports.Count; i++)
			{
				Viewports[i].InitializeViewportSize(GetHeight(), true);

				if (i != GetActiveViewportIndex())
				{
					// The depth buffer is cleared before each viewport so one viewport's depth
					// cannot hide another's. The active viewport is drawn last, and the caller's
					// viewport is restored afterwards.
					renderContext.ClearDepthStencil(true, false, 0);
					myParams.Viewport = Viewports[i];
					DrawViewport(myParams);
				}
			}
			renderContext.ClearDepthStencil(true, false, 0);
			myParams.Viewport = GetActiveViewport();
			DrawViewport(myParams);

			myParams.Viewport = currentViewport;
		}
		private void DrawThumbnailBackdrop(Viewport vp)
		{
			vp.TranslateViewportToId(GetHeight());

			RenderContextBase ctx = vp.parent.renderContext;

			ctx.SetLighting(false);

			ctx.SetState(depthStencilStateType.DepthTestOff, false);
			// A half-transparent quad in the parent's back colour (alpha 127) is blended over the
			// viewport to dim it at design time.
			ctx.SetColorWireframe(Color.FromArgb(127, GetActiveBackColor()), false);

			System.Drawing.Size viewportSize = vp.Size;

			renderContext.SetState(blendStateType.Blend, false);
			ctx.DrawQuad(new System.Drawing.RectangleF(0, viewportSize.Height, viewportSize.Width, viewportSize.Height));
			renderContext.SetState(blendStateType.NoBlend, false);
		}
		internal Plane ComputePlanarReflectionPlane()
		{
			Plane plane = Plane.XY;

			// The elevation comes from the scene bounding box and the orientation mode; NaN leaves
			// the default XY plane.
			double elevation = planarShadowRenderer.GetZPositionBase(OrientationMode, null, boundingBoxSettings.Max, boundingBoxSettings.Min, GetDoubleValueOne());

			if (double.IsNaN(elevation))
				return plane;

			// With Z up and an elevation of 5, the coefficients are (0, 0, 1, -5), which is the
			// plane z = 5 when read as ax+by+cz+d=0; otherwise the plane is horizontal in Y.
			if (OrientationMode == orientationType.UpAxisZ)
				plane = new Plane(new double[] { 0, 0, 1, -elevation });
			else
				plane = new Plane(new double[] { 0, 1, 0, -elevation });

			return plane;
		}
		void DrawPlanarReflections(DrawSceneParams myParams)
		{
			devDept.Eyeshot.Camera camera = myParams.Viewport.Camera;
			Viewport viewport = (Viewport)myParams.Viewport;

			myParams.PlanarReflectionsPlane = ComputePlanarReflectionPlane();

			// Reflections are skipped when the camera is below the plane: for perspective, the
			// signed distance to the eye is negative; for parallel projection, the plane normal
			// points away from the view normal.
			if(camera.ProjectionMode == projectionType.Perspective)
			{
				if (myParams.PlanarReflectionsPlane.DistanceTo(camera.Location) < 0)
					return;
			}
			else
			{
				if (devDept.Geometry.Vector3D.Dot(myParams.PlanarReflectionsPlane.AxisZ, camera.ViewNormal) < 0)
					return;
			}

			camera.UpdateMatrices();
			// A copy of the unmirrored camera is stored as ActiveCamera before the live camera is
			// mirrored.
			ActiveCamera = (devDept.Eyeshot.Camera)camera.Clone();
			camera.Reflect(myParams.PlanarReflectionsPlane);

			// Mirroring reverses triangle winding, so clockwise faces are treated as front faces
			// while the reflection is drawn.
			renderContext.FrontFaceCW = true;
			myParams.ShaderParams = null;
			bool useShaderForPlanarReflection = false;
			if (renderContext.ShadersSupported)
			{
				if (viewport.GetRenderingQualityShadersWithoutEnvironmentMapping() == null)
                    viewport.GetRenderingQualityShadersWithoutEnvironmentMapping();

				if (UseShaders)
                    renderContext.CheckShadersAndLights(viewport.GetRenderingQualityShadersWithoutEnvironmentMapping(), RenderedDisplaySettings.RealisticShadowQuality, GetActiveViewport().Background);	

				useShaderForPlanarReflection = true;
				renderContext.PushShader();
				// Shaders without environment mapping are pushed for the reflected pass and popped
				// afterwards, which brings back the standard shaders.
				renderContext.SetShaders(viewport.GetRenderingQualityShadersWithoutEnvironmentMapping(), true, null);
			}

			myParams.PlanarReflections = true;

			Draw3D(myParams);

			myParams.PlanarReflections = false;

			if (renderContext.ShadersSupported)
			{
				renderContext.SetShaders(StandardShaders, false, myParams.ShaderParams);
				renderContext.PopShader();
			}

			renderContext.FrontFaceCW = false;

			// Reflecting about the same plane a second time brings the camera back to its original
			// pose.
			camera.Reflect(myParams.PlanarReflectionsPlane);
			camera.UpdateMatrices();

			// The reflection's depth is cleared so it cannot hide the real scene drawn next.
			renderContext.ClearDepthStencil(true, false, 0);

			// Without shaders, the background is blended over the reflection at the configured
			// intensity to fade it. Clipping planes are switched off for this and then restored.
			if (!useShaderForPlanarReflection)
			{
				renderContext.SetState(blendStateType.Blend, false);
				bool[] st_faded = devDept.Geometry.Utility.TurnOffClippingPlanes(ClippingPlanes, renderContext, -1);
				viewport.DrawBackground(renderContext, GetHeight(), myParams.ZoomRect, true, RenderedDisplaySettings.PlanarReflectionsIntensity, this.GetActiveBackColor(), false);
				devDept.Geometry.Utility.RestoreClippingPlanesStatus(ClippingPlanes, renderContext, st_faded);

				renderContext.SetState(blendStateType.NoBlend, false);
			}
		}
	}
}
