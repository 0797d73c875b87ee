/*
 * Declares the per-instance state of the abstract Workspace control as one part of a partial
 * class, with no method bodies apart from one abstract initializer and two native GDI imports. The
 * fields cover input from mouse, 3D mouse, touch and stylus, rendering and clipping flags, block
 * editing, selection and actions, cameras, timers, background work, printing and frame-rate
 * sampling. Several timer fields use different timer types, which fire their callbacks on
 * different threads. Rendering data is kept apart from serialization by attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Input;
using System.Windows.Controls;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Mouse3D;
using devDept.Eyeshot.Control.MultiTouch;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Mouse input mode and the 3D-mouse objects. The settings, the raw device input and the
        /// navigator are held as separate fields.
        /// </summary>
        internal mouseInputType  mouseInput;
        private Mouse3DSettings mouse3DSettings;
        internal SpaceMouseInput spaceMouseInput;
        internal Mouse3DNavigator mouse3DNavigator;
        /// <summary>
        /// Starts at -1 rather than the int default of zero.
        /// </summary>
        private int assistiveTechnologyOrder = -1;
        private Mouse3D.ButtonEventHandler mouse3DButtonDown;
        private Mouse3D.ButtonEventHandler mouse3DButtonUp;
        private Mouse3D.MoveEventHandler Mouse3DMove2;
        /// <summary>
        /// Nine context menu items are held as separate fields. The untyped list below can hold
        /// items of any kind, not only MenuItem.
        /// </summary>
        private MenuItem contextMenuItem1, contextMenuItem2, contextMenuItem3, contextMenuItem4, contextMenuItem5, contextMenuItem6, contextMenuItem7, contextMenuItem8, contextMenuItem9;
        private List<object> contextMenuItems;
        private MultiTouchSettings multiTouchSettings;
        /// <summary>
        /// Keeping each handler delegate in a field lets the same instance be detached later with
        /// -=. A newly created lambda would not match one that is already subscribed.
        /// </summary>
        private EventHandler<StylusSystemGestureEventArgs> stylusGestureHandler;
        private EventHandler<MouseButtonEventArgs> mouseButtonHandler;
        private MultiTouchEventHandler multiTouchStartHandler;
        private MultiTouchEventHandler multiTouchDeltaHandler;
        private MultiTouchEventHandler multiTouchEndHandler;
        /// <summary>
        /// Windows Forms mouse handlers, kept beside the WPF ones above. Both input stacks are
        /// referenced in the same class.
        /// </summary>
        private System.Windows.Forms.MouseEventHandler formsMouseDownHandler;
        private System.Windows.Forms.MouseEventHandler formsMouseUpHandler;
        private Document document = null;
        /// <summary>
        /// The HBITMAP is a native GDI handle, so the garbage collector does not release it. The
        /// gdi32 DeleteObject import at the end of the class is the call that frees such a handle.
        /// </summary>
        internal IntPtr hBitmap = IntPtr.Zero; // Handle to HBITMAP used for saving image
        /// <summary>
        /// Six clipping switches of the LazyBool type, one for each kind of clipping.
        /// </summary>
        internal LazyBool softwareClipping;
        internal LazyBool rasterizationClipping;
        internal LazyBool scissorClipping;
        internal LazyBool groundLinesClipping;
        internal LazyBool layoutScissorClipping;
        internal LazyBool selectionClipping;
        internal bool cameraRayEnabled;
        /// <summary>
        /// Both fields are static, so every Workspace in the process shares one calling-application
        /// name and version.
        /// </summary>
        private static string callingAppName; // name of the calling application 
        private static string callingAppVersion; // version of the calling application
        private BoundingBoxChangedHandler boundingBoxChanged;
        /// <summary>
        /// A System.Threading.Timer runs its callback on a thread-pool thread, not the UI thread.
        /// The same holds for animationTimer and NavigationTimer.
        /// </summary>
        internal System.Threading.Timer refreshTimer;
        internal IList<Workspace> linkedWorkspaces;
        internal ControlData controlData;
        internal TempEntityList tempEntities;
        /// <summary>
        /// Holds a second block collection beside the active one, so a set of blocks can be kept
        /// aside and restored.
        /// </summary>
        private BlockKeyedCollection blocks;
        private BlockKeyedCollection blocksBackup;
        protected internal bool hasFocus;
        private WorkUnit.ProgressChangedEventHandler workProgressChanged;
        internal bool needsRefresh;
        internal TextureBase mappingTexture; //this stores the texture used when the Mode is TextureMapping
        private TextureBase[] mappingTextures; //this stores textures used when the Mode is TextureMapping and there are more than 1 viewport
        internal Camera.CameraSharedData cameraSharedData;
        private string labelText;
        private EntityGraphicsData entityGraphicsData;
        private bool isPrerendering = false; // indicates it a prerendering loop is in progress
        internal bool activateSelectionPending; //used to activate the selection after that the zoomIn/initState has been activated
        private bool isResizing;
        private bool isSuspended;
        internal TouchController touchController;
        /// <summary>
        /// Each of these Bitmaps wraps GDI+ resources and implements IDisposable.
        /// </summary>
        private Bitmap SnapshotBitmap;    // used for saving
        private Bitmap saveBitmap;    // used for saving
        private Bitmap PreviewBitmap;    // used for saving 
        private Bitmap overlayBitmap;    // used for saving 
        private Bitmap printBitmap;    // used for saving 
        private viewportLayoutType viewportLayout;
        private bool layoutChanged;
        internal IEnvironment Environment;
        private TextureMosaic textureMosaic;
        private TextureMosaic MosaicTextureBackup;
        internal bool captureRequested;
        internal Bitmap capturedBitmap;
        private bool showRotateLabel; //used to enable the 'Rotate around the' string placed in the label
        private bool IsHovering;
        internal string StatusMessage; 
        private ErrorEventHandler errorOccurred;
        internal System.Threading.Timer animationTimer;
        /// <summary>
        /// Stopwatch measures elapsed time with the high-resolution performance counter when one is
        /// available.
        /// </summary>
        private Stopwatch animationStopwatch;
        internal bool timerActive;
        private bool IsMouseCaptured;
        private Size lastClientSize;
        private int leftMargin;
        private bool sizeChanged;
        private SavedCursorState ViewStateInfo;
        internal bool suspendRedraw = false;
        private SelectionBoxColorsSettings selectionBoxColors;
        /// <summary>
        /// Starts at zero.
        /// </summary>
        private double ZoomFactor = 0;
        private MagnifyingGlassSettings magnifyingGlass;


        // TEXTURE MOSAIC
        internal TextureBase mosaicTexture;
        #region Components

        /// <summary>
        /// Designer-style container. Disposing an IContainer disposes the components added to it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion


        /// <summary>
        /// Protected so derived workspaces can reach the worker. The completed, do-work and
        /// progress handlers are kept in fields so they can be detached from it.
        /// </summary>
        protected BackgroundWorker backgroundWorker;
        private RunWorkerCompletedEventHandler workerCompleted;
        private DoWorkEventHandler workerDoWork;
        private ProgressChangedEventHandler workerProgressChanged;
        internal bool IsWorkerBusy;
        /// <summary>
        /// Zero, the initial value, matches neither of the listed calls.
        /// </summary>
        internal int zoomCallType = 0; //1 = zoom window call, 2 = zoom all call
        private int spinCount;
        private bool isSpinning;
        private Camera ActiveCamera;
        private double FrameTime;

        // FPS EVALUATION
        private readonly Stopwatch fpsStopwatch = new Stopwatch();
        /// <summary>
        /// A Queue keeps frame times in arrival order, so Dequeue always removes the oldest sample
        /// first. readonly fixes the reference only; the queue and the stopwatch above can still
        /// change.
        /// </summary>
        private readonly Queue<double> FrameTimes = new Queue<double>();
        private int fpsFrameCount;
        private int MaxFpsSamples;

        //this is used to force the shadow update when a maximize/minimize/fullscreen is performed
        private bool forceShadowUpdate;
        /// <summary>
        /// Counts resize events, alongside the shadow flag above.
        /// </summary>
        private int ResizeCounter;

        private bool IsSelectionLocked = false;
        private int pickBoxSize = 5;
        internal bool skipRedraw = false;
        private rasterizerStateType RasterizerState;
        private bool IsWireframe = false;
        private bool useShaders;
        private shaderType currentShader;
        private Camera PreviousCamera;
        private devDept.Geometry.Vector3D RotationCenter;
        private int[] menuVisibilities; //this is for menu visibilities
        internal bool IsSelectionChanged;
        private bool flatGrayBackground;
        private bool backgroundChanged;
        private System.Drawing.Color BackgroundColor;
        private System.Drawing.Color BackgroundColorBottom; // this stores the old backgroundColor2 value (used when the FlatGrayBackground property is set to true)
        private shaderType previousShader;
        private TextureMosaic backgroundMosaic;
        private string ProjectName;
        private string ExportPath;
        private string ImportPath;


        private ObjectManipulator objectManipulator;
        private bool IsManipulating;
        private TurboSettings turboSettings;
        internal BlockReference ActiveBlockReference;
        internal bool IsBlockEditing = false;
        private bool IsBlockDirty;
        private devDept.Geometry.Transformation CurrentTransform;
        /// <summary>
        /// A compile-time constant that derived classes can read. Its value is fixed in the
        /// compiled code of any assembly that uses it.
        /// </summary>
        protected const string ROOT_SCENE_PREFIX = "Root Scene";

        /// <summary>
        /// Null until a block is opened for editing. The stack returns the most recently opened
        /// block first.
        /// </summary>
        internal Stack<OpenBlockData> openBlockStack = null;
        private IReadOnlyCollection<Block> openBlocks;
        private Tuple<Stack<BlockReference>, Entity>[] BlockEntries;
        /// <summary>
        /// NonSerialized applies only to the field right after it. That is why each of the three
        /// render-state fields carries its own attribute.
        /// </summary>
        [NonSerialized]
        internal PassRenderState SceneData;
        [NonSerialized]
        internal PassRenderState.PassDrawer ActiveSceneNode;
        [NonSerialized]
        internal PassRenderState.PassDrawer HoverSceneNode;
        private BlockKeyedCollection BlockRegistry;

        internal List<Entity> VisibleEntities;
        internal List<Entity> HiddenEntities;
        internal GfxAttributesWire WireAttributes;
        private ISelectionSettings SelectionOptions;
        protected ShortcutKeysSettings shortcutKeys;
        private bool IsShortcutActive;
        private bool navigationActive;
        private System.Threading.Timer NavigationTimer;
        private NavigationTimerHandler NavigationTick;
        private bool cursorsLoaded;
        /// <summary>
        /// One Cursor per cursorType key. cursorsLoaded records whether the table has been filled.
        /// </summary>
        private Dictionary<cursorType, Cursor> CursorsByType;
        internal int ActiveCursorIndex;

        private Point LastMouseDownPoint;
        private Point LastMousePoint;
        private Point previousMousePoint;
        private actionType currentAction;
        /// <summary>
        /// A stack, so the most recent action is on top. DefaultAction and PreviousAction are held
        /// outside it.
        /// </summary>
        internal Stack<actionType> ActionHistory;
        internal bool focusViewport; // Used to set the focus on the viewport on the selectByBox and on the ZoomWindow.
        private assemblySelectionType assemblySelectionMode;
        internal Stack<BlockReference> parentReferences;
        private selectionFilterType selectionFilter;
        internal Cursor CurrentCursor;
        private bool isActionSuspended;
        private actionType lastAction;
        internal actionType DefaultAction;
        internal actionType PreviousAction;
        /// <summary>
        /// The only action field here given a non-default initial value.
        /// </summary>
        private actionType snapAction = actionType.Snap;
        /// <summary>
        /// Selected and highlighted entities are held as lists, while picked entities use a
        /// fixed-size array.
        /// </summary>
        private IList<Entity> selectedEntities;
        internal IList<Entity> highlightedEntities;
        internal Entity[] pickedEntities;
        private RotateSession rotateSession;
        internal bool isSelecting;
        private bool IsRedoEnabled;
        private SelectionChangedEventArgs pendingSelectionArgs;
        private bool isControlLoaded; // used to avoid multiple activations of ControlLoaded method after first visibility set to false.
        internal bool isAnimationPlaying; //indicates that the animation is playing
        internal bool IsCameraMoving;
        private CameraMoveEventHandler CameraMoveStarted;
        private CameraMoveEventHandler CameraMoveProgress;
        private CameraMoveEventHandler CameraMoveEnded;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread unless a
        /// SynchronizingObject is set.
        /// </summary>
        internal System.Timers.Timer CameraMoveTimer;
        private bool cameraMoveQueued;

        internal bool IsCameraLocked;
        private bool IsDoubleClickPending;
        /// <summary>
        /// A Windows Forms timer, unlike the threading timers above, raises Tick on the UI thread
        /// that created it.
        /// </summary>
        private System.Windows.Forms.Timer spinTimer;
        private int spinTicks;
        internal PolylineSelector ViewportController;

        private bool IsViewportDirty;
        private ViewportList Viewports;
        private int ActiveViewportIndex;
        private DesignTimeFuncHandler DesignTimeProvider;
        private DesignTimeFuncHandler DesignTimeProviderBackup;
        private bool IsDesignTimeMode;

        // Various properties:
        // if they are not used, no memory is allocated!
        internal BoundingBoxSettings boundingBox;
        private ButtonSettings ButtonOptions;
        private bool buttonsVisible;

        /// <summary>
        /// One LightSettings entry per light source. The ambient color is held separately.
        /// </summary>
        internal LightSettings[] LightSources;
        internal Color AmbientLightColor;
        private double NearClipDistance;
        private double FarClipDistance;
        /// <summary>
        /// Clipping planes are held as an array of the base type, so any derived plane kind fits.
        /// </summary>
        internal ClippingPlaneBase[] ClippingPlanes;
        internal PlanarShadowRenderer GridLayer;
        private BorderSettings BorderOptions;
        internal BackfaceSettings BackfaceOptions;
        private AmbientOcclusionSettings ambientOcclusion;
        internal SelectionSettings selectionSettings;

        internal DisplayModeSettings displayModeSettings;
        internal DisplayModeSettingsShaded ShadedDisplayConfig;
        internal DisplayModeSettingsFlat FlatDisplayConfig;
        internal DisplayModeSettingsRendered RenderedDisplayConfig;

        internal orientationType orientation;
        internal bool IsOrientationLocked;
        /// <summary>
        /// A single-precision factor of one millionth.
        /// </summary>
        private float ZoomSensitivity = 1E-06f;


        /// <summary>
        /// Starts at None.
        /// </summary>
        internal waitCursorType waitCursorMode = waitCursorType.None; // This property activates only if not explicitly changed by the user.

        private int WaitCursorDepth;
        private Camera.perspectiveFitType PerspectiveFit;

        // WIREFRAME HIDDEN LINE REMOVAL
        internal HiddenLinesSettings HiddenLinesConfig;
        internal bool IsHiddenLinesEnabled;
        private ProgressBar progressBar;
        private SimulationTimeLine TimelineControl;
        internal bool showProgress = true;

        // FPS EVALUATION

        protected float fps = -1;
        private bool IsFpsVisible;


        #region Standard shaders

        // SHADERS

        private bool IsStandardShadersLoaded;

        /// <summary>
        /// A collection of standard shaders to use for different visualizations
        /// </summary>

        public Dictionary<shaderType, devDept.Graphics.IShaderTechnique> StandardShaders;


        #endregion

        #region Shader timer

        // FPS
        internal long LastFrameTicks;
        /// <summary>
        /// Frame timing is stored as 64-bit tick counts.
        /// </summary>
        internal long frameStartTicks;
        internal long frameEndTicks;

        #endregion

        #region Dynamic shadow shader

        #region Camera angle shadow shader

        /// <summary>
        /// Fully qualified as Geometry.Point3D.
        /// </summary>
        internal Geometry.Point3D shadowCameraPosition;

        #endregion

        #endregion

        #region WorkUnit

        /// <summary>
        /// Null until a work unit is assigned.
        /// </summary>
        private WorkUnit BackgroundWork = null;
        /// <summary>
        /// An AutoResetEvent lets one waiting thread through for each Set, then resets itself
        /// without a further call.
        /// </summary>
        private AutoResetEvent WorkCompletedSignal; // This is to enable a WaitOne from global class level.

        /// <summary>
        /// Completed, cancelled and failed handlers for the work unit, kept in fields like the
        /// other delegates.
        /// </summary>
        private WorkUnit.WorkCompletedEventHandler WorkCompleted2;
        private WorkUnit.WorkCancelledEventHandler WorkCancelled2;
        private WorkUnit.WorkFailedEventHandler workFailed;

        #endregion


        #region Print

        /// <summary>
        /// A System.Drawing.Printing document; its PrintPage event is raised once for each page
        /// printed.
        /// </summary>
        internal PrintDocument PrintJob;
        #endregion

        // HIDDEN LINES

        private int PrintPageCount;


        /// <summary>
        /// PrintState is untyped, so any object can be stored between pages.
        /// </summary>
        private object PrintState;
        private int PrintCurrentPage;
        private int PrintStartPage;
        private int printEndPage;
        /// <summary>
        /// Paper view state for hidden-line output sits beside the print flags.
        /// </summary>
        internal bool IsPrinting;

        internal HiddenLinesViewOnPaper HiddenLinesPaperView;

        internal bool IsPaperViewActive;
        private ViewChangedEventHandler ViewChanged2;
        private SelectionChangedEventHandler SelectionChanged2;
        private bool IsViewChangePending;
        private bool isSelectionChangePending;
        private int SelectionVersion;

        private bool IsSelectionDirty;

        private SelectedItem PrimarySelection;

        /// <summary>
        /// Each concrete subclass must implement this. private protected limits access to derived
        /// classes in the same assembly.
        /// </summary>
        private protected abstract void InitializeWorkspace();

        /// <summary>
        /// Native gdi32 SelectObject puts a GDI object into a device context and returns the object
        /// it replaced.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

        /// <summary>
        /// Native gdi32 DeleteObject frees a GDI object such as the HBITMAP held in hBitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr bmp);
    }
}
