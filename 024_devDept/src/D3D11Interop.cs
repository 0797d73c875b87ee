using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// Both entry points use StdCall and raw pointers; the out parameters receive interface pointers
/// that the caller then owns and must release.
/// </summary>
internal static class D3D11Interop
{
  [DllImport("d3d11.dll", EntryPoint = "D3D11CreateDevice", CallingConvention = CallingConvention.StdCall)]
  private static extern unsafe int CreateDevice(void* adapter, int driverType, void* software, int flags, void* featureLevels, int featureLevelCount, int sdkVersion, void* device, void* featureLevel, void* immediateContext);

  [DllImport("d3d11.dll", EntryPoint = "D3D11On12CreateDevice", CallingConvention = CallingConvention.StdCall)]
  private static extern unsafe int CreateDeviceOn12(void* device12, int flags, void* featureLevels, int featureLevelCount, void* commandQueues, int queueCount, int nodeMask, void* device, void* immediateContext, void* chosenFeatureLevel);
}
