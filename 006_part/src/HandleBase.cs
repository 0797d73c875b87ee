using System;

/// <summary>
/// Base of the generated native wrappers: holds the COM pointer of the native object it wraps and
/// releases it when disposed. T names the kind of native object the wrapper stands for.
/// </summary>
public class HandleBase<T> : SharpDX.ComObject
{
    public HandleBase(IntPtr pointer)
        : base(pointer)
    {
    }
}
