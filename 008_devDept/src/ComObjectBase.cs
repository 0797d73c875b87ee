using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

/// <summary>
/// Wrapper around a COM object.
/// </summary>
internal class ComObjectBase : CallbackBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal unsafe void* handle ; // Pointer to "native" object.
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object tag ;


    /// <summary>
    /// Friendly wrapper around an existing pointer.
    /// </summary>
    /// <param name="nativeHandle"></param>
    public ComObjectBase(IntPtr nativeHandle)
    {
        SetHandle(nativeHandle);
    }

    protected ComObjectBase()
    {
    }

    /// <summary>
    /// Get the Wrapping Object
    /// </summary>
    /// <returns></returns>
    public object GetTag()
    {
        return tag;
    }

    /// <summary>
    /// Set The Wrapping Object
    /// </summary>
    /// <param name="value"></param>
    public void SetTag(object value)
    {
        tag = value;
    }

    /// <summary>
    /// Get the native handle wrapped by this CLR object.
    /// </summary>
    /// <returns></returns>
    public unsafe IntPtr GetHandle()
    {
        return (IntPtr)handle;
    }

    /// <summary>
    /// Set the native handle that should be wrapped by this CLR object.
    /// </summary>
    /// <param name="nativeHandle"></param>
    public unsafe void SetHandle(IntPtr nativeHandle)
    {
        void* pProposedNewRef = (void*)nativeHandle;
        // Assigning the same pointer is a no-op, so neither hook fires. OnHandleReleasing runs
        // while the old pointer is still stored, and OnHandleReleased receives it after the
        // switch.
        if (handle != pProposedNewRef)
        {
            OnHandleReleasing();
            void* pOldRef = handle;
            handle = pProposedNewRef;
            OnHandleReleased((IntPtr)pOldRef);
        }
    }

    /// <summary>
    /// Safe cast to a native object.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static explicit operator IntPtr(ComObjectBase obj)
    {
        // A null wrapper converts to IntPtr.Zero rather than throwing.
        return obj == null ? IntPtr.Zero : obj.GetHandle();
    }

    #region Protected Members

    /// <summary>
    /// Takes over the native handle of another wrapper.
    /// </summary>
    /// <param name="other"></param>
    protected void TakeHandleFrom(ComObjectBase other)
    {
        // Ownership moves to this wrapper first, then the other is cleared. The other's
        // OnHandleReleased then sees the pointer that this wrapper now holds.
        SetHandle(other.GetHandle());
        other.SetHandle(System.IntPtr.Zero);
    }

    protected void AssignHandle(IntPtr nativeHandle)
    {
        SetHandle(nativeHandle);
    }
	
	/// <summary>
	/// Method called before the native pointer is changed.
	/// </summary>
	protected virtual void OnHandleReleasing()
	{
	}

    /// <summary>
    /// Method called after the native pointer has changed.
    /// </summary>
    /// <param name="previousHandle"></param>
    protected virtual void OnHandleReleased(IntPtr previousHandle)
    {
    }

    /// <summary>
    /// this virtual method called from Dispose(bool)
    /// </summary>
    /// <param name="disposing"></param>
    protected override void OnDispose(bool disposing)
    {
    }

    #endregion // Protected Members

    /// <summary>
    /// Factory method that wraps the native handle passed as parameter.
    /// </summary>
    /// <param name="nativeHandle"></param>
    /// <returns></returns>
    public static T FromHandle<T>(IntPtr nativeHandle) where T : ComObjectBase
    {
        // A zero handle yields null rather than a wrapper around nothing.
        if (nativeHandle == IntPtr.Zero)
        {
            return null;
        }

        // T needs a public constructor taking an IntPtr, or Activator throws
        // MissingMethodException.
        return (T)Activator.CreateInstance(typeof (T), nativeHandle);
    }

    /// <summary>
    /// Factory method which takes native pointer and returns wrapped CLR object.
    /// </summary>
    /// <typeparam name="T">Type of CLR object to be created.</typeparam>
    /// <param name="nativeHandle">pointer to native object.</param>
    /// <returns></returns>
    internal static T FromHandleUnchecked<T>(IntPtr nativeHandle)
    {
        // Unlike FromHandle, T is not restricted to ComObjectBase subclasses.
        if (nativeHandle == IntPtr.Zero)
            return (T)(object)null;
        return (T)Activator.CreateInstance(typeof(T), nativeHandle);
    }
    /// <summary>
    /// Get unmanaged pointer for given callback taking care to handle
    /// objects that already wrap a native pointer.
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static IntPtr GetCallbackHandle<TCallback>(IComCallback callback) where TCallback : IComCallback
    {
        if (callback == null)
            return IntPtr.Zero;
        // A callback that already wraps a native object hands back its own pointer, and no proxy
        // is created.
        if (callback is ComObjectBase)
            return ((ComObjectBase)(object)callback).GetHandle();
        
        // check if there exists required instance already
        ComObjectRegistry proxy = callback.GetProxy() as ComObjectRegistry;
        // An existing registry proxy is reused. A new one is created and registered only when the
        // callback has none.
        if (proxy == null)
        {
            proxy = new ComObjectRegistry();
            proxy.Register(callback);
        }
        
        // Returns the pointer for the TCallback interface specifically.
        return proxy.GetInterfacePointer(typeof(TCallback));
    }
}
