using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using devDept.Eyeshot.Control.MultiTouch;
using Mouse3D = devDept.Eyeshot.Control.Mouse3D;
using ManipulationDeltaEventArgs = System.Windows.Input.ManipulationDeltaEventArgs;
using ManipulationStartingEventArgs = System.Windows.Input.ManipulationStartingEventArgs;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using StylusSystemGestureEventArgs = System.Windows.Input.StylusSystemGestureEventArgs;
using SystemGesture = System.Windows.Input.SystemGesture;
using TouchEventArgs = System.Windows.Input.TouchEventArgs;
using MultiTouchEventArgs = devDept.Eyeshot.Control.MultiTouch.TouchEventArgs;
using WinPoint = System.Windows.Point;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents the 3D viewport of your application.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Public properties, Fields and Events

		/// <summary>
		/// Multitouch settings.
		/// </summary>
		[Category("Workspace - Input Devices")]
		[Description("Multitouch settings.")]
		public MultiTouchSettings MultiTouch
		{
			get { return multiTouch; }
			set
			{
				multiTouch = value;
				// The settings object points back to this workspace; a null value throws here.
				multiTouch.Parent = this;
			}
		}


		/// <summary>
		/// Gets the document representing the 3D entities, metadata and other settings.
		/// </summary>
		public Document Document
		{
			get { return document; }
		}
		#endregion

		private void DetachInputHandlers()
		{
			UnregisterMessageHook();

			Mouse3DMove -= OnMouse3DMove;
			Mouse3DButtonDown -= OnMouse3DButtonDown;
			Mouse3DButtonUp -= OnMouse3DButtonUp;

			ContextMenuOpening -= UpdateMouse3DContextMenuItems;
		}

		public override IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// 3D mouse raw input is read here but never marked handled, so the message keeps
			// flowing to other hooks.
			if (mouse3D != null)
				mouse3D.HandleRawInput(msg, lParam, this);

			// Returning zero with handled unchanged lets default processing continue.
			return IntPtr.Zero;
		}

		internal void RaiseMouse3DMove(SpaceMouseInput sender, Mouse3D.MoveEventArgs e)
		{
			// Moves are raised through Mouse3DMove2, not Mouse3DMove.
			if (Mouse3DMove2 != null)
				Mouse3DMove2(sender, e);
		}

		internal void RaiseMouse3DButtonDown(SpaceMouseInput sender, Mouse3D.ButtonEventArgs e)
		{
			if (Mouse3DButtonDown != null)
				Mouse3DButtonDown(sender, e);
		}

		internal void RaiseMouse3DButtonUp(SpaceMouseInput sender, Mouse3D.ButtonEventArgs e)
		{
			if (Mouse3DButtonUp != null)
				Mouse3DButtonUp(sender, e);
		}

		#region ContextMenu and ContextMenu3D 
		internal bool UpdateMouse3DContextMenu()
		{
			// The context menu is created and hooked only while a 3D mouse device is connected;
			// the return value reports that state.
			bool bConn = mouse3D != null && mouse3D.HasDevices();

			if (bConn)
			{
				if (ContextMenu == null)
					ContextMenu = new System.Windows.Controls.ContextMenu();

				// Removing before adding keeps exactly one subscription no matter how often this
				// runs.
				ContextMenuOpening -= UpdateMouse3DContextMenuItems;
				ContextMenuOpening += UpdateMouse3DContextMenuItems;
			}

			return bConn;
		}
		#endregion

		private bool IsMultiTouchDefault()
		{
			return MultiTouch.CheckLicense(CreateDefaultMultiTouchSettings());
		}

		private void ResetMultiTouch()
		{
			MultiTouch = CreateDefaultMultiTouchSettings();
		}

		private static MultiTouchSettings CreateDefaultMultiTouchSettings()
		{
			return new MultiTouchSettings(true);
		}

		internal bool ShouldUseWindowsMessages()
		{
			// Windows messages are used when multitouch does not go through them at all, or when
			// the settings ask for them.
			return !IsWindowsMessagesForMultiTouch() || MultiTouch.UseWindowsMessages;
		}

		protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
		{
			// Using this control as container keeps manipulation deltas in viewport coordinates;
			// marking it handled keeps parent elements from starting their own manipulation.
			e.ManipulationContainer = this;
			e.Handled = true;
		}

		protected override void OnTouchDown(TouchEventArgs e)
		{
			base.OnTouchDown(e);

			if (touchController == null)
				return;

			// Taking focus on touch lets later keyboard input reach the viewport.
			if (!hasFocus) Focus();

			touchController.HandleTouchDown(this, e);

			var absPos = touchController.GetTouchPosition(this, e);
			var me = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, absPos.X, absPos.Y, 0);

			// Only the primary touch becomes a mouse press; other touches reach only the touch
			// controller.
			if (touchController.IsPrimaryTouch(e))
			{
				// When an action is active or the touch is over viewport UI, a button-less move is
				// sent first so the hover state matches the touch point before the press.
				if (ActionMode != actionType.None || IsMouseOverUi(GetActiveViewport(), me))
					HandleMouseMove(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, absPos.X, absPos.Y, 0));

				HandleMouseDown(me);
			}
		}

		protected override void OnTouchUp(TouchEventArgs e)
		{
			base.OnTouchUp(e);

			if (touchController == null)
				return;

			touchController.HandleTouchUp(this, e);

			var absPos = touchController.GetTouchPosition(this, e);
			var me = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, absPos.X, absPos.Y, 0);

			// Every touch release, primary or not, is passed on as a left-button mouse up.
			HandleMouseUp(me);
		}

		protected override void OnTouchMove(TouchEventArgs e)
		{
			base.OnTouchMove(e);

			if (touchController == null)
				return;

			touchController.HandleTouchMove(this, e);

			if (touchController.IsPrimaryTouch(e))
			{
				var absPos = touchController.GetTouchPosition(this, e);
				HandleMouseMove(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, absPos.X, absPos.Y, 0));
			}
		}


		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
		{
			base.OnManipulationDelta(e);

			if (touchController != null)
				touchController.HandleManipulationDelta(e);
		}

		protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
		{
			base.OnStylusSystemGesture(e);

			if (e.SystemGesture == SystemGesture.Tap)
			{
				if (e.IsDoubleTap(this))
				{
					// The forwarded click has count 2 and position 0,0; the tap position is not
					// carried over.
					ForwardMultiTouchDoubleClick(this, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, 0, 0, 0));
					RaiseTouchDoubleClick(e);
				}
			}
		}

		/// <summary>
		/// Occurs when the touch surface is double-clicked.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when the touch surface is double-clicked.")]
		public event EventHandler<StylusSystemGestureEventArgs> TouchDoubleClick;

		internal void RaiseTouchDoubleClick(StylusSystemGestureEventArgs e)
		{
			// TouchDoubleClick and TouchClick fire only on the WPF touch path;
			// RaiseMultiTouchDoubleClick and RaiseMultiTouchClick use the opposite condition, so
			// for one setting only one of each pair is raised.
			if (!IsImmediateMode && !MultiTouch.UseWindowsMessages)
				if (TouchDoubleClick != null)
					TouchDoubleClick(this, e);
		}

		/// <summary>
		/// Occurs when a finger touches and holds a the touch surface.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when a finger touches and holds a the touch surface.")]
		public event EventHandler<MouseButtonEventArgs> TouchClick;

		internal void RaiseTouchClick(MouseButtonEventArgs e)
		{
			if (!IsImmediateMode && !MultiTouch.UseWindowsMessages)
				if (TouchClick != null)
					TouchClick(this, e);
		}
		#region MultiTouch handling

		/// <summary>
		/// Occurs when a multitouch surface is pressed.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when a multitouch surface is pressed.")]
		public event MultiTouchEventHandler MultiTouchDown;

		/// <summary>
		/// Occurs when a multitouch surface is released.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when a multitouch surface is released.")]
		public event MultiTouchEventHandler MultiTouchUp;

		/// <summary>
		/// Occurs when a multitouch movement is performed.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when a multitouch movement is performed.")]
		public event MultiTouchEventHandler MultiTouchMove;

		/// <summary>
		/// Occurs when a multitouch surface is double-clicked.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when a multitouch surface is double-clicked.")]
		public event System.Windows.Forms.MouseEventHandler MultiTouchDoubleClick;

		/// <summary>
		/// Occurs when a finger touches and holds a multitouch surface.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when a finger touches and holds a multitouch surface.")]
		public event System.Windows.Forms.MouseEventHandler MultiTouchClick;

		/// <summary>
		/// Raises MultiTouchDown event.
		/// </summary>
		internal void RaiseMultiTouchDown(MultiTouchEventArgs e)
		{
			if (MultiTouchDown != null)
				MultiTouchDown(this, e);
		}

		/// <summary>
		/// Raises MultiTouchUp event.
		/// </summary>
		internal void RaiseMultiTouchUp(MultiTouchEventArgs e)
		{
			if (MultiTouchUp != null)
				MultiTouchUp(this, e);
		}

		/// <summary>
		/// Raises MultiTouchMove event.
		/// </summary>
		internal void RaiseMultiTouchMove(MultiTouchEventArgs e)
		{
			if (MultiTouchMove != null)
				MultiTouchMove(this, e);
		}

		/// <summary>
		/// Raises MultiTouchDoubleClick event.
		/// </summary>
		internal void RaiseMultiTouchDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{
			if (IsImmediateMode || MultiTouch.UseWindowsMessages)
			{
				if (MultiTouchDoubleClick != null)
					MultiTouchDoubleClick(this, e);
			}
		}

		/// <summary>
		/// Raises MultiTouchClick event.
		/// </summary>
		internal void RaiseMultiTouchClick(System.Windows.Forms.MouseEventArgs e)
		{
			if (IsImmediateMode || MultiTouch.UseWindowsMessages)
			{
				if (MultiTouchClick != null)
					MultiTouchClick(this, e);
			}
		}

		internal void AttachMultiTouchHandlers()
		{
			// Detaching first keeps repeated calls from subscribing the handlers twice, which
			// would run each touch twice.
			DetachMultiTouchHandlers();

			if (MultiTouch.Enabled)
			{
				MultiTouchMove += OnMultiTouchMove;
				MultiTouchDown += OnMultiTouchDown;
				MultiTouchUp += OnMultiTouchUp;
				MultiTouchClick += ForwardMultiTouchClick;
				MultiTouchDoubleClick += ForwardMultiTouchDoubleClick;
			}
		}

		internal void DetachMultiTouchHandlers()
		{
			// Handlers are removed only when a touch controller exists; with none, any earlier
			// subscriptions stay in place.
			if (touchController != null)
			{
				MultiTouchMove -= OnMultiTouchMove;
				MultiTouchDown -= OnMultiTouchDown;
				MultiTouchUp -= OnMultiTouchUp;
				MultiTouchClick -= ForwardMultiTouchClick;
				MultiTouchDoubleClick -= ForwardMultiTouchDoubleClick;
			}
		}

		/// <summary>
		/// Raises MultiTouchDown, MultiTouchMove, MultiTouchUp events.
		/// </summary>
		internal void DispatchMultiTouchEvent(MultiTouchEventArgs e)
		{
			// A single argument may carry several states; each matching event fires, in the order
			// down, move, up.
			if (MultiTouchDown != null)
			{
				if (e.IsTouchDown)
					MultiTouchDown(this, e);
			}

			if (MultiTouchMove != null)
			{
				if (e.IsTouchMove)
					MultiTouchMove(this, e);
			}

			if (MultiTouchUp != null)
			{
				if (e.IsTouchUp)
					MultiTouchUp(this, e);
			}
		}

		/// <summary>
		/// Event handler designed to manage MultiTouchMove events.
		/// Override it for customized behavior.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">Custom event data.</param>
		protected internal virtual void OnMultiTouchMove(object sender, MultiTouchEventArgs e)
		{
			// Subscribed only through AttachMultiTouchHandlers; touchController is not checked
			// here.
			touchController.HandleTouchMove(sender, e);
		}

		/// <summary>
		/// Event handler designed to manage MultiTouchDown events.
		/// Override it for customized behavior.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">Custom event data.</param>
		protected internal virtual void OnMultiTouchDown(object sender, MultiTouchEventArgs e)
		{
			touchController.HandleTouchDown(sender, e);
		}

		/// <summary>
		/// Event handler designed to manage MultiTouchUp events.
		/// Override it for customized behavior.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">Custom event data.</param>
		protected internal virtual void OnMultiTouchUp(object sender, MultiTouchEventArgs e)
		{
			touchController.HandleTouchUp(sender, e);
		}

		internal void ForwardMultiTouchClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			touchController.HandleClick(sender, e);
		}

		/// <summary>
		/// Event handler designed to manage MultiTouchClick events.
		/// Override it for customized behavior.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">Custom event data.</param>
		protected internal virtual void OnMultiTouchClick(object sender, MouseButtonEventArgs e)
		{
			ForwardMultiTouchClick(sender, WorkspaceBase.ToWinFormsMouseArgs(this, e));
		}

		internal void ForwardMultiTouchDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            touchController?.HandleDoubleClick(sender, e);
		}

		/// <summary>
		/// Event handler designed to manage MultiTouchDoubleClick events.
		/// Override it for customized behavior.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">Custom event data.</param>
		protected internal virtual void OnMultiTouchDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ForwardMultiTouchDoubleClick(sender, WorkspaceBase.ToWinFormsMouseArgs(this, e));
		}
		#endregion

		private Document document;

		/// <summary>
		/// Checks if the Document is ready to be set.
		/// </summary>
		/// <param name="doc">Represents the document to be assigned.</param>
		private protected void AssignDocument(Document doc)
		{
			#region Check
			// Checks run before the current document is detached, so a rejected document leaves
			// the old one attached.
			if (doc == null)
				throw (new ArgumentNullException());

			// A document may belong to only one workspace at a time.
			if (doc.workspace != null)
				throw new EyeshotException(ResourceStrings.GetString(984983501));

			// Block names are checked against this workspace before the document is taken over; an
			// invalid name throws and nothing changes.
			foreach (Block block in doc.Blocks)
				BlockKeyedCollection.CheckBlockName(block.Name, this);
			#endregion

			// The previous document is detached first so it no longer refers back to this
			// workspace.
			if (document != null)
				document.SetWorkspace(null);

			document = doc;
			document.SetWorkspace(this);
		}

		internal bool IsOpenGLRenderer()
		{
			return Renderer == rendererType.OpenGL;
		}

		public override bool IsErrorInPaint()
		{
			// A paint error is reported while hovering as well as after a real error in painting.
			return ErrorTrack.errorInPaint || IsHovering;
		}

		internal override void SetHostHandle(IntPtr hRC)
		{
			SetControlHandle(hRC);

			Diagnostic.Logger.Instance.Info(InstanceId, string.Format(ResourceStrings.GetString(984983433), hRC));
		}

		/// <summary>
		/// Returns the handle to the control.
		/// </summary>
		protected IntPtr GetParentHandle()
		{
			return GetControlHandle();
		}

		/// <summary>
		/// Returns the handle to the underlying Workspace control.
		/// </summary>
		internal IntPtr GetControlHandle()
		{
			return ErrorTrack.controlHandle;
		}

		internal void SetControlHandle(IntPtr value)
		{
			ErrorTrack.controlHandle = value;
		}

		/// <summary>
		/// Returns the height of the client area of the drawing surface control.
		/// </summary>
		internal int ControlHeight()
		{
			return Size.Height;
		}

		/// <summary>
		/// Returns the width of the client area of the drawing surface control.
		/// </summary>
		internal int ControlWidth()
		{
			return Size.Width;
		}

		/// <summary>
		/// Restores the previous cursor.
		/// </summary>
		protected internal void RestoreCursor(CursorContainer prev)
		{
			// The mode is read once so the check uses a single value.
			waitCursorType waitCursorTypeTemp = waitCursorMode;

			// Cursors are restored only in the same wait-cursor modes that SetWaitCursor changes
			// them in, so the two calls must be paired.
			if (waitCursorTypeTemp == waitCursorType.RegenOnly || waitCursorTypeTemp == waitCursorType.RegenAndBoundingBox)
				RestoreCursors(prev);
		}

		/// <summary>
		/// Set the current cursor to the Wait cursor.
		/// </summary>
		/// <returns>The previous cursor.</returns>
		protected internal CursorContainer SetWaitCursor()
		{
			CursorContainer prev = GetCurrentCursor();

			waitCursorType waitCursorTypeTemp = waitCursorMode;

			// In other modes the current cursor comes back unchanged and no wait cursor is shown.
			if (waitCursorTypeTemp == waitCursorType.RegenOnly || waitCursorTypeTemp == waitCursorType.RegenAndBoundingBox)
				prev = ApplyCursorType(cursorType.Wait);

			return prev;
		}

		internal override bool ProcessKeyMessage(int msg, IntPtr lParam)
		{
			// This message resets tablet input and counts as handled; it is not passed to the 3D
			// mouse.
			if (msg == 1025)
			{
				WorkspaceBase.ResetTabletInput(this);
				return true;
			}

			if (mouse3D != null)
				mouse3D.HandleRawInput(msg, lParam, this);

			return false;
		}

		public static Assembly GetAssembly(out string product, out string title, out string company, out Version version, out String edition)
		{
			var aw = Assembly.GetAssembly(typeof(Workspace));
			var an = aw.GetName();
			version = an.Version;
			// The product, title and company attributes must be present on the assembly, otherwise
			// the casts give null and the property read throws.
			product = (Attribute.GetCustomAttribute(aw, typeof(AssemblyProductAttribute)) as AssemblyProductAttribute).Product;
			title = (Attribute.GetCustomAttribute(aw, typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute).Title;
			// The title has a fixed suffix removed before it is returned.
			title = title.Replace(ResourceStrings.GetString(984983470), string.Empty);
			company = (Attribute.GetCustomAttribute(aw, typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute).Company;
			edition = LicenseManager.ProductEdition.ToString();
			return aw;
		}

		#region GetInstallFolder
		/// <summary>
		/// Tries to open the RegistryKey containing Eyeshot installation information.
		/// </summary>
		private static RegistryKey OpenOrCreateRegistryKey(RegistryKey rk, bool writable_access)
		{
			// Any registry failure, such as missing rights, yields null instead of throwing;
			// callers must handle a null key.
			try
			{
				RegistryKey local_rk;

				if (writable_access)
					local_rk = rk.CreateSubKey(ResourceStrings.GetString(984987743));
				else
				{
					// The read path tries one subkey first and falls back to the one the writable
					// path creates.
					local_rk = rk.OpenSubKey(ResourceStrings.GetString(984987774));

					if (local_rk == null)
						local_rk = rk.OpenSubKey(ResourceStrings.GetString(984987743));
				}
				return local_rk;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Opens the RegistryKey and gets installation information.
		/// </summary>
		private static string ReadInstallPathFromRegistry(string value)
		{
			Assembly a;
			string result;
			Version version;
			string p, t, e;
			a = GetAssembly(out p, out t, out e, out version, out result);
			RegistryKey rk = OpenOrCreateRegistryKey(Registry.LocalMachine, false);

			try
			{
				// The value name combines the requested folder kind with the major assembly
				// version, so each major version reads its own entry. If the key could not be
				// opened, rk is null, GetValue throws, and the catch turns that into a null
				// result.
				result = (string)rk.GetValue(string.Format(ResourceStrings.GetString(984722613), value, version.Major));
			}
			catch (Exception)
			{
				result = null;
			}
			finally
			{
				if (rk != null)
					rk.Dispose();
			}

			return result;
		}

		private static string installFolder;
		private static string samplesFolder;

		/// <summary>
		/// Retrieves the installation folder of Eyeshot.
		/// </summary>
		/// <returns>A string that contains the installation folder(without traling slash).</returns>
		public static string GetInstallFolder()
		{
			// The result is cached only when non-empty, so a missing registry entry is read again
			// on every call.
			if (string.IsNullOrEmpty(installFolder))
				installFolder = ReadInstallPathFromRegistry(ResourceStrings.GetString(984987661));

			return installFolder;
		}

		/// <summary>
		/// Retrieves the "Eyeshot user guide samples" folder of Eyeshot.
		/// </summary>
		/// <returns>A string that contains the installation folder(without traling slash).</returns>
		public static string GetSamplesFolder()
		{
			if (string.IsNullOrEmpty(samplesFolder))
				samplesFolder = ReadInstallPathFromRegistry(ResourceStrings.GetString(984987704));

			return samplesFolder;
		}
		#endregion

		private void ShowTrialPopupIfExpired()
		{
			// Leaves early when the reminder was already shown or neither license check reports a
			// trial.
			if (!IsDesignMode() || devNagScreenShown || !runtimeChecker.IsTrial() && !licenseKeys.IsTrial())
				return;

			RegistryKey rk;
			long date;
			string fiKey;
			RegistryKey bRk;

			bool fiKeyExist;
			System.DateTime today = System.DateTime.Today;
			date = today.ToBinary();
			RegistryKey a_Rk = Registry.CurrentUser;
			fiKey = ResourceStrings.GetString(984987687);

			string majorVersion, title, company;
			Version assemblyVersion;
			int hVersion;
			long tempDate;

			GetAssembly(out _, out title, out company, out assemblyVersion, out _);
			hVersion = assemblyVersion.Major;
			majorVersion = hVersion.ToString();

			// The subkey path is built from company, title and major version, so each major
			// version keeps its own last-shown day.
			string subKeyName = ResourceStrings.GetString(984987858) + company + ResourceStrings.GetString(984699805) + title + ResourceStrings.GetString(984740881) + majorVersion;

			bRk = a_Rk;
			rk = bRk.OpenSubKey(subKeyName);

			// The stored value is the DateTime.ToBinary form of a day, written as a string, so it
			// is parsed back with long.TryParse before comparing with today.
			if (rk != null && long.TryParse((string)rk.GetValue(fiKey), out tempDate))
				date = tempDate;

			// The reminder is due when no key exists yet or when the stored day differs from
			// today; a value that fails to parse leaves date as today, so an existing key with a
			// bad value counts as already shown.
			fiKeyExist = rk == null || DateTime.FromBinary(date) != DateTime.Today;

			if (fiKeyExist)
			{
				try
				{
					// Writing the new day comes before the popup, so a second control built the
					// same day finds today's value and stays silent; a failed write is swallowed
					// and the popup still shows.
					rk = bRk.CreateSubKey(subKeyName);
					rk.SetValue(fiKey, System.DateTime.Today.ToBinary());
				}
				catch
				{
				}
			}
			// Once per day
			if (fiKeyExist)
				new TrialPopup(this).Show();
		}

		internal static string BuildFullProductName(bool installed, bool TLV)
		{
			Assembly assembly;
			string name;
			Version version;
			string company;
			assembly = GetAssembly(out _, out name, out company, out version, out _);
			name = name.Replace(ResourceStrings.GetString(984987842), string.Empty);
			string res = string.Format(ResourceStrings.GetString(984722613), name, version);

			if (installed && !string.IsNullOrEmpty(company))
				res = string.Format(ResourceStrings.GetString(984987891), res, company);
			if (TLV)
			{
				res += ResourceStrings.GetString(984987804);
			}

			return res;
		}

		/// <summary>
		/// Occurs when the scene bounding box has changed.
		/// </summary>
		[Category("Workspace")]
		[Description("Occurs when the scene bounding box has changed.")]
		public event BoundingBoxChangedHandler BoundingBoxChanged;

		/// <summary>
		/// Raises the BoundingBoxChanged event.
		/// </summary>
		internal void RaiseBoundingBoxChanged()
		{
			if (BoundingBoxChanged != null)
				BoundingBoxChanged(this);
		}

		/// <summary>
		/// Gets a value indicating whether the native or the Direct3D renderer is in use.
		/// </summary>
		public bool IsImmediateMode
		{
			// Both native and Direct3D count as immediate mode; this choice decides which touch
			// events are raised.
			get { return Renderer == rendererType.Native || Renderer == rendererType.Direct3D; }
		}

		/// <summary>
		/// Gets a value indicating whether the drawing surface is hardware accelerated.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool IsHardwareAccelerated
		{
			get { return ErrorTrack.isHardwareAccelerated; }
		}

		/// <summary>
		/// Gets a value indicating whether anti-aliasing is available.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool IsAntiAliasingAvailable
		{
			get { return ErrorTrack.isFsaaAvailable; }
		}

		/// <summary>
		/// Gets or sets whether hardware acceleration is forced.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ForceHardwareAcceleration
		{
			get { return ErrorTrack.ForceHardwareAcceleration; }
			set { ErrorTrack.ForceHardwareAcceleration = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the best graphics adapter is available.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsBestAdapterAvailable
		{
			get { return ErrorTrack.IsBestAdapterAvailable; }
		}

		/// <summary>
		/// Gets the entities of the document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EntityList Entities
		{
			// Throws if no document has been assigned yet.
			get { return Document.Entities; }
		}

		private TempEntityList tempEntities;

		/// <summary>
		/// Gets or sets the temporary entities.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public TempEntityList TempEntities
		{
			get { return tempEntities; }
			set
			{
				// The old list is cleared before it is replaced, so callers holding it see it
				// empty.
				if (tempEntities != null)
					tempEntities.Clear();

				tempEntities = value;

				if (tempEntities != null)
				{
					// The new list is bound to the current document; if one is assigned later, it
					// is not rebound here.
					tempEntities.SetDocument(document);
					tempEntities.PrepareForAddRange(tempEntities, null, default, 0);
				}
			}
		}
	}
}
