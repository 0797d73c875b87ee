/// <summary>
/// Tracks a cursor and a count of stepped-back items on top of the base circular buffer, like an
/// undo history. Write moves the cursor forward, but only up to the last slot (with capacity 3 the
/// cursor goes -1, 0, 1, 2, 2). Write also clears the stepped-back count, so items stepped back
/// over can no longer be reached by stepping forward. StepBack moves the cursor down and raises the
/// count by one. StepForward does the reverse. The cursor starts at -1, so HasOffset becomes true
/// only after the second write.
/// </summary>
internal sealed class BufferedStreamPool<T> : CircularBuffer<T> {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int filled;

    public int GetFilled() {
        return filled;
    }

    private void SetFilled(int value) {
        filled = value;
    }

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int position = -1;

    public int GetPosition() {
        return position;
    }

    private void SetPosition(int value) {
        position = value;
    }

    public bool HasItems() {
        return GetFilled() > 0;
    }

    public bool HasOffset() {
        return GetPosition() > 0;
    }

    public BufferedStreamPool(int capacity) : base(capacity) {
    }

    public override void Write(T item) {
        if (GetPosition() < items.Length - 1) {
            int current = GetPosition();
            SetPosition(current + 1);
        }
        SetFilled(0);
        base.Write(item);
    }

    public override T StepBack() {
        int current = GetPosition();
        SetPosition(current - 1);
        current = GetFilled();
        SetFilled(current + 1);
        return base.StepBack();
    }

    public override T StepForward() {
        int current = GetPosition();
        SetPosition(current + 1);
        current = GetFilled();
        SetFilled(current - 1);
        return base.StepForward();
    }

    public void ResetFilled() {
        SetFilled(0);
    }
}
