#define WINFORMS
using devDept.Diagnostic;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

#region devDept.Eyeshot
namespace devDept.Eyeshot
{
	/// <summary>
	/// Defines an abstract class for all the controls where entities get drawn to.
	/// </summary>
	public abstract partial class Environment: EnvironmentBase
	{
#region Fields
		internal TextureBase defaultTexture;
		private TextureBase labelTexture;
		private TextureBase statusLabel;
		private Bitmap buttonFillBitmap;
		private Bitmap cornerUpperLeft;
		private Bitmap cornerUpperRight;
		private Bitmap cornerLowerRight;
		private Bitmap cornerLowerLeft;
		private Bitmap designSceneBitmap;
		private Bitmap printerBitmap;
		private System.Timers.Timer cameraChangedTimer;
		private int cameraChangedFrequency = 100;
		internal Cursor zoomWindowCursor;
		private Cursor defaultCursor;
		private bool trackerStarted;
		private bool settingLayout;
		internal bool suppressLayoutCheck;
		private bool renderSuspended;
		private bool dpiScaled;
		internal bool designSceneActive;
		private bool hasRendererError;
		private string rendererErrorMessage;
		internal bool compilationSuspended;
		internal bool suspendDesignUpdate;
		private int viewportCounter;
		private bool multipleSelection;

		private static readonly Color defaultGray = Color.FromArgb(255, Color.Gray);
		/// <summary>
		/// This material is static, so one instance is shared by every Environment. Changing it
		/// affects all of them.
		/// </summary>
		private static readonly Material defaultMaterial = new Material("MaterialBorder", defaultGray, defaultGray, Color.Black, 0.0f, 0.0f);
#endregion
#region Viewports and settings
		/// <summary>
		/// Gets a value indicating the ID of current instance.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InstanceId
		{
			get { return controlData == null ? null : controlData.InstanceId.ToString(); }
		}

		/// <summary>
		/// Gets or sets the settings of the simplified drawing used while the scene is too complex
		/// to draw in full during navigation.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TurboSettings Turbo { get; set; } = new TurboSettings();

		internal int GetActiveViewportIndex()
		{
			return activeViewportIndex;
		}

		internal void SetActiveViewportIndex(int viewportIndex)
		{
			activeViewportIndex = viewportIndex;
		}

		internal Viewport GetActiveViewport()
		{
			// An index past the end returns null rather than throwing.
			if (activeViewportIndex < viewports.Count)
				return viewports[activeViewportIndex];

			return null;
		}

		/// <summary>
		/// Makes sure the control has its viewports before a view method uses the active one.
		/// </summary>
		internal void EnsureInitialized()
		{
			if (viewports.Count == 0)
				InitializeViewports();
		}

		/// <summary>
		/// Gets the bounding box element drawn around the scene.
		/// </summary>
		internal BoundingBoxSettings GetBackgroundElement()
		{
			return BoundingBox;
		}

		internal int GetClientWidth() { return ClientSize.Width; }

		internal int GetClientHeight() { return ClientSize.Height; }

		/// <summary>
		/// Default viewport action mode.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public actionType ActionMode
		{
			get { return currentAction; }
			set
			{
				// While an action is being processed the new mode is only recorded; the outgoing
				// one is not kept as the previous action.
				if (!isProcessingAction)
					previousAction = currentAction;

				currentAction = value;
			}
		}

