internal sealed class NativeResourceTracker : CallbackBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<object> resources;
    public NativeResourceTracker()
    {
    }
    public int TrackedCount()
    {
        return resources?.Count ?? 0;
    }
    public void ReleaseAll()
    {
        if (resources == null)
        {
            return;
        }
        // Resources are released in reverse order of tracking, so later items, which may depend on
        // earlier ones, go first. Anything that is not IDisposable was admitted by Track only as
        // an IntPtr, so the unboxing cast holds.
        for (int i = resources.Count - 1; i >= 0; i--)
        {
            object resource = resources[i];
            if (resource is System.IDisposable)
            {
                ((System.IDisposable)resource).Dispose();
            }
            else
            {
                StringMarshaller.absy((System.IntPtr)resource);
            }
            resources.RemoveAt(i);
        }
        // The list is already empty after the loop; Clear only resets it.
        resources.Clear();
    }
    /// <summary>
    /// ReleaseAll runs before the list is dropped, so nothing tracked is left unreleased.
    /// Afterwards TrackedCount reports 0.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        ReleaseAll();
        resources = null;
    }
    /// <summary>
    /// Only IDisposable objects or IntPtr values are accepted. A pointer must also pass the absx
    /// check with 16 before it is tracked.
    /// </summary>
    public T Track<T>(T item)
    {
        if (!(item is System.IDisposable) && !(item is System.IntPtr))
        {
            throw new System.ArgumentException(ResourceStrings.GetString(984716503));
        }
        if (item is System.IntPtr)
        {
            System.IntPtr pointer = (System.IntPtr)(object)item;
            if (!StringMarshaller.absx(pointer, 16))
            {
                throw new System.ArgumentException(ResourceStrings.GetString(984716522));
            }
        }
        // Default values such as null or IntPtr.Zero are returned but not tracked. Duplicates are
        // tracked once. The list is created only on first use.
        if (!object.Equals(item, default(T)))
        {
            if (resources == null)
            {
                resources = new System.Collections.Generic.List<object>();
            }
            if (!resources.Contains(item))
            {
                resources.Add(item);
            }
        }
        return item;
    }
    /// <summary>
    /// Does nothing at all, not even reset the caller's variable, when nothing has ever been
    /// tracked. Otherwise a value that is not IDisposable is unboxed as IntPtr, so any other type
    /// throws InvalidCastException.
    /// </summary>
    public void Release<T>(ref T item)
    {
        if (resources != null)
        {
            this.Untrack<T>(item);
            System.IDisposable disposable = item as System.IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            else
            {
                object boxed = (object)item;
                System.IntPtr pointer = (System.IntPtr)boxed;
                StringMarshaller.absy(pointer);
            }
            item = default(T);
        }
    }
    public void Untrack<T>(T item)
    {
        if (resources != null && resources.Contains(item))
        {
            resources.Remove(item);
        }
    }
}
