/*
 * Declares native entry points into d3d11.dll for creating a Direct3D 11 device, either directly
 * or layered over an existing Direct3D 12 device, plus a feature-level enum matching the native
 * constants.
 */
using System.Runtime.InteropServices;

internal static class NativeDevice
{
    /// <summary>
    /// Returns an HRESULT; ppDevice, pFeatureLevel and ppImmediateContext point to slots the native
    /// call fills.
    /// </summary>
    [DllImport("d3d11.dll", EntryPoint = "D3D11CreateDevice", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3D11CreateDevice(
        void* pAdapter,
        int DriverType,
        void* Software,
        int Flags,
        void* pFeatureLevels,
        int FeatureLevels,
        int SDKVersion,
        void* ppDevice,
        void* pFeatureLevel,
        void* ppImmediateContext
    );

    /// <summary>
    /// Takes a Direct3D 12 device and NumQueues command queues in place of an adapter and driver
    /// type.
    /// </summary>
    [DllImport("d3d11.dll", EntryPoint = "D3D11On12CreateDevice", CallingConvention = CallingConvention.StdCall)]
    private static extern unsafe int D3D11On12CreateDevice(
        void* pDevice,
        int Flags,
        void* pFeatureLevels,
        int FeatureLevels,
        void* ppCommandQueues,
        int NumQueues,
        int NodeMask,
        void* ppDevice,
        void* ppImmediateContext,
        void* pChosenFeatureLevel
    );
}

internal enum FeatureLevel
{
    /// <summary>
    /// Major version sits in the high hex digit, minor in the next: 37120 is 0x9100.
    /// </summary>
    Level_9_1 = 37120,
    Level_9_2 = 37376,
    Level_9_3 = 37632,
    Level_10_0 = 40960,
    Level_10_1 = 41216,
    Level_11_0 = 45056,
    Level_11_1 = 45312,
    Level_12_0 = 49152,
    Level_12_1 = 49408,
}