		internal bool IsSelectByPickAction()
		{
			return currentAction == actionType.SelectByPick ||
				currentAction == actionType.SelectVisibleByPick ||
				currentAction == actionType.SelectVisibleByPickLabel ||
				currentAction == actionType.SelectVisibleByPickDynamic;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool MultipleSelection
		{
			get { return multipleSelection; }
			set { multipleSelection = value; }
		}

		/// <summary>
		/// Gets or sets the size in pixels of the pick box, kept between 4 and 32.
		/// </summary>
		[Category("Environment - Selection")]
		public int PickBoxSize
		{
			get { return pickBufferSize; }
			set
			{
				Utility.LimitRange(4, ref value, 32);
				pickBufferSize = value;
			}
		}

		[Category("Environment - User Interface")]
		public devDept.Eyeshot.Control.ButtonSettings ButtonStyle
		{
			get { return buttonStyle; }
			set
			{
				buttonStyle = value;
				BuildCornerImages();
			}
		}

		public MagnifyingGlassSettings MagnifyingGlass
		{
			get { return magnifyingGlass; }
			set { magnifyingGlass = value; }
		}

		public MultiTouchSettings MultiTouch
		{
			get { return multiTouchSettings; }
			set { multiTouchSettings = value; }
		}

		public bool IsHardwareAccelerated
		{
			get { return controlData.isHardwareAccelerated; }
		}

		/// <summary>
		/// Gets or sets value representing minimum time (in ms) between two consecutive CameraChanged events.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CameraChangedFrequency
		{
			get { return cameraChangedFrequency; }
			set
			{
				cameraChangedFrequency = value;
				if (cameraChangedTimer != null)
					cameraChangedTimer.Interval = value;
			}
		}

		public LayerKeyedCollection Layers
		{
			get { return LayerCollection; }
			set { LayerCollection = value; }
		}

		public TextStyleKeyedCollection TextStyles
		{
			get { return textStyles; }
			set { textStyles = value; }
		}

		public LineTypeKeyedCollection LineTypes
		{
			get { return lineTypes; }
			set { lineTypes = value; }
		}

		public HatchPatternKeyedCollection HatchPatterns
		{
			get { return hatchPatterns; }
			set { hatchPatterns = value; }
		}

		/// <summary>
		/// Makes the viewport under the mouse the active one.
		/// </summary>
		/// <returns>The index of the viewport under the mouse, or -1 if there is none.</returns>
		internal int UpdateViewportUnderMouse(Point mousePos)
		{
			for (int i = 0; i < viewports.Count; i++)
			{
				if (viewports[i].Contains(mousePos))
				{
					SetActiveViewportIndex(i);
					return i;
				}
			}

			return -1;
		}

		internal void RaiseCameraMoveBegin(int viewportIndex)
		{
			if (cameraMoveStartHandler != null)
				cameraMoveStartHandler(this, new CameraMoveEventArgs(viewportIndex));
		}

		internal void RaiseCameraMoveEnd(int viewportIndex)
		{
			if (cameraMoveEndHandler != null)
				cameraMoveEndHandler(this, new CameraMoveEventArgs(viewportIndex));
		}

		public virtual void ZoomCamera(Point mousePos, int dy, bool animate)
		{
			GetActiveViewport().ZoomCamera(mousePos, dy, animate);
		}

		public virtual void PanCamera(Point from, Point to, bool animate)
		{
			GetActiveViewport().PanCamera(from, to, animate);
		}

		internal virtual void RotateCamera(int dx, int dy, bool animate)
		{
			GetActiveViewport().RotateCamera(dx, dy, animate);
		}

		internal virtual void RotateCamera(Vector3D axisOfRotation, double angle, bool toward, bool animate)
		{
			GetActiveViewport().RotateCamera(axisOfRotation, angle, toward, animate);
		}

		/// <summary>
		/// Subscribes the touch handlers of the multi-touch controller, if multi-touch is enabled.
		/// </summary>
		internal void AttachMultiTouchHandlers()
		{
			// Detaching first keeps repeated calls from subscribing the handlers twice.
			DetachMultiTouchHandlers();

			if (MultiTouch.Enabled)
			{
				multiTouchDownHandler += OnMultiTouchDown;
				multiTouchMoveHandler += OnMultiTouchMove;
				multiTouchUpHandler += OnMultiTouchUp;
				mouseUpHandler += OnMultiTouchClick;
			}
		}

		internal void DetachMultiTouchHandlers()
		{
			multiTouchDownHandler -= OnMultiTouchDown;
			multiTouchMoveHandler -= OnMultiTouchMove;
			multiTouchUpHandler -= OnMultiTouchUp;
			mouseUpHandler -= OnMultiTouchClick;
		}

		/// <summary>
		/// Hands the touch handler's contacts to the multi-touch handlers attached above.
		/// </summary>
		internal void JoinTouchHandler(devDept.Eyeshot.MultiTouch.TouchHandler handler)
		{
			handler.TouchDown += (s, e) => multiTouchDownHandler?.Invoke(s, e);
			handler.TouchMove += (s, e) => multiTouchMoveHandler?.Invoke(s, e);
			handler.TouchUp += (s, e) => multiTouchUpHandler?.Invoke(s, e);
		}

		protected internal virtual void OnMultiTouchDown(object sender, Control.MultiTouch.TouchEventArgs e)
		{
			multiTouchController.OnTouchDown(sender, e);
		}

		protected internal virtual void OnMultiTouchMove(object sender, Control.MultiTouch.TouchEventArgs e)
		{
			multiTouchController.OnTouchMove(sender, e);
		}

		protected internal virtual void OnMultiTouchUp(object sender, Control.MultiTouch.TouchEventArgs e)
		{
			multiTouchController.OnTouchUp(sender, e);
		}

		private void OnMultiTouchClick(object sender, MouseEventArgs e)
		{
			multiTouchController.OnPickSelect(sender, e);
		}

		/// <summary>
		/// Stops the animation timer. Unless noLastRepaint is set, the control is repainted once
		/// more.
		/// </summary>
		internal void CancelPendingOperations(bool noLastRepaint)
		{
			if (animationTimer != null)
			{
				animationTimer.Dispose();
				animationTimer = null;
			}

			isAnimationTimerRunning = false;

			if (!noLastRepaint)
				Invalidate();
		}

		private void RedrawTimer_Tick(object sender, EventArgs e)
		{
			redrawTimer.Stop();
			IsRedrawPending = false;
			Invalidate();
		}

		/// <summary>
		/// Raises the camera-changed notification for the active viewport; Elapsed comes on a pool
		/// thread, so the call is marshalled to the UI thread.
		/// </summary>
		private void CameraChangedTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (InvokeRequired)
				BeginInvoke(new Action(() => RaiseCameraChanged(GetActiveViewportIndex())));
			else
				RaiseCameraChanged(GetActiveViewportIndex());
		}

		internal void RaiseCameraChanged(int viewportIndex)
		{
			if (cameraMoveHandler != null)
				cameraMoveHandler(this, new CameraMoveEventArgs(viewportIndex));
		}

		/// <summary>
		/// Runs the action on the UI thread, directly when already there.
		/// </summary>
		internal void InvokeSafely(ReleaseAction action)
		{
			if (InvokeRequired)
				Invoke(action);
			else
				action();
		}

		/// <summary>
		/// Marks the paint as failed; PaintDesignError shows the message instead of the scene.
		/// </summary>
		internal void SetErrorInPaint(string message)
		{
			hasRendererError = true;
			rendererErrorMessage = message;
			controlData.errorInPaint = true;
		}

		/// <summary>
		/// Sets whether the paint failed; clearing it also drops the message and the graphics data
		/// kept with the error.
		/// </summary>
		private void SetErrorInPaint(bool error)
		{
			controlData.errorInPaint = error;
			if (!error)
			{
				hasRendererError = false;
				rendererErrorMessage = null;
				if (renderContext != null)
					renderContext.GraphicsDataWithError = null;
			}
		}

		internal bool HasVendorInformationString()
		{
			return !string.IsNullOrEmpty(RendererVendor);
		}

		/// <summary>
		/// Frees the font data built for text drawing.
		/// </summary>
		protected internal void ClearCharDefs()
		{
			if (FontData == null)
				return;

			foreach (var fontData in FontData.Values)
				fontData.Dispose();

			FontData.Clear();
		}

		/// <summary>
		/// Makes the glyph cache the text entities are drawn with, empty, when there is none.
		/// </summary>
		internal void InitializeCharDefs()
		{
			if (FontData == null)
				FontData = new FontDataDictionary();
		}

		internal void DisposeStandardShaders()
		{
			renderContext.CleanUpShaders(ref StandardShaders);
		}

		/// <summary>
		/// Builds the standard shaders. A GraphicsException during setup turns the high-quality
		/// switch off and releases what was partly built, leaving rendering on the fixed path.
		/// </summary>
		internal void enableDefaultStandardShaders(bool refreshViewport)
		{
			if (renderContext.ShadersSupported)
			{
				try
				{
					if (RenderedSettings.PlanarReflections)
					{
						renderContext.MakeCurrent();
						for (int i = 0; i < viewports.Count; i++)
							viewports[i].CreateReflectionTextures();
					}

					renderContext.InitStandardShaders(RenderedSettings.RealisticShadowQuality, ref StandardShaders, renderContext.ActiveLights);
					renderContext.InitBlurShader();
				}
				catch (GraphicsException)
				{
					controlData.ShadersHqrMainSwitch = false;
					DisposeStandardShaders();
				}

				// Drawing always has a shader: the simple one when none was set up.
				if (renderContext.CurrentShaderTechnique == null)
					renderContext.SetShader(shaderType.Simple, null, false);
			}

			if (refreshViewport)
				RefreshViewports();
		}

