/*
 * Declares a hidden COM interface that is reached only through dispatch. Managed calls go through
 * IDispatch using each member's DispId, not a vtable slot. So the DispId values, not the order of
 * the declarations, choose the remote member, and they must match the server's type library. Every
 * string parameter crosses the boundary as a BSTR.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
[Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
internal interface IComCommandHost
{
    /// <summary>
    /// The DispIds are not sequential (102, 104 to 106, 108, 112, 113, 250 and 269), so keep each
    /// one exactly as declared.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(102)]
    void SetName([In] [MarshalAs(UnmanagedType.BStr)] string text);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(108)]
    void SetPosition([In] int progress, [In] int progressMax);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(105)]
    void SetCommandState([In] int command, [In] bool enable);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(106)]
    void Activate();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(104)]
    void Close();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(113)]
    void SetTitle([In] [MarshalAs(UnmanagedType.BStr)] string text);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(112)]
    void SetCaption([In] [MarshalAs(UnmanagedType.BStr)] string text);

    /// <summary>
    /// The url, flags, frame name, post data and headers pass by reference as VARIANTs. Cancel is
    /// marshalled both in and out, so a value the server writes comes back to the caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(250)]
    void Run([In] [MarshalAs(UnmanagedType.IDispatch)] object dispatch, [In] [MarshalAs(UnmanagedType.Struct)] ref object url, [In] [MarshalAs(UnmanagedType.Struct)] ref object flags, [In] [MarshalAs(UnmanagedType.Struct)] ref object targetFrameName, [In] [MarshalAs(UnmanagedType.Struct)] ref object postData, [In] [MarshalAs(UnmanagedType.Struct)] ref object headers, [In] [Out] ref bool cancel);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(269)]
    void SetMode([In] int mode);
}
