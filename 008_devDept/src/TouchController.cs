/*
 * Turns touch input on one Workspace into camera rotation, pan and zoom, plus a long-press right
 * click. Touches arrive either from the MultiTouch library handler or from WPF. Each
 * HandleTouchDown/Move/Up overload reduces its event to an id, a primary flag and a pixel point,
 * then passes them to ProcessDown2, ProcessMove or ProcessUp. These map the point into the active
 * viewport, record finger positions in firstTouch and secondTouch, and feed manipulationProcessor.
 * The manipulation delta handlers then call ApplyManipulation, which reads the recorded positions
 * to move the camera. touchCount, primaryTouchId, viewportIndex and moving carry state between
 * calls; the static touchHandlers map is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using MultiTouch = devDept.Eyeshot.Control.MultiTouch;

internal sealed class TouchController
{
	/// <summary>
	/// When workspace.apmn() is true a HostWindow is required. If aplf is set or apll is null, the
	/// error is logged with the current stack trace and an EyeshotException is thrown. Touch setup
	/// happens only on Win32NT with major version 6 or later and a multi-touch-ready digitizer.
	/// multiTouchReady becomes true there even when ShouldUseWindowsMessages is false and no
	/// processor is created.
	/// </summary>
	public TouchController(Workspace workspace)
	{
		this.workspace = workspace;

		if (workspace.apmn())
		{
			HostWindow = workspace.aplf ? null : workspace.apll;
			if (HostWindow == null)
			{
				var msg = ResourceStrings.GetString(984765573);
				var ex = new Exception(new System.Diagnostics.StackTrace().ToString());
				devDept.Diagnostic.Logger.Instance.Error(workspace.InstanceId, msg, ex);
				throw new EyeshotException(msg, ex);
			}
		}

		var osVersion = Environment.OSVersion;
		if (osVersion.Platform == PlatformID.Win32NT && osVersion.Version.Major >= 6
			&& MultiTouch.Handler.DigitizerCapabilities.IsMultiTouchReady)
		{
			if (workspace.ShouldUseWindowsMessages())
			{
				manipulationProcessor = new MultiTouch.Manipulation.ManipulationProcessor(MultiTouch.Manipulation.ProcessorManipulations.ALL);

				if (workspace.apmn())
				{
					// One handler is kept per control handle and shared by every workspace with
					// that handle; each such workspace adds itself to Parents.
					if (!touchHandlers.ContainsKey(workspace.GetControlHandle()))
					{
						touchHandlers.Add(workspace.GetControlHandle(), MultiTouch.Win32Helper.Factory.CreateHandler<MultiTouch.TouchHandler>(workspace.GetControlHandle()));
					}
					var handler = touchHandlers[workspace.GetControlHandle()];
					handler.Parents.Add(workspace);
					handler.WpfNative = true;

					// remove handlers that are not used anymore
					List<IntPtr> keysToRemove = new List<IntPtr>();
					foreach (var kvp in touchHandlers)
					{
						if (kvp.Value.Parents.Count == 0)
						{
							keysToRemove.Add(kvp.Key);
						}
					}
					foreach (IntPtr key in keysToRemove)
					{
						touchHandlers.Remove(key);
					}

				}
				else
				{
					// Without apmn, each controller owns a handler of its own instead of sharing
					// one through touchHandlers.
					touchHandler = MultiTouch.Win32Helper.Factory.CreateHandler<MultiTouch.TouchHandler>(workspace.GetControlHandle());
					touchHandler.ParentWF = workspace;
				}

				workspace.AttachMultiTouchHandlers();

				manipulationProcessor.ManipulationDelta += OnManipulationDelta;
				manipulationProcessor.PivotRadius = 2;
			}

			multiTouchReady = true;
		}
	}

	/// <summary>
	/// Static, so entries outlive any one controller; ReleaseResources removes a handle once no
	/// workspace is left in its Parents.
	/// </summary>
	internal static Dictionary<IntPtr, MultiTouch.TouchHandler> touchHandlers = new Dictionary<IntPtr, MultiTouch.TouchHandler>();
	internal bool IsWorkspaceVisible()
	{
		return workspace.IsVisible;
	}

	internal bool IsMultiTouchReady()
	{
		return multiTouchReady;
	}

	internal bool IsPrimaryContact(MultiTouch.TouchEventArgs args)
	{
		return args.IsPrimaryContact;
	}

	/// <summary>
	/// WPF gives no primary flag here, so the first finger down, stored in primaryTouchId, counts
	/// as primary.
	/// </summary>
	internal bool IsPrimaryContact(System.Windows.Input.TouchEventArgs args)
	{
		return args.TouchDevice.Id == primaryTouchId;
	}

	internal bool IsPrimaryContact(int id)
	{
		return id == primaryTouchId;
	}


	internal int touchCount;
	private bool multiTouchReady;
	internal Window HostWindow;

	/// <summary>
	/// viewportIndex is -1 between gestures: ProcessDown2 sets it and ProcessUp resets it.
	/// </summary>
	public bool HasActiveHit()
	{
		return (viewportIndex != -1);
	}
	internal bool HandleTouchDown(object sender, MultiTouch.TouchEventArgs args)
	{
		var handled = false;

		this.ProcessDown2(args.Id, this.IsPrimaryContact(args), args.Location);
		return handled;
	}

	internal void HandleTouchDown(WorkspaceBase source, System.Windows.Input.TouchEventArgs args)
	{
		// Capturing the device keeps this finger's later move and up events coming to the
		// workspace even if it leaves the workspace; HandleTouchUp releases the capture.
		args.TouchDevice.Capture(workspace);

		var id = args.TouchDevice.Id;
		// Don't know which is the first touch that contacts the screen and therefore the primary
		if (this.primaryTouchId == -1)
			this.primaryTouchId = id;

		var pt = this.GetTouchLocation(source, args); // passing "source" fixes the issue when moving over a different toplevel window

		this.ProcessDown2(id, this.IsPrimaryContact(id), pt);
	}

	/// <summary>
	/// Records where a finger lands. The point is moved to host space, the viewport under it
	/// becomes active and its index is kept. The viewport-relative position becomes Previous of
	/// firstTouch for the primary finger, or of secondTouch otherwise, giving ApplyManipulation a
	/// starting point. Only the primary finger calls viewport.anpi.
	/// </summary>
	internal void ProcessDown2(int id, bool primary, System.Drawing.Point location)
	{
		var point = this.ToHostSpace(location);

		this.viewportIndex = workspace.UpdateViewportUnderMouse(point);
		var viewport = workspace.GetActiveViewport();
		var screen = viewport.ScreenToViewport(point);

		if (primary)
		{
			this.firstTouch.Previous = new System.Drawing.Point(screen.X, screen.Y);
			viewport.anpi(screen, workspace.ActiveManipulator, viewport.Rotate.RotationMode);
		}
		else
		{
			this.secondTouch.Previous = new System.Drawing.Point(screen.X, screen.Y);
		}
		// The unchecked cast reinterprets negative ids instead of throwing, e.g. -1 becomes
		// 4294967295.
		this.manipulationProcessor?.ProcessDown(unchecked((uint)id), point);
		this.touchCount++;

		if (workspace.apmn())
		{
			if (workspace.ContextMenu != null)
				workspace.ContextMenu.IsOpen = false;

			// The primary finger starts the long-press timer; any other finger stops it.
			this.longPressDetector.SetTracking(primary, location);
		}
	}

	internal void HandleTouchMove(object sender, MultiTouch.TouchEventArgs args)
	{
		// Moves without a touch begun on a viewport are ignored on this path; the WPF overload
		// below has no such check.
		if (!this.HasActiveHit())
			return;

		var id = args.Id;
		var pt = args.Location;
		this.ProcessMove(id, this.IsPrimaryContact(args), pt);
	}

	internal void HandleTouchMove(WorkspaceBase source, System.Windows.Input.TouchEventArgs args)
	{
		var pt = this.GetTouchLocation(source, args);
		this.ProcessMove(args.TouchDevice.Id, this.IsPrimaryContact(args), pt);
	}

	/// <summary>
	/// Stores the finger's newest viewport position in Current, which ApplyManipulation consumes
	/// and clears, and feeds the processor that raises manipulation deltas.
	/// </summary>
	private void ProcessMove(int id, bool primary, System.Drawing.Point location)
	{
		var point = this.ToHostSpace(location);

		workspace.UpdateViewportUnderMouse(point);

		var viewport = workspace.GetActiveViewport();
		var screen = viewport.ScreenToViewport(point);

		if (primary)
		{
			this.firstTouch.Current = new System.Drawing.Point(screen.X, screen.Y);
		}
		else
		{
			this.secondTouch.Current = new System.Drawing.Point(screen.X, screen.Y);
		}

		this.manipulationProcessor?.ProcessMove(unchecked((uint)id), point);
		if (workspace.apmn())
			this.longPressDetector.UpdateMovement(this.touchCount, location, workspace.ActionMode);

		// This runs once per gesture, because moving stays set until ProcessUp. One finger starts
		// a camera move if Rotate is on; two or more start one if Pan or Zoom is on, e.g. two
		// fingers with Pan off and Zoom on. SetMoving is called even with false, but
		// RaiseCameraMoving only with true.
		if (!this.moving && workspace.ActionMode == actionType.None)
		{
			var flag = this.touchCount == 1 && workspace.MultiTouch.Rotate;
			flag |= this.touchCount > 1 && (workspace.MultiTouch.Pan || workspace.MultiTouch.Zoom);

			workspace.SetMoving(flag);
			if (flag)
			{
				workspace.RaiseCameraMoving(this.viewportIndex);
				this.moving = true;
			}
		}
	}

	/// <summary>
	/// The point is shifted by the workspace's offset inside HostWindow, scaled to pixels, only in
	/// apmn mode with Windows messages on a visible workspace. For example, origin (100, 50) with
	/// scale 1.5 turns (400, 300) into (250, 225). Otherwise the point is returned unchanged.
	/// </summary>
	internal System.Drawing.Point ToHostSpace(System.Drawing.Point location)
	{
		if (workspace.apmn() && workspace.ShouldUseWindowsMessages() && IsWorkspaceVisible())
		{
			var origin = workspace.TransformToAncestor(HostWindow).Transform(new System.Windows.Point(0, 0));
			var scale = workspace.GetScalingLevel();
			return new System.Drawing.Point((int)(location.X - origin.X * scale.Width), (int)(location.Y - origin.Y * scale.Height));
		}

		return location;
	}

	/// <summary>
	/// GetTouchPoint gives device-independent units relative to source; multiplying by its scaling
	/// and truncating gives pixels, e.g. 100 at 1.25 becomes 125.
	/// </summary>
	internal System.Drawing.Point GetTouchLocation(WorkspaceBase source, System.Windows.Input.TouchEventArgs args)
	{
		var touchPoint = args.GetTouchPoint(source);
		var scale = source.GetScalingLevel();
		var pt = new System.Drawing.Point((int)(touchPoint.Position.X * scale.Width), (int)(touchPoint.Position.Y * scale.Height));
		return pt;
	}

	internal void HandleTouchUp(object sender, MultiTouch.TouchEventArgs args)
	{
		var pt = args.Location;
		var id = args.Id;
		this.ProcessUp(id, pt);
	}

	internal void HandleTouchUp(WorkspaceBase source, System.Windows.Input.TouchEventArgs args)
	{
		var id = args.TouchDevice.Id;

		var pt = this.GetTouchLocation(source, args);
		this.ProcessUp(id, pt);

		if (Object.Equals(args.TouchDevice.Captured, workspace)) {
			workspace.ReleaseTouchCapture(args.TouchDevice);
		}
	}

	private void ProcessUp(int id, System.Drawing.Point location)
	{
		var point = this.ToHostSpace(location);

		workspace.UpdateViewportUnderMouse(point);

		// Any finger lifting clears both secondTouch positions, so the two-finger branch of
		// ApplyManipulation stays idle until another non-primary finger lands. firstTouch is kept.
		this.secondTouch = new TouchController.TouchPositions(System.Drawing.Point.Empty, System.Drawing.Point.Empty);
		this.manipulationProcessor?.ProcessUp(unchecked((uint)id), point);
		this.touchCount--;

		if (workspace.apmn())
		{
			if (this.touchCount == 0)
			{
				this.primaryTouchId = -1; // Makes sure to be ready for a new touch capture
			}

			// True when more than 0.75 s have passed since the primary finger's down, or since a
			// restart in UpdateMovement, with no reset in between. The context menu then opens,
			// and a synthetic right click at the raw, unconverted location is reported through
			// three calls.
			if (this.longPressDetector.IsLongPress())
			{
				if (workspace.ContextMenu != null)
					workspace.ContextMenu.IsOpen = true;

				System.Windows.Forms.MouseEventArgs mouseArgs = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 1, location.X, location.Y, 0);

				this.workspace.ForwardMultiTouchClick(this, mouseArgs);
				this.workspace.RaiseMultiTouchClick(mouseArgs);
				this.workspace.RaiseTouchClick(new System.Windows.Input.MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Right));
			}
		}

		// Ends a camera move begun in ProcessMove. The workspace is told only while a viewport is
		// recorded, but moving is cleared either way.
		if (this.moving)
		{
			if (HasActiveHit())
			{
				workspace.SetMoving(false);
				workspace.CompleteCameraMove(this.viewportIndex);
			}

			this.moving = false;
		}
		this.viewportIndex = -1;
	}

	internal void OnManipulationDelta(object sender, MultiTouch.Manipulation.ManipulationDeltaEventArgs args)
	{
		// use touch screen to simulate mouse actions
		var angle = devDept.Geometry.Utility.RadToDeg(args.RotationDelta);
		var offsetWidth = args.TranslationDelta.Width;
		var offsetHeight = args.TranslationDelta.Height;

		this.ApplyManipulation(angle, offsetWidth, offsetHeight);
	}

	internal void OnManipulationDelta(System.Windows.Input.ManipulationDeltaEventArgs args)
	{
		// use touch screen to simulate mouse actions
		var angle = args.DeltaManipulation.Rotation;
		var offsetWidth = args.DeltaManipulation.Translation.X;
		var offsetHeight = args.DeltaManipulation.Translation.Y;

		this.ApplyManipulation(angle, offsetWidth, offsetHeight);
		// Marking the event handled stops WPF from routing it further.
		args.Handled = true;
	}

	/// <summary>
	/// Does nothing while the workspace is in any other action mode. A position counts as present
	/// only when it is not Point.Empty, so a touch at exactly viewport (0, 0) reads as absent.
	/// </summary>
	private void ApplyManipulation(double angle, double offsetX, double offsetY)
	{
		if (workspace.ActionMode != actionType.None)
		{
			return;
		}

		var viewport = workspace.GetActiveViewport();
		viewport.Camera.GetFrame(out Point3D origin, out Vector3D xAxis, out Vector3D yAxis, out Vector3D zAxis);

		var changed = false;
		if (!firstTouch.Previous.IsEmpty && !firstTouch.Current.IsEmpty)
		{
			// One finger rotates by its movement since the last step. In TwoAxes mode the deltas
			// are negated, e.g. Previous (100, 100) and Current (110, 95) pass (-10, 5). Otherwise
			// the vertical delta turns about the camera x axis and the horizontal one about its y
			// axis.
			if (secondTouch.Previous.IsEmpty && secondTouch.Current.IsEmpty)
			{
				// rotate
				if (workspace.MultiTouch.Rotate && viewport.Rotate.Enabled && firstTouch.Previous != firstTouch.Current)
				{
					if (viewport.Rotate.RotationMode == rotationType.TwoAxes)
					{
						workspace.RotateCamera2(-firstTouch.Current.X + firstTouch.Previous.X, -firstTouch.Current.Y + firstTouch.Previous.Y, false);
					}
					else
					{
						workspace.RotateCamera4(xAxis, (double)(this.firstTouch.Current.Y - firstTouch.Previous.Y), false, false);
						workspace.RotateCamera4(yAxis, (double)(this.firstTouch.Current.X - this.firstTouch.Previous.X), false, false);
					}

					changed = true;
				}
			}
			else if (!secondTouch.Previous.IsEmpty && !secondTouch.Current.IsEmpty)
			{
				if (firstTouch.Previous != firstTouch.Current || secondTouch.Previous != secondTouch.Current) // It doesn't work if the 2 fingers stop
				{
					// v1 joins the fingers' previous positions and v2 their current ones; center
					// is v1's midpoint and anchors pan and zoom.
					var v1 = new Segment2D(firstTouch.Previous.X, firstTouch.Previous.Y, secondTouch.Previous.X, secondTouch.Previous.Y);
					var center = new Point2D((v1.P0.X + v1.P1.X) / 2, (v1.P0.Y + v1.P1.Y) / 2);

					var v2 = new Segment2D(firstTouch.Current.X, firstTouch.Current.Y, secondTouch.Current.X, secondTouch.Current.Y);

					// rotate
					if (workspace.MultiTouch.Rotate && viewport.Rotate.Enabled && viewport.Rotate.RotationMode != rotationType.TwoAxes)
					{
						// The rotation centre is switched to the world origin only for this call
						// and then restored. The view turns about the camera z axis by the negated
						// gesture angle.
						var rotationCenter = viewport.Rotate.RotationCenter;
						viewport.Rotate.RotationCenter = rotationCenterType.WorldAxis_ZeroPoint;
						workspace.RotateCamera4(zAxis, -angle, false, false);
						viewport.Rotate.RotationCenter = rotationCenter;
						changed = true;
					}

					// pan
					if (workspace.MultiTouch.Pan && viewport.Pan.Enabled)
					{
						// Pans from center by the processor's translation delta, not by the
						// recorded finger positions.
						workspace.PanCamera(new System.Drawing.Point((int)center.X, (int)center.Y), new System.Drawing.Point((int)(center.X + offsetX), (int)(center.Y + offsetY)), false);
						changed = true;
					}

					// zoom
					if (workspace.MultiTouch.Zoom && viewport.Zoom.Enabled)
					{
						var diff = v2.Length - v1.Length;
						// Spread changes of 2 pixels or less are ignored. Lengths going from 100
						// to 104 zoom by 4; going from 100 to 101.5 does nothing.
						if (Math.Abs(diff) > 2)
						{
							workspace.ZoomCamera(new System.Drawing.Point((int)center.X, (int)center.Y), (int)diff, false);
							changed = true;
						}
					}
				}
			}
		}

		if (changed)
			workspace.Invalidate();

		// Current becomes Previous and is cleared, so each recorded move is applied once. A delta
		// arriving with no new move finds Current empty and changes nothing.
		firstTouch.Previous = firstTouch.Current;
		secondTouch.Previous = secondTouch.Current;

		firstTouch.Current = System.Drawing.Point.Empty;
		secondTouch.Current = System.Drawing.Point.Empty;
	}


	/// <summary>
	/// Picks within a 30 by 30 pixel square centred on the last primary position as converted by
	/// anmv; location (200, 150) gives a square from (185, 135). ActionMode and anyb are changed
	/// only for the call and then put back.
	/// </summary>
	public void SimulatePick(object sender, System.Windows.Forms.MouseEventArgs args)
	{
		workspace.IsMultipleSelectionActive();

		if (!firstTouch.Previous.IsEmpty)
		{
			workspace.GetActiveViewport().anmv(firstTouch.Previous, out System.Drawing.Point location);
			var previousAction = workspace.ActionMode;

			workspace.anyb = true;
			workspace.ActionMode = actionType.SelectVisibleByPickArea;
			workspace.ProcessPickSelection(System.Windows.Forms.MouseButtons.Left, new System.Drawing.Rectangle(location.X - 15, location.Y - 15, 30, 30));
			workspace.ActionMode = previousAction;
			workspace.anyb = false;
		}
	}

	public void HandleMouseNoOp(object sender, System.Windows.Forms.MouseEventArgs args)
	{
	}

	/// <summary>
	/// Undoes the constructor. It detaches handlers, disposes the processor, and removes this
	/// workspace from the shared handler's Parents, dropping the entry once none remain. It then
	/// passes any owned handler to MultiTouch.Handler.alnk.
	/// </summary>
	internal void ReleaseResources()
	{
		workspace.DetachMultiTouchHandlers();

		if (manipulationProcessor != null)
		{
			manipulationProcessor.Dispose();
			manipulationProcessor = null;
		}

		if (workspace.apmn())
		{
			IntPtr hwnd = workspace.GetControlHandle();
			if (touchHandlers.ContainsKey(hwnd))
			{
				var handler = touchHandlers[hwnd];
				handler.Parents.Remove(workspace);
				if (handler.Parents.Count == 0)
				{
					touchHandlers.Remove(hwnd);
				}
			}
		}

		HostWindow = null;

		if (touchHandler != null)
			MultiTouch.Handler.alnk(touchHandler);
	}

	/// <summary>
	/// Previous holds a finger's position at the last manipulation step and Current its latest
	/// move; Point.Empty in either means not recorded.
	/// </summary>
	private TouchPositions firstTouch;  // Two fingers touch: first touch
	private TouchPositions secondTouch;  // Two fingers touch: second touch

	/// <summary>
	/// -1 means no primary finger yet; it is reset when the last finger lifts in apmn mode.
	/// </summary>
	private int primaryTouchId = -1;
	private int viewportIndex = -1;

	private MultiTouch.TouchHandler touchHandler;
	private MultiTouch.Manipulation.ManipulationProcessor manipulationProcessor;

	private Workspace workspace;

	/// <summary>
	/// True from the move that starts a camera move until ProcessUp.
	/// </summary>
	private bool moving;

	private readonly LongPressDetector longPressDetector = new LongPressDetector();

	#region Nested classes

	private struct TouchPositions
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public System.Drawing.Point Current;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public System.Drawing.Point Previous;
		public TouchPositions(System.Drawing.Point current, System.Drawing.Point previous)
		{
			this.Current = current;
			this.Previous = previous;
		}
	}

	/// <summary>
	/// Times a held finger. SetTracking starts or stops the stopwatch, UpdateMovement cancels or
	/// restarts it once the finger has travelled far, and IsLongPress reads it when a finger lifts.
	/// </summary>
	internal sealed class LongPressDetector
	{
		private System.Drawing.Point lastLocation;
		private double distance;

		private readonly Stopwatch stopwatch = new Stopwatch();

		public LongPressDetector()
		{
	  	}

		public bool IsLongPress()
		{
			return this.stopwatch.Elapsed > TimeSpan.FromSeconds(.75);
		}
		internal void SetTracking(bool start, System.Drawing.Point location)
		{
			if (start)
			{
				this.stopwatch.Restart();
				lastLocation = new System.Drawing.Point(location.X, location.Y);
				this.distance = 0;
			}
			else
			{
				this.stopwatch.Reset();
			}
		}
		/// <summary>
		/// While one finger is down and timing runs, each step's length is added to the distance
		/// travelled. Past 40 pixels, e.g. after three moves of 15, the press is cancelled if no
		/// action mode is active. Otherwise timing restarts, and since distance is not reset, every
		/// later move restarts it again.
		/// </summary>
		internal void UpdateMovement(int touchCount, System.Drawing.Point location, actionType action)
		{
			if (touchCount == 1 && this.stopwatch.IsRunning)
			{
				this.distance += Distance(lastLocation, location);
				lastLocation = location;

				if (this.distance > 40)
				{
					if (action == actionType.None)
						this.stopwatch.Reset();
					else
						this.stopwatch.Restart();
				}
			}

		}

		private static float Distance(System.Drawing.Point a, System.Drawing.Point b)
		{
			return Distance(a.X, a.Y, b.X, b.Y);
		}

		internal static float Distance(System.Windows.Point a, System.Windows.Point b)
		{
			return Distance(a.X, a.Y, b.X, b.Y);
		}

		/// <summary>
		/// Euclidean distance, with the differences computed in float.
		/// </summary>
		private static float Distance(double x1, double y1, double x2, double y2)
		{
			var dx = (float)(x1 - x2);
			var dy = (float)(y1 - y2);
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}
	}
	#endregion
}