		public Bitmap RenderToBitmap(Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
		{
			return GetActiveViewport().RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Redraws the image the control shows at design time.
		/// </summary>
		public void UpdateDesignModeScene()
		{
			// The flag also guards against nested updates from the callbacks.
			if (suspendDesignUpdate || renderContext == null || viewports.Count == 0)
				return;

			suspendDesignUpdate = true;

			if (designTimeFuncHandler != null)
				designTimeFuncHandler();

			if (designSceneBitmap != null)
				designSceneBitmap.Dispose();

			designSceneBitmap = RenderToBitmap(ClientSize, 0, true);

			if (designTimeActionHandler != null)
				designTimeActionHandler();

			suspendDesignUpdate = false;
		}

		/// <summary>
		/// Runs the work unit on the worker thread. The stopped event is set even when the work
		/// throws, so whoever waits on it is released.
		/// </summary>
		private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = sender as BackgroundWorker;
			WorkUnit workUnit = (WorkUnit)e.Argument;

			try
			{
				System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
				sw.Start();

				if (workerStoppedEvent != null)
				{
					workerStoppedEvent.Dispose();
					workerStoppedEvent = null;
				}
				workerStoppedEvent = new AutoResetEvent(false);

				workUnit.DoWork(bw, e);
				sw.Stop();
				workUnit.ExecutionTime = sw.ElapsedMilliseconds;
			}
			finally
			{
				workerStoppedEvent.Set();
			}
		}

		private void BackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Late reports after a cancel request are dropped.
			if (backgroundWorker.CancellationPending)
				return;

			if (progressChangedHandler != null)
				progressChangedHandler(this, e);
		}

		/// <summary>
		/// Runs on the thread that started the worker once the work finishes, fails or is cancelled.
		/// </summary>
		private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				currentWorkUnit.WorkFailed(this);
				if (workFailedHandler != null)
					workFailedHandler(this, new WorkFailedEventArgs(currentWorkUnit, e.Error));
			}
			else if (e.Cancelled)
			{
				currentWorkUnit.WorkCancelled(this);
				if (workCancelledHandler != null)
					workCancelledHandler(this, new WorkUnitEventArgs(currentWorkUnit));
			}
			else
			{
				currentWorkUnit.WorkCompleted(this);
				if (workCompletedHandler != null)
					workCompletedHandler(this, new WorkCompletedEventArgs(currentWorkUnit));
			}

			// The unit is kept if a handler above already started new work.
			if (!backgroundWorker.IsBusy)
				currentWorkUnit = null;

			Invalidate();
		}

		/// <summary>
		/// Gets whether the environment is doing some background work.
		/// </summary>
		public bool IsBusy
		{
			get { return backgroundWorker.IsBusy; }
		}

		/// <summary>
		/// Runs <paramref name="workUnit"/> in the background, with the progress bar over the active
		/// viewport. Only one unit runs at a time: a call while one is running throws.
		/// </summary>
		public void StartWork(WorkUnit workUnit)
		{
			if (backgroundWorker.IsBusy)
				throw new InvalidOperationException();

			if (progressBar != null)
			{
				progressBar.ViewportIndex = GetActiveViewportIndex();
				progressBar.Value = 0;
			}

			// Stored before the worker starts, so the completed handler always reaches it.
			currentWorkUnit = workUnit;
			backgroundWorker.RunWorkerAsync(workUnit);
		}

		/// <summary>
		/// Cancels the running work, if any, and waits until the worker has stopped.
		/// </summary>
		internal void StopWork()
		{
			if (backgroundWorker.IsBusy)
			{
				backgroundWorker.CancelAsync();
				workerStoppedEvent.WaitOne();
			}
		}
#endregion
#region Blocks
		/// <summary>
		/// Gets the open block.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Block OpenBlock
		{
			get { return OpenBlocks.Peek().Block; }
		}

		/// <summary>
		/// Gets the current block: the block of the current block reference, else the open block.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Block CurrentBlock
		{
			get
			{
				if (CurrentBlockReference == null)
					return OpenBlock;

				return Blocks[CurrentBlockReference.BlockName];
			}
		}

		public Block RootBlock { get { return Blocks[Blocks.RootBlockName]; } }

		/// <summary>
		/// Gets the blocks kept beside <see cref="Blocks"/>, created on first use.
		/// </summary>
		internal BlockKeyedCollection GetSecondaryBlocks()
		{
			if (blockCollection == null)
				blockCollection = new BlockKeyedCollection();

			return blockCollection;
		}

		internal BlockKeyedCollection GetAllBlocks()
		{
			var retVal = new BlockKeyedCollection(Blocks);

			retVal.AddRange(GetSecondaryBlocks());

			return retVal;
		}

		/// <summary>
		/// Gets the entities of the current block.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public EntityList Entities { get { return CurrentBlock.Entities; } }

		/// <summary>
		/// Gets the transformation of the current block reference, or null if there is none.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Transformation CurrentTransformation
		{
			get { return blockTransformation; }
		}
#endregion
#region Dispose
		internal override void ReleaseResources()
		{
			base.ReleaseResources();

			CancelPendingOperations(true);
			PrintDocument.PrintPage -= DrawPrintPage;
			GetBackgroundElement().Dispose();
			BackgroundTraversal.GetInstance().Release(this);
			FreeGraphicsResources(false, true);
			ClearBlocks(false);
			ResetInternalState();
			if (PendingEntities != null) PendingEntities.Clear();
			if (LayerCollection != null) LayerCollection.EndUpdate(null, false);
			if (Materials != null) Materials.Clear();
			if (TempEntities != null) TempEntities.Clear();
			if (lineTypes != null) lineTypes.Clear();
			if (textStyles != null) textStyles.Clear();
			if (defaultTexture != null) defaultTexture.Dispose();

			for (int i = 0; i < viewports.Count; i++)
				viewports[i].Dispose();

			#region BackgroundWorker

			if (backgroundWorker.IsBusy)
			{
				backgroundWorker.CancelAsync();
				workerStoppedEvent.WaitOne();
			}

			backgroundWorker.DoWork -= BackgroundWorker_DoWork;
			backgroundWorker.ProgressChanged -= BackgroundWorker_ProgressChanged;
			backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;

			if (buttonFillBitmap != null) buttonFillBitmap.Dispose();
			if (cornerUpperLeft != null) cornerUpperLeft.Dispose();
			if (cornerUpperRight != null) cornerUpperRight.Dispose();
			if (cornerLowerRight != null) cornerLowerRight.Dispose();
			if (cornerLowerLeft != null) cornerLowerLeft.Dispose();
			buttonFillBitmap = null;
			cornerUpperLeft = null;
			cornerUpperRight = null;
			cornerLowerRight = null;
			cornerLowerLeft = null;

			if (progressBar != null) progressBar.Dispose();
			progressBar = null;
			if (cameraChangedTimer != null) cameraChangedTimer.Dispose();

#if WINFORMS
			DisposeControls();
#endif

			#endregion

#if WINFORMS
			DisposeCamera();
#endif

			if (printerBitmap != null)
			{
				printerBitmap.Dispose();
				printerBitmap = null;
				ResetAttached3dPrinterBitmapsLabel();
			}

			FreeCursors();
		}
