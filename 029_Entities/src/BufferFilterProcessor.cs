internal sealed partial class BufferFilterProcessor<T0> : dcg<T0> where T0 : struct, IValueKey<T0>
{
    /// <summary>
    /// Hands context, source and options to the base processor; only the filter argument is kept in
    /// this class.
    /// </summary>
    public BufferFilterProcessor(
        BaseContext context,
        fho filter,
        yk<T0> source,
        AnimationOptions options)
        : base(context, source, options)
    {
        tgg = filter;
    }

    private readonly partial struct FilterParameters : aox
    {
        /// <summary>
        /// Gathers what one filter pass reads into readonly fields: context, options, pixel access,
        /// float weight memory, a T0 working buffer and the sampler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public FilterParameters(BaseContext context, AnimationOptions options, ape<T0> pixels, 
        System.Buffers.IMemoryOwner<float> weights, System.Buffers.IMemoryOwner<T0> buffer, dzl<T0> sampler)
        {
            tgh = context;
            tgi = options;
            tgj = pixels;
            tgk = weights;
            tgl = buffer;
            tgm = sampler;
        }
    }
}
