using System;
using System.Runtime.InteropServices;

/// <summary>
/// P/Invoke entry points for creating DXGI factories. A failing HRESULT is raised through adpg.
/// </summary>
internal static class DxgiNative
{
	/// <summary>Creates a DXGI 1.1 factory that you can use to generate other DXGI objects.</summary>
	/// <param name="riid">A reference to the globally unique identifier (GUID) of the IDXGIFactory1 interface.</param>
	/// <param name="ppFactory">A reference to memory that receives the address of an IDXGIFactory1 interface pointer.</param>
	[DllImport("dxgi.dll", EntryPoint = "CreateDXGIFactory1", CallingConvention = CallingConvention.StdCall)]
	private unsafe static extern int CreateDXGIFactory1(void* riid, void* ppFactory);

	/// <summary>Creates a DXGI 1.1 factory that you can use to generate other DXGI objects.</summary>
	/// <param name="flags">Specifies the debug behavior of the factory.</param>
	/// <param name="riid">The ID of the interface. Typically, this will be __uuidof(IDXGIFactory1) or __uuidof(IDXGIFactory2).</param>
	/// <param name="ppFactory">The address of a pointer to an IDXGIFactory instance.</param>
	[DllImport("dxgi.dll", EntryPoint = "CreateDXGIFactory2", CallingConvention = CallingConvention.StdCall)]
	private unsafe static extern int CreateDXGIFactory2(int flags, void* riid, void* ppFactory);

	public unsafe static void CreateFactory(Guid riid, out IntPtr factory)
	{
		SharpDX.Result result;
		// The out parameter is pinned so the native call can write the interface pointer into it.
		fixed (IntPtr* ptr = &factory)
		{
			result = (SharpDX.Result)CreateDXGIFactory1((void*)(&riid), (void*)ptr);
		}
		result.CheckError();
	}

	/// <summary>
	/// Uses CreateDXGIFactory2, which needs a DXGI runtime that exports it; flags are passed
	/// through unchanged.
	/// </summary>
	public unsafe static void CreateFactoryWithFlags(int flags, Guid riid, out IntPtr factory)
	{
		SharpDX.Result result;
		fixed (IntPtr* ptr = &factory)
		{
			result = (SharpDX.Result)CreateDXGIFactory2(flags, (void*)(&riid), (void*)ptr);
		}
		result.CheckError();
	}
}
