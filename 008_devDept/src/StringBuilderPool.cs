internal sealed class StringBuilderPool
{
    private readonly int maxSize;
    private readonly object sync = new object();
    private readonly System.Collections.Generic.Stack<System.Text.StringBuilder> pool = new System.Collections.Generic.Stack<System.Text.StringBuilder>();
    /// <summary>
    /// Builders are pre-filled up to capacity. The same number is the maximum the pool keeps
    /// afterwards.
    /// </summary>
    public StringBuilderPool(int capacity = 5)
    {
        maxSize = capacity;
        for (int i = 0; i < capacity; i++)
        {
            pool.Push(new System.Text.StringBuilder());
        }
    }
    /// <summary>
    /// Falls back to a new builder when the pool is empty, so Rent never blocks and never returns
    /// null.
    /// </summary>
    public System.Text.StringBuilder Rent()
    {
        lock (sync)
        {
            if (pool.Count == 0)
            {
                return new System.Text.StringBuilder();
            }
            return pool.Pop();
        }
    }
    /// <summary>
    /// The builder is cleared before it is pooled so the next renter gets an empty buffer. Once
    /// maxSize builders are held, extra returns are simply dropped for the collector. Null is
    /// ignored.
    /// </summary>
    public void Return(System.Text.StringBuilder builder)
    {
        if (builder == null)
        {
            return;
        }
        builder.Clear();
        lock (sync)
        {
            if (pool.Count < maxSize)
            {
                pool.Push(builder);
            }
        }
    }
}
