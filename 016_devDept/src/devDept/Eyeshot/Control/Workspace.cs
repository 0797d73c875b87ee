/*
 * Holds the per-instance state of an abstract WPF workspace control and declares the native
 * helpers it relies on; nothing here runs any logic. The fields fall into a few groups: input
 * handlers (3D mouse, stylus, touch, WPF and WinForms mouse), rendering and frame-timing data,
 * cached bitmaps, timers and background-work plumbing, block-navigation stacks, and display
 * settings. Almost every field is hidden from debugger variable windows, so the few that are not
 * (hasFocus, femMeshAnimation, backgroundWorker, shortcutKeys, fps, StandardShaders) stand out
 * when inspecting an instance. Derived classes in this assembly must supply InitializeRenderState.
 * The two GDI imports give direct access to device-context object selection and handle release.
 */
using devDept.Eyeshot.Control.MultiTouch;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinForms = System.Windows.Forms;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Abstract class that implements the stand-alone control that can be used inside WPF user interfaces.
    /// </summary>
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal mouseInputType InputMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Mouse3DSettings mouse3DOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal RenderDevice RenderBackend;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Mouse3DNavigator SceneGraph;
        /// <summary>
        /// Explicitly starts at zero, which is also the default for an int field, so this
        /// initializer does not change behavior.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int buttonState = 0;
        /// <summary>
        /// These delegate types are nested in Mouse3D, so only handlers with that class's button
        /// and move signatures can be stored here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Mouse3D.ButtonEventHandler buttonPressedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Mouse3D.ButtonEventHandler buttonReleasedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Mouse3D.MoveEventHandler mouseMoveHandler;
        /// <summary>
        /// MenuItem resolves to the WPF System.Windows.Controls type, because System.Windows.Forms
        /// is reachable only through the WinForms alias and not through a plain using.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem zoomMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem panMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem rotateMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem mouse3DMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem selectAllMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem lockHorizonMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem autoCenterMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem centerVisibilityFirstMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem centerVisibilitySecondMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem centerVisibilityThirdMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MenuItem projectionMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MultiTouchSettings multiTouchOptions;
        /// <summary>
        /// The stylus-gesture and mouse-button handlers use WPF event-argument types, while the
        /// mouse handlers further down use the WinForms delegate, so the control keeps handler
        /// slots for both UI stacks.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private EventHandler<StylusSystemGestureEventArgs> stylusGestureHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private EventHandler<MouseButtonEventArgs> mouseButtonHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MultiTouchEventHandler multiTouchStartHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MultiTouchEventHandler multiTouchMoveHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MultiTouchEventHandler multiTouchEndHandler;
        /// <summary>
        /// Qualified through the WinForms alias because System.Windows.Input is also imported;
        /// without the alias, a bare MouseEventHandler would refer to the WPF delegate, whose
        /// signature differs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private WinForms.MouseEventHandler mouseDownHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private WinForms.MouseEventHandler mouseUpHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Document sceneDocument;

        /// <summary>
        /// IntPtr.Zero is the null handle value, so comparing against it tells whether a native
        /// handle has been stored yet.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal IntPtr NativeHandle = IntPtr.Zero;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DeviceContextHandle DeviceContext;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isLoaded;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isRendering;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isDirty = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private BoundingBoxChangedHandler boundingBoxChangedCallback;
        /// <summary>
        /// A System.Threading.Timer runs its callback on a thread-pool thread, not the WPF
        /// dispatcher thread, so work started from it cannot touch UI objects directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal System.Threading.Timer RedrawTimer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal IList<Workspace> ChildWorkspaces;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal ControlData ControlInfo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TempEntityList pendingEntities;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal BlockKeyedCollection Blocks2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private BlockKeyedCollection blockCache;
        /// <summary>
        /// Unlike most fields, this one carries no DebuggerBrowsable attribute, so it stays visible
        /// in debugger windows; protected internal makes it reachable from any subclass and from
        /// anywhere in this assembly.
        /// </summary>
        protected internal bool hasFocus;

        /// <summary>
        /// This is the WorkUnit-nested progress delegate, a different type from the
        /// System.ComponentModel.ProgressChangedEventHandler declared further down, even though the
        /// short names match.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private WorkUnit.ProgressChangedEventHandler progressHandler;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsAnimating;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal TextureBase BackgroundTexture;
        /// <summary>
        /// System.Drawing.Bitmap wraps GDI+ resources and implements IDisposable, so each bitmap
        /// assigned to a field like this one holds unmanaged memory until it is disposed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Bitmap snapshotBitmap;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Camera.CameraSharedData SharedCameraData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string layoutName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private EntityGraphicsData entityGraphics;

        /// <summary>
        /// private protected limits access to subclasses that are also in this assembly, which is
        /// narrower than protected or internal alone.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private protected bool isBusy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isResizing;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsPrinting;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isMouseCaptured;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal RenderOverlay OverlayLayerData;

        /// <summary>
        /// Five separate bitmap slots let several kinds of captured image exist at once, each a
        /// disposable GDI+ object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Bitmap cachedFrame;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Bitmap cachedPreview;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Bitmap cachedPick;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Bitmap cachedDepth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Bitmap cachedSelection;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private viewportLayoutType layoutMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isLayoutDirty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal IEnvironment Environment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TextureMosaic mosaicFront;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TextureMosaic mosaicBack;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TextureMosaic mosaicLeft;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TextureMosaic mosaicRight;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsCapturingThumbnail;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Bitmap ScreenCapture;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isDragging;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isPanning;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string StatusText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ErrorEventHandler errorHandler;

        /// <summary>
        /// Like RedrawTimer, this is a thread-pool timer, so its callback must reach WPF objects
        /// through the dispatcher.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal System.Threading.Timer AnimationTimer;
        /// <summary>
        /// Not initialized here, so it is null until assigned, unlike renderStopwatch below, which
        /// is created with the instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Stopwatch frameStopwatch;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsHovering;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isTooltipVisible;
        /// <summary>
        /// Written with the full System.Drawing name because System.Windows is also imported and
        /// defines its own Size, which would make the short name ambiguous.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Drawing.Size controlSize;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int lastWidth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isSizeChanged;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SavedCursorState currentState;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsSelectionEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SelectionBoxColorsSettings selectionBoxColors;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private double zoomFactor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MagnifyingGlassSettings magnifierOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal TextureBase OverlayTexture;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private IContainer components;
        /// <summary>
        /// These three delegate types match the RunWorkerCompleted, DoWork and ProgressChanged
        /// events of System.ComponentModel.BackgroundWorker, the type of the backgroundWorker
        /// field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private RunWorkerCompletedEventHandler workerCompletedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DoWorkEventHandler workerDoWorkHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.ComponentModel.ProgressChangedEventHandler workerProgressHandler;
        protected BackgroundWorker backgroundWorker;
        /// <summary>
        /// An AutoResetEvent releases a single waiting thread per Set call and then returns to the
        /// unsignaled state by itself.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private AutoResetEvent workerSignal;
        /// <summary>
        /// The DebuggerBrowsable attribute on a multi-field declaration applies to both names, so
        /// both strings are hidden from the debugger.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string lastErrorMessage, lastStatusMessage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsRedrawPending;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int RedrawCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int pendingRedraws;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isFirstFrame;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Camera activeCamera;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private double lastFrameTime;
        /// <summary>
        /// readonly fixes which Stopwatch instance the field refers to; the stopwatch can still be
        /// started, stopped and reset.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly Stopwatch renderStopwatch = new Stopwatch();
        /// <summary>
        /// A Queue returns values first-in, first-out, so the oldest stored frame time is the first
        /// one dequeued.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly Queue<double> frameTimes = new Queue<double>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int frameCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int fpsCounter;
        /// <summary>
        /// Another field left visible in the debugger; protected exposes it to every subclass,
        /// including those outside this assembly.
        /// </summary>
        protected bool femMeshAnimation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isMeshAnimating;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int animationStep;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool hasProgressiveFrame;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int animationFrame;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsWireframe;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private rasterizerStateType rasterizerState;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool ColoredPassDrawn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool GrayPassDrawn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private shaderType activeShader;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Camera previousCamera;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Vector3D lastPosition;
        /// <summary>
        /// Array fields default to null, so code reading this must handle the case where no array
        /// has been assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int[] selectedIndices;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsRenderingPaused;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool skipNonPolygonal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isHighlighting;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Drawing.Color backColor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Drawing.Color highlightColor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private shaderType hiddenLinesWireShader;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TextureMosaic mosaicOverlay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ObjectManipulator objectManipulator2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isManipulating;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal BlockReference ActiveBlock;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsBlockEditing;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool boundingBoxReady;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Transformation inverseTransformationCache;

        /// <summary>
        /// A const is fixed at compile time; derived code in another assembly keeps the old string
        /// until it is rebuilt, even if this value is changed.
        /// </summary>
        protected const string ROOT_SCENE_PREFIX = "Root Scene";
        /// <summary>
        /// A Stack returns the most recently pushed entry first, so Peek and Pop always give the
        /// innermost opened item.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Stack<OpenBlockData> OpenBlocks;
        /// <summary>
        /// IReadOnlyCollection hides mutation from this field's users, but whoever holds the
        /// underlying collection can still change it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private IReadOnlyCollection<string> isolatedBlockNames;
        /// <summary>
        /// Each array element pairs a stack of block references with a single Entity; the tuple
        /// items are read back as Item1 and Item2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Tuple<Stack<BlockReference>, Entity>[] blockPathPairs;
        /// <summary>
        /// NonSerialized excludes the field from formatter-based runtime serialization, so after
        /// deserialization it holds its default value (null) rather than any saved data.
        /// </summary>
        [NonSerialized]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ModelStore DataStore;
        [NonSerialized]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ModelStore.PeelLayer FrontBatch;
        [NonSerialized]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ModelStore.PeelLayer BackBatch;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal List<Entity> Entities3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal List<Entity> SelectedEntities;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsUpdatePending;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal GfxAttributesWire WireAttributes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ISelectionSettings selectionSettings;
        protected ShortcutKeysSettings shortcutKeys;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isShortcutEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isNavigating;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Threading.Timer navigationTimer2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private NavigationTimerHandler navigationTickHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isNavigationActive;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Dictionary<cursorType, Cursor> cursorMap;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int MouseDownCount;
        /// <summary>
        /// Qualified with System.Drawing because System.Windows also defines Point; these three
        /// positions are integer GDI points, not WPF double-precision ones.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Drawing.Point lastMousePosition;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Drawing.Point mouseDownPosition;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Drawing.Point dragStartPosition;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private actionType currentAction;
        /// <summary>
        /// Stored as a stack of actionType values, so the most recently pushed action is the first
        /// one read back.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Stack<actionType> ActionHistory;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int actionIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private assemblySelectionType assemblySelection;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Stack<BlockReference> BlockStack;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private selectionFilterType selectionFilter;
        /// <summary>
        /// Cursor here is the WPF System.Windows.Input type, as is the value type of cursorMap, so
        /// these cannot be passed where a WinForms cursor is expected.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Cursor CurrentCursor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isCursorChanged;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private actionType currentAction2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal actionType PreviousAction;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal actionType NextAction;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private actionType lastAction;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private NavigationState inputState;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsInputLocked;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isSelectionChanging;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SelectionChangedEventArgs selectionChangedArgs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isSelectionUpdated;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsCameraLocked;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsZoomLocked;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private CameraMoveEventHandler cameraMoveStartHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private CameraMoveEventHandler cameraMoveHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private CameraMoveEventHandler cameraMoveEndHandler;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread unless a
        /// SynchronizingObject is set, which makes this a third timer model next to the threading
        /// and WinForms timers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal System.Timers.Timer IdleTimer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isIdle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsRenderRequested;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isUpdating;
        /// <summary>
        /// A WinForms timer raises Tick on the thread that pumps its message loop, unlike the
        /// thread-pool timers above.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Windows.Forms.Timer formTimer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int timerTicks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal WorkspaceUndoStack PolygonSelection;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isPresenting;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ViewportList viewports2;
        /// <summary>
        /// Created with the instance and never reassigned. FrameworkElement uses reference equality
        /// through DependencyObject, so the same element object is stored once and a second Add
        /// returns false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly HashSet<FrameworkElement> overlayElements = new HashSet<FrameworkElement>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int overlayCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DesignTimeFuncHandler designTimeHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DesignTimeFuncHandler designTimeCallback;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isDesignTimeActive;
        /// <summary>
        /// Like isBusy, private protected limits this to same-assembly subclasses.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private protected bool BoundingBoxUpdated;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal BoundingBoxSettings BoundingBoxOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ButtonSettings buttonOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isButtonHovered;
        /// <summary>
        /// An array field stays null until it is assigned, and its length is fixed once created.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal LightSettings[] Lights;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal System.Drawing.Color BackgroundColor2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double NearClip;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal double FarClip;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal ClippingPlaneBase[] clippingPlanes2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal ViewportRenderer Renderer2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private BorderSettings borderOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal BackfaceSettings Backface2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private AmbientOcclusionSettings ambientOcclusionOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal SelectionSettings Selection2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DisplayModeSettings DisplayMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DisplayModeSettingsShaded ShadedDisplay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DisplayModeSettingsFlat FlatDisplay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DisplayModeSettingsRendered RenderedDisplay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal orientationType Orientation2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsOrientationVisible;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal float Scale;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal waitCursorType WaitCursor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int lastCursorId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Camera.perspectiveFitType perspectiveFit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal HiddenLinesSettings HiddenLines;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsHiddenLinesEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ProgressBar progressBar;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SimulationTimeLine timeLine;
        /// <summary>
        /// Explicitly false, which is also the bool default.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool IsSimulationRunning = false;

        /// <summary>
        /// Left visible in the debugger and exposed to every subclass as a protected field.
        /// </summary>
        protected float fps;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isFpsVisible;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Type controlType;
        /// <summary>
        /// Both static fields are shared by every Workspace instance in the process, so a write
        /// from one control is seen by all others.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static string defaultCulture;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static string defaultFolder = null;

        /// <summary>
        /// This is the only public field in the declarations shown, so any caller can replace the
        /// dictionary or change its entries directly.
        /// </summary>
        public Dictionary<shaderType, IShaderTechnique> StandardShaders;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isStandardShaded;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private WorkUnit workUnit;
        /// <summary>
        /// A second AutoResetEvent, separate from workerSignal, so the WorkUnit path and the
        /// BackgroundWorker path can wait independently.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private AutoResetEvent workUnitSignal;
        /// <summary>
        /// The WorkUnit completed, cancelled and failed delegates are kept as separate fields so
        /// each outcome can have its own handler.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private WorkUnit.WorkCompletedEventHandler workCompletedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private WorkUnit.WorkCancelledEventHandler workCancelledHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private WorkUnit.WorkFailedEventHandler workFailedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int workProgress;
        /// <summary>
        /// An object field is null until assigned, and lock on a null reference throws
        /// ArgumentNullException, so it must be set before anything locks on it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private object syncRoot;

        /// <summary>
        /// DesignerSerializationVisibility.Hidden tells designer serialization not to write this
        /// member out, on top of hiding it from the debugger.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int PixelWidth;
        /// <summary>
        /// Unlike PixelWidth, these two carry only the debugger attribute and no
        /// designer-serialization setting.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int PixelHeight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int PixelDepth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ViewChangedEventHandler viewChangedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SelectionChangedEventHandler selectionChangedHandler;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isViewChanging;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isFocusRequested;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int hoverIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isHoverEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SelectedItem lastSelectedItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal WorkspacePrintDocument PrintSource;

        /// <summary>
        /// Because this abstract member is private protected, only classes in this assembly can
        /// override it, so a concrete subclass of Workspace cannot be written in another assembly.
        /// </summary>
        private protected abstract void InitializeRenderState();

        /// <summary>
        /// Imports the GDI SelectObject call, which places a GDI object such as a bitmap into a
        /// device context and returns the handle of the object it replaced. Putting that returned
        /// handle back before releasing the bitmap matters, because GDI does not delete an object
        /// still selected into a context.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);
        /// <summary>
        /// Imports GDI DeleteObject, which frees a GDI object handle, for example an HBITMAP made
        /// by Bitmap.GetHbitmap. That handle is not released by disposing the managed Bitmap, and
        /// the call returns nonzero on success.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern IntPtr DeleteObject(IntPtr bmp);
    }
}
