/*
 * Hosts a 3D rendering surface inside a WPF Viewbox, either as a WPF Image fed by a Direct3D image
 * source (Native and NativeExperimental renderers) or through a WindowsFormsHost that wraps a
 * blank WinForms control. OnLoaded picks the mode from Renderer, builds the child element, finds
 * the owning window handle, prepares viewports, the selection buffer and the render context, then
 * turns on per-frame rendering. OnUnloaded, display-setting changes, resizes and Dispose tear down
 * or rebuild parts of this state, tracked by loadingMode, doRender, refreshWpf and renderContext.
 * Mouse and key input from either host is converted to WinForms-style arguments and handed to the
 * derived Workspace, which every instance is cast to.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using devDept.Geometry;
using devDept.Graphics;
using Cursor = System.Windows.Input.Cursor;
using Application = System.Windows.Application;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Brush = System.Windows.Media.Brush;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;
using FontWeight = System.Windows.FontWeight;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Base class that manages Graphics User Interface of Eyeshot and software rendering when needed.
    /// </summary>
    public abstract class WorkspaceBase : Viewbox, IDisposable, ISupportInitialize
    {
        #region Properties

        /// <summary>
        /// If true, Image is refreshed. Should be set to false when a RenderContext is not used.
        /// </summary>
        protected bool doRender;

        /// <summary>
        /// Wpf D3D object.
        /// </summary>
        private bool __useWpfD3D = true;

        /// <summary>
        /// Registered in the static constructor with Native as default; OnRendererChanged rejects
        /// any change made once a render context exists.
        /// </summary>
        public static readonly DependencyProperty RendererProperty;

        #endregion

        #region Abstract
        #region Protected Abstract

        /// <summary>
        /// Called by Refresh on the non-experimental WPF path right after the Direct3D image is
        /// invalidated, to draw the next frame.
        /// </summary>
        protected abstract void OnPaint();

        /// <summary>
        /// Both frame handlers call this whenever IsErrorInPaint is true; whatever it draws on the
        /// GDI+ surface becomes the WPF Image source.
        /// </summary>
        protected abstract void PaintDesignError(System.Drawing.Graphics g);

        /// <summary>
        /// Runs at the start of each Workspace_Rendering pass without a paint error, before the WPF
        /// Direct3D context's OnRendering.
        /// </summary>
        private protected abstract void PrepareFrame();

        #endregion

        #region Public Abstract

        public abstract void InitializeViewports();

        public abstract bool IsDesignMode();

        public abstract bool IsErrorInPaint();

        /// <summary>
        /// Its signature matches HwndSourceHook, so it can be added as a window message hook.
        /// </summary>
        public abstract IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

        #endregion

        #region Internal Abstract

        /// <summary>
        /// Receives the raw message id and lParam from both HandleMessages (WPF hook) and
        /// PreFilterMessage (WinForms filter), only while the relevant element has focus; its
        /// result becomes the handled flag.
        /// </summary>
        internal abstract bool ProcessKeyMessage(int msg, IntPtr lParam);

        /// <summary>
        /// LoadCursors builds pickCursor from the stream returned here.
        /// </summary>
        internal abstract Stream GetCursorStream();

        /// <summary>
        /// Receives the window handle chosen in OnLoaded: the element's HwndSource, the containing
        /// or main Window, or the process main window.
        /// </summary>
        internal abstract void SetHostHandle(IntPtr handle);

        #endregion
        #endregion

        #region Static
        #region Methods

        /// <summary>
        /// Passing IntPtr.Zero to the Win32 ClipCursor call releases any confinement; the overload
        /// below confines the cursor to a rectangle in screen coordinates.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ClipCursor")]
        private static extern void ClipCursor(IntPtr mouseClipRect);

        [DllImport("user32.dll", EntryPoint = "ClipCursor", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern bool ClipCursor(ref NativeRect mouseClipRect);

        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Runs once per application domain before the first workspace exists. It registers the
        /// Renderer property and class-level handlers for the property-changed routed events of
        /// DisposableBase and BoundingBoxSettings, so changes on all such elements funnel into
        /// OnElementPropertyChanged. It then calls the license manager's Unlock with null.
        /// </summary>
        static WorkspaceBase()
        {
            RendererProperty = DependencyProperty.Register(ResourceStrings.GetString(984976011), typeof(rendererType), typeof(WorkspaceBase), new FrameworkPropertyMetadata(rendererType.Native, OnRendererChanged));

            // One delegate instance is shared by both class handler registrations.
            UIRoutedEventHandler propertyChangedHandler = OnElementPropertyChanged;

            EventManager.RegisterClassHandler(typeof(DisposableBase), DisposableBase.PropertyChangedEvent, propertyChangedHandler);
            EventManager.RegisterClassHandler(typeof(BoundingBoxSettings), BoundingBoxSettings.PropertyChangedEvent, propertyChangedHandler);

            devDept.LicenseManager.Unlock(null);
        }

        /// <summary>
        /// Routes a property change to the owning workspace. Viewports go straight to
        /// OnLayoutChanged; user-interface elements are first resolved to their parent viewport;
        /// bounding-box settings go to OnUserInterfaceElementChanged of their workspace. Nothing is
        /// forwarded while the target workspace reports Loading, so property churn during loading
        /// triggers no relayout or repaint.
        /// </summary>
        private static void OnElementPropertyChanged(object obj, UIRoutedEventArgs e)
        {
            if (obj != null)
            {
                Viewport viewport = obj as Viewport;
                if (viewport != null)
                {
                    if (viewport.Workspace != null && !viewport.Workspace.Loading)
                    {
                        viewport.Workspace.OnLayoutChanged(obj, e);
                        return;
                    }
                }
                else if (obj is UserInterfaceBase ui)
                {
                    // Toolbar buttons, grids and other viewport elements are resolved to their
                    // viewport so the shared branch below can reach the workspace.
                    viewport = ui.ParentViewport;
                }
                else if (obj is BoundingBoxSettings settings)
                {
                    // For bounding-box settings viewport stays null, so the viewport branch below
                    // is skipped after this call.
                    Workspace workspace = settings.ParentWorkspace;
                    if (workspace != null && !workspace.Loading)
                    {
                        workspace.OnUserInterfaceElementChanged(obj, e);
                    }
                }

                if (viewport != null)
                {
                    if (viewport.Workspace != null && !viewport.Workspace.Loading)
                    {
                        // A Grid change is handled like a viewport's own change, as a layout
                        // change.
                        if (obj is Grid)
                        {
                            viewport.Workspace.OnLayoutChanged(obj, e);
                            return;
                        }
                        else
                        {
                            if (e.Property != null)
                            {
                                // Toggling a toolbar button's pushed or enabled state only
                                // repaints the back buffer and swaps it, without the general
                                // user-interface update path.
                                if (e.Property == ToolBarButton.PushedProperty || e.Property == ToolBarButton.EnabledProperty)
                                {
                                    viewport.Workspace.PaintBackBuffer();
                                    viewport.Workspace.SwapBuffers();
                                    return;
                                }
                            }

                            viewport.Workspace.OnUserInterfaceElementChanged(obj, e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Constructs a new workspace.
        /// </summary>
        protected WorkspaceBase()
        {
            // The cast assumes every concrete subclass is a Workspace; InitializeComponents
            // therefore runs before the body of any derived constructor.
            WorkspaceBase act = this;

            // These three handlers drive setup, teardown and context propagation;
            // DisposeResourcesCore removes them again.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += Scene3D_DataContextChanged;

            Focusable = true;
            IsManipulationEnabled = true;
            UseLayoutRounding = true;
            // Keeps the element at least 3 device-independent units in each direction.
            MinWidth = MinHeight = 3;

            ((Workspace)act).InitializeComponents();
        }

        #endregion

        #region Resizing/Repainting methods
        /// <summary>
        /// No-op here; called by the Size setter, NotifyResize and the WinForms child's Resize
        /// event, so overrides see every size change in either mode.
        /// </summary>
        protected virtual void OnResize(EventArgs e)
        {
        }

        protected virtual void OnMouseEnter(EventArgs e)
        {
        }

        /// <summary>
        /// Leaving the control closes any open tooltip and restores its scale.
        /// </summary>
        protected virtual void OnMouseLeave(EventArgs e)
        {
            EnableToolTip(false);
        }

        protected virtual void OnLostFocus(EventArgs e)
        {
        }

        /// <summary>
        /// Occurs when the hosted window handle disappears or is recreated.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnHandleDestroyed(EventArgs e)
        {
            // Mirrors the condition under which OnHandleCreated subscribed; DisplaySettingsChanged
            // is a static event, so a handler left attached would keep this instance reachable.
            if (IsInWpfMode && !usingProcessWindowHandle)
            {
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            }
        }

        protected virtual void OnGotFocus(EventArgs e)
        {
        }

        protected virtual void OnDoubleClick(EventArgs e)
        {
        }

        /// <summary>
        /// Also reached from Window_Closed when the owning window closes.
        /// </summary>
        public virtual void Dispose()
        {
            DisposeResourcesCore(true);
        }

        /// <summary>
        /// Unhooks window and element events, disposes the WinForms host and its child control,
        /// then releases the render context, which also stops composition rendering and raises
        /// OnHandleDestroyed. Each step checks or clears its field, so a second call finds nothing
        /// left to dispose.
        /// </summary>
        internal virtual void DisposeResourcesCore(bool disposing)
        {
            if (_window != null)
            {
                _window.Closed -= Window_Closed;
                _window.StateChanged -= Window_StateChanged;
            }

            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
            DataContextChanged -= Scene3D_DataContextChanged;

            if (hostWpf != null)
            {
                hostWpf.MouseEnter -= HostWpf_MouseEnter;
                hostWpf.MouseLeave -= HostWpf_MouseLeave;
                hostWpf.Dispose();
                hostWpf = null;
            }

            hostControl?.Dispose();
            hostControl = null;

            ReleaseRenderContext();
        }
        #endregion

        #region WPF, Window and Dpi specific methods

        /// <summary>
        /// Gets the associated RenderContext.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RenderContextBase RenderContext
        {
            get { return renderContext; }
            set { renderContext = value; }
        }

        /// <summary>
        /// Per-monitor DPI change: scalingLevel takes the new monitor scale while
        /// systemScalingLevel keeps the value read by GetScalingLevel. Example: moving from a 100%
        /// to a 150% monitor sets scalingLevel to 1.5 x 1.5, which Size and GetMousePosition use
        /// from then on.
        /// </summary>
        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            scalingLevel = new SizeF((float)newDpi.DpiScaleX, (float)newDpi.DpiScaleY);
            Workspace cl = (Workspace)this;
            cl.GetBoundingBoxSettings().ScalingChanged();
            Workspace.OnScalingChanged(cl);
            cl.Invalidate();
        }

        /// <summary>
        /// Gets the current scaling level.
        /// </summary>
        /// <returns></returns>
        public SizeF GetScalingLevel()
        {
            // Cached after the first call; OnDpiChanged may overwrite it later.
            if (!scalingLevel.IsEmpty) return scalingLevel;

            float scaleX, scaleY;

            // A Graphics from IntPtr.Zero measures the whole screen, so this is the system DPI.
            // Example: 144 DPI gives 144 / 96 = 1.5.
            using (System.Drawing.Graphics dc = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scaleX = dc.DpiX / 96f;
                scaleY = dc.DpiY / 96f;
            }

            scalingLevel = new SizeF(scaleX, scaleY);
            // Only this first call sets systemScalingLevel, so it stays at the system value while
            // scalingLevel may follow later DPI changes.
            systemScalingLevel = new SizeF(scaleX, scaleY);

            return scalingLevel;
        }

        /// <summary>
        /// Gets the ratio scalingLevel.Height / SystemScalingLevel.Height
        /// </summary>
        protected internal float GetScalingLevelRatio()
        {
            // Example: system scale 1.25 and monitor scale 1.5 give 1.5 / 1.25 = 1.2; on the
            // system monitor the ratio is 1. Fonts and the tooltip are multiplied by it.
            return scalingLevel.Height / systemScalingLevel.Height;
        }

        /// <summary>
        /// Copies the new DataContext onto each viewport, the bounding-box and viewport-border
        /// settings and the progress bar, so their bindings resolve against the workspace's
        /// context; skipped in design mode.
        /// </summary>
        private void Scene3D_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsDesignMode()) return;

            Workspace cl = (Workspace)this;

            if (cl.Viewports2 != null)
            {
                foreach (Viewport p in cl.Viewports2)
                {
                    p.DataContext = DataContext;
                }
            }
            if (cl.GetBoundingBoxSettings() != null)
            {
                cl.GetBoundingBoxSettings().DataContext = DataContext;
            }
            if (cl.GetViewportBorderSettings() != null)
            {
                cl.GetViewportBorderSettings().DataContext = DataContext;
            }
            if (cl.ProgressBar != null)
            {
                cl.ProgressBar.DataContext = DataContext;
            }
        }

        #endregion

        #region Selective Renderer init methods
        /// <summary>
        /// Gets or sets the desired Renderer.
        /// </summary>
        [Description("Gets or sets the desired Renderer."), Category("Workspace - Initialization")]
        public rendererType Renderer
        {
            get
            {
                // In design mode the stored value is ignored and Native is reported.
                if (IsDesignMode()) return rendererType.Native;
                return (rendererType)GetValue(RendererProperty);
            }
            set
            {
                // SetCurrentValue changes the effective value without replacing a binding set on
                // the property.
                SetCurrentValue(RendererProperty, value);
            }
        }

        /// <summary>
        /// The renderer may only change before a render context exists; afterwards the change is
        /// logged as an error and an exception is thrown, except when the designer hosts the
        /// control. Accepted changes are logged with the new value.
        /// </summary>
        private static void OnRendererChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WorkspaceBase viewportLayout = (WorkspaceBase)d;
            rendererType newVal = (rendererType)e.NewValue;

            if (!IsInDesignMode && viewportLayout.renderContext != null)
            {
                string error = ResourceStrings.GetString(984976056);
                Diagnostic.Logger.Instance.Error(((Workspace)viewportLayout).InstanceId, error, null);
                throw new EyeshotException(error);
            }

            Diagnostic.Logger.Instance.Info(((Workspace)viewportLayout).InstanceId, ResourceStrings.GetString(984988570), newVal);
        }

        /// <summary>
        /// True when rendering goes through the WPF Image (Native or NativeExperimental renderer),
        /// false for the WinForms host path; starts true and is reassigned on each OnLoaded.
        /// </summary>
        internal bool IsInWpfMode
        {
            get { return __useWpfD3D; }
        }

        internal void SetWpfMode(bool value)
        {
            __useWpfD3D = value;
        }

        /// <summary>
        /// Called from OnLoaded only while renderContext is null; OnLoaded reads renderContext
        /// straight after this call to bind the Direct3D image and enable rendering.
        /// </summary>
        protected virtual void OnHandleCreated(EventArgs e)
        {
            if (IsInWpfMode)
            {
                if (!usingProcessWindowHandle)
                {
                    // fix the rendering artifacts when content refreshing stops after display settings change (e.g. monitor resolution), but user interactions (mouse, keyboard input events) cause refreshing
                    Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
                }
            }
            else
            {
                // WinForms path: the Pick entry is replaced with the collection's own pick cursor,
                // and the host control shows the default cursor when one exists.
                GetCursorTypes().ReplaceCursor(cursorType.Pick, GetCursorTypes().PickCursor);
                if (GetCursorTypes().DefaultCursor != null)
                {
                    hostControl.Cursor = GetCursorTypes().DefaultCursor;
                }
            }

            ((Workspace)this).SetCursorTypeIfMissing(cursorType.Pick, pickCursor);
        }

        /// <summary>
        /// Explicitly creates the control's handle.
        /// </summary>
        public void CreateControl()
        {
            // Runs the load sequence directly with null sender and arguments instead of waiting
            // for the Loaded event.
            OnLoaded(this, null);
        }

        protected void OnLoaded(object sender, EventArgs e)
        {
            // A repeated call while Loaded or Rendering does nothing outside design mode; after
            // OnUnloaded sets Unloaded the whole sequence runs again.
            if (loadingMode == LoadState.Loaded || loadingMode == LoadState.Rendering)
            {
                // manage the case when this method is called directly when the control is still in design
                if (!IsDesignMode()) return;
            }

            // Mode is chosen from Renderer on each load: Native gives the WPF Image path with
            // per-frame rendering, NativeExperimental gives the WPF Image path with useWpfD3D_X,
            // which draws only when Refresh or RefreshIfNative is called, and any other value
            // gives the WinForms host.
            SetWpfMode(Renderer == rendererType.Native || Renderer == rendererType.NativeExperimental);
            useWpfD3D_X = Renderer == rendererType.NativeExperimental;

            Workspace cl = (Workspace)this;

            if (IsInWpfMode || IsDesignMode())
            {
                // The Image is created once and reused across reloads; tablet input is reset only
                // on that first creation and only when the workspace uses Windows messages.
                if (imageWpf == null)
                {
                    imageWpf = new System.Windows.Controls.Image();

                    Child = imageWpf;

                    if (cl.ShouldUseWindowsMessages())
                    {
                        ResetTabletInput(cl);
                    }
                }
            }
            else
            {
                // The WinForms control is sized from Size, which is already in physical pixels;
                // mouse enter and leave on the host are re-raised on this element by
                // HostWpf_MouseEnter and HostWpf_MouseLeave.
                if (hostWpf == null)
                {
                    hostWpf = new WinFormsHostElement();
                    hostControl = new BlankHostControl();
                    hostControl.Dock = System.Windows.Forms.DockStyle.None;
                    hostControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
                    hostControl.Size = Size;
                    hostWpf.Child = hostControl;
                    Child = hostWpf;

                    hostWpf.MouseEnter += HostWpf_MouseEnter;
                    hostWpf.MouseLeave += HostWpf_MouseLeave;
                }
            }

            if (!IsDesignMode())
            {
                // if WPF, search Window to which the control is associated. If WinForms there will be no window
                _window = Window.GetWindow(this);

                // With no containing Window and no WPF Application (for example inside a WinForms
                // application), the handle comes from this element's HwndSource or, failing that,
                // the process main window.
                if (_window == null && Application.Current == null)
                {
                    HwndSource presentationSource =
                        (HwndSource) PresentationSource.FromDependencyObject(this);

                    if (presentationSource == null)
                    {
                        SetWindowHandleToProcess();
                    }
                    else
                    {
                        SetHostHandle(presentationSource.Handle);
                    }
                }
                else
                {
                    // Application.MainWindow may only be read on the application's thread, so
                    // CheckAccess guards the fallback to it.
                    if (_window == null && Application.Current.CheckAccess())
                    {
                        _window = Application.Current.MainWindow;
                    }

                    if (_window == null)
                    {
                        SetWindowHandleToProcess();
                    }
                    else
                    {
                        // EnsureHandle creates the window handle even if the window is not yet
                        // shown; Closed and StateChanged are hooked only when a Window was found.
                        SetHostHandle(new WindowInteropHelper(_window).EnsureHandle());
                        _window.Closed += Window_Closed;
                        _window.StateChanged += Window_StateChanged;
                    }
                }

                // gets default font
                if (_window != null)
                    defaultFont = UtilityEx.GetFont(_window.FontFamily, _window.FontStyle, _window.FontWeight, _window.FontSize, GetScalingLevelRatio());
            }
            else if (IsErrorInPaint())
            {
                // Designer with a paint error: rendering is enabled so the design-mode handler can
                // draw the error bitmap, and the rest of loading is skipped.
                EnableRendering();

                return;
            }

            // Initialize viewports and target lists.
            ViewportList vpl = cl.Viewports2;

            // With no viewports no render context is created here and rendering is not enabled.
            if (vpl != null && vpl.Count > 0)
            {
                foreach (Viewport vp in cl.Viewports2)
                {
                    // In the designer missing backgrounds and toolbars get defaults so the preview
                    // has something to draw.
                    if (cl.IsDesignMode())
                    {
                        // Init background brush
                        if (vp.Background == null)
                            vp.Background = Viewport.GetDefaultBackground();

                        // Cube icons and ToolBar buttons
                        if (vp.ToolBars == null)
                            vp.ToolBars = ToolBar.GetDefaultToolBars();
                    }

                    // legends
                    foreach (Legend l in vp.Legends)
                    {
                        // Legends with no color table get an automatic range before the first
                        // frame.
                        if (l.ColorTable == null || l.ColorTable.Count == 0)
                            l.SetAutoRange();
                    }
                }

                if (!cl.IsSelectionBufferReady())
                    cl.RecreateSelectionBuffer(cl.GetSelectionBufferMode());

                // Only the first load without a context creates one; reloads keep the existing
                // context. Rendering is enabled even if OnHandleCreated produced no context.
                if (renderContext == null)
                {
                    OnHandleCreated(new EventArgs());

                    if (renderContext != null)
                    {
                        NotifyResize();
                        if (IsInWpfMode)
                        {
                            // In WPF mode the Image shows the Direct3D image source owned by the
                            // render context.
                            imageWpf.Source = ((D3DRenderContextWPF)renderContext).wpfImageSource;
                        }
                    }
                    EnableRendering();
                }

                Workspace.UpdateToolBarButtons(cl);
            }

            // Does nothing while the size is zero; OnRenderSizeChanged retries once a real size
            // arrives.
            InitializeDefaultSceneIfNecessary();

            // The experimental mode has no per-frame handler, so one frame is drawn now.
            if (useWpfD3D_X)
            {
                Refresh();
            }

            Diagnostic.Logger.Instance.Trace(cl.InstanceId, ResourceStrings.GetString(984976239));
            // First load: Initialized becomes Loaded. Any later load (from Unloaded) becomes
            // Rendering, which makes the next OnRenderSizeChanged check whether the surface must
            // be rebuilt.
            loadingMode = loadingMode == LoadState.Initialized ? LoadState.Loaded : LoadState.Rendering;

            // The 3D mouse device is set up only once and only if the workspace already has focus.
            if (cl.hasFocus && cl.mouse3DDevice == null)
            {
                cl.InitializeMouse3DDevice();
            }

            // restarts the animation that was running when the control was unloaded
            if (wasAnimationActive)
            {
                ((Workspace)this).StartAnimation();
            }
        }

        /// <summary>
        /// Minimizing shrinks the render target to 2 x 2 pixels and restoring brings it back to
        /// Size; MakeCurrent first so the resize applies to this context.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (renderContext != null)
            {
                renderContext.MakeCurrent();
                renderContext.Resize(_window.WindowState == WindowState.Minimized ? new Size(2, 2) : Size);
            }
        }

        /// <summary>
        /// usingProcessWindowHandle also keeps the display-settings handler from being attached or
        /// detached.
        /// </summary>
        private void SetWindowHandleToProcess()
        {
            IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
            usingProcessWindowHandle = true;
            SetHostHandle(hWnd);
        }

        /// <summary>
        /// Records and stops any running animation and detaches window events; the render context
        /// is kept, so the next OnLoaded skips OnHandleCreated and reuses it.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Workspace cl = (Workspace)this;

            wasAnimationActive = cl.IsAnimationActive();

            cl.StopAnimation(true);

            if (_window != null)
            {
                _window.Closed -= Window_Closed;
                _window.StateChanged -= Window_StateChanged;
            }

            Diagnostic.Logger.Instance.Trace(cl.InstanceId, ResourceStrings.GetString(984976151));
            loadingMode = LoadState.Unloaded;
        }

        /// <summary>
        /// Used by Window_Closed to decide whether the closing window is still the one that owns
        /// this control.
        /// </summary>
        private Window GetCurrentWindow()
        {
            Window window = Window.GetWindow(this);
            if (window == null)
            {
                window = Application.Current?.MainWindow;
            }

            return window;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }
        #endregion

        #region WPF methods

        /// <summary>
        /// The WinForms host's leave event reaches the workspace's EventArgs overload, which hides
        /// the tooltip, and is then raised on this element for outside handlers.
        /// </summary>
        private void HostWpf_MouseLeave(object sender, MouseEventArgs e)
        {
            // bubbling
            OnMouseLeave((EventArgs)e);
            RaiseEvent(e);
        }

        private void HostWpf_MouseEnter(object sender, MouseEventArgs e)
        {
            // bubbling
            OnMouseEnter((EventArgs)e);
            RaiseEvent(e);
        }

        /// <summary>
        /// Closes the workspace
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // If the control now sits in a different window, closing the old one leaves it alive.
            if (_window.Equals(GetCurrentWindow()))
            {
                Dispose();
            }
        }

        // Destroy and recreate window after changing screen resolution and/or monitor position
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Dispatcher processing is suspended so no layout or input runs between the steps;
            // OnUnloaded sets Unloaded, which lets OnLoaded run its whole sequence instead of
            // returning early.
            using (Dispatcher.CurrentDispatcher.DisableProcessing())
            {
                Diagnostic.Logger.Instance.Trace(((Workspace)this).InstanceId, ResourceStrings.GetString(984976185));
                OnUnloaded(this, null);
                OnHandleDestroyed(new EventArgs());
                OnLoaded(this, null);
            }
        }
        #endregion

        #region Size

        /// <summary>
        /// Gets or sets the workspace height and width. In case of WPF the actual size is a multiple of the set size based on the system dpi.
        /// </summary>
        public Size Size
        {
            // Reports physical pixels: an explicit Width or Height wins over the actual size, the
            // value is scaled, truncated and kept at 2 or more. Example: ActualWidth 400 at scale
            // 1.5 gives 600; an explicit Width of 1 at scale 1 gives 2.
            get
            {
                int w = (int)(double.IsNaN(this.Width) ? this.ActualWidth : this.Width);
                int h = (int)(double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
                w = (int)(w * (GetScalingLevel().Width));
                h = (int)(h * (GetScalingLevel().Height));

                return new Size(Math.Max(2, w), Math.Max(2, h));
            }
            set
            {
                // The value is stored as device-independent Width and Height without dividing by
                // the scale, so at scale 1.5 setting 400 reads back as 600.
                this.Width = value.Width > 2 ? value.Width : 2;
                this.Height = value.Height > 2 ? value.Height : 2;
                OnResize(new EventArgs());
            }
        }
        #endregion

        #region Font
        /// <summary>
        /// Lazily built process-wide font from the WPF Control default font family, style, weight
        /// and size, scaled by the system scaling height; any exception falls back to a
        /// resource-named family at 10 points. OnLoaded or SetDefaultFont may already have replaced
        /// it.
        /// </summary>
        internal static System.Drawing.Font GetDefaultFont()
        {
            if (defaultFont == null)
            {
                try
                {
                    defaultFont = UtilityEx.GetFont(System.Windows.Controls.Control.FontFamilyProperty.DefaultMetadata.DefaultValue as FontFamily,
                        (FontStyle)System.Windows.Controls.Control.FontStyleProperty.DefaultMetadata.DefaultValue,
                        (FontWeight)System.Windows.Controls.Control.FontWeightProperty.DefaultMetadata.DefaultValue,
                        (double)System.Windows.Controls.Control.FontSizeProperty.DefaultMetadata.DefaultValue, UtilityEx.GetScalingLevel().Height);
                }
                catch
                {
                }

                if (defaultFont == null)
                {
                    defaultFont = new System.Drawing.Font(ResourceStrings.GetString(984986220), 10f);
                }
            }

            return defaultFont;
        }

        internal static void SetDefaultFont(System.Drawing.Font font)
        {
            defaultFont = font;
        }

        /// <summary>
        /// Built once from the workspace's WPF font properties and the scaling ratio, then reused
        /// until currentFont is cleared.
        /// </summary>
        internal System.Drawing.Font GetWorkspaceFont()
        {
            if (currentFont == null)
            {
                Workspace cl = (Workspace)this;
                currentFont = UtilityEx.GetFont(
                    cl.GetWpfFontFamily(),
                    cl.GetWpfFontStyle(),
                    cl.GetWpfFontWeight(),
                    cl.GetWpfFontSize(),
                    cl.GetScalingLevelRatio());
            }
            return currentFont;
        }
        #endregion

        #region Colors
        /// <summary>
        /// Gets the forecolor
        /// </summary>
        protected Color ForeColor
        {
            get { return Color.Black; }
        }

        internal Color GetBackgroundColor()
        {
            return Color.Black;
        }

        /// <summary>
        /// WinForms mode walks up logical parents, reading Background from Controls and Panels; the
        /// first SolidColorBrush wins, alpha included, other brushes are passed over, and the walk
        /// stops at a non-FrameworkElement. WPF mode only looks at a Panel parent. White is
        /// returned when nothing matches.
        /// </summary>
        internal Color GetParentBackColor()
        {
            if (!IsInWpfMode)
            {
                DependencyObject element = Parent;
                while (element != null)
                {
                    if (!(element is FrameworkElement)) break;

                    Brush background = null;

                    if (element is System.Windows.Controls.Control)
                        background = ((System.Windows.Controls.Control)element).Background;
                    else if (element is Panel)
                        background = ((Panel)element).Background;

                    if (background == null)
                        element = ((FrameworkElement)element).Parent;
                    else
                    {
                        if (background is SolidColorBrush)
                        {
                            var solidColorBrush = (SolidColorBrush)background;
                            return Color.FromArgb(solidColorBrush.Color.A, solidColorBrush.Color.R, solidColorBrush.Color.G, solidColorBrush.Color.B);
                        }
                        else
                            element = ((FrameworkElement)element).Parent;
                    }
                }
            }
            else if (Parent is Panel && ((Panel)Parent).Background is SolidColorBrush)
            {
                var solidColorBrush = (SolidColorBrush)((Panel)Parent).Background;
                return Color.FromArgb(solidColorBrush.Color.A, solidColorBrush.Color.R, solidColorBrush.Color.G, solidColorBrush.Color.B);
            }

            return Color.White;
        }
        #endregion

        #region ToolTip
        /// <summary>
        /// Keeps the font size and render size read at construction, so repeated ApplyScale calls
        /// never compound. Example: default size 12 with ratio 1.2 gives 14.4 every time the
        /// tooltip opens.
        /// </summary>
        internal sealed class WorkspaceToolTip : System.Windows.Controls.ToolTip
        {
            private readonly double defaultFontSize;   // ToolTip default Font size
            private readonly System.Windows.Size defaultRenderSize;

            public WorkspaceToolTip()
            {
                this.defaultFontSize = this.FontSize;
                this.defaultRenderSize = this.RenderSize;
            }

            public void ApplyScale(float notSystemRatio)
            {
                this.FontSize = this.defaultFontSize * notSystemRatio;
                this.RenderSize = new System.Windows.Size(this.defaultRenderSize.Width * notSystemRatio, this.defaultRenderSize.Height * notSystemRatio);
            }

            public void ResetScale()
            {
                this.FontSize = this.defaultFontSize;
                this.RenderSize = this.defaultRenderSize;
            }
        }

        /// <summary>
        /// Makes the tooltip properly configured at the base class level (avoids runtime exceptions).
        /// </summary>
        protected void PrepareToolTip()
        {
            // Must run before EnableToolTip or ManageToolTip, which use toolTip without a null
            // check. Times are in milliseconds and the tooltip appears at the mouse position.
            ToolTipService.SetShowDuration(this, 5000);

            ToolTipService.SetInitialShowDelay(this, 200);

            ToolTipService.SetBetweenShowDelay(this, 100);

            ToolTipService.SetIsEnabled(this, true);

            ToolTipService.SetPlacement(this, PlacementMode.Mouse);

            toolTip = new WorkspaceToolTip();
        }

        /// <summary>
        /// Shows or hides the tooltip.
        /// </summary>
        /// <param name="enable"></param>
        public void EnableToolTip(bool enable)
        {
            // Opens only when not suppressed and currently closed, scaling it for the monitor
            // first; any other call, including a suppressed enable, closes an open tooltip,
            // restores its scale and detaches it.
            if (enable && !((Workspace)this).ToolTipSettings.IsSuppressed())
            {
                if (!toolTip.IsOpen)
                {
                    toolTip.ApplyScale(GetScalingLevelRatio());

                    toolTip.IsOpen = true;
                    ToolTipService.SetToolTip(this, toolTip);
                }
            }
            else
            {
                if (toolTip.IsOpen)
                {
                    toolTip.IsOpen = false;
                    toolTip.ResetScale();
                    ToolTipService.SetToolTip(this, null);
                }
            }
        }

        public void ManageToolTip(string toolTipText)
        {
            // string.Compare treats null content as ordinary input; the tooltip is reopened only
            // when the text differs, so the same text passed again leaves it as it is.
            if (string.Compare((string)toolTip.Content, toolTipText) != 0)
            {
                toolTip.Content = toolTipText;
                EnableToolTip(true);
            }
        }

        #endregion

        #region Mouse / Key / Input
        /// <summary>
        /// WPF mode hooks the HwndSource of the workspace window handle, else this element's
        /// source, else the process main window. WinForms mode installs an application-wide filter.
        /// UnregisterMessageHook undoes either.
        /// </summary>
        internal void RegisterMessageHook()
        {
            if (IsInWpfMode)
            {
                hsrc = HwndSource.FromHwnd(((Workspace)this).WindowHandle);

                if (hsrc == null)
                {
                    hsrc = (HwndSource)PresentationSource.FromDependencyObject(this);
                }

                if (hsrc == null)
                {
                    hsrc = HwndSource.FromHwnd(Process.GetCurrentProcess().MainWindowHandle);
                }

                hsrc.AddHook(HandleMessages);
            }
            else
            {
                messageFilter = new WorkspaceMessageFilter(this);
                System.Windows.Forms.Application.AddMessageFilter(messageFilter);
            }
        }

        internal void UnregisterMessageHook()
        {
            if (IsInWpfMode)
            {
                if (hsrc != null)
                {
                    hsrc.RemoveHook(HandleMessages);
                }
            }
            else
            {
                System.Windows.Forms.Application.RemoveMessageFilter(messageFilter);
            }
        }

        /// <summary>
        /// Contribute to find out if the hit key has to be consumed or not.
        /// At this purpose it checks if the focus is on this control.
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            // Keys are examined only while the WinForms host control has focus.
            if (!hostControl.Focused) return false;
            return ProcessKeyMessage(m.Msg, m.LParam);
        }

        private IntPtr HandleMessages(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WPF mode checks this element's focus, WinForms mode the host element's; the return
            // value is always zero and only handled carries the result.
            if (IsInWpfMode ? IsFocused : hostWpf.IsFocused)
                handled = ProcessKeyMessage(msg, lParam);
            else
                handled = false;

            return IntPtr.Zero;
        }

        // reports in which location the mouse is
        internal Point ToScreenPoint(Point location)
        {
            // transform the system point in a window one
            var winPt = PointToScreen(new System.Windows.Point(location.X, location.Y));
            // PointToScreen treats location as element coordinates and returns screen pixels;
            // casting to int truncates fractions.
            return new Point((int)winPt.X, (int)winPt.Y);
        }

        // Restricts or releases cursor 
        internal void ClipCursor(Rectangle r)
        {
            // Rectangle.Empty releases the cursor; any other rectangle confines it, interpreted by
            // Win32 as screen coordinates.
            if (r == Rectangle.Empty)
            {
                ClipCursor(IntPtr.Zero);
            }
            else
            {
                NativeRect rect = new NativeRect(r);
                ClipCursor(ref rect);
            }
        }

        // Checks if the graphical element has Parent property assigned
        internal bool HasParent()
        {
            return Parent != null;
        }

        internal void SetPaintSuspended(bool suspended)
        {
        }

        #endregion

        #region MISC
        /// <summary>
        /// Forces a refresh of the rendered scene using only the system thread that has created the control.
        /// </summary>
        public virtual void Refresh()
        {
            // Three paths: the experimental mode draws a frame at once when a context exists, the
            // native WPF mode invalidates the Direct3D image and calls OnPaint, and the WinForms
            // mode repaints the host control.
            if (IsInWpfMode)
            {
                if (useWpfD3D_X)
                {
                    if (renderContext != null)
                    {
                        refreshWpf = true;
                        Workspace_Rendering(null, null);
                    }
                }
                else
                {
                    ((D3DRenderContextWPF)renderContext).wpfImageSource.InvalidateD3DImage();
                    OnPaint();
                }
            }
            else
                hostControl.Refresh();
        }

        /// <summary>
        /// In WPF mode with rendering off, only the experimental mode redraws (immediately) and
        /// refreshWpf stays unchanged. Otherwise refreshWpf is set, which the design-mode frame
        /// handler reads and derived code can see; in WinForms mode the host is also invalidated.
        /// </summary>
        public void Invalidate()
        {
            if (IsInWpfMode)
            {
                if (!doRender)
                {
                    if (useWpfD3D_X)
                    {
                        Refresh();
                    }
                    return;
                }
            }
            else if (hostControl != null)
            {
                hostControl.Invalidate();
            }

            refreshWpf = true;
        }

        /// <summary>
        /// Hides or shows the cursor.
        /// </summary>
        internal void SetCursorHidden(bool flag)
        {
            // WPF mode hides by caching the current cursor and setting None, skipped when already
            // None so None is never cached; showing restores the cache only if the cursor is still
            // None. WinForms mode uses the global Hide/Show calls, which Win32 counts, so calls
            // must be balanced.
            if (flag)
            {
                if (IsInWpfMode)
                {
                    if (this.Cursor != Cursors.None)
                    {
                        cursorCache = this.Cursor;
                        this.Cursor = Cursors.None;
                    }
                }
                else
                    System.Windows.Forms.Cursor.Hide();
            }
            else
            {
                if (IsInWpfMode)
                {
                    if (cursorCache != null && this.Cursor == Cursors.None)
                    {
                        ((Workspace)this).SetCursor(cursorCache);
                    }
                }
                else
                    System.Windows.Forms.Cursor.Show();
            }
        }

        /// <summary>
        ///Checks whether the pressed key is to be consumed by the Workspace or not (for example SHIFT key).
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected virtual bool IsInputKey(System.Windows.Forms.Keys keyData)
        {
            // Every key is reported as an input key.
            return true;
        }

        public IntPtr windowHandle
        {
            set { wh = value; }
            get { return wh; }
        }

        /// <summary>
        /// Disposes the error bitmap, stops rendering, raises OnHandleDestroyed, drops the context
        /// and clears the Image source so the WPF Image no longer shows the context's surface.
        /// </summary>
        private void ReleaseRenderContext()
        {
            if (rednrBit != null)
            {
                rednrBit.Dispose();
                rednrBit = null;
            }

            StopRendering();

            OnHandleDestroyed(new EventArgs());
            renderContext = null;

            if (IsInWpfMode && imageWpf != null)
                imageWpf.Source = null;
        }

        /// <summary>
        /// Only the experimental mode draws a frame on demand; the others rely on the per-frame
        /// handler.
        /// </summary>
        internal void RefreshIfNative()
        {
            if (useWpfD3D_X)
            {
                Workspace_Rendering(null, null);
            }
        }

        /// <summary>
        /// Enables rendering of Canvas.
        /// </summary>
        private void EnableRendering()
        {
            // Design mode forces the non-experimental path and uses the bitmap-based handler;
            // native WPF mode subscribes to every composition frame; the experimental mode leaves
            // doRender false and does not subscribe; WinForms mode only sets doRender. Each +=
            // adds another handler, so StopRendering must run before a second call.
            doRender = true;

            if (IsDesignMode())
            {
                useWpfD3D_X = false;
                CompositionTarget.Rendering += Workspace_Rendering_DesignMode;
            }
            else if (IsInWpfMode)
            {
                if (useWpfD3D_X)
                {
                    doRender = false;
                    return;
                }
                CompositionTarget.Rendering += Workspace_Rendering;
            }
        }

        /// <summary>
        /// Mirrors EnableRendering, removing only the handler that mode would have added.
        /// </summary>
        internal void StopRendering()
        {
            doRender = false;

            if (IsDesignMode())
            {
                CompositionTarget.Rendering -= Workspace_Rendering_DesignMode;
            }
            else if (IsInWpfMode && !useWpfD3D_X)
            {
                CompositionTarget.Rendering -= Workspace_Rendering;
            }
        }

        /// <summary>
        /// Subscribes unconditionally, including in the experimental mode; pair with
        /// StopCompositionRendering.
        /// </summary>
        private protected void StartCompositionRendering()
        {
            doRender = true;

            CompositionTarget.Rendering += Workspace_Rendering;
        }

        private protected void StopCompositionRendering()
        {
            doRender = false;

            CompositionTarget.Rendering -= Workspace_Rendering;
        }

        internal void NotifyResize()
        {
            OnResize(new EventArgs());
        }

        #endregion

        #region Rendering
        /// <summary>
        /// Rendering of the scene in design mode
        /// </summary>
        private void Workspace_Rendering_DesignMode(object sender, EventArgs e)
        {
            // The error image is built once and cached in renderWpfImage until OnRenderSizeChanged
            // clears it or its width is below 3; the GDI+ bitmap travels as PNG through a memory
            // stream, and OnLoad caching reads it fully before the stream is disposed.
            if (IsErrorInPaint())
            {
                if (renderWpfImage == null || renderWpfImage.PixelWidth < 3)
                {
                    // create a WPF bitmap
                    Bitmap renderBit = new Bitmap(Size.Width, Size.Height);
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(renderBit))
                    {
                        ((Workspace)this).PaintDesignError(g);
                    }

                    using (MemoryStream memory = new MemoryStream())
                    {
                        renderBit.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        memory.Position = 0;

                        renderWpfImage = new BitmapImage();
                        renderWpfImage.BeginInit();
                        renderWpfImage.StreamSource = memory;
                        renderWpfImage.CacheOption = BitmapCacheOption.OnLoad;
                        renderWpfImage.EndInit();
                    }

                    imageWpf.Source = renderWpfImage;
                }

                return;
            }

            // refreshWpf gates the expensive offscreen render; it is cleared after each frame and
            // set again by Invalidate.
            if (!refreshWpf)
            {
                return;
            }

            Workspace cl = (Workspace)this;
            cl.RenderOffscreenBitmap();
            // The .Net bitmap is converted to a WPF BitmapImage through a MemoryStream
            // because the Source property of the WPF Image needs a WPF image source.
            MemoryStream ms = new MemoryStream();
            cl.RenderBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            ms.Seek(0, SeekOrigin.Begin);
            bitmapImage.StreamSource = ms;
            bitmapImage.EndInit();
            this.imageWpf.Source = bitmapImage;

            refreshWpf = false;
        }

        /// <summary>
        /// Actual rendering of the scene
        /// </summary>
        private void Workspace_Rendering(object sender, EventArgs e)
        {
            // Called per composition frame in native mode and directly by Refresh and
            // RefreshIfNative in the experimental mode. On a paint error the bitmap is reused
            // while its size still matches Size, otherwise disposed and recreated; on success any
            // leftover error bitmap is freed before the frame is prepared and rendered.
            if (IsErrorInPaint())
            {
                if (rednrBit == null || rednrBit.Size != Size)
                {
                    if (rednrBit != null) rednrBit.Dispose();

                    rednrBit = new Bitmap(Size.Width, Size.Height);
                }

                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(rednrBit))
                {
                    PaintDesignError(g);
                }

                imageWpf.Source = RenderContextUtility.ConvertImage(rednrBit);

                GC.Collect();
            }
            else
            {
                if (rednrBit != null)
                {
                    rednrBit.Dispose();
                    rednrBit = null;
                }

                PrepareFrame();

                ((D3DRenderContextWPF)renderContext).OnRendering();
            }
        }

        /// <summary>
        /// Occurs when initialization of the default scene is needed. You should add entities to the Entities collection class of the viewport in this event.
        /// </summary>
        public event EventHandler InitializeScene;

        /// <summary>
        /// Runs at most once per instance, needing a render context and a non-zero actual size;
        /// OnLoaded and OnRenderSizeChanged both call it, so whichever first sees a real size
        /// triggers it. Viewports are repainted only if an InitializeScene handler is attached.
        /// </summary>
        private void InitializeDefaultSceneIfNecessary()
        {
            if (!initializeScene && renderContext != null && ActualHeight > 0 && ActualWidth > 0)
            {
                initializeScene = true;

                if (Workspace.IsEnabledByDefault)
                {
                    Workspace.Fetch(true);
                }

                if (InitializeScene != null)
                {
                    InitializeScene(this, new EventArgs());
                    ((Workspace)this).PaintAllViewports();
                }
            }
        }
        #endregion

        #region Layout
        /// <summary>
        /// On the first size change after a reload (Rendering), an unavailable WPF front buffer or
        /// a WinForms Direct3D context makes the control destroy and reload itself; OnLoaded then
        /// leaves Rendering again, and the following line sets Loaded. The size is then forwarded,
        /// the scene initialized if needed and the view invalidated.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (loadingMode == LoadState.Rendering)
            {
                D3DRenderContextWPF d3 = renderContext as D3DRenderContextWPF;
                if ((d3 != null && !d3.wpfImageSource.IsFrontBufferAvailable) || renderContext is D3DRenderContextWF)
                {
                    OnHandleDestroyed(null);
                    loadingMode = LoadState.Unloaded;
                    OnLoaded(this, null);
                }

                loadingMode = LoadState.Loaded;
            }

            NotifyResize();

            InitializeDefaultSceneIfNecessary();

            if (renderContext != null)
            {
                // In WPF mode invalidation waits until the context has an image source.
                if (!IsInWpfMode || ((D3DRenderContextWPF)renderContext).wpfImageSource != null)
                {
                    Invalidate();
                }
            }

            // Drops the cached design-mode error image so it is rebuilt at the new size.
            renderWpfImage = null;

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Gets whether the control is hosted by a designer.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                // Reads the default of the designer flag's metadata for FrameworkElement, which a
                // designer overrides; unlike IsDesignMode it is static and reports the process,
                // not one instance.
                return (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement)).Metadata.DefaultValue;
            }
        }
        #endregion

        #region Routed Events related to Workspace events
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Bubbling
            base.OnMouseLeave(e);

            // The position is converted to pixels before reaching the EventArgs overload, which
            // hides the tooltip.
            OnMouseLeave((EventArgs)ToWinFormsMouseArgs(this, e));
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Bubbling
            base.OnMouseEnter(e);

            OnMouseEnter((EventArgs)ToWinFormsMouseArgs(this, e));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Bubbling
            base.OnMouseDown(e);

            // A left press with click count 2 goes to OnDoubleClick instead of HandleMouseDown, so
            // the second press of a double click is not also processed as a mouse down.
            if (e.ChangedButton == MouseButton.Left && GetMouseClicks(e) == 2)
            {
                OnDoubleClick(ToWinFormsMouseArgs(this, e));
            }
            else
            {
                ((Workspace)this).HandleMouseDown(e);
            }

            // WPF mode takes focus and captures the mouse so moves and the release outside the
            // element still arrive; OnMouseUp releases the capture. WinForms mode sets a flag that
            // makes the host swallow its next MouseLeave.
            if (IsInWpfMode)
            {
                this.Focus();
            }
            else
            {
                hostWpf.isMouseEnterMouseLeaveFromOnMouseDown = true;
            }

            if (IsInWpfMode)
            {
                this.CaptureMouse();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Bubbling
            base.OnMouseUp(e);

            ((Workspace)this).HandleMouseUp(e);

            if (IsInWpfMode)
            {
                this.ReleaseMouseCapture();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Bubbling
            base.OnMouseMove(e);
            ((Workspace)this).HandleMouseMove(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Bubbling
            base.OnMouseWheel(e);
            ((Workspace)this).HandleMouseWheel(e);
        }

        internal System.Windows.Forms.KeyEventArgs ToWinFormsKeyArgs(KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey.
            // VirtualKeyFromKey yields a virtual-key code, which the Forms Keys values share, and
            // modifier flags come both from the key itself and from Keyboard.Modifiers. Example:
            // Ctrl+A gives Keys.A | Keys.Control; LeftShift gives ShiftKey | Shift.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            var tmpEventArgs = new System.Windows.Forms.KeyEventArgs((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(key));

            var pressedKey = System.Windows.Forms.Keys.None;
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    pressedKey |= System.Windows.Forms.Keys.Control;
                    break;

                case Key.LeftShift:
                case Key.RightShift:
                    pressedKey |= System.Windows.Forms.Keys.Shift;
                    break;

                case Key.LeftAlt:
                case Key.RightAlt:
                    pressedKey |= System.Windows.Forms.Keys.Alt;
                    break;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                pressedKey |= System.Windows.Forms.Keys.Control;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                pressedKey |= System.Windows.Forms.Keys.Shift;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                pressedKey |= System.Windows.Forms.Keys.Alt;
            }

            tmpEventArgs = new System.Windows.Forms.KeyEventArgs(tmpEventArgs.KeyData | pressedKey);

            return tmpEventArgs;
        }

        #region Protected events
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            OnGotFocus((EventArgs)e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Focus loss is forwarded only when a render context exists.
            if (renderContext != null)
            {
                OnLostFocus((EventArgs)e);
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (IsInWpfMode)
            {
                // WPF mode clears the remembered key state so keys released while unfocused are
                // not seen as held; keyboardState may be null.
                keyboardState?.ResetPrevious();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            System.Windows.Forms.KeyEventArgs tmpEventArgs = ToWinFormsKeyArgs(e);

            ((Workspace)this).ProcessKeyDown(tmpEventArgs);

            // An arrow key press sets a flag that blocks keyboard focus loss until the next KeyUp,
            // through OnPreviewLostKeyboardFocus.
            if (e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Down)
            {
                preventFocusLostWithArrow = true;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            ((Workspace)this).ProcessKeyUp(ToWinFormsKeyArgs(e));

            preventFocusLostWithArrow = false;
        }

        /// <summary>
        /// Keeps focus if up/down/left/right arrow key is pressed 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);

            if (preventFocusLostWithArrow)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Helper methods converting Mouse args between WPF and Winforms
        /// <summary>
        /// Gets the number of clicks of the mouse event.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public int GetMouseClicks(MouseButtonEventArgs e)
        {
            // Arguments raised by the WinForms host carry their own click count; plain WPF
            // arguments use ClickCount.
            if (e is IWorkspaceMouseArgs)
                return ((IWorkspaceMouseArgs)e).GetClicks();
            else
                return e.ClickCount;
        }

        /// <summary>
        /// WPF on mouse events return mouse coordinates in dpi affected. This returns the actual point.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public System.Windows.Point GetMousePosition(MouseEventArgs e)
        {
            // Host-raised arguments already hold WinForms pixel coordinates and are returned as
            // they are; WPF positions are device-independent and are scaled. Example: (100, 50) at
            // scale 1.5 gives (150, 75).
            System.Windows.Point loc;

            if (e is IWorkspaceMouseArgs)
            {
                loc = ((IWorkspaceMouseArgs)e).GetPoint();
            }
            else
            {
                loc = e.GetPosition(this);
                loc = new System.Windows.Point(loc.X * GetScalingLevel().Width, loc.Y * GetScalingLevel().Height);
            }
            return loc;
        }

        public System.Windows.Point GetMousePosition(DragEventArgs d)
        {
            System.Windows.Point p = d.GetPosition(this);
            return new System.Windows.Point(p.X * GetScalingLevel().Width, p.Y * GetScalingLevel().Height);
        }

        public System.Windows.Point GetMousePosition(System.Windows.Input.TouchEventArgs e)
        {
            System.Windows.Point p = e.GetTouchPoint(this).Position;
            return new System.Windows.Point(p.X * GetScalingLevel().Width, p.Y * GetScalingLevel().Height);
        }

        /// <summary>
        /// These touch arguments already hold a pixel location, so no scaling is applied.
        /// </summary>
        public System.Windows.Point GetMousePosition(devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e)
        {
            Point p = e.Location;

            return new System.Windows.Point(p.X, p.Y);
        }

        internal static System.Windows.Forms.MouseEventArgs ToWinFormsMouseArgs(WorkspaceBase ws, MouseWheelEventArgs e)
        {
            System.Windows.Point p = ws.GetMousePosition((MouseEventArgs)e);
            // Wheel arguments carry the delta and no button or clicks.
            return new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, (int)p.X, (int)p.Y, e.Delta);
        }

        internal static System.Windows.Forms.MouseEventArgs ToWinFormsMouseArgs(WorkspaceBase ws, MouseButtonEventArgs e)
        {
            System.Windows.Point p = ws.GetMousePosition((MouseEventArgs)e);
            // The button comes from ChangedButton and clicks from GetMouseClicks, so host-raised
            // double clicks keep their count.
            return new System.Windows.Forms.MouseEventArgs(ws.GetMouseButtons(e.ChangedButton), ws.GetMouseClicks(e), (int)p.X, (int)p.Y, 0);
        }

        internal static System.Windows.Forms.MouseEventArgs ToWinFormsMouseArgs(WorkspaceBase ws, MouseEventArgs e)
        {
            System.Windows.Point p = ws.GetMousePosition(e);
            return new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, (int)p.X, (int)p.Y, 0);
        }

        /// <summary>
        /// Reports only the first pressed button in the order left, right, middle, X1, X2.
        /// </summary>
        private static System.Windows.Forms.MouseButtons GetMouseButtons(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) return System.Windows.Forms.MouseButtons.Left;
            else if (e.RightButton == MouseButtonState.Pressed) return System.Windows.Forms.MouseButtons.Right;
            else if (e.MiddleButton == MouseButtonState.Pressed) return System.Windows.Forms.MouseButtons.Middle;
            else if (e.XButton1 == MouseButtonState.Pressed) return System.Windows.Forms.MouseButtons.XButton1;
            else if (e.XButton2 == MouseButtonState.Pressed) return System.Windows.Forms.MouseButtons.XButton2;

            return System.Windows.Forms.MouseButtons.None;
        }

        private System.Windows.Forms.MouseButtons GetMouseButtons(MouseButton e)
        {
            if (e == MouseButton.Left) return System.Windows.Forms.MouseButtons.Left;
            else if (e == MouseButton.Middle) return System.Windows.Forms.MouseButtons.Middle;
            else if (e == MouseButton.Right) return System.Windows.Forms.MouseButtons.Right;
            else if (e == MouseButton.XButton1) return System.Windows.Forms.MouseButtons.XButton1;
            else if (e == MouseButton.XButton2) return System.Windows.Forms.MouseButtons.XButton2;

            return System.Windows.Forms.MouseButtons.None;
        }
        #endregion

        #endregion

        #region ОС

        /// <summary>
        /// Gets a value indicating whether the control is enabled for user interaction.
        /// </summary>
        protected bool Enabled
        {
            get { return IsEnabled; }
        }

        protected bool IsHandleCreated
        {
            get
            {
                // True while the element is shown inside an HwndSource.
                HwndSource win32Window = PresentationSource.FromVisual(this) as HwndSource;

                return win32Window != null;
            }
        }
        #endregion

        #region Cursors
        /// <summary>
        /// Skipped when custom cursors are disabled. URIs are relative resource paths prefixed with
        /// this assembly's name, with separate sets for the two modes; the second Cursor argument
        /// asks WPF to scale the cursor with DPI. Any failure is logged and the cursor types are
        /// recreated.
        /// </summary>
        internal void LoadCursors()
        {
            if (Workspace.DisableCustomCursors) return;

            Workspace cl = (Workspace)this;

            try
            {
                string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                Uri panUri, rotateFreeUri, rotateConstrainedUri, zoomUri;

                if (IsInWpfMode)
                {
                    panUri = new Uri(assemblyName + ResourceStrings.GetString(984976345), UriKind.Relative);
                    rotateFreeUri = new Uri(assemblyName + ResourceStrings.GetString(984976369), UriKind.Relative);
                    rotateConstrainedUri = new Uri(assemblyName + ResourceStrings.GetString(984976275), UriKind.Relative);
                    zoomUri = new Uri(assemblyName + ResourceStrings.GetString(984976306), UriKind.Relative);
                }
                else
                {
                    panUri = new Uri(assemblyName + ResourceStrings.GetString(984976462), UriKind.Relative);
                    rotateFreeUri = new Uri(assemblyName + ResourceStrings.GetString(984976413), UriKind.Relative);
                    rotateConstrainedUri = new Uri(assemblyName + ResourceStrings.GetString(984976442), UriKind.Relative);
                    zoomUri = new Uri(assemblyName + ResourceStrings.GetString(984976592), UriKind.Relative);
                }

                cursorPan = new Cursor(Application.GetResourceStream(panUri).Stream, true);
                cursorRotateFree = new Cursor(Application.GetResourceStream(rotateFreeUri).Stream, true);
                cursorRotateConstrained = new Cursor(Application.GetResourceStream(rotateConstrainedUri).Stream, true);
                cursorZoom = new Cursor(Application.GetResourceStream(zoomUri).Stream, true);
                pickCursor = new Cursor(GetCursorStream(), true);

                // Runs after all five cursor fields are filled; WinForms mode also loads its own
                // collection from the same URIs.
                cl.InitializeCursorTypes();

                if (!IsInWpfMode)
                {
                    GetCursorTypes().LoadCursors(panUri, rotateFreeUri, rotateConstrainedUri, zoomUri);
                }
            }
            catch (Exception ex)
            {
                Diagnostic.Logger.Instance.Error(cl.InstanceId, ResourceStrings.GetString(984976619), ex);
                cl.RecreateCursorTypes();
            }
        }

        /// <summary>
        /// Frees default cursors used by WinForms.
        /// </summary>
        protected virtual void FreeCursors()
        {
            // free locally managed cursors
            if (GetCursorTypes() != null)
            {
                // Disposes the whole collection, which covers both modes' cursors.
                GetCursorTypes().Dispose();
            }
        }

        internal virtual void OnCursorsInitialized()
        {
        }

        /// <summary>
        /// Disables Pen/Stylus support globally in the entire application.
        /// </summary>
        /// <remarks>To use WPF multi-touch call it from the StartUp event of the application.</remarks>
        /// <example>
        /// private void Application_Startup(object sender, StartupEventArgs e)
        /// {
        ///     WorkspaceBase.DisableWpfTabletSupport();
        /// }
        /// </example>
        public static void DisableWpfTabletSupport()
        {
            // With a null workspace the log line carries no instance id.
            ResetTabletInput(null);
        }

        /// <summary>
        /// Workaround to disable Pen/Stylus support falling back on Mouse.
        /// Without it, WPF raises stylus down/move/up events instead of mouse events on devices with tablet support.
        /// </summary>
        internal static void ResetTabletInput(Workspace cl)
        {
            // Logs the number of tablet devices and, if there are any, reads a non-public member
            // of the current InputManager through reflection and repeatedly invokes a non-public
            // method on it with 0U. The loop re-reads devices.Count each pass and stops when none
            // remain or after twice the starting count; one device allows at most two calls.
            var devices = Tablet.TabletDevices;
            string message = String.Format(ResourceStrings.GetString(984976527), devices.Count);

            if (cl != null)
                Diagnostic.Logger.Instance.Trace(cl.InstanceId, message);
            else
                Diagnostic.Logger.Instance.Trace(message);

            if (devices.Count > 0)
            {
                var stylusLogic = typeof(InputManager).InvokeMember(ResourceStrings.GetString(984976724),
                BindingFlags.NonPublic | BindingFlags.Instance |
                BindingFlags.GetProperty, null, InputManager.Current, null);
                if (stylusLogic != null)
                {
                    var stylusLogicType = stylusLogic.GetType();

                    for (int i = devices.Count * 2; devices.Count > 0 && i > 0; i--)
                    {
                        stylusLogicType.InvokeMember(ResourceStrings.GetString(984976710), BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic, null,
                            stylusLogic, new Object[] { 0U });
                    }
                }
            }
        }

        /// <summary>
        /// Sets the WinForms cursor on the host control when present and the WPF cursor on this
        /// element.
        /// </summary>
        internal void ApplyCursorContainer(Workspace.CursorContainer c)
        {
            if (hostControl != null)
            {
                hostControl.Cursor = c.CursorWF;
            }

            this.Cursor = c.Cursor;
        }

        /// <summary>
        /// Sets the cursor shown on this control.
        /// </summary>
        public void SetCursor(Stream cursorStream)
        {
            GetCursorTypes().SetActiveCursorFromStream(cursorStream);
        }

        public void SetDefaultCursor(Stream cursorStream)
        {
            GetCursorTypes().SetDefaultCursor(cursorStream);
        }

        internal CursorCollection GetCursorTypes()
        {
            // Casting through object compiles whatever the property's declared type; it fails at
            // run time if the object is not a CursorCollection.
            return (CursorCollection)(object)((Workspace)this).CursorTypes;
        }

        public void SetCursor(cursorType cursorType, Stream cursorStream)
        {
            GetCursorTypes().SetCursorFromStream(cursorType, cursorStream);
        }

        public Stream GetCursor(cursorType cursorType)
        {
            // Returns the stream the cursor was loaded from, rewound to the start, or null when
            // the cursor has no stream entry; callers share this stream, so reading moves its
            // position until the next call rewinds it.
            Cursor cursor = ((Workspace)this).CursorTypes[cursorType];
            CursorCollection.InputCursorEntry entry = GetCursorTypes().FindInputEntry(cursor);
            if (entry != null)
            {
                entry.Stream.Position = 0;
                return entry.Stream;
            }
            return null;
        }

        /// <summary>
        /// Converts the given WPF cursor to its WinForms equivalent.
        /// </summary>
        internal System.Windows.Forms.Cursor ToWinFormsCursor(Cursor cursor, out cursorType ct)
        {
            // Matches by reference against the predefined WPF cursors; ct is Arrow for a null
            // cursor, and a cursor with no match, such as one loaded from a file, throws.
            ct = cursorType.Arrow;

            if (cursor == null)
                return null;

            if (cursor == Cursors.AppStarting)
            {
                ct = cursorType.AppStarting;
                return System.Windows.Forms.Cursors.AppStarting;
            }
            else if (cursor == Cursors.Arrow)
            {
                ct = cursorType.Arrow;
                return System.Windows.Forms.Cursors.Arrow;
            }
            else if (cursor == Cursors.Cross)
            {
                ct = cursorType.Cross;
                return System.Windows.Forms.Cursors.Cross;
            }
            else if (cursor == Cursors.Hand)
            {
                ct = cursorType.Hand;
                return System.Windows.Forms.Cursors.Hand;
            }
            else if (cursor == Cursors.Help)
            {
                ct = cursorType.Help;
                return System.Windows.Forms.Cursors.Help;
            }
            else if (cursor == Cursors.IBeam)
            {
                ct = cursorType.IBeam;
                return System.Windows.Forms.Cursors.IBeam;
            }
            else if (cursor == Cursors.No)
            {
                ct = cursorType.No;
                return System.Windows.Forms.Cursors.No;
            }
            else if (cursor == Cursors.ScrollE)
            {
                ct = cursorType.PanEast;
                return System.Windows.Forms.Cursors.PanEast;
            }
            else if (cursor == Cursors.ScrollN)
            {
                ct = cursorType.PanNorth;
                return System.Windows.Forms.Cursors.PanNorth;
            }
            else if (cursor == Cursors.ScrollNE)
            {
                ct = cursorType.PanNE;
                return System.Windows.Forms.Cursors.PanNE;
            }
            else if (cursor == Cursors.ScrollNW)
            {
                ct = cursorType.PanNW;
                return System.Windows.Forms.Cursors.PanNW;
            }
            else if (cursor == Cursors.ScrollS)
            {
                ct = cursorType.PanSouth;
                return System.Windows.Forms.Cursors.PanSouth;
            }
            else if (cursor == Cursors.ScrollSE)
            {
                ct = cursorType.PanSE;
                return System.Windows.Forms.Cursors.PanSE;
            }
            else if (cursor == Cursors.ScrollSW)
            {
                ct = cursorType.PanSW;
                return System.Windows.Forms.Cursors.PanSW;
            }
            else if (cursor == Cursors.ScrollW)
            {
                ct = cursorType.PanWest;
                return GetCursorTypes().DefaultCursor = System.Windows.Forms.Cursors.PanWest;
            }
            else if (cursor == Cursors.SizeAll)
            {
                ct = cursorType.SizeAll;
                return System.Windows.Forms.Cursors.SizeAll;
            }
            else if (cursor == Cursors.SizeNESW)
            {
                ct = cursorType.SizeNESW;
                return System.Windows.Forms.Cursors.SizeNESW;
            }
            else if (cursor == Cursors.SizeNS)
            {
                ct = cursorType.SizeNS;
                return GetCursorTypes().DefaultCursor = System.Windows.Forms.Cursors.SizeNS;
            }
            else if (cursor == Cursors.SizeNWSE)
            {
                ct = cursorType.SizeNWSE;
                return System.Windows.Forms.Cursors.SizeNWSE;
            }
            else if (cursor == Cursors.SizeWE)
            {
                ct = cursorType.SizeWE;
                return System.Windows.Forms.Cursors.SizeWE;
            }
            else if (cursor == Cursors.UpArrow)
            {
                ct = cursorType.UpArrow;
                return System.Windows.Forms.Cursors.UpArrow;
            }
            else if (cursor == Cursors.Wait)
            {
                ct = cursorType.Wait;
                return System.Windows.Forms.Cursors.WaitCursor;
            }

            throw new EyeshotException(ResourceStrings.GetString(984976748));
        }
        #endregion

        #region Data

        /// <summary>
        /// Initialized before the first load; Loaded after it or after a size-change rebuild;
        /// Unloaded after OnUnloaded; Rendering after a reload until the next size change.
        /// </summary>
        private enum LoadState
        {
            Initialized = 0,
            Loaded = 1,
            Unloaded = 2,
            Rendering = 3
        }

        /// <summary>
        /// Child in WPF and design mode; its Source is either the context's Direct3D image or a
        /// converted bitmap.
        /// </summary>
        internal System.Windows.Controls.Image imageWpf;

        internal WinFormsHostElement hostWpf;

        /// <summary>
        /// WinForms path only; it is the child of hostWpf and the control whose focus
        /// PreFilterMessage checks.
        /// </summary>
        internal System.Windows.Forms.Control hostControl;

        internal KeyboardState keyboardState;

        internal RenderState2 renderState;

        /// <summary>
        /// Set when the process main window handle had to be used; keeps DisplaySettingsChanged
        /// unhooked.
        /// </summary>
        internal bool usingProcessWindowHandle;

        /// <summary>
        /// Null until OnHandleCreated produces it and again after ReleaseRenderContext; kept across
        /// unload and reload.
        /// </summary>
        internal RenderContextBase renderContext;

        /// <summary>
        /// Current scale of device pixels to device-independent units, for example 1.5 at 144 DPI;
        /// empty until GetScalingLevel or OnDpiChanged sets it.
        /// </summary>
        private SizeF scalingLevel;

        private SizeF systemScalingLevel;

        /// <summary>
        /// NativeExperimental mode: frames are drawn on demand instead of on every composition
        /// frame.
        /// </summary>
        internal bool useWpfD3D_X;

        internal Window _window;

        private LoadState loadingMode;

        private bool wasAnimationActive;

        /// <summary>
        /// Static, so one default font is shared by all workspaces in the process.
        /// </summary>
        private static System.Drawing.Font defaultFont;

        internal System.Drawing.Font currentFont;

        private WorkspaceToolTip toolTip;

        private HwndSource hsrc;

        private WorkspaceMessageFilter messageFilter;

        internal Cursor cursorPan;

        internal Cursor cursorRotateFree;

        internal Cursor cursorRotateConstrained;

        internal Cursor cursorZoom;

        internal Cursor pickCursor;

        /// <summary>
        /// The cursor shown before SetCursorHidden hid it.
        /// </summary>
        private Cursor cursorCache;

        private IntPtr wh;

        /// <summary>
        /// Cached design-mode error image; cleared on resize.
        /// </summary>
        private BitmapImage renderWpfImage;

        /// <summary>
        /// Runtime error bitmap, reused while its size matches and disposed when a normal frame
        /// renders.
        /// </summary>
        private Bitmap rednrBit;

        private bool preventFocusLostWithArrow;

        /// <summary>
        /// Starts true so the first design-mode frame renders.
        /// </summary>
        private protected bool refreshWpf = true;

        /// <summary>
        /// Set once the default scene has been initialized.
        /// </summary>
        private bool initializeScene;

        #endregion

        #region Message filter class
        /// <summary>
        /// Holds a strong reference to the workspace while registered application-wide, so the
        /// workspace stays reachable until UnregisterMessageHook removes it.
        /// </summary>
        private sealed class WorkspaceMessageFilter : System.Windows.Forms.IMessageFilter
        {
            private WorkspaceBase workspace;

            public WorkspaceMessageFilter(WorkspaceBase workspace)
            {
                this.workspace = workspace;
            }

            public bool PreFilterMessage(ref System.Windows.Forms.Message m)
            {
                return workspace.PreFilterMessage(ref m);
            }
        }
        #endregion

        #region Mouse event args classes
        /// <summary>
        /// Lets host-raised arguments carry WinForms pixel coordinates and click counts, which
        /// GetMousePosition and GetMouseClicks use instead of WPF values.
        /// </summary>
        private interface IWorkspaceMouseArgs
        {
            System.Windows.Point GetPoint();
            void SetPoint(System.Windows.Point point);
            int GetClicks();
            void SetClicks(int clicks);
        }

        /// <summary>
        /// Move arguments raised by the WinForms host; the point is in pixels and the click count
        /// comes from the WinForms event.
        /// </summary>
        private sealed class MouseMoveArgs : MouseEventArgs, IWorkspaceMouseArgs
        {
            private System.Windows.Point point;
            private int clicks;

            public MouseMoveArgs(MouseDevice mouse, int timestamp, System.Windows.Point point, int clicks)
                : base(mouse, timestamp)
            {
                SetPoint(point);
                SetClicks(clicks);
            }

            public MouseMoveArgs(MouseDevice mouse, int timestamp, StylusDevice stylusDevice, System.Windows.Point point, int clicks)
                : base(mouse, timestamp, stylusDevice)
            {
                SetPoint(point);
                SetClicks(clicks);
            }

            public System.Windows.Point GetPoint()
            {
                return point;
            }

            public void SetPoint(System.Windows.Point point)
            {
                this.point = point;
            }

            public int GetClicks()
            {
                return clicks;
            }

            public void SetClicks(int clicks)
            {
                this.clicks = clicks;
            }
        }

        /// <summary>
        /// Wheel arguments raised by the WinForms host, keeping the WinForms delta, position and
        /// clicks.
        /// </summary>
        private sealed class MouseWheelArgs : MouseWheelEventArgs, IWorkspaceMouseArgs
        {
            private System.Windows.Point point;
            private int clicks;

            public MouseWheelArgs(MouseDevice mouse, int timestamp, int delta, System.Windows.Point point, int clicks)
                : base(mouse, timestamp, delta)
            {
                SetPoint(point);
                SetClicks(clicks);
            }

            public System.Windows.Point GetPoint()
            {
                return point;
            }

            public void SetPoint(System.Windows.Point point)
            {
                this.point = point;
            }

            public int GetClicks()
            {
                return clicks;
            }

            public void SetClicks(int clicks)
            {
                this.clicks = clicks;
            }
        }

        /// <summary>
        /// Button arguments raised by the WinForms host; the click count here lets OnMouseDown
        /// detect double clicks.
        /// </summary>
        private sealed class MouseButtonArgs : MouseButtonEventArgs, IWorkspaceMouseArgs
        {
            private System.Windows.Point point;
            private int clicks;

            public MouseButtonArgs(MouseDevice mouse, int timestamp, MouseButton button, System.Windows.Point point, int clicks)
                : base(mouse, timestamp, button)
            {
                SetPoint(point);
                SetClicks(clicks);
            }

            public MouseButtonArgs(MouseDevice mouse, int timestamp, MouseButton button, StylusDevice stylusDevice, System.Windows.Point point, int clicks)
                : base(mouse, timestamp, button, stylusDevice)
            {
                SetPoint(point);
                SetClicks(clicks);
            }

            public System.Windows.Point GetPoint()
            {
                return point;
            }

            public void SetPoint(System.Windows.Point point)
            {
                this.point = point;
            }

            public int GetClicks()
            {
                return clicks;
            }

            public void SetClicks(int clicks)
            {
                this.clicks = clicks;
            }
        }
        #endregion

        #region HostWpf class
        /// <summary>
        /// Turns events of its WinForms child into WPF routed events raised on itself, and passes
        /// resize, paint and focus straight to its Parent, which is the workspace because OnLoaded
        /// made this element its Child.
        /// </summary>
        internal sealed class WinFormsHostElement : System.Windows.Forms.Integration.WindowsFormsHost
        {
            public bool isMouseEnterMouseLeaveFromOnMouseDown;
            /// <summary>
            /// Int32.MinValue ensures the first move is always raised.
            /// </summary>
            private int previousMouseLocationX = Int32.MinValue;
            private int previousMouseLocationY = Int32.MinValue;

            public WinFormsHostElement()
            {
                this.ChildChanged += OnChildChanged;
            }

            /// <summary>
            /// Unhooks the previous child before hooking the new one, so a replaced control stops
            /// forwarding events.
            /// </summary>
            private void OnChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
            {
                if (e.PreviousChild is System.Windows.Forms.Control control)
                {
                    UnregisterChildEvents(control);
                }

                if (this.Child != null)
                {
                    this.Child.MouseDown += this.HandleWindowsFormsMouseDown;
                    this.Child.MouseMove += this.HandleWindowsFormsMouseMove;
                    this.Child.MouseEnter += this.HandleWindowsFormsMouseEnter;
                    this.Child.MouseLeave += this.HandleWindowsFormsMouseLeave;
                    this.Child.MouseUp += this.HandleWindowsFormsMouseUp;
                    this.Child.MouseWheel += this.HandleWindowsFormsMouseWheel;
                    this.Child.LostFocus += this.HandleWindowsFormsLostFocus;
                    this.Child.GotFocus += this.HandleWindowsFormsGotFocus;
                    this.Child.Paint += this.HandleWindowsFormsPaint;
                    this.Child.Resize += this.HandleWindowsFormsResize;
                }
            }

            private void UnregisterChildEvents(System.Windows.Forms.Control control)
            {
                control.MouseDown -= this.HandleWindowsFormsMouseDown;
                control.MouseMove -= this.HandleWindowsFormsMouseMove;
                control.MouseEnter -= this.HandleWindowsFormsMouseEnter;
                control.MouseLeave -= this.HandleWindowsFormsMouseLeave;
                control.MouseUp -= this.HandleWindowsFormsMouseUp;
                control.MouseWheel -= this.HandleWindowsFormsMouseWheel;
                control.LostFocus -= this.HandleWindowsFormsLostFocus;
                control.GotFocus -= this.HandleWindowsFormsGotFocus;
                control.Paint -= this.HandleWindowsFormsPaint;
                control.Resize -= this.HandleWindowsFormsResize;
            }

            /// <summary>
            /// Unhooks ChildChanged and the child's events after the base dispose.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                this.ChildChanged -= OnChildChanged;

                if (Child != null)
                {
                    UnregisterChildEvents(Child);
                }
            }

            private void HandleWindowsFormsResize(object sender, EventArgs e)
            {
                ((Workspace)this.Parent).OnResize(e);
            }

            private MouseEventArgs toWpfMouseEventArgs(System.Windows.Forms.MouseEventArgs e)
            {
                return new MouseEventArgs(InputManager.Current.PrimaryMouseDevice, 0);
            }

            /// <summary>
            /// None maps to null so callers drop the event; a combination such as Left | Right
            /// matches no case and throws.
            /// </summary>
            private MouseButton? toWpfMouseButtons(System.Windows.Forms.MouseButtons e)
            {
                switch (e)
                {
                    case System.Windows.Forms.MouseButtons.Left:
                        return MouseButton.Left;
                    case System.Windows.Forms.MouseButtons.None:
                        return null;
                    case System.Windows.Forms.MouseButtons.Right:
                        return MouseButton.Right;
                    case System.Windows.Forms.MouseButtons.Middle:
                        return MouseButton.Middle;
                    case System.Windows.Forms.MouseButtons.XButton1:
                        return MouseButton.XButton1;
                    case System.Windows.Forms.MouseButtons.XButton2:
                        return MouseButton.XButton2;
                    default:
                        throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984976022));
                }
            }

            private void HandleWindowsFormsPaint(object sender, System.Windows.Forms.PaintEventArgs e)
            {
                ((Workspace)this.Parent).PaintUI(e);
            }

            private void HandleWindowsFormsGotFocus(object sender, EventArgs e)
            {
                ((Workspace)this.Parent).OnGotFocus(e);
            }

            private void HandleWindowsFormsLostFocus(object sender, EventArgs e)
            {
                ((Workspace)this.Parent).OnLostFocus(e);
            }

            private void HandleWindowsFormsMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                // Any mouse input from the WinForms child is ignored while this element is not
                // hit-test visible.
                if (!IsHitTestVisible) return;
                RaiseEvent(new MouseWheelArgs(Mouse.PrimaryDevice, 0, e.Delta, new System.Windows.Point(e.X, e.Y), e.Clicks)
                {
                    RoutedEvent = Mouse.MouseWheelEvent,
                    Source = this
                });
            }

            private void HandleWindowsFormsMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                if (!IsHitTestVisible) return;
                System.Nullable<MouseButton> buttonNullable = this.toWpfMouseButtons(e.Button);

                if (!buttonNullable.HasValue) return;

                RaiseEvent(new MouseButtonArgs(Mouse.PrimaryDevice, 0, buttonNullable.Value, new System.Windows.Point(e.X, e.Y), e.Clicks)
                {
                    RoutedEvent = Mouse.MouseUpEvent,
                    Source = this
                });
            }

            private void HandleWindowsFormsMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                if (!IsHitTestVisible) return;

                System.Nullable<MouseButton> buttonNullable = this.toWpfMouseButtons(e.Button);

                if (!buttonNullable.HasValue) return;

                MouseButtonArgs args = new MouseButtonArgs(Mouse.PrimaryDevice, 0, buttonNullable.Value, new System.Windows.Point(e.X, e.Y), e.Clicks)
                {
                    RoutedEvent = Mouse.MouseDownEvent,
                    Source = this
                };
                RaiseEvent(args);
            }

            private void HandleWindowsFormsMouseEnter(object sender, EventArgs e)
            {
                if (!IsHitTestVisible) return;

                this.RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, 0)
                {
                    RoutedEvent = Mouse.MouseEnterEvent,
                    Source = this
                });
            }

            private void HandleWindowsFormsMouseLeave(object sender, EventArgs e)
            {
                if (!IsHitTestVisible) return;

                // One leave after a mouse down is swallowed and the flag cleared, so the next real
                // leave is raised.
                if (!this.isMouseEnterMouseLeaveFromOnMouseDown)
                {
                    this.RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, 0)
                    {
                        RoutedEvent = Mouse.MouseLeaveEvent,
                        Source = this
                    });
                }

                this.isMouseEnterMouseLeaveFromOnMouseDown = false;
            }

            private void HandleWindowsFormsMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
            {
                if (!IsHitTestVisible) return;

                // A move reported at the same position as the last one is not raised.
                if (e.X != this.previousMouseLocationX || e.Y != this.previousMouseLocationY)
                {
                    this.previousMouseLocationX = e.X;
                    this.previousMouseLocationY = e.Y;

                    this.RaiseEvent(new MouseMoveArgs(Mouse.PrimaryDevice, 0, new System.Windows.Point(e.X, e.Y), e.Clicks)
                    {
                        RoutedEvent = Mouse.MouseMoveEvent,
                        Source = this
                    });
                }
            }
        }
        #endregion

        #region BlankHostControl class
        /// <summary>
        /// The WinForms control hosted in the WindowsFormsHost that redirects the Windows Forms events.
        /// </summary>
        internal sealed class BlankHostControl : System.Windows.Forms.Control
        {
            /// <summary>
            /// The empty OnPaintBackground means the area is not cleared before each Paint; drawing
            /// comes from the Paint event forwarded to the workspace's PaintUI.
            /// </summary>
            public BlankHostControl()
            {
            }

            protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
            {
            }

            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
            {
                base.OnPaint(e);
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
