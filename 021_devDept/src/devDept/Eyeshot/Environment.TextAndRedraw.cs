/*
 * Renders the control's text, images and 3D scene frames. Text becomes GDI+ bitmaps that are
 * flipped and uploaded as textures, and glyphs are registered per font family in FontData entries
 * kept in fontCache. Redraw entry points set up a DrawSceneParams and pass it through RenderScene,
 * the viewport drawing, FinishDraw and the overlay layer. The isFpsVisible and frameCount fields
 * carry state between Invalidate, InvalidateViewport and RedrawViewport: a full invalidate makes
 * the next single-viewport invalidate re-render the other viewports and read the back buffer.
 * Planar reflections mirror the viewport camera, draw, then mirror it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Shifts the anchor point so the text box of width by height sits on the requested side of
		/// (x, y), with y growing upward, so Top alignments subtract the full height. Halving uses
		/// integer division, so a width of 41 shifts by 20. Example: (100, 50), 40x20, MiddleCenter
		/// gives (80, 40). An alignment value outside the nine cases leaves both outputs at 0.
		/// </summary>
		private static void AlignTextPosition(RenderContextBase rc, float x, float y, int width, int height, ContentAlignment textAlign, out float alignedX, out float alignedY)
		{
			alignedX = 0f;
			alignedY = 0f;

			switch (textAlign)
			{
				case ContentAlignment.BottomLeft:
					alignedX = x;
					alignedY = y;
					break;
				case ContentAlignment.BottomCenter:
					alignedX = x - width / 2;
					alignedY = y;
					break;
				case ContentAlignment.BottomRight:
					alignedX = x - width;
					alignedY = y;
					break;
				case ContentAlignment.MiddleLeft:
					alignedX = x;
					alignedY = y - height / 2;
					break;
				case ContentAlignment.MiddleCenter:
					alignedX = x - width / 2;
					alignedY = y - height / 2;
					break;
				case ContentAlignment.MiddleRight:
					alignedX = x - width;
					alignedY = y - height / 2;
					break;
				case ContentAlignment.TopLeft:
					alignedX = x;
					alignedY = y - height;
					break;
				case ContentAlignment.TopCenter:
					alignedX = x - width / 2;
					alignedY = y - height;
					break;
				case ContentAlignment.TopRight:
					alignedX = x - width;
					alignedY = y - height;
					break;
			}

			// Only the OpenGL path moves the raster position; under Direct3D the caller uses only
			// the out values.
			if (!rc.IsDirect3D)
				OpenGL.GlFunctions.RasterPos2f(alignedX, alignedY);
		}
		/// <summary>
		/// Same as RenderOutlinedText, but the changed screen rectangle is thrown away.
		/// </summary>
		protected internal void DrawTextOutlined(int x, int y, string text, Font textFont, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment textAlign)
		{
			System.Drawing.Rectangle updateRect;
			RenderOutlinedText(x, y, text, textFont, textColor, outlineColor, outlineThickness, textAlign, out updateRect);
		}
		internal void RenderOutlinedText(int x, int y, string text, Font textFont, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment textAlign, out System.Drawing.Rectangle updateRect)
		{
			// Rotate180FlipX is the same as a vertical flip, so the bitmap's first row becomes its
			// last before the upload.
			Bitmap myImg = Environment.GetTextOutlinedImage(text, textFont, textColor, outlineColor, RotateFlipType.Rotate180FlipX, outlineThickness);
			RenderTextureAt(myImg, x, y, textAlign, out updateRect);
			// The bitmap is no longer needed once RenderTextureAt has used it, so it is disposed
			// here.
			myImg.Dispose();
		}
		protected internal void DrawImage(int x, int y, Bitmap image)
		{
			// Alpha blending is pushed and then popped, so the blend state the caller had is back
			// in place after the draw.
			renderContext.PushBlendState();
			renderContext.SetState(blendStateType.AlphaBlend);
			// The texture is created for this single draw with linear filtering, and it is
			// disposed as soon as DrawTexture returns.
			TextureBase myTexture = renderContext.CreateTexture2D(image, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, true, true, true);
			DrawTexture(myTexture, x, y, ContentAlignment.BottomLeft, true);
			renderContext.PopBlendState();
			myTexture.Dispose();
		}
		/// <summary>
		/// Measures the text on the window's device context and makes a 32-bit ARGB bitmap of the
		/// rounded-up size. It fills the bitmap with outlineColor as the background, draws the
		/// text, then applies rotateFlip. When drawOutline is set, the outline is drawn with
		/// drawingContextBackground at thickness 1 and outlineColor is used only for the fill.
		/// </summary>
		internal static System.Drawing.Bitmap CreateTextBitmap(string text, Font textFont, Color textColor, Color outlineColor, IntPtr drawingContext, RotateFlipType rotateFlip, bool antiAliased, bool drawOutline, Color drawingContextBackground)
		{
			Bitmap textImage;
			using (System.Drawing.Graphics drawingGraphics = System.Drawing.Graphics.FromHwnd(drawingContext))
			{
				SizeF textSize = drawingGraphics.MeasureString(text, textFont);
				// An empty string measures as 0x0, and a Bitmap cannot have a zero size, so the
				// minimum is 1x1.
				if (textSize.IsEmpty)
					textSize = new SizeF(1, 1);
				textImage = new Bitmap((int)Math.Ceiling(textSize.Width), (int)Math.Ceiling(textSize.Height), PixelFormat.Format32bppArgb);
				using (System.Drawing.Graphics textGraphics = System.Drawing.Graphics.FromImage(textImage))
				using (SolidBrush textBrush = new SolidBrush(textColor))
				{
					// A partly transparent fill is written straight into the pixels as raw ARGB
					// ints. Graphics.Clear is used only when the fill is fully opaque or fully
					// transparent.
					if (outlineColor.A > 0 && outlineColor.A < 255)
					{
						var textLock = textImage.LockBits(new System.Drawing.Rectangle(0, 0, textImage.Width, textImage.Height), ImageLockMode.ReadWrite, textImage.PixelFormat);
						IntPtr textPtr = textLock.Scan0;
						// At 32 bits per pixel each row holds exactly Width ints, so Width*Height
						// ints cover the locked buffer.
						int textLength = textImage.Width * textImage.Height;
						int[] textArray = new int[textLength];

						Marshal.Copy(textPtr, textArray, 0, textLength);
						int OutlineColorArgb = outlineColor.ToArgb();
						for (int i = 0; i < textArray.Length; i++)
							textArray[i] = OutlineColorArgb;

						Marshal.Copy(textArray, 0, textPtr, textLength);
						textImage.UnlockBits(textLock);
					}
					else
					{
						textGraphics.Clear(outlineColor);
					}

					if (antiAliased)
					{
						textGraphics.SmoothingMode = SmoothingMode.HighQuality;
						textGraphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
						textGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
					}
					else
					{
						textGraphics.SmoothingMode = SmoothingMode.HighSpeed;
						textGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
						textGraphics.TextRenderingHint = TextRenderingHint.SystemDefault;
					}

					// Antialiasing and interpolation settings must be set before this point to
					// affect the drawing.
					if (drawOutline)
						Environment.DrawOutlinedString(text, textFont, textColor, drawingContextBackground, 1f, textGraphics, 0f, 0f);
					else
						textGraphics.DrawString(text, textFont, textBrush, 0, 0);
				}
			}

			// The flip is applied after the Graphics objects are disposed, so the bitmap is no
			// longer in use when it is flipped.
			textImage.RotateFlip(rotateFlip);

			return textImage;
		}

		/// <summary>Gets a text outlined image.</summary>
		/// <param name="text">Input parameter text.</param>
		/// <param name="font">Input parameter font.</param>
		/// <param name="color">Input parameter color.</param>
		/// <param name="outlineColor">Input parameter outlineColor.</param>
		/// <param name="rotateFlip">Input parameter rotateFlip.</param>
		/// <param name="thickness">Input parameter thickness.</param>
		/// <returns>The outlined text image.</returns>
		protected internal static Bitmap GetTextOutlinedImage(string text, Font font, Color color, Color outlineColor, RotateFlipType rotateFlip, float thickness)
		{
			Bitmap bmp = null;
			using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				SizeF sizef = graphics.MeasureString(text, font);
				if (sizef.IsEmpty) sizef = new SizeF(1, 1);
				// The measured size grows by one thickness to leave room for the outline copies
				// drawn at offsets from the origin.
				bmp = new Bitmap((int)Math.Ceiling(sizef.Width + thickness), (int)Math.Ceiling(sizef.Height + thickness));

				using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(bmp))
				{
					graph.SmoothingMode = SmoothingMode.HighQuality;
					graph.InterpolationMode = InterpolationMode.HighQualityBilinear;
					graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
					Environment.DrawOutlinedString(text, font, color, outlineColor, thickness, graph, 0f, 0f);
				}
			}
			bmp.RotateFlip(rotateFlip);
			return bmp;
		}
		
		/// <summary>
		/// Draws the text nine times in outlineColor on a 3x3 grid with steps of 0, thickness and
		/// 2*thickness, then once in color at (thickness, thickness). For thickness 2, the outline
		/// copies start at x and y in {0, 2, 4} and the fill sits at (2, 2), centred in the grid.
		/// </summary>
		internal static void DrawOutlinedString(string text, Font font, Color color, Color outlineColor, float thickness, System.Drawing.Graphics g, float baseX, float baseY)
		{
			using (SolidBrush outlineBrush = new SolidBrush(outlineColor),
				textBrush = new SolidBrush(color))
			{
				for (int x = 0; x < 3; x++)
					for (int y = 0; y < 3; y++)
						g.DrawString(text, font, outlineBrush, baseX + x * thickness, baseY + y * thickness);

				g.DrawString(text, font, textBrush, baseX + thickness, baseY + thickness);
			}
		}

		internal static void RegisterCharacter(char text, RenderContextBase rc, string textFontFamilyName, FontStyle textFontFontStyle, FontData fontData)
		{
			fontData.Register(text.ToString(), rc, textFontFamilyName, textFontFontStyle);
		}

		internal static void RegisterStyledCharacter(char text, RenderContextBase rc, string textFontFamilyName, FontData fontData, TextStyle style)
		{
			fontData.Register(text.ToString(), rc, textFontFamilyName, style);
		}

		internal void ApplyFontScale(Font textFont, double fontWeight)
		{

		}
		/// <summary>
		/// Makes sure glyphs exist for text in the FontData of the style's font family. The
		/// FontData is created on first use, and the method returns whether the text is vector
		/// text. Empty or null text registers nothing and returns false.
		/// </summary>
		internal static bool RegisterText(string text, RenderContextBase renderContext, string textFontFamilyName, Dictionary<string, FontData> fonts, TextStyleKeyedCollection styles)
		{
			if (string.IsNullOrEmpty(text))
				return false;

			bool IsVector = devDept.Eyeshot.Entities.Text.IsVectorText(text);
			// The parameter is used as the key into styles, not as a family name; a missing key
			// fails here.
			TextStyle style = styles[textFontFamilyName];
			bool shouldBeRendered = style.NeedsRendering();
			// A style with no family name is changed in place to the system default font, so later
			// calls see the filled-in name.
			if (string.IsNullOrEmpty(style.FontFamilyName))
				style.FontFamilyName = SystemFonts.DefaultFont.FontFamily.Name;

			string fontName = style.FontFamilyName;
			// Each family name gets one FontData, created lazily and shared by every style that
			// uses that family.
			if (!fonts.ContainsKey(fontName))
				fonts.Add(fontName, new FontData());

			var fontData = fonts[fontName];
			// Vector text is registered as a whole string. Other text is registered one character
			// at a time, with the full TextStyle when the style needs rendering, or with just its
			// FontStyle otherwise.
			if (IsVector)
				fontData.Register(text, renderContext, fontName, style.Style);
			else if (shouldBeRendered)
				for (int i = 0; i < text.Length; i++)
					RegisterStyledCharacter(text[i], renderContext, fontName, fontData, style);
			else
				for (int i = 0; i < text.Length; i++)
					RegisterCharacter(text[i], renderContext, fontName, style.Style, fontData);

			return IsVector;
		}
		/// <summary>
		/// Every FontData is disposed before the dictionary is cleared, so no glyph resources stay
		/// alive once their entry is gone.
		/// </summary>
		private void ClearFontData()
		{
			foreach (var fontsVal in fontCache.Values)
			{
				fontsVal.Dispose();
			}

			fontCache.Clear();
		}
		protected internal void ClearCharDefs()
		{
			// Nothing happens until the render context is ready, because registering glyphs needs
			// a live context.
			if (this.IsRenderContextReady())
			{
				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965888954), new object[0]);
				ClearFontData();
				// After the cache is cleared, it gets back a single entry for the family of the
				// style found under this key.
				TextStyle style = TextStyles[StringResolver.Lookup(966180519)];
				fontCache.Add(style.FontFamilyName, new FontData());

				Logger.Instance.Info(InstanceId, string.Format(StringResolver.Lookup(965888922), style.FontFamilyName, style.Style, renderContext.IsValid(), renderContext.HasDeviceContext(), renderContext.DeviceContext()), new object[0]);
				// Registers one character so that the new entry holds a glyph as soon as the reset
				// is done.
				RegisterCharacter('Q', renderContext, style.FontFamilyName, style.Style, fontCache[style.FontFamilyName]);

				Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965888819), new object[0]);
			}
		}

		/// <summary>Gets the AllocatedCharDefs.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int AllocatedCharDefs
		{
			// This is the number of font-family entries in fontCache, not the number of registered
			// characters.
			get => fontCache.Count;
		}

		/// <summary>
		/// Marks the whole control dirty and then redraws every viewport at once.
		/// </summary>
		internal void RefreshView2()
		{
			Invalidate();
			RedrawScene();
		}

		public void Invalidate()
		{
			// A full invalidate sets isFpsVisible and resets frameCount to -1, which means all
			// viewports. InvalidateViewport checks this flag on its next call.
			isFpsVisible = true;
			frameCount = -1;
			base.Invalidate();
		}
		internal void InvalidateActiveViewport()
		{
			InvalidateViewport(GetActiveViewportIndex());
		}
		internal void InvalidateViewport(int activeVpIndex)
		{
			// If the previous invalidate covered everything, the non-active viewports are rendered
			// and read back first, so only the active one needs to be drawn later.
			if (isFpsVisible)
				RefreshOtherViewports(activeVpIndex);

			// Records which viewport is dirty and clears the full-invalidate flag until the next
			// Invalidate.
			frameCount = activeVpIndex;
			isFpsVisible = false;

			base.Invalidate();
		}

		/// <summary>
		/// Renders each viewport except the active one, with its Z range recomputed, and then
		/// copies the result into the back-buffer surface. Nothing happens when there are no
		/// viewports or no render context.
		/// </summary>
		private void RefreshOtherViewports(int activeVpIndex)
		{
			if (Viewports.Count == 0 || renderContext == null) return;

			renderContext.MakeCurrent();

			if (!IsErrorInPaint())
			{
				for (int i = 0; i < Viewports2.Count; i++)
				{
					if (i != activeVpIndex)
					{
						Viewports2[i].Camera.InvalidateZRange(true);
						RenderScene(Viewports2[i], 1f, GetScaleFactor(), System.Drawing.RectangleF.Empty, false, false, false, true, false, null);
					}
				}
			}

			// The read-back runs even when a paint error skipped the rendering.
			ReadBackBuffer(true);
			isFpsVisible = false;
		}

		/// <summary>
		/// Clears to white before RenderFrame2(-1), so areas outside any viewport start from a
		/// known colour.
		/// </summary>
		internal void RedrawScene()
		{
			if (Viewports.Count == 0 || renderContext == null) return;

			renderContext.MakeCurrent();
			renderContext.BeginDraw();
			renderContext.ClearColor(Color.White);
			RenderFrame2(-1);
			isFpsVisible = false;
		}

		internal void RedrawViewport(int activeVpIndex)
		{
			renderContext.BeginDraw();

			// When only one viewport is redrawn among several, the stored back buffer is painted
			// first so the other viewports stay visible.
			if (activeVpIndex != -1 && Viewports2.Count > 1)
			{
				PaintBackBuffer2();
			}

			isFpsVisible = false;
			RenderFrame2(activeVpIndex);
			frameCount = -1;
		}

		internal static bool IsValidSize(System.Drawing.Size size)
		{
			// Anything narrower or shorter than 2 pixels is rejected; for example, 1x100 returns
			// false.
			if (size.Width < 2 || size.Height < 2)
				return false;

			return true;
		}

		/// <summary>
		/// An index of -1 redraws all viewports. Any other index redraws only that viewport, and a
		/// null entry there cancels the frame.
		/// </summary>
		private void RenderFrame2(int activeVpIndex)
		{
			if (!Environment.IsValidSize(Size))
				return;

			if (activeVpIndex == -1)
			{
				for (int i = 0; i < Viewports2.Count; i++)
					Viewports2[i].Camera.InvalidateZRange(true);
			}
			else
			{
				var tmp = Viewports2[activeVpIndex];
				if (tmp == null)
					return;
				tmp.Camera.InvalidateZRange(true);
			}

			if (!IsErrorInPaint())
				RenderScene(activeVpIndex == -1 ? null : Viewports2[activeVpIndex], 1f, GetScaleFactor(), System.Drawing.RectangleF.Empty, false, false, false, true, false, null);

			// The rendered frame is copied into the back-buffer surface, which RedrawViewport
			// later repaints through PaintBackBuffer2.
			ReadBackBuffer(true);

			// When the context asks for depth, the active viewport is drawn again in depth-only
			// mode. useProjectionMatrixForSelected is turned off for this pass and restored
			// afterwards.
			if (renderContext.NeedsToCaptureDepth())
			{
				renderContext.BeginDrawForDepth();
				Viewport currentViewport = GetActiveViewport();
				currentViewport.Camera.useProjectionMatrixForSelected = false;
				RenderScene(currentViewport, 1f, GetScaleFactor(), System.Drawing.RectangleF.Empty, false, false, false, true, true, null);
				currentViewport.Camera.useProjectionMatrixForSelected = true;
				renderContext.EndDrawForDepth();
			}
		}

		private void ReadBackBuffer(bool readFront)
		{
			// Skipped when either the control or the active viewport has a zero or negative size,
			// so ReadSurface never gets an empty area.
			if (GetWidth() <= 0 || GetHeight() <= 0)
				return;

			System.Drawing.Size sz = GetActiveViewport().Size;
			if (sz.Width <= 0 || sz.Height <= 0)
				return;

			renderContext.ReadSurface(Size, readFront, ControlData.IsAntiAliasingEnabled());
		}

		internal void RenderSelectedEntities(Viewport vpab, IList<Entity> selected)
		{
			if (renderContext == null)
				return;
			renderContext.MakeCurrent();
			// NoBlend is locked so that nothing inside RenderScene can change the blend state. On
			// exit the state is set to Default, not to whatever it was before.
			renderContext.SetState(blendStateType.NoBlend);
			renderContext.LockBlendState(true);
			// zBufferOnly is true and the given list replaces the scene entities, so only the
			// selection is drawn.
			RenderScene(vpab, 1, GetScaleFactor(), System.Drawing.RectangleF.Empty, false, false, false, false, true, selected);
			renderContext.LockBlendState(false);
			renderContext.SetState(blendStateType.Default);
		}

		internal void PaintBackBuffer2()
		{
			if (GetWidth() <= 0 || GetHeight() <= 0 || IsErrorInPaint())
				return;

			renderContext.SetState(blendStateType.Default);
			renderContext.PaintBackBuffer(Size, GetCamera(), ControlData.IsAntiAliasingEnabled());
		}

		/// <param name="viewport">Input parameter viewport.</param>
		/// <param name="drawScale">Input parameter drawScale.</param>
		/// <param name="lineWeightFactor">Input parameter lineWeightFactor.</param>
		/// <param name="zoomRect">Input parameter zoomRect.</param>
		/// <param name="drawOverlay">Whether to drawOverlay.</param>
		/// <param name="swapBuffer">Input parameter swapBuffer.</param>
		/// <param name="designTime">Input parameter designTime.</param>
		protected void DrawScene(Viewport viewport, float drawScale, float lineWeightFactor, System.Drawing.RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool designTime)
		{
			// The boolean parameters map onto DrawSceneParams under other names: swapBuffer
			// becomes DrawTransparent, designTime becomes DrawShadowPass, and reRenderBuffer
			// becomes DrawReflections. Later steps branch on those field names.
			RenderScene(viewport, drawScale, lineWeightFactor, zoomRect, drawOverlay, swapBuffer, designTime, false, false, null);
		}
		internal void RenderScene(Viewport viewport, float drawScale, float lineWeightFactor, System.Drawing.RectangleF zoomRect, bool drawOverlay, bool swapBuffer, 
			bool designTime, bool reRenderBuffer, bool zBufferOnly, IList<Entity> selected)
		{
			IList<Entity> entities = selected;
			BlockKeyedCollection blocks = GetAllBlocks();

			// The && binds tighter than ||, so simplify is true while moving, while hover is
			// enabled, or while an overlay renderer exists and is active.
			bool simplify = Moving 
				|| isHoverEnabled 
				|| overlayRenderer != null && overlayRenderer.IsActive();

			// A non-null selected list is drawn as given. Otherwise the list is empty during
			// initialization, or it is the current entities, replaced by EntityCache when drawing
			// is simplified and a cache exists.
			if (selected == null)
			{
				if (isInitializing)
					entities = new List<Entity>();
				else
				{
					entities = GetCurrentEntities();
					if (simplify && EntityCache != null)
						entities = EntityCache;
				}
			}

			DrawSceneParams myParams = new DrawSceneParams
			{
				Viewport = viewport,
				DrawScale = drawScale,
				LineWeightFactor = lineWeightFactor,
				DrawOverlay = drawOverlay,
				DrawShadowPass = designTime,
				DrawTransparent = swapBuffer,
				ZoomRect = zoomRect,
				DrawReflections = reRenderBuffer,
				ZBufferOnly = zBufferOnly,
				Entities = entities
			};

			myParams.SetBlocks(blocks);
			myParams.RenderContext = renderContext;
			myParams.Simplify = simplify;

			// The small-size culling data is always taken from the active viewport and
			// GetCamera(), even when viewport names another one, and only for full-quality frames.
			if (GetActiveViewport().StillFramesSmallSize > 0 && !simplify)
			{
				// pre computes data necessary for IsSmall method
				int[] viewFrame = GetActiveViewport().GetViewFrame();
				double[] mvpMatrix = GetCamera().GetModelViewProjectionMatrix(false);

				myParams.SmallParams = new IsSmallParams
				{
					ModelViewProj = mvpMatrix,
					ViewFrame = viewFrame,
					SmallSize = GetActiveViewport().StillFramesSmallSize,
					RenderContext = renderContext,
					Transformation = new Identity()
				};
			}

			RenderScene(myParams);
		}
		/// <summary>
		/// Takes object so it can receive any DrawSceneParams, and the cast throws for any other
		/// type. The paint-error check runs both before and after MakeCurrent, so a failure while
		/// making the context current also stops the frame.
		/// </summary>
		internal void RenderScene(Object obj)
		{
			if (IsErrorInPaint())
				return;

			DrawSceneParams myParams = (DrawSceneParams)obj;

			renderContext.MakeCurrent();
			if (IsErrorInPaint())
				return;

			myParams.RenderContext.BeginDraw();
			UpdateWaitCursor();

			//set up the lights
			renderContext.UpdateActiveLights(lightSettings);

			if (UseShaders && renderContext.ShadersSupported)
				myParams.RenderContext.CheckShadersAndLights(StandardShaders, RenderedSettings2.RealisticShadowQuality, GetActiveViewport().Background);

			// A null viewport means the whole control is being drawn, so the background is cleared
			// first.
			if (myParams.Viewport == null)
				DrawBackground();

			//set viewports
			if (Viewports2.Count > 0)
			{
				// Every viewport is drawn when none was given, or when a full invalidate is
				// pending and the frame is transparent.
				if (myParams.Viewport == null || isFpsVisible && myParams.DrawTransparent)
				{
					if (myParams.DrawShadowPass)
						DrawAllViewports(myParams);
					else
					{
						// Non-active viewports are drawn first and the active one last. After this
						// branch myParams.Viewport is left pointing at the active viewport.
						for (int i = 0; i < Viewports2.Count; i++)
						{
							// skipping active viewport (main)
							if (i != GetActiveViewportIndex())
							{
								myParams.Viewport = Viewports2[i];
								DrawViewport(myParams);
							}
						}

						myParams.Viewport = GetActiveViewport();
						DrawViewport(myParams);
					}
				}
				else
				{
					//restore back buffer on clear if more than 1 viewports
					if (Viewports2.Count > 1 && !myParams.DrawReflections && myParams.DrawTransparent)
						PaintBackBuffer2();

					DrawViewport(myParams);
				}
			}

			// Runs even when there are no viewports, so the overlay and EndDraw still happen.
			FinishDraw(myParams);
		}

		protected internal virtual void DrawBackground()
		{
			Color backColor = ParentBackColor();
			renderContext.ClearColor(backColor);
		}

		/// <summary>
		/// The overlay is drawn only when requested, and EndDraw receives DrawTransparent as its
		/// flag.
		/// </summary>
		private void FinishDraw(DrawSceneParams myParams)
		{
			if (IsErrorInPaint())
				return;

			if (myParams.DrawOverlay)
				DrawOverlayLayer(myParams);

			renderContext.EndDraw(myParams.DrawTransparent);
		}

		private void DrawOverlayLayer(DrawSceneParams myParams)
		{
			// Skipped for a control with a zero dimension, or in design mode when there are no
			// viewports.
			if (GetWidth() < 1 || GetHeight() < 1 || (IsDesignMode() && Viewports2.Count == 0))
				return;

			// IsUnusable stays true for the whole overlay pass and is cleared again at the end of
			// this method.
			IsUnusable = true;

			renderContext.SetState(depthStencilStateType.None);
			renderContext.SetState(rasterizerStateType.NoCull);
			renderContext.SetShader(shaderType.NoLights, null, false);

			// Temporary entities are drawn in 3D through the active viewport's camera before the
			// projection switches to 2D.
			if (TempEntities.Count > 0 && myParams.Viewport != null)
			{
				SetupCamera(GetActiveViewport(), false, myParams.ZoomRect, Environment.CameraEyePosType.Center, true);
				DrawTempEntities(myParams);
			}

			// Switches to a pixel-space orthographic projection over the whole control, so overlay
			// coordinates are in pixels.
			SetupOrthoProjection(myParams.ZoomRect, new int[] { 0, 0, Size.Width, Size.Height }, Size, myParams.Viewport);
			DrawOverlay(myParams);

			if ((ControlData.isFsaaAvailable) && AntiAliasing)
				renderContext.EnableMultisample(true);

			// Only the given viewport gets DrawScene3 when the frame is not transparent. Otherwise
			// each viewport does, and in shadow passes that are not opaque each non-active
			// viewport is dimmed with a fade quad.
			if (!myParams.DrawTransparent && myParams.Viewport != null)
				DrawScene3(myParams);
			else
			{
				for (int i = 0; i < Viewports.Count; i++)
				{
					myParams.Viewport = Viewports[i];
					DrawScene3(myParams);

					if (myParams.DrawShadowPass && i != GetActiveViewportIndex() && !myParams.DrawOpaque)
						DrawFadeQuad(Viewports2[i]);
				}
			}

			SetupOrthoProjection(myParams.ZoomRect, new int[] { 0, 0, Size.Width, Size.Height }, Size, myParams.Viewport);

			// An empty ViewportRect falls back to the full control size for the locked overlay.
			if (!myParams.DrawOpaque)
			{
				DrawLockedOverlay(new DrawParams(this, myParams.Viewport),
					myParams.ViewportRect.IsEmpty ? GetWidth() : (int)myParams.ViewportRect.Width,
					myParams.ViewportRect.IsEmpty ? GetHeight() : (int)myParams.ViewportRect.Height);
			}

			if (!myParams.ForceRedraw)
			{
				// Last Setup
				Viewport currViewport = GetActiveViewport();
				BackgroundSettings bgSettings = currViewport.Background;

				if (isInitializing)
				{
					// The text offsets scale with the display scaling. At 1.5 the label sits at
					// x=45, y=height-75 and the help text at y=height-120.
					SizeF scaleFactor = devDept.Geometry.Utility.GetScalingLevel();

					DrawText(
						(int)(30f * scaleFactor.Width),
						GetHeight() - (int)(50f * scaleFactor.Height),
						StringResolver.Lookup(965888799),
						new Font(StringResolver.Lookup(966175094), 14),
						Color.FromArgb(127, bgSettings.GetContrastColor()),
						Color.Empty,
						ContentAlignment.TopLeft);

					string helperStr = StringResolver.Lookup(965888754)
						+ System.Environment.NewLine + StringResolver.Lookup(965888682) +
						System.Environment.NewLine + StringResolver.Lookup(965888666);

					DrawText(
						(int)(30f * scaleFactor.Width),
						GetHeight() - (int)(80f * scaleFactor.Height),
						helperStr,
						new Font(StringResolver.Lookup(966174729), 14),
						Color.FromArgb(127, bgSettings.GetContrastColor()),
						Color.Empty, ContentAlignment.TopLeft);
				}

				// Each shader's per-frame flag is reset so the next frame updates it again.
				if (myParams.RenderContext.Shaders != null)
					foreach (var x in myParams.RenderContext.Shaders)
						x.Value.UpdatedInFrame = false;

				// Borders are updated only for normal frames without a zoom rectangle, and the
				// border bitmaps are rebuilt only when the options report a change.
				if (borderOptions != null && myParams.ZoomRect.IsEmpty)
				{
					if (borderOptions.NeedsUpdate())
						UpdateBorderBitmaps();

					for (int j = 0; j < Viewports.Count; j++)
						Viewports2[j].UpdateBorder(borderOptions.CornerRadius,
							borderOptions.Visible,
							backBufferBitmap,
							frontBufferBitmap,
							snapshotBitmap,
							overlayBitmap,
							thumbnailBitmap);
				}
			}

			// Multisampling is turned off again under the same condition used to turn it on above.
			if ((ControlData.isFsaaAvailable) && AntiAliasing)
				renderContext.EnableMultisample(false);

			renderContext.SetState(depthStencilStateType.Default);
			// Restores the full-control viewport with depth range 0.001 to 1 after the overlay's 0
			// to 0.001 range.
			renderContext.SetViewport(new int[] { 0, 0, GetWidth(), GetHeight() }, 0.001f, 1.0f);

			IsUnusable = false;
			// Overlay items are cleared after every overlay pass, so they must be queued again for
			// each frame.
			overlayItems.Clear();
		}

		private bool HasMultipleViewports()
		{
			return Viewports.Count > 1;
		}
		internal void SetupOrthoProjection(System.Drawing.RectangleF zoomRect, int[] viewport, System.Drawing.Size itc, Viewport currVp)
		{
			// A depth range of 0 to 0.001 keeps overlay geometry in front of the scene's depth.
			renderContext.SetViewport(viewport, 0, 0.001f);

			double[] orthoProj = devDept.Graphics.CameraBase.myOrtho(renderContext, 0, (double)itc.Width, 0, (double)itc.Height, -1, 1);

			// With a zoom rectangle and a viewport, a pick matrix built from the viewport size is
			// multiplied with the ortho matrix, which narrows the projection to that rectangle.
			if (!zoomRect.IsEmpty && currVp != null)
				orthoProj = Camera.MultiplyMatrices(renderContext.ComputePickMatrix(zoomRect,
					new System.Drawing.Size(currVp.Size.Width, currVp.Size.Height),
					new int[] { 0, 0, currVp.Size.Width, currVp.Size.Height }), orthoProj);

			renderContext.SetMatrices(orthoProj, null);
		}
		/// <summary>
		/// Draws every viewport on one background. Depth is cleared before each viewport so earlier
		/// viewports cannot hide later ones, and the active viewport is drawn last.
		/// </summary>
		private void DrawAllViewports(DrawSceneParams myParams)
		{
			if (Viewports2.Count == 0)
				return;

			// An out-of-range active index is clamped to the last viewport before any index
			// comparison.
			if (GetActiveViewportIndex() >= Viewports2.Count)
				SetActiveViewportIndex(Viewports2.Count - 1);

			DrawBackground();
			// These flags are changed on the shared params object and stay changed after this
			// method returns.
			myParams.ZBufferOnly = false;
			myParams.Simplify = false;
			Viewport currViewport = myParams.Viewport;

			for (int i = 0; i < Viewports2.Count; i++)
			{
				// Every viewport's mapping is updated, including the active one, before it is
				// drawn.
				Viewports2[i].UpdateMapping(GetHeight(), renderContext, true);

				if (i != GetActiveViewportIndex())
				{
					renderContext.ClearDepthStencil(true, false, 0x00);
					myParams.Viewport = Viewports2[i];
					DrawViewport(myParams);
				}
			}

			renderContext.ClearDepthStencil(true, false, 0x00);
			myParams.Viewport = GetActiveViewport();
			DrawViewport(myParams);
			// Only Viewport is restored; the other fields changed here keep their new values.
			myParams.Viewport = currViewport;

		}

		private void DrawFadeQuad(Viewport vp)
		{
			#region variables
			// Covers the viewport with a quad in the parent back colour at alpha 127, with
			// lighting and depth testing off, which dims it.
			vp.ApplyViewport(GetHeight());
			System.Drawing.Size itc = vp.Size;
			RenderContextBase vprc = vp.Owner.renderContext;
			#endregion

			#region Lights and depth
			vprc.SetLighting(false);
			vprc.SetState(depthStencilStateType.None);
			#endregion

			#region Viewport Color

			vprc.SetColorWireframe(System.Drawing.Color.FromArgb(127, ParentBackColor()), false);
			renderContext.SetState(blendStateType.AlphaBlend);
			vprc.DrawQuad(new System.Drawing.RectangleF(0, itc.Height, itc.Width, itc.Height));
			renderContext.SetState(blendStateType.Default);
			#endregion
		}

		internal devDept.Geometry.Plane GetReflectionPlane()
		{
			devDept.Geometry.Plane mirrorPlane = devDept.Geometry.Plane.XY;

			// A NaN elevation means no floor was found, and the default XY plane is returned.
			double planeZ = lightingController.ComputeFloorElevation(orientation, null, SceneBounds.BoundsMin, SceneBounds.BoundsMax, GetDepthOffset());

			if (double.IsNaN(planeZ))
				return mirrorPlane;

			// The equation is {a, b, c, d} with d = -planeZ. For planeZ 5 this is z=5 when Z is
			// up, and y=5 otherwise.
			if (orientation == orientationType.UpAxisZ)
				mirrorPlane = new devDept.Geometry.Plane(new double[] { 0, 0, 1, -planeZ });
			else
				mirrorPlane = new devDept.Geometry.Plane(new double[] { 0, 1, 0, -planeZ });
			return mirrorPlane;
		}

		private void DrawPlanarReflections(DrawSceneParams myParams)
		{
			// The viewport camera itself is mirrored here and then mirrored back, so the method
			// must reach its second MirrorAbout.
			Camera needsToDrawNormal = myParams.Viewport.Camera;
			myParams.PlanarReflectionsPlane = this.GetReflectionPlane();

			// No reflection is drawn when a perspective eye sits below the plane, or when an
			// orthographic view direction points against the plane normal.
			if (needsToDrawNormal.ProjectionMode == projectionType.Perspective)
			{
				if (myParams.PlanarReflectionsPlane.DistanceTo(needsToDrawNormal.Location) < 0)
					return;
			}
			else
			{
				// backface cull camera
				if (devDept.Geometry.Vector3D.Dot(myParams.PlanarReflectionsPlane.AxisZ, needsToDrawNormal.ViewNormal) < 0)
					return;
			}

			// update camera matrices
			needsToDrawNormal.UpdateMatrices();
			// A copy of the camera is kept before mirroring.
			activeCamera = (Camera)needsToDrawNormal.Clone();

			// Mirroring reverses triangle winding, which is why the front face is set to clockwise
			// right after this.
			needsToDrawNormal.MirrorAbout(myParams.PlanarReflectionsPlane);

			//flips face culling
			renderContext.FrontFaceCW = true;
			myParams.ShaderParams = null;
			// This ends up equal to ShadersSupported and chooses the fixed-function accumulation
			// path below.
			bool initAndDone = false;
			if (renderContext.ShadersSupported)
			{
				// The reflection shaders are created on the first reflection pass of each
				// viewport.
				if (myParams.Viewport.GetReflectionShaders() == null)
					myParams.Viewport.CreateReflectionShaders();

				renderContext.CheckShadersAndLights(myParams.Viewport.GetReflectionShaders(), RenderedSettings2.RealisticShadowQuality, GetActiveViewport().Background);
				initAndDone = true;
				renderContext.PushShader();
				renderContext.SetShaders(myParams.Viewport.GetReflectionShaders(), true, null);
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

			// Mirroring a second time about the same plane restores the original camera, and its
			// matrices are rebuilt.
			needsToDrawNormal.MirrorAbout(myParams.PlanarReflectionsPlane);
			needsToDrawNormal.UpdateMatrices();

			renderContext.ClearDepthStencil(true, false, 0x00);
			// Without shaders, the reflection is blended onto the frame with clipping planes
			// turned off, and their previous states are restored afterwards.
			if(!initAndDone)
			{
				renderContext.SetState(blendStateType.AlphaBlend);
				bool[] pixels = devDept.Geometry.UtilityEx.DisableClippingPlanesExcept(clippingPlanes, renderContext, -1);
				myParams.Viewport.PaintAccumulatePlanarReflection(renderContext, GetHeight(), myParams.ZoomRect, true,
					RenderedSettings2.PlanarReflectionsIntensity, ParentBackColor(), false);
				devDept.Geometry.UtilityEx.SetClippingPlanesActive(clippingPlanes, renderContext, pixels);
				renderContext.SetState(blendStateType.Default);
			}

		}

		private ShaderParameters CreateReflectionShaderParameters(DrawSceneParams myParams)
		{
			devDept.Geometry.Point3D boundsMin = SceneBounds.BoundsMin;
			devDept.Geometry.Point3D boundsMax = SceneBounds.BoundsMax;

			devDept.Geometry.Utility.GetBoundingBoxTransformed(null, boundsMin, boundsMax, out boundsMin, out boundsMax);
			// The farthest reflection distance is the signed distance from the mirror plane to the
			// top bounds corner. For the plane z=0 and boundsMax.Z 10, it is 10.
			float maximumMirrorDistance = (float)myParams.PlanarReflectionsPlane.DistanceTo(boundsMax);

			return new ReflectionShaderParameters(
				renderContext, myParams.ViewFrame, myParams.Viewport.Camera, RenderedSettings2.ShadowMode,
				RenderedSettings2.RealisticShadowQuality, myParams.Viewport.LightWeightFactor, Backface, RenderedSettings2.EnvironmentMapping,
				myParams.DrawScale / myParams.ViewportScaleRatio, myParams.ZoomRect, ParentBackColor(),
				RenderedSettings2.PlanarReflectionsIntensity, myParams.PlanarReflectionsPlane, maximumMirrorDistance, CurrentTransformation ?? new Identity());
		}

		/// <summary>
		/// Returns a screen-space rotation in degrees for the environment reflection. Two
		/// near-plane points one pixel apart at the screen centre give a direction, which is
		/// reflected by the mirror plane. The reflected end point is projected back, and its angle
		/// from the viewport centre is measured.
		/// </summary>
		private double ComputeReflectionAngle(Viewport vp, Camera myCamera, devDept.Geometry.Plane mirrorPlane)
		{
			double xVecEnvZ;
			double halfW = GetWidth() / 2;
			double halfH = GetHeight() / 2;

			devDept.Geometry.Plane myCameraNearPlane = myCamera.NearPlane;
			int[] viewFrame = vp.GetViewFrame();

			devDept.Geometry.Point3D wXECenter;
			myCamera.ScreenToPlane(
				new System.Drawing.Point((int)halfW, (int)halfH + 1), myCameraNearPlane.Equation, GetHeight(), viewFrame, out wXECenter);

			devDept.Geometry.Point3D wxe;
			myCamera.ScreenToPlane(new System.Drawing.Point((int)halfW, (int)halfH), myCameraNearPlane.Equation, GetHeight(), viewFrame, out wxe);

			// The vector between the points one pixel apart is normalized, so only its direction
			// enters the reflection.
			devDept.Geometry.Vector3D vec_ = Vector3D.Subtract(wxe, wXECenter);
			vec_.Normalize();

			devDept.Geometry.Vector3D vecEnv = mirrorPlane.Reflect(vec_);
			devDept.Geometry.Point3D e = wxe + vecEnv;

			devDept.Geometry.Point2D mouse = myCamera.WorldToScreen(e.X, e.Y, e.Z, viewFrame);

			System.Drawing.Point todrawMouse = vp.ToViewportPoint(
				new System.Drawing.Point((int)mouse.X, (int)mouse.Y));

			devDept.Geometry.Vector3D mousePos = new devDept.Geometry.Vector3D(
					todrawMouse.X - halfW, todrawMouse.Y - halfH, 0);
			mousePos.Normalize();

			xVecEnvZ = mousePos.X;
			double yVecEnvZ = mousePos.Y;
			double environmentRZ = 0;

			// The angle is 180 minus atan(x/y) in degrees, and 180 more is taken off when y > 0.
			// For (0.707, 0.707) this gives 135 - 180 = -45, for (0.707, -0.707) it gives 225, and
			// y = 0 gives 0.
			if (yVecEnvZ != 0)
			{
				environmentRZ = 180 - devDept.Geometry.Utility.RadToDeg(Math.Atan(xVecEnvZ / yVecEnvZ));
				if (yVecEnvZ > 0)
					environmentRZ -= 180;
			}

			return environmentRZ;
		}

		/// <summary>
		/// Hidden from the designer and from serialization; the value is stored in the
		/// isManipulating field.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool AccurateTransparency
		{
			get => isManipulating;
			set => isManipulating = value;
		}


		internal void DrawDisplayMode(DrawSceneParams myParams)
		{
			// The per-frame constant buffer is updated before any entity of this display mode is
			// drawn.
			renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);

			DisplayModeSettings dms = GetDisplayModeSettings(myParams.Viewport.EffectiveDisplayMode);

			// Hidden-lines mode with dashed hidden lines skips this fill-and-edge pass entirely.
			if (myParams.Viewport.EffectiveDisplayMode != displayType.HiddenLines || !HiddenLines2.DashedHiddenLines)
			{
				renderContext.SetState(depthStencilStateType.Default);
				DrawEntityFillUndelayedNotSelected(myParams, dms, false);

				// Edges are drawn inside a shader push and pop, so the fill shader is restored
				// after them.
				if (ShouldDrawEdges(myParams.Viewport, myParams.PlanarReflections, myParams.Simplify, dms) && !SimplifyOnFastZPR(myParams))
				{
					renderContext.PushShader();
					DrawEntityEdgesUndelayedNotSelected(myParams, dms, false);
					renderContext.PopShader();
				}
			}

			renderContext.SetState(rasterizerStateType.Default);
		}

		/// <summary>Gets the SimplifyOnFastZPR.</summary>
		/// <param name="myParams">Input parameter myParams.</param>
		/// <returns>The representing whether it is true.</returns>
		protected bool SimplifyOnFastZPR(DrawSceneParams myParams)
		{
			// True only when Turbo is enabled and the frame is simplified or the viewport is
			// navigating.
			return Turbo.Enabled && (myParams.Simplify || myParams.Viewport.IsNavigating());
		}

		/// <summary>Gets the SimplifyOnFastZPR.</summary>
		/// <typeparam name="T">The type parameter.</typeparam>
		/// <param name="myParams">Input parameter myParams.</param>
		/// <returns>The representing whether it is true.</returns>
		protected bool SimplifyOnFastZPR<T>(DrawBaseParams<T> myParams) where T : Entity
		{
			return Turbo.Enabled && (myParams.simplify || myParams.GfxParams.Viewport.IsNavigating());
		}
		/// <summary>
		/// Edges are never drawn during reflections and need HasSilhouettes to pass. With ShowEdges
		/// or hidden-lines mode, the result is true unless DisplayMode is Flat and the edge colour
		/// method is not SingleColor.
		/// </summary>
		private bool ShouldDrawEdges(Viewport viewport, bool planarReflections, bool simplify, DisplayModeSettings dms)
		{
			if (!planarReflections && HasSilhouettes(dms, simplify))
			{
				if (dms.ShowEdges || viewport.EffectiveDisplayMode == displayType.HiddenLines)
					return viewport.DisplayMode != displayType.Flat || dms.EdgeColorMethod == edgeColorMethodType.SingleColor;
			}

			return false;
		}
		internal void DrawEntities(DrawSceneParams myParams, bool drawSelected, DrawPassKind passKind, bool contextForDepth)
		{
			// This overload takes its settings from DisplayMode, not EffectiveDisplayMode.
			DrawEntities(myParams, drawSelected, passKind, contextForDepth, GetDisplayModeSettings(myParams.Viewport.DisplayMode));
		}
		private T CreateGfxAttributes<T>() where T : GfxAttributes, new()
		{
			T attributes = new T();

			// Inside a block reference, the attributes start from that reference's accumulated
			// parent attributes; otherwise they start from the default colour and the layers.
			if (CurrentBlockReference != null)
				attributes.Init(CurrentBlockReference.AccumulatedParentsAttributes);
			else
				attributes.Init(GetDefaultColor(), Layers);

			return attributes;
		}
	}
}
