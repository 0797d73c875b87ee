/*
 * Declares the instance and static state that the partial Environment class keeps for open blocks,
 * drawing surfaces and timers, mouse, touch, stylus and 3D-mouse input, selection and actions,
 * lighting and display modes, printing and background work, along with three Win32 imports. No
 * methods are defined here, so each field starts from its initializer or its type's default
 * (false, zero or null) until other members assign it. Fields marked NonSerialized are skipped by
 * the runtime's binary serialization, and each such attribute covers only the single field
 * directly below it.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.MultiTouch;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        internal BlockReference CurrentBlock2;
        internal bool IsBlockOpen;
        Transformation currentTransformation;
        /// <summary>
        /// As a Stack, the entry pushed last is the first one popped; it has no initializer, so it
        /// stays null until assigned.
        /// </summary>
        internal Stack<OpenBlockData> openBlockStack;
        /// <summary>
        /// NonSerialized applies to IsRecordingBlock alone, which is why the attribute is repeated
        /// above each of the following fields that must also be excluded.
        /// </summary>
        [NonSerialized]
        internal bool IsRecordingBlock;
        [NonSerialized]
        internal double FrameTimeSeconds;
        [NonSerialized]
        internal BspRenderer Callbacks;
        [NonSerialized]
        internal BspRenderer.BspNode primaryRenderTarget;
        [NonSerialized]
        internal BspRenderer.BspNode secondaryRenderTarget;
        BlockKeyedCollection blockCollection;
        internal List<Entity> EntityCache;
        MultiTouchSettings multiTouchOptions;
        EventHandler<StylusSystemGestureEventArgs> stylusGestureHandler;
        EventHandler<MouseButtonEventArgs> mouseButtonHandler;
        MultiTouchEventHandler multiTouchStartedHandler;
        MultiTouchEventHandler multiTouchMovedHandler;
        MultiTouchEventHandler multiTouchEndedHandler;
        System.Windows.Forms.MouseEventHandler mouseDownHandler;
        System.Windows.Forms.MouseEventHandler mouseUpHandler;
        /// <summary>
        /// Public and keyed by shaderType; reading a missing key through the indexer throws
        /// KeyNotFoundException, while TryGetValue does not, and the dictionary itself is null
        /// until assigned.
        /// </summary>
        public Dictionary<shaderType, IShaderTechnique> StandardShaders;
        bool isMultiTouchEnabled;
        Mouse3DSettings mouse3DOptions;
        MouseInput mouseInput;
        internal bool isMouse3DActive;
        Mouse3D.ButtonEventHandler mouse3DButtonPressedHandler;
        Mouse3D.ButtonEventHandler mouse3DButtonReleasedHandler;
        Mouse3D.MoveEventHandler mouse3DMovedHandler;

        /// <summary>
        /// System.Threading.Timer callbacks run on thread-pool threads rather than the UI thread,
        /// so state shared with them, such as the paired pending flags, is reached from more than
        /// one thread.
        /// </summary>
        System.Threading.Timer mouse3DPollTimer;
        bool isMouse3DPolling = false;
        System.Threading.Timer renderTimer;
        bool isRenderPending = false;
        /// <summary>
        /// IntPtr.Zero stands for no window handle, and it stays that way until a real handle is
        /// stored.
        /// </summary>
        internal IntPtr windowHandle2 = IntPtr.Zero;
        internal BoolFlag DrawingSurface;
        BoolFlag backSurface;
        internal BoolFlag frontSurface;
        public bool IsUnlockedAtDesignTime = false;
        ExtendedSettings extendedSettings;
        string licenseKey;
        string licenseeName;
        int viewportWidth;
        int viewportHeight;
        static string DefaultTitle;
        static string DefaultDescription;
        BoundingBoxChangedHandler boundingBoxChangedHandler;
        internal System.Threading.Timer regenerationTimer;
        internal IList<Environment> linkedEnvironments;
        internal DocumentItem projectionCache;
        internal double viewCenterX;
        internal double viewCenterY;
        internal double viewWidth;
        internal double viewHeight;
        /// <summary>
        /// Created together with the instance, unlike most reference fields here, which begin as
        /// null.
        /// </summary>
        internal devDept.Graphics.ControlData ControlData = new devDept.Graphics.ControlData();
        internal TempEntityList temporaryEntities;
        internal BlockKeyedCollection activeBlocks;
        BlockKeyedCollection blockCache;
        /// <summary>
        /// The backup collection is created eagerly, while blockCollection, activeBlocks and
        /// blockCache all begin as null.
        /// </summary>
        BlockKeyedCollection blockBackup = new BlockKeyedCollection();
        internal MaterialKeyedCollection Materials;
        internal LayerKeyedCollection LayerTable;

        internal string currentFileName;

        /// <summary>
        /// Line type and text style collections exist from construction, so adding to them needs no
        /// null check first.
        /// </summary>
        LineTypeKeyedCollection lineTypeCollection = new LineTypeKeyedCollection();
        TextStyleKeyedCollection textStyleCollection = new TextStyleKeyedCollection();
        [NonSerialized]
        internal FontDataDictionary fontCache;
        /// <summary>
        /// Focus is assumed from the start; every other bool flag in this class without an
        /// initializer starts false.
        /// </summary>
        protected internal bool hasFocus = true;
        ProgressChangedEventHandler progressChangedHandler;
        internal bool isLoaded;
        internal TextureBase backgroundTexture = null;
        /// <summary>
        /// No texture slot array exists until one is allocated, so code that indexes it needs an
        /// assignment first.
        /// </summary>
        TextureBase[] textureSlots = null;
        internal Camera.CameraState cameraState;
        string viewName;
        EntityGraphicsData entityGraphics = new EntityGraphicsData();
        bool isRenderRequired;
        bool isInitializing;
        bool isClosing;
        internal bool isProjectionDirty;
        internal bool isEntitiesDirty;
        bool isInputLocked;
        bool isPrinting;
        internal TouchManipulator overlayRenderer;
        Bitmap backBufferBitmap;
        Bitmap frontBufferBitmap;
        Bitmap snapshotBitmap;
        Bitmap thumbnailBitmap;
        Bitmap overlayBitmap;
        viewportLayoutType viewportLayout;
        bool isMultiViewport;
        internal IEnvironment graphicsEnvironment;
        TextureMosaic primaryMosaic;
        TextureMosaic secondaryMosaic;
        internal bool isHardwareRendered;
        internal Bitmap screenshotBitmap;
        bool isZooming;
        bool isRotating;
        internal string ErrorDetails;
        ErrorEventHandler errorHandler;
        internal System.Threading.Timer frameTimer;
        Stopwatch frameStopwatch;
        internal bool isFrameLimited;
        bool isSizeChanging;
        System.Drawing.Size lastSize;
        int pendingResizeCount;
        bool isResizeDeferred;
        internal bool isSelectionBoxVisible;
        SelectionBoxColorsSettings selectionBoxColors;
        double selectionBoxOpacity;
        MagnifyingGlassSettings magnifyingGlass;
        internal TextureBase selectionTexture;
        attributeReferenceVisibilityType attributeVisibility;
        IContainer components;
        RunWorkerCompletedEventHandler backgroundWorkerCompletedHandler;
        DoWorkEventHandler backgroundWorkerDoWorkHandler;
        System.ComponentModel.ProgressChangedEventHandler backgroundWorkerProgressHandler;
        protected BackgroundWorker backgroundWorker;
        WorkUnit currentWorkUnit;
        /// <summary>
        /// An AutoResetEvent lets a single waiting thread through for each Set and then resets
        /// itself, so two Set calls with no waiter in between release only one later wait.
        /// </summary>
        AutoResetEvent workSignal;
        WorkCompletedEventHandler workCompletedHandler;
        WorkCancelledEventHandler workCancelledHandler;
        WorkFailedEventHandler workFailedHandler;
        bool isWorkRunning;
        Dictionary<cursorType, System.Windows.Input.Cursor> cursorCache;
        internal int activeCursorId;
        System.Drawing.Point mouseDownPoint;
        System.Drawing.Point lastMousePoint;
        System.Drawing.Point dragStartPoint;
        actionType currentAction;
        /// <summary>
        /// Actions are kept last-in first-out, so popping returns the most recently pushed action.
        /// </summary>
        internal Stack<actionType> actionStack;
        internal bool isUndoing;
        assemblySelectionType assemblySelectionMode;
        internal Stack<BlockReference> ParentStack;
        selectionFilterType selectionFilter;
        internal System.Windows.Input.Cursor selectionCursor;
        bool isSelectionEnabled;
        actionType ActionMode2;
        internal actionType defaultAction;
        actionType previousAction;
        IList<Entity> selectedEntities;
        internal IList<Entity> SimplifiedEntities;
        internal Entity[] entitySnapshot;
        RotationNavigator selectionMemento;
        internal bool isSelectionChanged;
        bool isSelectionLocked;
        SelectionChangedEventArgs selectionChangedArgs;
        bool isSelectionCleared;
        internal bool isHoverEnabled;
        internal bool isPickEnabled;
        CameraMoveEventHandler cameraMoveStartedHandler;
        CameraMoveEventHandler cameraMovingHandler;
        CameraMoveEventHandler cameraMoveEndedHandler;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless its
        /// SynchronizingObject is set, unlike the Windows Forms hover timer below.
        /// </summary>
        internal System.Timers.Timer animationTimer;
        bool isAnimating;
        internal bool isAutoFitEnabled;
        bool isNavigationActive;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread through the message loop, so it fires
        /// only while that loop is running.
        /// </summary>
        System.Windows.Forms.Timer hoverTimer;
        int hoverDelay;
        internal PolygonSelector SelectionProcessor;
        bool isNavigationEnabled;
        ViewportList Viewports;
        int activeViewportIndex;
        DesignTimeFuncHandler designTimeFuncHandler;
        DesignTimeFuncHandler designTimeCallbackHandler;
        bool isDesignTimeMode;
        internal BoundingBox SceneBounds;
        bool isBoundingBoxDirty;
        internal LightSettings[] lightSettings;
        internal Color SceneAmbientColor;
        double nearClipDistance;
        double farClipDistance;
        internal ClippingPlaneBase[] clippingPlanes;
        internal PlanarShadowRenderer lightingController;
        BorderSettings borderOptions;
        internal BackfaceSettings BackfaceOptions;
        internal Color frameColor;
        Color selectionColor;
        Color highlightColor;
        float pointSize;
        /// <summary>
        /// All four display mode settings begin as null; any member reading them depends on an
        /// earlier assignment.
        /// </summary>
        internal DisplayModeSettings WireframeSettings = null;
        internal DisplayModeSettingsShaded ShadedSettings = null;
        internal DisplayModeSettingsFlat FlatSettings = null;
        internal DisplayModeSettingsRendered RenderedSettings = null;
        /// <summary>
        /// Print and page orientation defaults to Landscape.
        /// </summary>
        internal orientationType orientation = orientationType.Landscape;
        internal bool isFitToViewport;
        float fontScale;
        internal waitCursorType waitCursor = waitCursorType.Default;
        int pendingRedrawCount;
        /// <summary>
        /// Perspective fitting defaults to HorizontalFit.
        /// </summary>
        Camera.perspectiveFitType perspectiveFit = Camera.perspectiveFitType.HorizontalFit;
        Color gridColor;
        internal HiddenLinesSettings HiddenLines = null;
        internal bool isHiddenLinesEnabled;

        ProgressBar progressBar = null;

        internal bool DrawContrastWireframe;
        protected float fps;
        internal bool isFpsVisible;
        internal int frameCount;
        int minFrameInterval;
        bool IsUnusable;
        Camera activeCamera;
        /// <summary>
        /// Rendering starts with the BackCull rasterizer state.
        /// </summary>
        rasterizerStateType RasterizerState = rasterizerStateType.BackCull;
        bool DepthPassActive;
        shaderType CurrentShaderType;
        Camera defaultCamera;
        Vector3D lightDirection;
        /// <summary>
        /// A new five-element array is made for each instance, so changing one Environment's copy
        /// leaves the others untouched.
        /// </summary>
        int[] selectedIndices = new int[] { 1, 2, 4, 5, 360 };
        internal bool IsDrawingDirections;
        bool TransparencyPass;
        bool isBoxSelecting;
        /// <summary>
        /// Hover and drag colors both start as Black.
        /// </summary>
        Color hoverColor = Color.Black;
        Color dragColor = Color.Black;
        shaderType LightingShaderType;
        TextureMosaic overlayMosaic;
        string titleText = null;
        string footerText = null;
        string tooltipText = null;
        ObjectManipulator objectManipulator;
        bool isManipulating;
        ButtonSettings buttonOptions;
        TurboSettings turboOptions;
        /// <summary>
        /// No print document exists until one is created, and the paper view below likewise starts
        /// as null.
        /// </summary>
        internal PrintDocument printDocument = null;
        int pageNumber;
        object userState;
        int printOffsetX;
        int printOffsetY;
        int printCopies;
        internal bool isPrintPreview;

        internal HiddenLinesViewOnPaper hiddenLinesPaperView = null;

        internal bool isPaperViewEnabled;
        ViewChangedEventHandler viewChangedHandler;
        SelectionChangedEventHandler selectionChangedHandler;
        bool isViewChanging;
        bool isInitialViewSet;
        int renderPassCount;
        bool isSelectionBoxActive;
        SelectedItem lastSelectedItem;
        ShortcutKeysSettings shortcutKeys;
        bool isShortcutsEnabled;
        bool isNavigationTimerRunning;
        /// <summary>
        /// As with the other System.Threading timers, its callback runs on a thread-pool thread;
        /// isNavigationTimerRunning is a separate flag and is not updated by the timer itself.
        /// </summary>
        System.Threading.Timer navigationTimer;
        NavigationTimerHandler navigationTimerHandler;

        /// <summary>
        /// Calls the Win32 function that takes a process handle and sets the ref bool to true when
        /// a debugger is attached to that process; ExactSpelling stops the marshaller from
        /// searching for A or W suffixed names, and SetLastError lets Marshal.GetLastWin32Error
        /// read the failure code.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CheckRemoteDebuggerPresent", ExactSpelling = true, SetLastError = true)]
        static extern bool CheckRemoteDebuggerPresent(IntPtr p0, ref bool p1);

        /// <summary>
        /// Selects a GDI object such as a bitmap into a device context and returns the handle of
        /// the object of the same kind that was selected there before.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

        /// <summary>
        /// Frees a GDI object such as a bitmap handle; an object that is still selected into a
        /// device context is not to be deleted, so it has to be swapped out with SelectObject
        /// first.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern IntPtr DeleteObject(IntPtr bmp);
    }
}
