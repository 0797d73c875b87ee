/*
 * Builds the abstract WPF workspace control and its 3D mouse support. The constructor fills every
 * default setting, light, clipping plane and display configuration, and registers the instance by
 * weak reference. It then sets up the 3D mouse and, unless the control is hosted in a hovering
 * designer, finishes with component setup and a manipulator. Static dependency properties expose
 * fonts, selection colors, action mode and borders, each with a change callback.
 * InitializeMouse3DDevice opens device input and installs a message hook; motion drives the
 * navigator and redraws, button presses become view, speed or toggle commands, and the
 * context-menu items are created once, then inserted or removed as devices appear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using devDept.Eyeshot.Camera;
using devDept.Eyeshot.Control.Mouse3D;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Mouse3D.tdx;
using devDept.Graphics;
using D3DShaders;
using devDept.Diagnostic;
using devDept.Geometry;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Workspace base control. Please do not use this class directly, use <see cref="Model"/> class instead, that is derived from <see cref="Workspace"/>,
    /// that provides features specifically for building CAD applications and a couple extra constructors that help in reducing your learning curve; otherwise derive
    /// your control from this class if you know what you are doing and you intend to use other means of rendering.
    /// </summary>
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    { 
        #region Constructors

        /// <summary>
        /// Order matters here: settings objects, lights and clipping planes are created before the
        /// viewport list, InitializeWorkspace and the 3D mouse, because later steps work on them.
        /// The early return skips component setup, the animation frame and step, and
        /// ActiveManipulator.
        /// </summary>
        protected Workspace() : base()
        {
            // Hardware acceleration is only requested at this point; ControlData records the
            // request.
            ControlData = new ControlData { askForHwAcc = DefaultHardwareAcceleration() };
            // Both block caches compare keys with current-culture ignore-case rules, so two block
            // names that differ only in letter case map to the same entry.
            cachedBlocks = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
            deferredCachedBlocks = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
            cameraSharedData = new CameraSharedData();
            StatusMessage = ResourceStrings.GetString(984983031);
            stopWatch = new Stopwatch();
            vertexBorderSize = 4;
            selectionBoxColorsSettings = new SelectionBoxColorsSettings();
            ZoomFactor = 0.5;
            magnifyingGlassSettings = new MagnifyingGlassSettings();
            IsWorkerBusy = true;
            // Push and pop counters both start at -1 rather than 0.
            depthOffsetPopCount = -1;

            // FrameTime is 1000 divided by DefaultDepthOffset(); a return value of 50 would give
            // 20.
            FrameTime = 1000d / DefaultDepthOffset();
            stopWatchRender = new Stopwatch();
            FrameTimes = new Queue<double>();
            depthOffsetPushCount = -1;

            ProjectName = ResourceStrings.GetString(984982937);
            ExportPath = "Eyeshot";
            ImportPath = ResourceStrings.GetString(984982944);

            turboSettings = new TurboSettings();

            openBlockStack = new Stack<OpenBlockData>();
            // The block registry uses the same case-insensitive comparer as the caches above.
            BlockRegistry = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);

            ActiveCursorIndex = 8;
            ActionHistory = new Stack<actionType>();
            selectedEntityFilter = selectionFilterType.Entity;
            entitiesHighlightedOnMouseOver = new Entity[] { };
            ViewportController = new PolylineSelector();

            // Eight light presets are built in a fixed order, so each preset keeps a stable index
            // in LightSources.
            LightSources = new[] { CreateFrontLight(), CreateSideLight(), CreateBackLight(), CreateTopLight(),
                                   CreateFlatLight(), CreateFlatLightAlt(), CreateFlatLightAltTwo(), CreateFlatLightAltThree() };

            AmbientLightColor = System.Drawing.Color.FromArgb(50, 50, 50);
            NearClipDistance = GetDefaultDepthOffset();
            FarClipDistance = 0.2;

            // Six separate ClippingPlane instances; each gets its back-reference to this workspace
            // near the end of the constructor.
            ClippingPlanes = new ClippingPlane[] { new ClippingPlane(), new ClippingPlane(), new ClippingPlane(),
                                                   new ClippingPlane(), new ClippingPlane(), new ClippingPlane() };
            GridLayer = new PlanarShadowRenderer();

            BackfaceOptions = new BackfaceSettings();

            selectionSettings = new SelectionSettings();

            displayModeSettings = CreateDisplayModeSettings();
            ShadedDisplayConfig = CreateShadedDisplaySettings();
            FlatDisplayConfig = CreateFlatDisplaySettings();
            RenderedDisplayConfig = CreateRenderedDisplaySettings();
            orientation = orientationType.CounterClockwise;
            ZoomSensitivity = 1f;
            waitCursorMode = waitCursorType.RegenAndBoundingBox;
            WaitCursorDepth = DefaultDepthOffset();
            HiddenLinesConfig = CreateHiddenLinesSettings();
            progressBar = new ProgressBar();
            IsFpsVisible = true;
            PrintPageCount = -1;
            PrintState = new object();
            IsPaperViewActive = true;
            IsViewChangePending = true;
            SelectionVersion = 300;

            LogInstanceHeader();

            Logger.Instance.Trace(InstanceId, "Eyeshot initialized");

            // Only a weak reference is stored, so this list alone does not keep the control alive
            // after it is discarded.
            devDept.Geometry.Utility.RuntimeInstances.Add(new WeakReference<IWorkspaceInternal>(this));

            new MainClass(); //Dummy call to correctly init D3DShaders.dll

            StartScca(false);

            if (DesignerProperties.GetIsInDesignMode(this))
                _isDesignMode = true;

            LoadCursors();

            shortcutKeys = new ShortcutKeysSettings();
            MultiTouch = CreateDefaultMultiTouchSettings();

            // Design mode uses a depth offset of 0 in place of the runtime default.
            SetDepthOffset(IsDesignMode() ? 0 : DefaultDepthOffset());

            SetViewportBorderSettings(new BorderSettings());
            ButtonStyle = new ButtonSettings();

            Viewports2 = new ViewportList(this);

            // Size is captured before InitializeWorkspace runs, so startingSize holds the size
            // from before workspace setup.
            startingSize = Size;
            InitializeWorkspace();

            TempEntities = new TempEntityList();

            SetBoundingBoxSettings(new BoundingBoxSettings());

            InitializeMouse3D();
            InvokeStartupHook();

            // The planes were created before this workspace was fully set up; the cast reaches the
            // internal workspace field that ties each plane back to this control.
            for (int i = 0; i < ClippingPlanes.Length; i++)
                ((ClippingPlane)ClippingPlanes[i]).workspace = this;

            // In a designer that is hovering, construction stops here and the remaining component,
            // animation and manipulator setup does not run.
            if (IsDesignerHosted() && _isDesignMode && IsHovering)
                return;

            InitializeComponents();
            SetAnimationFrame(0);
            SetAnimationStep(1);

            ActiveManipulator = new ObjectManipulator();
        }


        /// <summary>
        /// Built once per type by reflection: every public static property of Cursors whose type is
        /// a Cursor is read, and its value is added to the set. A cursor is therefore in the set
        /// only if it is one of the stock WPF cursors.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly HashSet<Cursor> CorrectCursors =
            new HashSet<Cursor>(typeof(Cursors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => typeof(System.Windows.Input.Cursor).IsAssignableFrom(p.PropertyType))
                .Select(p => (Cursor)p.GetValue(null, null)));
        #endregion

        #region Properties
        #region AutoRefreshed

        /// <summary>
        /// <para>Gets or sets a property that represents the attribute of <see cref="Workspace"/> that specifies whether the
        /// drawing is automatically refreshed. Set this true unless you know what you do.</para>
        /// <para>Defines whether the scene should be automatically refreshed, e.g. you've changed something in the underlying entity collection such as moving an entity.</para>
        /// </summary>
        public static readonly DependencyProperty AutoRefreshProperty = DependencyProperty.Register("AutoRefreshed", typeof(Boolean), typeof(Workspace),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAutoRefreshChanged));

        #endregion
        #region Font

        /// <summary>
        /// Identifies the FontFamily dependency property, that defines the font family that will be used throughout the user interface.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily",
                typeof(FontFamily), typeof(Workspace),
                new FrameworkPropertyMetadata(new FontFamily(WorkspaceBase.GetDefaultFont().FontFamily.Name), OnFontFamilyChanged));

        /// <summary>
        /// Identifies the FontStyle dependency property, that defines the font style that will be used throughout the user interface.
        /// </summary>
        public static readonly DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle",
                typeof(FontStyle), typeof(Workspace),
                new FrameworkPropertyMetadata(FontStyles.Normal, OnFontStyleChanged));

        /// <summary>
        /// Identifies the FontWeight dependency property, that defines the font weight that will be used throughout the user interface.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight",
                typeof(FontWeight), typeof(Workspace),
                new FrameworkPropertyMetadata(FontWeights.Normal, OnFontWeightChanged));

        /// <summary>
        /// Identifies the FontSize dependency property, that defines the font size that will be used throughout the user interface.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize",
                typeof(double), typeof(Workspace),
                new FrameworkPropertyMetadata((double)10, OnFontSizeChanged));
        #endregion

        #region IsRuning

        /// <summary>
        /// Holds the same resource string the constructor assigns to StatusMessage.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static string pathResources = ResourceStrings.GetString(984983031);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static bool IsEnabledByDefault = true;

        #endregion

        #region ActionMode

        /// <summary>
        /// Identifies the ActionMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ActionModeProperty =
            DependencyProperty.Register("ActionMode", typeof(actionType), typeof(Workspace),
                new FrameworkPropertyMetadata(default(actionType),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActionModeChanged, CoerceActionMode));

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        static int instanceCounter = 100;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static bool POD_TBMODE_NO_LIC_SIGN_FAILED = false;

        #endregion
        #region ViewportBorder

        /// <summary>
        /// Identifies the ViewportBorder dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportBorderProperty =
            DependencyProperty.Register("ViewportBorder", typeof(BorderSettings), typeof(Workspace),
                        new FrameworkPropertyMetadata(null, OnViewportBorderChanged));
        #endregion

        #region EnableAmbientOcclusion

        /// <summary>
        /// The default comes from AmbientOcclusionSettings.DefaultEnabled, which is read once when
        /// the type is initialized.
        /// </summary>
        public static readonly DependencyProperty EnableAmbientOcclusionProperty =
            DependencyProperty.Register("EnableAmbientOcclusionProperty", typeof(bool), typeof(Workspace),
                new FrameworkPropertyMetadata(AmbientOcclusionSettings.DefaultEnabled, OnAmbientOcclusionEnabledChanged));
        #endregion

        #region SelectionColor

        /// <summary>
        /// Contains all the selection color-related settings.
        /// </summary>
        public static readonly DependencyProperty SelectionColorProperty =
            DependencyProperty.Register("SelectionColor", typeof(System.Drawing.Color), typeof(Workspace),
                new FrameworkPropertyMetadata(SelectionSettings.GetDefaultSelectionColor(), OnSelectionColorChanged));
        /// <summary>
        /// Contains all the selection color-related settings.
        /// </summary>
        public static readonly DependencyProperty SelectionColorDynamicProperty =
            DependencyProperty.Register("SelectionColorDynamic", typeof(System.Drawing.Color), typeof(Workspace),
                new FrameworkPropertyMetadata(SelectionSettings.GetDefaultSelectionColorDynamic(), OnSelectionColorDynamicChanged));
        /// <summary>
        /// Gets or sets the value that is used to determine the selection line weight scale factor.
        /// </summary>
        public static readonly DependencyProperty SelectionLineWeightScaleFactorProperty =
            DependencyProperty.Register("SelectionLineWeightScaleFactor", typeof(float), typeof(Workspace),
                new FrameworkPropertyMetadata(SelectionSettings.GetDefaultSelectionLineWeightScaleFactor(), OnSelectionLineWeightChanged));
        #endregion

        #region Mouse3D

        /// <summary>
        /// The mouse3D settings class
        /// </summary>
        public Mouse3DSettings Mouse3D
        {
            // Lazily creates the default settings when none exist yet, so this getter never
            // returns null unless a caller has explicitly set null.
            get
            {
                if (mouse3dSettings == null)
                    InitializeMouse3D();

                return mouse3dSettings;
            }
            set
            {
                // The value must be non-null, because SetWorkspace is called on it next; that call
                // ties the settings back to this workspace.
                mouse3dSettings = value;
                mouse3dSettings.SetWorkspace(this);
            }
        }
        /// <summary>
        /// Uses the WPF ShouldSerialize naming convention: the settings are written out only when
        /// they differ from a freshly built default instance.
        /// </summary>
        private bool ShouldSerializeMouse3D()
        {
            return Mouse3D.ShouldSerialize(CreateDefaultMouse3DSettings());
        }
        private static Mouse3DSettings CreateDefaultMouse3DSettings()
        {
            // The only non-default setting is automatic center of rotation.
            return new Mouse3DSettings { AutoCenterOfRotation = true };
        }
        /// <summary>
        /// Assigning through the property already calls SetWorkspace, so the next call repeats the
        /// same binding.
        /// </summary>
        private void InitializeMouse3D()
        {
            Mouse3D = CreateDefaultMouse3DSettings();
            Mouse3D.SetWorkspace(this);
        }

        #endregion
        #endregion

        #region Mouse3D

        /// <summary>
        /// Motion is ignored while there are no viewports. Otherwise the translations go to the
        /// navigator and the active viewport is redrawn.
        /// </summary>
        protected internal virtual void OnMouse3DMove(object sender, MoveEventArgs e)
        {
            if (Viewports2.Count == 0)
                return;

            Viewport viewport = GetActiveViewport();

            eye2W.ApplyMotion(e.translations);

            // Transparency sorting runs only when the counter was still zero, which is the first
            // motion event since it was last zero. Each later event just increments the counter.
            if (move3Dcount++ == 0)
                SortEntitiesForTransparency2();

            RedrawActiveViewport();

            // Marks that a regen is wanted once the motion stops.
            autoRegen = true;

            // CameraMoving is raised, and the viewport-center dispatcher runs on the viewport
            // midpoint, only while initTimer is not running. For an 800×600 viewport that midpoint
            // is (400, 300).
            if (!initTimer.Enabled)
            {
                viewport.tiledMultiPointViewportCenterDispatcher(viewport.Size.Width / 2, viewport.Size.Height / 2);
                RaiseCameraMoving(GetActiveViewportIndex());
            }

            // The timer is stopped on every event before the delay timer is started.
            initTimer.Stop();

            StartDelayTimer();
        }

        protected internal virtual void OnMouse3DButtonUp(object sender, ButtonEventArgs e)
        {
        }

        private void HandleMouse3DButton(ButtonEventArgs e)
        {
            // V3Dk0 leaves before the nesting counter is touched, so it triggers neither an action
            // nor Invalidate.
            virtualKey vk = e.VirtualKey;

            if (vk == virtualKey.V3Dk0)
                return;

            // The counter equals 1 only in the outermost call. A call that re-enters while another
            // is in progress sees 2 and skips the guarded view, spin and custom-view actions.
            // Plain toggles and speed steps run at any depth.
            fromButtonEventHandler++;

            // The workspace comes from the settings object, which the Mouse3D setter binds to this
            // instance.
            Workspace workspace = mouse3dSettings.GetWorkspace();
            var viewport = workspace.GetActiveViewport();

            switch (vk)
            {
                case virtualKey.V3DkDominant:
                    mouse3dSettings.SingleAxisFilter = !mouse3dSettings.SingleAxisFilter;
                    break;
                case virtualKey.V3DkRotate:
                    GetActiveViewport().Rotate.Enabled = !GetActiveViewport().Rotate.Enabled;
                    break;
                case virtualKey.V3DkPanzoom:
                    mouse3dSettings.Enabled = !mouse3dSettings.Enabled;
                    break;
                case virtualKey.V3DkPlus:
                    // Speed changes in steps of 0.25. Starting from 1, two Plus presses give 1.5,
                    // which matches no item in the integer-indexed speed submenu.
                    mouse3dSettings.SpeedFactor += 0.25;
                    break;
                case virtualKey.V3DkMinus:
                    mouse3dSettings.SpeedFactor -= 0.25;
                    break;

                case virtualKey.V3DkFit:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) workspace.ZoomFit();
                    break;
                case virtualKey.V3DkTop:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.Top, true, true);
                    break;
                case virtualKey.V3DkBottom:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.Bottom, true, true);
                    break;
                case virtualKey.V3DkLeft:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.Left, true, true);
                    break;
                case virtualKey.V3DkRight:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.Right, true, true);
                    break;
                case virtualKey.V3DkFront:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.Front, true, true);
                    break;
                case virtualKey.V3DkBack:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.Back, true, true);
                    break;
                case virtualKey.V3DkRollCw:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.RotateCamera(viewport.Camera.ViewNormal, -90, false, true);
                    break;
                case virtualKey.V3DkRollCcw:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.RotateCamera(viewport.Camera.ViewNormal, 90, false, true);
                    break;
                case virtualKey.V3DkIso1:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.Trimetric, true, true);
                    break;
                case virtualKey.V3DkIso2:
                    // do not respond to auto repeat
                    if (fromButtonEventHandler == 1) viewport.SetView(viewType.DimetricBRF, true, true);
                    break;

                case virtualKey.V3DkSpinCw:
                    if (fromButtonEventHandler == 1)
                    {
                        // Composes a quarter turn about Z into the camera rotation. With
                        // LockHorizon on, the navigator is resynced to the new rotation and center
                        // so later motion starts from it.
                        viewport.Camera.Rotation *= new Quaternion(Vector3D.AxisZ, -90);
                        if (mouse3dSettings.LockHorizon)
                            eye2W.UpdateCameraRotation(viewport.Camera.centerOfRotation, viewport.Camera.Rotation);
                    }
                    break;
                case virtualKey.V3DkSpinCcw:
                    if (fromButtonEventHandler == 1)
                    {
                        viewport.Camera.Rotation *= new Quaternion(Vector3D.AxisZ, 90);
                        if (mouse3dSettings.LockHorizon)
                            eye2W.UpdateCameraRotation(viewport.Camera.centerOfRotation, viewport.Camera.Rotation);
                    }
                    break;
                case virtualKey.V3DkTiltCw:
                    if (fromButtonEventHandler == 1)
                    {
                        // Same pattern as the spin cases, but the quarter turn is about the X
                        // axis.
                        viewport.Camera.Rotation *= new Quaternion(Vector3D.AxisX, -90);
                        if (mouse3dSettings.LockHorizon)
                            eye2W.UpdateCameraRotation(viewport.Camera.centerOfRotation, viewport.Camera.Rotation);
                    }
                    break;
                case virtualKey.V3DkTiltCcw:
                    if (fromButtonEventHandler == 1)
                    {
                        viewport.Camera.Rotation *= new Quaternion(Vector3D.AxisX, 90);
                        if (mouse3dSettings.LockHorizon)
                            eye2W.UpdateCameraRotation(viewport.Camera.centerOfRotation, viewport.Camera.Rotation);
                    }
                    break;
                case virtualKey.V3DkCustomView1Loader:
                    if (fromButtonEventHandler == 1)
                        Mouse3D.LoadCustomView(1);
                    break;
                case virtualKey.V3DkCustomView2Loader:
                    if (fromButtonEventHandler == 1)
                        Mouse3D.LoadCustomView(2);
                    break;
                case virtualKey.V3DkCustomView3Loader:
                    if (fromButtonEventHandler == 1)
                        Mouse3D.LoadCustomView(3);
                    break;

                case virtualKey.V3DkCustomView1Saver:
                    if (fromButtonEventHandler == 1)
                        Mouse3D.SaveCustomView(1);
                    break;
                case virtualKey.V3DkCustomView2Saver:
                    if (fromButtonEventHandler == 1)
                        Mouse3D.SaveCustomView(2);
                    break;
                case virtualKey.V3DkCustomView3Saver:
                    if (fromButtonEventHandler == 1)
                        Mouse3D.SaveCustomView(3);
                    break;

                // unused keys
                case virtualKey.V3DkMenu:
                    break;
                case virtualKey.V3Dk1:
                    break;
                case virtualKey.V3Dk2:
                    break;
                case virtualKey.V3Dk3:
                    break;
                case virtualKey.V3Dk4:
                    break;
                case virtualKey.V3Dk5:
                    break;
                case virtualKey.V3Dk6:
                    break;
                case virtualKey.V3Dk7:
                    break;
                case virtualKey.V3Dk8:
                    break;
                case virtualKey.V3Dk9:
                    break;
                case virtualKey.V3Dk10:
                    break;
                case virtualKey.V3DkEsc:
                    break;
                case virtualKey.V3DkAlt:
                    break;
                case virtualKey.V3DkShift:
                    break;
                case virtualKey.V3DkCtrl:
                    break;
                default:
                    break;
            }

            // Runs for every key that reaches the switch, including unused ones, so any such press
            // repaints the control.
            workspace.Invalidate();

            // Restores the nesting depth so the next top-level press sees 1 again.
            fromButtonEventHandler--;
        }

        protected internal virtual void OnMouse3DButtonDown(object sender, ButtonEventArgs e)
        {
            // Button-down is routed to the shared handler, while button-up does nothing here
            // unless a derived class overrides it.
            HandleMouse3DButton(e);
        }

        private void ToggleMouse3DContextMenu()
        {
            // Does nothing without a context menu. An open menu is closed and its 3D mouse items
            // are removed; a closed one gets the items and opens at the mouse pointer.
            ContextMenu menu = ContextMenu;

            if (menu != null)
            {
                if (menu.IsOpen)
                {
                    menu.IsOpen = false;
                    RemoveMouse3DContextMenuItems();
                    return;
                }

                menu.Placement = PlacementMode.MousePoint;
                AddMouse3DContextMenuItems();
                menu.IsOpen = true;
            }
        }

        /// <summary>
        /// The Mouse3DButtonDown event is raised when a key on the Mouse3D is pressed.
        /// </summary>
        [Description("Occurs when a Mouse3D button is pressed.")]
        [Category("Workspace")]
        public event ButtonEventHandler Mouse3DButtonDown
        {
            // Subscriptions go to the private backing delegate, which is what the raising code
            // invokes.
            add { mouse3DButtonDownHandler += value; }
            remove { mouse3DButtonDownHandler -= value; }
        }

        /// <summary>
        /// The Mouse3DKeyUp event is raised when a key on the Mouse3D is released.
        /// </summary>
        [Description("Occurs when a Mouse3D button is released.")]
        [Category("Workspace")]
        public event ButtonEventHandler Mouse3DButtonUp
        {
            add { mouse3DButtonUpHandler += value; }
            remove { mouse3DButtonUpHandler -= value; }
        }

        /// <summary>
        /// The Mouse3DMove event is raised when a key Mouse3D is being moved.
        /// </summary>
        [Description("Occurs when a Mouse3D movement operation is performed.")]
        [Category("Workspace")]
        public event MoveEventHandler Mouse3DMove
        {
            add { mouse3DMoveHandler += value; }
            remove { mouse3DMoveHandler -= value; }
        }

        internal void InitializeMouse3DDevice()
        {
            // A window handle is required, since device input and the message hook both bind to
            // it; without one the method returns with nothing changed.
            if (GetControlHandle() == IntPtr.Zero)
                return;

            IntPtr hWin = GetControlHandle();

            try
            {
                // Failure to open the device is logged and treated the same as having no device.
                mouse3dHid = new SpaceMouseInput(hWin);
            }
            catch (Exception ex)
            {
                mouse3dHid = null;
                Logger.Instance.Trace(InstanceId, ex.Message);
            }

            // The navigator is created only once and kept across repeated calls.
            if (eye2W == null)
                eye2W = new Mouse3DNavigator(this);

            Logger.Instance.Trace(InstanceId, mouse3dHid != null ? "[3Dconnexion] TDx device connected" : "[3Dconnexion] TDx device not connected");

            if (mouse3dHid == null)
            {
                // With no device, input handlers are detached and neither the hook nor the
                // subscriptions are set up.
                DetachInputHandlers();
                return;
            }

            // Any earlier hook is removed before a new one is registered, so calling this method
            // again does not leave two hooks installed.
            UnregisterMessageHook();
            RegisterMessageHook();

            mouse3dHid.EnumerateDevices();

            // Device enumeration comes first, and then the subscriptions are updated to match the
            // current settings.
            if (Mouse3D != null)
                UpdateMouse3DSubscriptions();
        }

        /// <summary>
        /// Runs as the context menu is about to open. A null mouse3DMenu means the items are not
        /// inserted, so they are added when a device is present and removed when none is.
        /// </summary>
        internal void UpdateMouse3DContextMenuItems(object sender, ContextMenuEventArgs e)
        {
            if (mouse3dHid.HasDevices())
            {
                if (mouse3DMenu == null)
                    AddMouse3DContextMenuItems();
            }
            else
            {
                if (mouse3DMenu != null)
                    RemoveMouse3DContextMenuItems();
            }
        }

        private void CreateMouse3DMenuItems()
        {
            // speed3D doubles as the created flag for all nine menu items, so they are built, and
            // their toggle handlers attached, on the first call only.
            if (speed3D == null)
            {
                var alignmentH = HorizontalAlignment.Left;
                var alignmentV = VerticalAlignment.Center;

                speed3D = new MenuItem { Header = Mouse3DResources.ContextMenu_3DMouse_Settings_Speed, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                rotateMenu = new MenuItem { Header = "Orbit", IsChecked = true, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                mouse3DMenuItem = new MenuItem { Header = Mouse3DResources.ContextMenu_3DMouse, IsChecked = true, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                mouse3DSettings = new MenuItem { Header = Mouse3DResources.ContextMenu_3DMouse_Settings, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                lockHorizon = new MenuItem { Header = Mouse3DResources.ContextMenu_3DMouse_Settings_LockHorizon, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                autocenterOfRotation = new MenuItem { Header = Mouse3DResources.ContextMenu_3DMouse_Settings_AutoCenter, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                autoHideCenterOfRotation = new MenuItem { Header = Mouse3DResources.ContextMenu_3DMouse_Settings_AutoHideCenterOfRotation, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                showCenterOfRotation = new MenuItem { Header = Mouse3DResources.ContextMenu_3DMouse_Settings_ShowCenterOfRotation, HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };
                alwaysShowCenterOfRotation = new MenuItem { Header = ResourceStrings.GetString(984983329), HorizontalContentAlignment = alignmentH, VerticalContentAlignment = alignmentV };

                // The toggle handlers are subscribed here, once for each item.
                rotateMenu.Click += ToggleRotateEnabled;
                mouse3DMenuItem.Click += ToggleMouse3DEnabled;
                lockHorizon.Click += new RoutedEventHandler(ToggleLockHorizon);
            }
        }
        
        protected virtual void AddMouse3DContextMenuItems()
        {
            CreateMouse3DMenuItems();

            // Fixes the item order that the menu shows. The two Separator objects are created new
            // on every call.
            mouse3DMenu = new List<object> { rotateMenu, mouse3DMenuItem, new Separator(), speed3D, new Separator(), mouse3DSettings, lockHorizon };

            // add options to the context menu already existing
            if (ContextMenu != null && ContextMenu != null && mouse3DMenu.Any(m => !ContextMenu.Items.Contains(m)))
            {
                // first remove from right menu (nothing happens if not there)
                foreach (var item in mouse3DMenu)
                    ContextMenu.Items.Remove(item);

                // then add and ensure correct order
                foreach (var item in mouse3DMenu)
                    ContextMenu.Items.Add(item);

                // Handlers and submenus are wired only after the items have actually been inserted
                // into the menu.
                WireMouse3DMenuEvents();
            }
        }

        private void WireMouse3DMenuEvents()
        {
            // Each speed item's header is one space longer than the one before, and there is one
            // item per eSpeed value.
            String header = String.Empty;
            double traslationSpeed = Mouse3D.SpeedFactor;
            speed3D.Items.Clear();
            foreach (int i in Enumerable.Range(0, Enum.GetValues(typeof(eSpeed)).Length))
            {
                header += " ";
                // Item i is checked when SpeedFactor equals i exactly. With a factor of 2, the
                // third item is checked; with 1.25, none is.
                var item = new MenuItem { Header = header, IsChecked = i == traslationSpeed };
                // Since C# 5 the foreach variable is fresh on each pass, so each lambda keeps its
                // own index and sets SpeedFactor to that index.
                item.Click += (o, routedEventArgs) =>
                {
                    mouse3dSettings.SpeedFactor = i;
                    ((MenuItem)o).IsChecked = true;
                    // uncheck other checked items
                    foreach (MenuItem menuItem in speed3D.Items.Cast<MenuItem>().Where(m => m.IsChecked).Where(menuItem => menuItem != o))
                        menuItem.IsChecked = false;
                };
                speed3D.Items.Add(item);
                speed3D.SubmenuOpened += UpdateSpeedFactorChecks;
            }

            // The setting takes the inverse of the check mark currently shown; clicking the item
            // does not flip the mark itself.
            autocenterOfRotation.Click += (o, args) => { Mouse3D.AutoCenterOfRotation = !autocenterOfRotation.IsChecked; };
            
            mouse3DSettings.Items.Clear(); // it actually could be empty

            // WPF rejects adding an element that already has a logical parent, so an item is added
            // only when it has none.
            if (autocenterOfRotation.Parent == null)
                mouse3DSettings.Items.Add(autocenterOfRotation);

            mouse3DSettings.Items.Add(new Separator());

            if (autoHideCenterOfRotation.Parent == null)
                mouse3DSettings.Items.Add(autoHideCenterOfRotation);

            if (showCenterOfRotation.Parent == null)
                mouse3DSettings.Items.Add(showCenterOfRotation);

            if (alwaysShowCenterOfRotation.Parent == null)
                mouse3DSettings.Items.Add(alwaysShowCenterOfRotation);

            mouse3DSettings.SubmenuOpened += UpdateCenterOfRotationChecks;

            autoHideCenterOfRotation.Click += SetCenterOfRotationOff;
            showCenterOfRotation.Click += (o, args) =>
            {
                Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.Visible; Invalidate();
            };
            alwaysShowCenterOfRotation.Click += SetCenterOfRotationAlways;

            // update menu items
            ContextMenuOpening += (s, __) =>
            {
                rotateMenu.IsChecked = GetActiveViewport().Rotate.Enabled;
                mouse3DMenuItem.IsChecked = Mouse3D.Enabled;
                lockHorizon.IsChecked = Mouse3D.LockHorizon;
            };
        }

        protected virtual void RemoveMouse3DContextMenuItems()
        {
            // Without a context menu, only the list is dropped, which marks the items as not
            // inserted.
            if (ContextMenu == null)
            {
                mouse3DMenu = null;
                return;
            }

            foreach (object item in mouse3DMenu)
                ContextMenu.Items.Remove(item);

            // A menu left empty after removal is detached, so a menu made only of these items goes
            // away with them.
            if (ContextMenu.Items.Count == 0)
                ContextMenu = null;

            // Resetting to null is what the add and update paths read as "not inserted".
            mouse3DMenu = null;
        }
        #endregion
    }
}
