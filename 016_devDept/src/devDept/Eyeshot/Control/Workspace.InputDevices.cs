/*
 * Handles the workspace's input devices and a few control-level helpers. It builds and removes the
 * 3D-mouse context submenu and forwards window messages to the 3D-mouse service checker. WPF touch
 * input is turned into WinForms-style mouse events for the shared HandleMouse* methods, and the
 * touch and multitouch events are raised on one of two paths depending on the mode. It also binds
 * a Document, exposes the native handle stored in the rendering state, swaps the wait cursor
 * around regens and builds about text from assembly attributes. Shared state is multiTouchEnabled,
 * multitouchSettings, mouse3DServiceChecker and ContextMenu.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Defines a workspace control.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Mouse3D

		/// <summary>
		/// Rebuilds the root item and records it in addedMouse3DMenuItem, so
		/// RemoveMouse3DContextMenuItems later removes that same instance. The item is inserted and
		/// its handlers wired only when a ContextMenu exists and does not already hold the root
		/// item. With no ContextMenu, nothing is added, but the field is still set.
		/// </summary>
		protected virtual void AddMouse3DContextMenuItems()
		{
			BuildMouse3DContextMenu();
			addedMouse3DMenuItem = mouse3DRootMenuItem;

			if ( ContextMenu != null && !ContextMenu.Items.Contains( mouse3DRootMenuItem ))
			{
				// The separator goes in only when other items are already there, so the 3D-mouse
				// entry never sits below a leading separator.
				if ( ContextMenu.Items.Count > 0 )
					ContextMenu.Items.Add( new Separator() );

				ContextMenu.Items.Add( mouse3DRootMenuItem );

				BuildMouse3DMenu();
			}
		}

		/// <summary>
		/// Each call attaches another set of click and opening handlers with +=. For that reason it
		/// runs only right after the root item has been newly inserted.
		/// </summary>
		void BuildMouse3DMenu()
		{
			// One expression flips the check mark and copies the new state to the active
			// viewport's Rotate.Enabled, then the view is repainted.
			rotateMenuItem.Click					+= ( a, b ) => { ActiveViewport().Rotate.Enabled = rotateMenuItem.IsChecked = !rotateMenuItem.IsChecked; Invalidate(); };
			mouse3DMenuItem.Click					+= OnMouse3DToggled;

			// Speed
			string sData = String.Empty;
			double currentSpeed = Mouse3D.SpeedFactor;
			speedFactorMenuItem.Items.Clear();

			// Adds one submenu item per SpeedFactor enum member. The loop index, cast to double,
			// is the speed that item selects and the value compared against the current speed. For
			// example, item 2 is checked when SpeedFactor is 2.0.
			foreach ( var menuValue in Enumerable.Range( 0, Enum.GetValues( typeof( devDept.Eyeshot.Control.Mouse3D.Mouse3DSpeedGroup.SpeedFactor )).Length ))
			{
				var value = (double)menuValue;
				// sData keeps growing, so the headers are 3, 6, 9 and so on spaces long.
				sData += new string( ' ', 3 );
				MenuItem item = new MenuItem() { Header = sData, IsChecked = (value == currentSpeed) };
				// value is a fresh local on each pass, so each item's lambda sets its own speed.
				item.Click += ( a, b ) => Mouse3D.SpeedFactor = value;
				speedFactorMenuItem.Items.Add( item );

				// To refresh the checkbox state when the menu is opened
				speedFactorMenuItem.SubmenuOpened += ( a, b ) =>
				{
					double speed = Mouse3D.SpeedFactor;
					for ( int i = 0; i < speedFactorMenuItem.Items.Count; i++ )
						((MenuItem)speedFactorMenuItem.Items[ i ]).IsChecked = (i == (int)speed);
				};
			}
			
			// Center of rotation visibility
			autoCenterMenuItem.Click			+= OnAutoCenterToggled;

			// The submenu is cleared and refilled. Shared items are added only when Parent is
			// null, because WPF throws if an element that already has a logical parent is added to
			// another items control.
			itemCenterRotationResetMode.Items.Clear();

			if ( autoCenterMenuItem.Parent == null )
				itemCenterRotationResetMode.Items.Add( autoCenterMenuItem );

			itemCenterRotationResetMode.Items.Add( new Separator() );

			if ( centerVisibilityFirstMenuItem.Parent == null )
				itemCenterRotationResetMode.Items.Add( centerVisibilityFirstMenuItem );

			if ( centerVisibilitySecondMenuItem.Parent == null )
				itemCenterRotationResetMode.Items.Add( centerVisibilitySecondMenuItem );

			if ( centerVisibilityThirdMenuItem.Parent == null )
				itemCenterRotationResetMode.Items.Add( centerVisibilityThirdMenuItem );

			itemCenterRotationResetMode.SubmenuOpened += UpdateCenterVisibilityMenu;
			
			// The first visibility item sets Everywhere directly and repaints; the other two use
			// named handlers.
			centerVisibilityFirstMenuItem.Click			+= ( a, b ) => { Mouse3D.CenterOfRotationVisibilityMode = centerOfRotationVisibilityType.Everywhere; Invalidate(); };
			centerVisibilitySecondMenuItem.Click		+= OnCenterVisibilityFirstClicked;
			centerVisibilityThirdMenuItem.Click			+= OnCenterVisibilitySecondClicked;
			
			// Lock the horizon
			lockHorizonMenuItem.Click				+= ( a, b ) => Mouse3D.LockHorizon = lockHorizonMenuItem.IsChecked = !lockHorizonMenuItem.IsChecked;
			
			ContextMenuOpening					+= OnContextMenuOpening;
		}

		/// <summary>
		/// If the menu is left empty after the removal, it is dropped, so no empty menu appears.
		/// addedMouse3DMenuItem is cleared on every path.
		/// </summary>
		protected virtual void RemoveMouse3DContextMenuItems()
		{
			if ( ContextMenu == null )
			{
				addedMouse3DMenuItem = null;
				return;
			}

			ContextMenu.Items.Remove( addedMouse3DMenuItem );

			if ( ContextMenu.Items.Count == 0 )
				ContextMenu = null;

			addedMouse3DMenuItem = null;
		}

		/// <summary>
		/// The mouse pointer is reset before the handlers are detached. Removing a handler that was
		/// never attached has no effect, so repeated calls do nothing extra.
		/// </summary>
		void UnsubscribeMouse3DEvents()
		{
			InitializeMousePointer();

			Mouse3DMove										-= OnMouse3DMove;
			Mouse3DButtonDown								-= OnMouse3DButtonDown;
			Mouse3DButtonUp									-= OnMouse3DButtonUp;
			
			ContextMenuOpening								-= OnMouse3DContextMenuOpening;
		}

		/// <summary>
		/// Redirects Mouse3D messages to the mouse3D service.
		/// </summary>
		/// <param name="hwnd">The window handle.</param>
		/// <param name="msg">The message ID.</param>
		/// <param name="wParam">The message's wParam value.</param>
		/// <param name="lParam">The message's lParam value.</param>
		/// <param name="handled">A value indicating whether the message was handled.</param>
		public override IntPtr WndProcMouse3D( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled )
		{
			// Always returns zero and never sets handled, so the message continues through normal
			// processing after the service sees it.
			if ( mouse3DServiceChecker != null )
				mouse3DServiceChecker.OnWndProc( msg, lParam, this );

			return IntPtr.Zero;
		}

		/// <summary>
		/// Each Raise method only invokes its event when it has subscribers; the sender passed is
		/// the device, not this control.
		/// </summary>
		internal void RaiseMouse3DMove( global::Mouse3DDevice sender, devDept.Eyeshot.Control.Mouse3D.MoveEventArgs e )
		{
			if ( Mouse3DMove != null )
				Mouse3DMove( sender, e );
		}

		internal void RaiseMouse3DButtonDown( global::Mouse3DDevice sender, devDept.Eyeshot.Control.Mouse3D.ButtonEventArgs e )
		{
			if ( Mouse3DButtonDown != null )
				Mouse3DButtonDown( sender, e );
		}

		internal void RaiseMouse3DButtonUp( global::Mouse3DDevice sender, devDept.Eyeshot.Control.Mouse3D.ButtonEventArgs e )
		{
			if ( Mouse3DButtonUp != null )
				Mouse3DButtonUp( sender, e );
		}

		/// <summary>
		/// Returns false and changes nothing when there is no checker or the service is
		/// unavailable. Otherwise it makes sure a ContextMenu exists, and the -= followed by +=
		/// keeps exactly one OnMouse3DContextMenuOpening subscription across repeated calls.
		/// </summary>
		internal bool TryEnableMouse3DContextMenu()
		{
			bool enabled = mouse3DServiceChecker != null && mouse3DServiceChecker.IsServiceAvailable();

			if ( enabled )
			{
				if ( ContextMenu == null )
					ContextMenu = new ContextMenu();

				ContextMenuOpening -= OnMouse3DContextMenuOpening;
				ContextMenuOpening += OnMouse3DContextMenuOpening;
			}

			return enabled;
		}

		#endregion
		#region Multitouch

		/// <summary>
		/// The setter makes the workspace the settings' Parent, so assigning null throws when
		/// Parent is set.
		/// </summary>
		[Category( "Workspace - Input Devices" ), Description( "Multitouch settings." )]
		public MultiTouchSettings MultiTouch { get => multitouchSettings; set { multitouchSettings = value; multitouchSettings.Parent = this; } }
		/// <summary>
		/// Compares the current settings with a freshly built default instance; ResetMultiTouch
		/// replaces them with one.
		/// </summary>
		bool HasDefaultMultiTouch() { return MultiTouch.ShouldSerialize( CreateDefaultMultiTouch() ); }
		void ResetMultiTouch() { MultiTouch = CreateDefaultMultiTouch(); }
		static MultiTouchSettings CreateDefaultMultiTouch() { return new MultiTouchSettings( true ); }

		/// <summary>
		/// Windows messages are used for touch when the 2022-or-better check fails or when the
		/// settings ask for them.
		/// </summary>
		internal bool UsesWindowsMessagesForTouch() { return !Is2022OrBetter() || MultiTouch.UseWindowsMessages; }

		/// <summary>
		/// Makes this control the manipulation container, so manipulation deltas are reported
		/// relative to the workspace.
		/// </summary>
		protected override void OnManipulationStarting( ManipulationStartingEventArgs e )
		{
			e.ManipulationContainer = this;
			e.Handled = true;
		}

		/// <summary>
		/// Touch is ignored when no multitouch handler exists. Otherwise the control takes focus
		/// and the handler sees every contact first. A single touch then becomes a left-button
		/// mouse down with click count 1 at the touch location.
		/// </summary>
		protected override void OnTouchDown( TouchEventArgs e )
		{
			base.OnTouchDown( e );

			if ( multiTouchEnabled is null )
				return;

			if ( !hasFocus )
				Focus();

			multiTouchEnabled.OnTouchDown( this, e );

			var p = multiTouchEnabled.TouchLocation( this, e );
			var eArgs = new System.Windows.Forms.MouseEventArgs( System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0 );

			if ( multiTouchEnabled.IsSingleTouch( e ) )
			{
				// Touch has no hover, so when an action mode is active or the point is over
				// viewport UI, a buttonless move is sent first to update hover state before the
				// down.
				if ( ActionMode != actionType.None || IsMouseOverUi( ActiveViewport(), eArgs ) )
					HandleMouseMove( new System.Windows.Forms.MouseEventArgs( System.Windows.Forms.MouseButtons.None, 0, p.X, p.Y, 0 ) );
				HandleMouseDown( eArgs );
			}
		}

		/// <summary>
		/// Every lifted contact, single or not, is reported as a left-button mouse up at its
		/// location.
		/// </summary>
		protected override void OnTouchUp( TouchEventArgs e )
		{
			base.OnTouchUp( e );

			if ( multiTouchEnabled is null )
				return;

			multiTouchEnabled.OnTouchUp( this, e );
			var p = multiTouchEnabled.TouchLocation( this, e );

			var eArgs = new System.Windows.Forms.MouseEventArgs( System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0 );
			HandleMouseUp( eArgs );
		}

		/// <summary>
		/// Only single-touch moves become left-button-held mouse moves; multi-finger motion reaches
		/// only the handler and the manipulation path.
		/// </summary>
		protected override void OnTouchMove( TouchEventArgs e )
		{
			base.OnTouchMove( e );

			if ( multiTouchEnabled is null )
				return;

			multiTouchEnabled.OnTouchMove( this, e );

			if ( multiTouchEnabled.IsSingleTouch( e ) )
			{
				var p = multiTouchEnabled.TouchLocation( this, e );
				HandleMouseMove( new System.Windows.Forms.MouseEventArgs( System.Windows.Forms.MouseButtons.Left, 1, p.X, p.Y, 0 ) );

			}
		}

		protected override void OnManipulationDelta( ManipulationDeltaEventArgs e )
		{
			base.OnManipulationDelta( e );
			multiTouchEnabled?.OnManipulationDelta( e );
		}

		protected override void OnStylusSystemGesture( StylusSystemGestureEventArgs e )
		{
			base.OnStylusSystemGesture( e );

			// A tap that qualifies as a double tap sends a left double-click at (0,0), which zooms
			// to fit, and then raises TouchDoubleClick.
			if ( e.SystemGesture == System.Windows.Input.SystemGesture.Tap && devDept.Eyeshot.Control.MultiTouch.StylusSystemGestureExt.IsDoubleTap( e, this ) )
			{
				HandleMultiTouchDoubleClick( this, new System.Windows.Forms.MouseEventArgs( System.Windows.Forms.MouseButtons.Left, 2, 0, 0, 0 ) );	// dblclick for zoom fit
				RaiseTouchDoubleClick( e );
			}
		}

		/// <summary>
		/// TouchDoubleClick and TouchClick fire only in retained mode with WPF touch. The
		/// MultiTouch click events below use the opposite condition, so for a given configuration
		/// only one event of each pair fires.
		/// </summary>
		internal void RaiseTouchDoubleClick( StylusSystemGestureEventArgs e )
		{
			if ( !IsImmediateMode && !multitouchSettings.UseWindowsMessages )
				TouchDoubleClick?.Invoke( this, e );
		}

		/// <summary>
		/// Occurs when the touch surface is double-clicked.
		/// </summary>
		[Category( "Workspace" )]
		[Description( "Occurs when the touch surface is double-clicked." )]
		public event EventHandler<StylusSystemGestureEventArgs> TouchDoubleClick = null;

		internal void RaiseTouchClick( System.Windows.Input.MouseButtonEventArgs e )
		{
			if ( !IsImmediateMode && !multitouchSettings.UseWindowsMessages )
				TouchClick?.Invoke( this, e );
		}

		/// <summary>
		/// Occurs when a finger touches and holds a the touch surface.
		/// </summary>
		[Category( "Workspace" )]
		[Description( "Occurs when a finger touches and holds a the touch surface." )]
		public event EventHandler<System.Windows.Input.MouseButtonEventArgs> TouchClick = null;

		internal void RaiseMultiTouchDown( devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e )
		{
			if ( MultiTouchDown != null )
				MultiTouchDown( this, e );
		}

		internal void RaiseMultiTouchUp( devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e )
		{
			if ( MultiTouchUp != null )
				MultiTouchUp( this, e );
		}

		internal void RaiseMultiTouchMove( devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e )
		{
			if ( MultiTouchMove != null )
				MultiTouchMove( this, e );
		}

		internal void RaiseMultiTouchDoubleClick( System.Windows.Forms.MouseEventArgs e )
		{
			if ( IsImmediateMode || multitouchSettings.UseWindowsMessages )
				MultiTouchDoubleClick?.Invoke( this, e );
		}

		internal void RaiseMultiTouchClick( System.Windows.Forms.MouseEventArgs e )
		{
			if ( IsImmediateMode || multitouchSettings.UseWindowsMessages )
				MultiTouchClick?.Invoke( this, e );
		}

		/// <summary>
		/// Occurs when a multitouch surface is pressed.
		/// </summary>
		[Category( "Workspace" )]
		[Description( "Occurs when a multitouch surface is pressed." )]
		public event devDept.Eyeshot.Control.MultiTouch.MultiTouchEventHandler MultiTouchDown = null;

		/// <summary>
		/// Occurs when a multitouch surface is released.
		/// </summary>
		[Category( "Workspace" )]
		[Description( "Occurs when a multitouch surface is released." )]
		public event devDept.Eyeshot.Control.MultiTouch.MultiTouchEventHandler MultiTouchUp = null;

		/// <summary>
		/// Occurs when a multitouch movement is performed.
		/// </summary>
		[Category( "Workspace" )]
		[Description( "Occurs when a multitouch movement is performed." )]
		public event devDept.Eyeshot.Control.MultiTouch.MultiTouchEventHandler MultiTouchMove = null;

		/// <summary>
		/// Occurs when a multitouch surface is double-clicked.
		/// </summary>
		[Category( "Workspace" )]
		[Description( "Occurs when a multitouch surface is double-clicked." )]
		public event System.Windows.Forms.MouseEventHandler MultiTouchDoubleClick = null;

		/// <summary>
		/// Occurs when a finger touches and holds a multitouch surface.
		/// </summary>
		[Category( "Workspace" )]
		[Description( "Occurs when a finger touches and holds a multitouch surface." )]
		public event System.Windows.Forms.MouseEventHandler MultiTouchClick = null;

		/// <summary>
		/// Detaching first keeps each handler attached at most once, then the handlers are attached
		/// only when MultiTouch.Enabled is true.
		/// </summary>
		internal void SubscribeMultiTouchEvents()
		{
			UnsubscribeMultiTouchEvents();
			if ( MultiTouch.Enabled )
			{
				MultiTouchMove += OnMultiTouchMove;
				MultiTouchDown += OnMultiTouchDown;
				MultiTouchUp += OnMultiTouchUp;
				MultiTouchClick += HandleMultiTouchClick;
				MultiTouchDoubleClick += HandleMultiTouchDoubleClick;
			}
		}

		/// <summary>
		/// Detaches only while multiTouchEnabled is non-null.
		/// </summary>
		internal void UnsubscribeMultiTouchEvents()
		{
			if ( multiTouchEnabled != null )
			{
				MultiTouchMove -= OnMultiTouchMove;
				MultiTouchDown -= OnMultiTouchDown;
				MultiTouchUp -= OnMultiTouchUp;
				MultiTouchClick -= HandleMultiTouchClick;
				MultiTouchDoubleClick -= HandleMultiTouchDoubleClick;
			}
		}

		/// <summary>
		/// One argument object can fire down, move and up in that order if several of its flags are
		/// set.
		/// </summary>
		internal void RaiseMultiTouchEvents( devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e )
		{
			if ( MultiTouchDown != null && e.IsTouchDown )
				MultiTouchDown( this, e );

			if ( MultiTouchMove != null && e.IsTouchMove )
				MultiTouchMove( this, e );

			if ( MultiTouchUp != null && e.IsTouchUp )
				MultiTouchUp( this, e );
		}

		/// <summary>
		/// These handlers, along with HandleMultiTouchClick, need multiTouchEnabled to be non-null;
		/// HandleMultiTouchDoubleClick uses ?. and accepts null.
		/// </summary>
		protected internal virtual void OnMultiTouchMove( object sender, devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e )
		{
			multiTouchEnabled.OnTouchMove( sender, e );
		}

		protected internal virtual void OnMultiTouchDown( object sender, devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e )
		{
			multiTouchEnabled.OnTouchDown( sender, e );

		}

		protected internal virtual void OnMultiTouchUp( object sender, devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e )
		{
			multiTouchEnabled.OnTouchUp( sender, e );
		}

		internal void HandleMultiTouchClick( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			multiTouchEnabled.OnTouchClick( sender, e );
		}

		/// <summary>
		/// Converts the WPF button arguments to WinForms mouse arguments relative to this control,
		/// then goes through the same path as Windows-message clicks.
		/// </summary>
		protected internal virtual void OnMultiTouchClick( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			HandleMultiTouchClick( sender, WorkspaceBase.ToFormsMouseEventArgs( this, e ));
		}

		internal void HandleMultiTouchDoubleClick( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			multiTouchEnabled?.OnTouchDoubleClick( sender, e );
		}

		protected internal virtual void OnMultiTouchDoubleClick( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			HandleMultiTouchDoubleClick( sender, WorkspaceBase.ToFormsMouseEventArgs( this, e ));
		}

		#endregion
		#region Documents and serialization

		public Document Document => sceneDocument;

		/// <summary>
		/// Throws on null or on a document bound to another workspace. Every block name is checked
		/// before any state changes, so a failing check leaves the current document attached. The
		/// old document is detached before the new one is bound.
		/// </summary>
		private protected void SetDocument( Document doc )
		{
			if ( doc == null )
				throw new ArgumentNullException();

			if ( doc.workspace != null )
				throw new EyeshotException( "'doc' is already assigned to another workspace." );

			foreach ( var block in doc.Blocks )
				BlockKeyedCollection.CheckBlockName( block.Name, this );

			sceneDocument?.SetWorkspace( null );
			sceneDocument = doc;
			sceneDocument.SetWorkspace( this );
		}

		#endregion
		#region Regen

		internal bool IsOpenGLRenderer() => Renderer == rendererType.OpenGL;

		/// <summary>
		/// Reports an error when the last paint failed or autoRegenResetTemp is set.
		/// </summary>
		private protected override bool GetErrorInPD()
		{
			return rendering.errorInPaint || autoRegenResetTemp;
		}

		#endregion

		#region Handle, rendering

		/// <summary>
		/// The new handle is kept in the rendering state that ControlHandle reads, and it is logged
		/// under this instance's id.
		/// </summary>
		internal override void OnParentHandleChanged( IntPtr h )
		{
			ControlHandle = h;
			Diagnostic.Logger.Instance.Info( InstanceId, $"handle = {h}" );
		}

		/// <summary>
		/// Gets control's handle.
		/// </summary>
		protected IntPtr GetParentHandle()
		{
			return ControlHandle;
		}

		/// <summary>
		/// Gets or sets the control's handle.
		/// </summary>
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		internal IntPtr ControlHandle
		{
			get { return rendering.controlHandle; }
			set { rendering.controlHandle = value; }
		}

		internal int GetHeight()
		{
			return Size.Height;
		}

		internal int GetWidth()
		{
			return Size.Width;
		}

		/// <summary>
		/// Pairs with SetWaitCursor: the cursor is restored only in the two regen wait modes; in
		/// any other mode it is left alone.
		/// </summary>
		protected internal void RestoreCursor( CursorContainer prev )
		{
			switch ( waitCursorMode )
			{
				case waitCursorType.RegenOnly:
				case waitCursorType.RegenAndBoundingBox:
					ApplyCursor( prev );
					break;
			}
		}

		/// <summary>
		/// Returns the cursor to pass back to RestoreCursor. In the regen wait modes that is the
		/// value returned by SetRegenCursor; otherwise it is the current cursor container,
		/// unchanged.
		/// </summary>
		protected internal CursorContainer SetWaitCursor()
		{
			var prev = GetCursorContainer();
			switch ( waitCursorMode )
			{
				case waitCursorType.RegenOnly:
				case waitCursorType.RegenAndBoundingBox:
					prev = SetRegenCursor( cursorType.Wait );
					break;
			}

			return prev;
		}

		/// <summary>
		/// Processes a window message, redirecting it to the mouse3D service.
		/// </summary>
		/// <param name="msg">The message ID.</param>
		/// <param name="lParam">The message's lParam value.</param>
		/// <returns>True if the message was handled; otherwise, false.</returns>
		internal override bool ProcessWindowMessage( int msg, IntPtr lParam )
		{
			// This one message ID refreshes the cursor and reports handled without reaching the
			// 3D-mouse service. Every other message is forwarded, when a checker exists, and
			// reported unhandled.
			if ( msg == 0x0401 )
			{
				WorkspaceBase.UpdateCursor( this );
				return true;
			}

			if ( mouse3DServiceChecker is null )
				return false;

			mouse3DServiceChecker.OnWndProc( msg, lParam, this );

			return false;
		}

		/// <summary>
		/// Needs the assembly to carry Product, Title and Company attributes, since each lookup
		/// result is cast and dereferenced. The " - Windows/Forms" suffix is removed from the
		/// title.
		/// </summary>
		public static Assembly GetAssembly( out string product, out string title, out string company, out Version version )
		{
			var assembly = Assembly.GetAssembly( typeof( Workspace ) );
			var name = assembly.GetName();
			version = name.Version;

			product = ((AssemblyProductAttribute)Attribute.GetCustomAttribute( assembly, typeof( AssemblyProductAttribute ) )).Product;
			title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute( assembly, typeof( AssemblyTitleAttribute ) )).Title;
			title = title.Replace( " - Windows/Forms", string.Empty );
			company = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute( assembly, typeof( AssemblyCompanyAttribute ) )).Company;
			return assembly;
		}

		/// <summary>
		/// Builds "title - v.version", for example "X - v.1.2.3.4", after stripping a fixed prefix
		/// from the title. The company is appended only when expired and non-empty, and the
		/// floating-license note goes on a new line.
		/// </summary>
		internal static string GetAboutText( bool expired, bool floatingLicense )
		{
			GetAssembly( out var product, out var title, out var company, out var version );
			title = title.Replace( "Eyeshot Ultimate 2023 and Eyeshot Ultimate 2022 and Eyeshot Ultimate 2021 - ", string.Empty );
			var msg = $"{title} - v.{version}";

			if ( expired && !string.IsNullOrEmpty( company ) )
				msg = $"{msg} - {company}";

			if ( floatingLicense )
				msg += "\nAll floating licenses are in use.";

			return msg;
		}

		#endregion
	}
}
