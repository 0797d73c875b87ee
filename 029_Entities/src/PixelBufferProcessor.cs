internal sealed partial class PixelBufferProcessor<T0> : dcg<T0> where T0 : struct, IValueKey<T0>
{
    /// <summary>
    /// Forwards context, source and options to the base; the operation is stored and also used to
    /// derive qqv.
    /// </summary>
    public PixelBufferProcessor(
        BaseContext context,
        PivotOperation operation,
        yk<T0> source,
        AnimationOptions options)
        : base(context, source, options)
    {
        qqw = operation;
        // qqv is computed once, at construction, from the result of the operation's zvw().
        qqv = afd<T0>.qun().qvp(operation.zvw());
    }

    private readonly partial struct TileParameters : edt<float>
    {
        /// <summary>
        /// Holds the per-tile inputs: context, options, buffer, pixels, a Vector2 offset, separate
        /// X and Y scales and the sampler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public TileParameters(BaseContext context, AnimationOptions options, System.Buffers.IMemoryOwner<T0> buffer, ape<T0> pixels, 
System.Numerics.Vector2 offset, float scaleX, float scaleY, dzl<T0> sampler)
        {
            qqx = context;
            qqy = options;
            qrd = buffer;
            qqz = pixels;
            qra = offset;
            qrb = scaleX;
            qrc = scaleY;
            qre = sampler;
        }
    }
}