#if WINFORMS

		/// <summary>
		/// Frees system cursors.
		/// </summary>
		protected override void FreeCursors()
		{
			if (rotateCursor != null)
				rotateCursor.Dispose();

			if (panCursor != null)
				panCursor.Dispose();

			if (zoomCursor != null)
				zoomCursor.Dispose();

			if (zoomWindowCursor != null)
				zoomWindowCursor.Dispose();

			if (pickCursor != null)
				pickCursor.Dispose();

			base.FreeCursors();
		}
#endif
		internal bool IsRenderSuspended() { return renderSuspended; }

		internal void SetRenderSuspended(bool value) { renderSuspended = value; }
#endregion
#region OnHandleDestroyed
#if WINFORMS
		protected override void OnHandleDestroyed(EventArgs e)
		{
			Logger.Instance.Trace(InstanceId, StringTable.GetString(-908596729));
			InvokeSafely(new ReleaseAction(ReleaseRenderContext));
			ShutdownTimers();
			base.OnHandleDestroyed(e);
		}

		private void ShutdownTimers()
		{
			trackerStarted = false;

			if (redrawTimer != null)
			{
				redrawTimer.Stop();
				redrawTimer.Tick -= RedrawTimer_Tick;
				redrawTimer.Dispose();
				redrawTimer = null;
			}

			Turbo.RemoveDelayChangedHandler(ReleaseTurboResources);
			releaseKernelObjectsPool();
			multiTouchController?.ReleaseResources();
		}
#endif
		internal virtual void ReleaseRenderContext()
		{
			SetRenderSuspended(true);  // Signals that objects are going to be released.

			if (renderContext != null )
			{
				redrawTimer?.Stop();
				// makes the render context object current.
				renderContext.MakeCurrent();

				GetBackgroundElement().ReleaseShape();
				manipulationGuard.FreeGraphicsResources();
				foreach (ClippingPlaneBase cp in ClippingPlanes)
					((ClippingPlane)cp).Dispose();

				DisposeBlockEntities(false);
				if (LayerCollection != null) LayerCollection.FinalizeSymbolResources();
				if (Materials != null) Materials.FinalizeSymbolResources();

				for (int i = 0; i < viewports.Count; i++)
					viewports[i].ReleaseKernelResources();

				if (progressBar != null) progressBar.Dispose();
				if (defaultTexture != null) defaultTexture.FreeResources();

				manipulationGuard.Dispose();
				environmentEntities.Dispose();
				for (int i = 0; i < secondaryBuffers.Length; i++)
					secondaryBuffers[i].Dispose();

				DisposeStandardShaders();

				statusLabel.Dispose();
				MagnifyingGlass.Dispose();

				ReleaseOverlayResources();

				if (highlightTexture != null)
				{
					highlightTexture.Dispose();
					highlightTexture = null;
				}

				if (infoMosaic != null)
				{
					infoMosaic.Dispose();
					infoMosaic = null;
				}

				if (diagnosticMosaic != null)
				{
					diagnosticMosaic.Dispose();
					diagnosticMosaic = null;
				}
				if (environmentTexture != null)
				{
					environmentTexture.Dispose();
					environmentTexture = null;
				}
				if (labelTexture != null)
				{
					labelTexture.Dispose();
					labelTexture = null;
				}
				renderContext.Dispose();
				renderContext = null;
			}
		}
#endregion

		/// <summary>
		/// Clears viewport, compiles and updates environment.
		/// </summary>
		internal void RefreshViewports()
		{
			Logger.Instance.Trace(InstanceId, StringTable.GetString(-908596643));
			CompileUserInterfaceElements();

			if (Entities != null)
			{
				Logger.Instance.Trace(InstanceId, StringTable.GetString(-908596561));
				Entities.InitRegen();
			}

			if (Materials != null)
			{
				Logger.Instance.Trace(InstanceId, StringTable.GetString(-908596482));
				Materials.Regen(this);
			}

			for (int i = 0; i < viewports.Count; i++)
			{
				Viewport cl = viewports[i];
				Logger.Instance.Trace(InstanceId, StringTable.GetString(-908596530), cl.GetName());
				cl.UpdateViewport();
			}

			if (!renderContext.MultitexturingSupported)
				RenderedSettings.EnvironmentMapping = false;

			Logger.Instance.Trace(InstanceId, StringTable.GetString(-908596967));
		}

		internal static bool IsContextValid(RenderContextBase rc) { return rc != null && rc.IsValid(); }
		internal bool IsContextValid() { return IsContextValid(renderContext); }

		public virtual void Clear()
		{
			if (PendingEntities != null) PendingEntities.Clear();

			StopWork();

			// unregister this view from ring buffer updates
			BackgroundTraversal.GetInstance().Release(this);

			FreeGraphicsResources(false, true);
			ClearBlocks(true);

			LayerCollection.Clear();
			Materials.Clear();

			TextStyles.Clear();
			LineTypes.Clear();
			HatchPatterns.Clear();
			ClearCharDefs();

			ResetInternalState();

			for (int i = 0; i < viewports.Count; i++)
				viewports[i].DisableGrid();

			SetErrorInPaint(false);

		}

		private void ClearBlocks(bool freeAll)
		{
			DisposeBlockEntities(true);

			if (Blocks != null) Blocks.FreeGraphicsResources(freeAll);
			Blocks.Clear();
			GetSecondaryBlocks().Clear();
		}

		private void DisposeBlockEntities(bool skipFinalize)
		{
			if (!skipFinalize && Blocks != null) Blocks.FinalizeSymbolResources();

			foreach (Block bl in Blocks)
			{
				foreach (var entity in bl.Entities)
				{
					entity.Dispose();
				}
			}

			foreach (Block bl in GetSecondaryBlocks())
			{
				foreach (var entity in bl.Entities)
				{
					entity.Dispose();
				}
			}
		}

		/// <summary>
		/// Scales the control for proper display at the current DPI settings.
		/// </summary>
		/// <remarks>Call this method before <see cref="EnvironmentBase.Show()">Show</see>.</remarks>
		public void ScaleForDPI()
		{
			Size = UtilityEx.ScaleForDpi(Size, Utility.GetScalingLevel());
			ScaleUiForDpi();
		}

		private void ScaleUiForDpi()
		{
			Font = UtilityEx.ScaleFontForDpi(Font, false, Utility.GetScalingLevel());

			foreach (var item in viewports)
			{
				((Viewport)item).ScaleForDPI();
			}

			manipulationGuard.Size = UtilityEx.ScaleForDpi(manipulationGuard.Size, Utility.GetScalingLevel());
			ButtonStyle.Size = UtilityEx.ScaleForDpi(ButtonStyle.Size, Utility.GetScalingLevel());
			MagnifyingGlass.Size = UtilityEx.ScaleForDpi(MagnifyingGlass.Size, Utility.GetScalingLevel());
			PickBoxSize = UtilityEx.ScaleForDpi(PickBoxSize, Utility.GetScalingLevel());
		}
