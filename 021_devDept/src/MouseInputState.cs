/*
 * Tracks a Workspace cursor as an offset from the control's centre, with y pointing up and
 * optional smoothing. It also keeps current and previous pressed states for the left, right and
 * middle buttons. UpdateCursor recomputes the centre on each call, converts the window point and,
 * when toSave is set, replaces it with a weighted average of the last ten positions. CenterCursor
 * moves the system cursor to that centre. If no centre is known yet, it sets a flag so the next
 * UpdateCursor does it. Button calls copy the current state into the previous row before changing
 * it.
 */
using System;
using devDept.Geometry;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Workspace = devDept.Eyeshot.Control.Workspace;

internal sealed class MouseInputState
{
    /// <summary>
    /// Number of (x,y) pairs that are averaged. mfSavedMousePositions holds two doubles per pair,
    /// so its length of 20 must grow if this value exceeds 10.
    /// </summary>
    private int mMaxNumberOfPreviousProjectionTransformations;
    public Point2D cursorPosition;
    public double smoothingFactor;
    /// <summary>
    /// Set when centring is asked for before the control centre is known; UpdateCursor clears it
    /// and centres the cursor.
    /// </summary>
    private bool savePreviousView;

    private bool toSave;
    private System.Drawing.Point mWinSavedMousePosition;

    private System.Drawing.Point mControlWinSavedMousePosition;
    private double[] mfMousePositionFilteredAverage=new double[2];
    private double[] mfSavedMousePositions = new double[20];
    /// <summary>
    /// Row 0 holds the current state and row 1 the previous one; columns 0, 1 and 2 are left, right
    /// and middle.
    /// </summary>
    private bool[,] mMouseButtonDown = new bool[2,3];

    public MouseInputState()
    {
        toSave = true;
        savePreviousView = false;
        cursorPosition = Point2D.Origin;
        smoothingFactor = 0.2;
        mMaxNumberOfPreviousProjectionTransformations = 10;
        mWinSavedMousePosition.X = mWinSavedMousePosition.Y = 0;
        mControlWinSavedMousePosition.X = mControlWinSavedMousePosition.Y = 0;
    }

    public bool IsSmoothingEnabled()
    {
        return toSave;
    }

    public void SetSmoothingEnabled(bool toSave)
    {
        this.toSave = toSave;
    }

    /// <summary>
    /// Filter output in order to avoid displaying random positions
    /// </summary>
    private void FilterPosition(Point2D fPosition)
    {
        int i;
        // Shifts the history one pair older, dropping the oldest, so the new position can be
        // stored at index 0.
        for (i = mMaxNumberOfPreviousProjectionTransformations - 1; i > 0; i--)
        {
            mfSavedMousePositions[i*2] = mfSavedMousePositions[(i-1)*2];
            mfSavedMousePositions[i*2+1] = mfSavedMousePositions[(i-1)*2+1];
        }
        mfSavedMousePositions[0] = fPosition.X;
        mfSavedMousePositions[1] = fPosition.Y;

        double dCoeff,dTmpX, dTmpY, dDenom;

        dTmpX = 0;
        dTmpY = 0;
        dDenom = 0;
        // Weights run 1, f, f², … from newest to oldest, with f = smoothingFactor, and the sum is
        // divided by their total, which is at least 1. With f = 0.2 and an all-zero history, a new
        // x of 10 gives about 10 / 1.25 = 8. An f of 0 returns the raw position, and an f of 1
        // gives a plain mean of ten.
        dCoeff = 1;
        for (i = 0; i < mMaxNumberOfPreviousProjectionTransformations; i++)
        {
            dTmpX += mfSavedMousePositions[i*2] * dCoeff;
            dTmpY += mfSavedMousePositions[i*2+1] * dCoeff;
            dDenom += dCoeff;
            dCoeff *= smoothingFactor;
        }

        mfMousePositionFilteredAverage[0] = dTmpX / dDenom;
        mfMousePositionFilteredAverage[1] = dTmpY / dDenom;
    }

    public void UpdateCursor(Workspace environment, System.Drawing.Point point)
    {
        // The centre is taken from the current size on every call. Integer halving means a width
        // or height of 1 gives 0, which CenterCursor treats as unknown.
        mControlWinSavedMousePosition.X = environment.Width / 2;
        mControlWinSavedMousePosition.Y = environment.Height / 2;

        if (savePreviousView)
        {
            savePreviousView = false;
            CenterCursor(environment);
        }

        // Window y grows downward, so it is subtracted from the centre: in an 800×600 control the
        // point (500, 200) becomes (100, 100).
        cursorPosition.X = point.X - mControlWinSavedMousePosition.X;
        cursorPosition.Y = mControlWinSavedMousePosition.Y - point.Y;

        if (toSave)
        {
            FilterPosition(cursorPosition);
            cursorPosition.X = mfMousePositionFilteredAverage[0];
            cursorPosition.Y = mfMousePositionFilteredAverage[1];
        }
    }

