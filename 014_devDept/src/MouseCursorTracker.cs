/*
 * Turns a cursor position into an offset from the control's center, with Y growing upward, and can
 * smooth it with an exponentially weighted average of the last ten offsets. UpdatePosition
 * recomputes the center on each call and feeds RecordArray, whose result replaces cursorOffset.
 * CenterCursor moves the system cursor to that center, or sets a flag so the next UpdatePosition
 * recenters first when the center is still zero. A separate two-row table keeps the current and
 * previous down state of the left, right and middle buttons.
 */
using System;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;

using devDept.Geometry;
using devDept.Serialization;
using devDept.Eyeshot.Translators;
using Environment = devDept.Eyeshot.Environment;

/// <summary>
/// Tracks the cursor relative to the control center and weights its movement over time
/// </summary>
sealed class MouseCursorTracker
{
    /// <summary>
    /// Value read by callers: the offset in pixels, X right and Y up, replaced by the smoothed
    /// value when smoothing is on.
    /// </summary>
    public Point2D cursorOffset = new Point2D();
    /// <summary>
    /// Ratio between the weights of successive history entries. With 0.2 the weights are 1, 0.2,
    /// 0.04 and so on, so the newest sample dominates; 0 uses only the newest sample.
    /// </summary>
    public double smoothingFactor;
    private Boolean _SmoothenZoom;
    /// <summary>
    /// Set by CenterCursor when the center was still zero; UpdatePosition clears it and recenters
    /// once the control size is known.
    /// </summary>
    private Boolean _strangeMouseMove = false;
    private Point _middlePoint;

    private Point _previousCursorPos = new Point();

    /// <summary>
    /// Each entry takes two slots in _SmoothPointSet, so this must stay at most 10 for the 20-slot
    /// array.
    /// </summary>
    private int _SmoothPoints;
    private double[] _mousepos = new double[2];
    /// <summary>
    /// Offsets stored as interleaved X, Y pairs, with the newest pair at indices 0 and 1.
    /// </summary>
    private double[] _SmoothPointSet = new double[20];

    public MouseCursorTracker()
    {
        _SmoothenZoom = true;
        _strangeMouseMove = false;

        cursorOffset = Point2D.Origin;
        smoothingFactor = .2;
        _SmoothPoints = 10;

        _middlePoint.X = _middlePoint.Y = 0;

        _previousCursorPos.X = _previousCursorPos.Y = 0;
    }

    public bool IsSmoothingEnabled()
    {
        return _SmoothenZoom;
    }
    public void SetSmoothingEnabled(bool smooth)
    {
        _SmoothenZoom = smooth;
    }

    /// <summary>
    /// Drops the oldest pair, stores the new offset at the front, then divides the weighted sum by
    /// the sum of weights. Zero entries left from construction or ClearPositionHistory count as
    /// samples. For example, with factor 0.2, a newest X of 10 and all older entries 0, the weights
    /// sum to about 1.25 and the result is 8.
    /// </summary>
    private void RecordArray(Point2D mousePos)
    {
        int i;

        // Runs from the end so that each pair is copied before it is overwritten.
        for (i = _SmoothPoints - 1; i > 0; i--)
        {
            _SmoothPointSet[i * 2] = _SmoothPointSet[(i - 1) * 2];
            _SmoothPointSet[i * 2 + 1] = _SmoothPointSet[(i - 1) * 2 + 1];
        }

        _SmoothPointSet[0] = mousePos.X;
        _SmoothPointSet[1] = mousePos.Y;

        double weightsumX;
        double weightsumY;
        double weights;

        weightsumX = 0;
        weightsumY = 0;
        weights = 0;

        double currentWeight;
        currentWeight = 1;

        for (i = 0; i < _SmoothPoints; i++)
        {
            weightsumX = weightsumX + _SmoothPointSet[i * 2] * currentWeight;
            weightsumY = weightsumY + _SmoothPointSet[i * 2 + 1] * currentWeight;
            weights = weights + currentWeight;
            currentWeight *= smoothingFactor;
        }

        _mousepos[0] = weightsumX / weights;
        _mousepos[1] = weightsumY / weights;
    }

    #region Virtual X Y Coordinates
    public void UpdatePosition(Environment el, Point physical)
    {
        // Recomputed on every call, so a resize takes effect at once; integer division rounds odd
        // sizes down.
        _middlePoint.X = el.GetControlWidth() / 2;
        _middlePoint.Y = el.GetControlHeight() / 2;

        // A recenter deferred while the size was zero happens here, before the offset is computed;
        // if the size is still zero, CenterCursor sets the flag again.
        if (_strangeMouseMove)
        {
            _strangeMouseMove = false;
            CenterCursor(el);
        }

        // Screen Y grows downward, so Y is flipped. With a 200x100 control, a cursor at (150, 20)
        // gives (50, 30).
        cursorOffset.X = physical.X - _middlePoint.X;
        cursorOffset.Y = _middlePoint.Y - physical.Y;

        if (_SmoothenZoom)
        {
            RecordArray(cursorOffset);
            cursorOffset.X = _mousepos[0];
            cursorOffset.Y = _mousepos[1];
        }
    }

