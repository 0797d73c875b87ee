internal sealed partial class NativeServiceRegistry : qx
{
    public NativeServiceRegistry()
    {
    }

    /// <summary>
    /// One factory is shared by every registry instance and returned by the override below.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    static readonly NativeCallbackFactory callbackFactory = new NativeCallbackFactory();

    /// <summary>
    /// Converts a callback session into the native pointer that NativeCollection passes to
    /// RegisterSession.
    /// </summary>
    public static System.IntPtr CreateNativeHandle(ISession a)
    {
        return ComObjectBase.wtu(a);
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override CallbackTable __ne96c6dceaffe2cb94e6eff4e()
    {
        return callbackFactory;
    }

    public sealed partial class NativeCallbackFactory : qx.qy
    {
        public NativeCallbackFactory() : base(1)
        {
            // Registers HandleCallback as a delegate so that it can be called through a native
            // function pointer.
            RegisterCallback(new NativeCallback(HandleCallback));
        }

        /// <summary>
        /// Marshalled as a stdcall function pointer that takes one native pointer and returns an
        /// int.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal delegate int NativeCallback(System.IntPtr p0);
    }
}
