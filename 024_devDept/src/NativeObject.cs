/*
 * Wraps a raw unmanaged pointer kept in Handle, plus an arbitrary tag object. Every handle change
 * goes through SetHandle, which surrounds the swap with two overridable hooks so subclasses can
 * react before it and afterwards with the old pointer. Static helpers build wrappers from
 * pointers, returning null for a zero pointer, and turn callback objects into native pointers.
 */
using System;
using System.Diagnostics;

internal class NativeObject
    : ComBase, IDisposableChain, IDisposable
{
    #region Data

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal unsafe void* Handle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object tag;

    #endregion

    #region Constructors

    public NativeObject(IntPtr handle)
    {
        SetHandle(handle);
    }

    protected NativeObject()
    {
    }

    #endregion

    #region Properties

    public object GetTag()
    {
        return this.tag;
    }

    public void SetTag(object value)
    {
        this.tag = value;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the pointer to the underlying native object.
    /// </summary>
    /// <returns>Returns the pointer to the unmanaged object represented by this instance.</returns>
    public unsafe IntPtr GetHandle()
    {
        return new IntPtr(this.Handle);
    }

    /// <summary>
    /// Sets the reference to an existing native object.
    /// </summary>
    /// <param name="ptr">
    /// A pointer to a native object.
    /// </param>
    public unsafe void SetHandle(IntPtr ptr)
    {
        // Nothing happens when the new pointer equals the current one, so the hooks fire only on a
        // real change. OnHandleReleasing runs while Handle still holds the old value, and
        // OnHandleReleased receives that old value after the new one is stored.
        var ptrPtr = ptr.ToPointer();
        if (this.Handle != ptrPtr)
        {
            // unreference the old
            this.OnHandleReleasing();
            var old = this.Handle;
            this.Handle = ptrPtr;
            this.OnHandleReleased((IntPtr)old);
        }
    }

    public static explicit operator IntPtr(NativeObject obj)
    {
        return obj != null ? obj.GetHandle() : IntPtr.Zero;
    }

    #endregion

    #region class helpers

    protected void TransferFrom(NativeObject other)
    {
        // The order matters: this takes the pointer first and other is then set to zero, so
        // afterwards only this holds it, and other's OnHandleReleased sees the pointer now owned
        // by this.
        this.SetHandle(other.GetHandle()); // assume handle
        other.SetHandle(IntPtr.Zero); // eliminate
    }

    protected void AssignHandle(IntPtr handle)
    {
        this.SetHandle(handle);
    }

    protected virtual void OnHandleReleasing()
    {
    }

    protected virtual void OnHandleReleased(IntPtr oldRef)
    {
    }

    protected override void DisposeCore(bool disposing)
    {
    }

    /// <summary>
    /// T needs a public constructor taking an IntPtr, or Activator.CreateInstance throws; a zero
    /// pointer returns null without calling any constructor.
    /// </summary>
    public static T Create<T>(IntPtr handle) where T : NativeObject {
        return handle == IntPtr.Zero ? null : (T) Activator.CreateInstance(typeof(T), handle);
    }

    /// <summary>
    /// Returns an instance only if there is a valid handle.
    /// </summary>
    internal static T CreateInternal<T>(IntPtr handle) {
        // Unlike Create, T is unconstrained, so a zero pointer yields default(T): null for classes
        // and a zero value for structs.
        return handle == IntPtr.Zero ? default : (T) Activator.CreateInstance(typeof(T), handle);
    }

    /// <summary>
    /// The checks run in order. Null gives IntPtr.Zero and a NativeObject gives its own handle, and
    /// only after that is GetInner called, because NativeObject's GetInner throws. Other callbacks
    /// reuse an inner ComInterface if they have one, or get a new one given the callback through
    /// mdt, and mdu is then asked for the pointer for TCallback.
    /// </summary>
    public static IntPtr GetCallbackHandle<TCallback>(IDisposableChain callback) where TCallback : IDisposableChain {
        if (callback == null) {
            return IntPtr.Zero;
        }

        if (callback is NativeObject) {
            return ((NativeObject) callback).GetHandle();
        }

        var weakCallback = callback.GetInner() as ComInterface;
        if (weakCallback == null) {
            weakCallback = new ComInterface();
            weakCallback.mdt(callback);
        }
        return weakCallback.mdu(typeof(TCallback));
    }

    #endregion

    #region Explicit Implementations

    /// <summary>
    /// NativeObject does not support an inner wrapper; both members throw
    /// InvalidOperationException.
    /// </summary>
    IDisposable IDisposableChain.GetInner() {
        throw new InvalidOperationException(StringTable.lha(873905511));
    }

    void IDisposableChain.SetInner(IDisposable inner) {
        throw new InvalidOperationException(StringTable.lha(873905511));
    }

    #endregion
}
