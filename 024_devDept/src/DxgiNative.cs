using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
/// <summary>
/// The entry points are bound by name at the first call, so a missing export in dxgi.dll only
/// surfaces then, as an EntryPointNotFoundException.
/// </summary>
internal static class DxgiNative
{
	/// <summary>
	/// Both pointers are passed straight to native code: riid has to point to an interface GUID,
	/// and factory to writable storage for the returned interface pointer. The int result is an
	/// HRESULT, where a negative value means failure.
	/// </summary>
	[global::System.Runtime.InteropServices.DllImport("dxgi.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "CreateDXGIFactory1")]
	private static extern unsafe int CreateFactory1(void* riid, void* factory);

	/// <summary>
	/// Same contract as CreateFactory1, with an extra leading flags argument passed through
	/// unchanged.
	/// </summary>
	[global::System.Runtime.InteropServices.DllImport("dxgi.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "CreateDXGIFactory2")]
	private static extern unsafe int CreateFactory2(int flags, void* riid, void* factory);
}
