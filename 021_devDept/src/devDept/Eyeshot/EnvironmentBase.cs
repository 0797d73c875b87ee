/*
 * Hosts a 3D view in WPF and picks one of two drawing paths when it loads. In native mode the view
 * shows in an Image. Its source is the render context's Direct3D image, redrawn once per WPF frame
 * through CompositionTarget.Rendering. The other path is a Windows Forms surface inside a
 * WindowsFormsHost. The load sequence finds a parent window handle, creates the surface or host,
 * and starts the rendering loop; resize, reload and dispose tear it down or rebuild it. WPF and
 * hosted-Forms mouse, keyboard and focus input are turned into Forms-style event arguments and
 * passed to the concrete Environment. Cursors, tooltips and message filters are handled here as
 * well.
 */
using devDept.Graphics;
using devDept.Geometry;
using devDept.Diagnostic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Runtime.InteropServices;

namespace devDept.Eyeshot
{
    public abstract partial class EnvironmentBase : Viewbox, IDisposable, ISupportInitialize, iRenderContextUtility
    {
        /// <summary>
        /// The Image used as the drawing surface in native mode and in design mode; its Source is
        /// the render context's WPF image or a bitmap drawn by the design or error paths.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Windows.Controls.Image designImage;
        /// <summary>
        /// Host for the Forms surface on the non-native path; created once in OnLoaded, unhooked
        /// and disposed in DisposeResources.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FormsHostControl formsHost;
        /// <summary>
        /// The RenderSurface inside formsHost; stays null in native mode, so code that touches it
        /// checks nativeRendering or null first.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Windows.Forms.Control winFormsControl;
        /// <summary>
        /// Modifier key tracking; OnLostKeyboardFocus resets it in native mode so no key stays
        /// reported as held after focus leaves.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal ModifierKeyState keyboardHandler;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal MouseInputState sceneHandler;
        /// <summary>
        /// Set by RunStandalone when the parent handle comes from the process main window instead
        /// of a WPF window or HwndSource.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool usingProcessWindow;

        /// <summary>
        /// Defaults to Native; OnRendererTypePropertyChanged refuses changes once a render context
        /// exists, so the value must be chosen before the first load.
        /// </summary>
        public static readonly DependencyProperty RendererProperty =
            DependencyProperty.Register("Renderer", typeof(rendererType), typeof(EnvironmentBase),
            new FrameworkPropertyMetadata(rendererType.Native, OnRendererTypePropertyChanged));

        /// <summary>
        /// Copied from Renderer in OnLoaded. In this mode no per-frame handler is subscribed, and
        /// redraws happen only when Refresh or RequestRedrawIfNative calls OnRendering directly.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool nativeExperimental;
        /// <summary>
        /// Window whose Closed event disposes the control; found in OnLoaded and unhooked in
        /// OnUnloaded and DisposeResources.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Window ownerWindow;
        /// <summary>
        /// Load life cycle: NotLoaded becomes Loaded on the first OnLoaded, later loads give
        /// Reloaded, and OnUnloaded sets Unloaded. Outside design mode OnLoaded skips its work
        /// while this is Loaded or Reloaded, and OnRenderSizeChanged consumes Reloaded.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        LoadState setupStatus;
        /// <summary>
        /// Records whether an animation timer was running at unload, so the next OnLoaded can
        /// restart it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool resumeAnimation;

        /// <summary>
        /// These navigation cursors are filled by LoadCursors from cursor resources in this
        /// assembly; pickCursor comes from LoadPickCursor.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Windows.Input.Cursor dynamicCursor;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Windows.Input.Cursor panCursor;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Windows.Input.Cursor rotateCursor;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Windows.Input.Cursor zoomCursor;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Windows.Input.Cursor pickCursor;
        /// <summary>
        /// Cursor saved by HideCursor(true) in native mode so HideCursor(false) can put it back.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        System.Windows.Input.Cursor previousCursor;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool cursorsSet;

        /// <summary>
        /// Cached design-time error image; OnRenderSizeChanged clears it so the next design frame
        /// redraws it at the new size.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        System.Windows.Media.Imaging.BitmapImage bitmapImage;
        /// <summary>
        /// Bitmap reused from frame to frame to draw the error screen in OnRendering; it is
        /// replaced when the size changes and disposed once painting succeeds again or in
        /// FreeDevice.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        System.Drawing.Bitmap bitmap;

        /// <summary>
        /// True from StartRendering until UnsubscribeRendering, except in NativeExperimental mode
        /// where StartRendering resets it to false. In native mode Invalidate only marks a repaint
        /// while this is true.
        /// </summary>
        protected bool doRender;

        /// <summary>
        /// Initialized to true; Dispose passes it to DisposeResources.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool disposeDisposeValue = true;
        /// <summary>
        /// Dirty flag: Invalidate and the NativeExperimental Refresh set it, and the per-frame
        /// handlers repaint only while it is set, clearing it afterwards.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool needsResize = true;
        /// <summary>
        /// Cleared on the first OnLoaded so InitializeScene fires only once, even when the control
        /// is unloaded and loaded again.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool initialOnLoadWork = true;

        /// <summary>
        /// The concrete Environment supplies painting, viewport setup, design-mode detection,
        /// message preprocessing, the pick cursor stream, the paint-error state, the parent handle
        /// and the design-time error drawing.
        /// </summary>
        protected abstract void OnPaint();
        public abstract void InitializeViewports();
        public abstract bool IsDesignMode();
        public abstract bool PreFilterMessage(int msg, IntPtr lParam);
        public abstract System.IO.Stream LoadPickCursor();
        public abstract bool IsErrorInPaint();
        public abstract void SetParentHandle(IntPtr hwnd);
        public abstract IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);
        protected abstract void PaintDesignError(System.Drawing.Graphics g);

        /// <summary>
        /// Registers one class handler for the property-change routed event of DisposableBase and
        /// BoundingBox, so a property change on any such object reaches the control that owns it.
        /// </summary>
        static EnvironmentBase()
        {
            var handler = new UIRoutedEventHandler(UIManager_OnEventHandler);
            System.Windows.EventManager.RegisterClassHandler(typeof(DisposableBase), DisposableBase.PropertyChangedEvent, handler);
            System.Windows.EventManager.RegisterClassHandler(typeof(BoundingBox), BoundingBox.PropertyChangedEvent, handler);
        }

        /// <summary>
        /// Lifecycle and data context handlers are attached here and detached in DisposeResources,
        /// so a disposed control does not rebuild itself on a later Loaded.
        /// </summary>
        public EnvironmentBase()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += DataContextChanged_Handler;

            Focusable = true;
            IsManipulationEnabled = true;

            UseLayoutRounding = true;
            // Size also clamps to at least 2 pixels, so the control never reports a zero-sized
            // buffer.
            MinWidth = MinHeight = 3;

