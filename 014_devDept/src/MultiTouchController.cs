/*
 * Turns Windows touch input into camera rotate, pan and zoom, plus tap selection, for an Eyeshot
 * environment. The constructor enables manipulation only on a multi-touch-ready Windows NT 6.x
 * system with a minor version other than 0. It then creates a ManipulationProcessor and a touch
 * handler, which is shared per control handle when environment.mgs() is true and private
 * otherwise. OnTouchDown and OnTouchMove record primary and secondary positions in viewport
 * coordinates and feed the processor. The processor's ManipulationDelta event then drives the
 * camera from those positions and shifts current samples into previous ones. OnTouchUp ends the
 * gesture once no contacts remain, and Release undoes the subscriptions and the handler
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Windows.Forms;
using System.Windows;
using Environment = devDept.Eyeshot.Environment;

internal sealed class MultiTouchController
{
    private devDept.Eyeshot.MultiTouch.TouchHandler touchHandler;
    private devDept.Eyeshot.MultiTouch.Manipulation.ManipulationProcessor manipulationProcessor;
    /// <summary>
    /// Shared by all controllers and keyed by control handle. Each handler lists its parent
    /// environments in Parents, and an entry whose list becomes empty is removed here or in
    /// Release.
    /// </summary>
    internal static Dictionary<IntPtr, devDept.Eyeshot.MultiTouch.TouchHandler> TouchHandlers = new Dictionary<IntPtr, devDept.Eyeshot.MultiTouch.TouchHandler>();
    private TouchState primaryTouch;
    private TouchState secondaryTouch;
    private Environment environment;
    internal Window HostWindow;
    private bool manipulationEnabled;
    /// <summary>
    /// Incremented on every down and decremented on every up. Once it drops back to 0 or below,
    /// OnTouchUp closes the gesture.
    /// </summary>
    internal int ContactCount;
    /// <summary>
    /// Used only when environment.mgs() is true, to detect a long press that becomes a right click.
    /// </summary>
    private readonly TapTimer tapTimer = new TapTimer();
    /// <summary>
    /// Ensures lhd is called once per gesture on the first move, and lhe only for a gesture that
    /// raised lhd.
    /// </summary>
    private bool touchMoveRaised;
    /// <summary>
    /// Holds the index returned by environment.lgn on touch down, with -1 meaning no hit; touch
    /// moves are ignored until it holds a hit.
    /// </summary>
    private int touchedViewport = -1;

    public MultiTouchController(Environment environment)
    {
        this.environment = environment;
        // On this branch a host Window is required, because ToWindowPoint later transforms
        // coordinates against it; without one the constructor throws.
        if (environment.mgs())
        {
            this.HostWindow = Window.GetWindow(((DependencyObject)environment));
            if ((this.HostWindow == null))
            {
                throw new EyeshotException(StringTable.cyu(1541971526));
            }
        }
        OperatingSystem oSVersion = System.Environment.OSVersion;
        // Any other platform, major version 6 with minor version 0, or a digitizer that is not
        // multi-touch ready leaves manipulationProcessor null and manipulationEnabled false.
        if (((((oSVersion.Platform == PlatformID.Win32NT) && (oSVersion.Version.Major == 6)) && (oSVersion.Version.Minor != 0)) && devDept.Eyeshot.MultiTouch.Handler.DigitizerCapabilities.IsMultiTouchReady))
        {
            this.manipulationProcessor = new devDept.Eyeshot.MultiTouch.Manipulation.ManipulationProcessor(devDept.Eyeshot.MultiTouch.Manipulation.ProcessorManipulations.ALL);
            if (environment.mgs())
            {
                // Several environments on the same control handle reuse one handler, and this
                // environment joins its Parents.
                if (!TouchHandlers.ContainsKey(environment.GetControlHandle()))
                {
                    TouchHandlers.Add(environment.GetControlHandle(), devDept.Eyeshot.MultiTouch.Win32Helper.Factory.CreateHandler<devDept.Eyeshot.MultiTouch.TouchHandler>(environment.GetControlHandle()));
                }
                var touchHandler = TouchHandlers[environment.GetControlHandle()];
                touchHandler.Parents.Add(environment);
                touchHandler.WpfNative = true;
                // Handlers left with no parents are collected first and removed afterwards,
                // because removing entries from a Dictionary while enumerating it throws
                // InvalidOperationException.
                var v = new System.Collections.Generic.List<System.IntPtr>();
                foreach (var v2 in TouchHandlers)
                {
                    if (v2.Value.Parents.Count == 0)
                    {
                        v.Add(v2.Key);
                    }
                }
                foreach (var v3 in v)
                {
                    TouchHandlers.Remove(v3);
                }
            }
            else
            {
                this.touchHandler = devDept.Eyeshot.MultiTouch.Win32Helper.Factory.CreateHandler<devDept.Eyeshot.MultiTouch.TouchHandler>(environment.GetControlHandle());
                this.touchHandler.ParentWF = environment;
            }
            environment.SubscribeMultiTouchEvents();
            this.manipulationProcessor.ManipulationDelta += new System.EventHandler<devDept.Eyeshot.MultiTouch.Manipulation.ManipulationDeltaEventArgs>(this.OnManipulationDelta);
            this.manipulationProcessor.PivotRadius = 2f;
            this.manipulationEnabled = true;
        }
        // Point.Empty marks "no sample" throughout, and the delta handler acts only on non-empty
        // positions; note that IsEmpty is also true for a genuine (0,0).
        this.primaryTouch.PreviousPosition = (this.primaryTouch.CurrentPosition = (this.secondaryTouch.PreviousPosition = (this.secondaryTouch.CurrentPosition = System.Drawing.Point.Empty)));
    }

    internal bool IsHostVisible()
    {
        return this.environment.IsVisible;
    }

    internal bool IsManipulationEnabled()
    {
        return this.manipulationEnabled;
    }

    public bool HasHit()
    {
        return (this.touchedViewport != -1);
    }

    internal bool OnTouchDown(object sender, devDept.Eyeshot.MultiTouch.TouchEventArgs e)
    {
        bool flag = false;
        System.Drawing.Point location = this.ToWindowPoint(e.Location);
        // The hit index is taken from the converted location, while both contacts are then mapped
        // into the active viewport, whichever viewport was hit.
        this.touchedViewport = this.environment.lgn(location);
        bool isPrimaryContact = e.IsPrimaryContact;
        System.Drawing.Point point2 = this.environment.GetViewports()[this.environment.GetActiveViewportIndex()].ScreenToViewport(location);
        if (isPrimaryContact)
        {
            this.primaryTouch.PreviousPosition = new System.Drawing.Point(point2.X, point2.Y);
            this.environment.GetViewports()[this.environment.GetActiveViewportIndex()].qas(point2, this.environment.GetObjectManipulator(), this.environment.GetViewports()[this.environment.GetActiveViewportIndex()].Rotate.RotationMode);
        }
        else
        {
            this.secondaryTouch.PreviousPosition = new System.Drawing.Point(point2.X, point2.Y);
        }
        this.manipulationProcessor.ProcessDown((uint)e.Id, location);
        this.ContactCount++;
        if (this.environment.mgs())
        {
            // A primary press restarts the long-press timer and a secondary press cancels it.
            this.tapTimer.TrackPress(isPrimaryContact, e.Location);
        }
        return flag;
    }

    internal void OnTouchMove(object sender, devDept.Eyeshot.MultiTouch.TouchEventArgs e)
    {
        // A gesture that started outside every viewport produces no position updates, no processor
        // moves and no lhd call.
        if (!this.HasHit())
        {
            return;
        }
        System.Drawing.Point location = this.ToWindowPoint(e.Location);
        bool isPrimaryContact = e.IsPrimaryContact;
        this.environment.lgn(location);
        System.Drawing.Point point2 = this.environment.GetViewports()[this.environment.GetActiveViewportIndex()].ScreenToViewport(location);
        if (isPrimaryContact)
        {
            this.primaryTouch.CurrentPosition = new System.Drawing.Point(point2.X, point2.Y);
        }
        else
        {
            this.secondaryTouch.CurrentPosition = new System.Drawing.Point(point2.X, point2.Y);
        }
        this.manipulationProcessor.ProcessMove((uint)e.Id, location);
        if (this.environment.mgs())
        {
            this.tapTimer.TrackMove(this.ContactCount, e.Location);
        }
        // Only the first move of a gesture raises lhd; later moves just update positions.
        if (!this.touchMoveRaised)
        {
            this.environment.lhd(this.touchedViewport);
            this.touchMoveRaised = true;
        }
    }

    internal System.Drawing.Point ToWindowPoint(System.Drawing.Point location)
    {
        // Subtracts the environment's offset inside the host window, so a touch at (130,70) on a
        // control placed at (100,50) becomes (30,20). Outside this case the location is returned
        // unchanged.
        if ((this.environment.mgs() && this.IsHostVisible()))
        {
            System.Windows.Point point = this.environment.TransformToAncestor(this.HostWindow).Transform(new System.Windows.Point(0.0, 0.0));
            return new System.Drawing.Point(((int)(location.X - point.X)), ((int)(location.Y - point.Y)));
        }
        return location;
    }

    internal void OnTouchUp(object sender, devDept.Eyeshot.MultiTouch.TouchEventArgs e)
    {
        System.Drawing.Point location = this.ToWindowPoint(e.Location);
        this.environment.lgn(location);
        // Whichever contact lifts, only the secondary state is cleared, so the next delta falls
        // into the one-finger rotate branch if the primary still has samples.
        this.secondaryTouch = new TouchState(System.Drawing.Point.Empty, System.Drawing.Point.Empty);
        this.manipulationProcessor.ProcessUp((uint)e.Id, location);
        this.ContactCount--;
        // A primary held longer than 0.5 s without the timer being reset raises a right-button
        // click at the raw event location, before the contact count is checked.
        if ((this.environment.mgs() && this.tapTimer.IsLongPress()))
        {
            this.environment.RaiseMultiTouchClick(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 1, e.Location.X, e.Location.Y, 0));
        }
        // While other contacts remain down, the gesture, the hit viewport and the lhd/lhe pairing
        // stay open.
        if (this.ContactCount > 0)
        {
            return;
        }
        if (this.touchMoveRaised)
        {
            this.environment.lhe(this.touchedViewport);
            this.touchMoveRaised = false;
        }
        this.touchedViewport = -1;
    }

    internal void OnManipulationDelta(object sender, devDept.Eyeshot.MultiTouch.Manipulation.ManipulationDeltaEventArgs e)
    {
        // Touch navigation is suppressed while any interactive action mode is active.
        if ((this.environment.ActionMode != actionType.None))
        {
            return;
        }
        Point3D pointd;
        Line line = null;
        double num2;
        Line line2 = null;
        rotationCenterType rotationCenter;
        System.Drawing.SizeF translationDelta;
        double num = 0.0;
        Vector3D xAxis;
        Vector3D yAxis;
        Vector3D zAxis;
        Point3D origin;
        this.environment.GetActiveCamera().GetFrame(out origin, out xAxis, out yAxis, out zAxis);
        // A gesture step needs both a previous and a current primary sample; otherwise it only
        // shifts samples forward below.
        if ((!this.primaryTouch.PreviousPosition.IsEmpty && !this.primaryTouch.CurrentPosition.IsEmpty))
        {
            // With no secondary samples, a one-finger drag rotates the camera.
            if ((this.secondaryTouch.PreviousPosition.IsEmpty && this.secondaryTouch.CurrentPosition.IsEmpty))
            {
                if ((this.environment.MultiTouch.Rotate && this.environment.GetRotateSettings().Enabled))
                {
                    // For a primary move from (100,100) to (110,95), Turntable mode receives
                    // previous minus current, that is (-10, 5).
                    if ((this.environment.GetRotateSettings().RotationMode == rotationType.Turntable))
                    {
                        this.environment.__n0e4568c34234c3129ca58ac9((double)(-this.primaryTouch.CurrentPosition.X + this.primaryTouch.PreviousPosition.X), (double)(-this.primaryTouch.CurrentPosition.Y + this.primaryTouch.PreviousPosition.Y), false);
                    }
                    else
                    {
                        // Otherwise the camera turns about its own x axis by the vertical delta
                        // (-5 in that example) and about its y axis by the horizontal delta (10).
                        this.environment.__n0e4568c34234c3129ca58ac9(xAxis, ((double)(this.primaryTouch.CurrentPosition.Y - this.primaryTouch.PreviousPosition.Y)), false, false);
                        this.environment.__n0e4568c34234c3129ca58ac9(yAxis, ((double)(this.primaryTouch.CurrentPosition.X - this.primaryTouch.PreviousPosition.X)), false, false);
                    }
                }
            }
            else if ((!this.secondaryTouch.PreviousPosition.IsEmpty && !this.secondaryTouch.CurrentPosition.IsEmpty))
            {
                // line joins the two previous positions and line2 the two current ones, and pointd
                // is the midpoint between the fingers before this step.
                line = new Line(new Point3D(((double)this.primaryTouch.PreviousPosition.X), ((double)this.primaryTouch.PreviousPosition.Y), 0.0), new Point3D(((double)this.secondaryTouch.PreviousPosition.X), ((double)this.secondaryTouch.PreviousPosition.Y), 0.0));
                pointd = new Point3D(((line.StartPoint.X + line.EndPoint.X) / 2.0), ((line.StartPoint.Y + line.EndPoint.Y) / 2.0), 0.0);
                line2 = new Line(new Point3D(((double)this.primaryTouch.CurrentPosition.X), ((double)this.primaryTouch.CurrentPosition.Y), 0.0), new Point3D(((double)this.secondaryTouch.CurrentPosition.X), ((double)this.secondaryTouch.CurrentPosition.Y), 0.0));
                // A two-finger twist rotates about the camera z axis, but not in Turntable mode.
                if (((this.environment.MultiTouch.Rotate && this.environment.GetRotateSettings().Enabled) && (this.environment.GetRotateSettings().RotationMode != rotationType.Turntable)))
                {
                    rotationCenter = this.environment.GetRotateSettings().RotationCenter;
                    // The rotation centre is forced to the viewport centre only for this call and
                    // then restored, so the user's setting survives. RotationDelta is negated and
                    // converted from radians to degrees.
                    this.environment.GetRotateSettings().RotationCenter = rotationCenterType.ViewportCenter;
                    this.environment.__n0e4568c34234c3129ca58ac9(zAxis, Utility.RadToDeg(((double)-e.RotationDelta)), false, false);
                    this.environment.GetRotateSettings().RotationCenter = rotationCenter;
                }
                if ((this.environment.MultiTouch.Pan && this.environment.GetPanSettings().Enabled))
                {
                    // Pans from the finger midpoint to that midpoint shifted by the processor's
                    // translation, with both points truncated to integers.
                    translationDelta = e.TranslationDelta;
                    this.environment.PanCamera(new System.Drawing.Point(((int)(pointd.X)), ((int)(pointd.Y))), new System.Drawing.Point((int)(pointd.X + translationDelta.Width), ((int)(pointd.Y + translationDelta.Height))), false);
                }
                if ((this.environment.MultiTouch.Zoom && this.environment.GetZoomSettings().Enabled))
                {
                    // Zoom amount is the change in finger distance, so a spread from 100 to 130
                    // gives 30. Changes of 2 or less in either direction are ignored to avoid
                    // jitter, and the amount is truncated to an int.
                    num = line.Length();
                    num2 = line2.Length() - num;
                    if ((Math.Abs(num2) > 2.0))
                    {
                        this.environment.ZoomCamera(new System.Drawing.Point(((int)(pointd.X)), ((int)(pointd.Y))), ((int)num2), false);
                    }
                }
            }
        }
        // After redrawing, current samples become previous and are cleared. A contact that sent no
        // move since the last delta therefore gets an empty previous position, and the next delta
        // skips it.
        this.environment.Invalidate();
        this.primaryTouch.PreviousPosition = this.primaryTouch.CurrentPosition;
        this.secondaryTouch.PreviousPosition = this.secondaryTouch.CurrentPosition;
        this.primaryTouch.CurrentPosition = System.Drawing.Point.Empty;
        this.secondaryTouch.CurrentPosition = System.Drawing.Point.Empty;
    }

    public void OnTapSelect(object sender, MouseEventArgs e)
    {
        this.environment.IsMultiSelectKeyPressed();
        // Needs a primary position recorded by a touch, and picks there rather than at the event
        // location.
        if (!this.primaryTouch.PreviousPosition.IsEmpty)
        {
            System.Drawing.Point point;
            this.environment.GetViewports()[this.environment.GetActiveViewportIndex()].pyb(this.primaryTouch.PreviousPosition, out point);
            actionType actionMode = this.environment.ActionMode;
            this.environment.ActionInProgress = true;
            this.environment.ActionMode = actionType.SelectVisibleByPick;
            // Picks visible entities in a 30×30 rectangle centred on the converted point, with
            // ActionMode and ActionInProgress set only for this call and restored afterwards.
            this.environment.ProcessMouseSelection(MouseButtons.Left, new System.Drawing.Rectangle((point.X - 15), (point.Y - 15), 30, 30));
            this.environment.ActionMode = actionMode;
            this.environment.ActionInProgress = false;
        }
    }

    public void OnMouseNoOp(object sender, MouseEventArgs e)
    {
    }

    internal void Release()
    {
        this.environment.UnsubscribeMultiTouchEvents();
        if ((this.manipulationProcessor != null))
        {
            this.manipulationProcessor.Dispose();
            this.manipulationProcessor = null;
        }
        // Mirrors the constructor: this environment leaves the shared handler's parents, and the
        // handler entry is dropped once nothing uses it.
        if (this.environment.mgs())
        {
            IntPtr handle = this.environment.GetControlHandle();
            if (TouchHandlers.ContainsKey(handle))
            {
                var touchHandler = TouchHandlers[handle];
                touchHandler.Parents.Remove(this.environment);
                if ((touchHandler.Parents.Count == 0))
                {
                    TouchHandlers.Remove(handle);
                }
            }
        }
        // A private handler is handed to Handler.nkg; the shared handlers stay in TouchHandlers
        // while other parents remain.
        if ((this.touchHandler != null))
        {
            devDept.Eyeshot.MultiTouch.Handler.nkg(this.touchHandler);
        }
    }

    /// <summary>
    /// Decides whether a single primary contact was held longer than 0.5 s without its path growing
    /// beyond 40 units. Any reset of the stopwatch sets Elapsed to zero, which cancels the long
    /// press.
    /// </summary>
    private sealed class TapTimer
    {
        private readonly System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        private System.Drawing.Point lastLocation;
        private double travelledDistance;

        public TapTimer()
        {
        }

        public bool IsLongPress()
        {
            return (this.stopwatch.Elapsed > TimeSpan.FromSeconds(0.5));
        }

        internal void TrackPress(bool isPrimaryContact, System.Drawing.Point location)
        {
            if (isPrimaryContact)
            {
                this.stopwatch.Restart();
                System.Drawing.Point point = location;
                this.lastLocation = point;
                this.travelledDistance = 0.0;
            }
            else
            {
                // A second finger touching down cancels any long press in progress.
                this.stopwatch.Reset();
            }
        }

        internal void TrackMove(int count, System.Drawing.Point location)
        {
            // Travel counts only while exactly one contact is down and the timer runs.
            if (((count == 1) && this.stopwatch.IsRunning))
            {
                this.travelledDistance += this.Distance(this.lastLocation, location);
                this.lastLocation = location;
                // The limit applies to the accumulated path, not to the distance from the start,
                // so moving 30 right and 30 back totals 60 and cancels the press.
                if ((this.travelledDistance > 40.0))
                {
                    this.stopwatch.Reset();
                }
            }
        }

        /// <summary>
        /// Euclidean distance, so points (0,0) and (3,4) give 5.
        /// </summary>
        private float Distance(System.Drawing.Point a, System.Drawing.Point b)
        {
            float num = (a.X - b.X);
            float num2 = (a.Y - b.Y);
            return (float)Math.Sqrt(((double)((num * num) + (num2 * num2))));
        }
    }

    /// <summary>
    /// Holds two successive positions of one contact in viewport coordinates, where Point.Empty
    /// means no sample.
    /// </summary>
    private struct TouchState
    {
        public System.Drawing.Point CurrentPosition;
        public System.Drawing.Point PreviousPosition;

        public TouchState(System.Drawing.Point current, System.Drawing.Point last)
        {
            this.CurrentPosition = current;
            this.PreviousPosition = last;
        }
    }
}
