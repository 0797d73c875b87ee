/*
 * Turns touch input on an Environment into camera rotation, panning and zooming, and turns a long
 * press into a right-click. Two input paths feed it: events from a Win32 touch handler and WPF
 * TouchEventArgs. Both reduce to BeginContact, TouchMove and TouchUp, which map each touch into
 * viewport coordinates, store it in the primary or secondary TouchPair and pass it to the
 * ManipulationProcessor. Manipulation delta events, from the processor or from WPF, then call
 * ProcessManipulation, which compares each cursor's previous and current points and moves the
 * camera. In native-renderer mode, one TouchHandler per window handle is shared through the static
 * HandlersByHandle map and counted by its Parents list; Release undoes this.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot;
using Environment = devDept.Eyeshot.Environment;
using devDept.Eyeshot.MultiTouch;
using devDept.Eyeshot.MultiTouch.Manipulation;
using Win32Helper = devDept.Eyeshot.MultiTouch.Win32Helper;

internal sealed class TouchManipulator
{
    /// <summary>
    /// Handler owned by this instance in the non-native path. In the native path the handler lives
    /// only in HandlersByHandle, and this field stays null.
    /// </summary>
    TouchHandler mtHandler;

    ManipulationProcessor mp;

    /// <summary>
    /// Shared across all instances and keyed by control handle, so several environments in one
    /// window reuse one TouchHandler.
    /// </summary>
    internal static Dictionary<IntPtr, TouchHandler> HandlersByHandle = new Dictionary<IntPtr, TouchHandler>();

    TouchPair primaryCursor;
    TouchPair secondaryCursor;

    readonly Environment parent;
    private bool initialized;
    internal int activeContactCount;
    private bool cameraMoveStarted;
    /// <summary>
    /// Id of the WPF touch device treated as primary. It is set by the first WPF touch down that
    /// happens while it is -1.
    /// </summary>
    private int primaryID = -1;
    private LongPressDetector contextMenuTimer = new LongPressDetector();
    /// <summary>
    /// Index of the viewport under the first contact of a gesture. A value of -1 means no gesture
    /// is active, and TouchUp restores -1 after the last contact lifts.
    /// </summary>
    private int mcsIndex = -1;

    internal System.Windows.Window HostWindow;

    public TouchManipulator(Environment environment)
    {
        parent = environment;

        // In native-renderer mode the environment must sit inside a WPF window, otherwise
        // construction throws. ToHostCoordinates later uses that window.
        if(environment.UsesNativeRenderer())
        {
            HostWindow = System.Windows.Window.GetWindow(environment);
            if(HostWindow==null) throw new EyeshotException(StringResolver.Lookup(965892732));
        }

#pragma warning disable CA1416
        OperatingSystem os = System.Environment.OSVersion;
        // Multi-touch is set up only on Windows NT version 6 or later with a multi-touch-ready
        // digitizer. On other systems, initialized stays false.
        if(os.Platform == PlatformID.Win32NT && os.Version.Major >= 6 && Handler.DigitizerCapabilities.IsMultiTouchReady)
#pragma warning restore CA1416
        {
            // Manipulation processor to compute translations and rotations from touches
            if(environment.ShouldHandleTouch())
            {
                mp = new ManipulationProcessor(ProcessorManipulations.ALL);

                if(environment.UsesNativeRenderer())
                {
                    // The first environment for a handle creates the handler, and later ones join
                    // its Parents list. The local mtHandler hides the field here.
                    if(!HandlersByHandle.ContainsKey(environment.GetControlHandle())) HandlersByHandle.Add(environment.GetControlHandle(), Win32Helper.Factory.CreateHandler<TouchHandler>(environment.GetControlHandle()));
                    TouchHandler mtHandler = HandlersByHandle[environment.GetControlHandle()];
                    mtHandler.Parents.Add(environment);
                    mtHandler.WpfNative = true;

                    // Clearing entries without parents
                    List<IntPtr> removeList = new List<IntPtr>();
                    foreach(KeyValuePair<IntPtr, TouchHandler> keyValue in HandlersByHandle)
                        if(keyValue.Value.Parents.Count == 0) removeList.Add(keyValue.Key);
                    foreach(IntPtr remove in removeList) HandlersByHandle.Remove(remove);
                }
                else
                {
                    mtHandler = Win32Helper.Factory.CreateHandler<TouchHandler>(environment.GetControlHandle());
                    mtHandler.ParentWF = environment;
                }

                environment.SubscribeMultiTouchEvents();
                mp.ManipulationDelta += OnManipulationDelta;

                mp.PivotRadius = 2;
            }

            // initialized becomes true on a capable system even when ShouldHandleTouch is false.
            // In that case mp stays null, and the mp?. calls below do nothing.
            initialized = true;
        }
        // TouchPair is a struct, so each field gets its own copy of the empty pair.
        primaryCursor = secondaryCursor = new TouchPair(Point.Empty, Point.Empty);
    }

    internal bool IsHostVisible() { return parent.IsVisible; }
    internal bool IsMultiTouchActive() { return initialized; }
    internal bool IsPrimaryContact(devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e) { return e.IsPrimaryContact; }
    internal bool IsPrimaryContact(System.Windows.Input.TouchEventArgs e) { return e.TouchDevice.Id == primaryID; }
    internal bool IsPrimaryContact(int id) { return id == primaryID; }

    public bool HasActiveContact() { return mcsIndex!=-1; }

    internal bool OnTouchDown(object sender, devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e)
    {
        bool returnValue = false;
        BeginContact(e.Id, IsPrimaryContact(e), e.Location);
        return returnValue;
    }

    internal void OnTouchDown(System.Windows.Input.TouchEventArgs e)
    {
        e.TouchDevice.Capture(parent);
        int id = e.TouchDevice.Id;

        if(primaryID == -1)
            primaryID = id;

        var location = GetScreenLocation(e);
        BeginContact(id, IsPrimaryContact(id), location);
    }

    internal void BeginContact(int id, bool isPrimaryContact, Point location)
    {
        var adjustedLocation = ToHostCoordinates(location);
        mcsIndex = parent.UpdateViewportUnderMouse(adjustedLocation);

        var vp = parent.GetActiveViewport();
        var mappedLocation = vp.ScreenToViewport(adjustedLocation);
        if(isPrimaryContact)
        {
            primaryCursor.Previous = new Point(mappedLocation.X, mappedLocation.Y);
            vp.DistanceToMousedownClippingPlane(mappedLocation, parent.Manipulator, vp.Rotate.RotationMode);
        }
        else secondaryCursor.Previous = new Point(mappedLocation.X, mappedLocation.Y);

        mp?.ProcessDown((uint)id,adjustedLocation);
        activeContactCount++;

        // A new touch closes any open context menu. The long-press timer starts for a primary
        // contact and is reset for any other contact, so a second finger cancels the press.
        if(parent.UsesNativeRenderer())
        {
            if(parent.ContextMenu!=null) parent.ContextMenu.IsOpen = false;
            contextMenuTimer.SetContact(isPrimaryContact, location);
        }
    }
    internal void OnTouchMove(object sender, devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e)
    {
        if(!HasActiveContact()) return;
        int id = e.Id;
        Point location = e.Location;
        TouchMove(id, IsPrimaryContact(e), location);
    }
    internal void OnTouchMove(System.Windows.Input.TouchEventArgs e)
    {
        Point location = GetScreenLocation(e);

        TouchMove(e.TouchDevice.Id, IsPrimaryContact(e), location);
    }
    private void TouchMove(int id,bool isPrimaryContact,Point location)
    {
        var adjustedLocation = ToHostCoordinates(location);
        parent.UpdateViewportUnderMouse(adjustedLocation);

        var mappedLocation = parent.GetActiveViewport().ScreenToViewport(adjustedLocation);
        if(isPrimaryContact)
            primaryCursor.Current = new Point(mappedLocation.X, mappedLocation.Y);
        else
            secondaryCursor.Current = new Point(mappedLocation.X, mappedLocation.Y);

        mp?.ProcessMove((uint)id, adjustedLocation);

        if(parent.UsesNativeRenderer())
            contextMenuTimer.Accumulate(activeContactCount, location, parent.ActionMode);

        // CameraMoveStart is raised once per gesture, on the first move. TouchUp clears the flag
        // after the last contact lifts.
        if(cameraMoveStarted == false)
        {
            parent.RaiseCameraMoveStart(mcsIndex);
            cameraMoveStarted = true;
        }
    }

    /// <summary>
    /// Returns the point unchanged unless the control is embedded in a visible WPF host. In that
    /// case the parent's origin inside HostWindow is subtracted, so with the parent at (100, 50), a
    /// point at (130, 70) becomes (30, 20).
    /// </summary>
    internal Point ToHostCoordinates(System.Drawing.Point location)
    {
        // isn't Embedded Eyeshot
        if (!parent.UsesNativeRenderer() || !parent.ShouldHandleTouch() || !IsHostVisible())
        {
            return location;
        }

        // Adjust it based on embedded Eyeshot location
        System.Windows.Point targetLocation = parent.TransformToAncestor(HostWindow).Transform(new System.Windows.Point(0,0));

        return new Point((int)(location.X - targetLocation.X), (int) (location.Y - targetLocation.Y));
    }

    /// <summary>
    /// The WPF position, relative to parent, is multiplied by the display scaling and then
    /// truncated. For example, (100, 40) at a scale of 1.5 gives (150, 60).
    /// </summary>
    internal Point GetScreenLocation(System.Windows.Input.TouchEventArgs e)
    {
        var touchPoint = e.GetTouchPoint(parent);

        System.Drawing.SizeF scalingRelatedToWindow = devDept.Geometry.Utility.GetScalingLevel();
        var screenLocation = new System.Drawing.Point(
            (int)(touchPoint.Position.X * scalingRelatedToWindow.Width),
            (int)(touchPoint.Position.Y * scalingRelatedToWindow.Height));

        return screenLocation;
    }

    internal void OnTouchUp(object sender, devDept.Eyeshot.Control.MultiTouch.TouchEventArgs e)
    {
        Point location=e.Location;
        int id = e.Id;

        TouchUp(id,location);
    }
    internal void OnTouchUp(System.Windows.Input.TouchEventArgs e)
    {
        int id = e.TouchDevice.Id;
        Point location = GetScreenLocation(e);

        TouchUp(id, location);

        if(Equals(e.TouchDevice.Captured, parent))
            parent.ReleaseTouchCapture(e.TouchDevice);
    }
    private void TouchUp(int id,Point location)
    {
        var adjustedLocation = ToHostCoordinates(location);
        parent.UpdateViewportUnderMouse(adjustedLocation);

        // Any lift clears the secondary cursor. The next manipulation is then handled as one-touch
        // if the primary cursor still has points, or skipped.
        secondaryCursor = new TouchPair(Point.Empty, Point.Empty);

        mp?.ProcessUp((uint)id, adjustedLocation);
        activeContactCount--;

        // A press counts as long when more than 0.75 s have passed since the timer last started; a
        // reset timer reads zero. A long press opens the context menu and is reported as a right
        // click through the multi-touch, mouse and WPF click events.
        if(parent.UsesNativeRenderer() && contextMenuTimer.IsLongPress())
        {
            if(parent.ContextMenu!=null) parent.ContextMenu.IsOpen=true;

            MouseEventArgs r = new MouseEventArgs(MouseButtons.Right, 1, location.X, location.Y, 0);
            parent.RaiseMultiTouchClick(this, r);
            parent.RaiseMouseEvent(r);
            parent.RaiseTouchClick(new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, System.Environment.TickCount, System.Windows.Input.MouseButton.Right));
        }

        // The camera-move end event and the gesture reset wait until no contact remains.
        if(activeContactCount > 0)
            return;

        if(cameraMoveStarted==true)
        {
            parent.RaiseCameraMoveEnd(mcsIndex);
            cameraMoveStarted=false;
        }
        mcsIndex = -1;
    }

    /// <summary>
    /// The processor reports rotation in radians, so it is converted to degrees here to match the
    /// WPF overload, which already uses degrees.
    /// </summary>
    internal void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
    {
        var rotationDelta = devDept.Geometry.Utility.RadToDeg(e.RotationDelta);
        var translationDeltaWidth = e.TranslationDelta.Width;
        var translationDeltaHeight = e.TranslationDelta.Height;

        ProcessManipulation(rotationDelta, translationDeltaWidth, translationDeltaHeight);
    }
    internal void OnManipulationDelta(System.Windows.Input.ManipulationDeltaEventArgs e)
    {
        var rotationDelta = e.DeltaManipulation.Rotation;
        var translationDeltaWidth = e.DeltaManipulation.Translation.X;
        var translationDeltaHeight = e.DeltaManipulation.Translation.Y;

        ProcessManipulation(rotationDelta, translationDeltaWidth, translationDeltaHeight);
        e.Handled = true;
    }
    void ProcessManipulation(double rotationDelta,double translationDeltaWidth,double translationDeltaHeight)
    {
        // Gestures move the camera only when no other action mode is active. Returning here also
        // leaves Previous and Current unchanged.
        if(parent.ActionMode!=actionType.None) return;

        parent.GetCamera().GetFrame(out Point3D _, out Vector3D vX, out Vector3D vY, out Vector3D vZ);
        if (!primaryCursor.Previous.IsEmpty&&!primaryCursor.Current.IsEmpty)
        {
            // For one touch, turntable mode turns by the negated screen delta, so a move from (10,
            // 20) to (14, 23) passes (-4, -3). Other modes rotate about the camera's X axis by the
            // vertical delta and about its Y axis by the horizontal delta.
            if(secondaryCursor.Previous.IsEmpty && secondaryCursor.Current.IsEmpty) // 1 touch - rotate
            {
                if(parent.MultiTouch.Rotate && parent.RotateSettingsInternal.Enabled)
                {
                    if(parent.RotateSettingsInternal.RotationMode==rotationType.Turntable)
                        parent.RotateCamera2(-primaryCursor.Current.X+primaryCursor.Previous.X, -primaryCursor.Current.Y+primaryCursor.Previous.Y, false);
                    else
                    {
                        parent.RotateCamera4(vX, (double)(primaryCursor.Current.Y-primaryCursor.Previous.Y), false, false);
                        parent.RotateCamera4(vY, (double)(primaryCursor.Current.X-primaryCursor.Previous.X), false, false);
                    }

                }
            }
            else if(!secondaryCursor.Previous.IsEmpty && !secondaryCursor.Current.IsEmpty) // 2 touches - pan + rotate + zoom
            {
                // The midpoint of the previous two-finger segment anchors pan and zoom. Fingers at
                // (10, 20) and (110, 60) give (60, 40).
                Segment2D segmentStart = new Segment2D(primaryCursor.Previous.X, primaryCursor.Previous.Y, secondaryCursor.Previous.X, secondaryCursor.Previous.Y);
                Point2D splitStart = new Point2D((segmentStart.P0.X + segmentStart.P1.X)/2, (segmentStart.P0.Y + segmentStart.P1.Y)/2);

                Segment2D segmentEnd = new Segment2D(primaryCursor.Current.X, primaryCursor.Current.Y, secondaryCursor.Current.X, secondaryCursor.Current.Y);

                // A twist rotates about the camera's vZ axis. RotationCenter is switched to
                // ViewportCenter only for this call and is then restored.
                if(parent.MultiTouch.Rotate && parent.RotateSettingsInternal.Enabled && parent.RotateSettingsInternal.RotationMode!=rotationType.Turntable)
                {
                    var temp = parent.RotateSettingsInternal.RotationCenter;
                    parent.RotateSettingsInternal.RotationCenter = rotationCenterType.ViewportCenter;
                    parent.RotateCamera4(vZ, -rotationDelta, false, false);
                    parent.RotateSettingsInternal.RotationCenter = temp;
                }

                if(parent.MultiTouch.Pan && parent.PanSettingsInternal.Enabled)
                    parent.PanCamera(new Point((int)splitStart.X, (int)splitStart.Y), new Point((int)(splitStart.X + translationDeltaWidth), (int)(splitStart.Y + translationDeltaHeight)), false);

                // The zoom amount is the change in finger distance, truncated to an int. Going
                // from 100 to 106 apart zooms by 6, a pinch gives a negative amount, and a change
                // of 2 or less is ignored.
                if(parent.MultiTouch.Zoom && parent.ZoomSettingsInternal.Enabled)
                {
                    double d0 = segmentEnd.Length;
                    double d1 = segmentStart.Length;
                    double deltaZoom = (d0 - d1);

                    if(Math.Abs(deltaZoom)>2) // use threshold to reduce zoom sensitivity
                        parent.ZoomCamera(new Point((int)splitStart.X, (int)splitStart.Y), (int)deltaZoom, false);
                }
            }
        }

        parent.Invalidate();

        // The current points become the next step's previous points, and the current slots are
        // cleared, so each delta uses only the movement since the last one.
        primaryCursor.Previous = primaryCursor.Current;
        secondaryCursor.Previous = secondaryCursor.Current;
        primaryCursor.Current = Point.Empty;
        secondaryCursor.Current = Point.Empty;
    }


    /// <summary>
    /// Selects at the primary contact's last point. The point is converted with ScreenToWorld, and
    /// then a 30 by 30 pick box centred on it is processed. ActionMode and isUndoing are changed
    /// only for this call and restored afterwards.
    /// </summary>
    public void OnPickSelect(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        parent.IsMultipleSelectionActive();

        if(!primaryCursor.Previous.IsEmpty)
        {
            parent.GetActiveViewport().ScreenToWorld(primaryCursor.Previous, out Point resPt);
            actionType tmp = parent.ActionMode;
            parent.isUndoing = true;
            parent.ActionMode = actionType.SelectVisibleByPick;
            parent.ProcessSelectionByPick(MouseButtons.Left, new System.Drawing.Rectangle(resPt.X - 15, resPt.Y - 15, 30, 30));
            parent.ActionMode = tmp;
            parent.isUndoing = false;
        }
    }
    public void OnMouseIdle(object sender, System.Windows.Forms.MouseEventArgs e)
    {
    }
    /// <summary>
    /// Undoes the constructor. The shared handler loses this environment from its Parents and is
    /// dropped from the map when no parents remain, while a handler held in the field is destroyed.
    /// </summary>
    internal void Release()
    {
        parent.UnsubscribeMultiTouchEvents();

#region Multi-Touch
        if(mp != null)
        {
            mp.Dispose();
            mp = null;
        }

        if(parent.UsesNativeRenderer())
        {
            var ptr = parent.GetControlHandle();
            if(HandlersByHandle.ContainsKey(ptr))
            {
                var mt = HandlersByHandle[ptr];
                mt.Parents.Remove(parent);
                if(mt.Parents.Count == 0) HandlersByHandle.Remove(ptr);
            }
        }

        if(mtHandler != null)
            Handler.Destroy(mtHandler);
#endregion
    }

    private struct TouchPair
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Point Current;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Point Previous;

        public TouchPair(Point current, Point previous)
        {
            Current = current;
            Previous = previous;
        }
    }

    /// <summary>
    /// Decides whether a primary contact has become a long press. SetContact starts the timer,
    /// Accumulate cancels or restarts it when the finger travels more than 40 pixels, and
    /// IsLongPress checks whether more than 0.75 s have elapsed.
    /// </summary>
    internal sealed class LongPressDetector
    {
        private Point lastLocation;
        private double travelled;
        private readonly Stopwatch stopwatch = new Stopwatch();

        public bool IsLongPress()
        {
            return stopwatch.Elapsed > TimeSpan.FromSeconds(0.75);
        }

        internal void SetContact(bool isPrimaryContact, Point location)
        {
            if(isPrimaryContact)
            {
                stopwatch.Restart();
                lastLocation = location;
                travelled = 0;
                return;
            }
            stopwatch.Reset();
        }

        /// <summary>
        /// Only single-contact moves with a running timer count. Travel adds up across steps, so
        /// moves of 30 and then 15 reach 45 and pass the 40 limit. With no action mode the timer is
        /// then reset, which cancels the press; otherwise it restarts and the travelled total is
        /// kept.
        /// </summary>
        internal void Accumulate(int contacts, Point location, actionType mode)
        {
            if(contacts == 1 && stopwatch.IsRunning)
            {
                travelled += Distance(lastLocation, location);
                lastLocation = location;
                if(travelled > 40)
                {
                    if(mode != actionType.None)
                    {
                        stopwatch.Restart();
                        return;
                    }
                    stopwatch.Reset();
                }
            }
        }

        private static float Distance(Point a, Point b)
        {
            return Distance((double)a.X, (double)a.Y, (double)b.X, (double)b.Y);
        }

        internal static float Distance(System.Windows.Point a, System.Windows.Point b)
        {
            return Distance(a.X, a.Y, b.X, b.Y);
        }

        private static float Distance(double x0, double y0, double x1, double y1)
        {
            float dx = (float)(x0 - x1);
            float dy = (float)(y0 - y1);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
