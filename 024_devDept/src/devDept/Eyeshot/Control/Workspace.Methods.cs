/*
 * Creates and prepares the rendering side of the workspace once its window handle exists, and
 * rebuilds the GPU-side interface afterwards. OnHandleCreated validates the size and gives each
 * viewport its context. It then creates the render context (Direct3D can fall back to OpenGL),
 * initializes states, lights, textures, shaders and cameras, and finally sets up input trackers
 * and the camera timer. CompileUserInterfaceElements later recompiles navigation symbols,
 * entities, the environment map and the text mosaics (MosaicA to MosaicD) against the current
 * context. The layout methods keep ViewportLayout consistent with the number of viewports, using
 * IsLayoutChanged to block re-entrant changes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#region NAMESPACES
using devDept.Diagnostic;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Timer = System.Timers.Timer;
using System.Linq;
#endregion
#pragma warning disable 1591
namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		/// <summary>
		/// Occurs after the control has been created. Do not refer to this message to perform tasks such as initialization of the renderContext and other functions that make direct use of the Handle property, because these must be performed in the OnCreateControl message, not the OnHandleCreated message.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			// Any exception below is logged and then rethrown with its original stack, so handle
			// creation still fails visibly.
			try
			{
				Logger.Instance.Trace(InstanceId, "Workspace.OnHandleCreated", null);
				Logger.Instance.Info(InstanceId, "Renderer=[{0}]", Renderer);

				if (devDept.Graphics.ControlData.IsVirtualMachine())
					Logger.Instance.Info(InstanceId, $"The [{nameof(Workspace)}] is executing inside a virtual machine");
				else
					Logger.Instance.Info(InstanceId, $"The [{nameof(Workspace)}] is not executing inside a virtual machine");

				// A zero width or height is rejected before any render context is made.
				if (Size.Width == 0 || Size.Height == 0)
				{
					string mess = "The workspace control must have a valid size.";
					Logger.Instance.Error(InstanceId, mess, null);
					throw new EyeshotException(mess);
				}

				// IsZooming serves here as a once-only flag: ApplyScaling runs on the first handle
				// creation outside design mode, and later handle recreations skip it.
				if (!IsDesignMode() && !IsZooming)
				{
					ApplyScaling();
					IsZooming = true;
				}

				LogControlHandle(Handle);

				PrepareToolTip();

				SetStyle(ControlStyles.ResizeRedraw, true);

				// The workspace is marked not ready while contexts and resources are being
				// rebuilt.
				SetReady(false);

				for (int i = 0; i < Viewports.Count; i++)
				{
					Viewports[i].CreateRenderContext(e);
					AddDefaultToolBar(Viewports[i]);
				}
				BuildCornerImages();

				// When a paint error is already recorded, renderer creation and all
				// context-dependent setup are skipped, but the trackers, timer and base handling
				// below still run.
				if (!ErrorInPaint)
				{
                    CurrentCursor = Cursor;	// Must save it because OpenTK OpenglContext & OpenGLControl seems to loose it

					bool created = false;
					// At most two passes. If Direct3D throws, the renderer field is switched to
					// OpenGL and the second pass tries OpenGL. A Create call that only returns
					// false repeats the same renderer once more.
					for (int retry = 0; retry < 2; retry++)
					{
						if (created) break;

						switch (Renderer)
						{
							case rendererType.OpenGL:
								renderContext = new HeadlessOglRenderContext(Size, ControlData);
								created = renderContext.Create();
								if (created)
									((OglRenderContext)renderContext).OpenglSetup(ControlData);
								else
								{
									string message = "Error in creation of the OpenGl renderer.";
									Logger.Instance.Error(InstanceId, message, null);
								}
								break;
							case rendererType.Direct3D:
								try
								{
									renderContext = new D3DRenderContextWF(Size, ControlData);
									created = renderContext.Create();
								}
								catch (Exception ex)
								{
									Logger.Instance.Error(InstanceId, "Error in creation of the Direct3D renderer.", ex);

									// Assigning the field rather than the property matters,
									// because the property refuses the change once a context
									// exists.
									renderer = rendererType.OpenGL;		// Retry creation in OpenGL (desktop only); the field, since the property refuses a change once a context exists
									continue;
								}

								break;
						}
					}

					// After two failed passes the message goes to SetPaintError, and none of the
					// context-dependent initialization below runs.
					if (!created)
					{
						string mess = "Error in creation of the renderer.";
						Logger.Instance.Error(InstanceId, mess, null);
						SetPaintError(mess);
					}
					else
					{
                        if (IsOpenGL())
                            Logger.Instance.Info(InstanceId, "Rendering system: vendor=[{0}] name=[{1}] version=[{2}]", RendererVendor, RendererName, RendererVersion);
                        else
                            Logger.Instance.Info(InstanceId, "Rendering system: name=[{0}] version=[{1}]", RendererName, RendererVersion);

                        Logger.Instance.Trace(InstanceId, "Initializing previous render colors", null);
						// Colors and default states are initialized before lights, textures and
						// shaders are set up on the new context.
						renderContext.InitializePreviousColors();
						renderContext.InitializeCurrentWireColor();

						Logger.Instance.Trace(InstanceId, "Initializing states", null);
						// Apply default render modes
						renderContext.InitializeStates();

						Logger.Instance.Trace(InstanceId, "Updating active lights", null);
						renderContext.UpdateActiveLights(lights);

						if (!IsDesignMode())
							RefreshRenderSurfaces();

						AmbientOcclusionOptions = new AmbientOcclusionSettings(AmbientOcclusionSettings.aoQuality.Auto, renderContext);

                        // The value is true for OpenGL only when framebuffer blit and packed
                        // depth-stencil are both available. For Direct3D it is true from version
                        // 10.1 up: 10.0 gives false, while 10.1 and 11.0 give true.
                        IsFpsVisible = (!renderContext.IsDirect3D && renderContext.HasFBBlit() && renderContext.HasPackedDepthStencil()) || (renderContext.IsDirect3D && (renderContext.RendererVersion.Major > 10 ||
                            (renderContext.RendererVersion.Major == 10 && renderContext.RendererVersion.Minor >= 1)));

                        Logger.Instance.Trace(InstanceId, "Can use ReverseZ depth: " + (IsFpsVisible ? "Yes" : "No"), null);

                        // After changing renderer ClearCharDefs is called so that the textures are disposed of and established again.
                        Document.ClearCharDefs();
						// Character definitions are cleared first so the text textures are rebuilt
						// for the context just created.
						CreateTextTextures();

						Logger.Instance.Trace(InstanceId, "Creating empty nut shell", null);
						// After having switched renderer, the previous entities should be regenerated for the new renderer
						ActiveTexture = renderContext.CreateTexture2D();

						Logger.Instance.Trace(InstanceId, "Loading origin texture", null);
						// An override bitmap is used once: after it is loaded it is disposed and
						// set to null, so later handle creations load the built-in image.
						using (Bitmap originTextureImage = OriginTextureOverride ?? ResourceBitmaps.GetBitmap18())
						{
							ActiveTexture.Load(renderContext, originTextureImage, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, true, true, true, false);

							if (OriginTextureOverride != null)
							{
								OriginTextureOverride.Dispose();
								OriginTextureOverride = null;
							}
						}

						Logger.Instance.Trace(InstanceId, "Initializing user interface", null);

						// In design mode the main shader switch is turned off before the shaders
						// are set up.
						if (IsDesignMode())
							ControlData.ShadersHqrMainSwitch = false;

						// Shaders are built only if none exist yet, for example after the first
						// handle creation.
						if (StandardShaders == null)
							SetupShaders(false);

						InitializeEntitiesGraphicsData();
						InitializeGraphics();

						int c;
						// Camera matrices depend on the control height, so they are recomputed for
						// every viewport after the context exists.
						for (c = 0; c < Viewports.Count; c++)
						{
							viewports[c].SetCameraMatrices(GetHeight(), true);
							viewports[c].UpdateBounds();
						}

						if (this.ProgressBar == null)
							ProgressIndicator = new ProgressBar();
						ProgressIndicator.ParentWorkspace = this;

						PrepareToolTip();

						if (IsDesignMode())
							UpdateShadowMaps();

						// A fresh selection-change argument object is created with each new
						// context.
						mediator = new SelectionChangedEventArgs();
					}
				}

				KeyTracker = new ModifierKeyState();
				InputTracker = new MouseInputState();

                // The System.Timers.Timer interval is CameraChangedFrequency in milliseconds. It
                // is created stopped, and its Elapsed event is raised on a thread-pool thread.
                AnimationTimer = new Timer(CameraChangedFrequency);
				AnimationTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnCameraTimerTick);

				InitializeOcclusionFilter();

				FrameStopwatch.Start();

				// The base method runs only after setup, so HandleCreated subscribers see an
				// initialized workspace.
				base.OnHandleCreated(e);

				Logger.Instance.Info(InstanceId, "Workspace fully created.", null);

				// Default content is loaded in design mode, or when TakeCameraRestoreFlag returns
				// true.
				if (IsDesignMode() || TakeCameraRestoreFlag(this, false))
					LoadDefaultContent(this);

				Logger.Instance.Trace(InstanceId, $"{nameof(Workspace)}.OnHandleCreated completed.", null);
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(InstanceId, "Error in OnHandleCreated", ex);
				throw;
			}
		}

		/// <summary>
		/// The single tooltip instance of the control, created on demand by PrepareToolTip.
		/// </summary>
		private ToolTip toolTip;

		/// <summary>
		/// Makes the tooltip of the control, or sets the one made before again: it shows after
		/// 200 ms and stays for 5 s.
		/// </summary>
		protected void PrepareToolTip()
		{
			// Reusing the existing instance lets OnHandleCreated call this twice without creating
			// a second tooltip.
			if (toolTip == null)
				toolTip = new ToolTip();

			toolTip.AutoPopDelay = 5000;
			toolTip.InitialDelay = 200;
			toolTip.ReshowDelay = 100;
			toolTip.Active = true;
		}

		private
			void InitializeOcclusionFilter()
		{
			// IsRotating acts as a once-only flag here: the refresh timer, 3D mouse and touch
			// handler are set up on the first call outside design mode only.
			if (!IsDesignMode() && !IsRotating)
			{
				CreateRefreshTimer();
				InitializeMouse3D();

                try
                {
                    // A failing touch handler constructor is tolerated; the workspace then runs
                    // with MultiTouchHandler set to null.
                    MultiTouchHandler = new TouchGestureHandler(this);
				}
                catch
                {
                    MultiTouchHandler = null;
				}
                finally
                {
                    Logger.Instance.Trace(InstanceId, MultiTouchHandler != null ? $"Recorder ffmpeg.exe path: {MultiTouchHandler.IsSupported()}" : "ffmpeg.exe not found", null);
				}
				IsRotating = true;
			}
		}


		/// <summary>
		/// Resizes the shadow maps to the control size and display quality. Compositing objects are
		/// freed and the shaders rebuilt only when the resize reports success.
		/// </summary>
		private void UpdateShadowMaps()
		{
			// Nothing is done without a context, without viewports, or when shadows,
			// multitexturing or shadow-map use are not available.
			if (renderContext == null || viewports.Count == 0 || !renderContext.HasShadow() || !renderContext.HasMultiTexture() || !ShouldUseShadowMap())
                return;

            bool success = false;
            renderContext.ResizeShadowMaps(Size, RenderedDisplaySettings.RealisticShadowQuality, ref success);
            if(success)
            {
                FreeCompositingObjects();
                SetupShaders(true);
            }            
        }

		private
            void ResizeCompositing()
		{
			renderContext.ResizeCompositingObjects(Size);
		}

		private
			void ResizeCompositingTargets()
		{
			// Does nothing when no compositing program exists.
			renderContext.ProgDrawCompositingBase?.ResizeTargets();
		}

		/// <summary>
		/// Returns a text label that has already been regenerated at scale 1 against the current
		/// context, ready to draw.
		/// </summary>
		internal
			devDept.Eyeshot.Control.Labels.TextOnly CreateTextLabel(Point3D location, string text, Font font, Color fontColor)
		{
			devDept.Eyeshot.Control.Labels.TextOnly textOnly = new devDept.Eyeshot.Control.Labels.TextOnly(location, text, font, fontColor);
			textOnly.Regen(renderContext, 1f);
			return textOnly;
		}

		internal
			void BuildCornerImages()
		{
			// A zero radius skips the corner branch below, so corner bitmaps are rebuilt only on
			// the Direct3D path with a positive radius and a parent.
			if (Renderer == rendererType.Direct3D || (BorderOptions != null && BorderOptions.CornerRadius == 0))
			{
				BorderOptions.SetInvalidated(false);

				Color color = RenderContextUtility.ConvertColor(BorderOptions.Color);

                int cornerRadius = BorderOptions.CornerRadius;

				// A visible border is stored as a single 1x1 pixel of the border color.
				if (BorderOptions.Visible)
				{
					SnapshotBitmap?.Dispose();
					SnapshotBitmap = new Bitmap(1, 1);
					SnapshotBitmap.SetPixel(0, 0, color);
				}

				if (cornerRadius > 0 && Parent != null)
				{
					using (Bitmap bmp = new Bitmap(cornerRadius * 2, cornerRadius * 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
					{
						using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp))
						{
							gr.Clear(System.Drawing.Color.Transparent);

							// With the default alternate fill mode, the circle inside the square
							// is left unfilled. Only the four regions outside the circle get the
							// background color, and the optional border ellipse is traced on top.
							GraphicsPath path = new GraphicsPath();
							path.AddRectangle(new Rectangle(0, 0, cornerRadius * 2, cornerRadius * 2));
							path.AddEllipse(0, 0, cornerRadius * 2 - 1, cornerRadius * 2 - 1);
							gr.FillPath(new SolidBrush(GetActiveBackColor()), path);
							if (BorderOptions.Visible)
								gr.DrawEllipse(new Pen(color), 0, 0, cornerRadius * 2 - 1, cornerRadius * 2 - 1);
						}

						// The 2r by 2r image is cut into quadrants by drawing it at shifted
						// origins. With radius 8, the 16x16 image gives four 8x8 pieces: top-left
						// at (0, 0), top-right at (-8, 0), bottom-right at (-8, -8) and
						// bottom-left at (0, -8).
						HoverBitmap?.Dispose();
						HoverBitmap = new Bitmap(cornerRadius, cornerRadius);
                        using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(HoverBitmap))
							gr.DrawImage(bmp, 0, 0);

						CursorBitmap?.Dispose();
						CursorBitmap = new Bitmap(cornerRadius, cornerRadius);
                        using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(CursorBitmap))
							gr.DrawImage(bmp, -cornerRadius, 0);

						OverlayBitmap?.Dispose();
						OverlayBitmap = new Bitmap(cornerRadius, cornerRadius);
                        using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(OverlayBitmap))
							gr.DrawImage(bmp, -cornerRadius, -cornerRadius);

						LogoBitmap?.Dispose();
						LogoBitmap = new Bitmap(cornerRadius, cornerRadius);
                        using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(LogoBitmap))
							gr.DrawImage(bmp, 0, -cornerRadius);
					} // "using" guarantees appropriate disposable of resources
				}

			}
		}

		/// <summary>
		/// This method is called when the application is loaded.
		/// </summary>
		public override void InitializeViewports()
		{
			// The active viewport is reset to the first one before the viewport list is refreshed.
			activeViewportIndex = 0;

			// A default viewport is added only to an empty list, and only when IsHitTestEnabled is
			// false.
			if (!IsHitTestEnabled && Viewports.Count == 0)
				Viewports.Add(GetDefaultViewport());
        
			RefreshViewports();
		}

		/// <summary>
		/// This is how you override the default viewport used in the workspace.
		/// </summary><returns></returns>
		protected virtual Viewport GetDefaultViewport() => new Viewport();
        
        /// <summary>
        /// The base implementation does nothing; InitializeViewports and SetViewportLayout call it
        /// after changing viewports.
        /// </summary>
        internal virtual void RefreshViewports()
        {
        }

		internal
            virtual
            viewportLayoutType GetViewportLayout()
		{
			return ViewportLayout;
		}

		internal
            virtual
            void SetViewportLayout(viewportLayoutType value)
		{
			// IsLayoutChanged blocks re-entrant calls, such as those made during RefreshViewports
			// or CompileUserInterfaceElements, until the flag is cleared at the end.
			if (IsLayoutChanged || Viewports.Count == 0)
				return;

			IsLayoutChanged = true;
			// An incompatible layout is replaced by the one matching the viewport count. For
			// example, FourViewports with 3 viewports becomes ThreeViewportsWithOneOnLeft.
			if (!IsHitTestEnabled && !IsLayoutCompatible(value))
				value = GetLayoutForViewportCount();	// Ignore the setting and apply a viewport layout which is consistent with the number of viewports

			// Captured before assignment so that interface elements are recompiled only on an
			// actual layout change.
			bool viewportLayoutChanged = ViewportLayout != value;

			ViewportLayout = value;

			// An active index beyond the viewport list falls back to the first viewport.
			if (GetActiveViewportIndex() >= Viewports.Count)
				SetActiveViewportIndex(0);

			ProgressBar.BeginUpdate();
			// Viewports are refreshed and recompiled only after the window handle exists.
			if (IsHandleCreated)
			{
				RefreshViewports();

				if (viewportLayoutChanged)
					CompileUserInterfaceElements();

				ProgressBar.EndUpdate();
			}

			// Updates interface in design mode
			if (IsDesignMode() && !IsFrameRequested)
			{
				UpdateDesignModeScene();
				Invalidate();
			}

			IsLayoutChanged = false;
		}

		internal
			viewportLayoutType GetLayoutForViewportCount()
		{
			// Five or more viewports, or none, map to Stacked.
			switch (Viewports.Count)
			{
				case 1: 
					return viewportLayoutType.SingleViewport;
				case 2: 
					return viewportLayoutType.TwoViewportsHorizontal;
				case 3: 
					return viewportLayoutType.ThreeViewportsWithOneOnLeft;
				case 4: 
					return viewportLayoutType.FourViewports;
				default: 
					return viewportLayoutType.Stacked;
			}
		}

		internal
			bool IsLayoutCompatible() => IsLayoutCompatible(GetViewportLayout());

        internal
            bool IsLayoutCompatible(viewportLayoutType layout)
        {
            // Example: TwoViewportsVertical with 3 viewports returns false, and None is compatible
            // only with an empty list.
            int count = Viewports.Count;
            // Layouts not listed here, such as Stacked, accept any viewport count.
            switch (layout)
            {
                case viewportLayoutType.None:
                    if (count != 0) return false;
                    break;
                case viewportLayoutType.SingleViewport:
                    if (count != 1) return false;
                    break;
                case viewportLayoutType.TwoViewportsHorizontal:
                case viewportLayoutType.TwoViewportsVertical:
                    if (count != 2) return false;
                    break;
                case viewportLayoutType.ThreeViewportsWithOneOnLeft:
                case viewportLayoutType.ThreeViewportsWithOneOnTop:
                case viewportLayoutType.ThreeViewportsWithOneOnRight:
                case viewportLayoutType.ThreeViewportsWithOneOnBottom:
                    if (count != 3) return false;
                    break;
                case viewportLayoutType.FourViewports:
                    if (count != 4) return false;
                    break;
            }
            return true;
        }

        internal
            void EnsureLayout()
		{
			// Switches to the layout matching the viewport count only when the current layout does
			// not fit that count.
			if (!IsLayoutCompatible())
				ApplyDefaultLayout();
		}
		
		internal
            void ApplyDefaultLayout()
		{
			SetViewportLayout(GetLayoutForViewportCount());
		}

		/// <summary>
		/// Compiles the user interface elements of all the viewports.
		/// </summary>
		public void CompileUserInterfaceElements()
		{
			CompileUserInterfaceElements(null);
		}

		/// <summary>
		/// Compiles the user interface elements of the specified viewport, or of all the viewports when it is null.
		/// </summary>
		/// <param name="viewport">The viewport to compile, or null for all of them.</param>
		public void CompileUserInterfaceElements(Viewport viewport)
		{
			// Each guard below logs a warning and returns without compiling: updates are
			// suspended, there is no render context, or the handle is not a live window outside
			// design mode.
			if (updatesSuspended)
			{
				Logger.Instance.Warn(InstanceId, StringTable.GetString(873631750), null);
				return;
			}

			if (renderContext == null)
			{
				Logger.Instance.Warn(InstanceId, StringTable.GetString(873631820), null);
				return;
			}

			if (!IsDesignMode() && !OpenGL.Windows.IsWindow(GetControlHandle()))
			{
				Logger.Instance.Warn(InstanceId, StringTable.GetString(873631996), null);
				return;
			}

			// The context is made current before any GPU object below is compiled.
			renderContext.MakeCurrent();

			if (viewport == null)
			{
				for (int i = 0; i < Viewports.Count; i++)
					Viewports[i].CompileNavigationSymbol(ActiveTexture);
			}
			else
				viewport.CompileNavigationSymbol(ActiveTexture);

			// The bounding box shape is regenerated only when it is visible and its regen mode is
			// not the default value.
			if (GetBoundingBoxSettings().Visible && GetBoundingBoxSettings().Shape.RegenMode != default)
				GetBoundingBoxSettings().Shape.Regen(renderContext, 1f);

			Manipulator.OwnerWorkspace = this;
			// The manipulator's parent viewport is null when all viewports are compiled.
			Manipulator.ParentViewport = viewport;
			Manipulator.CompileNavigationSymbol(this, ActiveTexture);

			CompileEntities(renderContext);

			if (!IsDesignMode())
				UpdateShadowMaps();

			ApplyToolBarsToViewports(viewport);

			// The previous environment is disposed before it is replaced, so only one compiled
			// environment is held.
			CurrentEnvironment?.Dispose();
			CurrentEnvironment = renderContext.CompileEnvironment(RenderedDisplaySettings.EnvironmentMappingImage);

			// The four text mosaics are rebuilt for the current context, font and handle.
			BuildMainTextures(renderContext, IsHardwareAccelerated, Font, GetControlHandle());
			BuildTraceTextures(renderContext, Font, GetControlHandle());
			BuildPlaceholderTexture(renderContext, Font, GetControlHandle());
			BuildLicenseTexture(renderContext, Font, GetControlHandle());

			// The cursor texture is discarded here rather than recompiled.
			if (CursorTexture != null)
			{
				CursorTexture.Dispose();
				CursorTexture = null;
			}
		}

		internal
			void BuildMainTextures(RenderContextBase renderContext, bool hardwareAccelerated, Font font, nint handle)
		{
			Color textColor = Color.White;

			MosaicA?.Dispose();

			Bitmap MakeText(string text) => CreateTextBitmap(text, font, textColor, Color.Empty, handle, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0);

			int index = 0;
			string rendererText = StringTable.GetString(873632027);
			// Nineteen slots: the renderer description and one more string at indices 0 and 1, the
			// ten digits at 2 to 11, and seven strings at 12 to 18. The 4 by 5 mosaic has room for
			// 20 images.
			Bitmap[] images = new Bitmap[19];

			// The renderer text is assembled from string-table pieces. The Direct3D version adds
			// its major and minor numbers, OpenGL adds a different piece, and a software context
			// gets its own suffix.
			if (hardwareAccelerated)
			{
				if (renderContext.IsDirect3D)
					rendererText += StringTable.GetString(873632001) + renderContext.RendererVersion.Major.ToString() + StringTable.GetString(873916829) + renderContext.RendererVersion.Minor.ToString() + StringTable.GetString(873907545);
				else
					rendererText += StringTable.GetString(873632012);

				rendererText += StringTable.GetString(873632121);
			}
			else
				rendererText += StringTable.GetString(873632103);

			images[index++] = MakeText(rendererText);
			images[index++] = MakeText(StringTable.GetString(873632086));

			AddDigitTextures(font, textColor, handle, ref index, images);

			foreach (int id in new[] { 873632093, 873632186, 873632170, 873632157, 873632251, 873632225, 873632209 })
				images[index++] = MakeText(StringTable.GetString(id));

			MosaicA = new TextureMosaic(renderContext, 4, 5, images);
			Logger.Instance.Trace(InstanceId, StringTable.GetString(873632192), null);

			// The source bitmaps are disposed once the mosaic has been built from them.
			foreach (Bitmap image in images)
				image.Dispose();
		}

		/// <summary>
		/// Writes ten digit bitmaps for 0 to 9 at images[index] onward and advances index by 10, so
		/// the caller's array needs ten free slots from index. Each bitmap is trimmed horizontally
		/// in place; the array element is passed by ref, so the trimmed bitmap can replace it.
		/// </summary>
		private
			void AddDigitTextures(Font font, Color textColor, nint handle, ref int index, Bitmap[] images)
		{
			for (int digit = 0; digit < 10; digit++)
			{
				images[index] = CreateTextBitmap(digit.ToString(), font, textColor, Color.Empty, handle, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0);
				TrimBitmapHorizontally(ref images[index], Color.Empty);
				index++;
			}
		}

		internal
			void BuildTraceTextures(RenderContextBase renderContext, Font font, nint handle)
		{
			Color textColor = Color.White;
			Color backColor = Color.Empty;

			MosaicB?.Dispose();

			Bitmap MakeText(string text) => CreateTextBitmap(text, font, textColor, backColor, handle, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0);

			int index = 0;
			// Thirteen slots: three text lines at indices 0 to 2, then the ten digits at 3 to 12,
			// in a 3 by 5 mosaic of 15 cells.
			Bitmap[] images = new Bitmap[13];

			string traceLevel = EnumExtender.GetDisplayName(Logger.Instance.TraceLevel);
			// When backbuffer capture is on and the trace level is the default value, a different
			// label replaces the level's display name.
			if (Logger.Instance.CaptureBackbufferImages && Logger.Instance.TraceLevel == default)
				traceLevel = StringTable.GetString(873633337);

			images[index++] = MakeText(string.Format(StringTable.GetString(873896162), traceLevel, Logger.Instance.Id));
			images[index++] = MakeText(string.Format(StringTable.GetString(873633326), InstanceId));
			images[index++] = MakeText(StringTable.GetString(873974523));

			AddDigitTextures(font, textColor, handle, ref index, images);

			MosaicB = new TextureMosaic(renderContext, 3, 5, images);
			Logger.Instance.Trace(InstanceId, StringTable.GetString(873633307), null);

			foreach (Bitmap image in images)
				image.Dispose();
		}

		internal
			void BuildPlaceholderTexture(RenderContextBase renderContext, Font font, nint handle)
		{
			// The placeholder is a single gray text image in a 1 by 1 mosaic, replacing any
			// earlier one.
			MosaicC?.Dispose();

			using (Bitmap image = CreateTextBitmap(StringTable.GetString(873633403), font, Color.Gray, Color.Empty, handle, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0))
			{
				MosaicC = new TextureMosaic(renderContext, 1, 1, new[] { image });
				Logger.Instance.Trace(InstanceId, StringTable.GetString(873633446), null);
			}
		}

		internal
			void BuildLicenseTexture(RenderContextBase renderContext, Font font, nint handle)
		{
			MosaicD?.Dispose();

			// The text puts the remaining day count from LicenseManager between two string-table
			// pieces.
			string text = $"{StringTable.GetString(873633415)}{LicenseManager.DaysRemaining}{StringTable.GetString(873633519)}";

			using (Bitmap image = CreateTextBitmap(text, font, Color.Gray, Color.Empty, handle, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0))
			{
				MosaicD = new TextureMosaic(renderContext, 1, 1, new[] { image });
				Logger.Instance.Trace(InstanceId, StringTable.GetString(873633496), null);
			}
		}

		internal virtual void CompileEntities(RenderContextBase renderContext)
		{
			// All EntityGraphics are compiled into the context, each drawn through the arrow
			// renderer's DrawArrow callback.
			ArrowRenderer renderer = new ArrowRenderer();
			renderer.Context = renderContext;
			renderer.Context.Compile(EntityGraphics, new DrawEntityCallBack(renderer.DrawArrow), null);
		}

		/// <summary>
		/// True only while the mosaic is not ready and the control does not have focus.
		/// </summary>
		internal
			bool IsIdleRedrawNeeded() => !IsMosaicReady && !hasFocus;
	}
}
#pragma warning restore 1591