    public void CenterCursor(Workspace environment)
    {
        // A centre coordinate of 0 counts as not yet known, so the move is deferred to the next
        // UpdateCursor.
        if (mControlWinSavedMousePosition.X != 0 && mControlWinSavedMousePosition.Y != 0)
            MoveCursorTo(environment, mControlWinSavedMousePosition.X, mControlWinSavedMousePosition.Y);
        else
            savePreviousView = true;

        environment.IsSelectionChanged = true;
    }

    private void MoveCursorTo(Workspace environment, int x, int y)
    {
        System.Drawing.Point winCoords = new System.Drawing.Point(x, y);
        // The control-relative point is converted to screen coordinates because Cursor.Position
        // works in screen space.
        System.Windows.Forms.Cursor.Position = environment.PointToScreen(winCoords);
        mWinSavedMousePosition.X = x;
        mWinSavedMousePosition.Y = y;
    }

    internal void SetButtonsDown(MouseButtons mouseButtons)
    {
        int[] index = getIndexForButton(mouseButtons);
        if (index != null)
        {
            foreach (int ButtonIndex in index)
            {
                mMouseButtonDown[1, ButtonIndex] = mMouseButtonDown[0, ButtonIndex];
                mMouseButtonDown[0,ButtonIndex] = true;
            }
        }
    }

    /// <summary>
    /// True only if every button in the mask is currently down; for Left|Right with only Left down,
    /// the result is false. None counts as down, and masks with no mapping, such as the extra
    /// buttons, give false.
    /// </summary>
    public bool AreButtonsDown(MouseButtons buttons)
    {
        int[] index = getIndexForButton(buttons);

        if (index != null)
        {
            bool AllButtonDown = true;

            foreach (int ButtonIndex in index)
            {
                AllButtonDown &= mMouseButtonDown[0, ButtonIndex];
            }

            if (AllButtonDown)
                return true;
        }
        else
        {
            if (buttons == MouseButtons.None)
                return true;
        }

        return false;
    }
    
    /// <summary>
    /// Plain negation, so Left|Right counts as released once either button is up, and None is never
    /// released.
    /// </summary>
    public bool AreButtonsReleased(MouseButtons mouseButtons)
    {
        return !AreButtonsDown(mouseButtons);
    }

    /// <summary>
    /// Any mask outside these seven cases, None included, gives null.
    /// </summary>
    private int[] getIndexForButton(MouseButtons mouseButtons)
    {
        int[] index =null;
        switch (mouseButtons)
        {
            case MouseButtons.Left:
                index = new int[] { 0 };
                break;
            case MouseButtons.Right:
                index = new int[] { 1 };
                break;
            case MouseButtons.Middle:
                index = new int[] { 2 };
                break;
            case MouseButtons.Left | MouseButtons.Right:
                index = new int[] { 0, 1 };
                break;
            case MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle:
                index = new int[] { 0, 1, 2 };
                break;
            case MouseButtons.Left | MouseButtons.Middle:
                index = new int[] { 0, 2 };
                break;
            case MouseButtons.Right | MouseButtons.Middle:
                index = new int[] { 1, 2 };
                break;
        }
        return index;
    }

    internal void SetButtonsUp(MouseButtons mouseButtons)
    {
        int[] index = getIndexForButton(mouseButtons);
        if (index != null)
        {
            foreach (int ButtonIndex in index)
            {
                mMouseButtonDown[1, ButtonIndex] = mMouseButtonDown[0, ButtonIndex];
                mMouseButtonDown[0, ButtonIndex] = false;
            }
        }
    }

    /// <summary>
    /// Zeroes the smoothing history, so the next filtered positions are pulled toward the origin
    /// until new samples replace the zeros.
    /// </summary>
    internal void ClearHistory()
    {
        for (int i = 0; i < mfSavedMousePositions.Length; i++)
            mfSavedMousePositions[i] = 0;
    }

    /// <summary>
    /// Copies every current state into the previous row and marks all buttons up.
    /// </summary>
    internal void ShiftButtonStates()
    {
        int numButton = mMouseButtonDown.GetLength(1);
        for (int i = 0; i < numButton; i++)
        {
            mMouseButtonDown[1, i] = mMouseButtonDown[0, i];
            mMouseButtonDown[0, i] = false;
        }
    }
}
