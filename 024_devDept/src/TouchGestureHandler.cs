/*
 * Turns touch input on a workspace into camera rotation, pan and zoom. Touch down, move and up
 * events record viewport positions for a primary and a secondary finger and feed screen positions
 * to a manipulation processor. Each manipulation delta then applies the recorded change in
 * position to the active viewport's camera. For each finger, Previous receives the newest move
 * position and Current the position last applied, and ApplyManipulation shifts Previous into
 * Current after each delta. Tracking lasts from a touch down to the next touch up, and camera-move
 * begin and end events are raised once per gesture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Viewport = devDept.Eyeshot.Viewport;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.MultiTouch;
using devDept.Eyeshot.MultiTouch;
using devDept.Eyeshot.MultiTouch.Manipulation;
using Win32Helper = devDept.Eyeshot.MultiTouch.Win32Helper;
using devDept.Geometry;

internal sealed class TouchGestureHandler
{
    private TouchHandler _touchHandler;
    private ManipulationProcessor _manipulationProcessor;
    private TouchPoints _primary;
    private TouchPoints _secondary;
    private Workspace _workspace;
    private bool _isSupported;
    /// <summary>
    /// Count of touches down, raised on each down and lowered on each up; one touch drives
    /// rotation, and more than one drives pan and zoom.
    /// </summary>
    internal int ActiveTouches;
    /// <summary>
    /// Set once camera movement has started, so that begin and end are raised only once per
    /// gesture.
    /// </summary>
    private bool _isMoving;
    /// <summary>
    /// Viewport index from the last touch down; -1 means no touch is being tracked.
    /// </summary>
    private int _viewportIndex = -1;

    public TouchGestureHandler(Workspace workspace)
    {
        _workspace = workspace;
        OperatingSystem os = Environment.OSVersion;
        // Multi-touch needs Windows NT 6 or later with a multi-touch digitizer. Otherwise the
        // processor and handler stay null, the null-conditional calls below skip the processor,
        // and IsSupported returns false.
        if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 6 && Handler.DigitizerCapabilities.IsMultiTouchReady)
        {
            _manipulationProcessor = new ManipulationProcessor(ProcessorManipulations.ALL);
            _touchHandler = Win32Helper.Factory.CreateHandler<TouchHandler>(workspace.GetControlHandle());
            _touchHandler.ParentWF = workspace;
            workspace.SubscribeMultiTouch();
            _manipulationProcessor.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(OnManipulationDelta);
            _manipulationProcessor.PivotRadius = 2f;
            _isSupported = true;
        }
        _primary.Previous = _primary.Current = _secondary.Previous = _secondary.Current = Point.Empty;
    }

    internal bool IsSupported()
    {
        return _isSupported;
    }

    internal bool IsPrimaryTouch(TouchEventArgs e)
    {
        return e.IsPrimaryContact;
    }

    public bool IsTracking()
    {
        return _viewportIndex != -1;
    }

    /// <summary>
    /// Always returns false, since handled is never set.
    /// </summary>
    internal bool OnTouchDown(object sender, TouchEventArgs e)
    {
        bool handled = false;
        ProcessDown2(e.Id, IsPrimaryTouch(e), e.Location);
        return handled;
    }

    internal void ProcessDown2(int id, bool isPrimary, Point location)
    {
        Point screenPoint = NormalizePoint(location);
        // The hovered viewport index starts tracking; a primary touch also sets the rotation
        // center at its viewport position.
        _viewportIndex = _workspace.UpdateViewportHover(screenPoint);
        Viewport viewport = _workspace.GetActiveViewport();
        Point viewportPoint = viewport.ScreenToViewport(screenPoint);
        if (isPrimary)
        {
            _primary.Current = viewportPoint;
            viewport.SetRotationCenter(viewportPoint, _workspace.Manipulator, viewport.Rotate.RotationMode);
        }
        else
        {
            _secondary.Current = viewportPoint;
        }
        _manipulationProcessor?.ProcessDown((uint)id, screenPoint);
        ActiveTouches++;
    }

    internal void OnTouchMove(object sender, TouchEventArgs e)
    {
        // Moves are ignored while no touch is tracked, which includes every move after any finger
        // lifts, until the next touch down.
        if (!IsTracking())
        {
            return;
        }
        ProcessMove(e.Id, IsPrimaryTouch(e), e.Location);
    }

    /// <summary>
    /// Stores the newest position in Previous so that ApplyManipulation can compare it with
    /// Current.
    /// </summary>
    private void ProcessMove(int id, bool isPrimary, Point location)
    {
        Point screenPoint = NormalizePoint(location);
        _workspace.UpdateViewportHover(screenPoint);
        Point viewportPoint = _workspace.GetActiveViewport().ScreenToViewport(screenPoint);
        if (isPrimary)
        {
            _primary.Previous = viewportPoint;
        }
        else
        {
            _secondary.Previous = viewportPoint;
        }
        _manipulationProcessor?.ProcessMove((uint)id, screenPoint);
        // Camera movement starts once per gesture and only when no action is in progress. One
        // touch needs multi-touch rotate enabled; more than one touch needs pan or zoom enabled.
        // SetMoving is called with the result on each move until movement starts.
        if (!_isMoving && _workspace.ActionMode == devDept.Eyeshot.actionType.None)
        {
            bool moving = ActiveTouches == 1 && _workspace.MultiTouch.Rotate;
            moving |= ActiveTouches > 1 && (_workspace.MultiTouch.Pan || _workspace.MultiTouch.Zoom);
            _workspace.SetMoving(moving);
            if (moving)
            {
                _workspace.RaiseCameraMoveBegin(_viewportIndex);
                _isMoving = true;
            }
        }
    }

    internal Point NormalizePoint(Point location)
    {
        return location;
    }

    internal void OnTouchUp(object sender, TouchEventArgs e)
    {
        ProcessUp(e.Id, e.Location);
    }

    private void ProcessUp(int id, Point location)
    {
        Point screenPoint = NormalizePoint(location);
        _workspace.UpdateViewportHover(screenPoint);
        // Any touch up, primary or not, clears both secondary positions, which ends two-finger
        // handling.
        _secondary = new TouchPoints(Point.Empty, Point.Empty);
        _manipulationProcessor?.ProcessUp((uint)id, screenPoint);
        ActiveTouches--;
        // End events are raised only if movement had started and a viewport is still tracked;
        // tracking then stops in either case.
        if (_isMoving)
        {
            if (IsTracking())
            {
                _workspace.SetMoving(false);
                _workspace.RaiseCameraMoveEnd(_viewportIndex);
            }
            _isMoving = false;
        }
        _viewportIndex = -1;
    }

    internal void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
    {
        // The processor reports rotation in radians, and the camera calls take degrees.
        double rotation = devDept.Geometry.Utility.RadToDeg(e.RotationDelta);
        float translationX = e.TranslationDelta.Width;
        float translationY = e.TranslationDelta.Height;
        ApplyManipulation(rotation, translationX, translationY);
    }

    private void ApplyManipulation(double rotation, double translationX, double translationY)
    {
        // While an action is in progress nothing is applied, and the stored positions are not
        // shifted either.
        if (_workspace.ActionMode != devDept.Eyeshot.actionType.None)
        {
            return;
        }

        Viewport viewport = _workspace.GetActiveViewport();
        Point3D origin;
        Vector3D xAxis, yAxis, zAxis;
        viewport.Camera.GetFrame(out origin, out xAxis, out yAxis, out zAxis);
        bool changed = false;

        // One-finger rotation needs both primary positions set, no secondary positions,
        // multi-touch and viewport rotation enabled, and actual movement. Example: Current
        // (100,100) and Previous (110,95) give RotateCamera2(-10, 5) in rotation mode 1. In any
        // other mode they give a rotation of -5 about the x axis and 10 about the y axis.
        if (!_primary.Current.IsEmpty && !_primary.Previous.IsEmpty)
        {
            if (_secondary.Current.IsEmpty && _secondary.Previous.IsEmpty)
            {
                if (_workspace.MultiTouch.Rotate && viewport.Rotate.Enabled && _primary.Current != _primary.Previous)
                {
                    if (viewport.Rotate.RotationMode == (devDept.Eyeshot.rotationType)1)
                    {
                        _workspace.RotateCamera2(-_primary.Previous.X + _primary.Current.X, -_primary.Previous.Y + _primary.Current.Y, false);
                    }
                    else
                    {
                        _workspace.RotateCamera4(xAxis, _primary.Previous.Y - _primary.Current.Y, false, false);
                        _workspace.RotateCamera4(yAxis, _primary.Previous.X - _primary.Current.X, false, false);
                    }
                    changed = true;
                }
            }
            else if (!_secondary.Current.IsEmpty && !_secondary.Previous.IsEmpty)
            {
                if (_primary.Current != _primary.Previous || _secondary.Current != _secondary.Previous)
                {
                    // The start segment joins the last applied positions and the end segment joins
                    // the newest ones; the center is the midpoint of the start segment.
                    Segment2D startSegment = new Segment2D(_primary.Current.X, _primary.Current.Y, _secondary.Current.X, _secondary.Current.Y);
                    Point2D center = new Point2D((startSegment.P0.X + startSegment.P1.X) / 2d, (startSegment.P0.Y + startSegment.P1.Y) / 2d);
                    Segment2D endSegment = new Segment2D(_primary.Previous.X, _primary.Previous.Y, _secondary.Previous.X, _secondary.Previous.Y);

                    if (_workspace.MultiTouch.Rotate && viewport.Rotate.Enabled && viewport.Rotate.RotationMode != (devDept.Eyeshot.rotationType)1)
                    {
                        // Two-finger rotation turns about the view axis by the negated delta, with
                        // the rotation center type forced to 0, and then restores the viewport's
                        // own setting.
                        devDept.Eyeshot.rotationCenterType previousCenter = viewport.Rotate.RotationCenter;
                        viewport.Rotate.RotationCenter = (devDept.Eyeshot.rotationCenterType)0;
                        _workspace.RotateCamera4(zAxis, -rotation, false, false);
                        viewport.Rotate.RotationCenter = previousCenter;
                        changed = true;
                    }

                    if (_workspace.MultiTouch.Pan && viewport.Pan.Enabled)
                    {
                        // Pans from the center by the processor's translation delta, truncated to
                        // whole pixels.
                        _workspace.PanCamera(new Point((int)center.X, (int)center.Y), new Point((int)(center.X + translationX), (int)(center.Y + translationY)), false);
                        changed = true;
                    }

                    if (_workspace.MultiTouch.Zoom && viewport.Zoom.Enabled)
                    {
                        // The zoom amount is the change in finger spacing, and changes of 2 pixels
                        // or less are ignored. Example: spacing going from 100 to 110 zooms by 10
                        // at the center, while going from 100 to 101.5 does nothing.
                        double distance = endSegment.Length - startSegment.Length;
                        if (Math.Abs(distance) > 2d)
                        {
                            _workspace.ZoomCamera(new Point((int)center.X, (int)center.Y), (int)distance, false);
                            changed = true;
                        }
                    }
                }
            }
        }

        // Redraws only when some camera call ran.
        if (changed)
        {
            _workspace.Invalidate();
        }

        // The newest positions become the applied ones, and Previous stays cleared until the next
        // move.
        _primary.Current = _primary.Previous;
        _secondary.Current = _secondary.Previous;
        _primary.Previous = Point.Empty;
        _secondary.Previous = Point.Empty;
    }

    public void OnMouseDown(object sender, MouseEventArgs e)
    {
        _workspace.IsMultiSelectModifier();
        // Runs only when a primary position is stored. The selection click uses a 30 by 30
        // rectangle centered on that position in screen coordinates; for example, (200,120) gives
        // (185,105,30,30). Action mode 9 and the pending flag are set only for the click and are
        // then restored.
        if (!_primary.Current.IsEmpty)
        {
            Point location;
            location = _workspace.GetActiveViewport().ViewportToScreen(_primary.Current);
            devDept.Eyeshot.actionType previousAction = _workspace.ActionMode;
            _workspace.IsActionPending = true;
            _workspace.ActionMode = (devDept.Eyeshot.actionType)9;
            _workspace.HandleSelectionClick(MouseButtons.Left, new Rectangle(location.X - 15, location.Y - 15, 30, 30));
            _workspace.ActionMode = previousAction;
            _workspace.IsActionPending = false;
        }
    }

    public void OnMouseUp(object sender, MouseEventArgs e)
    {
    }

    internal void Dispose()
    {
        // Unsubscribes in every case, and disposes the processor and destroys the touch handler
        // only when they were created.
        _workspace.UnsubscribeMultiTouch();
        if (_manipulationProcessor != null)
        {
            _manipulationProcessor.Dispose();
            _manipulationProcessor = null;
        }
        if (_touchHandler != null)
        {
            Handler.Destroy(_touchHandler);
        }
    }

    private struct TouchPoints
    {
        public Point Previous;
        public Point Current;

        public TouchPoints(Point previous, Point current)
        {
            Previous = previous;
            Current = current;
        }
    }
}
