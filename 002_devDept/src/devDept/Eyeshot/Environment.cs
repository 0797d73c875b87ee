/*
 * Declares the state of the abstract, partial Environment class, which derives from
 * EnvironmentBase. Here it holds only fields, one expression-bodied method, one property and two
 * native imports. The fields cover block editing, scene display buffers, input devices (mouse,
 * multi-touch and 3D mouse), timers, selection and action tracking, camera and display settings,
 * cached bitmaps, background work and printing. Most of them are internal or private, so code in
 * the same assembly reads and writes them directly instead of going through accessors. The alias
 * below makes every unqualified Color in this file mean System.Drawing.Color.
 */
using Color = System.Drawing.Color;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace devDept.Eyeshot {

    public abstract partial class Environment : EnvironmentBase
    {
        internal devDept.Eyeshot.Entities.BlockReference CurrentBlockReference;
        internal bool blockEditMode;
        private devDept.Geometry.Transformation blockTransformation;

        /// <summary>
        /// Because this is a const, its value is copied at compile time into any derived class that
        /// reads it, so changing it requires rebuilding those classes, including ones in other
        /// assemblies.
        /// </summary>
        protected const string ROOT_SCENE_PREFIX = "Root Scene";

        /// <summary>
        /// Pop always returns the most recently pushed block data, so opened blocks unwind
        /// innermost first.
        /// </summary>
        internal Stack<Environment.OpenBlockData> OpenBlocks;

        /// <summary>
        /// Formatters that honor NonSerialized skip these fields, so after deserialization
        /// IsRedrawPending is false, SceneScale is 0 and the display list and both buffers are
        /// null.
        /// </summary>
        [System.NonSerialized]
        internal bool IsRedrawPending;
        [System.NonSerialized]
        internal double SceneScale;
        [System.NonSerialized]
        internal SceneDisplayList DisplayList;
        [System.NonSerialized]
        internal SceneDisplayList.DisplayBuffer PrimaryBuffer;
        [System.NonSerialized]
        internal SceneDisplayList.DisplayBuffer SecondaryBuffer;

        private BlockKeyedCollection blockCollection;
        internal List<devDept.Eyeshot.Entities.Entity> PendingEntities;

        private MultiTouchSettings multiTouchSettings;
        private devDept.Eyeshot.Control.MultiTouch.MultiTouchEventHandler multiTouchDownHandler;
        private devDept.Eyeshot.Control.MultiTouch.MultiTouchEventHandler multiTouchMoveHandler;
        private devDept.Eyeshot.Control.MultiTouch.MultiTouchEventHandler multiTouchUpHandler;
        private System.Windows.Forms.MouseEventHandler mouseDownHandler;
        private System.Windows.Forms.MouseEventHandler mouseUpHandler;

        /// <summary>
        /// This field is public and mutable and holds one technique per shaderType key; calling Add
        /// with a key already present throws ArgumentException, while the indexer overwrites the
        /// existing entry.
        /// </summary>
        public Dictionary<devDept.Graphics.shaderType, devDept.Graphics.IShaderTechnique> StandardShaders;

        bool isInitialized;

        private Mouse3DSettings mouse3DSettings;
        internal RawInputDevice RenderState;
        internal bool IsRenderStateDirty;
        private devDept.Eyeshot.Control.Mouse3D.ButtonEventHandler mouse3DButtonDownHandler;
        private devDept.Eyeshot.Control.Mouse3D.ButtonEventHandler mouse3DButtonUpHandler;
        private devDept.Eyeshot.Control.Mouse3D.MoveEventHandler mouse3DMoveHandler;

        /// <summary>
        /// The explicit false matches the bool default; the neighbouring System.Threading.Timer
        /// runs its callbacks on thread-pool threads, not on the UI thread.
        /// </summary>
        bool isRedrawTimerRunning = false;
        System.Threading.Timer animationTimer;
        bool isAnimationTimerRunning = false;

        internal ViewCacheData CurrentViewCache;
        ViewCacheData lastViewCache;

        internal ViewCacheData ViewCacheBackup;

        public bool IsUnlockedAtDesignTime = false;

        private WeakString licenseInfo;
        private string licenseKey;
        private string licenseName;
        private int lastWidth;
        private int lastHeight;
        /// <summary>
        /// These are static, so one value is shared by every Environment instance instead of being
        /// kept per control.
        /// </summary>
        private static string SerialPrefix;
        private static string SerialSuffix;

        private Environment.BoundingBoxChangedHandler boundingBoxChangedHandler;
        /// <summary>
        /// Like animationTimer, frameTimer and navigationTimer, this System.Threading.Timer runs
        /// its callback on a thread-pool thread, so any work it does on controls must be marshalled
        /// to the UI thread.
        /// </summary>
        internal System.Threading.Timer loadTimer;
        internal IList<Environment> LinkedEnvironments;
        internal double ViewportLeft;
        internal double ViewportTop;
        internal double ViewportWidth;
        internal double ViewportHeight;
        internal devDept.Graphics.ControlData controlData;

        internal TempEntityList TempEntities;
        internal BlockKeyedCollection Blocks;
        private BlockKeyedCollection blockBackup;
        private BlockKeyedCollection blockSnapshot;
        internal MaterialKeyedCollection Materials;
        /// <summary>
        /// The materials of the environment, under the name the translators and params read.
        /// </summary>
        public MaterialKeyedCollection Materials2 { get { return Materials; } set { Materials = value; } }
        /// <summary>
        /// Reads Units from CurrentBlock on each call, so the result follows whichever block is
        /// current instead of a stored value.
        /// </summary>
        internal devDept.Geometry.linearUnitsType GetLinearUnits() => CurrentBlock.Units;
        internal LayerKeyedCollection LayerCollection;
        internal string FileName;
        private LineTypeKeyedCollection lineTypes;
        private HatchPatternKeyedCollection hatchPatterns;
        private TextStyleKeyedCollection textStyles;
        /// <summary>
        /// This field is not serialized, so it is null after deserialization.
        /// </summary>
        [System.NonSerialized]
        internal FontDataDictionary FontData;

        /// <summary>
        /// Because it is protected internal, it can be reached from derived classes in any assembly
        /// and from any code in this assembly.
        /// </summary>
        protected internal bool hasFocus;

        private Environment.ProgressChangedEventHandler progressChangedHandler;

        internal bool IsTextureDirty;
        internal devDept.Graphics.TextureBase BackgroundTexture;
        private devDept.Graphics.TextureBase[] secondaryBuffers;
        internal Camera.CameraSharedData CameraRig;
        private string statusText;
        /// <summary>
        /// Unlike most reference fields here, this one is created by its initializer, so it is
        /// already non-null when any constructor body runs.
        /// </summary>
        private devDept.Graphics.EntityGraphicsData environmentEntities = new devDept.Graphics.EntityGraphicsData();

        private bool isCursorHidden;
        private bool isSelecting;
        private bool isDragging;
        internal bool IsSilent;
        internal bool IsPrinting;
        private bool isLoaded;
        private bool isDisposed;
        private bool isUpdatingView;

        internal MultiTouchController multiTouchController;

        private System.Drawing.Bitmap cachedImage;
        private System.Drawing.Bitmap cachedImageOverlay;
        private System.Drawing.Bitmap cachedThumbnail;
        private System.Drawing.Bitmap cachedPreview;
        /// <summary>
        /// Bitmap wraps a GDI+ resource and is IDisposable, so replacing one of these caches
        /// without disposing the old image leaves its memory to the finalizer.
        /// </summary>
        private System.Drawing.Bitmap cachedSnapshot;

        private viewportLayoutType viewportLayout;
        private bool isLayoutDirty;
        internal devDept.Graphics.IEnvironment environmentTexture;
        private devDept.Graphics.TextureMosaic infoMosaic;
        private devDept.Graphics.TextureMosaic diagnosticMosaic;
        internal bool IsBackgroundDirty;
        internal System.Drawing.Bitmap Snapshot;
        private bool isResizing;
        private bool isMouseOverControl;
        internal string DiagnosticInfo;
        private Environment.ErrorEventHandler errorOccurred;

        internal System.Threading.Timer frameTimer;
        private System.Diagnostics.Stopwatch fpsTimer;
        internal bool IsAnimating;
        private bool isContextLost;
        /// <summary>
        /// Size is a struct, so lastClientSize starts at 0 by 0, just as lastWidth and lastHeight
        /// start at 0.
        /// </summary>
        private System.Drawing.Size lastClientSize;
        private int frameCount;
        private bool isFrameDirty;

        internal bool IsSelectionBoxVisible;
        private SelectionBoxColorsSettings selectionBoxColors;
        private double zoomLevel;
        private MagnifyingGlassSettings magnifyingGlass;
        internal devDept.Graphics.TextureBase highlightTexture;

        /// <summary>
        /// Attribute references start in Normal mode until this is changed.
        /// </summary>
        attributeReferenceVisibilityType attributeReferenceVisibility = attributeReferenceVisibilityType.Normal;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// These fields keep the exact delegate instances, which is what removing a handler with -=
        /// requires.
        /// </summary>
        private System.ComponentModel.RunWorkerCompletedEventHandler backgroundCompletedHandler;
        private System.ComponentModel.DoWorkEventHandler backgroundDoWorkHandler;
        private System.ComponentModel.ProgressChangedEventHandler backgroundProgressHandler;
        /// <summary>
        /// BackgroundWorker raises DoWork on a thread-pool thread, while ProgressChanged and
        /// RunWorkerCompleted go to the synchronization context captured by RunWorkerAsync; when
        /// that call is made on a UI thread, the events arrive on that thread.
        /// </summary>
        protected System.ComponentModel.BackgroundWorker backgroundWorker;
        private WorkUnit currentWorkUnit;
        /// <summary>
        /// An AutoResetEvent releases a single waiting thread for each Set and then resets itself,
        /// so a second wait blocks until the next Set.
        /// </summary>
        private System.Threading.AutoResetEvent workerStoppedEvent;
        private Environment.WorkCompletedEventHandler workCompletedHandler;
        private Environment.WorkCancelledEventHandler workCancelledHandler;
        private Environment.WorkFailedEventHandler workFailedHandler;
        private bool isWorkRunning;

        /// <summary>
        /// Holds one cursor per cursorType key.
        /// </summary>
        private Dictionary<cursorType, System.Windows.Forms.Cursor> cursorMap;
        internal int PendingMouseWheel;
        private System.Drawing.Point selectionStartPoint;
        private System.Drawing.Point selectionEndPoint;
        private System.Drawing.Point mouseMoveLocation;

        private actionType currentAction;
        /// <summary>
        /// These stacks return actions and parent references in the reverse of the order they were
        /// pushed.
        /// </summary>
        internal Stack<actionType> ActionHistory;
        internal bool IsActionInProgress;
        private Environment.assemblySelectionType assemblySelectionMode;
        internal Stack<devDept.Eyeshot.Entities.BlockReference> ParentStack;
        private selectionFilterType selectionFilter;
        internal System.Windows.Forms.Cursor CurrentCursor;
        private bool isCursorOverride;
        private actionType previousAction;
        internal actionType DefaultAction;
        private actionType nextAction;

        private IList<devDept.Eyeshot.Entities.Entity> selectedEntities;
        internal IList<devDept.Eyeshot.Entities.Entity> HighlightedEntities;
        internal devDept.Eyeshot.Entities.Entity[] EntityArray;
        private Environment.ViewStateSnapshot selectionState;
        internal bool IsSelectionEnabled;
        private Environment.SelectionChangedEventArgs selectionChangedArgs;
        private bool isSelectionChanged;
        internal bool IsNavigating;
        internal bool selectionInProgress;

        private Environment.CameraMoveEventHandler cameraMoveStartHandler;
        private Environment.CameraMoveEventHandler cameraMoveHandler;
        private Environment.CameraMoveEventHandler cameraMoveEndHandler;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless a SynchronizingObject
        /// is set; in contrast, the System.Windows.Forms timers just below raise Tick on the UI
        /// thread's message loop.
        /// </summary>
        internal System.Timers.Timer MouseHoverTimer;
        private bool isHoverPending;
        internal bool IsTooltipVisible;
        private bool isTooltipArmed;
        private System.Windows.Forms.Timer tooltipTimer;
        System.Windows.Forms.Timer redrawTimer;
        private int tooltipDelay;

        internal PolygonSelectionHelper polygonSelector;
        private bool isAnimatorRunning;
        private ViewportList viewports;
        private int activeViewportIndex;
        private Environment.DesignTimeFuncHandler designTimeFuncHandler;
        private Environment.DesignTimeFuncHandler designTimeActionHandler;
        private bool isDesignTimeMode;

        internal BoundingBoxSettings BoundingBox;
        private devDept.Eyeshot.Control.ButtonSettings buttonStyle;
        private bool isButtonHovered;
        /// <summary>
        /// These are arrays, so their length is fixed once allocated; adding a light or a clipping
        /// plane means replacing the whole array.
        /// </summary>
        internal devDept.Eyeshot.LightSettings[] Lights;
        /// <summary>
        /// Color is a struct, and an unset Color field equals Color.Empty, which does not compare
        /// equal to Color.Black or Color.Transparent.
        /// </summary>
        internal Color BackgroundColor;
        private double nearClipDistance;
        private double farClipDistance;
        internal devDept.Graphics.ClippingPlaneBase[] ClippingPlanes;
        internal PlanarShadowRenderer DisplayOptions;
        private devDept.Eyeshot.Control.BorderSettings borderSettings;
        internal devDept.Graphics.BackfaceSettings Backface;
        internal Color SelectionColor;
        private Color hoverColor;
        private Color pickColor;
        private float lineWidth;

        internal DisplayModeSettings DisplayMode;
        internal DisplayModeSettingsShaded ShadedSettings;
        internal DisplayModeSettingsFlat FlatSettings;
        internal DisplayModeSettingsRendered RenderedSettings;
        internal devDept.Graphics.orientationType Orientation;
        internal bool IsOrientationLocked;
        private float dpiScale;
        internal waitCursorType WaitCursor;
        internal int refreshCounter;
        private int drawCount;
        private int maxHatchPatternLines;
        private Camera.perspectiveFitType isInFrustumMode;
        private Color frameColor;
        private HiddenLinesSettings hiddenLines;
        internal bool isProcessingAction;
        private ProgressBar progressBar;
        private SimulationTimeLine simulationTimeLine;
        internal bool ShowFps;

        protected float fps;

        private bool compileWires;
        internal bool SelectionDirty;
        internal int SelectionCount;
        private int previousSelectionCount;
        private bool isLocked;
        private Camera savedCamera;
        private double cameraDistance;
        private System.Diagnostics.Stopwatch renderStopwatch;
        private int renderCount;
        private int[] viewportIds;
        private int pickBufferSize;
        private devDept.Graphics.rasterizerStateType rasterizerState;
        private bool isRasterizerDirty;
        private devDept.Graphics.shaderType currentShaderType;
        private Camera previousCamera;
        private devDept.Geometry.Vector3D upVector;
        private int[] pickIds;
        internal bool IsPanEnabled;
        private bool isZoomEnabled;
        private bool isRotateEnabled;
        private Color hoverHighlightColor;
        private Color selectionHighlightColor;
        private devDept.Graphics.shaderType defaultShaderType;
        private devDept.Graphics.TextureMosaic thumbnailMosaic;
        private string shaderName;
        private string fragmentShaderName;
        private string effectName;
        internal ObjectManipulator manipulationGuard;
        private bool isManipulating;
        private TurboSettings turboSettings;

        internal System.Drawing.Printing.PrintDocument PrintDocument;
        private int printPageIndex;
        private object printLock;
        private int printCopies;
        private int printWidth;
        private int printHeight;
        internal bool IsPrintPreview;

        /// <summary>
        /// The explicit null and false initializers match the defaults for these types.
        /// </summary>
        internal HiddenLinesViewOnPaper HiddenLinesOnPaper = null;

        internal bool IsPaperView = false;

        private Environment.ViewChangedEventHandler viewChangedHandler;
        private Environment.SelectionChangedEventHandler selectionChangedHandler;

        private int orbitAngle;

        private bool suspendSelectionColor;

        private SelectedItem currentSelectedItem;

        protected ShortcutKeysSettings shortcutKeys;

        bool isButtonBlinking;
        bool isNavigationTimerActive;
        System.Threading.Timer navigationTimer;

        Environment.NavigationTimerHandler navigationTimerHandler;

        /// <summary>
        /// SelectObject places a GDI object into a device context and returns the handle it
        /// replaced, which should be selected back before the new object is deleted.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern System.IntPtr SelectObject(System.IntPtr hdc, System.IntPtr bmp);

        /// <summary>
        /// DeleteObject frees a GDI object handle and returns nonzero on success; an object must
        /// not be deleted while it is still selected into a device context, and each handle should
        /// be deleted only once.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern System.IntPtr DeleteObject(System.IntPtr bmp);
    }
}
