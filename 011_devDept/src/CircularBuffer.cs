using System;

/// <summary>
/// Fixed-size ring with one cursor; Write overwrites the oldest slot once the ring is full. Capacity
/// must be above zero, or the modulo divides by zero.
/// </summary>
internal class CircularBuffer<T0> : IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected readonly T0[] items;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int position;

    public CircularBuffer(int capacity)
    {
        this.items = new T0[capacity];
    }

    public virtual void Write(T0 item)
    {
        this.items[this.position] = item;
        // The cursor points at the next free slot, e.g. with capacity 3, three writes bring it
        // back to 0.
        this.position = ((this.position + 1) % this.items.Length);
    }

    public virtual T0 StepBack()
    {
        this.position = this.PreviousIndex();
        return this.items[this.position];
    }

    public virtual T0 StepForward()
    {
        // StepForward moves the cursor first and reads afterward, unlike Write, which writes and
        // then moves.
        this.position = ((this.items.Length + this.position + 1) % this.items.Length);
        return this.items[this.position];
    }

    public void OverwritePrevious(T0 item)
    {
        this.items[this.PreviousIndex()] = item;
    }

    public virtual T0 ReadPrevious()
    {
        return this.items[this.PreviousIndex()];
    }

    private int PreviousIndex()
    {
        return (this.items.Length + this.position - 1) % this.items.Length;
    }

    public void Dispose()
    {
        if (this.items?.Length == 0)
        {
            return;
        }
        // Only the first item's type is checked; disposal stops at the first null slot, so items
        // after a gap are not disposed.
        if (this.items[0] is IDisposable)
        {
            foreach (T0 item in this.items)
            {
                IDisposable disposable = (IDisposable)(object)item;
                if (disposable == null)
                {
                    break;
                }
                disposable.Dispose();
            }
        }
    }
}
