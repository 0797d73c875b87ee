/// <summary>
/// Closed generic binding that adds no behaviour of its own. Both constructors forward a Direct3D
/// 11 device, feature level, name, input elements, location, size and enabled flag to BindingBase,
/// with TProcessor and TBinder restricted to structs.
/// </summary>
internal sealed class ParameterBinding<TProcessor, TBinder> : BindingBase<TProcessor, TBinder> where TProcessor : struct, IItemProcessor
where TBinder : struct, IStateBinder
{
    public ParameterBinding(SharpDX.Direct3D11.Device session, SharpDX.Direct3D.FeatureLevel level, string name, SharpDX.Direct3D11.InputElement[] slots, IntPoint location, IntPoint size, bool enabled = true) : base(session, level, name, slots, location, size, enabled)
    {
    }

    /// <summary>
    /// Same arguments plus a caption, forwarded to the matching base constructor.
    /// </summary>
    public ParameterBinding(SharpDX.Direct3D11.Device session, SharpDX.Direct3D.FeatureLevel level, string name, string caption, SharpDX.Direct3D11.InputElement[] slots, IntPoint location, IntPoint size, bool enabled = true) : base(session, level, name, caption, slots, location, size, enabled)
    {
    }
}
