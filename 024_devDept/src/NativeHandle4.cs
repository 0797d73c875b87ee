[System.Runtime.InteropServices.Guid("f8fb5c27-c6b3-4f75-a4c8-439af2ef564c")]
sealed partial class NativeHandle4 : NativeHandleBase3
{
    /// <summary>
    /// Each creating constructor starts from a zero handle and lets the session populate this
    /// instance through CreatePipelineState, passing the record by reference.
    /// </summary>
    public NativeHandle4(NativeSession person, PipelineStateRecord metricForAllGlyphs) : base(System.IntPtr.Zero)
    {
        person.CreatePipelineState(ref metricForAllGlyphs, null, this);
    }

    /// <summary>
    /// A null or empty array passes null bindings. Otherwise each MemoryHandle's pointer is copied
    /// into a new BindingEntry at the same index.
    /// </summary>
    public NativeHandle4(NativeSession person, PipelineStateRecord metricForAllGlyphs, params MemoryHandle[] comparisonResults) : base(System.IntPtr.Zero)
    {
        BindingEntry[] passedResults = null;
        if (comparisonResults != null && comparisonResults.Length != 0)
        {
            passedResults = new BindingEntry[comparisonResults.Length];
            for (int i = 0; i < passedResults.Length; ++i)
                passedResults[i].Handle = comparisonResults[i].GetPointer();
        }
        person.CreatePipelineState(ref metricForAllGlyphs, passedResults, this);
    }

    /// <summary>
    /// Works like the MemoryHandle overload, but copies the raw pointers directly.
    /// </summary>
    public NativeHandle4(NativeSession person, PipelineStateRecord metricForAllGlyphs, params nint[] comparisonResults) : base(System.IntPtr.Zero)
    {
        BindingEntry[] passedResults = null;
        if (comparisonResults != null && comparisonResults.Length != 0)
        {
            passedResults = new BindingEntry[comparisonResults.Length];
            for (int i = 0; i < passedResults.Length; ++i)
                passedResults[i].Handle = comparisonResults[i];
        }
        person.CreatePipelineState(ref metricForAllGlyphs, passedResults, this);
    }

    public NativeHandle4(NativeSession person, PipelineStateRecord metricForAllGlyphs, BindingEntry[] comparisonResults) : base(System.IntPtr.Zero)
    {
        person.CreatePipelineState(ref metricForAllGlyphs, comparisonResults, this);
    }

    /// <summary>
    /// Wraps an existing native pointer without calling the session.
    /// </summary>
    public NativeHandle4(nint m) : base(m)
    {
    }

    /// <summary>
    /// Reads the spec fresh on every call. The vertical delta comes from gid1 and the spec width,
    /// and the result comes from both inputs and the spec height, using the base-class helpers.
    /// </summary>
    public override int FetchRange(int gid1, int gid2, out int deltaInY)
    {
        var spec = GetSpec();

        deltaInY = NativeHandleBase3.ShiftClamp(gid1, spec.Width);
        return NativeHandleBase3.MultiplyAdd(gid1, gid2, spec.Height);
    }

    /// <summary>
    /// A zero pointer converts to null instead of to an object wrapping a null pointer.
    /// </summary>
    public static explicit operator NativeHandle4?(nint nativePtr)
    {
        return nativePtr == System.IntPtr.Zero ? default(NativeHandle4?) : new NativeHandle4(nativePtr);
    }

    /// <summary>
    /// Queries the native object each time; nothing is cached.
    /// </summary>
    public PipelineStateRecord GetSpec()
    {
        this.ReadSpec(out PipelineStateRecord spec);
        return spec;
    }
}
