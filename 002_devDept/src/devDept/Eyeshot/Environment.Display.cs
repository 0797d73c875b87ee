namespace devDept.Eyeshot
{
	using devDept.Diagnostic;
	using devDept.Geometry;
	using devDept.Graphics;
	using OpenGL;
	using System;
	using System.Collections.Concurrent;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using ToolBarButton = devDept.Eyeshot.Control.ToolBarButton;
	
	/// <summary>
	/// Represents a user interaction environment.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		#region environment-control properties

		#region Environment

		#region Display Settings

		#region Full Screen Antialiasing
		
		/// <summary>
		/// Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.
		/// </summary>
		[Category("Environment")]
		[Description("Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.")]
		public bool AntiAliasing
		{
			get
			{
				return controlData.AntiAliasing;
			}
			set
			{
				controlData.AntiAliasing = value;

				// The render context is null before the control is created. The setting is stored
				// and applied later.
				if (renderContext != null)
				{
					renderContext.UpdateAntialiasing();
				}

				UpdateEnvironment();
			}
		}
		
		/// <summary>
		/// Forces the environment to update itself. In the designer it runs the design-time
		/// setup, fits the near and far planes to the camera it may have changed, runs the
		/// design-time action and repaints; elsewhere it does nothing.
		/// </summary>
		public void UpdateEnvironment()
		{
			// Nothing happens while the design scene is being updated.
			if (suspendDesignUpdate)
				return;

			if (renderContext != null && IsDesignMode())
			{
				if (designTimeFuncHandler != null)
					designTimeFuncHandler();

				// The setup handler may have changed the viewport list.
				if (activeViewportIndex >= 0 && activeViewportIndex < viewports.Count)
					AdjustNearAndFarPlanes();

				if (designTimeActionHandler != null)
					designTimeActionHandler();

				Invalidate();
			}
		}

		/// <summary>
		/// Adjusts the near and far clipping planes of the active viewport's camera.
		/// </summary>
		public void AdjustNearAndFarPlanes()
		{
			GetActiveViewport().Camera.AdjustNearAndFarPlanes();
		}

		/// <summary>
		/// This follows the designer's ShouldSerialize/Reset pattern. Only a true value is written,
		/// because false is the default.
		/// </summary>
		private bool ShouldSerializeAntiAliasing()
		{
				return this.AntiAliasing;
		}
		
		internal void ResetAntiAliasing()
		{
			this.AntiAliasing = false;
			this.UpdateEnvironment();
		}

		/// <summary>
		/// Gets or sets the number of desired samples for Full Screen Anti-Aliasing.
		/// </summary>
		/// <remarks>
		/// The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.
		/// </remarks>
		[Category("Environment - Initialization")]
		[Description("Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.")]
		public devDept.Graphics.antialiasingSamplesNumberType AntiAliasingSamples
		{
			get
			{
				return controlData.antialiasingSamples;
			}
			set
			{
				controlData.antialiasingSamples = value;
			}
		}
		
		private bool ShouldSerializeAntiAliasingSamples()
		{
			// x4 is the default sample count, so only other values are serialized.
			return this.AntiAliasingSamples != devDept.Graphics.antialiasingSamplesNumberType.x4;
		}

		private void ResetAntiAliasingSamples()
		{
			this.AntiAliasingSamples = devDept.Graphics.antialiasingSamplesNumberType.x4;
		}

		#endregion Full Screen Antialiasing

		#endregion Display Settings

		#region OpenGL Info

		/// <summary>
		/// The company responsible for this GL implementation. This name does not change from release to release.
		/// </summary>
		[Category("Environment - OpenGL")]
		[Description("The company responsible for this GL implementation. This name does not change from release to release.")]
		public string RendererVendor
		{
			get
			{
				// Direct3D contexts expose no vendor string, so an empty string is returned.
				if(renderContext.IsDirect3D)
					return string.Empty;
				return renderContext.VendorName;
			}
		}

		/// <summary>
		/// The shading language version supported by OpenGL.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Version ShadingLanguageVersion
		{
			get
			{
				if (renderContext.IsDirect3D)
					return new System.Version();
				// The cast assumes that every context which is not Direct3D is an
				// OglRenderContext.
				return ((OglRenderContext)renderContext).ShadingLanguageVersion;
				
			}
		}

		/// <summary>
		/// Gets a string that contains some string constants describing the enabled OpenGL extensions.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OpenglExtensions
		{
			get
			{
				if (renderContext.IsDirect3D)
					return string.Empty;
				return ((OglRenderContext)renderContext).OpenglExtensions;
			}
		}

		#endregion OpenGL Info

		#region Graphics Info

		/// <summary>
		/// The maximum texture size allowed on current OpenGL implementation (in pixel).
		/// </summary>
		[Category("Environment - Graphics")]
		[Description("The maximum texture size allowed on current OpenGL implementation (in pixel).")]
		public int MaxTextureSize
		{
			get
			{
				return renderContext.MaxTextureSize();
			}
		}

		/// <summary>
		/// Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.
		/// </summary>
		[Category("Environment - Graphics")]
		[Description("Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.")]
		public string RendererName
		{
			get
			{
				// The renderer name can carry trailing NUL characters, which are removed here.
				return renderContext.RendererName.TrimEnd('\0');
			}
		}

		/// <summary>
		/// Renderer version.
		/// </summary>
		[Category("Environment - Graphics")]
		[Description("Renderer version.")]
		public System.Version RendererVersion
		{
			get
			{
				return renderContext.RendererVersion;
			}
		}

		internal int GetRefreshCounter()
		{
			return this.refreshCounter;
		}

		internal void SetRefreshCounter(int value)
		{
			// The timer is restarted so the new counter value takes effect at once.
			this.refreshCounter = value;
			StopRefreshTimer();
			StartRefreshTimer();
		}

		internal static int GetDefaultCounter()
		{
			return 0;
		}

		private void StopRefreshTimer()
		{
			redrawTimer?.Stop();
			isRedrawTimerRunning = false;
		}

		/// <summary>
		/// A counter other than the default redraws the scene every refreshCounter milliseconds.
		/// </summary>
		private void StartRefreshTimer()
		{
			if (refreshCounter == GetDefaultCounter())
				return;

			if (redrawTimer == null)
			{
				redrawTimer = new System.Windows.Forms.Timer();
				redrawTimer.Tick += RedrawTimer_Tick;
			}

			redrawTimer.Interval = refreshCounter;
			redrawTimer.Start();
			isRedrawTimerRunning = true;
		}

		#endregion Graphics Info

		#region Performance

		/// <summary>
		/// Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.
		/// </summary>
		private int maxPatternRepetitions = GetDefaultMaxPatternRepetitions();

		[Category("Environment - Performance")]
		[Description("Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.")]
		public int MaxPatternRepetitions
		{
			get
			{
				return maxPatternRepetitions;
			}
			set
			{
				maxPatternRepetitions = value;
			}
		}
		
		private bool ShouldSerializeMaxPatternRepetitions()
		{
			return this.MaxPatternRepetitions != GetDefaultMaxPatternRepetitions();
		}

		internal void ResetMaxPatternRepetitions()
		{
			this.MaxPatternRepetitions = GetDefaultMaxPatternRepetitions();
		}

		private static int GetDefaultMaxPatternRepetitions()
		{
			return 1000;
		}

		/// <summary>
		/// Gets or sets the maximum number of hatch pattern lines allowed.
		/// </summary>
		[Category("Environment - Performance")]
		[Description("Gets or sets the maximum number of hatch pattern lines allowed for an Hatch.")]
		public int MaxHatchPatternLines
		{
			get
			{
				return maxHatchPatternLines;
			}
			set
			{
				maxHatchPatternLines = value;
			}
		}

		private bool ShouldSerializeMaxHatchPatternLines()
		{
			return this.MaxHatchPatternLines != GetDefaultMaxHatchPatternLines();
		}

		internal void ResetMaxHatchPatternLines()
		{
			this.MaxHatchPatternLines = GetDefaultMaxHatchPatternLines();
		}

		private static int GetDefaultMaxHatchPatternLines()
		{
			return 1000000;
		}

		/// <summary>
		/// Gets or sets the modality used by IsInFrustum() method.
		/// </summary>
		[Category("Environment - Performance")]
		[Description("Gets or sets the modality used by IsInFrustum() method.")]
		public Camera.perspectiveFitType IsInFrustumMode
		{
			get
			{
				return isInFrustumMode;
			}
			set
			{
				isInFrustumMode = value;
			}
		}
		
		private bool ShouldSerializeIsInFrustumMode()
		{
			return this.IsInFrustumMode != Camera.perspectiveFitType.Quick;
		}

		internal void ResetIsInFrustumMode()
		{
			this.IsInFrustumMode = Camera.perspectiveFitType.Quick;
		}

		#endregion Performance

		#region Background

		private Color displayColor;

		internal Color GetDisplayColor()
		{
			return displayColor;
		}

		internal void SetDisplayColor(Color value)
		{
			displayColor = value;
		}
		#endregion Background

		#region Hidden Lines

		/// <summary>
		/// Hidden Lines settings.
		/// </summary>
		[Category("Environment - Display Settings")]
		[Description("Hidden Lines settings.")]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal HiddenLinesSettings HiddenLines
		{
			get
			{
				return hiddenLines;
			}
			set
			{
				hiddenLines = value;
				
				// Interface elements are only recompiled once a render context exists.
				if (renderContext != null)
					this.CompileUserInterfaceElements();
				
				this.UpdateEnvironment();
			}
		}
		internal static HiddenLinesSettings CreateHiddenLinesSettings()
		{
			return new HiddenLinesSettings();
		}
		
		#endregion Hidden lines

		#region Toolbar

		/// <summary>
		/// isProcessingAction stays true while a toolbar click is being handled and is cleared at
		/// the end.
		/// </summary>
		internal virtual void _buttonToolStripToolbarItemClicked(object sender, EventArgs e)
		{
			isProcessingAction = true;
			bool found = false;
			actionType actionModeTmp = actionType.None;

			var tbButton = (ToolBarButton)sender;

			// found is set only for buttons that switch the action mode. One-shot buttons (zoom
			// fit, home, share) do their work and release the button themselves.
			if (tbButton is ZoomWindowToolBarButton)
			{
				if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
					actionModeTmp = actionType.ZoomWindow;

				found = true;
			}
			else if (tbButton is MagnifyingGlassToolBarButton)
			{
				if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
					actionModeTmp = actionType.MagnifyingGlass;

				found = true;
			}
			else if (tbButton is ZoomToolBarButton)
			{
				// Zoom, pan and rotate buttons are ignored completely while the active viewport
				// has that feature disabled.
				if (GetActiveViewport().Zoom.Enabled)
				{
					if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
						actionModeTmp = actionType.Zoom;

					found = true;
				}
			}
			else if (tbButton is PanToolBarButton)
			{
				if (GetActiveViewport().Pan.Enabled)
				{
					if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
						actionModeTmp = actionType.Pan;

					found = true;
				}
			}
			else if (tbButton is RotateToolBarButton)
			{
				if (GetActiveViewport().Rotate.Enabled)
				{
					if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
						actionModeTmp = actionType.Rotate;

					found = true;
				}
			}
			else if (tbButton is ZoomFitToolBarButton)
			{
				if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
				{
					ZoomFit();
                    tbButton.Parent.ReleaseButton(this);
				}

			}
			else if (tbButton is HomeToolBarButton)
			{
				if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
				{
					SetView(GetActiveViewport().InitialView, true, this.AnimateCamera);
                    tbButton.Parent.ReleaseButton(this);
				}
			}
			else if (tbButton is ShareToolBarButton)
			{
				if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
				{
					System.Windows.Forms.MessageBox.Show(StringTable.plg(-908598622), StringTable.plg(-908598651));
                    tbButton.Parent.ReleaseButton(this);
				}
			}

			// A mode button that is no longer Enabled was clicked off. It is released instead of
			// changing ActionMode.
			if (found)
			{
				if (tbButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
				{
					ActionMode = actionModeTmp;
				}
				else
				{
                    tbButton.Parent.ReleaseButton(this);
				}
			}

			isProcessingAction = false;
		}

		#endregion Toolbar

		#region Progress Bar

		/// <summary>
		/// Progress bar settings.
		/// </summary>
		[Category("Environment - User Interface")]
		[Description("Progress bar settings.")]
		public ProgressBar ProgressBar
		{
			get
			{
				return progressBar;
			}
			set
			{
				progressBar = value;
				// The parent is set before the change notification so the handler can reach this
				// environment.
				progressBar.ParentEnvironment = this;
				progressBar._progressBarPropertyChanged(this, null);
				this.UpdateEnvironment();
			}
		}
		
		private bool ShouldSerializeProgressBar()
		{
			return this.progressBar.ShouldSerialize();
		}

		private void ResetProgressBar()
		{
			this.progressBar = new ProgressBar();
			this.progressBar.ParentEnvironment = this;
			this.UpdateEnvironment();
		}

		#endregion Progress Bar

		#region Simulation Time Line

		internal SimulationTimeLine GetSimulationTimeLine()
		{
			return simulationTimeLine;
		}

		internal void SetSimulationTimeLine(SimulationTimeLine value)
		{
			simulationTimeLine = value;
			simulationTimeLine.ParentEnvironment = this;
		}

		private bool IsTimeLineModified()
		{
			return this.simulationTimeLine.ShouldSerialize();
		}

		private void ResetSimulationTimeLine()
		{
			this.simulationTimeLine = new SimulationTimeLine();
			this.simulationTimeLine.ParentEnvironment = this;
			this.UpdateEnvironment();
		}

		#endregion Simulation Time Line

		#endregion Environment

		#region Development

		private bool showNormals;

		/// <summary>
		/// If True normals are drawn.
		/// </summary>
		/// <remarks>Used only for development debugging purpose.</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowNormals
		{
			get
			{
				return showNormals;
			}
			set
			{
				showNormals = value;
			}
		}

		/// <summary>
		/// Actual FPS (frame per second) count.
		/// </summary>
		[Browsable(false)]
		public float FramesPerSecond
		{
			get
			{
				return fps;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if wire curves are compiled and then displayed or directly displayed during drawing.
		/// </summary>
		/// <remarks>
		/// On big models, showing many wire curves, it's best to set this to false.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CompileWires
		{
			get
			{
				return compileWires;
			}
			set
			{
				// This can only be changed before the window handle is created. Setting it
				// afterwards logs an error and throws.
				if (this.IsHandleCreated)
				{
                    string excptMsg = StringTable.plg(-908598535);
                    Logger.Instance.Error(this.InstanceId, excptMsg);
					throw new EyeshotException(excptMsg);
				}

				compileWires = value;
			}
		}
		#endregion Development

		#endregion environment-control properties

		#region methods used by 3D and 2D file converters

		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="x">The x-coordinate of the corner of text.</param>
		/// <param name="y">The y-coordinate of the corner of text.</param>
		/// <param name="text">Text to be drawn.</param>
		/// <param name="textFont">Font to be used for text.</param>
		/// <param name="textColor">String color.</param>
		/// <param name="textAlign">Text alignment.</param>
		/// <returns>The actual size of the drawn label (width, height)</returns>
		/// <remarks>
		/// To be called inside Compile() override.
		/// If you draw something on the GL surface, e.g. a rectangle and you want to draw a label inside set x = 2, y = 2, textAlign = ContentAlignment.BottomLeft.
		/// </remarks>
		protected internal Size DrawText(int x, int y, string text, Font textFont, Color textColor, ContentAlignment textAlign)
		{
			return DrawText(x, y, text, textFont, textColor, Color.Empty, textAlign);
		}

		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="x">The x-coordinate of the corner of text.</param>
		/// <param name="y">The y-coordinate of the corner of text.</param>
		/// <param name="text">Text to be drawn.</param>
		/// <param name="textFont">Font to be used for text.</param>
		/// <param name="textColor">String color.</param>
		/// <param name="fillColor">String background color. If Color.Transparent box remains invisible.</param>
		/// <param name="textAlign">Text alignment.</param>
		/// <returns>The actual size of the drawn label (width, height)</returns>
		/// <remarks>
		/// To be called inside Compile() override.
		/// If you draw something on the GL surface, e.g. a rectangle and you want to draw a label inside set x = 2, y = 2, textAlign = ContentAlignment.BottomLeft.
		/// </remarks>
		protected internal Size DrawText(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign)
		{
			return DrawText(x, y, text, textFont, textColor, fillColor, textAlign, RotateFlipType.Rotate180FlipX);
		}

		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="x">The x-coordinate of the corner of text.</param>
		/// <param name="y">The y-coordinate of the corner of text.</param>
		/// <param name="text">Text to be drawn.</param>
		/// <param name="textFont">Font to be used for text.</param>
		/// <param name="textColor">Text box background color.</param>
		/// <param name="fillColor">String background color. If Color.Transparent box remains invisible.</param>
		/// <param name="textAlign">Text alignment.</param>
		/// <param name="rotateFlip">Value that indicates whether the bitmap is rotated, flipped, or both.</param>
		/// <returns>The actual size of the drawn label (width, height)</returns>
		/// <remarks>
		/// To be called inside Compile() override.
		/// If you draw something on the GL surface, e.g. a rectangle and you want to draw a label inside set x = 2, y = 2, textAlign = ContentAlignment.BottomLeft.
		/// </remarks>
		protected internal Size DrawText(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip)
		{
            // This draws the text and reports the on-screen size of the drawn quad.
            RenderTextToRect(x, y, text, textFont, textColor, fillColor, textAlign, rotateFlip, out Rectangle r);
            return r.Size;
        }

        internal void RenderTextToRect(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, out Rectangle r)
		{
			// The text bitmap is temporary, so it is disposed once it has been uploaded as a
			// texture and drawn.
			Bitmap image = GetTextImage(text, textFont, textColor, fillColor, textAlign, rotateFlip);
			RenderTextureToRect(image, x, y, textAlign, out r);
			image.Dispose();
		}

		private void RenderTextureToRect(Bitmap image, int x, int y, ContentAlignment align, out Rectangle r)
		{
			TextureBase sb = renderContext.CreateTexture2D(image, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, false, true, true, true);

			renderContext.PushShader();
			// Pushed before DrawTextureQuad changes the shader and blend state, and popped in
			// reverse order afterwards, so the caller's render state is the same after the overlay
			// is drawn.
			renderContext.PushBlendState();

			DrawTextureQuad(renderContext, sb, x, y, align, false, true, out r);

			renderContext.PopBlendState();
			renderContext.PopShader();

			// The texture is created for this one draw only, so it is disposed right after the
			// quad is issued.
			sb.Dispose();
		}

		/// <summary>
		/// Gets an image containing the string.
		/// </summary>
		/// <param name="text">The text to be drawn.</param>
		/// <param name="font">The font used to draw the string.</param>
		/// <param name="color">The string drawing color.</param>
		/// <param name="fillColor">The string background fill color.</param>
		/// <param name="textAlign">Text alignment.</param>
		/// <param name="rotateFlip">The vertical and/or horizontal orientation of the text.</param>
		/// <param name="antialias">If the string should be rendered antialiased or not.</param>
		/// <returns>An image having the size of the string.</returns>
		protected Bitmap GetTextImage(string text, Font font, Color color, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, bool antialias = true)
		{
			// Text and fill of the same ARGB cannot be told apart. Trimming would then find no
			// text pixels, so the call is rejected.
			if (color.ToArgb() == fillColor.ToArgb())
				throw new EyeshotException(StringTable.plg(-908598995));

			var textBitmap = CreateTextBitmap(text, font, color, fillColor, GetRendererWindowHandle(), rotateFlip, antialias);

			// Trimming only matters when the extra blank width would show or would move the text.
			// That is the case when the fill is visible, or when the alignment is center or right,
			// because the origin is then computed from the bitmap width. Left-aligned text on a
			// transparent fill is left untrimmed.
			if (fillColor.A > 0 || textAlign != ContentAlignment.BottomLeft && textAlign != ContentAlignment.MiddleLeft && textAlign != ContentAlignment.TopLeft)
			{
				TrimBitmapRight(ref textBitmap, fillColor);
			}

			return textBitmap;
		}

		private static void TrimBitmapLeftAndRight(ref Bitmap empty, Color rectColor)
		{
			int xMin, xMax, rMax, rMin, x;
			byte[] imageBytes = LockBitmapPixels(empty, out rMax, out rMin);

			int row = 0;
			xMax = 0;
			// xMin starts at the row's byte width so that any text pixel found will lower it.
			xMin = rMax;

			if (rectColor.A == 0)
			{
				for (int i = 0; i < empty.Height; i++)
				{
					int pos = row + 3;
					x = 0;
					while (x < rMax)
					{
						if (imageBytes[pos] != 0)
						{
							if (x > xMax)
								xMax = x;
							if (x < xMin)
								xMin = x;
						}

						x += 4;
						pos += 4;
					}

					row += rMin;
				}
			}
			else
			{
				for (int i = 0; i < empty.Height; i++)
				{
					int position = row;
					x = 0;
					while (x < rMax)
					{
						byte b = imageBytes[position];
						byte g = imageBytes[position + 1];
						byte r = imageBytes[position + 2];
						byte a = imageBytes[position + 3];

						if (r != rectColor.R || g != rectColor.G || b != rectColor.B || a != rectColor.A)
						{
							if (x > xMax)
								xMax = x;
							if (x < xMin)
								xMin = x;
						}

						x += 4;
						position += 4;
					}

					row += rMin;
				}
			}

			// Byte offsets become pixel columns, then the range is widened by one pixel on each
			// side.
			xMin = xMin / 4;
			xMax = xMax / 4;
			xMin--;
			xMax++;

			if ((xMax > 0 && xMax < empty.Width) || (xMin > 0 && xMin < empty.Width))
			{
				var canvasTmp = new Bitmap(xMax - xMin, empty.Height, empty.PixelFormat);
				Graphics gfx = Graphics.FromImage(canvasTmp);
				// Drawing at -xMin shifts the kept columns to the left edge of the smaller canvas.
				gfx.DrawImage(empty, -xMin, 0);
				gfx.Dispose();
				empty.Dispose();
				empty = canvasTmp;
			}
		}

		private void TrimBitmapRight(ref Bitmap empty, Color rectColor)
		{
			int xMax, rMax, rMin, x;
			byte[] imageBytes = LockBitmapPixels(empty, out rMax, out rMin);

			int row = 0;
			xMax = 0;

			if (rectColor.A == 0)
			{
				for (int i = 0; i < empty.Height; i++)
				{
					// With a transparent fill, only the alpha byte (offset 3) is tested. Any pixel
					// that is not fully transparent counts as drawn text.
					int position = row + 3;
					x = 0;
					while (x < rMax)
					{
						if (imageBytes[position] != 0 && x > xMax)
							xMax = x;

						x += 4;
						position += 4;
					}

					row += rMin;
				}
			}
			else
			{
				for (int i = 0; i < empty.Height; i++)
				{
					int position = row;
					x = 0;
					while (x < rMax)
					{
						byte b = imageBytes[position];
						byte g = imageBytes[position + 1];
						byte r = imageBytes[position + 2];
						byte a = imageBytes[position + 3];

						// With a visible fill, a pixel counts as text only when it differs from
						// the fill color in any channel.
						if (r != rectColor.R || g != rectColor.G || b != rectColor.B || a != rectColor.A)
						{
							if (x > xMax)
								xMax = x;
						}

						x += 4;
						position += 4;
					}

					row += rMin;
				}
			}

			// xMax is a byte offset inside the row, so dividing by 4 turns it into a pixel column.
			xMax = xMax / 4;
			// A margin of one sixth of the height is kept after the last text column. For example,
			// a 30 px tall bitmap keeps 5 extra pixels.
			xMax += empty.Height / 6;

			// The bitmap is only replaced when the new width is positive and narrower than the
			// current one. Otherwise the original is returned unchanged.
			if (xMax > 0 && xMax < empty.Width)
			{
				var canvasTmp = new Bitmap(xMax, empty.Height, empty.PixelFormat);
				Graphics gfx = Graphics.FromImage(canvasTmp);
				// Drawing at (0,0) into the narrower canvas keeps the left part and drops the
				// columns on the right. The old bitmap is disposed and the ref argument now points
				// to the new one.
				gfx.DrawImage(empty, 0, 0);
				gfx.Dispose();
				empty.Dispose();
				empty = canvasTmp;
			}
		}

		private static byte[] LockBitmapPixels(Bitmap img, out int rMax, out int rMin)
		{
			var rect = new System.Drawing.Rectangle(0, 0, img.Width, img.Height);
			// The bits are always locked as 32bppArgb, whatever the bitmap's own format. In memory
			// each pixel is then four bytes in B, G, R, A order, which the trim loops depend on.
			BitmapData data = img.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int size = data.Stride * data.Height;
			byte[] dataBits = new byte[size];
			IntPtr scan0 = data.Scan0;
			// rMax is the number of bytes of real pixel data in a row. rMin is the full row pitch
			// (stride), which can include padding. For example, width 10 gives rMax = 40, and the
			// loops step rMin bytes to reach the next row.
			rMax = Math.Min(data.Stride, img.Width * 4);
			// The pixels are copied into a managed array so the bitmap can be unlocked before the
			// caller scans them.
			Marshal.Copy(scan0, dataBits, 0, size);
			rMin = data.Stride;
			img.UnlockBits(data);
			return dataBits;
		}

        internal void DrawBitmapTexture(int x, int y, Bitmap textBitmap, ContentAlignment align, bool textureOption, bool flipY)
        {
            // Unlike the text path, this uses linear filtering, and the caller chooses the flip.
            TextureBase sb = renderContext.CreateTexture2D(textBitmap, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, textureOption, true, true);
            DrawTextureQuad(renderContext, sb, x, y, align, flipY, true, out _);

            sb.Dispose();
        }

        /// <summary>
        /// Draw a texture on screen.
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="x">The x-coordinate of the corner of text.</param>
        /// <param name="y">The y-coordinate of the corner of text.</param>
        /// <param name="align">Texture alignment.</param>
        /// <param name="flipY"></param>
        protected void DrawTexture(TextureBase texture, int x, int y, ContentAlignment align, bool flipY = false)
        {
            DrawTextureQuad(renderContext, texture, x, y, align, flipY, true, out _);
        }

        internal static void DrawTextureQuad(RenderContextBase context, TextureBase texture, int x, int y, ContentAlignment align, bool flipY, bool setBlendState, out Rectangle rect)
		{
			// The texture can be allocated larger than the source bitmap. In that case the
			// on-screen quad uses the bitmap's size, not the padded texture size.
			Size rectSize = new Size(Math.Min(texture.BitmapSize.Width, texture.Size.Width), Math.Min(texture.BitmapSize.Height, texture.Size.Height));

			ComputeAlignedOrigin(context, x, y, rectSize.Width, rectSize.Height, align, out float textX, out float textY);

			context.SetShader(shaderType.RdrFontAntialiased, null, false);

			if (setBlendState)
			{
				context.SetState(blendStateType.Font2d);
			}
			
			float lowY = 0, highY, pctl, pctr;
			
			// These are the fractions of the texture the bitmap actually fills, used as the
			// maximum texture coordinates. For example, a 100x20 bitmap in a 128x32 texture gives
			// 0.78125 and 0.625.
			pctl = texture.BitmapSize.Width / (float)texture.Size.Width;
			pctr = texture.BitmapSize.Height / (float)texture.Size.Height;

			lowY = 0.0f;
			highY = pctr;

			// flipY swaps the V range so the image is sampled upside down.
			if (flipY)
			{
				lowY = pctr;
				highY = 0.0f;
			}

			context.DrawQuadWithTextures(texture, new float[] { 0.0f, lowY, pctl, lowY, pctl, highY, 0.0f, highY }, 0xff, new RectangleF(textX, textY, rectSize.Width, rectSize.Height), 0.0f, false);
			
			// The returned rectangle truncates the float origin to whole pixels.
			rect = new Rectangle((int)textX, (int)textY, rectSize.Width, rectSize.Height);
		}

		private static void ComputeAlignedOrigin(RenderContextBase contextBase, float x, float y, int width, int height, ContentAlignment align, out float xOut, out float yOut)
		{
			xOut = 0;
			yOut = 0;

			// Screen y grows upward here: bottom alignment keeps y, and top alignment subtracts
			// the full height. Halves use integer division, so an odd size rounds down, for
			// example 15 / 2 = 7.
			switch (align)
			{
				case ContentAlignment.BottomLeft:
					xOut = x;
					yOut = y;
					break;
				case ContentAlignment.BottomCenter:
					xOut = x - (width / 2);
					yOut = y;
					break;
				case ContentAlignment.BottomRight:
					xOut = x - width;
					yOut = y;
					break;
				case ContentAlignment.MiddleLeft:
					xOut = x;
					yOut = y - (height / 2);
					break;
				case ContentAlignment.MiddleCenter:
					xOut = x - (width / 2);
					yOut = y - (height / 2);
					break;
				case ContentAlignment.MiddleRight:
					xOut = x - width;
					yOut = y - (height / 2);
					break;
				case ContentAlignment.TopLeft:
					xOut = x;
					yOut = y - height;
					break;
				case ContentAlignment.TopCenter:
					xOut = x - (width / 2);
					yOut = y - height;
					break;
				case ContentAlignment.TopRight:
					xOut = x - width;
					yOut = y - height;
					break;
			}

			// The raster position is set only on OpenGL contexts. Any alignment not listed leaves
			// the origin at (0,0).
			if (!contextBase.IsDirect3D)
			{
				OpenGL.gl.RasterPos2f(xOut, yOut);
			}
		}

		/// <summary>
		/// Draws an outlined string.
		/// </summary>
		/// <param name="x">The x-coordinate of the corner of text.</param>
		/// <param name="y">The y-coordinate of the corner of text.</param>
		/// <param name="text">The string to be drawn.</param>
		/// <param name="textFont">The font used to draw the string.</param>
		/// <param name="textColor">The string drawing color.</param>
		/// <param name="outlineColor">The string outline color.</param>
		/// <param name="outlineThickness">The outline thickness. If 0 it will only the internal spaces around letters will be filled.</param>
		/// <param name="textAlign">Text drawing alignment.</param>
		protected internal void DrawTextOutlined(int x, int y, string text, Font textFont, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment textAlign)
		{
			RenderOutlinedTextToRect(x, y, text, textFont, textColor, outlineColor, outlineThickness, textAlign, out _);
		}

        /// <summary>
        /// Gets a GDI+ bitmap of the text with an outline. It measures on a screen device
        /// context, so it is not thread safe.
        /// </summary>
        protected internal static Bitmap GetTextOutlinedImage(string text, Font font, Color color, Color outlineColor, RotateFlipType rotateFlip, float thickness)
        {
            Bitmap bmp;
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                SizeF size = gr.MeasureString(text, font);
                if (size.IsEmpty)
                    size = new SizeF(1, 1);

                // The bitmap is grown by the thickness, since the outline passes are drawn offset
                // by up to twice the thickness.
                bmp = new Bitmap((int)Math.Ceiling(size.Width + thickness), (int)Math.Ceiling(size.Height + thickness));
                using (System.Drawing.Graphics gr2 = System.Drawing.Graphics.FromImage(bmp))
                {
                    gr2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    gr2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    gr2.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                    TextOutliner(text, font, color, outlineColor, thickness, gr2, 0, 0);
                }
            }

            bmp.RotateFlip(rotateFlip);

            return bmp;
        }

        /// <summary>
        /// Draws the text in the outline color at the nine offsets of a 3x3 grid, then in its own
        /// color at the centre one.
        /// </summary>
        internal static void TextOutliner(string text, Font font, Color color, Color outlineColor, float thickness, System.Drawing.Graphics graphics, float x, float y)
        {
            using (SolidBrush borderBrush = new SolidBrush(outlineColor))
            using (SolidBrush foreBrush = new SolidBrush(color))
            {
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        graphics.DrawString(text, font, borderBrush, x + j * thickness, y + k * thickness);

                graphics.DrawString(text, font, foreBrush, x + thickness, y + thickness);
            }
        }

        internal void RenderOutlinedTextToRect(int x, int y, string text, Font font, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment align, out Rectangle r)
        {
            // The outlined text image uses the same vertical flip as plain text.
            Bitmap image = GetTextOutlinedImage(text, font, textColor, outlineColor, RotateFlipType.Rotate180FlipX, outlineThickness);

            RenderTextureToRect(image, x, y, align, out r);

            image.Dispose();
        }
		
		/// <summary>
		/// Draws an image.
		/// </summary>
		/// <param name="x">The x-coordinate of the corner of image.</param>
		/// <param name="y">The y-coordinate of the corner of image.</param>
		/// <param name="image">Image to be drawn.</param>
		protected internal void DrawImage(int x, int y, Bitmap image)
		{
			// The blend state is pushed first so that setting Font2d does not leak out.
			// DrawTexture then sets it again.
			renderContext.PushBlendState();
			renderContext.SetState(blendStateType.Font2d);

			TextureBase sb = renderContext.CreateTexture2D(image, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, true, true, true);
			// flipY is true because the bitmap is not pre-flipped the way text bitmaps are.
			DrawTexture(sb, x, y, ContentAlignment.BottomLeft, true);
			
			renderContext.PopBlendState();
			sb.Dispose();
		}
		#endregion methods used by 3D and 2D file converters
		
		#region helper methods used by Winform and WPF text drawing
		
		// Gets an image containing the text.
		internal static Bitmap CreateTextBitmap(string text, Font font, Color color, Color fillColor, IntPtr rendererWindow, RotateFlipType rft, bool antialias = true, bool outlined = false, Color outlineColor = default(Color), int limitStep = 0)
		{
			using (var gfx = Graphics.FromHwnd(rendererWindow))
			{
				SizeF textSize = gfx.MeasureString(text, font);
				// MeasureString returns an empty size for an empty string. A Bitmap cannot be 0x0,
				// so a 1x1 image is used instead.
				if (textSize.IsEmpty) {
					textSize = new SizeF(1, 1);
				}

				// The measured float size is rounded up, so the bitmap is never smaller than the
				// text. For example, 40.2 x 13.1 becomes 41 x 14.
				var result = new Bitmap((int)Math.Ceiling(textSize.Width), (int)Math.Ceiling(textSize.Height), PixelFormat.Format32bppArgb);
				using (var inGfx = Graphics.FromImage(result))
				using (var brush = new SolidBrush(color))
				{
					// A semi-transparent fill is written straight into the pixel memory as one
					// ARGB int per pixel. This makes every pixel hold exactly the fill value. The
					// path is skipped when limit-step points are drawn.
					if (fillColor.A > 0 && fillColor.A < 255 && limitStep == 0)
					{
						var rect = new Rectangle(0, 0, result.Width, result.Height);
						BitmapData bitmapData = result.LockBits(rect, ImageLockMode.ReadWrite, result.PixelFormat);
						IntPtr ptr = bitmapData.Scan0;

						// This is a count of pixels, not bytes, because each int holds one whole
						// 32bpp pixel. It assumes there is no row padding, which holds for 32bpp
						// since each row is already a multiple of 4 bytes.
						int numByte = result.Width * result.Height;
						int[] rgbValues = new int[numByte];

						Marshal.Copy(ptr, rgbValues, 0, numByte);

						int rgbArgb = fillColor.ToArgb();

						for (int i = 0; i < rgbValues.Length; i++)
						{
							rgbValues[i] = rgbArgb;
						}
						
						Marshal.Copy(rgbValues, 0, ptr, numByte);
						result.UnlockBits(bitmapData);
					}
					else if (limitStep > 0) {
						inGfx.Clear(fillColor);
						// DrawLimitStepPoints only runs when there is more than one column.
						if (result.Width > 1) {
							DrawLimitStepPoints(result, fillColor, limitStep);
						}
					}
					else {
						inGfx.Clear(fillColor);
					}

					if (antialias)
					{
						inGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						inGfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
						inGfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
					}
					else
					{
						inGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
						inGfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
						inGfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
					}

					if (outlined)
					{
						TextOutliner(text, font, color, outlineColor, 1, inGfx, 0, 0);
					}
					else
					{
						inGfx.DrawString(text, font, brush, 0, 0);
					}
				}
				
				// The flip is applied last, so it covers both the fill and the text. The default
				// Rotate180FlipX is the same as a vertical flip, which matches the overlay's
				// upward y axis.
				result.RotateFlip(rft);
				return result;
			}
		}

		// Marks every limitStep-th column of the middle row of the image in the colour opposite to
		// the fill, so the steps of the limit show under the text.
		private static void DrawLimitStepPoints(Bitmap image, Color fillColor, int limitStep)
		{
			Color pointColor = Color.FromArgb(255, 255 - fillColor.R, 255 - fillColor.G, 255 - fillColor.B);
			int y = image.Height / 2;

			for (int x = 0; x < image.Width; x += limitStep)
				image.SetPixel(x, y, pointColor);
		}

		#endregion helper methods used by Winform and WPF text drawing
	}
}