#if (WINFORMS)
		/// <summary>
		/// Fires the HandleCreated event using the default renderer.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			Logger.Instance.Trace(InstanceId, StringTable.GetString(-908596874));
			Logger.Instance.Info(InstanceId, StringTable.GetString(-908596920), Renderer);
			if (ControlData.IsVirtualMachine())
				Logger.Instance.Info(InstanceId, StringTable.GetString(-908596816));
			else
				Logger.Instance.Info(InstanceId, StringTable.GetString(-908596841));

			if (Size.Width == 0 || Size.Height == 0)
			{
				var msg = StringTable.GetString(-908596741);
				Logger.Instance.Error(InstanceId, msg);
				throw new EyeshotException(msg);
			}

			if (!IsDesignMode() && !dpiScaled)
			{
				ScaleUiForDpi();
				dpiScaled = true;
			}

			SetParentHandle(Handle);
			PrepareToolTip();
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetRenderSuspended(false);
			for (int i = 0; i < viewports.Count; i++)
				viewports[i].CreateRenderContext(e);

			BuildCornerImages();

			if (!IsErrorInPaint())
			{
				defaultCursor = Cursor;     // assigning internal variable instead of property because cursor may be set from user application.

				// Creates render context configured appropriately

				bool rcOk = false;
				for (int k = 0; k < 2; k++)
				{
					if (rcOk)
						break;

					#region An error occurred and we retry with another renderer

					switch (Renderer)
					{
						case rendererType.OpenGL:
							renderContext = new HeadlessOglRenderContext(Size, controlData);
							rcOk = renderContext.Create();
							if (rcOk)
								((OglRenderContext)renderContext).OpenglSetup(controlData);
							else
								Logger.Instance.Error(InstanceId, StringTable.GetString(-908596788));

							break;
						case rendererType.Direct3D:
							try
							{
								renderContext = new D3DRenderContextWF(Size, controlData);
								rcOk = renderContext.Create();
							}
							catch(Exception)
							{
								renderer = rendererType.OpenGL; //Falls back to OpenGL
							}
							break;
					}
					#endregion
				}

				if (!rcOk)
				{
					var error = StringTable.GetString(-908597205);
					Logger.Instance.Error(InstanceId, error);
					SetErrorInPaint(error);
				}

				if (HasVendorInformationString())
					Logger.Instance.Info(InstanceId, StringTable.GetString(-908597062), RendererVendor, RendererName, RendererVersion);
				else
					Logger.Instance.Info(InstanceId, StringTable.GetString(-908597110), RendererName, RendererVersion);

				Logger.Instance.Trace(InstanceId, StringTable.GetString(-908597017));
				renderContext.InitializePreviousColors();
				renderContext.InitializeCurrentWireColor();

				Logger.Instance.Trace(InstanceId, StringTable.GetString(-908597055));
				renderContext.InitializeStates();

				Logger.Instance.Trace(InstanceId, StringTable.GetString(-908595413));
				renderContext.UpdateActiveLights(Lights);

				if (!IsDesignMode()) UpdateBackgroundStyle();

				// resource dependent initialization
				if (rcOk)
				{
					ClearCharDefs();
					InitializeCharDefs();


					Logger.Instance.Trace(InstanceId, StringTable.GetString(-908595448));
					defaultTexture = renderContext.CreateTexture2D();
					Logger.Instance.Trace(InstanceId, StringTable.GetString(-908595346));
					using (Bitmap bmp = ImageResources2.GetBitmap18())
						defaultTexture.Load(renderContext, bmp, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, true, true, true, false);
					Logger.Instance.Trace(InstanceId, StringTable.GetString(-908595373));

					if (IsDesignMode()) { controlData.ShadersHqrMainSwitch = false; }

					// enabling standard shaders if available
					if (StandardShaders == null)
						enableDefaultStandardShaders(false);

					RefreshViewports();

					for (int i = 0; i < viewports.Count; i++)
					{
						viewports[i].InitViewCube(GetClientHeight(), renderContext, true);
						viewports[i].UpdateViewCube();
					}

					if (this.ProgressBar == null) progressBar = new ProgressBar();
					progressBar.ParentEnvironment = this;

					PrepareToolTip();

					if (IsDesignMode())
						ResizeShadowMaps();

					selectionChangedArgs = new SelectionChangedEventArgs(this);
				}
			}
			keyState = new ModifierKeyState();
			mouseState = new MouseInputState();

			cameraChangedTimer = new System.Timers.Timer(CameraChangedFrequency);
			cameraChangedTimer.Elapsed += CameraChangedTimer_Elapsed;
			StartTracker();
			fpsTimer.Start();

			base.OnHandleCreated(e);   // takes care of calling any events.
			Logger.Instance.Info(InstanceId, StringTable.GetString(-908595273));
			ShowWarnings();
			Logger.Instance.Trace(InstanceId, StringTable.GetString(-908595312));
		}

		private ModifierKeyState keyState;
		private MouseInputState mouseState;

		private void StartTracker()
		{
			if (!IsDesignMode() && !trackerStarted)
			{
				CheckQppSubscription();
				GetQppResolution();
				try
				{
					multiTouchController = new MultiTouchController(this);
				}
				catch
				{
					multiTouchController = null;
				}
				finally
				{
					Logger.Instance.Trace(InstanceId, multiTouchController == null ? StringTable.GetString(-908595258) : string.Format(StringTable.GetString(-908595224), multiTouchController.IsMultiTouchReady()));
				}
				trackerStarted = true;
			}
		}
