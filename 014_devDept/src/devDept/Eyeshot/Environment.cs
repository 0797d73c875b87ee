/*
 * Holds the state of an abstract WPF 3D view control: entities, blocks, layers, materials, lights,
 * clipping planes, display-mode settings, selection and action state, timers and input-device
 * settings. The constructor first fills fields with defaults, then builds the collections and
 * viewports through their setters and registers the instance in the shared
 * Geom.UtilityEx.OpenEnvironments list. It then sets up background work, animation and the object
 * manipulator, unless the design-mode early return applies. Dependency properties expose bindable
 * settings whose change and coerce callbacks keep the control in step. Touch input is raised as
 * events and, when enabled, forwarded to multiTouchController. Scene drawing picks either the
 * shadow-pass path or a fallback path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.MultiTouch;
using Geom = devDept.Geometry;
using Color = System.Drawing.Color;
using Bitmap = System.Drawing.Bitmap;
using WinForms = System.Windows.Forms;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		#region Fields

		/// <summary>
		/// Assigned in the constructor straight to the field; the MultiTouch property setter also
		/// links the settings back to this control through Parent.
		/// </summary>
		private MultiTouchSettings multiTouchSettings;
		public Dictionary<shaderType, IShaderTechnique> StandardShaders;
		private bool mouse3DActive;
		private Mouse3DSettings mouse3DConfig;
		private Mouse3DMessageHandler mouse3DSource;
		internal bool Mouse3DReady;
		private devDept.Eyeshot.Mouse3D.ButtonEventHandler buttonDownHandlers;
		private devDept.Eyeshot.Mouse3D.ButtonEventHandler buttonUpHandlers;
		private devDept.Eyeshot.Mouse3D.MoveEventHandler mouse3DMoveHandler;
		private System.Threading.Timer debuggerCheckTimer;
		private bool mouse3DPollingStarted;
		private System.Threading.Timer licenseCheckTimer;
		private bool refreshPending;
		internal IntPtr WindowHandle;
		internal LicenseCheck RenderEngine;
		private LicenseCheck activationCheck;
		internal LicenseCheck TertiaryRenderEngine;
		public bool IsUnlockedAtDesignTime;
		private SerialInfo licenseInfo;
		private string licenseKey;
		private string licenseMessage;
		private int frameCounter;
		private int redrawCounter;
		private BoundingBoxChangedHandler boundingBoxChangedHandler;
		internal System.Threading.Timer AnimationTimer;
		internal IList<Environment> LinkedEnvironments;
		internal LicenseFile DisplayCache;
		internal double DepthRatioThreshold;
		internal double DragOriginX;
		internal double DragOriginY;
		internal double PixelWidthFactor;
		internal ControlData controlData;
		internal EntityList EntityList;
		internal TempEntityList tempEntityStore;
		internal BlockKeyedCollection BlockStore;
		private BlockKeyedCollection blockNameMap;
		private BlockKeyedCollection blockAliasMap;
		internal MaterialKeyedCollection Materials;
		internal LayerKeyedCollection LayerCollection;
		/// <summary>
		/// Created empty in the constructor; each inner list holds integer indices.
		/// </summary>
		internal List<List<int>> selectionIndexGroups;
		private LineTypeKeyedCollection lineTypeStore;
		private TextStyleKeyedCollection textStyleStore;
		/// <summary>
		/// NonSerialized keeps this cache out of runtime binary serialization, so a deserialized
		/// instance holds null here until something assigns it again.
		/// </summary>
		[NonSerialized]
		internal FontDataDictionary FontDataCache;
		protected internal bool hasFocus;
		private ProgressChangedEventHandler progressChangedHandler;
		internal bool DesignModeActive;
		internal TextureBase BackgroundTexture;
		private TextureBase[] textureSlots;
		internal Camera.CameraState CameraState;
		private string statusMessage;
		private EntityGraphicsData EntityGraphics;
		internal bool NeedsFullRedraw;
		private bool suppressRedraw;
		internal MultiTouchController multiTouchController;
		private Bitmap cornerMaskTopLeft;
		private Bitmap cornerMaskTopRight;
		private Bitmap cornerMaskBottomLeft;
		private Bitmap backBitmap;
		private Bitmap borderMask;
		private viewportLayoutType viewportLayout;
		private bool layoutDirty;
		internal IEnvironment GraphicsEnvironment;
		private TextureMosaic primaryMosaic;
		private TextureMosaic secondaryMosaic;
		internal bool IsThumbnailing;
		internal Bitmap PreviewBitmap;
		private bool isLoading;
		private bool isInitialized;
		internal string DiagnosticsText;
		private ErrorEventHandler errorHandler;
		internal System.Threading.Timer idleTimer;
		private System.Diagnostics.Stopwatch frameStopwatch;
		internal bool FrameTimingEnabled;
		private bool isResizing;
		private System.Drawing.Size lastSize;
		private int actionHistoryLimit;
		private bool selectionPending;
		internal bool SelectionLocked;
		private SelectionBoxColorsSettings selectionBoxColors;
		private double selectionBoxOpacity;
		private MagnifyingGlassSettings magnifyingGlassSettings;
		internal TextureBase overlayTexture;
		private attributeReferenceVisibilityType attributeVisibility;
		private IContainer components;
		private RunWorkerCompletedEventHandler workerCompletedHandler;
		private DoWorkEventHandler workerDoWorkHandler;
		private System.ComponentModel.ProgressChangedEventHandler workerProgressHandler;
		protected BackgroundWorker backgroundWorker;
		private WorkUnit currentWork;
		private System.Threading.AutoResetEvent workSignal;
		private WorkCompletedEventHandler workCompletedHandler;
		private WorkCancelledEventHandler workCancelledHandler;
		private WorkFailedEventHandler workFailedHandler;
		private bool isWorkRunning;
		private Dictionary<cursorType, System.Windows.Input.Cursor> cursorTypeMap;
		internal int PickTolerance;
		private System.Drawing.Point lastMouseDownPoint;
		private System.Drawing.Point currentMouseLocation;
		private actionType currentAction;
		/// <summary>
		/// Last-in, first-out record of actions; created empty in the constructor, so Pop on a
		/// fresh instance throws InvalidOperationException.
		/// </summary>
		internal Stack<actionType> ActionStack;
		internal bool ActionInProgress;
		private assemblySelectionType assemblySelection;
		internal Stack<BlockReference> BlockReferenceStack;
		private selectionFilterType selectionFilter;
		internal System.Windows.Input.Cursor ActiveCursor;
		private bool cursorLocked;
		private actionType previousAction;
		internal actionType NextAction;
		private actionType pendingAction;
		private IList<Entity> hoveredEntities;
		internal IList<Entity> SelectedEntities;
		internal Entity[] FastZoomEntities;
		private RotationState rotationState;
		internal bool SelectionChanged2;
		private bool isSelectionEnabled;
		private SelectionChangedEventArgs lastSelectionArgs;
		private bool movingFlag;
		internal bool IsRendering;
		internal bool IsPainting;
		private CameraMoveEventHandler cameraMoveBeginHandlers;
		private CameraMoveEventHandler cameraMoveEndHandlers;
		private CameraMoveEventHandler cameraChangedHandlers;
		internal System.Timers.Timer NavigationTimer;
		private int cameraMoveDepth;
		internal bool NavigationActive;
		private bool cursorHidden;
		private WinForms.Timer mouseIdleTimer;
		internal PolygonSelector LightingState;
		private bool dynamicPickPending;
		private ViewportList viewports;
		private int activeViewportIndex;
		private DesignTimeFuncHandler designTimeFuncHandler;
		private DesignTimeFuncHandler designTimeRefreshHandler;
		private bool designTimeEnabled;
		internal BoundingBox SceneBounds;
		private bool UseColorWireframe;
		/// <summary>
		/// Fixed array of eight light slots, filled in a set order by the constructor, so a light
		/// is found by its position in the array.
		/// </summary>
		internal LightSettings[] Lights;
		internal Color AmbientColor;
		private double defaultScale;
		private double depthOffset;
		/// <summary>
		/// Six planes created in the constructor; afterwards each one is cast to ClippingPlane and
		/// given this instance as its environment.
		/// </summary>
		internal ClippingPlaneBase[] clippingPlanes;
		internal PlanarShadowPass RenderSettings;
		private BorderSettings borderSettings;
		internal devDept.Graphics.BackfaceSettings BackfaceSettings;
		internal Color HighlightColor;
		private Color secondaryColor;
		private Color dynamicSelectionColor;
		private float lineWeightScale;
		internal DisplayModeSettings WireframeSettings;
		internal DisplayModeSettingsShaded ShadedSettings;
		internal DisplayModeSettingsFlat FlatSettings;
		internal DisplayModeSettingsRendered RenderedSettings;
		internal orientationType Orientation;
		internal bool OrientationLocked;
		private Geom.linearUnitsType linearUnits;
		private float zoomScale;
		internal waitCursorType WaitCursorMode2;
		internal bool HideSmallEnabled;
		private int antialiasSamples;
		private int dragThreshold;
		private Camera.perspectiveFitType frustumMode;
		private Color defaultBackground;
		internal HiddenLinesSettings HiddenLines;
		internal bool HiddenLinesEnabled;
		private ProgressBar progressBarControl;
		internal bool DrawSelectionOverlay;
		protected float fps;
		internal bool CycleViewports;
		internal int LastIndex;
		private int hoverIndex;
		private bool PaintFailed;
		private Camera LightCamera;
		private rasterizerStateType rasterizerState;
		private bool ZBufferOnlyPass;
		private shaderType HiddenLinesShader;
		private Camera previousCamera;
		private Geom.Vector3D upVector;
		private int[] selectedIndices;
		internal bool IsDrawingColorWireframe;
		private bool inShadowPass;
		private bool useOverlay;
		private Color overlayColor;
		private Color overlayBorderColor;
		private shaderType HiddenLinesLightingShader;
		private TextureMosaic overlayMosaic;
		private string configKeyPrimary;
		private string configKeySecondary;
		private string configKeyTertiary;
		private ObjectManipulator objectManipulator;
		private bool accurateTransparencyFlag;
		private ButtonSettings buttonSettings;
		private TurboSettings TurboConfig;
		private int printResolution;
		internal System.Drawing.Printing.PrintDocument PrintDoc;
		private int animationFrameLimit;
		/// <summary>
		/// One object per instance, created in the constructor and never replaced there.
		/// </summary>
		private object AnimationLock;
		private int animationStep;
		private int animationInterval;
		private int animationTick;
		internal bool PrintInProgress;
		internal HiddenLinesViewOnPaper HiddenLinesOnPaper;
		internal bool PaperPreviewEnabled;
		private ViewChangedEventHandler viewChangedHandler;
		private SelectionChangedEventHandler selectionChangedHandler;
		private bool isViewChangeEnabled;
		private bool animateCamera;
		private int animateCameraDuration;
		private bool suspendSetColorForSelection;
		private SelectedItem lastSelectedItem;
		private ShortcutKeysSettings shortcutKeys;
		private bool rotationActive;
		private bool keyboardNavigationEnabled;
		private System.Threading.Timer navigationTimer;
		private NavigationTimerHandler navigationTimerHandler;

		#endregion

		#region Native methods

		/// <summary>
		/// Win32 call that writes into the ref flag whether a debugger is attached to the given
		/// process; SetLastError lets Marshal.GetLastWin32Error read the failure code when it
		/// returns false.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CheckRemoteDebuggerPresent", ExactSpelling = true, SetLastError = true)]
		private static extern bool CheckRemoteDebuggerPresent(IntPtr hProcess, ref bool isDebuggerPresent);

		/// <summary>
		/// GDI call that selects an object into a device context and returns the handle of the
		/// object it replaced, which the caller must select back before deleting either one.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SelectObject")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

		/// <summary>
		/// Frees a GDI object handle; a handle still selected into a device context must be
		/// selected out first.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		public static extern IntPtr DeleteObject(IntPtr bmp);

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs an empty Environment.
		/// </summary>
		public Environment()
		{
			// Assigning the fields directly bypasses the MultiTouch setter, so Parent is not set
			// on these defaults at this point.
			multiTouchSettings = CreateDefaultMultiTouch();
			mouse3DConfig = CreateDefaultMouse3DSettings();

			// The object initializer sets askForHwAcc right after ControlData is built, before
			// anything else reads it.
			controlData = new devDept.Graphics.ControlData
			{
				askForHwAcc = GetDefaultAskForHardwareAcceleration()
			};

			// Both maps compare keys with the current culture ignoring case, so "Bolt" and "BOLT"
			// are the same key and a second add under either spelling is a duplicate.
			blockNameMap = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
			blockAliasMap = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);

			CameraState = new Camera.CameraState();
			EntityGraphics = new devDept.Graphics.EntityGraphicsData();

			DiagnosticsText = "";

			frameStopwatch = new System.Diagnostics.Stopwatch();

			actionHistoryLimit = 4;
			selectionBoxColors = new SelectionBoxColorsSettings();
			selectionBoxOpacity = 0.5;
			magnifyingGlassSettings = new MagnifyingGlassSettings();
			attributeVisibility = attributeReferenceVisibilityType.Normal;
			PickTolerance = 8;
			ActionStack = new System.Collections.Generic.Stack<devDept.Eyeshot.actionType>();
			selectionFilter = selectionFilterType.Entity;
			FastZoomEntities = new devDept.Eyeshot.Entities.Entity[] { };
			LightingState = new PolygonSelector();
			// Order matters: key, fill, rim and top lights take slots 0 to 3, and the four white
			// lights take slots 4 to 7.
			Lights = new LightSettings[]{	CreateKeyLight(),
                                            CreateFillLight(),
                                            CreateRimLight(),
                                            CreateTopLight(),
                                            CreateWhiteLightA(),
                                            CreateWhiteLightB(),
                                            CreateWhiteLightC(),
                                            CreateWhiteLightD()
                                        };
			// The three-argument FromArgb sets alpha to 255, giving an opaque dark gray of 50 on
			// each channel.
			AmbientColor = System.Drawing.Color.FromArgb(50, 50, 50);
			defaultScale = GetDefaultZeroValue();
			depthOffset = 0.2;
			clippingPlanes = new ClippingPlane[] { new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane() }; // clipping planes
			RenderSettings = new PlanarShadowPass();
			BackfaceSettings = new devDept.Graphics.BackfaceSettings();
			HighlightColor = System.Drawing.Color.Gold;
			// Uses the same static default as the SelectionColorDynamic dependency property, so
			// the field and the property start out equal.
			dynamicSelectionColor = GetDefaultDynamicSelectionColor();
			lineWeightScale = 1.0f;
			WireframeSettings = CreateDisplayModeSettings();
			ShadedSettings = CreateShadedDisplayModeSettings();
			FlatSettings = CreateFlatDisplayModeSettings();
			RenderedSettings = CreateRenderedDisplayModeSettings();
			Orientation = devDept.Graphics.orientationType.RightHanded;
			linearUnits = Geom.linearUnitsType.Meters;
			zoomScale = 1;
			WaitCursorMode2 = waitCursorType.RegenAndBoundingBox;
			antialiasSamples = DefaultPatternRepetitionLimit();
			dragThreshold = 10;
			defaultBackground = System.Drawing.Color.Black;
			HiddenLines = CreateHiddenLinesSettings();
			progressBarControl = new ProgressBar();
			CycleViewports = true;
			LastIndex = -1;
			configKeyPrimary = "$$blockName";
			configKeySecondary = "$$layoutName";
			configKeyTertiary = "$$logFile";
			buttonSettings = new ButtonSettings();
			TurboConfig = new TurboSettings();
			printResolution = 200;
			animationFrameLimit = -1;
			AnimationLock = new object();
			PaperPreviewEnabled = true;
			isViewChangeEnabled = true;
			animateCameraDuration = 300;
			shortcutKeys = new ShortcutKeysSettings();

			// Every default above is already set here, so InitializeInstance sees these values
			// rather than the field type defaults.
			NoOp();
			InitializeInstance();

			devDept.Diagnostic.Logger.Instance.Trace(InstanceId, "Environment created");

			// The shared list keeps a reference to this instance from now on, including when the
			// constructor returns early below.
			Geom.UtilityEx.OpenEnvironments.Add(this);

			// Forcing the D3DShaders library to load
			new D3DShaders.MainClass();

			// Called before the cursors, viewports and collections below are assigned, so those
			// assignments run after this switch is set.
			SetEventsEnabled(false);

			// Asks the WPF designer attached property whether the control is hosted by a visual
			// designer.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
				DesignModeActive = true;

			LoadCursors();

			SetViewportBorder(new BorderSettings());
			SetViewports(new ViewportList(this));

			selectionIndexGroups = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();

			// Takes the control size at construction time as the baseline for later size
			// comparisons.
			lastSize = Size;

			SetMaterials(new MaterialKeyedCollection());
			// These go through the properties rather than the backing fields, so whatever the
			// setters do also runs for the initial empty collections.
			Blocks = new BlockKeyedCollection();
			Entities = new EntityList();
			TempEntities = new TempEntityList();
			Layers = new LayerKeyedCollection();
			selectionIndexGroups = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();

			TextStyles = new TextStyleKeyedCollection();
			LineTypes = new LineTypeKeyedCollection();
			FontDataCache = new FontDataDictionary();

			SetBoundingBox(new BoundingBox());
			InvokeInternalMethod(null, null, null, false, false);

			// Associate the clipping planes with this environment
			for (int i = 0; i < clippingPlanes.Length; i++)
				((ClippingPlane)clippingPlanes[i]).environment = this;

			// When this returns, background work, animation state and the object manipulator are
			// not set up, and constructionCount is not incremented.
			if (IsInDesignMode() && DesignModeActive && isInitialized)
				return;

			InitializeBackgroundWork();
			SetAnimationTick(0);
			SetAnimationStep(1);
			SetObjectManipulator();
			// Incremented only when the constructor runs to the end, so instances that took the
			// design-mode early return are not counted.
			constructionCount++;
		}

		/// <summary>
		/// Static, so one count is shared by every instance in the process.
		/// </summary>
		private static int constructionCount = 0;

		#endregion

		#region Dependency properties
		/// <summary>
		/// BindsTwoWayByDefault makes a binding written without an explicit Mode also push changes
		/// back to its source.
		/// </summary>
		public static readonly DependencyProperty AutoRefreshProperty = DependencyProperty.Register("AutoRefresh", typeof(bool), typeof(Environment), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAutoRefreshChanged));

		/// <summary>
		/// The default font name is read once, when the type is initialized, and that FontFamily is
		/// shared as the metadata default by every instance.
		/// </summary>
		public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(System.Windows.Media.FontFamily), typeof(Environment), new FrameworkPropertyMetadata(new System.Windows.Media.FontFamily(EnvironmentBase.GetDefaultFont().FontFamily.Name), OnFontFamilyChanged));
		public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(System.Windows.FontStyle), typeof(Environment), new FrameworkPropertyMetadata(System.Windows.FontStyles.Normal, OnFontStyleChanged));
		public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(System.Windows.FontWeight), typeof(Environment), new FrameworkPropertyMetadata(System.Windows.FontWeights.Normal, OnFontWeightChanged));
		/// <summary>
		/// The default must be a double literal: WPF checks the default against the registered
		/// type, so an int 10 would make Register throw.
		/// </summary>
		public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Environment), new FrameworkPropertyMetadata(10.0, OnFontSizeChanged));

		private static string defaultDisplayName = "";

		private static float defaultScaleX = 1.0f;

		private static float defaultScaleY = 1.0f;

		private static float defaultCenterX = 0.5f;

		private static float defaultCenterY = 0.5f;

		private static float defaultOffsetX = 0.0f;

		private static float defaultOffsetY = 0.0f;

		private static float defaultMinX = -0.5f;

		private static float defaultMinY = -1.0f;

		internal static bool allowPanning = true;

		/// <summary>
		/// Environment actions.
		/// </summary>
		public static readonly DependencyProperty ActionModeProperty = DependencyProperty.Register("ActionMode", typeof(actionType), typeof(Environment), new FrameworkPropertyMetadata(
				actionType.None,
				System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				OnActionModeChanged, CoerceActionMode));

		private static int cameraChangedInterval = 100;

		/// <summary>
		/// FromArgb with 255 forces the gray fully opaque whatever alpha the named color carries.
		/// </summary>
		private static readonly System.Drawing.Color defaultGray = System.Drawing.Color.FromArgb(255, System.Drawing.Color.Gray);
		/// <summary>
		/// One static material built from the opaque gray, shared by every instance.
		/// </summary>
		private static readonly Material defaultMaterial = new Material("MaterialBorder", defaultGray, defaultGray, System.Drawing.Color.Black, 0.0f, 0.0f);

		/// <summary>
		/// Settings for rectangular border around viewport layout. It should always be used to unset current border.
		/// </summary>
		public static readonly DependencyProperty ViewportBorderProperty = DependencyProperty.Register("ViewportBorder", typeof(BorderSettings), typeof(Environment), new FrameworkPropertyMetadata(null, OnViewportBorderChanged));

		/// <summary>
		/// Color used to highlight selection.
		/// </summary>
		public static readonly DependencyProperty SelectionColorProperty = DependencyProperty.Register("SelectionColor", typeof(System.Drawing.Color), typeof(Environment), new FrameworkPropertyMetadata(System.Drawing.Color.Gold, OnSelectionColorChanged));

		/// <summary>
		/// Color used internally to highlight selection.
		/// </summary>
		public static readonly DependencyProperty SelectionColorDynamicProperty = DependencyProperty.Register("SelectionColorDynamic", typeof(System.Drawing.Color), typeof(Environment), new FrameworkPropertyMetadata(GetDefaultDynamicSelectionColor(), OnSelectionColorDynamicChanged));

		/// <summary>
		/// Thickness of the line used for entity selection.
		/// </summary>
		public static readonly DependencyProperty SelectionLineWeightScaleFactorProperty = DependencyProperty.Register("SelectionLineWeightScaleFactor", typeof(float), typeof(Environment), new FrameworkPropertyMetadata(1f, OnSelectionLineWeightChanged));

		/// <summary>
		/// Linear units used for dimensions.
		/// </summary>
		public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units", typeof(devDept.Geometry.linearUnitsType), typeof(Environment), new FrameworkPropertyMetadata(
			devDept.Geometry.linearUnitsType.Meters,
			OnUnitsChanged, CoerceUnits));

		/// <summary>
		/// Default color for all entities and geometry rendered in the environment.
		/// </summary>
		public static readonly DependencyProperty DefaultColorProperty = DependencyProperty.Register("DefaultColor", typeof(Color), typeof(Environment), new FrameworkPropertyMetadata(Color.Black, OnDefaultColorChanged));

		#endregion

		#region MultiTouch

		/// <summary>
		/// Multitouch settings.
		/// </summary>
		[Description("Multitouch settings.")]
		[Category("Environment - Input Devices")]
		public MultiTouchSettings MultiTouch
		{
			get { return multiTouchSettings; }
			// The setter also sets Parent to this control, so assigning null throws
			// NullReferenceException.
			set
			{
				multiTouchSettings = value;
				multiTouchSettings.Parent = this;
			}
		}

		/// <summary>
		/// Compares the current settings with a freshly built default instance each time it is
		/// called.
		/// </summary>
		private bool HasMultiTouchChanged()
		{
			return MultiTouch.ShouldSerializeSelective(CreateDefaultMultiTouch());
		}

		private void ResetMultiTouch()
		{
			// Goes through the property setter, so the new default gets Parent set, unlike the
			// constructor's direct field assignment.
			MultiTouch = CreateDefaultMultiTouch();
		}

		private static MultiTouchSettings CreateDefaultMultiTouch()
		{
			// Builds a new instance on every call, so callers never share or mutate one default
			// object.
			return new MultiTouchSettings(true);
		}

		/// <summary>
		/// Occurs when a multitouch surface is pressed.
		/// </summary>
		[Description("Occurs when a multitouch surface is pressed.")]
		[Category("Environment")]
		public event MultiTouchEventHandler MultiTouchDown;

		/// <summary>
		/// Occurs when a multitouch surface is released.
		/// </summary>
		[Description("Occurs when a multitouch surface is released.")]
		[Category("Environment")]
		public event MultiTouchEventHandler MultiTouchUp;

		/// <summary>
		/// Occurs when a multitouch movement is performed.
		/// </summary>
		[Description("Occurs when a multitouch movement is performed.")]
		[Category("Environment")]
		public event MultiTouchEventHandler MultiTouchMove;

		/// <summary>
		/// Occurs when a multitouch surface is double-clicked.
		/// </summary>
		[Description("Occurs when a multitouch surface is double-clicked.")]
		[Category("Environment")]
		public event WinForms.MouseEventHandler MultiTouchDoubleClick;

		/// <summary>
		/// Occurs when a multitouch surface is clicked.
		/// </summary>
		[Description("Occurs when a multitouch surface is clicked.")]
		[Category("Environment")]
		public event WinForms.MouseEventHandler MultiTouchClick;

		/// <summary>
		/// Invokes the event only when it has subscribers; with none, the call does nothing.
		/// </summary>
		internal void RaiseMultiTouchDown(TouchEventArgs e)
		{
			if (MultiTouchDown != null)
				MultiTouchDown(this, e);
		}

		internal void RaiseMultiTouchUp(TouchEventArgs e)
		{
			if (MultiTouchUp != null)
				MultiTouchUp(this, e);
		}

		internal void RaiseMultiTouchMove(TouchEventArgs e)
		{
			if (MultiTouchMove != null)
				MultiTouchMove(this, e);
		}

		internal void RaiseMultiTouchDoubleClick(WinForms.MouseEventArgs e)
		{
			if (MultiTouchDoubleClick != null)
				MultiTouchDoubleClick(this, e);
		}

		internal void RaiseMultiTouchClick(WinForms.MouseEventArgs e)
		{
			if (MultiTouchClick != null)
				MultiTouchClick(this, e);
		}

		/// <summary>
		/// Removing before adding keeps at most one copy of each handler, because delegates on the
		/// same target and method compare equal and removing one that is not attached does nothing.
		/// Repeated calls are harmless, and when MultiTouch.Enabled is false the call leaves none
		/// attached.
		/// </summary>
		internal void SubscribeMultiTouchEvents()
		{
			MultiTouchMove -= new MultiTouchEventHandler(OnMultiTouchMove);
			MultiTouchDown -= new MultiTouchEventHandler(OnMultiTouchDown);
			MultiTouchUp -= new MultiTouchEventHandler(OnMultiTouchUp);
			MultiTouchClick -= new WinForms.MouseEventHandler(HandleMultiTouchClick);
			MultiTouchDoubleClick -= new WinForms.MouseEventHandler(HandleMultiTouchDoubleClick);
			if (MultiTouch.Enabled)
			{
				MultiTouchMove += new MultiTouchEventHandler(OnMultiTouchMove);
				MultiTouchDown += new MultiTouchEventHandler(OnMultiTouchDown);
				MultiTouchUp += new MultiTouchEventHandler(OnMultiTouchUp);
				MultiTouchClick += new WinForms.MouseEventHandler(HandleMultiTouchClick);
				MultiTouchDoubleClick += new WinForms.MouseEventHandler(HandleMultiTouchDoubleClick);
			}
		}

		/// <summary>
		/// Handlers are removed only while multiTouchController is not null; otherwise any attached
		/// handlers stay in place.
		/// </summary>
		internal void UnsubscribeMultiTouchEvents()
		{
			if (this.multiTouchController != null)
			{
				MultiTouchMove -= new MultiTouchEventHandler(OnMultiTouchMove);
				MultiTouchDown -= new MultiTouchEventHandler(OnMultiTouchDown);
				MultiTouchUp -= new MultiTouchEventHandler(OnMultiTouchUp);
				MultiTouchClick -= new WinForms.MouseEventHandler(HandleMultiTouchClick);
				MultiTouchDoubleClick -= new WinForms.MouseEventHandler(HandleMultiTouchDoubleClick);
			}
		}

		/// <summary>
		/// One event args object can raise several events, always in the order down, move, up; for
		/// example, args with both IsTouchDown and IsTouchUp set raise MultiTouchDown and then
		/// MultiTouchUp.
		/// </summary>
		internal void RaiseMultiTouchEvents(TouchEventArgs e)
		{
			if (MultiTouchDown != null && e.IsTouchDown)
				MultiTouchDown(this, e);

			if (MultiTouchMove != null && e.IsTouchMove)
				MultiTouchMove(this, e);

			if (MultiTouchUp != null && e.IsTouchUp)
				MultiTouchUp(this, e);
		}

		/// <summary>
		/// Forwards to multiTouchController, which must be non-null here or the call throws
		/// NullReferenceException; the same holds for the down, up, click and double-click
		/// forwarders below.
		/// </summary>
		protected internal virtual void OnMultiTouchMove(object sender, TouchEventArgs e)
		{
			multiTouchController.OnTouchMove(sender, e);
		}

		protected internal virtual void OnMultiTouchDown(object sender, TouchEventArgs e)
		{
			multiTouchController.OnTouchDown(sender, e);
		}

		protected internal virtual void OnMultiTouchUp(object sender, TouchEventArgs e)
		{
			multiTouchController.OnTouchUp(sender, e);
		}

		/// <summary>
		/// A click is passed to the controller's OnMouseNoOp with the WinForms event args
		/// unchanged.
		/// </summary>
		internal void HandleMultiTouchClick(object sender, WinForms.MouseEventArgs e)
		{
			multiTouchController.OnMouseNoOp(sender, e);
		}

		protected internal virtual void OnMultiTouchClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Turns the WPF button args into WinForms mouse args so that click handling shares one
			// path with the WinForms event.
			HandleMultiTouchClick(sender, EnvironmentBase.ToWinFormsMouseEventArgs(this, e));
		}

		internal void HandleMultiTouchDoubleClick(object sender, WinForms.MouseEventArgs e)
		{
			// A double-click is routed to the controller's tap-selection handler.
			multiTouchController.OnTapSelect(sender, e);
		}

		protected internal virtual void OnMultiTouchDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			HandleMultiTouchDoubleClick(sender, EnvironmentBase.ToWinFormsMouseEventArgs(this, e));
		}

		#endregion

		#region Scene drawing

		private void DrawScene2(DrawSceneParams sceneParams)
		{
			// When the render context reports no shader support, only the fallback path runs and
			// the shadow passes are skipped.
			if (!renderContext.ShadersSupported)
			{
				DrawSceneWithoutShaders(sceneParams);
				return;
			}

			RenderShadowPasses(sceneParams);
		}

		private void DrawSceneWithoutShaders(DrawSceneParams sceneParams)
		{
			// The cast throws InvalidCastException if the settings returned for this viewport's
			// display mode are not DisplayModeSettingsRendered.
			DisplayModeSettingsRendered renderedSettings = (DisplayModeSettingsRendered)GetDisplaySettings(sceneParams.Viewport.DisplayMode);
			RenderShadowSplits(sceneParams, renderedSettings);
			// Shadow state is reset after the split passes so the grids and the transparent pass
			// below are not drawn with leftover shadow state.
			ResetShadowState(sceneParams.RenderContext);

			// Background grids are drawn before the transparent entities so those entities are
			// blended over them.
			sceneParams.Viewport.DrawGrids(Grid.GridLayer.Background, sceneParams.PlanarReflections, GetControlHeight());

			if (!AccurateTransparency)
			{
				// Visibility is recomputed only when there is more than one split; with a single
				// split the entity visibility already computed is reused.
				if (renderContext.NumberOfSplits > 1)
					ComputeEntitiesVisibility(GetComputeEntitiesVisibilityParams<Entity>(IndexOfViewport(sceneParams.Viewport), EntityList), sceneParams.PlanarReflections);

				// Push and pop bracket the NoLights shader so the shader active before the
				// transparent pass is restored afterwards.
				renderContext.PushShader();
				renderContext.SetShader(shaderType.NoLights, null, false);
				// Draws only the transparent pass, and only when AccurateTransparency is off; with
				// it on, this fallback draws no transparent entities.
				DrawEntitiesByDisplayMode(sceneParams, false, DrawPass.Transparent, true);
				renderContext.PopShader();
			}
		}

		#endregion
	}
}
