using System.Runtime.InteropServices;
using System;

[Guid("1D7B0652-185F-41c6-85CE-0C5BE3D4AE6C")]
internal sealed partial class NativeSceneWrapper : ComHandleBase
{
    public NativeSceneWrapper(IntPtr IUnknownPtr)
        : base(IUnknownPtr)
    { }

    /// <summary>
    /// Converts an IntPtr into a NativeSceneWrapper.
    /// </summary>
    public static explicit operator NativeSceneWrapper(IntPtr IUnknownPtr)
    {
        // A zero pointer converts to null, so callers must check the result before use.
        return IUnknownPtr != IntPtr.Zero ? new NativeSceneWrapper(IUnknownPtr) : null;
    }

    /// <summary>
    /// Gets the pipeline description.
    /// </summary>
    public PipelineDescription GetRuDescriptor()
    {
        PipelineDescription res;
        // The native call fills the descriptor through the out parameter.
        __GetRuDescriptor(out res);
        return res;
    }

    /// <summary>
    /// Gets the parameter block.
    /// </summary>
    public ParameterBlock GetParameterBlock()
    {
        ParameterBlock res;
        __GetParameterBlock(out res);
        return res;
    }
}