    public void CenterCursor(Environment el)
    {
        // Either coordinate being zero means UpdatePosition has not yet seen a nonzero size, so
        // the move is deferred. SelectionChanged2 is set in both cases.
        if (_middlePoint.X != 0 && _middlePoint.Y != 0)
        {
            SetMouseCursorPosition(el, _middlePoint.X, _middlePoint.Y);
        }
        else
        {
            _strangeMouseMove = true;
        }
        el.SelectionChanged2 = true;
    }

    private void SetMouseCursorPosition(Environment el, int cursorX, int cursorY)
    {
        // Converts the control-relative point to screen coordinates before moving the system
        // cursor, then records it in _previousCursorPos.
        Point physPoint = new Point(cursorX, cursorY);
        Cursor.Position = el.PointToScreenControl(physPoint);
        _previousCursorPos.X = cursorX;
        _previousCursorPos.Y = cursorY;
    }
    #endregion

    #region Mouse Button
    /// <summary>
    /// Row 0 holds the current state and row 1 the state before the last change; columns are left,
    /// right and middle as mapped by MouseButtonToIndex.
    /// </summary>
    private bool[,] _mouseButtons = new bool[2, 3]; // 2 mouse button states, 3 buttons
    /// <summary>
    /// Unmapped values such as None or XButton1 change nothing.
    /// </summary>
    internal void MarkButtonsDown(MouseButtons button)
    {
        int[] mi = MouseButtonToIndex(button);
        if (mi != null)
        {
            for (int i = 0; i < mi.Length; i++)
            {
                _mouseButtons[1, mi[i]] = _mouseButtons[0, mi[i]];
                _mouseButtons[0, mi[i]] = true;
            }
        }
    }

    /// <summary>
    /// Returns true for a mapped value only if every mapped button is down. None returns true, and
    /// other unmapped values return false.
    /// </summary>
    public bool IsButtonDown(MouseButtons button)
    {
        bool ret = true;
        int[] mi = MouseButtonToIndex(button);
        if (mi != null)
        {
            for (int i = 0; i < mi.Length; i++)
            {
                // For a combination, every mapped button must be down.
                ret = ret && _mouseButtons[0, mi[i]];
            }
            if (ret)
                return true;
        }
        if (button == MouseButtons.None)
            return true;

        return false;
    }

    /// <summary>
    /// Being a plain negation, it returns false for None and true for unmapped values such as
    /// XButton1.
    /// </summary>
    public bool IsButtonUp(MouseButtons button)
    {
        return !IsButtonDown(button);
    }

    /// <summary>
    /// Get array of mouse button indexes from provided button, used for array value lookup
    /// </summary>
    /// <returns>Returns null in case input button is None or other unknown mouse button definition </returns>
    private int[] MouseButtonToIndex(MouseButtons button)
    {
        // Only combinations of left, right and middle are mapped; any other flag, alone or
        // combined with these, leaves idx null.
        int[] idx = null;

        switch (button)
        {
            case MouseButtons.Left: idx = new int[] { 0 }; break;
            case MouseButtons.Right: idx = new int[] { 1 }; break;
            case MouseButtons.Middle: idx = new int[] { 2 }; break;
            case MouseButtons.Left | MouseButtons.Right: idx = new int[] { 0, 1 }; break;
            case MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle: idx = new int[] { 0, 1, 2 }; break;
            case MouseButtons.Left | MouseButtons.Middle: idx = new int[] { 0, 2 }; break;
            case MouseButtons.Right | MouseButtons.Middle: idx = new int[] { 1, 2 }; break;
        }
        return idx;
    }

    internal void MarkButtonsUp(MouseButtons button)
    {
        int[] mi = MouseButtonToIndex(button);
        if (mi != null)
        {
            for (int i = 0; i < mi.Length; i++)
            {
                _mouseButtons[1, mi[i]] = _mouseButtons[0, mi[i]];
                _mouseButtons[0, mi[i]] = false;
            }
        }
    }

    /// <summary>
    /// Zeroes all 20 slots regardless of _SmoothPoints; button states and cursorOffset stay as they
    /// are.
    /// </summary>
    internal void ClearPositionHistory()
    {
        for (int i = 0; i < _SmoothPointSet.Length; i++)
            _SmoothPointSet[i] = 0;
    }

    internal void ResetButtonStates()
    {
        // Sets all three buttons up and keeps their prior state in row 1, as MarkButtonsUp does.
        for (int i = 0, l = _mouseButtons.GetLength(1); i < l; i++)
        {
            _mouseButtons[1, i] = _mouseButtons[0, i];
            _mouseButtons[0, i] = false;
        }
    }
    #endregion
}
