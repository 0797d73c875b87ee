/// <summary>
/// Wraps another IRenderTarget struct. Attach is forwarded to the inner value, and the frame's
/// material constants are captured. GetIndex returns the unmanaged marshaled size, in bytes, of
/// this whole wrapper.
/// </summary>
internal struct MarshaledStruct<T0> : IRenderTarget where T0 : struct, IRenderTarget
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private T0 inner;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ShaderConstants constants;

    public void Attach(FrameData settings)
    {
        // inner is a non-readonly field of this struct, so Attach changes it in place.
        this.inner.Attach(settings);
        this.constants = settings.Material;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetIndex()
    {
        return System.Runtime.InteropServices.Marshal.SizeOf<MarshaledStruct<T0>>(this);
    }
}
