/*
 * Sets up and tears down the rendering side of a viewport control. When the window handle is
 * created, the control checks that its size is not zero and makes up to two attempts to create a
 * render context, switching Renderer from Direct3D to OpenGL if Direct3D throws. It then builds
 * textures, shaders, UI display lists and per-viewport state. Teardown has two paths:
 * OnHandleDestroyed releases GPU objects under the current context and then timers and input
 * helpers, while DisposeResources releases collections, bitmaps, the background worker and
 * cursors; each hands its release step to SafeDispose. The file also checks viewport layouts
 * against viewport counts, builds digit and label texture mosaics for the overlays, and resolves
 * overlay font properties, falling back to the owner window's font.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Diagnostic;

namespace devDept.Eyeshot
{
	#region Environment
	/// <summary>
	/// Defines an abstract base class for the viewport controls.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		#region Dispose

		/// <summary>
		/// Only a call with disposing true disposes the designer components and releases managed
		/// resources; the base disposal, the count decrement and the removal from the shared
		/// environment bag run for both values.
		/// </summary>
		internal override void DisposeResources(bool disposing)
		{
			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965881976));

			if (disposing)
			{
				if (components != null)
					components.Dispose();

				// Goes through SafeDispose, so while asynchronous file work is busy,
				// ReleaseResources runs later on another thread and this method continues at once.
				SafeDispose(new ActionCallback(ReleaseResources));
			}

			base.DisposeResources(disposing);

			// Balances the count of live environments; OnHandleDestroyed also decrements it, but
			// only in design mode.
			InstanceCount--;

			// After this trace the instance is taken out of the shared bag. ConcurrentBag has no
			// Remove, so a new bag is built from Except, which also collapses duplicate references
			// to any other environment.
			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965881944));

			//Removing the current environment instance from cached environment collection
			devDept.Geometry.UtilityEx.Environments = new ConcurrentBag<Environment>(devDept.Geometry.UtilityEx.Environments.Except(new Environment[] { this }));
		}

		/// <summary>
		/// Runs the given release callback through a WaitSignalInvoker that records this
		/// environment as owner.
		/// </summary>
		private void SafeDispose(ActionCallback action)
		{
			WaitSignalInvoker m = new WaitSignalInvoker();
			m.Owner = this;
			m.Callback = action;

			// When IsBusy and IsWorkFileAsync are both true, m.SignalAndInvoke runs on a new
			// thread and the caller returns before the release has happened; in every other case
			// the callback runs synchronously on the calling thread.
			if (IsBusy && IsWorkFileAsync)
			{
				new Thread(new ThreadStart(m.SignalAndInvoke)).Start();
				return;
			}

			m.Callback.Invoke();
		}

		/// <summary>
		/// Releases the CPU-side state in a fixed order: animation, print hook and bounding box
		/// first, then block and entity collections, tables, background texture, viewports, worker,
		/// bitmaps, timers, projection cache and cursors.
		/// </summary>
		internal virtual void ReleaseResources()
		{
			StopAnimation(true);

			printDocument.PrintPage -= new PrintPageEventHandler(PrintPage);
			GetBoundingBox().Dispose();

			BackgroundTraversal.GetInstance().Release(this);
			// ClearScreen(false) passes false to activeBlocks.Reset, so the entities tied to a
			// viewport are not removed there, unlike Clear, which passes true.
			ResetOpenBlocksInternal(false, true);
			ClearScreen(false);
			DisposeSelectionEntities();
			if (temporaryEntities != null)
				temporaryEntities.Clear();
			if (LayerTable != null)
				LayerTable.AttachTo(null, false);
			if (Materials != null)
				Materials.Clear();
			if (lineTypeCollection != null)
				lineTypeCollection.Clear();
			if (textStyleCollection != null)
				textStyleCollection.Reset(false);
			if (backgroundTexture != null)
				backgroundTexture.Dispose();

			// Disposes the render windows.
			for (int i = 0; i < Viewports2.Count; i++)
			{
				// Each viewport's render window is disposed here; ReleaseRenderContext only
				// releases their graphics.
				Viewports2[i].Dispose();
			}

			// Free up the background worker
			if (backgroundWorker.IsBusy)
			{
				// CancelAsync only requests a stop; WaitOne blocks this thread until workSignal is
				// signalled, and only after that are the three worker handlers detached.
				backgroundWorker.CancelAsync();
				workSignal.WaitOne();
			}
			backgroundWorker.DoWork -= backgroundWorkerDoWorkHandler;
			backgroundWorker.ProgressChanged -= backgroundWorkerProgressHandler;
			backgroundWorker.RunWorkerCompleted -= backgroundWorkerCompletedHandler;

			//free corner bitmaps
			if (backBufferBitmap != null) { backBufferBitmap.Dispose(); }
			if (frontBufferBitmap != null) { frontBufferBitmap.Dispose(); }
			if (snapshotBitmap != null) { snapshotBitmap.Dispose(); }
			if (thumbnailBitmap != null) { thumbnailBitmap.Dispose(); }
			if (overlayBitmap != null) { overlayBitmap.Dispose(); }
			// The fields are set to null so that BuildCornerImages, which checks each one for null
			// before disposing it, cannot dispose a bitmap that is already gone.
			backBufferBitmap = null;
			frontBufferBitmap = null;
			snapshotBitmap = null;
			thumbnailBitmap = null;
			overlayBitmap = null;

			if (progressBar != null)
				progressBar.Dispose();
			progressBar = null;

			if (animationTimer != null)
				animationTimer.Dispose();

			DisposeDebuggerTimer();
			StopReportTimer();

			// The cache is disposed and LogInstance is called only if the cache exists; after that
			// the field is null, so a second call skips both.
			if (projectionCache != null)
			{
				projectionCache.Dispose();
				projectionCache = null;
				LogInstance();
			}

			FreeCursors();
		}

		/// <summary>
		/// Disposes the five navigation cursors this class holds, then lets the base class free its
		/// own.
		/// </summary>
		protected override void FreeCursors()
		{
			if (dynamicCursor != null)
				dynamicCursor.Dispose();
			if (panCursor != null)
				panCursor.Dispose();
			if (rotateCursor != null)
				rotateCursor.Dispose();
			if (zoomCursor != null)
				zoomCursor.Dispose();
			if (zoomWindowCursor != null)
				zoomWindowCursor.Dispose();

			base.FreeCursors();
		}

		/// <summary>
		/// The suspended state is the isInputLocked flag: ReleaseRenderContext sets it to true and
		/// OnHandleCreated sets it back to false.
		/// </summary>
		internal bool IsSuspended()
		{
			return isInputLocked;
		}

		internal void SetSuspended(bool value)
		{
			isInputLocked = value;
		}

		#endregion

		#region Designer Settings

		/// <summary>
		/// The render context has to be released first, through SafeDispose. Timers, the 3D mouse
		/// and the overlay renderer are released afterwards, and the base handler is called last.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			SafeDispose(new ActionCallback(ReleaseRenderContext));

			if (IsDesignMode())
				InstanceCount--;

			ReleaseResourcesInternal();

			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Resetting isPrinting to false lets the next OnHandleCreated run the setup in
		/// createTryLicenseManager again, because that method sets isPrinting to true when it is
		/// done.
		/// </summary>
		void ReleaseResourcesInternal()
		{
			isPrinting = false;

			// The tick handler is detached before the timer is disposed, and the field is set to
			// null so that ReleaseRenderContext's hoverTimer?.Stop skips it.
			if (hoverTimer != null)
			{
				hoverTimer.Stop();
				hoverTimer.Tick -= new EventHandler(OnDelayTimerTick);
				hoverTimer.Dispose();
				hoverTimer = null;
			}

			Turbo.Unsubscribe(new EventHandler(OnTurboTimerTick));

			DisposeMouse3D();

			overlayRenderer?.Release();
		}

		/// <summary>
		/// Input is suspended even when there is no context. Everything else runs only while
		/// renderContext is non-null and ends by disposing it and setting it to null, so a repeated
		/// call only sets the suspended flag again.
		/// </summary>
		internal virtual void ReleaseRenderContext()
		{
			SetSuspended(true);

			if (renderContext != null)
			{
				hoverTimer?.Stop();

				// The context is made current first so that each graphics release below runs
				// against this control's context.
				renderContext.MakeCurrent();

				GetBoundingBox().ReleaseGraphics();

				foreach (ClippingPlane clipPlane in clippingPlanes)
				{
					clipPlane.Dispose();
				}

				// With skipFlagging false, the entities of the active blocks are flagged as
				// deleted instead of being disposed, while the entities of external and library
				// blocks are disposed; the layer and material entities below are also only
				// flagged.
				DisposeEntitiesForClearScreen(false);
				if (LayerTable != null)
					LayerTable.FlagAllContainedEntitiesAsDeleted();
				if (Materials != null)
					Materials.FlagAllContainedEntitiesAsDeleted();

				for (int i = 0; i < Viewports2.Count; i++)
					Viewports2[i].ReleaseGraphics();

				if (progressBar != null)
					progressBar.Dispose();

				if (backgroundTexture != null)
					backgroundTexture.FreeResources();

				objectManipulator.Dispose();
				entityGraphics.Dispose();

				for (int i = 0; i < textureSlots.Length; i++)
					textureSlots[i].Dispose();

				ClearFontData();

				lightingController.Dispose();
				MagnifyingGlass.Dispose();

				// Shaders are cleaned up after everything that may use them. The mosaics, the
				// compiled environment and the selection texture are then disposed and set to
				// null, so that later compiles create new ones.
				CleanUpShaders();

				if (overlayMosaic != null)
				{
					overlayMosaic.Dispose();
					overlayMosaic = null;
				}
				if (primaryMosaic != null)
				{
					primaryMosaic.Dispose();
					primaryMosaic = null;
				}
				if (secondaryMosaic != null)
				{
					secondaryMosaic.Dispose();
					secondaryMosaic = null;
				}
				if (graphicsEnvironment != null)
				{
					graphicsEnvironment.Dispose();
					graphicsEnvironment = null;
				}
				if (selectionTexture != null)
				{
					selectionTexture.Dispose();
					selectionTexture = null;
				}

				renderContext.Dispose();
				renderContext = null;
			}
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Rebuilds the scene for the current context in this order: UI display lists, entity
		/// environment, materials, viewport reassignment. renderContext must already be set,
		/// because it is read at the end.
		/// </summary>
		internal void RefreshScene()
		{
			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965881894));

			CompileUserInterfaceElements();

			if (this.Entities != null)
			{
				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965882856));
				this.Entities.SetEnvironment();
			}

			if (Materials != null)
			{
				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965882823));
				Materials.CompileAll(this);
			}

			for (int i = 0; i < Viewports2.Count; i++)
			{
				Viewport viewport = Viewports2[i];
				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965882807), viewport.GetTrace());
				viewport.AssignToNewEnvironment();
			}

			// A context without multitexturing forces EnvironmentMapping off, whatever the user
			// chose.
			if (!this.renderContext.MultitexturingSupported)
				RenderedSettings2.EnvironmentMapping = false;

			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965882746));
		}

		internal static bool IsContextValid(RenderContextBase context)
		{
			return context != null && context.IsValid();
		}

		/// <summary>
		/// Valid only when renderContext is non-null and reports itself valid; the static overload
		/// applies the same test to any context.
		/// </summary>
		internal bool IsContextValid()
		{
			return IsContextValid(renderContext);
		}

		/// <summary>Clears all entities in the scene.</summary>
		public virtual void Clear()
		{
			// Unlike ReleaseResources, this call keeps the control usable. It clears the block
			// cache and all tables, passes true to ClearScreen so that entities tied to a viewport
			// are removed as well, frees each viewport's video resources and clears the paint
			// error state.
			if (temporaryEntities != null)
				temporaryEntities.Clear();
			ClearBlockCache();
			BackgroundTraversal.GetInstance().Release(this);
			ResetOpenBlocksInternal(false, true);
			ClearScreen(true);
			LayerTable.Clear();
			Materials.Clear();
			TextStyles.Clear();
			LineTypes.Clear();
			ClearCharDefs();
			DisposeSelectionEntities();
			for (int i = 0; i < Viewports.Count; i++)
				Viewports[i].FreeVideoResources();
			SetPaintErrorState(false);
		}

		void ClearScreen(bool removeViewportSpecificEntities)
		{
			// The true argument skips flagging the active block entities; the entities of external
			// and library blocks are disposed before those collections are cleared.
			DisposeEntitiesForClearScreen(true);
			if (activeBlocks != null)
				activeBlocks.Reset(removeViewportSpecificEntities);
			ExternalBlocks.Clear();
			GetBlockLibrary().Clear();
		}

		void DisposeEntitiesForClearScreen(bool skipFlagging)
		{
			// Only the active blocks are flagged; entities in external blocks and in the block
			// library are disposed in both cases.
			if (!skipFlagging && activeBlocks != null)
				activeBlocks.FlagAllContainedEntitiesAsDeleted();

			foreach (Block b in ExternalBlocks)
				foreach (Entity e in b.Entities)
					e.Dispose();

			foreach (Block b in GetBlockLibrary())
				foreach (Entity e in b.Entities)
					e.Dispose();
		}
		#endregion

		#region OnHandleCreated

		/// <summary>
		/// Initializes the control when its window handle appears: it checks the size, binds the
		/// handles, builds the corner images, creates the render context, initializes the context
		/// state, and then builds textures, shaders, the scene and per-viewport objects. The input
		/// handlers and timers are created even when painting is in an error state.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965882719));

			if (!UsesNativeRenderer())
				LoadCursors();

			if (devDept.Graphics.ControlData.IsVirtualMachine())
				Logger.Instance.Info(InstanceId, StringResolver.Lookup(965882633));
			else
				Logger.Instance.Info(InstanceId, StringResolver.Lookup(965882600));

			bool render2tex = false;

			// A control of zero width or height cannot host a render surface, so the error is
			// logged and an EyeshotException is thrown before any context is created.
			if (Size.Width == 0 || Size.Height == 0)
			{
				string sizeMessage = StringResolver.Lookup(965882612);
				Logger.Instance.Error(InstanceId, sizeMessage, null);
				throw new EyeshotException(sizeMessage);
			}

			#region Set mainIntPtr
			windowHandle2 = GetControlHandle();
			if (!UsesNativeRenderer() && !IsDesignMode())
				SetParentHandle(winFormsControl.Handle);
			#endregion

			// Clears the suspension that ReleaseRenderContext set when the previous handle was
			// destroyed.
			SetSuspended(false);

			for (int i = 0; i < Viewports2.Count; i++)
				Viewports2[i].AssociateSynchContexts(e);

			BuildCornerImages();

			if (!IsErrorInPaint())
			{
				selectionCursor = this.Cursor;

				#region Create and activate render context

				render2tex = false;

				// Up to two attempts are made. For example, with Renderer set to Direct3D, a
				// constructor that throws switches Renderer to OpenGL, and pass j=1 creates an
				// OglRenderContext. If Create returns false without an exception, the second pass
				// tries the same renderer again. Once render2tex is true, the loop ends.
				for (int j = 0; j < 2; ++j)
				{
					if (render2tex == true)
					{
						break;
					}
					switch (Renderer)
					{
						case (rendererType.OpenGL):
							renderContext = new OglRenderContext(Size, ControlData);
							render2tex = renderContext.Create();
							if (render2tex == true)
							{
								(renderContext as OglRenderContext).OpenglSetup(ControlData);
							}
							else
							{
								Logger.Instance.Error(InstanceId, StringResolver.Lookup(965882541), null);
							}
							break;

						case (rendererType.Direct3D):
							try
							{
								renderContext = new D3DRenderContextWF(Size, ControlData);
								render2tex = renderContext.Create();
							}
							catch (Exception)
							{
								// Fall back to OpenGL to overcome rendering conflicts and display limitations.
								Renderer = rendererType.OpenGL;
							}
							break;

						// Both native renderer types use the WPF Direct3D context; an exception
						// here is logged and rethrown, so there is no fallback.
						case (rendererType.Native):
						case (rendererType.NativeExperimental):
							try
							{
								renderContext = new D3DRenderContextWPF(Size, ControlData);
								render2tex = renderContext.Create();
							}
							catch (Exception ex1)
							{
								Logger.Instance.Error(InstanceId, ex1.Message, null);
								throw ex1;
							}
							break;
					}
				}

				// If both attempts fail, the error is logged and shown in the control. The code
				// below still runs, but only the block under render2tex is skipped.
				if (render2tex == false)
				{
					string message = StringResolver.Lookup(965882500);
					Logger.Instance.Error(InstanceId, message, null);
					ShowPaintError(message);
				}
				#endregion

				Logger.Instance.Info(InstanceId, StringResolver.Lookup(965882419), RendererName, RendererVersion);

				// Further state initialization
				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889512));
				renderContext.InitializePreviousColors();
				renderContext.InitializeCurrentWireColor();
				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889482));
				renderContext.InitializeStates();
				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889492));
				renderContext.UpdateActiveLights(lightSettings);

				// Render surfaces are refreshed only at run time, never in the designer.
				if (!IsDesignMode())
					RefreshRenderSurfaces();

				// Runs only with a context that was created successfully. The label textures and
				// the background texture are built before the shaders and RefreshScene, because
				// CompileUserInterfaceElements passes backgroundTexture to each viewport.
				if (render2tex == true)
				{
					ClearCharDefs();
					CreateLabelTextures();

					Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889457));
					backgroundTexture = renderContext.CreateTexture2D();
					Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889439));

					// The bitmap is disposed as soon as its pixels have been loaded into
					// backgroundTexture.
					using (Bitmap logoBitmap = ImageResources3.GetBitmap18())
						backgroundTexture.Load(renderContext, logoBitmap, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, true, true, true, false);

					Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889404));

					if (IsDesignMode())
						ControlData.ShadersHqrMainSwitch = false;

					// Shaders are built only when none exist yet, so a handle recreated while the
					// standard shaders remain set keeps them.
					if (StandardShaders == null)
						InitShaders(false);

					RefreshScene();

					for (int i = 0; i < Viewports2.Count; i++)
					{
						Viewports[i].SetObject(GetHeight(), renderContext, true);
						Viewports[i].AssociateSynchContextsForRegenThread();
					}

					// A progress bar is created only when none exists; its ParentEnvironment is
					// set again every time.
					if (ProgressBar == null)
						progressBar = new ProgressBar();

					progressBar.ParentEnvironment = this;

					PrepareToolTip();

					if (IsDesignMode())
					{
						ResizeShadowMaps();
					}

					selectionChangedArgs = new SelectionChangedEventArgs(this);
				}
			}

			// System.Timers.Timer takes its interval in milliseconds, so camera-changed ticks fire
			// every CameraChangedFrequency ms once the timer is started.
			keyboardHandler = new ModifierKeyState();
			sceneHandler = new MouseInputState();
			animationTimer = new System.Timers.Timer(CameraChangedFrequency);
			animationTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnCameraChangedTick);
			createTryLicenseManager();
			frameStopwatch.Start();

			base.OnHandleCreated(e);

			Logger.Instance.Info(InstanceId, StringResolver.Lookup(965889368));
			StartReportTimer();
			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889337));
		}

		/// <summary>
		/// Sets up the delay timer, the 3D mouse and the touch manipulator only outside design mode
		/// and only while isPrinting is false. It then sets isPrinting to true, so a repeated
		/// handle creation skips this setup until ReleaseResourcesInternal resets the flag.
		/// </summary>
		void createTryLicenseManager()
		{
			if (usingProcessWindow)
				return;

			if (!IsDesignMode() && !isPrinting)
			{
				CreateDelayTimer();

				InitializeMouse3D();

				// If the TouchManipulator constructor throws, overlayRenderer is set to null; the
				// trace in finally records either the failure or the multi-touch state.
				try
				{
					overlayRenderer = new TouchManipulator(this);
				}
				catch
				{
					overlayRenderer = null;
				}
				finally
				{
					Logger.Instance.Trace(InstanceId, overlayRenderer == null ? StringResolver.Lookup(965889271) : String.Format(StringResolver.Lookup(965889297), overlayRenderer.IsMultiTouchActive()));
				}

				isPrinting = true;
			}
		}

		/// <summary>
		/// Returns early without a context, without viewports, without shadow or multitexture
		/// support, or when shadow maps are not wanted.
		/// </summary>
		void ResizeShadowMaps()
		{
			if (renderContext == null || Viewports.Count == 0 || !renderContext.HasShadow() || !renderContext.HasMultiTexture())
				return;

			if (!ShouldUseShadowMaps())
				return;

			bool shadersChanged = false;
			// The context may report through the ref flag that resizing changed the shaders; only
			// then are the shaders rebuilt with InitShaders(true).
			renderContext.ResizeShadowMaps(Size, RenderedSettings2.RealisticShadowQuality, ref shadersChanged);
			if (shadersChanged)
				InitShaders(true);
		}
		#endregion

		#region Multiple viewports
		/// <summary>
		/// Generates a text label at the given position.
		/// </summary>
		internal devDept.Eyeshot.Control.Labels.TextOnly CreateTextLabel(devDept.Geometry.Point3D pos, String strNameTag, System.Drawing.Font font, Color color)
		{
			// The label is regenerated against the current renderContext at scale 1, so
			// renderContext must be non-null.
			devDept.Eyeshot.Control.Labels.TextOnly labelDisplayList = new devDept.Eyeshot.Control.Labels.TextOnly(pos, strNameTag, font, color);
			labelDisplayList.Regen(renderContext, 1f);
			return labelDisplayList;
		}

		/// <summary>
		/// Builds the rounded corner bitmaps of the viewport border.
		/// </summary>
		internal void BuildCornerImages()
		{
			// For renderers other than OpenGL, the method continues only when borderOptions is
			// non-null and CornerRadius is 0; with OpenGL it always continues, so borderOptions
			// must be set.
			if (Renderer != rendererType.OpenGL)
				if (borderOptions == null || borderOptions.CornerRadius != 0)
					return;

			borderOptions.RefreshDisplayList(false);

			#region Generate corner Bitmaps
			Color boundingColor = Graphics.RenderContextUtility.ConvertColor(borderOptions.Color);
			int cornerRadius = borderOptions.CornerRadius;

			if (borderOptions.Visible)
			{
				if (backBufferBitmap != null) { backBufferBitmap.Dispose(); }
				// The 1x1 bitmap holds the border color and is replaced each time the border is
				// visible.
				backBufferBitmap = new Bitmap(1, 1);
				backBufferBitmap.SetPixel(0, 0, boundingColor);
			}

			// Corner bitmaps are built only for a positive radius and only when a parent exists,
			// because the corners are filled with the parent's background color.
			if (cornerRadius > 0 && ParentExists())
			{
				using (Bitmap imagesize = new Bitmap(cornerRadius * 2, cornerRadius * 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
				{
					System.Drawing.Drawing2D.GraphicsPath roundPath;

					using (System.Drawing.Graphics gPattern = System.Drawing.Graphics.FromImage(imagesize))
					{
						gPattern.Clear(Color.Transparent);
						// Round corners Bitmap which upper part is transparent
						roundPath = new System.Drawing.Drawing2D.GraphicsPath();
						// With the path's default alternate fill mode, the rectangle plus the
						// inscribed circle fills only the area inside the square but outside the
						// circle, so the corners get the parent color and the circle stays
						// transparent.
						roundPath.AddRectangle(new Rectangle(0, 0, cornerRadius * 2, cornerRadius * 2));
						// The circle is 2r-1 pixels wide so that its outline ends on the last
						// pixel of the 2r bitmap.
						roundPath.AddEllipse(0, 0, cornerRadius * 2 - 1, cornerRadius * 2 - 1);

						gPattern.FillPath(new System.Drawing.SolidBrush(ParentBackColor()), roundPath);

						if (borderOptions.Visible)
							gPattern.DrawEllipse(new System.Drawing.Pen(boundingColor), 0, 0, cornerRadius * 2 - 1, cornerRadius * 2 - 1);
					}

					// Extracting quarters of corners Bitmaps
					if (frontBufferBitmap != null) { frontBufferBitmap.Dispose(); }
					// The 2r square is cut into four r×r quadrants by drawing it at offsets (0,0),
					// (-r,0), (-r,-r) and (0,-r). These give top-left, top-right, bottom-right and
					// bottom-left; with r=8, each is an 8×8 piece of the 16×16 image.
					frontBufferBitmap = new Bitmap(cornerRadius, cornerRadius);
					using (System.Drawing.Graphics g_q1 = System.Drawing.Graphics.FromImage(frontBufferBitmap))
						g_q1.DrawImage(imagesize, 0, 0);

					if (snapshotBitmap != null) { snapshotBitmap.Dispose(); }
					snapshotBitmap = new Bitmap(cornerRadius, cornerRadius);
					using (System.Drawing.Graphics g_q2 = System.Drawing.Graphics.FromImage(snapshotBitmap))
						g_q2.DrawImage(imagesize, -cornerRadius, 0);

					if (thumbnailBitmap != null) { thumbnailBitmap.Dispose(); }
					thumbnailBitmap = new Bitmap(cornerRadius, cornerRadius);
					using (System.Drawing.Graphics g_q3 = System.Drawing.Graphics.FromImage(thumbnailBitmap))
						g_q3.DrawImage(imagesize, -cornerRadius, -cornerRadius);

					if (overlayBitmap != null) { overlayBitmap.Dispose(); }
					overlayBitmap = new Bitmap(cornerRadius, cornerRadius);
					using (System.Drawing.Graphics g_q4 = System.Drawing.Graphics.FromImage(overlayBitmap))
						g_q4.DrawImage(imagesize, 0, -cornerRadius);
				}
			}
			#endregion
		}

		/// <summary>
		/// Checks number of viewports and graphically sorts them by type.
		/// </summary>
		public override void InitializeViewports()
		{
			// With the native renderer in design mode and no viewports, nothing is reset.
			if (UsesNativeRenderer() && IsDesignMode())
			{
				if (Viewports2 == null || Viewports2.Count == 0)
				{
					return;
				}
			}

			activeViewportIndex = 0;
			// A default viewport is added only when isSelectionBoxVisible is false and the list is
			// empty; OnViewportsChanged is then called in every case that reaches here.
			if (!isSelectionBoxVisible && Viewports2.Count == 0)
			{
				Viewports2.Add(new Viewport());
			}

			OnViewportsChanged();
		}

		/// <summary>
		/// Hook for derived classes; this base version does nothing.
		/// </summary>
		virtual internal void OnViewportsChanged()
		{
		}

		#region MultiViewport properties
		virtual internal viewportLayoutType GetViewportLayout()
		{
			return viewportLayout;
		}

		/// <summary>
		/// isMultiViewport acts as a reentrancy guard: it is set on entry and cleared at the end,
		/// so a nested call made while the layout is applied returns at once.
		/// </summary>
		virtual internal void SetViewportLayout(viewportLayoutType value)
		{
			if (isMultiViewport)
				return;
			isMultiViewport = true;

			// When isSelectionBoxVisible is false, a layout that does not fit the viewport count
			// is replaced with the count's default. For example, FourViewports with three
			// viewports becomes ThreeViewportsWithOneOnLeft.
			if (!isSelectionBoxVisible)
				if (!IsLayoutValid(value))
					value = GetLayoutForViewportCount();

			bool needToResetLayout = !(viewportLayout == value);

			viewportLayout = value;

			// Keeps the active index inside the list, for example after viewports have been
			// removed.
			if (GetActiveViewportIndex() >= Viewports2.Count)
				SetActiveViewportIndex(0);

			// The UI display lists are recompiled only when the layout actually changed, and only
			// once the handle exists.
			if (IsHandleCreated)
			{
				OnViewportsChanged();

				if (needToResetLayout)
					CompileUserInterfaceElements();

				ProgressBar.Reset();
			}

			if (IsDesignMode() && !isFrameLimited)
			{
				Invalidate();
			}

			isMultiViewport = false;
		}

		/// <summary>
		/// Changes current layout based on the number of Viewports currently in use
		/// </summary>
		/// <returns>The suggested ViewportLayoutType</returns>
		internal viewportLayoutType GetLayoutForViewportCount()
		{
			// Maps the counts 1 to 4 to their standard layouts; 0 or more than 4 viewports give
			// Stacked.
			switch (Viewports2.Count)
			{
			case 1:
				return viewportLayoutType.SingleViewport;

			case 2:
				return viewportLayoutType.TwoViewportsVertical;

			case 3:
				return viewportLayoutType.ThreeViewportsWithOneOnLeft;

			case 4:
				return viewportLayoutType.FourViewports;

			default:
				return viewportLayoutType.Stacked;
			}
		}

		internal bool IsLayoutValid()
		{
			return IsLayoutValid(GetViewportLayout());
		}

		/// <summary>
		/// Only the layouts listed here are tied to a count; any other layout, such as Stacked,
		/// counts as valid for any number of viewports.
		/// </summary>
		internal bool IsLayoutValid(viewportLayoutType layout)
		{
			int nViewports = Viewports2.Count;

			switch (layout)
			{

			case viewportLayoutType.None:
				if(nViewports != 0)
				{
					return false;
				}
				break;

			case viewportLayoutType.SingleViewport:
				if (nViewports != 1)
				{
					return false;
				}
				break;

			case viewportLayoutType.TwoViewportsVertical:
			case viewportLayoutType.TwoViewportsHorizontal:
				if (nViewports != 2)
				{
					return false;
				}
				break;

			case viewportLayoutType.ThreeViewportsWithOneOnLeft:
			case viewportLayoutType.ThreeViewportsWithOneOnTop:
			case viewportLayoutType.ThreeViewportsWithOneOnRight:
			case viewportLayoutType.ThreeViewportsWithOneOnBottom:
				if (nViewports != 3)
				{
					return false;
				}
				break;

			case viewportLayoutType.FourViewports:
				if (nViewports != 4)
				{
					return false;
				}
				break;
			};

			return true;
		}

		/// <summary>
		/// Replaces the current layout with the count's default only if the current one fails
		/// IsLayoutValid.
		/// </summary>
		internal void EnsureLayout()
		{
			if (!IsLayoutValid())
			{
				ApplyDefaultLayout();
			}
		}

		internal void ApplyDefaultLayout()
		{
			SetViewportLayout(GetLayoutForViewportCount());
		}
		#endregion
		#endregion

		#region CompileUserInterfaceElements

		/// <summary>
		/// Regenerates all displaylists of User Interface elements
		/// </summary>
		public void CompileUserInterfaceElements()
		{
			// A null viewport means that every viewport is compiled.
			CompileUserInterfaceElements((Viewport)null);
		}

		/// <summary>
		/// Regenerates all displaylists of User Interface elements
		/// </summary>
		public void CompileUserInterfaceElements(Viewport viewport)
		{
			// Returns with a warning in three cases: design-time mode, no render context, or, at
			// run time, a control handle that is not a window.
			if (isDesignTimeMode)
			{
				Logger.Instance.Warn(InstanceId, StringResolver.Lookup(965889235), null);
				return;
			}

			if (renderContext == null)
			{
				Logger.Instance.Warn(InstanceId, StringResolver.Lookup(965889133), null);
				return;
			}

			if (!IsDesignMode() && !OpenGL.Windows.IsWindow(GetControlHandle()))
			{
				Logger.Instance.Warn(InstanceId, StringResolver.Lookup(965889085), null);
				return;
			}

			// The context is made current before any compile, so that the resources created below
			// belong to it.
			renderContext.MakeCurrent();

			if (viewport == null)
			{
				for (int vp = 0; vp < Viewports2.Count; ++vp)
				{
					// Tessellate grid, axis and center mark for each viewport
					Viewports2[vp].CompileGridAxisCenterMarkLayer(backgroundTexture);
				}
			}
			else
			{
				// Tessellate grid, axis and center mark for the passed viewport
				viewport.CompileGridAxisCenterMarkLayer(backgroundTexture);
			}

			// The bounding box label is regenerated only when the box is visible and its RegenMode
			// is not Disabled.
			if (GetBoundingBox().Visible && GetBoundingBox().Label.RegenMode != devDept.Eyeshot.RegenType.Disabled)
				GetBoundingBox().Label.Regen(renderContext, 1f);

			Manipulator.OwnerEnvironment = this;
			Manipulator.CompileBlocks(this, backgroundTexture);
			CompileEntities(renderContext);
			if (!IsDesignMode())
			{
				ResizeShadowMaps();
			}

			ApplyToViewports(viewport);

			// The previous compiled environment is disposed before a new one is compiled from the
			// environment mapping image.
			if (graphicsEnvironment != null)
				graphicsEnvironment.Dispose();

			graphicsEnvironment = renderContext.CompileEnvironment(RenderedSettings2.EnvironmentMappingImage);

			// Both mosaics are rebuilt with the current viewport font, so a font change reaches
			// the overlays through this method.
			CreateInfoMosaic(renderContext, IsHardwareAccelerated, GetViewportFont(), GetControlHandle());

			CreateDiagnosticsMosaic(renderContext, GetViewportFont(), GetControlHandle());

			if (selectionTexture != null)
			{
				selectionTexture.Dispose();
				selectionTexture = null;
			}
		}

		/// <summary>
		/// Builds a 3×4 texture mosaic from exactly 12 bitmaps: a renderer description, one more
		/// label and the ten digits (2 + 10 = 12).
		/// </summary>
		internal void CreateInfoMosaic(RenderContextBase renderContext, bool hasAdapter, System.Drawing.Font font, IntPtr parentWindow)
		{
			System.Drawing.Color fontColor = System.Drawing.Color.White;

			if (primaryMosaic != null)
				primaryMosaic.Dispose();

			int iter = 0;

			// The description depends on the renderer kind, the Direct3D version (major and minor)
			// when hasAdapter is true, and whether hardware acceleration is available.
			string gl = string.Empty;
			if (UsesNativeRenderer())
			{
				gl = StringResolver.Lookup(965890008);
				if (nativeExperimental)
					gl += StringResolver.Lookup(965889962);
			}
			else
			{
				gl = StringResolver.Lookup(965889958);
			}

			Bitmap[] source = new Bitmap[12];

			if (hasAdapter)
			{
				if (this.renderContext.IsDirect3D)
				{
					gl = gl + StringResolver.Lookup(965889969) + this.renderContext.RendererVersion.Major.ToString() + StringResolver.Lookup(966217652) + this.renderContext.RendererVersion.Minor.ToString() + StringResolver.Lookup(966155628);
				}
				else
				{
					gl += StringResolver.Lookup(965889932);
				}
				gl += StringResolver.Lookup(965889945);
			}
			else
			{
				gl += StringResolver.Lookup(965889939);
			}

			source[iter++] = CreateTextBitmap(gl, font, fontColor, Color.Empty, parentWindow, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));
			source[iter++] = CreateTextBitmap(StringResolver.Lookup(965889890), font, fontColor, Color.Empty, parentWindow, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));

			this.ZeroToNineTextureBuild(font, fontColor, parentWindow, ref iter, source);

			// The mosaic is built from the bitmaps, and the source bitmaps are then disposed.
			primaryMosaic = new TextureMosaic(renderContext, 3, 4, source);
			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889917));

			for (int i = 0; i < source.Length; i++)
				source[i].Dispose();
		}

		/// <summary>
		/// Writes the digits 0 to 9 into source from index iter, crops each one, and leaves iter 10
		/// higher; the array needs at least iter+10 slots.
		/// </summary>
		private void ZeroToNineTextureBuild(System.Drawing.Font font, System.Drawing.Color fontColor, IntPtr fontPictureIntPtr, ref int iter, Bitmap[] source)
		{
			// Ten digits
			for (int i = 0; i < 10; i++)
			{
				source[iter] = CreateTextBitmap(i.ToString(), font, fontColor, Color.Empty, fontPictureIntPtr, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));
				CropTextImage(ref source[iter], Color.Empty);
				iter = iter + 1;
			}
		}

		/// <summary>
		/// Builds a 3×5 mosaic from 13 bitmaps: three labels (trace level and logger id, instance
		/// id, one more label) and the ten digits.
		/// </summary>
		internal void CreateDiagnosticsMosaic(RenderContextBase renderContext, System.Drawing.Font font, IntPtr printPictureIntPtr)
		{
			System.Drawing.Color fontColor = System.Drawing.Color.White;
			if (secondaryMosaic != null)
				secondaryMosaic.Dispose();

			System.Drawing.Color background = System.Drawing.Color.Empty;
			int iter = 0;

			Bitmap[] source = new Bitmap[13];

			string part1 = EnumExtender.GetDisplayName(Logger.Instance.TraceLevel);
			// When backbuffer images are captured at the Critical trace level, the trace level
			// name is replaced with a different label.
			if (Logger.Instance.CaptureBackbufferImages && Logger.Instance.TraceLevel == ETraceLevel.Critical)
				part1 = StringResolver.Lookup(965889862);

			source[iter++] = CreateTextBitmap(string.Format(StringResolver.Lookup(966134241), part1, Logger.Instance.Id), font, fontColor, background, printPictureIntPtr, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));
			source[iter++] = CreateTextBitmap(string.Format(StringResolver.Lookup(965889879), InstanceId), font, fontColor, background, printPictureIntPtr, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));
			source[iter++] = CreateTextBitmap(StringResolver.Lookup(965889828), font, fontColor, background, printPictureIntPtr, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));
			this.ZeroToNineTextureBuild(font, fontColor, printPictureIntPtr, ref iter, source);

			secondaryMosaic = new TextureMosaic(renderContext, 3, 5, source);
			Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965889853));

			for (int i = 0; i < source.Length; i++)
				source[i].Dispose();
		}

		/// <summary>
		/// Compiles entityGraphics on the given context, using the arrowhead painter's draw
		/// callback.
		/// </summary>
		internal virtual void CompileEntities(RenderContextBase context)
		{
			ArrowHeadPainter painter = new ArrowHeadPainter();
			painter.RenderContext2 = context;
			painter.RenderContext2.Compile(entityGraphics, new DrawEntityCallBack(painter.DrawArrowHead), null);
		}

		/// <summary>
		/// Inactive means neither hardware rendered nor focused.
		/// </summary>
		internal bool IsInactive()
		{
			return !isHardwareRendered && !hasFocus;
		}
		#endregion

		#region Property OverlayText FontFamily

		/// <summary>
		/// Affects the font family of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
		/// </summary>
		[Description("Affects the font family of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
		public System.Windows.Media.FontFamily FontFamily
		{
			get
			{
				return (System.Windows.Media.FontFamily)GetValue(FontFamilyProperty);
			}
			set
			{
				// SetCurrentValue changes the value but keeps any binding or style on the
				// property, unlike a plain SetValue.
				this.SetCurrentValue(FontFamilyProperty, value);
			}
		}

		private static void FontFamilyPropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			HandleFontPropertiesChanged((Environment)o);
		}

		/// <summary>
		/// The control's own font family is used when it is bound or set locally and is not null;
		/// otherwise the owner window's; otherwise the property's own value.
		/// </summary>
		internal System.Windows.Media.FontFamily GetEffectiveFontFamily()
		{
			if (GetBindingExpression(FontFamilyProperty) != null)
			{
				if (FontFamily != null)
					return FontFamily;
			}
			else if (ReadLocalValue(FontFamilyProperty) != DependencyProperty.UnsetValue)
			{
				if (FontFamily != null)
					return FontFamily;
			}

			if (ownerWindow != null)
				return ownerWindow.FontFamily;

			return (FontFamily);
		}

		#endregion

		#region Property OverlayText FontStyle
		/// <summary>
		/// Affects the font style of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
		/// </summary>
		[Description("Affects the font style of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
		public System.Windows.FontStyle FontStyle
		{
			get
			{
				return (System.Windows.FontStyle)GetValue(FontStyleProperty);
			}
			set
			{
				this.SetCurrentValue(FontStyleProperty, value);
			}
		}

		private static void FontStylePropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			HandleFontPropertiesChanged((Environment)o);
		}

		internal System.Windows.FontStyle GetEffectiveFontStyle()
		{
			// Only a local value counts here; bindings are not checked, unlike for the font
			// family. Without one, the owner window's style is used when there is an owner window.
			if (ReadLocalValue(FontStyleProperty) != DependencyProperty.UnsetValue)
			{
				return FontStyle;
			}

			if (ownerWindow != null)
				return ownerWindow.FontStyle;

			return (FontStyle);
		}
		#endregion

		#region Property OverlayText FontWeight
		/// <summary>
		/// Affects the font weight of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
		/// </summary>
		[Description("Affects the font weight of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
		public System.Windows.FontWeight FontWeight
		{
			get
			{
				return (System.Windows.FontWeight)GetValue(FontWeightProperty);
			}
			set
			{
				this.SetCurrentValue(FontWeightProperty, value);
			}
		}

		private static void FontWeightPropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			HandleFontPropertiesChanged((Environment)o);
		}

		/// <summary>
		/// Same order as for the font style: a local value first, then the owner window's weight,
		/// then the property's value.
		/// </summary>
		internal System.Windows.FontWeight GetEffectiveFontWeight()
		{
			if (ReadLocalValue(FontWeightProperty) != DependencyProperty.UnsetValue)
			{
				return FontWeight;
			}

			if (ownerWindow != null)
				return ownerWindow.FontWeight;

			return (FontWeight);
		}
		#endregion

		#region Property OverlayText FontSize
		/// <summary>
		/// Affects the font size of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
		/// </summary>
		[Description("Affects the font size of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
		public double FontSize
		{
			get
			{
				return (double)GetValue(FontSizeProperty);
			}
			set
			{
				this.SetCurrentValue(FontSizeProperty, value);
			}
		}

		private static void FontSizePropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			HandleFontPropertiesChanged((Environment)o);
		}

		/// <summary>
		/// Same order: a local value first, then the owner window's size, then the property's
		/// value.
		/// </summary>
		internal double GetEffectiveFontSize()
		{
			if (ReadLocalValue(FontSizeProperty) != DependencyProperty.UnsetValue)
			{
				return FontSize;
			}

			if (ownerWindow != null)
				return ownerWindow.FontSize;

			return (FontSize);
		}
		#endregion

		/// <summary>
		/// Shared by all four font callbacks. The cached viewport font is disposed and set to null;
		/// at run time the UI elements are recompiled only when AutoRefresh is on and the handle
		/// exists.
		/// </summary>
		private static void HandleFontPropertiesChanged(Environment env)
		{
			if (env.viewportFont != null)
			{
				env.viewportFont.Dispose();
				env.viewportFont = null;
			}

			// In the designer, only a repaint is requested.
			if (env.IsDesignMode())
			{
				env.Invalidate();
				return;
			}

			if (env.AutoRefresh && env.IsHandleCreated)
			{
				if (env.IsContextValid())
					env.UpdateBoundingBox();
				env.RefreshViewports(false);
				// Recompiling rebuilds the info and diagnostics mosaics with GetViewportFont,
				// after the cached font was cleared above.
				env.CompileUserInterfaceElements();
				env.Invalidate();
			}
		}

		internal bool IsRefreshPending2()
		{
			return isZooming;
		}

		/// <summary>
		/// Setting the flag to true calls Refresh at once; setting it to false only stores the
		/// value.
		/// </summary>
		internal void SetRefreshPending2(bool value)
		{
			isZooming = value;

			if (isZooming)
				Refresh();
		}

		/// <summary>
		/// Indicates whether an input error has occurred.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ErrorInPaint
		{
			// Reads the paint error flag kept in ControlData.
			get { return ControlData.errorInPaint; }
		}

	}
	#endregion

}
