/*
 * Handles viewport layout, painting and the resources the paint path needs for this rendering
 * control. Layout requests go through SetViewportLayout, which checks that the layout matches the
 * viewport count and then rearranges the viewports and recompiles the UI elements.
 * CompileUserInterfaceElements rebuilds the per-context resources: labels, the object manipulator,
 * graphics data, shadow maps, the environment texture and two text mosaics. OnPaint draws the
 * scene, counts frames for the fps value and switches the control into its error view when drawing
 * throws. The same error view and a preview bitmap produced by RenderDesignSnapshot stand in for
 * live rendering in design mode and while loading.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using devDept.Geometry;
using devDept.Graphics;
using Wpf = System.Windows;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Sets up mouse-idle, 3D-mouse and multi-touch input for a non-WPF control at runtime. The
        /// null check on mouseIdleTimer means the setup runs at most once per instance.
        /// </summary>
        private void StartRendererProbe()
        {
            if (IsUsingWpf)
                return;

            if (!IsDesignMode() && mouseIdleTimer == null)
            {
                // The timer is created and wired to its tick handler here, but it is not started
                // in this method.
                mouseIdleTimer = new System.Windows.Forms.Timer();
                mouseIdleTimer.Interval = 300;
                mouseIdleTimer.Tick += new EventHandler(MouseIdleTimer_Tick);
                InitializeMouse3D();

                // A failure to build the multi-touch controller is swallowed and leaves the field
                // null, so later code must treat a null controller as "no touch support".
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
                    // Runs whether or not construction threw. It logs the fallback text when the
                    // controller is null and the manipulation state when it was created.
                    Diagnostic.Logger.Instance.Trace(InstanceId, multiTouchController == null ? "Xaml" : String.Format("Wpf: {0}", multiTouchController.IsManipulationEnabled()));
                }
            }
        }

        /// <summary>
        /// Resizes the shadow maps to the control size and the current shadow quality. It quietly
        /// does nothing when there is no context, there are no viewports, the hardware lacks shadow
        /// or multi-texture support, or shadow mapping is switched off.
        /// </summary>
        private void UpdateShadowMaps()
        {
            if (renderContext == null || viewports.Count == 0)
                return;

            if (!renderContext.HasShadow() || !renderContext.HasMultiTexture())
                return;

            if (!IsShadowMapEnabled())
                return;

            // ResizeShadowMaps sets this through the ref argument when it had to allocate the maps
            // rather than resize existing ones.
            bool justCreated = false;
            renderContext.ResizeShadowMaps(Size, GetRenderedDisplayModeSettings().RealisticShadowQuality, ref justCreated);

            // Freshly allocated maps need the shaders re-initialised so that they bind to the new
            // textures. A plain resize skips this cost.
            if (justCreated)
                InitializeShaders(true);
        }

        /// <summary>
        /// Builds a text-only label and regenerates it at once against the current render context
        /// at scale 1.0, so the caller gets a label that is ready to draw. This requires
        /// renderContext to be set.
        /// </summary>
        internal devDept.Eyeshot.Control.Labels.TextOnly CreateTextLabel(Point3D location, string text, Font font, Color color)
        {
            devDept.Eyeshot.Control.Labels.TextOnly ret = new devDept.Eyeshot.Control.Labels.TextOnly(location, text, font, color);

            ret.Regen(renderContext, 1.0f);

            return ret;
        }
        /// <summary>
        /// Rebuilds the small bitmaps used to draw the control border and its rounded corners from
        /// borderSettings. In WPF mode the method only continues when the corner radius is exactly
        /// 0.
        /// </summary>
        internal void UpdateCornerBitmaps()
        {
            if (IsUsingWpf)
            {
                if (borderSettings == null || borderSettings.CornerRadius != 0)
                    return;
            }

            // Clears the modified flag before the rebuild, so a settings change made during the
            // rebuild marks the settings dirty again.
            borderSettings.SetModified(false);

            // image computation
            Color color = devDept.Graphics.RenderContextUtility.ConvertColor(borderSettings.Color);
            // r is the corner radius in pixels; the corner bitmaps below are r by r, cut from a 2r
            // by 2r ring image.
            int r = borderSettings.CornerRadius;

            if (borderSettings.Visible)
            {
                // Any previous bitmap is disposed before replacement to release its GDI+ handle.
                // The 1x1 bitmap holds only the border colour.
                if (cornerMaskTopLeft != null)
                    cornerMaskTopLeft.Dispose();

                cornerMaskTopLeft = new Bitmap(1, 1);
                cornerMaskTopLeft.SetPixel(0, 0, color);
            }


            // Corner masks are only built for a positive radius and when there is a parent,
            // because the area outside the arc is filled with the parent's back colour.
            if (r > 0 && ParentExists())
            {
                // Example: r = 8 gives a 16x16 ARGB image that starts fully transparent.
                Bitmap img = new Bitmap(r * 2, r * 2, PixelFormat.Format32bppArgb);
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(img))
                {
                    gr.Clear(Color.Transparent);

                    // Making ring
                    System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                    // A square plus the inscribed ellipse in one path is filled with the default
                    // alternate fill mode, so only the area between the square and the circle is
                    // painted. That leaves a transparent disc inside a frame in the parent colour.
                    path.AddRectangle(new Rectangle(0, 0, r * 2, r * 2));
                    path.AddEllipse(0, 0, r * 2 - 1, r * 2 - 1);

                    // The SolidBrush and the Pen below are not disposed here.
                    gr.FillPath(new SolidBrush(ParentBackColor()), path);

                    if (borderSettings.Visible)
                        gr.DrawEllipse(new Pen(color), 0, 0, r * 2 - 1, r * 2 - 1);
                }

                // Image that contains the northWest corner of the ring
                if (cornerMaskTopRight != null) cornerMaskTopRight.Dispose();
                // Drawing the 2r image at (0,0) into an r by r bitmap keeps only its top-left
                // quadrant.
                cornerMaskTopRight = new Bitmap(r, r);
                using (System.Drawing.Graphics g1 = System.Drawing.Graphics.FromImage(cornerMaskTopRight))
                {
                    g1.DrawImage(img, 0, 0);
                }

                // Image that contains the northEast corner of the ring
                if (cornerMaskBottomLeft != null) cornerMaskBottomLeft.Dispose();
                // The -r x offset shifts the image left, so this r by r bitmap receives the
                // top-right quadrant.
                cornerMaskBottomLeft = new Bitmap(r, r);
                using (System.Drawing.Graphics g2 = System.Drawing.Graphics.FromImage(cornerMaskBottomLeft))
                {
                    g2.DrawImage(img, -r, 0);
                }

                // Image that contains the southEast corner of the ring
                if (backBitmap != null) backBitmap.Dispose();
                // Offsets (-r,-r) select the bottom-right quadrant.
                backBitmap = new Bitmap(r, r);
                using (System.Drawing.Graphics g3 = System.Drawing.Graphics.FromImage(backBitmap))
                {
                    g3.DrawImage(img, -r, -r);
                }

                // Image that contains the southWest corner of the ring
                if (borderMask != null) borderMask.Dispose();
                // Offset (0,-r) selects the bottom-left quadrant.
                borderMask = new Bitmap(r, r);
                using (System.Drawing.Graphics g4 = System.Drawing.Graphics.FromImage(borderMask))
                {
                    g4.DrawImage(img, 0, -r);
                }

                // The full ring image is only needed to cut the four quadrants, so it is released
                // once they are copied.
                img.Dispose();
            }
        }


        /// <summary>
        /// Resets the active viewport to the first one, adds a default viewport when the list is
        /// empty and the selection is not locked, and then asks ArrangeViewports to lay them out.
        /// </summary>
        public override void InitializeViewports()
        {
            // In WPF design mode an empty or missing viewport list ends the call, so no default
            // viewport is created at design time.
            if (IsUsingWpf && IsDesignMode())
            {
                if (GetViewports() == null || GetViewports().Count == 0)
                    return;
            }

            activeViewportIndex = 0;

            // When SelectionLocked is true the list is left as is, even if it is empty.
            if (!SelectionLocked)
                if (GetViewports().Count == 0)
                    GetViewports().Add(new Viewport());

            ArrangeViewports();

        }

        /// <summary>
        /// Empty in this class. Derived classes override it to position the viewports for the
        /// current layout.
        /// </summary>
        internal virtual void ArrangeViewports()
        {
        }
        internal virtual viewportLayoutType GetViewportLayout()
        {
            return viewportLayout;
        }

        /// <summary>
        /// Applies a new layout type and rearranges the viewports. layoutDirty guards against
        /// re-entry: a call made while another is in progress, such as one triggered by
        /// ArrangeViewports, returns at once.
        /// </summary>
        internal virtual void SetViewportLayout(viewportLayoutType value)
        {
            if (layoutDirty)
                return;

            layoutDirty = true;

            // A layout that does not fit the current viewport count is replaced by the default for
            // that count. Example: 3 viewports with FourViewports requested becomes
            // ThreeViewportsWithOneOnLeft.
            if (!SelectionLocked)
                if (!IsLayoutValid(value))
                    value = GetLayoutForViewportCount();

            // Captured before assignment so the costly UI recompile below runs only when the type
            // actually changed.
            bool layoutTypeChanged = viewportLayout != value;
            viewportLayout = value;

            // Keeps the active index inside the list after viewports have been removed. Example:
            // index 3 with 2 viewports resets to 0.
            if (GetActiveViewportIndex() >= GetViewports().Count)
                SetActiveViewportIndex(0);

            // Arranging and compiling need a window handle; before it exists only the field and
            // the active index are updated.
            if (IsHandleCreated)
            {
                ArrangeViewports();

                if (layoutTypeChanged)
                    CompileUserInterfaceElements();

                ProgressBar.UpdateLocation();
            }

            if (IsDesignMode() && !FrameTimingEnabled)
                Invalidate();

            // Cleared only at the end, so any nested call during the steps above is ignored. An
            // exception in those steps would leave the flag set and block later calls.
            layoutDirty = false;
        }
        /// <summary>
        /// Maps the viewport count to the default layout: 1 to 4 viewports get their own layout,
        /// and any other count, including 0, falls to Stacked.
        /// </summary>
        internal viewportLayoutType GetLayoutForViewportCount()
        {
            switch (GetViewports().Count)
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
        /// Checks only the layouts with a fixed number of viewports. Any value not listed in the
        /// switch, such as Stacked, is accepted for any count.
        /// </summary>
        internal bool IsLayoutValid(viewportLayoutType check)
        {
            int actualViewportsCount = GetViewports().Count;

            switch (check)
            {
                case viewportLayoutType.None:
                    if (actualViewportsCount != 0) return false;
                    break;

                case viewportLayoutType.SingleViewport:
                    if (actualViewportsCount != 1) return false;
                    break;

                case viewportLayoutType.TwoViewportsVertical:
                case viewportLayoutType.TwoViewportsHorizontal:
                    if (actualViewportsCount != 2) return false;
                    break;

                case viewportLayoutType.ThreeViewportsWithOneOnLeft:
                case viewportLayoutType.ThreeViewportsWithOneOnTop:
                case viewportLayoutType.ThreeViewportsWithOneOnRight:
                case viewportLayoutType.ThreeViewportsWithOneOnBottom:
                    if (actualViewportsCount != 3) return false;
                    break;

                case viewportLayoutType.FourViewports:
                    if (actualViewportsCount != 4) return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Replaces the current layout with the count-based default only when it no longer matches
        /// the viewport count.
        /// </summary>
        internal void EnsureLayout()
        {
            if (!IsLayoutValid())
                ApplyDefaultLayout();
        }

        internal void ApplyDefaultLayout()
        {
            SetViewportLayout(GetLayoutForViewportCount());
        }

        public void CompileUserInterfaceElements()
        {
            CompileUserInterfaceElements(null);
        }

        /// <summary>
        /// Rebuilds the render-context resources for UI elements. A null viewport recompiles the
        /// labels of every viewport; a specific viewport recompiles only that one's labels.
        /// Everything after the label step is always rebuilt.
        /// </summary>
        public void CompileUserInterfaceElements(Viewport viewport)
        {
            // The three guards log a warning and return without compiling. Callers get no other
            // signal that nothing was rebuilt.
            if (designTimeEnabled)
            {
                Diagnostic.Logger.Instance.Warn(InstanceId, "CompileUserInterfaceElements elements is disabled");
                return;
            }

            if (renderContext == null)
            {
                Diagnostic.Logger.Instance.Warn(InstanceId, "RenderContext is not ready");
                return;
            }

            // Outside design mode a live native window is required because the context must be
            // made current on it.
            if (!IsDesignMode() && !OpenGL.Windows.IsWindow(GetControlHandle()))
            {
                Diagnostic.Logger.Instance.Warn(InstanceId, "Window is not ready");
                return;
            }

            // All the GPU resource creation below targets whatever context is current, so this
            // must come first.
            renderContext.MakeCurrent();

            if (viewport == null)
            {
                for (int i = 0; i < GetViewports().Count; i++)
                    GetViewports()[i].CompileLabels(BackgroundTexture);
            }
            else
            {
                viewport.CompileLabels(BackgroundTexture);
            }

            // The bounding-box icon is regenerated only when it is visible and has a regen mode
            // other than None.
            if (GetBoundingBox().Visible)
                if (GetBoundingBox().Icon.RegenMode != glInterleavedArraysEnum.None)
                    GetBoundingBox().Icon.Regen(renderContext, 1.0f);

            // The owner is assigned before Compile so the manipulator compiles against this
            // control.
            GetObjectManipulator().Owner = this;
            GetObjectManipulator().Compile(this, BackgroundTexture);

            CompileGraphicsData(renderContext);

            // Shadow maps are skipped at design time.
            if (!IsDesignMode())
                UpdateShadowMaps();

            UpdateToolBarsForViewport(viewport);

            // The previous environment resource is disposed before it is replaced, so repeated
            // compiles do not accumulate textures.
            if (GraphicsEnvironment != null)
                GraphicsEnvironment.Dispose();

            GraphicsEnvironment = renderContext.CompileEnvironment(GetRenderedDisplayModeSettings().EnvironmentMappingImage);

            // Hardware acceleration is passed on as the switch that selects the renderer-info text
            // variant.
            bool isRenderContextPolyOffsetSupported = IsHardwareAccelerated;

            CreateRendererInfoMosaic(renderContext, isRenderContextPolyOffsetSupported, GetGuiFont(), GetControlHandle());
            CreateTraceInfoMosaic(renderContext, GetGuiFont(), GetControlHandle());

            // Dropping the overlay texture here leaves it to be recreated with the new settings
            // when it is next needed.
            if (overlayTexture != null)
            {
                overlayTexture.Dispose();
                overlayTexture = null;
            }
        }
        /// <summary>
        /// Builds primaryMosaic from 12 rendered text bitmaps, the renderer caption and a second
        /// fixed string followed by the digits 0 to 9, laid out in a 3 by 4 grid. Any previous
        /// mosaic is disposed first.
        /// </summary>
        internal void CreateRendererInfoMosaic(RenderContextBase renderContext, bool isRenderContextPolyOffsetSupported, Font font, IntPtr hwnd)
        {
            Color color = Color.White;

            if (primaryMosaic != null)
                primaryMosaic.Dispose();

            int index = 0;
            string mosaicString = string.Empty;


            // The caption is built in pieces: a base chosen by WPF or WinForms, an optional
            // desktop-GL marker, then a suffix chosen by hardware acceleration and the Direct3D
            // flag.
            if (IsUsingWpf)
            {
                mosaicString = "Eyeshot.Ultimate.v";
                if (UseDesktopOpenGL)
                    mosaicString += " WPF DesktopGL";
            }
            else
            {
                mosaicString = "Eyeshot.Control.v";
            }

            // The size must equal 2 text entries plus the 10 digits added by AppendDigitLabels. A
            // mismatch would overflow the array or leave null entries, which the disposal loop
            // below would then hit.
            Bitmap[] bitmaps = new System.Drawing.Bitmap[12];
            if (isRenderContextPolyOffsetSupported)
            {
                // This reads the instance field this.renderContext rather than the parameter of
                // the same name.
                if (this.renderContext.IsDirect3D)
                    mosaicString += " Direct3D " + this.renderContext.RendererVersion.Major + "." + this.renderContext.RendererVersion.Minor + ".WIP";
                else
                    mosaicString += ".NET";

                mosaicString += ".4.5.2";
            }
            else
            {
                mosaicString += ".WinForms.4.5.2";
            }


            // Each bitmap is rendered with Rotate180FlipX, which is a vertical flip.
            bitmaps[index++] = RenderTextBitmap(mosaicString, font, color, Color.Empty, hwnd, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));

            bitmaps[index++] = RenderTextBitmap("www.vendor.example", font, color, Color.Empty, hwnd, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));

            // index is 2 here and ends at 12 after the ten digits are appended.
            AppendDigitLabels(font, color, hwnd, ref index, bitmaps);

            // The mosaic is built from the bitmaps, and the source bitmaps are then disposed.
            primaryMosaic = new TextureMosaic(renderContext, 3, 4, bitmaps);
            Diagnostic.Logger.Instance.Trace(InstanceId, "RenderContext's mosaic compiled");

            for (int i = 0; i < bitmaps.Length; i++)
            {
                bitmaps[i].Dispose();
            }
        }

        /// <summary>
        /// Renders the digits 0 to 9 into consecutive slots starting at index and advances index by
        /// 10. TrimBitmapLeft can replace each bitmap through its ref argument, which is why the
        /// array element is passed by reference.
        /// </summary>
        void AppendDigitLabels(Font font, Color color, IntPtr hwnd, ref int index, Bitmap[] bitmaps)
        {
            for (int i = 0; i < 10; i++)
            {
                bitmaps[index] = RenderTextBitmap(i.ToString(), font, color, Color.Empty, hwnd, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));
                TrimBitmapLeft(ref bitmaps[index], Color.Empty);
                index++;
            }
        }

        /// <summary>
        /// Builds secondaryMosaic from 13 bitmaps: a trace-level and logger-id line, an instance-id
        /// line, an "FPS" label and the ten digits, placed in a 3 by 5 grid.
        /// </summary>
        internal void CreateTraceInfoMosaic(RenderContextBase renderContext, Font font, IntPtr hwnd)
        {
            Color color = Color.White;

            if (secondaryMosaic != null)
                secondaryMosaic.Dispose();

            Color bgColor = Color.Empty;
            int index = 0;

            Bitmap[] bitmaps = new System.Drawing.Bitmap[13];

            string dynLogLevel = Diagnostic.Logger.Instance.TraceLevel.GetDisplayName();
            // When backbuffer capture is on while tracing is off, the text is set to the literal
            // "Off" instead of the level's display name.
            if (Diagnostic.Logger.Instance.CaptureBackbufferImages && Diagnostic.Logger.Instance.TraceLevel == Diagnostic.TraceLevelEnum.Off)
                dynLogLevel = "Off";

            bitmaps[index++] = RenderTextBitmap($"T: {dynLogLevel}; G: {Diagnostic.Logger.Instance.Id}", font, color, bgColor, hwnd, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));
            bitmaps[index++] = RenderTextBitmap($"@ {InstanceId}", font, color, bgColor, hwnd, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));

            bitmaps[index++] = RenderTextBitmap("FPS", font, color, bgColor, hwnd, System.Drawing.RotateFlipType.Rotate180FlipX, true, false, default(Color));

            // index is 3 here and reaches 13, filling the whole array.
            AppendDigitLabels(font, color, hwnd, ref index, bitmaps);

            secondaryMosaic = new TextureMosaic(renderContext, 3, 5, bitmaps);
            Diagnostic.Logger.Instance.Trace(InstanceId, "GUITextMosaic compiled");

            for (int i = 0; i < bitmaps.Length; i++)
            {
                bitmaps[i].Dispose();
            }
        }

        /// <summary>
        /// Compiles EntityGraphics into the given render context, drawing each item through the
        /// DrawArrow callback of a fresh ArrowDrawState that holds the same context.
        /// </summary>
        internal virtual void CompileGraphicsData(RenderContextBase renderContext)
        {
            ArrowDrawState drawState = new ArrowDrawState();
            drawState.renderContext = renderContext;
            drawState.renderContext.Compile(EntityGraphics, new DrawEntityCallBack(drawState.DrawArrow), null);
        }

        /// <summary>
        /// Returns false while a thumbnail is being produced or while hasFocus is set.
        /// RenderDesignSnapshot sets hasFocus to true.
        /// </summary>
        internal bool CanCaptureSnapshot()
        {
            return !IsThumbnailing && !hasFocus;
        }

        #region FontFamily
        /// <summary>
        /// Affects the font family of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
        /// </summary>
        [Description("Affects the font family of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
        public Wpf.Media.FontFamily FontFamily
        {
            get { return (Wpf.Media.FontFamily)GetValue(FontFamilyProperty); }
            set { SetCurrentValue(FontFamilyProperty, value); }
        }
        /// <summary>
        /// The property-changed callbacks for all four font properties go to the same refresh
        /// routine.
        /// </summary>
        private static void OnFontFamilyChanged(Wpf.DependencyObject env, Wpf.DependencyPropertyChangedEventArgs e)
        {
            RefreshAfterFontChange((Environment)env);
        }

        /// <summary>
        /// Resolves the font family to use. A binding, if present, takes priority; otherwise a
        /// locally set value wins; otherwise the parent control's family is used. A null value from
        /// a binding or a local value falls through to the parent.
        /// </summary>
        internal Wpf.Media.FontFamily GetEffectiveFontFamily()
        {
            if (GetBindingExpression(FontFamilyProperty) != null)
            {
                if (FontFamily != null)
                    return FontFamily;
            }
            else if (ReadLocalValue(FontFamilyProperty) != Wpf.DependencyProperty.UnsetValue)
            {
                if (FontFamily != null)
                    return FontFamily;
            }

            // Without a parent the property's own value, usually its default, is returned.
            if (parentControl != null)
                return parentControl.FontFamily;

            return FontFamily;
        }

        #endregion

        #region FontStyle
        /// <summary>
        /// Affects the font style of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
        /// </summary>
        [Description("Affects the font style of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
        public Wpf.FontStyle FontStyle
        {
            get { return (Wpf.FontStyle)GetValue(FontStyleProperty); }
            set { SetCurrentValue(FontStyleProperty, value); }
        }
        private static void OnFontStyleChanged(Wpf.DependencyObject env, Wpf.DependencyPropertyChangedEventArgs e)
        {
            RefreshAfterFontChange((Environment)env);
        }

        /// <summary>
        /// A locally set style wins; otherwise the parent's style, then the property's own value.
        /// Unlike the family lookup, bindings get no separate branch here.
        /// </summary>
        internal Wpf.FontStyle GetEffectiveFontStyle()
        {
            if (ReadLocalValue(FontStyleProperty) != Wpf.DependencyProperty.UnsetValue)
                return FontStyle;

            if (parentControl != null)
                return parentControl.FontStyle;

            return FontStyle;
        }

        #endregion

        #region FontWeight
        /// <summary>
        /// Affects the font weight of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
        /// </summary>
        [Description("Affects the font weight of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
        public Wpf.FontWeight FontWeight
        {
            get { return (Wpf.FontWeight)GetValue(FontWeightProperty); }
            set { SetCurrentValue(FontWeightProperty, value); }
        }
        private static void OnFontWeightChanged(Wpf.DependencyObject env, Wpf.DependencyPropertyChangedEventArgs e)
        {
            RefreshAfterFontChange((Environment)env);
        }

        /// <summary>
        /// Same resolution order as the style: local value, then parent, then own value.
        /// </summary>
        internal Wpf.FontWeight GetEffectiveFontWeight()
        {
            if (ReadLocalValue(FontWeightProperty) != Wpf.DependencyProperty.UnsetValue)
                return FontWeight;

            if (parentControl != null)
                return parentControl.FontWeight;

            return FontWeight;
        }

        #endregion

        #region FontSize
        /// <summary>
        /// Affects the font size of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).
        /// </summary>
        [Description("Affects the font size of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetCurrentValue(FontSizeProperty, value); }
        }
        private static void OnFontSizeChanged(Wpf.DependencyObject env, Wpf.DependencyPropertyChangedEventArgs e)
        {
            RefreshAfterFontChange((Environment)env);
        }

        /// <summary>
        /// Same resolution order: local value, then parent, then own value.
        /// </summary>
        internal double GetEffectiveFontSize()
        {
            if (ReadLocalValue(FontSizeProperty) != Wpf.DependencyProperty.UnsetValue)
                return FontSize;

            if (parentControl != null)
                return parentControl.FontSize;

            return FontSize;
        }

        /// <summary>
        /// Drops the cached GUI font so it is not reused after a font property changes. At runtime
        /// it also recompiles the UI, whose text mosaics are rendered with that font.
        /// </summary>
        static void RefreshAfterFontChange(Environment a)
        {
            if (a.cachedGuiFont != null)
            {
                a.cachedGuiFont.Dispose();
                a.cachedGuiFont = null;
            }

            // In design mode the only action is a repaint; no rendering resources are rebuilt.
            if (a.IsDesignMode())
            {
                a.Invalidate();
            }
            else
            {
                // With AutoRefresh off or no window handle yet, the cache is cleared but nothing
                // is recompiled until a later compile.
                if (a.AutoRefresh && a.IsHandleCreated)
                {
                    // The bounding box update is skipped without a valid context, but the viewport
                    // settings and UI compile still run.
                    if (a.HasValidContext())
                        a.Entities.UpdateBoundingBox();

                    a.ApplyViewportSetting(false);

                    a.CompileUserInterfaceElements();
                    a.Invalidate();
                }
            }

        }
        #endregion

        /// <summary>
        /// Exposes isLoading under this name. PaintContent reads it to decide whether to show the
        /// preview bitmap instead of rendering.
        /// </summary>
        internal bool GetRefreshOnChange()
        {
            return isLoading;
        }
        /// <summary>
        /// Turning the flag on triggers an immediate Refresh; turning it off does not repaint.
        /// </summary>
        internal void SetRefreshOnChange(bool value)
        {
            isLoading = value;
            if (isLoading)
                Refresh();
        }

        /// <summary>
        /// Gets if an error occurred during the rendering, eg: exception in a Custom Entity.
        /// </summary>
        public bool ErrorInPaint
        {
            get { return controlData.errorInPaint; }
        }

        /// <summary>
        /// Occurs when an error happens during the drawing.
        /// </summary>
        [Description("Occurs when an error happens during the drawing."), Category("Environment")]
        public event ErrorEventHandler ErrorOccurred
        {
            // The add and remove accessors change errorHandler without a lock. Each one builds a
            // new combined delegate and publishes it with CompareExchange, retrying if another
            // thread replaced the field in the meantime.
            add
            {
                ErrorEventHandler handler2 = errorHandler;
                ErrorEventHandler handler;
                do
                {
                    handler = handler2;
                    ErrorEventHandler handler3 = (ErrorEventHandler)System.Delegate.Combine(handler, value);
                    // CompareExchange returns the value that was in the field. If that is not the
                    // snapshot this attempt started from, the loop retries with the newer
                    // delegate.
                    handler2 = System.Threading.Interlocked.CompareExchange<ErrorEventHandler>(ref errorHandler, handler3, handler);
                } while ((object)handler2 != (object)handler);
            }
            remove
            {
                ErrorEventHandler handler2 = errorHandler;
                ErrorEventHandler handler;
                do
                {
                    handler = handler2;
                    // Delegate.Remove of a handler that was never added returns the same list, so
                    // the exchange succeeds and nothing changes.
                    ErrorEventHandler handler3 = (ErrorEventHandler)System.Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange<ErrorEventHandler>(ref errorHandler, handler3, handler);
                } while ((object)handler2 != (object)handler);
            }
        }


        /// <summary>
        /// Picks what a WinForms paint event shows: the error view, the preview bitmap in design
        /// mode, or the live render.
        /// </summary>
        internal void PaintContent(System.Windows.Forms.PaintEventArgs e)
        {
            if (IsErrorInPaint())
            {
                PaintDesignError(e.Graphics);
            }
            else
            {
                if (IsDesignMode())
                {
                    if (PreviewBitmap != null)
                        e.Graphics.DrawImage(PreviewBitmap, 0, 0);
                }
                else if (GetRefreshOnChange())
                {
                    if (PreviewBitmap != null)
                        e.Graphics.DrawImage(PreviewBitmap, 0, 0);
                    else if (!IsUsingWpf)
                        OnPaint();
                }
                else
                {
                    OnPaint();
                }
            }
        }

        /// <summary>
        /// Draws the design time appearance on the control.
        /// </summary>
        /// <param name="g">Environment's Graphic object.</param>
        protected override void PaintDesignError(System.Drawing.Graphics g)
        {
            string errorString = isInitialized ? defaultDisplayName : DiagnosticsText;

            // The brushes created in this method are not disposed; the fonts are disposed after
            // use.
            g.FillRectangle(new SolidBrush(Color.LightGray), 0, 0, GetControlWidth(), GetControlHeight());

            // Print Red Header
            Font font = new Font("Segoe UI", 14.0f, System.Drawing.FontStyle.Bold);
            // A 27 px high red band across the full width holds DesignTimeMessage. The body text
            // starts just below it, at y = 32.
            g.FillRectangle(new SolidBrush(Color.FromArgb(200, 0, 0)), 0, 0, GetControlWidth(), 27);
            g.DrawString(DesignTimeMessage, font, new SolidBrush(Color.White), new RectangleF(1, 1, GetControlWidth(), 27));
            font.Dispose();

            // Print description
            font = new Font("Segoe UI", 9f);

            g.DrawString(errorString, font, new SolidBrush(Color.Black), new RectangleF(2, 32, GetControlWidth() - 4, GetControlHeight() - 30), StringFormat.GenericDefault);
            font.Dispose();


            // The control border is drawn last so it stays on top of the error text.
            DrawBorder(g);

            g.Flush();
        }

        /// <summary>
        /// Draws the viewport and the UI elements on the control.
        /// </summary>
        protected override void OnPaint()
        {
            // Tracks the elapsed time to evaluate fps
            if (frameStopwatch.ElapsedMilliseconds > 1500)
            {
                // A window older than 1.5 s at the start of a frame, for example after the control
                // was idle, is thrown away so that it does not lower the fps figure.
                hoverIndex = 0;
                frameStopwatch.Restart();
            }

            try
            {
                // LastIndex selects the viewport passed to DrawScene; a negative value passes
                // null.
                DrawScene(LastIndex >= 0 ? GetViewports()[LastIndex] : null, 1, GetDefaultLineWeightScale(), System.Drawing.RectangleF.Empty, true, true, false);
                // CheckGlError runs inside the try, so the exception it throws for a non-shader
                // context is reported through the catch like any drawing failure.
                CheckGlError();
            }
            catch (Exception ex)
            {
                // Switches the control into its error view, then notifies subscribers with the
                // message, stack trace and the context's GraphicsDataWithError.
                ShowPaintError(ex.ToString());
                if (errorHandler != null)
                    errorHandler(this, new ErrorOccurredEventArgs(ex.ToString(), ex.StackTrace, renderContext.GraphicsDataWithError));
            }

            // Tracks the elapsed time to evaluate fps
            hoverIndex++;
            // Example: 45 frames counted over 1125 ms gives 45 / 1.125 = 40 fps. The counter and
            // the stopwatch then start a new window.
            if (frameStopwatch.ElapsedMilliseconds > 1000)
            {
                frameStopwatch.Stop();
                fps = hoverIndex / (float)(frameStopwatch.ElapsedMilliseconds / 1000.0f);
                hoverIndex = 0;
                frameStopwatch.Restart();
            }
        }
        /// <summary>
        /// Draws a progress bar whose filled width is LoadingBarPixel * i / j, computed in integer
        /// arithmetic. Example: 200 px with i = 3 and j = 4 gives 150 px. j must not be 0, or the
        /// division throws.
        /// </summary>
        static void DrawProgressBar(System.Windows.Forms.PaintEventArgs e, int y, int i, int j, int yMargin, int LoadingBarPixel)
        {
            // Loading bar
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(140, Color.White)), yMargin + 1, y + 2, LoadingBarPixel + 2, 11);
            // The gradient runs over twice the bar length, so a partly filled bar shows only the
            // darker start of the green range.
            e.Graphics.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(yMargin + 1, 0), new System.Drawing.Point(yMargin + LoadingBarPixel * 2, 0), Color.FromArgb(220, Color.Green), Color.FromArgb(220, Color.LawnGreen)), yMargin + 2, y + 3, LoadingBarPixel * i / j, 9);
            e.Graphics.DrawRectangle(new System.Drawing.Pen(Color.FromArgb(240, Color.Green)), yMargin + 2, y + 3, LoadingBarPixel * i / j - 1, 8);
        }
        /// <summary>
        /// Draws a small green arrow placed just after the measured width of text.
        /// </summary>
        static void DrawDirectionIndicator(System.Windows.Forms.PaintEventArgs e, int y, int yMargin, string text, Font font)
        {
            // Loading arrow
            System.Drawing.Drawing2D.GraphicsPath pat = new System.Drawing.Drawing2D.GraphicsPath();
            // The points trace a closed shape about 5 by 10 units in local coordinates, before
            // transformation.
            pat.AddLine(0, 0, 5, 0);
            pat.AddLine(5, 2, 2, 2.05f);
            pat.AddLine(2.05f, 2, 2.05f, 10);
            pat.AddLine(2.05f, 10, 0, 10);
            pat.AddLine(0, 10, 0, 0);
            pat.CloseFigure();
            SizeF size = e.Graphics.MeasureString(text, font);
            // Matrix calls default to prepend order, so each point is scaled by 1.5, then rotated
            // by 225 degrees, then moved to the end of the text.
            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
            m.Translate(yMargin + size.Width, y + size.Height - 4);
            m.Rotate(225);
            m.Scale(1.5f, 1.5f);
            pat.Transform(m);

            e.Graphics.FillPath(new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(0, y + (int)size.Height - 2), new System.Drawing.Point(0, y - 6), Color.Green, Color.LawnGreen), pat);
            e.Graphics.DrawPath(new System.Drawing.Pen(Color.DarkGreen), pat);
        }


        /// <summary>
        /// Reads the OpenGL error flag after a frame; Direct3D contexts are skipped. With shader
        /// support the error is absorbed by falling back to the non-shader path and repainting;
        /// without it the error is thrown.
        /// </summary>
        internal void CheckGlError()
        {
            if (renderContext.IsDirect3D)
                return;

            int errorCode = OpenGL.gl.GetError();
            if (errorCode != 0)
            {
                if (renderContext.ShadersSupported)
                {
                    // Turning off the main shader switch before UpdateShadowMaps keeps the next
                    // frame from using the shader path that just failed.
                    controlData.ShadersHqrMainSwitch = false;        // Switches off the shaders anyway plus deals with shadows
                    UpdateShadowMaps();

                    CleanUpShaders();

                    Invalidate();
                }
                else
                {
                    // The exception carries the context's text for the error code and is normally
                    // caught by OnPaint.
                    throw new EyeshotException(renderContext.GetErrorString(errorCode));
                }
            }
        }

        /// <summary>
        /// Sets isInitialized to true and stores the text that PaintDesignError shows in its body.
        /// </summary>
        internal void ShowDesignError(string errorString)
        {
            ShowDesignError(true);
            defaultDisplayName = errorString;
        }

        void ShowDesignError(bool value)
        {
            isInitialized = value;
            UpdateDoubleBuffering();
        }

        /// <summary>
        /// Double buffering follows the error state, since the error view is drawn with GDI+
        /// instead of by the render context.
        /// </summary>
        void UpdateDoubleBuffering()
        {
            DoubleBuffered(IsErrorInPaint());
        }

        /// <summary>
        /// Puts the control into the paint-error state and stores the text that PaintDesignError
        /// shows while isInitialized is false.
        /// </summary>
        internal void ShowPaintError(string errorString)
        {
            ShowPaintError(true);
            DiagnosticsText = errorString;
        }
        /// <summary>
        /// Passing false leaves the error state and also clears the context's record of the
        /// graphics data that failed, so a later report does not point at a stale item.
        /// </summary>
        void ShowPaintError(bool isError)
        {
            controlData.errorInPaint = isError;
            if (!isError)
            {
                if (renderContext != null)
                    renderContext.GraphicsDataWithError = null;
            }

            DoubleBuffered(isError);
        }
        /// <summary>
        /// Builds a closed rounded rectangle with quarter arcs of diameter 2h at each corner:
        /// top-left, top-right, bottom-right, bottom-left, joined by straight edges.
        /// </summary>
        System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(Rectangle r, int h)
        {
            // Path based on a Rectangle and a radius
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            // AddArc takes the bounding box of the full ellipse, so a corner of radius h needs a
            // 2h by 2h box. The start angles 180, 270, 0 and 90 each sweep 90 degrees clockwise.
            path.AddArc(r.X, r.Y, h * 2, h * 2, 180, 90);
            path.AddLine(r.X + h, r.Y, r.Right - h * 2, r.Y);
            path.AddArc(r.X + r.Width - h * 2, r.Y, h * 2, h * 2, 270, 90);
            path.AddLine(r.Right, r.Y + h * 2, r.Right, r.Y + r.Height - h * 2);
            path.AddArc(r.X + r.Width - h * 2, r.Y + r.Height - h * 2, h * 2, h * 2, 0, 90);
            path.AddLine(r.Right - h * 2, r.Bottom, r.X + h * 2, r.Bottom);
            path.AddArc(r.X, r.Bottom - h * 2, h * 2, h * 2, 90, 90);
            path.AddLine(r.X, r.Bottom - h * 2, r.X, r.Y + h * 2);
            path.CloseFigure();

            return path;
        }
        /// <summary>
        /// Builds a tab outline: the top edge runs 80 px from the left, steps down 20 px, and the
        /// remaining width starts at that lower level. The h argument does not affect the shape.
        /// </summary>
        System.Drawing.Drawing2D.GraphicsPath CreateTabPath(Rectangle r, int h)
        {
            int logoDivision = 80;
            int lineHeight = 20;

            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddLine(r.X, r.Y, r.X + logoDivision, r.Y);
            path.AddLine(r.X + logoDivision, r.Y, r.X + logoDivision, r.Y + lineHeight);
            // Lines added to the same figure are joined, so the path runs straight from the step's
            // lower corner to (Right, Y + 20) before going down the right side.
            path.AddLine(r.Right, r.Y + lineHeight, r.Right, r.Y + r.Height);
            path.AddLine(r.Right, r.Bottom, r.X, r.Bottom);
            path.AddLine(r.X, r.Bottom, r.X, r.Y);
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Conditional means calls to this method are compiled only in builds that define WINFORMS.
        /// Elsewhere the call sites are removed.
        /// </summary>
        [Conditional("WINFORMS")]
        public  void UpdateDesignModeScene()
        {
            // FrameTimingEnabled serves as the in-progress flag, so a call made during the
            // handlers or the snapshot returns at once.
            if (FrameTimingEnabled)
                return;

            if (designTimeEnabled)
                return;

            FrameTimingEnabled = true;

            // The order is fixed: the design-time callback, then the snapshot, then the refresh
            // callback, which can rely on PreviewBitmap being updated.
            if (designTimeFuncHandler != null)
                designTimeFuncHandler();

            RenderDesignSnapshot();

            if (designTimeRefreshHandler != null)
                designTimeRefreshHandler();

            FrameTimingEnabled = false;
        }

        /// <summary>
        /// Renders the whole control into PreviewBitmap for design-time and loading display. It
        /// returns false when the selection is locked, there is no context, or either control
        /// dimension is 0.
        /// </summary>
        internal bool RenderDesignSnapshot()
        {
            if (SelectionLocked || renderContext == null)
                return false;

            // Per-viewport entity data is sized to the current viewport count before any viewport
            // is updated.
            this.Entities.InitializeViewportData(GetViewports().Count);
            renderContext.MakeCurrent();

            bool s = false;
            for (int i = 0; i < GetViewports().Count; i++)
            {
                Viewport vp = GetViewports()[i];
                vp.UpdateViewport(GetControlHeight(), renderContext, true);
                // s collects whether any viewport's elements or the manipulator changed size; if
                // any did, the UI is recompiled once after the loop.
                s |= vp.UpdateElementsSize();
            }

            s |= GetObjectManipulator().UpdatePosition();

            if (s)
                CompileUserInterfaceElements();


            // Updates drawing scene bounding box.
            if (GetViewports().Count > 0)
                EntityList.UpdateBoundingBox();

            int Width = GetControlWidth();
            int Height = GetControlHeight();

            // The bitmap cannot be allocated with a zero dimension, so the method stops before the
            // old preview is disposed.
            if (GetControlHeight() == 0 || GetControlWidth() == 0)
                return false;

            if (PreviewBitmap != null)
                PreviewBitmap.Dispose();

            // The pixel format and the Bpp passed below must agree: 4 bytes per pixel for 32bpp
            // ARGB under WPF, and 3 for 24bpp RGB otherwise.
            PreviewBitmap = new Bitmap(Width, Height, IsUsingWpf ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);

            Rectangle rect = new Rectangle(0, 0, Width, Height);

            // This also makes CanCaptureSnapshot return false from now on.
            hasFocus = true;

            BitmapData bmpData;
            // The locked pixel buffer is filled directly by the draw call and must be unlocked
            // before the bitmap is used.
            bmpData = PreviewBitmap.LockBits(rect, ImageLockMode.WriteOnly, PreviewBitmap.PixelFormat);

            DrawSceneToTarget(
                new DrawSceneParams() { DrawScale = 1.0f, LineWeightFactor = 1.0f, DrawOverlay = true, IsOverlayActive = true, IsDrawing = false, Entities = EntityList, RenderContext = renderContext, Bpp = IsUsingWpf ? 4 : 3 },
                0, 0, Width, Height, bmpData, null, true,
                DrawSceneWithParams);

            PreviewBitmap.UnlockBits(bmpData);
            // The image is flipped vertically once the pixels have been written, before
            // PaintContent draws it.
            PreviewBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
            return true;
        }

        /// <summary>
        /// Renders through callTo either into buffer, when one is given, or into the locked pixels
        /// of bmpData. For the duration of the draw, p.Viewport is moved to the bottom-left origin
        /// of the target.
        /// </summary>
        internal void DrawSceneToTarget(DrawSceneParams p, int x, int y, int Width, int Height, BitmapData bmpData, TextureBase buffer, bool copyBackBuffer, RenderContextBase.drawSceneFuncDelegate callTo)
        {
            Viewport viewport = p.Viewport;
            int bmpDataStride = 0;
            TextureBase bitmapTexture = null;
            if (buffer == null)
            {
                // The stride is turned from bytes into pixels. Example: width 101 at 3 bytes per
                // pixel has a 304-byte stride, padded to a multiple of 4, which gives 101 pixels.
                bmpDataStride = bmpData.Stride / p.Bpp;
            }
            else
            {
                bitmapTexture = buffer;
            }

            System.Drawing.Point l;
            l = new System.Drawing.Point();
            if (viewport != null)
            {
                l = viewport.Location;
                // Example: a 300 px high viewport in a 500 px high control is placed at y = 200,
                // so it sits at the bottom as the draw expects.
                viewport.Location = new System.Drawing.Point(0, GetControlHeight() - viewport.Size.Height);
                p.UpdateViewFrame();
            }

            renderContext.DrawOnTextureOrBitmap(bitmapTexture, null, bmpData, bmpDataStride, IsAntiAliasingAvailable, AskForAntiAliasing, controlData.RealAntialiasingSamples, Width, Height, callTo, p, copyBackBuffer, p.Bpp, false);

            if (viewport != null)
            {
                // The saved location is restored, but only if DrawOnTextureOrBitmap returns
                // normally; an exception leaves the viewport moved.
                viewport.Location = l;
            }
        }

        /// <summary>
        /// Scales img by the larger of the two ratios so it covers the whole area, then centres it,
        /// cropping the overflow. Example: a 200x200 image in a 400x300 area uses a factor of 2 and
        /// is drawn 400x400 at (0, -50).
        /// </summary>
        internal void DrawImageCentered(int width, int height, System.Drawing.Graphics g, Image img)
        {
            int imgWidth = img.Width;
            int imgHeight = img.Height;
            int centerX = width / 2;
            int centerY = height / 2;
            float zoomFactorX = (float)width / (float)imgWidth;
            float zoomFactorY = (float)height / (float)imgHeight;
            float zoomFactor;
            zoomFactor = Math.Max(zoomFactorX, zoomFactorY);
            g.DrawImage(img, centerX - (float)imgWidth / 2 * zoomFactor, centerY - (float)imgHeight / 2 * zoomFactor, imgWidth * zoomFactor, imgHeight * zoomFactor);
        }

        /// <summary>
        /// With no context this does nothing; otherwise the shadow maps are resized before the
        /// capture surfaces.
        /// </summary>
        void UpdateShadowsAndRedraw()
        {
            if (renderContext == null)
                return;

            UpdateShadowMaps();
            ResizeCaptureSurfaces();
        }

        /// <summary>
        /// Chooses one of four preset factor and units pairs by the two flags and applies it as the
        /// OpenGL polygon offset. On other renderers nothing is applied.
        /// </summary>
        void ApplyPolygonOffset(bool partials, bool ignoreOffset)
        {
            float factor, units;
            if (ignoreOffset)
            {
                if (partials)
                {
                    factor = defaultCenterX;
                    units = defaultCenterY;
                }
                else
                {
                    factor = defaultScaleX;
                    units = defaultScaleY;
                }
            }
            else
            {
                if (partials)
                {
                    factor = defaultMinX;
                    units = defaultMinY;
                }
                else
                {
                    factor = defaultOffsetX;
                    units = defaultOffsetY;
                }
            }

            if (IsOpenGLRenderer())
                OpenGL.gl.PolygonOffset(factor, units);
        }
    }
}