            ((Environment)this).InitializeWorker();
        }

        #region UIEventManager
        /// <summary>
        /// Routes a property change to its owning control. A Viewport sender only triggers a
        /// refresh. A UserInterfaceBase sender is resolved to its parent viewport. A BoundingBox
        /// sender notifies its own environment directly. For the rest, Grid senders and toolbar
        /// pushed-state changes cause a refresh, and every other element goes to
        /// OnUserInterfaceChanged.
        /// </summary>
        static void UIManager_OnEventHandler(object sender, UIRoutedEventArgs e)
        {
            if (sender != null)
            {
                var vp = sender as Viewport;
                if (vp != null)
                {
                    // A viewport not yet attached to a control has a null ownerEnvironment, and
                    // the change is dropped.
                    if (vp.ownerEnvironment != null)
                        vp.ownerEnvironment.OnRefreshRequested(sender, e);
                    return;
                }

                // In the BoundingBox branch vp stays null, so the block below is skipped and that
                // sender is handled once only.
                if (sender is UserInterfaceBase)
                    vp = ((UserInterfaceBase)sender).ParentViewport;
                else if (sender is BoundingBox)
                {
                    var env = ((BoundingBox)sender).ParentEnvironment;
                    if (env != null)
                        env.OnUserInterfaceChanged(sender, e);
                }

                if (vp != null && vp.ownerEnvironment != null)
                {
                    //Grid is internal and always visible (cannot be translated with mouse since it doesn't enable translations)
                    if (sender is Grid)
                    {
                        vp.ownerEnvironment.OnRefreshRequested(sender, e);
                        return;
                    }

                    // A toolbar button's pushed-state change is handled as a plain refresh, not as
                    // a user-interface change.
                    if (e.Property != null && e.Property == ToolBarButton.PushedProperty)
                    {
                        vp.ownerEnvironment.OnRefreshRequested(sender, e);
                        return;
                    }

                    vp.ownerEnvironment.OnUserInterfaceChanged(sender, e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Virtual no-op hooks that the WPF overrides and the Forms host forward into; subclasses
        /// override them to react to resize, focus, mouse and double-click.
        /// </summary>
        protected virtual void OnResize(EventArgs e) { }
        protected virtual void OnMouseEnter(EventArgs e) { }
        /// <summary>
        /// Leaving the control closes any open tooltip.
        /// </summary>
        protected virtual void OnMouseLeave(EventArgs e) { EnableToolTip(false); }
        protected virtual void OnLostFocus(EventArgs e) { }
        protected virtual void OnHandleDestroyed(EventArgs e) { }
        protected virtual void OnGotFocus(EventArgs e) { }
        protected virtual void OnDoubleClick(EventArgs e) { }

        /// <summary>
        /// Same cleanup path the owner window's Closed handler triggers.
        /// </summary>
        public virtual void Dispose()
        {
            DisposeResources(disposeDisposeValue);
        }

        /// <summary>
        /// Detaches the owner window and lifecycle handlers first, so no Loaded or Closed callback
        /// runs during teardown. It then unhooks and disposes the Forms host before its child
        /// surface. FreeDevice comes last and releases the error bitmap, the frame subscription and
        /// the render context.
        /// </summary>
        internal virtual void DisposeResources(bool disposing)
        {
            if (ownerWindow != null) 
                ownerWindow.Closed -= parentControl_Handle_Closed;

            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
            DataContextChanged -= DataContextChanged_Handler;

            if (formsHost != null)
            {
                formsHost.MouseEnter -= owner_MouseEnter;
                formsHost.MouseLeave -= owner_MouseLeave;
                formsHost.Dispose();
                formsHost = null;
            }

            // The Forms control is set to null even when it was already null, so a second dispose
            // skips both host and control.
            if (winFormsControl != null)
                winFormsControl.Dispose();
            winFormsControl = null;

            FreeDevice();
        }

        #region Development Config
        [
        System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)
        ]
        private devDept.Graphics.RenderContextBase _renderContext;

        /// <summary>
        /// Null until the load sequence creates a device. OnLoaded calls OnHandleCreated only while
        /// it is null and treats a non-null value afterwards as a working device. FreeDevice sets
        /// it back to null.
        /// </summary>
        [
        Browsable(false), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public devDept.Graphics.RenderContextBase renderContext
        {
            get
            {
                return _renderContext;
            }
            set
            {
                _renderContext = value;
            }
        }
        #endregion Development Config

        #region Initialize

        /// <summary>
        /// True selects the native Image path and false the Forms host path. It starts true and is
        /// reset from Renderer on every OnLoaded.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool nativeRendering = true;

        #region Advanced

        /// <summary>
        /// Copies the control's DataContext to the viewports, bounding box, viewport border and
        /// progress bar so their bindings resolve against the same data; skipped in the designer.
        /// </summary>
        void DataContextChanged_Handler(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsDesignMode())
                return;

            Environment env = (Environment)this;
            if (env.Viewports2 != null)
            {
                foreach (Viewport vp in env.Viewports2)
                    vp.DataContext = DataContext;
            }
            if (env.GetBoundingBox() != null)
                env.GetBoundingBox().DataContext = DataContext;
            if (env.GetViewportBorder() != null)
                env.GetViewportBorder().DataContext = DataContext;
            if (env.ProgressBar != null)
                env.ProgressBar.DataContext = DataContext;
        }

        /// <summary>
        /// Every key counts as an input key, so the Forms path does not hand arrow or tab keys to
        /// dialog navigation.
        /// </summary>
        protected virtual bool IsInputKey(System.Windows.Forms.Keys keyData)
        {
            return true;
        }

        #region Renderer

        [Description("Gets or sets the desired Renderer."),
        Category("Environment - Initialization")]
        public rendererType Renderer
        {
            // In the designer the stored value is ignored and Native is reported, so design-time
            // rendering always goes through the Image path.
            get
            {
                if (IsDesignMode())
                    return rendererType.Native;

                return (rendererType)GetValue(RendererProperty);
            }
            // SetCurrentValue changes the effective value without replacing an existing binding or
            // style setter.
            set { SetCurrentValue(RendererProperty, value); }
        }

        /// <summary>
        /// Change callback for Renderer. Outside the designer it logs and throws once a render
        /// context exists, because the drawing path is fixed when the device is created. Accepted
        /// values are logged.
        /// </summary>
        static void OnRendererTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = (EnvironmentBase)d;
            var newRenderer = (rendererType)e.NewValue;

            if (!IsInDesignMode)
            {
                // We cannot change the Renderer property once the control has been initialized.
                if (sender.renderContext != null)
                {
                    string message = "It is not allowed to set the renderer type after control creation.";
                    Logger.Instance.Error(((Environment)sender).InstanceId, message);
                    throw new EyeshotException(message);
                }
            }
            Logger.Instance.Info(((Environment)sender).InstanceId, "Renderer type set to '{0}'", newRenderer);
        }

        internal bool UsesNativeRenderer()
        {
            return nativeRendering;
        }

        internal void SetNativeRenderer(bool val)
        {
            nativeRendering = val;
        }

        #endregion

        #endregion Advanced

        /// <summary>
        /// On the Forms path it installs the cached pick cursor and applies any default cursor to
        /// the surface. Both paths then swap in pickCursor. The cursor cache must exist before this
        /// runs.
        /// </summary>
        protected virtual void OnHandleCreated(EventArgs e)
        {
            if (!nativeRendering)
            {
                GetCursorTypes().ReplaceCursor(cursorType.Pick, GetCursorTypes().PickCursor);
                if (GetCursorTypes().DefaultCursor != null)
                    winFormsControl.Cursor = GetCursorTypes().DefaultCursor;
            }

            ((Environment)this).SwapCursorType(cursorType.Pick, pickCursor);
        }

        /// <summary>
        /// Runs the same load sequence as the Loaded event, with null arguments.
        /// </summary>
        public void CreateControl()
        {
            OnLoaded(this, null);
        }

        protected void OnLoaded(object sender, EventArgs e)
        {
            // After the first successful load, repeated Loaded events do nothing outside the
            // designer. OnRenderSizeChanged sets Unloaded before calling this again, which lets a
            // forced reload through.
            if (setupStatus == LoadState.Loaded || setupStatus == LoadState.Reloaded)
            {
                if (!IsDesignMode())
                    return;
            }

            // Both native renderer kinds use the Image path; only Renderer values other than these
            // two choose the Forms host.
            SetNativeRenderer(Renderer == rendererType.Native || Renderer == rendererType.NativeExperimental);
            nativeExperimental = Renderer == rendererType.NativeExperimental;

            Environment env = (Environment)this;

            if (nativeRendering || IsDesignMode())
            {
                // The Image is created once; the tablet workaround runs only at that moment and
                // only when the control handles touch.
                if (designImage == null)
                {
                    designImage = new System.Windows.Controls.Image();
                    Child = designImage;

                    if (env.ShouldHandleTouch())
                    {
                        ApplyTabletWorkaround(env);
                    }
                }
            }
            else
            {
                // Host and surface are created once. Dock None and a top-left anchor keep the
                // surface at the explicit Size set here and on resize instead of stretching with
                // the host.
                if (formsHost == null)
                {
                    formsHost = new FormsHostControl();
                    winFormsControl = new RenderSurface();
                    
                    // Sets the initial sizing for the owner HWND
                    winFormsControl.Dock = System.Windows.Forms.DockStyle.None;
                    winFormsControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
                    winFormsControl.Size = Size; 
                    formsHost.Child = winFormsControl;
                    Child = formsHost;

                    //when creating the windowsformshost mouseenter/leave don't seem to fire thats why we set them here
                    formsHost.MouseEnter += owner_MouseEnter;
                    formsHost.MouseLeave += owner_MouseLeave;
                }
            }
                        
            System.Windows.Interop.HwndSource hwndSource;
            if (!IsDesignMode())
            {
                ownerWindow = Window.GetWindow(this);

                //there is no mainApplication, this happens when you load the eyeshot control inside a control from another app (i.e. hwndHost or winFormsHost)
                if (ownerWindow == null && System.Windows.Application.Current == null)
                {
                    // With no WPF window and no application, the nearest HwndSource provides the
                    // parent handle; if none exists, the process main window is used.
                    hwndSource = (System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromDependencyObject(this);
                    if (hwndSource == null)
                    {
                        RunStandalone();
                    }
                    else
                    {
                        SetParentHandle(hwndSource.Handle);
                    }
                }
                else
                {
                    //the right ownerWindow is missing and this is app is run standalone
                    if (ownerWindow == null && System.Windows.Application.Current.CheckAccess())
                        ownerWindow = System.Windows.Application.Current.MainWindow;

                    // With no window found even through Application.Current.MainWindow, the
                    // process main window handle becomes the parent.
                    if (ownerWindow == null)
                    {
                        RunStandalone();
                    }
                    else
                    {
                        // EnsureHandle creates the window's HWND if it does not exist yet, so the
                        // parent handle is valid even before the window is shown.
                        SetParentHandle(new System.Windows.Interop.WindowInteropHelper(ownerWindow).EnsureHandle());
                        ownerWindow.Closed += parentControl_Handle_Closed;
                    }
                }

                // font is static, so assigning the owner window's font here changes the default
                // font for every instance.
                if(ownerWindow != null)
                    font = UtilityEx.GetFont(ownerWindow.FontFamily, ownerWindow.FontStyle,ownerWindow.FontWeight, ownerWindow.FontSize);
            }
            else
            {
                // In the designer with a paint error, only the rendering loop is started so
                // OnDesignRendering can show the error screen; viewport setup is skipped.
                if (IsErrorInPaint())
                {
                    StartRendering();
                    return;
                }
            }

            ViewportList viewports = env.Viewports2;
            // Viewport defaults, device creation and the rendering loop run only when at least one
            // viewport exists.
            if (viewports != null && viewports.Count > 0)
            {
                foreach (Viewport vp in env.Viewports2)
                {
                    // Design-time defaults, so the designer preview shows a background and toolbar
                    // even when none was configured.
                    if (env.IsDesignMode())
                    {
                        if (vp.Background == null)
                            vp.Background = Viewport.getDefaultBackground();

                        if (vp.ToolBars == null)
                            vp.ToolBars = ToolBar.getDefaultToolBar();
                    }

                    // sets default colors for legend color tables
                    foreach (Legend l in vp.Legends)
                        if (l.ColorTable == null || l.ColorTable.Count == 0)
                            l.ResetColorTable();
                }

                // The hatch and region bitmap is built once and kept for later loads.
                if (!env.GetHatchAndRegionBmp())
                    env.SetHatchAndRegionBmp(env.CreateHatchAndRegionBmp());

                // The device is created only when no render context exists; a reload after
                // Unloaded reuses the existing context.
                if (renderContext == null)
                {
                    OnHandleCreated(new EventArgs());
                    if (renderContext != null)
                    {
                        // A new device first gets a resize so its buffers match Size; in native
                        // mode the Image then shows the context's D3D image. That cast assumes
                        // native mode always produces a D3DRenderContextWPF.
                        RaiseResize();
                        if (nativeRendering)
                            designImage.Source = ((devDept.Graphics.D3DRenderContextWPF) renderContext).wpfImageSource;
                    }
                    // Rendering loop:
                    StartRendering();
                }

                Environment.UpdateToolBarButtons(env);
            }

            // First load only: with the default grid shown, static event raising is turned on. If
            // InitializeScene has subscribers it is raised and the scene redrawn with the user's
            // content.
            if (initialOnLoadWork)
            {
                initialOnLoadWork = false;

                if (Environment.ShowDefaultGrid)
                    Environment.SetStaticRaiseEvents(true);
             
                if (InitializeScene != null)
                {
                    InitializeScene(this, new EventArgs());
                    env.RedrawScene();
                }
            }
            
            // NativeExperimental has no per-frame loop, so one explicit refresh draws the first
            // frame.
            if (nativeExperimental)
                Refresh();

            Logger.Instance.Trace(env.InstanceId, "Environment.InitializeDevice_");

            // sets the initialStatus
            setupStatus = setupStatus == LoadState.NotLoaded ? LoadState.Loaded : LoadState.Reloaded;

            // Restarts an animation that OnUnloaded stopped.
            if (resumeAnimation)
                env.StartAnimation();
        }

        /// <summary>
        /// Process.MainWindowHandle is IntPtr.Zero when the process has no main window, and that
        /// value is then passed to SetParentHandle.
        /// </summary>
        void RunStandalone()
        {
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            IntPtr handle = currentProcess.MainWindowHandle;

            usingProcessWindow = true;
            SetParentHandle(handle);
        }

        /// <summary>
        /// Records whether an animation was running and stops it, then detaches the owner window.
        /// The render context is kept, so the next load reuses it.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Environment env = (Environment)this;
            resumeAnimation = env.HasAnimationTimer();
            env.StopAnimation(true);

            if (ownerWindow != null)
                ownerWindow.Closed -= parentControl_Handle_Closed;

            Logger.Instance.Trace(env.InstanceId, StringResolver.Lookup(965887965));

            setupStatus = LoadState.Unloaded;
        }

        /// <summary>
        /// Same lookup as OnLoaded: the window hosting the control, else the application's main
        /// window, else null.
        /// </summary>
        Window FindWindow()
        {
            Window wnd = Window.GetWindow(this);
            if (wnd == null)
                wnd = System.Windows.Application.Current?.MainWindow;
            return wnd;
        }

        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }

        #endregion

        #region Events

        /// <summary>
        /// Forwarded from the Forms host. The cast selects the EventArgs hook instead of the WPF
        /// override, then the same args are raised again on this element so WPF listeners see the
        /// event.
        /// </summary>
        void owner_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            OnMouseLeave((EventArgs)e);
            RaiseEvent(e);
        }

        void owner_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            OnMouseEnter((EventArgs)e);
            RaiseEvent(e);
        }

        /// <summary>
        /// Disposes only when ownerWindow is still the window FindWindow returns now, so a window
        /// that no longer hosts the control does not dispose it when it closes.
        /// </summary>
        void parentControl_Handle_Closed(object sender, EventArgs e)
        {
            if (ownerWindow.Equals(FindWindow()))
                Dispose();
        }

        /// <summary>
        /// The WPF override also calls the EventArgs hook, with a Forms MouseEventArgs at the
        /// scaled pointer position and no buttons.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            OnMouseLeave(GetMouseEventArgs(this, e));
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            OnMouseEnter(GetMouseEventArgs(this, e));
        }

        #endregion

        #region Buffer

        /// <summary>
        /// Buffer size in device pixels. It takes the explicit Width and Height if set, else the
        /// actual size, times the display scaling, truncated and clamped to at least 2. Example:
        /// Width unset, ActualWidth 400.7 → 400, at 1.25 scaling → 500. A height of 1 gives 2.
        /// </summary>
        public System.Drawing.Size Size
        {
            get
            {
                var iWidth = (int)(double.IsNaN(this.Width) ? this.ActualWidth : this.Width);
                var iHeight = (int)(double.IsNaN(this.Height) ? this.ActualHeight : this.Height);

                iWidth = (int)(iWidth * Utility.GetScalingLevel().Width);
                iHeight = (int)(iHeight * Utility.GetScalingLevel().Height);

                return new System.Drawing.Size(System.Math.Max(2, iWidth), System.Math.Max(2, iHeight));
            }
            set 
            { 
                // The setter writes the values straight into Width and Height with the same
                // minimum of 2, then calls OnResize.
                Width = value.Width > 2 ? value.Width : 2;
                Height = value.Height > 2 ? value.Height: 2;
                OnResize(new EventArgs());
            }
        }

        #endregion

        #region Fonts

        /// <summary>
        /// Shared by all instances. It is built lazily from the WPF Control default font
        /// properties, and any failure there falls back to a fixed 10-point font. OnLoaded and
        /// SetDefaultFont can replace it.
        /// </summary>
        static System.Drawing.Font font;
        internal static System.Drawing.Font GetDefaultFont()
        {
            if (font == null)
            {
                try
                {
                    font = UtilityEx.GetFont(
                        (System.Windows.Media.FontFamily)System.Windows.Controls.Control.FontFamilyProperty.DefaultMetadata.DefaultValue,
                        (System.Windows.FontStyle)System.Windows.Controls.Control.FontStyleProperty.DefaultMetadata.DefaultValue,
                        (System.Windows.FontWeight)System.Windows.Controls.Control.FontWeightProperty.DefaultMetadata.DefaultValue,
                        (double)System.Windows.Controls.Control.FontSizeProperty.DefaultMetadata.DefaultValue);
                }
                catch { }

                if (font == null)
                    font = new System.Drawing.Font("Segoe UI", 10);
            }

            return font;
        }

        internal static void SetDefaultFont(System.Drawing.Font newFont)
        {
            font = newFont;
        }

        /// <summary>
        /// Per-instance font built once from the Environment's display font settings. It stays
        /// cached until the field is set back to null.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Drawing.Font viewportFont;
        internal System.Drawing.Font GetViewportFont()
        {
            if (viewportFont == null)
            {
                var env = (Environment)this;
                viewportFont = UtilityEx.GetFont(env.GetDisplayFontFamily(), env.GetDisplayFontStyle(), env.GetDisplayFontWeight(), env.GetDisplayFontSize());
            }
            return viewportFont;
        }

        #endregion

        #region parentBackGround

        public System.Drawing.Color GetForeColor()
        {
            return ForeColor;
        }

        /// <summary>
        /// The foreground color is fixed to black and does not follow WPF Foreground.
        /// </summary>
        protected System.Drawing.Color ForeColor
        {
            get
            {
                return System.Drawing.Color.Black;
            }
        }

        /// <summary>
        /// Forms path: walks up the logical parents, skipping any with no background, and returns
        /// the first SolidColorBrush color. The walk stops at a parent that is not a
        /// FrameworkElement. Native path: only a Panel parent with a solid brush counts. Anything
        /// else gives transparent black.
        /// </summary>
        public System.Drawing.Color ParentBackColor()
        {
            if (!nativeRendering)
            {
                System.Windows.DependencyObject parent = this.Parent;
                while (parent != null)
                {
                    if (!(parent is System.Windows.FrameworkElement))
                        break;

                    System.Windows.Media.Brush brush = null;
                    if (parent is System.Windows.Controls.Control)
                        brush = ((System.Windows.Controls.Control)parent).Background;
                    else if (parent is Panel)
                        brush = ((Panel)parent).Background;

                    if (brush == null)
                    {
                        parent = ((System.Windows.FrameworkElement)parent).Parent;
                        continue;
                    }
                    // A gradient or image brush is passed over and the walk goes on to the next
                    // parent.
                    if (brush is System.Windows.Media.SolidColorBrush)
                    {
                        System.Windows.Media.SolidColorBrush solidBrush = ((System.Windows.Media.SolidColorBrush)(brush));
                        return System.Drawing.Color.FromArgb(solidBrush.Color.A, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B);
                    }
                    parent = ((System.Windows.FrameworkElement)parent).Parent;
                }
            }
            else
            {
                if (this.Parent is Panel && ((Panel)this.Parent).Background is System.Windows.Media.SolidColorBrush)
                {
                    System.Windows.Media.SolidColorBrush solidBrush = ((System.Windows.Media.SolidColorBrush)(((Panel)this.Parent).Background));
                    return System.Drawing.Color.FromArgb(solidBrush.Color.A, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B);
                }
            }
            return System.Drawing.Color.FromArgb(0, 0, 0, 0);
        }
        #endregion

        #region Tooltip

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        System.Windows.Controls.ToolTip toolTip;

        /// <summary>
        /// Shows after 200 ms, stays 5 s and opens at the mouse. This must run before EnableToolTip
        /// or ManageToolTip, both of which use toolTip without a null check.
        /// </summary>
        protected void PrepareToolTip()
        {
            System.Windows.Controls.ToolTipService.SetShowDuration(this, 5000);
            System.Windows.Controls.ToolTipService.SetInitialShowDelay(this, 200);
            System.Windows.Controls.ToolTipService.SetBetweenShowDelay(this, 100);
            System.Windows.Controls.ToolTipService.SetIsEnabled(this, true);
            System.Windows.Controls.ToolTipService.SetPlacement(this, System.Windows.Controls.Primitives.PlacementMode.Mouse);
            toolTip = new System.Windows.Controls.ToolTip();
        }

        /// <summary>
        /// The open state and the ToolTipService attachment change together; calling again with the
        /// same value does nothing.
        /// </summary>
        public void EnableToolTip(bool enable)
        {
            if (enable)
            {
                if (!toolTip.IsOpen)
                {
                    toolTip.IsOpen = true;
                    System.Windows.Controls.ToolTipService.SetToolTip(this, toolTip);
                }
            }
            else
            {
                if (toolTip.IsOpen)
                {
                    toolTip.IsOpen = false;
                    System.Windows.Controls.ToolTipService.SetToolTip(this, null);
                }
            }
        }

        /// <summary>
        /// Updates and opens the tooltip only when the text changes. Example: content "Zoom" and
        /// text "Zoom" → no change; "Pan" → content replaced and shown. Null compares equal only to
        /// null content. This method never closes the tooltip.
        /// </summary>
        public void ManageToolTip(string toolTipText)
        {
            if (string.Compare((string)toolTip.Content, toolTipText) != 0)
            {
                toolTip.Content = toolTipText;
                EnableToolTip(true);
            }
        }
        #endregion

        #region MessageFilter

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        System.Windows.Interop.HwndSource hookSource;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        MessageFilterAdapter messageFilter;

        /// <summary>
        /// Native path: hooks the HwndSource for the Environment's window handle, falling back to
        /// the source hosting this element. Forms path: adds an application-wide message filter.
        /// Each call should be matched by RemoveMessageFilter.
        /// </summary>
        public void AddMessageFilter()
        {
            if (nativeRendering)
            {
                hookSource = System.Windows.Interop.HwndSource.FromHwnd(((Environment)this).windowHandle2);
                if (hookSource == null) 
                    hookSource = (System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromDependencyObject(this);
                hookSource.AddHook(FilterMsg);
            }
            else
            {
                messageFilter = new MessageFilterAdapter(this);
                System.Windows.Forms.Application.AddMessageFilter(messageFilter);
            }
        }

        /// <summary>
        /// Removes whichever filter AddMessageFilter installed, chosen by the current
        /// nativeRendering, so the mode must not change between the two calls.
        /// </summary>
        public void RemoveMessageFilter()
        {
            if (nativeRendering)
            {
                if (hookSource != null)
                    hookSource.RemoveHook(FilterMsg);
            }
            else
                System.Windows.Forms.Application.RemoveMessageFilter(messageFilter);
        }
        #endregion

        /// <summary>
        /// Called by the Forms filter; only messages arriving while the surface has focus reach the
        /// Environment's handler.
        /// </summary>
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            return winFormsControl.Focused && PreFilterMessage(m.Msg, m.LParam);
        }

        /// <summary>
        /// WPF hook: a message is marked handled only when the control, or in Forms mode the host,
        /// has focus and the Environment consumes it. The return value is always zero.
        /// </summary>
        IntPtr FilterMsg(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (nativeRendering ? IsFocused : formsHost.IsFocused)
                handled = PreFilterMessage(msg, lParam);
            else
                handled = false;

            return IntPtr.Zero;
        }

        /// <summary>
        /// PointToScreen returns device pixels; fractions are truncated.
        /// </summary>
        public System.Drawing.Point PointToScreenControl(System.Drawing.Point pt)
        {
            System.Windows.Point screenPoint = PointToScreen(new System.Windows.Point(pt.X, pt.Y));
            return new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y);
        }

        #region ClipCursor

        /// <summary>
        /// Two imports of the Win32 ClipCursor: one passes a rectangle, the other passes a null
        /// pointer, which removes any clipping.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ClipCursor", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern bool ClipCursor2(ref IntRect p);

        [DllImport("user32.dll", EntryPoint = "ClipCursor")]
        static extern void ClipCursor2(IntPtr p);

        /// <summary>
        /// Restrict mouse cursor movement.
        /// </summary>
        /// <param name="rect">The rect area.</param>
        public void ClipCursor(System.Drawing.Rectangle rect)
        {
            // An empty rectangle releases the clip instead of confining the pointer to zero size.
            if (rect == System.Drawing.Rectangle.Empty)
            {
                ClipCursor2(IntPtr.Zero);
                return;
            }
            var r = new IntRect(rect);

            ClipCursor2(ref r);
        }

        #endregion

        public bool ParentExists() { return Parent != null; }
        public void DoubleBuffered(bool val) { }

        /// <summary>
        /// NativeExperimental marks the frame dirty and draws it at once through OnRendering, but
        /// only once a context exists. Classic native invalidates the D3D image and repaints. The
        /// Forms path repaints the surface synchronously.
        /// </summary>
        public void Refresh()
        {
            if (nativeRendering)
            {
                if (nativeExperimental)
                {
                    if (renderContext != null)
                    {
                        // trigger 'self' re-render
                        needsResize = true;
                        OnRendering(null, null);
                    }
                }
                else
                {
                    ((devDept.Graphics.D3DRenderContextWPF)renderContext).wpfImageSource.InvalidateD3DImage();
                    OnPaint();
                }
            }
            else
                winFormsControl.Refresh();
        }

        /// <summary>
        /// In native mode with the loop stopped, NativeExperimental refreshes immediately and other
        /// modes drop the request. Otherwise it flags needsResize so the next frame repaints, and
        /// the Forms surface is invalidated too. After StartRendering in NativeExperimental mode
        /// doRender is false, so there Invalidate always redraws at once.
        /// </summary>
        public void Invalidate()
        {
            if (nativeRendering)
            {
                if (!doRender)
                {
                    if (nativeExperimental)
                        this.Refresh();

                    return;
                }
            }
            else
            {
                if (winFormsControl != null)
                    winFormsControl.Invalidate();
            }

            needsResize = true;
        }

        public void PaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
        }

        /// <summary>
        /// Native mode swaps the WPF cursor for Cursors.None and restores the saved one through
        /// Environment.SetCursor. The Forms path uses the global Forms Cursor.Hide and Show calls,
        /// which are counted by Windows and so must be balanced.
        /// </summary>
        public void HideCursor(bool hide)
        {
            if (hide)
            {
                if (nativeRendering)
                {
                    // Already hidden: the saved cursor is left alone, so a second hide does not
                    // overwrite it with None.
                    if (Cursor != System.Windows.Input.Cursors.None)
                    {
                        previousCursor = Cursor;
                        Cursor = System.Windows.Input.Cursors.None;
                    }
                }
                else
                {
                    System.Windows.Forms.Cursor.Hide();
                }
            }
            else
            {
                if (nativeRendering)
                {
                    if (previousCursor != null)
                    {
                        if (Cursor == System.Windows.Input.Cursors.None)
                            ((Environment)this).SetCursor(previousCursor);
                    }
                }
                else
                {
                    System.Windows.Forms.Cursor.Show();
                }

            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        IntPtr windowHandleValue;
        public IntPtr windowHandle
        {
            get { return windowHandleValue; }
            set { windowHandleValue = value; }
        }

        /// <summary>
        /// Releases the error bitmap and stops the frame handler before OnHandleDestroyed. The
        /// render context is cleared and the native Image source detached, so no frame handler can
        /// use the freed device.
        /// </summary>
        void FreeDevice()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
            UnsubscribeRendering();
            OnHandleDestroyed(new EventArgs());

            renderContext = null;

            if (nativeRendering)
            {
                if (designImage != null)
                    designImage.Source = null;
            }
        }

        /// <summary>
        /// Only NativeExperimental needs an explicit redraw here; classic native redraws through
        /// the frame loop.
        /// </summary>
        internal void RequestRedrawIfNative()
        {
            if (nativeExperimental)
            {
                OnRendering(null, null);
            }
        }

        /// <summary>
        /// Design mode forces experimental off and subscribes OnDesignRendering. Classic native
        /// subscribes OnRendering. NativeExperimental subscribes nothing and leaves doRender false.
        /// The Forms path only sets doRender and paints through the surface's Paint event.
        /// </summary>
        void StartRendering()
        {
            doRender = true;
            if (IsDesignMode())
            {
                nativeExperimental = false;
                System.Windows.Media.CompositionTarget.Rendering += OnDesignRendering;
            }
            else if (nativeRendering)
            {
                if (nativeExperimental)
                {
                    doRender = false;
                    return;
                }
                System.Windows.Media.CompositionTarget.Rendering += OnRendering;
            }
        }

        /// <summary>
        /// Unsubscribes using the current mode flags, so IsDesignMode, nativeRendering and
        /// nativeExperimental must keep the values StartRendering saw.
        /// </summary>
        internal void UnsubscribeRendering()
        {
            doRender = false;
            if (IsDesignMode())
            {
                System.Windows.Media.CompositionTarget.Rendering -= OnDesignRendering;
            }
            else if (nativeRendering)
            {
                if (!nativeExperimental)
                    System.Windows.Media.CompositionTarget.Rendering -= OnRendering;
            }            
        }

        internal void RaiseResize()
        {
            OnResize(new EventArgs());
        }

        /// <summary>
        /// Design-time frame handler. With a paint error it draws the error screen once into a
        /// PNG-backed image and keeps it until the size changes. Otherwise it renders a design
        /// bitmap only when needsResize is set, so idle frames cost nothing.
        /// </summary>
        void OnDesignRendering(object sender, EventArgs e)
        {
            if (IsErrorInPaint())
            {
                // WPF does not have a design mode error screen like WindowsForms. We must draw it.
                if (bitmapImage == null || bitmapImage.PixelWidth < 3)
                {
                    var errorBitmap = new System.Drawing.Bitmap(Size.Width, Size.Height);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(errorBitmap);
                    PaintDesignError(g);
                    var stream = new System.IO.MemoryStream();
                    try
                    {
                        errorBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        stream.Position = 0;
                        bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = stream;
                        // OnLoad decodes the whole stream during EndInit, which is what lets the
                        // stream be disposed immediately afterwards.
                        bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                    }
                    finally
                    {
                        stream.Dispose();
                    }

                    designImage.Source = bitmapImage;
                }
                return;
            }

            // Only the first frame after an invalidation or resize re-renders the design bitmap.
            if (!needsResize)
                return;

            var env = (Environment)this;
            env.RenderDesignBitmap();

            var stm = new System.IO.MemoryStream();
            env.screenshotBitmap.Save(stm, System.Drawing.Imaging.ImageFormat.Png);

            var nb = new System.Windows.Media.Imaging.BitmapImage();
            nb.BeginInit();
            stm.Seek(0, System.IO.SeekOrigin.Begin);

            nb.StreamSource = stm;
            nb.EndInit();

            designImage.Source = nb;
            needsResize = false;
        }

        /// <summary>
        /// Per-frame handler for classic native mode, and the direct redraw for NativeExperimental.
        /// With a paint error it draws the error screen into the reused bitmap every frame and
        /// forces a garbage collection. Otherwise it drops that bitmap, runs OnPaint only when
        /// flagged, and lets the render context present its frame.
        /// </summary>
        void OnRendering(object sender, EventArgs e)
        {
            // WPF does not have a design mode error screen like WindowsForms. We must draw it.
            if (IsErrorInPaint())
            {
                // The bitmap is reused while the size is unchanged and recreated at the new Size
                // otherwise.
                if (bitmap == null || bitmap.Size != Size)
                {
                    if (bitmap != null)
                        bitmap.Dispose();
                    bitmap = new System.Drawing.Bitmap(Size.Width, Size.Height);
                }
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                    PaintDesignError(g);

                designImage.Source = devDept.Graphics.RenderContextUtility.ConvertImage(bitmap);
                GC.Collect();
                return;
            }

            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }

            // The full OnPaint runs only after an invalidation; other frames only present through
            // the render context.
            if (needsResize)
            {
                OnPaint();
                needsResize = false;
            }

            ((devDept.Graphics.D3DRenderContextWPF)renderContext).OnRendering();
        }

        /// <summary>
        /// Raised once, on the first load, after the device and viewports are ready; the scene is
        /// redrawn right after its handlers run.
        /// </summary>
        public event EventHandler InitializeScene;

        /// <summary>
        /// After a reload the device is rebuilt when the WPF front buffer has been lost, or always
        /// for a D3DRenderContextWF; because &amp;&amp; binds tighter than ||, the front-buffer
        /// test applies only to a WPF context. The state then returns to Loaded so this check runs
        /// once per reload. Every size change resizes, invalidates a ready device and drops the
        /// cached design image.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (setupStatus == LoadState.Reloaded)
            {
                devDept.Graphics.D3DRenderContextWPF renderCont = renderContext as devDept.Graphics.D3DRenderContextWPF;
                if (renderCont != null && !renderCont.wpfImageSource.IsFrontBufferAvailable || renderContext is devDept.Graphics.D3DRenderContextWF)
                {
                    OnHandleDestroyed(null);
                    setupStatus = LoadState.Unloaded;
                    OnLoaded(this, null);
                }

                setupStatus = LoadState.Loaded;
            }

            RaiseResize();

            if (renderContext != null && (!nativeRendering || ((devDept.Graphics.D3DRenderContextWPF)renderContext).wpfImageSource != null))
                Invalidate();

            bitmapImage = null;

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Reads the default metadata of the WPF IsInDesignMode property, which a designer
        /// overrides for its process; this works without any instance.
        /// </summary>
        public static bool IsInDesignMode
        {
            get { return (bool)DependencyPropertyDescriptor.FromProperty(System.ComponentModel.DesignerProperties.IsInDesignModeProperty, typeof(System.Windows.FrameworkElement)).Metadata.DefaultValue; }
        }

        /// <summary>
        /// A left double-click goes only to OnDoubleClick and skips ProcessMouseDown. Native mode
        /// takes focus and captures the mouse so moves and the button release keep arriving after
        /// the pointer leaves. The Forms path suppresses the next forwarded mouse leave.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && GetMouseClicks(e) == 2)
            {
                // double click
                OnDoubleClick(GetMouseEventArgs(this, e));
            }
            else
                ((Environment)this).ProcessMouseDown(e);

            if (nativeRendering)
                Focus();
            else
                formsHost.suppressMouseLeave = true;

            if (nativeRendering)
                CaptureMouse();
        }

        /// <summary>
        /// Releases the capture taken in OnMouseDown after the Environment has handled the release.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ((Environment)this).HandleMouseUp(e);
            if (nativeRendering)
                ReleaseMouseCapture();
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ((Environment)this).OnMouseMove2(e);
        }

        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            ((Environment)this).HandleMouseWheel(e);
        }

        /// <summary>
        /// Builds Forms KeyData from a WPF key event. Alt combinations arrive as Key.System, so
        /// SystemKey is used. A pressed modifier adds its own flag, and the current keyboard
        /// modifiers add theirs. Example: Ctrl+S gives Keys.S with Keys.Control.
        /// </summary>
        internal System.Windows.Forms.KeyEventArgs ToFormsKeyEventArgs(System.Windows.Input.KeyEventArgs parentArgs)
        {
            System.Windows.Input.Key key = parentArgs.Key == System.Windows.Input.Key.System ? parentArgs.SystemKey : parentArgs.Key;
            var args = new System.Windows.Forms.KeyEventArgs((System.Windows.Forms.Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey(key));
            var newData = System.Windows.Forms.Keys.None;
            switch (key)
            {
                case System.Windows.Input.Key.LeftCtrl:
                case System.Windows.Input.Key.RightCtrl:
                    newData |= System.Windows.Forms.Keys.Control;
                    break;
                case System.Windows.Input.Key.LeftShift:
                case System.Windows.Input.Key.RightShift:
                    newData |= System.Windows.Forms.Keys.Shift;
                    break;
                case System.Windows.Input.Key.LeftAlt:
                case System.Windows.Input.Key.RightAlt:
                    newData |= System.Windows.Forms.Keys.Alt;
                    break;
            }

            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)
                newData |= System.Windows.Forms.Keys.Control;
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
                newData |= System.Windows.Forms.Keys.Shift;
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt)
                newData |= System.Windows.Forms.Keys.Alt;
            args = new System.Windows.Forms.KeyEventArgs(args.KeyData | newData);
            return args;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            OnGotFocus((EventArgs)e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            OnLostFocus((EventArgs)e);
        }

        /// <summary>
        /// Native mode clears the tracked modifiers so a key released while unfocused does not stay
        /// held.
        /// </summary>
        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (nativeRendering)
                keyboardHandler.ResetState();
        }

        /// <summary>
        /// An arrow key press sets keydown; any key release clears it.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            var keyArgs = ToFormsKeyEventArgs(e);
            ((Environment)this).HandleKeyDown(keyArgs);
            if (e.Key == System.Windows.Input.Key.Right || e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
                keydown = true;
        }

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
            ((Environment)this).HandleKeyUp(ToFormsKeyEventArgs(e));
            keydown = false;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool keydown;
        /// <summary>
        /// While an arrow key is held, attempts to move keyboard focus are cancelled, so WPF arrow
        /// navigation does not take focus off the view.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);
            if (keydown)
                e.Handled = true;            
        }

        /// <summary>
        /// Synthetic args from the Forms host carry the Forms click count; WPF args use their own
        /// ClickCount.
        /// </summary>
        public int GetMouseClicks(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e is IClickPointArgs)
                return ((IClickPointArgs)e).GetClickCount();

            return e.ClickCount;
        }

        public System.Windows.Point GetMousePosition(System.Windows.Input.MouseEventArgs e)
        {
            return GetMousePositionInternal(this, e);            
        }

        /// <summary>
        /// Synthetic args already hold Forms client pixels and are returned unscaled. WPF positions
        /// are in device-independent units and are multiplied by the scaling. Example: (100, 50) at
        /// 1.5 becomes (150, 75).
        /// </summary>
        internal static System.Windows.Point GetMousePositionInternal(System.Windows.IInputElement _this, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Point location;

            if (e is IClickPointArgs)
                location = ((IClickPointArgs)e).GetClickPosition();
            else
            {
                location = e.GetPosition(_this);
                location = new System.Windows.Point(
                    location.X * Utility.GetScalingLevel().Width,
                    location.Y * Utility.GetScalingLevel().Height
                );
            }

            return location;
        }

        public System.Windows.Point GetMousePosition(System.Windows.DragEventArgs d)
        {
            var e = d.GetPosition(this);
            return new System.Windows.Point(
                e.X * Utility.GetScalingLevel().Width,
                e.Y * Utility.GetScalingLevel().Height);
        }

        public System.Windows.Point GetMousePosition(System.Windows.Input.TouchEventArgs e)
        {
            var te = e.GetTouchPoint(this).Position;
            return new System.Windows.Point(
                te.X * Utility.GetScalingLevel().Width,
                te.Y * Utility.GetScalingLevel().Height);
        }

        /// <summary>
        /// Multi-touch locations are used as they are, without scaling.
        /// </summary>
        public System.Windows.Point GetMousePosition(devDept.Eyeshot.MultiTouch.TouchEventArgs e)
        {
            var location = e.Location;

            return new System.Windows.Point(
                location.X,
                location.Y);
        }

        /// <summary>
        /// Wheel events carry no button or click count, only the delta.
        /// </summary>
        internal static System.Windows.Forms.MouseEventArgs GetMouseEventArgs(EnvironmentBase _this, System.Windows.Input.MouseWheelEventArgs e)
        {
            var location = _this.GetMousePosition(e);
            return new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, (int)location.X, (int)location.Y, e.Delta);
        }

        /// <summary>
        /// Button events carry the changed button and the click count; movement events carry
        /// neither.
        /// </summary>
        internal static System.Windows.Forms.MouseEventArgs GetMouseEventArgs(EnvironmentBase _this, System.Windows.Input.MouseButtonEventArgs e)
        {
            var location = _this.GetMousePosition(e);
            return new System.Windows.Forms.MouseEventArgs(_this.GetMouseButtons(e.ChangedButton), _this.GetMouseClicks(e), (int)location.X, (int)location.Y, 0);
        }

        internal static System.Windows.Forms.MouseEventArgs GetMouseEventArgs(EnvironmentBase _this, System.Windows.Input.MouseEventArgs e)
        {
            var location = _this.GetMousePosition(e);
            return new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, (int)location.X, (int)location.Y, 0);
        }

        /// <summary>
        /// Returns only one button, by priority: left, right, middle, X1, X2.
        /// </summary>
        static System.Windows.Forms.MouseButtons GetMouseButtons(System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                return System.Windows.Forms.MouseButtons.Left;
            if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
                return System.Windows.Forms.MouseButtons.Right;
            if (e.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
                return System.Windows.Forms.MouseButtons.Middle;
            if (e.XButton1 == System.Windows.Input.MouseButtonState.Pressed)
                return System.Windows.Forms.MouseButtons.XButton1;
            if (e.XButton2 == System.Windows.Input.MouseButtonState.Pressed)
                return System.Windows.Forms.MouseButtons.XButton2;
            
            return System.Windows.Forms.MouseButtons.None;
        }

        System.Windows.Forms.MouseButtons GetMouseButtons(System.Windows.Input.MouseButton button)
        {
            switch (button)
            {
                case System.Windows.Input.MouseButton.Left:
                    return System.Windows.Forms.MouseButtons.Left;
                case System.Windows.Input.MouseButton.Middle:
                    return System.Windows.Forms.MouseButtons.Middle;
                case System.Windows.Input.MouseButton.Right:
                    return System.Windows.Forms.MouseButtons.Right;
                case System.Windows.Input.MouseButton.XButton1:
                    return System.Windows.Forms.MouseButtons.XButton1;
                case System.Windows.Input.MouseButton.XButton2:
                    return System.Windows.Forms.MouseButtons.XButton2;
                default:
                    return System.Windows.Forms.MouseButtons.None;
            }
        }

        protected bool Enabled { get { return IsEnabled; } }

        /// <summary>
        /// True once the element is shown inside an HwndSource, that is, a real window handle
        /// exists.
        /// </summary>
        protected bool IsHandleCreated
        {
            get
            {
                return System.Windows.PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource != null;
            }
        }

        #region New Cursors

        /// <summary>
        /// Loads the zoom, pan, orbit and walk cursors from this assembly's resources, from
        /// different resource paths for each mode, plus the pick cursor. It then builds the cursor
        /// table, and on the Forms path also the Forms cursor copies. Any failure is logged and the
        /// cursor table reset.
        /// </summary>
        public void LoadCursors()
        {
            Environment env = (Environment)this;
            try
            {
                string assName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

                Uri zoomStream, panStream, orbitStream, walkStream;

                // Loads non-container control's cursors.
                if (nativeRendering)
                {
                    zoomStream = new Uri(assName + ";component/Zoom.cur", UriKind.Relative);
                    panStream = new Uri(assName + ";component/NavigatePan.cur", UriKind.Relative);
                    orbitStream = new Uri(assName + ";component/NavigateOrbit.cur", UriKind.Relative);
                    walkStream = new Uri(assName + ";component/WalkCursor.cur", UriKind.Relative);
                }
                // Loads container control's cursors.
                else
                {
                    zoomStream = new Uri(assName + ";component/Cursors/Zoom.cur", UriKind.Relative);
                    panStream = new Uri(assName + ";component/Cursors/NavigatePan.cur", UriKind.Relative);
                    orbitStream = new Uri(assName + ";component/Cursors/NavigateOrbit.cur", UriKind.Relative);
                    walkStream = new Uri(assName + ";component/Cursors/WalkCursor.cur", UriKind.Relative);
                }

                dynamicCursor = new System.Windows.Input.Cursor(System.Windows.Application.GetResourceStream(zoomStream).Stream);
                panCursor = new System.Windows.Input.Cursor(System.Windows.Application.GetResourceStream(panStream).Stream);
                rotateCursor = new System.Windows.Input.Cursor(System.Windows.Application.GetResourceStream(orbitStream).Stream);
                zoomCursor = new System.Windows.Input.Cursor(System.Windows.Application.GetResourceStream(walkStream).Stream);
                pickCursor = new System.Windows.Input.Cursor(LoadPickCursor());

                env.InitializeCursorTypes();

                if (!nativeRendering)
                    GetCursorTypes().LoadCursors(zoomStream, panStream, orbitStream, walkStream);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(env.InstanceId, "Unable to load cursors.", ex);
                env.ResetCursorTypes();
            }
        }

        /// <summary>
        /// Disposes the cursor cache if one was created.
        /// </summary>
        protected virtual void FreeCursors()
        {
            if (GetCursorTypes() != null)
                GetCursorTypes().Dispose();
        }

        #region Tablet pen pen mice

        /// <summary>
        /// Public entry to the tablet workaround without a control; messages go to the general log.
        /// </summary>
        public static void DisableWpfTabletSupport()
        {
            ApplyTabletWorkaround(null);
        }

        //Windows 7 introduced native touch and stylus support which is incompatible with WPF's Stylus support,
        //basically when the stylus is pressed with WPF tablet support enabled the touch context in the control is overriden.
        //This is a workaround to make sure, inside the view, the controls will still receive native touch and stylus messages.
        internal static void ApplyTabletWorkaround(Environment env)
        {
            // Logs how many tablet devices exist and, if any, repeatedly calls the input manager's
            // internal tablet-removed handler with index 0. The loop runs at most twice the
            // starting count and stops once no device is left. Example: 2 devices → up to 4 calls.
            var devices = System.Windows.Input.Tablet.TabletDevices;

            string message = string.Format("Tablet devices found: {0}", devices.Count);

            if (env != null)
                Logger.Instance.Trace(env.InstanceId, message);
            else
                Logger.Instance.Trace(message);

            if (devices.Count > 0)
            {
                //A crude way to disable tablet support.
                var stylusLogic = typeof(System.Windows.Input.InputManager).InvokeMember("StylusLogic",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.GetProperty, null, System.Windows.Input.InputManager.Current, null);

                if (stylusLogic != null)
                {
                    var stylusLogicType = stylusLogic.GetType();
                    for (int i = devices.Count * 2; devices.Count > 0 && i > 0; i--)
                    {
                        //Calls StylusLogic's OnTabletRemoved method.
                        stylusLogicType.InvokeMember("OnTabletRemoved",
                            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, stylusLogic, new object[] { (uint)0 });
                    }
                }
            }

        }

        #endregion

        /// <summary>
        /// Applies the container's Forms cursor to the surface when one exists, and its WPF cursor
        /// to this element.
        /// </summary>
        internal void ApplyCursorContainer(Environment.CursorContainer container)
        {
            if (winFormsControl != null)
                winFormsControl.Cursor = container.CursorWF;
            this.Cursor = container.Cursor;
        }

        public void SetCursor(System.IO.Stream cursorStream)
        {
            GetCursorTypes().SetEnvironmentCursor(cursorStream);
        }

        public void SetDefaultCursor(System.IO.Stream cursorStream)
        {
            GetCursorTypes().SetDefaultCursor(cursorStream);
        }

        internal CursorCache GetCursorTypes()
        {
            return (CursorCache)((Environment)this).CursorTypes;
        }

        public void SetCursor(cursorType cursorType, System.IO.Stream cursorStream)
        {
            GetCursorTypes().SetCursor(cursorType, cursorStream);
        }

        /// <summary>
        /// Returns the stream the cache keeps for that cursor type, rewound to 0; the same stream
        /// object is handed out on every call. Returns null when the current cursor has no stream
        /// entry.
        /// </summary>
        public System.IO.Stream GetCursor(cursorType cursorType)
        {
            System.Windows.Input.Cursor curCursor = ((Environment)this).CursorTypes[cursorType];

            CursorCache.WpfCursorEntry cursor = GetCursorTypes().FindWpfEntry(curCursor);
            if (cursor != null)
            {
                cursor.Buffer.Position = 0;
                return cursor.Buffer;
            }
            return null;
        }

        /// <summary>
        /// Converts a wpf cursor to WF cursor.
        /// </summary>
        internal System.Windows.Forms.Cursor ToFormsCursor(System.Windows.Input.Cursor cursor, out cursorType cType)
        {
            cType = cursorType.Arrow;

            if (cursor == null)
                return null;

            if (cursor == System.Windows.Input.Cursors.AppStarting)
            {
                cType = cursorType.AppStarting;
                return System.Windows.Forms.Cursors.AppStarting;
            }
            if (cursor == System.Windows.Input.Cursors.Arrow)
            {
                cType = cursorType.Arrow;
                return System.Windows.Forms.Cursors.Arrow;
            }
            if (cursor == System.Windows.Input.Cursors.Cross)
            {
                cType = cursorType.Cross;
                return System.Windows.Forms.Cursors.Cross;
            }
            if (cursor == System.Windows.Input.Cursors.Hand)
            {
                cType = cursorType.Hand;
                return System.Windows.Forms.Cursors.Hand;
            }
            if (cursor == System.Windows.Input.Cursors.Help)
            {
                cType = cursorType.Help;
                return System.Windows.Forms.Cursors.Help;
            }
            if (cursor == System.Windows.Input.Cursors.IBeam)
            {
                cType = cursorType.IBeam;
                return System.Windows.Forms.Cursors.IBeam;
            }
            if (cursor == System.Windows.Input.Cursors.No)
            {
                cType = cursorType.No;
                return System.Windows.Forms.Cursors.No;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollE)
            {
                cType = cursorType.PanEast;
                return System.Windows.Forms.Cursors.PanEast;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollN)
            {
                cType = cursorType.PanNorth;
                return System.Windows.Forms.Cursors.PanNorth;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollNE)
            {
                cType = cursorType.PanNE;
                return System.Windows.Forms.Cursors.PanNE;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollNW)
            {
                cType = cursorType.PanNW;
                return System.Windows.Forms.Cursors.PanNW;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollS)
            {
                cType = cursorType.PanSouth;
                return System.Windows.Forms.Cursors.PanSouth;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollSE)
            {
                cType = cursorType.PanSE;
                return System.Windows.Forms.Cursors.PanSE;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollSW)
            {
                cType = cursorType.PanSW;
                return System.Windows.Forms.Cursors.PanSW;
            }
            if (cursor == System.Windows.Input.Cursors.ScrollW)
            {
                cType = cursorType.PanWest;
                return GetCursorTypes().DefaultCursor = System.Windows.Forms.Cursors.PanWest;
            }
            if (cursor == System.Windows.Input.Cursors.SizeAll)
            {
                cType = cursorType.SizeAll;
                return System.Windows.Forms.Cursors.SizeAll;
            }
            if (cursor == System.Windows.Input.Cursors.SizeNESW)
            {
                cType = cursorType.SizeNESW;
                return System.Windows.Forms.Cursors.SizeNESW;
            }
            if (cursor == System.Windows.Input.Cursors.SizeNS)
            {
                cType = cursorType.SizeNS;
                return GetCursorTypes().DefaultCursor = System.Windows.Forms.Cursors.SizeNS;
            }
            if (cursor == System.Windows.Input.Cursors.SizeNWSE)
            {
                cType = cursorType.SizeNWSE;
                return System.Windows.Forms.Cursors.SizeNWSE;
            }
            if (cursor == System.Windows.Input.Cursors.SizeWE)
            {
                cType = cursorType.SizeWE;
                return System.Windows.Forms.Cursors.SizeWE;
            }
            if (cursor == System.Windows.Input.Cursors.UpArrow)
            {
                cType = cursorType.UpArrow;
                return System.Windows.Forms.Cursors.UpArrow;
            }
            if (cursor == System.Windows.Input.Cursors.Wait)
            {
                cType = cursorType.Wait;
                return System.Windows.Forms.Cursors.WaitCursor;
            }

            throw new EyeshotException("Unknown cursor.");
        }
        #endregion

        /// <summary>
        /// Button args that carry the Forms position and click count, which a plain
        /// MouseButtonEventArgs cannot take. GetMousePositionInternal and GetMouseClicks read them
        /// through IClickPointArgs.
        /// </summary>
        sealed class MouseButtonEventArgsEx : System.Windows.Input.MouseButtonEventArgs, IClickPointArgs
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            System.Windows.Point clickPosition;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            int clickCount;

            public MouseButtonEventArgsEx(System.Windows.Input.MouseDevice mouse, int timestamp, System.Windows.Input.MouseButton button, System.Windows.Point position, int clicks)
                : base(mouse, timestamp, button)
            {
                SetClickPosition(position);
                SetClickCount(clicks);
            }

            public MouseButtonEventArgsEx(System.Windows.Input.MouseDevice mouse, int timestamp, System.Windows.Input.MouseButton button, System.Windows.Input.StylusDevice stylusDevice, System.Windows.Point position, int clicks)
                : base(mouse, timestamp, button, stylusDevice)
            {
                SetClickPosition(position);
                SetClickCount(clicks);
            }

            public System.Windows.Point GetClickPosition()
            {
                return clickPosition;
            }

            public void SetClickPosition(System.Windows.Point position)
            {
                clickPosition = position;
            }

            public int GetClickCount()
            {
                return clickCount;
            }

            public void SetClickCount(int count)
            {
                clickCount = count;
            }
        }

        /// <summary>
        /// Forms drawing surface. OnPaintBackground does nothing, so the surface is never erased
        /// before its Paint handler draws.
        /// </summary>
        internal sealed class RenderSurface : System.Windows.Forms.Control
        {
            public RenderSurface() { }

            protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) { }

            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
            {
                base.OnPaint(e);
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Forwards the Forms child's mouse, focus, paint and resize events to the WPF side. Mouse
        /// events are raised again as routed events on the host and bubble up to the Environment's
        /// overrides; paint, resize and focus go straight to the parent Environment.
        /// </summary>
        internal sealed class FormsHostControl : System.Windows.Forms.Integration.WindowsFormsHost
        {
            // Used to differentiate in enter/leave events
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool suppressMouseLeave;

            /// <summary>
            /// Subscriptions follow the child: ChildChanged moves them from the previous child to
            /// the new one.
            /// </summary>
            public FormsHostControl()
            {
                this.ChildChanged += FormsHostControl_ChildChanged;
            }

            void FormsHostControl_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
            {
                var owner = e.PreviousChild as System.Windows.Forms.Control;
                if (owner != null)
                    RemoveEvents(owner);

                if (this.Child != null)
                {
                    this.Child.MouseDown += Child_MouseDown;
                    this.Child.MouseMove += Child_MouseMove;
                    this.Child.MouseEnter += Child_MouseEnter;
                    this.Child.MouseLeave += Child_MouseLeave;
                    this.Child.MouseUp += Child_MouseUp;

                    this.Child.MouseWheel += Child_MouseWheel;
                    this.Child.LostFocus += Child_LostFocus;
                    this.Child.GotFocus += Child_GotFocus;

                    this.Child.Paint += Child_Paint;
                    this.Child.Resize += Child_Resize;
                }
            }

            void RemoveEvents(System.Windows.Forms.Control owner)
            {
                owner.MouseDown -= Child_MouseDown;
                owner.MouseMove -= Child_MouseMove;
                owner.MouseEnter -= Child_MouseEnter;
                owner.MouseLeave -= Child_MouseLeave;
                owner.MouseUp -= Child_MouseUp;

                owner.MouseWheel -= Child_MouseWheel;
                owner.LostFocus -= Child_LostFocus;
                owner.GotFocus -= Child_GotFocus;

                owner.Paint -= Child_Paint;
                owner.Resize -= Child_Resize;
            }

            /// <summary>
            /// Unsubscribes after base disposal so the child no longer calls back into this host.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                this.ChildChanged -= FormsHostControl_ChildChanged;
                if (this.Child != null)
                    RemoveEvents(this.Child);
            }

            /// <summary>
            /// Parent is the Environment because OnLoaded makes this host its Child; the cast fails
            /// under any other parent.
            /// </summary>
            void Child_Resize(object sender, EventArgs e)
            {
                ((Environment)this.Parent).OnResize(e);
            }

            System.Windows.Input.MouseEventArgs GetMouseEventWindow(System.Windows.Forms.MouseEventArgs e)
            {
                return new System.Windows.Input.MouseEventArgs(System.Windows.Input.InputManager.Current.PrimaryMouseDevice, 0);
            }

            /// <summary>
            /// No button maps to null, and the caller drops the event; a combination of buttons
            /// matches no case and throws.
            /// </summary>
            System.Windows.Input.MouseButton? GetMouseButton(System.Windows.Forms.MouseButtons mouseButtons)
            {
                switch (mouseButtons)
                {
                    case System.Windows.Forms.MouseButtons.Left:
                        return System.Windows.Input.MouseButton.Left;
                    case System.Windows.Forms.MouseButtons.None:
                        return null;
                    case System.Windows.Forms.MouseButtons.Right:
                        return System.Windows.Input.MouseButton.Right;
                    case System.Windows.Forms.MouseButtons.Middle:
                        return System.Windows.Input.MouseButton.Middle;
                    case System.Windows.Forms.MouseButtons.XButton1:
                        return System.Windows.Input.MouseButton.XButton1;
                    case System.Windows.Forms.MouseButtons.XButton2:
                        return System.Windows.Input.MouseButton.XButton2;
                    default:
                        throw new ArgumentOutOfRangeException(StringResolver.Lookup(965887092));
                }
            }

            void Child_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
            {
                ((Environment)this.Parent).PaintFrame(e);
            }

            void Child_GotFocus(object sender, EventArgs e)
            {
                ((Environment)this.Parent).OnGotFocus(e);
            }

            void Child_LostFocus(object sender, EventArgs e)
            {
                ((Environment)this.Parent).OnLostFocus(e);
            }

            /// <summary>
            /// Input is ignored while the host is not hit-test visible; the wheel event keeps the
            /// Forms position and delta.
            /// </summary>
            void Child_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                if (!this.IsHitTestVisible)
                    return;

                this.RaiseEvent(new MouseWheelEventArgsEx(System.Windows.Input.Mouse.PrimaryDevice, 0, e.Delta, new System.Windows.Point(e.X, e.Y), e.Clicks)
                {
                    RoutedEvent = System.Windows.Input.Mouse.MouseWheelEvent,
                    Source = this
                });
            }

            /// <summary>
            /// Release events without a single mapped button are dropped.
            /// </summary>
            void Child_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                if (!this.IsHitTestVisible)
                    return;

                var mb = GetMouseButton(e.Button);
                if (!mb.HasValue)
                    return;

                this.RaiseEvent(new MouseButtonEventArgsEx(System.Windows.Input.Mouse.PrimaryDevice, 0, mb.Value, new System.Windows.Point(e.X, e.Y), e.Clicks)
                {
                    RoutedEvent = System.Windows.Input.Mouse.MouseUpEvent,
                    Source = this
                });
            }

            void Child_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                if (!this.IsHitTestVisible)
                    return;

                var mb = GetMouseButton(e.Button);
                if (!mb.HasValue)
                    return;

                var ret = new MouseButtonEventArgsEx(System.Windows.Input.Mouse.PrimaryDevice, 0, mb.Value, new System.Windows.Point(e.X, e.Y), e.Clicks)
                {
                    RoutedEvent = System.Windows.Input.Mouse.MouseDownEvent,
                    Source = this
                };

                this.RaiseEvent(ret);
            }

            void Child_MouseEnter(object sender, EventArgs e)
            {
                if (!this.IsHitTestVisible)
                    return;

                this.RaiseEvent(new System.Windows.Input.MouseEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0)
                {
                    RoutedEvent = System.Windows.Input.Mouse.MouseEnterEvent,
                    Source = this
                });
            }

            /// <summary>
            /// suppressMouseLeave hides only the next leave event and is reset after it, whether or
            /// not it was raised.
            /// </summary>
            void Child_MouseLeave(object sender, EventArgs e)
            {
                if (!this.IsHitTestVisible)
                    return;

                if (!suppressMouseLeave)
                {
                    this.RaiseEvent(new System.Windows.Input.MouseEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0)
                    {
                        RoutedEvent = System.Windows.Input.Mouse.MouseLeaveEvent,
                        Source = this
                    });
                }

                suppressMouseLeave = false;
            }

            /// <summary>
            /// Last forwarded position; int.MinValue makes sure the first move is always raised.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            int oldX = int.MinValue;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            int oldY = int.MinValue;
            /// <summary>
            /// A move that repeats the previous coordinates is not raised again.
            /// </summary>
            void Child_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                if (!this.IsHitTestVisible)
                    return;

                if (e.X != oldX || e.Y != oldY)
                {
                    oldX = e.X;
                    oldY = e.Y;
                    this.RaiseEvent(new MouseMoveEventArgsEx(System.Windows.Input.Mouse.PrimaryDevice, 0, new System.Windows.Point(e.X, e.Y), e.Clicks)
                    {
                        RoutedEvent = System.Windows.Input.Mouse.MouseMoveEvent,
                        Source = this
                    });
                }
            }
        }

        /// <summary>
        /// Move args carrying the Forms position and click count.
        /// </summary>
        sealed class MouseMoveEventArgsEx : System.Windows.Input.MouseEventArgs, IClickPointArgs
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            System.Windows.Point clickPosition;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            int clickCount;

            public MouseMoveEventArgsEx(System.Windows.Input.MouseDevice mouse, int timestamp, System.Windows.Point position, int clicks)
                : base(mouse, timestamp)
            {
                SetClickPosition(position);
                SetClickCount(clicks);
            }

            public MouseMoveEventArgsEx(System.Windows.Input.MouseDevice mouse, int timestamp, System.Windows.Input.StylusDevice stylusDevice, System.Windows.Point position, int clicks)
                : base(mouse, timestamp, stylusDevice)
            {
                SetClickPosition(position);
                SetClickCount(clicks);
            }

            public System.Windows.Point GetClickPosition()
            {
                return clickPosition;
            }

            public void SetClickPosition(System.Windows.Point position)
            {
                clickPosition = position;
            }

            public int GetClickCount()
            {
                return clickCount;
            }

            public void SetClickCount(int count)
            {
                clickCount = count;
            }
        }

        /// <summary>
        /// Wheel args carrying the Forms position and click count.
        /// </summary>
        sealed class MouseWheelEventArgsEx : System.Windows.Input.MouseWheelEventArgs, IClickPointArgs
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            System.Windows.Point clickPosition;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            int clickCount;

            public MouseWheelEventArgsEx(System.Windows.Input.MouseDevice mouse, int timestamp, int delta, System.Windows.Point position, int clicks)
                : base(mouse, timestamp, delta)
            {
                SetClickPosition(position);
                SetClickCount(clicks);
            }

            public System.Windows.Point GetClickPosition()
            {
                return clickPosition;
            }

            public void SetClickPosition(System.Windows.Point position)
            {
                clickPosition = position;
            }

            public int GetClickCount()
            {
                return clickCount;
            }

            public void SetClickCount(int count)
            {
                clickCount = count;
            }
        }

        /// <summary>
        /// Connects the application-wide Forms message filter to the owning control's
        /// PreFilterMessage.
        /// </summary>
        sealed class MessageFilterAdapter : System.Windows.Forms.IMessageFilter
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            EnvironmentBase environment;

            public MessageFilterAdapter(EnvironmentBase environment)
            {
                this.environment = environment;
            }

            public bool PreFilterMessage(ref System.Windows.Forms.Message m)
            {
                return environment.PreFilterMessage(ref m);
            }
        }

        /// <summary>
        /// Implemented by the synthetic args so position and click count can be read without
        /// knowing which event type was raised.
        /// </summary>
        interface IClickPointArgs
        {
            System.Windows.Point GetClickPosition();
            void SetClickPosition(System.Windows.Point position);
            int GetClickCount();
            void SetClickCount(int count);
        }
    }
}
