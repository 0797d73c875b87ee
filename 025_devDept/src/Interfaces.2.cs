using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal interface IDataSourceFile : IValidator
{
    DataSource2 OpenReader(string path);
    void Write(DataSource2 source, string path);
    void Write(DataSource2 source, Stream stream);
}

internal interface IGeometryFrame
{
    devDept.Geometry.Vector3D GetDirection();
    devDept.Geometry.Vector3D GetXAxis();
    devDept.Geometry.Vector3D GetYAxis();
    devDept.Geometry.Vector3D GetNormal();
}

internal interface IPartProcessor
{
    void Process(Document2 document, IProgress<double> progress);
    void Process(Document2 document, int index, IProgress<double> progress);
}

internal interface ICounter
{
    int GetCount();
}

internal interface IModelBuilder
{
    Document2 Create(DataSource2 source, FilterSettings settings);
    Document2 Create(DataSource2 source, FlagState flags, FilterSettings settings);
}

internal interface IEntityContainer
{
    NodeBase[] GetItems();
    ICollection<ILayer> GetChildren();
    IEnumerable<Base2> GetEntities();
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

internal interface IIndexedSource : Base2
{
    Element3 GetSlot(int index);
    FaceInput GetPart(int index);
}

/// <summary>
/// Each DispId is the member's identity for late-bound IDispatch calls. Changing a number breaks
/// callers that dispatch by that ID.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
internal interface IScriptAutomation
{
    /// <summary>
    /// InternalCall means no managed body. PreserveSig passes the native signature through without
    /// HRESULT-to-exception translation.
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
    /// arg1 to arg5 are ref VARIANTs. cancel is in/out, so the callee can set it to true to report
    /// cancellation.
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

internal interface IGeometryKernel
{
    void Reserve(int vertices, int edges, int faces);
    void Reset();
    Point2D3 CreatePosition(double u, double v);
    Edge3 CreateEdge(Point2D3 position, Face2 face);
    Face2 GetFace(Element3 element);
}

internal interface ICreator
{
    Document2 Create(DataSource2 source);
    Document2 Create(DataSource2 source, FlagState flags);
}

internal interface ILicenseInfo
{
    Hashtable GetProperties();
    string GetTitle();
    ActivationLicense GetActivationLicense();
    string GetProductName();
    string GetCompany();
    ObservableStringDictionary GetStatus();
    bool IsActivated();
    bool IsTrial();
    string GetOwner();
    string GetEmail();
    string GetKey();
    Version GetVersion();
    string GetHardwareId();
    bool IsExpired();
    DateTime GetExpiration();
    string GetChecksum();
}

internal interface IResetter
{
    void ResetTo(LicenseSession session, int value);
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

internal interface IIndexedValue
{
    ChangeNotifier GetMode();
    int GetIndex();
    void SetIndex(int index);
}

internal interface IGeometryOps
{
    /// <summary>
    /// Three nodes, which suggests a triangle. The shown code does not define how the area is
    /// measured.
    /// </summary>
    double ComputeArea(NodeBase first, NodeBase second, NodeBase third);
    double ComputeVolume(NodeBase first, NodeBase second, NodeBase third, NodeBase fourth);
    NodeBase FindCenter(NodeBase first, NodeBase second, NodeBase third, ref double u, ref double v);
    /// <summary>
    /// Overload that takes an explicit tolerance. u and v are passed by ref and may be written
    /// back.
    /// </summary>
    NodeBase FindCenter(NodeBase first, NodeBase second, NodeBase third, ref double u, ref double v, double tolerance);
}

internal interface IHardwareNameProvider
{
    /// <summary>
    /// Several names may come back for a single kind.
    /// </summary>
    string[] GetNames(HardwareIdentifierKind kind);
}
