/*
 * Declares the state of an abstract, partial Windows Forms control that draws a scene into render
 * buffers and bitmaps through a camera, and reacts to mouse, 3D mouse, touch, menu and timer
 * input. Because the class is partial, every field here is shared by all parts of the class, so
 * the many booleans (dirty, busy, pending, navigating and similar flags) form one state that every
 * part reads and writes. Most fields carry DebuggerBrowsable(Never), which hides them from the
 * debugger's variable windows while still letting a watch expression read them by name. Besides
 * fields, it declares one abstract render-state check that each concrete subclass must supply, and
 * two GDI imports.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Diagnostics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Fields

		#region Mouse3D
		/// <summary>
		/// Like every field without an initializer, this starts at its type's default (zero, false
		/// or null) until a constructor or another member assigns it, so code reading it early sees
		/// that default.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal mouseInputType _mouseInputType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Mouse3DSettings Mouse3DOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RawInputDevice MessageRouterField;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal CameraMotionController MotionController;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mouse3DButtonPressedCount;
		/// <summary>
		/// Keeping a handler delegate in a field gives one instance that can be added to an event
		/// and later removed from it; removal with -= matches on target and method.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Mouse3D.ButtonEventHandler Mouse3DButtonPressed;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Mouse3D.ButtonEventHandler Mouse3DButtonReleased;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Mouse3D.MoveEventHandler Mouse3DMoved;
		#endregion

		#region Context menu items
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem ZoomMenuItem;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem PanMenuItem;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem VSShaded;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem AutoCenterMenuItem;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem VSHiddenLines;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem VSHiddenLinesRemoved;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem VSAmbientOcclusion;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem cotOptionsMenu;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripMenuItem VSTransparencyOIT;
		/// <summary>
		/// An array rather than a single item, so it can hold several ToolStripItem entries, which
		/// ToolStripItemCollection.AddRange accepts in one call.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.ToolStripItem[] mouse3DSettingsMenuItem;
		#endregion

		#region Multi touch operations.
		/// <summary>
		/// Touch settings and the three touch handlers below follow the same pattern as the Mouse3D
		/// handlers: the stored delegate instances can be detached with -=.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MultiTouchSettings multiTouch;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MultiTouch.MultiTouchEventHandler MultiTouchDownHandler;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MultiTouch.MultiTouchEventHandler FingerMove;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MultiTouch.MultiTouchEventHandler MultiTouchEnded;
		#endregion

		#region Custom events
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.MouseEventHandler CustomMouseDown;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.MouseEventHandler CustomMouseDoubleClick;
		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Document doc;
		/// <summary>
		/// Seven RenderBuffer fields, from PrimaryBuffer through StencilBuffer, all start as null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RenderBuffer PrimaryBuffer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsInitialized;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RenderBuffer SecondaryBuffer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RenderBuffer TertiaryBuffer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RenderBuffer FourthBuffer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RenderBuffer FifthBuffer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RenderBuffer SixthBuffer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RenderBuffer StencilBuffer;
		/// <summary>
		/// Starts as false; as with IsViewDirty and IsSceneDirty below, a reader sees false until
		/// some code sets it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsBufferReady;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsViewDirty;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsSceneDirty;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool unlockViewport;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BoundingBoxChangedHandler BoundingBoxChangedCallback;

		/// <summary>
		/// A System.Threading.Timer runs its callback on a thread-pool thread, not the UI thread,
		/// so a callback that touches the control must marshal through Invoke or BeginInvoke.
		/// Holding the timer in a field keeps it reachable, because an unreferenced timer can be
		/// garbage collected and stop firing.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal System.Threading.Timer RedrawTimer;

		/// <summary>
		/// List of viewports that will refresh if something is changed. Can also be used to manipulate all viewports at the same time.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal IList<Workspace> ChildWorkspaces;

		/// <summary>
		/// Stores common GPU object shared between viewports.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ControlData ControlData;

		/// <summary>
		/// Stores entities for temporary renderings.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TempEntityList TempEntities2;

		/// <summary>
		/// Stores all block definitions.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BlockKeyedCollection blockStore;
		/// <summary>
		/// Same collection type as blockStore, kept as a second, independent instance.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BlockKeyedCollection ExtraBlockStore;
		/// <summary>
		/// protected internal: readable by any code in the same assembly and by subclasses in any
		/// assembly. It has no DebuggerBrowsable attribute, so it shows in debugger variable
		/// windows.
		/// </summary>
		protected internal bool hasFocus;

		#region WorkUnit status bar
		/// <summary>
		/// Uses the fully qualified attribute name, with the same effect as the shorter form on the
		/// other fields.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private WorkUnit.ProgressChangedEventHandler WorkProgressHandler;
		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsWorkRunning;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TextureBase ActiveTexture;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Bitmap ViewBitmap;
		/// <summary>
		/// An array field: its length is fixed once created, so adding textures means allocating a
		/// new array.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextureBase[] TextureList;

		/// <summary>
		/// Contains camera information that are shared by all cameras in the workspace.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Camera.CameraSharedData CameraData;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string SceneName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EntityGraphicsData EntityGraphics;
		/// <summary>
		/// private protected: only subclasses declared in the same assembly can reach it, unlike
		/// IsRendering below, which any code in the assembly can set.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private protected bool IsRenderingEnabled;
		/// <summary>Whether the scene is drawn simplified, as while the camera moves; a view builder clears it before it renders a view's picture.</summary>
		internal bool IsRendering;
		/// <summary>
		/// Navigation flags: IsMouseCaptured, IsNavigating, IsPanning, IsZooming and IsRotating are
		/// independent booleans, so nothing in their declarations stops several from being true at
		/// once.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsMouseCaptured;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsNavigating;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsPanning;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsZooming;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsRotating;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TouchGestureHandler MultiTouchHandler;
		/// <summary>
		/// System.Drawing.Bitmap wraps unmanaged GDI+ memory that is freed only by Dispose or
		/// finalization; replacing one of these Bitmap fields without disposing the old value
		/// leaves that memory to the finalizer.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Bitmap SnapshotBitmap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Bitmap HoverBitmap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Bitmap CursorBitmap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Bitmap OverlayBitmap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Bitmap LogoBitmap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private viewportLayoutType ViewportLayout;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsLayoutChanged;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal IEnvironment CurrentEnvironment;
		/// <summary>
		/// Four TextureMosaic fields, A through D, plus FallbackMosaic further down, each start as
		/// null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextureMosaic MosaicA;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextureMosaic MosaicB;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextureMosaic MosaicC;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextureMosaic MosaicD;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsMosaicReady;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Bitmap MosaicBitmap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsPickPending;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsSelectionPending;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string StatusText;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ErrorEventHandler ErrorHandler;
		/// <summary>
		/// Another System.Threading.Timer, so its callback also runs on a pool thread and may
		/// overlap a UI-thread update of StatusText unless access is coordinated.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal System.Threading.Timer StatusTimer;
		/// <summary>
		/// A mutable Stopwatch reference, unlike the readonly FrameTimer below; Stopwatch uses the
		/// high-resolution performance counter when Stopwatch.IsHighResolution is true.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Diagnostics.Stopwatch FrameStopwatch;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsFrameRequested;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsDrawing;
		/// <summary>
		/// A Size starts as 0 by 0 (Size.Empty), so the first comparison against a real client size
		/// differs, as a 0 by 0 value against 800 by 600 does.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Size LastSize;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsResizing;
		/// <summary>
		/// An int counter: it wraps to a negative value past int.MaxValue in unchecked code.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int ResizeCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsInteractive;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ActionState HitTestState;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsHitTestEnabled;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SelectionBoxColorsSettings SelectionBoxColors2;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double SelectionScale;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MagnifyingGlassSettings MagnifyingGlass2;
		#endregion

		#region Control events
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TextureBase CursorTexture;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IContainer Components;

		/// <summary>
		/// BackgroundWorker runs DoWork on a pool thread but raises ProgressChanged and
		/// RunWorkerCompleted through the synchronization context captured by RunWorkerAsync, so
		/// when started on the UI thread these two handlers run there and may touch the control
		/// directly, while the DoWork handler may not.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private RunWorkerCompletedEventHandler BackgroundWorkCompleted;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DoWorkEventHandler doWorkHandler;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.ComponentModel.ProgressChangedEventHandler BackgroundProgress;
		/// <summary>
		/// Used when the translator's LoadAsync and SaveAsync methods are used.
		/// </summary>
		protected BackgroundWorker backgroundWorker;
		/// <summary>
		/// Set around background jobs; BackgroundProgressValue and BackgroundJobCount below are
		/// plain ints with no locking in their declarations.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsBackgroundBusy;

		#region FPS
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int BackgroundProgressValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int BackgroundJobCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsCameraAnimating;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Camera ActiveCamera;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double CameraAnimationTime;
		/// <summary>
		/// readonly with no initializer: only a constructor can assign it, and if none does it
		/// stays null; the Stopwatch it points to can still be started, stopped and reset.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly System.Diagnostics.Stopwatch FrameTimer;
		/// <summary>
		/// readonly fixes only the reference; items are still enqueued and dequeued freely. Dequeue
		/// removes the oldest time first, since a Queue is first in, first out.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Queue<double> FrameTimes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int progressiveBatchSize;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int DroppedFrameCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsFpsVisible;
		/// <summary>
		/// Starts at 0 unless set, so any rate derived from it by division must handle that zero.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int fpsTarget;
		/// <summary>
		/// Index in the sorted entities where the next batch of a progressive drawing starts.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int progressiveStartIndex;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool transparencyPassStarted;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int FpsCounter;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsFpsReady;
		#endregion

		#region MirrorPlane
		/// <summary>
		/// State mirrored from the renderer: rasterizer mode, wireframe and shaded flags and the
		/// active shader are separate fields, so a change to one does not update the others.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private rasterizerStateType RasterizerState;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsWireframe;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsShaded;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private shaderType ActiveShader;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Camera SecondaryCamera;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Vector3D ViewDirection;
		/// <summary>
		/// An int array that starts as null; readers must check for null before using Length.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int[] SelectedIndices;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsPicking;
		#endregion

		#region Reflection
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool inShadowPass;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsHovering;
		#endregion

		#region BackgroundGradient
		/// <summary>
		/// A Color field starts as default(Color), which equals Color.Empty and has IsEmpty true,
		/// not a named black.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color PrimaryColor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color SecondaryColor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private shaderType FallbackShader;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TextureMosaic FallbackMosaic;
		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string PrimaryLabel;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string SecondaryLabel;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string TertiaryLabel;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObjectManipulator objectManipulator;

		#region Entity Manipulation
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsManipulating;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BlockReference selectingBlock;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsBlockEditing;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsBlockChanged;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Transformation tempTrans;
		#endregion

		#region Constants
		/// <summary>
		/// A const is copied into each calling assembly at compile time, so subclasses in other
		/// assemblies keep the old text until they are rebuilt.
		/// </summary>
		protected const string ROOT_SCENE_PREFIX = "Root Scene";
		#endregion

		#region Other fields
		/// <summary>
		/// A Stack returns the most recently pushed entry first from Pop and Peek, and both throw
		/// InvalidOperationException when the stack is empty.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Stack<OpenBlockData> OpenBlockStack;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IReadOnlyCollection<string> SceneNames;
		/// <summary>
		/// An array of pairs: Item1 is a stack of block references and Item2 a single entity, each
		/// tuple fixed once built because Tuple items are read-only.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Tuple<Stack<BlockReference>, Entity>[] BlockStacks;
		/// <summary>
		/// NonSerialized only affects serializers that honor the SerializableAttribute model, such
		/// as BinaryFormatter, which skip the field and leave it null after deserialization; the
		/// same holds for the two pass fields below.
		/// </summary>
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BspRenderer PrimaryRenderer;
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BspRenderer.BspNode PrimaryPass;
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BspRenderer.BspNode SecondaryPass;
		/// <summary>
		/// Two lists with no initializer, null until assigned; Add and Clear on them are not
		/// thread-safe.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal List<Entity> VisibleEntities;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal List<Entity> HiddenEntities;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal GfxAttributesWire WireGraphicsAttributes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ISelectionSettings SelectionSettingsProvider;
		/// <summary>
		/// Plain protected, so subclasses in any assembly can reach it, and it stays visible in the
		/// debugger.
		/// </summary>
		protected ShortcutKeysSettings shortcutKeys;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsShortcutEnabled;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsNavigationActive;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Threading.Timer NavigationTimer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private NavigationTimerHandler NavigationTimerCallback;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsNavigationPaused;
		/// <summary>
		/// The Dictionary indexer throws KeyNotFoundException for a cursorType that was never
		/// added; TryGetValue avoids that.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<cursorType, System.Windows.Forms.Cursor> CursorMap;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int CursorIndex;
		/// <summary>
		/// The alias at the top makes Point mean System.Drawing.Point here: integer pixel
		/// coordinates, starting at (0,0) for all three mouse positions.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point LastMousePosition;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point MouseDownPosition;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point MouseMovePosition;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private actionType currentAction;
		/// <summary>
		/// Like OpenBlockStack, a Stack: the last action pushed is the first one popped.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Stack<actionType> ActionHistory;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsActionPending;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private assemblySelectionType assemblySelection;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Stack<BlockReference> BlockReferenceStack;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private selectionFilterType SelectionFilter;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal System.Windows.Forms.Cursor CurrentCursor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsCursorLocked;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private actionType PreviousAction;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal actionType DefaultAction;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal actionType PendingAction;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private actionType ToolAction;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private RotationState CopyState;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsSelectionChanged;
		/// <summary>
		/// Holds a single SelectionChangedEventArgs instance, so a handler that keeps the arguments
		/// sees later changes made to this same object.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SelectionChangedEventArgs mediator;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isMoving;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool refreshPending;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool rotateToFixPoint;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CameraMoveEventHandler cameraMoveBegin;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CameraMoveEventHandler cameraMoveEnd;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CameraMoveEventHandler cameraChanged;
		/// <summary>
		/// Minimum time in ms between two CameraChanged events while the camera moves.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int cameraChangedFrequency = 100;
		/// <summary>
		/// A System.Timers.Timer raises Elapsed on a pool thread unless SynchronizingObject is set,
		/// and with its default AutoReset of true it keeps firing at each interval until stopped.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal System.Timers.Timer AnimationTimer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool cameraMoveStarted;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool cameraMoveEventsSuppressed;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool navigationActive;
		/// <summary>
		/// A Windows Forms Timer raises Tick on the UI thread through the message loop, so ticks
		/// stop while that thread is blocked and never overlap UI code.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Windows.Forms.Timer debouncingTimer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int UiTimerTicks;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LassoSelector lassoSelector;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsViewportLocked;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ViewportList viewports;

		/// <summary>
		/// Starts at 0, the first position, before any viewport is chosen.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int activeViewportIndex;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DesignTimeFuncHandler viewportsDesignTime;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DesignTimeFuncHandler restoreDesignTime;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool updatesSuspended;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BoundingBoxSettings boundingBoxSettings;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ButtonSettings buttonStyle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool sessionStarted;

		/// <summary>
		/// A fixed-length array: its slots are set by index and its size does not grow.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings[] lights;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Color globalAmbient;
		/// <summary>
		/// Both clip distances start at 0 until assigned, so any ratio taken of them must handle
		/// zero.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double NearClipDistance;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double FarClipDistance;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ClippingPlaneBase[] ClippingPlanes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PlanarShadowRenderer planarShadowRenderer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BorderSettings BorderOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BackfaceSettings BackfaceOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private AmbientOcclusionSettings AmbientOcclusionOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SelectionSettings SelectionOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DisplayModeSettings DisplayModeOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DisplayModeSettingsShaded ShadedDisplayOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DisplayModeSettingsFlat flatSettings;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DisplayModeSettingsRendered RenderedDisplayOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal orientationType OrientationMode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool drawingComplete;

		/// <summary>
		/// A float, so values pass through single precision when mixed with the double fields such
		/// as NearClipDistance.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private float ZoomFactor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal waitCursorType WaitCursorMode2;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mouseMoveBehavior;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Camera.perspectiveFitType isInFrustumMode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal HiddenLinesSettings HiddenLinesOptions;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsHiddenLinesEnabled;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ProgressBar ProgressIndicator;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SimulationTimeLine SimulationTimeline;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool IsSimulationRunning;

		/// <summary>
		/// protected float with no debugger attribute, so subclasses can set it and the debugger
		/// shows it.
		/// </summary>
		protected float fps;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool compileWires;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Type ControlType;
		/// <summary>
		/// static, so one value is shared by every Workspace and every subclass instance, and it
		/// starts as null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static string DefaultVertexShaderPath;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static string DefaultPixelShaderPath;
		/// <summary>
		/// A public instance field: any caller can replace the dictionary or add and remove shader
		/// entries directly, and it stays null until assigned.
		/// </summary>
		public Dictionary<shaderType, IShaderTechnique> StandardShaders;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsShaderReady;
		#endregion

		#region Dynamic generation fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private WorkUnit CurrentWorkUnit;
		/// <summary>
		/// An AutoResetEvent releases one waiting thread per Set and then resets itself; it owns an
		/// OS wait handle that Dispose frees.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private AutoResetEvent autoResetEvent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private WorkUnit.WorkCompletedEventHandler WorkCompletedHandler;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private WorkUnit.WorkCancelledEventHandler WorkCancelledHandler;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private WorkUnit.WorkFailedEventHandler WorkFailedHandler;
		/// <summary>
		/// WorkCount and WorkRetryCount are plain ints, so an increment from more than one thread
		/// at once needs Interlocked to keep its count.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int WorkCount;
		/// <summary>
		/// Typed as Object, so a reader must cast it back to its real type and handle null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Object WorkState;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int numEntities;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int numEntitiesInitial;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int WorkRetryCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ViewChangedEventHandler ViewChangedHandler;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SelectionChangedEventHandler selectionChangedHandler;
		/// <summary>
		/// IsViewLocked sits next to IsViewportLocked and IsCursorLocked; they are separate flags,
		/// and nothing in their declarations keeps them in step.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsViewLocked;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool IsSelectionVisible;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int HoverDelay;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool settingToFirstPerson;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SelectedItem m_HighestPrioritySelectedItem;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal CpcState2 CpcState;
		#endregion

		#endregion

		/// <summary>
		/// private protected abstract: only a subclass in the same assembly can override it, so a
		/// class in another assembly can derive from Workspace but cannot be concrete.
		/// </summary>
		private protected abstract void ValidateRenderState();

		#region static methods
		/// <summary>
		/// Win32 SelectObject puts a GDI object into a device context and returns the handle of the
		/// object it replaces, or zero on failure; selecting that returned handle back restores the
		/// context.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

		/// <summary>
		/// Win32 DeleteObject frees a pen, brush, font, bitmap, region or palette; an object still
		/// selected into a device context must first be swapped out with SelectObject before it is
		/// deleted.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr DeleteObject(IntPtr bmp);
		#endregion
	}
}
