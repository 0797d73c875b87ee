/*
 * Wraps a native scene pointer in a NativeObject2-derived handle. Casting IntPtr.Zero yields null
 * rather than a wrapper, and each getter lets an out-parameter helper fill a local and then
 * returns that local.
 */
using System;
using System.Runtime.InteropServices;


[Guid("1D7B0652-185F-41c6-85CE-0C5BE3D4AE6C")]
internal sealed partial class ComSceneHandle : NativeObject2
{
    public ComSceneHandle(IntPtr handle)
        : base(handle)
    {
    }

    public static explicit operator ComSceneHandle(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
        {
            return default(ComSceneHandle);
        }

        return new ComSceneHandle(handle);
    }

    public GroupHandle GetGroupHandle()
    {
        GroupHandle result;
        ysq(out result);

        return result;
    }

    public Margins2 GetNodeHandle()
    {
        Margins2 result;
        ysr(out result);

        return result;
    }
}
