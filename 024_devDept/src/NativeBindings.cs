[System.Runtime.InteropServices.Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed partial class NativeBindings : NativeObject
{
    /// <summary>
    /// Wraps an existing native pointer through the base constructor.
    /// </summary>
    public NativeBindings(
        nint a) : base(a)
    {
    }

    /// <summary>
    /// Passes one slot, the buffer's handle (or zero for a null buffer) and index b, as addresses
    /// of stack locals. These pointers are valid only during this call.
    /// </summary>
    public unsafe void SetSingle(
            GpuBuffer
                a,
            int
                b)
    {
        var handle = a != null ? a.GetHandle() : nint.Zero;
        SetItems(1, new nint(&handle),    new nint(&b));
    }

    public void SetItems(
        SlotEntry[]
            a)
    {
        // A null array forwards a count of 0 with null arrays instead of failing.
        if (a == null)
        {
            SetItems(0, null, null);
            return;
        }

        // Splits each entry into parallel buffer and index arrays that share positions.
        var buffers = new GpuBuffer[a.Length];
        var indices = new int[a.Length];
        for (var i = 0; i < a.Length; i++)
        {
            buffers[i] = a[i].GetItem();
            indices[i] = a[i].GetIndex();
        }

        SetItems(a.Length, buffers, indices);
    }

    /// <summary>
    /// Allocates a result array of length a for the overload to fill; a negative a throws
    /// OverflowException here.
    /// </summary>
    public GpuBuffer[] GetItems(
        int
            a)
    {
        var buffers = new GpuBuffer[a];
        GetItems(a, buffers);
        return buffers;
    }

    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper.
    /// </summary>
    public static
        explicit
        operator NativeBindings(
        nint a)
    {
        return a == nint.Zero
            ? null
            : new NativeBindings(a);
    }
}
