/*
 * Sets up a workspace's default rendering, selection, lighting, clipping and input state, and
 * connects a 3D mouse to the camera. InitializeMouse3D builds a raw-input router on the control
 * handle, a camera motion controller and a refresh timer. WndProcMouse3D passes window messages to
 * that router, which calls the RaiseMouse3D helpers to fire the public events. A move applies
 * motion to the active camera, redraws and restarts the refresh timer, while a button press
 * toggles a setting or changes the view. Device menu entries are added to the context menu when it
 * opens with a device present, and removed when none is. Multitouch settings keep a parent link
 * back to the workspace.
 */
using devDept.Diagnostic;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Mouse3D;
using devDept.Geometry;
using static devDept.Geometry.Utility;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		/// <summary>
		/// Fills in defaults before InitializeControl and the viewport list are built, then links
		/// the six clipping planes and the manipulator back to this instance.
		/// </summary>
		protected Workspace()
		{
			ControlData = new ControlData { askForHwAcc = DefaultAskForHardwareAcceleration() };
			blockStore = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
			ExtraBlockStore = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
			CameraData = new Camera.CameraSharedData();
			StatusText = StringTable.Get(873634086);
			FrameStopwatch = new Stopwatch();
			ResizeCount = 4;
			SelectionBoxColors2 = new SelectionBoxColorsSettings();
			SelectionScale = 0.5;
			MagnifyingGlass2 = new MagnifyingGlassSettings();
			IsBackgroundBusy = true;
			BackgroundProgressValue = -1;
			// One thousand divided by the same default later stored in fpsTarget, so a default of
			// 60 would give about 16.67 here.
			CameraAnimationTime = 1000d / DefaultIntegerValue();
			FrameTimer = new Stopwatch();
			FrameTimes = new Queue<double>();
			progressiveBatchSize = -1;
			PrimaryLabel = StringTable.Get(873634076);
			SecondaryLabel = StringTable.Get(873634165);
			TertiaryLabel = StringTable.Get(873634133);
			OpenBlockStack = new Stack<OpenBlockData>();
			CursorIndex = 8;
			ActionHistory = new Stack<actionType>();
			SelectionFilter = selectionFilterType.Entity;
			CurrentCursor = Cursors.Default;
			lassoSelector = new LassoSelector();
			// Eight default lights, in this order.
			lights = new LightSettings[] { CreateKeyLight(), CreateFillLight(), CreateBackLight(), CreateTopLight(), CreateWhiteLight1(), CreateWhiteLight2(), CreateWhiteLight3(), CreateWhiteLight4() };
			globalAmbient = Color.FromArgb(50, 50, 50);
			NearClipDistance = DefaultZeroValue();
			FarClipDistance = 0.2;
			// Six planes, each built as a ClippingPlane so the cast in the loop further down
			// succeeds.
			ClippingPlaneBase[] planes = new ClippingPlane[] { new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane() };
			ClippingPlanes = planes;
			planarShadowRenderer = new PlanarShadowRenderer();
			BackfaceOptions = new BackfaceSettings();
			SelectionOptions = new SelectionSettings();
			DisplayModeOptions = CreateWireframeDisplaySettings();
			ShadedDisplayOptions = CreateShadedDisplaySettings();
			flatSettings = CreateFlatDisplaySettings();
			RenderedDisplayOptions = CreateRenderedDisplaySettings();
			OrientationMode = orientationType.UpAxisZ;
			ZoomFactor = 1f;
			WaitCursorMode2 = waitCursorType.RegenAndBoundingBox;
			fpsTarget = DefaultIntegerValue();
			HiddenLinesOptions = CreateDefaultHiddenLinesSettings();
			ProgressIndicator = new ProgressBar();
			compileWires = true;
			WorkCount = -1;
			WorkState = new object();
			IsViewLocked = true;
			HoverDelay = 300;

			LogStartup();
			Logger.Instance.Trace(InstanceId, StringTable.Get(873634223));
			// Holding a weak reference lets the instance list see this workspace without keeping
			// it alive after release.
			RuntimeInstances.Add(new WeakReference<IWorkspaceInternal>(this));
			new D3DShaders.MainClass();

			// In the designer, or when the process name matches the stored string, IsWorkRunning
			// is set from the start.
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime || Process.GetCurrentProcess().ProcessName == StringTable.Get(873634292))
				IsWorkRunning = true;

			InitializeControl();
			shortcutKeys = new ShortcutKeysSettings();
			MultiTouch = CreateDefaultMultiTouchSettings();
			SetBorderSettings(new BorderSettings());
			ButtonStyle = new ButtonSettings();
			Viewports = new ViewportList(this);
			LastSize = Size;
			ValidateRenderState();
			TempEntities = new TempEntityList();
			SetBoundingBoxSettings(new BoundingBoxSettings());
			// Creates the default Mouse3D settings bound to this workspace, so the getter does not
			// have to create them later.
			ResetMouse3D();
			LogDebugMessage();

			// Each plane gets a back-reference to this workspace, which needs every entry to be a
			// ClippingPlane.
			for (int i = 0; i < ClippingPlanes.Length; i++)
				((ClippingPlane)ClippingPlanes[i]).workspace = this;

			InitializeComponents();
			SetAnimationElapsed(0);
			SetAnimationStep(1);
			Manipulator = new ObjectManipulator();
		}

		/// <summary>
		/// Built once per type from the public static properties of Cursors that pass the
		/// predicate, holding each Cursor value they return.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly HashSet<Cursor> StandardCursors = new HashSet<Cursor>(typeof(Cursors).GetProperties(BindingFlags.Static | BindingFlags.Public).Where(DelegateCache.Instance.IsCursorProperty).Select(p => (Cursor)p.GetValue(null)));

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool SuppressFlag = false;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static int UpdateInterval = 100;

		#region Mouse3D

		/// <summary>
		/// The getter rebuilds defaults when the field is null, so callers never get null. The
		/// setter calls SetWorkspace on the value, so null must not be assigned.
		/// </summary>
		public Mouse3DSettings Mouse3D
		{
			get
			{
				if (Mouse3DOptions == null)
					ResetMouse3D();

				return Mouse3DOptions;
			}
			set
			{
				Mouse3DOptions = value;
				Mouse3DOptions.SetWorkspace(this);
			}
		}

		/// <summary>
		/// The designer serializes this property only when it differs from a freshly built default.
		/// </summary>
		private bool ShouldSerializeMouse3D()
		{
			return Mouse3D.ShouldSerialize(CreateDefaultMouse3DSettings());
		}

		private static Mouse3DSettings CreateDefaultMouse3DSettings()
		{
			return new Mouse3DSettings {AutoCenterOfRotation = true};
		}

		/// <summary>
		/// Also reached by the designer when the property is reset.
		/// </summary>
		private void ResetMouse3D()
		{
			Mouse3D = CreateDefaultMouse3DSettings();
			Mouse3D.SetWorkspace(this);
		}

		/// <summary>
		/// Handles one motion packet. The first packet of a burst centres the cursor and raises
		/// camera-move-begin, while every packet moves the camera, redraws and restarts the refresh
		/// timer.
		/// </summary>
		protected internal virtual void OnMouse3DMove(object sender, MoveEventArgs e)
		{
			if (Viewports.Count == 0)
				return;

			Viewport vp = GetActiveViewport();

			MotionController.ApplyMotion(e.Values);

			// Only the packet that finds the counter at zero re-sorts entities; the post-increment
			// then keeps later packets from doing it again until the counter is cleared.
			if (UiTimerTicks++ == 0)
				UpdateSortedEntities();

			RedrawCurrent();

			refreshPending = true;

			// A stopped timer marks the start of a new burst. With three packets 10 ms apart, only
			// the first raises the begin event, because the timer is running afterwards.
			if (!debouncingTimer.Enabled)
			{
				vp.SetCursorPositionProgrammatically(vp.Size.Width / 2, vp.Size.Height / 2);
				RaiseCameraMoveBegin(GetActiveViewportIndex());
			}

			// Restarting the timer on every packet delays its tick until the packets stop
			// arriving.
			debouncingTimer.Stop();
			StartRefreshTimer();
		}

		protected internal virtual void OnMouse3DButtonUp(object sender, ButtonEventArgs e)
		{
		}

		/// <summary>
		/// Maps a device key to a settings toggle or a view change. The counter goes up on entry
		/// and down at the end, so cases that check for a count of 1 run only when no other button
		/// handling is in progress.
		/// </summary>
		private void HandleMouse3DButton(ButtonEventArgs a)
		{
			virtualKey vKey = a.VirtualKey;

			if (vKey == virtualKey.V3DkNotAssigned)
				return;

			var wk = Mouse3DOptions.getWorkspace();
			// Drawing workspaces skip every key from Top to Iso2 in enum order, plus the rotate
			// key.
			if (wk is Drawing)
				if ((vKey >= virtualKey.V3DkTop && vKey <= virtualKey.V3DkIso2) || vKey == virtualKey.V3DkRotate) return;

			mouse3DButtonPressedCount++;

			Viewport vp = wk.GetActiveViewport();

			switch (vKey)
			{
				case virtualKey.V3DkDominant:
					Mouse3DOptions.SingleAxisFilter = !Mouse3DOptions.SingleAxisFilter;
					break;
				case virtualKey.V3DkRotate:
					// Flips rotation on this workspace's active viewport, not on the one taken
					// from the settings' workspace.
					GetActiveViewport().Rotate.Enabled = !GetActiveViewport().Rotate.Enabled;
					break;
				case virtualKey.V3DkPanzoom:
					Mouse3DOptions.Enabled = !Mouse3DOptions.Enabled;
					break;
				case virtualKey.V3DkPlus:
					// Steps of 0.25, for example 1.0 becomes 1.25 here and goes back to 1.0 on
					// minus.
					Mouse3DOptions.SpeedFactor += 0.25;
					break;
				case virtualKey.V3DkMinus:
					Mouse3DOptions.SpeedFactor -= 0.25;
					break;
				case virtualKey.V3DkFit:
					if (mouse3DButtonPressedCount == 1)
						wk.ZoomFit();
					break;
				case virtualKey.V3DkTop:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.Top, true, true);
					break;
				case virtualKey.V3DkBottom:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.Bottom, true, true);
					break;
				case virtualKey.V3DkLeft:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.Left, true, true);
					break;
				case virtualKey.V3DkRight:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.Right, true, true);
					break;
				case virtualKey.V3DkFront:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.Front, true, true);
					break;
				case virtualKey.V3DkBack:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.Back, true, true);
					break;
				case virtualKey.V3DkRollCw:
					if (mouse3DButtonPressedCount == 1)
						vp.RotateCamera(vp.Camera.ViewNormal, -90, false, true);
					break;
				case virtualKey.V3DkRollCcw:
					if (mouse3DButtonPressedCount == 1)
						vp.RotateCamera(vp.Camera.ViewNormal, 90, false, true);
					break;
				case virtualKey.V3DkIso1:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.Isometric, true, true);
					break;
				case virtualKey.V3DkIso2:
					if (mouse3DButtonPressedCount == 1)
						vp.SetView(viewType.IsoTopRight, true, true);
					break;
				case virtualKey.V3DkSpinCw:
					if (mouse3DButtonPressedCount == 1)
					{
						// Composes a quarter turn about Z onto the camera rotation. With
						// LockHorizon on, the new pose is passed to the motion controller as well.
						vp.Camera.Rotation *= new Quaternion(Vector3D.AxisZ, -90);
						if (this.Mouse3DOptions.LockHorizon)
							MotionController.TransformPose(vp.Camera.centerOfRotation, vp.Camera.Rotation);
					}

					break;
				case virtualKey.V3DkSpinCcw:
					if (mouse3DButtonPressedCount == 1)
					{
						vp.Camera.Rotation *= new Quaternion(Vector3D.AxisZ, 90);
						if (this.Mouse3DOptions.LockHorizon)
							MotionController.TransformPose(vp.Camera.centerOfRotation, vp.Camera.Rotation);
					}

					break;
				case virtualKey.V3DkTiltCw:
					if (mouse3DButtonPressedCount == 1)
					{
						// Same as the spin keys, but about the X axis.
						vp.Camera.Rotation *= new Quaternion(Vector3D.AxisX, -90);
						if (this.Mouse3DOptions.LockHorizon)
							MotionController.TransformPose(vp.Camera.centerOfRotation, vp.Camera.Rotation);
					}

					break;
				case virtualKey.V3DkTiltCcw:
					if (mouse3DButtonPressedCount == 1)
					{
						vp.Camera.Rotation *= new Quaternion(Vector3D.AxisX, 90);
						if (this.Mouse3DOptions.LockHorizon)
							MotionController.TransformPose(vp.Camera.centerOfRotation, vp.Camera.Rotation);
					}

					break;
				case virtualKey.V3DkCustomView1Loader:
					if (mouse3DButtonPressedCount == 1)
						Mouse3D.LoadView(1);
					break;
				case virtualKey.V3DkCustomView2Loader:
					if (mouse3DButtonPressedCount == 1)
						Mouse3D.LoadView(2);
					break;
				case virtualKey.V3DkCustomView3Loader:
					if (mouse3DButtonPressedCount == 1)
						Mouse3D.LoadView(3);
					break;
				case virtualKey.V3DkCustomView1Saver:
					if (mouse3DButtonPressedCount == 1)
						Mouse3D.SaveView(1);
					break;
				case virtualKey.V3DkCustomView2Saver:
					if (mouse3DButtonPressedCount == 1)
						Mouse3D.SaveView(2);
					break;
				case virtualKey.V3DkCustomView3Saver:
					if (mouse3DButtonPressedCount == 1)
						Mouse3D.SaveView(3);
					break;
			}

			// Repaints after every handled key. Keys that are not assigned, and view keys on a
			// Drawing, return early and skip the counter and the repaint.
			wk.Invalidate();
			mouse3DButtonPressedCount--;
		}

		protected internal virtual void OnMouse3DButtonDown(object sender, ButtonEventArgs e)
		{
			HandleMouse3DButton(e);
		}

		/// <summary>
		/// Hides the menu if it is visible, otherwise shows it at the screen position of the
		/// cursor. Does nothing when there is no menu.
		/// </summary>
		void ToggleContextMenu()
		{
			if (ContextMenuStrip is { } contextMenu)
			{
				if (contextMenu.Visible)
					contextMenu.Hide();
				else
					contextMenu.Show(MousePosition);
			}
		}

		#region Mouse3D events

		/// <summary>
		/// Occurs when a Mouse3D button is pressed.
		/// </summary>
		[Description("Occurs when a Mouse3D button is pressed.")]
		[Category("Workspace")]
		public event ButtonEventHandler Mouse3DButtonDown;

		/// <summary>
		/// Occurs when a Mouse3D button is released.
		/// </summary>
		[Description("Occurs when a Mouse3D button is released.")]
		[Category("Workspace")]
		public event ButtonEventHandler Mouse3DButtonUp;

		/// <summary>
		/// Occurs when a Mouse3D movement operation is performed.
		/// </summary>
		[Description("Occurs when a Mouse3D movement operation is performed.")]
		[Category("Workspace")]
		public event MoveEventHandler Mouse3DMove;

		#endregion

		/// <summary>
		/// Needs a window handle and returns at once without one. If the router cannot be created,
		/// the error is logged and the device is treated as absent, which detaches the handlers.
		/// </summary>
		internal void InitializeMouse3D()
		{

			if (GetControlHandle() == IntPtr.Zero)
				return;

			IntPtr mouse3dHandle = GetControlHandle();

			try
			{
				MessageRouterField = new RawInputDevice(mouse3dHandle);
			}
			catch (Exception e)
			{
				MessageRouterField = null;
				Logger.Instance.Trace(InstanceId, e.Message);
			}

			// The controller is created once and reused on later calls.
			if (MotionController == null)
				MotionController = new CameraMotionController(this);

			Logger.Instance.Trace(InstanceId, MessageRouterField == null ? Localization.GetString("Mouse3D_DeviceNotPresent", Localization.UsedCulture) : Localization.GetString("Mouse3D_DevicePresent", Localization.UsedCulture));

			if (MessageRouterField == null)
			{
				DetachMouse3DEvents();
				return;
			}

			// Stops the refresh timer the device moves restart, and makes it when there is none
			// yet, so a second call does not leave two timers running.
			debouncingTimer?.Stop();
			CreateRefreshTimer();

			// Device enumeration runs only after the timer exists, so moves from the devices found
			// have a timer to restart.
			MessageRouterField.EnumerateDevices();

			if (Mouse3D != null)
				UpdateMouse3DSubscriptions();
		}

		/// <summary>
		/// Subscribed only through EnsureMouse3DContextMenu when the router is non-null. A null
		/// item array means the entries are not in the menu.
		/// </summary>
		internal void OnContextMenuOpening(object sender, CancelEventArgs a)
		{
			if (MessageRouterField.HasDevices())
			{
				if (mouse3DSettingsMenuItem == null)
					AddMouse3DContextMenuItems();
			}
			else if (mouse3DSettingsMenuItem != null)
				RemoveMouse3DContextMenuItems();
		}
		
		/// <summary>
		/// ZoomMenuItem serves as the marker, so the items are created only once. In a Drawing, the
		/// pan item starts unchecked and the pan, center-of-rotation and lock-horizon items are
		/// disabled.
		/// </summary>
		private void CreateMouse3DMenuItems()
		{
			if (ZoomMenuItem != null)
				return;

			bool isDrawing = this is Drawing;
			
			ZoomMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DReferenceObjectToolStripMenuItem", Localization.UsedCulture));
			PanMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DShowHideMouse3DToolStripMenuItem", Localization.UsedCulture)){Checked = !isDrawing, Enabled = !isDrawing, CheckOnClick = true };
			Mouse3DMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DEnableMouse3DToolStripMenuItem", Localization.UsedCulture)) {Checked = true, CheckOnClick = true};
			AutoCenterMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DAutoCenterOfRotationToolStripMenuItem", Localization.UsedCulture)) { CheckOnClick = true};
			CenterNeverShowMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DNone", Localization.UsedCulture));
			CenterAlwaysShowMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DShow", Localization.UsedCulture));
			CenterShowWhenActiveMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DHide", Localization.UsedCulture));
			cotOptionsMenu = new ToolStripMenuItem(Localization.GetString("mouse3DAdjust3DCOTOptionsToolStripMenuItem", Localization.UsedCulture))
				{ Enabled = !isDrawing};
			LockHorizonMenuItem = new ToolStripMenuItem(Localization.GetString("mouse3DUseAdvancedCOTAlgorithmToolStripMenuItem", Localization.UsedCulture))
				{ Enabled = !isDrawing, CheckOnClick = true };
		}

		protected virtual void AddMouse3DContextMenuItems()
		{
			CreateMouse3DMenuItems();

			// Builds a new array each call with two new separators, which also marks the entries
			// as added.
			mouse3DSettingsMenuItem = new ToolStripItem[] { PanMenuItem, Mouse3DMenuItem, new ToolStripSeparator(), ZoomMenuItem, new ToolStripSeparator(), cotOptionsMenu, LockHorizonMenuItem};

			var cm = ContextMenuStrip;

			// Returns when there is no menu or when every entry is already in it.
			if (cm == null || !mouse3DSettingsMenuItem.Any(a => !cm.Items.Contains(a))) 
				return;

			// Removing first and then adding keeps one copy of each entry, placed at the end of
			// the menu.
			foreach (var i in mouse3DSettingsMenuItem)
				cm.Items.Remove(i);

			cm.Items.AddRange(mouse3DSettingsMenuItem);
			// An empty speed submenu means the handlers were never wired. Otherwise only the
			// refresh handler is re-subscribed, with the removal keeping a single subscription.
			if (ZoomMenuItem.DropDownItems.Count == 0)
				WireMouse3DMenuEvents();
			else
			{
				cm.Opening -= RefreshMouse3DMenus;
				cm.Opening += RefreshMouse3DMenus;
			}
		}

		/// <summary>
		/// Builds the speed submenu and attaches every item's handler. Called once, while the speed
		/// submenu is still empty.
		/// </summary>
		void WireMouse3DMenuEvents()
		{
			CreateMouse3DMenuItems();
			PanMenuItem.CheckedChanged += OnRotateMenuClick;

			Mouse3DMenuItem.CheckedChanged += (s, e) =>
			{
				Mouse3D.Enabled = Mouse3DMenuItem.Checked;
			};

			var speedFactor = Mouse3D.SpeedFactor;
			string blankSpace = string.Empty;

			// One entry per tdx.Element value. Entry i maps to tdx.speedFactors[i], and since each
			// iteration gets its own i, every click handler sees its own index.
			foreach (var i in Enumerable.Range(0, Enum.GetValues(typeof(tdx.Element)).Length))
			{
				// The text grows by one space per entry, so the entries read as one, two, three
				// spaces and so on.
				blankSpace += " ";

				var item = new ToolStripMenuItem(blankSpace) {Checked = tdx.speedFactors[i] == (float) speedFactor};

				item.Click += (o, args) =>
				{
					// Acts like a radio group: the clicked entry is checked and becomes the speed,
					// and every other entry is unchecked.
					foreach (ToolStripMenuItem menuItem in ZoomMenuItem.DropDownItems)
					{
						if (menuItem == (ToolStripMenuItem)o)
						{
							menuItem.Checked = true;
							this.Mouse3D.SpeedFactor = tdx.speedFactors[i];
						}
						else
							menuItem.Checked = false;
					}
				};

				ZoomMenuItem.DropDownItems.Add(item);
			}

			// The handler ticks the entry whose speed matches the current factor.
			ZoomMenuItem.DropDownOpening += (o, e) =>
			{
				var speed = (float)Mouse3D.SpeedFactor;
				for (int k = 0; k < ZoomMenuItem.DropDownItems.Count; k++)
				{
					((ToolStripMenuItem)ZoomMenuItem.DropDownItems[k]).Checked = tdx.speedFactors[k] == speed;
				}
			};

			AutoCenterMenuItem.CheckedChanged += (o, ea) =>
			{
				Mouse3D.AutoCenterOfRotation = AutoCenterMenuItem.Checked;
			};

			cotOptionsMenu.DropDownItems.AddRange(new ToolStripItem[] { AutoCenterMenuItem, new ToolStripSeparator(),  CenterNeverShowMenuItem, CenterAlwaysShowMenuItem, CenterShowWhenActiveMenuItem });

			cotOptionsMenu.DropDownOpening += UpdateMouse3DMenus;

			CenterNeverShowMenuItem.Click += ResetCenterVisibility;

			CenterAlwaysShowMenuItem.Click += (o, ea) =>
			{
				Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.AlwaysShow;
				Invalidate();
			};

			CenterShowWhenActiveMenuItem.Click += (o, ea) =>
			{
				Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.ShowOnlyWhenMouseIsActive;
				Invalidate();
			};

			LockHorizonMenuItem.CheckedChanged += SetLockHorizon;

			ContextMenuStrip.Opening += RefreshMouse3DMenus;
		}

		/// <summary>
		/// Clearing the array lets the next opening add the entries again. A menu left with no
		/// items is detached altogether.
		/// </summary>
		protected virtual void RemoveMouse3DContextMenuItems()
		{
			if (ContextMenuStrip == null)
				return;

			foreach (var i in mouse3DSettingsMenuItem)
				ContextMenuStrip.Items.Remove(i);

			mouse3DSettingsMenuItem = null;
			
			if (ContextMenuStrip.Items.Count == 0)
				ContextMenuStrip = null;
		}

		/// <summary>
		/// Stops the timer and removes the handlers so a missing device leaves nothing subscribed.
		/// </summary>
		private void DetachMouse3DEvents()
		{
			debouncingTimer?.Stop();
			Mouse3DMove -= OnMouse3DMove;
			Mouse3DButtonDown -= OnMouse3DButtonDown;
			Mouse3DButtonUp -= OnMouse3DButtonUp;

			if (ContextMenuStrip != null)
				ContextMenuStrip.Opening -= OnContextMenuOpening;
		}

		/// <summary>
		/// Never marks the message handled and always returns zero, so normal processing continues.
		/// </summary>
		public override IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (MessageRouterField != null)
				MessageRouterField.HandleMessage(msg, lParam, this);

			return IntPtr.Zero;
		}

		internal void RaiseMouse3DMove(RawInputDevice a, MoveEventArgs b ) {Mouse3DMove?.Invoke(a, b);}
		internal void RaiseMouse3DButtonDown(RawInputDevice a, ButtonEventArgs b) {Mouse3DButtonDown?.Invoke(a, b);}
		internal void RaiseMouse3DButtonUp(RawInputDevice a, ButtonEventArgs b) {Mouse3DButtonUp?.Invoke(a, b);}

		/// <summary>
		/// Only when a device is present does this create a menu if needed and attach the opening
		/// handler once. The return value tells whether a device is present.
		/// </summary>
		internal bool EnsureMouse3DContextMenu()
		{
			bool isActive = MessageRouterField != null && MessageRouterField.HasDevices();
			if (isActive)
			{
				if (ContextMenuStrip == null)
					ContextMenuStrip = new ContextMenuStrip();

				ContextMenuStrip.Opening -= OnContextMenuOpening;
				ContextMenuStrip.Opening += OnContextMenuOpening;
			}
			return isActive;
		}

		#endregion

		#region Multitouch

		/// <summary>
		/// The setter links the settings back to this workspace, so null must not be assigned.
		/// </summary>
		[Category("Workspace - Input Devices")]
		[Description("Multitouch settings.")]
		public MultiTouchSettings MultiTouch
		{
			get { return multiTouch; }
			set
			{
				multiTouch = value;
				multiTouch.Parent = this;
			}
		}

		/// <summary>
		/// Serialized only when different from a fresh default.
		/// </summary>
		private bool ShouldSerializeMultiTouch()
		{
			return MultiTouch.ShouldSerialize(CreateDefaultMultiTouchSettings());
		}

		private void ResetMultiTouch()
		{
			MultiTouch = CreateDefaultMultiTouchSettings();
		}

		/// <summary>
		/// Built with true as the only argument.
		/// </summary>
		private static MultiTouchSettings CreateDefaultMultiTouchSettings()
		{
			return new MultiTouchSettings(true);
		}

		#endregion
	}
}
