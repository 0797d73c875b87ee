[System.Runtime.InteropServices.Guid("e9550983-360b-4f53-b391-afd695078691")]
internal sealed partial class NativeCollection : NativeComObject2
{
    /// <summary>
    /// Created when the first handler is added and kept afterwards, so its native handle goes
    /// through RegisterSession only once per collection.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ISession session;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.EventHandler<System.EventArgs> changed;

    public NativeCollection(System.IntPtr a) : base(a)
    {
    }

    public NativeRect2[] GetItems()
    {
        // The count is read first and the array sized to it; a count of 0 yields an empty array.
        int a = GetItemCount();
        NativeRect2[] b = new NativeRect2[a];
        CopyItems(b, a);
        return b;
    }

    // Events
    public void AddChangedHandler(System.EventHandler<System.EventArgs> a)
    {
        // Only the first subscription builds the callback session; later calls just add to the
        // delegate. Removing handlers leaves the session registered, so a later add reuses it.
        if (session == null)
        {
            session = new EventSubscription(this);
            RegisterSession(NativeServiceRegistry.CreateNativeHandle(session));
        }

        changed += a;
    }

    public void RemoveChangedHandler(System.EventHandler<System.EventArgs> a)
    {
        changed -= a;
    }

    /// <summary>
    /// Reached through EventSubscription.Close; it raises Changed with EventArgs.Empty only when a
    /// handler is attached.
    /// </summary>
    private void OnChanged()
    {
        if (changed != null)
        {
            changed(this, System.EventArgs.Empty);
        }
    }

    private sealed class EventSubscription : CallbackBase, ISession, IComCallback, System.IDisposable
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private NativeCollection owner;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.IDisposable subscription;

        public EventSubscription(NativeCollection a)
        {
            owner = a;
        }

        /// <summary>
        /// Raises the owner's change event rather than releasing anything.
        /// </summary>
        public void Close()
        {
            owner.OnChanged();
        }

        /// <summary>
        /// Managed disposal releases the subscription once, clearing it so a repeat call skips it,
        /// and then drops the owner; the finalizer path does nothing.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                if (GetSubscription() != null)
                {
                    GetSubscription().Dispose();
                    SetSubscription(null);
                }

                owner = null;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.IDisposable GetSubscription()
        {
            return subscription;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetSubscription(System.IDisposable a)
        {
            subscription = a;
        }
    }

    /// <summary>
    /// A zero pointer gives null instead of a wrapper.
    /// </summary>
    public static explicit operator NativeCollection(System.IntPtr a)
    {
        return (a != System.IntPtr.Zero) ? new NativeCollection(a) : null;
    }

    public NativeRect2 GetFirstItem()
    {
        ReadFirstItem(out NativeRect2 a);
        return a;
    }
}
