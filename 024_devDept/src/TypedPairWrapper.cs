/// <summary>
/// Adds nothing to ResourceShaderProgram. Each of the two constructors passes its arguments
/// straight to the matching base constructor, one with a source string and one without, and enabled
/// defaults to true.
/// </summary>
internal sealed class TypedPairWrapper<T0, T1> : ResourceShaderProgram<T0, T1>
    where T0 : struct, ISegmentSink
    where T1 : struct, ICommandSink
{
    public TypedPairWrapper(NativeSession session, ItemTag tag, string name, InputElement[] inputs, SharpDX.Point start, SharpDX.Point end, bool enabled = true) : base(session, tag, name, inputs, start, end, enabled)
    {
    }

    public TypedPairWrapper(NativeSession session, ItemTag tag, string name, string source, InputElement[] inputs, SharpDX.Point start, SharpDX.Point end, bool enabled = true) : base(session, tag, name, source, inputs, start, end, enabled)
    {
    }
}
