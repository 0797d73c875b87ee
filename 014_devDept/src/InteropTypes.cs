/*
 * Declares the interop surface for native components: two COM interfaces imported by GUID, one
 * bound through IUnknown vtable order and one through IDispatch, plus managed interfaces and
 * delegates for selection mode, name lookup and notifications. ComImport makes the runtime supply
 * the call stubs for both COM interfaces, which is why their members carry InternalCall.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal interface ISelectionModeHolder
{
	devDept.Eyeshot.selectionFilterType SelectionMode
	{
		get;
		set;
	}

	void ResetSelectionMode();
}

internal interface IStringArrayProvider
{
	string[] GetNames(EntityReference reference);
}

[ComImport]
[Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IGraphicsContext : IDisposable
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	void MoveTo([In] float x, [In] float y);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void SetTransform([In] float m11, [In] float m12, [In] float m13, [In] float m14, [In] float m21, [In] float m22, [In] float m23, [In] float m24, [In] float m31, [In] float m32, [In] float m33, [In] float m34);

	[MethodImpl(MethodImplOptions.InternalCall)]
	void SetCamera([In] float value1, [In] float value2, [In] float value3, [In] float value4, [In] float value5, [In] float value6, [In] float value7);
}

[ComImport]
[Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
internal interface IDocumentControl
{
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(102)]
	void SetCaption([In] [MarshalAs(UnmanagedType.BStr)] string text);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(108)]
	void SetPosition([In] int current, [In] int maximum);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(105)]
	void SetCommandState([In] int command, [In] bool enabled);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(106)]
	void Show();

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(104)]
	void Hide();

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(113)]
	void SetTitle([In] [MarshalAs(UnmanagedType.BStr)] string title);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(112)]
	void SetText([In] [MarshalAs(UnmanagedType.BStr)] string text);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(250)]
	void BeforeNavigate([In][MarshalAs(UnmanagedType.IDispatch)] object source, [In][MarshalAs(UnmanagedType.Struct)] ref object url, [In][MarshalAs(UnmanagedType.Struct)] ref object flags, [In][MarshalAs(UnmanagedType.Struct)] ref object targetFrame, [In][MarshalAs(UnmanagedType.Struct)] ref object postData, [In][MarshalAs(UnmanagedType.Struct)] ref object headers, [In, Out] ref bool cancel);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
	[DispId(269)]
	void SetSecureLockIcon([In] int state);
}

internal delegate void NotifyHandler(object sender, EventInfo e);

internal delegate void VoidCallback();