#endif

		/// <summary>
		/// Sizes the surfaces the render context draws into to the control: the shadow maps and
		/// the surfaces the scene is captured on.
		/// </summary>
		private void UpdateBackgroundStyle()
		{
			if (renderContext == null)
				return;

			ResizeShadowMaps();

			// Capture surfaces are never made with a zero size.
			if (GetClientWidth() > 0 && GetClientHeight() > 0)
				renderContext.ResizeSurfacesForCapture(Size, AntiAliasing);
		}

		private void ResizeShadowMaps()
		{
			if (renderContext == null || viewports.Count == 0 || !renderContext.HasShadow() || !renderContext.HasMultiTexture())
				return;

			if (!ShouldUseShadowMaps())
				return;

			bool renderedShadows = false;
			renderContext.ResizeShadowMaps(Size, RenderedSettings.RealisticShadowQuality, ref renderedShadows);
			if (renderedShadows) enableDefaultStandardShaders(true);
		}

		/// <summary>
		/// Shadow maps are used only for realistic shadows on a render context that supports them.
		/// </summary>
		bool ShouldUseShadowMaps()
		{
			return renderContext.SupportShadows && RenderedSettings.ShadowMode == shadowType.Realistic;
		}

		internal TextOnly CreateTextLabel(Point3D p, string text, Font f, Color c)
		{
			TextOnly lb = new TextOnly(p, text, f, c);
			lb.Regen(renderContext, 1f);
			return lb;
		}
