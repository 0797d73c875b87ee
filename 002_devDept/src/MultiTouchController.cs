/*
 * Turns Windows touch contacts into camera rotation, panning and zooming on an Eyeshot
 * Environment, and into a pick selection at the last primary touch. Touch down, move and up store
 * positions, converted to viewport coordinates, in a primary and a secondary TouchPair, and
 * forward the same contacts to a ManipulationProcessor. The processor's ManipulationDelta event
 * drives ApplyManipulation, which acts on the stored pairs and then shifts each current position
 * into the previous one. touchViewportIndex marks a gesture in progress and activeTouchCount
 * counts contacts that are down, so camera-move begin and end are raised around a gesture.
 */
using System;
using devDept.Eyeshot;
using devDept.Eyeshot.MultiTouch;
using Win32Helper = devDept.Eyeshot.MultiTouch.Win32Helper;
using devDept.Geometry;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Environment = devDept.Eyeshot.Environment;
using System.Windows.Forms;
using devDept.Eyeshot.MultiTouch.Manipulation;
using devDept.Eyeshot.Control.MultiTouch;

internal sealed class MultiTouchController
{
    TouchHandler touchHandler;
    private ManipulationProcessor manipulationProcessor;
    /// <summary>
    /// Point.Empty in either field means no sample; since Point.Empty is (0,0), a location exactly
    /// at the viewport origin also counts as empty.
    /// </summary>
    private struct TouchPair
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Point CurrentLocation;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Point PreviousLocation;
        public TouchPair(Point a, Point b)
        {
            CurrentLocation = a;
            PreviousLocation = b;
        }
    }
    TouchPair primaryTouch;
    TouchPair secondaryTouch;
    private Environment environment;
    private bool multiTouchReady;
    /// <summary>
    /// Raised by BeginTouch and lowered by EndTouch; the gesture ends only when the count reaches
    /// zero.
    /// </summary>
    internal int activeTouchCount;
    /// <summary>
    /// Set on the first move of a gesture so that RaiseCameraMoveBegin is raised once, and cleared
    /// when the last contact lifts.
    /// </summary>
    bool dragStarted;
    /// <summary>
    /// Viewport index captured at touch down; -1 means no gesture is in progress, and moves are
    /// ignored then.
    /// </summary>
    private Int32 touchViewportIndex = -1;
    public MultiTouchController(Environment a)
    {
        environment = a;
        var client = System.Environment.OSVersion;
        // Touch support needs Windows NT 6 or later and a multi-touch digitizer; otherwise the
        // processor and handler stay null and IsMultiTouchReady returns false.
        if (client.Platform == PlatformID.Win32NT && client.Version.Major >= 6 && Handler.DigitizerCapabilities.IsMultiTouchReady)
        {
            manipulationProcessor = new ManipulationProcessor(ProcessorManipulations.ALL);
            touchHandler = Win32Helper.Factory.CreateHandler<TouchHandler>(a.GetWindowHandle());
            touchHandler.ParentWF = a;
            a.JoinTouchHandler(touchHandler);
            a.AttachMultiTouchHandlers();
            manipulationProcessor.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(OnManipulationDelta);
            manipulationProcessor.PivotRadius = 2.0f;
            multiTouchReady = true;
        }
        primaryTouch.CurrentLocation = primaryTouch.PreviousLocation = secondaryTouch.CurrentLocation = secondaryTouch.PreviousLocation = Point.Empty;
    }
    internal bool IsMultiTouchReady()
    {
        return multiTouchReady;
    }
    internal bool IsPrimaryTouch(TouchEventArgs a)
    {
        return a.IsPrimaryContact;
    }
    public bool HasActiveTouch()
    {
        return touchViewportIndex != -1;
    }
    internal bool OnTouchDown(object a, TouchEventArgs b)
    {
        // Returns false in every case, because c is never changed.
        bool c = default(bool);
        BeginTouch(b.Id, this.IsPrimaryTouch(b), b.Location);
        return c;
    }
    internal void BeginTouch(int a, bool b, Point c)
    {
        Point d = ToScreenPoint(c);
        // The viewport under the first contact is remembered for the camera-move events.
        touchViewportIndex = environment.UpdateViewportUnderMouse(d);
        Viewport e = environment.GetActiveViewport();
        Point f = e.ScreenToViewport(d);
        // Only PreviousLocation is set here, and ApplyManipulation acts only once a move has also
        // filled CurrentLocation. The primary contact also sets the rotation center at its own
        // point.
        if (b)
        {
            primaryTouch.PreviousLocation = new Point(f.X, f.Y);
            e.SetRotationCenter(f, environment.manipulationGuard, e.Rotate.RotationMode);
        }
        else
            secondaryTouch.PreviousLocation = new Point(f.X, f.Y);
        // The processor receives the point d, while the stored pairs use the viewport coordinates
        // f.
        if (manipulationProcessor != null) manipulationProcessor.ProcessDown((uint)a, d);
        activeTouchCount += 1;
    }
    internal void OnTouchMove(object a, TouchEventArgs b)
    {
        if (!HasActiveTouch())
            return;
        int c = b.Id;
        Point d = b.Location;
        this.MoveTouch(c, this.IsPrimaryTouch(b), d);
    }
    private void MoveTouch(int a, bool b, Point c)
    {
        Point d = ToScreenPoint(c);
        environment.UpdateViewportUnderMouse(d);
        Viewport e = environment.GetActiveViewport();
        Point f = e.ScreenToViewport(d);
        if (b)
            primaryTouch.CurrentLocation = new Point(f.X, f.Y);
        else
            secondaryTouch.CurrentLocation = new Point(f.X, f.Y);
        if (manipulationProcessor != null) manipulationProcessor.ProcessMove((uint)a, d);
        if (!dragStarted)
        {
            environment.RaiseCameraMoveBegin(touchViewportIndex);
            dragStarted = true;
        }
    }
    /// <summary>
    /// Returns its argument unchanged, so touch locations are used directly as screen points.
    /// </summary>
    internal Point ToScreenPoint(Point a)
    {
        return a;
    }
    internal void OnTouchUp(object a, TouchEventArgs b)
    {
        Point d = b.Location;
        var c = b.Id;
        EndTouch(c, d);
    }
    private void EndTouch(int a, Point b)
    {
        Point c = ToScreenPoint(b);
        environment.UpdateViewportUnderMouse(c);
        // Any lifted contact clears the secondary slot, whichever finger it was, while the
        // primary's PreviousLocation is kept for OnPickSelect.
        secondaryTouch = new TouchPair(Point.Empty, Point.Empty);
        if (manipulationProcessor != null) manipulationProcessor.ProcessUp((uint)a, c);
        activeTouchCount -= 1;
        // Other contacts are still down, so the gesture continues.
        if (activeTouchCount > 0)
            return;
        if (dragStarted)
        {
            if (HasActiveTouch())
                environment.RaiseCameraMoveEnd(touchViewportIndex);
            dragStarted = false;
        }
        // Resets the gesture; later moves return early until the next touch down.
        touchViewportIndex = -1;
    }
    internal void OnManipulationDelta(object a, ManipulationDeltaEventArgs b)
    {
        // The processor gives rotation in radians, and the camera calls below take degrees.
        double c = Utility.RadToDeg(b.RotationDelta);
        float d = b.TranslationDelta.Width;
        float e = b.TranslationDelta.Height;
        this.ApplyManipulation(c, d, e);
    }
    private void ApplyManipulation(double a, double b, double c)
    {
        if (environment.ActionMode != actionType.None)
            return;
        Viewport d = environment.GetActiveViewport();
        Segment2D f;
        double g;
        Segment2D h;
        rotationCenterType i;
        Vector3D l, m, n;
        Point3D o;
        // The camera's frame vectors l, m and n serve as rotation axes below.
        d.Camera.GetFrame(out o, out l, out m, out n);
        if (!primaryTouch.PreviousLocation.IsEmpty && !primaryTouch.CurrentLocation.IsEmpty)
        {
            // One contact: the secondary pair is empty, so the drag rotates the camera.
            if (secondaryTouch.PreviousLocation.IsEmpty && secondaryTouch.CurrentLocation.IsEmpty)
            {
                if (environment.MultiTouch.Rotate && d.Rotate.Enabled)
                {
                    // Turntable receives the negated motion, so a move from (100,50) to (110,45)
                    // passes -10 and 5.
                    if (d.Rotate.RotationMode == rotationType.Turntable)
                        environment.RotateCamera(-primaryTouch.CurrentLocation.X + primaryTouch.PreviousLocation.X, -primaryTouch.CurrentLocation.Y + primaryTouch.PreviousLocation.Y, false);
                    else
                    {
                        // Otherwise the Y difference rotates about l and the X difference about m,
                        // both without negation.
                        environment.RotateCamera(l, (double)(primaryTouch.CurrentLocation.Y - primaryTouch.PreviousLocation.Y), false, false);
                        environment.RotateCamera(m, (double)(primaryTouch.CurrentLocation.X - primaryTouch.PreviousLocation.X), false, false);
                    }
                }
            }
            else if (!secondaryTouch.PreviousLocation.IsEmpty && !secondaryTouch.CurrentLocation.IsEmpty)
            {
                // Two contacts need both pairs to have previous and current samples. f is the old
                // finger segment, j its midpoint and h the new segment.
                f = new Segment2D(primaryTouch.PreviousLocation.X, primaryTouch.PreviousLocation.Y, secondaryTouch.PreviousLocation.X, secondaryTouch.PreviousLocation.Y);
                var j = new Point2D((f.P0.X + f.P1.X) / 2.0, (f.P0.Y + f.P1.Y) / 2.0);
                h = new Segment2D(primaryTouch.CurrentLocation.X, primaryTouch.CurrentLocation.Y, secondaryTouch.CurrentLocation.X, secondaryTouch.CurrentLocation.Y);
                // A twist rotates about n around the viewport center, and the previous rotation
                // center type is restored afterwards.
                if (environment.MultiTouch.Rotate && d.Rotate.Enabled && d.Rotate.RotationMode != rotationType.Turntable)
                {
                    i = d.Rotate.RotationCenter;
                    d.Rotate.RotationCenter = rotationCenterType.ViewportCenter;
                    environment.RotateCamera(n, -a, false, false);
                    d.Rotate.RotationCenter = i;
                }
                // Pans from the old midpoint by the processor's translation delta.
                if (environment.MultiTouch.Pan && d.Pan.Enabled)
                    environment.PanCamera(new Point((int)j.X, (int)j.Y), new Point((int)(j.X + b), (int)(j.Y + c)), false);
                if (environment.MultiTouch.Zoom && d.Zoom.Enabled)
                {
                    g = h.Length - f.Length;
                    // Zooms by the change in finger distance only when it exceeds 2. Going from
                    // 100 to 103 zooms by 3; going from 100 to 101 does nothing.
                    if (Math.Abs(g) > 2)
                        environment.ZoomCamera(new Point((int)j.X, (int)j.Y), (int)g, false);
                }
            }
        }
        environment.Invalidate();
        // Current samples become previous ones and are then cleared, so each later delta needs
        // fresh moves before it acts.
        primaryTouch.PreviousLocation = primaryTouch.CurrentLocation;
        secondaryTouch.PreviousLocation = secondaryTouch.CurrentLocation;
        primaryTouch.CurrentLocation = Point.Empty;
        secondaryTouch.CurrentLocation = Point.Empty;
    }
    public void OnPickSelect(object a, MouseEventArgs b)
    {
        environment.IsMultiSelectActive();
        if (!primaryTouch.PreviousLocation.IsEmpty)
        {
            // Selects within a 30 by 30 square centered on the last primary touch, converted back
            // to screen coordinates.
            Point tmpPointCopy = environment.GetActiveViewport().ViewportToScreen(primaryTouch.PreviousLocation);
            actionType act = environment.ActionMode;
            // ActionMode and isProcessingAction are switched only for this pick and then restored.
            environment.isProcessingAction = true;
            environment.ActionMode = actionType.SelectVisibleByPick;
            environment.ProcessPickSelection(MouseButtons.Left, new Rectangle(tmpPointCopy.X - 15, tmpPointCopy.Y - 15, 30, 30));
            environment.ActionMode = act;
            environment.isProcessingAction = false;
        }
    }
    public void OnMouseIdle(object a, MouseEventArgs b)
    {
        return;
    }
    internal void ReleaseResources()
    {
        environment.DetachMultiTouchHandlers();
        // Nulling the processor makes the touch handlers skip their processor calls afterwards.
        if (manipulationProcessor != null)
        {
            manipulationProcessor.Dispose();
            manipulationProcessor = null;
        }
        if (touchHandler != null)
            Handler.Destroy(touchHandler);
    }
}
