/*
 * Declares small contracts used across the program: geometry frames that return direction and axis
 * vectors, counters, web links, naming, validators, licence providers, status event sources,
 * hardware name lookup and a COM dispatch interface for script automation. IStorageHolder hands
 * out an IHandlerSlot, which gets and sets an Annotation handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal interface IGeometryFrame
{
    devDept.Geometry.Vector3D GetDirection();
    devDept.Geometry.Vector3D GetXAxis();
    devDept.Geometry.Vector3D GetYAxis();
    devDept.Geometry.Vector3D GetNormal();
}

internal interface ICounter
{
    int GetCount();
}

internal interface IWebLink
{
    bool IsEnabled();
    string GetAddress();
    bool Accepts(Uri uri);
}

internal interface INamed
{
    string GetName2();
    void SetName(string name);
}

/// <summary>
/// ExpandableObjectConverter lets a property grid expand an object typed by this interface into its
/// members.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
internal interface IScriptAutomation
{
    /// <summary>
    /// InternalCall means the runtime supplies the body, and PreserveSig keeps the signature as
    /// declared. DispId fixes the dispatch id that late-bound callers use, so the ids must match
    /// the other side.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(102)]
    void SetCaption([In] [MarshalAs(UnmanagedType.BStr)] string caption);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(108)]
    void SetSize([In] int width, [In] int height);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(105)]
    void SetVisible([In] int index, [In] bool visible);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(106)]
    void Refresh();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(104)]
    void Close();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(113)]
    void SetFilter([In] [MarshalAs(UnmanagedType.BStr)] string filter);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(112)]
    void SetPath([In] [MarshalAs(UnmanagedType.BStr)] string path);

    /// <summary>
    /// The script crosses as an IDispatch pointer and each of the five arguments as a VARIANT
    /// passed by reference, while cancel is in and out so the callee can set it.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(250)]
    void RunScript([In] [MarshalAs(UnmanagedType.IDispatch)] object script, [In] [MarshalAs(UnmanagedType.Struct)] ref object arg1, [In] [MarshalAs(UnmanagedType.Struct)] ref object arg2, [In] [MarshalAs(UnmanagedType.Struct)] ref object arg3, [In] [MarshalAs(UnmanagedType.Struct)] ref object arg4, [In] [MarshalAs(UnmanagedType.Struct)] ref object arg5, [In] [Out] ref bool cancel);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(269)]
    void SetMode([In] int mode);
}

internal interface IHandlerSlot
{
    Annotation GetHandler();
    void SetHandler(Annotation handler);
}

internal interface IValidator
{
    bool IsValid(string value);
}

internal interface ILicenseProvider
{
    License2 GetLicense();
}

internal interface IEventSource
{
    void AddHandler(StatusChangedHandler handler);
    void RemoveHandler(StatusChangedHandler handler);
    void Clear2();
}

internal interface IStorageHolder
{
    IHandlerSlot GetHandlerSlot();
}

internal interface IHardwareNameProvider
{
    string[] GetNames(HardwareIdentifierKind kind);
}