#if (WINFORMS)

		internal void BuildCornerImages()
		{
			if (Renderer != rendererType.OpenGL)
			{
				if (buttonStyle == null || buttonStyle.CornerRadius != 0) return;
			}

			buttonStyle.SetCompiled(false);

			Color openglColor = devDept.Graphics.RenderContextUtility.ConvertColor(buttonStyle.HighlightColor);
			int r = buttonStyle.CornerRadius;

			if (buttonStyle.Visible)
			{
				if (buttonFillBitmap != null) buttonFillBitmap.Dispose();
				buttonFillBitmap = new Bitmap(1,1);
				buttonFillBitmap.SetPixel(0, 0, openglColor);
			}

			if (r > 0 && ParentExists())
			{
				// image that with parent back color as background and button color (if any) as foreground
				using (Bitmap bmp = new Bitmap(r * 2, r * 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
				{
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
					{
						g.Clear(Color.Transparent);
						System.Drawing.Drawing2D.GraphicsPath gfxPath = new System.Drawing.Drawing2D.GraphicsPath();
						gfxPath.AddRectangle(new Rectangle(0, 0, r * 2, r * 2));
						gfxPath.AddEllipse(0, 0, (r * 2) - 1, (r * 2) - 1);
						g.FillPath(new SolidBrush(ParentBackColor()), gfxPath);
						if (buttonStyle.Visible) g.DrawEllipse(new System.Drawing.Pen(openglColor), 0, 0, (r * 2) - 1, (r * 2) - 1);
					}

					// quadrant for upper left corner
					if (cornerUpperLeft != null) cornerUpperLeft.Dispose();
					cornerUpperLeft = new Bitmap(r, r);
					using (System.Drawing.Graphics gfxQuadrant = System.Drawing.Graphics.FromImage(cornerUpperLeft))
						gfxQuadrant.DrawImage(bmp, 0, 0);

					// quadrant for upper right corner
					if (cornerUpperRight != null) cornerUpperRight.Dispose();
					cornerUpperRight = new Bitmap(r, r);
					using (System.Drawing.Graphics gfxQuadrant = System.Drawing.Graphics.FromImage(cornerUpperRight))
						gfxQuadrant.DrawImage(bmp, -r, 0);

					// quadrant for lower right corner
					if (cornerLowerRight != null) cornerLowerRight.Dispose();
					cornerLowerRight = new Bitmap(r, r);
					using (System.Drawing.Graphics gfxQuadrant = System.Drawing.Graphics.FromImage(cornerLowerRight))
						gfxQuadrant.DrawImage(bmp, -r, -r);

					// quadrant for lower left corner
					if (cornerLowerLeft != null) cornerLowerLeft.Dispose();
					cornerLowerLeft = new Bitmap(r, r);
					using (System.Drawing.Graphics gfxQuadrant = System.Drawing.Graphics.FromImage(cornerLowerLeft))
						gfxQuadrant.DrawImage(bmp, 0, -r);
				}
			}
		}
#endif
#region InitializeViewports

		public override void InitializeViewports()
		{
			viewportCounter = 0;

			if (!suppressLayoutCheck && viewports.Count == 0)
				viewports.Add(GetDefaultViewport());

			foreach (Viewport viewport in viewports)
				viewport.ParentEnvironment = this;

			OnViewportsInitialized();
		}

		protected virtual Viewport GetDefaultViewport()
		{
			return new Viewport();
		}

		internal virtual void OnViewportsInitialized() { }
#if WINFORMS

		internal virtual viewportLayoutType GetViewportLayout() { return viewportLayout; }

		internal virtual void SetViewportLayout(viewportLayoutType value)
		{
			if (settingLayout)
				return;

			settingLayout = true;

			if (!suppressLayoutCheck && !IsLayoutValid(value))
				value = GetLayoutForViewportCount();

			bool compileUi = (viewportLayout != value);
			viewportLayout = value;

			if (GetActiveViewportIndex() >= viewports.Count)
				SetActiveViewportIndex(0);

			if (IsHandleCreated)
			{
				OnViewportsInitialized();

				if (compileUi)
					CompileUserInterfaceElements();
				ProgressBar.Resize();
			}

			if (IsDesignMode() && !suspendDesignUpdate)
			{
				UpdateDesignModeScene();
				Invalidate();
			}

			settingLayout = false;
		}

		internal viewportLayoutType GetLayoutForViewportCount()
		{
			switch (viewports.Count)
			{
				case 1: return viewportLayoutType.SingleViewport;
				case 2: return viewportLayoutType.TwoViewportsVertical;
				case 3: return viewportLayoutType.ThreeViewportsWithOneOnLeft;
				case 4: return viewportLayoutType.FourViewports;
				default: return viewportLayoutType.Stacked;
			}
		}

		internal bool IsLayoutValid() { return IsLayoutValid(GetViewportLayout()); }

		internal bool IsLayoutValid(viewportLayoutType layout)
		{
			int viewportsCount = viewports.Count;
			switch (layout)
			{
				case viewportLayoutType.None:
					if (viewportsCount != 0) return false;
					break;

				case viewportLayoutType.SingleViewport:
					if (viewportsCount != 1) return false;
					break;

				case viewportLayoutType.TwoViewportsVertical:
				case viewportLayoutType.TwoViewportsHorizontal:
					if (viewportsCount != 2) return false;
					break;

				case viewportLayoutType.ThreeViewportsWithOneOnLeft:
				case viewportLayoutType.ThreeViewportsWithOneOnTop:
				case viewportLayoutType.ThreeViewportsWithOneOnRight:
				case viewportLayoutType.ThreeViewportsWithOneOnBottom:
					if (viewportsCount != 3) return false;
					break;

				case viewportLayoutType.FourViewports:
					if (viewportsCount != 4) return false;
					break;
			}
			return true;
		}

		internal void EnsureLayoutValid()
		{
			if (!IsLayoutValid())
				ApplyDefaultLayout();
		}

		internal void ApplyDefaultLayout()
		{
			SetViewportLayout(GetLayoutForViewportCount());
		}
#endif
		/// <summary>
		///Is also called user-interface elements.
		/// </summary>
		public void CompileUserInterfaceElements()
		{
			CompileUserInterfaceElements(null);
		}
		/// <summary>
		///Is also called user-interface elements.
		/// </summary>
		public void CompileUserInterfaceElements(Viewport viewport)
		{
			if (compilationSuspended)
			{
				Logger.Instance.Warn(InstanceId, StringTable.GetString(-908595670));
				return;
			}

			if (renderContext == null)
			{
				Logger.Instance.Warn(InstanceId, StringTable.GetString(-908595620));
				return;
			}

#if WINFORMS
			if (!IsDesignMode() && !OpenGL.Windows.IsWindow(GetWindowHandle()))
			{
				Logger.Instance.Warn(InstanceId, StringTable.GetString(-908595572));
				return;
			}
#endif

			renderContext.MakeCurrent();

			if (viewport == null)
			{
				for (int i = 0; i < viewports.Count; i++)
					viewports[i].CompileNavigationSymbol(defaultTexture);
			}
			else
				viewport.CompileNavigationSymbol(defaultTexture);

			if (GetBackgroundElement().Visible && GetBackgroundElement().Shape.RegenMode != devDept.Eyeshot.Entities.regenType.NotNeeded)
				GetBackgroundElement().Shape.Regen(renderContext, 1f);

			manipulationGuard.Owner = this;
			manipulationGuard.ParentViewport = viewport;
			manipulationGuard.CompileNavigationSymbol(this, defaultTexture);

			CompileEnvironmentEntities(renderContext);

			if (!IsDesignMode() )
				ResizeShadowMaps();

			CompileWorldMappingMatrix(viewport);

			// image of background to use with environment mapping is recompiled
			if (environmentTexture != null) environmentTexture.Dispose();
			environmentTexture = renderContext.CompileEnvironment(RenderedSettings.EnvironmentMappingImage);

			CreateInfoMosaic(renderContext, IsHardwareAccelerated, Font, GetWindowHandle());
			CreateDiagnosticMosaic(renderContext, Font, GetWindowHandle());
			if (labelTexture != null) { labelTexture.Dispose(); labelTexture = null; }
		}

		internal void CreateInfoMosaic(RenderContextBase rc, bool hAccel, Font f, IntPtr h)
		{
			Color  c = Color.White;
			if (infoMosaic != null) infoMosaic.Dispose();
			int k = 0;

			string strRenderer = string.Empty;
			strRenderer = StringTable.GetString(-908595913);

			Bitmap[] bmp = new Bitmap[12];
			if (hAccel)
			{
				if (renderContext.IsDirect3D)
					strRenderer += StringTable.GetString(-908595927) + renderContext.RendererVersion.Major.ToString() + StringTable.GetString(-908859048) + renderContext.RendererVersion.Minor.ToString() + StringTable.GetString(-908919880);
				else
					strRenderer += StringTable.GetString(-908595940);
				strRenderer += StringTable.GetString(-908595951);
			}
			else
				strRenderer += StringTable.GetString(-908595957);

			bmp[k++] = CreateTextBitmap(strRenderer, f, c, Color.Empty, h, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
			bmp[k++] = CreateTextBitmap(StringTable.GetString(-908595846), f, c, Color.Empty, h, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
			AddDigitBitmaps(f, c, h, ref k, bmp);

			infoMosaic = new TextureMosaic(rc, 3, 4, bmp);

			Logger.Instance.Trace(InstanceId, StringTable.GetString(-908595859));

			for (var i = 0; i < bmp.Length; i++)
				bmp[i].Dispose();
		}
#if (WINFORMS)

		private void AddDigitBitmaps(Font f, Color c, IntPtr h, ref int k, Bitmap[] bmp)
		{
			for (int j = 0; j < 10; j++)
			{
				bmp[k] = CreateTextBitmap(j.ToString(), f, c, Color.Empty, h, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
				TrimBitmapLeftAndRight(ref bmp[k], Color.Empty);
				++k;
			}
		}


		internal void CreateDiagnosticMosaic(devDept.Graphics.RenderContextBase rc, Font f, IntPtr h)
		{
			Color c = Color.White;
			if (diagnosticMosaic != null) diagnosticMosaic.Dispose();
			int k = 0;
			Color transparent = Color.Empty;
			Bitmap[] bmp = new Bitmap[13];

			string strTraceLevel = EnumExtender.GetDisplayName(Logger.Instance.TraceLevel);
			if (Logger.Instance.CaptureBackbufferImages && Logger.Instance.TraceLevel == System.Diagnostics.TraceLevel.Off)
				strTraceLevel = StringTable.GetString(-908595882);

			bmp[k++] = CreateTextBitmap(string.Format(StringTable.GetString(-908942817), strTraceLevel, Logger.Instance.Id), f, c, transparent, h, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
			bmp[k++] = CreateTextBitmap(string.Format(StringTable.GetString(-908595897), InstanceId), f, c, transparent, h, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
			bmp[k++] = CreateTextBitmap(StringTable.GetString(-909064144), f, c, transparent, h, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
			AddDigitBitmaps(f, c, h, ref k, bmp);

			diagnosticMosaic = new TextureMosaic(rc, 3, 5, bmp);

			Logger.Instance.Trace(InstanceId, StringTable.GetString(-908595788));

			for (var i = 0; i < bmp.Length; i++)
				bmp[i].Dispose();
		}
#endif
		/// <summary>
		/// Compiles the arrow head the environment entities are drawn with.
		/// </summary>
		private sealed class CompileCallbackHelper
		{
			public RenderContextBase renderContext;

			internal void DrawEntity(RenderContextBase rc, object data)
			{
				renderContext.DrawLineStrip(new Point3D[] { new Point3D(-6.0, -3.0), new Point3D(0.0, 0.0), new Point3D(-6.0, 3.0) });
			}
		}

		internal virtual void CompileEnvironmentEntities(RenderContextBase rc)
		{
			CompileCallbackHelper T = new CompileCallbackHelper();
			T.renderContext = rc;
			T.renderContext.Compile(environmentEntities, new DrawEntityCallBack(T.DrawEntity), null);
		}

		/// <summary>
		/// Checks if external workspace can be drawn or not.
		/// </summary>
		/// <returns></returns>
		internal bool IsIdleForRedraw()
		{
			return !IsRedrawPending && !hasFocus;
		}

		[Description("Affects the font of the fps string.")]
		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				UpdateDesignModeOnChange(this);
			}
		}

		internal static void UpdateDesignModeOnChange(Environment env)
		{
			if (env.IsDesignMode())
			{
				env.UpdateDesignModeScene();
				env.Invalidate();
			}
		}

		internal bool IsDesignSceneActive()
		{
			return designSceneActive;
		}

		internal void SetDesignSceneActive(bool value)
		{
			this.designSceneActive = value;
			if (this.designSceneActive)
			{
				UpdateDesignModeScene();
				Refresh();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public bool ErrorInPaint { get { return controlData.errorInPaint; } }

		[Description("Occurs when an error happens during the drawing.")]
		[Category("Environment")]
		public event ErrorEventHandler ErrorOccurred
		{
			add
			{
				ErrorEventHandler errorEventHandler1 = this.errorOccurred;
				ErrorEventHandler errorEventHandler2;
				do
				{
					errorEventHandler2 = errorEventHandler1;
					ErrorEventHandler errorEventHandler3 = (ErrorEventHandler)Delegate.Combine(errorEventHandler2, value);
					errorEventHandler1 = Interlocked.CompareExchange<ErrorEventHandler>(ref this.errorOccurred, errorEventHandler3, errorEventHandler2);
				}
				while (errorEventHandler1 != errorEventHandler2);
			}
			remove
			{
				ErrorEventHandler errorEventHandler1 = this.errorOccurred;
				ErrorEventHandler errorEventHandler2;
				do
				{
					errorEventHandler2 = errorEventHandler1;
					ErrorEventHandler errorEventHandler3 = (ErrorEventHandler)Delegate.Remove(errorEventHandler2, value);
					errorEventHandler1 = Interlocked.CompareExchange<ErrorEventHandler>(ref this.errorOccurred, errorEventHandler3, errorEventHandler2);
				}
				while (errorEventHandler1 != errorEventHandler2);
			}
		}

#if (WINFORMS)

		protected override void OnPaint(PaintEventArgs e)
		{
			if (IsErrorInPaint())
			{
				PaintDesignError(e.Graphics);
				return;
			}

			if (IsDesignMode())
			{
				if (designSceneBitmap == null && renderContext != null)
				{
					UpdateDesignModeScene();
				}

				if (designSceneBitmap != null)
				{
					e.Graphics.DrawImage(designSceneBitmap, 0, 0);
				}
			}
			else if (IsDesignSceneActive())
			{
				if (designSceneBitmap != null)
				{
					e.Graphics.DrawImage(designSceneBitmap, 0, 0);
				}
			}
			else
			{
				OnPaint();
			}

			base.OnPaint(e);
		}

		/// <param name="g"></param>
		protected void PaintDesignError(System.Drawing.Graphics g)
		{
			string displayMessage = hasRendererError ? rendererErrorMessage : DiagnosticInfo;

			g.FillRectangle(new SolidBrush(Color.LightGray), 0, 0, GetClientWidth(), GetClientHeight());

			using (var largeFont = new Font(StringTable.GetString(-908980383), 14, FontStyle.Bold))
			{
				g.FillRectangle(new SolidBrush(Color.FromArgb(200, 0, 0)), 0, 0, GetClientWidth(), 27);
				using (var brushTitle = new SolidBrush(Color.White))
				{
					g.DrawString(StringTable.GetString(-908595820), largeFont, brushTitle, new RectangleF(1, 1, GetClientWidth(), 27));
				}
			}

			using (var messageFont = new Font(StringTable.GetString(-908980383), 9))
			using(var brushMessage = new SolidBrush(Color.Black))
			{
				g.DrawString(displayMessage, messageFont, brushMessage, new RectangleF(2, 32, GetClientWidth() - 4, GetClientHeight() - 30), StringFormat.GenericDefault);
				PaintExceptionIfAny(g);
			}
			g.Flush();
		}
#endif
#if (WINFORMS)
		/// <summary>
		/// Draws the border of the control and its rounded corner images over the error panel; a
		/// control docked to Fill gets neither.
		/// </summary>
		private void PaintExceptionIfAny(System.Drawing.Graphics g)
		{
			if (Dock == DockStyle.Fill)
				return;

			int r = buttonStyle.CornerRadius;

			if (buttonStyle.Visible)
			{
				using (Pen pen = new Pen(devDept.Graphics.RenderContextUtility.ConvertColor(buttonStyle.HighlightColor)))
					g.DrawRectangle(pen, 0, 0, GetClientWidth() - 1, GetClientHeight() - 1);
			}

			if (r > 0)
			{
				if (cornerUpperLeft != null) g.DrawImage(cornerUpperLeft, 0, 0);
				if (cornerUpperRight != null) g.DrawImage(cornerUpperRight, GetClientWidth() - r, 0);
				if (cornerLowerRight != null) g.DrawImage(cornerLowerRight, GetClientWidth() - r, GetClientHeight() - r);
				if (cornerLowerLeft != null) g.DrawImage(cornerLowerLeft, 0, GetClientHeight() - r);
			}
		}
#endif
#endregion
	}
}
#endregion
